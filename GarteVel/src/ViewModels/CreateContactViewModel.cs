/*
 * Backs a screen that creates or edits a contact. The contact being edited and the tag, price
 * list, payment term and fiscal position lists are read lazily from the local DataManager store.
 * Each list has a separate picker list, built by a title search that also marks the currently
 * selected id. The Load...ApiAsync methods fetch from ContactService or QuotationService, reread
 * the store and refresh the matching picker list. Branches need two steps in order:
 * LoadOnChangeBranchIDsListApiAsync fills selectBranchIdList, and LoadBranchApiAsync then passes
 * it to GetBranch. CreateOrUpdateContactAsync and DeleteContactAsync return through a
 * TaskCompletionSource so they can finish from an alert callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.Services;
using Newtonsoft.Json.Linq;

namespace GarteVel.ViewModels
{
    public class CreateContactViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for Item. It is public, so setting it directly skips the RefId lookup.
        /// </summary>
        public ContactModel _item { get; set; }

        /// <summary>
        /// Looks up the contact whose Id equals RefId on the first read. When no contact matches,
        /// the field stays null and every later read repeats the search.
        /// </summary>
        public ContactModel Item
        {
            get {
                if (_item == null)
                {
                    _item = DataManager<ContactModel>.Instance.GetAll().Where(x => x.Id == RefId).FirstOrDefault();
                }
                return _item; 
            }
            set { _item = value; }
        }

        /// <summary>
        /// Filled by GetCompanyDefaultApiAsync from Result.value of the company defaults call. It
        /// keeps its old value when that call fails.
        /// </summary>
        public ContactDefaults CompanyAddress { get; set; }

        public List<ContactTagModel> _tagitems { get; set; }

        /// <summary>
        /// Lazily read tag list. LoadTagAPIAsync writes the backing field directly, which has the
        /// same effect as this setter.
        /// </summary>
        public List<ContactTagModel> TagItems
        {
            get
            {
                if (_tagitems == null)
                {
                    _tagitems = DataManager<ContactTagModel>.Instance.GetAll();
                }
                return _tagitems;
            }
            set
            {
                _tagitems = value;
            }
        }
        /// <summary>
        /// Branch ids from the last successful LoadOnChangeBranchIDsListApiAsync. It is null until
        /// then and is handed unchanged to GetBranch.
        /// </summary>
        private List<int> selectBranchIdList { get; set; }

        /// <summary>
        /// Tags already assigned to Item, built by FilterData. The list stays empty from the
        /// constructor until an Item is found.
        /// </summary>
        public List<ContactTagModel> FilterTagItems { get; set; }

        // Price List
        public int SelectPriceListId { get; set; }

        /// <summary>
        /// Picker list for SalePricelistItems, set only by CustomerFilterData. It is null until
        /// that method runs for SalesPrice.
        /// </summary>
        public List<SalePricelistModel> SalePricelistFiltertems;
        public List<SalePricelistModel> _salePricelistItems { get; set; }

        /// <summary>
        /// Lazily read price lists. LoadPriceListApiAsync replaces the backing field after a server
        /// fetch.
        /// </summary>
        public List<SalePricelistModel> SalePricelistItems
        {
            get
            {
                if (_salePricelistItems == null)
                {
                    _salePricelistItems = DataManager<SalePricelistModel>.Instance.GetAll();
                }
                return _salePricelistItems;
            }
            set
            {
                _salePricelistItems = value;
            }
        }


        // Contact Branch
        public int SelectBranchId { get; set; }
        /// <summary>
        /// Unlike the other lists, branches are not read from the local store. BranchItems is set
        /// only by LoadBranchApiAsync and stays null before that.
        /// </summary>
        public List<BaseTitleModel> BranchItems;
        public List<BaseTitleModel> BranchFiltertems;

        /// <summary>
        /// Filters by Title without regard to case and skips items that have no title, then marks
        /// SelectBranchId as the selected entry. BranchItems must already be loaded, since it is
        /// dereferenced. With empty search text the filtered list is the same object as
        /// BranchItems.
        /// </summary>
        public void BranchCustomerFilterData(string searchText = "")
        {
            if (!searchText.IsEmpty())
            {
                BranchFiltertems = BranchItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
            }
            else
            {
                BranchFiltertems = BranchItems;
            }

            // Zero means no branch is chosen. For example, with SelectBranchId 5 found at index 2,
            // every item's IsSelected is cleared and item 2 is set. When the id is not in the
            // filtered list, the existing flags stay untouched.
            if (SelectBranchId != 0)
            {
                var newItem = BranchFiltertems.FindIndex(x => x.Id == SelectBranchId);
                if (newItem != -1)
                {
                    // FindAll is used only for its side effect. The predicate assigns false to
                    // IsSelected on each item and returns false, so the returned list is empty and
                    // discarded.
                    BranchFiltertems.FindAll(x => x.IsSelected = false);
                    BranchFiltertems[newItem].IsSelected = true;
                }
            }
        }

        // Customer || Vendor Payment Terms
        public int SelectPaymentTermsId { get; set; }
        public List<PaymentTermsModel> PaymentTermsFiltertems;
        public List<PaymentTermsModel> _paymentTermsItems { get; set; }

        public List<PaymentTermsModel> PaymentTermsItems
        {
            get
            {
                if (_paymentTermsItems == null)
                {
                    _paymentTermsItems = DataManager<PaymentTermsModel>.Instance.GetAll();
                }
                return _paymentTermsItems;
            }
            set
            {
                _paymentTermsItems = value;
            }
        }

        // Fiscal Position
        public int SelectFiscalPositionId { get; set; }
        public List<FiscalPositionModel> FiscalPositionFiltertems;
        public List<FiscalPositionModel> _FiscalPositionItems { get; set; }

        public List<FiscalPositionModel> FiscalPositionItems
        {
            get
            {
                if (_FiscalPositionItems == null)
                {
                    _FiscalPositionItems = DataManager<FiscalPositionModel>.Instance.GetAll();
                }
                return _FiscalPositionItems;
            }
            set
            {
                _FiscalPositionItems = value;
            }
        }
        /// <summary>
        /// Only FilterTagItems starts as an empty list. The other picker lists stay null until
        /// their filter method runs.
        /// </summary>
        public CreateContactViewModel()
        {
            FilterTagItems = new List<ContactTagModel>();
        }

        /// <summary>
        /// Joins the non-empty parts in the order street, street2, city, state, country, adding ",
        /// " after each part except country. For example, "1 Main St", an empty Street2, "Oslo", an
        /// empty State and "Norway" give "1 Main St, Oslo, Norway".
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
                location = location + address.Country.ToEmptyString() ;
            }
            return location;
        }

        /// <summary>
        /// Keeps only the tags whose Id appears in Item.CategoryIds. With no Item, FilterTagItems
        /// is left as it is. An exception, such as one from a null CategoryIds, is logged.
        /// </summary>
        public void FilterData()
        {
            try
            {
                if (Item!=null)
                {
                    FilterTagItems = TagItems.Where(x => Item.CategoryIds.Contains(x.Id)).ToList();
                }

            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Rebuilds the picker list for one popup type with the same steps as
        /// BranchCustomerFilterData. Customer and vendor payment terms share one list and one
        /// SelectPaymentTermsId, so either type refreshes the same data. Any other type does
        /// nothing.
        /// </summary>
        public void CustomerFilterData(CreateContactPopupType type, string searchText = "")
        {
            if (type == CreateContactPopupType.CustomerPaymentTerms || type == CreateContactPopupType.VendorPaymentTerms)
            {
                if (!searchText.IsEmpty())
                {
                    PaymentTermsFiltertems = PaymentTermsItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    PaymentTermsFiltertems = PaymentTermsItems;
                }

                if (SelectPaymentTermsId != 0)
                {
                    var newItem = PaymentTermsFiltertems.FindIndex(x => x.Id == SelectPaymentTermsId);
                    if (newItem != -1)
                    {
                        // Clears every IsSelected flag through the FindAll predicate before
                        // marking the chosen term. The returned list is discarded.
                        PaymentTermsFiltertems.FindAll(x => x.IsSelected = false);
                        PaymentTermsFiltertems[newItem].IsSelected = true;
                    }
                }
            }
            else if (type == CreateContactPopupType.SalesPrice)
            {
                if (!searchText.IsEmpty())
                {
                    SalePricelistFiltertems = SalePricelistItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    SalePricelistFiltertems = SalePricelistItems;
                }

                if (SelectPriceListId != 0)
                {
                    var newItem = SalePricelistFiltertems.FindIndex(x => x.Id == SelectPriceListId);
                    if (newItem != -1)
                    {
                        SalePricelistFiltertems.FindAll(x => x.IsSelected = false);
                        SalePricelistFiltertems[newItem].IsSelected = true;
                    }
                }
            }
            else if (type == CreateContactPopupType.FiscalPosition)
            {
                if (!searchText.IsEmpty())
                {
                    FiscalPositionFiltertems = FiscalPositionItems.Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower())).ToList();
                }
                else
                {
                    FiscalPositionFiltertems = FiscalPositionItems;
                }

                if (SelectFiscalPositionId != 0)
                {
                    var newItem = FiscalPositionFiltertems.FindIndex(x => x.Id == SelectFiscalPositionId);
                    if (newItem != -1)
                    {
                        FiscalPositionFiltertems.FindAll(x => x.IsSelected = false);
                        FiscalPositionFiltertems[newItem].IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Fetches tags from the server, then rereads them from the local store and rebuilds
        /// FilterTagItems for the current Item. Unlike the other loaders it shows the loading
        /// indicator, and it alerts on failure only when a message came back.
        /// </summary>
        public async Task LoadTagAPIAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                LoadingIndicator.Show("Loading...");

                using (ContactService objService = new ContactService())
                {
                    ServiceResult<List<ContactTagModel>> objServiceResult = await objService.GetAllContactTags();

                    LoadingIndicator.Dismiss();
                    if (objServiceResult != null)
                    {
                        if (objServiceResult.Status == StatusType.Success)
                        {
                            // Writing the backing field replaces the cached list without going
                            // through TagItems.
                            _tagitems = DataManager<ContactTagModel>.Instance.GetAll();
                            FilterData();
                        }
                        else if (!objServiceResult.Message.IsEmpty())
                        {
                            NotifierHelper.ShowAlert(objServiceResult.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoadingIndicator.Dismiss();
                e.LogException();
            }
        }

        /// <summary>
        /// Validates the request, then creates or updates the contact. It returns false at the
        /// first failing check, with an alert naming that check. For a new contact the result is
        /// set only when the user taps Ok on the confirmation alert, so the caller resumes after
        /// that tap. An update completes at once without an alert.
        /// </summary>
        public async Task<bool> CreateOrUpdateContactAsync(CreateContactRequest request, bool IsUpdateContact)
        {

            // The TaskCompletionSource lets the result come from the alert callback. Each early
            // exit sets the result and then awaits the already completed task.
            TaskCompletionSource<bool> taskCompletion = new TaskCompletionSource<bool>();
            try
            {
                if (string.IsNullOrEmpty(request.Name))
                {
                    NotifierHelper.ShowAlert(string.Format(LocalizeStrings.LocalizationResources.Global_CompulsoryField, string.Concat("\n- ", LocalizeStrings.LocalizationResources.Global_Name)));
                    taskCompletion.SetResult(false);
                    return await taskCompletion.Task;
                }

                // A phone number is checked for format whenever one is given, but it is demanded
                // only when ValidationConfiguration requires it. The mobile and email checks below
                // follow the same rule.
                if (ValidationConfiguration.ContactPhoneRequired && request.PhoneNumber.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.PhoneEmpty);
                    taskCompletion.SetResult(false);
                    return await taskCompletion.Task;
                }
                else if (!request.PhoneNumber.IsEmpty() && !ValidationExtension.PhoneNumberIsValid(request.PhoneNumber))
                {
                    NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.InvalidPhone);
                    taskCompletion.SetResult(false);
                    return await taskCompletion.Task;
                }

                if (ValidationConfiguration.ContactMobileRequired && request.Mobile.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.MobileEmpty);
                    taskCompletion.SetResult(false);
                    return await taskCompletion.Task;
                }
                else if (!request.Mobile.IsEmpty() && !ValidationExtension.PhoneNumberIsValid(request.Mobile))
                {
                    NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.MobileInvalid);
                    taskCompletion.SetResult(false);
                    return await taskCompletion.Task;
                }

                if (ValidationConfiguration.ContactEmailRequired && request.Email.IsEmpty())
                {
                    NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.EmailEmpty);
                    taskCompletion.SetResult(false);
                    return await taskCompletion.Task;
                }
                else if (!request.Email.IsEmpty() && !ValidationExtension.EmailIsValid(request.Email))
                {
                    NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.InvalidEmail);
                    taskCompletion.SetResult(false);
                    return await taskCompletion.Task;
                }

                // A branch is required only when the branch field is shown.
                if (SelectBranchId == 0)
                {
                    if (Configuration.IsBranchShow)
                    {
                        NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.SelectBranch);
                        taskCompletion.SetResult(false);
                        return await taskCompletion.Task;
                    }
                }


                // The network is checked only after all field checks, so validation alerts still
                // appear when the device is offline.
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    taskCompletion.SetResult(false);
                    return await taskCompletion.Task;
                }

                LoadingIndicator.Show("Loading...");

                using (ContactService objService = new ContactService())
                {
                    ServiceResult<bool> objServiceResult;

                    if (IsUpdateContact)
                    {
                        // An update targets RefId, the same id Item is looked up by. Both calls
                        // send SelectBranchId, which can be 0 when the branch field is hidden.
                        objServiceResult = await objService.UpdateContact(RefId, request, SelectBranchId);
                    }
                    else
                    {
                        objServiceResult = await objService.CreateContact(request, SelectBranchId);
                    }

                    LoadingIndicator.Dismiss();
                    if (objServiceResult != null)
                    {
                        // Success needs both a true Result and a Success status. Anything else
                        // shows the server message and returns false.
                        if (objServiceResult.Result == true && objServiceResult.Status == StatusType.Success)
                        {
                            if (IsUpdateContact)
                            {
                                taskCompletion.SetResult(true);
                            }
                            else
                            {
                                NotifierHelper.ShowAlert(LocalizeStrings.LocalizationResources.ContactCreatedAlert, LocalizeStrings.LocalizationResources.Ok, "",
                               new Action(() =>
                               {
                                   taskCompletion.SetResult(true);
                               }));
                            }
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceResult.Message);
                            taskCompletion.SetResult(false);
                        }
                    }
                    else
                    {
                        // A null service result returns false with no alert.
                        taskCompletion.SetResult(false);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                LoadingIndicator.Dismiss();
                // TrySetResult is used because the result may already be set when the exception
                // occurs, and SetResult would then throw again.
                taskCompletion.TrySetResult(false);
            }
            return await taskCompletion.Task;
        }

        /// <summary>
        /// Fetches sale price lists. On success it rereads them from the local store and refreshes
        /// the price list picker with no search text. A null Result counts as failure and shows the
        /// message. No loading indicator is shown.
        /// </summary>
        public async Task LoadPriceListApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (QuotationService objService = new QuotationService())
                {
                    ServiceResult<List<SalePricelistModel>> objServiceResult = await objService.GetPriceList();

                    if (objServiceResult != null)
                    {
                        if (objServiceResult.Result!=null && objServiceResult.Status == StatusType.Success)
                        {
                            _salePricelistItems = DataManager<SalePricelistModel>.Instance.GetAll();
                            CustomerFilterData(CreateContactPopupType.SalesPrice, string.Empty);
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceResult.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public async Task LoadPaymentTermsApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (QuotationService objService = new QuotationService())
                {
                    ServiceResult<List<PaymentTermsModel>> objServiceResult = await objService.GetPaymentsTerms();

                    if (objServiceResult != null)
                    {
                        if (objServiceResult.Result != null && objServiceResult.Status == StatusType.Success)
                        {
                            _paymentTermsItems = DataManager<PaymentTermsModel>.Instance.GetAll();
                            // VendorPaymentTerms refreshes the list shared with customer payment
                            // terms.
                            CustomerFilterData(CreateContactPopupType.VendorPaymentTerms, string.Empty);
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceResult.Message);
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
        /// Asks the user to confirm before deleting the loaded contact. The task completes from the
        /// confirmation callback: true once the server deleted it, false when the user chooses No,
        /// there is no network or the delete fails.
        /// </summary>
        public async Task<bool> DeleteContactAsync()
        {
            TaskCompletionSource<bool> taskCompletion = new TaskCompletionSource<bool>();
            try
            {
                // The outer method awaits taskCompletion, so it returns only after the user
                // answers and, on Yes, after the delete call ends.
                NotifierHelper.ShowAlertWithTwoButton(LocalizeStrings.LocalizationResources.DeleteContactAlert,
                LocalizeStrings.LocalizationResources.Yes,
                LocalizeStrings.LocalizationResources.No,
                async (obj) =>
                {
                    if (obj)
                    {
                        if (!ConnectivityHelper.IsNetworkAvailable(true))
                        {
                            taskCompletion.TrySetResult(false);
                            return;
                        }
                        LoadingIndicator.Show("Loading...");

                        try
                        {
                        using (ContactService objService = new ContactService())
                        {
                            // Item is resolved from RefId through the local store; a null Item
                            // throws into the catch below.
                            ServiceResult<bool> objServiceResult = await objService.DeleteContact(Item.Id);
                            LoadingIndicator.Dismiss();
                            if (objServiceResult != null)
                            {
                                // Success needs a Success status and a true Result. On failure the
                                // result is set before any message alert is shown.
                                if (objServiceResult.Status == StatusType.Success && objServiceResult.Result == true)
                                {
                                    taskCompletion.SetResult(true);
                                }
                                else
                                {
                                    taskCompletion.SetResult(false);

                                    if (!objServiceResult.Message.IsEmpty())
                                    {
                                        NotifierHelper.ShowAlert(objServiceResult.Message);
                                    }
                                }
                            }
                            else
                            {
                                taskCompletion.SetResult(false);
                            }
                        }
                        }
                        catch (Exception ex)
                        {
                            ex.LogException();
                            LoadingIndicator.Dismiss();
                            taskCompletion.TrySetResult(false);
                        }
                    }
                    else
                    {
                        taskCompletion.TrySetResult(false);
                    }
                });

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return await taskCompletion.Task;
        }
        /// <summary>
        /// Loads the default address for companyId into CompanyAddress and shows the loading
        /// indicator around the call. On failure CompanyAddress keeps its old value and the message
        /// is shown.
        /// </summary>
        public async Task GetCompanyDefaultApiAsync(int companyId)
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                using (ContactService objService = new ContactService())
                {
                    LoadingIndicator.Show("Loading...");
                    ServiceResult<CompanyDefaultModel> objServiceResult = await objService.GetCompanyDefault(companyId);
                    LoadingIndicator.Dismiss();

                    if (objServiceResult != null)
                    {
                        if (objServiceResult.Result != null && objServiceResult.Status == StatusType.Success)
                        {
                            CompanyAddress = objServiceResult.Result.value;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceResult.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                LoadingIndicator.Dismiss();
            }
        }
        /// <summary>
        /// Follows the same steps as LoadPriceListApiAsync for fiscal positions and refreshes the
        /// FiscalPosition picker.
        /// </summary>
        public async Task LoadFiscalPositionApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (QuotationService objService = new QuotationService())
                {
                    ServiceResult<List<FiscalPositionModel>> objServiceResult = await objService.GetFiscalPosition();

                    if (objServiceResult != null)
                    {
                        if (objServiceResult.Result != null && objServiceResult.Status == StatusType.Success)
                        {
                            _FiscalPositionItems = DataManager<FiscalPositionModel>.Instance.GetAll();
                            CustomerFilterData(CreateContactPopupType.FiscalPosition, string.Empty);
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objServiceResult.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        // Branch Service
        #region Branch Service 

        public async Task LoadOnChangeBranchIDsListApiAsync()
        {
            // Reads the allowed branch ids from the first entry of Result.domain.branch_id, whose
            // third element must be a JSON array. For example, an entry whose third element is [3,
            // 7] sets selectBranchIdList to [3, 7]. If that element is missing, is not an array or
            // is empty, selectBranchIdList keeps its previous value. This method must run before
            // LoadBranchApiAsync.
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (ContactService objUserService = new ContactService())
                {
                    ServiceResult<BranchResponse> objUserServiceResult = await objUserService.GetBranchIDsListOnchange();

                    if (objUserServiceResult != null)
                    {
                        if (objUserServiceResult.Result != null && objUserServiceResult.Status == StatusType.Success)
                        {
                            if (objUserServiceResult.Result.domain != null && objUserServiceResult.Result.domain.branch_id != null && objUserServiceResult.Result.domain.branch_id.Count > 0)
                            {
                                List<object> objList = objUserServiceResult.Result.domain.branch_id[0];

                                if (objList != null && objList.Count >= 3)
                                {
                                    if (objList[2] is JArray && ((JArray)objList[2]).Count > 0)
                                    {
                                        //Select List
                                        selectBranchIdList = new List<int>();

                                        foreach (var branchID in (JArray)objList[2])
                                        {
                                            // An element that cannot convert to int makes the cast
                                            // throw. The exception is logged, and the list keeps
                                            // the ids added before that element.
                                            selectBranchIdList.Add((int)branchID);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objUserServiceResult.Message);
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
        /// Requests the branches limited to selectBranchIdList, which is null if the id list was
        /// never loaded. It stores them in BranchItems and rebuilds the branch picker with no
        /// search text, marking SelectBranchId.
        /// </summary>
        public async Task LoadBranchApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }

                using (ContactService objUserService = new ContactService())
                {
                    ServiceResult<List<BaseTitleModel>> objUserServiceResult = await objUserService.GetBranch(selectBranchIdList);

                    if (objUserServiceResult != null)
                    {
                        if (objUserServiceResult.Result != null && objUserServiceResult.Status == StatusType.Success)
                        {
                                BranchItems = objUserServiceResult.Result;
                                BranchCustomerFilterData("");
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(objUserServiceResult.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

    }
}
