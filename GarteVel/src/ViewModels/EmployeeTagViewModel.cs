/*
 * Lets the user choose category tags for one employee and saves them along with the employee's
 * other fields. Tags are read from the local DataManager store. LoadTagAsync asks EmployeeService
 * to refresh them when online, then re-reads the store and resets FilterItems through FilterData.
 * CreateTagAsync adds a tag on the server and awaits that reload. UpdateEmployee sends the ids in
 * SelectedTagItems together with values copied from Item, which is read lazily from the store by
 * RefId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;

namespace GarteVel.ViewModels
{
    public class EmployeeTagViewModel : BaseViewModel
    {
        public EmployeeModel _item { get; set; }
        public EmployeeModel Item
        {
            get
            {
                {
                    // Loads lazily by RefId. When no stored employee matches, the result is null
                    // and the lookup repeats on later reads.
                    if (_item == null)
                    {
                        _item = DataManager<EmployeeModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
                    }
                    return _item;
                }
            }
            set
            {
                _item = value;
            }
        }

        public List<EmployeeTagModel> _items { get; set; }
        public List<EmployeeTagModel> Items
        {
            get
            {
                {
                    if (_items == null)
                    {
                        // All stored tags, unfiltered. FilterData narrows these into FilterItems.
                        _items = DataManager<EmployeeTagModel>.Instance.GetAll();
                    }
                    return _items;
                }
            }
            set
            {
                _items = value;
            }
        }

        public List<EmployeeTagModel> FilterItems { get; set; }
        /// <summary>
        /// Nothing in this class adds to it. UpdateEmployee sends the Ids of whatever it holds.
        /// </summary>
        public List<EmployeeTagModel> SelectedTagItems { get; set; }

        public EmployeeTagViewModel()
        {
            FilterItems = new List<EmployeeTagModel>();
            SelectedTagItems = new List<EmployeeTagModel>();
        }

        public void FilterData(string searchText = "")
        {
            try
            {
                if (!searchText.IsEmpty())
                {
                    // Matches case-insensitively by lowering both sides, so "dev" and "DEV" both
                    // match a tag named "DevOps". A tag with a null Name throws here; the catch
                    // logs it and FilterItems keeps its earlier value.
                    FilterItems = this.Items.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    // An empty search makes FilterItems the same list object as Items, not a copy.
                    FilterItems = this.Items;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadTagAsync()
        {
            try
            {
                var isConnected = ConnectivityHelper.IsNetworkAvailable();
                if (!isConnected)
                {
                    return;
                }
                using var objService = new EmployeeService();
                var response = await objService.GetAllEmployeeTags();
                if (response != null)
                {
                    if (response.Status == StatusType.Success)
                    {
                        // Items is re-read from the store rather than taken from the response.
                        // FilterData("") then resets FilterItems to show every tag, regardless of
                        // any earlier search text.
                        Items = DataManager<EmployeeTagModel>.Instance.GetAll();
                        FilterData("");
                        return;
                    }
                    else
                    {
                        NotifierHelper.ShowAlert(response.Message);
                    }
                }
                return;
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
                var isConnected = ConnectivityHelper.IsNetworkAvailable();
                if (!isConnected)
                {
                    return false;
                }
                LoadingIndicator.Show();
                using var objService = new EmployeeService();
                var response = await objService.CreateEmployeeTag(tag);
                // Dismissed before the reload, and LoadTagAsync shows no indicator of its own.
                LoadingIndicator.Dismiss();
                if (response != null)
                {
                    if (response.Status == StatusType.Success)
                    {
                        // Awaited so that Items and FilterItems include the new tag before true is
                        // returned. Failures inside LoadTagAsync are logged there and do not
                        // change this result.
                        await LoadTagAsync();
                        return true;
                    }
                    else
                    {
                        NotifierHelper.ShowAlert(response.Message);
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                ex.LogException();
                LoadingIndicator.Dismiss();
                return false;
            }
        }

        public async Task<bool> UpdateEmployee()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                var isConnected = ConnectivityHelper.IsNetworkAvailable();
                if (!isConnected)
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                // Copies only fields that hold a value: empty strings and zero ids are left unset.
                // For example, DepartmentId 0 is omitted while DepartmentId 7 is sent. A null Item
                // throws at Item.Name, and the method returns false.
                var request = new CreateEmployeeRequest();
                if (!string.IsNullOrEmpty(Item.Name))
                {
                    request.Name = Item.Name;
                }

                // An empty selection leaves CategoryTagIds unset rather than sending an empty
                // list.
                if (SelectedTagItems.Count > 0)
                {
                    request.CategoryTagIds = SelectedTagItems.Select(x => x.Id).ToList();
                }
                if (Item.DepartmentId != 0)
                {
                    request.DepartmentId = Item.DepartmentId;
                }
                if (Item.ParentId != 0)
                {
                    request.ParentId = Item.ParentId;
                }
                if (Item.CoachId != 0)
                {
                    request.CoachId = Item.CoachId;
                }
                if (Item.ResourceCalendarId != 0)
                {
                    request.ResourceCalendarId = Item.ResourceCalendarId;
                }
                // JobId is copied with no check, so a value of zero is sent as well.
                request.JobId = Item.JobId;
                if (!string.IsNullOrEmpty(Item.WorkPhone))
                {
                    request.WorkPhone = Item.WorkPhone;
                }
                if (!string.IsNullOrEmpty(Item.WorkEmail))
                {
                    request.WorkEmail = Item.WorkEmail;
                }
                if (!string.IsNullOrEmpty(Item.WorkLocation))
                {
                    request.WorkLocation = Item.WorkLocation;
                }
                if (!string.IsNullOrEmpty(Item.Description))
                {
                    request.Description = Item.Description;
                }
                LoadingIndicator.Show();
                using var objService = new EmployeeService();
                var response = await objService.UpdateEmployee(Item.Id, request);
                // Dismissed here on the normal path. An exception from UpdateEmployee skips this
                // line, and the catch dismisses the indicator instead.
                LoadingIndicator.Dismiss();
                if (response != null)
                {
                    // Success needs both a Success status and a true Result. Otherwise the method
                    // returns false and shows an alert when a message came back.
                    if (response.Status == StatusType.Success && response.Result)
                    {
                        tcs.SetResult(true);
                        return await tcs.Task;
                    }
                    else
                    {
                        tcs.SetResult(false);
                        if (!response.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(response.Message);
                        }
                    }
                }
                tcs.TrySetResult(false);
                return await tcs.Task;
            }
            catch (Exception ex)
            {
                ex.LogException();
                LoadingIndicator.Dismiss();
                tcs.TrySetResult(false);
                return await tcs.Task;
            }
        }
    }
}
