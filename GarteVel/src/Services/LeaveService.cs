/*
 * Wraps the hr.holidays dataset endpoints for leave records and turns each reply into a
 * ServiceResult whose Status is Success or Failed. Each request method builds a payload through
 * LeaveRequest or LeaveDetailRequest and posts it through the inherited PostAsync. A reply
 * carrying an Error object becomes Failed, with the first error argument or else the error message
 * as its text, and a thrown exception becomes Failed with the exception text. GetLeaves and
 * GetLeaveById also write fetched records to DataManager<LeaveModel>, and the state, status and
 * follower methods then call GetLeaveById so the stored copy follows the server. Message,
 * attachment and follower calls are handed to short-lived MessageService and FollowerService
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using Newtonsoft.Json.Linq;

namespace GarteVel.Services
{
    /// <summary>
    /// Inherits PostAsync from BaseService and declares no fields of its own, so the methods share
    /// no state in this class apart from the DataManager store they write to.
    /// </summary>
    public class LeaveService : BaseService
    {
        /// <summary>
        /// Fetches the leave list through search_read, and the payload builder uses myLeave to
        /// shape the query. When PostAsync returns null, the method returns null rather than a
        /// Failed result, so callers must check for null before reading Status.
        /// </summary>
        public async Task<ServiceResult<List<LeaveModel>>> GetLeaves(bool myLeave = false)
        {
            // Stays null unless one of the branches below assigns it, and that null is what
            // reaches the caller on a null reply.
            ServiceResult<List<LeaveModel>> objLeaves = null;
            try
            {
                LeaveRequest objRequest = new LeaveRequest();
                string payload = objRequest.LeaveRequestpayload(myLeave);
                ServiceResult<LeaveResponseModel> objResponse = await PostAsync<ServiceResult<LeaveResponseModel>>("web/dataset/search_read", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // An empty records list still counts as Success but carries the localized
                        // no-record text as Message, while a non-empty list gets an empty Message.
                        // If Result itself is null, reading records throws and the catch below
                        // turns that into Failed.
                        objLeaves = new ServiceResult<List<LeaveModel>> { Status = StatusType.Success, Result = objResponse.Result.records, Message = objResponse.Result?.records?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };

                        // Only a non-empty list is passed to InsertOrReplaceAll, so an empty reply
                        // leaves whatever was stored before untouched.
                        if (objLeaves?.Result?.Count > 0)
                        {
                            DataManager<LeaveModel>.Instance.InsertOrReplaceAll(objLeaves.Result);
                        }
                    }
                    else
                    {
                        // Prefers the first entry of the error's Arguments list. When Data is
                        // null, the null-conditional yields null, the comparison is false and the
                        // top-level Message is used instead. For example, Arguments holding one
                        // text gives that text, and an empty Arguments list falls back to
                        // Error.Message.
                        string errorMessage = (objResponse.Error?.Data?.Arguments.Count > 0) ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objLeaves = new ServiceResult<List<LeaveModel>> { Status = StatusType.Failed, Message = errorMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one raised while reading the reply or writing to the
                // store, becomes a Failed result carrying the exception's message.
                objLeaves = new ServiceResult<List<LeaveModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objLeaves;
        }

        /// <summary>
        /// Uses the same endpoint and result mapping as GetLeaves, but the payload is built from
        /// filterTypes. The results are not written to the local store, so a filtered view never
        /// replaces stored leaves.
        /// </summary>
        public async Task<ServiceResult<List<LeaveModel>>> GetFilterLeaves(List<LeaveFilterType> filterTypes, bool myLeave = false)
        {
            ServiceResult<List<LeaveModel>> objLeaves = null;
            try
            {
                LeaveRequest objRequest = new LeaveRequest();
                string payload = objRequest.LeaveFilterRequestpayload(filterTypes, myLeave);
                ServiceResult<LeaveResponseModel> objResponse = await PostAsync<ServiceResult<LeaveResponseModel>>("web/dataset/search_read", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        objLeaves = new ServiceResult<List<LeaveModel>> { Status = StatusType.Success, Result = objResponse.Result.records, Message = objResponse.Result?.records?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };
                    }
                    else
                    {
                        string errorMessage = (objResponse.Error?.Data?.Arguments.Count > 0) ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objLeaves = new ServiceResult<List<LeaveModel>> { Status = StatusType.Failed, Message = errorMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objLeaves = new ServiceResult<List<LeaveModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objLeaves;
        }

        /// <summary>
        /// Reads one leave by id through the call_kw read method and keeps the local store in step
        /// with the server's answer.
        /// </summary>
        public async Task<ServiceResult<LeaveModel>> GetLeaveById(int leaveID)
        {
            ServiceResult<LeaveModel> objLeaveModel = null;
            try
            {
                LeaveDetailRequest objLeaveDetailRequest = new LeaveDetailRequest();
                string payload = objLeaveDetailRequest.LeavePayload(leaveID);
                // Expands to web/dataset/call_kw/hr.holidays/read.
                string controller = string.Format("web/dataset/call_kw/{0}/read", "hr.holidays");
                ServiceResult<List<LeaveModel>> objResponse = await PostAsync<ServiceResult<List<LeaveModel>>>(controller, payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // The reply is a list and only its first element is kept. An empty list
                        // yields Success with a null Result.
                        objLeaveModel = new ServiceResult<LeaveModel> { Status = StatusType.Success, Result = objResponse.Result.FirstOrDefault() };
                        // First delete and insert, in case existing row any parameter is deleted
                        DataManager<LeaveModel>.Instance.DeleteById(leaveID);
                        // The delete runs even when the server returned no record, so a leave the
                        // server no longer returns is also dropped from the store, and nothing is
                        // reinserted.
                        if (objLeaveModel.Result != null)
                        {
                            DataManager<LeaveModel>.Instance.InsertOrReplace(objLeaveModel.Result);
                        }
                    }
                    else
                    {
                        string errorMessage = (objResponse.Error?.Data?.Arguments.Count > 0) ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objLeaveModel = new ServiceResult<LeaveModel> { Status = StatusType.Failed, Message = errorMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objLeaveModel = new ServiceResult<LeaveModel> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objLeaveModel;
        }

        #region Messages/Notes

        /// <summary>
        /// Awaiting inside the using block keeps the MessageService alive until the request
        /// completes and disposes it afterwards. Returning the task without await would run Dispose
        /// as soon as the method returned, while the request could still be in flight.
        /// </summary>
        public async Task<ServiceResult<List<LeaveMessageModel>>> GetLeaveMessageByMessageIds(int leaveId, int[] messageIds)
        {
            using (var messageService = new MessageService<LeaveMessageModel>())
            {
                return await messageService.GetMessageByMessageIds(leaveId, messageIds);
            }
        }

        /// <summary>
        /// Posts body as a message on the leave identified by leaveId, tagged with
        /// ModuleTypes.Leave. attachmentIds defaults to null when nothing is attached.
        /// </summary>
        public async Task<ServiceResult<LeaveMessageModel>> LeaveSendMessage(int leaveId, string body, int[] attachmentIds = null)
        {
            using (var messageService = new MessageService<LeaveMessageModel>())
            {
                return await messageService.SendMessage(ModuleTypes.Leave, leaveId, body, attachmentIds);
            }
        }

        /// <summary>
        /// The file arrives as a base64 string. MessageService is instantiated with int because
        /// this call's result type is ServiceResult&lt;int&gt;.
        /// </summary>
        public async Task<ServiceResult<int>> UploadAttachment(int leaveId, string filename, string base64)
        {
            using (var messageService = new MessageService<int>())
            {
                return await messageService.UploadAttachment(ModuleTypes.Leave, leaveId, filename, base64);
            }
        }

        #endregion

        #region Followers 

        /// <summary>
        /// Fetches the leave's followers, limited to the follower ids passed in messageFollowerIds.
        /// </summary>
        public async Task<ServiceResult<List<LeaveFollowerModel>>> GetLeaveFollowers(int leaveId, int[] messageFollowerIds)
        {
            using (var followerService = new FollowerService<LeaveFollowerModel>())
            {
                return await followerService.GetFollowers(ModuleTypes.Leave, leaveId, messageFollowerIds);
            }
        }

        /// <summary>
        /// There is no try block here, so an exception from the follower service propagates
        /// straight to the caller.
        /// </summary>
        public async Task<ServiceResult<bool>> LeaveDeleteFollower(int leaveId, int userId)
        {
            using (var followerService = new FollowerService<LeaveFollowerModel>())
            {
                ServiceResult<bool> result = await followerService.DeleteFollower(ModuleTypes.Leave, leaveId, userId);
                // Runs whether or not the delete succeeded. GetLeaveById refreshes the stored
                // leave, and its MessageFollowerIds then drive a fresh follower fetch whose result
                // is not used here.
                ServiceResult<LeaveModel> objResult = await GetLeaveById(leaveId);
                if (objResult?.Status == StatusType.Success && objResult.Result != null)
                {
                    await GetLeaveFollowers(leaveId, objResult.Result.MessageFollowerIds.ToArray());
                }
                // The caller sees only the delete outcome, and the refresh never changes it.
                return result;
            }
        }

        /// <summary>
        /// Unlike LeaveDeleteFollower, the leave and follower refresh runs only after a successful
        /// create. The create result is read directly, so it must not be null.
        /// </summary>
        public async Task<ServiceResult<bool>> LeaveCreateFollower(int leaveId, int[] userIds)
        {
            using (var followerService = new FollowerService<LeaveFollowerModel>())
            {
                ServiceResult<bool> result = await followerService.CreateFollower(ModuleTypes.Leave, leaveId, userIds);
                if (result.Status == StatusType.Success)
                {
                    ServiceResult<LeaveModel> objResult = await GetLeaveById(leaveId);
                    if (objResult?.Status == StatusType.Success && objResult.Result != null)
                    {
                        await GetLeaveFollowers(leaveId, objResult.Result.MessageFollowerIds.ToArray());
                    }
                }
                return result;
            }
        }
        #endregion

        #region $ New Leave

        /// <summary>
        /// Creates a leave through the hr.holidays create method, and the server answers with the
        /// new record's id as an integer.
        /// </summary>
        public async Task<ServiceResult<bool>> CreateLeave(CreateLeaveRequest createLeave)
        {
            ServiceResult<bool> objLeaveModel = null;
            string url = "web/dataset/call_kw/hr.holidays/create";
            try
            {
                LeaveRequest request = new LeaveRequest();
                string payloadRequest = request.CreateLeaveRequestPayload(createLeave);
                ServiceResult<int> objUpdateLeave = await PostAsync<ServiceResult<int>>(url, payloadRequest);
                if (objUpdateLeave != null)
                {
                    if (objUpdateLeave.Error == null)
                    {
                        // An id of 0 or less is reported as Failed with Result false and no
                        // Message, so there is no server reason to show in that case.
                        if (objUpdateLeave.Result > 0)
                        {
                            // id is greater than 0, record inserted successfully
                            objLeaveModel = new ServiceResult<bool> { Status = StatusType.Success, Result = true };
                        }
                        else
                        {
                            objLeaveModel = new ServiceResult<bool> { Status = StatusType.Failed, Result = false };
                        }
                    }
                    else
                    {
                        string errorMessage = (objUpdateLeave.Error?.Data?.Arguments.Count > 0) ? objUpdateLeave.Error?.Data?.Arguments[0] : objUpdateLeave.Error?.Message;
                        objLeaveModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = errorMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objLeaveModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objLeaveModel;
        }

        #endregion

        #region $ Update New Leave

        /// <summary>
        /// Sends changed fields of an existing leave through the write method, using the same
        /// CreateLeaveRequest shape as creation plus leaveId. The server's boolean is passed
        /// through as Result, so Success with Result false can occur. Unlike the state methods,
        /// this does not refresh the stored leave.
        /// </summary>
        public async Task<ServiceResult<bool>> UpdateLeave(int leaveId, CreateLeaveRequest createLeave)
        {
            ServiceResult<bool> objLeaveModel = null;
            string url = "web/dataset/call_kw/hr.holidays/write";
            try
            {
                LeaveRequest request = new LeaveRequest();
                string payloadRequest = request.UpdateLeaveRequestPayload(leaveId, createLeave);
                ServiceResult<bool> objUpdateLeave = await PostAsync<ServiceResult<bool>>(url, payloadRequest);
                if (objUpdateLeave != null)
                {
                    if (objUpdateLeave.Error == null)
                    {
                        objLeaveModel = new ServiceResult<bool> { Status = StatusType.Success, Result = objUpdateLeave.Result };
                    }
                    else
                    {
                        string errorMessage = (objUpdateLeave.Error?.Data?.Arguments.Count > 0) ? objUpdateLeave.Error?.Data?.Arguments[0] : objUpdateLeave.Error?.Message;
                        objLeaveModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = errorMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objLeaveModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objLeaveModel;
        }

        #endregion

        #region $ Delete Leave

        /// <summary>
        /// Deletes the leave on the server through unlink, and the local store is not touched here.
        /// </summary>
        public async Task<ServiceResult<bool>> DeleteLeave(int leaveId)
        {
            ServiceResult<bool> objDeleted = null;
            try
            {
                LeaveRequest request = new LeaveRequest();
                string payloadRequest = request.DeleteRequestPayload(leaveId);
                string url = "web/dataset/call_kw/hr.holidays/unlink";
                ServiceResult<bool> objResponse = await PostAsync<ServiceResult<bool>>(url, payloadRequest);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // The deserialized response is returned as it came, so its Status is
                        // whatever the reply carried rather than one set here.
                        objDeleted = objResponse;
                    }
                    else
                    {
                        string errorMessage = (objResponse.Error?.Data?.Arguments.Count > 0) ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objDeleted = new ServiceResult<bool> { Status = StatusType.Failed, Message = errorMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objDeleted = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objDeleted;
        }
        #endregion

        #region $ UpdateState

        /// <summary>
        /// Posts a call_button request whose payload is built from leaveId and isConfirm, so the
        /// payload builder decides which server action runs.
        /// </summary>
        public async Task<ServiceResult<bool>> UpdateState(int leaveId, bool isConfirm)
        {
            ServiceResult<bool> objDeleted = null;
            try
            {
                LeaveRequest request = new LeaveRequest();
                string payloadRequest = request.UpdateState(leaveId, isConfirm);
                string url = "web/dataset/call_button";
                ServiceResult<bool> objResponse = await PostAsync<ServiceResult<bool>>(url, payloadRequest);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        objDeleted = objResponse;
                        // Refreshes the stored copy of this leave after the change. Its result is
                        // ignored, and because GetLeaveById catches its own exceptions, a failed
                        // refresh does not alter the value returned here.
                        await GetLeaveById(leaveId);
                    }
                    else
                    {
                        string errorMessage = (objResponse.Error?.Data?.Arguments.Count > 0) ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objDeleted = new ServiceResult<bool> { Status = StatusType.Failed, Message = errorMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objDeleted = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objDeleted;
        }
        #endregion

        #region $ Update Leave Status   

        /// <summary>
        /// Follows the same flow as UpdateState, with the payload chosen by isApproved. A
        /// successful reply is returned unchanged after the stored leave is refreshed.
        /// </summary>
        public async Task<ServiceResult<bool>> UpdateLeaveStatus(int leaveId, bool isApproved)
        {
            ServiceResult<bool> objUpdateLeave = null;
            try
            {
                LeaveRequest request = new LeaveRequest();
                string payloadRequest = request.UpdateLeaveStatusPayload(leaveId, isApproved);
                string url = "web/dataset/call_button";
                ServiceResult<bool> objResponse = await PostAsync<ServiceResult<bool>>(url, payloadRequest);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        objUpdateLeave = objResponse;
                        await GetLeaveById(leaveId);
                    }
                    else
                    {
                        string errorMessage = (objResponse.Error?.Data?.Arguments.Count > 0) ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objUpdateLeave = new ServiceResult<bool> { Status = StatusType.Failed, Message = errorMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objUpdateLeave = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objUpdateLeave;
        }
        #endregion

        #region $ GetLeaveType

        /// <summary>
        /// Looks up leave types through name_search on hr.holidays.status. Each returned item is
        /// read as an array whose first element is the id and whose second, when present, is the
        /// display name.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetLeaveType()
        {
            ServiceResult<List<BaseTitleModel>> objModel = null;
            try
            {
                LeaveDetailRequest componentRequest = new LeaveDetailRequest();
                string payload = componentRequest.GetLeaveType();
                string controller = "web/dataset/call_kw/hr.holidays.status/name_search";
                ServiceResult<List<object>> objResponse = await PostAsync<ServiceResult<List<object>>>(controller, payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        var components = new List<BaseTitleModel>();
                        foreach (var item in objResponse.Result)
                        {
                            // Converts each untyped item into a JArray so its elements can be read
                            // by index. An item that cannot be read this way throws, and the catch
                            // below turns the whole call into Failed.
                            JArray arr = JArray.FromObject(item);
                            // Example: an item [7, "Sick"] gives Id 7 and Title Sick, while an
                            // item [7] gives Id 7 and an empty Title. A first element whose text
                            // is not a number makes Convert.ToInt32 throw.
                            components.Add(new BaseTitleModel { Id = Convert.ToInt32(arr[0].ToString()), Title = arr.Count > 1 ? arr[1].ToString() : string.Empty });
                        }
                        // Message is the no-record text only when the server list was empty. The
                        // list of converted types is returned even then, in which case it is
                        // empty.
                        objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Success, Result = components, Message = (objResponse.Result?.Count == 0) ? LocalizationResources.noRecordFound : string.Empty };
                    }
                    else
                    {
                        string errorMessage = (objResponse.Error?.Data?.Arguments.Count > 0) ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = errorMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objModel;
        }
        #endregion

        #region $ GetLeaveDays

        /// <summary>
        /// Asks the hr.holidays onchange handler for the values that follow from a date range,
        /// leave type and day count. Start and end arrive as local date-time strings and are sent
        /// as UTC text. By default leaveTypeID is 0, isStartDateSelected is true and numberOfDays
        /// is empty.
        /// </summary>
        public async Task<ServiceResult<LeaveResponse>> GetLeaveDays(string startdate, string enddate, int leaveTypeID = 0, bool isStartDateSelected = true, string numberOfDays = "")
        {
            ServiceResult<LeaveResponse> objModel = null;
            try
            {
                LeaveDetailRequest componentRequest = new LeaveDetailRequest();
                // DateTime.Parse reads the text with the current culture and yields an unspecified
                // kind, which ConvertTimeToUtc treats as local time. Example: 09:00 on a device at
                // UTC+2 becomes 07:00:00 of the same day, in yyyy-MM-dd HH:mm:ss form. A null or
                // unparsable startdate throws and ends in a Failed result.
                startdate = TimeZoneInfo.ConvertTimeToUtc(Convert.ToDateTime(DateTime.Parse(startdate))).ToString("yyyy-MM-dd HH:mm:ss");
                // An empty or null end date is passed on unchanged instead of being parsed, so
                // only a start date is required.
                if (!string.IsNullOrEmpty(enddate))
                {
                    enddate = TimeZoneInfo.ConvertTimeToUtc(Convert.ToDateTime(DateTime.Parse(enddate))).ToString("yyyy-MM-dd HH:mm:ss");
                }
                string payload = componentRequest.GetNumberOfDays(startdate, enddate, leaveTypeID, isStartDateSelected, numberOfDays);
                string controller = "web/dataset/call_kw/hr.holidays/onchange";
                ServiceResult<LeaveResponse> objResponse = await PostAsync<ServiceResult<LeaveResponse>>(controller, payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        objModel = new ServiceResult<LeaveResponse> { Status = StatusType.Success, Result = objResponse.Result, Message = LocalizationResources.noRecordFound };
                    }
                    else
                    {
                        string errorMessage = (objResponse.Error?.Data?.Arguments.Count > 0) ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objModel = new ServiceResult<LeaveResponse> { Status = StatusType.Failed, Message = errorMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<LeaveResponse> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objModel;
        }
        #endregion

        #region $ InitialOnChange

        /// <summary>
        /// Calls the same onchange endpoint, but the payload comes from GetEmployeeDetailForLeave
        /// rather than from date values. The reply is returned without further processing.
        /// </summary>
        public async Task<ServiceResult<LeaveResponse>> InitialOnChange()
        {
            ServiceResult<LeaveResponse> objModel = null;
            try
            {
                LeaveRequest leaveDetailRequest = new LeaveRequest();
                string payload = leaveDetailRequest.GetEmployeeDetailForLeave();
                string controller = "web/dataset/call_kw/hr.holidays/onchange";
                ServiceResult<LeaveResponse> objResponse = await PostAsync<ServiceResult<LeaveResponse>>(controller, payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        objModel = new ServiceResult<LeaveResponse> { Status = StatusType.Success, Result = objResponse.Result, Message = LocalizationResources.noRecordFound };
                    }
                    else
                    {
                        string errorMessage = (objResponse.Error?.Data?.Arguments.Count > 0) ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objModel = new ServiceResult<LeaveResponse> { Status = StatusType.Failed, Message = errorMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<LeaveResponse> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objModel;
        }

        #endregion

        #region $ Default Leave

        /// <summary>
        /// Fetches default field values through default_get and returns them as an
        /// EmployeeResponse, passing the reply through unchanged on success.
        /// </summary>
        public async Task<ServiceResult<EmployeeResponse>> GetDefaultLeaveValue()
        {
            ServiceResult<EmployeeResponse> objModel = null;
            try
            {
                LeaveDetailRequest leaveDetailRequest = new LeaveDetailRequest();
                string payload = leaveDetailRequest.GetDefaultLeave();
                string controller = "web/dataset/call_kw/hr.holidays/default_get";
                ServiceResult<EmployeeResponse> objResponse = await PostAsync<ServiceResult<EmployeeResponse>>(controller, payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        objModel = new ServiceResult<EmployeeResponse> { Status = StatusType.Success, Result = objResponse.Result, Message = LocalizationResources.noRecordFound };
                    }
                    else
                    {
                        string errorMessage = (objResponse.Error?.Data?.Arguments.Count > 0) ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objModel = new ServiceResult<EmployeeResponse> { Status = StatusType.Failed, Message = errorMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<EmployeeResponse> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objModel;
        }
        #endregion
    }
}
