/*
 * Backs an employee list screen: a lazily loaded full list, a sorted view of it filtered by name,
 * a refresh from the employee service, and follow and unfollow actions. Items is filled from the
 * DataManager cache on its first read, and FilterData derives FilterItems from it, so the cache
 * must already hold data for filtering to show anything. LoadAPIAsync calls the service and then
 * re-reads the cache rather than using the returned payload. The follow actions return success as
 * a bool, show the service message when the call fails, and run the service call under a loading
 * indicator.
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
    public class EmployeeViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing store for Items; while it is null, the next read of Items loads it from the
        /// cache. Since it is public, setting it to null here forces that reload.
        /// </summary>
        public List<EmployeeModel> _items { get; set; }
        public List<EmployeeModel> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = DataManager<EmployeeModel>.Instance.GetAll();
                }
                return _items;
            }
            set
            {
                _items = value;
            }
        }
        public List<EmployeeModel> FilterItems { get; set; }

        public EmployeeViewModel()
        {
            FilterItems = new List<EmployeeModel>();
        }

        /// <summary>
        /// Matches a case-insensitive substring of Name; for example, "an" matches both "Anna" and
        /// "Jordan". An empty search points FilterItems at Items itself, but OrderBy then builds a
        /// new list, so Items keeps its original order.
        /// </summary>
        public void FilterData(string searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                FilterItems = Items.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                FilterItems = Items;
            }

            FilterItems = FilterItems.OrderBy(x => x.Name).ToList();
        }

        public async Task LoadAPIAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable()) { return; }
                using (EmployeeService objService = new EmployeeService())
                {
                    ServiceResult<List<EmployeeModel>> result = await objService.GetEmployees();
                    // A null result ends the call silently, with no alert and no change to Items.
                    if (result != null)
                    {
                        if (result.Status.Equals(StatusType.Success))
                        {
                            // Items is read again from the DataManager cache, not taken from the
                            // result. FilterItems gets its own copy, which is not sorted here.
                            Items = DataManager<EmployeeModel>.Instance.GetAll();
                            FilterItems = Items.ToList();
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

        public async Task<bool> UnFollowEmployeeAsync(int employeeId, int userId)
        {
            // The completion source holds the method's single result, and the first SetResult
            // wins. The TrySetResult at the end only supplies false on paths that have not set a
            // result yet, such as an exception or a null result.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                LoadingIndicator.Show("Loading...");
                using (EmployeeService objService = new EmployeeService())
                {
                    ServiceResult<Boolean> result = await objService.EmployeeDeleteFollower(employeeId, userId);
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Runs on every exit from the try, including the early returns, so Dismiss is
                // called whatever the outcome.
                LoadingIndicator.Dismiss();
            }

            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Follows the same flow as UnFollowEmployeeAsync but calls EmployeeActionFollow with the
        /// given IsFollowing flag. It returns true only when the service reports Success, and false
        /// when there is no network, a null result, a failure status or an exception.
        /// </summary>
        public async Task<bool> FollowEmployeeAsync(int employeeId, bool IsFollowing)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                LoadingIndicator.Show("Loading...");
                using (EmployeeService objService = new EmployeeService())
                {
                    ServiceResult<Boolean> result = await objService.EmployeeActionFollow(employeeId, IsFollowing);
                    if (result != null)
                    {
                        if (result.Status == StatusType.Success)
                        {
                            tcs.SetResult(true);
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.SetResult(false);
                            if (!result.Message.IsEmpty())
                            {
                                NotifierHelper.ShowAlert(result.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                LoadingIndicator.Dismiss();
            }

            tcs.TrySetResult(false);
            return await tcs.Task;
        }
    }
}
