using System;
using System.Collections.Generic;
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using GarteVel.LocalizeStrings;
namespace GarteVel.Models
{
    /// <summary>
    /// Leave model.
    /// </summary>
    public class LeaveModel
    {
        /// <summary>
        /// The identifier.
        /// </summary>
        [PrimaryKey]
        [JsonProperty("id")]
        public int Id {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:GarteVel.Models.LeaveModel"/> report note.
        /// </summary>
        /// <value><c>true</c> if report note; otherwise, <c>false</c>.</value>
        [JsonProperty("report_note")]
        public bool ReportNote {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the number of days.
        /// </summary>
        /// <value>The number of days.</value>
        [JsonProperty("number_of_days")]
        public double NumberOfDays { get; set; }
        /// <summary>
        /// Gets or sets the number of days.
        /// </summary>
        /// <value>The number of days.</value>
        [JsonProperty("number_of_days_temp")]
        public double NumberOfDaysTemp { get; set; }

        /// <summary>
        /// Backing column for MessageIds, since SQLite cannot store a list; it holds the JSON text
        /// of the list.
        /// </summary>
        [JsonIgnore]
        public string strMessageIds { get; set; }
        /// <summary>
        /// Gets or sets the message ids.
        /// </summary>
        /// <value>The message ids.</value>
        [Ignore]
        [JsonProperty("message_ids")]
        public List<int> MessageIds {
            // Each read deserializes a new list, so changes made to the returned list are not
            // stored unless it is assigned back.
            get {
                if (strMessageIds.StringEmptyOrNull())
                    return null;
                return strMessageIds.Deserialize<List<int>>();
            }
            set {
                strMessageIds = value.Serialize();
            }
        }

        /// <summary>
        /// The end date.
        /// </summary>
        string dateTo { get; set; }

        /// <summary>
        /// Gets or sets the date to.
        /// </summary>
        /// <value>The date to.</value>
        [JsonProperty("date_to")]
        public string DateTo {
            get { return dateTo.ToEmptyString(); }
            set { this.dateTo = value; }
        }

        object _holidayStatusId;
        /// <summary>
        /// Gets or sets the holiday status identifier.
        /// </summary>
        /// <value>The holiday status identifier.</value>
        [JsonProperty("holiday_status_id")]
        [Ignore]
        public object HolidaystatusObject {
            get { return _holidayStatusId; }
            set {
                _holidayStatusId = value;
                HolidayStatusName = "";
                // A value of false from the server means no holiday status; the id keeps its
                // previous value and the name stays empty.
                if (!bool.TryParse(_holidayStatusId.ToString(), out _)) {
                    // For [3, "Paid Time Off"] this gives HolidayStatusId 3 and HolidayStatusName
                    // "Paid Time Off".
                    JArray obj = JArray.Parse(_holidayStatusId.ToString());
                    if (obj?.Count > 0) {
                        HolidayStatusId = Convert.ToInt32(obj[0].ToString());
                        if (obj?.Count > 1)
                            HolidayStatusName = obj[1].ToString();
                    }
                }
            }
        }
        [JsonIgnore]
        public int HolidayStatusId { get; set; }
        [JsonIgnore]
        public string HolidayStatusName { get; set; }
        /// <summary>
        /// Gets or sets the payslip status.
        /// </summary>
        /// <value>The payslip status.</value>
        [JsonProperty("payslip_status")]
        public bool PayslipStatus {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:GarteVel.Models.LeaveModel"/> can reset.
        /// </summary>
        /// <value><c>true</c> if can reset; otherwise, <c>false</c>.</value>
        [JsonProperty("can_reset")]
        public bool CanReset {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        [JsonProperty("type")]
        public string Type {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the category identifier.
        /// </summary>
        /// <value>The category identifier.</value>
        [JsonIgnore]
        public bool CategoryId {
            get;
            set;
        }

        object _categoryId;
        /// <summary>
        /// Reads the category relation, sent as false or as an id and name array, into CategoryId.
        /// </summary>
        [JsonProperty("category_id")]
        [Ignore]
        object CategoryObject {
            get { return _categoryId; }
            set {
                _categoryId = value;
                CategoryId = value is bool b ? b : value != null;
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [JsonProperty("display_name")]
        public string DisplayName {
            get;
            set;
        }

        object _dipartmentId;
        /// <summary>
        /// Gets or sets the department identifier.
        /// </summary>
        /// <value>The department identifier.</value>
        [JsonProperty("department_id")]
        [Ignore]
        public object DipartmentObject {
            get { return _dipartmentId; }
            set {
                _dipartmentId = value;
                DipartmentName = "";
                // A false value leaves DipartmentId unchanged and DipartmentName empty; any
                // non-array, non-boolean value makes JArray.Parse throw.
                if (!bool.TryParse(_dipartmentId.ToString(), out _)) {
                    JArray obj = JArray.Parse(_dipartmentId.ToString());
                    if (obj?.Count > 0) {
                        DipartmentId = Convert.ToInt32(obj[0].ToString());
                        if (obj?.Count > 1)
                            DipartmentName = obj[1].ToString();
                    }
                }
            }
        }
        [JsonIgnore]
        public int DipartmentId {
            get;
            set;
        }
        [JsonIgnore]
        public string DipartmentName {
            get;
            set;
        }
        /// <summary>
        /// The notes.
        /// </summary>
        string notes { get; set; }

        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        /// <value>The notes.</value>
        [JsonProperty("notes")]
        public string Notes {
            get { return notes.ToEmptyString(); }
            set { this.notes = value; }
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        [JsonProperty("state")]
        public string State {
            get; set;
        }

        /// <summary>
        /// JSON text of MessageFollowerIds, kept as a string column for the local database.
        /// </summary>
        [JsonIgnore]
        public string strMessageFollowerIds { get; set; }

        /// <summary>
        /// Gets or sets the message follower identifiers.
        /// </summary>
        /// <value>The message follower identifiers.</value>
        [Ignore]
        [JsonProperty("message_follower_ids")]
        public List<int> MessageFollowerIds {
            get {
                if (strMessageFollowerIds.StringEmptyOrNull())
                    return null;
                return strMessageFollowerIds.Deserialize<List<int>>();
            }
            set {
                strMessageFollowerIds = value.Serialize();
            }
        }
        object _employeeId;
        /// <summary>
        /// Gets or sets the employee identifier.
        /// </summary>
        /// <value>The employee identifier.</value>
        [JsonProperty("employee_id")]
        [Ignore]
        public object EmployeeObject {
            get { return _employeeId; }
            set {
                _employeeId = value;
                EmployeeName = "";
                // A false value means no employee; otherwise the first array element is the id and
                // the second, if present, the name.
                if (!bool.TryParse(_employeeId.ToString(), out _)) {
                    JArray obj = JArray.Parse(_employeeId.ToString());
                    if (obj?.Count > 0) {
                        EmployeeId = Convert.ToInt32(obj[0].ToString());
                        if (obj?.Count > 1)
                            EmployeeName = obj[1].ToString();
                    }
                }
            }
        }
        [JsonIgnore]
        public int EmployeeId {
            get;
            set;
        }
        [JsonIgnore]
        public string EmployeeName {
            get;
            set;
        }

        object _userId;
        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        /// <value>The user identifier.</value>
        [JsonProperty("user_id")]
        [Ignore]
        public object UserObject
        {
            get { return _userId; }
            set
            {
                _userId = value;
                UserName = "";
                // Same id and name split as the other relation fields; a null value throws on
                // ToString.
                if (!bool.TryParse(_userId.ToString(), out _))
                {
                    JArray obj = JArray.Parse(_userId.ToString());
                    if (obj?.Count > 0)
                    {
                        UserId = Convert.ToInt32(obj[0].ToString());
                        if (obj?.Count > 1)
                            UserName = obj[1].ToString();
                    }
                }
            }
        }
        [JsonIgnore]
        public int UserId {
            get;
            set;
        }
        [JsonIgnore]
        public string UserName {
            get;
            set;
        }

        /// <summary>
        /// The start date.
        /// </summary>
        string dateFrom { get; set; }

        /// <summary>
        /// Gets or sets the date from.
        /// </summary>
        /// <value>The date from.</value>
        [JsonProperty("date_from")]
        public string DateFrom {
            get { return dateFrom.ToEmptyString(); }
            set { this.dateFrom = value; }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [JsonProperty("name")]
        public string Description {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the holiday type.
        /// </summary>
        /// <value>The holiday type.</value>
        [JsonProperty("holiday_type")]
        public string HolidayType {
            get;
            set;
        }

        /// <summary>
        /// Gets the leave status.
        /// </summary>
        /// <value>The leave status.</value>
        public string LeaveStatus {
            // Maps the server state to a localized label; an unknown or empty state yields an
            // empty string.
            get {
                string sValue = string.Empty;
                if (!State.IsEmpty()) {
                    // The comparison ignores case, and validate1 is tested before validate, but
                    // each test is exact, so the order does not change the result.
                    if (State.EqualsIgnoreCase("draft"))
                        sValue = LocalizationResources.draftState;
                    else if (State.EqualsIgnoreCase("cancel"))
                        sValue = LocalizationResources.cancel;
                    else if (State.EqualsIgnoreCase("confirm"))
                        sValue = LocalizationResources.confirm;
                    else if (State.EqualsIgnoreCase("refuse"))
                        sValue = LocalizationResources.refuse;
                    else if (State.EqualsIgnoreCase("validate1"))
                        sValue = LocalizationResources.validate1;
                    else if (State.EqualsIgnoreCase("validate"))
                        sValue = LocalizationResources.validate;
                }
                return sValue;
            }
        }

        /// <summary>
        /// The leave status textcolor.
        /// </summary>
        public string LeaveStatusTextcolor {
            // Hex colour matching LeaveStatus for the same state; an unknown state gives an empty
            // string.
            get {
                string sValue = string.Empty;
                if (!State.IsEmpty()) {
                    if (State.EqualsIgnoreCase("draft"))
                        sValue = "#ecbf00";
                    else if (State.EqualsIgnoreCase("cancel"))
                        sValue = "#dd413d";
                    else if (State.EqualsIgnoreCase("confirm"))
                        sValue = "#919191";
                    else if (State.EqualsIgnoreCase("refuse"))
                        sValue = "#ef3934";
                    else if (State.EqualsIgnoreCase("validate1"))
                        sValue = "#C0C0C0";
                    else if (State.EqualsIgnoreCase("validate"))
                        sValue = "#1a6802";
                }
                return sValue;
            }
        }
    }
}
