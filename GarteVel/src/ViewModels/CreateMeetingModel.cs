/*
 * Backs the meeting create and edit screen. It keeps reminder and attendee lists, filters them by
 * title text and marks which entries are selected. It sends create, update and delete calls
 * through MeetingService. Both lists start from the DataManager cache when the object is built,
 * and LoadReminderApiAsync and GetSearchAttendeeNameApiAsync replace them when the server reports
 * success. The meeting being edited is found by RefId, either lazily through Item or directly in
 * the update call. Each server method checks connectivity first, shows the service's message on
 * failure and logs exceptions.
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

namespace GarteVel.ViewModels
{
    public class CreateMeetingModel : BaseViewModel
    {
        /// <summary>
        /// Chosen reminders. FilterReminderData recomputes IsSelected flags only while this list
        /// holds at least one entry, matching on Id.
        /// </summary>
        public List<ReminderModel> SelecteReminderIds;
        public List<ReminderModel> ReminderFiltertems;
        /// <summary>
        /// Filled from the DataManager cache when the object is built; LoadReminderApiAsync
        /// replaces it with the server list on success.
        /// </summary>
        public List<ReminderModel> ReminderItems = DataManager<ReminderModel>.Instance.GetAll().ToList();
        public List<int> AttendeeIds;
        public List<AllAttendeesModel> AttendeeFiltertems;
        /// <summary>
        /// Filled the same way as ReminderItems. GetSearchAttendeeNameApiAsync replaces it but does
        /// not refilter, so AttendeeFiltertems keeps the old list until AttendeeReminderData runs
        /// again.
        /// </summary>
        public List<AllAttendeesModel> AttendeeItems = DataManager<AllAttendeesModel>.Instance.GetAll().ToList();

        public CreateMeetingModel()
        {
            SelecteReminderIds = new List<ReminderModel>();
        }

        public MeetingModel _item { get; set; }
        /// <summary>
        /// On first read, looks up the meeting whose Id equals RefId in the DataManager cache. If
        /// none matches, _item stays null and the lookup repeats on the next read.
        /// </summary>
        public MeetingModel Item
        {
            get
            {
                if(_item == null)
                {
                    _item = DataManager<MeetingModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
                }
                return _item;
            }
            set
            {
                _item = value;
            }
        }
        /// <summary>
        /// Attendees counted as selected. AttendeeReminderData reads this for every listed item, so
        /// it has to be assigned before that method runs on a non-empty list.
        /// </summary>
        public List<AllAttendeesModel> SelectAttendeeIds { get; set; }

        /// <summary>
        /// Builds AttendeeFiltertems by a case-insensitive substring match on Title and drops items
        /// with no title; an empty search uses the whole AttendeeItems list as is. For example, the
        /// text "Sync" matches the title "weekly sync" because both sides are lowercased. Each
        /// item's IsSelected is then set from whether its Id appears in SelectAttendeeIds.
        /// </summary>
        public void AttendeeReminderData(string searchText = "")
        {
            if (!StringExtension.IsEmpty(searchText))
            {
                AttendeeFiltertems = AttendeeItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                AttendeeFiltertems = AttendeeItems;
            }
            AttendeeFiltertems = AttendeeFiltertems.Select(x =>
            {
                x.IsSelected = SelectAttendeeIds.Any(c => c.Id == x.Id);
                return x;
            }).ToList();
        }

        public List<UserSearchModel> _items { get; set; } = null;
        /// <summary>
        /// A plain wrapper around _items with no lazy loading, unlike Item.
        /// </summary>
        public List<UserSearchModel> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
            }
        }
        public List<UserSearchModel> FilterItems { get; set; }
        /// <summary>
        /// Filters ReminderItems the same way AttendeeReminderData filters attendees. The
        /// IsSelected pass is skipped when SelecteReminderIds is empty, so flags are not recomputed
        /// in that case.
        /// </summary>
        public void FilterReminderData(string searchText = "")
        {
            if (!StringExtension.IsEmpty(searchText))
            {
                ReminderFiltertems = ReminderItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                ReminderFiltertems = ReminderItems;
            }
            if (SelecteReminderIds.Count > 0)
            {
                ReminderFiltertems = ReminderFiltertems.Select(x =>
                {
                    x.IsSelected = SelecteReminderIds.Any(c => c.Id == x.Id);
                    return x;
                }).ToList();
            }
        }

        public DateTime _startDate { get; set; }
        public DateTime _endDate { get; set; }
        /// <summary>
        /// Validates the request in a fixed order and stops at the first failed check with an alert
        /// and false. If every check passes, it converts the dates and then calls UpdateMeeting for
        /// RefId or CreateMeeting. IsDuplicate forces the create path even when IsUpdateTask is
        /// true. The TaskCompletionSource only holds the result: every path sets it before
        /// awaiting, so the awaits finish at once.
        /// </summary>
        public async Task<bool> CreateOrUpdateMeetingAsync(CreateMeetingRequest request, bool IsUpdateTask, bool IsDuplicate = false)
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                // Fires only when Allday is set and Name, StartDate and EndDate are all empty; in
                // every other case the checks below take over.
                if (request.Allday == true && string.IsNullOrEmpty(request.Name) && string.IsNullOrEmpty(request.StartDate) && string.IsNullOrEmpty(request.EndDate))
                {
                    NotifierHelper.ShowAlert(string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Global_Name + "\n- " + LocalizationResources.Global_StartDate + "\n- " + LocalizationResources.Global_EndDate), "", "");
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                // Needs both fields to be empty. A missing StartDate on its own is reported by the
                // StartDate check further down.
                if (string.IsNullOrEmpty(request.Name) && string.IsNullOrEmpty(request.StartDate))
                {
                    NotifierHelper.ShowAlert(string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Global_Name + "\n- " + LocalizationResources.Global_StartDate), "", "");
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (request.AttendeesIds.Count == 0)
                {
                    // Reached when AttendeesIds is empty. A null list throws on Count before this
                    // point, and the catch returns false.
                    NotifierHelper.ShowAlert(LocalizationResources.AttendeesEmpty, "", "");
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (StringExtension.IsEmpty(request.StartDate))
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectStartDate, "", "");
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (StringExtension.IsEmpty(request.EndDate))
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectEndDate, "", "");
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                // A duplicate is saved as a new meeting, so the update path is switched off.
                if (IsDuplicate) { IsUpdateTask = false; }

                // Input is read in the device culture and converted from local time to UTC; a
                // string that does not parse throws and ends in false. An empty EndDate is
                // stopped by the checks above.
                _startDate = TimeZoneInfo.ConvertTimeToUtc(Convert.ToDateTime(request.StartDate));
                _endDate = TimeZoneInfo.ConvertTimeToUtc(Convert.ToDateTime(request.EndDate));
               
                // Formats the UTC values with a 12-hour clock and an AM/PM marker in the current
                // culture, so 14:30 UTC becomes 02:30 PM in the time part. The request then
                // carries these strings in place of the input.
                request.StartDate = _startDate.ToString("dd MMM yyyy hh:mm tt");
                request.EndDate = _endDate.ToString("dd MMM yyyy hh:mm tt");

                LoadingIndicator.Show("Loading...");
                using (MeetingService objService = new MeetingService())
                {
                    ServiceResult<bool> objAttendeesModel;
                    if (IsUpdateTask)
                    {
                        // Updates use RefId directly, not Item.Id.
                        objAttendeesModel = await objService.UpdateMeeting(RefId, request);
                    }
                    else
                    {
                        objAttendeesModel = await objService.CreateMeeting(request);
                    }
                    LoadingIndicator.Dismiss();
                    if (objAttendeesModel != null)
                    {
                        // Success needs both a true Result and Success status; otherwise the
                        // service's message is shown.
                        if (objAttendeesModel.Result && objAttendeesModel.Status == StatusType.Success)
                        {
                            tcs.SetResult(true);
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objAttendeesModel.Message, "", "");
                            tcs.SetResult(false);
                        }
                    }
                    // Does nothing when a result was already set above; completes with false when
                    // the service returned null.
                    tcs.TrySetResult(false);
                    return await tcs.Task;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                tcs.TrySetResult(false);
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Fetches reminders from the server. On success it replaces ReminderItems and calls
        /// FilterReminderData with no search text, so ReminderFiltertems becomes the whole new list
        /// with selection flags reapplied. A null Result or a non-success status shows the service
        /// message. No network or a null wrapper returns without changing anything.
        /// </summary>
        public async Task LoadReminderApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (MeetingService objUserService = new MeetingService())
                {
                    ServiceResult<List<ReminderModel>> objTasks = await objUserService.GetReminder();
                    if (objTasks != null)
                    {
                        if (objTasks.Result != null && objTasks.Status == StatusType.Success)
                        {
                            ReminderItems = objTasks.Result;
                            FilterReminderData();
                            return;
                        }
                        NotifierHelper.ShowAlert(objTasks.Message, "", "");
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Asks for confirmation first and awaits the callback's outcome; choosing No, having no
        /// network or a null result completes it with false.
        /// </summary>
        public async Task<bool> DeleteMeetingAsync()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
               
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteMeetingAlert, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
                {
                    // Choosing No, having no network or a null result completes tcs with false; an
                    // exception inside the callback never completes it.
                    if (obj)
                    {
                        if (!ConnectivityHelper.IsNetworkAvailable(true))
                        {
                            tcs.TrySetResult(false);
                            return;
                        }

                        LoadingIndicator.Show("Loading...");
                        using (MeetingService objService = new MeetingService())
                        {
                            // Item resolves the meeting from RefId through the DataManager cache
                            // on first use.
                            ServiceResult<bool> objMeetingModel = await objService.DeleteMeeting(Item.Id);
                            LoadingIndicator.Dismiss();

                            if (objMeetingModel != null)
                            {
                                if (objMeetingModel.Status == StatusType.Success && objMeetingModel.Result)
                                {
                                    tcs.SetResult(true);
                                }
                                else
                                {
                                    tcs.SetResult(false);
                                    if (!objMeetingModel.Message.IsEmpty())
                                    {
                                        NotifierHelper.ShowAlert(objMeetingModel.Message, "", "");
                                    }
                                }
                            }
                            tcs.TrySetResult(false);
                        }
                    }
                    else
                    {
                        tcs.TrySetResult(false);
                    }
                }, "");
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return await tcs.Task;
        }

        /// <summary>
        /// On success, replaces AttendeeItems with the server list without refiltering;
        /// AttendeeReminderData has to run afterwards to rebuild AttendeeFiltertems. Failure paths
        /// match LoadReminderApiAsync: an alert for a failed status or null Result, and a silent
        /// return for no network or a null wrapper.
        /// </summary>
        public async Task GetSearchAttendeeNameApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (MeetingService objUserService = new MeetingService())
                {
                    ServiceResult<List<AllAttendeesModel>> objTasks = await objUserService.GetAttendeeName();
                    if (objTasks != null)
                    {
                        if (objTasks.Result != null && objTasks.Status == StatusType.Success)
                        {
                            AttendeeItems = objTasks.Result;
                            return;
                        }
                        NotifierHelper.ShowAlert(objTasks.Message, "", "");
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
