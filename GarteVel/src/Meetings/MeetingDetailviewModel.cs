/*
 * Holds the state for a meeting detail screen: the meeting, its messages, followers, attendees,
 * activity types and queued message attachments. Local reads come from DataManager stores filtered
 * by the meeting's id. The async methods call MeetingService, UserService or LeadService, then
 * refresh the local lists or set properties from the reply. Item has to be set first, through
 * GetItem (matching RefId) or LoadApiAsync, because most other methods read Item.Id. Each API
 * method checks the network first, catches and logs exceptions, and reports failure through its
 * return value, an alert or an unchanged property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Services;
using GarteVel.ViewModels;

namespace GarteVel.Meetings
{
    public class MeetingDetailviewModel :  BaseViewModel
    {

        #region FollowModel

        /// <summary>
        /// Attachments queued for the next SendMessage; each one is uploaded before the message is
        /// posted. The constructor makes it empty, not null.
        /// </summary>
        public List<MessageAttachmentModel> MessageAttachments { get; set; }

        /// <summary>
        /// Public backing property for Item; the Item accessors pass straight through with no lazy
        /// creation, so Item stays null until it is assigned.
        /// </summary>
        public MeetingModel _item { get; set; }
        public MeetingModel Item { get { return _item; } set { _item = value; } }

        /// <summary>
        /// Picks the first locally stored meeting whose Id equals RefId, and sets Item to null if
        /// none matches. If the store read throws, the exception is logged and Item keeps its
        /// previous value.
        /// </summary>
        public void GetItem()
        {
            try
            {
                Item = DataManager<MeetingModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #region MeetingScheduleModel

        private List<MeetingScheduleModel> _meetingScheduleActivityItems { get; set; }
        /// <summary>
        /// Set to an empty list by the constructor. Nothing else in this class fills it.
        /// </summary>
        public List<MeetingScheduleModel> MeetingScheduleActivityItems
        {
            get
            {
                return _meetingScheduleActivityItems;
            }
            set
            {
                _meetingScheduleActivityItems = value;
            }
        }



        /// <summary>
        /// Null until LoadActivityApiAsync gets a successful reply.
        /// </summary>
        public List<ActivityTypesModel> ActivityItems;

        #endregion

        #region MeetingMessagesModel

        private List<MeetingMessageModel> _meetingMessageItems { get; set; }
        public List<MeetingMessageModel> MeetingMessageItems
        {
            get
            {
                // The first read loads messages from the local store. If that load fails, for
                // example because Item is still null, the backing list stays null, the getter
                // returns null, and the next read tries again.
                if(_meetingMessageItems == null)
                {
                    GetMessages();
                }
                return _meetingMessageItems;
            }
            set
            {
                _meetingMessageItems = value;
            }
        }

        #endregion

        #region Meeting Attendee Model
        /// <summary>
        /// Set only by GetAttendeeNameDetailsApiAsync, and null until that call succeeds.
        /// </summary>
        public List<BaseTitleModel> MeetingAttendeesItems { get; set; }
        private List<MeetingFollowerModel> _meetingFollowerItems { get; set; }
        public List<MeetingFollowerModel> MeetingFollowerItems
        {
            get
            {
                // Loads followers lazily, in the same way as messages. It relies on Item being
                // set, and returns null after a failed load.
                if (_meetingFollowerItems == null)
                {
                    GetFollowers();
                }
                return _meetingFollowerItems;
            }
            set
            {
                _meetingFollowerItems = value;
            }
        }

        #endregion

        /// <summary>
        /// Messages and followers are left null so that their first read triggers the lazy local
        /// load.
        /// </summary>
        public MeetingDetailviewModel()
        {
            MessageAttachments = new List<MessageAttachmentModel>();
            MeetingScheduleActivityItems = new List<MeetingScheduleModel>();
        }

        /// <summary>
        /// Replaces the follower list with the stored followers whose RefId equals Item.Id. For
        /// example, with Item.Id 7, only followers stored with RefId 7 are kept. A null Item throws
        /// while the list is built, and the exception is logged, so the previous list remains.
        /// </summary>
        public void GetFollowers()
        {
            try
            {
                _meetingFollowerItems = DataManager<MeetingFollowerModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void GetMessages()
        {
            try
            {
                // Stored messages for this meeting are sorted newest first by CreateDate and
                // replace the current list. On an exception, the exception is logged and the list
                // is left unchanged.
                _meetingMessageItems = DataManager<MeetingMessageModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(x => x.CreateDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region Api Call Methods

        /// <summary>
        /// Called to get meeting data from Api
        /// </summary>
        public async Task LoadApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                // Api Calling for The Meetings.
                using (var objService = new MeetingService())
                {
                    // The meeting is fetched by RefId, not by Item, so this call works before Item
                    // is set.
                    ServiceResult<MeetingModel> objResult = await objService.GetMeetingById(RefId);
                    if (objResult != null)
                    {
                        // The result is stored with InsertOrReplace before Item is assigned, so
                        // repeated loads do not duplicate the record and a later GetItem finds the
                        // same meeting. A success reply with a null result shows the reply's
                        // message.
                        if (objResult.Result != null && objResult.Status == StatusType.Success)
                        {
                            DataManager<MeetingModel>.Instance.InsertOrReplace(objResult.Result);
                            Item = objResult.Result;
                        }
                        else
                        {
                            // Showing Alert for Error Message. 
                            NotifierHelper.ShowAlert(objResult.Message);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Ex.LogException();
            }
        }

        /// <summary>
        /// Called To Get Messages From Api.
        /// </summary>
        public async Task LoadMessageAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                // Item and its MessageIds must be non-null. Otherwise the call throws before the
                // request is sent, and the exception is logged.
                using (var objService = new MeetingService())
                {
                    // Api Calling 
                    ServiceResult<List<MeetingMessageModel>> objResult = await objService.GetMeetingMessageByMessageIds(Item.Id, Item.MessageIds.ToArray());
                    if (objResult != null)
                    {
                        // On success, the list is re-read from the local store for this meeting,
                        // newest first, instead of being taken from objResult.Result.
                        if (objResult.Status == StatusType.Success )
                        {
                            MeetingMessageItems = DataManager<MeetingMessageModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(x => x.CreateDate).ToList();
                        }
                        else
                        {
                            // Unlike LoadApiAsync, an empty error message shows no alert here.
                            if (!objResult.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(objResult.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Called To Get Follower From Api.
        /// </summary>
        public async Task LoadFollowerAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                // Item and its MessageFollowerIds must be non-null, or the exception is logged
                // before any request is sent.
                using (var objService = new MeetingService())
                {
                    // Api Calling 
                    ServiceResult<List<MeetingFollowerModel>> objResult = await objService.GetMeetingFollowers(Item.Id, Item.MessageFollowerIds.ToArray());
                    if (objResult != null)
                    {
                        // Success requires a non-null result, but the list is then rebuilt from
                        // the local store through GetFollowers rather than from the reply.
                        if (objResult.Status == StatusType.Success && objResult.Result != null)
                        {
                            GetFollowers();
                        }
                        else
                        {
                            if (!objResult.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(objResult.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// Called To Delete Follower From Api.
        /// </summary>
        public async Task<bool> UnFollowMeetingAsync(int userId)
        {
            // The completion source lets early exits and the final return share one result; if the
            // reply is null or the call throws, the final return completes it with false.
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                // When offline, the method returns before the indicator is shown, but the finally
                // block still dismisses it.
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                // Showing Loading.
                LoadingIndicator.Show();

                // Api calling... 
                using (var objService = new MeetingService())
                {
                    // The user is removed from this meeting's followers. Success depends only on
                    // the status, not on the boolean result.
                    ServiceResult<bool> objServiceResult = await objService.MeetingDeleteFollower(Item.Id, userId);
                    if (objServiceResult != null)
                    {
                        if (objServiceResult.Status == StatusType.Success)
                        {
                            // Followers are re-read from the local store before true is returned.
                            GetFollowers();
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!objServiceResult.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(objServiceResult.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Hide Loading.
                LoadingIndicator.Dismiss();
            }
            // TrySetResult is a no-op when the failure branch already set false. For example, an
            // error status sets false in that branch and this line changes nothing. It completes
            // the task with false only for a null reply or an exception.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Called To Add Follower From Api.
        /// </summary>
        public async Task<bool> FollowMeetingAsync(int followerId)
        {
            // Uses the same completion-source pattern as UnFollowMeetingAsync.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show();

                using (var objService = new MeetingService())
                {
                    // Api Calling...
                    ServiceResult<bool> objServiceResult = await objService.MeetingCreateFollower(Item.Id, new int[] { followerId });
                    // Unlike unfollowing, success here also requires the reply's boolean result to
                    // be true; a success status with false counts as failure.
                    if (objServiceResult != null)
                    {
                        if (objServiceResult.Status == StatusType.Success && objServiceResult.Result)
                        {
                            // The follower list is refreshed from the local store, so it reflects
                            // the store rather than the reply.
                            GetFollowers();
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!objServiceResult.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(objServiceResult.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // This block runs on every exit path, including the offline return before Show.
                LoadingIndicator.Dismiss();
            }
            // Completes with false for a null reply or a caught exception, and does nothing if the
            // task is already set.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Called To Delete Meeting From Api.
        /// </summary>
        public async Task<bool> DeleteMeetingAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                // The task completes only from the button callback; choosing No, being offline,
                // a null reply or an exception completes it with false.
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteMeetingAlert, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
                {
                    try
                    {
                        // obj is true only when the Yes button is chosen.
                        if (obj)
                        {
                            // Returning here still runs the finally block, which completes the
                            // task with false.
                            if (!ConnectivityHelper.IsNetworkAvailable(true))
                            {
                                return;
                            }
                            LoadingIndicator.Show();

                            using (var objService = new MeetingService())
                            {
                                ServiceResult<bool> objServiceResult = await objService.DeleteMeeting(Item.Id);
                                // Dismissed straight after the call; an exception inside the
                                // callback is caught below, which also dismisses the indicator.
                                LoadingIndicator.Dismiss();

                                if (objServiceResult != null)
                                {
                                    // Both a success status and a true result are needed; a
                                    // success status with false is treated as failure.
                                    if (objServiceResult.Status == StatusType.Success && objServiceResult.Result)
                                    {
                                        tcs.SetResult(true);
                                    }
                                    else
                                    {
                                        tcs.SetResult(false);
                                        if (!objServiceResult.Message.IsEmpty())
                                        {
                                            NotifierHelper.ShowAlert(objServiceResult.Message);
                                        }
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoadingIndicator.Dismiss();
                        ex.LogException();
                    }
                    finally
                    {
                        // Ensures the awaiting caller always gets a result once the callback runs,
                        // whatever path the callback took.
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
        /// Called To Post Message From Api.
        /// </summary>
        public async Task<bool> SendMessage(string message)
        {
            // Uses the same completion-source pattern as the follow methods, but has no finally
            // block, so each exit path dismisses the indicator itself.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show();
                using (var objService = new MeetingService())
                {
                    // Uploading Attachments...
                    List<int> lstAttachmentIds = new List<int>();
                    // Each attachment is uploaded one after another before the message, and its
                    // returned id is attached; a failed upload ends the send, and a null reply
                    // throws, so the whole send fails.
                    if (MessageAttachments?.Count > 0)
                    {
                        foreach (MessageAttachmentModel item in MessageAttachments)
                        {
                            // The meeting id, file name and image data are sent for each
                            // attachment, and the id in the reply is collected for the message.
                            var res = await objService.UploadAttachment(Item.Id, item.FileName, item.ImageData);
                            if (res.Status != StatusType.Success)
                            {
                                // Dismissed here because this early return skips the dismiss that
                                // follows the send call.
                                LoadingIndicator.Dismiss();
                                tcs.SetResult(false);
                                return await tcs.Task;
                            }
                            lstAttachmentIds.Add(res.Result);
                        }
                    }
                    // When there are no attachments, an empty id array is sent.
                    ServiceResult<MeetingMessageModel> objServiceResult = await objService.MeetingSendMessage(Item.Id, message, lstAttachmentIds.ToArray());
                    LoadingIndicator.Dismiss();
                    if (objServiceResult != null)
                    {
                        if (objServiceResult.Status == StatusType.Success)
                        {
                            // Messages are re-read from the local store, newest first, before true
                            // is returned.
                            GetMessages();
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            if (!objServiceResult.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(objServiceResult.Message);
                            }
                            tcs.SetResult(false);
                        }
                    }
                    // Covers a null reply. After the failure branch has already set false, this
                    // line does nothing.
                    tcs.TrySetResult(false);
                    return await tcs.Task;
                }
            }
            catch (Exception ex)
            {
                // Any exception, from an upload or from the send, ends with false and the
                // indicator dismissed.
                tcs.SetResult(false);
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            return await tcs.Task;
        }
        #endregion

        #region Api Call Methods

        /// <summary>
        /// Called To Search Users From Api.
        /// </summary>
        public async Task<List<UserSearchModel>> GetUserSearchAsync(string name)
        {
            // Returns null when offline, on a failed or null reply, or on an exception. No alert
            // is shown for a failed reply, so callers only see the null.
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return null;
                }
                using (var objService = new UserService())
                {
                    ServiceResult<List<UserSearchModel>> objResult = await objService.GetUserSearchByName(name);
                    if (objResult != null)
                    {
                        if (objResult.Status == StatusType.Success && objResult.Result != null)
                        {
                            return objResult.Result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return null;
        }

        /// <summary>
        /// Called To Add Follower From Api.
        /// </summary>
        public async Task<UserSearchModel> CreateFollowerBySearchAsync(String name, String email)
        {
            try
            {
                // The email is checked before connectivity, so an invalid email shows the alert
                // even when offline.
                if (!email.EmailIsValid())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.InvalidEmail);
                    return null;
                }
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return null;
                }
                LoadingIndicator.Show();
                using (var objService = new UserService())
                {
                    ServiceResult<UserSearchModel> objResult = await objService.AddUserSearchByName(name, email);
                    LoadingIndicator.Dismiss();
                    // A null reply, a failure status or a null result all give null without an
                    // alert.
                    if (objResult != null && objResult.Status == StatusType.Success && objResult.Result != null)
                    {
                        return objResult.Result;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return null;
        }

        /// <summary>
        /// Called To Get Attendee Details From Api.
        /// </summary>
        public async Task GetAttendeeNameDetailsApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (var objUserService = new MeetingService())
                {
                    // Sends the meeting id with Item.PartnerIds; a null Item throws, and the
                    // exception is logged.
                    ServiceResult<List<BaseTitleModel>> objResult = await objUserService.GetAttendeeNameDetails(Item.Id, Item.PartnerIds);
                    if (objResult != null)
                    {
                        // On failure, the reply's message is shown even when it is empty, unlike
                        // the follower and message loaders.
                        if (objResult.Result != null && objResult.Status == StatusType.Success)
                        {
                            MeetingAttendeesItems = objResult.Result;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objResult.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Requests activity types through LeadService with an empty name and the given resmodelId.
        /// The result is stored in ActivityItems only on success with a non-null result; otherwise
        /// the reply's message is shown.
        /// </summary>
        public async Task LoadActivityApiAsync(int resmodelId)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                // Api Calling Options 
                using (var objUserService = new LeadService())
                {
                    //Api Calling
                    ServiceResult<List<ActivityTypesModel>> objResult = await objUserService.GetActivitySearchByName(string.Empty, resmodelId);
                    if (objResult != null)
                    {
                        if (objResult.Result != null && objResult.Status == StatusType.Success)
                        {
                            ActivityItems = objResult.Result;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objResult.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
