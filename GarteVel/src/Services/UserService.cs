/*
 * Calls the server for login, sign-up, partner search and creation, user lists and activity
 * counts. Most methods build a payload, post it through BaseService and wrap the answer in a
 * ServiceResult; any exception becomes a Failed result carrying its message. A successful login
 * stores the session and user in Settings before registering the device, and sign-up only logs in
 * after fetching a CSRF token and posting the form. Several fetches replace a local DataManager
 * table wholesale by deleting every row and then inserting the new list.
 */
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using GarteVel.Models.Response;

namespace GarteVel.Services
{
    public class UserService : BaseService
    {
        public async Task<ServiceResult<UserModel>> GetLogin(LoginRequest loginRequest)
        {
            // Stays null when the server returns no Result, so callers must handle a null return
            // as well as a Failed status.
            ServiceResult<UserModel> objUserModel = null;
            try
            {
                var data = new JObject();
                data.Add("jsonrpc", "2.0");
                // The request is serialized and reparsed so that its JSON fields become the params
                // object of the JSON-RPC envelope.
                data.Add("params", JObject.Parse(loginRequest.Serialize()));

                var result = await PostAsync<ServiceResult<UserModel>>("web/session/authenticate", data.ToString());
                if (result != null && result.Result != null)
                {
                    // Settings are written before RegisterDevice runs, because that method builds
                    // its form from Settings values.
                    Settings.SeesionId = result.Result.SessionId;
                    Settings.User = result.Result;
                    // RegisterDevice catches and logs its own exceptions, so a failed device
                    // registration does not fail the login.
                    await RegisterDevice();
                    objUserModel = result;
                }
            }
            catch (Exception ex)
            {
                objUserModel = new ServiceResult<UserModel>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objUserModel;
        }

        /// <summary>
        /// Posts the same authenticate call as GetLogin but discards the answer and leaves Settings
        /// unchanged; it returns true even after an exception, which is only logged.
        /// </summary>
        public async Task<bool> GetTempLogin(LoginRequest loginRequest)
        {
            try
            {
                var data = new JObject();
                data.Add("jsonrpc", "2.0");
                data.Add("params", JObject.Parse(loginRequest.Serialize()));

                await PostAsync<ServiceResult<UserModel>>("web/session/authenticate", data.ToString());
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return true;
        }

        public async Task<ServiceResult<UserModel>> GetRegister(RegisterRequestModel request)
        {
            ServiceResult<UserModel> objUserModel = null;
            try
            {
                // The token from web/csrf is sent in the sign-up form as csrf_token.
                var result = await GetAsync("web/csrf");
                request.CSRFToken = result;

                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("login", request.Email),
                    new KeyValuePair<string, string>("password", request.Password),
                    new KeyValuePair<string, string>("name", request.Name),
                    new KeyValuePair<string, string>("confirm_password", request.ConfirmPassword),
                    new KeyValuePair<string, string>("csrf_token", request.CSRFToken),
                    new KeyValuePair<string, string>("signup_enabled", "1"),
                    new KeyValuePair<string, string>("reset_password_enabled", "0"),
                    new KeyValuePair<string, string>("redirect", "1"),
                    new KeyValuePair<string, string>("device_type", Settings.DeviceOS.ToString()),
                });

                // Posted straight through Client with the full base URL and form encoding, not
                // through PostAsync.
                var response = await Client.PostAsync(Configuration.APIBaseUrl + "web/signup", formContent);
                // On success the same email and password are used to log in, so a successful
                // sign-up returns GetLogin's result, including its Settings updates and device
                // registration.
                if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.IsSuccessStatusCode)
                {
                    return await GetLogin(new LoginRequest()
                    {
                        Login = request.Email,
                        Password = request.Password,
                        RememberMe = true
                    });
                }
                // A refused sign-up carries the server's message.
                objUserModel = new ServiceResult<UserModel>() { Status = StatusType.Failed, Message = await response.Content.ReadAsStringAsync() };
            }
            catch (Exception ex)
            {
                objUserModel = new ServiceResult<UserModel>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objUserModel;
        }

