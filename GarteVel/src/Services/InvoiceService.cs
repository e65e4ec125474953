using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Models.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarteVel.Services
{
    /// <summary>
    /// Groups the invoice endpoints and the invoice-scoped message, follower, payment, journal and
    /// credit note calls. It holds no fields of its own, so each method builds its request objects
    /// afresh and shares nothing between calls except what PostAsync and GetAsync keep. The message
    /// and follower methods delegate to MessageService and FollowerService with the invoice module
    /// type.
    /// </summary>
    public class InvoiceService : BaseService
    {
        #region Invoices

        /// <summary>
        /// Searches invoices through search_read and, on success, replaces the local DataManager
        /// copy of InvoiceModel with the records returned. Both arguments go only to the
        /// InvoiceRequest constructor, so any narrowing of the search by partner or activity
        /// happens in that request type. The call returns null when PostAsync returns null, Failed
        /// on a server error or exception, and Success with the record list otherwise.
        /// </summary>
        public async Task<ServiceResult<List<InvoiceModel>>> GetInvoices(int partnerId = 0, bool isFromActivity = false)
        {
            ServiceResult<List<InvoiceModel>> objTaskListModel = null;
            try
            {
                var objRequest = new InvoiceRequest(partnerId, isFromActivity);
                // Builds a JSON-RPC 2.0 envelope with method "call" and the request as params. The
                // request is serialized and then parsed back so that it can be nested as a JObject
                // in params instead of as an escaped string.
                JObject job = new JObject
                {
                    { "jsonrpc", "2.0" },
                    { "method", "call" },
                    { "params", JObject.Parse(JsonExtension.Serialize(objRequest)) }
                };
                // search_read wraps its rows in a ProjectResponse, and the invoices are read from
                // its Records list.
                var response = await this.PostAsync<ServiceResult<ProjectResponse<InvoiceModel>>>("web/dataset/search_read", job.ToString());

                if (response != null)
                {
                    if (response.Error == null)
                    {
                        // If the server sends no Error but also no Result, reading Records throws,
                        // and the catch below turns that into Failed.
                        objTaskListModel = new ServiceResult<List<InvoiceModel>>
                        {
                            Status = StatusType.Success,
                            Result = response.Result.Records
                        };
                        // The cache is cleared before inserting so that it mirrors exactly the
                        // latest search. A successful search with no records therefore leaves the
                        // cache empty. This runs only on the success branch, so a failed or thrown
                        // call leaves the previous cache untouched.
                        DataManager<InvoiceModel>.Instance.DeleteAll();
                        // A null Result makes the lifted comparison false, so the insert is
                        // skipped without an exception.
                        if (objTaskListModel?.Result?.Count > 0)
                        {
                            DataManager<InvoiceModel>.Instance.InsertAll(objTaskListModel.Result);
                        }
                    }
                    else
                    {
                        // Prefers the first entry of the error's data arguments and falls back to
                        // the error's message when that list has no entries. The same rule is used
                        // by every method below that maps a server Error.
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objTaskListModel = new ServiceResult<List<InvoiceModel>>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches every exception from building the payload, posting, deserializing or
                // touching the cache, and reports it as Failed with the exception's message.
                objTaskListModel = new ServiceResult<List<InvoiceModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            // Stays null when PostAsync returned null, because neither branch above ran.
            return objTaskListModel;
        }

        /// <summary>
        /// Reads one invoice through account.invoice/read. CreateInvoice, UpdateInvoice and both
        /// follower-changing methods use it to reread an invoice after changing it.
        /// </summary>
        public async Task<ServiceResult<InvoiceModel>> GetInvoiceById(int invoiceId)
        {
            ServiceResult<InvoiceModel> objInvoiceModel = null;
            try
            {
                var objRequest = new InvoiceDetailRequest();
                // The payload is built by InvoiceDetailRequest, not by InvoiceRequest like the
                // other single-record calls.
                var request = objRequest.InvoiceRequestPayload(invoiceId);
                // read answers with a list even for one id, so the reply is deserialized as a
                // list.
                var response = await this.PostAsync<ServiceResult<List<InvoiceModel>>>("web/dataset/call_kw/account.invoice/read", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        // FirstOrDefault yields null for an empty list, so an unknown id can still
                        // give Success with a null Result; the follower methods check Result for
                        // null before using it.
                        objInvoiceModel = new ServiceResult<InvoiceModel>
                        {
                            Status = StatusType.Success,
                            Result = response.Result.FirstOrDefault()
                        };
                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objInvoiceModel = new ServiceResult<InvoiceModel>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objInvoiceModel = new ServiceResult<InvoiceModel>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objInvoiceModel;
        }

        /// <summary>
        /// Creates an invoice from the header, lines, account and default product, then rereads the
        /// new record by its id. It reports Success with true only when the server returns a
        /// positive id.
        /// </summary>
        public async Task<ServiceResult<bool>> CreateInvoice(CreateInvoiceRequest createInvoice, List<InvoiceLineModel> invoiceLines, int accountId, ProductDefault product)
        {
            ServiceResult<bool> objInvoiceModel = null;
            try
            {
                // The qualified name resolves to the same InvoiceRequest type that other methods
                // name without qualification; every method except GetInvoices passes (0, false)
                // here.
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.CreateInvoiceRequest(createInvoice, invoiceLines, accountId, product);
                // create answers with the id of the new record.
                var response = await this.PostAsync<ServiceResult<int>>("web/dataset/call_kw/account.invoice/create", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        // An id of 0 or less is treated as a failure and gives Failed with false
                        // and no Message.
                        if (response.Result > 0)
                        {
                            // The reread is awaited before the result is built, but its outcome
                            // does not change what this method returns: a failed reread still
                            // gives Success with true.
                            await this.GetInvoiceById(response.Result);
                            objInvoiceModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Success,
                                Result = true,
                            };
                        }
                        else
                        {
                            objInvoiceModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Failed,
                                Result = false,
                            };
                        }
                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objInvoiceModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objInvoiceModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objInvoiceModel;
        }

        /// <summary>
        /// Writes changes to an existing invoice through account.invoice/write and then rereads it.
        /// </summary>
        public async Task<ServiceResult<bool>> UpdateInvoice(int invoiceId, CreateInvoiceRequest createInvoice, List<InvoiceLineModel> invoiceLines, int accountId, ProductDefault product)
        {
            ServiceResult<bool> objInvoiceModel = null;
            try
            {
                var objRequest = new InvoiceRequest(0, false);
                var request = objRequest.UpdateInvoiceRequest(createInvoice, invoiceId, invoiceLines, accountId, product);
                // write answers with a bool, which is passed on as the Result.
                var response = await this.PostAsync<ServiceResult<bool>>("web/dataset/call_kw/account.invoice/write", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        // The reread runs whenever the server sent no Error, whatever the bool
                        // value, so a Success status can carry a false Result that callers must
                        // check.
                        await this.GetInvoiceById(invoiceId);
                        objInvoiceModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Success,
                            Result = response.Result,
                        };
                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objInvoiceModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objInvoiceModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objInvoiceModel;
        }

        #endregion
        #region Message

        /// <summary>
        /// Fetches the invoice's messages for the given message ids through MessageService. Unlike
        /// the send and upload methods, it passes no module type.
        /// </summary>
        public async Task<ServiceResult<List<InvoiceMessageModel>>> GetInvoiceMessageByMessageIds(int invoiceId, int[] messageIds)
        {
            // The awaited return keeps the service alive until its task completes; returning the
            // task without awaiting it would dispose the service while the call was still running.
            using (var messageService = new MessageService<InvoiceMessageModel>())
            {
                return await messageService.GetMessageByMessageIds(invoiceId, messageIds);
            }
        }

        /// <summary>
        /// Posts a message with an optional list of attachment ids under the invoice module type
        /// and returns the created message.
        /// </summary>
        public async Task<ServiceResult<InvoiceMessageModel>> InvoiceSendMessage(int invoiceId, string body, int[] attachmentIds = null)
        {
            using (var messageService = new MessageService<InvoiceMessageModel>())
            {
                return await messageService.SendMessage(ModuleTypes.Invoice, invoiceId, body, attachmentIds);
            }
        }

        /// <summary>
        /// The id is sent under the invoice module type. On success the result carries the
        /// uploaded attachment's id.
        /// </summary>
        public async Task<ServiceResult<int>> UploadAttachment(int invoiceId, string filename, string base64)
        {
            // The generic argument is int to match the ServiceResult<int> returned by the upload.
            using (var messageService = new MessageService<int>())
            {
                return await messageService.UploadAttachment(ModuleTypes.Invoice, invoiceId, filename, base64);
            }
        }

        #endregion

        #region Followers

        /// <summary>
        /// Loads the follower records for the given follower ids of an invoice through
        /// FollowerService.
        /// </summary>
        public async Task<ServiceResult<List<InvoiceFollowerModel>>> GetInvoiceFollowers(int invoiceId, int[] messageFollowerIds)
        {
            using (var followerService = new FollowerService<InvoiceFollowerModel>())
            {
                return await followerService.GetFollowers(ModuleTypes.Invoice, invoiceId, messageFollowerIds);
            }
        }
        /// <summary>
        /// Removes one user from an invoice's followers, then rereads the invoice and reloads its
        /// followers. The deletion result is what gets returned.
        /// </summary>
        public async Task<ServiceResult<bool>> InvoiceDeleteFollower(int invoiceId, int userId)
        {
            using (var followerService = new FollowerService<InvoiceFollowerModel>())
            {
                // The refresh below runs whatever status the deletion returned, unlike
                // InvoiceCreateFollower, which refreshes only on success.
                ServiceResult<bool> objInvoiceRemoved =
                    await followerService.DeleteFollower(ModuleTypes.Invoice, invoiceId, userId);
                // GetInvoiceById never returns null from a thrown exception, but it can return
                // null when PostAsync does, and then the refresh is skipped.
                ServiceResult<InvoiceModel> objResponse = await GetInvoiceById(invoiceId);
                if (objResponse?.Status == StatusType.Success && objResponse.Result != null)
                {
                    // The follower list fetched here is not used by this method; only the deletion
                    // outcome is returned.
                    await GetInvoiceFollowers(invoiceId, objResponse.Result.MessageFollowerIds.ToArray());
                }

                return objInvoiceRemoved;
            }
        }

        /// <summary>
        /// Adds the given users as followers of an invoice. On Success it rereads the invoice and
        /// reloads its followers, and it returns the result of the add.
        /// </summary>
        public async Task<ServiceResult<bool>> InvoiceCreateFollower(int invoiceId, int[] userIds)
        {

            using (var followerService = new FollowerService<InvoiceFollowerModel>())
            {
                ServiceResult<bool> objInvoiceAdded = await followerService.CreateFollower(ModuleTypes.Invoice, invoiceId, userIds);
                // A failed or null add skips the reread, so no further server calls are made.
                if (objInvoiceAdded?.Status == StatusType.Success)
                {
                    ServiceResult<InvoiceModel> objResponse = await GetInvoiceById(invoiceId);
                    if (objResponse?.Status == StatusType.Success && objResponse.Result != null)
                    {
                        // Uses the follower ids taken from the freshly read invoice so that the
                        // reload includes the users just added.
                        await GetInvoiceFollowers(invoiceId, objResponse.Result.MessageFollowerIds.ToArray());
                    }

                }

                return objInvoiceAdded;
            }

        }

        #endregion

        #region Get Customer Name
        /// <summary>
        /// Asks res.partner/name_get for the display name of the given partner and returns only its
        /// first line. A reply that does not match the expected nested shape still gives Success,
        /// with an empty string.
        /// </summary>
        public async Task<ServiceResult<string>> GetInvoiceCustomer(int PartnerShippingId)
        {
            ServiceResult<string> objTaskModel = null;
            try
            {
                var objRequest = new InvoiceRequest(0, false);
                var request = objRequest.InvoiceCustomerPayload(PartnerShippingId);
                // The reply is taken as a plain Object so that its nested arrays can be parsed by
                // hand below.
                var response = await this.PostAsync<ServiceResult<Object>>("web/dataset/call_kw/res.partner/name_get", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        // Stays empty unless the reply holds a first entry with at least two
                        // elements.
                        string strResponse = string.Empty;
                        JArray containerResponse = JArray.Parse(response.Result.ToString());
                        if (containerResponse?.Count > 0)
                        {
                            // name_get answers with a list of pairs; only the first pair is read,
                            // and any later ones are ignored.
                            JArray containerSubResponse = JArray.Parse(containerResponse[0].ToString());
                            if (containerSubResponse?.Count > 0)
                            {
                                // The pair must have a second element, the name, beyond the first;
                                // a one-element pair leaves the result empty.
                                if (containerSubResponse?.Count > 1)
                                {
                                    strResponse += containerSubResponse[1].ToString();
                                    // Truncates at the first newline. For example, "Main
                                    // Office\nLine 2" becomes "Main Office", while a name with no
                                    // newline is kept whole.
                                    int lineEnd = strResponse.IndexOf('\n');
                                    if (lineEnd >= 0)
                                        strResponse = strResponse.Substring(0, lineEnd);
                                }
                            }
                        }

                        objTaskModel = new ServiceResult<string>
                        {
                            Status = StatusType.Success,
                            Result = strResponse
                        };


                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objTaskModel = new ServiceResult<string>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<string>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objTaskModel;
        }
        #endregion


        #region Invoice Orderlines
        /// <summary>
        /// Reads the given invoice line ids through account.invoice.line/read.
        /// </summary>
        public async Task<ServiceResult<List<InvoiceLineModel>>> GetInvoiceOrderline(List<int> invoiceline)
        {
            ServiceResult<List<InvoiceLineModel>> objTaskModel = null;
            try
            {
                var objRequest = new InvoiceRequest(0, false);
                var request = objRequest.InvoiceLinePayload(invoiceline);
                var response = await this.PostAsync<ServiceResult<List<InvoiceLineModel>>>("web/dataset/call_kw/account.invoice.line/read", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        // An empty list still counts as Success but carries the localized
                        // no-record message. A null Result makes the comparison false, so the
                        // message is then empty.
                        objTaskModel = new ServiceResult<List<InvoiceLineModel>>
                        {
                            Status = StatusType.Success,
                            Result = response.Result,
                            Message = response.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty
                        };

                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objTaskModel = new ServiceResult<List<InvoiceLineModel>>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objTaskModel = new ServiceResult<List<InvoiceLineModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objTaskModel;
        }
        #endregion


        #region Update Product
        /// <summary>
        /// Sends a product id to the invoice line onchange call and returns the Product held in the
        /// reply's value.
        /// </summary>
        public async Task<ServiceResult<Product>> UpdateProduct(int productID)
        {
            ServiceResult<Product> objModel = null;
            try
            {
                var objRequest = new InvoiceRequest(0, false);
                var request = objRequest.UpdateProductPayload(productID);
                var response = await this.PostAsync<ServiceResult<ProductResponse>>("web/dataset/call_kw/account.invoice.line/onchange", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        // A reply without a Result throws here on value, and the catch reports
                        // Failed.
                        objModel = new ServiceResult<Product>
                        {
                            Status = StatusType.Success,
                            Result = response.Result.value,
                            Message = string.Empty
                        };

                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<Product>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<Product>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion



        #region Account ID
        /// <summary>
        /// Asks the invoice onchange call for the account id that goes with a customer.
        /// </summary>
        public async Task<ServiceResult<int>> GetAccountID(int customerID)
        {
            ServiceResult<int> objModel = null;
            try
            {
                var objRequest = new InvoiceRequest(0, false);
                var request = objRequest.GetAccountIdPayload(customerID);
                var response = await this.PostAsync<ServiceResult<AccountResponse>>("web/dataset/call_kw/account.invoice/onchange", request);
                if (response != null)
                {
                    // Success requires no Error, a Result and a value. A reply with no Error but a
                    // missing Result or value falls to the else branch, where the message rule
                    // yields null, so the Failed result carries no Message.
                    if (response.Error == null && response.Result != null && response.Result.value != null)
                    {
                        objModel = new ServiceResult<int>
                        {
                            Status = StatusType.Success,
                            Result = response.Result.value.AccountId,
                            Message = string.Empty
                        };
                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<int>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<int>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion


        #region Default Product
        /// <summary>
        /// Fetches a default invoice line in two calls: first a journal lookup, then
        /// account.invoice.line/default_get for the first journal id found.
        /// </summary>
        public async Task<ServiceResult<ProductDefault>> GetDefaultProduct()
        {
            ServiceResult<ProductDefault> objModel = null;
            try
            {
                var request = new InvoiceRequest(0, false);
                // The bare call_kw endpoint names no model or method, so JournalGetPayload decides
                // which call runs; the reply is read as a list of ints.
                var jounalResponse = await this.PostAsync<ServiceResult<List<int>>>("web/dataset/call_kw", request.JournalGetPayload());
                // An error reply leaves Result null, which makes the count test false, so a
                // journal error ends up as the generic localized failure and not as the server's
                // message.
                if (jounalResponse != null && jounalResponse.Result?.Count > 0)
                {
                    // Only the first journal id is used; for example, a reply of [5, 9] requests
                    // defaults for journal 5.
                    var payloadProduct = request.ProductDefaultGetPayload(jounalResponse.Result[0]);
                    var response = await this.PostAsync<ServiceResult<ProductDefault>>("web/dataset/call_kw/account.invoice.line/default_get", payloadProduct);

                    // If the second post returns null, objModel stays null and the method returns
                    // null even though the journal step succeeded.
                    if (response != null)
                    {
                        if (response.Error == null)
                        {
                            objModel = new ServiceResult<ProductDefault>
                            {
                                Status = StatusType.Success,
                                Result = response.Result,
                                Message = string.Empty
                            };

                        }
                        else
                        {
                            string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                            objModel = new ServiceResult<ProductDefault>
                            {
                                Status = StatusType.Failed,
                                Message = msg
                            };
                        }

                    }

                }
                else
                {
                    // Reached when the journal call returned null or no ids.
                    objModel = new ServiceResult<ProductDefault>
                    {
                        Status = StatusType.Failed,
                        Message = LocalizationResources.SomethingWentWrong
                    };
                }


            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<ProductDefault>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion

        #region Register Payment
        /// <summary>
        /// Registers a payment in two steps: it creates an account.payment record, then presses
        /// that payment's button through RegisterPaymentCallButtonApi. It returns Success with true
        /// only when both steps succeed.
        /// </summary>
        public async Task<ServiceResult<bool>> RegisterPaymentApi(RegisterPaymentRequest registerPayment)
        {
            ServiceResult<bool> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.RegisterPaymentPayload(registerPayment);
                // create answers with the new payment's id, which the second step needs.
                var response = await this.PostAsync<ServiceResult<int>>("web/dataset/call_kw/account.payment/create", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        // The button call must come after the create, because it needs the id that
                        // the create returns. This method does not undo the created payment if the
                        // button call fails.
                        var okk = await RegisterPaymentCallButtonApi(response.Result);
                        // A failed button call passes its own message up unchanged.
                        if (okk.Status == StatusType.Success)
                        {
                            objModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Success,
                                Result = true,
                                Message = string.Empty
                            };
                        }
                        else
                        {
                            string msg = okk.Message;
                            objModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Failed,
                                Message = msg
                            };
                        }

                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        /// <summary>
        /// Presses the button of the payment with the given id through call_button. The server's
        /// bool answer is not read: any reply without an Error gives Success with true.
        /// </summary>
        public async Task<ServiceResult<bool>> RegisterPaymentCallButtonApi(int PaymentID)
        {
            ServiceResult<bool> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.RegisterPaymentCallButtonPayload(PaymentID);
                var response = await this.PostAsync<ServiceResult<bool>>("web/dataset/call_button", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        objModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Success,
                            Result = true,
                            Message = string.Empty
                        };

                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion

        #region Credit Notes 
        /// <summary>
        /// Creates an account.invoice.refund wizard for the invoice from the credit note fields,
        /// then presses its button through OnChangeCreditNote with the wizard id and invoice id.
        /// </summary>
        public async Task<ServiceResult<bool>> AddCreditNotes(CreateCreditNotes creditNotes, int invoiceId)
        {
            ServiceResult<bool> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.AddCreditNotesPayload(creditNotes, invoiceId);
                // create answers with the wizard record's id, which the button step needs.
                var response = await this.PostAsync<ServiceResult<int>>("web/dataset/call_kw/account.invoice.refund/create", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        // A refusal of the apply step is reported with the server's message.
                        var okk = await this.OnChangeCreditNote(response.Result, invoiceId);
                        // Result mirrors the status as a bool, and the message uses the same
                        // first-argument-or-message rule as the server errors elsewhere.
                        objModel = new ServiceResult<bool>
                        {
                            Status = okk?.Error == null ? StatusType.Success : StatusType.Failed,
                            Result = okk?.Error == null,
                            Message = okk?.Error?.Data?.Arguments.Count > 0 ? okk.Error.Data.Arguments[0] : okk?.Error?.Message
                        };
                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }

        /// <summary>
        /// Presses the credit note wizard's button for the given wizard id and invoice and returns
        /// the server's answer; exceptions are only logged and give null.
        /// </summary>
        public async Task<ServiceResult<bool>> OnChangeCreditNote(int id, int invoiceID)
        {
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.AddCreditNotesOnChangesPayload(id, invoiceID);
                return await this.PostAsync<ServiceResult<bool>>("web/dataset/call_button", request);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return null;
        }
        #endregion

        #region Validate Invoice
        /// <summary>
        /// Presses the validate button of an invoice through call_button. As with the other button
        /// methods, only the presence of an Error decides the outcome; the returned bool is not
        /// read.
        /// </summary>
        public async Task<ServiceResult<bool>> ValidateInvoiceApi(int invoiceId)
        {
            ServiceResult<bool> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.ValidateInvoicePayload(invoiceId);
                // The same generic call_button endpoint serves validate, cancel, reset to draft,
                // payment and credit note; only the payload decides which button is pressed.
                var response = await this.PostAsync<ServiceResult<bool>>("web/dataset/call_button", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        objModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Success,
                            Result = true,
                            Message = string.Empty
                        };

                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion

        #region Cancel Invoice
        /// <summary>
        /// Presses the cancel button of an invoice; the payload comes from CalcenInvoicePayload.
        /// Any reply without an Error gives Success with true.
        /// </summary>
        public async Task<ServiceResult<bool>> CancelInvoiceApi(int invoiceId)
        {
            ServiceResult<bool> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.CalcenInvoicePayload(invoiceId);
                var response = await this.PostAsync<ServiceResult<bool>>("web/dataset/call_button", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        objModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Success,
                            Result = true,
                            Message = string.Empty
                        };

                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion

        #region Reset to Draft
        /// <summary>
        /// Presses the reset-to-draft button of an invoice. Any reply without an Error gives
        /// Success with true.
        /// </summary>
        public async Task<ServiceResult<bool>> ResetToDraftApi(int invoiceId)
        {
            ServiceResult<bool> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.ResetToDraftPayload(invoiceId);
                var response = await this.PostAsync<ServiceResult<bool>>("web/dataset/call_button", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        objModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Success,
                            Result = true,
                            Message = string.Empty
                        };

                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion

        #region Print Invoice
        /// <summary>
        /// Downloads the PDF report for an invoice and, when filepath is not empty, writes it
        /// there. A non-success HTTP status gives Success with a false Result, so callers must
        /// check Result and not just Status; only exceptions give Failed.
        /// </summary>
        public async Task<ServiceResult<bool>> PrintInvoice(int invoiceID, string filepath)
        {
            ServiceResult<bool> objModel = null;
            try
            {
                // A separate HttpClient is used because this request is sent as a URL-encoded form
                // and its reply is read as raw bytes, not through PostAsync.
                var _httpClient = new HttpClient
                {
                    BaseAddress = new Uri(Configuration.APIBaseUrl)
                };
                var request = new HttpRequestMessage(HttpMethod.Post, "report/download");
                // The session id from Settings travels in this header so that the download runs in
                // the signed-in session.
                _httpClient.DefaultRequestHeaders.Add("X-Openerp-Session-Id", Settings.SeesionId);

                // The form's data field is a JSON array of two strings: the report path with the
                // invoice id appended, and the report type.
                JArray data = new JArray();
                data.Add($"/report/pdf/odoo_base_so_report_custom.nvoice_customized/{invoiceID}");
                data.Add("qweb-pdf");

                // The CSRF token is fetched from web/csrf before the form is built, because it
                // must be sent as the form's first field.
                var csrf_token = await GetAsync("web/csrf");
                List<KeyValuePair<string, string>> body = new List<KeyValuePair<string, string>>();
                body.Add(new KeyValuePair<string, string>("csrf_token", csrf_token));
                body.Add(new KeyValuePair<string, string>("data", JsonExtension.Serialize(data)));
                // This token value is sent exactly as written; the code sets nothing else for it.
                body.Add(new KeyValuePair<string, string>("token", "1557230230789"));

                request.Content = new FormUrlEncodedContent(body);

                // With ConfigureAwait(false), the rest of this method, including the file write,
                // may continue on a thread-pool thread and not on the caller's context.
                var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    byte[] file = await response.Content.ReadAsByteArrayAsync();
                    // File.WriteAllBytes creates the file or overwrites an existing one. With an
                    // empty path, the bytes are read and then dropped, and the result is still
                    // Success with true.
                    if (!filepath.IsEmpty())
                        File.WriteAllBytes(filepath, file);
                    objModel = new ServiceResult<bool>
                    {
                        Status = StatusType.Success,
                        Result = true,
                    };

                }
                else
                {
                    objModel = new ServiceResult<bool>
                    {
                        Status = StatusType.Success,
                        Result = false,
                    };
                }
            }
            catch (Exception ex)
            {
                // Unlike most methods here, this catch also logs the exception before returning
                // Failed.
                ex.LogException();
                objModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion

        #region Journal
        /// <summary>
        /// Looks up journals through account.journal/name_search and turns each [id, name] pair
        /// into a BaseTitleModel. The isZeroAmount flag only shapes the payload built by
        /// GetJournalPayload.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetJournal(bool isZeroAmount = false)
        {
            ServiceResult<List<BaseTitleModel>> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.GetJournalPayload(isZeroAmount);
                // name_search answers with a list of pairs, so each item is read as a generic
                // object and unpacked below.
                var response = await this.PostAsync<ServiceResult<List<Object>>>("web/dataset/call_kw/account.journal/name_search", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        List<BaseTitleModel> container = new List<BaseTitleModel>();
                        foreach (var item in response.Result)
                        {
                            // Each item becomes a JArray. For example, [3, "Bank"] gives Id 3 and
                            // Title "Bank", and an item with only an id gives an empty Title. A
                            // first element that is not an integer string makes Convert throw, and
                            // the catch reports Failed.
                            JArray list = JArray.FromObject(item);
                            container.Add(new BaseTitleModel()
                            {
                                Id = Convert.ToInt32(list[0].ToString()),
                                Title = list?.Count > 1 ? list[1].ToString() : string.Empty,
                            });
                        }
                        objModel = new ServiceResult<List<BaseTitleModel>>
                        {
                            Status = StatusType.Success,
                            Result = container,
                            Message = string.Empty
                        };

                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<List<BaseTitleModel>>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<BaseTitleModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion
        #region Payment Method
        /// <summary>
        /// Reads the payment methods for one journal through account.payment.method/search_read.
        /// </summary>
        public async Task<ServiceResult<List<PaymentMethodModel>>> GetPaymentMethod(int journalid)
        {
            ServiceResult<List<PaymentMethodModel>> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.GetPaymentMethodPayload(journalid);
                var response = await this.PostAsync<ServiceResult<List<PaymentMethodModel>>>("web/dataset/call_kw/account.payment.method/search_read", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        objModel = new ServiceResult<List<PaymentMethodModel>>
                        {
                            Status = StatusType.Success,
                            Result = response.Result,
                            Message = string.Empty
                        };

                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<List<PaymentMethodModel>>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<PaymentMethodModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion

        #region Payment Method Values
        /// <summary>
        /// Uses the same search_read endpoint as GetPaymentMethod, but with a list of journal ids,
        /// its own payload and the PaymentMethodValues model.
        /// </summary>
        public async Task<ServiceResult<List<PaymentMethodValues>>> GetPaymentMethodValues(List<int> journalid)
        {
            ServiceResult<List<PaymentMethodValues>> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.GetPaymentMethodValuesPayload(journalid);
                var response = await this.PostAsync<ServiceResult<List<PaymentMethodValues>>>("web/dataset/call_kw/account.payment.method/search_read", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        objModel = new ServiceResult<List<PaymentMethodValues>>
                        {
                            Status = StatusType.Success,
                            Result = response.Result,
                            Message = string.Empty
                        };

                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<List<PaymentMethodValues>>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<PaymentMethodValues>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion
        #region Payment Token
        /// <summary>
        /// Finds payment tokens for a partner. It first resolves related partner ids through
        /// GetPartnerIds, then runs payment.token/name_search over them and maps each [id, name]
        /// pair to a BaseTitleModel.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetPaymentToken(int partnerId)
        {
            ServiceResult<List<BaseTitleModel>> objModel = null;
            try
            {
                var objPartnerIds = await this.GetPartnerIds(partnerId);
                // If the partner lookup returns null, fails or finds no ids, no token search is
                // made and the method returns null, not a Failed result.
                if (objPartnerIds != null && objPartnerIds.Result != null && objPartnerIds.Result.Count > 0)
                {
                    var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                    // Only the id of each PaymentPartnerIds record is sent to the token search.
                    var request = objRequest.GetPaymentTokenPayload(objPartnerIds.Result.Select(x => x.id).ToList());
                    var response = await this.PostAsync<ServiceResult<List<Object>>>("web/dataset/call_kw/payment.token/name_search", request);
                    if (response != null)
                    {
                        if (response.Error == null)
                        {
                            List<BaseTitleModel> container = new List<BaseTitleModel>();
                            foreach (var item in response.Result)
                            {
                                JArray list = JArray.FromObject(item);
                                container.Add(new BaseTitleModel()
                                {
                                    Id = Convert.ToInt32(list[0].ToString()),
                                    Title = list?.Count > 1 ? list[1].ToString() : string.Empty,
                                });
                            }
                            objModel = new ServiceResult<List<BaseTitleModel>>
                            {
                                Status = StatusType.Success,
                                Result = container,
                                Message = string.Empty
                            };

                        }
                        else
                        {
                            string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                            objModel = new ServiceResult<List<BaseTitleModel>>
                            {
                                Status = StatusType.Failed,
                                Message = msg
                            };
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<BaseTitleModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion
        #region Payment Partner
        /// <summary>
        /// Resolves the partner ids used by GetPaymentToken.
        /// </summary>
        public async Task<ServiceResult<List<PaymentPartnerIds>>> GetPartnerIds(int partnerId)
        {
            ServiceResult<List<PaymentPartnerIds>> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.GetPartnerIdsPayload(partnerId);
                // The bare call_kw endpoint names no model or method, so GetPartnerIdsPayload
                // decides which call runs.
                var response = await this.PostAsync<ServiceResult<List<PaymentPartnerIds>>>("web/dataset/call_kw", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        objModel = new ServiceResult<List<PaymentPartnerIds>>
                        {
                            Status = StatusType.Success,
                            Result = response.Result,
                            Message = string.Empty
                        };

                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<List<PaymentPartnerIds>>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<PaymentPartnerIds>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion
        #region Account
        /// <summary>
        /// Lists accounts through account.account/name_search, mapping each [id, name] pair to a
        /// BaseTitleModel just as GetJournal does.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetAccount()
        {
            ServiceResult<List<BaseTitleModel>> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.GetAccountPayload();
                var response = await this.PostAsync<ServiceResult<List<Object>>>("web/dataset/call_kw/account.account/name_search", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        List<BaseTitleModel> container = new List<BaseTitleModel>();
                        foreach (var item in response.Result)
                        {
                            JArray list = JArray.FromObject(item);
                            container.Add(new BaseTitleModel()
                            {
                                Id = Convert.ToInt32(list[0].ToString()),
                                Title = list?.Count > 1 ? list[1].ToString() : string.Empty,
                            });
                        }
                        objModel = new ServiceResult<List<BaseTitleModel>>
                        {
                            Status = StatusType.Success,
                            Result = container,
                            Message = string.Empty
                        };

                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<List<BaseTitleModel>>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<BaseTitleModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion


        #region GetDefaultRegister
        /// <summary>
        /// Asks account.payment/default_get for the payment defaults of an invoice. The reply uses
        /// RegisterPaymentRequest, the same type that PaymentOnchange and RegisterPaymentApi
        /// accept.
        /// </summary>
        public async Task<ServiceResult<RegisterPaymentRequest>> GetDefaultRegister(int invoiceID)
        {
            ServiceResult<RegisterPaymentRequest> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.GetRegisterDefault(invoiceID);
                var response = await this.PostAsync<ServiceResult<RegisterPaymentRequest>>("web/dataset/call_kw/account.payment/default_get", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        objModel = new ServiceResult<RegisterPaymentRequest>
                        {
                            Status = StatusType.Success,
                            Result = response.Result,
                            Message = string.Empty
                        };
                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<RegisterPaymentRequest>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<RegisterPaymentRequest>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion

        #region Filter Invoice
        /// <summary>
        /// Runs the invoice search with the chosen filter types. Unlike GetInvoices, it does not
        /// touch the DataManager cache, and it posts the payload from SearchPayload exactly as
        /// returned.
        /// </summary>
        public async Task<ServiceResult<List<InvoiceModel>>> FilterInvoice(List<InvoiceFilterType> filterTypes, bool isFromActivity, int partnerId)
        {
            ServiceResult<List<InvoiceModel>> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.SearchPayload(filterTypes, isFromActivity, partnerId);
                var response = await this.PostAsync<ServiceResult<ProjectResponse<InvoiceModel>>>("web/dataset/search_read", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        objModel = new ServiceResult<List<InvoiceModel>>
                        {
                            Status = StatusType.Success,
                            Result = response.Result.Records
                        };
                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<List<InvoiceModel>>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<InvoiceModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion


        #region Payment Due Date
        /// <summary>
        /// Asks the invoice onchange call for the default payment due date values for a partner.
        /// </summary>
        public async Task<ServiceResult<PaymentDueDateResponceModel>> GetDefaultPaymentDueDate(int PartnerId)
        {
            ServiceResult<PaymentDueDateResponceModel> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.GetPaymentDueDatePayload(PartnerId);

                var response = await this.PostAsync<ServiceResult<PaymentDueDateResponceModel>>("web/dataset/call_kw/account.invoice/onchange", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        objModel = new ServiceResult<PaymentDueDateResponceModel>
                        {
                            Status = StatusType.Success,
                            Result = response.Result,
                            Message = string.Empty
                        };
                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<PaymentDueDateResponceModel>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<PaymentDueDateResponceModel>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion

        #region GetDefaultreason

        /// <summary>
        /// Asks account.invoice.refund/default_get for the default credit note reason of an
        /// invoice; this is the same wizard model that AddCreditNotes creates.
        /// </summary>
        public async Task<ServiceResult<DefaultReasonModel>> GetDefaultReason(int invoiceId)
        {
            ServiceResult<DefaultReasonModel> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.GetDefaultreason(invoiceId);
                var response = await this.PostAsync<ServiceResult<DefaultReasonModel>>("web/dataset/call_kw/account.invoice.refund/default_get", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        objModel = new ServiceResult<DefaultReasonModel>
                        {
                            Status = StatusType.Success,
                            Result = response.Result,
                            Message = string.Empty
                        };
                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<DefaultReasonModel>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<DefaultReasonModel>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion


        #region Payment on Change
        /// <summary>
        /// Sends the current payment form values and the invoice id to account.payment/onchange and
        /// returns the values the server recomputes.
        /// </summary>
        public async Task<ServiceResult<RegisterPaymentOnchangeDefaultModel>> PaymentOnchange(int invoiceID, RegisterPaymentRequest Register)
        {
            ServiceResult<RegisterPaymentOnchangeDefaultModel> objModel = null;
            try
            {
                var objRequest = new GarteVel.Models.Request.InvoiceRequest(0, false);
                var request = objRequest.GetRegisterOnChange(invoiceID, Register);
                var response = await this.PostAsync<ServiceResult<RegisterPaymentOnchangeDefaultModel>>("web/dataset/call_kw/account.payment/onchange", request);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        objModel = new ServiceResult<RegisterPaymentOnchangeDefaultModel>
                        {
                            Status = StatusType.Success,
                            Result = response.Result,
                            Message = string.Empty
                        };
                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objModel = new ServiceResult<RegisterPaymentOnchangeDefaultModel>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<RegisterPaymentOnchangeDefaultModel>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }
        #endregion

        #region Get Invoice Sub Types
        /// <summary>
        /// Reads the invoice sub-type options through search_read. The request is wrapped in a
        /// JSON-RPC envelope just as GetInvoices does.
        /// </summary>
        public async Task<ServiceResult<InvoiceOpctionModel>> GetInvoicesSubType()
        {
            ServiceResult<InvoiceOpctionModel> objInvoiceModel = null;
            try
            {
                var objRequest = new InvoiceOpctionRequest();
                JObject job = new JObject
                {
                    { "jsonrpc", "2.0" },
                    { "method", "call" },
                    { "params", JObject.Parse(JsonExtension.Serialize(objRequest)) }
                };
                // Unlike GetInvoices, the reply is deserialized straight into InvoiceOpctionModel,
                // and nothing is cached.
                var response = await this.PostAsync<ServiceResult<InvoiceOpctionModel>>("web/dataset/search_read", job.ToString());
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        objInvoiceModel = new ServiceResult<InvoiceOpctionModel>
                        {
                            Status = StatusType.Success,
                            Result = response.Result
                        };
                    }
                    else
                    {
                        string msg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objInvoiceModel = new ServiceResult<InvoiceOpctionModel>
                        {
                            Status = StatusType.Failed,
                            Message = msg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objInvoiceModel = new ServiceResult<InvoiceOpctionModel>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objInvoiceModel;
        }

        #endregion
    }
}
