/*
 * Fetches invoice records and grouped stage totals for one journal from the server's dataset
 * endpoints and wraps them in ServiceResult. Each method builds its payload with
 * InvoicePurchaseRequest, posts it, and then chooses among three outcomes. With no Error in the
 * response it returns Success with the data. With an Error it returns Failed with the first error
 * argument, or else the error message. If anything throws, it returns Failed with the exception
 * message. A null response leaves the result null. The methods share no state and can be called in
 * any order.
 */
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Models.Response;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarteVel.Services
{
    public class InvoicePurchaseService : BaseService
    {


        /// <summary>
        /// Passes 0 as the second payload argument and no filter list, unlike FilterInvoice, which
        /// sends the caller's filters.
        /// </summary>
        public async Task<ServiceResult<List<InvoicePurchaseModel>>> GetInvoices(int journal_id)
        {
            ServiceResult<List<InvoicePurchaseModel>> objModel = null;
            try
            {
                string payload = new InvoicePurchaseRequest().invoiceSalesRequestPayload(journal_id, 0);
                // The reply is read as ProjectResponse<InvoicePurchaseModel>, and its Records list
                // becomes the returned Result.
                var objResponse = await PostAsync<ServiceResult<ProjectResponse<InvoicePurchaseModel>>>("web/dataset/search_read", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        objModel = new ServiceResult<List<InvoicePurchaseModel>>()
                        {
                            Status = StatusType.Success,
                            Result = objResponse.Result.Records
                        };
                    }
                    else
                    {
                        // Takes the most specific error text: with a two-entry Arguments list only
                        // the first entry is used, while an empty list falls back to
                        // Error.Message. A null Data makes the comparison with 0 false, so Message
                        // is used then too.
                        var arg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objModel = new ServiceResult<List<InvoicePurchaseModel>>()
                        {
                            Status = StatusType.Failed,
                            Message = arg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // Network, serialization or payload errors all end here with Status Failed and no
                // Result.
                objModel = new ServiceResult<List<InvoicePurchaseModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objModel;
        }
        /// <summary>
        /// Same flow and outcomes as GetInvoices, but SearchPayload builds the payload from the
        /// selected filter types together with the journal id.
        /// </summary>
        public async Task<ServiceResult<List<InvoicePurchaseModel>>> FilterInvoice(List<InvoiceFilterType> filterTypes, int _journal_id)
        {
            ServiceResult<List<InvoicePurchaseModel>> objModel = null;
            try
            {
                string payload = new InvoicePurchaseRequest().SearchPayload(filterTypes, _journal_id);
                var objResponse = await PostAsync<ServiceResult<ProjectResponse<InvoicePurchaseModel>>>("web/dataset/search_read", payload);
                if (objResponse != null)
                {
                    if (objResponse.Error == null)
                    {
                        objModel = new ServiceResult<List<InvoicePurchaseModel>>()
                        {
                            Status = StatusType.Success,
                            Result = objResponse.Result.Records
                        };
                    }
                    else
                    {
                        // Uses the same choice of error text as GetInvoices, so both report server
                        // errors the same way.
                        var arg = objResponse.Error?.Data?.Arguments.Count > 0 ? objResponse.Error?.Data?.Arguments[0] : objResponse.Error?.Message;
                        objModel = new ServiceResult<List<InvoicePurchaseModel>>()
                        {
                            Status = StatusType.Failed,
                            Message = arg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<InvoicePurchaseModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objModel;
        }

        /// <summary>
        /// The grouping is sent as the enum member's name from groupByType.ToString(), together
        /// with journal_id and the currently selected filters.
        /// </summary>
        public async Task<ServiceResult<List<InvoicePurchaseGroupByStagesModel>>> GetInvoicePurchaseGroupByStages(GroupByType groupByType, int journal_id, List<InvoiceFilterType> _lstSelectedFilterItems)
        {
            ServiceResult<List<InvoicePurchaseGroupByStagesModel>> objOpportunityModel = null;
            try
            {
                string payload = new InvoicePurchaseRequest().InvoicePurchaseGroupByStagesPayload(groupByType.ToString(), journal_id, _lstSelectedFilterItems);
                // Posts to the crm.lead read_group call. Its Result is already a list of group
                // models, so on success it is passed through unchanged, along with the server's
                // Message.
                var objOpportuniyResponse = await PostAsync<ServiceResult<List<InvoicePurchaseGroupByStagesModel>>>("web/dataset/call_kw/crm.lead/read_group", payload);
                if (objOpportuniyResponse != null)
                {
                    if (objOpportuniyResponse.Error == null)
                    {
                        objOpportunityModel = new ServiceResult<List<InvoicePurchaseGroupByStagesModel>>()
                        {
                            Status = StatusType.Success,
                            Result = objOpportuniyResponse.Result,
                            Message = objOpportuniyResponse.Message
                        };
                    }

                    else
                    {
                        // Same error text rule as the two list methods: the first argument when
                        // any exist, otherwise the error message.
                        var arg = objOpportuniyResponse.Error?.Data?.Arguments.Count > 0 ? objOpportuniyResponse.Error?.Data?.Arguments[0] : objOpportuniyResponse.Error?.Message;
                        objOpportunityModel = new ServiceResult<List<InvoicePurchaseGroupByStagesModel>>()
                        {
                            Status = StatusType.Failed,
                            Message = arg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown while reading the response, is turned into a
                // Failed result carrying its message.
                objOpportunityModel = new ServiceResult<List<InvoicePurchaseGroupByStagesModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            // Null only when the post itself returned null.
            return objOpportunityModel;
        }
    }
}
