/*
 * Fetches sale invoices from a JSON server in three ways: a plain list for one journal, a filtered
 * list, and grouped results. Each method builds its payload with a fresh InvoiceSaleRequest and
 * posts it through the inherited PostAsync. It then wraps the reply in a ServiceResult: Success
 * with data, or Failed with a message. Callers therefore check Status instead of catching
 * exceptions. The one case not wrapped is a null reply from PostAsync, for which the method
 * returns null. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Models.Response;

namespace GarteVel.Services
{
    public class InvoiceSaleService : BaseService
    {
        /// <summary>
        /// Lists the invoices the server returns for the given journal id. The payload builder gets
        /// journal_id and a second argument passed as 0.
        /// </summary>
        public async Task<ServiceResult<List<InvoiceSaleModel>>> GetInvoices(int journal_id)
        {
            // Stays null when PostAsync yields null, so callers must null-check the awaited result
            // before reading Status.
            ServiceResult<List<InvoiceSaleModel>> objModel = null;
            try
            {
                InvoiceSaleRequest obj = new InvoiceSaleRequest();

                string payload = obj.invoiceSalesRequestPayload(journal_id, 0);

                // The search_read reply is read as a ProjectResponse wrapper, and only its Records
                // list is handed on to the caller.
                var _objModel = await PostAsync<ServiceResult<ProjectResponse<InvoiceSaleModel>>>("web/dataset/search_read", payload);

                if (_objModel != null)
                {
                    if (_objModel.Error == null)
                    {
                        objModel = new ServiceResult<List<InvoiceSaleModel>>()
                        {
                            Status = StatusType.Success,
                            Result = _objModel.Result.Records
                        };
                    }
                    else
                    {

                        // Prefers the first server error argument over the general message. For
                        // example, Arguments ["Access denied"] gives "Access denied", while an
                        // empty list or null Data falls back to Error.Message.
                        string csErrMsg = ((_objModel.Error?.Data?.Arguments.Count > 0) ? _objModel.Error?.Data?.Arguments[0] : _objModel.Error?.Message);

                        objModel = new ServiceResult<List<InvoiceSaleModel>>()
                        {
                            Status = StatusType.Failed,
                            Message = csErrMsg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception thrown here becomes a Failed result carrying its text. That covers
                // payload building, the post, and reading Result.Records when Result is missing.
                objModel = new ServiceResult<List<InvoiceSaleModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }

        /// <summary>
        /// Follows the same flow as GetInvoices, but the payload carries the chosen filter types
        /// for the journal, so the filtering is done by the server.
        /// </summary>
        public async Task<ServiceResult<List<InvoiceSaleModel>>> FilterInvoice(List<InvoiceFilterType> filterTypes, int _journal_id)
        {
            ServiceResult<List<InvoiceSaleModel>> objModel = null;
            try
            {
                InvoiceSaleRequest obj = new InvoiceSaleRequest();

                string payload = obj.SearchPayload(filterTypes, _journal_id);

                var _objModel = await PostAsync<ServiceResult<ProjectResponse<InvoiceSaleModel>>>("web/dataset/search_read", payload);

                // "is object" is the same non-null test written as != null in the other methods.
                if (_objModel is object)
                {
                    if (_objModel.Error is null)
                    {
                        objModel = new ServiceResult<List<InvoiceSaleModel>>()
                        {
                            Status = StatusType.Success,
                            Result = _objModel.Result.Records
                        };
                    }
                    else
                    {

                        // Picks the error text by the same rule as GetInvoices: the first argument
                        // if there is one, else Error.Message.
                        string csErrMsg = ((_objModel.Error?.Data?.Arguments.Count > 0) ? _objModel.Error?.Data?.Arguments[0] : _objModel.Error?.Message);

                        objModel = new ServiceResult<List<InvoiceSaleModel>>()
                        {
                            Status = StatusType.Failed,
                            Message = csErrMsg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<InvoiceSaleModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }




        /// <summary>
        /// Asks the server to group invoices. The name of the GroupByType member, from ToString,
        /// goes into the payload together with the journal id and the selected filters.
        /// </summary>
        public async Task<ServiceResult<List<InvoiceSaleGroupByStagesModel>>> GetInvoiceSaleGroupByStages(GroupByType groupByType, int journal_id, List<InvoiceFilterType> _lstSelectedFilterItems)
        {
            ServiceResult<List<InvoiceSaleGroupByStagesModel>> objOpportunityModel = null;
            try
            {
                InvoiceSaleRequest obj = new InvoiceSaleRequest();
                string payload = obj.InvoiceSaleGroupByStagesPayload(groupByType.ToString(), journal_id, _lstSelectedFilterItems);

                // Posts to the read_group route under crm.lead. The reply's Result is taken
                // directly as the group list, with no Records wrapper.
                var _objOpportunityModel = await PostAsync<ServiceResult<List<InvoiceSaleGroupByStagesModel>>>("web/dataset/call_kw/crm.lead/read_group", payload);

                if (_objOpportunityModel != null)
                {
                    if (_objOpportunityModel.Error == null)
                    {
                        // Unlike the two list methods, this one also carries the server's Message
                        // over on success.
                        objOpportunityModel = new ServiceResult<List<InvoiceSaleGroupByStagesModel>>()
                        {
                            Status = StatusType.Success,
                            Result = _objOpportunityModel.Result,
                            Message = _objOpportunityModel.Message
                        };
                    }
                    else
                    {

                        string csErrMsg = ((_objOpportunityModel.Error?.Data?.Arguments.Count > 0) ? _objOpportunityModel.Error?.Data?.Arguments[0] : _objOpportunityModel.Error?.Message);

                        objOpportunityModel = new ServiceResult<List<InvoiceSaleGroupByStagesModel>>()
                        {
                            Status = StatusType.Failed,
                            Message = csErrMsg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objOpportunityModel = new ServiceResult<List<InvoiceSaleGroupByStagesModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            // Null when PostAsync returned null, as in the other two methods.
            return objOpportunityModel;
        }
    }
}
