/*
 * Wraps schedule and activity calls to a remote server. Each method builds a JSON payload with
 * ScheduleRequest, posts it to a fixed web/dataset endpoint through the inherited PostAsync, and
 * wraps the outcome in a ServiceResult. Any exception is caught and returned as a Failed result
 * carrying the exception message, while a null response leaves the returned result null. Three
 * methods also update the local store through DataManager: the type search reloads cached activity
 * types for leads, cancelling deletes the local row, and reading by ids replaces every cached row
 * for one reference id.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarteVel.Models;
using GarteVel.Models.Request;
using Newtonsoft.Json.Linq;
using GarteVel.Helpers;

namespace GarteVel.Services
{
    /// <summary>
    /// T must have a parameterless constructor, and GetSchedulesByIds also needs each T to be a
    /// BaseScheduleModel at runtime, because it casts with as and then assigns RefId on the result.
    /// </summary>
    public class ScheduleServices<T> : BaseService where T : new()
    {
        /// <summary>
        /// Searches activity types matching name, with resmodelid passed into the payload. The
        /// server answers with a list of items, and each item is parsed as a JSON array whose
        /// element 0 is the id and element 1 is the name, so [4, "Call"] becomes Id 4, Name "Call".
        /// A null response or null Result makes the method return null.
        /// </summary>
        public async Task<ServiceResult<List<ActivityTypesModel>>> GetActivitySearchByName(ModuleTypes moduleTypes, string name, int resmodelid)
        {
            ServiceResult<List<ActivityTypesModel>> objUserSearchModel = null;
            try
            {
                string data = new ScheduleRequest().SearchRequestPayload(name, resmodelid);
                ServiceResult<List<object>> result = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/mail.activity.type/name_search", data);
                if (result != null && result.Result != null)
                {
                    List<ActivityTypesModel> activityType = new List<ActivityTypesModel>();
                    foreach (var item in result.Result)
                    {
                        JArray jArray = JArray.Parse(item.ToString());

                        // Empty arrays are skipped, so they add nothing to the list.
                        if (jArray?.Count > 0)
                        {
                            ActivityTypesModel activityTypesModel = new ActivityTypesModel
                            {
                                Id = Convert.ToInt32(jArray[0].ToString()),
                                Name = jArray[1].ToString()
                            };
                            activityType.Add(activityTypesModel);
                        }

                        // The success result is rebuilt on every pass over the same list, so it
                        // exists only once at least one item was seen. With an empty Result the
                        // loop never runs and null is returned, although the lead cache below is
                        // still cleared.
                        objUserSearchModel = new ServiceResult<List<ActivityTypesModel>>
                        {
                            Status = StatusType.Success,
                            Result = activityType,
                        };
                    }
                    // The local activity-type table is wiped and reloaded only for the Lead
                    // module. For every other module the cache is left as it was.
                    if (moduleTypes == ModuleTypes.Lead)
                    {
                        DataManager<ActivityTypesModel>.Instance.DeleteAll();
                        DataManager<ActivityTypesModel>.Instance.InsertOrReplaceAll(activityType);
                    }
                }
            }
            catch (Exception ex)
            {
                objUserSearchModel = new ServiceResult<List<ActivityTypesModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objUserSearchModel;
        }
        /// <summary>
        /// Posts a create call built from the request. Success is set whenever any response object
        /// comes back, and Result is the server's integer result copied as is.
        /// </summary>
        public async Task<ServiceResult<int>> CreateSchedule(ModuleTypes moduleTypes, CreateScheduleRequest createScheduleRequest)
        {
            ServiceResult<int> objScheduleModel = null;
            try
            {
                string data = new ScheduleRequest().CreateScheduleRequestPayload(createScheduleRequest);
                ServiceResult<int> response = await PostAsync<ServiceResult<int>>("web/dataset/call_kw/mail.activity.type/create", data);
                if (response != null)
                {
                    objScheduleModel = new ServiceResult<int>
                    {
                        Status = StatusType.Success,
                        Result = response.Result
                    };
                }
            }
            catch (Exception ex)
            {
                objScheduleModel = new ServiceResult<int> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objScheduleModel;
        }
        /// <summary>
        /// Sends a write for scheduleId with the new values. Result carries the server's own
        /// boolean, so Success with Result false is possible.
        /// </summary>
        public async Task<ServiceResult<bool>> UpdateSchedule(ModuleTypes moduleTypes, int scheduleId, CreateScheduleRequest createScheduleRequest)
        {
            ServiceResult<bool> objScheduleModel = null;
            try
            {
                string data = new ScheduleRequest().UpdateScheduleRequestPayload(scheduleId, createScheduleRequest);
                ServiceResult<bool> response = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/mail.activity.type/write", data);
                if (response != null)
                {
                    objScheduleModel = new ServiceResult<bool>
                    {
                        Status = StatusType.Success,
                        Result = response.Result
                    };
                }
            }
            catch (Exception ex)
            {
                objScheduleModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objScheduleModel;
        }

        /// <summary>
        /// Posts to the call_button endpoint. Once any response arrives, Result is forced to true
        /// and the server's own result is ignored.
        /// </summary>
        public async Task<ServiceResult<bool>> ScheduleMarkAsDone(ModuleTypes moduleTypes, int scheduleId)
        {
            ServiceResult<bool> objScheduleModel = null;
            try
            {
                string data = new ScheduleRequest().ScheduleMarkAsDoneRequestPayload(scheduleId);
                ServiceResult<bool> response = await PostAsync<ServiceResult<bool>>("web/dataset/call_button", data);
                if (response != null)
                {
                    objScheduleModel = new ServiceResult<bool>
                    {
                        Status = StatusType.Success,
                        Result = true
                    };
                }
            }
            catch (Exception ex)
            {
                objScheduleModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objScheduleModel;
        }
        /// <summary>
        /// Sends an unlink for scheduleId. The local row is removed only after a non-null response,
        /// so a call that throws leaves the local cache untouched.
        /// </summary>
        public async Task<ServiceResult<bool>> CancelSchedule(ModuleTypes moduleTypes, int scheduleId)
        {
            ServiceResult<bool> objScheduleModel = null;
            try
            {
                string data = new ScheduleRequest().CancelScheduleRequestPayload(scheduleId);
                ServiceResult<bool> response = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/mail.activity/unlink", data);
                if (response != null)
                {
                    objScheduleModel = new ServiceResult<bool>
                    {
                        Status = StatusType.Success,
                        Result = true
                    };
                    // This local delete runs after the server call succeeded. If it throws, the
                    // catch still reports Failed even though the server side was already removed.
                    DataManager<T>.Instance.Delete(scheduleId);
                }
            }
            catch (Exception ex)
            {
                objScheduleModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objScheduleModel;
        }

        /// <summary>
        /// Sends the feedback text for scheduleId to action_feedback. The returned integer is
        /// passed through unchanged.
        /// </summary>
        public async Task<ServiceResult<int>> ActionFeedbackSchedule(ModuleTypes moduleTypes, int scheduleId,string feedback)
        {
            ServiceResult<int> objScheduleModel = null;
            try
            {
                string data = new ScheduleRequest().ActionFeedbackScheduleRequestPayload(scheduleId,feedback);
                ServiceResult<int> response = await PostAsync<ServiceResult<int>>("web/dataset/call_kw/mail.activity/action_feedback", data);
                if (response != null)
                {
                    objScheduleModel = new ServiceResult<int>
                    {
                        Status = StatusType.Success,
                        Result = response.Result
                    };
                }
            }
            catch (Exception ex)
            {
                objScheduleModel = new ServiceResult<int> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objScheduleModel;
        }

        /// <summary>
        /// Reads the activities listed in activityIds. refId is not sent to the server; it is only
        /// stamped onto each returned record, so local rows can later be found by their owner.
        /// </summary>
        public async Task<ServiceResult<List<T>>> GetSchedulesByIds(ModuleTypes moduleTypes, int refId, int[] activityIds)
        {
            ServiceResult<List<T>> objScheduleModel = null;
            try
            {
                string data = new ScheduleRequest().ScheduleRequestPayload(moduleTypes, activityIds);
                ServiceResult<List<T>> response = await PostAsync<ServiceResult<List<T>>>("web/dataset/call_kw/mail.activity/read", data);
                if (response != null)
                {
                    if (response.Result?.Count > 0)
                    {
                        // Every record is tagged with the caller's refId. For example, refId 12
                        // with ids [3, 5] yields two records, each with RefId 12.
                        response.Result = response.Result.Select(x =>
                        {
                            (x as BaseScheduleModel).RefId = refId;
                            return x;

                        }).ToList();
                    }
                    objScheduleModel = new ServiceResult<List<T>>
                    {
                        Status = StatusType.Success,
                        Result = response.Result
                    };
                    // All local rows with this RefId are deleted before inserting, so activities
                    // the server no longer returns also disappear locally. An empty result leaves
                    // that owner with no cached rows.
                    DataManager<T>.Instance.DeleteByColumn("RefId", refId);
                    if (objScheduleModel?.Result?.Count > 0)
                    {
                        DataManager<T>.Instance.InsertAll(objScheduleModel.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                objScheduleModel = new ServiceResult<List<T>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objScheduleModel;
        }
    }
}
