/*
 * Runs the client side of task handling against a server's web/dataset endpoints and keeps a local
 * task cache in step. Most methods build a payload with TaskRequest or TaskDeleteRequest, send it
 * through the inherited PostAsync and wrap the reply in a ServiceResult with a Status and, on
 * failure, a Message. Task reads write into DataManager<TaskModel>. Create, update and follower
 * changes re-read the single task through GetTasksByTaskId so the cache holds the server's copy.
 * Tags, messages, uploads, followers and favorites go to helper services that are disposed after
 * each awaited call.
 */
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Models.Response;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarteVel.Services
{
    /// <summary>
    /// PostAsync is not declared in this class, so it comes from BaseService or a class above it;
    /// every direct request in this class goes through it.
    /// </summary>
    public class TaskService : BaseService
    {
        /// <summary>
        /// Fetches one page of a project's tasks, offset and limit setting the page, and stores
        /// what comes back in the local cache. Returns null when PostAsync returns null, Failed on
        /// a server error or exception, and Success otherwise.
        /// </summary>
        public async Task<ServiceResult<List<TaskModel>>> GetTasksByProjectId(int projectId, int offset = 0, int limit = 20, APIGetType getType = APIGetType.FirstTime)
        {
            string lastUpdatedDate = "";
            bool isPullToRefresh = false;
            ServiceResult<List<TaskModel>> objTask = null;

            // The passed getType is overridden whenever the cache holds any task of any project.
            // For example, with three cached tasks of project 7, a call for project 9 still runs
            // as PullToRefresh. The OrderBy and ToList do not change the count.
            getType = DataManager<TaskModel>.Instance.GetAll().OrderBy(x => x.Name).ToList().Count > 0 ? APIGetType.PullToRefresh : getType;

            try
            {
                // A fresh request builder is created per call; it holds no state shared between
                // methods here.
                TaskRequest task = new TaskRequest();

                if (getType == APIGetType.PullToRefresh)
                {
                    isPullToRefresh = true;
                    // The newest row of this project is picked by UpdateDate, but its CreateDate
                    // is what is sent as the last-updated marker.
                    var LastRecord = DataManager<TaskModel>.Instance.GetAllByColumn("ProjectId", projectId).OrderByDescending(x => x.UpdateDate).FirstOrDefault();
                    // With no cached task of this project, lastUpdatedDate stays empty and the
                    // request carries no date filter.
                    if (LastRecord != null)
                        lastUpdatedDate = LastRecord.CreateDate.ToString();
                }

                // The pull-to-refresh flag and the date string are passed through unchanged; on a
                // first-time load they are false and empty.
                var payload = task.TaskRequestPayload(projectId, offset, limit, isPullToRefresh, lastUpdatedDate);
                // search_read replies are read as a ProjectResponse whose Records list holds the
                // tasks.
                var objTasks = await PostAsync<ServiceResult<ProjectResponse<TaskModel>>>("web/dataset/search_read", payload);

                if (objTasks != null)
                {
                    if (objTasks.Error == null)
                    {
                        // An empty Records list still counts as Success, with the localized
                        // no-record text as its Message.
                        objTask = new ServiceResult<List<TaskModel>>
                        {
                            Status = StatusType.Success,
                            Result = objTasks.Result.Records,
                            Message = objTasks?.Result?.Records?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty
                        };

                        // Only a non-empty page is written. Rows already cached are inserted or
                        // replaced, and cached tasks missing from this page are left in place.
                        if (objTask?.Result?.Count > 0)
                        {
                            // Insert Records and update if exist
                            DataManager<TaskModel>.Instance.InsertOrReplaceAll(objTask.Result);
                        }
                    }
                    else
                    {
                        // Error text is taken from the first entry of Error.Data.Arguments when
                        // there is one; otherwise Error.Message is used. The same rule recurs in
                        // each method that checks Error.
                        string message = objTasks.Error?.Data?.Arguments?.Count > 0 ? objTasks.Error?.Data?.Arguments[0] :
                                     objTasks.Error?.Message;
                        objTask = new ServiceResult<List<TaskModel>>()
                        {
                            Status = StatusType.Failed,
                            Message = message
                        };
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception thrown while building, sending or reading the request becomes a
                // Failed result that carries the exception's message.
                objTask = new ServiceResult<List<TaskModel>>() { Status = StatusType.Failed, Message = e?.Message };
            }

            // Stays null when PostAsync gave back null, so callers must check for null before
            // reading Status.
            return objTask;
        }

        /// <summary>
        /// Maps the favorite flag to a priority value, with true as 1 and false as 0, and sets it
        /// for the task through PriorityService.
        /// </summary>
        public async Task<ServiceResult<bool>> SaveFavorite(int taskId, bool isFavorite)
        {
            // The await finishes inside the using block, so the priority service is disposed only
            // after the request completes.
            using (PriorityService<TaskModel> priorityService = new PriorityService<TaskModel>())
            {
                int isUrgent = isFavorite ? 1 : 0;
                return await priorityService.SetPriority(ModuleTypes.Task, taskId, isUrgent);
            }
        }

        /// <summary>
        /// Posts the default-values payload to the project.task create route and returns the
        /// server's Result as is.
        /// </summary>
        public async Task<ServiceResult<DefaultGetTaskModel>> DefaultGetApi()
        {
            ServiceResult<DefaultGetTaskModel> objTaskModel = null;
            try
            {
                TaskRequest task = new TaskRequest();
                var payload = task.CreateTaskDefaultPayload();

                // Unlike the list and write methods, this one does not inspect Error. Any non-null
                // reply becomes Success, and its Result may be empty.
                var result = await PostAsync<ServiceResult<DefaultGetTaskModel>>
                  ("web/dataset/call_kw/project.task/create", payload);
                if (result != null)
                {
                    // Message is left unset on success.
                    objTaskModel = new ServiceResult<DefaultGetTaskModel>
                    {
                        Status = StatusType.Success,
                        Result = result.Result,
                    };
                }
            }
            catch (Exception e)
            {
                objTaskModel = new ServiceResult<DefaultGetTaskModel>() { Status = StatusType.Failed, Message = e?.Message };
            }
            return objTaskModel;
        }

        /// <summary>
        /// Sends the chosen stage and project ids to the generic call_kw route and returns the
        /// reply's GetStageModel. As in DefaultGetApi, Error is not inspected.
        /// </summary>
        public async Task<ServiceResult<GetStageModel>> ProjectSelectedOnChange(int stageId, int projectId)
        {
            ServiceResult<GetStageModel> objStageModel = null;
            try
            {
                TaskRequest task = new TaskRequest();
                var payload = task.ProjectOnchangePayload(stageId, projectId);

                var result = await PostAsync<ServiceResult<GetStageModel>>
                  ("web/dataset/call_kw", payload);
                if (result != null)
                {
                    objStageModel = new ServiceResult<GetStageModel>
                    {
                        Status = StatusType.Success,
                        Result = result.Result,
                    };
                }
            }
            catch (Exception e)
            {
                objStageModel = new ServiceResult<GetStageModel>() { Status = StatusType.Failed, Message = e?.Message };
            }
            return objStageModel;
        }

        /// <summary>
        /// Deletes a task on the server and then removes it from the local cache.
        /// </summary>
        public async Task<ServiceResult<bool>> DeleteTask(int taskId)
        {
            ServiceResult<bool> objDeleted = null;

            try
            {
                TaskDeleteRequest taskDeleteRequest = new TaskDeleteRequest();
                var payload = taskDeleteRequest.TaskDeleteRequestPayload(taskId);

                // Posts to the project.task unlink route, and the server's boolean Result is
                // passed back unchanged.
                var objTask = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/project.task/unlink", payload);

                if (objTask != null)
                {
                    if (objTask.Error == null)
                    {
                        // The server's ServiceResult object is returned as it came back, so its
                        // Status is whatever the reply held.
                        objDeleted = objTask;

                        // The cached row is removed only after the server reported no error, so a
                        // failed delete leaves the cache untouched.
                        DataManager<TaskModel>.Instance.DeleteById(taskId);
                    }
                    else
                    {
                        string message = objTask.Error?.Data?.Arguments?.Count > 0 ? objTask.Error?.Data?.Arguments[0] :
                                     objTask.Error?.Message;
                        objDeleted = new ServiceResult<bool> { Status = StatusType.Failed, Message = message };
                    }
                }
            }
            catch (Exception e)
            {
                objDeleted = new ServiceResult<bool>() { Status = StatusType.Failed, Message = e?.Message };
            }

            return objDeleted;
        }

        /// <summary>
        /// Reads tasks by an explicit id list through the same search_read route. Unlike the
        /// project listing, it writes nothing to the cache and sets no no-record message.
        /// </summary>
        public async Task<ServiceResult<List<TaskModel>>> GetSubTasksByTaskIds(int[] taskIds)
        {
            ServiceResult<List<TaskModel>> objTaskModel = null;
            try
            {
                TaskRequest task = new TaskRequest();
                var payload = task.TaskRequestPayload(taskIds);

                var result = await PostAsync<ServiceResult<ProjectResponse<TaskModel>>>("web/dataset/search_read", payload);
                if (result != null)
                {
                    // Result.Records is read without a null check; a reply with no Result throws
                    // here and ends in the catch as Failed.
                    objTaskModel = new ServiceResult<List<TaskModel>>
                    {
                        Status = StatusType.Success,
                        Result = result.Result.Records,
                    };
                }
            }
            catch (Exception e)
            {
                objTaskModel = new ServiceResult<List<TaskModel>>() { Status = StatusType.Failed, Message = e?.Message };
            }
            return objTaskModel;
        }

        /// <summary>
        /// Creates a task, then refreshes the new task into the cache before reporting the new id.
        /// </summary>
        public async Task<ServiceResult<int>> CreateTask(CreateTaskRequest createTask)
        {
            ServiceResult<int> objTaskTagModel = null;
            try
            {
                TaskRequest taskRequest = new TaskRequest();
                var payload = taskRequest.CreateTaskRequestPayload(createTask);
                var result = await PostAsync<ServiceResult<int>>("web/dataset/call_kw/project.task/create", payload);

                if (result != null)
                {
                    if (result.Error == null)
                    {
                        // The server's reply is the new record id. Any positive id, such as 42,
                        // counts as success, while 0 or less gives Failed with Result 0 and no
                        // Message.
                        if (result?.Result > 0)
                        {
                            // The refresh result is discarded, so a failure to re-read the new
                            // task does not change the Success returned for the create.
                            await GetTasksByTaskId(result.Result);
                            objTaskTagModel = new ServiceResult<int>
                            {
                                Status = StatusType.Success,
                                Result = result.Result
                            };
                        }
                        else
                            objTaskTagModel = new ServiceResult<int>
                            {
                                Status = StatusType.Failed,
                                Result = 0
                            };
                    }
                    else
                    {
                        string message = result.Error?.Data?.Arguments?.Count > 0 ? result.Error?.Data?.Arguments[0] :
                                     result.Error?.Message;
                        objTaskTagModel = new ServiceResult<int> { Status = StatusType.Failed, Message = message };
                    }
                }
            }
            catch (Exception e)
            {
                objTaskTagModel = new ServiceResult<int>() { Status = StatusType.Failed, Message = e?.Message };
            }
            return objTaskTagModel;
        }

        /// <summary>
        /// Writes the changed fields of an existing task, then reloads that task so the cache
        /// matches the server.
        /// </summary>
        public async Task<ServiceResult<bool>> UpdateTask(int taskId, CreateTaskRequest createTask)
        {
            ServiceResult<bool> objTaskTagModel = null;
            try
            {
                TaskRequest taskRequest = new TaskRequest();
                var payload = taskRequest.UpdateTaskRequestPayload(taskId, createTask);
                // The write route's boolean Result is passed through. The refresh runs whenever
                // Error is null, even if that boolean is false.
                var result = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/project.task/write", payload);

                if (result != null)
                {
                    if (result.Error == null)
                    {
                        // The re-read's own outcome is not checked, and the returned result
                        // reflects only the write.
                        await GetTasksByTaskId(taskId);
                        objTaskTagModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Success,
                            Result = result.Result
                        };
                    }
                    else
                    {
                        string message = result.Error?.Data?.Arguments?.Count > 0 ? result.Error?.Data?.Arguments[0] :
                                     result.Error?.Message;
                        objTaskTagModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = message };
                    }
                }
            }
            catch (Exception e)
            {
                objTaskTagModel = new ServiceResult<bool>() { Status = StatusType.Failed, Message = e?.Message };
            }
            return objTaskTagModel;
        }

        /// <summary>
        /// Loads a single task by id and replaces its cached copy; create, update and follower
        /// methods reuse it as their cache refresh.
        /// </summary>
        public async Task<ServiceResult<TaskModel>> GetTasksByTaskId(int taskId)
        {
            ServiceResult<TaskModel> objTaskModel = null;
            try
            {
                TaskRequest taskRequest = new TaskRequest();
                // The single id is wrapped in a one-element array so the same payload builder as
                // GetSubTasksByTaskIds can be reused.
                var payload = taskRequest.TaskRequestPayload(new int[] { taskId });

                var result = await PostAsync<ServiceResult<ProjectResponse<TaskModel>>>
                  ("web/dataset/search_read", payload);
                if (result != null)
                {
                    // The cached row with this id is deleted before the insert. If the server
                    // returns no record, Result is null, the Message is the no-record text, and
                    // the task disappears from the cache.
                    objTaskModel = new ServiceResult<TaskModel>
                    {
                        Status = StatusType.Success,
                        Result = result.Result.Records.FirstOrDefault(),
                        Message = result.Result?.Records?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty
                    };
                    // Remove existing with the same id
                    DataManager<TaskModel>.Instance.Delete(taskId);

                    // Insert and update task
                    if (objTaskModel?.Result != null)
                        DataManager<TaskModel>.Instance.InsertOrReplace(objTaskModel.Result);
                }
            }
            catch (Exception e)
            {
                objTaskModel = new ServiceResult<TaskModel>() { Status = StatusType.Failed, Message = e?.Message };
            }
            return objTaskModel;
        }

        /// <summary>
        /// Passes the Task module type to TagService so only tags of that module are fetched.
        /// </summary>
        public async Task<ServiceResult<List<TaskTagModel>>> GetAllTaskTags()
        {
            using (TagService<TaskTagModel> tagService = new TagService<TaskTagModel>())
            {
                return await tagService.GetAllTags(ModuleTypes.Task);
            }
        }

        /// <summary>
        /// Creates a tag named name under the Task module through TagService and returns the new
        /// tag.
        /// </summary>
        public async Task<ServiceResult<TaskTagModel>> CreateTaskTag(string name)
        {
            using (TagService<TaskTagModel> tagService = new TagService<TaskTagModel>())
            {
                return await tagService.CreateTag(name, ModuleTypes.Task);
            }
        }

        /// <summary>
        /// Fetches the given message ids of one task through MessageService.
        /// </summary>
        public async Task<ServiceResult<List<TaskMessageModel>>> GetTasksMessageByMessageIds(int taskId, int[] messageIds)
        {
            using (MessageService<TaskMessageModel> messageService = new MessageService<TaskMessageModel>())
            {
                return await messageService.GetMessageByMessageIds(taskId, messageIds);
            }
        }

        /// <summary>
        /// Posts a message body to the task, optionally linking attachments already uploaded, whose
        /// ids typically come from UploadAttachment.
        /// </summary>
        public async Task<ServiceResult<TaskMessageModel>> TaskSendMessage(int taskId, string body, int[] attachmentIds = null)
        {
            using (MessageService<TaskMessageModel> messageService = new MessageService<TaskMessageModel>())
            {
                return await messageService.SendMessage(ModuleTypes.Task, taskId, body, attachmentIds);
            }
        }

        /// <summary>
        /// Uploads a base64-encoded file against the task whose id is passed as taskId, returning
        /// the new attachment id.
        /// </summary>
        public async Task<ServiceResult<int>> UploadAttachment(int taskId, string filename, string base64)
        {
            // The service here is created with int as its type argument, in place of
            // TaskMessageModel, because the call yields an attachment id.
            using (MessageService<int> messageService = new MessageService<int>())
            {
                return await messageService.UploadAttachment(ModuleTypes.Task, taskId, filename, base64);
            }
        }

        /// <summary>
        /// Fetches the follower records for the given follower ids of one task.
        /// </summary>
        public async Task<ServiceResult<List<TasksFollowerModel>>> GetTasksFollowers(int taskId, int[] messageFollowerIds)
        {
            using (FollowerService<TasksFollowerModel> followerService = new FollowerService<TasksFollowerModel>())
            {
                return await followerService.GetFollowers(ModuleTypes.Task, taskId, messageFollowerIds);
            }
        }

        /// <summary>
        /// Removes one user from the task's followers, then reloads the task so its cached follower
        /// ids change too.
        /// </summary>
        public async Task<ServiceResult<bool>> TaskDeleteFollower(int taskId, int userId)
        {
            using (FollowerService<TasksFollowerModel> followerService = new FollowerService<TasksFollowerModel>())
            {
                var response = await followerService.DeleteFollower(ModuleTypes.Task, taskId, userId);
                // The reload runs whatever the delete returned, and its own outcome is ignored;
                // the delete's response is what is returned.
                await GetTasksByTaskId(taskId);
                return response;
            }
        }

        /// <summary>
        /// Adds followers and, only after a successful add, reloads the task and then its follower
        /// records.
        /// </summary>
        public async Task<ServiceResult<bool>> TaskCreateFollower(int taskId, int[] userIds)
        {
            using (FollowerService<TasksFollowerModel> followerService = new FollowerService<TasksFollowerModel>())
            {
                var response = await followerService.CreateFollower(ModuleTypes.Task, taskId, userIds);
                if (response.Status == StatusType.Success)
                {
                    // The refreshed task supplies MessageFollowerIds, and the follower list is
                    // requested with those ids, so this order has to hold.
                    var resultTaskDetail = await GetTasksByTaskId(taskId);
                    if (resultTaskDetail.Status == StatusType.Success)
                    {
                        if (resultTaskDetail?.Result != null)
                        {
                            // The follower fetch's result is discarded; the call is made for the
                            // service's side effects, and the create response is what is returned.
                            await GetTasksFollowers(taskId, resultTaskDetail.Result.MessageFollowerIds.ToArray());
                        }
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// Sends an attachment payload for taskID to the project.task create route and reduces the
        /// returned id to a boolean.
        /// </summary>
        public async Task<ServiceResult<bool>> AddAttachment(MessageAttachmentModel createTask, int taskID)
        {
            ServiceResult<bool> objTaskTagModel = null;
            try
            {
                TaskRequest taskRequest = new TaskRequest();
               
                var payload = taskRequest.AddAttachment(createTask, taskID);
                var result = await PostAsync<ServiceResult<int>>("web/dataset/call_kw/project.task/create", payload);

                if (result != null)
                {
                    if (result.Error == null)
                    {
                        // A positive id gives Success with true; 0 or less gives Failed with false
                        // and no Message.
                        if (result?.Result > 0)
                            objTaskTagModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Success,
                                Result = true
                            };
                        else
                            objTaskTagModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Failed,
                                Result = false
                            };
                    }
                    else
                    {
                        string message = result.Error?.Data?.Arguments?.Count > 0 ? result.Error?.Data?.Arguments[0] :
                                     result.Error?.Message;
                        objTaskTagModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = message };
                    }
                }
            }
            catch (Exception e)
            {
                objTaskTagModel = new ServiceResult<bool>() { Status = StatusType.Failed, Message = e?.Message };
            }
            return objTaskTagModel;
        }

        /// <summary>
        /// Lists the attachment records of one task through the ir.attachment search_read route.
        /// </summary>
        public async Task<ServiceResult<List<TaskAttachmentModel>>> GetAttachment(int taskID)
        {
            ServiceResult<List<TaskAttachmentModel>> objTaskTagModel = null;
            try
            {
                TaskRequest taskRequest = new TaskRequest();

                var payload = taskRequest.GetAttachment(taskID);
                var result = await PostAsync<ServiceResult<List<TaskAttachmentModel>>>("web/dataset/call_kw/ir.attachment/search_read", payload);

                if (result != null)
                {
                    if (result.Error == null)
                    {
                        // A reply without an error but with a null Result is reported as Failed
                        // with no Message, while an empty list is still Success.
                        if (result?.Result != null)
                            objTaskTagModel = new ServiceResult<List<TaskAttachmentModel>>
                            {
                                Status = StatusType.Success,
                                Result = result.Result
                            };
                        else
                            objTaskTagModel = new ServiceResult<List<TaskAttachmentModel>>
                            {
                                Status = StatusType.Failed,
                            };
                    }
                    else
                    {
                        string message = result.Error?.Data?.Arguments?.Count > 0 ? result.Error?.Data?.Arguments[0] :
                                     result.Error?.Message;
                        objTaskTagModel = new ServiceResult<List<TaskAttachmentModel>> { Status = StatusType.Failed, Message = message };
                    }
                }
            }
            catch (Exception e)
            {
                objTaskTagModel = new ServiceResult<List<TaskAttachmentModel>>() { Status = StatusType.Failed, Message = e?.Message };
            }
            return objTaskTagModel;
        }

        /// <summary>
        /// Deletes one attachment record through the ir.attachment unlink route; the local task
        /// cache is not touched.
        /// </summary>
        public async Task<ServiceResult<bool>> RemoveAttachment(int attachmentId)
        {
            ServiceResult<bool> objTaskTagModel = null;
            try
            {
                TaskRequest taskRequest = new TaskRequest();

                var payload = taskRequest.DeleteAttachment(attachmentId);
                var result = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/ir.attachment/unlink", payload);

                if (result != null)
                {
                    if (result.Error == null)
                    {
                        // The server's boolean decides the status: true gives Success, and false
                        // gives Failed with no Message.
                        if (result.Result)
                            objTaskTagModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Success,
                                Result = result.Result
                            };
                        else
                            objTaskTagModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Failed,
                            };
                    }
                    else
                    {
                        string message = result.Error?.Data?.Arguments?.Count > 0 ? result.Error?.Data?.Arguments[0] :
                                     result.Error?.Message;
                        objTaskTagModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = message };
                    }
                }
            }
            catch (Exception e)
            {
                objTaskTagModel = new ServiceResult<bool>() { Status = StatusType.Failed, Message = e?.Message };
            }
            return objTaskTagModel;
        }
    }
}
