/*
 * Fetches, creates and marks projects on the server and mirrors the results into the local
 * DataManager<ProjectModel> store. Each call posts through the inherited PostAsync and converts
 * the reply into a ServiceResult. A server error yields the first error argument or the error
 * message, and a thrown exception becomes Failed. GetProjects replaces the whole local set,
 * GetProjectById replaces one row, SaveFavorite edits one row in place, and CreateProject reuses
 * GetProjectById to pull the new record into the store. When a reply is null, each method returns
 * null instead of a result.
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
    public class ProjectService : BaseService
    {
        /// <summary>
        /// Loads every project the ProjectRequest matches and makes the local store equal to that
        /// list.
        /// </summary>
        public async Task<ServiceResult<List<ProjectModel>>> GetProjects()
        {
            ServiceResult<List<ProjectModel>> listProjects = null;
            try
            {
                // The request is wrapped by hand in a JSON-RPC 2.0 call envelope. The serialized
                // ProjectRequest is parsed back into an object so it nests as JSON rather than as
                // an escaped string.
                JObject request = new JObject
                {
                    { "jsonrpc", "2.0" },
                    { "method", "call" },
                    { "params", JObject.Parse(new ProjectRequest().Serialize()) }
                };

                var result = await PostAsync<ServiceResult<ProjectResponse<ProjectModel>>>("web/dataset/search_read", request.ToString());
                if (result != null)
                {
                    if (result.Error == null)
                    {
                        // If result.Result is null, reading Records throws and the catch reports
                        // Failed. An empty list gives Success with the no-record message, while a
                        // null Records list gives Success with an empty message.
                        listProjects = new ServiceResult<List<ProjectModel>>
                        {
                            Status = StatusType.Success,
                            Result = result.Result.Records,
                            Message = result.Result?.Records?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty
                        };

                        // The store is cleared before inserting, so an empty reply leaves no local
                        // projects; with 3 records returned, the store ends up holding exactly
                        // those 3.
                        DataManager<ProjectModel>.Instance.DeleteAll();
                        if (listProjects.Result?.Count > 0)
                        {
                            DataManager<ProjectModel>.Instance.InsertAll(listProjects.Result);
                        }
                    }
                    else
                    {
                        var errorMessage = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        listProjects = new ServiceResult<List<ProjectModel>>
                        {
                            Status = StatusType.Failed,
                            Message = errorMessage
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                listProjects = new ServiceResult<List<ProjectModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return listProjects;
        }

        /// <summary>
        /// Writes the favorite flag on the server, then mirrors it locally, and returns the server
        /// reply as it came.
        /// </summary>
        public async Task<ServiceResult<bool>> SaveFavorite(int projectId, bool isFavorite)
        {
            ServiceResult<bool> objFavorite = null;
            try
            {
                var projectFavoriteRequest = new ProjectFavoriteRequest();
                var projectFavoritePayload = projectFavoriteRequest.ProjectFavoriteRequestPayload(projectId, isFavorite);
                var serviceResult = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/project.project/write", projectFavoritePayload);
               
                // The local row is updated whenever a reply arrives, even one carrying Error, so
                // the local flag can differ from the server's. A project missing from the store
                // makes item null, and the resulting throw is reported as Failed.
                if (serviceResult != null)
                {
                    objFavorite = serviceResult;
                    var item = DataManager<ProjectModel>.Instance.Get(projectId);
                    item.IsFavorite = isFavorite;
                    DataManager<ProjectModel>.Instance.Update(item);
                }
                
            }
            catch (Exception ex)
            {
                objFavorite = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objFavorite;
        }

        /// <summary>
        /// Fetches one project and brings that single row of the local store in line with the
        /// server.
        /// </summary>
        public async Task<ServiceResult<ProjectModel>> GetProjectById(int projectId)
        {
            ServiceResult<ProjectModel> objProjectModel = null;
            try
            {
                var projectRequest = new ProjectRequest();
                var projectPayload = projectRequest.ProjectRequestPayload(projectId);
                var serviceResult = await PostAsync<ServiceResult<List<ProjectModel>>>("web/dataset/search_read", projectPayload);

                if (serviceResult != null)
                {
                    if (serviceResult.Error == null)
                    {
                        // Only the first match is kept. A null Result list makes FirstOrDefault
                        // throw, which is reported as Failed.
                        objProjectModel = new ServiceResult<ProjectModel>
                        {
                            Status = StatusType.Success,
                            Result = serviceResult.Result.FirstOrDefault()
                        };
                        // The row is deleted before the optional insert, so a project the server
                        // no longer returns is removed locally while the call still reports
                        // Success with a null Result.
                        DataManager<ProjectModel>.Instance.Delete(projectId);
                        if (objProjectModel.Result != null)
                        {
                            DataManager<ProjectModel>.Instance.InsertOrReplace(objProjectModel.Result);
                        }
                    }
                    else
                    {
                        var errorMessage = serviceResult.Error?.Data?.Arguments.Count > 0 ? serviceResult.Error?.Data?.Arguments[0] : serviceResult.Error?.Message;
                        objProjectModel = new ServiceResult<ProjectModel>
                        {
                            Status = StatusType.Failed,
                            Message = errorMessage
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objProjectModel = new ServiceResult<ProjectModel>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objProjectModel;
        }

        /// <summary>
        /// Creates a project and reports only whether it worked, not the new id.
        /// </summary>
        public async Task<ServiceResult<bool>> CreateProject(CreateProjectRequest createProjectRequest)
        {
            ServiceResult<bool> objLeadModel = null;
            try
            {
                var requestCreateProject = new ProjectRequest();
                var requestCreateLeadPayload = requestCreateProject.CreateProjectRequestPayload(createProjectRequest);
                var serviceResult = await PostAsync<ServiceResult<int>>("web/dataset/call_kw/project.project/create", requestCreateLeadPayload);

                if (serviceResult != null)
                {
                    if (serviceResult.Error == null)
                    {
                        // The server returns the new record's id; an id of 0 or less gives Failed
                        // with Result false and no message.
                        if (serviceResult.Result > 0)
                        {
                            // Pulls the new record into the local store. GetProjectById catches
                            // its own errors and its result is discarded here, so a failed refresh
                            // still leaves this method reporting Success.
                            await GetProjectById(serviceResult.Result);
                            objLeadModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Success,
                                Result = true
                            };
                            return objLeadModel;
                        }
                        objLeadModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Result = false
                        };
                    }
                    else
                    {
                        var errorMessage = serviceResult.Error?.Data?.Arguments.Count > 0 ? serviceResult.Error?.Data?.Arguments[0] : serviceResult.Error?.Message;
                        objLeadModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = errorMessage
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objLeadModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objLeadModel;
        }
    }
}
