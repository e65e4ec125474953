/*
 * Backs a task detail screen by resolving the task for the inherited RefId from the local
 * DataManager store and exposing its attachments, messages and followers. Lazy getters fill Item,
 * TaskMessageItems and TasksFollowerItems from the store on first read. The Load methods fetch
 * from the server through TaskService and then either re-read the store or assign the response.
 * The mutating methods follow a common pattern: check connectivity, show a loading indicator, call
 * the service, refresh local data on success, alert any server message, and report a bool.
 * Exceptions are logged rather than thrown, so callers see false, null or unchanged state.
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
    /// <summary>
    /// Every lookup starts from RefId, inherited from BaseViewModel, so it must be set before any
    /// lazy getter or Load method runs.
    /// </summary>
    public class TaskDetailViewModel : BaseViewModel
    {
        public TaskDetailViewModel()
        {
            // Both attachment lists start empty so SendMessage and bindings can iterate them at
            // once; messages and followers stay null so their getters trigger a lazy load.
            this.MessageAttachments = new List<MessageAttachmentModel>();
            this.TaskAttachmentItems = new List<TaskAttachmentModel>();
           
        }

        /// <summary>
        /// Holds the files queued for the next SendMessage call. Each one is uploaded before the
        /// message is sent, and the list is not cleared here afterwards.
        /// </summary>
        public List<MessageAttachmentModel> MessageAttachments { get; set; }
        public TaskModel _item { get; set; }
        /// <summary>
        /// The first read while the backing field is null looks the task up in the local store by
        /// RefId. A miss leaves it null, so the search repeats on the next read.
        /// </summary>
        public TaskModel Item
        {
            get {
                if (_item == null)
                {
                    _item = DataManager<TaskModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
                }
                return _item;
            }
            set
            {
                _item = value;
            }
        }

        public List<TaskAttachmentModel> _taskAttachmenttems { get; set; }
        /// <summary>
        /// Set only by LoadAttachments, which replaces the whole list with the server response;
        /// that response may itself be null.
        /// </summary>
        public List<TaskAttachmentModel> TaskAttachmentItems
        {
            get { return _taskAttachmenttems; }
            set { _taskAttachmenttems = value; }
        }
        public List<TaskMessageModel> _taskMessageItems { get; set; }
        /// <summary>
        /// Reading while null runs GetMessages, which writes the backing field directly. If that
        /// fails, for example because Item is null, the getter returns null and the next read tries
        /// again.
        /// </summary>
        public List<TaskMessageModel> TaskMessageItems
        {
            get {
                if (_taskMessageItems == null)
                {
                    this.GetMessages();
                }
                return _taskMessageItems;
            }
            set
            {
                _taskMessageItems = value;
            }
        }
        public List<TasksFollowerModel> _tasksFollowerItems { get; set; }
        /// <summary>
        /// Filters stored followers by RefId, whereas GetFollowers and LoadFollowerAsync filter by
        /// Item.Id; the two give the same list only while Item.Id equals RefId.
        /// </summary>
        public List<TasksFollowerModel> TasksFollowerItems
        {
            get
            {
                if(_tasksFollowerItems == null)
                {
                    _tasksFollowerItems = DataManager<TasksFollowerModel>.Instance.GetAll().Where(x => x.RefId == RefId).ToList();
                }
                return _tasksFollowerItems;
            }
            set { _tasksFollowerItems = value; }
        }

        /// <summary>
        /// Re-reads Item from the local store by RefId, discarding the in-memory object. It is
        /// called after successful follow, unfollow and update calls.
        /// </summary>
        public void GetItem()
        {
            try {
                Item = DataManager<TaskModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
            }
            catch (Exception o)
            {
                o.LogException();
            }
        }
        /// <summary>
        /// Rebuilds the follower list for Item.Id from the store. If Item is null, the exception is
        /// logged and the list keeps its old value.
        /// </summary>
        public void GetFollowers()
        {
            try
            {
                TasksFollowerItems = DataManager<TasksFollowerModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).ToList();
            }
            catch (Exception o)
            {
                o.LogException();
            }
        }
        /// <summary>
        /// Assigns the backing field rather than the property and orders results newest first by
        /// CreateDate. It is used by the TaskMessageItems getter and after a sent message.
        /// </summary>
        public void GetMessages()
        {
            try
            {
                _taskMessageItems = DataManager<TaskMessageModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(x=>x.CreateDate).ToList();
            }
            catch (Exception o)
            {
                o.LogException();
            }
        }

        /// <summary>
        /// Fetches the task for RefId from the server. Being offline or any failure leaves
        /// everything unchanged and shows no alert.
        /// </summary>
        public async Task LoadTaskAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (var objService = new TaskService())
                {
                    var result = await objService.GetTasksByTaskId(this.RefId);
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {
                            if (result.Result != null)
                            {
                                // Only a Success response with a non-null task replaces Item.
                                // Attachments are requested only after that replacement, and
                                // awaiting them makes this task finish only once they are loaded.
                                this.Item = result.Result;
                      
                                await this.LoadAttachments();
                            }
                        }
                    }
                }
            }
            catch (Exception o)
            {
                o.LogException();
            }
        }

        /// <summary>
        /// Requests attachments by RefId, not Item.Id. On success the list becomes the response; on
        /// failure any non-empty server message is alerted and the old list stays.
        /// </summary>
        public async Task LoadAttachments()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (var objService = new TaskService())
                {
                    var result = await objService.GetAttachment(this.RefId);
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {
                                TaskAttachmentItems = result.Result;
                        }
                        else
                        {
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception o)
            {
                o.LogException();
            }
        }

        /// <summary>
        /// Requests the messages listed in Item.MessageIds. A null Item or MessageIds throws inside
        /// the try and is only logged.
        /// </summary>
        public async Task LoadMessageAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (var objService = new TaskService())
                {
                    var result = await objService.GetTasksMessageByMessageIds(this.Item.Id,this.Item.MessageIds.ToArray());
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {
                            // The list is rebuilt from the local store for Item.Id, newest first,
                            // rather than taken from result.Result, matching what GetMessages
                            // produces.
                            this.TaskMessageItems = DataManager<TaskMessageModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).OrderByDescending(x=>x.CreateDate).ToList();
                        }
                        else
                        {
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception o)
            {
                o.LogException();
            }
        }


        public async Task LoadFollowerAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }
                using (var objService = new TaskService())
                {
                    // Sends Item.MessageFollowerIds to the follower lookup; a null Item or id list
                    // is logged like any other exception.
                    var result = await objService.GetTasksFollowers(this.Item.Id, this.Item.MessageFollowerIds.ToArray());
                    if (result != null)
                    {
                        // A Success response with a null Result still takes the alert branch, and
                        // the follower list stays as it was.
                        if (result.Status == StatusType.Success && result.Result != null)
                        {
                            TasksFollowerItems = DataManager<TasksFollowerModel>.Instance.GetAll().Where(x => x.RefId == Item.Id).ToList();
                        }
                        else
                        {
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception o)
            {
                o.LogException();
            }
        }

        /// <summary>
        /// Removes the given user from Item's followers and returns true only on a Success
        /// response. The completion source gets SetResult at the first decision. TrySetResult is a
        /// fallback that does nothing once a result exists. The finally block dismisses the
        /// indicator on every exit, including the offline return taken before Show.
        /// </summary>
        public async Task<bool> UnFollowTaskAsync(int userId)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show("Loading...");

                using (var objService = new TaskService())
                {
                    var result = await objService.TaskDeleteFollower(Item.Id, userId);
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {
                            // On success both Item and its followers are re-read from the store so
                            // bindings reflect the removal.
                            GetItem();
                            GetFollowers();
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
                // Reached after a failure response, where the result is already false and this is
                // a no-op, or after a null response, where it sets false.
                tcs.TrySetResult(false);
                return await tcs.Task;
            }
          
            catch (Exception o)
            {
                o.LogException();
                tcs.TrySetResult(false);
                return await tcs.Task;
            }
            finally
            {
                LoadingIndicator.Dismiss();
            }
        }

        /// <summary>
        /// Follows the UnFollowTaskAsync flow but wraps the single id in an array and also requires
        /// result.Result to be true. A Success response whose Result is false returns false and
        /// alerts any message.
        /// </summary>
        public async Task<bool> FollowTaskAsync(int followerId)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show("Loading...");
                using (var objService = new TaskService())
                {
                    var result = await objService.TaskCreateFollower(Item.Id, new int[] { followerId });
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success && result.Result)
                        {
                            GetItem();
                            GetFollowers();
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
                tcs.TrySetResult(false);
                return await tcs.Task;
            }

            catch (Exception o)
            {
                o.LogException();
                tcs.TrySetResult(false);
                return await tcs.Task;
            }
            finally
            {
                LoadingIndicator.Dismiss();
            }
        }

        /// <summary>
        /// Asks the user to confirm and returns a task that is completed inside the alert callback,
        /// so the caller's await ends only when the callback runs. No yields false. Yes checks
        /// connectivity and deletes Item on the server, yielding true only when Status is Success
        /// and Result is true.
        /// </summary>
        public async Task<bool> DeleteTaskAsync()
        { 
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteTaskAlert,
                LocalizationResources.Yes, LocalizationResources.No, async delegate(bool obj)
                {
                    if (obj)
                    {
                        if (!ConnectivityHelper.IsNetworkAvailable())
                        {
                            tcs.TrySetResult(false);
                            return;
                        }
                        LoadingIndicator.Show("Loading...");
                        try
                        {
                        using (var objService = new TaskService())
                        {
                            var result = await objService.DeleteTask(Item.Id);
                            // The indicator is dismissed as soon as the server answers, before the
                            // result is inspected; the catch block dismisses it for a thrown call.
                            LoadingIndicator.Dismiss();
                            if (result != null)
                            {
                                if (result.Status == StatusType.Success && result.Result)
                                {
                                    tcs.SetResult(true);
                                }
                                else
                                {
                                    tcs.SetResult(false);
                                    if (!result.Message.IsEmpty())
                                    {
                                        NotifierHelper.ShowAlert(result.Message);
                                    }
                                }
                            }
                        }
                        }
                        catch (Exception e)
                        {
                            e.LogException();
                            LoadingIndicator.Dismiss();
                        }
                        // Completes false when the response was null or an exception was logged;
                        // it does nothing if a result was already set above.
                        tcs.TrySetResult(false);
                    }
                    else
                    {
                        tcs.TrySetResult(false);
                    }
                });
            }
            catch (Exception pa)
            {
                // An exception from showing the alert is only logged, and the returned task still
                // depends on the callback completing the source.
                pa.LogException();
            }
            return await tcs.Task;
        }

        public async Task<bool> UpdateTaskAsync()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                // Example: Normal becomes Done and Done becomes Normal; any state other than
                // Normal also becomes Normal. The change is made on Item before the request, and
                // nothing here reverts it if the request fails.
                if (Item.KanbanState == KanbanState.Normal)
                {
                    Item.KanbanState = KanbanState.Done;
                }else
                {
                    Item.KanbanState = KanbanState.Normal;
                }

                LoadingIndicator.Show("Loading...");

                // The request copies Item's fields and sends KanbanState as the lowercased enum
                // name, for example Done becomes "done". TagIds is passed from Item unchanged.
                var request = new CreateTaskRequest
                {                    
                    AssignUserId = Item.AssignUserId,
                    StageId = Item.AssignStageId,
                    DateDeadline = Item.DateDeadline,
                    Description = Item.Description,
                    KanbanState = Item.KanbanState.ToString().ToLower(),
                    Name = Item.Name,
                    ProjectId = Item.ProjectId,
                    TagIds = Item.TagIds
                };
               
                using (var objService = new TaskService())
                {
                    var result = await objService.UpdateTask(Item.Id, request);
                    
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success && result.Result)
                        {
                            // Success reloads Item from the store, replacing the toggled in-memory
                            // object.
                            this.GetItem();
                            tcs.SetResult(true);
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
                LoadingIndicator.Dismiss();
            }
            catch (Exception o)
            {
                o.LogException();
                LoadingIndicator.Dismiss();
            }
            // Fallback for a null response or a logged exception; it has no effect when a result
            // is already set.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Uploads each queued attachment, then sends the message with the collected attachment
        /// ids, and returns true only when the send succeeds.
        /// </summary>
        public async Task<bool> SendMessage(string message)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                LoadingIndicator.Show("Loading...");
                using (var objService = new TaskService())
                {
                    List<int> lstAttachmentIds = new List<int>();
                    // Uploads run one after another. The first non-Success upload stops the loop
                    // and returns false without sending the message. A null upload response passes
                    // that check and then throws on .Result, which ends in the catch block with
                    // false.
                    if (MessageAttachments?.Count > 0)
                    {
                        
                        foreach (var item in MessageAttachments)
                        {
                            var resultAttachement = await objService.UploadAttachment(Item.Id, item.FileName, item.ImageData);
                            if (resultAttachement != null && resultAttachement.Status != StatusType.Success)
                            {
                                LoadingIndicator.Dismiss();
                                tcs.SetResult(false);
                                return await tcs.Task;
                            }
                            lstAttachmentIds.Add(resultAttachement.Result);
                        }
                    }

                    // With no queued attachments, an empty id array is sent.
                    var result = await objService.TaskSendMessage(Item.Id, message, lstAttachmentIds.ToArray());
                    LoadingIndicator.Dismiss();
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {
                            // Refreshes the message list from the store so the new message appears
                            // first.
                            this.GetMessages();
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        if (!result.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                        tcs.SetResult(false);
                    }
                  
                }
                tcs.TrySetResult(false);
                return await tcs.Task;
            }

            catch (Exception o)
            {
                // SetResult cannot collide with an earlier result here, because each try path that
                // sets one returns right after.
                tcs.SetResult(false);
                LoadingIndicator.Dismiss();
                o.LogException();
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Validates the email before checking connectivity, so an invalid address alerts
        /// InvalidEmail even when offline. Returns the created user only on Success with a non-null
        /// result, and null for every other outcome, including offline with no alert.
        /// </summary>
        public async Task<UserSearchModel> CreateFollowerBySearchAsync(string name,string email)
        {
            try
            {
                if (!email.EmailIsValid())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.InvalidEmail);
                    return null;
                }
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return null;
                }

                LoadingIndicator.Show("Loading...");
                using (var objService = new UserService())
                {
                    var result = await objService.AddUserSearchByName(name,email);
                    LoadingIndicator.Dismiss();
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success && result.Result != null)
                        {
                            return result.Result;
                        }                        
                    }
                }
            }
            catch (Exception o)
            {
                o.LogException();
            }
            return null;
        }
        /// <summary>
        /// Returns null when offline, on a failure response or on an exception, so callers cannot
        /// tell a failed search from an error. No indicator or alert is shown.
        /// </summary>
        public async Task<List<UserSearchModel>> GetUserSearchAsync(string name)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return null;
                }

                using (var objService = new UserService())
                {
                    var result = await objService.GetUserSearchByName(name);
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success && result.Result != null)
                        {
                            return result.Result;
                        }
                    }
                }
            }
            catch (Exception o)
            {
                o.LogException();
            }
            return null;
        }
    }
}
