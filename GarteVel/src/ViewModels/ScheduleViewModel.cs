/*
 * Backs the schedule-activity form. It keeps searchable lists of users and activity types, finds
 * the activity being edited, fetches defaults and a computed due date from the server, and
 * validates and saves the activity. Item, found by RefId in the local store, decides whether
 * CreateScheduleAPIAsync creates or updates. The search methods rebuild the filtered lists from
 * the full ones, and FilterActivityData also restores the selected activity's mark. The
 * bool-returning server calls set a TaskCompletionSource once, and a closing TrySetResult(false)
 * covers a null response or an exception.
 */
#region IMPORTS
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
#endregion IMPORTS

namespace GarteVel.ViewModels
{
    public class ScheduleViewModel : BaseViewModel
    {

        #region Property

        public List<UserSearchModel> Items;
        public List<UserSearchModel> Filtertems;

        public LeadScheduleModel _item { get; set; }

        /// <summary>
        /// Found lazily. When no stored schedule has Id equal to RefId it stays null, the lookup
        /// repeats on every read, and saving creates a new activity.
        /// </summary>
        public LeadScheduleModel Item
        {
            get
            {
                if (_item == null)
                {
                    _item = DataManager<LeadScheduleModel>.Instance.GetAll()
                                                           .FirstOrDefault(x => x.Id == RefId);
                }
                return _item;
            }
            set { _item = value; }
        }

        public List<ActivityTypesModel> ActivityItems;
        public List<ActivityTypesModel> ActivityFiltertems;
        public int SelectActivityId { get; set; }

        #endregion Property

        /// <summary>
        /// Empties the lists in place. After an empty search each filtered list is the same object
        /// as its full list, so its Clear then finds it already empty.
        /// </summary>
        public void ClearData()
        {
            Items.Clear();
            Filtertems.Clear();
            ActivityItems.Clear();
            ActivityFiltertems.Clear();
        }

        #region METHODS

        public ScheduleViewModel()
        {
            Items = new List<UserSearchModel>();
            Filtertems = new List<UserSearchModel>();
            ActivityItems = new List<ActivityTypesModel>();
            ActivityFiltertems = new List<ActivityTypesModel>();
        }

        /// <summary>
        /// An empty search makes Filtertems the same list as Items. A non-empty search keeps, in a
        /// new list, the users whose names contain the text, ignoring case.
        /// </summary>
        public void FilterData(string searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                Filtertems = Items.Where(x => !string.IsNullOrEmpty(x.Name) &&
                                                    x.Name.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                Filtertems = Items;
            }
        }

