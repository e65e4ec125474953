/*
 * Wraps the lead features of a JSON-RPC back end. Each request method builds a payload with
 * LeadRequest or CreateScheduleRequest, posts it through the inherited PostAsync, and maps the
 * reply into a ServiceResult marked Success or Failed with a message. GetLeads and GetLeadById
 * keep a local LeadModel store in step through DataManager<LeadModel>. The create, update,
 * follower and schedule methods call GetLeadById afterwards to refresh the cached lead, and some
 * then refetch its messages, followers or schedules from the refreshed id arrays. Tag, message,
 * follower, priority and schedule work goes to helper services created per call and scoped to
 * ModuleTypes.Lead. The methods that post directly catch exceptions into Failed results, while in
 * most of them a null reply leaves the returned value null.
 */
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Models.Response;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarteVel.Services
{
    /// <summary>
    /// Declares no fields; every payload builder and helper service is created inside the method
    /// that uses it, so calls share nothing through this class apart from BaseService and the
    /// DataManager singleton.
    /// </summary>
    public class LeadService : BaseService
    {
        /// <summary>
        /// Loads the default lead list via search_read and, on success, makes the local LeadModel
        /// table mirror it exactly.
        /// </summary>
        public async Task<ServiceResult<List<LeadModel>>> GetLeads()
        {
            ServiceResult<List<LeadModel>> objLeadModel = null;
            try
            {
                // JObject.Parse turns the serialized LeadRequest back into a JSON object, so
                // params nests as an object inside the envelope instead of as an escaped string
                // value.
                JObject data = new JObject
                {
                    {"jsonrpc", "2.0" },
                    {"method", "call" },
                    { "params", JObject.Parse(new LeadRequest().Serialize()) }
                };

                // ToString renders the envelope as indented JSON text for PostAsync.
                var strData = data.ToString();
                // search_read answers with a wrapper whose Result.Records holds the leads; if
                // PostAsync returns null no branch runs and the method returns null.
                var objLead = await PostAsync<ServiceResult<ProjectResponse<LeadModel>>>("web/dataset/search_read", strData);
                if (objLead != null)
                {
                    if (objLead.Error == null)
                    {
                        // Message is noRecordFound only when Records exists and is empty; if
                        // Result or Records is null, ?.Count yields null, null == 0 is false, and
                        // Message is empty. Example: 0 records gives noRecordFound, while 12
                        // records give an empty message.
                        objLeadModel = new ServiceResult<List<LeadModel>>
                        {
                            Status = StatusType.Success,
                            Result = objLead.Result.Records,
                            Message = objLead.Result?.Records?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty
                        };

                        // Clearing before inserting drops leads the server no longer returns; with
                        // zero records the local table ends up empty.
                        DataManager<LeadModel>.Instance.DeleteAll();
                        // The null-conditional chain makes the test false for a null list, so
                        // InsertAll only receives a non-empty list.
                        if (objLeadModel?.Result?.Count > 0)
                        {
                            DataManager<LeadModel>.Instance.InsertAll(objLeadModel.Result);
                        }
                    }
                    else
                    {
                        // Error text prefers the first entry of Error.Data.Arguments; when Data is
                        // null the lifted comparison null > 0 is false and Error.Message is used
                        // instead. Example: Arguments ["Access denied"] yields "Access denied",
                        // while an empty Arguments list falls back to Message. Several methods
                        // below repeat this rule.
                        var msg = objLead.Error?.Data?.Arguments.Count > 0 ? objLead.Error?.Data?.Arguments[0] : objLead.Error?.Message;
                        objLeadModel = new ServiceResult<List<LeadModel>>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the try, whether by PostAsync or by the mapping above,
                // becomes a Failed result carrying the exception's message.
                objLeadModel = new ServiceResult<List<LeadModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            // Null when PostAsync returned null, so callers must null-check before reading Status.
            return objLeadModel;
        }

        /// <summary>
        /// Reads one crm.lead record by id and syncs it into the local store; the create, update,
        /// follower and schedule methods below reuse it as their refresh step.
        /// </summary>
        public async Task<ServiceResult<LeadModel>> GetLeadById(int leadId)
        {
            ServiceResult<LeadModel> objLeadModel = null;
            try
            {
                var serialize = new LeadRequest();
                var data = serialize.LeadRequestPayload(leadId);

                // Formats to web/dataset/call_kw/crm.lead/read.
                var url = string.Format("web/dataset/call_kw/{0}/read", "crm.lead");
                var objLead = await PostAsync<ServiceResult<List<LeadModel>>>(url, data);
                if (objLead != null)
                {
                    if (objLead.Error == null)
                    {
                        // read returns a list even for one id; FirstOrDefault takes the first, so
                        // an empty list gives Success with a null Result.
                        objLeadModel = new ServiceResult<LeadModel>
                        {
                            Status = StatusType.Success,
                            Result = objLead.Result?.FirstOrDefault()
                        };

                        //Used for while particular lead load model will update on local db.
                        DataManager<LeadModel>.Instance.Delete(leadId);
                        // Because the Delete above always runs on an error-free reply, a lead the
                        // server did not return stays absent locally; otherwise the fresh copy is
                        // written.
                        if (objLeadModel.Result != null)
                        {
                            DataManager<LeadModel>.Instance.InsertOrReplace(objLeadModel.Result);
                        }
                    }
                    else
                    {
                        // Same error-text rule as GetLeads.
                        var msg = objLead.Error?.Data?.Arguments.Count > 0 ? objLead.Error?.Data?.Arguments[0] : objLead.Error?.Message;
                        objLeadModel = new ServiceResult<LeadModel>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objLeadModel = new ServiceResult<LeadModel> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objLeadModel;
        }

        /// <summary>
        /// Creates a crm.lead; SelectedBranchID defaults to 0 and goes to the payload builder
        /// unchanged. The reply's Result is read as the new record's int id.
        /// </summary>
        public async Task<ServiceResult<bool>> CreateLead(CreateLeadRequest createLead, int SelectedBranchID = 0)
        {
            ServiceResult<bool> objLeadModel = null;
            try
            {
                var serialize = new LeadRequest();
                var data = serialize.CreateLeadRequestPayload(createLead, SelectedBranchID);

                var objLead = await PostAsync<ServiceResult<int>>("web/dataset/call_kw/crm.lead/create", data);
                if (objLead != null)
                {
                    if (objLead.Error == null)
                    {
                        // Only a positive id counts as created; 0 or a negative value gives Failed
                        // with no message. Example: a reply of 42 triggers GetLeadById(42), which
                        // stores the new lead locally, and then Success with true is returned.
                        if (objLead.Result>0)
                        {
                           // The refresh outcome is not checked, so Success is reported even if
                           // this read fails; only the id decides Status.
                           await GetLeadById( objLead.Result);

                               objLeadModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Success,
                                Result = true
                            };
                        }
                        else
                        {
                            objLeadModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Failed,
                                Result = false
                            };
                        }
                    }
                    else
                    {
                        // Same error-text rule as GetLeads.
                        var msg = objLead.Error?.Data?.Arguments.Count > 0 ? objLead.Error?.Data?.Arguments[0] : objLead.Error?.Message;
                        objLeadModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objLeadModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objLeadModel;
        }

        /// <summary>
        /// Writes changes to an existing lead with the same request type as CreateLead; Result
        /// passes through the server's boolean, so Status can be Success while Result is false.
        /// </summary>
        public async Task<ServiceResult<bool>> UpdateLead(int leadId, CreateLeadRequest createLead, int SelectedBranchID = 0)
        {
            ServiceResult<bool> objLeadModel = null;
            try
            {
                var serialize = new LeadRequest();
                var data = serialize.UpdateLeadRequestPayload(leadId, createLead, SelectedBranchID);
                var result = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/crm.lead/write", data);

                if (result != null)
                {
                    if (result.Error == null)
                    {
                        // Re-reads the lead so the local copy reflects the write; it runs whenever
                        // the reply has no Error, and its outcome does not affect the returned
                        // value.
                        await GetLeadById(leadId);

                        objLeadModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Success,
                            Result = result.Result
                        };
                    }
                    else
                    {
                        var msg = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        objLeadModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objLeadModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objLeadModel;
        }

        /// <summary>
        /// Unlinks the lead on the server and removes the local copy only after the server reports
        /// no Error, so a failed unlink keeps the cached lead.
        /// </summary>
        public async Task<ServiceResult<bool>> DeleteLead(int refId)
        {
            ServiceResult<bool> objDeleted = null;
            try
            {
                var serialize = new LeadRequest();
                var data = serialize.DeleteRequestPayload(refId);

                var objLead = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/crm.lead/unlink", data);
                if (objLead != null)
                {
                    if (objLead.Error == null)
                    {
                        // On success the deserialized reply itself is returned; its Status is
                        // whatever that reply carried, since it is not set here.
                        objDeleted = objLead;
                        DataManager<LeadModel>.Instance.DeleteById(refId);
                    }
                    else
                    {
                        var msg = objLead.Error?.Data?.Arguments.Count > 0 ? objLead.Error?.Data?.Arguments[0] : objLead.Error?.Message;
                        objDeleted = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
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
        /// Each delegating method below creates its helper service in a using block; awaiting
        /// inside the block delays disposal until the helper's task finishes. These methods have no
        /// try/catch, so helper exceptions reach the caller.
        /// </summary>
        public async Task<ServiceResult<List<LeadTagModel>>> GetAllLeadTags()
        {
            using (var tagService = new TagService<LeadTagModel>())
            {
                return await tagService.GetAllTags(ModuleTypes.Lead);
            }
        }

        /// <summary>
        /// Uses the same ModuleTypes.Lead scope as GetAllLeadTags.
        /// </summary>
        public async Task<ServiceResult<LeadTagModel>> CreateLeadTag(string name)
        {
            using (var tagService = new TagService<LeadTagModel>())
            {
                return await tagService.CreateTag(name,ModuleTypes.Lead);
            }
        }

        /// <summary>
        /// Fetches only the messages whose ids are given; the schedule methods pass the refreshed
        /// lead's MessageIds here.
        /// </summary>
        public async Task<ServiceResult<List<LeadMessageModel>>> GetLeadMessageByMessageIds(int leadId, int[] messageIds)
        {
            using (var messageService = new MessageService<LeadMessageModel>())
            {
                return await messageService.GetMessageByMessageIds(leadId,  messageIds);
            }
        }

        /// <summary>
        /// attachmentIds is optional and is passed through as null when omitted.
        /// </summary>
        public async Task<ServiceResult<LeadMessageModel>> LeadSendMessage(int leadId, string body, int[] attachmentIds = null)
        {
            using (var messageService = new MessageService<LeadMessageModel>())
            {
                return await messageService.SendMessage(ModuleTypes.Lead, leadId, body, attachmentIds);
            }
        }

        /// <summary>
        /// The helper is typed MessageService&lt;int&gt; to match the int result of the upload;
        /// filename and base64 are passed through unchanged.
        /// </summary>
        public async Task<ServiceResult<int>> UploadAttachment(int leadId, string filename, string base64)
        {
            using (var messageService = new MessageService<int>())
            {
                return await messageService.UploadAttachment(ModuleTypes.Lead, leadId, filename, base64);
            }
        }

        /// <summary>
        /// messageFollowerIds selects which follower records to fetch; LeadCreateFollower supplies
        /// them from the refreshed lead.
        /// </summary>
        public async Task<ServiceResult<List<LeadFollowerModel>>> GetLeadFollowers(int leadId, int[] messageFollowerIds)
        {
            using (var followerService = new FollowerService<LeadFollowerModel>())
            {
                return await followerService.GetFollowers(ModuleTypes.Lead, leadId,messageFollowerIds);
            }
        }

        public async Task<ServiceResult<bool>> LeadDeleteFollower(int leadId, int userId)
        {
            using (var followerService = new FollowerService<LeadFollowerModel>())
            {
                var result = await followerService.DeleteFollower(ModuleTypes.Lead, leadId, userId);

                //GetLeadById APi is called to update the followers Id array on local db Lead Model.
                await GetLeadById(leadId);
                // Returns the delete outcome, even a failed one, after the refresh has already
                // run.
                return result;
            }
        }

        /// <summary>
        /// Adds followers and, only on success, re-reads the lead and fetches follower records
        /// using the refreshed lead's MessageFollowerIds rather than the userIds argument. The
        /// follower fetch result is discarded; the create outcome is returned.
        /// </summary>
        public async Task<ServiceResult<bool>> LeadCreateFollower(int leadId, int[] userIds)
        {
            using (var followerService = new FollowerService<LeadFollowerModel>())
            {
                var result = await followerService.CreateFollower(ModuleTypes.Lead, leadId, userIds);
                if (result.Status == StatusType.Success)
                {
                    var currentLead = await GetLeadById(leadId);
                    if (currentLead != null && currentLead.Status == StatusType.Success && currentLead.Result != null)
                    {
                        await GetLeadFollowers(leadId, currentLead.Result.MessageFollowerIds.ToArray());
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Pass-through; priority is sent as given with no range check here.
        /// </summary>
        public async Task<ServiceResult<bool>> SetLeadPriority(int leadId, int priority)
        {
            using (var priorityService = new PriorityService<LeadModel>())
            {
                return await priorityService.SetPriority(ModuleTypes.Lead, leadId, priority);
            }
        }

        /// <summary>
        /// name and resmodelId go unchanged to the activity-type search.
        /// </summary>
        public async Task<ServiceResult<List<ActivityTypesModel>>> GetActivitySearchByName(string name, int resmodelId)
        {
            using (var scheduleServices = new ScheduleServices<ActivityTypesModel>())
            {
                return await scheduleServices.GetActivitySearchByName(ModuleTypes.Lead, name, resmodelId);
            }
        }

        /// <summary>
        /// Creates an activity. With isMarkDone the returned id is marked done at once, and
        /// ScheduleMarkAsDoneActivity then does the lead and message refresh, so the else branch
        /// refreshes only when no mark-done happens. The create result is returned unchanged either
        /// way.
        /// </summary>
        public async Task<ServiceResult<int>> CreateScheduleActivity(int leadId, CreateScheduleRequest createScheduleRequest, bool isMarkDone = false)
        {
            using (var scheduleServices = new ScheduleServices<int>())
            {
                var result = await scheduleServices.CreateSchedule(ModuleTypes.Lead, createScheduleRequest);
                if (isMarkDone)
                {
                    await ScheduleMarkAsDoneActivity(leadId, result.Result);
                }
                else
                {
                    // Re-reads the lead so its MessageIds are current, then fetches those
                    // messages.
                    var currentLead = await GetLeadById(leadId);
                    if (currentLead != null && currentLead.Status == StatusType.Success && currentLead.Result != null)
                    {
                        await GetLeadMessageByMessageIds(leadId, currentLead.Result.MessageIds.ToArray());
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Reports success with the given scheduleId when UpdateSchedule succeeds, and Failed
        /// otherwise.
        /// </summary>
        public async Task<ServiceResult<int>> UpdateScheduleActivity(int leadId, int scheduleId, CreateScheduleRequest createScheduleRequest, bool isMarkDone = false)
        {
            // ScheduleServices<int> matches the int id this method reports.
            using (var scheduleServices = new ScheduleServices<int>())
            {
                var updateResult = await scheduleServices.UpdateSchedule(ModuleTypes.Lead, scheduleId, createScheduleRequest);
                // Three cases fail: a null reply, a non-Success status, or a false boolean.
                // Example: Success with Result false still returns Failed, with the reply's
                // Message copied; a null reply gives a null Message.
                if (updateResult == null || updateResult.Status != StatusType.Success || !updateResult.Result)
                {
                    return new ServiceResult<int>
                    {
                        Status = StatusType.Failed,
                        Message = updateResult?.Message
                    };
                }
                // Mirrors CreateScheduleActivity: marking done covers the refresh, else the lead
                // and its messages are refreshed here.
                if (isMarkDone)
                {
                    await ScheduleMarkAsDoneActivity(leadId, scheduleId);
                }
                else
                {
                    var currentLead = await GetLeadById(leadId);
                    if (currentLead != null && currentLead.Status == StatusType.Success && currentLead.Result != null)
                    {
                        await GetLeadMessageByMessageIds(leadId, currentLead.Result.MessageIds.ToArray());
                    }
                }
                // Result is the scheduleId passed in, not a value from the server.
                return new ServiceResult<int>
                {
                    Status = StatusType.Success,
                    Result = scheduleId
                };
            }
        }

        /// <summary>
        /// Marks an activity done and, only on a non-null Success reply, re-reads the lead and
        /// fetches messages by its refreshed MessageIds. Returns the mark-done reply, which may be
        /// null.
        /// </summary>
        public async Task<ServiceResult<bool>> ScheduleMarkAsDoneActivity(int leadId, int scheduleId)
        {
            using (var scheduleServices = new ScheduleServices<bool>())
            {
                var result = await scheduleServices.ScheduleMarkAsDone(ModuleTypes.Lead, scheduleId);

                if (result != null && result.Status == StatusType.Success)
                {
                    var currentLead = await GetLeadById(leadId);
                    if (currentLead != null && currentLead.Status == StatusType.Success && currentLead.Result != null)
                    {
                        await GetLeadMessageByMessageIds(leadId, currentLead.Result.MessageIds.ToArray());
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Unlike the other schedule methods, cancelling takes no lead id and does no refresh, so
        /// the cached lead is left as it was.
        /// </summary>
        public async Task<ServiceResult<bool>> CancelScheduleActivity(int scheduleId)
        {
            using (var scheduleServices = new ScheduleServices<LeadScheduleModel>())
            {
                return await scheduleServices.CancelSchedule(ModuleTypes.Lead, scheduleId);
            }
        }

        /// <summary>
        /// After a successful feedback call, refreshes the lead, then its messages and its
        /// schedules using the refreshed MessageIds and ActivityIds; both fetch results are
        /// discarded and the feedback reply is returned.
        /// </summary>
        public async Task<ServiceResult<int>> ActionFeedbackScheduleActivity(int leadId, int scheduleId, string feedback)
        {
            using (var scheduleServices = new ScheduleServices<int>())
            {
                var result = await scheduleServices.ActionFeedbackSchedule(ModuleTypes.Lead, scheduleId, feedback);

                if (result != null && result.Status == StatusType.Success)
                {
                    var currentLead = await GetLeadById(leadId);
                    if (currentLead != null && currentLead.Status == StatusType.Success && currentLead.Result != null)
                    {
                        await GetLeadMessageByMessageIds(leadId, currentLead.Result.MessageIds.ToArray());
                        await GetLeadsSchedulesByIds(leadId, currentLead.Result.ActivityIds.ToArray());
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// refId is the lead id; the activity id array selects which schedules to fetch.
        /// </summary>
        public async Task<ServiceResult<List<LeadScheduleModel>>> GetLeadsSchedulesByIds(int refId, int[] AcitivyIds)
        {
            using (var scheduleServices = new ScheduleServices<LeadScheduleModel>())
            {
                return await scheduleServices.GetSchedulesByIds(ModuleTypes.Lead, refId, AcitivyIds);
            }
        }

        /// <summary>
        /// Fetches partner titles by name_search, where each reply item is an id-name pair. Unlike
        /// the lead methods above, the Error field is not inspected, so a reply with a null Result
        /// returns null.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetTitles()
        {
            ServiceResult<List<BaseTitleModel>> objModel = null;
            try
            {
                var serialize = new LeadRequest();
                var data = serialize.TitlePayload();

                var objLead = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/res.partner.title/name_search", data);
                if (objLead != null && objLead.Result != null)
                {
                    var lstTitles = new List<BaseTitleModel>();
                    foreach (var item in objLead.Result)
                    {
                        // FromObject turns each untyped element into a JArray so positions can be
                        // read. Example: [3, "Mr."] becomes Id 3 and Title "Mr.", while a
                        // one-element array leaves Title empty.
                        JArray itemTitle = JArray.FromObject(item);
                        lstTitles.Add(new BaseTitleModel
                        {
                            Id = Convert.ToInt32(itemTitle[0].ToString()),
                            Title = itemTitle.Count > 1 ? itemTitle[1].ToString() : string.Empty
                        });
                    }

                    // noRecordFound is set only for an empty reply list, in which case lstTitles
                    // is empty too.
                    objModel = new ServiceResult<List<BaseTitleModel>>
                    {
                        Status = StatusType.Success,
                        Result = lstTitles,
                        Message = objLead.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty
                    };
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objModel;
        }

        /// <summary>
        /// Lists sales channels from crm.team name_search as id-name pairs; as in GetTitles, there
        /// is no Error branch.
        /// </summary>
        public async Task<ServiceResult<List<UserSearchModel>>> GetSalesChannel()
        {
            ServiceResult<List<UserSearchModel>> objUserSearchModel = null;
            try
            {
                var serialize = new LeadRequest();
                var data = serialize.SearchRequestPayload();

                var objLead = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/crm.team/name_search", data);
                if (objLead != null && objLead.Result != null)
                {
                    var lstTitles = new List<UserSearchModel>();
                    foreach (var item in objLead.Result)
                    {
                        // Parsing item.ToString() rebuilds each element as a JArray; empty arrays
                        // are skipped by the Count check.
                        JArray itemTitle = JArray.Parse(item.ToString());
                        if (itemTitle != null && itemTitle.Count > 0)
                        {
                            UserSearchModel user = new UserSearchModel
                            {
                                Id = Convert.ToInt32(itemTitle[0].ToString()),
                                Name = itemTitle[1].ToString()
                            };
                            lstTitles.Add(user);
                        }

                        // Rebuilt on each pass but always wrapping the same lstTitles, so the last
                        // one holds every parsed entry.
                        objUserSearchModel = new ServiceResult<List<UserSearchModel>>
                        {
                            Status = StatusType.Success,
                            Result = lstTitles
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objUserSearchModel = new ServiceResult<List<UserSearchModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objUserSearchModel;
        }

        /// <summary>
        /// Calls default_get on crm.lead2opportunity.partner with a payload built from Itemid and
        /// returns the deserialized model; a reply without Result yields null.
        /// </summary>
        public async Task<ServiceResult<OpportunityCustomerModel>> GetCustomer(int Itemid)
        {
            ServiceResult<OpportunityCustomerModel> objOpportunityCustomerModel = null;
            try
            {
                var serialize = new LeadRequest();
                var data = serialize.CustomerRequestPayload(Itemid);

                var objLead = await PostAsync<ServiceResult<OpportunityCustomerModel>>("web/dataset/call_kw/crm.lead2opportunity.partner/default_get", data);
                if (objLead != null && objLead.Result != null)
                {
                   objOpportunityCustomerModel = new ServiceResult<OpportunityCustomerModel>
                        {
                            Status = StatusType.Success,
                            Result = objLead.Result
                        };
                }
            }
            catch (Exception ex)
            {
                objOpportunityCustomerModel = new ServiceResult<OpportunityCustomerModel> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objOpportunityCustomerModel;
        }

        /// <summary>
        /// Resolves an id to a display name via name_get on res.users; isSalesChannel and isPatner
        /// go unchanged to the payload builder. The reply is a list of [id, name] lists, and only
        /// the first is read.
        /// </summary>
        public async Task<ServiceResult<BaseTitleModel>> GetUserByID(int UserID,bool isSalesChannel=false, bool isPatner = false)
        {
            ServiceResult<BaseTitleModel> objOpportunityCustomerModel = null;
            try
            {
                var serialize = new LeadRequest();
                var data = serialize.UserByIdRequestPayload(UserID,isSalesChannel,isPatner);

                var objLead = await PostAsync<ServiceResult<List<List<object>>>>("web/dataset/call_kw/res.users/name_get", data);
                if (objLead != null && objLead.Result !=null && objLead.Result.Count>0)
                {
                    BaseTitleModel  titleModel= new BaseTitleModel();
                    // A first entry with fewer than two items still yields Success, carrying a
                    // BaseTitleModel with default Id and Title. Example: [[7, "Admin"]] gives Id 7
                    // and Title "Admin".
                    if (objLead.Result[0].Count > 1)
                    {
                        var lstTitles = objLead.Result[0];
                        // Convert.ToUInt64 accepts whichever numeric type the deserializer boxed;
                        // a negative id throws OverflowException, which the catch below turns into
                        // Failed.
                        titleModel.Id = (int)Convert.ToUInt64(lstTitles[0]);
                        titleModel.Title = lstTitles[1].ToString();
                    }
                    objOpportunityCustomerModel = new ServiceResult<BaseTitleModel>
                        {
                            Status = StatusType.Success,
                            Result = titleModel
                        };
                }
            }
            catch (Exception ex)
            {
                objOpportunityCustomerModel = new ServiceResult<BaseTitleModel> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objOpportunityCustomerModel;
        }

        /// <summary>
        /// Same call and reply shape as GetLeads, but the payload comes from the filter list, the
        /// local store is left unchanged and no noRecordFound message is set.
        /// </summary>
        public async Task<ServiceResult<List<LeadModel>>> FilterLead(List<LeadFilterType> filterTypes)
        {
            ServiceResult<List<LeadModel>> objModel = null;
            try
            {
                var serialize = new LeadRequest();
                var data = serialize.SearchPayload(filterTypes);

                var objLead = await PostAsync<ServiceResult<ProjectResponse<LeadModel>>>("web/dataset/search_read", data);
                if (objLead != null)
                {
                    if (objLead.Error == null)
                    {
                        // Result is the Records list as returned, possibly empty.
                        objModel = new ServiceResult<List<LeadModel>>
                        {
                            Status = StatusType.Success,
                            Result = objLead.Result.Records
                        };
                    }
                    else
                    {
                        var msg = objLead.Error?.Data?.Arguments.Count > 0 ? objLead.Error?.Data?.Arguments[0] : objLead.Error?.Message;
                        objModel = new ServiceResult<List<LeadModel>>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<LeadModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objModel;
        }

        /// <summary>
        /// Requests default values for a new activity; the URL ends at call_kw/ with no model or
        /// method segment. Status is Success whenever any reply arrives and Error is not checked,
        /// so Result can be null.
        /// </summary>
        public async Task<ServiceResult<DefaultGetCreateScheduleModel>> DefaultGetSchedule()
        {
            ServiceResult<DefaultGetCreateScheduleModel> objScheduleModel = null;
            try
            {
                var serialize = new CreateScheduleRequest();
                var data = serialize.CreateScheduleDefaultPayload();

                var result = await PostAsync<ServiceResult<DefaultGetCreateScheduleModel>>("web/dataset/call_kw/", data);
                if (result != null)
                {
                    objScheduleModel = new ServiceResult<DefaultGetCreateScheduleModel>
                    {
                        Status = StatusType.Success,
                        Result = result.Result
                    };
                }
            }
            catch (Exception ex)
            {
                objScheduleModel = new ServiceResult<DefaultGetCreateScheduleModel> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objScheduleModel;
        }

        /// <summary>
        /// Asks mail.activity onchange for a due date from user, activity type, deadline string and
        /// summary; deadlineDate goes to the payload as given, with no parsing here. Success
        /// follows the same any-reply rule as DefaultGetSchedule.
        /// </summary>
        public async Task<ServiceResult<GetdefaultScheduleDueDateModel>> ScheduleDueDateOnActivityChange(int userId, int activityTypeId, string deadlineDate, string summary)
        {
            ServiceResult<GetdefaultScheduleDueDateModel> objScheduleModel = null;
            try
            {
                var serialize = new CreateScheduleRequest();
                var data = serialize.ScheduleDueDatePayload(userId, activityTypeId, deadlineDate, summary);

                var result = await PostAsync<ServiceResult<GetdefaultScheduleDueDateModel>>("web/dataset/call_kw/mail.activity/onchange", data);
                if (result != null)
                {
                    objScheduleModel = new ServiceResult<GetdefaultScheduleDueDateModel>
                    {
                        Status = StatusType.Success,
                        Result = result.Result
                    };
                }
            }
            catch (Exception ex)
            {
                objScheduleModel = new ServiceResult<GetdefaultScheduleDueDateModel> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objScheduleModel;
        }


        /// <summary>
        /// groupByType.ToString() sends the enum member's name, not its number; isArchived and
        /// Ismydata pass straight to the payload. On success, Message is copied from the reply.
        /// </summary>
        public async Task<ServiceResult<List<LeadGroupByStagesModel>>> GetLeadGroupByStages(GroupByType groupByType, bool isArchived,bool Ismydata)
        {
            ServiceResult<List<LeadGroupByStagesModel>> objOpportunityModel = null;
            try
            {
                var serialize = new LeadRequest();
                var data = serialize.LeadGroupByStagesPayload(groupByType.ToString(), isArchived, Ismydata);

                var objGroup = await PostAsync<ServiceResult<List<LeadGroupByStagesModel>>>("web/dataset/call_kw/crm.lead/read_group", data);
                if (objGroup != null)
                {
                    if (objGroup.Error == null)
                    {
                        objOpportunityModel = new ServiceResult<List<LeadGroupByStagesModel>>
                        {
                            Status = StatusType.Success,
                            Result = objGroup.Result,
                            Message = objGroup.Message
                        };

                    }
                    else
                    {
                        var msg = objGroup.Error?.Data?.Arguments.Count > 0 ? objGroup.Error?.Data?.Arguments[0] : objGroup.Error?.Message;
                        objOpportunityModel = new ServiceResult<List<LeadGroupByStagesModel>>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<List<LeadGroupByStagesModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objOpportunityModel;
        }

        /// <summary>
        /// Runs crm.lead onchange for the branch id list; Success needs a non-null Result,
        /// otherwise the reply's error text is used.
        /// </summary>
        public async Task<ServiceResult<BranchResponse>> GetBranchIDsListOnchange()
        {
            ServiceResult<BranchResponse> serviceResult = null;

            try
            {
                var serialize = new LeadRequest();
                var data = serialize.OnchangeBranchIDsListRequestPayload();

                ServiceResult<BranchResponse> response = await PostAsync<ServiceResult<BranchResponse>>(string.Format("web/dataset/call_kw/{0}/onchange", "crm.lead"), data);
                if (response != null && response.Result != null)
                {
                    serviceResult = new ServiceResult<BranchResponse>
                    {
                        Status = StatusType.Success,
                        Result = response.Result
                    };
                }
                else
                {
                    var msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                    serviceResult = new ServiceResult<BranchResponse>
                    {
                        Status = StatusType.Failed,
                        Message = msg
                    };
                }
            }
            catch (Exception ex)
            {
                serviceResult = new ServiceResult<BranchResponse> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return serviceResult;
        }

        /// <summary>
        /// Searches res.branch names for the given ids with the same pair parsing as
        /// GetSalesChannel; unlike it, a reply with a null Result is reported as Failed with the
        /// reply's error text.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetBranch(List<int> Branch_id)
        {

            ServiceResult<List<BaseTitleModel>> objTaskModel = null;
            try
            {
                var serialize = new LeadRequest();
                var data = serialize.BranchRequestPayload(Branch_id);

                var objUserModel = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/res.branch/name_search", data);
                if (objUserModel != null && objUserModel.Result != null)
                {
                    var lstTitles = new List<BaseTitleModel>();
                    foreach (var item in objUserModel.Result)
                    {
                        JArray itemTitle = JArray.Parse(item.ToString());
                        if (itemTitle != null && itemTitle.Count > 0)
                        {
                            BaseTitleModel title = new BaseTitleModel
                            {
                                Id = Convert.ToInt32(itemTitle[0].ToString()),
                                Title = itemTitle[1].ToString()
                            };
                            lstTitles.Add(title);
                        }

                        objTaskModel = new ServiceResult<List<BaseTitleModel>>
                        {
                            Status = StatusType.Success,
                            Result = lstTitles
                        };
                    }
                }
                else
                {
                    var msg = objUserModel.Error?.Data?.Arguments.Count > 0 ? objUserModel.Error?.Data?.Arguments[0] : objUserModel.Error?.Message;
                    objTaskModel = new ServiceResult<List<BaseTitleModel>>
                    {
                        Status = StatusType.Failed,
                        Message = msg
                    };
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objTaskModel;
        }
    }
}
