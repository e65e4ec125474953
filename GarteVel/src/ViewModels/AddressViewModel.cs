/*
 * Supplies country and state pick lists for an address form, filtered by search text and with the
 * current selection marked. CountryItems and StateItems lazily read the local DataManager store.
 * The load methods call ContactService, then re-read the store and reset the filtered lists. Each
 * filter method rebuilds its visible list and sets IsSelected on the entry whose Id equals
 * SelectCountryId or SelectStateId. LoadStateAPIAsync requests states for a given country Id
 * before re-reading the store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class AddressViewModel : BaseViewModel
    {
        public List<CountryModel> _countryitems { get; set; }
        public int SelectCountryId { get; set; }
        /// <summary>
        /// Reads all stored countries on first access; assigning null forces a reload on the next
        /// read.
        /// </summary>
        public List<CountryModel> CountryItems
        {
            get
            {
                if (_countryitems == null)
                {
                    _countryitems = DataManager<CountryModel>.Instance.GetAll();
                }
                return _countryitems;
            }
            set
            {
                _countryitems = value;
            }
        }
        /// <summary>
        /// After an empty search this is the CountryItems list itself, so flag changes made through
        /// it show in both.
        /// </summary>
        public List<CountryModel> CountryFiltertems;

        public List<StateModel> _stateitems { get; set; }
        public int SelectStateId { get; set; }
        public List<StateModel> StateItems
        {

            get
            {
                if (_stateitems == null)
                {
                    _stateitems = DataManager<StateModel>.Instance.GetAll();
                }
                return _stateitems;
            }
            set
            {
                _stateitems = value;
            }
        }
        public List<StateModel> StateFiltertems;

        #region "Method"

        /// <summary>
        /// Matches a case-insensitive substring of Title; an empty searchText shows every country.
        /// </summary>
        public void FilterCountryData(string searchText = "")
        {
            try
            {
                if (!searchText.IsEmpty())
                {
                    CountryFiltertems = CountryItems.Where(x => x.Title.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    CountryFiltertems = CountryItems;
                }

                // A SelectCountryId of zero means nothing is selected, and the flags are left as
                // they are.
                if (SelectCountryId != 0)
                {
                    var index = CountryFiltertems.FindIndex(x => x.Id == SelectCountryId);
                    if (index != -1)
                    {
                        // The assignment inside the predicate sets IsSelected to false on every
                        // item, and the returned empty list is discarded. This clears old marks
                        // before the chosen one is set. If the selected country is filtered out,
                        // no flag changes at all.
                        CountryFiltertems.FindAll(x => x.IsSelected = false);
                        CountryFiltertems[index].IsSelected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Takes the same steps as FilterCountryData, applied to states and keyed on SelectStateId.
        /// </summary>
        public void FilterStateData(string searchText = "")
        {
            try
            {
                if (!searchText.IsEmpty())
                {
                    StateFiltertems = StateItems.Where(x => x.Title.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    StateFiltertems = StateItems;
                }

                if (SelectStateId != 0)
                {
                    var index = StateFiltertems.FindIndex(x => x.Id == SelectStateId);
                    if (index != -1)
                    {
                        StateFiltertems.FindAll(x => x.IsSelected = false);
                        StateFiltertems[index].IsSelected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The response body is not used. On success the countries are re-read from the store and
        /// shown unfiltered with the selection reapplied. A failure message is shown only when it
        /// is non-empty.
        /// </summary>
        public async System.Threading.Tasks.Task LoadCountryAPIAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (var objService = new ContactService())
                {
                    var objServiceData = await objService.GetCountry();
                    if (objServiceData != null)
                    {
                        if(objServiceData.Status == StatusType.Success)
                        {
                            _countryitems = DataManager<CountryModel>.Instance.GetAll();
                            FilterCountryData("");
                        }
                        else
                        {
                            if (!objServiceData.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(objServiceData.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The loading indicator is dismissed only on this exception path; the other paths
                // in this method leave it as it is.
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }
        /// <summary>
        /// countryId goes to ContactService.GetState. StateItems is then reloaded from the store,
        /// and FilterStateData("") reapplies the selected state.
        /// </summary>
        public async System.Threading.Tasks.Task LoadStateAPIAsync(int countryId)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                    return;

                using (var objService = new ContactService())
                {
                    var objServiceData = await objService.GetState(countryId);
                    if (objServiceData != null)
                    {
                        if (objServiceData.Status == StatusType.Success)
                        {
                            _stateitems = DataManager<StateModel>.Instance.GetAll();
                            FilterStateData("");
                        }
                        else
                        {
                            if (!objServiceData.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(objServiceData.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Dismiss();
                ex.LogException();
            }
        }


        #endregion
    }
}