        public async Task<ServiceResult<List<UserSearchModel>>> GetUserSearchByName(string name)
        {
            ServiceResult<List<UserSearchModel>> objUserSearchModel = null;
            try
            {
                var model = new UserSearchRequest();
                // The flag is false here and true in GetCompanySearchByName, which is otherwise
                // the same method.
                var data = model.UserSearchRequestPayload(name, false);
                var result = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/res.partner/name_search", data);
                if (result != null && result.Result != null)
                {
                    var objUserList = new List<UserSearchModel>();
                    foreach (var item in result.Result)
                    {
                        // Each name_search item is an [id, name] pair; for [7, "Main Office"] this
                        // yields Id 7 and Name "Main Office".
                        var userObj = JArray.Parse(item.ToString());
                        if (userObj?.Count > 0)
                        {
                            var objUserModel = new UserSearchModel()
                            {
                                Id = Convert.ToInt32(userObj[0].ToString()),
                                Name = userObj[1].ToString()
                            };
                            objUserList.Add(objUserModel);
                        }
                        // Built inside the loop, so when name_search returns no items the method
                        // returns null rather than a Success result with an empty list.
                        objUserSearchModel = new ServiceResult<List<UserSearchModel>>()
                        {
                            Status = StatusType.Success,
                            Result = objUserList
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objUserSearchModel = new ServiceResult<List<UserSearchModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objUserSearchModel;
        }

        public async Task<ServiceResult<List<UserSearchModel>>> GetCompanySearchByName(string name)
        {
            ServiceResult<List<UserSearchModel>> objUserSearchModel = null;
            try
            {
                var model = new UserSearchRequest();
                // Same as GetUserSearchByName except that the payload flag is true.
                var data = model.UserSearchRequestPayload(name, true);
                var result = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/res.partner/name_search", data);
                if (result != null && result.Result != null)
                {
                    var objUserList = new List<UserSearchModel>();
                    foreach (var item in result.Result)
                    {
                        var userObj = JArray.Parse(item.ToString());
                        if (userObj?.Count > 0)
                        {
                            var objUserModel = new UserSearchModel()
                            {
                                Id = Convert.ToInt32(userObj[0].ToString()),
                                Name = userObj[1].ToString()
                            };
                            objUserList.Add(objUserModel);
                        }
                        objUserSearchModel = new ServiceResult<List<UserSearchModel>>()
                        {
                            Status = StatusType.Success,
                            Result = objUserList
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objUserSearchModel = new ServiceResult<List<UserSearchModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objUserSearchModel;
        }

        public async Task<ServiceResult<List<UserSearchModel>>> GetAllUsers(bool IsQuotation = false)
        {
            ServiceResult<List<UserSearchModel>> objUserSearchModel = null;
            try
            {
                var model = new UserSearchRequest();
                var data = model.UserRequestPayload(IsQuotation);
                var result = await PostAsync<ServiceResult<ProjectResponse<UserSearchModel>>>("web/dataset/search_read", data);
                // Only result itself is checked; if result.Result is null, reading Records throws,
                // the result becomes Failed, and the cached table is left untouched because
                // DeleteAll is never reached.
                if (result != null)
                {
                    objUserSearchModel = new ServiceResult<List<UserSearchModel>>()
                    {
                        Status = StatusType.Success,
                        Result = result.Result.Records
                    };

                    // Old rows are removed even when the new list is empty, so an empty response
                    // leaves the local table empty.
                    DataManager<UserSearchModel>.Instance.DeleteAll();
                    if (objUserSearchModel?.Result?.Count > 0)
                        DataManager<UserSearchModel>.Instance.InsertAll(objUserSearchModel.Result);
                }
            }
            catch (Exception ex)
            {
                objUserSearchModel = new ServiceResult<List<UserSearchModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objUserSearchModel;
        }

        public async Task<ServiceResult<List<ResIdModel>>> GetResModelIds()
        {
            ServiceResult<List<ResIdModel>> objUserSearchModel = null;
            try
            {
                var model = new UserSearchRequest();
                var data = model.ResModelIDRequestPayload();
                var result = await PostAsync<ServiceResult<List<ResIdModel>>>("web/dataset/call_kw", data);
                // Here a null result.Result does not throw: the method returns Success with a null
                // list, and the cache is cleared with nothing inserted.
                if (result != null)
                {
                    objUserSearchModel = new ServiceResult<List<ResIdModel>>()
                    {
                        Status = StatusType.Success,
                        Result = result.Result
                    };

                    DataManager<ResIdModel>.Instance.DeleteAll();
                    if (objUserSearchModel?.Result?.Count > 0)
                        DataManager<ResIdModel>.Instance.InsertAll(objUserSearchModel.Result);
                }
            }
            catch (Exception ex)
            {
                objUserSearchModel = new ServiceResult<List<ResIdModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objUserSearchModel;
        }

        public async Task<ServiceResult<UserSearchModel>> AddUserSearchByName(string name, string email)
        {
            ServiceResult<UserSearchModel> objUserSearchModel = null;
            try
            {
                var model = new UserSearchRequest();
                // With an email the payload name is "Name <email>", which name_create stores as both.
                var data = model.AddUserSearchRequestPayload(string.IsNullOrEmpty(email) ? name : $"{name} <{email}>");
                // name_create answers with a single [id, display name] pair for the new partner.
                var result = await PostAsync<ServiceResult<object>>("web/dataset/call_kw/res.partner/name_create", data);
                if (result != null && result.Result != null)
                {
                    var objUserList = new List<UserSearchModel>();
                    var userObj = JArray.Parse(result.Result.ToString());
                    if (userObj?.Count > 0)
                    {
                        // Email comes from the argument, not from the server's answer.
                        var objUserModel = new UserSearchModel()
                        {
                            Id = Convert.ToInt32(userObj[0].ToString()),
                            Name = userObj[1].ToString(),
                            Email = email
                        };
                        objUserList.Add(objUserModel);
                    }

                    objUserSearchModel = new ServiceResult<UserSearchModel>()
                    {
                        Status = StatusType.Success,
                        Result = objUserList.FirstOrDefault()
                    };
                }
            }
            catch (Exception ex)
            {
                objUserSearchModel = new ServiceResult<UserSearchModel>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objUserSearchModel;
        }

        public async Task<ServiceResult<List<UserActivityModel>>> GetUserActivityCount()
        {
            ServiceResult<List<UserActivityModel>> objUserSearchModel = null;
            try
            {
                var model = new UserSearchRequest();
                var data = model.UserActivityCountRequestPayload();
                var result = await PostAsync<ServiceResult<List<UserActivityModel>>>("web/dataset/call_kw/res.users/activity_user_count", data);
                if (result != null)
                {
                    objUserSearchModel = new ServiceResult<List<UserActivityModel>>()
                    {
                        Status = StatusType.Success,
                        Result = result.Result
                    };

                    // Reset before summing so that repeated calls do not add to an earlier total;
                    // items with TotalCount 2 and 3 leave it at 5.
                    Settings.UserActivityCount = 0;

                    // The cached table is replaced with this response, and emptied when the
                    // response has no items.
                    DataManager<UserActivityModel>.Instance.DeleteAll();
                    if (objUserSearchModel?.Result?.Count > 0)
                    {
                        foreach (var item in result.Result)
                        {
                            Settings.UserActivityCount += item.TotalCount;
                        }
                        DataManager<UserActivityModel>.Instance.InsertAll(objUserSearchModel.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                objUserSearchModel = new ServiceResult<List<UserActivityModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objUserSearchModel;
        }

        public async Task RegisterDevice()
        {
            try
            {
                // A DeviceOS of 0 means iOS and any other value means Android; the enum name is
                // lower-cased, giving "ios" or "android".
                OSType OS = Settings.DeviceOS == 0 ? OSType.IOS : OSType.Android;
                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("customer_id", Settings.UserId.ToString()),
                    new KeyValuePair<string, string>("uid", Settings.Uid),
                    new KeyValuePair<string, string>("device_token", Settings.DeviceToken),
                    new KeyValuePair<string, string>("device_type", OS.ToString().ToLower()),
                    new KeyValuePair<string, string>("version", Settings.AppVersion.ToString()),
                });

                // Sent to the relative "add-device" path as a form; the response is ignored and
                // any failure is only logged.
                await PostAsync<ServiceResult<UserModel>>("add-device", formContent);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
