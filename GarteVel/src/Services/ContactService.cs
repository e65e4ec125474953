/*
 * Wraps the contact-related server calls. Most public methods build a payload with a new
 * ContactRequest, post it through PostAsync to a web/dataset endpoint, and turn the reply into a
 * ServiceResult whose Status is Success or Failed. Where a reply carries an Error, the message
 * comes from the first entry of Error.Data.Arguments when there is one, and from Error.Message
 * otherwise; any exception becomes a Failed result holding the exception's message. Successful
 * reads of contacts, countries and states are also written into the matching DataManager store,
 * which is the only state shared between calls. Create and update read the saved contact back
 * through GetContactById to refresh that store, and LoadMoreContact pages through GetContacts
 * until a page comes back short.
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
    /// <summary>
    /// Holds no fields of its own, so every method can be called independently; their only common
    /// state is the DataManager stores and the server itself.
    /// </summary>
    public class ContactService : BaseService
    {
        #region Load Contact

        /// <summary>
        /// Loads the Contact
        /// </summary>
        public async Task LoadMoreContact(bool isFromActivity = false, List<InvoiceFilterType> filterTypes = null, int offset = 0, APIGetType getType = APIGetType.FirstTime, int limit = Configuration.ContactLoadLimit)
        {
            // Any exception from a page fetch or from a deeper recursive call is logged through
            // LogException and not rethrown, so the caller gets a completed Task either way.
            try
            {
                // The page offset is the number of contacts already in the local store, and
                // isFromUtility is passed as true so GetContacts keeps that offset instead of
                // resetting it to zero. For example, with a limit of 50 and 100 stored contacts,
                // the request asks for records starting at offset 100.
                var contactResponse = await GetContacts(false, null, DataManager<ContactModel>.Instance.GetAll().Count, APIGetType.PullToRefresh, limit, true);
                // A full page of exactly limit records means more may remain, so the method calls
                // itself again; a shorter page ends the chain. A Failed result has a null Result,
                // and a null reply gives a null contactResponse; either makes this access throw,
                // which ends the loop through the catch below.
                if (contactResponse.Result.Count == limit)
                {
                    // Each level adds one frame and one request, and the store count is re-read
                    // after the previous page was inserted, so each level asks for the next slice.
                    await LoadMoreContact(false, null, DataManager<ContactModel>.Instance.GetAll().Count, APIGetType.PullToRefresh, limit);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Gets the GetContacts.
        /// </summary>
        /// <returns>The contacts.</returns>
        public async Task<ServiceResult<List<ContactModel>>> GetContacts(bool isFromActivity = false, List<InvoiceFilterType> filterTypes = null, int offset = 0, APIGetType getType = APIGetType.FirstTime, int limit = Configuration.ContactLoadLimit, bool isFromUtility = false)
        {
            // Stays null when PostAsync returns null, so callers must handle a null return as well
            // as a Failed status.
            ServiceResult<List<ContactModel>> result = null;

            // The sorted copy is used only for its count here: any non-empty local store forces an
            // incremental PullToRefresh fetch, even when the caller asked for FirstTime.
            var localList = DataManager<ContactModel>.Instance.GetAll().OrderBy(x => x.DisplayName).ToList();
            if (localList.Count > 0)
                getType = APIGetType.PullToRefresh;

            try
            {
                var request = new ContactRequest();

                string lastCreatedContactId = string.Empty;
                var ispullRefresh = false;
                // Only the refresh path sets ispullRefresh and may set the marker; a FirstTime
                // call with an empty store sends the caller's offset with an empty marker.
                if (getType == APIGetType.PullToRefresh)
                {
                    ispullRefresh = true;

                    // Ordinary refreshes restart from offset 0 and rely on the marker to narrow
                    // the query. The paging path from LoadMoreContact keeps its offset and sends
                    // an empty marker instead.
                    if (!isFromUtility)
                    {
                        offset = 0;
                    }

                    // The newest local contact by createdDateTime supplies its CreatedDate string
                    // as the marker; when no contact is found, the marker stays string.Empty.
                    var syncContact = DataManager<ContactModel>.Instance.GetAll().OrderByDescending(x => x.createdDateTime).FirstOrDefault();
                    if (syncContact != null)
                        if (!isFromUtility)
                            lastCreatedContactId = syncContact.CreatedDate;
                }


                // How ispullRefresh and the marker shape the query is decided inside
                // ContactPayload; this method only chooses their values.
                var payload = request.ContactPayload(isFromActivity, filterTypes, offset, limit, ispullRefresh, lastCreatedContactId);
                // The reply is a paged wrapper, and its Records list becomes the result.
                var responsBase = await PostAsync<ServiceResult<ProjectResponse<ContactModel>>>("web/dataset/search_read", payload);

                if (responsBase != null)
                {
                    if (responsBase.Error == null)
                    {
                        result = new ServiceResult<List<ContactModel>>()
                        {
                            Status = StatusType.Success,
                            Result = responsBase.Result.Records
                        };

                        // Records are merged with InsertOrReplaceAll rather than replacing the
                        // store, so contacts absent from this page stay in the local list. An
                        // empty page leaves the store untouched.
                        if (result?.Result?.Count > 0)
                        {
                            DataManager<ContactModel>.Instance.InsertOrReplaceAll(result.Result);
                        }
                    }

                    else
                    {
                        // The first server argument is preferred over the generic message; for
                        // example, Arguments holding one readable sentence returns that sentence,
                        // while an empty Arguments list falls back to Error.Message.
                        var errorMsg = responsBase.Error?.Data?.Arguments.Count > 0 ? responsBase.Error?.Data?.Arguments[0] : responsBase.Error?.Message;
                        result = new ServiceResult<List<ContactModel>>()
                        {
                            Status = StatusType.Failed,
                            Message = errorMsg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                // Network or deserialisation failures surface only as a Failed status carrying the
                // exception message; nothing is logged here, unlike in LoadMoreContact.
                result = new ServiceResult<List<ContactModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Gets the Contact By Id.
        /// </summary>
        /// <returns>The contact by identifier.</returns>
        public async Task<ServiceResult<ContactModel>> GetContactById(int contactId)
        {
            // Stays null when PostAsync returns null.
            ServiceResult<ContactModel> objContactModel = null;
            try
            {
                var request = new ContactRequest();
                var payload = request.ContactRequestPayload(contactId);
                // The model name is formatted into the read endpoint, while the create, write and
                // unlink calls below spell the same model name directly in their paths.
                var urlFormat = string.Format("web/dataset/call_kw/{0}/read", "res.partner");
                var result = await PostAsync<ServiceResult<List<ContactModel>>>(urlFormat, payload);
                if (result != null)
                {
                    if (result.Error != null)
                    {
                        var errorMsg = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        objContactModel = new ServiceResult<ContactModel>()
                        {
                            Status = StatusType.Failed,
                            Message = errorMsg
                        };
                    }
                    else
                    {
                        // Only the first record of the read is kept; an empty reply gives Success
                        // with a null Result.
                        objContactModel = new ServiceResult<ContactModel>()
                        {
                            Status = StatusType.Success,
                            Result = result.Result.FirstOrDefault()

                        };
                        // The local row is deleted before any reinsert. When the server returns no
                        // record, the contact therefore also disappears locally; when it returns
                        // one, InsertOrReplace stores the fresh copy.
                        DataManager<ContactModel>.Instance.Delete(contactId);
                        if (objContactModel.Result != null)
                            DataManager<ContactModel>.Instance.InsertOrReplace(objContactModel.Result);
                    }
                }

            }
            catch (Exception ex)
            {
                objContactModel = new ServiceResult<ContactModel>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objContactModel;
        }

        /// <summary>
        /// Create Contact
        /// </summary>
        /// <returns>Whether the contact was created.</returns>
        public async Task<ServiceResult<bool>> CreateContact(CreateContactRequest createContact, int SelectedBranchId = 0)
        {
            // Stays null when PostAsync returns null.
            ServiceResult<bool> objContactModel = null;
            try
            {
                var request = new ContactRequest();
                // A SelectedBranchId of 0, the default, is passed on unchanged; what it means for
                // the payload is decided inside CreateContactRequestPayload.
                var payload = request.CreateContactRequestPayload(createContact, SelectedBranchId);


                // The create endpoint replies with the new record's integer id.
                var response = await PostAsync<ServiceResult<int>>("web/dataset/call_kw/res.partner/create", payload);
                if (response != null)
                {
                    if (response.Error == null)
                    {
                        // An id of 0 or less counts as failure and carries no message, only Result
                        // false.
                        if (response.Result > 0)
                        {
                            // The new contact is fetched back by id so the local store holds the
                            // server's copy. The outcome of that read is not checked, so Success
                            // is returned even if the refresh fails.
                            await GetContactById(response.Result);
                            objContactModel = new ServiceResult<bool>()
                            {
                                Status = StatusType.Success,
                                Result = true
                            };
                        }
                        else
                            objContactModel = new ServiceResult<bool>()
                            {
                                Status = StatusType.Failed,
                                Result = false
                            };
                    }
                    else
                    {
                        var errorMsg = response.Error?.Data?.Arguments.Count > 0 ? response.Error?.Data?.Arguments[0] : response.Error?.Message;
                        objContactModel = new ServiceResult<bool>()
                        {
                            Status = StatusType.Failed,
                            Message = errorMsg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objContactModel = new ServiceResult<bool>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objContactModel;
        }

        /// <summary>
        /// Update Contact By Id.
        /// </summary>
        /// <returns>Whether the contact was updated.</returns>
        public async Task<ServiceResult<bool>> UpdateContact(int contactId, CreateContactRequest createContact, int SelectedBranchId = 0)
        {
            // Stays null when PostAsync returns null.
            ServiceResult<bool> objContactModel = null;
            try
            {
                var request = new ContactRequest();
                var payload = request.UpdateContactRequestPayload(contactId, createContact, SelectedBranchId);

                // The write endpoint replies with a boolean that is passed through as the Result.
                var result = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/res.partner/write", payload);
                if (result != null)
                {
                    if (result.Error == null)
                    {
                        // The contact is reloaded before the result is built, so the store
                        // reflects the write when this method returns. A failed reload does not
                        // change the returned value.
                        await GetContactById(contactId);
                        objContactModel = new ServiceResult<bool>()
                        {
                            Status = StatusType.Success,
                            Result = result.Result
                        };
                    }
                    else
                    {
                        var errorMsg = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        objContactModel = new ServiceResult<bool>()
                        {
                            Status = StatusType.Failed,
                            Message = errorMsg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objContactModel = new ServiceResult<bool>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objContactModel;
        }

        /// <summary>
        /// Deletes the Contact.
        /// </summary>
        /// <param name="contactId">Contact identifier.</param>
        public async Task<ServiceResult<bool>> DeleteContact(int contactId)
        {
            // Stays null when PostAsync returns null.
            ServiceResult<bool> objDeleted = null;
            try
            {
                var request = new ContactRequest();
                var payload = request.DeleteRequestPayload(contactId);
                var result = await PostAsync<ServiceResult<bool>>("web/dataset/call_kw/res.partner/unlink", payload);
                if (result != null)
                {
                    if (result.Error == null)
                    {
                        // The deserialised reply object is returned as it arrived, so its Status
                        // comes from the reply rather than being set here as in the other
                        // branches.
                        objDeleted = result;

                        // The local row is removed only after the server reports no error, so a
                        // failed server delete leaves the store as it was.
                        DataManager<ContactModel>.Instance.DeleteById(contactId);
                    }
                    else
                    {
                        var errorMsg = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        objDeleted = new ServiceResult<bool>()
                        {
                            Status = StatusType.Failed,
                            Message = errorMsg
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                objDeleted = new ServiceResult<bool>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objDeleted;
        }


        /// <summary>
        /// Get Contact Tags
        /// </summary>
        public async Task<ServiceResult<List<ContactTagModel>>> GetAllContactTags()
        {
            // Awaiting inside the using block keeps the TagService alive until GetAllTags
            // completes; it is disposed right after.
            using (var tagService = new TagService<ContactTagModel>())
            {
                return await tagService.GetAllTags(ModuleTypes.Contact);
            }
        }

        /// <summary>
        /// Create Contact tag
        /// </summary>
        public async Task<ServiceResult<ContactTagModel>> CreateContactTag(string name)
        {
            // Tags are created under the Contact module type, and the TagService's result is
            // returned unchanged.
            using (var tagService = new TagService<ContactTagModel>())
            {
                return await tagService.CreateTag(name, ModuleTypes.Contact);
            }
        }

        /// <summary>
        /// Gets the country
        /// </summary>
        /// <returns>The country</returns>
        public async Task<ServiceResult<List<CountryModel>>> GetCountry()
        {
            // Stays null when PostAsync returns null.
            ServiceResult<List<CountryModel>> objModel = null;
            try
            {
                var request = new ContactRequest();
                var payload = request.CountryPayload();
                // name_search replies with a list of pairs, each an id followed by a display name,
                // which are read here by position.
                var result = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/res.country/name_search", payload);
                if (result != null)
                {
                    if (result.Error == null)
                    {
                        var countryList = new List<CountryModel>();
                        foreach (var obj in result.Result)
                        {
                            // Each element is turned into a JArray. Index 0 is converted with
                            // Convert.ToInt32, and a missing index 1 gives an empty title; for
                            // example, a pair of 7 and a name yields Id 7 with that name as Title.
                            var jArray = JArray.FromObject(obj);
                            countryList.Add(new CountryModel()
                            {
                                Id = Convert.ToInt32(jArray[0].ToString()),
                                Title = jArray.Count > 1 ? jArray[1].ToString() : string.Empty,
                            });
                        }
                        // An empty reply still counts as Success but carries the localized
                        // noRecordFound message.
                        objModel = new ServiceResult<List<CountryModel>>()
                        {
                            Status = StatusType.Success,
                            Result = countryList,
                            Message = result.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty
                        };
                        // Unlike contacts, the country store is cleared and rewritten from this
                        // reply, so after a successful call it mirrors exactly what the server
                        // returned; an empty reply leaves it empty.
                        DataManager<CountryModel>.Instance.DeleteAll();
                        if (objModel?.Result?.Count > 0)
                        {
                            DataManager<CountryModel>.Instance.InsertAll(objModel.Result);
                        }
                    }
                    else
                    {
                        var errorMsg = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        objModel = new ServiceResult<List<CountryModel>>()
                        {
                            Status = StatusType.Failed,
                            Message = errorMsg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<CountryModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }

        /// <summary>
        /// Gets the state
        /// </summary>
        /// <param name="countryId">The countryId</param>
        /// <returns>The State</returns>
        public async Task<ServiceResult<List<StateModel>>> GetState(int countryId = 0)
        {
            // Stays null when PostAsync returns null.
            ServiceResult<List<StateModel>> objModel = null;
            try
            {
                var request = new ContactRequest();
                // The default countryId of 0 is sent as is; StatePayload decides how it narrows
                // the search.
                var payload = request.StatePayload(countryId);
                var result = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/res.country.state/name_search", payload);
                if (result != null)
                {
                    if (result.Error == null)
                    {
                        var stateList = new List<StateModel>();
                        foreach (var obj in result.Result)
                        {
                            // Pairs are parsed exactly as for countries: an id at index 0, and a
                            // title at index 1 only when it is present.
                            var jArray = JArray.FromObject(obj);
                            stateList.Add(new StateModel()
                            {
                                Id = Convert.ToInt32(jArray[0].ToString()),
                                Title = jArray.Count > 1 ? jArray[1].ToString() : string.Empty
                            });
                        }
                        objModel = new ServiceResult<List<StateModel>>()
                        {
                            Status = StatusType.Success,
                            Result = stateList,
                            Message = result.Result?.Count == 0 ? LocalizationResources.noRecordFound : string.Empty
                        };
                        // Clears and rewrites the whole state store, so states loaded for one
                        // country are replaced by the next successful call, even if that call was
                        // for another country.
                        DataManager<StateModel>.Instance.DeleteAll();
                        if (objModel?.Result?.Count > 0)
                        {
                            DataManager<StateModel>.Instance.InsertAll(objModel.Result);
                        }
                    }
                    else
                    {
                        var errorMsg = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        objModel = new ServiceResult<List<StateModel>>()
                        {
                            Status = StatusType.Failed,
                            Message = errorMsg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<StateModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }

        /// <summary>
        /// Filter the Contact.
        /// </summary>
        /// <returns>The filtered contacts.</returns>
        public async Task<ServiceResult<List<ContactModel>>> FilterContact(List<ContactFilterType> filterTypes)
        {
            // Stays null when PostAsync returns null.
            ServiceResult<List<ContactModel>> objModel = null;
            try
            {
                var request = new ContactRequest();
                // Filtering runs on the server with a payload built from the filter types.
                var payload = request.SearchPayload(filterTypes);
                var result = await PostAsync<ServiceResult<ProjectResponse<ContactModel>>>("web/dataset/search_read", payload);

                if (result != null)
                {
                    if (result.Error == null)
                    {
      
                        // Matching records are returned but not written to the local store, so a
                        // filtered view does not alter the cached contact list.
                        objModel = new ServiceResult<List<ContactModel>>()
                        {
                            Status = StatusType.Success,
                            Result = result.Result.Records,                          
                        };
                    }
                    else
                    {
                        var errorMsg = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        objModel = new ServiceResult<List<ContactModel>>()
                        {
                            Status = StatusType.Failed,
                            Message = errorMsg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<List<ContactModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }
            return objModel;
        }

        /// <summary>
        /// GetCompanyDefault
        /// </summary>
        public async Task<ServiceResult<CompanyDefaultModel>> GetCompanyDefault(int companyId)
        {
            // Stays null when PostAsync returns null.
            ServiceResult<CompanyDefaultModel> objModel = null;
            try
            {
                var request = new ContactRequest();
                var payload = request.GetCompanyDefaultPayload(companyId);
                // Sends an onchange call with a payload built from companyId; the reply is
                // deserialised directly into CompanyDefaultModel and passed through.
                var result = await PostAsync<ServiceResult<CompanyDefaultModel>>("web/dataset/call_kw/res.partner/onchange", payload);
                if (result != null)
                {
                    if (result.Error == null)
                    {
                        objModel = new ServiceResult<CompanyDefaultModel>()
                        {
                            Status = StatusType.Success,
                            Result = result.Result
                        };
                    }
                    else
                    {
                        var errorMsg = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                        objModel = new ServiceResult<CompanyDefaultModel>()
                        {
                            Status = StatusType.Failed,
                            Message = errorMsg
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                objModel = new ServiceResult<CompanyDefaultModel>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objModel;
        }


        /// <summary>
        /// GetBranchIDsListOnchange
        /// </summary>
        public async Task<ServiceResult<BranchResponse>> GetBranchIDsListOnchange()
        {
            // Unlike most methods here, this one decides success from the presence of a Result.
            ServiceResult<BranchResponse> objBranchIDsListModel = null;
            try
            {
                var request = new ContactRequest();
                var payload = request.OnchangeBranchIDsListRequestPayload();

                var result = await PostAsync<ServiceResult<BranchResponse>>("web/dataset/call_kw/res.partner/onchange", payload);
                // Success requires only a non-null Result, so a reply carrying both an error and a
                // result is still treated as success.
                if (result != null && result.Result != null)
                {
                    objBranchIDsListModel = new ServiceResult<BranchResponse>()
                    {
                        Status = StatusType.Success,
                        Result = result.Result
                    };
                }
                else
                {
                    var errorMsg = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                    objBranchIDsListModel = new ServiceResult<BranchResponse>()
                    {
                        Status = StatusType.Failed,
                        Message = errorMsg
                    };
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown while building the payload, posting, or reading the error
                // become a Failed result with the exception message.
                objBranchIDsListModel = new ServiceResult<BranchResponse>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objBranchIDsListModel;

        }


        /// <summary>
        /// Posts a res.branch name_search with a payload built from Branch_id, and maps each
        /// id/title pair in the reply to a BaseTitleModel.
        /// </summary>
        public async Task<ServiceResult<List<BaseTitleModel>>> GetBranch(List<int> Branch_id)
        {
            ServiceResult<List<BaseTitleModel>> objTaskModel = null;
            try
            {
                var request = new ContactRequest();
                var payload = request.BranchRequestPayload(Branch_id);


                var result = await PostAsync<ServiceResult<List<object>>>("web/dataset/call_kw/res.branch/name_search", payload);
                if (result != null && result.Result != null)
                {
                    var branchList = new List<BaseTitleModel>();
                    foreach (var obj in result.Result)
                    {
                        // Each element is re-parsed from its string form with JArray.Parse, unlike
                        // the FromObject conversion used for countries and states; elements that
                        // parse to an empty array are skipped.
                        var jArray = JArray.Parse(obj.ToString());
                        if (jArray?.Count > 0)
                        {
                            var taskBaseDetail = new BaseTitleModel()
                            {
                                Id = Convert.ToInt32(jArray[0].ToString()),
                                Title = jArray[1].ToString(),
                            };
                            branchList.Add(taskBaseDetail);
                        }
                        // The result object is rebuilt after every element around the same growing
                        // list, so after the loop it holds all parsed branches; with an empty
                        // reply list it stays null.
                        objTaskModel = new ServiceResult<List<BaseTitleModel>>()
                        {
                            Status = StatusType.Success,
                            Result = branchList,
                        };
                    }
                }
                else
                {
                    var errorMsg = result.Error?.Data?.Arguments.Count > 0 ? result.Error?.Data?.Arguments[0] : result.Error?.Message;
                    objTaskModel = new ServiceResult<List<BaseTitleModel>>()
                    {
                        Status = StatusType.Failed,
                        Message = errorMsg
                    };
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a malformed pair, replaces the whole result
                // with a Failed status, so branches parsed before the failure are not returned.
                objTaskModel = new ServiceResult<List<BaseTitleModel>>()
                {
                    Status = StatusType.Failed,
                    Message = ex?.Message
                };
            }

            return objTaskModel;

        }


    }
}
