/*
 * Provides the user-activity list: Items reads UserActivityModel rows from the local store on
 * first access. LoadAPIAsync calls UserService.GetUserActivityCount and, when that succeeds,
 * rereads the rows from the store. A failure shows the service message, while an offline device or
 * a null result changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Services;
namespace GarteVel.ViewModels {
    public class UserActivityViewModel : BaseViewModel {
        public List<UserActivityModel> _items { get; set; }
        public List<UserActivityModel> Items
        {
            get
            {
                if (_items == null)
                {
                    //Get Data From Local DB
                    _items = DataManager<UserActivityModel>.Instance.GetAll();
                }
                return _items;
            }
            set
            {
                _items = value;
            }
        }
        //Method for load data from API
        public async Task LoadAPIAsync()
        {
            try
            {
                //Check Intenet Connection
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (var objService = new UserService())
                {
                    var result = await objService.GetUserActivityCount();

                    // Exceptions from the service or the store are logged in the catch and leave
                    // Items as it was.
                    if (result != null)
                    {
                        // On success _items is assigned directly, which has the same effect as the
                        // Items setter, since that setter only stores the value.
                        if (result.Status.Equals(StatusType.Success))
                        {
                            //Get Data From Local DB
                            _items = DataManager<UserActivityModel>.Instance.GetAll();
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
