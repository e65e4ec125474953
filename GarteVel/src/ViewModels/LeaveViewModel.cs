/*
 * Holds leave records from a local data store and splits them into the current user's leaves and,
 * for officer or manager roles, other users' leaves, matched by employee name. LoadAPIAsync asks
 * LeaveService for leaves, then rereads the full list from DataManager and runs FilterData.
 * LoadFilterAPIAsync stores the server's filtered result in lstFilterDataitems and runs
 * FilterDataItems. UpdateLeaveStatus sends an approval decision and then reloads through
 * LoadAPIAsync. Every method logs and swallows its exceptions, so on failure the lists keep their
 * previous contents.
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
    public class LeaveViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing list for Items; it stays null until the first read of Items or a successful
        /// load.
        /// </summary>
        public List<LeaveModel> _items { get; set; }

        /// <summary>
        /// Lazy on first read: a null list triggers GetItems, and if GetAll throws the getter still
        /// returns null.
        /// </summary>
        public List<LeaveModel> Items
        {
            get
            {
                if (_items == null) GetItems();
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        /// <summary>
        /// Raw result of the last server-side filter, used only by FilterDataItems.
        /// </summary>
        public List<LeaveModel> lstFilterDataitems { get; set; }
        public List<LeaveModel> FilterItems { get; set; }
        public List<LeaveModel> FilterMyLeaveItems { get; set; }
        public List<LeaveModel> FilterAllLeaveItems { get; set; }

        public LeaveViewModel()
        {
            FilterItems = new List<LeaveModel>();
            FilterMyLeaveItems = new List<LeaveModel>();
            FilterAllLeaveItems = new List<LeaveModel>();
        }

        /// <summary>
        /// Scratch lists reused by FilterData for the confirm split; after the manager branch they
        /// hold the split of other users' leaves.
        /// </summary>
        public List<LeaveModel> FilterConfirmStateList { get; set; }
        public List<LeaveModel> FilterRestList { get; set; } 

        public void GetItems()
        {
            try
            {
                _items = DataManager<LeaveModel>.Instance.GetAll();
            }
            catch (Exception err)
            {
                err.LogException();
            }

        }

        /// <summary>
        /// Search is a case-insensitive substring match on EmployeeName, and an empty searchText
        /// matches every record. Within each result, leaves in state "confirm" come first and each
        /// group is ordered newest DateFrom first: a confirm leave with DateFrom 2, another with
        /// DateFrom 1 and an unconfirmed one with DateFrom 3 come out as 2, 1, 3.
        /// </summary>
        public void FilterData(string searchText = "")
        {
            try
            {
                // A null Role, or any role other than Officer or Manager, falls to the else
                // branch, which fills only FilterMyLeaveItems and leaves FilterAllLeaveItems as it
                // was.
                if (ModulePermission.Leave.Role != null && (ModulePermission.Leave.Role.Leaves == RoleLeaves.Officer.ToString() ||
                    ModulePermission.Leave.Role.Leaves == RoleLeaves.Manager.ToString())) //Manager
                {
                    // Records are split by whether UserId equals the signed-in Settings.UserId.
                    FilterMyLeaveItems = (from x in Items where x.EmployeeName.ToLower().Contains(searchText.ToLower()) && x.UserId == Settings.UserId select x).OrderByDescending(x => x.DateFrom).ToList();
                    FilterAllLeaveItems = (from x in Items where x.EmployeeName.ToLower().Contains(searchText.ToLower()) && x.UserId != Settings.UserId select x).OrderByDescending(x => x.DateFrom).ToList();

                    FilterConfirmStateList = (from x in FilterMyLeaveItems.ToList().OrderByDescending(x => x.DateFrom) where x.State == "confirm" select x).ToList();
                    FilterRestList = (from x in FilterMyLeaveItems.ToList().OrderByDescending(x => x.DateFrom) where x.State != "confirm" select x).ToList();

                    FilterMyLeaveItems = FilterConfirmStateList.Concat(FilterRestList).ToList();


                    // Reassigning the scratch lists here overwrites the split just used for
                    // FilterMyLeaveItems, so that list must be built first.
                    FilterConfirmStateList = (from x in FilterAllLeaveItems.ToList().OrderByDescending(x => x.DateFrom) where x.State == "confirm" select x).ToList();
                    FilterRestList = (from x in FilterAllLeaveItems.ToList().OrderByDescending(x => x.DateFrom) where x.State != "confirm" select x).ToList();

                    FilterAllLeaveItems = FilterConfirmStateList.Concat(FilterRestList).ToList();
                }
                else
                {
                    FilterConfirmStateList = (from x in (from x in Items.ToList().OrderByDescending(x => x.DateFrom) where x.State == "confirm" select x).Where(x => x.EmployeeName.ToLower().Contains(searchText.ToLower()) && x.UserId == Settings.UserId)
                                              select x).ToList();
                    FilterRestList = (from x in (from x in Items.ToList().OrderByDescending(x => x.DateFrom) where x.State != "confirm" select x).Where(x => x.EmployeeName.ToLower().Contains(searchText.ToLower()) && x.UserId == Settings.UserId)
                                      select x).ToList();

                    FilterMyLeaveItems = FilterConfirmStateList.Concat(FilterRestList).ToList();
                }

            }
            catch (Exception err)
            {
                err.LogException();
            }
        }

        /// <summary>
        /// Works on lstFilterDataitems instead of Items and orders by DateFrom only, with no
        /// confirm-first grouping.
        /// </summary>
        public void FilterDataItems(string searchText = "")
        {
            try
            {
                if (ModulePermission.Leave.Role != null && (ModulePermission.Leave.Role.Leaves == RoleLeaves.Officer.ToString() ||
                    ModulePermission.Leave.Role.Leaves == RoleLeaves.Manager.ToString())) //Manager
                {
                    FilterMyLeaveItems = (from x in lstFilterDataitems where x.EmployeeName.ToLower().Contains(searchText.ToLower()) && x.UserId == Settings.UserId select x).OrderByDescending(x => x.DateFrom).ToList();
                    FilterAllLeaveItems = (from x in lstFilterDataitems where x.EmployeeName.ToLower().Contains(searchText.ToLower()) && x.UserId != Settings.UserId select x).OrderByDescending(x => x.DateFrom).ToList();
                }
                else
                {
                    FilterMyLeaveItems = (from x in lstFilterDataitems where x.EmployeeName.ToLower().Contains(searchText.ToLower()) && x.UserId == Settings.UserId select x).OrderByDescending(x => x.DateFrom).ToList();
                }
            }
            catch (Exception err)
            {
                err.LogException();
            }
        }
        /// <summary>
        /// Function for get filtered data from API service
        /// </summary>
        public async Task LoadFilterAPIAsync(List<LeaveFilterType> filterTypes, bool MyLeave = false)
        {
            try
            {

                // With no network it returns silently and lstFilterDataitems keeps its earlier
                // value.
                if (!ConnectivityHelper.IsNetworkAvailable()) return;
                using (var objService = new LeaveService())
                {
                    var item = await objService.GetFilterLeaves(filterTypes, MyLeave);

                    if (item != null)
                    {
                        if (item.Status.Equals(StatusType.Success))
                        {
                            // Only a Success status replaces the list; other statuses show the
                            // server message, and a null response does nothing.
                            lstFilterDataitems = item.Result;
                            FilterDataItems("");
                        }
                        else NotifierHelper.ShowAlert(item.Message);
                    }
                }
            }
            catch (Exception err)
            {
                err.LogException();
            }
        }


        /// <summary>
        /// Function for get data from API service
        /// </summary>
        public async Task LoadAPIAsync(bool MyLeave = false)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable()) return;
                using (var objService = new LeaveService())
                {
                    var item = await objService.GetLeaves(MyLeave);
                    if (item != null)
                    {
                        if (item.Status.Equals(StatusType.Success))
                        {
                            // Items is reread from the local DataManager rather than taken from
                            // the response, then refiltered with an empty search.
                            Items = DataManager<LeaveModel>.Instance.GetAll();
                            FilterData("");
                        }
                        else NotifierHelper.ShowAlert(item.Message);
                    }
                }
            }
            catch (Exception err)
            {
                err.LogException();
            }
        }

        /// <summary>
        /// Function for Confirm or Reset Leave Status
        /// </summary>
        public async Task UpdateLeaveStatus(bool isApproved, int leaveId)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable()) return;
                LoadingIndicator.Show("Loading...");
                using (var objService = new LeaveService())
                {
                    var item = await objService.UpdateLeaveStatus(leaveId, isApproved);
                    if (item != null && item.Status == StatusType.Success)
                    {
                        // The reload runs with MyLeave left false, and the indicator is dismissed
                        // only after it finishes so it covers both calls.
                        await LoadAPIAsync();
                        LoadingIndicator.Dismiss();
                    }
                    else
                    {
                        LoadingIndicator.Dismiss();
                        NotifierHelper.ShowAlert(item.Message);
                    }
                }
            }
            catch (Exception err)
            {
                // Dismissed here too so an exception never leaves the indicator showing.
                LoadingIndicator.Dismiss();
                err.LogException();
            }
        }
    }
}
