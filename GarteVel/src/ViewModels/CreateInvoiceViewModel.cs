using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Models;
using GarteVel.Helpers;
using GarteVel.Services;
using GarteVel.LocalizeStrings;
using GarteVel.Models.Request;

namespace GarteVel.ViewModels
{
    public class CreateInvoiceViewModel : BaseViewModel
    {
        /// <summary>
        /// Filled by LoadPaymentTermsApiAsync with payment terms mapped to BaseTitleModel, and
        /// filtered by CustomerFilterData despite that method's name.
        /// </summary>
        public List<BaseTitleModel> InvoiceItems;
        public List<BaseTitleModel> InvoiceFiltertems;
        /// <summary>
        /// Public backing field for CustomerItems; while it is null, the next read of CustomerItems
        /// loads it from the DataManager store.
        /// </summary>
        public List<CustomerModel> _CustomerItems;
        /// <summary>
        /// Not created in the constructor, so it stays null until QutationCustomerFilterData runs.
        /// </summary>
        public List<CustomerModel> CustomerFiltertems;
        public List<UserSearchModel> SaleChannelItems;
        public List<UserSearchModel> SaleChannelFiltertems;
        /// <summary>
        /// Also stays null until SalepersonFilterData runs, because the constructor does not create
        /// it.
        /// </summary>
        public List<SalePersonModel> SalePersonFiltertems;

        public InvoiceModel _item { get; set; }
        public InvoiceModel Item
        {
            get { return _item; }
            set
            {
                _item = value;

            }
        }

        /// <summary>
        /// Lines loaded for an existing invoice; after LoadOrderlineApiAsync this is the same list
        /// instance as UpdatedOderlineItems.
        /// </summary>
        public List<InvoiceLineModel> _items { get; set; }
        public List<InvoiceLineModel> OderlineItems
        {
            get { return _items; }
            set
            {
                _items = value;

            }
        }


        public ProductDefault Product { get; set; }
        public PaymentDueDateModel PaymentDueDate { get; set; }


        /// <summary>
        /// The line list sent by CreateOrUpdateInvoiceAsync; it starts empty, so a new invoice is
        /// saved with no lines unless the list is filled first.
        /// </summary>
        public List<InvoiceLineModel> UpdatedOderlineItems { get; set; }
        /// <summary>
        /// Lazy getter: the first read while the backing field is null copies every stored customer
        /// into a new list. Setting it to null forces a fresh load on the next read.
        /// </summary>
        public List<CustomerModel> CustomerItems
        {
            get
            {
                if (_CustomerItems == null)
                {
                    _CustomerItems = DataManager<CustomerModel>.Instance.GetAll().ToList();
                }
                return _CustomerItems;
            }
            set
            {
                _CustomerItems = value;

            }
        }

        public List<SalePersonModel> _salePersonitems { get; set; }
        /// <summary>
        /// Lazily loaded from the DataManager store in the same way as CustomerItems, but the
        /// result of GetAll is kept as returned.
        /// </summary>
        public List<SalePersonModel> SalePersonItems
        {
            get
            {
                if (_salePersonitems == null)
                {
                    _salePersonitems = DataManager<SalePersonModel>.Instance.GetAll();
                }
                return _salePersonitems;
            }
            set
            {
                _salePersonitems = value;

            }
        }
        /// <summary>
        /// Creates the payment-term and sales-channel lists so ClearData and the filters can use
        /// them right away; the customer and salesperson lists are loaded lazily instead.
        /// </summary>
        public CreateInvoiceViewModel()
        {
            InvoiceItems = new List<BaseTitleModel>();
            InvoiceFiltertems = new List<BaseTitleModel>();
            UpdatedOderlineItems = new List<InvoiceLineModel>();
            SaleChannelItems = new List<UserSearchModel>();
            SaleChannelFiltertems = new List<UserSearchModel>();

        }
        /// <summary>
        /// When the filtered list is the same instance as the source (after an empty search), the
        /// second Clear just empties an already empty list.
        /// </summary>
        public void ClearData()
        {
            InvoiceItems.Clear();
            InvoiceFiltertems.Clear();
        }

        /// <summary>
        /// With empty text, the filtered list becomes the source list itself, not a copy. Otherwise
        /// a new list keeps entries whose Title contains the text ignoring case, and skips entries
        /// with no Title; for example, "net" matches both "Net 30" and "30 days net".
        /// </summary>
        public void CustomerFilterData(string searchText = "")
        {
            if (!StringExtension.IsEmpty(searchText))
            {
                InvoiceFiltertems = (from x in InvoiceItems
                                     where (!string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower()))
                                     select x).ToList();
            }
            else
            {
                InvoiceFiltertems = InvoiceItems;
            }
        }

