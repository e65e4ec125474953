/*
 * Wraps four partner-ledger server calls and turns each server reply into a ServiceResult with a
 * Success or Failed status. The first three build a payload with PartnerLedgerRequest, post it
 * through the inherited PostAsync and share one pattern. A reply without Error is passed on as
 * Success, a reply with Error becomes Failed with a message, a thrown exception becomes Failed
 * with its message, and a null reply makes the method return null. The print method instead builds
 * its own HttpClient, fetches a CSRF token through GetAsync, posts a form to the report download
 * route and can save the returned bytes to disk. No state is kept between calls, so they can be
 * made in any order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using Newtonsoft.Json.Linq;

namespace GarteVel.Services
{
    public class PartnerLedgerService : BaseService
    {
        /// <summary>
        /// Asks the server for the default field values of the partner ledger report form and
        /// returns them unchanged in Result.
        /// </summary>
        public async Task<ServiceResult<PartnerLedgerDefaults>> GetDefaultPartnerLedger()
        {
            ServiceResult<PartnerLedgerDefaults> objPartnerLedgerModel = null;
            try
            {
                var partnerLedgerRequest = new PartnerLedgerRequest();
                var partnerLedgerPayload = partnerLedgerRequest.DefaultPartnerLedgerPayload();
                var serviceResult = await PostAsync<ServiceResult<PartnerLedgerDefaults>>("web/dataset/call_kw/account.report.partner.ledger/default_get", partnerLedgerPayload);

                // A null reply matches neither branch, so the method falls through and returns
                // null rather than a Failed result; callers must check for null.
                if (serviceResult != null)
                {
                    if (serviceResult.Error == null)
                    {
                        objPartnerLedgerModel = new ServiceResult<PartnerLedgerDefaults>
                        {
                            Status = StatusType.Success,
                            Result = serviceResult.Result,
                        };
                        return objPartnerLedgerModel;
                    }
                    else
                    {
                        // Prefers the first entry of Error.Data.Arguments over Error.Message. If
                        // Data is null, the ?. chain yields null, null > 0 is false, and Message
                        // is used. If Data exists but Arguments is null, the Count access throws
                        // and the catch below reports that exception's message instead.
                        var errorMessage = serviceResult.Error?.Data?.Arguments.Count > 0 ? serviceResult.Error?.Data?.Arguments[0] : serviceResult.Error?.Message;
                        objPartnerLedgerModel = new ServiceResult<PartnerLedgerDefaults>
                        {
                            Status = StatusType.Failed,
                            Message = errorMessage
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objPartnerLedgerModel = new ServiceResult<PartnerLedgerDefaults>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objPartnerLedgerModel;
        }

        /// <summary>
        /// Runs a name search over journals and returns the matches as untyped objects, since their
        /// shape is not mapped to a model here.
        /// </summary>
        public async Task<ServiceResult<List<object>>> GetGetjournalsPartnerLedger()
        {
            ServiceResult<List<object>> objPartnerLedgerModel = null;
            try
            {
                var partnerLedgerRequest = new PartnerLedgerRequest();
                var partnerLedgerPayload = partnerLedgerRequest.journalsPartnerLedgerPayload();
                var serviceResult = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/account.journal/name_search", partnerLedgerPayload);

                if (serviceResult != null)
                {
                    if (serviceResult.Error == null)
                    {
                        objPartnerLedgerModel = new ServiceResult<List<object>>
                        {
                            Status = StatusType.Success,
                            Result = serviceResult.Result,
                        };
                        return objPartnerLedgerModel;
                    }
                    else
                    {
                        var errorMessage = serviceResult.Error?.Data?.Arguments.Count > 0 ? serviceResult.Error?.Data?.Arguments[0] : serviceResult.Error?.Message;
                        objPartnerLedgerModel = new ServiceResult<List<object>>
                        {
                            Status = StatusType.Failed,
                            Message = errorMessage
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objPartnerLedgerModel = new ServiceResult<List<object>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objPartnerLedgerModel;
        }

        /// <summary>
        /// Sends a create call for the record built from request and returns the id the server
        /// assigns; any id, including zero, is reported as Success as long as the reply has no
        /// Error.
        /// </summary>
        public async Task<ServiceResult<int>> CreatePartnerLedger(PartnerLedgerRequest.CreatePartnerLedgerRequest request)
        {
            ServiceResult<int> objPartnerLedgerModel = null;
            try
            {
                var createPartnerLedgerRequest = new PartnerLedgerRequest();
                var createPartnerLedgerPayload = createPartnerLedgerRequest.CreatePartnerLedgerRequestPayload(request);
                var serviceResult = await PostAsync<ServiceResult<int>>("web/dataset/call_kw/res.partner/create", createPartnerLedgerPayload);

                if (serviceResult != null)
                {
                    if (serviceResult.Error == null)
                    {
                        objPartnerLedgerModel = new ServiceResult<int>
                        {
                            Status = StatusType.Success,
                            Result = serviceResult.Result,
                        };
                        return objPartnerLedgerModel;
                    }
                    else
                    {
                        var errorMessage = serviceResult.Error?.Data?.Arguments.Count > 0 ? serviceResult.Error?.Data?.Arguments[0] : serviceResult.Error?.Message;
                        objPartnerLedgerModel = new ServiceResult<int>
                        {
                            Status = StatusType.Failed,
                            Message = errorMessage
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objPartnerLedgerModel = new ServiceResult<int>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objPartnerLedgerModel;
        }

        /// <summary>
        /// Downloads the partner ledger report and reports success through Result rather than
        /// through Status. The report is chosen by Option and Context; partnerledgerID is not read
        /// in this body.
        /// </summary>
        public async Task<ServiceResult<bool>> PrintpartnerledgerID(int partnerledgerID,string filepath,string Option, string Context )
        {
            ServiceResult<bool> objPrint = null;
            try
            {
                // A new client is created on each call with the configured base address, so the
                // session header added below belongs to this client only.
                var _httpClient = new HttpClient
                {
                    BaseAddress = new Uri(Configuration.APIBaseUrl),
                };
                var _httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, "report/download");
                // The stored session id is sent as a header so the download runs under the
                // signed-in session.
                _httpClient.DefaultRequestHeaders.Add("X-Openerp-Session-Id", Settings.SeesionId);

                JArray _arguments = new JArray();
                // Option and Context are placed in the path verbatim: with Option "abc" and
                // Context "xyz" this entry becomes
                // /report/pdf/account.report_partnerledger?options=abc&context=xyz, so any
                // encoding they need must already be applied by the caller.
                _arguments.Add("/report/pdf/account.report_partnerledger?options="+ Option +"&context="+ Context + "");
                _arguments.Add("qweb-pdf");

                // The CSRF token must be fetched before the form is built, because it is sent as a
                // field alongside the serialized report arguments.
                string csrf_token = await GetAsync("web/csrf");
                var _data = new List<KeyValuePair<string, string>>();
                _data.Add(new KeyValuePair<string, string>("csrf_token", csrf_token));
                _data.Add(new KeyValuePair<string, string>("data", _arguments.Serialize()));
                _data.Add(new KeyValuePair<string, string>("token", "1578387280492"));

                _httpRequestMessage.Content = new FormUrlEncodedContent(_data);

                // ConfigureAwait(false) lets the rest of the method resume on any thread; nothing
                // after it touches UI state.
                var _httpResponseMessage = await _httpClient.SendAsync(_httpRequestMessage).ConfigureAwait(false);
                if (_httpResponseMessage.IsSuccessStatusCode)
                {
                    byte[] response = await _httpResponseMessage.Content.ReadAsByteArrayAsync();
                    // An empty path skips the write but still reports Success with Result true, so
                    // a caller can use this call only to check that the report downloads.
                    if (!filepath.IsEmpty())
                    {
                        File.WriteAllBytes(filepath, response);
                    }
                    objPrint = new ServiceResult<bool>
                    {
                        Status = StatusType.Success,
                        Result = true
                    };
                    return objPrint;
                }
                else
                {
                    // A non-success HTTP status still returns Status Success, with Result false,
                    // so callers must read Result to tell a failed download from a good one.
                    objPrint = new ServiceResult<bool>
                    {
                        Status = StatusType.Success,
                        Result = false
                    };
                }

            }
            catch (Exception ex)
            {
                // Within this file, only this method logs its exception before turning it into a
                // Failed result.
                ex.LogException();
                objPrint = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objPrint;
        }
    }
}
