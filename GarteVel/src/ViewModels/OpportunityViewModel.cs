/*
 * Keeps two lists of sales-channel users and several lists of opportunities, and answers search,
 * stage filtering and grouping over them. Opportunities come from the local DataManager store or
 * from OpportunityService. Group headers come from a separate grouping call. FilterOpportunityData
 * rebuilds FilterOpportunityItems from OpportunityModelItems, narrowed by the inherited RefId.
 * FilterByStage and GetListGroupBy both call it first, so each of them starts from the full list
 * and drops any earlier search. GetListGroupBy returns nothing until
 * LoadOpportunityGroupByStagesApiAsync has stored headers. Failures are logged through
 * LogException and swallowed, and server errors show an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class OpportunityViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the full sales-channel list; FilterData and ClearData work on it, and FilterItems
        /// holds the subset that matches the search.
        /// </summary>
        public List<UserSearchModel> Items;
        public List<UserSearchModel> FilterItems;
        /// <summary>
        /// Backing list for OpportunityModelItems. The load methods write to it directly, which
        /// skips the lazy read from the store.
        /// </summary>
        public List<OpportunityModel> _opportunityitems { get; set; }
        /// <summary>
        /// Group headers from the grouping call. Each has a StateId and a StateName, and
        /// GetListGroupBy turns each one into a bucket.
        /// </summary>
        public List<OpportunityGroupByStagesModel> _opportunityOpportunityGroupByStagesitem { get; set; }

        public List<OpportunityModel> OpportunityModelItems
        {
            get
            {
                // Loads from the local store only while the list is null. An empty list counts as
                // loaded and is not read again, and a null set by FilterAPIAsync causes a fresh
                // read on the next access.
                if (_opportunityitems == null)
                {
                    _opportunityitems = DataManager<OpportunityModel>.Instance.GetAll();
                }
                return _opportunityitems;
            }
            set
            {
                _opportunityitems = value;
            }
        }

        public List<OpportunityModel> FilterOpportunityItems { get; set; }

        /// <summary>
        /// In every assignment shown here, the filter lists end up as separate lists built by
        /// ToList or new. Clearing them therefore does not empty Items or OpportunityModelItems
        /// through a shared reference, though Items itself is cleared directly.
        /// </summary>
        public void ClearData()
        {
            Items.Clear();
            FilterItems.Clear();
            FilterOpportunityItems.Clear();
        }

        public OpportunityViewModel()
        {
            Items = new List<UserSearchModel>();
            FilterItems = new List<UserSearchModel>();
            FilterOpportunityItems = new List<OpportunityModel>();
        }

        /// <summary>
        /// The search ignores case because both sides are lowered, and users with a null or empty
        /// Name are left out. For example, "ann" matches "Joanna". An empty search copies every
        /// user, and the OrderBy with ToList makes FilterItems a new list sorted by Id rather than
        /// Items itself.
        /// </summary>
        public void FilterData(string searchText = "")
        {
            try
            {
                if (!searchText.IsEmpty())
                {
                    FilterItems = Items.Where(x => !string.IsNullOrEmpty(x.Name) && (x.Name.ToLower().Contains(searchText.ToLower()))).ToList();
                }
                else
                {
                    FilterItems = Items;
                }
                FilterItems = FilterItems.OrderBy(x => x.Id).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The stage parameter holds the group label to match, and groupByType chooses which
        /// opportunity field is compared with it. The checks are independent ifs, but groupByType
        /// equals only one value, so at most one field filter runs. The search filter and the sort
        /// by StageId and then CreatedDate follow it.
        /// </summary>
        public void FilterByStage(string stage, string searchText, GroupByType groupByType = GroupByType.stage_id)
        {
            try
            {
                // Resets FilterOpportunityItems to every opportunity of the current RefId, so
                // repeated calls do not narrow an already filtered list.
                FilterOpportunityData("");
                if (groupByType == GroupByType.stage_id)
                {
                    FilterOpportunityItems = FilterOpportunityItems.Where(x => x.StageName.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.user_id)
                {
                    FilterOpportunityItems = FilterOpportunityItems.Where(x => x.UserName.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.team_id)
                {
                    FilterOpportunityItems = FilterOpportunityItems.Where(x => x.SalesChannelName.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.country_id)
                {
                    // Turns the localized Undefined label into an empty string, so that group is
                    // compared with a blank country name rather than the label text.
                    stage = stage.ToLower().Equals(LocalizationResources.Undefined.ToLower()) ? "" : stage;
                    FilterOpportunityItems = FilterOpportunityItems.Where(x => x.CountryName.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.campaign_id)
                {
                    FilterOpportunityItems = FilterOpportunityItems.Where(x => x.CampaignName.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.medium_id)
                {
                    FilterOpportunityItems = FilterOpportunityItems.Where(x => x.MediumName.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.source_id)
                {
                    FilterOpportunityItems = FilterOpportunityItems.Where(x => x.SourceName.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.create_date_month)
                {
                    FilterOpportunityItems = FilterOpportunityItems.Where(x => x.CreateDate.EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.date_deadline)
                {
                    // Deadlines equal to the Undefined label are compared as they are. Any other
                    // deadline is parsed with Convert.ToDateTime and formatted as the full month
                    // name and four-digit year in the current culture before it is compared. If a
                    // value cannot be parsed, the exception is caught below, and
                    // FilterOpportunityItems stays as the unfiltered list from the reset.
                    FilterOpportunityItems = FilterOpportunityItems.Where(x => (x.DateDeadline.Equals(LocalizationResources.Undefined) ? x.DateDeadline : Convert.ToDateTime(x.DateDeadline).ToString("MMMMM yyyy")).EqualsIgnoreCase(stage)).ToList();
                }
                if (groupByType == GroupByType.lost_reason)
                {
                    FilterOpportunityItems = FilterOpportunityItems.Where(x => x.LostreasonName.EqualsIgnoreCase(stage)).ToList();
                }
                if (!searchText.IsEmpty())
                {
                    FilterOpportunityItems = FilterOpportunityItems.Where(x => !string.IsNullOrEmpty(x.Name) && (x.Name.ToLower().Contains(searchText.ToLower()))).ToList();
                }
                FilterOpportunityItems = FilterOpportunityItems.OrderBy(x => x.StageId).ThenBy(x => x.CreatedDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns one bucket per stored header, in header order, labelled with the header's
        /// StateName. An opportunity joins a bucket when the field chosen by groupByType matches
        /// the header. Returns an empty list when no headers are loaded or when groupByType is not
        /// one of the branches below.
        /// </summary>
        public List<GroupByDictionary> GetListGroupBy(GroupByType groupByType = GroupByType.stage_id)
        {
            FilterOpportunityData("");
            List<GroupByDictionary> lstdict = new List<GroupByDictionary>();
            if (_opportunityOpportunityGroupByStagesitem == null)
            {
                return lstdict;
            }
            var opportunitylist = FilterOpportunityItems.OrderBy(x => x.StageId).ThenBy(x => x.CreatedDate).ToList();
            if (groupByType == GroupByType.stage_id)
            {
                // Id-based groups compare the string forms of both values. For example, StageId 3
                // matches StateId 3 because "3" equals "3".
                lstdict = _opportunityOpportunityGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstOpportunity = opportunitylist.Where(x => x.StageId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.user_id)
            {
                lstdict = _opportunityOpportunityGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstOpportunity = opportunitylist.Where(x => x.UserId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.team_id)
            {
                lstdict = _opportunityOpportunityGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstOpportunity = opportunitylist.Where(x => x.SalesChannelId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.country_id)
            {
                lstdict = _opportunityOpportunityGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstOpportunity = opportunitylist.Where(x => x.CountryId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.campaign_id)
            {
                lstdict = _opportunityOpportunityGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstOpportunity = opportunitylist.Where(x => x.CampaignId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.medium_id)
            {
                lstdict = _opportunityOpportunityGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstOpportunity = opportunitylist.Where(x => x.MediumId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.source_id)
            {
                lstdict = _opportunityOpportunityGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstOpportunity = opportunitylist.Where(x => x.SourceId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.create_date_month)
            {
                // Month and deadline groups compare the opportunity's raw string with the header's
                // StateName. No date formatting is applied, unlike in FilterByStage.
                lstdict = _opportunityOpportunityGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstOpportunity = opportunitylist.Where(x => x.CreateDate.Equals(k.StateName.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.date_deadline)
            {
                lstdict = _opportunityOpportunityGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstOpportunity = opportunitylist.Where(x => x.DateDeadline.Equals(k.StateName.ToString())).ToList()
                }).ToList();
            }
            else if (groupByType == GroupByType.lost_reason)
            {
                lstdict = _opportunityOpportunityGroupByStagesitem.Select((k, i) => new GroupByDictionary
                {
                    keys = k.StateName,
                    lstOpportunity = opportunitylist.Where(x => x.LostreasonId.ToString().Equals(k.StateId.ToString())).ToList()
                }).ToList();
            }
            // Drops headers that matched no opportunity, so only non-empty groups reach the
            // caller.
            lstdict = lstdict.Where(x => x.lstOpportunity.Count > 0).ToList();
            return lstdict;
        }
        /// <summary>
        /// A positive RefId keeps only opportunities whose PartnerId equals it, and zero or less
        /// keeps all. Reading OpportunityModelItems may load the store first. The final sort
        /// produces a new list, so the cached source is never the filtered list itself.
        /// </summary>
        public void FilterOpportunityData(string searchText = "")
        {
            try
            {
                if (RefId > 0)
                {
                    FilterOpportunityItems = OpportunityModelItems.Where(x => x.PartnerId == RefId).ToList();
                }
                else
                {
                    FilterOpportunityItems = OpportunityModelItems;
                }
                if (!searchText.IsEmpty())
                {
                    FilterOpportunityItems = FilterOpportunityItems.Where(x => !string.IsNullOrEmpty(x.Name) && (x.Name.ToLower().Contains(searchText.ToLower()))).ToList();
                }
                FilterOpportunityItems = FilterOpportunityItems.OrderBy(x => x.StageId).ThenBy(x => x.CreatedDate).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure, alerting and
        /// returning false without a network call. For example, UserId 0 shows SelectSalesperson
        /// even if the sales channel is also missing. A customer is required only when Action
        /// equals the Exist action name, compared without regard to case.
        /// </summary>
        public async Task<bool> ConvertToOpportunityAPIAsync(ConvertToOpportunityRequest request, int leadid)
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                if (request.UserId == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectSalesperson, "", "");
                    tcs.SetResult(false);
                }
                else if (request.SaleChannelId == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectSaleschannel, "", "");
                    tcs.SetResult(false);
                }
                else if (request.Action.EqualsIgnoreCase(OpportunityAction.Exist.ToString()) && request.PartnerId == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectCustomer, "", "");
                    tcs.SetResult(false);
                }
                else if (ConnectivityHelper.IsNetworkAvailable(true))
                {
                    LoadingIndicator.Show("Loading...");
                    using (var objService = new OpportunityService())
                    {
                        // The loading indicator is dismissed as soon as the call returns, and the
                        // catch below dismisses it again if the call throws.
                        var objItem = await objService.ConvertToOpportunity(leadid, request);
                        LoadingIndicator.Dismiss();
                        if (objItem != null)
                        {
                            if (objItem.Status.Equals(StatusType.Success))
                            {
                                tcs.SetResult(true);
                            }
                            else
                            {
                                tcs.SetResult(false);
                                // The result is set before the alert is shown, but an awaiting
                                // caller only resumes after this method returns.
                                NotifierHelper.ShowAlert(objItem.Message, "", "");
                            }
                        }
                    }
                }
                else
                {
                    tcs.SetResult(false);
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
            // Covers the paths that never set a result, such as a null response or a caught
            // exception, so the awaited task always completes, with false in those cases. The Try
            // form leaves any earlier result unchanged.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Does nothing when there is no network. On success, Items is replaced by the server list
        /// sorted by Id, and FilterData runs with no search to fill FilterItems. On a server error,
        /// both lists keep their previous contents.
        /// </summary>
        public async Task LoadSalesChannelApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (var objUserService = new LeadService())
                {
                    var objUserList = await objUserService.GetSalesChannel();
                    if (objUserList != null)
                    {
                        if (objUserList.Result != null && objUserList.Status == StatusType.Success)
                        {
                            Items = objUserList.Result.OrderBy(x => x.Id).ToList();
                            this.FilterData();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objUserList.Message, "", "");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public OpportunityCustomerModel OpportunityCustomer { get; set; }

        /// <summary>
        /// On success, stores the result in OpportunityCustomer. On a server error or a null
        /// response, the previous customer stays in place.
        /// </summary>
        public async Task LoadCustomerApiAsync(int Itemid = 0)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                var tcs = new TaskCompletionSource<bool>();
                using (var objUserService = new LeadService())
                {
                    var objGroups = await objUserService.GetCustomer(Itemid);
                    if (objGroups != null)
                    {
                        if (objGroups.Result != null && objGroups.Status == StatusType.Success)
                        {
                            OpportunityCustomer = objGroups.Result;
                            tcs.SetResult(true);
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objGroups.Message, "", "");
                            tcs.SetResult(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Starts with a new empty BaseTitleModel and returns it unchanged when offline, on a null
        /// response, on a server error or after an exception. Only a successful response replaces
        /// it with the server's result.
        /// </summary>
        public async Task<BaseTitleModel> LoadGetUserApiAsync(int UserID = 0, bool isSalesChannel = false, bool isPatner = false)
        {
            var objBaseItem = new BaseTitleModel();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return objBaseItem;
                }

                var tcs = new TaskCompletionSource<bool>();
                using (var objUserService = new LeadService())
                {
                    var objGroups = await objUserService.GetUserByID(UserID, isSalesChannel, isPatner);
                    if (objGroups != null)
                    {
                        if (objGroups.Result != null && objGroups.Status == StatusType.Success)
                        {
                            objBaseItem = objGroups.Result;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objGroups.Message, "", "");
                            tcs.SetResult(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return objBaseItem;
        }

        /// <summary>
        /// Passes the inherited RefId, the activity flag and the filter list to the service. On
        /// success, it reads the opportunities back from the local store rather than from the
        /// response's Result. It then rebuilds FilterOpportunityItems with no search.
        /// </summary>
        public async Task LoadOpportunityApiAsync(bool isFromActivity = false, List<PipelineFilterType> lstFilterType = null)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (var objService = new OpportunityService())
                {
                    var objDashboard = await objService.GetOpportunities(RefId, isFromActivity, lstFilterType);
                    if (objDashboard != null)
                    {
                        if (objDashboard.Result != null && objDashboard.Status == StatusType.Success)
                        {
                            _opportunityitems = DataManager<OpportunityModel>.Instance.GetAll();
                            FilterOpportunityData();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objDashboard.Message, "", "");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// On success, replaces the headers that GetListGroupBy uses. On failure or when offline,
        /// the previous headers stay in place. Call it before GetListGroupBy with the same
        /// groupByType so that headers and matching field agree.
        /// </summary>
        public async Task LoadOpportunityGroupByStagesApiAsync(GroupByType groupByType)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (var objService = new OpportunityService())
                {
                    var objDashboard = await objService.GetOpportunitiesGroupByStages(groupByType);
                    if (objDashboard != null)
                    {
                        if (objDashboard.Result != null && objDashboard.Status == StatusType.Success)
                        {
                            _opportunityOpportunityGroupByStagesitem = objDashboard.Result;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objDashboard.Message, "", "");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// On success, replaces the cached opportunities with the server's filtered list, but does
        /// not rebuild FilterOpportunityItems. A caller must run FilterOpportunityData,
        /// FilterByStage or GetListGroupBy afterwards to see the new list. Only Status is checked,
        /// so a null Result leaves the cache null, and the next read reloads it from the store.
        /// </summary>
        public async Task FilterAPIAsync(List<PipelineFilterType> filterTypes, bool isFromActivity = false)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (var objService = new OpportunityService())
                {
                    var objDashboard = await objService.FilterOpportunity(filterTypes, isFromActivity);
                    if (objDashboard != null)
                    {
                        if (objDashboard.Status.Equals(StatusType.Success))
                        {
                            _opportunityitems = objDashboard.Result;
                            // Resets the user filter to a copy of every user, which drops any
                            // previous user search.
                            FilterItems = Items.ToList();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objDashboard.Message, "", "");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
