/*
 * Keeps the customer list for a searchable picker along with a filtered, sorted copy for display.
 * Items is read lazily from the local DataManager store, sorted by Title. CustomerFilterData
 * narrows it by search text into Filtertems and flags the customer whose Id equals
 * SelectCustomerId. After a successful QuotationService call, LoadCustomerApiAsync reloads Items
 * from the local store and refilters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class SearchCustomerViewModel : BaseViewModel
    {
        public List<CustomerModel> _items { set; get; }
        public List<CustomerModel> Items
        {
            get
            {
                // Loaded on first read only; later reads return the cached list until it is
                // replaced.
                if (_items == null)
                    _items = DataManager<CustomerModel>.Instance.GetAll().OrderBy(x => x.Title).ToList();

                return _items;
            }
            set
            {
                _items = value;
            }
        }
        public List<CustomerModel> Filtertems;
        public int SelectCustomerId { get; set; }

        public SearchCustomerViewModel()
        {
            Filtertems = new List<CustomerModel>();
        }

        /// <summary>
        /// Used to Customer Filter
        /// </summary>
        public void CustomerFilterData(string searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                // Both sides are lowered, so the match ignores case: "ann" matches "Joanne".
                // Entries with a null or empty Title are skipped.
                Filtertems = Items.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                // This is the same instance as Items, so the flags set below change Items' models.
                // The final ToList leaves Items' own order untouched.
                Filtertems = Items;
            }

            if (SelectCustomerId != 0)
            {
                var index = Filtertems.FindIndex(x => x.Id == SelectCustomerId);
                if (index != -1)
                {
                    // The predicate assigns false to each item's IsSelected, which clears every
                    // flag. The list it returns is empty and discarded.
                    Filtertems.FindAll(x => x.IsSelected = false);
                    Filtertems[index].IsSelected = true;
                }
            }
            // This runs after selection marking, so a selected customer with an empty Title is
            // flagged but left out of the shown list.
            Filtertems = Filtertems.Where(x => !x.Title.IsEmpty()).OrderBy(x => x.Title).ToList();

        }

        /// <summary>
        /// This method is used to fetch the users
        /// </summary>
        /// <returns></returns>
        public async Task LoadCustomerApiAsync(bool isFromQuotation = false)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                using (QuotationService objUserService = new QuotationService())
                {
                    var result = await objUserService.GetCustomers(isFromQuotation);
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            // Read back from the local store rather than from result.Result, then
                            // refiltered with no search text so Filtertems lists every customer.
                            _items = DataManager<CustomerModel>.Instance.GetAll().OrderBy(x => x.Title).ToList();
                            CustomerFilterData();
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
    }
}
