/*
 * Backs an employee form: it creates, updates or deletes an employee and fills pick lists of
 * working hours, departments or job positions from EmployeeService. Each Load method replaces
 * Items with the server list and calls FilterData with no search text, so Filtertems becomes the
 * shown list and the entry whose Id equals SelectFilterId is marked selected.
 * CreateOrUpdateEmployeeAsync checks the request field by field and stops at the first failure
 * with an alert before any network call. DeleteEmployeeAsync asks the user first, and both it and
 * the save method return their result through a TaskCompletionSource; updates use RefId and
 * deletes use Item.Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Services;
using GarteVel.Models.Request;

namespace GarteVel.ViewModels
{
    public class CreateEmployeeViewModel : BaseViewModel
    {
        #region properties

        /// <summary>
        /// Backing store for Item; setting it to null makes the next read of Item look the employee
        /// up again.
        /// </summary>
        public EmployeeModel _item { get; set; }
        /// <summary>
        /// On a read while the backing field is null, takes the first stored EmployeeModel whose Id
        /// equals RefId; if none matches it stays null and every later read repeats the lookup.
        /// </summary>
        public EmployeeModel Item
        {
            set => _item = value;
            get
            {
                if (_item == null)
                {
                    _item = DataManager<EmployeeModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
                }

                return _item;
            }
        }

        /// <summary>
        /// Id of the pick-list entry to mark as selected in FilterData; 0 means no selection is
        /// applied.
        /// </summary>
        public int SelectFilterId { get; set; }

        /// <summary>
        /// Full list from the most recent Load call; the three Load methods share it, so only the
        /// last loaded kind is held.
        /// </summary>
        public List<UserSearchModel> Items;
        /// <summary>
        /// Is the very same list instance as Items whenever FilterData runs without search text, so
        /// a change through one shows in the other.
        /// </summary>
        public List<UserSearchModel> Filtertems;

        #endregion

        #region constructor

        /// <summary>
        /// Both lists start empty so FilterData and ClearData can run before any load.
        /// </summary>
        public CreateEmployeeViewModel()
        {
            Items = new List<UserSearchModel>();
            Filtertems = new List<UserSearchModel>();
        }

        #endregion

        #region method

        public void ClearData()
        {
            Items.Clear();
            Filtertems.Clear();
        }

        /// <summary>
        /// Matches Name case-insensitively as a substring; entries with a null or empty Name drop
        /// out while searching. Example: "an" keeps "Anna" and "Dan" but not "Bob".
        /// </summary>
        public void FilterData(string searchText = "")
        {
            // Searching
            if (!searchText.IsEmpty())
            {
                // Builds a new list, so Items keeps every entry while the search narrows only
                // Filtertems.
                Filtertems = Items.Where(x => (!string.IsNullOrEmpty(x.Name)) && x.Name.ToLower().Contains(searchText.ToLower())).ToList();

            }
            else
            {
                // No copy is made here, so Filtertems and Items become one list.
                Filtertems = Items;
            }

            // Selected Item
            if (SelectFilterId != 0 )
            {
                // Looks only in the shown list; if the search hid the selected entry, the index is
                // -1 and no selection flag changes.
                var index = Filtertems.FindIndex(x => x.Id == SelectFilterId);

                if (index != -1)
                {
                    // The assignment inside the predicate sets IsSelected to false on every shown
                    // entry and the returned list is discarded; this clears any earlier pick so
                    // exactly one shown entry ends selected. Entries hidden by the search keep
                    // their flags.
                    Filtertems.FindAll(x => x.IsSelected = false);
                    Filtertems[index].IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Checks run in this order: name, tags, department, job, manager (ParentId), coach,
        /// working hours, phone, email, location, description, then network. Only the first failure
        /// is reported and the result is false; IsUpdateEmployee chooses UpdateEmployee with RefId
        /// or CreateEmployee.
        /// </summary>
        public async Task<bool> CreateOrUpdateEmployeeAsync(CreateEmployeeRequest request, bool IsUpdateEmployee)
        {
            // Every branch completes this source once, and the awaited task at the end hands its
            // value back to the caller.
            var tcs = new TaskCompletionSource<bool>();

            try
            {
                if (string.IsNullOrEmpty(request.Name))
                {
                    // Fills the compulsory-field template with a bulleted line holding the name
                    // label.
                    NotifierHelper.ShowAlert(string.Format(LocalizationResources.Global_CompulsoryField, $"\n- {LocalizationResources.Global_Name}"));
                    tcs.SetResult(false);
                }
                else if(request.CategoryTagIds.Count == 0)
                {
                    // A null CategoryTagIds throws on Count and ends in the catch below with false
                    // and no alert.
                    NotifierHelper.ShowAlert(LocalizationResources.SelectTags);
                    tcs.SetResult(false);
                }
                else if  (request.DepartmentId == 0)
                {
                    // Id 0 counts as nothing chosen here and for job, manager, coach and working
                    // hours below.
                    NotifierHelper.ShowAlert(LocalizationResources.SelectDepartment);
                    tcs.SetResult(false);
                } else if (request.JobId == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectJobPosition);
                    tcs.SetResult(false);
                }
                else if (request.ParentId == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectManager);
                    tcs.SetResult(false);
                }
                else if (request.CoachId == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectCoach);
                    tcs.SetResult(false);
                }
                else if (request.ResourceCalendarId == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectWorkingHour);
                    tcs.SetResult(false);
                }
                else if (ValidationConfiguration.EmployeeWorkPhoneRequired && request.WorkPhone.IsEmpty())
                {
                    // The phone is needed only when the configuration flag is on, but a phone that
                    // is given must still pass the format check below; with the flag off, an empty
                    // phone passes both.
                    NotifierHelper.ShowAlert(LocalizationResources.PhoneEmpty);
                    tcs.SetResult(false);
                }
                else if (!request.WorkPhone.IsEmpty() && !request.WorkPhone.PhoneNumberIsValid())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.InvalidPhone);
                    tcs.SetResult(false);
                }
                else if (ValidationConfiguration.EmployeeWorkEmailRequired && request.WorkEmail.IsEmpty())
                {
                    // Email follows the same rule as phone: required only by configuration,
                    // validated whenever present.
                    NotifierHelper.ShowAlert(LocalizationResources.EmailEmpty);
                    tcs.SetResult(false);
                }
                else if (!request.WorkEmail.IsEmpty() && !request.WorkEmail.EmailIsValid())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.InvalidEmail);
                    tcs.SetResult(false);
                }
                else if (request.WorkLocation.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.AddressEmpty);
                    tcs.SetResult(false);
                }
                else if (request.Description.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.DescriptionEmpty);
                    tcs.SetResult(false);
                }
                else if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    // Offline gives false with no alert from this method.
                    tcs.SetResult (false);
                }
                else
                {
                    // Shown only after validation passed; dismissed after the service call
                    // returns, or in the catch if it throws.
                    LoadingIndicator.Show("Loading...");
                    using (var objService = new EmployeeService())
                    {
                        ServiceResult<bool> result;

                        if (IsUpdateEmployee)
                        {
                           result = await objService.UpdateEmployee(RefId, request);
                        }
                        else
                        {
                          result = await objService.CreateEmployee(request);
                        }
                       
                        LoadingIndicator.Dismiss();

                        // A null result completes tcs with false.
                        if (result != null)
                        {
                            // Success needs both a true Result and a Success status; any other
                            // answer shows the server message.
                            if (result.Result && result.Status == StatusType.Success)
                            {
                                tcs.SetResult(true);
                            }
                            else
                            {
                                NotifierHelper.ShowAlert(result.Message);
                                tcs.SetResult(false);
                            }
                        }
                        else
                        {
                            tcs.SetResult(false);
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                LoadingIndicator.Dismiss();
                // TrySetResult does not throw if the source is already complete.
                tcs.TrySetResult(false);
            }
            return await tcs.Task;
        }

        /// <summary>
        /// Requests every working hour with an empty name filter; offline, a null response or an
        /// exception leaves the lists unchanged, and a failed status shows the server message.
        /// </summary>
        public async Task LoadWorkingHoursApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }

                using (var objUserService = new EmployeeService())
                {
                    var result = await objUserService.GetWorkingHoursSearchByName(string.Empty);

                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            // Replaces the reference, then FilterData with empty text points
                            // Filtertems at the new list and reapplies SelectFilterId.
                            Items = result.Result;
                            FilterData(string.Empty);
                        } else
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

        /// <summary>
        /// Same flow as LoadWorkingHoursApiAsync, filling the shared lists with departments.
        /// </summary>
        public async Task LoadDepartmentApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }

                using (var objUserService = new EmployeeService())
                {
                    var result = await objUserService.GetDepartmentSearchByName(string.Empty);

                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            Items = result.Result;
                            FilterData(string.Empty);
                        } else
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

        /// <summary>
        /// Same flow again, filling the shared lists with job positions.
        /// </summary>
        public async Task LoadJobPositionAPIAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    return;
                }

                using (var objUserService = new EmployeeService())
                {
                    var result = await objUserService.GetJobSearchByName(string.Empty);

                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            Items = result.Result;
                            FilterData(string.Empty);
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

        /// <summary>
        /// The returned task completes only when the user answers the Yes/No prompt: No or no
        /// network gives false, Yes deletes Item through the service.
        /// </summary>
        public async Task<bool> DeleteEmployeeAsync()
        {
            var tcs = new TaskCompletionSource<bool>();

            try
            {
                // The callback is async, so its exceptions cannot reach the outer catch; it has
                // its own try to log them, dismiss the indicator and complete the task.
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteEmployeeAlert, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
                {
                    try
                    {
                    if (obj)
                    {
                        if (!ConnectivityHelper.IsNetworkAvailable())
                        {
                            tcs.SetResult(false);
                        }
                        else
                        {
                            LoadingIndicator.Show("Loading...");
                            using (var objService = new EmployeeService())
                            {
                                // Deletes by Item.Id, so Item must resolve from RefId; a null Item
                                // throws inside the callback and is handled by its catch below.
                                var model = await objService.DeleteEmployee(Item.Id);
                                LoadingIndicator.Dismiss();

                                // A null response completes tcs with false.
                                if (model != null)
                                {
                                    // Success needs a Success status and a true Result; on failure
                                    // a non-empty server message is shown after the result is set.
                                    if (model.Status == StatusType.Success && model.Result)
                                    {
                                        tcs.SetResult(true);
                                    }
                                    else
                                    {
                                        tcs.SetResult(false);
                                        if (!model.Message.IsEmpty())
                                        {
                                            NotifierHelper.ShowAlert(model.Message);
                                        }

                                    }
                                }
                                else
                                {
                                    tcs.SetResult(false);
                                }
                            }

                        }
                    }
                    else
                    {
                        // TrySetResult leaves an already completed source as it is.
                        tcs.TrySetResult(false);
                    }
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                        LoadingIndicator.Dismiss();
                        tcs.TrySetResult(false);
                    }
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return await tcs.Task;
        }

        #endregion
    }
}
