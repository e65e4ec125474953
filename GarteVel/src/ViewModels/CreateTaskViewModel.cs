/*
 * Validates and submits a task create or update request to the task service, then sends queued
 * attachments and removes attachments marked for deletion. The two lists MessageAttachments and
 * deleteattachement are filled by the caller beforehand and are only read after the server accepts
 * the task. The RefId value from the base class identifies the task for updates, for the lazy Item
 * lookup and for LoadAttachments. DefaultGetApiAsync and ProjectOnchangeApiAsync fetch form data
 * into DefaultTask and GetStageModel. Every method catches and logs exceptions, and the
 * bool-returning ones yield false on any path that sets no result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;
using GarteVel.LocalizeStrings;
using Plugin.Settings;
using GarteVel.ViewModels;
namespace GarteVel.ViewModels
{
    public class CreateTaskViewModel : BaseViewModel
    {
        /// <summary>
        /// Only the three lists are created here, so callers can add to them and the Count checks
        /// below never meet null; Item and ProjectItem stay null and load lazily on first read.
        /// </summary>
        public CreateTaskViewModel()
        {
            MessageAttachments = new List<MessageAttachmentModel>();
            TaskAttachmentItems = new List<TaskAttachmentModel>();
            deleteattachement = new List<int>();
        }
        public List<int> _deleteattachement { get; set; }
        /// <summary>
        /// Ids of existing attachments to remove; DeleteAttachment walks this list, and it is read
        /// only on the update path of CreateOrUpdateTaskAsync.
        /// </summary>
        public List<int> deleteattachement
        {
            get
            {
                return _deleteattachement;
            }

            set
            {
                _deleteattachement = value;
            }
        } 
        public List<TaskAttachmentModel> _taskAttachmenttems { get; set; }
        /// <summary>
        /// Server-side attachments of the task; stays an empty list until LoadAttachments succeeds.
        /// </summary>
        public List<TaskAttachmentModel> TaskAttachmentItems
        {
            get
            {
                return _taskAttachmenttems;
            }

            set
            {
                _taskAttachmenttems = value;
            }
        }

        public TaskModel _item { get; set; }
        /// <summary>
        /// On first read, looks the task up in the local DataManager store by RefId; when nothing
        /// matches it stays null and the lookup runs again on the next read, while assigning a
        /// value skips the lookup.
        /// </summary>
        public TaskModel Item
        {
            get
            {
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
        /// <summary>
        /// New attachments that AddAttachment sends one by one to the saved task's id.
        /// </summary>
        public List<MessageAttachmentModel> MessageAttachments { get; set; }
        public List<ProjectModel> _projectitem { get; set; }
        /// <summary>
        /// Reloads from DataManager whenever the cached list is null or empty, so an empty store
        /// result is queried again on every read.
        /// </summary>
        public List<ProjectModel> ProjectItem
        {
            get
            {
                if (_projectitem == null || _projectitem.Count == 0)
                {
                    _projectitem = DataManager<ProjectModel>.Instance.GetAll();
                }

                return _projectitem;
            }
            set
            {
                _projectitem = value;
            }
        }
        /// <summary>
        /// Checks run in order name, project, assignee, network, and the first failure returns
        /// false without calling the service; for example Name "Report", ProjectId 3, AssignUserId
        /// 0 shows the SelectAssignedTo alert and returns false.
        /// </summary>
        public async Task<bool> CreateOrUpdateTaskAsync(CreateTaskRequest request, bool IsUpdateTask)
        {
            // Each path sets the result at most once, and the TrySetResult at the end supplies
            // false for paths that set none.
            var tcs = new TaskCompletionSource<bool>();

            try
            {
                if (string.IsNullOrEmpty(request.Name))
                {
                    NotifierHelper.ShowAlert(string.Format(LocalizeStrings.LocalizationResources.Global_CompulsoryField, "\n- " + LocalizeStrings.LocalizationResources.Global_Name));
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                // A project or assignee id of 0 is taken to mean nothing was selected.
                if ((request.ProjectId == 0))
                {
                    NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.SelectProjectName);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                if ((request.AssignUserId == 0))
                {
                    NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.SelectAssignedTo);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }



                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show("Loading...");
                using (var objService = new TaskService())
                {
                    if (IsUpdateTask)
                    {
                        // Updates address the task by RefId, and here the response's Result is a
                        // bool flag rather than an id.
                        var result = await objService.UpdateTask(RefId, request);
                        if (result != null)
                        {
                            if (result.Result && result.Status == StatusType.Success)
                            {
                                // New attachments are sent before removals, and both happen only
                                // after the server accepts the update.
                                await AddAttachment(RefId);
                                if (deleteattachement.Count > 0)
                                {
                                    await DeleteAttachment();
                                }
                                tcs.SetResult(true);
                            }
                            else
                            {
                                NotifierHelper.ShowAlert(result.Message);
                                tcs.SetResult(false);
                            }
                        }
                    }
                    else
                    {
                        // A create returns the new task's id in Result; it must be above zero to
                        // count as success, and attachments are then added to that new id.
                        var result = await objService.CreateTask(request);
                        if (result != null)
                        {
                            if (result.Result > 0 && result.Status == StatusType.Success)
                            {
                                await AddAttachment(result.Result);
                                tcs.SetResult(true);
                            }
                            else
                            {
                                NotifierHelper.ShowAlert(result.Message);
                                tcs.SetResult(false);
                            }
                        }
                    }
                    // Reached only when no exception is thrown; the catch below also dismisses
                    // the indicator.
                    LoadingIndicator.Dismiss();
                }

            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            // If an exception is thrown before a result is set, or the service returns null,
            // the result is false.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        

        /// <summary>
        /// Removes each id in deleteattachement in turn, awaiting each call before the next and
        /// ignoring the responses; an exception stops the remaining removals and is logged, and
        /// offline nothing is removed.
        /// </summary>
        public async Task DeleteAttachment()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (var objService = new TaskService())
                {
                    foreach (int id in deleteattachement)
                    {
                        await objService.RemoveAttachment(id);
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
        /// Sends MessageAttachments one after another to the given task id; with a null or empty
        /// list the indicator is just shown and dismissed, and an exception stops the remaining
        /// uploads.
        /// </summary>
        public async Task AddAttachment(int id)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                LoadingIndicator.Show("Loading...");

                using (var objService = new TaskService())
                {
                    if (MessageAttachments?.Count > 0)
                    {
                        foreach (MessageAttachmentModel attachment in MessageAttachments)
                        {
                            await objService.AddAttachment(attachment, id);
                        }
                    }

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
        /// Fetches attachments for RefId; on success TaskAttachmentItems is replaced, otherwise a
        /// message is shown only when it is non-empty.
        /// </summary>
        public async Task LoadAttachments()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                LoadingIndicator.Show("Loading...");

                using (var objService = new TaskService())
                {
                    var response = await objService.GetAttachment(RefId);
                    // The indicator is dismissed right after the call returns, before the response
                    // is examined.
                    LoadingIndicator.Dismiss();
                    if (response != null)
                    {
                        if (response.Status == StatusType.Success)
                        {
                            TaskAttachmentItems = response.Result;
                        }
                        else if (!response.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(response.Message);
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

        public DefaultGetTaskModel DefaultTask { get; set; }
        /// <summary>
        /// Loads default task values into DefaultTask and returns true only for a success status
        /// with a non-null result; it makes no network check.
        /// </summary>
        public async Task<bool> DefaultGetApiAsync()
        {
            var tcs = new TaskCompletionSource<bool>();

            try
            {
                using (var objService = new TaskService())
                {
                    ServiceResult<DefaultGetTaskModel> response = await objService.DefaultGetApi();
                   
                    if (response != null)
                    {
                        if (response.Result != null && response.Status == StatusType.Success)
                        {
                            DefaultTask = response.Result;
                            tcs.SetResult(true);
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(response.Message);
                            tcs.SetResult(false);
                        }
                    }
                   
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // Has no network check; a null response or an exception gives a false result.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }
        public DefaultGetTaskModel GetStageModel { get; set; }
        /// <summary>
        /// Fetches stage data for the given stage and project and stores response.Result.value,
        /// typed DefaultGetTaskModel, in GetStageModel.
        /// </summary>
        public async Task<bool> ProjectOnchangeApiAsync(int stageId,int projectId)
        {
            var tcs = new TaskCompletionSource<bool>();

            try
            {
                using (var objService = new TaskService())
                {
                    ServiceResult<GetStageModel> response = await objService.ProjectSelectedOnChange(stageId, projectId);

                    if (response != null)
                    {
                        if (response.Result != null && response.Status == StatusType.Success)
                        {
                            GetStageModel = response.Result.value;
                            
                            tcs.SetResult(true);
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(response.Message);
                            tcs.SetResult(false);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // A null response or an exception leaves no result set, so false is returned.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }
    }

}
