/*
 * Backs an opportunity detail screen. It holds one OpportunityModel, loads it from
 * OpportunityService by RefId, and keeps lists of messages, followers, schedules and stages that
 * are rebuilt from DataManager<T>.Instance.GetAll() filtered by the opportunity id. Most actions
 * follow one pattern: check the network, show the loading indicator, call a service, and on
 * success re-read the matching local list. On failure they alert with the server message, and
 * exceptions are logged rather than thrown. Item is the shared state, so LoadOpportunityAsync, or
 * assigning Item, must happen before the methods that read Item.Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    /// <summary>
    /// Many methods read Item.Id inside their try block. With Item still null they throw there, log
    /// the exception and return their failure value.
    /// </summary>
    public class OpportunityDetailViewModel : BaseViewModel
    {
        public OpportunityDetailViewModel()
        {
            // Starts as an empty list, so SendMessage uploads whatever has been added here by the
            // time it is called.
            MessageAttachments = new List<MessageAttachmentModel>();
        }
       
       

        public List<MessageAttachmentModel> MessageAttachments { get; set; }
        private OpportunityModel _item { get; set; }
        public OpportunityModel Item
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
                // Assigning null stores the null but keeps the previous HideMarkWon and
                // HideMarkLost values.
                if (value != null)
                {
                    // Example: Active with Probability 100 hides Mark Won and shows Mark Lost.
                    // Active with 50 shows both. Inactive with 40 hides both. Inactive with 100
                    // hides Won and shows Lost. If Probability holds a fraction, the int cast
                    // truncates it, so 99.5 counts as below 100.
                    HideMarkWon = !Item.Active || (int)Item.Probability == 100;
                    HideMarkLost = !Item.Active && (int)Item.Probability < 100;

                }
            }
        }
        
        public bool HideMarkWon { get; set; }
        public bool HideMarkLost { get; set; }

        private List<OpportunityMessageModel> _leadMessageItems { get; set; }
        /// <summary>
        /// Only SendMessage and GetMessages refresh this list in place. Reading it while it is null
        /// triggers a fetch.
        /// </summary>
        public List<OpportunityMessageModel> OpportunityMessageItems
        {
            get
            {
                // If GetMessages fails, for example because Item is null, the field stays null.
                // The getter then returns null and the next read tries again.
                if (_leadMessageItems == null)
                {
                    GetMessages();
                }
                return _leadMessageItems;
            }
            set
            {
                _leadMessageItems = value;
            }
        }

        private List<OpportunityFollowerModel> _leadFollowerItems { get; set; }
        /// <summary>
        /// The first read fills this list lazily. Later refreshes come from GetFollowers, which
        /// replaces it.
        /// </summary>
        public List<OpportunityFollowerModel> OpportunityFollowerItems
        {
            get
            {
                if (_leadFollowerItems == null)
                {
                    // This first fill filters by RefId rather than Item.Id, so it does not depend
                    // on Item being set.
                    _leadFollowerItems = DataManager<OpportunityFollowerModel>.Instance.GetAll().Where(x => x.RefId == RefId).ToList();
                }
                return _leadFollowerItems;
            }
            set
            {
                _leadFollowerItems = value;
            }
        }

        private List<LeadScheduleModel> _opportunityScheduleItems { get; set; }
        public List<LeadScheduleModel> OpportunityScheduleItems
        {
            get
            {
                if (_opportunityScheduleItems == null)
                {
                    GetSchedule();
                }
                return _opportunityScheduleItems;
            }
            set
            {
                _opportunityScheduleItems = value;
            }
        }

        private List<BaseTitleModel> _MarkLostReasonsItems { get; set; }
        /// <summary>
        /// Stays null until GetMarkLostReasonAsync or CreateMarkLostReasonAsync succeeds.
        /// SubmitMarkLostReasonAsync looks reason titles up here.
        /// </summary>
        public List<BaseTitleModel> MarkLostReasonsItems
        {
            get
            {
                return _MarkLostReasonsItems;
            }
            set
            {
                _MarkLostReasonsItems = value;
            }
        }

        public List<OpportunityStageModel> _OpportunityStageItems { get; set; }
        /// <summary>
        /// Holds every stage, unfiltered. It is filled from DataManager on first read and replaced
        /// by LoadOpportunityStageAsync after a successful fetch.
        /// </summary>
        public List<OpportunityStageModel> OpportunityStageItems
        {
            get
            {
                if (_OpportunityStageItems == null)
                {
                    _OpportunityStageItems = DataManager<OpportunityStageModel>.Instance.GetAll().ToList();
                }
                return _OpportunityStageItems;
            }
            set
            {
                _OpportunityStageItems = value;
            }
        }

        #region Methods

        /// <summary>
        /// Replaces OpportunityFollowerItems with the followers whose RefId equals Item.Id. If this
        /// throws, the assignment does not happen and the old list stays.
        /// </summary>
        public void GetFollowers()
        {
            try
            {
                OpportunityFollowerItems = DataManager<OpportunityFollowerModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).ToList();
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
                // OrderByDescending on CreateDate puts the newest message first. A failure leaves
                // the previous list in place.
                _leadMessageItems = DataManager<OpportunityMessageModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(x => x.CreateDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void GetSchedule()
        {
            try
            {
                // Schedules use LeadScheduleModel and are sorted newest first by CreateDate, the
                // same as messages.
                _opportunityScheduleItems = DataManager<LeadScheduleModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(x => x.CreateDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Fetches the opportunity by RefId. Only a response with Success status and a non-null
        /// Result replaces Item. Any other response leaves Item and the lists unchanged.
        /// </summary>
        public async Task LoadOpportunityAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                using (var objService = new OpportunityService())
                {
                    var dd = await objService.GetOpportunityById(RefId);

                    if (dd != null && dd.Status == StatusType.Success && dd.Result != null)
                    {
                        // Assigning through the Item setter recomputes the hide flags. The three
                        // list rebuilds must follow this line because each filters by the new
                        // Item.Id.
                        Item = dd.Result;
                        GetFollowers();
                        GetSchedule();
                        GetMessages();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Asks the server for the messages listed in Item.MessageIds, then rebuilds the list from
        /// DataManager instead of reading dd.Result. A success status alone triggers the rebuild.
        /// </summary>
        public async Task LoadMessageAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                using (var objService = new OpportunityService())
                {
                    var dd = await objService.GetOpportunityMessageByMessageIds(Item.Id, Item.MessageIds.ToArray());
                    if (dd != null)
                    {
                        if (dd.Status == StatusType.Success)
                        {
                            GetMessages();
                        }
                        else if (!dd.Message.IsEmpty())
                        {
                            // Alerts only when the server sent a non-empty message. Otherwise a
                            // failure is silent.
                            NotifierHelper.ShowAlert(dd.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public async Task LoadFollowerAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                using (var objService = new OpportunityService())
                {
                    // Uses Item.MessageFollowerIds as the ids to fetch. A refresh needs both a
                    // Success status and a non-null Result.
                    var dd = await objService.GetOpportunityFollowers(Item.Id, Item.MessageFollowerIds.ToArray());
                    if (dd != null)
                    {
                        if (dd.Status == StatusType.Success && dd.Result != null)
                        {
                            GetFollowers();
                        }
                        else if (!dd.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(dd.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public async Task LoadScheduleAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                // Schedules come through LeadService using Item.ActivityIds, and the results are
                // read back as LeadScheduleModel.
                using (var objService = new LeadService())
                {
                    var dd = await objService.GetLeadsSchedulesByIds(Item.Id, Item.ActivityIds.ToArray());
                    if (dd != null)
                    {
                        if (dd.Status == StatusType.Success && dd.Result != null)
                        {
                            GetSchedule();
                        }
                        else if (!dd.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(dd.Message);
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
        /// Every path completes tcs. SetResult records a decided outcome, and the final
        /// TrySetResult(false) only takes effect when nothing was set, as after a null response or
        /// a logged exception. The finally block dismisses the indicator on every path, including
        /// the early no-network return made before Show.
        /// </summary>
        public async Task<bool> UnFollowOpportunityAsync(int userId)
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
                using (var objService = new OpportunityService())
                {
                    var dd = await objService.OpportunityDeleteFollower(Item.Id, userId);
                    if (dd != null)
                    {
                        // A Success status alone counts as removed here, and dd.Result is not
                        // checked. The follower list is then rebuilt from DataManager.
                        if (dd.Status == StatusType.Success)
                        {
                            GetFollowers();
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!dd.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(dd.Message);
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
                LoadingIndicator.Dismiss();
            }
            tcs.TrySetResult(false);
            return await tcs.Task;
        }
        /// <summary>
        /// Adds a single follower by wrapping followerId in a one-element array. Success needs both
        /// a Success status and a true Result.
        /// </summary>
        public async Task<bool> FollowOpportunityAsync(int followerId)
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs.SetResult(false); ;
                    return await tcs.Task;
                }
                LoadingIndicator.Show("Loading...");
                using (var objService = new OpportunityService())
                {
                    var dd = await objService.OpportunityCreateFollower(Item.Id, new int[] { followerId });
                    if (dd != null)
                    {
                        if (dd.Status == StatusType.Success && dd.Result)
                        {
                            GetFollowers();
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!dd.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(dd.Message);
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
                LoadingIndicator.Dismiss();
            }

            tcs.TrySetResult(false);
            return await tcs.Task;
        }
        /// <summary>
        /// The result comes from the confirmation dialog's callback, so the returned task completes
        /// only when the callback sets tcs. Answering No skips the block and reaches
        /// TrySetResult(false).
        /// </summary>
        public async Task<bool> DeleteOpportunityAsync()
        {
            var tcs = new TaskCompletionSource<bool>();

            try
            {
                // The outer catch only sees exceptions raised while showing the dialog. Errors in
                // the service call, after the callback's await, are handled by the inner try.
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteOpportunityAlert, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
                {
                    if (obj)
                    {
                        if (!ConnectivityHelper.IsNetworkAvailable(true))
                        {
                            tcs.SetResult(false);
                            return;
                        }

                        LoadingIndicator.Show("Loading...");
                        try
                        {
                        using (var objService = new OpportunityService())
                        {
                            var dd = await objService.DeleteOpportunity(Item.Id);
                            // There is no finally in the callback, so the indicator is dismissed
                            // here before any alert and again in the inner catch.
                            LoadingIndicator.Dismiss();
                            if (dd != null)
                            {
                                if (dd.Status == StatusType.Success && dd.Result)
                                {
                                    tcs.SetResult(true);
                                    return;
                                }
                                else
                                {
                                    tcs.SetResult(false);
                                    if (!dd.Message.IsEmpty())
                                    {
                                        NotifierHelper.ShowAlert(dd.Message);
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
                    }
                    // Completes tcs as false when the user declined or the response was null.
                    // After an earlier SetResult it has no effect.
                    tcs.TrySetResult(false);
                    return;
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return await tcs.Task;
        }
        /// <summary>
        /// Uploads each attachment in list order and collects the returned ids, then sends the
        /// message with those ids. Example: two attachments whose uploads return 7 and 9 send with
        /// [7, 9]. With no attachments an empty array is sent.
        /// </summary>
        public async Task<bool> SendMessage(string message)
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs.SetResult(false); ;
                    return await tcs.Task;
                }
                LoadingIndicator.Show("Loading...");
                using (var objService = new OpportunityService())
                {
                    var lstAttachmentIds = new List<int>();
                    // Upload Attachment
                    if (MessageAttachments?.Count > 0)
                    {
                        foreach (var item in MessageAttachments)
                        {
                            // Each file is uploaded one at a time before the message is sent. A
                            // failed upload or an exception in any upload ends the send, and the
                            // message is not sent.
                            var attResult = await objService.UploadAttachment(Item.Id, item.FileName, item.ImageData);
                            // An exception during an upload lands in the catch, which sets false,
                            // dismisses the indicator and logs.
                            if (attResult.Status != StatusType.Success)
                            {
                                LoadingIndicator.Dismiss();
                                tcs.SetResult(false);
                                return await tcs.Task;
                            }
                            lstAttachmentIds.Add(attResult.Result);
                        }
                    }

                    var dd = await objService.OpportunitySendMessage(Item.Id, message, lstAttachmentIds.ToArray());
                    LoadingIndicator.Dismiss();
                    if (dd != null)
                    {
                        if (dd.Status == StatusType.Success)
                        {
                            // On success the message list is rebuilt from DataManager before
                            // returning true.
                            GetMessages();
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            if (!dd.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(dd.Message);
                            }
                            tcs.SetResult(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                tcs.SetResult(false);
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            tcs.TrySetResult(false);
            return await tcs.Task;
        }
        /// <summary>
        /// Returns the created user, or null on any failure, so callers cannot tell an invalid
        /// email from a server or network failure.
        /// </summary>
        public async Task<UserSearchModel> CreateFollowerBySearchAsync(string name, string email)
        {
            try
            {
                // The email is validated before the network check, so an invalid address gets an
                // alert even when offline.
                if (!email.EmailIsValid())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.InvalidEmail);
                    return null;
                }

                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return null;
                }

                LoadingIndicator.Show("Loading...");
                using (var objService = new UserService())
                {
                    var dd = await objService.AddUserSearchByName(name, email);
                    LoadingIndicator.Dismiss();
                    if (dd != null && dd.Status == StatusType.Success && dd.Result != null)
                    {
                        return dd.Result;
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }

            return null;
        }
        /// <summary>
        /// Shows no loading indicator. It returns null rather than an empty list when offline, on a
        /// failed status, on a null result or on an exception.
        /// </summary>
        public async Task<List<UserSearchModel>> GetUserSearchAsync(string name)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return null;
                }
                using (var objService = new UserService())
                {
                    var dd = await objService.GetUserSearchByName(name);
                    if (dd != null && dd.Status == StatusType.Success && dd.Result != null)
                    {
                        return dd.Result;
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
        /// Sends feedback for scheduleid under Item.Id. It does not refresh
        /// OpportunityScheduleItems, so callers that need the updated list must reload it.
        /// </summary>
        public async Task<bool> ScheduleFeedbackApiAsync(int scheduleid, string feedback)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return false;
                }

                LoadingIndicator.Show("Loading...");
                using (var objService = new LeadService())
                {
                    var dd = await objService.ActionFeedbackScheduleActivity(Item.Id, scheduleid, feedback);
                    LoadingIndicator.Dismiss();
                    if (dd != null && dd.Status == StatusType.Success)
                    {
                        // Only a success status returns true here.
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
        /// Works like DeleteOpportunityAsync: the task completes from the confirmation callback,
        /// and answering No yields false. It does not read Item.
        /// </summary>
        public async Task<bool> ScheduleCancelApiAsync(int scheduleid)
        {
            var tcs = new TaskCompletionSource<bool>();

            try
            {
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.CancelSchedule, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
                {
                    if (obj)
                    {
                        if (!ConnectivityHelper.IsNetworkAvailable(true))
                        {
                            tcs.SetResult(false);
                            return;
                        }

                        LoadingIndicator.Show("Loading...");
                        using (var objService = new LeadService())
                        {
                            var dd = await objService.CancelScheduleActivity(scheduleid);
                            LoadingIndicator.Dismiss();
                            if (dd != null)
                            {
                                if (dd.Status == StatusType.Success && dd.Result)
                                {
                                    tcs.SetResult(true);
                                    return;
                                }
                                else
                                {
                                    tcs.SetResult(false);
                                    if (!dd.Message.IsEmpty())
                                    {
                                        NotifierHelper.ShowAlert(dd.Message);
                                    }
                                }
                            }
                        }
                    }
                    tcs.TrySetResult(false);
                    return;
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return await tcs.Task;

        }

        /// <summary>
        /// Updates the priority on the server, then replaces the local copy of the opportunity with
        /// the record DataManager holds for RefId.
        /// </summary>
        public async Task<bool> SetPriorityAsync(int priority)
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
                using (var objService = new OpportunityService())
                {
                    var dd = await objService.SetOpportunityPriority(Item.Id, priority);
                    if (dd != null)
                    {
                        if (dd.Status == StatusType.Success && dd.Result)
                        {
                            // Assigning _item directly skips the Item setter, so HideMarkWon and
                            // HideMarkLost keep their earlier values. FirstOrDefault yields null
                            // when no record has this id.
                            _item = DataManager<OpportunityModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!dd.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(dd.Message);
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
                LoadingIndicator.Dismiss();
            }
            tcs.TrySetResult(false);
            return await tcs.Task;
        }
        /// <summary>
        /// A Success status alone counts as won. The method then reloads the opportunity so the
        /// Item setter recomputes the hide flags from the returned values.
        /// </summary>
        public async Task<bool> MarkWonAsync()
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
                using (var objService = new OpportunityService())
                {
                    var dd = await objService.MarkWonApi(Item.Id);
                    if (dd != null)
                    {
                        if (dd.Status == StatusType.Success)
                        {
                            // tcs is set to true before the reload, so the return value stays true
                            // whatever LoadOpportunityAsync does. The indicator stays up during
                            // the reload because it is dismissed in finally.
                            tcs.SetResult(true);
                            await LoadOpportunityAsync();
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!dd.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(dd.Message);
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
                LoadingIndicator.Dismiss();
            }
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Replaces MarkLostReasonsItems with the server's list on success, even when that list is
        /// null. Other results keep the old list.
        /// </summary>
        public async Task GetMarkLostReasonAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                LoadingIndicator.Show("Loading...");
                using (var objService = new OpportunityService())
                {
                    var dd = await objService.GetMarkLostReasonsApi();
                    LoadingIndicator.Dismiss();
                    if (dd != null)
                    {
                        if (dd.Status == StatusType.Success)
                        {
                            MarkLostReasonsItems = dd.Result;
                        }
                        else if (!dd.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(dd.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Creates a reason and replaces MarkLostReasonsItems with the list returned in dd.Result,
        /// so the list reflects the server's reply, not a local append.
        /// </summary>
        public async Task CreateMarkLostReasonAsync(bool isActive, string name)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                LoadingIndicator.Show("Loading...");
                using (var objService = new OpportunityService())
                {
                    var dd = await objService.CreateMarkLostReasonApi(isActive, name);
                    LoadingIndicator.Dismiss();
                    if (dd != null)
                    {
                        if (dd.Status == StatusType.Success)
                        {
                            MarkLostReasonsItems = dd.Result;
                        }
                        else if (!dd.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(dd.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }

        public async Task<bool> SubmitMarkLostReasonAsync(string reason)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return false;

                // Matches the chosen title with string.Equals, which is ordinal and
                // case-sensitive. If no title matches, or the list was never loaded, reading Id
                // throws and the catch returns false.
                var reasonId = MarkLostReasonsItems.FirstOrDefault(x => x.Title.Equals(reason)).Id;

                LoadingIndicator.Show("Loading...");
                using (var objService = new OpportunityService())
                {
                    var dd = await objService.SubmitMarkLostReasonApi(reasonId, Item.Id);
                    LoadingIndicator.Dismiss();
                    if (dd != null)
                    {
                        if (dd.Status == StatusType.Success)
                        {
                            return true;
                        }
                        else if (!dd.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(dd.Message);
                        }
                        // A failed status returns false whether or not an alert was shown.
                        return false;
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
        /// Marks the given activity ids done, then refreshes on success. Failures alert only when
        /// the server sent a message.
        /// </summary>
        public async Task MarkDoneAsync(List<int> sctivityids)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                LoadingIndicator.Show("Loading...");
                using (var objService = new OpportunityService())
                {
                    var dd = await objService.MarkDoneApi(sctivityids);
                    if (dd != null)
                    {
                        if (dd.Status == StatusType.Success)
                        {
                            // The opportunity is reloaded first because LoadScheduleAsync and
                            // LoadMessageAsync read Item.ActivityIds and Item.MessageIds. They
                            // then use the freshly loaded ids whenever that reload succeeded.
                            await LoadOpportunityAsync();
                            await LoadScheduleAsync();
                            await LoadMessageAsync();
                        }
                        else if (!dd.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(dd.Message);
                        }
                    }

                    // The indicator is dismissed only after all three reloads, so it stays up for
                    // the whole refresh. An exception skips this line, and the catch dismisses
                    // instead.
                    LoadingIndicator.Dismiss();
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows no loading indicator. After a successful fetch it re-reads all stages from
        /// DataManager instead of using dd.Result.
        /// </summary>
        public async Task LoadOpportunityStageAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true)) return;

                using (var objService = new OpportunityService())
                {
                    var dd = await objService.GetOpportunityStage();

                    if (dd != null)
                    {
                        if (dd.Status.Equals(StatusType.Success))
                        {
                            _OpportunityStageItems = DataManager<OpportunityStageModel>.Instance.GetAll().ToList();
                        }
                        else
                        {
                            // Unlike the other methods, this shows dd.Message without first
                            // checking that it is non-empty.
                            NotifierHelper.ShowAlert(dd.Message);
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
        /// Changes the stage on the server and reports success from the status alone. Item is not
        /// refreshed here, so callers must reload it to see the new stage.
        /// </summary>
        public async Task<bool> ChangeStageAsync(int stageID)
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
                using (var objService = new OpportunityService())
                {
                    var dd = await objService.ChangeStage(Item.Id, stageID);
                    if (dd != null)
                    {
                        if (dd.Status == StatusType.Success)
                        {
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!dd.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(dd.Message);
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
                LoadingIndicator.Dismiss();
            }
            tcs.TrySetResult(false);
            return await tcs.Task;
        }
        #endregion
    }
}
