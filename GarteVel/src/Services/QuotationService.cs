/*
 * Drives the quotation screens against the server's dataset routes. It lists, reads, creates,
 * writes and changes the state of sales orders, prints them, manages their followers and messages,
 * runs the invoice wizard, and fetches the lookup lists an order form needs. In most methods a
 * QuotationRequest or QuotationDetailRequest builds the payload text, PostAsync from BaseService
 * posts it and deserializes the reply, and the reply is mapped to a ServiceResult. Name_search
 * replies arrive as [id, name] rows and become Id and Title pairs. The invoice steps run in order:
 * GetInvoiceDefault, then CreateQuotationInvoiceReccoards, then CreateQuotationInvoice with that
 * id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Models.Response;
using Newtonsoft.Json.Linq;

namespace GarteVel.Services
{
   
	
	
    /// <summary>
    /// Service for sales quotations. Every method that returns a ServiceResult turns a server error
    /// or a thrown exception into a Failed result instead of letting it propagate. Some lookup
    /// methods also replace their local table with the latest server list.
    /// </summary>
    public class QuotationService : BaseService
    {

       
		/// <summary>
		/// Lists quotations through search_read, which returns records wrapped in a Records
		/// envelope. On success the local QuotationModel table is cleared and then refilled, so an
		/// empty result leaves the cache empty rather than stale.
		/// </summary>
		public async Task<ServiceResult<List<QuotationModel>>> GetQuotationService(int partnerId, bool isFromActivity = false, List<QuotationFilterType> lstFilterType = null, bool isFromsales = true)
        {
            // Starts as null and stays null when PostAsync returns null without throwing, because
            // neither branch below runs. Callers then get null instead of a ServiceResult and must
            // check for it before reading Status.
            ServiceResult<List<QuotationModel>> objQuotationModel = null;

            try
            {
                // All four arguments are forwarded unchanged. The partner id, activity flag,
                // filter list (which may be null) and sales flag shape the search only inside
                // QuotationRequest.QuotationPayload.
                string strData = new QuotationRequest().QuotationPayload(partnerId, isFromActivity, lstFilterType, isFromsales);


                // The search_read route replies with an envelope, so the generic type is
                // ProjectResponse of QuotationModel and the rows sit in Result.Records rather than
                // in Result itself.
                ServiceResult<ProjectResponse<QuotationModel>> objResult = await PostAsync<ServiceResult<ProjectResponse<QuotationModel>>>("web/dataset/search_read", strData);

                if (objResult != null)
                {
                    // A reply counts as good only when its Error is null. A completed exchange
                    // that carries an Error object still takes the failure branch below.
                    if (objResult.Error == null)
                    {
                        // Message follows Records. Zero records gives the localized no-record
                        // text. A null Records list makes the null-conditional count null and the
                        // comparison false, so Message is empty. With five records Message is also
                        // empty and Result holds all five.
                        objQuotationModel = new ServiceResult<List<QuotationModel>> { Status = StatusType.Success, Result = objResult.Result.Records,Message= objResult.Result?.Records?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };
                        // The cache is cleared before the count check. After a successful call
                        // that returns zero records, no quotations remain stored locally.
                        DataManager<QuotationModel>.Instance.DeleteAll();
                        
                        // The guard keeps InsertAll from receiving a null or empty list. With
                        // three records returned, the table is cleared and then refilled with
                        // those three.
                        if (objQuotationModel?.Result?.Count > 0)
                        {
                            DataManager<QuotationModel>.Instance.InsertAll(objQuotationModel.Result);
                        }
                        
                    }
                    else
                    {
                        // The first error argument is preferred because it usually holds the
                        // readable server message. Otherwise the top-level error message is used.
                        // Arguments is read without a null guard, so an Error whose Data has no
                        // Arguments list falls through to the catch.
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        // Result is left at its default on this path, so once Status is Failed a
                        // caller must read Message, not Result.
                        objQuotationModel = new ServiceResult<List<QuotationModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                // Network faults, deserialization faults and null dereferences all land here. The
                // exception text is returned as the message without localization, and this method
                // logs nothing.
                objQuotationModel = new ServiceResult<List<QuotationModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objQuotationModel;
        }


        /// <summary>
        /// Same caching rule as GetQuotationService. This endpoint returns a plain list rather than
        /// a Records envelope, so the response type differs.
        /// </summary>
        public async Task<ServiceResult<List<QuotationModel>>> GetQuotationbyPipelineService(int pipelineID,bool isFromsales)
        {
            ServiceResult<List<QuotationModel>> objQuotationModel = null;

            try
            {
                // The pipeline id and sales flag feed a separate payload builder. This call_kw
                // form of search_read replies with a bare list, so there is no Records envelope to
                // unwrap.
                string strData = new QuotationRequest().QuotationByPipelineRequestPayload(pipelineID,isFromsales);


                ServiceResult<List<QuotationModel>> objResult = await PostAsync<ServiceResult<List<QuotationModel>>>("web/dataset/call_kw/sale.order/search_read", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // Here Result is the list itself. An empty list gives Success, the
                        // no-record message and, below, an emptied cache. A null list gives
                        // Success with an empty Message and also clears the cache.
                        objQuotationModel = new ServiceResult<List<QuotationModel>> { Status = StatusType.Success, Result = objResult.Result, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };
                        // This shares the QuotationModel table with GetQuotationService. Whichever
                        // call runs last decides what is cached.
                        DataManager<QuotationModel>.Instance.DeleteAll();

                        if (objQuotationModel?.Result?.Count > 0)
                        {
                            DataManager<QuotationModel>.Instance.InsertAll(objQuotationModel.Result);

                         
                        }
                    }
                    else
                    {
                        // Error arguments win over the top-level message. With Arguments holding
                        // one entry, that entry becomes Message. With an empty Arguments list,
                        // Error.Message is used instead.
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objQuotationModel = new ServiceResult<List<QuotationModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                // A thrown exception is reported the same way as a server error, so Status alone
                // does not tell a caller which of the two happened.
                objQuotationModel = new ServiceResult<List<QuotationModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objQuotationModel;
        }

        /// <summary>
        /// Reads one quotation and maps the server's round-off code onto an ApplyRoundOff enum name
        /// before the result is returned.
        /// </summary>
        public async Task<ServiceResult<QuotationModel>> GetQuotationByIdService(int quotationId)
        {
            // Stays null when PostAsync returns null, so callers must null-check the returned
            // object before reading Status.
            ServiceResult<QuotationModel> objTaskModel = null;

            try
            {
                // A QuotationDetailRequest, not a QuotationRequest, builds this read payload for
                // the single quotation id.
                string strData = new QuotationDetailRequest().QuotationPayload(quotationId);

                // read answers with a list even for one id. The reply is therefore typed as a
                // list, and only its first element is kept below.
                ServiceResult<List<QuotationModel>> objResult = await PostAsync<ServiceResult<List<QuotationModel>>>("web/dataset/call_kw/sale.order/read", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // Result may be null when the server returns no rows. The round-off block
                        // below dereferences it, so an empty read ends in the catch with a Failed
                        // result.
                        objTaskModel = new ServiceResult<QuotationModel> { Status = StatusType.Success, Result = objResult.Result?.FirstOrDefault(), Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };

                        // This default is lower-cased, for example "automatic", and is used only
                        // when the server sends no value. Known codes are mapped to the enum names
                        // as written, for example "Automatic". Callers comparing this value should
                        // not depend on its case.
                        var applyRounOffDefault = ApplyRoundOff.Automatic.ToString().ToLower();
                        // Worked cases: a server value of "auto" becomes "Automatic" and "manual"
                        // becomes "Manual". "none" or any other text becomes the NoRoundoff name.
                        // A missing value keeps the lower-case default set above.
                        if (objTaskModel.Result.ApplyRoundOff != null)
                        {
                            if (objTaskModel.Result.ApplyRoundOff == "auto")
                            {
                                applyRounOffDefault = ApplyRoundOff.Automatic.ToString();
                            }
                            else if (objTaskModel.Result.ApplyRoundOff == "manual")
                            {
                                applyRounOffDefault = ApplyRoundOff.Manual.ToString();
                            }
                            else
                            {
                                // Any value other than "auto" or "manual" is treated as no
                                // round-off.
                                applyRounOffDefault = ApplyRoundOff.NoRoundoff.ToString();
                            }
                        }
                        // The mapped name overwrites the server's code on the returned model
                        // itself, so after this method returns only the mapped name is available
                        // to callers.
                        objTaskModel.Result.ApplyRoundOff = applyRounOffDefault;
                    }
                    else
                    {
                        // With Arguments empty, the top-level Error.Message is used. With Data
                        // null the whole condition evaluates to null, which compares false, so
                        // Error.Message is used as well.
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<QuotationModel> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers the empty-read case described above as well as network failures. Both
                // give Failed with the exception text as Message.
                objTaskModel = new ServiceResult<QuotationModel> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Lists the warehouses for the given branches. Each name_search row is an [id, name] pair.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetWareHouse(List<int> SelectedBranchID)
        {
            ServiceResult<List<BaseTitleModel>> objTaskModel = null;

            try
            {
                // The selected branch ids go to the payload builder as given. An empty or null
                // list is not checked here.
                string strData = new QuotationRequest().WarehouseRequestPayload(SelectedBranchID);
                // Rows come back as untyped objects because each name_search row is a two-element
                // array, not a JSON object with named fields.
                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/stock.warehouse/name_search", strData);
                // A response whose Result is null is handled as failure. If the response itself is
                // null, reading Error throws and the catch reports it.
                if (objResult != null && objResult.Result != null)
                {
                    // Collects the parsed rows. It is returned even when no row qualified, which
                    // gives Success with an empty list.
                    var list = new List<BaseTitleModel>();

                    foreach (object element in objResult.Result)
                    {
                        // Each element is re-parsed from its JSON text. A row with only an id
                        // would throw at index 1, because this loop checks only that the row is
                        // non-empty.
                        var tempData = JArray.Parse(element.ToString());
                        // An empty row [] is skipped. A row such as [7, "Main Store"] becomes Id 7
                        // and Title "Main Store". The id cell's text must parse as an integer.
                        if (tempData?.Count > 0)
                        {
                            var lstmodel = new BaseTitleModel()
                            {
                                Id = Convert.ToInt32(tempData[0].ToString()),
                                Title = tempData[1].ToString()

                            };
                            list.Add(lstmodel);
                        }
                    }
                    // No no-record message is set here, so an empty warehouse list gives Success
                    // with an empty list and no Message assigned.
                    objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Success, Result = list };
                }
                else
                {
                    // Reached when Result is null. If the server also sent no Error, the condition
                    // is null, Error.Message is read through null-conditional access, and Message
                    // ends up null.
                    var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                    objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = strMessage };
                }
            }
            catch (Exception ex)
            {
                // Also catches the failures from the row parsing above, so one bad row fails the
                // whole list instead of being skipped.
                objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Calls name_search on res.partner, not on account.fiscal.position. GetFiscalPosition is
        /// the method that queries fiscal positions.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetFiscalPositionList()
        {
            ServiceResult<List<BaseTitleModel>> objTaskModel = null;

            try
            {
                string strData = new QuotationRequest().GetFiscalPositionPayload();

                // Rows are read as untyped objects and converted one by one below, because each
                // row is an [id, name] pair.
                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/res.partner/name_search", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var list = new List<BaseTitleModel>();


                        // A row such as [3, "Retail"] becomes Id 3 and Title "Retail". A null
                        // Result with no Error cannot be enumerated, so the call ends in the catch
                        // as Failed.
                        foreach (var element in objResult.Result)
                        {
                            // Rows without a name get an empty title instead of throwing.
                            var tempData = JArray.FromObject(element);
                            // An id cell that does not parse as an integer makes Convert.ToInt32
                            // throw. That fails the whole call through the catch instead of
                            // skipping the row.
                            list.Add(new BaseTitleModel { Id = Convert.ToInt32(tempData[0].ToString()), Title = tempData.Count > 1 ? tempData[1].ToString() : string.Empty });
                        }
                        // No local table is written for this list, unlike GetPriceList,
                        // GetPaymentsTerms, GetFiscalPosition, GetCustomers and GetProducts.
                        objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Success, Result = list, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };

                    }
                    else
                    {
                        // Uses the same preference as the other methods: the first entry of
                        // Error.Data.Arguments when there is one, otherwise Error.Message.
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }

            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Fetches the messages with the given ids for one quotation through a MessageService typed
        /// for QuotationMessageModel. Unlike the other delegating calls, no ModuleTypes value is
        /// passed here.
        /// </summary>
        public async Task<ServiceResult<List<QuotationMessageModel>>> GetQuotationMessageByMessageIds(int quotationId, int[] messageIds)
        {
            // A fresh MessageService is created per call and disposed once the awaited call
            // completes.
            using (MessageService<QuotationMessageModel> messageService = new MessageService<QuotationMessageModel>())
            {
                // Awaiting inside the using block matters. Returning the task without await would
                // dispose the service before the request finished.
                return await messageService.GetMessageByMessageIds(quotationId, messageIds);
            }
        }

        /// <summary>
        /// Sends a message body on the quotation under ModuleTypes.Quotation. attachmentIds
        /// defaults to null when nothing is attached.
        /// </summary>
        public async Task<ServiceResult<QuotationMessageModel>> QuotationSendMessage(int quotationId, string body, int[] attachmentIds = null)
        {
            using (MessageService<QuotationMessageModel> messageService = new MessageService<QuotationMessageModel>())
            {
                // This method has no try block of its own, so any exception that SendMessage lets
                // escape reaches the caller unchanged.
                return await messageService.SendMessage(ModuleTypes.Quotation, quotationId, body, attachmentIds);
            }
        }

        /// <summary>
        /// quotationId is sent as the quotation record id under the Quotation module.
        /// </summary>
        public async Task<ServiceResult<int>> UploadAttachment(int quotationId, string filename, string base64)
        {
            using (MessageService<int> messageService = new MessageService<int>())
            {
                // The filename and base64 text are passed through unchanged. No size or format
                // check is made here.
                return await messageService.UploadAttachment(ModuleTypes.Quotation, quotationId, filename, base64);
            }
        }

        /// <summary>
        /// Reads follower records for the quotation. The follower ids come from the caller; the
        /// create and delete methods below take them from the quotation's MessageFollowerIds.
        /// </summary>
        public async Task<ServiceResult<List<QuotationFollowerModel>>> GetQuotationFollowers(int quotationId, int[] messageFollowerIds)
        {
            using (FollowerService<QuotationFollowerModel> followerService = new FollowerService<QuotationFollowerModel>())
            {
                // Like the message calls, this has no try block of its own, so anything
                // FollowerService lets escape reaches the caller.
                return await followerService.GetFollowers(ModuleTypes.Quotation, quotationId, messageFollowerIds);
            }
        }

        /// <summary>
        /// Removes a follower and then re-reads the quotation and its followers. The reload runs
        /// even when the delete failed, and its outcome does not change the returned result.
        /// </summary>
        public async Task<ServiceResult<bool>> QuotationDeleteFollower(int quotationId, int userId)
        {
            using (FollowerService<QuotationFollowerModel> followerService = new FollowerService<QuotationFollowerModel>())
            {
                // The delete result is captured first and returned at the end, whatever happens
                // during the reload.
                ServiceResult<bool> result = await followerService.DeleteFollower(ModuleTypes.Quotation, quotationId, userId);

                // The quotation is read again so that its MessageFollowerIds, as the server holds
                // them after the delete, can drive the follower fetch.
                ServiceResult<QuotationModel> objLead = await GetQuotationByIdService(quotationId);
                // Both checks matter. A Failed read or a missing record skips the follower fetch
                // without changing the returned delete result.
                if (objLead.Status == StatusType.Success && objLead.Result != null)
                {
                    // The fetched follower list is discarded here. The call is made only for any
                    // side effects inside FollowerService.
                    await GetQuotationFollowers(quotationId, objLead.Result.MessageFollowerIds.ToArray());
                }

                return result;
            }
        }

        /// <summary>
        /// Adds followers. The quotation and its followers are reloaded only after a successful
        /// create. The reload's outcome is ignored.
        /// </summary>
        public async Task<ServiceResult<bool>> QuotationCreateFollower(int quotationId, int[] userIds)
        {
            using (FollowerService<QuotationFollowerModel> followerService = new FollowerService<QuotationFollowerModel>())
            {
                // The reload below depends only on Status, so a Success whose Result is false
                // still triggers it.
                ServiceResult<bool> result = await followerService.CreateFollower(ModuleTypes.Quotation, quotationId, userIds);

                if (result.Status == StatusType.Success)
                {
                    // The read comes after the create, so MessageFollowerIds reflects the server's
                    // state after the change.
                    ServiceResult<QuotationModel> objLead = await GetQuotationByIdService(quotationId);
                    // A Failed read or a null record skips the follower fetch. The create result
                    // is returned either way.
                    if (objLead.Status == StatusType.Success && objLead.Result != null)
                    {
                        await GetQuotationFollowers(quotationId, objLead.Result.MessageFollowerIds.ToArray());
                    }
                }

                return result;
            }
        }

        #region Add Quotation

        /// <summary>
        /// Gets the quotation orderline.
        /// </summary>
        /// <returns>The quotation orderline.</returns>
        public async Task<ServiceResult<List<OrderLineModel>>> GetQuotationOrderline(List<int> orderline)
        {
            ServiceResult<List<OrderLineModel>> objTaskModel = null;

            try
            {
                // The given line ids are turned into one read request, so all lines come back in a
                // single reply.
                string strData = new QuotationDetailRequest().OrderLinePayload(orderline);

                // read returns full records, so the reply maps straight onto OrderLineModel
                // without the [id, name] row parsing the lookups use.
                ServiceResult<List<OrderLineModel>> objResult = await PostAsync<ServiceResult<List<OrderLineModel>>>("web/dataset/call_kw/sale.order.line/read", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // Order lines are not cached. An empty list gives Success with the
                        // no-record message; a null list gives Success with an empty Message.
                        objTaskModel = new ServiceResult<List<OrderLineModel>> { Status = StatusType.Success, Result = objResult.Result, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };
                    }
                    else
                    {
                        // When the server attached argument texts to the error, the first one is
                        // shown. Otherwise the error's own message is used.
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<OrderLineModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown while building the payload from the line
                // ids, ends as Failed with the exception text.
                objTaskModel = new ServiceResult<List<OrderLineModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

		  /// <summary>
        /// Gets the price list.
        /// </summary>
        /// <returns>The price list.</returns>
        public async Task<ServiceResult<List<SalePricelistModel>>> GetPriceList()
        {
            ServiceResult<List<SalePricelistModel>> objTaskModel = null;

            try
            {
                // PriceListPayload takes no arguments, so nothing the caller passes can narrow the
                // search.
                string strData = new QuotationDetailRequest().PriceListPayload();

                // name_search rows arrive untyped and are converted to SalePricelistModel below.
                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/product.pricelist/name_search", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var list = new List<SalePricelistModel>();


                        // Each [id, name] row becomes a SalePricelistModel. A row such as [1,
                        // "Standard"] gives Id 1 and Title "Standard".
                        foreach (var element in objResult.Result)
                        {
                            var tempData = JArray.FromObject(element);
                            list.Add(new SalePricelistModel { Id = Convert.ToInt32(tempData[0].ToString()), Title = tempData.Count > 1 ? tempData[1].ToString() : string.Empty });
                        }
                        // The result is assembled before the cache write. A failure in DeleteAll
                        // or InsertAll therefore still ends in the catch, and the caller gets
                        // Failed instead of this Success.
                        objTaskModel = new ServiceResult<List<SalePricelistModel>> { Status = StatusType.Success, Result = list, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };
                        // Clearing happens even when the list is empty, so after a successful
                        // empty reply no price lists remain cached. After an error reply the table
                        // is left as it was.
                        DataManager<SalePricelistModel>.Instance.DeleteAll();

                        if (objTaskModel?.Result?.Count > 0)
                        {
                            DataManager<SalePricelistModel>.Instance.InsertAll(objTaskModel.Result);
                        }


                    }
                    else
                    {
                        // On a server error the cached price lists are left untouched, because the
                        // replace step runs only on the branch above.
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<SalePricelistModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }

            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<SalePricelistModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

		  /// <summary>
        /// Gets the payments terms.
        /// </summary>
        /// <returns>The payments terms.</returns>
        public async Task<ServiceResult<List<PaymentTermsModel>>> GetPaymentsTerms()
        {
            ServiceResult<List<PaymentTermsModel>> objTaskModel = null;

            try
            {
                // PaymentTermPayload takes no arguments, so every call asks the server for the
                // same term search.
                string strData = new QuotationDetailRequest().PaymentTermPayload();

                // Rows are received untyped, as [id, name] pairs, and converted below.
                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/account.payment.term/name_search", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var list = new List<PaymentTermsModel>();


                        foreach (var element in objResult.Result)
                        {
                            // A row with an id of 4 and a name becomes Id 4 with that name as
                            // Title. A row with only an id gets an empty Title.
                            var tempData = JArray.FromObject(element);
                            list.Add(new PaymentTermsModel { Id = Convert.ToInt32(tempData[0].ToString()), Title = tempData.Count > 1 ? tempData[1].ToString() : string.Empty });
                        }
                        // An empty reply gives Success with the no-record message and, below, an
                        // emptied term table.
                        objTaskModel = new ServiceResult<List<PaymentTermsModel>> { Status = StatusType.Success, Result = list, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };
                        // Uses the same replace rule as GetPriceList: the table is cleared on
                        // every error-free reply, and rows are inserted only when at least one
                        // term came back.
                        DataManager<PaymentTermsModel>.Instance.DeleteAll();

                        if (objTaskModel?.Result?.Count > 0)
                        {
                            DataManager<PaymentTermsModel>.Instance.InsertAll(objTaskModel.Result);
                        }
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<PaymentTermsModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }

            }
            catch (Exception ex)
            {
                // Covers failures in the cache write as well as in the request, so a storage
                // problem also surfaces as Failed.
                objTaskModel = new ServiceResult<List<PaymentTermsModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

		  /// <summary>
        /// Gets the fiscal position.
        /// </summary>
        /// <returns>The fiscal position.</returns>
        public async Task<ServiceResult<List<FiscalPositionModel>>> GetFiscalPosition()
        {
            ServiceResult<List<FiscalPositionModel>> objTaskModel = null;

            try
            {
                string strData = new QuotationDetailRequest().fiscalPositionPayload();

                // Unlike GetFiscalPositionList, this posts to the fiscal-position model's own
                // name_search.
                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/account.fiscal.position/name_search", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var list = new List<FiscalPositionModel>();


                        foreach (var element in objResult.Result)
                        {
                            // Each row is converted from its parsed form. A row with a non-integer
                            // id fails the whole call through the catch.
                            var tempData = JArray.FromObject(element);
                            list.Add(new FiscalPositionModel { Id = Convert.ToInt32(tempData[0].ToString()), Title = tempData.Count > 1 ? tempData[1].ToString() : string.Empty });
                        }
                        // An empty list gives Success with the no-record message. A null Result
                        // cannot reach this line, because the loop above would already have
                        // thrown.
                        objTaskModel = new ServiceResult<List<FiscalPositionModel>> { Status = StatusType.Success, Result = list, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };
                        // The cache table is replaced only on an error-free reply. With two
                        // positions returned, the table ends with those two; with none, it ends
                        // empty.
                        DataManager<FiscalPositionModel>.Instance.DeleteAll();

                        if (objTaskModel?.Result?.Count > 0)
                        {
                            DataManager<FiscalPositionModel>.Instance.InsertAll(objTaskModel.Result);
                        }
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<FiscalPositionModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }

            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<FiscalPositionModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Gets the customers.
        /// </summary>
        /// <returns>The customers.</returns>
        public async Task<ServiceResult<List<CustomerModel>>> GetCustomers(bool isFromQuotation = false)
        {
            ServiceResult<List<CustomerModel>> objTaskModel = null;

            try
            {
                // isFromQuotation changes only the payload; its effect on which partners are
                // searched is decided inside GetCustomerPayload.
                string strData = new QuotationDetailRequest().GetCustomerPayload(isFromQuotation);

                // Uses the same partner name_search route as GetFiscalPositionList, but with a
                // different payload.
                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/res.partner/name_search", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var list = new List<CustomerModel>();


                        foreach (var element in objResult.Result)
                        {
                            var tempData = JArray.FromObject(element);
                            // A row such as [9, "Acme"] gives Id 9 and Title "Acme". A row with
                            // only an id gives an empty Title.
                            list.Add(new CustomerModel { Id = Convert.ToInt32(tempData[0].ToString()), Title = tempData.Count > 1 ? tempData[1].ToString() : string.Empty });
                        }
                        // InsertAll is called even for an empty list here, unlike the guarded
                        // inserts in the other cached lookups. The clear comes first in both
                        // cases.
                        DataManager<CustomerModel>.Instance.DeleteAll();
                        DataManager<CustomerModel>.Instance.InsertAll(list);
                        // Built after the cache write, so a storage failure turns the call into
                        // Failed and the fetched list is not returned.
                        objTaskModel = new ServiceResult<List<CustomerModel>> { Status = StatusType.Success, Result = list, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };

                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<CustomerModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }

            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<CustomerModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Create the quotation.
        /// </summary>
        /// <returns>The quotation.</returns>
        public async Task<ServiceResult<bool>> CreateQuotation(CreateQuotationRequest createQotation, List<OrderLineModel> orderLines, CreateQuotationNoBranchRequest requestnoBranch,List<int> termsAndConduction)
        {
            ServiceResult<bool> objQuotationModel = null;

            try
            {
                // The no-branch request is forwarded as given. UpdateQuotation, by contrast,
                // builds that object itself from the main request when Configuration.IsBranchShow
                // is false.
                string strData = new QuotationRequest().CreateQuotationRequest(createQotation, orderLines, requestnoBranch, termsAndConduction);

                // create replies with the new record's id as an integer.
                ServiceResult<int> objResult = await PostAsync<ServiceResult<int>>($"web/dataset/call_kw/sale.order/create", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // A positive id counts as success. An id of 42 gives Success with true,
                        // while 0 gives Failed with false and no Message. The id itself is not
                        // handed back.
                        if (objResult.Result > 0)
                        {
                            objQuotationModel = new ServiceResult<bool> { Status = StatusType.Success, Result = true };
                        }
                        else
                        {
                            objQuotationModel = new ServiceResult<bool> { Status = StatusType.Failed, Result = false };
                        }
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        // An error reply leaves Result at its default of false, with the server's
                        // message explaining why.
                        objQuotationModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from building the payload, such as null inputs the builder cannot
                // handle, also end here as Failed.
                objQuotationModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objQuotationModel;
        }

        /// <summary>
        /// Updates the quotation.
        /// </summary>
        /// <returns>The quotation.</returns>
        /// <param name="quotationId">Quotation identifier.</param>
        /// <param name="createQuotation">Create quotation.</param>
        /// <param name="orderLines">Order lines.</param>
        /// <param name="deleteOderlineItems">Delete oderline items.</param>
        public async Task<ServiceResult<bool>> UpdateQuotation(int quotationId, CreateQuotationRequest createQuotation, List<OrderLineModel> orderLines, List<OrderLineModel> deleteOderlineItems,List<int> termsandconduction=null)
        {
            ServiceResult<bool> objQuotationModel = null;

            try
            {
                // Created before the branch check so the payload builder always receives an
                // object. With branches shown, every property keeps its default.
                var objNoBranchRequest = new CreateQuotationNoBranchRequest();
                // With branches shown, an empty CreateQuotationNoBranchRequest is passed along.
                if (!Configuration.IsBranchShow)
                {
                    // Header fields are copied one by one from createQuotation. A field added to
                    // CreateQuotationRequest reaches this object only if a line is added here too.
                    objNoBranchRequest.ApplyRoundOff = createQuotation.ApplyRoundOff;
                    objNoBranchRequest.CustomerReference = createQuotation.CustomerReference;
                    objNoBranchRequest.PartnerID = createQuotation.PartnerID;
                    objNoBranchRequest.PartnerInvoiceID = createQuotation.PartnerInvoiceID;
                    objNoBranchRequest.PartnerShippingID = createQuotation.PartnerShippingID;
                    objNoBranchRequest.ValidityDate = createQuotation.ValidityDate;
                    objNoBranchRequest.PricelistID = createQuotation.PricelistID;
                    objNoBranchRequest.PaymentTermId = createQuotation.PaymentTermId;
                    objNoBranchRequest.TagIds = createQuotation.TagIds;
                    objNoBranchRequest.PickingPolicy = createQuotation.PickingPolicy;
                    objNoBranchRequest.SalePersonId = createQuotation.SalePersonId;
                    objNoBranchRequest.SaleChannelId = createQuotation.SaleChannelId;
                    objNoBranchRequest.CustomerReference = createQuotation.CustomerReference;
                    objNoBranchRequest.OrderDate = createQuotation.OrderDate;
                    objNoBranchRequest.Note = createQuotation.Note;
                    objNoBranchRequest.WareHouseId = createQuotation.WareHouseId;
                    objNoBranchRequest.ApplyRoundOff = createQuotation.ApplyRoundOff;
                    objNoBranchRequest.RoundOffAmount = createQuotation.RoundOffAmount;
                    objNoBranchRequest.opportunity_id = createQuotation.opportunity_id;
                }
                // termsandconduction may be null, which is its default, and is forwarded without a
                // check.
                string strData = new QuotationRequest().UpdateQuotationRequest(createQuotation, quotationId, orderLines, deleteOderlineItems, objNoBranchRequest, termsandconduction);

                // write replies with a boolean, which is copied into Result below.
                ServiceResult<bool> objResult = await PostAsync<ServiceResult<bool>>($"web/dataset/call_kw/sale.order/write", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // Status Success with Result false is possible when the server answers
                        // false, so callers should check Result as well as Status.
                        objQuotationModel = new ServiceResult<bool> { Status = StatusType.Success, Result = objResult.Result };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objQuotationModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objQuotationModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objQuotationModel;
        }

        /// <summary>
        /// Writes tag changes through the same sale.order write endpoint, using a tag-specific
        /// payload.
        /// </summary>
        public async Task<ServiceResult<bool>> UpdateQuotationTag(int quotationId, CreateQuotationRequest createQuotation, List<OrderLineModel> orderLines, List<OrderLineModel> deleteOderlineItems)
        {
            ServiceResult<bool> objQuotationModel = null;

            try
            {
                // Uses the tag payload builder with the same inputs as a full update, posting to
                // the same write route as UpdateQuotation.
                string strData = new QuotationRequest().UpdateQuotationTagRequest(createQuotation, quotationId, orderLines, deleteOderlineItems);

                ServiceResult<bool> objResult = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/sale.order/write", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // As in UpdateQuotation, the server's boolean is passed through in Result.
                        objQuotationModel = new ServiceResult<bool> { Status = StatusType.Success, Result = objResult.Result };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objQuotationModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objQuotationModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objQuotationModel;
        }
		
        /// <summary>
        /// Downloads the print quotation.
        /// </summary>
        /// <returns>The print quotation.</returns>
        /// <param name="quotationID">Quotation identifier.</param>
        /// <param name="filepath">Filepath.</param>
        public async Task<ServiceResult<bool>> DownloadPrintQuotation(int quotationID, string filepath)
        {
            ServiceResult<bool> objServiceResult = null;

            try
            {
                // The reply is raw file bytes, so this call uses its own HttpClient rather than
                // PostAsync. The base address and the stored session id header are set on it here.
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Configuration.APIBaseUrl),
                    DefaultRequestHeaders = { { "X-Openerp-Session-Id", Settings.SeesionId } }
                };

                // The relative path is resolved against Configuration.APIBaseUrl, which is set as
                // the client's base address.
                var request = new HttpRequestMessage(HttpMethod.Post, "report/download");

                // The data field is a JSON array of two strings. For quotation 15, its first entry
                // reads /report/pdf/sale.report_saleorder/15.
                JArray data = new JArray();
                data.Add($"/report/pdf/sale.report_saleorder/{quotationID}");
                data.Add($"qweb-pdf");

                // A CSRF token is fetched before every download. The form post carries this token
                // together with the session id.
                var csrf_token = await GetAsync("web/csrf");

                List<KeyValuePair<string, string>> formData = new List<KeyValuePair<string, string>>();
                // The token is sent as the text form of whatever GetAsync returned. If GetAsync
                // gave null, ToString throws and the catch returns Failed.
                formData.Add(new KeyValuePair<string, string>("csrf_token", csrf_token.ToString()));
                // The two-entry array is turned into text, because form fields carry only strings.
                formData.Add(new KeyValuePair<string, string>("data", data.Serialize()));
                formData.Add(new KeyValuePair<string, string>("token", "1557230534059"));

                // FormUrlEncodedContent encodes the pairs as a URL-encoded form body on the POST
                // request.
                request.Content = new FormUrlEncodedContent(formData);


                // SendAsync is awaited directly. No timeout is set here beyond the HttpClient
                // default.
                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    // The whole body is read into memory before anything is written, so a failed
                    // read writes no file at all.
                    var bytes = await response.Content.ReadAsByteArrayAsync();

                    // If no path is given, the file is downloaded but not saved, and the result
                    // still reports success.
                    if (!filepath.IsEmpty())
                    {
                        // WriteAllBytes creates or overwrites the file at filepath. An unwritable
                        // path throws, and the catch reports Failed.
                        File.WriteAllBytes(filepath, bytes);
                    }


                    objServiceResult = new ServiceResult<bool> { Status = StatusType.Success, Result = true };
                }
                else
                {
                    // A non-success HTTP status still returns Status Success, with Result false.
                    // Callers must check Result to tell whether the file was written.
                    objServiceResult = new ServiceResult<bool> { Status = StatusType.Success, Result = false };
                }
            }
            catch (Exception ex)
            {
                // Unlike most methods here, the exception is logged through LogException before it
                // becomes the result.
                ex.LogException();
                objServiceResult = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };

            }
            return objServiceResult;
        }

        /// <summary>
        /// Confirms the quotation. A server error comes back as Failed with its message; no
        /// answer at all gives null.
        /// </summary>
        public async Task<ServiceResult<bool>> ConfirmSaleApi(int quotationId)
        {
            ServiceResult<bool> objQuotationModel = null;
            try
            {
                // The payload names the action to run on this quotation. call_button is shared by
                // CancelApi, SetToQuotationApi and CreateQuotationInvoice, which differ in the
                // payload they send.
                string strData = new QuotationRequest().ConfirmSalePayload(quotationId);

                ServiceResult<bool> objResult = await PostAsync<ServiceResult<bool>>($"web/dataset/call_button", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // Result is set to true whenever no Error came back. The server's own
                        // boolean in objResult.Result is not read.
                        objQuotationModel = new ServiceResult<bool> { Status = StatusType.Success, Result = true };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objQuotationModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch(Exception ex)
            {
                // The exception is logged before it is returned as Failed, as in
                // DownloadPrintQuotation.
                ex.LogException();
                objQuotationModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objQuotationModel;
        }

        /// <summary>
        /// Cancels the quotation, with the same result rule as ConfirmSaleApi.
        /// </summary>
        public async Task<ServiceResult<bool>> CancelApi(int quotationId)
        {
            ServiceResult<bool> objQuotationModel = null;
            try
            {
                // Only the payload differs from ConfirmSaleApi. The route and the result mapping
                // are the same.
                string strData = new QuotationRequest().CancelPayload(quotationId);

                ServiceResult<bool> objResult = await PostAsync<ServiceResult<bool>>($"web/dataset/call_button", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // Any reply without an Error is reported as true, regardless of the
                        // boolean the server returned.
                        objQuotationModel = new ServiceResult<bool> { Status = StatusType.Success, Result = true };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objQuotationModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                objQuotationModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objQuotationModel;
        }

        /// <summary>
        /// Moves the record back to quotation state, with the same result rule as ConfirmSaleApi.
        /// </summary>
        public async Task<ServiceResult<bool>> SetToQuotationApi(int quotationId)
        {
            ServiceResult<bool> objQuotationModel = null;
            try
            {
                // SetToQuotationPayload selects the state-reset action. Everything after it
                // matches ConfirmSaleApi.
                string strData = new QuotationRequest().SetToQuotationPayload(quotationId);

                ServiceResult<bool> objResult = await PostAsync<ServiceResult<bool>>($"web/dataset/call_button", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // As in the other button calls, success means only that no Error was
                        // returned.
                        objQuotationModel = new ServiceResult<bool> { Status = StatusType.Success, Result = true };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objQuotationModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                objQuotationModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objQuotationModel;
        }

        /// <summary>
        /// Deletes through unlink. On success the server's own result is returned as is, so its
        /// Status is whatever the deserialized response holds.
        /// </summary>
        public async Task<ServiceResult<bool>> DeleteQuotation(int quotationId)
        {
            ServiceResult<bool> objDeleted = null;

            try
            {
                // The payload carries only the quotation id. The local QuotationModel table is not
                // touched here, so it keeps the record until the next list call refills it.
                string strData = new QuotationRequest().DeleteRequestPayload(quotationId);

                ServiceResult<bool> objResult = await PostAsync<ServiceResult<bool>>($"web/dataset/call_kw/sale.order/unlink", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // The object PostAsync produced is handed back as is, so Result holds the
                        // server's boolean unchanged.
                        objDeleted = objResult;
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        // A failed delete returns Failed with the server's first error argument or
                        // its message.
                        objDeleted = new ServiceResult<bool> { Status = StatusType.Failed, Message = strMessage };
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
        /// Asks the order-line onchange for branch-dependent product data.
        /// </summary>
        public async Task<ServiceResult<BranchProductResponse>> ProductbranchOnchange(int branchid)
        {
            ServiceResult<BranchProductResponse> objModel = null;

            try
            {
                // Only the branch id is sent. The reply's onchange data is deserialized into
                // BranchProductResponse.
                string strData = new QuotationDetailRequest().ProductbranchOnchangePayload(branchid);
                ServiceResult<BranchProductResponse> objResult = await PostAsync<ServiceResult<BranchProductResponse>>("web/dataset/call_kw/sale.order.line/onchange", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // On this success path Message is set to empty, and a null Result is still
                        // reported as Success.
                        objModel = new ServiceResult<BranchProductResponse> { Status = StatusType.Success, Result = objResult.Result, Message = string.Empty };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objModel = new ServiceResult<BranchProductResponse> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<BranchProductResponse> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objModel;
        }


        /// <summary>
        /// Gets the products.
        /// </summary>
        /// <returns>The products.</returns>
        public async Task<ServiceResult<List<ProductModel>>> GetProducts(MasterDomain masterDomain = null,bool isBranch=false,List<int> ProductBranchID=null)
        {
            ServiceResult<List<ProductModel>> objModel = null;

            try
            {
                // All three arguments are optional. With masterDomain null, isBranch false and no
                // branch ids, the payload builder decides the default search.
                string strData = new QuotationDetailRequest().ProductPayload(masterDomain, isBranch, ProductBranchID);

                // Rows are received untyped, as [id, name] pairs, and converted to ProductModel
                // below.
                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/product.product/name_search", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var list = new List<ProductModel>();

                        foreach (var element in objResult.Result)
                        {
                            var tempData = JArray.FromObject(element);
                            // Rows become ProductModel entries with only Id and Title. A product
                            // row [12, "Desk"] gives Id 12 and Title "Desk".
                            list.Add(new ProductModel { Id = Convert.ToInt32(tempData[0].ToString()), Title = tempData.Count > 1 ? tempData[1].ToString() : string.Empty });
                        }
                        // The table is cleared first, so InsertOrReplaceAll here behaves like a
                        // plain insert of the new list.
                        DataManager<ProductModel>.Instance.DeleteAll();
                        DataManager<ProductModel>.Instance.InsertOrReplaceAll(list);
                        // Built after the cache write, as in GetCustomers, so a storage failure
                        // makes the whole call Failed.
                        objModel = new ServiceResult<List<ProductModel>> { Status = StatusType.Success, Result = list, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };


                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objModel = new ServiceResult<List<ProductModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<ProductModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objModel;
        }


        /// <summary>
        /// Gets the taxes.
        /// </summary>
        /// <returns>The taxes.</returns>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetTaxes()
        {
            ServiceResult<List<BaseTitleModel>> objModel = null;

            try
            {
                // TaxesPayload takes no arguments. GetTax further down posts to the same route
                // with GetTaxPayload.
                string strData = new QuotationDetailRequest().TaxesPayload();

                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/account.tax/name_search", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var list = new List<BaseTitleModel>();

                        foreach (var element in objResult.Result)
                        {
                            var tempData = JArray.FromObject(element);
                            // A row without a name cell gets an empty Title instead of failing.
                            list.Add(new BaseTitleModel { Id = Convert.ToInt32(tempData[0].ToString()), Title = tempData.Count > 1 ? tempData[1].ToString() : string.Empty });
                        }
                        // Taxes are not cached; the list exists only in this result.
                        objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Success, Result = list, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };


                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = strMessage };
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
        /// Updates the product.
        /// </summary>
        /// <returns>The product.</returns>
        /// <param name="productID">Product identifier.</param>
        /// <param name="pricelistId">Pricelist identifier.</param>
        /// <param name="productQty">Product qty.</param>
        /// <param name="productUnitPrice">Product unit price.</param>
        /// <param name="produtDiscount">Produt discount.</param>
        /// <param name="productDiscountFixeed">Product discount fixeed.</param>
        /// <param name="ALTQuantity">ALT quantity.</param>
        /// <param name="UMO2">U m o2.</param>
        /// <param name="UMO">U m o.</param>
        /// <param name="PriceUnit">Price unit.</param>
        /// <param name="Multidiscount">Multidiscount.</param>
        /// <param name="productArgs">Product model.</param>
        /// <param name="isPriceUnit">If set to <c>true</c> is price unit.</param>
        public async Task<ServiceResult<ProductResponse>> UpdateProduct(int productID,int pricelistId,double productQty,double productUnitPrice,double produtDiscount,double productDiscountFixeed,double ALTQuantity,int UMO2,int UMO,double PriceUnit,string Multidiscount,string productArgs,bool isPriceUnit=false,double edtUnitPrice=0,double addedUnitPrice=0)
        {
            ServiceResult<ProductResponse> objModel = null;

            // Inside the try, the arguments reach UpdateProductPayload in a different order from
            // this signature. UMO comes before the price, and ALTQuantity, UMO2 and Multidiscount
            // come last. Keep both orders in step when changing either.
            try
            {
                // A non-zero addedUnitPrice overrides PriceUnit as the price sent to the server.
                // For example, with addedUnitPrice 12.5 and PriceUnit 10, 12.5 is sent.
                string strData = new QuotationDetailRequest().UpdateProductPayload(productID, pricelistId, productQty, productUnitPrice, produtDiscount, productDiscountFixeed, UMO, addedUnitPrice!=0?addedUnitPrice:PriceUnit,productArgs,isPriceUnit, ALTQuantity, UMO2, Multidiscount);

                // The line onchange recomputes the order line on the server. The reply's value
                // object carries the recomputed fields, including PriceUnit.
                ServiceResult<ProductResponse> objResult = await PostAsync<ServiceResult<ProductResponse>>("web/dataset/call_kw/sale.order.line/onchange", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // Message is empty on success whatever the reply holds. The price restore
                        // below then edits this same Result object.
                        objModel = new ServiceResult<ProductResponse> { Status = StatusType.Success, Result = objResult.Result, Message = string.Empty };

                        // When the user has edited the unit price, the server's recomputed price
                        // is overwritten with PriceUnit, not with the value sent. In the example
                        // above that restores 10, not 12.5.
                        if (edtUnitPrice != 0)
                        {
                            objModel.Result.value.PriceUnit = PriceUnit;
                        }
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objModel = new ServiceResult<ProductResponse> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<ProductResponse> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objModel;
        }

 /// <summary>
 /// Lists accounts from account.account name_search and maps each [id, name] row to a
 /// BaseTitleModel. Nothing is cached.
 /// </summary>
 public async Task<ServiceResult<List<BaseTitleModel>>> GetIncome()
        {
            ServiceResult<List<BaseTitleModel>> objTaskModel = null;

            try
            {
                // GetIncomePayload alone decides which accounts are searched; this method only
                // maps the rows.
                string strData = new QuotationDetailRequest().GetIncomePayload();

                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/account.account/name_search", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var list = new List<BaseTitleModel>();


                        foreach (var element in objResult.Result)
                        {
                            var tempData = JArray.FromObject(element);
                            list.Add(new BaseTitleModel { Id = Convert.ToInt32(tempData[0].ToString()), Title = tempData.Count > 1 ? tempData[1].ToString() : string.Empty });
                        }
                        // An empty reply gives Success with the no-record message, so a caller can
                        // show that text directly.
                        objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Success, Result = list,Message=objResult.Result?.Count==0?LocalizationResources.noRecordFound:string.Empty };


                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }

            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Posts to the same account.tax name_search route as GetTaxes but with GetTaxPayload, so
        /// the two differ only in the search each payload describes.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetTax()
        {
            ServiceResult<List<BaseTitleModel>> objTaskModel = null;

            try
            {
                string strData = new QuotationDetailRequest().GetTaxPayload();

                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/account.tax/name_search", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var list = new List<BaseTitleModel>();


                        foreach (var element in objResult.Result)
                        {
                            var tempData = JArray.FromObject(element);
                            list.Add(new BaseTitleModel { Id = Convert.ToInt32(tempData[0].ToString()), Title = tempData.Count > 1 ? tempData[1].ToString() : string.Empty });
                        }
                        // Like GetTaxes, the list is returned without being cached.
                        objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Success, Result = list,Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };


                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }

            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Fetches default values for the advance-payment invoice wizard.
        /// </summary>
        public async Task<ServiceResult<CreateQuotationInvoiceRequestModel>> GetInvoiceDefault()
        {
            ServiceResult<CreateQuotationInvoiceRequestModel> objTaskModel = null;

            try
            {
                // GetInvoiceDefaultPayload takes no arguments, so nothing about a particular
                // quotation is sent from here.
                string strData = new QuotationDetailRequest().GetInvoiceDefaultPayload();

                // default_get replies with one object of field defaults. It is read straight into
                // CreateQuotationInvoiceRequestModel, the same type
                // CreateQuotationInvoiceReccoards accepts.
                ServiceResult<CreateQuotationInvoiceRequestModel> objResult = await PostAsync<ServiceResult<CreateQuotationInvoiceRequestModel>>($"web/dataset/call_kw/sale.advance.payment.inv/default_get", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // The defaults are returned as the server sent them. No field is filled in
                        // or checked here.
                        objTaskModel = new ServiceResult<CreateQuotationInvoiceRequestModel> { Status = StatusType.Success, Result = objResult.Result };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<CreateQuotationInvoiceRequestModel> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<CreateQuotationInvoiceRequestModel> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Creates the invoice wizard record and returns its id. CreateQuotationInvoice expects
        /// this id as ResponceId.
        /// </summary>
        public async Task<ServiceResult<int>> CreateQuotationInvoiceReccoards(CreateQuotationInvoiceRequestModel requestModel, int quotationID)
        {
            ServiceResult<int> objTaskModel = null;

            try
            {
                // The request model and the quotation id are combined into one create payload for
                // the wizard record.
                string strData = new QuotationDetailRequest().CreateInvoicePayloadRecoard(requestModel, quotationID);

                // create replies with the new wizard record's id.
                ServiceResult<int> objResult = await PostAsync<ServiceResult<int>>($"web/dataset/call_kw/sale.advance.payment.inv/create", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // Unlike CreateQuotation, the id is passed through without a positive
                        // check, so an id of 0 still returns Success with Result 0.
                        objTaskModel = new ServiceResult<int> { Status = StatusType.Success, Result = objResult.Result };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<int> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<int> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Runs the wizard button. Any non-null reply counts as success, because the reply is
        /// deserialized as a plain object and no error field is checked.
        /// </summary>
        public async Task<ServiceResult<bool>> CreateQuotationInvoice(CreateQuotationInvoiceRequestModel requestModel, int quotationID, int ResponceId)
		{
            ServiceResult<bool> objTaskModel = null;

            try
            {
                // The wizard id from CreateQuotationInvoiceReccoards goes in as ResponceId,
                // together with the same request model and quotation id.
                string strData = new QuotationDetailRequest().CreateInvoicePayload(requestModel, quotationID, ResponceId);
               
                var objResult = await PostAsync<object>($"web/dataset/call_button", strData);

                if (objResult != null)
                {
                    objTaskModel = new ServiceResult<bool> { Status = StatusType.Success, Result = true };
                }
                else
                {
                    // Only a null reply lands here, and it gets the generic localized error text.
                    var strMessage = LocalizationResources.SomethingWentWrong;
                    objTaskModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = strMessage };
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }


        /// <summary>
        /// Pricelists the and payment trems quotation.
        /// </summary>
        /// <returns>The and payment trems quotation.</returns>
        /// <param name="quotationId">Quotation identifier.</param>
        public async Task<ServiceResult<PriceListAndPaymentResult>> PriceListAndPaymentTremsQuotation(int quotationId)
        {
            ServiceResult<PriceListAndPaymentResult> objDeleted = null;

            try
            {
                // The payload is built from the quotation id and sent to the sale.order onchange.
                // The reply is read into PriceListAndPaymentResult.
                string strData = new QuotationRequest().GetUserDefaultsPayload(quotationId);

                ServiceResult<PriceListAndPaymentResult> objResult = await PostAsync<ServiceResult<PriceListAndPaymentResult>>($"web/dataset/call_kw/sale.order/onchange", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // The server object is returned as is, as in DeleteQuotation, so this
                        // method sets no Status on success.
                        objDeleted = objResult;
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objDeleted = new ServiceResult<PriceListAndPaymentResult> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objDeleted = new ServiceResult<PriceListAndPaymentResult> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objDeleted;
        }

        /// <summary>
        /// Resolves units of measure through product.uom name_search. product_uom is a list of row
        /// lists, forwarded as is to the payload builder.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetUOM(List<List<object>> product_uom)
        {
            ServiceResult<List<BaseTitleModel>> objTaskModel = null;
            try
            {
                string strData = new QuotationRequest().GetUOMPayload(product_uom);

                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/product.uom/name_search", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var list = new List<BaseTitleModel>();
                        foreach (var element in objResult.Result)
                        {
                            var tempData = JArray.FromObject(element);
                            // Each [id, name] row becomes a BaseTitleModel. A row without a name
                            // gets an empty Title.
                            list.Add(new BaseTitleModel { Id = Convert.ToInt32(tempData[0].ToString()), Title = tempData.Count > 1 ? tempData[1].ToString() : string.Empty });
                        }
                        // Units are not cached. An empty reply gives Success with the no-record
                        // message.
                        objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Success, Result = list, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }

            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }
		
        /// <summary>
        /// Fetches new-quotation defaults for an optional customer, where 0 means no customer. A
        /// null result is still Success, flagged with the no-record message.
        /// </summary>
        public async Task<ServiceResult<QuotationDefaultModel>> GetQuotationDefaultService(int customerID = 0)
        {
            ServiceResult<QuotationDefaultModel> objTaskModel = null;

            try
            {
                // customerID defaults to 0. CustomerOnchangeService builds this same payload with
                // 0 for a different route.
                string strData = new QuotationDetailRequest().QuotationDefaultPayload(customerID);

                // default_get replies with one object, which is read into QuotationDefaultModel.
                ServiceResult<QuotationDefaultModel> objResult = await PostAsync<ServiceResult<QuotationDefaultModel>>("web/dataset/call_kw/sale.order/default_get", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        objTaskModel = new ServiceResult<QuotationDefaultModel> { Status = StatusType.Success, Result = objResult.Result, Message = objResult.Result == null ? LocalizationResources.noRecordFound : string.Empty };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<QuotationDefaultModel> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<QuotationDefaultModel> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Reads terms-and-conditions records by id through read, which replies with a bare list.
        /// The list variant below goes through search_read instead.
        /// </summary>
        public async Task<ServiceResult<List<TermsAndConductionModel>>> GetTermsAndConductionDefaultService(List<int> TermsAndConductionId)
        {
            ServiceResult<List<TermsAndConductionModel>> objTaskModel = null;

            try
            {
                string strData = new QuotationDetailRequest().TermsAndConductionDefaultPayload(TermsAndConductionId);

                ServiceResult<List<TermsAndConductionModel>> objResult = await PostAsync<ServiceResult<List<TermsAndConductionModel>>>("web/dataset/call_kw/terms.conditions/read", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // Message checks only for a null list. An empty list gives Success with an
                        // empty Message and no no-record text.
                        objTaskModel = new ServiceResult<List<TermsAndConductionModel>> { Status = StatusType.Success, Result = objResult.Result, Message = objResult.Result == null ? LocalizationResources.noRecordFound : string.Empty };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<TermsAndConductionModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<TermsAndConductionModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Fetches terms through search_read, whose reply wraps rows in a records property. Hence
        /// the TermsAndConductionRecordModel type and the records access below.
        /// </summary>
        public async Task<ServiceResult<List<TermsAndConductionModel>>> GetTermsAndConductionListService(List<int> TermsAndConductionId)
        {
            ServiceResult<List<TermsAndConductionModel>> objTaskModel = null;

            try
            {
                // The same id list the read variant takes is turned here into a search payload.
                string strData = new QuotationDetailRequest().TermsAndConductionListPayload(TermsAndConductionId);

                ServiceResult<TermsAndConductionRecordModel> objResult = await PostAsync<ServiceResult<TermsAndConductionRecordModel>>("web/dataset/search_read", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // records is read before Result is null-checked. A null Result therefore
                        // throws and ends up in the catch.
                        objTaskModel = new ServiceResult<List<TermsAndConductionModel>> { Status = StatusType.Success, Result = objResult.Result.records, Message = objResult.Result == null ? LocalizationResources.noRecordFound : string.Empty };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<List<TermsAndConductionModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<TermsAndConductionModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Runs the sale.order onchange with the default payload for customer 0.
        /// </summary>
        public async Task<ServiceResult<QuotationModel>> CustomerOnchangeService()
        {
            ServiceResult<QuotationModel> objTaskModel = null;

            try
            {
                // The default_get payload for customer 0 is reused as the body of an onchange
                // call.
                string strData = new QuotationDetailRequest().QuotationDefaultPayload(0);

                ServiceResult<QuotationModel> objResult = await PostAsync<ServiceResult<QuotationModel>>("web/dataset/call_kw/sale.order/onchange", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // A null reply body gives Success with the no-record message rather than
                        // Failed.
                        objTaskModel = new ServiceResult<QuotationModel> { Status = StatusType.Success, Result = objResult.Result, Message = objResult.Result == null ? LocalizationResources.noRecordFound : string.Empty };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<QuotationModel> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<QuotationModel> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Returns the server's boolean for warehouse visibility.
        /// </summary>
        public async Task<ServiceResult<bool>> WarehouseVisibilityService()
        {
            ServiceResult<bool> objTaskModel = null;

            try
            {
                // QuotationWarehousePayload takes no arguments.
                string strData = new QuotationDetailRequest().QuotationWarehousePayload();


                // The bare call_kw route names no model or method, so the payload alone selects
                // what the server runs.
                ServiceResult<bool> objResult = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // The server's boolean is passed through: false means Success with Result
                        // false, not Failed.
                        objTaskModel = new ServiceResult<bool> { Status = StatusType.Success, Result = objResult.Result };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = strMessage };
                    }
                }


            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<bool> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }


        /// <summary>
        /// Filters quotations. When called from an activity, the list payload with partner 0 is
        /// used. Otherwise the search payload is used, optionally scoped to an opportunity. Unlike
        /// GetQuotationService, this does not touch the local cache.
        /// </summary>
        public async Task<ServiceResult<List<QuotationModel>>> FilterQuotation(List<QuotationFilterType> filterTypes, bool isFromActivity = false,int opportunityID=0,bool isFromSales=true)
        {
            ServiceResult<List<QuotationModel>> objModel = null;

            try
            {
                // One request builder serves both payload shapes chosen below.
                var _request = new QuotationRequest();
                string strData;
                if (isFromActivity)
                {
                    // Passes partner 0, with the given filters and sales flag, to the same payload
                    // builder GetQuotationService uses.
                    strData = _request.QuotationPayload(0, isFromActivity, filterTypes,isFromSales);
                }
                else
                {
                    // opportunityID defaults to 0 and is always forwarded; SearchPayload decides
                    // what 0 means.
                    strData = _request.SearchPayload(filterTypes,opportunityID, isFromSales);
                }


                // Both payload shapes post to search_read, so the reply is always read as the
                // Records envelope.
                ServiceResult<ProjectResponse<QuotationModel>> objResult = await PostAsync<ServiceResult<ProjectResponse<QuotationModel>>>("web/dataset/search_read", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // No no-record message is set, so an empty filter result gives Success
                        // with an empty list and no Message.
                        objModel = new ServiceResult<List<QuotationModel>> { Status = StatusType.Success, Result = objResult.Result.Records };

                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objModel = new ServiceResult<List<QuotationModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<QuotationModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objModel;
        }


        #region Brakup Related

        /// <summary>
        /// Gets the master products.
        /// </summary>
        /// <returns>The master products.</returns>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetMasterProducts()
        {
            ServiceResult<List<BaseTitleModel>> objModel = null;

            try
            {
                // MasterProductPayload takes no arguments.
                string strData = new QuotationDetailRequest().MasterProductPayload();

                // Searches product.template, while GetProducts searches product.product.
                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/product.template/name_search", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var list = new List<BaseTitleModel>();

                        foreach (var element in objResult.Result)
                        {
                            var tempData = JArray.FromObject(element);
                            list.Add(new BaseTitleModel { Id = Convert.ToInt32(tempData[0].ToString()), Title = tempData.Count > 1 ? tempData[1].ToString() : string.Empty });
                        }

                        // Master products are not cached, unlike the product list in GetProducts.
                        objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Success, Result = list, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = strMessage };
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
        /// Recomputes order totals for the given lines and price list through the sale.order
        /// onchange.
        /// </summary>
        public async Task<ServiceResult<OrderlineCountingModel>> OrderlineAmountCountingService(List<OrderLineModel> lstorderLines, int PriceListId)
        {
            ServiceResult<OrderlineCountingModel> objTaskModel = null;

            try
            {
                // All current lines go into one payload with the price list id, so the server
                // recomputes from the full set on every call.
                string strData = new QuotationDetailRequest().OrderLineAmountCountingPayload(lstorderLines, PriceListId);

                ServiceResult<OrderlineCountingModel> objResult = await PostAsync<ServiceResult<OrderlineCountingModel>>("web/dataset/call_kw/sale.order/onchange", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // The counting model is passed through as the server built it.
                        objTaskModel = new ServiceResult<OrderlineCountingModel> { Status = StatusType.Success, Result = objResult.Result };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<OrderlineCountingModel> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<OrderlineCountingModel> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Updates the master product.
        /// </summary>
        /// <returns>The master product.</returns>
        /// <param name="masterproductID">Masterproduct identifier.</param>
        public async Task<ServiceResult<MasterProductResponse>> MasterUpdateProduct(int masterproductID)
        {
            ServiceResult<MasterProductResponse> objModel = null;

            try
            {
                // Only the master product id is sent. The line onchange answers with the fields
                // for that product.
                string strData = new QuotationDetailRequest().UpdateMasterProductPayload(masterproductID);

                ServiceResult<MasterProductResponse> objResult = await PostAsync<ServiceResult<MasterProductResponse>>("web/dataset/call_kw/sale.order.line/onchange", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // Message is set to empty on success, and the reply is returned as is.
                        objModel = new ServiceResult<MasterProductResponse> { Status = StatusType.Success, Result = objResult.Result, Message = string.Empty };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objModel = new ServiceResult<MasterProductResponse> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<MasterProductResponse> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objModel;
        }

        /// <summary>
        /// Resolves attribute values through product.attribute.value name_search. attributevalues
        /// is a list of row lists, forwarded as is.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetAttributeValue(List<List<object>> attributevalues)
        {
            ServiceResult<List<BaseTitleModel>> objModel = null;

            try
            {
                string strData = new QuotationDetailRequest().AttributeValuePayload(attributevalues);

                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/product.attribute.value/name_search", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var list = new List<BaseTitleModel>();

                        foreach (var element in objResult.Result)
                        {
                            var tempData = JArray.FromObject(element);
                            // A row such as [5, "Red"] gives Id 5 and Title "Red". A row without a
                            // name gets an empty Title.
                            list.Add(new BaseTitleModel { Id = Convert.ToInt32(tempData[0].ToString()), Title = tempData.Count > 1 ? tempData[1].ToString() : string.Empty });
                        }
                        // Attribute values are not cached. An empty reply gives Success with the
                        // no-record message.
                        objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Success, Result = list, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = strMessage };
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
        /// Sends the master product id and the chosen attribute value ids to the line onchange. The
        /// reply has the same MasterProductResponse shape that MasterUpdateProduct receives.
        /// </summary>
        public async Task<ServiceResult<MasterProductResponse>> AttributeValueUpdate(int masterproductID, List<int> _lstAttributeIds)
        {
            ServiceResult<MasterProductResponse> objModel = null;

            try
            {
                // The attribute id list is forwarded as given; neither an empty list nor null is
                // checked here.
                string strData = new QuotationDetailRequest().UpdateAttributeValuePayload(masterproductID, _lstAttributeIds);

                ServiceResult<MasterProductResponse> objResult = await PostAsync<ServiceResult<MasterProductResponse>>("web/dataset/call_kw/sale.order.line/onchange", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        objModel = new ServiceResult<MasterProductResponse> { Status = StatusType.Success, Result = objResult.Result, Message = string.Empty };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objModel = new ServiceResult<MasterProductResponse> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<MasterProductResponse> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objModel;
        }

        /// <summary>
        /// Recomputes order totals with the round-off settings from item applied.
        /// </summary>
        public async Task<ServiceResult<OrderlineCountingModel>> OrderlineRoundOffAmountCountingService(List<OrderLineModel> lstorderLines, OrderlineCountingModelsub item)
        {
            ServiceResult<OrderlineCountingModel> objTaskModel = null;

            try
            {
                // Uses the same route as OrderlineAmountCountingService. The payload takes the
                // round-off item in place of a price list id.
                string strData = new QuotationDetailRequest().OrderLineRoundOffAmountCountingPayload(lstorderLines, item);

                ServiceResult<OrderlineCountingModel> objResult = await PostAsync<ServiceResult<OrderlineCountingModel>>("web/dataset/call_kw/sale.order/onchange", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        objTaskModel = new ServiceResult<OrderlineCountingModel> { Status = StatusType.Success, Result = objResult.Result };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objTaskModel = new ServiceResult<OrderlineCountingModel> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<OrderlineCountingModel> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Recomputes a line through the line onchange using UOMId and discount2. Unlike
        /// UpdateProduct and MultiDiscountProduct, this method never overwrites the server's price
        /// in the reply.
        /// </summary>
        public async Task<ServiceResult<ProductResponse>> UpdateUnitPriceProduct(int productID, int pricelistId, double productQty, double productUnitPrice, double produtDiscount, double productDiscountFixeed, double ALTQuantity, int UOMId,string discount2)
        {
            ServiceResult<ProductResponse> objModel = null;

            try
            {
                // UOMId is passed before ALTQuantity here, the reverse of this method's own
                // parameter order. Keep both in step when editing.
                string strData = new QuotationDetailRequest().UpdateUnitPricePayload(productID, pricelistId, productQty, productUnitPrice, produtDiscount, productDiscountFixeed, UOMId, ALTQuantity,discount2);

                ServiceResult<ProductResponse> objResult = await PostAsync<ServiceResult<ProductResponse>>("web/dataset/call_kw/sale.order.line/onchange", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // The recomputed line is returned as the server sent it, with an empty
                        // Message.
                        objModel = new ServiceResult<ProductResponse> { Status = StatusType.Success, Result = objResult.Result, Message = string.Empty };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objModel = new ServiceResult<ProductResponse> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<ProductResponse> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objModel;
        }

        /// <summary>
        /// Recomputes a line with multiple discounts. A non-zero edtUnitPrice restores the caller's
        /// priceunit over the server's value.
        /// </summary>
        public async Task<ServiceResult<ProductResponse>> MultiDiscountProduct(int productID, int pricelistId, double productQty, double productUnitPrice, double produtDiscount, double productDiscountFixeed, double ALTQuantity, int UOMId, string MultiDiscount, double priceunit,double edtUnitPrice)
        {
            ServiceResult<ProductResponse> objModel = null;

            try
            {
                // priceunit is sent as given. There is no addedUnitPrice override as in
                // UpdateProduct.
                string strData = new QuotationDetailRequest().UpdateMultiDiscountPayload(productID, pricelistId, productQty, productUnitPrice, produtDiscount, productDiscountFixeed, UOMId, ALTQuantity, MultiDiscount, priceunit);

                ServiceResult<ProductResponse> objResult = await PostAsync<ServiceResult<ProductResponse>>("web/dataset/call_kw/sale.order.line/onchange", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        objModel = new ServiceResult<ProductResponse> { Status = StatusType.Success, Result = objResult.Result, Message = string.Empty };

                        if (edtUnitPrice != 0)
                        {
                            // With edtUnitPrice non-zero and priceunit 10, the reply's PriceUnit
                            // is set to 10 whatever the server computed. With edtUnitPrice 0, the
                            // server's value stays.
                            objModel.Result.value.PriceUnit = priceunit;
                        }
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objModel = new ServiceResult<ProductResponse> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<ProductResponse> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objModel;
        }

        #endregion

        #region DashBoard
        /// <summary>
        /// Gets the quotation group by stages.
        /// </summary>
        /// <returns>The quotation group by stages.</returns>
        /// <param name="groupByType">Group by type.</param>
        /// <param name="_lstquotationFilters">Lstquotation filters.</param>
        public async Task<ServiceResult<List<QuotationGroupByStagesModel>>> GetQuotationGroupByStages(GroupByType groupByType,List<QuotationFilterType> _lstquotationFilters)
        {
            ServiceResult<List<QuotationGroupByStagesModel>> objOpportunityModel = null;

            try
            {
                // groupByType is sent by its enum member name, so renaming a member changes the
                // text sent to the server.
                string strData = new QuotationRequest().QuotationGroupByStagesPayload(groupByType.ToString(), _lstquotationFilters);
                ServiceResult<List<QuotationGroupByStagesModel>> objResult = await PostAsync<ServiceResult<List<QuotationGroupByStagesModel>>>("web/dataset/call_kw/crm.lead/read_group", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // On success, the reply's own Message is passed through instead of the
                        // no-record text the other lists use.
                        objOpportunityModel = new ServiceResult<List<QuotationGroupByStagesModel>> { Status = StatusType.Success, Result = objResult.Result, Message = objResult.Message };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objOpportunityModel = new ServiceResult<List<QuotationGroupByStagesModel>> { Status = StatusType.Failed, Message = strMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<List<QuotationGroupByStagesModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objOpportunityModel;
        }
        #endregion

        #region Brochure Extra Attributes

        /// <summary>
        /// Gets the attributes by identifier.
        /// </summary>
        /// <returns>The attributes by identifier.</returns>
        /// <param name="AttributesID">Attributes identifier.</param>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetAttributesByID(List<int> AttributesID)
        {
            ServiceResult<List<BaseTitleModel>> objModel = null;

            try
            {
                // The ids are turned into one read request for the attribute values.
                string strData = new QuotationDetailRequest().AttributesIDPayload(AttributesID);

                // read returns full records, so each reply item is an OrderLineAttribute and no
                // [id, name] parsing is needed.
                ServiceResult<List<OrderLineAttribute>> objResult = await PostAsync<ServiceResult<List<OrderLineAttribute>>>("web/dataset/call_kw/product.attribute.value/read", strData);

                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        var list = new List<BaseTitleModel>();

                        // Uses the display name of each attribute value as its title.
                        foreach (OrderLineAttribute element in objResult.Result)
                        {
                            list.Add(new BaseTitleModel { Id = element.Id, Title = element.Displayname });
                        }
                        // An empty reply gives Success with the no-record message and an empty
                        // list.
                        objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Success, Result = list, Message = objResult.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty };
                    }
                    else
                    {
                        var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = strMessage };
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

        #region Branch Changes

        /// <summary>
        /// Lists branches for the given ids from res.branch name_search. The result is not cached.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetBranch(List<int> Branch_id)
        {
            ServiceResult<List<BaseTitleModel>> objTaskModel = null;

            try
            {
                // The branch id list is forwarded as given to the payload builder.
                string strData = new QuotationRequest().BranchRequestPayload(Branch_id);
                ServiceResult<List<object>> objResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/res.branch/name_search", strData);
                // Same [id, name] row parsing and null-Result handling as GetWareHouse.
                if (objResult != null && objResult.Result != null)
                {
                    var list = new List<BaseTitleModel>();

                    foreach (object element in objResult.Result)
                    {
                        var tempData = JArray.Parse(element.ToString());
                        if (tempData?.Count > 0)
                        {
                            var lstmodel = new BaseTitleModel()
                            {
                                Id = Convert.ToInt32(tempData[0].ToString()),
                                Title = tempData[1].ToString()

                            };
                            list.Add(lstmodel);
                        }
                    }
                    // As in GetWareHouse, no no-record message is set for an empty list.
                    objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Success, Result = list };
                }
                else
                {
                    // When the reply exists but has no Result and no Error, Message ends up null.
                    var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                    objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = strMessage };

                }

            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<BaseTitleModel>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTaskModel;
        }

        /// <summary>
        /// Runs the sale.order onchange for one branch and returns the server's BranchResponse.
        /// </summary>
        public async Task<ServiceResult<BranchResponse>> GetBranchOnchange(int BranchId)
        {
            ServiceResult<BranchResponse> objTaskModel = null;

            try
            {
                // Only the branch id is sent. The reply's onchange values are read into
                // BranchResponse.
                string strData = new QuotationRequest().OnchangeBranchRequestPayload(BranchId);
                ServiceResult<BranchResponse> objResult = await PostAsync<ServiceResult<BranchResponse>>("web/dataset/call_kw/sale.order/onchange",strData);
                // A null Result is treated as failure, even when no error was sent.
                if (objResult != null && objResult.Result != null)
                {
                    objTaskModel = new ServiceResult<BranchResponse> { Status = StatusType.Success, Result = objResult.Result };
                }
                else
                {
                    // When Result is null and no Error was sent, the message expression yields
                    // null, so the result is Failed with no text.
                    var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                    objTaskModel = new ServiceResult<BranchResponse> { Status = StatusType.Failed, Message = strMessage };
                }

            }
            catch(Exception ex)
            {
                objTaskModel = new ServiceResult<BranchResponse> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objTaskModel;
        }

        /// <summary>
        /// Uses the same onchange route as GetBranchOnchange, with a payload that takes no branch
        /// id.
        /// </summary>
        public async Task<ServiceResult<BranchResponse>> GetBranchIDsListOnchange()
        {
            ServiceResult<BranchResponse> objTaskModel = null;

            try
            {
                string strData = new QuotationRequest().OnchangeBranchIDsListRequestPayload();
                ServiceResult<BranchResponse> objResult = await PostAsync<ServiceResult<BranchResponse>>("web/dataset/call_kw/sale.order/onchange", strData);
                // As in GetBranchOnchange, a reply without a Result is treated as failure even
                // when no Error was sent.
                if (objResult != null && objResult.Result != null)
                {
                    objTaskModel = new ServiceResult<BranchResponse> { Status = StatusType.Success, Result = objResult.Result };
                }
                else
                {
                    var strMessage = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                    objTaskModel = new ServiceResult<BranchResponse> { Status = StatusType.Failed, Message = strMessage };
                }

            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<BranchResponse> { Status = StatusType.Failed, Message = ex?.Message };
            }
            return objTaskModel;
        }

        #endregion
        #endregion
    }
}
