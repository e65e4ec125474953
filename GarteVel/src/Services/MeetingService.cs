/*
 * Wraps the server's calendar-related JSON requests for meetings, tags, reminders, attendees and
 * followers. The request methods build a payload with a request helper, post it to a web/dataset
 * endpoint through PostAsync, and turn the reply into a ServiceResult marked Success or Failed.
 * Methods with a try/catch turn thrown exceptions into Failed results with the exception's
 * message. Several list fetches clear and refill a DataManager for their model type after a
 * successful reply, and DeleteMeeting removes a single id from it. Tag, message, attachment and
 * follower work is handed to generic helper services created per call, and both follower changes
 * re-read the meeting and its followers afterwards.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Models.Response;
using GarteVel.LocalizeStrings;
using System;
using System.Linq;

namespace GarteVel.Services
{
    /// <summary>
    /// PostAsync comes from BaseService. Every public method is async and returns a ServiceResult,
    /// but several of them return null instead of a wrapper in the cases noted on those methods.
    /// </summary>
    public class MeetingService : BaseService
    {
        #region Meeting

        /// <summary>
        /// Get Meetings List by partner name.
        /// </summary>
        /// <param name="partnerName">Partner name.</param>
        /// <returns></returns>
        public async Task<ServiceResult<List<MeetingModel>>> GetMeetings(string partnerName)
        {
            // Stays null unless a branch below assigns it, so a null reply from PostAsync makes
            // this method return null rather than a Failed result.
            ServiceResult<List<MeetingModel>> objServiceResult = null;
            try
            {

                var objModelRequest = new MeetingRequest(partnerName);
                // This is the only method that builds the JSON-RPC 2.0 envelope itself. The
                // request object's serialized JSON is parsed back into a JObject so it can be
                // nested as the params object under method "call".
                JObject objModel = new JObject()
                {
                    { "jsonrpc", "2.0" },
                    { "method", "call" },
                    { "params", JObject.Parse(objModelRequest.Serialize()) }
                };

                // search_read replies with an object whose Records list holds the meetings, which
                // is why the reply is typed with the ProjectResponse wrapper instead of a bare
                // list.
                var ObjResult = await PostAsync<ServiceResult<ProjectResponse<MeetingModel>>>("web/dataset/search_read", objModel.ToString());
                if (ObjResult != null)
                {
                    if (ObjResult.Error == null)
                    {
                        // Records is passed through unchanged, so an empty list still counts as
                        // Success.
                        objServiceResult = new ServiceResult<List<MeetingModel>> { Status = StatusType.Success, Result = ObjResult.Result.Records };
                        // DeleteAll runs before the count check, so an empty reply still clears
                        // the MeetingModel store. Afterwards the store holds only this reply's
                        // records.
                        DataManager<MeetingModel>.Instance.DeleteAll();
                        if (objServiceResult?.Result?.Count > 0)
                        {
                            DataManager<MeetingModel>.Instance.InsertAll(objServiceResult.Result);
                        }
                    }
                    else
                    {
                        // The first entry of Error.Data.Arguments is used when there is one;
                        // otherwise the top-level Error.Message is used. Each request method below
                        // reports errors by this same rule.
                        var error = ObjResult.Error?.Data?.Arguments.Count > 0 ? ObjResult.Error?.Data?.Arguments[0] : ObjResult.Error?.Message;
                        objServiceResult = new ServiceResult<List<MeetingModel>> { Status = StatusType.Failed, Message = error };
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from building the payload, posting or reading the reply ends here
                // as Failed, carrying the exception's message.
                objServiceResult = new ServiceResult<List<MeetingModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objServiceResult;
        }

        /// <summary>
        /// Get tags.
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<List<MeetingTagModel>>> GetAllMeetingTags()
        {
            ServiceResult<List<MeetingTagModel>> objServiceResult = null;
            try
            {
                // The TagService instance is only held for the length of this block. The request
                // itself goes through this class's PostAsync.
                using (var objTagService = new TagService<MeetingTagModel>())
                {
                    var strPayload = new TagsRequest().MeetingTagsRequestPayload(ModuleTypes.calendar);

                    // The payload is built for ModuleTypes.calendar and posted to the name_search
                    // endpoint of calendar.event.type.
                    var ObjResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/calendar.event.type/name_search", strPayload);
                    if (ObjResult != null)
                    {
                        if (ObjResult.Error == null)
                        {
                            var lstTags = new List<MeetingTagModel>();
                            // Each reply entry is read as [id, name]. For example, [5, "Review"]
                            // becomes Id 5 with Title "Review", and [5] gets an empty Title. A
                            // first element that is not an integer makes Convert.ToInt32 throw,
                            // which lands in the catch as Failed.
                            foreach (var tag in ObjResult.Result)
                            {
                                var jarray = JArray.FromObject(tag);
                                lstTags.Add(new MeetingTagModel
                                {
                                    Id = Convert.ToInt32(jarray[0].ToString()),
                                    Title = jarray.Count > 1 ? jarray[1].ToString() : string.Empty
                                });
                            }
                            objServiceResult = new ServiceResult<List<MeetingTagModel>> { Status = StatusType.Success, Result = lstTags, Message = string.Empty };
                            // As in GetMeetings, the stored tags are cleared first and refilled
                            // only when at least one tag came back.
                            DataManager<MeetingTagModel>.Instance.DeleteAll();
                            if (objServiceResult?.Result?.Count > 0)
                            {
                                DataManager<MeetingTagModel>.Instance.InsertAll(objServiceResult.Result);
                            }
                        }
                        else
                        {
                            var error = ObjResult.Error?.Data?.Arguments.Count > 0 ? ObjResult.Error?.Data?.Arguments[0] : ObjResult.Error?.Message;
                            objServiceResult = new ServiceResult<List<MeetingTagModel>> { Status = StatusType.Failed, Message = error };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This reads ex.Message without the null-conditional used elsewhere. A caught
                // exception variable is never null, so both forms behave the same.
                objServiceResult = new ServiceResult<List<MeetingTagModel>> { Status = StatusType.Failed, Message = ex.Message };
            }
            return objServiceResult;
        }

        /// <summary>
        /// Create Tag.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public async Task<ServiceResult<MeetingTagModel>> CreateTaskTag(string name)
        {
            // The return await inside the using block keeps the TagService from being disposed
            // until CreateTag has finished. Returning the task without awaiting it would dispose
            // the service while the call was still running.
            using (var objTagService = new TagService<MeetingTagModel>())
            {
                return await objTagService.CreateTag(name, ModuleTypes.calendar);
            }
        }

        /// <summary>
        /// Get Meetings List by pipeline Id.
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<List<MeetingModel>>> GetMeetingsByPipelineId(int pipelineID, List<int> followersId)
        {
            ServiceResult<List<MeetingModel>> objServiceResult = null;
            try
            {
                // MeetingRequest is constructed with an empty partner name here. The payload comes
                // from MeetingByPipelineRequestPayload, using the pipeline id and follower ids.
                var strPayload = new MeetingRequest(string.Empty).MeetingByPipelineRequestPayload(pipelineID, followersId);

                // This endpoint replies with a bare list, so there is no Records unwrapping as in
                // GetMeetings.
                var ObjResult = await PostAsync<ServiceResult<List<MeetingModel>>>("web/dataset/call_kw/calendar.event/search_read", strPayload);
                if (ObjResult != null)
                {
                    if (ObjResult.Error == null)
                    {
                        objServiceResult = new ServiceResult<List<MeetingModel>> { Status = StatusType.Success, Result = ObjResult.Result };
                        // This replaces the same MeetingModel store that GetMeetings fills.
                        // Whichever of the two methods ran last decides what the store holds.
                        DataManager<MeetingModel>.Instance.DeleteAll();
                        if (objServiceResult?.Result?.Count > 0)
                        {
                            DataManager<MeetingModel>.Instance.InsertAll(objServiceResult.Result);
                        }
                    }
                    else
                    {
                        var error = ObjResult.Error?.Data?.Arguments.Count > 0 ? ObjResult.Error?.Data?.Arguments[0] : ObjResult.Error?.Message;
                        objServiceResult = new ServiceResult<List<MeetingModel>> { Status = StatusType.Failed, Message = error };
                    }
                }
            }
            catch (Exception ex)
            {
                objServiceResult = new ServiceResult<List<MeetingModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objServiceResult;
        }

        /// <summary>
        /// Get Meeting by Id.
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<MeetingModel>> GetMeetingById(int meetingId)
        {
            ServiceResult<MeetingModel> objMeetingModel = null;
            try
            {
                var objModelRequest = new MeetingDetailRequest();
                var strPayload = objModelRequest.MeetingRequestPayload(meetingId);

                // Unlike the list fetches, this method writes nothing to a DataManager.
                var ResultDto = await PostAsync<ServiceResult<List<MeetingModel>>>("web/dataset/call_kw/calendar.event/read", strPayload);
                if (ResultDto != null)
                {
                    if (ResultDto.Error == null)
                    {
                        // read replies with a list even for a single id, and FirstOrDefault takes
                        // its first entry. An empty list therefore gives Success with a null
                        // Result, which callers must check.
                        objMeetingModel = new ServiceResult<MeetingModel> { Status = StatusType.Success, Result = ResultDto.Result?.FirstOrDefault() };
                    }
                    else
                    {
                        var error = ResultDto.Error?.Data?.Arguments.Count > 0 ? ResultDto.Error?.Data?.Arguments[0] : ResultDto.Error?.Message;
                        objMeetingModel = new ServiceResult<MeetingModel> { Status = StatusType.Failed, Message = error };
                    }
                }
            }
            catch (Exception ex)
            {
                objMeetingModel = new ServiceResult<MeetingModel> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objMeetingModel;
        }


        /// <summary>
        /// Create Meetings.
        /// </summary>
        /// <param name="createMeeting"></param>
        /// <returns></returns>          
        public async Task<ServiceResult<bool>> CreateMeeting(CreateMeetingRequest createMeeting)
        {
            ServiceResult<bool> objTaskTagModel = null;
            try
            {
                var objTaskAddrequest = new MeetingRequest(string.Empty);
                var strPayload = objTaskAddrequest.CreateMeetingRequestPayload(createMeeting);

                // create replies with the new record's id, so a positive Result is the only sign
                // of success checked here.
                var meetingCreate = await PostAsync<ServiceResult<int>>("web/dataset/call_kw/calendar.event/create", strPayload);
                if (meetingCreate != null)
                {
                    if (meetingCreate.Error == null)
                    {
                        if (meetingCreate.Result > 0)
                        {
                            // The meeting is read again right after creation, but the returned
                            // value is not kept. The outcome of that read does not change the
                            // Success reported on the next line.
                            await GetMeetingById(meetingCreate.Result);
                            objTaskTagModel = new ServiceResult<bool> { Status = StatusType.Success, Result = true };
                        }
                        else
                        {
                            // A zero or negative id gives Failed with no Message, so callers get
                            // no error text in this case.
                            objTaskTagModel = new ServiceResult<bool> { Status = StatusType.Failed, Result = false };
                        }
                    }
                    else
                    {
                        var error = meetingCreate.Error?.Data?.Arguments.Count > 0 ? meetingCreate.Error?.Data?.Arguments[0] : meetingCreate.Error?.Message;
                        objTaskTagModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = error };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskTagModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objTaskTagModel;
        }

        /// <summary>
        /// Update Meeting by Id.
        /// </summary>
        /// <param name="meetingId">Meetings Id.</param>
        /// <param name="createMeeting">Meetings params.</param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> UpdateMeeting(int meetingId, CreateMeetingRequest createMeeting)
        {
            ServiceResult<bool> objTaskTagModel = null;
            try
            {
                var objTaskAddrequest = new MeetingRequest(string.Empty);
                var strPayload = objTaskAddrequest.UpdateMeetingRequestPayload(meetingId, createMeeting);

                // write replies with a bool, which is copied into Result below.
                var ObjResult = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/calendar.event/write", strPayload);
                if (ObjResult != null)
                {
                    if (ObjResult.Error == null)
                    {
                        // As in CreateMeeting, the meeting is read again and the value is
                        // discarded. A failed read does not affect what this method returns.
                        await GetMeetingById(meetingId);
                        // Status is Success whenever no error came back, even when the server's
                        // bool is false. Callers need to check both Status and Result to know
                        // whether the write took effect.
                        objTaskTagModel = new ServiceResult<bool> { Status = StatusType.Success, Result = ObjResult.Result };
                    }
                    else
                    {
                        var error = ObjResult.Error?.Data?.Arguments.Count > 0 ? ObjResult.Error?.Data?.Arguments[0] : ObjResult.Error?.Message;
                        objTaskTagModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = error };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskTagModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objTaskTagModel;
        }

        /// <summary>
        /// Get Meeting Message by message Ids.
        /// </summary>
        /// <param name="meetingId">Meeting Id.</param>
        /// <param name="messageIds">Message Ids.</param>
        /// <returns></returns>
        public async Task<ServiceResult<List<MeetingMessageModel>>> GetMeetingMessageByMessageIds(int meetingId, int[] messageIds)
        {
            using (var objMessageService = new MessageService<MeetingMessageModel>())
            {
                // Unlike the other delegating methods, no ModuleTypes value is passed here; the
                // meeting id and message ids go straight through. The return await inside using
                // keeps the service alive until the call completes.
                return await objMessageService.GetMessageByMessageIds(meetingId, messageIds);
            }
        }

        /// <summary>
        /// Upload the attachment.
        /// </summary>
        /// <param name="meetingId"></param>
        /// <param name="filename"></param>
        /// <param name="base64"></param>
        /// <returns></returns>
        public async Task<ServiceResult<int>> UploadAttachment(int meetingId, string filename, string base64)
        {
            // MessageService is typed with int here, which matches the ServiceResult<int> this
            // method returns.
            using (var objMessageService = new MessageService<int>())
            {
                // The filename and base64 text are passed on unchanged, together with
                // ModuleTypes.calendar and the meeting id.
                return await objMessageService.UploadAttachment(ModuleTypes.calendar, meetingId, filename, base64);
            }
        }

        /// <summary>
        /// Get followers.
        /// </summary>
        /// <param name="MeetingId">Meeting Id.</param>
        /// <param name="messageFollowerIds">Message Follower Ids .</param>
        /// <returns></returns>
        public async Task<ServiceResult<List<MeetingFollowerModel>>> GetMeetingFollowers(int MeetingId, int[] messageFollowerIds)
        {
            using (var objFollowerService = new FollowerService<MeetingFollowerModel>())
            {
                // messageFollowerIds chooses which follower records are fetched. Both
                // follower-changing methods below pass in the meeting's current
                // MessageFollowerIds.
                return await objFollowerService.GetFollowers(ModuleTypes.calendar, MeetingId, messageFollowerIds);
            }
        }

        /// <summary>
        /// Delete the follower.
        /// </summary>
        /// <param name="MeetingId">Meeting Id.</param>
        /// <param name="userId">User Id.</param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> MeetingDeleteFollower(int MeetingId, int userId)
        {
            using (var objFollowerService = new FollowerService<MeetingFollowerModel>())
            {
                // The delete's result is what this method returns. Nothing in this method is
                // inside a try/catch, so exceptions thrown by these calls reach the caller.
                var result = await objFollowerService.DeleteFollower(ModuleTypes.calendar, MeetingId, userId);
                // The meeting is read again whatever the delete returned, and the outcomes of this
                // read and the follower fetch are not reported.
                var meeting = await GetMeetingById(MeetingId);
                if (meeting.Status == StatusType.Success && meeting.Result != null)
                {
                    // The follower fetch uses the freshly read MessageFollowerIds, so the follower
                    // helper is asked for the list as it stands after the delete. The returned
                    // followers are discarded here.
                    await GetMeetingFollowers(MeetingId, meeting.Result.MessageFollowerIds.ToArray());
                }
                return result;
            }
        }

        /// <summary>
        /// Create the follower.
        /// </summary>
        /// <param name="MeetingId">Meeting Id.</param>
        /// <param name="userIds">User Ids.</param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> MeetingCreateFollower(int MeetingId, int[] userIds)
        {
            using (var objFollowerService = new FollowerService<MeetingFollowerModel>())
            {
                var result = await objFollowerService.CreateFollower(ModuleTypes.calendar, MeetingId, userIds);
                // Unlike MeetingDeleteFollower, the meeting and its followers are refreshed only
                // when the create reported Success.
                if (result.Status == StatusType.Success)
                {
                    var meeting = await GetMeetingById(MeetingId);
                    if (meeting.Status == StatusType.Success && meeting.Result != null)
                    {
                        await GetMeetingFollowers(MeetingId, meeting.Result.MessageFollowerIds.ToArray());
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Get customer name by partner shipping Id.
        /// </summary>
        /// <param name="PartnerShippingId">Partner shipping Id.</param>
        /// <returns></returns>
        public async Task<ServiceResult<string>> GetInvoiceCustomer(int PartnerShippingId)
        {
            // Stays null unless assigned, so a null reply from PostAsync makes this method return
            // null.
            ServiceResult<string> objTaskModel = null;
            try
            {
                var strPayload = new MeetingRequest(string.Empty).MeetingCustomerPayload(PartnerShippingId);
                // name_get replies with nested arrays, so the result is taken as a plain object
                // and parsed by hand below.
                var ObjResult = await PostAsync<ServiceResult<object>>("web/dataset/call_kw/res.partner/name_get", strPayload);
                if (ObjResult != null)
                {
                    if (ObjResult.Error == null)
                    {
                        var strCustomername = string.Empty;
                        // The result is a nested array, and only its first inner array is read.
                        // Element 1, the name, is used when present; otherwise element 0. A
                        // missing or empty array yields an empty string with Success.
                        var arrResult = JArray.Parse(ObjResult.Result.ToString());
                        if (arrResult?.Count > 0)
                        {
                            var arrNestedResult = JArray.Parse(arrResult[0].ToString());
                            if (arrNestedResult?.Count > 0)
                            {
                                // For a reply of [[7, "Main Office"]], this line first sets "7"
                                // and the next branch replaces it with "Main Office". For [[7]],
                                // the id text "7" is kept.
                                strCustomername = arrNestedResult[0].ToString();
                                if (arrNestedResult?.Count > 1)
                                {
                                    strCustomername = arrNestedResult[1].ToString();
                                }
                            }
                        }
                        objTaskModel = new ServiceResult<string> { Status = StatusType.Success, Result = strCustomername };
                    }
                    else
                    {
                        var error = ObjResult.Error?.Data?.Arguments.Count > 0 ? ObjResult.Error?.Data?.Arguments[0] : ObjResult.Error?.Message;
                        objTaskModel = new ServiceResult<string> { Status = StatusType.Failed, Message = error };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<string> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objTaskModel;
        }

        /// <summary>
        /// Delete Meeting by Id.
        /// </summary>
        /// <param name="meetingId">Meeting Id</param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> DeleteMeeting(int meetingId)
        {
            ServiceResult<bool> objDeleted = null;
            try
            {
                var objModelRequest = new MeetingDeleteRequest();
                var strPayload = objModelRequest.MeetingDeleteRequestPayload(meetingId);

                // The meeting id goes to the unlink endpoint of calendar.event, which replies with
                // a bool.
                var ObjResult = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/calendar.event/unlink", strPayload);
                if (ObjResult != null)
                {
                    if (ObjResult.Error == null)
                    {
                        // The deserialized reply is returned exactly as PostAsync produced it, so
                        // its Status is whatever that object carries rather than being set to
                        // Success here.
                        objDeleted = ObjResult;
                        // Only this meeting's entry is removed from the MeetingModel store, unlike
                        // the list fetches that clear the whole store. It is removed whether the
                        // server's bool is true or false.
                        DataManager<MeetingModel>.Instance.DeleteById(meetingId);
                    }
                    else
                    {
                        var error = ObjResult.Error?.Data?.Arguments.Count > 0 ? ObjResult.Error?.Data?.Arguments[0] : ObjResult.Error?.Message;
                        objDeleted = new ServiceResult<bool> { Status = StatusType.Failed, Message = error };
                    }
                }
            }
            catch (Exception ex)
            {
                objDeleted = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objDeleted;
        }

        /// <summary>
        /// Send the message.
        /// </summary>
        /// <param name="meetingId">Meeting Id.</param>
        /// <param name="body">Body.</param>
        /// <param name="attachmentIds">Attachment Ids.</param>
        /// <returns></returns>
        public async Task<ServiceResult<MeetingMessageModel>> MeetingSendMessage(int meetingId, string body, int[] attachmentIds = null)
        {
            using (var objMessageService = new MessageService<MeetingMessageModel>())
            {
                // attachmentIds defaults to null and is passed on as given, together with
                // ModuleTypes.calendar.
                return await objMessageService.SendMessage(ModuleTypes.calendar, meetingId, body, attachmentIds);
            }
        }

        /// <summary>
        /// Request to the API to get the reminders.
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<List<ReminderModel>>> GetReminder()
        {
            ServiceResult<List<ReminderModel>> objTaskModel = null;
            try
            {
                var strPayload = new MeetingRequest(string.Empty).ReminderPayload();
                var objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/calendar.alarm/name_search", strPayload);

                // This check also requires a non-null Result. An error reply whose Result is null
                // therefore returns null instead of a Failed result with the error text.
                if (objResult != null && objResult.Result != null)
                {
                    if (objResult.Error == null)
                    {
                        var lstReminder = new List<ReminderModel>();
                        // Entries are parsed the same way as tags: element 0 becomes the integer
                        // Id, and element 1 becomes Title when present.
                        foreach (var tag in objResult.Result)
                        {
                            var jarray = JArray.FromObject(tag);
                            lstReminder.Add(new ReminderModel
                            {
                                Id = Convert.ToInt32(jarray[0].ToString()),
                                Title = jarray.Count > 1 ? jarray[1].ToString() : string.Empty
                            });
                        }

                        objTaskModel = new ServiceResult<List<ReminderModel>> { Status = StatusType.Success, Result = lstReminder, Message = string.Empty };
                        // The ReminderModel store is cleared and refilled the same way as the
                        // meeting and tag stores.
                        DataManager<ReminderModel>.Instance.DeleteAll();
                        if (objTaskModel?.Result?.Count > 0)
                        {
                            DataManager<ReminderModel>.Instance.InsertAll(objTaskModel.Result);
                        }
                    }
                    else
                    {
                        var strError = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<ReminderModel>> { Status = StatusType.Failed, Message = strError };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<ReminderModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objTaskModel;
        }


        /// <summary>
        /// Request to the API to get the Attendee Names.
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<List<AllAttendeesModel>>> GetAttendeeName()
        {
            ServiceResult<List<AllAttendeesModel>> objTaskModel = null;
            try
            {
                // AttendeeNamePayload is given an empty list of ids for this search.
                var strPayload = new MeetingRequest(string.Empty).AttendeeNamePayload(new List<int>());
                var objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/res.partner/name_search", strPayload);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var lstAttendeeName = new List<AllAttendeesModel>();
                        foreach (var Attendee in objResult.Result)
                        {
                            var jarray = JArray.FromObject(Attendee);
                            lstAttendeeName.Add(new AllAttendeesModel
                            {
                                Id = Convert.ToInt32(jarray[0].ToString()),
                                Title = jarray.Count > 1 ? jarray[1].ToString() : string.Empty
                            });
                        }
                        // An empty reply is still Success, with Message set to the localized
                        // noRecordFound text so a caller can display it. When entries come back,
                        // Message is empty.
                        objTaskModel = new ServiceResult<List<AllAttendeesModel>> { Status = StatusType.Success, Result = lstAttendeeName, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };

                        // The store is cleared and refilled like the others, so after an empty
                        // reply it ends up empty.
                        DataManager<AllAttendeesModel>.Instance.DeleteAll();
                        if (objTaskModel?.Result?.Count > 0)
                        {
                            DataManager<AllAttendeesModel>.Instance.InsertAll(objTaskModel.Result);
                        }
                    }
                    else
                    {
                        var strerror = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<AllAttendeesModel>> { Status = StatusType.Failed, Message = strerror };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<AllAttendeesModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objTaskModel;
        }

        /// <summary>
        /// Get Attendee Name Details.
        /// </summary>
        /// <param name="MeetingId">Meeting Id.</param>
        /// <param name="_lstAttendeeIds">Attendee Ids.</param>
        /// <returns></returns>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetAttendeeNameDetails(int MeetingId, List<int> _lstAttendeeIds)
        {
            ServiceResult<List<BaseTitleModel>> objModel = null;
            try
            {
                var strPayload = new MeetingRequest(string.Empty).AttendeeNameDetailsPayload(MeetingId, _lstAttendeeIds);
                // Posts the meeting id and attendee ids to get_attendee_detail on res.partner.
                // Each reply entry is parsed as [id, title], the same way as the tags.
                var objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/res.partner/get_attendee_detail", strPayload);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var lstDetails = new List<BaseTitleModel>();
                        foreach (var tag in objResult.Result)
                        {
                            var jarray = JArray.FromObject(tag);
                            lstDetails.Add(new BaseTitleModel
                            {
                                Id = Convert.ToInt32(jarray[0].ToString()),
                                Title = jarray.Count > 1 ? jarray[1].ToString() : string.Empty
                            });
                        }
                        // This uses the same no-record message rule as GetAttendeeName, but these
                        // details are not written to any DataManager.
                        objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Success, Result = lstDetails, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };
                    }
                    else
                    {
                        var strError = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = strError };

                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objModel;
        }


        /// <summary>
        /// Get default Attendee Name on Meeting create page.
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<List<int>>> GetDefaultAttendeeName()
        {
            ServiceResult<List<int>> objTaskModel = null;
            try
            {
                var strPayload = new MeetingRequest(string.Empty).GetDefaultAttendeeNamePayload();
                // default_get replies with an object whose partner_ids property is read below.
                var objResult = await PostAsync<ServiceResult<DefaultAttendeeIdModel>>("web/dataset/call_kw/calendar.event/default_get", strPayload);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var result = objResult.Result.partner_ids;
                        // Only the last element of partner_ids is used, and only when it is itself
                        // a List<object>. If partner_ids is empty or that element is not a list,
                        // nothing is assigned and the method returns null even though no error
                        // came back.
                        if (result.Count > 0 && result.LastOrDefault() is List<object>)
                        {
                            // Convert.ToInt32 turns each item of that last list into an int; for
                            // example, items 3 and 9 become [3, 9]. An item that cannot be
                            // converted throws and lands in the catch as Failed.
                            var lst = (result.LastOrDefault() as List<object>).Select(x => Convert.ToInt32(x)).ToList();
                            objTaskModel = new ServiceResult<List<int>> { Status = StatusType.Success, Result = lst, Message = string.Empty };
                        }
                    }
                    else
                    {
                        var strerror = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<int>> { Status = StatusType.Failed, Message = strerror };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<int>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objTaskModel;
        }
        #endregion
    }
}
