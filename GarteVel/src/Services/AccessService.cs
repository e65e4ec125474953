/*
 * Fetches the access records from the web API with an empty JSON object as the body and mirrors
 * them into the local store. The HTTP call goes through BaseService.PostAsync, which yields null
 * on any HTTP, session or parsing failure. Only a non-null reply replaces the stored AccessModel
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using Newtonsoft.Json.Linq;
namespace GarteVel.Services
{
    /// <summary>
    /// Access Service
    /// </summary>
    public class AccessService : BaseService
    {
        /// <summary>
        /// Get All Access
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<List<AccessModel>>> GetAllAccess()
        {
            ServiceResult<List<AccessModel>> objAccessModel = null;
            try
            {
                //Define JSON Request for web api
                var objRequest = new JObject();

                //Define API URL
                var url = @"web/model_access";

                //Get Response Content
                var objServiceResult = await PostAsync<ServiceResult<List<AccessModel>>>(url, objRequest.ToString());
                // A null reply leaves the stored rows untouched, and the method then returns null
                // rather than a Failed result.
                if (objServiceResult != null)
                {
                    // Status is set to Success whatever status the reply itself carried; only its
                    // Result list is kept.
                    objAccessModel = new ServiceResult<List<AccessModel>>
                    {
                        Status = StatusType.Success,
                        Result = objServiceResult.Result
                    };
                    // The table is emptied before inserting, so a reply whose list is empty or
                    // null clears all stored access rows.
                    DataManager<AccessModel>.Instance.DeleteAll();
                    if (objAccessModel?.Result?.Count > 0)
                    {
                        DataManager<AccessModel>.Instance.InsertAll(objAccessModel.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only exceptions raised here, such as from the data store, reach this catch;
                // errors inside PostAsync are already logged there and come back as null.
                objAccessModel = new ServiceResult<List<AccessModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objAccessModel;
        }
    }
}
