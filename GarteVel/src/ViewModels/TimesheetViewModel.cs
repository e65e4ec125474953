/*
 * Backs the timesheet list: Items holds all locally stored timesheets, loaded on first read, and
 * FilterItems holds what the list shows. LoadAPIAsync asks TimesheetService for timesheets and, on
 * success, reloads Items from the store. FilterData then narrows Items by project name and sorts
 * the result by date, newest first.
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
    public class TimesheetViewModel : BaseViewModel
    {
        public List<TimesheetModel> _items { get; set; } 
        public List<TimesheetModel> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = DataManager<TimesheetModel>.Instance.GetAll();
                }
                
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        
        public List<TimesheetModel> FilterItems { get; set; }

        public TimesheetViewModel()
        {
            FilterItems = new List<TimesheetModel>();
        }

        public void FilterData(string searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                // This is a case-insensitive substring match on ProjectName; an entry with a null
                // ProjectName throws, and FilterData has no catch.
                FilterItems = Items.Where(x =>
                  (x.ProjectName.ToLower().Contains(searchText.ToLower()))).ToList();
                  
            }
            else
            {
                // FilterItems briefly points at Items itself; the ToList below builds a new list,
                // so the sort never reorders Items.
                FilterItems = Items;
            }

            // Sorting by year, then month, then day orders by calendar date and ignores time of
            // day; for example, day 10 of a month comes before day 3 of the same month.
            // Convert.ToDateTime parses Date using the current culture, and an unparsable value
            // throws. Distinct relies on TimesheetModel's own equality.
            FilterItems = FilterItems.Distinct().OrderByDescending(d => Convert.ToDateTime(d.Date).Year).ThenByDescending(d => Convert.ToDateTime(d.Date).Month).ThenByDescending(d => Convert.ToDateTime(d.Date).Day).ToList();
        }

        public async Task LoadAPIAsync()
        {
            try
            {
                //Check Intenet Connection
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (var objService = new TimesheetService())
                {
                    var result = await objService.GetTimesheets();

                    // A null result, like a missing connection, leaves Items and FilterItems as
                    // they were and shows no alert.
                    if (result != null)
                    {
                        if (result.Status.Equals(StatusType.Success))
                        {

                            //Get Data From Local DB
                            Items = DataManager<TimesheetModel>.Instance.GetAll();
                            // FilterItems gets an unsorted copy here; the newest-first order
                            // appears only after FilterData runs.
                            FilterItems = Items.ToList();
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(result.Message, "", "", null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
