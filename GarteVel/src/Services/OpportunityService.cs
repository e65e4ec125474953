/*
 * Wraps the server's CRM dataset endpoints for opportunities (crm.lead records) into ServiceResult
 * values, so callers get a status and message instead of exceptions. Each method builds a JSON
 * payload with an OpportunityRequest, OpportunityDetailRequest or LeadRequest helper, posts it
 * through the inherited PostAsync and maps the reply: no Error gives Success with the decoded
 * result, an Error gives Failed with the first error argument or the error message, and a thrown
 * exception gives Failed with the exception text. Some operations chain calls, such as converting
 * a lead through a wizard record and its button action, or marking a lead lost through a reason
 * step and an action step. After a successful fetch, opportunity lists, single opportunities and
 * stages are also written to the DataManager store. Message, follower and priority work is handed
 * to generic helper services that are created and disposed for each call.
 */
using GarteVel.Helpers;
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
    /// Declares no fields of its own, so each method keeps its state in locals and relies on
    /// BaseService only for PostAsync.
    /// </summary>
    public class OpportunityService : BaseService
    {
        #region Convert to Opportunity

        /// <summary>
        /// Converts a lead in two calls. The first creates the conversion wizard record, and the
        /// second runs its action against the lead. A Success result means the wizard record got a
        /// positive id and the action call reported no failure.
        /// </summary>
        public async Task<ServiceResult<bool>> ConvertToOpportunity(int leadId, ConvertToOpportunityRequest convertToOpportunityRequest)
        {
            // Stays null when PostAsync returns null, because no branch below assigns it then, so
            // callers must be ready for a null result as well as Failed.
            ServiceResult<bool> objOpportunityModel = null;
            try
            {
                LeadRequest leadRequest = new LeadRequest();
                // The wizard payload is built from the request alone; leadId is not part of it and
                // is used only in the action step.
                string payload = leadRequest.ConvertToOpportunityRequestPayload(convertToOpportunityRequest);
                // Deserialised as ServiceResult<int> because create answers with the new record's
                // id, which the action step needs.
                var objResponse = await PostAsync<ServiceResult<int>>("web/dataset/call_kw/crm.lead2opportunity.partner/create", payload);
                if(objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // An id of 0 or below means there is no wizard record to act on, so the
                        // action call is skipped and Failed is returned without a message.
                        if(objResponse.Result > 0)
                        {
                            // OpportunityAction reports errors through its return value rather
                            // than by throwing, so a failed second step is passed back here.
                            var actionResult = await OpportunityAction(objResponse.Result, leadId);
                            // A null actionResult is how OpportunityAction signals success, so
                            // only an explicit Failed status replaces the Success result built
                            // below.
                            if (actionResult != null && actionResult.Status == Helpers.StatusType.Failed)
                            {
                                objOpportunityModel = actionResult;
                            }
                            else
                            {
                                // Result is set to true here; the action step's own reply value is
                                // never read.
                                objOpportunityModel = new ServiceResult<bool>
                                {
                                    Status = Helpers.StatusType.Success,
                                    Result = true
                                };
                            }
                        }
                        else
                        {
                            // This Failed result carries no Message, because the server raised no
                            // error and only returned an unusable id.
                            objOpportunityModel = new ServiceResult<bool>
                            {
                                Status = Helpers.StatusType.Failed,
                                Result = false
                            };
                        }
                    }
                    else
                    {
                        // Prefers the first entry of Error.Data.Arguments and falls back to
                        // Error.Message; for example Arguments ["Record missing"] gives "Record
                        // missing", while an empty Arguments list or a null Data gives Message.
                        // The same choice is made in every method below.
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<bool>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }
               
            }
            catch (Exception ex)
            {
                // Exceptions from building the payload, sending the request or deserialising the
                // reply all land here; ex is never null inside a catch, so Message is the
                // exception's text.
                objOpportunityModel = new ServiceResult<bool>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objOpportunityModel;
        }

        /// <summary>
        /// Runs the wizard's button action for the given wizard id and lead. It returns null on
        /// success and a Failed result when the call gives no response, a server error or an
        /// exception.
        /// </summary>
        public async Task<ServiceResult<bool>> OpportunityAction(int id, int leadID)
        {
            // Left null on the success path; it is assigned only when something fails.
            ServiceResult<bool> objUserSearchModel = null;
            try
            {
                LeadRequest leadRequest = new LeadRequest();
                // Pairs the wizard id from the create step with the lead id so the button action
                // runs against that lead.
                string payload = leadRequest.OpportunityActionPayload(id, leadID);
                // Typed as ServiceResult<object> because only the presence of Error is checked;
                // the button's return value is not read.
                var objResponse = await PostAsync<ServiceResult<object>>("web/dataset/call_button", payload);
                // A missing reply counts as a failure here, whereas most other methods in this
                // class return null in that case.
                if (objResponse == null || objResponse.Error != null)
                {
                    objUserSearchModel = new ServiceResult<bool>()
                    {
                        Status = StatusType.Failed,
                        Message = objResponse?.Error?.Data?.Arguments?.Count > 0 ? objResponse.Error.Data.Arguments[0] : objResponse?.Error?.Message
                    };
                }
            }
            catch (Exception ex)
            {
                objUserSearchModel = new ServiceResult<bool>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objUserSearchModel;
        }

        #endregion

        #region Opportunity

        /// <summary>
        /// Fetches opportunities for a partner through search_read, orders them newest first and
        /// replaces the stored OpportunityModel set with them. isFromActivity and filterTypes only
        /// shape the payload, and a null filterTypes is passed on to the payload builder unchanged.
        /// </summary>
        public async Task<ServiceResult<List<OpportunityModel>>> GetOpportunities(int partnerID, bool isFromActivity = false, List<PipelineFilterType> filterTypes = null)
        {
            // Stays null when PostAsync returns null, since neither branch below runs then.
            ServiceResult<List<OpportunityModel>> objModel = null;
            try
            {
                OpportunityRequest opRequest = new OpportunityRequest();
                string payload = opRequest.OpportunityPayload(partnerID, isFromActivity, filterTypes);
                // search_read wraps the rows in a ProjectResponse, whose Records list becomes the
                // result.
                var objResponse = await PostAsync<ServiceResult<ProjectResponse<OpportunityModel>>>("web/dataset/search_read", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // Message holds the localized no-record text only when Records is an empty
                        // list; a non-empty or null Records leaves it as an empty string.
                        objModel = new ServiceResult<List<OpportunityModel>>()
                        {
                            Status = StatusType.Success,
                            Result = objResponse.Result.Records,
                            Message = (objResponse.Result?.Records?.Count == 0) ? LocalizeStrings.LocalizationResources.noRecordFound : string.Empty
                        };
                        // Sorts by CreateDate descending so the newest opportunity comes first;
                        // OrderByDescending keeps the server's order among records with equal
                        // dates.
                        objModel.Result = objModel.Result.OrderByDescending(x => x.CreateDate).ToList();
                        // The store is cleared even when no records come back, so an empty server
                        // list also empties the local copy.
                        DataManager<OpportunityModel>.Instance.DeleteAll();
                        if (objModel.Result?.Count > 0)
                        {
                            // Insertion happens only after the sort, so the stored rows are the
                            // sorted list.
                            DataManager<OpportunityModel>.Instance.InsertAll(objModel.Result);
                        }
                    }
                    else
                    {
                        // Same message choice as in ConvertToOpportunity.
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objModel = new ServiceResult<List<OpportunityModel>>()
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<OpportunityModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objModel;
        }

        /// <summary>
        /// Asks crm.lead read_group for rows grouped by the chosen field and returns them
        /// unchanged, without touching the store.
        /// </summary>
        public async Task<ServiceResult<List<OpportunityGroupByStagesModel>>> GetOpportunitiesGroupByStages(GroupByType groupByType)
        {
            ServiceResult<List<OpportunityGroupByStagesModel>> objOpportunityModel = null;
            try
            {
                OpportunityRequest opportunityRequest = new OpportunityRequest();
                // create_date_month is the only member mapped to a different string and becomes
                // "create_date:month"; any other member is sent as its enum name, so a member's
                // name is exactly what the server receives as the group key.
                string payload = opportunityRequest.OpportunitiesGroupByStagesPayload(groupByType == GroupByType.create_date_month ? "create_date:month" : groupByType.ToString());
                var objResponse = await PostAsync<ServiceResult<List<OpportunityGroupByStagesModel>>>("web/dataset/call_kw/crm.lead/read_group", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // The reply's Result and Message are copied across as they are, with only
                        // Status set here.
                        objOpportunityModel = new ServiceResult<List<OpportunityGroupByStagesModel>>
                        {
                            Status = Helpers.StatusType.Success,
                            Result = objResponse.Result,
                            Message = objResponse.Message
                        };
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<List<OpportunityGroupByStagesModel>>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<List<OpportunityGroupByStagesModel>>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objOpportunityModel;
        }

        /// <summary>
        /// Reads one crm.lead record by id and refreshes its stored copy. The follower methods
        /// below call it to get the current MessageFollowerIds.
        /// </summary>
        public async Task<ServiceResult<OpportunityModel>> GetOpportunityById(int leadId)
        {
            ServiceResult<OpportunityModel> objOpportunityModel = null;
            try
            {
                OpportunityDetailRequest oppositeRequest = new OpportunityDetailRequest();
                string payload = oppositeRequest.OpportunityPayload(leadId);
                // String.Format only places the model name into the path, giving
                // web/dataset/call_kw/crm.lead/read.
                string url = String.Format("web/dataset/call_kw/{0}/read", "crm.lead");
                var objResponse = await PostAsync<ServiceResult<List<OpportunityModel>>>(url, payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // read answers with a list; FirstOrDefault takes its first record, and an
                        // empty list gives a Success result whose Result is null.
                        objOpportunityModel = new ServiceResult<OpportunityModel>
                        {
                            Status = Helpers.StatusType.Success,
                            Result = objResponse.Result.FirstOrDefault()
                        };
                        // The stored copy is deleted before the insert, so when the server returns
                        // no record the local one is removed and not replaced.
                        DataManager<OpportunityModel>.Instance.DeleteById(leadId);

                        if (objOpportunityModel.Result != null)
                        {
                            // InsertOrReplace writes the fresh record only when one was found.
                            DataManager<OpportunityModel>.Instance.InsertOrReplace(objOpportunityModel.Result);
                        }
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<OpportunityModel>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<OpportunityModel>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objOpportunityModel;
        }

        /// <summary>
        /// Sends the mark-won button call for the lead through call_button and passes the server's
        /// boolean on as Result.
        /// </summary>
        public async Task<ServiceResult<bool>> MarkWonApi(int leadId)
        {
            ServiceResult<bool> objOpportunityModel = null;
            try
            {
                OpportunityDetailRequest oppositeRequest = new OpportunityDetailRequest();
                string payload = oppositeRequest.MarkWonPayload(leadId);
                var objResponse = await PostAsync<ServiceResult<bool>>("web/dataset/call_button", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // Status is Success whenever the reply has no Error, even if the server's
                        // boolean is false.
                        objOpportunityModel = new ServiceResult<bool>
                        {
                            Status = Helpers.StatusType.Success,
                            Result = objResponse.Result
                        };
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<bool>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<bool>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objOpportunityModel;
        }

        /// <summary>
        /// Lists lost reasons from crm.lost.reason name_search as BaseTitleModel items. Each row is
        /// read by position, so [4, "Too expensive"] becomes Id 4 and Title "Too expensive".
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetMarkLostReasonsApi()
        {
            ServiceResult<List<BaseTitleModel>> objOpportunityModel = null;
            try
            {
                OpportunityDetailRequest oppositeRequest = new OpportunityDetailRequest();
                string payload = oppositeRequest.GetMarkLostReasonPayload();
                // Typed as a list of lists of objects so that each row can be read by index
                // instead of by field name.
                var objResponse = await PostAsync<ServiceResult<List<List<object>>>>("web/dataset/call_kw/crm.lost.reason/name_search", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        List<BaseTitleModel> results = new List<BaseTitleModel>();
                        foreach (var item in objResponse.Result)
                        {
                            // JArray.FromObject turns the loosely typed row into a JArray so its
                            // elements can be indexed.
                            var jsonArr = Newtonsoft.Json.Linq.JArray.FromObject(item);
                            // Element 0 must be an integer or numeric text, or Convert.ToInt32
                            // throws and the catch returns Failed; a one-element row such as [4]
                            // gets an empty Title.
                            results.Add(new BaseTitleModel()
                            {
                                Id = Convert.ToInt32(jsonArr[0].ToString()),
                                Title = (jsonArr.Count > 1) ? jsonArr[1].ToString() : string.Empty,
                            });
                        }
                        // An empty reply list still gives Success with an empty results list.
                        objOpportunityModel = new ServiceResult<List<BaseTitleModel>>
                        {
                            Status = Helpers.StatusType.Success,
                            Result = results,
                        };
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<List<BaseTitleModel>>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<List<BaseTitleModel>>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objOpportunityModel;
        }

        /// <summary>
        /// Creates a lost reason with the given active flag and name, then reloads the reason list,
        /// so the result is the list as read after the create instead of the new record.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> CreateMarkLostReasonApi(bool isActive, string name)
        {
            ServiceResult<List<BaseTitleModel>> objOpportunityModel = null;
            try
            {
                OpportunityDetailRequest oppositeRequest = new OpportunityDetailRequest();
                string payload = oppositeRequest.CreateMarkLostReasonPayload(isActive, name);
                // The new record's id arrives as an int but is not returned to the caller.
                var objResponse = await PostAsync<ServiceResult<int>>("web/dataset/call_kw/crm.lost.reason/create", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // The reload runs only after a create without Error; its Status and
                        // Message are not copied, only its Result.
                        var objResult = await GetMarkLostReasonsApi();
                        objOpportunityModel = new ServiceResult<List<BaseTitleModel>>
                        {
                            Status = Helpers.StatusType.Success,
                            Result = objResult.Result,
                        };
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<List<BaseTitleModel>>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<List<BaseTitleModel>>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objOpportunityModel;
        }

        /// <summary>
        /// Marks a lead lost in two steps: a call_kw request built from the reason id, whose int
        /// result is then passed together with leadid to SubmitMarkLostActionApi.
        /// </summary>
        public async Task<ServiceResult<bool>> SubmitMarkLostReasonApi(int reasonID, int leadid)
        {
            ServiceResult<bool> objOpportunityModel = null;
            try
            {
                OpportunityDetailRequest oppositeRequest = new OpportunityDetailRequest();
                // Only reasonID goes into this first payload; leadid is used in the second step
                // alone.
                string payload = oppositeRequest.SubmitMarkLostReasonPayload(reasonID);
                var objResponse = await PostAsync<ServiceResult<int>>("web/dataset/call_kw", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // The first call's int result is passed as the second method's reasonID
                        // parameter, paired with leadid.
                        var objResult = await SubmitMarkLostActionApi(objResponse.Result, leadid);
                        // Status reflects only the first call, while Result mirrors the second
                        // step's Result.
                        objOpportunityModel = new ServiceResult<bool>
                        {
                            Status = Helpers.StatusType.Success,
                            Result = objResult.Result,
                        };
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<bool>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<bool>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objOpportunityModel;
        }

        /// <summary>
        /// Runs the button call built from reasonID and leadid, then reloads the lost reasons.
        /// Result is true for any reply without Error.
        /// </summary>
        public async Task<ServiceResult<bool>> SubmitMarkLostActionApi(int reasonID, int leadid)
        {
            ServiceResult<bool> objOpportunityModel = null;
            try
            {
                OpportunityDetailRequest oppositeRequest = new OpportunityDetailRequest();
                string payload = oppositeRequest.UpdateMarkLostReasonPayload(reasonID, leadid);
                // The int in the reply is not read; only Error decides the outcome.
                var objResponse = await PostAsync<ServiceResult<int>>("web/dataset/call_button", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // The reload's return value is discarded, and it runs only after the
                        // button call has succeeded.
                        await GetMarkLostReasonsApi();
                        // Result is fixed at true here instead of being taken from the reply.
                        objOpportunityModel = new ServiceResult<bool>
                        {
                            Status = Helpers.StatusType.Success,
                            Result = true,
                        };
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<bool>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<bool>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objOpportunityModel;
        }

        /// <summary>
        /// Sends every activity id in one request to mail.activity action_feedback and returns the
        /// server's boolean as Result.
        /// </summary>
        public async Task<ServiceResult<bool>> MarkDoneApi(List<int> activityIds)
        {
            ServiceResult<bool> objOpportunityModel = null;
            try
            {
                OpportunityDetailRequest oppositeRequest = new OpportunityDetailRequest();
                string payload = oppositeRequest.MarkDonePayload(activityIds);
                var objResponse = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/mail.activity/action_feedback", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // As with the other boolean calls, Success depends only on the absence of
                        // Error, not on the returned value.
                        objOpportunityModel = new ServiceResult<bool>
                        {
                            Status = Helpers.StatusType.Success,
                            Result = objResponse.Result
                        };
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<bool>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<bool>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objOpportunityModel;
        }
        #endregion

        #region Message
        /// <summary>
        /// Get result by messageids.
        /// </summary>
        /// <param name="leadId"></param>
        /// <param name="messageIds"></param>
        /// <returns></returns>
        public async Task<ServiceResult<List<OpportunityMessageModel>>> GetOpportunityMessageByMessageIds(int leadId, int[] messageIds)
        {
            // MessageService is created for this call and disposed by the using block; because the
            // await is inside the block, disposal waits until the fetch has finished.
            using (var messageService = new MessageService<OpportunityMessageModel>())
            {
                return await messageService.GetMessageByMessageIds(leadId, messageIds);
            }
        }

        /// <summary>
        /// Send custommessage.
        /// </summary>
        /// <param name="leadId"></param>
        /// <param name="body"></param>
        /// <param name="attachmentIds"></param>
        /// <returns></returns>
        public async Task<ServiceResult<OpportunityMessageModel>> OpportunitySendMessage(int leadId, string body, int[] attachmentIds = null)
        {
            using (var messageService = new MessageService<OpportunityMessageModel>())
            {
                // ModuleTypes.Opportunity is passed with leadId so the shared message service
                // handles the message as one for an opportunity record.
                return await messageService.SendMessage(ModuleTypes.Opportunity, leadId, body, attachmentIds);
            }
        }


        /// <summary>
        /// Upload attachment.
        /// </summary>
        /// <param name="leadId"></param>
        /// <param name="filename"></param>
        /// <param name="base64"></param>
        /// <returns></returns>
        public async Task<ServiceResult<int>> UploadAttachment(int leadId, string filename, string base64)
        {
            // The service is typed with int to match the ServiceResult<int> it returns for the
            // upload.
            using (var messageService = new MessageService<int>())
            {
                return await messageService.UploadAttachment(ModuleTypes.Opportunity, leadId, filename, base64);
            }
        }
        #endregion

        #region Followers

        /// <summary>
        /// Get contains all the partner followers.
        /// </summary>
        /// <param name="leadId"></param>
        /// <param name="messageFollowerIds"></param>
        /// <returns></returns>
        public async Task<ServiceResult<List<OpportunityFollowerModel>>> GetOpportunityFollowers(int leadId, int[] messageFollowerIds)
        {
            // Delegates to FollowerService for the opportunity module and returns its result
            // unchanged.
            using (var followerService = new FollowerService<OpportunityFollowerModel>())
            {
                return await followerService.GetFollowers(ModuleTypes.Opportunity, leadId, messageFollowerIds);
            }
        }

        /// <summary>
        /// Deletes the follower from the model .
        /// </summary>
        /// <param name="leadId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> OpportunityDeleteFollower(int leadId, int userId)
        {
            using (var followerService = new FollowerService<OpportunityFollowerModel>())
            {
                // The delete result is kept and returned at the end, whatever the refresh steps
                // below do.
                var resuts = await followerService.DeleteFollower(ModuleTypes.Opportunity, leadId, userId);
                // The lead is re-read after every delete, successful or not, to get its current
                // MessageFollowerIds; GetOpportunityById also refreshes the stored copy of the
                // lead.
                var objLead = await GetOpportunityById(leadId);
                if (objLead.Status == StatusType.Success && objLead.Result != null)
                {

                    // Followers are fetched again with the fresh ids, and the returned list is
                    // discarded here.
                    await GetOpportunityFollowers(leadId, objLead.Result.MessageFollowerIds.ToArray());
                }
                return resuts;
            }
        }

        /// <summary>
        /// Creates a follower with the lead.
        /// </summary>
        /// <param name="leadId"></param>
        /// <param name="userIds"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> OpportunityCreateFollower(int leadId, int[] userIds)
        {
            using (var followerService = new FollowerService<OpportunityFollowerModel>())
            {
                var resuts = await followerService.CreateFollower(ModuleTypes.Opportunity, leadId, userIds);
                // Unlike the delete path, the lead re-read and follower fetch happen only when
                // creating the followers succeeded.
                if (resuts.Status == StatusType.Success)
                {
                    var objLead = await GetOpportunityById(leadId);
                    if (objLead.Status == StatusType.Success && objLead.Result != null)
                    {
                        await GetOpportunityFollowers(leadId, objLead.Result.MessageFollowerIds.ToArray());
                    }
                }
                return resuts;
            }
        }
        #endregion

        #region Priority
        
        /// <summary>
        /// Sets the opportunity priority.
        /// </summary>
        /// <param name="leadId"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> SetOpportunityPriority(int leadId, int priority)
        {
            // Creates PriorityService typed with OpportunityModel for this one call and disposes
            // it once SetPriority has finished.
            using (var priorityService = new PriorityService<OpportunityModel>())
            {
                return await priorityService.SetPriority(ModuleTypes.Opportunity, leadId, priority);
            }
        }
        #endregion

        #region CreateOpportunity

        /// <summary>
        /// Creates a crm.lead record from the request and branch id and reports only whether a
        /// positive id came back; the id itself is not returned. sectedBranchid is 0 when the
        /// caller supplies no branch.
        /// </summary>
        public async Task<ServiceResult<bool>> CreateOpportunity(CreateOpportunityRequest createOpportunity, int sectedBranchid = 0)
        {
            ServiceResult<bool> objOpportunityModel = null;
            try
            {
                OpportunityRequest objRequest = new OpportunityRequest();
                string payload = objRequest.CreateOpportunityRequest(createOpportunity, sectedBranchid);
                var objResponse = await PostAsync<ServiceResult<int>>("web/dataset/call_kw/crm.lead/create", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // A reply of 0 or a negative id gives Failed with no Message, since the
                        // server reported no error to show.
                        if(objResponse.Result > 0)
                        {
                            objOpportunityModel = new ServiceResult<bool>
                            {
                                Status = Helpers.StatusType.Success,
                                Result = true
                            };
                        }
                        else
                        {
                            objOpportunityModel = new ServiceResult<bool>
                            {
                                Status = Helpers.StatusType.Failed,
                                Result = false
                            };
                        }
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<bool>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<bool>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objOpportunityModel;
        }

        /// <summary>
        /// Writes the request's values to the crm.lead record opportunityId through the write
        /// endpoint and passes on the server's boolean.
        /// </summary>
        public async Task<ServiceResult<bool>> UpdateOpportunity(int opportunityId, CreateOpportunityRequest createOpportunity, int sectedBranchid=0)
        {
            ServiceResult<bool> objOpportunityModel = null;
            try
            {
                OpportunityRequest objRequest = new OpportunityRequest();
                // Street, Street2, City and ZipCode are turned from null into empty strings on the
                // caller's own request object before the payload is built, so the builder receives
                // empty strings instead of nulls for these four fields; other fields are left as
                // given.
                createOpportunity.Street = createOpportunity.Street == null ? "" : createOpportunity.Street;
                createOpportunity.Street2 = createOpportunity.Street2 == null ? "" : createOpportunity.Street2;
                createOpportunity.City = createOpportunity.City == null ? "" : createOpportunity.City;
                createOpportunity.ZipCode = createOpportunity.ZipCode == null ? "" : createOpportunity.ZipCode;
                string payload = objRequest.UpdateOpportunityRequest(createOpportunity, opportunityId, sectedBranchid);
                var objResponse = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/crm.lead/write", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        objOpportunityModel = new ServiceResult<bool>
                        {
                            Status = Helpers.StatusType.Success,
                            Result = objResponse.Result
                        };
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<bool>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<bool>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objOpportunityModel;
        }

        /// <summary>
        /// Sends an unlink call with the payload built from opportunityId and, on success, returns
        /// the server's reply object itself.
        /// </summary>
        public async Task<ServiceResult<bool>> DeleteOpportunity(int opportunityId)
        {
            ServiceResult<bool> objDeleted = null;
            try
            {
                OpportunityRequest objRequest = new OpportunityRequest();
                string payload = objRequest.DeleteRequestPayload(opportunityId);
                var objResponse = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/res.partner/unlink", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // No new result is built here, so Status is whatever the reply
                        // deserialised with instead of a value set in this method.
                        objDeleted = objResponse;
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objDeleted = new ServiceResult<bool>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objDeleted = new ServiceResult<bool>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objDeleted;
        }
        #endregion

        #region Lead default

        /// <summary>
        /// Asks crm.lead onchange for values based on the customer id and returns them as an
        /// OpportunityDefaultModel, without touching the store.
        /// </summary>
        public async Task<ServiceResult<OpportunityDefaultModel>> GetCustomerDefault(int customerId)
        {
            ServiceResult<OpportunityDefaultModel> objModel = null;
            try
            {
                OpportunityRequest leadRequest = new OpportunityRequest();
                string payload = leadRequest.GetCustomerDefaultPayload(customerId);
                var objResponse = await PostAsync<ServiceResult<OpportunityDefaultModel>>("web/dataset/call_kw/crm.lead/onchange", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        objModel = new ServiceResult<OpportunityDefaultModel>()
                        {
                            Status = StatusType.Success,
                            Result = objResponse.Result
                        };
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objModel = new ServiceResult<OpportunityDefaultModel>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<OpportunityDefaultModel>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objModel;
        }
        #endregion

        #region Filter

        /// <summary>
        /// Runs a search_read with the filters and returns the records as received. Unlike
        /// GetOpportunities it does no sorting, sets no empty-list message and does not update the
        /// store.
        /// </summary>
        public async Task<ServiceResult<List<OpportunityModel>>> FilterOpportunity(List<PipelineFilterType> filterTypes, bool isFromActivity = false)
        {
            ServiceResult<List<OpportunityModel>> objModel = null;
            try
            {
                OpportunityRequest opRequest = new OpportunityRequest();
                string payload;
                // For activity views the partner-based payload is reused with partner id 0;
                // otherwise SearchPayload builds the query from filterTypes alone.
                if(isFromActivity)
                {
                    payload = opRequest.OpportunityPayload(0, isFromActivity, filterTypes);
                }
                else
                {
                    payload = opRequest.SearchPayload(filterTypes);
                }
                var objResponse = await PostAsync<ServiceResult<ProjectResponse<OpportunityModel>>>("web/dataset/search_read", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        objModel = new ServiceResult<List<OpportunityModel>>()
                        {
                            Status = StatusType.Success,
                            Result = objResponse.Result.Records,
                        };
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objModel = new ServiceResult<List<OpportunityModel>>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<OpportunityModel>>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objModel;
        }

        #endregion

        #region Opportunity Stages

        /// <summary>
        /// Reads stage names from crm.stage name_get, turns each row into an OpportunityStageModel
        /// and replaces the stored stage list with them.
        /// </summary>
        public async Task<ServiceResult<List<OpportunityStageModel>>> GetOpportunityStage()
        {
            ServiceResult<List<OpportunityStageModel>> objOpportunityModel = null;
            try
            {
                OpportunityDetailRequest oppositeRequest = new OpportunityDetailRequest();
                string payload = oppositeRequest.OpportunityStagePayload();
                var objResponse = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/crm.stage/name_get", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        List<OpportunityStageModel> results = new List<OpportunityStageModel>();
                        foreach (var item in objResponse.Result)
                        {
                            // Rows are read by position as for lost reasons: element 0 becomes Id,
                            // and element 1, or an empty string when it is missing, becomes Title.
                            var jsonArr = Newtonsoft.Json.Linq.JArray.FromObject(item);
                            results.Add(new OpportunityStageModel()
                            {
                                Id = Convert.ToInt32(jsonArr[0].ToString()),
                                Title = (jsonArr.Count > 1) ? jsonArr[1].ToString() : string.Empty,
                            });
                        }
                        objOpportunityModel = new ServiceResult<List<OpportunityStageModel>>
                        {
                            Status = Helpers.StatusType.Success,
                            Result = results,
                        };
                        // The store is cleared first; since results is always a list here, the
                        // check below always passes, and an empty reply leaves the store empty.
                        DataManager<OpportunityStageModel>.Instance.DeleteAll();

                        if (objOpportunityModel.Result != null)
                        {
                            DataManager<OpportunityStageModel>.Instance.InsertOrReplaceAll(objOpportunityModel.Result);
                        }
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<List<OpportunityStageModel>>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<List<OpportunityStageModel>>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objOpportunityModel;
        }
        #endregion

        #region ChangeStage
        /// <summary>
        /// Writes stageid onto the crm.lead record identified by the userId argument, through the
        /// same write endpoint that UpdateOpportunity uses.
        /// </summary>
        public async Task<ServiceResult<bool>> ChangeStage(int userId, int stageid)
        {
            ServiceResult<bool> objOpportunityModel = null;
            try
            {
                OpportunityDetailRequest oppositeRequest = new OpportunityDetailRequest();
                string payload = oppositeRequest.StageChangePayload(userId, stageid);
                var objResponse = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/crm.lead/write", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        // The server's boolean is passed through as Result next to a Success
                        // status.
                        objOpportunityModel = new ServiceResult<bool>
                        {
                            Status = Helpers.StatusType.Success,
                            Result = objResponse.Result
                        };
                    }
                    else
                    {
                        var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<bool>()
                        {
                            Status = Helpers.StatusType.Failed,
                            Message = msg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<bool>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objOpportunityModel;
        }
        #endregion

        #region branch detail

        /// <summary>
        /// Asks crm.lead onchange for branch data and returns it as a BranchResponse.
        /// </summary>
        public async Task<ServiceResult<BranchResponse>> GetBranchIDsListOnchange()
        {
            ServiceResult<BranchResponse> objLeadModel = null;
            try
            {
                OpportunityRequest leadRequest = new OpportunityRequest();
                string payload = leadRequest.OnchangeBranchIDsListRequestPayload();
                var objResponse = await PostAsync<ServiceResult<BranchResponse>>("web/dataset/call_kw/crm.lead/onchange", payload);
                // Success here depends on a non-null Result, not on the absence of Error, so a
                // reply that carries a Result counts as Success.
                if (objResponse != null && objResponse.Result != null)
                {
                    objLeadModel = new ServiceResult<BranchResponse>
                    {
                        Status = Helpers.StatusType.Success,
                        Result = objResponse.Result
                    };
                }
                else
                {
                    // Reached when Result is null; the message comes from Error in the same way as
                    // elsewhere.
                    var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                    objLeadModel = new ServiceResult<BranchResponse>()
                    {
                        Status = Helpers.StatusType.Failed,
                        Message = msg
                    };
                }

            }
            catch (Exception ex)
            {
                objLeadModel = new ServiceResult<BranchResponse>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objLeadModel;
        }

        /// <summary>
        /// Looks up res.branch names for the given ids through name_search and returns them as
        /// BaseTitleModel items.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetBranch(List<int> Branch_id)
        {
            ServiceResult<List<BaseTitleModel>> objTaskModel = null;
            try
            {
                OpportunityRequest oppositeRequest = new OpportunityRequest();

                string payload = oppositeRequest.BranchRequestPayload(Branch_id);
                var objResponse = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/res.branch/name_search", payload);
                if (objResponse != null && objResponse.Result != null)
                {
                    List<BaseTitleModel> results = new List<BaseTitleModel>();
                    foreach (var item in objResponse.Result)
                    {
                        // Each row is parsed from its ToString text instead of being converted
                        // with FromObject, so a row must render as JSON array text such as [2,
                        // "Main"].
                        var jsonArr = Newtonsoft.Json.Linq.JArray.Parse(item.ToString());
                        // Rows that parse to an empty array are skipped.
                        if (jsonArr?.Count > 0)
                        {
                            var baseTitle = new BaseTitleModel()
                            {
                                Id = Convert.ToInt32(jsonArr[0].ToString()),
                                Title = jsonArr[1].ToString()
                            };
                            results.Add(baseTitle);
                        }

                        // The result object is rebuilt for every row around the same results list,
                        // so after the loop it holds every row that was added.
                        objTaskModel = new ServiceResult<List<BaseTitleModel>>
                        {
                            Status = Helpers.StatusType.Success,
                            Result = results
                        };
                    }

                }
                else
                {
                    // Reached when the reply has no Result; the message is taken from Error.
                    var msg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                    objTaskModel = new ServiceResult<List<BaseTitleModel>>()
                    {
                        Status = Helpers.StatusType.Failed,
                        Message = msg
                    };

                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<BaseTitleModel>>()
                {
                    Status = Helpers.StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objTaskModel;
        }
        #endregion

    }
}
