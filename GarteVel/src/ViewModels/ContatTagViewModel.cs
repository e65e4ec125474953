/*
 * Keeps the contact tag list for a tag picker. Items is read lazily from the local DataManager
 * store, and FilterData derives FilterItems from it by a name search. LoadTagAsync and
 * CreateTagAsync call ContactService and then reread the store. After a successful load
 * FilterItems is reset to the whole list, so any search text applied earlier is dropped.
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
    public class ContatTagViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing list for Items. While it is null the next read of Items loads the store again,
        /// so assigning null forces a reload.
        /// </summary>
        public List<ContactTagModel> _items { get; set; }
        public List<ContactTagModel> Items
        {
            get
            {
                if (_items== null)
                {
                    _items = DataManager<ContactTagModel>.Instance.GetAll();
                }
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        public List<ContactTagModel> FilterItems { get; set; }

        public List<ContactTagModel> SelectedTagItems { get; set; }
        
        public ContatTagViewModel()
        {
            FilterItems = new List<ContactTagModel>();
            SelectedTagItems = new List<ContactTagModel>();
        }

        /// <summary>
        /// Matches a case-insensitive substring of Name, so searching "vip" keeps a tag named "VIP
        /// Client". With no search text, FilterItems becomes the same list object as Items, not a
        /// copy. A tag with a null Name throws inside the query; the exception is logged and
        /// FilterItems keeps its previous value.
        /// </summary>
        public void FilterData(string searchText = "")
        {
            try
            {
                if (!searchText.IsEmpty())
                {
                    FilterItems = Items.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    FilterItems = Items;
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public async Task LoadTagAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (ContactService objService = new ContactService())
                {
                    ServiceResult<List<ContactTagModel>> objServiceResult = await objService.GetAllContactTags();

                    if (objServiceResult != null)
                    {
                        // On success the list is reread from the local store rather than taken
                        // from objServiceResult.Result, then filtered with empty search text. A
                        // null result leaves both lists as they were and shows no alert.
                        if (objServiceResult.Status == StatusType.Success)
                        {
                            Items = DataManager<ContactTagModel>.Instance.GetAll();
                            FilterData();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceResult.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task<bool> CreateTagAsync(string tag)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return false;
                }

                // The indicator is dismissed right after the call returns and again in the catch,
                // so it does not stay up when the call throws.
                LoadingIndicator.Show("Loading...");

                using (ContactService objService = new ContactService())
                {
                    ServiceResult<ContactTagModel> objServiceResult = await objService.CreateContactTag(tag);

                    LoadingIndicator.Dismiss();

                    if (objServiceResult != null)
                    {
                        if (objServiceResult.Status == StatusType.Success)
                        {
                            // Items and FilterItems are refreshed before true is returned. A
                            // reload that finds no network or fails does not change the true
                            // result.
                            await LoadTagAsync();
                            return true;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceResult.Message, "", LocalizeStrings.LocalizationResources.oops);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
               ex.LogException();
               LoadingIndicator.Dismiss();
            }

            return false;
        }
    }
}