        /// <summary>
        /// Reading CustomerItems here can trigger the lazy load from the DataManager store, so this
        /// works even before LoadCustomerApiAsync has run.
        /// </summary>
        public void QutationCustomerFilterData(string searchText = "")
        {
            if (!StringExtension.IsEmpty(searchText))
            {
                CustomerFiltertems = (from x in CustomerItems
                                      where (!string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower()))
                                      select x).ToList();
            }
            else
            {
                CustomerFiltertems = CustomerItems;
            }
        }

        /// <summary>
        /// Matches on Name rather than Title.
        /// </summary>
        public void SaleChannelFilterData(string searchText = "")
        {
            if (!StringExtension.IsEmpty(searchText))
            {
                SaleChannelFiltertems = (from x in SaleChannelItems
                                         where (!string.IsNullOrEmpty(x.Name) && x.Name.ToLower().Contains(searchText.ToLower()))
                                         select x).ToList();
            }
            else
            {
                SaleChannelFiltertems = SaleChannelItems;
            }
            // Always runs, even after an empty search, so this filtered list is a new sorted list
            // and never the source instance; for example, channels with Ids 3, 1, 2 come out as 1,
            // 2, 3.
            SaleChannelFiltertems = SaleChannelFiltertems.OrderBy(x => x.Id).ToList();
        }


        /// <summary>
        /// Same search as the customer filter, but over salespeople; reading SalePersonItems may
        /// load them from the DataManager store.
        /// </summary>
        public void SalepersonFilterData(string searchText = "")
        {
            if (!StringExtension.IsEmpty(searchText))
            {
                SalePersonFiltertems = (from x in SalePersonItems
                                        where (!string.IsNullOrEmpty(x.Title) && x.Title.ToLower().Contains(searchText.ToLower()))
                                        select x).ToList();
            }
            else
            {
                SalePersonFiltertems = SalePersonItems;
            }
        }
        public async Task<bool> CreateOrUpdateInvoiceAsync(CreateInvoiceRequest request, bool IsUpdateLead)
        {
            // Holds the result for every exit path; TrySetResult at the end supplies false for any
            // path that did not set it, such as a null service result.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            try
            {
                // Checks run in a fixed order and stop at the first failure, so only one alert
                // shows. With both PartnerID and PaymentTermID at 0, only the customer alert
                // appears.
                if (request.PartnerID == 0)
                {
                    string str = LocalizationResources.Global_CompulsoryField;
                    // The localized text is used as a format string; its placeholder, if present,
                    // receives a newline and a bullet followed by the customer label.
                    NotifierHelper.ShowAlert(string.Format(str, "\n- " + LocalizationResources.Customer), "", "", null);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }

                if (request.PartnerShippingId == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.DeliveryAddressEmpty, "", "", null);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                if (request.PaymentTermID == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectPaymentterms, "", "", null);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                if (StringExtension.IsEmpty(request.DateInvoice))
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectInvoiceDate, "", "", null);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                if (request.SalePersonID == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectSalesperson, "", "", null);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                if (request.SaleChannelId == 0)
                {
                    NotifierHelper.ShowAlert(LocalizationResources.SelectSaleschannel, "", "", null);
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                // Connectivity is checked only after all field checks pass, so field alerts still
                // appear while offline.
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    tcs.SetResult(false);
                    return await tcs.Task;
                }
                LoadingIndicator.Show("Loading...");
                using (InvoiceService objService = new InvoiceService())
                {
                    // The invoice is saved only when the partner resolves to an account ID greater
                    // than zero; a null or non-positive result shows the generic error instead.
                    var data = await objService.GetAccountID(request.PartnerID);
                    if (data != null && data.Result > 0)
                    {
                        ServiceResult<bool> obj;
                        // IsUpdateLead selects an update of the record identified by RefId;
                        // otherwise a new invoice is created from the same request, lines and
                        // product.
                        if (IsUpdateLead)
                        {
                            obj = await objService.UpdateInvoice(this.RefId, request, this.UpdatedOderlineItems, data.Result, Product);
                        }
                        else
                        {
                            obj = await objService.CreateInvoice(request, this.UpdatedOderlineItems, data.Result, Product);
                        }

                        // A null result shows no alert and leaves the outcome unset here, so the
                        // final TrySetResult returns false.
                        if (obj != null)
                        {
                            if (obj.Result && obj.Status == StatusType.Success)
                            {

                                tcs.SetResult(true);

                            }
                            else
                            {
                                NotifierHelper.ShowAlert(obj.Message, "", "", null);
                                tcs.SetResult(false);

                            }

                        }

                    }
                    else
                    {
                        NotifierHelper.ShowAlert(LocalizationResources.SomethingWentWrong, "", "", null);
                        tcs.SetResult(false);
                    }



                }
                // Reached only if no exception was thrown; the catch block dismisses the indicator
                // on the error path.
                LoadingIndicator.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
                tcs.TrySetResult(false);
                LoadingIndicator.Dismiss();
            }
            // Has no effect if a result was already set, because TrySetResult does not overwrite
            // it.
            tcs.TrySetResult(false);
            return await tcs.Task;
        }

        /// <summary>
        /// Item must be set first: a null Item throws inside the try, and the exception is only
        /// logged. The indicator is dismissed as soon as the service call returns, before its
        /// result is checked.
        /// </summary>
        public async Task LoadOrderlineApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {

                    return;
                }
                LoadingIndicator.Show("Loading...");

                using (InvoiceService objService = new InvoiceService())
                {
                    var data = await objService.GetInvoiceOrderline(Item.InvoiceLineIds);
                    LoadingIndicator.Dismiss();
                    if (data != null)
                    {
                        if (data.Result != null && data.Status == StatusType.Success)
                        {
                            OderlineItems = data.Result;
                            // Both properties now refer to one list, so edits made through either
                            // one are included in the next save.
                            UpdatedOderlineItems = data.Result;

                        }
                        else
                        {
                            NotifierHelper.ShowAlert(data.Message, "", "", null);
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
        /// Shows no loading indicator. On success, the customers are re-read from the DataManager
        /// store instead of from data.Result, and the filtered view is then reset to the full list.
        /// </summary>
        public async Task LoadCustomerApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {

                    return;
                }
                using (QuotationService objUserService = new QuotationService())
                {
                    var data = await objUserService.GetCustomers(false);
                    if (data != null)
                    {
                        if (data.Result != null && data.Status == StatusType.Success)
                        {
                            _CustomerItems = DataManager<CustomerModel>.Instance.GetAll().ToList();
                            QutationCustomerFilterData();

                        }
                        else
                        {
                            NotifierHelper.ShowAlert(data.Message, "", "", null);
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
                using (QuotationService objUserService = new QuotationService())
                {
                    var data = await objUserService.GetPaymentsTerms();
                    if (data != null)
                    {
                        if (data.Result != null && data.Status == StatusType.Success)
                        {
                            // Only Title and Id are copied; any other payment-term fields are
                            // dropped.
                            var list = data.Result.Select(x => new BaseTitleModel()
                            {
                                Title = x.Title,
                                Id = x.Id,
                            }).ToList();
                            this.InvoiceItems = list;
                            // An empty search resets the filtered list to the newly loaded payment
                            // terms.
                            CustomerFilterData();

                        }
                        else
                        {
                            NotifierHelper.ShowAlert(data.Message, "", "", null);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadSalePersonApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {

                    return;
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task LoadSalesChannelApiAsync()
        {
            try
            {
                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {

                    return;
                }
                using (LeadService objUserService = new LeadService())
                {
                    var data = await objUserService.GetSalesChannel();
                    if (data != null)
                    {
                        if (data.Result != null && data.Status == StatusType.Success)
                        {
                            // Sorted by Id here, and sorted again by SaleChannelFilterData; both
                            // use Id, so the order is the same.
                            SaleChannelItems = data.Result.OrderBy(x => x.Id).ToList();
                            SaleChannelFilterData();

                        }
                        else
                        {
                            NotifierHelper.ShowAlert(data.Message, "", "", null);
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
        /// Stores the default product that CreateOrUpdateInvoiceAsync passes to the service; on
        /// failure an alert shows and any earlier Product is kept.
        /// </summary>
        public async Task GetProductDefault()
        {
            try
            {

                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                LoadingIndicator.Show("Loading...");
                using (InvoiceService objService = new InvoiceService())
                {
                    var data = await objService.GetDefaultProduct();
                    // Dismissed right after the call returns, before the result is checked; the
                    // catch block does not dismiss it.
                    LoadingIndicator.Dismiss();
                    if (data != null)
                    {
                        if (data.Result != null && data.Status == StatusType.Success)
                        {
                            Product = data.Result;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(data.Message, "", "", null);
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
        /// Fetches the default due date for the given partner and stores the value member of the
        /// result; on failure an alert shows and PaymentDueDate stays unchanged.
        /// </summary>
        public async Task GetPaymentDueDateDefault(int PartnerId)
        {
            try
            {

                if (!ConnectivityHelper.IsNetworkAvailable(true))
                {
                    return;
                }
                LoadingIndicator.Show("Loading...");
                using (InvoiceService objService = new InvoiceService())
                {
                    var data = await objService.GetDefaultPaymentDueDate(PartnerId);
                    // As in GetProductDefault, the indicator is dismissed before the result is
                    // checked, and the catch block only logs.
                    LoadingIndicator.Dismiss();
                    if (data != null)
                    {
                        if (data.Result != null && data.Status == StatusType.Success)
                        {
                            PaymentDueDate = data.Result.value;
                        }
                        else
                        {
                            NotifierHelper.ShowAlert(data.Message, "", "", null);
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
