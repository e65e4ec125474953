/*
 * Reads and writes timesheet entries on a JSON-RPC dataset endpoint for the
 * "account.analytic.line" model, using PostAsync from BaseService, and mirrors successful results
 * into the local DataManager<TimesheetModel> store. Each method gets its payload from
 * TimesheetRequest, posts it, and maps the reply into a ServiceResult marked Success or Failed.
 * Create and update then re-read the single entry through GetTimesheetById, so the local copy
 * holds the values the server stored, and delete also removes the row locally. Exceptions inside
 * each method become a Failed result carrying the exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Models.Response;
using Newtonsoft.Json.Linq;

namespace GarteVel.Services
{
    public class TimesheetService : BaseService
    {
        public async Task<ServiceResult<List<TimesheetModel>>> GetTimesheets()
        {
            ServiceResult<List<TimesheetModel>> objTimesheets = null;
            try
            {
                // The serialized request only supplies the params object, so it is wrapped here in
                // a JSON-RPC 2.0 "call" envelope; the other methods receive a complete payload
                // string from TimesheetRequest.
                JObject provider = new JObject
                {
                    { "jsonrpc", "2.0" },
                    { "method", "call" },
                    { "params", JObject.Parse(new TimesheetRequest().Serialize()) }
                };
                var result = await PostAsync<ServiceResult<ProjectResponse<TimesheetModel>>>("web/dataset/search_read", provider.ToString());
                // When PostAsync returns null, no branch assigns the result, so the method returns
                // null rather than a Failed result; callers have to handle that case.
                if (result != null)
                {
                    if (result.Error is null)
                    {
                        // The not-found message is set only when Records exists and has zero
                        // items; a null Records list makes the pattern test false, so Message
                        // stays empty.
                        objTimesheets = new ServiceResult<List<TimesheetModel>>
                        {
                            Status = StatusType.Success,
                            Result = result.Result.Records,
                            Message = result.Result?.Records?.Count is 0 ? LocalizationResources.noRecordFound : string.Empty
                        };
                        // The local table is cleared before inserting, so the cache becomes
                        // exactly the list the server sent: entries missing from the reply
                        // disappear, and an empty reply leaves the cache empty.
                        DataManager<TimesheetModel>.Instance.DeleteAll();
                        if (objTimesheets?.Result?.Count > 0) DataManager<TimesheetModel>.Instance.InsertAll(objTimesheets.Result);
                    }
                    else
                    {
                        // The first entry of Error.Data.Arguments is preferred as the user-facing
                        // text; only when that list is empty does the generic Error.Message get
                        // used. The other methods pick their error text the same way.
                        var errorMessage = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        objTimesheets = new ServiceResult<List<TimesheetModel>>
                        {
                            Status = StatusType.Failed,
                            Message = errorMessage
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from building the payload, posting, or updating the local store
                // ends up here, so the method does not throw to its caller.
                objTimesheets = new ServiceResult<List<TimesheetModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objTimesheets;
        }

        public async Task<ServiceResult<TimesheetModel>> GetTimesheetById(int timesheetId)
        {
            ServiceResult<TimesheetModel> objTimesheetModel = null;
            try
            {
                TimesheetRequest timesheetRequest = new TimesheetRequest();
                string reqstParam = timesheetRequest.TimesheetRequestPayload(timesheetId);
                // Formats to "web/dataset/call_kw/account.analytic.line/read", the model's read
                // method.
                string apiUrl = string.Format("web/dataset/call_kw/{0}/read", "account.analytic.line");
                var result = await PostAsync<ServiceResult<List<TimesheetModel>>>(apiUrl, reqstParam);
                if (result != null)
                {
                    if (result.Error is null)
                    {
                        // The read call replies with a list; only its first element is kept, and
                        // that is null when the list is empty.
                        objTimesheetModel = new ServiceResult<TimesheetModel>
                        {
                            Status = StatusType.Success,
                            Result = result.Result.FirstOrDefault()
                        };
                        // The local row is removed first and reinserted only when the server
                        // returned a record, so an id the server no longer has is dropped from the
                        // cache.
                        DataManager<TimesheetModel>.Instance.Delete(timesheetId);
                        if (objTimesheetModel.Result != null) DataManager<TimesheetModel>.Instance.InsertOrReplace(objTimesheetModel.Result);
                    }
                    else
                    {
                        var errorMessage = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        objTimesheetModel = new ServiceResult<TimesheetModel>
                        {
                            Status = StatusType.Failed,
                            Message = errorMessage
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objTimesheetModel = new ServiceResult<TimesheetModel>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objTimesheetModel;
        }

        public async Task<ServiceResult<bool>> CreateTimesheet(CreateTimesheetRequest createTimesheet, int loginUserId)
        {
            ServiceResult<bool> objTimesheetModel = null;
            try
            {
                TimesheetRequest timesheetRequest = new TimesheetRequest();
                var reqstParam = timesheetRequest.CreateTimesheetRequestPayload(createTimesheet, loginUserId);
                // The create call replies with the id of the new record as an integer.
                var result = await PostAsync<ServiceResult<int>>("web/dataset/call_kw/account.analytic.line/create", reqstParam);
                if (result != null)
                {
                    if (result.Error is null)
                    {
                        // A positive id counts as a successful create; zero or a negative value is
                        // treated as failure.
                        if (result.Result > 0)
                        {
                            // Re-reads the new entry to put it into the local store. Its returned
                            // ServiceResult is discarded, and GetTimesheetById catches its own
                            // exceptions, so a failed refresh does not make this create fail.
                            await GetTimesheetById(result.Result);
                            objTimesheetModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Success,
                                Result = true,
                            };
                        }
                        else
                        {
                            // This failure has no Message, unlike the server-error and exception
                            // branches.
                            objTimesheetModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Failed,
                                Result = false
                            };
                        }
                    }
                    else
                    {
                        var errorMessage = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        objTimesheetModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = errorMessage
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objTimesheetModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objTimesheetModel;
        }

        /// <summary>
        /// Writes the changed fields to the entry with id timesheetId. Result carries the server's
        /// boolean reply.
        /// </summary>
        public async Task<ServiceResult<bool>> UpdateTimesheet(int timesheetId, CreateTimesheetRequest createTimesheet)
        {
            ServiceResult<bool> objTimesheetModel = null;
            try
            {
                TimesheetRequest timesheetRequest = new TimesheetRequest();
                var reqstParam = timesheetRequest.UpdateTimesheetRequestPayload(timesheetId, createTimesheet);
                // The write call replies with a boolean that lands in result.Result.
                var result = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/account.analytic.line/write", reqstParam);
                if (result != null)
                {
                    if (result.Error is null)
                    {
                        // The entry is re-read after any error-free reply, even when the server's
                        // boolean is false. Status is still Success in that case, so callers have
                        // to check Result to see whether the write took effect.
                        await GetTimesheetById(timesheetId);
                        objTimesheetModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Success,
                            Result = result.Result
                        };
                    }
                    else
                    {
                        var errorMessage = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        objTimesheetModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = errorMessage
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objTimesheetModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objTimesheetModel;
        }

        public async Task<ServiceResult<bool>> DeleteTimesheet(int refId)
        {
            ServiceResult<bool> objDeleted = null;
            try
            {
                TimesheetRequest timesheetRequest = new TimesheetRequest();
                var reqstParam = timesheetRequest.DeleteRequestPayload(refId);
                // The unlink call deletes the record identified by refId on the server.
                var result = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/account.analytic.line/unlink", reqstParam);
                if (result != null)
                {
                    if (result.Error is null)
                    {
                        // The deserialized reply is returned as it is, so Status and Message here
                        // are whatever the server response carried rather than values set by this
                        // method.
                        objDeleted = result;
                        // The local row is removed only after the server reported no error, so a
                        // failed unlink leaves the cached entry in place.
                        DataManager<TimesheetModel>.Instance.DeleteById(refId);
                    }
                    else
                    {
                        var errorMessage = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        objDeleted = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = errorMessage
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objDeleted = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objDeleted;
        }
    }
}
