/*
 * Keeps two independent searchable lists, users and companies, each with a source list, a filtered
 * list and a selected Id. LoadUserApiAsync fills Items from UserService and runs FilterData.
 * LoadCompanyAPIAsync fills CompanyNameItems and copies it into FilterCompanyNameItems without
 * filtering. FilterData and FilterCompanyData narrow by a case-insensitive name match, flag the
 * selected entry and sort by Name. Exceptions in these methods are caught and logged, never
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class SearchDataViewModel : BaseViewModel
    {
        public List<UserSearchModel> Items;
        public List<UserSearchModel> FilterItems;

        public SearchDataViewModel()
        {
            Items = new List<UserSearchModel>();
            FilterItems = new List<UserSearchModel>();
        }
        public int SelectUserId { get; set; }

        public List<UserSearchModel> CompanyNameItems{ get; set; }
        public List<UserSearchModel> FilterCompanyNameItems { get; set; }
        public int SelectCompanyId { get; set; }

        public void FilterData(string searchText = "")
        {
            try
            {
                if (!searchText.IsEmpty())
                {
                    // Lowering both sides makes the match case-insensitive, so "jo" matches
                    // "John". Null or empty names never match.
                    FilterItems = Items.Where(x => !string.IsNullOrEmpty(x.Name) && x.Name.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    // This shares Items' instance. The later OrderBy/ToList builds a new list, so
                    // Items keeps its order, but the IsSelected flags set below land on the same
                    // models.
                    FilterItems = Items;
                }

                if (SelectUserId != 0)
                {
                    var index = FilterItems.FindIndex(x => x.Id == SelectUserId);
                    if (index != -1)
                    {
                        // Assigning inside the predicate clears IsSelected on every item in
                        // FilterItems, and the returned list is discarded. Items outside the
                        // current filter keep whatever flag they had.
                        FilterItems.FindAll(x => x.IsSelected = false);
                        FilterItems[index].IsSelected = true;
                    }
                }
                FilterItems = FilterItems.OrderBy(x => x.Name).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void FilterCompanyData(string searchText = "")
        {
            try
            {
                if (!searchText.IsEmpty())
                {
                    // If this is called before LoadCompanyAPIAsync has succeeded, CompanyNameItems
                    // is null. The resulting exception is caught below, and FilterCompanyNameItems
                    // keeps its previous value.
                    FilterCompanyNameItems = CompanyNameItems.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    FilterCompanyNameItems = CompanyNameItems;
                }

                if (SelectCompanyId != 0)
                {
                    // Selection is marked before sorting, so the flag stays with the company's
                    // model when the list is reordered.
                    var index = FilterCompanyNameItems.FindIndex(x => x.Id == SelectCompanyId);
                    if (index != -1)
                    {
                        FilterCompanyNameItems.FindAll(x => x.IsSelected = false);
                        FilterCompanyNameItems[index].IsSelected = true;
                    }
                }
                FilterCompanyNameItems = FilterCompanyNameItems.OrderBy(x => x.Name).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This method is used to fetch the users
        /// </summary>
        /// <returns></returns>
        public async Task LoadUserApiAsync(bool IsQuotation = false)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                using (UserService objUserService = new UserService())
                {
                    // IsQuotation is passed straight to the service, which decides what it changes
                    // in the returned users.
                    var result = await objUserService.GetAllUsers(IsQuotation);
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            Items = result.Result;
                            // Refilters with empty search text, so any text the user typed is not
                            // reapplied until FilterData is called again with it.
                            FilterData();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadCompanyAPIAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }

                using(var objService = new UserService())
                {
                    // An empty name is sent, and narrowing by name is then done locally by
                    // FilterCompanyData.
                    var result = await objService.GetCompanySearchByName(string.Empty);
                    if(result!=null)
                {
                        if(result.Status== StatusType.Success)
                        {
                            CompanyNameItems = result.Result;
                            // This is a separate copy, unsorted and with no selection flag set
                            // until FilterCompanyData runs.
                            FilterCompanyNameItems = CompanyNameItems.ToList<UserSearchModel>();
                    }
                    else
                        {
                            // A failure with an empty message shows no alert.
                            if(!result.Message.IsEmpty())
                            NotifierHelper.ShowAlert(result.Message);
                        }
                    }
                    
                }
            }
            catch(Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }

    }
}
