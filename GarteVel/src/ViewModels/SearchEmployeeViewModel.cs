/*
 * Holds employees for a searchable picker. LoadUserApiAsync fetches them from EmployeeService into
 * Items. FilterData derives Filtertems by a case-insensitive name match, flags the entry whose Id
 * equals SelectFilterId and sorts by Name. Without a network the load returns and leaves both
 * lists as they were.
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
    public class SearchEmployeeViewModel : BaseViewModel
    {
        public List<UserSearchModel> Items;
        public List<UserSearchModel> Filtertems;
        public int SelectFilterId { get; set; }

        public SearchEmployeeViewModel()
        {
            Items = new List<UserSearchModel>();
            Filtertems = new List<UserSearchModel>();
        }

        /// <summary>
        /// Used to Filter 
        /// </summary>
        public void FilterData(string searchText = "")
        {

            if (!searchText.IsEmpty())
            {
                // Null or empty names are skipped; lowering both sides makes "an" match "Daniel".
                Filtertems = Items.Where(x => !string.IsNullOrEmpty(x.Name) && x.Name.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                // This is the same instance as Items, so flags set below change Items' models. The
                // final ToList leaves Items' order alone.
                Filtertems = Items;
            }

            if (SelectFilterId != 0)
            {
                var index = Filtertems.FindIndex(x => x.Id == SelectFilterId);
                if (index != -1)
                {
                    // The assignment in the predicate clears IsSelected on every item in
                    // Filtertems, and the empty list it returns is discarded.
                    Filtertems.FindAll(x => x.IsSelected = false);
                    Filtertems[index].IsSelected = true;
                }


            }
            Filtertems = Filtertems.OrderBy(x => x.Name).ToList();
        }


        /// <summary>
        /// This method is used to fetch the users
        /// </summary>
        /// <returns></returns>
        public async Task LoadUserApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                    return;

                using (EmployeeService objUserService = new EmployeeService())
                {
                    // The empty name asks for the whole list; searching happens locally in
                    // FilterData.
                    var result = await objUserService.GetEmployeeSearchByName(string.Empty);
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            Items = result.Result;
                            // Refilters with no search text, so Filtertems shows every employee,
                            // sorted, with the selected one flagged.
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
    }
}
