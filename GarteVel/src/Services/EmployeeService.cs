/*
 * Wraps the server's employee endpoints (list, read, create, update, delete, name searches for
 * related fields and follow actions) and keeps the local EmployeeModel cache in step with each
 * answer. Each call posts a payload built by EmployeeRequest and maps the reply to a
 * ServiceResult. A server Error becomes Failed with its first argument or its message, a thrown
 * exception becomes Failed with the exception message, and a null reply is passed up as null.
 * Writes are followed by GetEmployeeById so the cached row matches the server after the change.
 * Tags, messages, attachments and followers go to short-lived generic services tagged with the
 * Employee module type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Models.Response;
using Newtonsoft.Json.Linq;

namespace GarteVel.Services
{
    public class EmployeeService : BaseService
    {
        public async Task<ServiceResult<List<EmployeeModel>>> GetEmployees()
        {
            ServiceResult<List<EmployeeModel>> objResult = null;
            try
            {
                // The serialized EmployeeRequest becomes the params of a JSON-RPC 2.0 call
                // envelope. That string must be a JSON object, or JObject.Parse throws and the
                // method returns Failed.
                var payload = new JObject
                {
                    {"jsonrpc", "2.0"},
                    {"method", "call"},
                    {"params", JObject.Parse(new EmployeeRequest().Serialize())}
                };
                var objEmployeeResponse = await PostAsync<ServiceResult<ProjectResponse<EmployeeModel>>>("web/dataset/search_read", payload.ToString());
                if (objEmployeeResponse != null)
                {
                    if (objEmployeeResponse.Error == null)
                    {
                        objResult = new ServiceResult<List<EmployeeModel>>
                        {
                            Status = StatusType.Success,
                            Result = objEmployeeResponse.Result?.Records,
                            Message = objEmployeeResponse.Result?.Records?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty
                        };
                        // The whole cache is cleared before the new rows go in, so a successful
                        // reply with no records leaves no cached employees.
                        DataManager<EmployeeModel>.Instance.DeleteAll();
                        if (objResult?.Result?.Count > 0)
                        {
                            DataManager<EmployeeModel>.Instance.InsertAll(objResult.Result);                            
                        }
                    }
                    else
                    {
                        // The first of Error.Data.Arguments is preferred as the text shown to the
                        // user, and with no arguments the error's own Message is used. The same
                        // rule is repeated in the methods below.
                        var message = objEmployeeResponse.Error?.Data?.Arguments.Count > 0 ? objEmployeeResponse.Error?.Data?.Arguments[0] : objEmployeeResponse.Error?.Message;
                        objResult = new ServiceResult<List<EmployeeModel>>
                        {
                            Status = StatusType.Failed,
                            Message = message
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // Parsing, network and cache errors all land here, and the cache is left in
                // whatever state the try block reached.
                objResult = new ServiceResult<List<EmployeeModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objResult;
        }

        /// <summary>
        /// Reads one employee and replaces its cached row. The write methods below call this to
        /// refresh the cache after a change.
        /// </summary>
        public async Task<ServiceResult<EmployeeModel>> GetEmployeeById(int refId)
        {
            ServiceResult<EmployeeModel> objEmployeeModel = null;
            try
            {
                string payload = new EmployeeRequest().EmployeeRequestPayload(refId);
                // The model name from APIKeys.Employee goes into the path, followed by the read
                // method, for the single refId.
                var url = $"web/dataset/call_kw/{APIKeys.Employee}/read";

                var objEmployees = await PostAsync<ServiceResult<List<EmployeeModel>>>(url, payload);
                if (objEmployees != null)
                {
                    if (objEmployees.Error == null)
                    {
                        objEmployeeModel = new ServiceResult<EmployeeModel>
                        {
                            Status = StatusType.Success,                            
                            Result = objEmployees.Result?.FirstOrDefault()
                        };
                        // The cached row is removed first, so an empty reply drops refId from the
                        // cache while still reporting Success with a null Result.
                        DataManager<EmployeeModel>.Instance.Delete(refId);
                        if (objEmployeeModel.Result != null)
                        {
                            DataManager<EmployeeModel>.Instance.InsertOrReplace(objEmployeeModel.Result);
                        }
                    }
                    else
                    {
                        var message = objEmployees.Error?.Data?.Arguments.Count > 0 ? objEmployees.Error?.Data?.Arguments[0] : objEmployees.Error?.Message;
                        objEmployeeModel = new ServiceResult<EmployeeModel>
                        {
                            Status = StatusType.Failed,
                            Message = message
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objEmployeeModel = new ServiceResult<EmployeeModel>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objEmployeeModel;
        }

        public async Task<ServiceResult<bool>> CreateEmployee(CreateEmployeeRequest createEmployee)
        {
            ServiceResult<bool> objEmployeeModel = null;
            try
            {
                string payload = new EmployeeRequest().CreateEmployeeRequestPayload(createEmployee);
                // The server's reply is the new record's id.
                var objLogin = await PostAsync<ServiceResult<int>>(APIKeys.EmployeeCreate, payload);
                if (objLogin != null)
                {
                    if (objLogin.Error == null)
                    {
                        // Only a positive id counts as created, and that id is then fetched so the
                        // cache gains the new row. The fetch's own outcome is not checked, so a
                        // failed fetch still yields Success.
                        if (objLogin.Result > 0)
                        {
                            await GetEmployeeById(objLogin.Result);
                            objEmployeeModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Success,                                
                                Result = true
                            };
                        }
                        else
                        {
                            // Zero or a negative id gives Failed with no message.
                            objEmployeeModel = new ServiceResult<bool>
                            {
                                Status = StatusType.Failed,                                
                                Result = false
                            };
                        }
                    }
                    else
                    {
                        var message = objLogin.Error?.Data?.Arguments.Count > 0 ? objLogin.Error?.Data?.Arguments[0] : objLogin.Error?.Message;
                        objEmployeeModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = message
                        };
                    }
                }
            }
            catch (System.Exception ex)
            {
                objEmployeeModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objEmployeeModel;
        }

        public async Task<ServiceResult<bool>> UpdateEmployee(int refId, CreateEmployeeRequest createEmployee)
        {
            ServiceResult<bool> objEmployeeModel = null;
            try
            {
                string payload = new EmployeeRequest().UpdateEmployeeRequestPayload(refId, createEmployee);
                var objResult = await PostAsync<ServiceResult<bool>>(APIKeys.EmployeeUpdate, payload);
                if (objResult != null)
                {
                    if (objResult.Error == null)
                    {
                        // The refetch runs on any error-free reply, and Status is Success even
                        // when the server's bool Result is false.
                        await GetEmployeeById(refId);
                        objEmployeeModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Success,
                           
                            Result = objResult.Result
                        };
                    }
                    else
                    {
                        var message = objResult.Error?.Data?.Arguments.Count > 0 ? objResult.Error?.Data?.Arguments[0] : objResult.Error?.Message;
                        objEmployeeModel = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = message
                        };
                    }
                }
            }
            catch (System.Exception ex)
            {
                objEmployeeModel = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objEmployeeModel;
        }

        public async Task<ServiceResult<bool>> DeleteEmployee(int refId)
        {
            ServiceResult<bool> objDeleted = null;
            try
            {
                string payload = new EmployeeRequest().DeleteRequestPayload(refId);
                var objEvent = await PostAsync<ServiceResult<bool>>(APIKeys.EmployeeUnlink, payload);
                if (objEvent != null)
                {
                    if (objEvent.Error == null)
                    {
                        // The server's result is returned unchanged, so its Status and Result come
                        // straight from the reply.
                        objDeleted = objEvent;
                        // Cache removal runs only on an error-free reply, so a failed delete keeps
                        // the local row.
                        DataManager<EmployeeModel>.Instance.DeleteById(refId);
                    }
                    else
                    {
                        var message = objEvent.Error?.Data?.Arguments.Count > 0 ? objEvent.Error?.Data?.Arguments[0] : objEvent.Error?.Message;
                        objDeleted = new ServiceResult<bool>
                        {
                            Status = StatusType.Failed,
                            Message = message
                        };
                    }
                }
            }
            catch (System.Exception ex)
            {
                objDeleted = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objDeleted;
        }

        public async Task<ServiceResult<List<EmployeeTagModel>>> GetAllEmployeeTags()
        {
            // The service is disposed when the using block ends. Because the await sits inside the
            // block, that happens after the call completes, and the same holds for each wrapper
            // below.
            using (TagService<EmployeeTagModel> tagService = new TagService<EmployeeTagModel>())
            {
                return await tagService.GetAllTags(ModuleTypes.Employee);
            }
        }

        public async Task<ServiceResult<EmployeeTagModel>> CreateEmployeeTag(string name)
        {
            using (TagService<EmployeeTagModel> tagService = new TagService<EmployeeTagModel>())
            {
                return await tagService.CreateTag(name, ModuleTypes.Employee);
            }
        }


        public async Task<ServiceResult<List<EmployeeMessageModel>>> GetEmployeeMessageByMessageIds(int refId, int[] messageIds)
        {
            using (MessageService<EmployeeMessageModel> messageService = new MessageService<EmployeeMessageModel>())
            {
                return await messageService.GetMessageByMessageIds(refId, messageIds);
            }
        }

        public async Task<ServiceResult<EmployeeMessageModel>> EmployeeSendMessage(int refId, string body, int[] attachmentIds = null)
        {
            using (MessageService<EmployeeMessageModel> messageService = new MessageService<EmployeeMessageModel>())
            {
                // attachmentIds defaults to null and is passed through unchanged for a message
                // without files.
                return await messageService.SendMessage(ModuleTypes.Employee, refId, body, attachmentIds);
            }
        }

        /// <summary>
        /// The upload is tagged with the Employee module type.
        /// </summary>
        public async Task<ServiceResult<int>> UploadAttachment(int refId, string filename, string base64)
        {
            // Unlike the other message calls, MessageService is given int as its type argument,
            // matching the int result this method returns.
            using (MessageService<int> messageService = new MessageService<int>())
            {
                return await messageService.UploadAttachment(ModuleTypes.Employee, refId, filename, base64);
            }
        }

        /// <summary>
        /// Fetches follower records for the given follower ids. EmployeeCreateFollower calls this
        /// after a refresh so it can pass the employee's current ids.
        /// </summary>
        public async Task<ServiceResult<List<EmployeeFollowerModel>>> GetEmployeeFollowers(int refId, int[] messageFollowerIds)
        {
            using (FollowerService<EmployeeFollowerModel> followerService = new FollowerService<EmployeeFollowerModel>())
            {
                return await followerService.GetFollowers(ModuleTypes.Employee, refId, messageFollowerIds);
            }
        }

        public async Task<ServiceResult<bool>> EmployeeDeleteFollower(int refId, int userId)
        {
            using (FollowerService<EmployeeFollowerModel> followerService = new FollowerService<EmployeeFollowerModel>())
            {
                ServiceResult<bool> objResult = await followerService.DeleteFollower(ModuleTypes.Employee, refId, userId);
                // The employee is refetched whatever the delete returned, so the cached row,
                // including its MessageFollowerIds, is refreshed even after a failed delete.
                await GetEmployeeById(refId);

                return objResult;
            }
        }

        public async Task<ServiceResult<bool>> EmployeeCreateFollower(int refId, int[] userIds)
        {
            using (FollowerService<EmployeeFollowerModel> followerService = new FollowerService<EmployeeFollowerModel>())
            {
                ServiceResult<bool> objResult = await followerService.CreateFollower(ModuleTypes.Employee, refId, userIds);
                // Only a successful add triggers the refresh: first the employee row, then its
                // followers. The follower fetch uses the ids from that fresh row, as they stand
                // after the add.
                if (objResult.Status == StatusType.Success)
                {
                    var employeeObj = await GetEmployeeById(refId);
                    if (employeeObj?.Status == StatusType.Success && employeeObj.Result != null)
                    {
                        await GetEmployeeFollowers(refId, employeeObj.Result.MessageFollowerIds.ToArray());
                    }
                }
                return objResult;
            }
        }

        /// <summary>
        /// These four wrappers differ only in the APIKeys model key passed to GetFieldSearchByName:
        /// department, job, employee and resource calendar.
        /// </summary>
        public async Task<ServiceResult<List<UserSearchModel>>> GetDepartmentSearchByName(string name)
        {
            return await GetFieldSearchByName(APIKeys.Department, name);
        }

        public async Task<ServiceResult<List<UserSearchModel>>> GetJobSearchByName(string name)
        {
            return await GetFieldSearchByName(APIKeys.EmployeeJob, name);
        }

        public async Task<ServiceResult<List<UserSearchModel>>> GetEmployeeSearchByName(string name)
        {
            return await GetFieldSearchByName(APIKeys.Employee, name);
        }

        public async Task<ServiceResult<List<UserSearchModel>>> GetWorkingHoursSearchByName(string name)
        {
            return await GetFieldSearchByName(APIKeys.ResourceCalendar, name);
        }

        public async Task<ServiceResult<List<UserSearchModel>>> GetFieldSearchByName (string key, string name)
        {
            ServiceResult<List<UserSearchModel>> objUserSearchModel = null;
            try
            {                                
                string payload = new EmployeeRequest().FieldSearchRequestPayload(key, name);
                // Calling name_search on the given model returns id and name pairs. Each pair
                // arrives as an untyped item and is reparsed as a JSON array.
                var url = $"web/dataset/call_kw/{key}/name_search";
                var objResult = await PostAsync<ServiceResult<List<object>>>(url, payload);
                if (objResult != null && objResult.Result != null)
                {
                    var list = new List<UserSearchModel>();
                    foreach (var item in objResult.Result)
                    {
                        // For an item [7, "Sales"], the parse gives Id 7 and Name "Sales". An
                        // empty array is skipped, and an array with one element throws at the
                        // second index, so the method returns Failed.
                        JArray json = JArray.Parse(item.ToString());
                        if (json.Count > 0)
                        {
                            var obj = new UserSearchModel             
                            {
                                Id = Convert.ToInt32(json[0].ToString()),
                                Name = json[1].ToString()
                            };
                            list.Add(obj);
                        }

                        // The result is rebuilt on each pass over the same list, so it ends up
                        // holding every pair. With an empty reply the loop never runs and the
                        // method returns null.
                        objUserSearchModel = new ServiceResult<List<UserSearchModel>>
                        {
                            Status = StatusType.Success,
                            Result = list
                        };
                    }
                }
            }
            catch (System.Exception ex)
            {
                objUserSearchModel = new ServiceResult<List<UserSearchModel>>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objUserSearchModel;
        }

        public async Task<ServiceResult<bool>> EmployeeActionFollow(int employeeId, bool isFollow)
        {
            ServiceResult<bool> objDeleteFollower = null;
            try
            {
                // isFollow selects follow or unfollow inside the payload, and the same CallButton
                // endpoint serves both.
                var payload = new EmployeeRequest().EmployeeActionFollowRequestPayload(employeeId, isFollow);
                // The reply is read as a DeleteFollowerResponse whether following or unfollowing.
                var objResult = await PostAsync<DeleteFollowerResponse>(APIKeys.CallButton, payload);
                if (objResult != null)
                {
                    // Status is Success for any non-null reply. Result is true only when
                    // StringEmptyOrNull does not report the reply's Id as empty or null.
                    objDeleteFollower = new ServiceResult<bool>
                    {
                        Status = StatusType.Success,
                        Result = !objResult.Id.StringEmptyOrNull()
                    };
                    // The employee is refetched after the follow state changes so the cached row
                    // matches the server.
                    await GetEmployeeById(employeeId);
                }
            }
            catch (System.Exception ex)
            {
                objDeleteFollower = new ServiceResult<bool>
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objDeleteFollower;
        }
    }
}
