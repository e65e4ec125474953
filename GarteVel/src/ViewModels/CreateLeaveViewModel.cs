/*
 * Backs the leave-request screen: it loads leave types into a searchable list, asks the leave
 * service for day counts and defaults, and creates, updates or deletes a leave. Every service call
 * first checks connectivity and returns false, null or 0 without calling when offline. Failures
 * are logged rather than thrown. GetDefaultLeave stores the employee id in Settings, and
 * CreateOrUpdateLeaveAsync later copies that id into each request, so the default load should come
 * first. FilterData rebuilds FilterLeaveTypes from LeaveTypes and reapplies SelectLeaveId whenever
 * the search text or the source list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;
using Newtonsoft.Json.Linq;

namespace GarteVel.ViewModels
{
    public class CreateLeaveViewModel : BaseViewModel
    {
        public LeaveModel _item { get; set; }
        /// <summary>
        /// Resolved lazily from the DataManager cache by matching Id to RefId, then kept in _item;
        /// if nothing matches it stays null and the lookup repeats on the next read.
        /// </summary>
        public LeaveModel Item
        {
            get
            {
                if (_item == null)
                {
                    _item = DataManager<LeaveModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
                }
                return _item;
            }
            set
            {
                _item = value;
            }
        }
        public List<BaseTitleModel> LeaveTypes { get; set; }
        public List<BaseTitleModel> FilterLeaveTypes { get; set; }
        public int SelectLeaveId { get; set; } = 0;

        /// <summary>
        /// Filled by GetDefaultLeave with the result of GetDepartmentOnInitialOnChange.
        /// </summary>
        public LeaveDays objDepartmentFromOnChange;

        /// <summary>
        /// With search text, the list holds only types whose title contains the text, ignoring
        /// case; "sick" keeps "Sick Leave". With no text, FilterLeaveTypes becomes the same list
        /// object as LeaveTypes, so the IsSelected changes below also show in LeaveTypes.
        /// </summary>
        public void FilterData(string searchText = "")
        {
            if (!StringExtension.IsEmpty(searchText))
            {
                FilterLeaveTypes = LeaveTypes.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                FilterLeaveTypes = LeaveTypes;
            }
            // A selected id of 0 means nothing is selected, so the flags are left as they are.
            if (SelectLeaveId != 0)
            {
                var index = FilterLeaveTypes.FindIndex(x => x.Id == SelectLeaveId);
                if (index != -1)
                {
                    // FindAll is used only for its side effect: the lambda assigns false to each
                    // item's IsSelected and returns false, so every flag is cleared and the
                    // returned list is discarded.
                    FilterLeaveTypes.FindAll(x => x.IsSelected = false);
                    FilterLeaveTypes[index].IsSelected = true;
                }
            }
        }

        /// <summary>
        /// FilterLeaveTypes may be the same list object as LeaveTypes, so clearing it can empty the
        /// source list too.
        /// </summary>
        public void ClearData()
        {
            FilterLeaveTypes.Clear();
        }

        /// <summary>
        /// Validates the request, fills the employee and fixed type fields, then calls update (by
        /// RefId) or create; returns true only when the response has both Result true and Status
        /// Success.
        /// </summary>
        public async Task<bool> CreateOrUpdateLeaveAsync(CreateLeaveRequest request, bool IsUpdateLeave, bool IsDuplicate = false)
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                // A single combined alert is shown only when the leave type is 0 and both dates
                // are empty; otherwise each missing field is reported alone, in the order start
                // date, end date, description.
                if ((request.LeaveTypeId == 0 && string.IsNullOrEmpty(request.DateFrom) && string.IsNullOrEmpty(request.DateTo)))
                {
                    NotifierHelper.ShowAlert(string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.LeaveType + "\n- " + LocalizationResources.Global_StartDate + "\n- " + LocalizationResources.Global_EndDate));
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (StringExtension.IsEmpty(request.DateFrom))
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectStartDate);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (StringExtension.IsEmpty(request.DateTo))
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectEndDate);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (StringExtension.IsEmpty(request.Description))
                {
                    NotifierHelper.ShowAlert(LocalizationResources.DescriptionEmpty);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                // Offline returns false with no alert shown.
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                LoadingIndicator.Show("Loading...");
                // The employee id comes from Settings, which GetDefaultLeave sets.
                request.EmployeeId = Settings.EmployeeId;
                request.Type = "remove";
                request.HolidayType = "employee";

                // A duplicate always goes to CreateLeave, even when IsUpdateLeave was passed as
                // true.
                if (IsDuplicate)
                    IsUpdateLeave = false;

                using (var objService = new LeaveService())
                {
                    var response = IsUpdateLeave ? await objService.UpdateLeave(RefId, request) : await objService.CreateLeave(request);
                    LoadingIndicator.Dismiss();

                    if (response is not null)
                    {
                        if (response.Result && response.Status is StatusType.Success)
                        {
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        // A failed or unsuccessful response shows the server message and falls
                        // through to return false; a null response returns false with no alert.
                        NotifierHelper.ShowAlert(response.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                // The indicator is shown before the service call, so it is hidden here as well
                // when that call throws.
                LoadingIndicator.Dismiss();
            }
            tcs.SetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Asks the user to confirm, and the returned task completes only when the dialog callback
        /// sets the shared TaskCompletionSource. A "No" answer, being offline, or an unsuccessful
        /// response gives false, and only a successful delete gives true.
        /// </summary>
        public async Task<bool> DeleteLeaveAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteLeaveAlert, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
                  {
                      try
                      {
                      if (obj)
                      {
                          if (!ConnectivityHelper.IsNetworkAvailable())
                          {
                              tcs.SetResult(false);
                              return;
                          }
                          LoadingIndicator.Show("Loading...");

                          using (var objService = new LeaveService())
                          {
                              // Item is resolved through the RefId lookup; if no record matches,
                              // this throws inside the callback, and the awaited task is
                              // completed with false.
                              var response = await objService.DeleteLeave(Item.Id);
                              LoadingIndicator.Dismiss();
                              if (response is not null)
                              {
                                  // The result is set before the message alert, so the awaiting
                                  // caller resumes whether or not an alert follows.
                                  if (response.Status is StatusType.Success && response.Result)
                                  {
                                      tcs.SetResult(true);
                                      return;
                                  }
                                  tcs.SetResult(false);
                                  if (!StringExtension.IsEmpty(response.Message))
                                      NotifierHelper.ShowAlert(response.Message);
                              }
                              else
                                  tcs.SetResult(false);
                          }
                      }
                      else
                          tcs.SetResult(false);
                      }
                      catch (Exception ex)
                      {
                          ex.LogException();
                          LoadingIndicator.Dismiss();
                          // TrySetResult is used because the result may already have been set
                          // before the exception, and a second SetResult would throw.
                          tcs.TrySetResult(false);
                      }
                  });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return await tcs.Task;
        }

        /// <summary>
        /// Replaces LeaveTypes only on a successful, non-null result, then rebuilds the filtered
        /// list. Offline or failed calls leave the previous lists unchanged.
        /// </summary>
        public async Task GetLeaveType()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                using (var objService = new LeaveService())
                {
                    var response = await objService.GetLeaveType();

                    if (response is not null && response.Status is StatusType.Success && response.Result is not null)
                    {
                        LeaveTypes = response.Result;
                        FilterData();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Passes the dates, type, which date was picked and the typed day count straight to the
        /// service and returns the LeaveDays value from the response. Offline, an unsuccessful
        /// response or an exception all give null.
        /// </summary>
        public async Task<LeaveDays> GetNumberOfDays(string startdate, string enddate, int leaveTypeID = 0, bool isStartDateSelected = true, string numberOfDays = "")
        {
            LeaveDays objModel = null;
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return null;

                using (var objService = new LeaveService())
                {
                    var response = await objService.GetLeaveDays(startdate, enddate, leaveTypeID, isStartDateSelected, numberOfDays);

                    if (response is not null && response.Status is StatusType.Success && response.Result is not null)
                    {
                        objModel = response.Result.value;
                        return response.Result.value;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return objModel;
        }

        /// <summary>
        /// Same pattern as GetNumberOfDays, with no arguments; null on offline, failure or
        /// exception.
        /// </summary>
        public async Task<LeaveDays> GetDepartmentOnInitialOnChange()
        {
            LeaveDays objModel = null;
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return null;

                using (var objService = new LeaveService())
                {
                    var response = await objService.InitialOnChange();

                    if (response is not null && response.Status is StatusType.Success && response.Result is not null)
                    {
                        objModel = response.Result.value;
                        return response.Result.value;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return objModel;
        }

        /// <summary>
        /// Returns the employee id from the default-leave response, or 0 when offline, unsuccessful
        /// or on an exception.
        /// </summary>
        public async Task<int> GetDefaultLeave()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return 0;

                using (var objService = new LeaveService())
                {
                    var result = await objService.GetDefaultLeaveValue();

                    if (result is not null && result.Status is StatusType.Success && result.Result is not null)
                    {
                        // The id is stored before the follow-up call so that later requests built
                        // from Settings use it; the department data is then loaded and kept in
                        // objDepartmentFromOnChange.
                        Settings.EmployeeId = result.Result.EmployeesId;
                        objDepartmentFromOnChange = await GetDepartmentOnInitialOnChange();
                        return result.Result.EmployeesId;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return 0;
        }
    }
}
