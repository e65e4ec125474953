/*
 * Backs tag selection for a meeting. It reads tags from the DataManager cache, filters them by
 * title, creates new tags and saves the chosen tags onto the meeting through MeetingService. Item
 * and Items both load lazily from the cache, Item by matching RefId. LoadTagAsync refreshes Items
 * from the cache after a successful server call and resets FilterItems, and CreateTagAsync runs it
 * after a new tag is made. UpdateTask sends the meeting's existing fields together with the Ids of
 * SelectedTagItems as an update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class MeetingTagViewModel : BaseViewModel
    {
        public MeetingModel _item { get; set; } = null;
        public MeetingModel Item
        {
            get
            {
                if (_item == null)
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

        public List<MeetingTagModel> _items { get; set; } = null;
        /// <summary>
        /// Loaded from the DataManager cache on first read; assigning null makes the next read load
        /// it again.
        /// </summary>
        public List<MeetingTagModel> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = DataManager<MeetingTagModel>.Instance.GetAll();
                }
                return _items;
            }
            set
            {
                _items = value;
            }
        }
        public List<MeetingTagModel> FilterItems { get; set; }
        public List<MeetingTagModel> SelectedTagItems { get; set; }

        public MeetingTagViewModel()
        {
            FilterItems = new List<MeetingTagModel>();
            SelectedTagItems = new List<MeetingTagModel>();
        }

        /// <summary>
        /// Matches Title as a case-insensitive substring. An empty search makes FilterItems the
        /// same list object as Items. A null Title throws, the exception is logged and FilterItems
        /// keeps its previous value.
        /// </summary>
        public void FilterData(string searchText = "")
        {
            try
            {
                if (!StringExtension.IsEmpty(searchText))
                {
                    FilterItems = Items.Where(x => x.Title.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    FilterItems = Items;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadTagAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (MeetingService objService = new MeetingService())
                {
                    ServiceResult<List<MeetingTagModel>> objUserDataModel = await objService.GetAllMeetingTags();
                    if (objUserDataModel != null)
                    {
                        if (objUserDataModel.Status == StatusType.Success)
                        {
                            // The tags are re-read from the DataManager cache rather than taken
                            // from the result's Result. FilterData then resets FilterItems to the
                            // full list.
                            Items = DataManager<MeetingTagModel>.Instance.GetAll();
                            FilterData();
                            return;
                        }
                        NotifierHelper.ShowAlert(objUserDataModel.Message, "", "");
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns true only when the service reports Success, after reloading tags through
        /// LoadTagAsync, which runs its own connectivity check and alerts. No network, a null or
        /// failed result, or an exception gives false. The indicator is dismissed on both the
        /// normal and the exception path.
        /// </summary>
        public async Task<bool> CreateTagAsync(string tag)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return false;
                }

                LoadingIndicator.Show("Loading...");
                using (MeetingService objService = new MeetingService())
                {
                    ServiceResult<MeetingTagModel> objUserDataModel = await objService.CreateTaskTag(tag);
                    LoadingIndicator.Dismiss();
                    if (objUserDataModel != null && objUserDataModel.Status == StatusType.Success)
                    {
                        await LoadTagAsync();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            return false;
        }

        /// <summary>
        /// Sends an update built from the cached meeting with its tags replaced by the Ids of
        /// SelectedTagItems. The result is true only for Success status together with a true
        /// Result.
        /// </summary>
        public async Task<bool> UpdateTask()
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                LoadingIndicator.Show("Loading...");
                // Most fields are read from _item directly, while Reminder and the meeting Id go
                // through Item. The dates and duration become strings through ToString() in the
                // current culture.
                CreateMeetingRequest objRequest = new CreateMeetingRequest
                {
                    Allday = _item.AllDay,
                    Duration = _item.Duration.ToString(),
                    EndDate = _item.StopDate.ToString(),
                    Reminder = Item.ReminderIds,
                    Location = _item.Location,
                    StartDate = _item.StartDate.ToString(),
                    Name = _item.Name,
                    TagIds = SelectedTagItems.Select(x => x.Id).ToList()
                };
                using (MeetingService objService = new MeetingService())
                {
                    ServiceResult<bool> objMeetingModel = await objService.UpdateMeeting(Item.Id, objRequest);
                    LoadingIndicator.Dismiss();
                    // A null service result leaves tcs unset here; it is completed with false below.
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
                }
            }
            catch (Exception ex)
            {
                // Dismisses the indicator when an exception follows Show, then completes with
                // false.
                LoadingIndicator.Dismiss();
                ex.LogException();
                tcs.TrySetResult(false);
            }
            tcs.TrySetResult(false);
            return await tcs.Task;
        }
    }
}