        /// <summary>
        /// Filters activity types by name like FilterData, then re-marks the activity chosen in
        /// SelectActivityId. The filtered list holds the same objects as ActivityItems, so marks
        /// change on both.
        /// </summary>
        public void FilterActivityData(string searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                ActivityFiltertems = ActivityItems.Where(x => !string.IsNullOrEmpty(x.Name) &&
                                                              x.Name.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                ActivityFiltertems = ActivityItems;
            }



            // If the chosen activity is not in the filtered list, existing marks stay as they
            // were.
            if (SelectActivityId != 0)
            {
                int index = ActivityFiltertems.FindIndex(x => x.Id == SelectActivityId);
                if (index != -1)
                {
                    // The predicate assigns rather than compares, so FindAll visits every item and
                    // clears its IsSelected flag; the returned empty list is ignored.
                    ActivityFiltertems.FindAll(x => x.IsSelected = false);
                    ActivityFiltertems[index].IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Validates the request, then creates or updates the activity on the lead, and returns
        /// true only when the server reports success. Checks run in order and the first failure
        /// alerts and returns false: activity type, summary, then due date and assignee (both
        /// skipped for meetings), then connectivity. Example: a meeting with an activity type and a
        /// summary but no assignee passes.
        /// </summary>
        public async Task<bool> CreateScheduleAPIAsync(int leadId, CreateScheduleRequest request, bool isMarkDone, bool isMeeting)
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                if (request.ActivityTypeId == 0)
                {
                    // The field name follows a line break and dash inside the compulsory-field
                    // text.
                    NotifierHelper.ShowAlert(string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Activity));
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (request.Summary.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SummaryEmpty);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (!isMeeting && request.DateDeadline.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectDueDate);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (!isMeeting && request.UserId == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectAssignee);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                // Shown only after validation passes; both the normal path and the catch dismiss
                // it.
                LoadingIndicator.Show("Loading...");

                using (LeadService objService = new LeadService())
                {
                    ServiceResult<int> response = null;
                    // A stored schedule for RefId means an edit, and its Id goes with the update.
                    if (Item == null)    
                    {
                      response = await objService.CreateScheduleActivity(leadId, request, isMarkDone);
                    }
                    else
                    {
                     response = await objService.UpdateScheduleActivity( leadId,Item.Id, request, isMarkDone);
                    }

                    // Dismissed as soon as the call returns, before any alert is shown.
                    LoadingIndicator.Dismiss();
                    if (response != null)
                    {
                        if (response.Status.Equals(StatusType.Success))
                        {
                            tcs.SetResult(true);
                        }
                        else
                        {
                            tcs.SetResult(false);
                            NotifierHelper.ShowAlert(response.Message, "");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
                LoadingIndicator.Dismiss();
                tcs.TrySetResult(false);
            }
            // If the response is null, the result is false.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Sends an empty name search, so every activity type for the model id comes back. Then it
        /// rebuilds the filtered list with no search, which re-marks the stored selection.
        /// </summary>
        public async Task LoadActivityApiAsync(int resmodelId)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (LeadService objUserService = new LeadService())
                {
                    //String.Empty instead of searchtext
                    var response = await objUserService.GetActivitySearchByName(String.Empty, resmodelId);

                    if (response != null)
                    {
                        if (response.Result != null && response.Status == StatusType.Success)
                        {
                            ActivityItems = response.Result;
                            FilterActivityData("");
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(response.Message, "");
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Filled from the result's value by LoadDueDateApiAsync; a failed call keeps the previous
        /// value.
        /// </summary>
        public ScheduleValueDueDateModel _DueDateScheduleModel { get; set; }

        /// <summary>
        /// Asks the server for the due date matching the chosen user, activity type, deadline and
        /// summary. Returns true only when that succeeded and the value was stored. It runs no
        /// connectivity check first.
        /// </summary>
        public async Task<bool> LoadDueDateApiAsync(int userId, int activityTypeId, string deadlineDate, string summary)
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                using (LeadService objService = new LeadService())
                {
                    var response = await objService.ScheduleDueDateOnActivityChange(userId, activityTypeId, deadlineDate, summary);

                    if (response != null)
                    {
                        if (response.Result != null && response.Status == StatusType.Success)
                        {
                            _DueDateScheduleModel = response.Result.value;
                            tcs.SetResult(true);
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(response.Message, "");
                            tcs.SetResult(false);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
                tcs.TrySetResult(false);
            }
            // As when saving, a null response gives false.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Set by DefaultGetApiAsync on success; null until then.
        /// </summary>
        public DefaultGetCreateScheduleModel _DefaultScheduleModel { get; set; }

        /// <summary>
        /// Fetches the form's defaults and returns true once they are stored; a failure shows the
        /// server's message and returns false.
        /// </summary>
        public async Task<bool> DefaultGetApiAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                using (LeadService objService = new LeadService())
                {
                    var response = await objService.DefaultGetSchedule();

                    if (response != null)
                    {
                        if (response.Result != null && response.Status == StatusType.Success)
                        {
                            _DefaultScheduleModel = response.Result;
                            tcs.SetResult(true);
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(response.Message, "");
                            tcs.SetResult(false);
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
                tcs.TrySetResult(false);
            }
            // Has effect only when nothing set the result, that is on a null response.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }
        #endregion METHODS
    }
}
