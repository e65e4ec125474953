/*
 * Lists, creates and reads tags for a module and mirrors the results into the local DataManager<T>
 * table. The server model is chosen from the module type. GetAllTags replaces the whole local
 * table. CreateTag posts a create, then calls GetTags with the returned integer to read the record
 * back, and that read replaces the single local row. Exceptions become a Failed result with the
 * exception message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models.Response;
using System.Linq;

namespace GarteVel.Services
{
    /// <summary>
    /// T is a reference type with a parameterless constructor, matching what DataManager&lt;T&gt;
    /// is given here.
    /// </summary>
    public class TagService<T> : BaseService where T : class, new()
    {
        /// <summary>
        /// Loads every tag for the module through search_read, where the records arrive under
        /// Result.Records. The returned list is then written to the local table.
        /// </summary>
        public async Task<ServiceResult<List<T>>> GetAllTags(ModuleTypes moduleTypes)
        {
            ServiceResult<List<T>> objTagModel = null;
            try
            {
                string data = new TagsRequest().TagsRequestPayload(moduleTypes);
                ServiceResult<ProjectResponse<T>> result = await PostAsync<ServiceResult<ProjectResponse<T>>>("web/dataset/search_read", data);

                if (result != null)
                {
                    // The no-record message is set on the raw response only when Records is an
                    // empty list. A null Records compares as not equal to 0 and yields an empty
                    // string.
                    result.Message = result.Result.Records?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty;
                    
                    objTagModel = new ServiceResult<List<T>>
                    {
                        Status = StatusType.Success,
                        Result = result.Result.Records
                    };
                    // The entire local tag table is cleared before inserting, even when the server
                    // returned no records.
                    DataManager<T>.Instance.DeleteAll();
                    if (objTagModel?.Result?.Count > 0)
                    {
                        DataManager<T>.Instance.InsertAll(objTagModel.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                objTagModel = new ServiceResult<List<T>> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTagModel;
        }
        /// <summary>
        /// Creates a tag named name, then reads it back so the caller gets the full model rather
        /// than only the integer the create call returns.
        /// </summary>
        public async Task<ServiceResult<T>> CreateTag(string name, ModuleTypes moduleTypes)
        {
            ServiceResult<T> objTagModel = null;
            try
            {
                string data = new TagsRequest().CreateTagsRequestPayload(name, moduleTypes);

                // Opportunity and Lead map to crm.lead.tag, Contact maps to res.partner.category,
                // and any other module maps to project.tags. GetTags uses the same mapping, so the
                // two must change together.
                string baseTag = "project.tags";
                if (moduleTypes == ModuleTypes.Opportunity || moduleTypes == ModuleTypes.Lead)
                    baseTag = "crm.lead.tag";
                else if (moduleTypes == ModuleTypes.Contact)
                    baseTag = "res.partner.category";
                string apiUrl = string.Format("web/dataset/call_kw/{0}/create", baseTag);
                ServiceResult<int> result = await PostAsync<ServiceResult<int>>(apiUrl, data);
                if (result != null)
                {
                    // For a server-reported error, the message is the first entry of
                    // Error.Data.Arguments when there is one, otherwise Error.Message.
                    if(result.Error != null)
                    {
                        string jsonMessage = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message ;
                        objTagModel = new ServiceResult<T> { Status = StatusType.Failed, Message = jsonMessage };
                        return objTagModel;
                    }
                    else
                    {
                        // If GetTags returns null because its response was null, reading
                        // readData.Result throws, and the catch below turns that into Failed.
                        var readData = await GetTags(result.Result, moduleTypes);
                        objTagModel = new ServiceResult<T>
                        {
                            Status = StatusType.Success,
                            Result = readData.Result
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objTagModel = new ServiceResult<T> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTagModel;
        }
        /// <summary>
        /// Reads one tag by tagId from the module's model and keeps only the first returned record,
        /// or default if none came back.
        /// </summary>
        public async Task<ServiceResult<T>> GetTags(int tagId, ModuleTypes moduleTypes)
        {
            ServiceResult<T> objTagModel = null;
            try
            {
                string data = new TagsRequest().TagsRequestPayload(tagId, moduleTypes);

                string baseTag = "project.tags";
                if (moduleTypes == ModuleTypes.Opportunity || moduleTypes == ModuleTypes.Lead)
                    baseTag = "crm.lead.tag";
                else if (moduleTypes == ModuleTypes.Contact)
                    baseTag = "res.partner.category";
                string apiUrl = string.Format("web/dataset/call_kw/{0}/read", baseTag);

                ServiceResult<List<T>> result = await PostAsync<ServiceResult<List<T>>>(apiUrl, data);
                if (result != null)
                {
                    objTagModel = new ServiceResult<T>
                    {
                        Status = StatusType.Success,
                        Result = result.Result.FirstOrDefault()
                    };

                    // The local row is deleted before the insert-or-replace, so a read that
                    // returns no record also removes the tag locally.
                    DataManager<T>.Instance.Delete(tagId);
                    if (objTagModel?.Result != null)
                    {
                        DataManager<T>.Instance.InsertOrReplace(objTagModel.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                objTagModel = new ServiceResult<T> { Status = StatusType.Failed, Message = ex?.Message };
            }

            return objTagModel;
        }
    }
}
