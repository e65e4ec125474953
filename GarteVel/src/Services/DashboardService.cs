/*
 * Fetches the dashboard tile list from the server, keeps only the records that match entries in
 * DashboardConfig.DashboardModels, and rebuilds the local DashboardModel cache from them.
 * GetDashboard is a plain alias of GetMenuDashboard, which does the request, the matching, the
 * IsLeaveModule flag and the cache write in one pass. GetInvoiceType is a separate call that
 * reduces the server's answer to a bool and reports false on any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Models.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Plugin.LatestVersion;
using Plugin.Settings;

namespace GarteVel.Services
{
    public class DashboardService : BaseService
    {

        public async Task<ServiceResult<List<DashboardModel>>> GetDashboard()
        {
            return await GetMenuDashboard();
        }

        public async Task<bool> GetInvoiceType()
        {
            bool result = false;

            try
            {
                var invoice = new DashboardRequest();
                var payload = invoice.InvoiceTypeRequest();
                // The reply is read as ServiceResult<bool>. A null response and a thrown exception
                // both end as false, so callers cannot tell a failed call from a false answer.
                var objLogin = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw", payload);
                if (objLogin != null)
                {
                    result = objLogin.Result;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                ex.LogException();
            }

            return result;
        }

        public async Task<ServiceResult<List<DashboardModel>>> GetMenuDashboard()
        {
            // This stays null when the response or its Result is null, so callers must handle a
            // null return as well as Success and Failed.
            ServiceResult<List<DashboardModel>> objDashboardModel = null;
            try
            {
                var dashboardPayload = new DashboardRequest();
                var payloadjson = dashboardPayload.DashboardMenuRequestPayload();

                var objResult = await PostAsync<ServiceResult<ProjectResponse<DashboardModel>>>(APIKeys.SearchRead, payloadjson);

                if (objResult != null && objResult.Result != null)
                {
                    List<DashboardModel> modelList = new List<DashboardModel>();
                    List<DashboardModel> dashboardModels = DashboardConfig.DashboardModels;
                    foreach (var item in objResult.Result.Records)
                    {
                        // Each server record is matched to a config entry by APIName, ignoring
                        // case. The tile takes Name, Seq and ModuleName from the config and only
                        // Count from the server. Records with no config entry are dropped, and
                        // among duplicate config entries the first wins. A null name on either
                        // side throws, which ends in the Failed result.
                        DashboardModel dashboardModel = dashboardModels.Where(p => p.APIName.ToLower().Equals(item.Name.ToLower()))
                                                .Select(p => new DashboardModel
                                                {
                                                    Name = p.Name,
                                                    Seq = p.Seq,
                                                    Count = item.Count,
                                                    ModuleName = p.ModuleName
                                                }).FirstOrDefault();

                        if (dashboardModel != null)
                        {
                            modelList.Add(dashboardModel);

                            // The flag is only ever set to true here, so a load without a Leaves
                            // tile leaves an earlier true in place.
                            if (dashboardModel.Name.ToLower() == "Leaves".ToLower())
                            {
                                Settings.IsLeaveModule = true;   
                            }
                        }
                    }

                    objDashboardModel = new ServiceResult<List<DashboardModel>>
                    {
                        Status = StatusType.Success,

                        Result = modelList
                    };

                    // The cached tiles are always replaced, under the database lock, so a load
                    // running side by side (the dashboard's own and InitializationAPI's) never
                    // reads or inserts into a half-replaced table. The insert depends on the server
                    // record count, not on modelList, so it can run with an empty list when no
                    // records matched the config.
                    lock (DataBase.SyncObject)
                    {
                        DataManager<DashboardModel>.Instance.DeleteAll();
                        if (objResult.Result.Records.Count > 0)
                        {
                            DataManager<DashboardModel>.Instance.InsertAll(modelList);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Anything thrown, including from the cache writes, becomes Failed with the
                // exception message and no Result.
                objDashboardModel = new ServiceResult<List<DashboardModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objDashboardModel;
        }
    }
}
