/*
 * Downloads the category list from the search_read endpoint, using a payload built by
 * CategoryRequest, and replaces the locally stored CategoryModel rows with it. A failure inside
 * PostAsync comes back as null and leaves the store unchanged. Exceptions raised here are returned
 * as a Failed result carrying the exception message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;

namespace GarteVel.Services
{
    /// <summary>
    /// Service for Category
    /// </summary>
    public class CategoryService : BaseService
    {
        /// <summary>
        /// Method for Get all Categories from DB
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<List<CategoryModel>>> GetAllCategorys()
        {
            ServiceResult<List<CategoryModel>> objCategoryModel = null;
            try
            {
                var objCommonRequest = new CategoryRequest();
                string objCategoryRequest = objCommonRequest.CategoryRequestPayload();

                //Define API URL
                var url = "web/dataset/search_read";

                // The reply wraps a ProjectResponse whose Records list holds the categories.
                var objServiceResult = await PostAsync<ServiceResult<Models.Response.ProjectResponse<CategoryModel>>>(url, objCategoryRequest);
                if (objServiceResult != null)
                {
                    // A reply without a Result object makes reading Records throw a
                    // NullReferenceException, which the catch turns into a Failed result before
                    // the store is touched.
                    objCategoryModel = new ServiceResult<List<CategoryModel>>
                    {
                        Status = StatusType.Success,
                        Result = objServiceResult.Result.Records
                    };
                    // Deleting first means an empty Records list leaves no categories stored at
                    // all.
                    DataManager<CategoryModel>.Instance.DeleteAll();
                    if (objCategoryModel?.Result?.Count > 0)
                    {
                        DataManager<CategoryModel>.Instance.InsertAll(objCategoryModel.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                objCategoryModel = new ServiceResult<List<CategoryModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            // This is null when PostAsync returned null, so callers must check for null as well as
            // for Status.
            return objCategoryModel;
        }
    }
}
