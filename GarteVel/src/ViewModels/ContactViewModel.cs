/*
 * Lists contacts sorted by display name and filters them by search text or by server-side filters.
 * Items holds the full sorted list from the local DataManager store. FilterItems is what is shown;
 * FilterData rebuilds it, and each load replaces it. LoadAPIAsync refreshes from the store once
 * ContactService reports success, while FilterAPIAsync shows the service result directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class ContactViewModel : BaseViewModel
    {

        public List<ContactModel> _items { get; set; }
        /// <summary>
        /// On first read this loads every stored contact ordered by DisplayName; assigning null
        /// forces a reload.
        /// </summary>
        public List<ContactModel> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = DataManager<ContactModel>.Instance.GetAll().OrderBy(x=>x.DisplayName).ToList();
                }
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        public List<ContactModel> FilterItems { get; set; }

        /// <summary>
        /// FilterItems starts empty so LoadAPIAsync can read its Count before any data is shown.
        /// </summary>
        public ContactViewModel()
        {
            FilterItems = new List<ContactModel>();
        }

        #region "Method"

        /// <summary>
        /// Matches a case-insensitive substring of DisplayName, then drops entries with an empty
        /// DisplayName in both branches. The result is a new list, so Items itself is unchanged.
        /// For example, searchText "an" matches both "Anna" and "Dan".
        /// </summary>
        public void FilterData(string searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                FilterItems = Items.Where(x => x.DisplayName != null && x.DisplayName.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                FilterItems = Items;
            }

            FilterItems = FilterItems.Where(x => !x.DisplayName.IsEmpty()).ToList();
        }

        public async Task LoadAPIAsync(bool isFromActivity = false,List<InvoiceFilterType> filterTypes = null,int offset =0, APIGetType getType = APIGetType.FirstTime)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (var objService = new ContactService())
                {
                    // The number of contacts currently shown, FilterItems.Count, is passed to
                    // GetContacts along with the filter types and getType.
                    var objServiceData = await objService.GetContacts(isFromActivity,filterTypes,FilterItems.Count,getType);
                    if (objServiceData != null)
                    {
                        if (objServiceData.Status.Equals(StatusType.Success))
                        {
                            // The store is re-read and sorted, and FilterItems is reset to a copy
                            // of it, which discards any current search.
                            _items = DataManager<ContactModel>.Instance.GetAll().OrderBy(x=>x.DisplayName).ToList();
                            FilterItems = Items.ToList();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceData.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async System.Threading.Tasks.Task FilterAPIAsync(List<ContactFilterType> filterTypes)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (var objService = new ContactService())
                {
                    var objServiceData = await objService.FilterContact(filterTypes);
                    if (objServiceData != null)
                    {
                        if (objServiceData.Status.Equals(StatusType.Success))
                        {
                            // The service result replaces Items in the order it was returned,
                            // without the DisplayName sorting used elsewhere, and FilterItems
                            // becomes a copy of it.
                            _items = objServiceData.Result;
                            FilterItems = Items.ToList();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceData.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
