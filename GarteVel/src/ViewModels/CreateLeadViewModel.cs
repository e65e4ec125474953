/*
 * Backs a lead create/edit screen. It loads sales channels, titles and branches from LeadService
 * into full lists, and builds searchable filtered lists from them in which one item can be flagged
 * as selected. It also validates a CreateLeadRequest and sends it as a create or an update, and it
 * deletes the current lead after a confirmation dialog. The filter methods rebuild each filtered
 * list from its full list, and the Select*Id properties decide which filtered item is flagged.
 * Branch loading needs a set order: LoadOnChangeBranchIDsListApiAsync fills selectBranchIdList,
 * which LoadBranchApiAsync then passes to the service. The async methods catch their exceptions
 * and report failures through alerts and logging.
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
using Newtonsoft.Json.Linq;

namespace GarteVel.ViewModels
{
    public class CreateLeadViewModel : BaseViewModel
    {
        /// <summary>
        /// Full sales-channel list from the service; FilterData derives Filtertems from it.
        /// </summary>
        public List<UserSearchModel> Items;

        public List<UserSearchModel> Filtertems;

        /// <summary>
        /// Full title list; FilterTitleData derives TitleFiltertems from it.
        /// </summary>
        public List<BaseTitleModel> TitleItems;

        public List<BaseTitleModel> TitleFiltertems;


        /// <summary>
        /// The constructor does not create the branch lists, so they stay null until
        /// LoadBranchApiAsync succeeds, and BranchCustomerFilterData must not run before then.
        /// </summary>
        public List<BaseTitleModel> BranchItems;

        public List<BaseTitleModel> BranchFiltertems;

        public LeadModel _item { get; set; }

        /// <summary>
        /// On the first read, looks up the cached LeadModel whose Id equals RefId. When none
        /// matches, _item stays null and the lookup runs again on the next read. Assigning a value
        /// skips the lookup.
        /// </summary>
        public LeadModel Item
        {
            get
            {
                if (_item == null)
                {
                    _item = DataManager<LeadModel>.Instance.GetAll().FirstOrDefault(x => x.Id == RefId);
                }
                return _item;
            }
            set
            {
                _item = value;
            }
        }

        /// <summary>
        /// Id of the chosen sales channel. A value of 0 means none, and the filter methods then
        /// leave the IsSelected flags as they are.
        /// </summary>
        public int SelectSaleChannelId { get; set; }

        public int SelectTitleId { get; set; }

        /// <summary>
        /// Branch ids sent to GetBranch. This stays null until LoadOnChangeBranchIDsListApiAsync
        /// finds a non-empty id array.
        /// </summary>
        List<int> selectBranchIdList { get; set; }
       
        public int SelectBranchId { get; set; }


        /// <summary>
        /// Runs a case-insensitive substring search on Title and skips items whose Title is null or
        /// empty; for example "nor" keeps "North Office". An empty search makes BranchFiltertems
        /// the same list instance as BranchItems, so the flag changes below also show in
        /// BranchItems.
        /// </summary>
        public void BranchCustomerFilterData(string searchText="")
        {
            if (!searchText.IsEmpty())
            {
                BranchFiltertems = BranchItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                BranchFiltertems = BranchItems;
            }

            // When the selected id is not in the filtered list, the flags are left untouched.
            if (SelectBranchId != 0)
            {
                int selectedIndex = BranchFiltertems.FindIndex(x => x.Id == SelectBranchId);
                if (selectedIndex != -1)
                {
                    // The predicate assigns false to every item as FindAll walks the list, which
                    // clears any earlier selection; the list FindAll returns is not used. Only
                    // after that is the matching item marked, so a single item ends up selected.
                    BranchFiltertems.FindAll(x => x.IsSelected = false);
                    BranchFiltertems[selectedIndex].IsSelected = true;
                }
            }
        }


        /// <summary>
        /// Creates the sales-channel and title lists empty, so the filters and ClearData can run
        /// before any load. The branch lists are left null.
        /// </summary>
        public CreateLeadViewModel()
        {
            Items = new List<UserSearchModel>();
            Filtertems = new List<UserSearchModel>();
            TitleItems = new List<BaseTitleModel>();
            TitleFiltertems = new List<BaseTitleModel>();
        }

        /// <summary>
        /// Joins the non-empty address parts in the order street, second street, city, state,
        /// country, adding ", " after each part except country. For Street "12 Road", City "Town"
        /// and Country "Land", the result is "12 Road, Town, Land". When every part is empty, the
        /// result is an empty string.
        /// </summary>
        public string GetLocation(AddressModel address)
        {
            string location = string.Empty;

            if (!string.IsNullOrEmpty(address.Street.ToEmptyString()))
            {
                location = location + address.Street.ToEmptyString() + ", ";
            }
            if (!string.IsNullOrEmpty(address.Street2.ToEmptyString()))
            {
                location = location + address.Street2.ToEmptyString() + ", ";
            }
            if (!string.IsNullOrEmpty(address.City.ToEmptyString()))
            {
                location = location + address.City.ToEmptyString() + ", ";
            }
            if (!string.IsNullOrEmpty(address.State.ToEmptyString()))
            {
                location = location + address.State.ToEmptyString() + ", ";
            }
            if (!string.IsNullOrEmpty(address.Country.ToEmptyString()))
            {
                location = location + address.Country.ToEmptyString();
            }
            return location;
        }

        /// <summary>
        /// Empties both lists in place. When Filtertems refers to the same list as Items, both
        /// calls act on that one list.
        /// </summary>
        public void ClearData()
        {
            Items.Clear();
            Filtertems.Clear();
        }

        /// <summary>
        /// Uses the same search and selection rules as BranchCustomerFilterData, but matches on
        /// Name.
        /// </summary>
        public void FilterData(string searchText="")
        {
            if (!searchText.IsEmpty())
            {
                Filtertems = Items.Where(x => !string.IsNullOrEmpty(x.Name) && x.Name.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                Filtertems = Items;
            }

            if (SelectSaleChannelId != 0)
            {
                int selectedIndex = Filtertems.FindIndex(x => x.Id == SelectSaleChannelId);
                if (selectedIndex != -1)
                {
                    Filtertems.FindAll(x => x.IsSelected = false);
                    Filtertems[selectedIndex].IsSelected = true;
                }
            }

            // The sort runs last and produces a new list, so Filtertems no longer shares its
            // instance with Items, even after an empty search. The IsSelected flags set above stay
            // with the items.
            Filtertems = Filtertems.OrderBy(x => x.Id).ToList();
        }

        /// <summary>
        /// Title version of FilterData. It does not sort at the end, so the result keeps the order
        /// of TitleItems.
        /// </summary>
        public void FilterTitleData(string searchText="")
        {
            if (!searchText.IsEmpty())
            {
                TitleFiltertems = TitleItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                TitleFiltertems = TitleItems;
            }

            if (SelectTitleId != 0)
            {
                int selectedIndex = TitleFiltertems.FindIndex(x => x.Id == SelectTitleId);
                if (selectedIndex != -1)
                {
                    TitleFiltertems.FindAll(x => x.IsSelected = false);
                    TitleFiltertems[selectedIndex].IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Validates the request in a fixed order and stops at the first failure with an alert and
        /// false. The checks are: name and customer name both empty, customer name empty, mobile
        /// required or malformed, email required or malformed, and branch missing while branches
        /// are shown. With a network, it then calls UpdateLead for RefId when IsUpdateLead is true,
        /// or CreateLead otherwise, passing SelectBranchId in both cases. It returns true only when
        /// the service reports success with a true result.
        /// </summary>
        public async Task<bool> CreateOrUpdateLeadAsync(CreateLeadRequest request, bool IsUpdateLead)
        {
            // Each path completes this source once before awaiting it, so each early return yields
            // a task that has already finished.
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                if (string.IsNullOrEmpty(request.Name) && string.IsNullOrEmpty(request.PartnerName))
                {
                    NotifierHelper.ShowAlert(string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Global_Opportunity + "\n- " + LocalizationResources.Global_CustomerName));
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                if (request.PartnerName.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.CustomerNameEmpty);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                // The mobile format is checked only when a value is present, so an empty mobile
                // passes when it is not required.
                if (ValidationConfiguration.LeadPhoneRequired && string.IsNullOrEmpty(request.Mobile))
                {
                    NotifierHelper.ShowAlert(LocalizationResources.MobileEmpty);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (!request.Mobile.IsEmpty() && !request.Mobile.PhoneNumberIsValid())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.MobileInvalid);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                if (ValidationConfiguration.LeadEmailRequired && request.Email.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.EmailEmpty);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                else if (!request.Email.IsEmpty() && !request.Email.EmailIsValid())
                {
                    NotifierHelper.ShowAlert(LocalizationResources.InvalidEmail);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                // A zero branch is rejected only when Configuration.IsBranchShow is true.
                // Otherwise 0 is sent to the service as the branch id.
                if(SelectBranchId == 0)
                {
                    if (Configuration.IsBranchShow == true)
                    {
                        NotifierHelper.ShowAlert(LocalizationResources.SelectBranch);
                        tcs.SetResult(false);
                        return await tcs.Task;
                    }
                    
                }

                // This method raises no alert when offline; the caller only sees false.
                if (!ConnectivityHelper.IsNetworkAvailable())
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show();
                using (var objService = new LeadService())
                {
                    ServiceResult<bool> result;
                    if (IsUpdateLead)
                        result = await objService.UpdateLead(RefId, request,SelectBranchId);
                    else
                        result = await objService.CreateLead(request,SelectBranchId);

                    // The indicator is dismissed before the result is examined, so any alert below
                    // appears after the indicator is gone.
                    LoadingIndicator.Dismiss();
                    // A null result or a caught exception completes the task with false.
                    if (result != null)
                    {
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
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                LoadingIndicator.Dismiss();
                // TrySetResult is used in case the source was already completed before the
                // exception, where SetResult would throw.
                tcs.TrySetResult(false);
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Loads the sales channels, sorts them by Id and rebuilds Filtertems with an empty search.
        /// When offline or on failure, Items keeps its previous contents.
        /// </summary>
        public async Task LoadSalesChannelApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable()) return;
                using (var objUserService = new LeadService())
                {
                    var result = await objUserService.GetSalesChannel();
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            Items = result.Result.OrderBy(x => x.Id).ToList();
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

        /// <summary>
        /// Loads the titles and rebuilds TitleFiltertems. A null result is ignored without an
        /// alert, while a failed status shows the service message.
        /// </summary>
        public async Task LoadTitleApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable()) return;
                using (var objUserService = new LeadService())
                {
                    var result = await objUserService.GetTitles();
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            TitleItems = result.Result;
                            FilterTitleData();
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
        /// The dialog callback settles the task. If the user picks No, the delete result is
        /// null, or the delete fails, it completes with false.
        /// </summary>
        public async Task<bool> DeleteLeadAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                // The method returns only after the dialog callback completes tcs, so the caller
                // waits for both the user's choice and the delete call.
                NotifierHelper.ShowAlertWithTwoButton(LocalizationResources.DeleteLeadAlert, LocalizationResources.Yes, LocalizationResources.No, async (obj) =>
                {
                    try
                    {
                    if (obj)
                    {
                        if (!ConnectivityHelper.IsNetworkAvailable())
                        {
                            tcs.SetResult(false);
                            return;
                        }
                        LoadingIndicator.Show();

                        using (var objService = new LeadService())
                        {
                            // Item is read lazily here; if it is null, the access throws and is
                            // handled in the callback's catch block.
                            var result = await objService.DeleteLead(Item.Id);

                            LoadingIndicator.Dismiss();
                            if (result != null)
                            {
                                if (result.Status == StatusType.Success && result.Result)
                                {
                                    tcs.SetResult(true);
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
                            else
                            {
                                tcs.SetResult(false);
                            }
                        }
                    }
                    else
                    {
                        tcs.SetResult(false);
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

        /// <summary>
        /// Reads the branch ids from domain.branch_id in the response. Its first entry must be an
        /// array of at least three elements, and the third element must be an array of integers.
        /// For a first entry such as [a, b, [3, 7]], selectBranchIdList becomes [3, 7]. Any other
        /// shape, or an empty id array, leaves selectBranchIdList unchanged.
        /// </summary>
        public async Task LoadOnChangeBranchIDsListApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable()) return;
                using (var objUserService = new LeadService())
                {
                    var result = await objUserService.GetBranchIDsListOnchange();
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            if (result.Result.domain != null && result.Result.domain.branch_id != null)
                            {
                                if (result.Result.domain.branch_id.Count > 0)
                                {
                                    var Id = result.Result.domain.branch_id[0];
                                    if (Id != null)
                                    {
                                        if (Id.Count >= 3)
                                        {
                                            var IDsList = Id[2] as JArray;
                                            if (IDsList != null)
                                            {
                                                if (IDsList.Count > 0)
                                                {
                                                    selectBranchIdList = new List<int>();

                                                    foreach (var res in IDsList)
                                                    {
                                                        // The cast throws for tokens that are not integers.
                                                        // The catch below logs the exception, and the ids
                                                        // added before it stay in the new list.
                                                        selectBranchIdList.Add((int)res);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }                           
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
        /// Fetches branches for selectBranchIdList, which may still be null if the id list was
        /// never loaded. On success it rebuilds BranchFiltertems with an empty search.
        /// </summary>
        public async Task LoadBranchApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable()) return;
                using (var objUserService = new LeadService())
                {
                    var result = await objUserService.GetBranch(selectBranchIdList);
                    if (result != null)
                    {
                        if (result.Result != null && result.Status == StatusType.Success)
                        {
                            BranchItems = result.Result;
                            BranchCustomerFilterData();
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
