/*
 * Supplies the timesheet for the detail screen: on first read, Item looks up the stored entry
 * whose Id equals RefId. GetItem logs any store error and leaves _item unchanged, so a missing
 * entry keeps Item null and each read retries the lookup.
 */
using System;
using System.Linq;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Services;
namespace GarteVel.ViewModels {
    public class TimesheetDetailViewModel : BaseViewModel
    {
        public TimesheetModel _item { get; set; }
        public TimesheetModel Item
        {
            get
            {
                if (_item == null)
                {
                    GetItem();
                }
                return _item;
            }
            set
            {
                _item = value;
            }
        }
        public void GetItem()
        {
            try
            {
                _item = DataManager<TimesheetModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
