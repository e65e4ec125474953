/*
 * Loads startup data from a fixed sequence of services, clears the local store while keeping login
 * and theme settings, answers permission and menu checks from locally stored rows, formats times,
 * durations and email input, and builds the fixed option lists shown by the module screens.
 * GetPermission and IsMenuAccess only read AccessModel and DashboardModel rows already held by
 * DataManager and make no service calls of their own. The helpers share state only through the
 * static Settings values and the DataManager and DataBase singletons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.Helpers
{
    public static class Utility
    {
        /// <summary>
        /// Awaits every service call one after another, and each service is disposed when its block
        /// ends. A single outer try/catch wraps the whole sequence, so the first exception stops
        /// all later steps. That exception is logged and not rethrown, so a caller cannot tell a
        /// full load from a partial one.
        /// </summary>
        public static async Task InitializationAPI()
        {
            try
            {
                //Load access api
                using (AccessService accessService = new AccessService())
                {
                    await accessService.GetAllAccess();
                }

                //Load Dashboard Menu API
                using (DashboardService dashboardService = new DashboardService())
                {
                    await dashboardService.GetMenuDashboard();
                }

                //Load Categories API
                using (CategoryService categoryService = new CategoryService())
                {
                    await categoryService.GetAllCategorys();
                }

                //Load Task tags API
                using (TaskService taskService = new TaskService())
                {
                    await taskService.GetAllTaskTags();
                }

                #region LEAD INITIALIZE

                //Load Lead tags API
                using (LeadService leadService = new LeadService())
                {
                    await leadService.GetAllLeadTags();
                    await leadService.GetLeads();
                }

                #endregion

                #region MEETING INITIALIZE

                using (MeetingService MeetingService = new MeetingService())
                {
                    await MeetingService.GetAllMeetingTags();
                    await MeetingService.GetReminder();
                    await MeetingService.GetAttendeeName();
                }

                #endregion

                #region USERS INITIALIZE

                using (UserService userService = new UserService())
                {
                    // These calls run before the lead schedule step below, which reads ResIdModel
                    // rows from the local store.
                    await userService.GetAllUsers(false);
                    await userService.GetResModelIds();
                }

                #endregion

                #region CONTACT INITIALIZE

                // Two separate ContactService instances are used, one for tags and contacts and a
                // fresh one for the country list. Each is disposed in its finally block even when
                // its call throws.
                ContactService contactService = new ContactService();
                try
                {
                    await contactService.GetAllContactTags();
                    // Passes the number of ContactModel rows already stored locally, together with
                    // PullToRefresh and Configuration.ContactLoadLimit.
                    await contactService.LoadMoreContact(false, null, DataManager<ContactModel>.Instance.GetAll().Count,
                        APIGetType.PullToRefresh, Configuration.ContactLoadLimit);
                }
                finally
                {
                    contactService?.Dispose();
                }

                contactService = new ContactService();
                try
                {
                    await contactService.GetCountry();
                }
                finally
                {
                    contactService?.Dispose();
                }
                #endregion

                #region SALES INITIALIZATION

                using (QuotationService objService = new QuotationService())
                {
                    await objService.GetPriceList();
                    await objService.GetPaymentsTerms();
                    await objService.GetCustomers(false);
                    await objService.GetProducts(null, false, null);
                }

                #endregion

                #region PIPELINE INITIALIZATION

                using (OpportunityService objService = new OpportunityService())
                {
                    await objService.GetOpportunityStage();
                }

                #endregion

                #region SCHEDULE WITHLEAD INITIALIZE

                using (ScheduleServices<ActivityTypesModel> scheduleServices = new ScheduleServices<ActivityTypesModel>())
                {
                    List<ResIdModel> resModelIds = DataManager<ResIdModel>.Instance.GetAll();
                    // Runs only when ResIdModel rows exist. If none of them has Model "crm.lead",
                    // FirstOrDefault yields null and the .Id access throws. The outer catch then
                    // ends initialization here, so the employee step is skipped.
                    if (resModelIds.Count > 0)
                    {
                        await scheduleServices.GetActivitySearchByName(ModuleTypes.Lead, "", resModelIds.FirstOrDefault(x => x.Model.Equals("crm.lead")).Id);
                    }
                }
                #endregion SCHEDULE WITHLEAD INITIALIZE

                #region EMPLOYEE INITIALIZE

                using (EmployeeService employeeService = new EmployeeService())
                {
                    // Picks the employee whose UserId matches Settings.UserId. When no employee
                    // matches, the null-conditional and ?? give EmployeeId 0.
                    Settings.EmployeeId = (await employeeService.GetEmployees()).Result.Find(x => x.UserId == Settings.UserId)
                        ?.Id ?? 0;

                    // ProfileInformation is assigned in both branches: the fetched record for a
                    // positive id, otherwise an empty EmployeeModel.
                    if (Settings.EmployeeId>0)
                    {
                        Settings.ProfileInformation =
                            (await employeeService.GetEmployeeById(Settings.EmployeeId)).Result;
                    }
                    else
                    {
                        Settings.ProfileInformation = new EmployeeModel();
                    }

                    await employeeService.GetAllEmployeeTags();
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so startup continues with whatever was loaded
                // before the error.
                ex.LogException();
            }
        }

        // Clear Local table data
        public static void ClearAllData()
        {
            try
            {
                // Snapshots the values that must survive the wipe before
                // Settings.AppSettings.Clear() erases them. RememberMe, UserName, Password, DB,
                // APIBaseUrl and the two theme colors are then written back.
                var rememberMe = Settings.RememberMe;
                var userName = Settings.UserName;
                var password = Settings.Password;
                var userEmail = Settings.UserEmail;
                var user = Settings.User;
                var database = Settings.DB;
                var domain = Settings.APIBaseUrl;
                var themeBackgroundClr = Settings.ThemeBackgroundColor;
                var statusBarClr = Settings.StatusBarColor;

                Settings.AppSettings.Clear();
                Settings.RememberMe = rememberMe;
                Settings.UserName = userName;
                Settings.Password = password;

                Settings.DB = database;
                Settings.APIBaseUrl = domain;
                Settings.ThemeBackgroundColor = themeBackgroundClr;
                Settings.StatusBarColor = statusBarClr;

                // The local database is wiped only after the settings have been restored. If
                // anything in the try throws, the exception is logged and the database wipe does
                // not run.
                DataBase.Instance.DeleteAllDbData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Matches the key with string.Equals against stored AccessModel rows. With no match, or if
        /// the lookup throws, the method returns a freshly constructed AccessModel, so the result
        /// is never null.
        /// </summary>
        public static AccessModel GetPermission(string key)
        {
            AccessModel accessModel = new AccessModel();
            try
            {
                accessModel = DataManager<AccessModel>.Instance.GetAll().FirstOrDefault(x => x.Key.Equals(key));
                if (accessModel == null)
                    accessModel = new AccessModel();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return accessModel;
        }

        /// <summary>
        /// Returns true when some stored DashboardModel has ModuleName equal to key, compared with
        /// string.Equals, which is case-sensitive. It returns false when nothing matches or the
        /// lookup throws.
        /// </summary>
        public static bool IsMenuAccess(string key)
        {
            try
            {
                if (DataManager<DashboardModel>.Instance.GetAll().FirstOrDefault(x => x.ModuleName.Equals(key)) !=
                    null)
                    return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return false;
        }

        /// <summary>
        /// Uses the absolute difference, so a future dt gets the same wording as a past one. Each
        /// unit is rounded before it is compared. For example, 90 s gives round(1.5)=2 and so "2
        /// mins", while 30 s gives "now".
        /// </summary>
        public static string GetRelativeTime(DateTime dt)
        {
            var ts = new TimeSpan(DateTime.Now.Ticks - dt.Ticks);
            var delta = Math.Abs(ts.TotalSeconds);

            const double minute = 60;
            const double hour = 60 * minute;
            const double day = 24 * hour;
            const double week = 7 * day;
            // A month here is a fixed 2600640 seconds and a year is twelve of them.
            const double month = 2600640;
            const double year = 12 * month;

            var minutes = Math.Round(delta / minute);
            var hours = Math.Round(delta / hour);
            var days = Math.Round(delta / day);
            var weeks = Math.Round(delta / week);
            var months = Math.Round(delta / month);
            var years = Math.Round(delta / year);

            if (delta <= minute)
                return "now";
            if (minutes <= 60)
                return minutes == 1 ? "1 min" : minutes + " mins";
            // The hour branch is reached once rounded minutes pass 60. For example, 3700 s gives
            // minutes 62 and hours round(1.03)=1, so "1 hour". Rounding sends any delta of 23.5 h
            // or more on to the day check.
            if (hours < 24)
                return hours == 1 ? "1 hour" : hours + " hours";
            // A rounded day count of 1 covers about 23.5 h to 36 h and gives "yesterday". Counts
            // up to 7 return the weekday name of dt instead of a number.
            if (days <= 7)
                return days == 1 ? "yesterday" : dt.DayOfWeek.ToString();
            // Since weeks is rounded, the 4.3 limit acts like 4. For example, 10 days gives weeks
            // round(1.43)=1 and returns "10 days", taken from ts.Days.
            if (weeks <= 4.3)
                return ts.Days + " days";
            if (months <= 12)
                return months == 1 ? "1 month" : months + " months";
            return years == 1 ? "1 year" : years + " years";
        }

        /// <summary>
        /// Null or empty input returns false before the regex runs. The pattern takes a local part
        /// made of dot-separated unquoted segments, or a short quoted form. After the @ it takes
        /// either four bracketed groups of 1–3 digits, or dot-separated labels ending in at least
        /// two letters.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            if (email == null || string.IsNullOrEmpty(email))
            {
                return false;
            }

            return
                Regex.IsMatch(email,
                    @"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$");
        }
        
        /// <summary>
        /// The whole part becomes hours, and the fraction times 60, rounded, becomes minutes. For
        /// example, 2.25 gives "02:15". For 1.999 the minutes round to 60, which is carried into
        /// the hours, so the result is "02:00".
        /// </summary>
        public static string GetDurationBaseOnQty(Double amtQty)
        {
            decimal Hours = Math.Floor(Convert.ToDecimal(amtQty));
            decimal Minutes = Math.Round((Convert.ToDecimal(amtQty) % (Decimal)1.0) * 60);
            if (Minutes == 60) { Minutes = 0; Hours = Hours + 1; }

            return Hours.ToString("00") + ":" + Minutes.ToString("00");
        }

        /// <summary>
        /// Reads the digits after the decimal point as minutes: 1.30 gives 1 + 30/60 = "01.50". The
        /// result depends on the decimal's trailing zeros, since 1.3 yields 3/60; it is written with
        /// the current culture's separator.
        /// </summary>
        public static string GetDurationToconvertInFloatTime(decimal amtQty)
        {
            // InvariantCulture guarantees a '.' separator for Split whatever the device culture.
            // With no fractional digits, for example 5, the value is formatted directly as
            // "05.00". Convert.ToInt16 limits the whole part to the short range.
            var duration = amtQty.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            if (duration.Length > 1)
            {
                var float_min = (Convert.ToDouble(duration[1]) / 60);
                var float_duration = (Convert.ToInt16(duration[0]) + float_min);

                return float_duration.ToString("00.00");
            }
            
            return amtQty.ToString("00.00");
        }
        
        /// <summary>
        /// Maps each trimmed name from a fixed pipe-separated list to a key and image name.
        /// "Invoicing" is stored under the display name "Invoices".
        /// </summary>
        public static void SetModuleList()
        {
            try
            {
                List<ModuleData> obj = new List<ModuleData>();
                var listOfModule = "Project | CRM | Contacts | Timesheets | Employees | Invoicing | Leaves | Quotation".Split('|');
                foreach (var module in listOfModule)
                {
                    if (module.Trim().Equals("Project"))
                    { 
                        obj.Add(new ModuleData { Name = module.Trim(), Key = "project.project", Image = "ic_project" });
                    }
                    else if (module.Trim().Equals("CRM"))
                    {
                        obj.Add(new ModuleData { Name = module.Trim(), Key = "crm.lead", Image = "ic_crm" });
                    }
                    else if (module.Trim().Equals("Contacts"))
                    {
                        obj.Add(new ModuleData { Name = module.Trim(), Key = "res.partner", Image = "ic_contact" });
                    }
                    else if (module.Trim().Equals("Timesheets"))
                    {
                        obj.Add(new ModuleData { Name = module.Trim(), Key = "account.analytic.line", Image = "ic_timesheet" });
                    }
                    else if (module.Trim().Equals("Employees"))
                    {
                        obj.Add(new ModuleData { Name = module.Trim(), Key = "hr.employee", Image = "ic_employee" });
                    }
                    else if (module.Trim().Equals("Invoicing"))
                    {
                        obj.Add(new ModuleData { Name = "Invoices", Key = "account.invoice", Image = "ic_invoice" });
                    }
                    else if (module.Trim().Equals("Leaves"))
                    {
                        obj.Add(new ModuleData { Name = module.Trim(), Key = "hr.holidays", Image = "ic_leave" });
                    }
                    else if (module.Trim().Equals("Quotation"))
                    {
                        obj.Add(new ModuleData { Name = module.Trim(), Key = "sale.order", Image = "ic_sales" });
                    }
                }

                // DeleteAll runs before InsertOrReplaceAll, so the stored ModuleData is replaced
                // outright, and repeated calls leave the same rows. Any exception is logged, and
                // it can stop the step partway.
                DataManager<ModuleData>.Instance.DeleteAll();
                DataManager<ModuleData>.Instance.InsertOrReplaceAll(obj);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns the two CRM entries with localized titles, leads first and pipeline second. If
        /// building them throws, the error is logged and an empty list is returned.
        /// </summary>
        public static List<CRMOptionsModel> CRMList()
        {
            try
            {
                return new List<CRMOptionsModel>
                {
                   new CRMOptionsModel { Icon = "ic_leads",Title=LocalizationResources.leadTitle},
                   new CRMOptionsModel { Icon = "ic_pipeline",Title=LocalizationResources.pipelineTitle}
                };
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return new List<CRMOptionsModel>();
        }

        /// <summary>
        /// Same pattern as CRMList, with the quotation entry first and orders second. It also falls
        /// back to an empty list on failure.
        /// </summary>
        public static List<CRMOptionsModel> SalesList()
        {
            try
            {
                return new List<CRMOptionsModel>
                {
                    new CRMOptionsModel { Icon = "ic_quotation",Title=LocalizationResources.QuotationTitle},
                    new CRMOptionsModel { Icon = "ic_sales",Title=LocalizationResources.Orders},
                };
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return new List<CRMOptionsModel>();
        }

        /// <summary>
        /// Returns the sale and purchase entries with localized titles, or an empty list if
        /// building them throws.
        /// </summary>
        public static List<InvoicesOptionsModel> InvoicesOptionsList()
        {
            try
            {
                return new List<InvoicesOptionsModel>
                {
                   new InvoicesOptionsModel { Icon = "ic_invoicesale",Title=LocalizationResources.SaleTitle},
                   new InvoicesOptionsModel { Icon = "ic_purchase",Title=LocalizationResources.PurchaseTitle}
                };
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return new List<InvoicesOptionsModel>();
        }

        public static void AppConfig()
        {
        }
    }
}
