/*
 * Drives a form that creates a new invoice, or edits one passed in as JSON, with customer,
 * delivery address, payment terms, invoice and due dates, salesperson, sales channel and invoice
 * lines. Choices come back in two ways: from ProductTaxActivity and CreateInvoiceLineActivity
 * through OnActivityResult, keyed by request code, or from dialog fragments through event
 * callbacks. Each choice updates a text view, an id field passed to the next picker, and the model
 * or id that CrerateUpdateInvoices sends. Invoice lines live in the view model's
 * UpdatedOderlineItems and are redrawn by BindInvoiceLineData after each change. SetDueDate
 * derives the due date from the invoice date and the payment term text, unless no term is set, in
 * which case the user picks the due date directly. Click handlers are attached in OnResume and
 * removed in OnPause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Invoice;
using GarteVel.Droid.Fragments;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using Newtonsoft.Json;
using Square.Picasso;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using System.Globalization;

namespace GarteVel.Droid.Activity.Invoice
{
    /// <summary>
    /// The screen is locked to portrait, and AdjustPan pans the window when the soft keyboard opens
    /// instead of resizing the layout.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class CreateInvoiceActivity : BaseActivity, DatePickerDialog.IOnDateSetListener
    {
        RelativeLayout rltCustomerLayout, rltDeliveryAddressLayout, rltPaymentTerms, rltInvoiceDate, rltDueDate, rltSalesPerson, rltSalesChannel, rtlInvoicesLine;
        TextView txtCustomer, txtDeliveryAddress, txtPaymentTerms, txtInvoiceDate, txtDueDate, txtSalesPerson, txtSalesChannel;
        RecyclerView recyclerInvoicesLine;
        /// <summary>
        /// _datePickerDialog reports through this activity's OnDateSet and _dueDatePicker through
        /// an InvoiceDueDate listener. Each is rebuilt when its text already holds a date, so it
        /// reopens on that date instead of today.
        /// </summary>
        DatePickerDialog _datePickerDialog, _dueDatePicker;
        /// <summary>
        /// expiryDate is sent as DateInvoice and dueDate as DateDue. Pickers store them in
        /// Utils.YearFormat while the text views show Utils.DateFormat. In edit mode expiryDate
        /// starts as the server's InvoiceDate string, unchanged.
        /// </summary>
        string expiryDate, dueDate;
        /// <summary>
        /// Last invoice date set by the picker or parsed from the edited invoice. SetDueDate
        /// computes from it, so it must be assigned before each SetDueDate call.
        /// </summary>
        DateTime _invoicedatetime;
        public CreateInvoiceViewModel _createInvoiceViewModel;
        private SearchDataViewModel _searchDataViewModel;
        /// <summary>
        /// These start as empty models so CrerateUpdateInvoices can read Id even when nothing was
        /// chosen. Each selection replaces the whole object, not just its Id.
        /// </summary>
        BaseTitleModel _selectedCustomer = new BaseTitleModel();
        BaseTitleModel _selectedDeliveryAddress = new BaseTitleModel();
        UserSearchModel _selectedSalesPerson = new UserSearchModel();
        UserSearchModel _selectedSalesChannel = new UserSearchModel();
        /// <summary>
        /// Read from the IsEditQuotation extra. Only when it is true is an invoice deserialized, so
        /// _objInvoice stays null for a new invoice.
        /// </summary>
        bool IsEdit;
        /// <summary>
        /// _customerId, _deliveryId, _salesId, _paymentId and _salesChannelId are handed to the
        /// pickers with the current choice. The request reads the selected models' ids and
        /// _selectPaymentTermId instead, so every selection handler updates both.
        /// _selectPaymentTermId of 0 means no term, which is the only state where the due date can
        /// be picked by hand.
        /// </summary>
        int _contactId, _customerId, _deliveryId, _salesId, _paymentId, _salesChannelId, _selectPaymentTermId;
        InvoiceModel _objInvoice;
        /// <summary>
        /// Request codes that OnActivityResult uses to tell which screen returned. They must stay
        /// distinct from each other.
        /// </summary>
        const int InvoiceLineCode = 3;
        int salesPersonRequestCode = 1006, customerRequestCode = 1008, deliveryRequestCode = 1009;
        /// <summary>
        /// Created on the first bind that finds visible lines and reused afterwards through
        /// UpdateItem.
        /// </summary>
        CreateInvoiceLineAdapter createinvoicelineadapter;
        /// <summary>
        /// Shared by both dialog launchers. Each click starts a fresh transaction and overwrites
        /// these.
        /// </summary>
        Android.Support.V4.App.FragmentTransaction fragmentTransaction;
        Android.Support.V4.App.Fragment fragmentPrev;
     
        /// <summary>
        /// The method is async void so it can await the line load. Failures before or after that
        /// await reach the catch below and are only logged, which can leave the form partly filled.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.CreateInvoiceActivity);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var tiitleTextview = FindViewById<TextView>(Resource.Id.toolbar_title);
                SetUpActionBar(toolbar, tiitleTextview, Resources.GetString(Resource.String.create_invoice));
                tiitleTextview.SetTypeface(FontFactory.GetRobotoBold(this), Android.Graphics.TypefaceStyle.Normal);

                var rltToolbarHeader = FindViewById<RelativeLayout>(Resource.Id.rlt_toolbar_header);
                SetToolRelative(rltToolbarHeader);

                /* Customer */
                var lblCustomer = FindViewById<TextView>(Resource.Id.label_customer);
                rltCustomerLayout = FindViewById<RelativeLayout>(Resource.Id.rlt_customer_layout);
                txtCustomer = FindViewById<TextView>(Resource.Id.txt_customer_name);

                /* Delivery Address */
                var lblDeliveryAddress = FindViewById<TextView>(Resource.Id.label_delivery_address);
                rltDeliveryAddressLayout = FindViewById<RelativeLayout>(Resource.Id.rlt_delivery_address_layout);
                txtDeliveryAddress = FindViewById<TextView>(Resource.Id.txt_delivery_address);

                /* Payment Terms */
                var lblPaymentTerms = FindViewById<TextView>(Resource.Id.label_payment_terms);
                rltPaymentTerms = FindViewById<RelativeLayout>(Resource.Id.rlt_payment_terms);
                txtPaymentTerms = FindViewById<TextView>(Resource.Id.txt_payment_terms);

                /* Invoice Date */
                var lblInvoiceDate = FindViewById<TextView>(Resource.Id.label_invoice_date);
                rltInvoiceDate = FindViewById<RelativeLayout>(Resource.Id.rlt_invoice_date);
                txtInvoiceDate = FindViewById<TextView>(Resource.Id.txt_invoice_date);

                /* Due Date */
                var lblDueDate = FindViewById<TextView>(Resource.Id.label_due_date);
                rltDueDate = FindViewById<RelativeLayout>(Resource.Id.rlt_due_date);
                txtDueDate = FindViewById<TextView>(Resource.Id.txt_due_date);

                /* Salesperson */
                TextView lblSalesPerson = FindViewById<TextView>(Resource.Id.label_sales_person);
                rltSalesPerson = FindViewById<RelativeLayout>(Resource.Id.rlt_sales_person);
                txtSalesPerson = FindViewById<TextView>(Resource.Id.txt_sales_person);

                /* Sales channel */
                TextView lblSalesChannel = FindViewById<TextView>(Resource.Id.label_sales_channel);
                rltSalesChannel = FindViewById<RelativeLayout>(Resource.Id.rlt_sales_channel);
                txtSalesChannel = FindViewById<TextView>(Resource.Id.txt_sales_channel);

                /* Invoice Lines */
                rtlInvoicesLine = FindViewById<RelativeLayout>(Resource.Id.rlt_invoiceslineheader);
                TextView lblInvoices = FindViewById<TextView>(Resource.Id.label_invoice);
                recyclerInvoicesLine = FindViewById<RecyclerView>(Resource.Id.recycler_invoice_line);
                recyclerInvoicesLine.SetLayoutManager(new LinearLayoutManager(this));
                recyclerInvoicesLine.NestedScrollingEnabled = false;

                TextView lbladdMore = FindViewById<TextView>(Resource.Id.lbl_addmore);
                lbladdMore.SetTextColor(Utils.TopNavBackgroundColor);

                /* Set Font */
                lblCustomer.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);
                txtCustomer.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);
                lblDeliveryAddress.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);
                txtDeliveryAddress.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);
                lblPaymentTerms.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);
                txtPaymentTerms.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);
                lblInvoiceDate.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);
                txtInvoiceDate.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);
                lblDueDate.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);
                txtDueDate.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);
                lblSalesPerson.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);
                txtSalesPerson.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);
                lblInvoices.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);

                // The add-line header is shown in both create and edit mode.
                rtlInvoicesLine.Visibility = Android.Views.ViewStates.Visible;
                /* Default Invoice Date */
                DateTime day = DateTime.Now;

                // The dialog starts on today's date. DatePickerDialog months are zero-based, so
                // Month - 1 is passed here and OnDateSet adds 1 back.
                _datePickerDialog = new DatePickerDialog(this, Resource.Style.DatePicker, this, day.Year, day.Month - 1, day.Day);
                // The due date picker has its own listener, so picking a due date changes only the
                // due date text and dueDate. The invoice date and expiryDate stay as they are.
                _dueDatePicker = new DatePickerDialog(this, Resource.Style.DatePicker, new InvoiceDueDate(txtDueDate) { DateSelected = d => dueDate = d.ToString(Utils.YearFormat) }, day.Year, day.Month - 1, day.Day);

                _createInvoiceViewModel = new CreateInvoiceViewModel();
                _searchDataViewModel = new SearchDataViewModel();

                IsEdit = Intent.GetBooleanExtra("IsEditQuotation", false);
                var isContact = Intent.GetBooleanExtra("IsContact", false);
                if (IsEdit)
                {
                    // The invoice arrives as JSON in the Invoices extra. Setting RefId and Item
                    // puts the view model in edit state, and CrerateUpdateInvoices passes Item !=
                    // null as its update flag.
                    _objInvoice = JsonExtension.Deserialize<InvoiceModel>(Intent.GetStringExtra("Invoices"));
                    _createInvoiceViewModel.RefId = _objInvoice.Id;
                    _createInvoiceViewModel.Item = _objInvoice;
                }

                // _objInvoice is only non-null after an edit intent, so this branch is the edit
                // path.
                if (_objInvoice != null)
                {
                    txtCustomer.Text = _objInvoice.PartnerName;
                    txtDeliveryAddress.Text = _objInvoice.PartnerShippingName;
                    txtPaymentTerms.Text = _objInvoice.PaymentTermName;
                    txtSalesPerson.Text = _objInvoice.UserName;
                    txtSalesChannel.Text = _objInvoice.SaleChannelName;

                    // txtPaymentTerms was already filled above, and SetDueDate reads that text to
                    // choose its rule, so this order matters. The date is parsed with the
                    // invariant culture. An empty InvoiceDate leaves both dates and their strings
                    // unset.
                    if (!string.IsNullOrEmpty(_objInvoice.InvoiceDate))
                    {
                        _invoicedatetime = DateTime.Parse(_objInvoice.InvoiceDate, CultureInfo.InvariantCulture);
                        txtInvoiceDate.Text = _invoicedatetime.ToString(Utils.DateFormat);
                        // The server string is kept as is for DateInvoice until the user picks a
                        // new date, which replaces it with a Utils.YearFormat string.
                        expiryDate = _objInvoice.InvoiceDate;
                        SetDueDate();
                    }

                    // Both id sets are seeded from the invoice, so an untouched field is sent back
                    // with its original id.
                    _selectedCustomer.Id = _objInvoice.PartnerId;
                    _selectedDeliveryAddress.Id = _objInvoice.PartnerShippingId;
                    _selectPaymentTermId = _objInvoice.PaymentTermId;
                    _selectedSalesPerson.Id = _objInvoice.UserId;
                    _selectedSalesChannel.Id = _objInvoice.SaleChannelId;

                    _customerId = _objInvoice.PartnerId;
                    _deliveryId = _objInvoice.PartnerShippingId;
                    _salesId = _objInvoice.UserId;
                    _paymentId = _objInvoice.PaymentTermId;
                    _salesChannelId = _objInvoice.SaleChannelId;
                    tiitleTextview.Text = Resources.GetString(Resource.String.edit_invoice);

                    // When the view model already holds lines, the current UpdatedOderlineItems is
                    // drawn at once and then reloaded without awaiting, with a second bind when
                    // that load finishes. Otherwise the load is awaited before anything is drawn.
                    if (_createInvoiceViewModel.InvoiceItems?.Count > 0)
                    {
                        BindInvoiceLineData();
                        GetInvoiceslineList();
                    }
                    else
                    {
                        await GetInvoiceslineList();
                    }
                }
                else
                {
                    // For a new invoice, each default is filled by an async void helper that is
                    // not awaited. The three loads run side by side and fill their fields whenever
                    // each finishes, possibly after OnResume.
                    SetDefaultSalesPersopnData();
                    if (isContact)
                    {
                        // The contact id must be stored before SetDefaultCustomer, which matches
                        // customers against it. It is 0 when the extra is absent.
                        _contactId = Intent.GetIntExtra("ContactId", 0);
                        SetDefaultCustomer();
                    }

                    SetDefaultSalesChannel();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handlers are attached on every resume and detached in OnPause. This keeps each click
        /// from raising its handler more than once, however often the activity resumes.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                rltInvoiceDate.Click += RltInvoiceDate_Click;
                rltDueDate.Click += RltDueDate_Click;
                rltCustomerLayout.Click += RltCustomerLayout_Click;
                rltDeliveryAddressLayout.Click += RltDeliveryAddressLayout_Click;
                rltPaymentTerms.Click += RltPaymentTerms_Click;
                rltSalesPerson.Click += RltSalesPerson_Click;
                rltSalesChannel.Click += RltSalesChannel_Click;
                rtlInvoicesLine.Click += RtlInvoicesLine_Click;

                await ApiCall();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                rltInvoiceDate.Click -= RltInvoiceDate_Click;
                rltDueDate.Click -= RltDueDate_Click;
                rltCustomerLayout.Click -= RltCustomerLayout_Click;
                rltDeliveryAddressLayout.Click -= RltDeliveryAddressLayout_Click;
                rltPaymentTerms.Click -= RltPaymentTerms_Click;
                rltSalesPerson.Click -= RltSalesPerson_Click;
                rltSalesChannel.Click -= RltSalesChannel_Click;
                rtlInvoicesLine.Click -= RtlInvoicesLine_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Takes the first loaded channel as the default. If the list is empty, the indexing throws
        /// and the catch only logs, so the sales channel text and ids stay unset.
        /// </summary>
        private async void SetDefaultSalesChannel()
        {
            try
            {
                await _createInvoiceViewModel.LoadSalesChannelApiAsync();
                _createInvoiceViewModel.SaleChannelFilterData("");
                _salesChannelId = _createInvoiceViewModel.SaleChannelFiltertems[0].Id;
                txtSalesChannel.Text = _createInvoiceViewModel.SaleChannelFiltertems[0].Name;
                _selectedSalesChannel = _createInvoiceViewModel.SaleChannelFiltertems[0];
            }
            catch (Exception ex)
            {

                ex.LogException();
            }

        }
        /// <summary>
        /// Finishes the screen and plays the exit transition. It is also reached from the toolbar
        /// Home item and after a successful save.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                this.Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {

                ex.LogException();
            }
        }
        #region Menu
        /// <summary>
        /// The menu is inflated first. Then the save item's title is replaced by a span over the
        /// whole string that draws it at 1.1 times its size.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.top_create_menu, menu);
            try
            {
                for (var i = 0; i < menu.Size(); i++)
                {
                    IMenuItem item = menu.GetItem(i);
                    if (item.ItemId == Resource.Id.menu_action_create)
                    {
                        var menuItem = new SpannableString(this.Resources.GetString(Resource.String.menusave));
                        int menuitemTitle_len = menuItem.Length();
                        // ExclusiveExclusive keeps the span from growing if text is inserted at
                        // either edge.
                        menuItem.SetSpan(new RelativeSizeSpan(1.1f), 0, menuitemTitle_len, SpanTypes.ExclusiveExclusive);
                        item.SetTitle(menuItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return base.OnCreateOptionsMenu(menu);
        }
        /// <summary>
        /// Home goes back and the create item saves. Other ids go to the base class, which is also
        /// the result after an exception.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                    case Resource.Id.menu_action_create:
                        CrerateUpdateInvoices();
                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }
        #endregion

        #region Invoice Line Click Event        
        /// <summary>
        /// Opens the line screen empty, with IsEditInvoiceLine false, to add a line. The result
        /// returns through OnActivityResult under InvoiceLineCode.
        /// </summary>
        private void RtlInvoicesLine_Click(object sender, EventArgs e)
        {
            try
            {
                var intent = new Intent(this, typeof(CreateInvoiceLineActivity));
                // ReorderToFront brings an existing instance of the line screen forward instead of
                // stacking a second one.
                intent.AddFlags(ActivityFlags.ReorderToFront);
                intent.PutExtra("IsEditInvoiceLine", false);
                StartActivityForResult(intent, InvoiceLineCode);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Invoice Date and Due Date
        /// <summary>
        /// When the invoice date text is set, a new dialog is built on that date. Otherwise the
        /// today dialog from OnCreate is shown.
        /// </summary>
        void RltInvoiceDate_Click(object sender, EventArgs e)
        {
            try
            {
                // Open Invoice Date date picker
                if (!string.IsNullOrEmpty(txtInvoiceDate.Text))
                {
                    string strDate = txtInvoiceDate.Text;
                    // The displayed text is parsed with the current culture, unlike the invariant
                    // parse in OnCreate. If parsing fails, the catch logs and no dialog opens.
                    DateTime dateTime = System.DateTime.Parse(strDate);
                    _datePickerDialog = new DatePickerDialog(this, Resource.Style.DatePicker, this, dateTime.Year, dateTime.Month - 1, dateTime.Day);
                }
                _datePickerDialog.Show();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Manual due date picking works only while _selectPaymentTermId is 0. Once a term is set,
        /// SetDueDate controls the due date and this tap does nothing.
        /// </summary>
        void RltDueDate_Click(object sender, EventArgs e)
        {
            try
            {
                // Open Due Date date picker
                if (_selectPaymentTermId == 0)
                {
                    if (!string.IsNullOrEmpty(txtDueDate.Text))
                    {
                        string strDate = txtDueDate.Text;
                        DateTime dateTime = DateTime.Parse(strDate);
                        // Each rebuilt dialog gets its own listener, which writes the picked date
                        // to dueDate in Utils.YearFormat.
                        _dueDatePicker = new DatePickerDialog(this, Resource.Style.DatePicker, new InvoiceDueDate(txtDueDate) { DateSelected = d => dueDate = d.ToString(Utils.YearFormat) }, dateTime.Year, dateTime.Month - 1, dateTime.Day);
                    }
                    _dueDatePicker.Show();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Customer Click Event
        /// <summary>
        /// ProductTaxActivity serves as the picker for customer, delivery address and salesperson,
        /// chosen by the boolean extra. The current id is passed along with it. The result comes
        /// back under customerRequestCode (1008).
        /// </summary>
        void RltCustomerLayout_Click(object sender, EventArgs e)
        {
            try
            {
                var intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ReorderToFront);
                intent.PutExtra("isCustomer", true);
                intent.PutExtra("customerId", _customerId);
                StartActivityForResult(intent, customerRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// A new customer also becomes the delivery address. Then the customer's default payment
        /// term and due date are fetched. The due date shown and the one sent both come from the
        /// server string, not from SetDueDate. The term changes only when a term name is returned;
        /// otherwise the previous term stays. A null model throws at the first line and is only
        /// logged.
        /// </summary>
        private async void AddCustomer(BaseTitleModel obj)
        {
            try
            {
                _customerId = obj.Id;
                _deliveryId = obj.Id;
                _selectedCustomer = obj;
                txtCustomer.Text = obj.Title;
                txtDeliveryAddress.Text = obj.Title;
                _selectedDeliveryAddress = obj;

                // The await returns control to the UI loop, so the customer and delivery fields
                // above are already shown while the due date loads.
                await _createInvoiceViewModel.GetPaymentDueDateDefault(obj.Id);
                txtDueDate.Text = _createInvoiceViewModel.PaymentDueDate.DueDate;
                dueDate = _createInvoiceViewModel.PaymentDueDate.DueDate;
                if (!string.IsNullOrEmpty(_createInvoiceViewModel.PaymentDueDate.PaymentTermName))
                {
                    txtPaymentTerms.Text = _createInvoiceViewModel.PaymentDueDate.PaymentTermName;
                    // Built only to carry the term id into _selectPaymentTermId. Any id other than
                    // 0 also turns off manual due date picking.
                    BaseTitleModel payment = new BaseTitleModel
                    {
                        Id = _createInvoiceViewModel.PaymentDueDate.PaymentTermId,
                        Title = _createInvoiceViewModel.PaymentDueDate.PaymentTermName
                    };
                    _selectPaymentTermId = payment.Id;
                    _paymentId = _createInvoiceViewModel.PaymentDueDate.PaymentTermId;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Delivery Address Click Event
        /// <summary>
        /// Unlike the customer and salesperson pickers, this one does nothing while the network is
        /// unavailable.
        /// </summary>
        void RltDeliveryAddressLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                var intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ReorderToFront);
                intent.PutExtra("isDelivery", true);
                intent.PutExtra("deliveryId", _deliveryId);
                StartActivityForResult(intent, deliveryRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Changes only the delivery address. The customer chosen earlier stays as it was.
        /// </summary>
        private void AddDeliveryAddress(BaseTitleModel obj)
        {
            try
            {
                _deliveryId = obj.Id;
                txtDeliveryAddress.Text = obj.Title;
                _selectedDeliveryAddress = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Payment Terms Click Event
        /// <summary>
        /// Any fragment tagged "dialog" is removed in the same transaction before the new one is
        /// shown, so the payment terms and sales channel dialogs never stack. AddToBackStack lets
        /// Back undo the transaction.
        /// </summary>
        void RltPaymentTerms_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                    fragmentTransaction.Remove(fragmentPrev);
                fragmentTransaction.AddToBackStack(null);
                var f = PaymentTermsDialogFragment.NewInstace(_paymentId);
                f.Show(fragmentTransaction, "dialog");
                // The chosen term comes back through AddPaymentTermsData and is handled by
                // AddPaymentTerms.
                f.AddPaymentTermsData += AddPaymentTerms;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The due date is recomputed from the new term only when an invoice date is already shown.
        /// Otherwise it waits for OnDateSet.
        /// </summary>
        private void AddPaymentTerms(BaseTitleModel obj)
        {
            try
            {
                _paymentId = obj.Id;
                txtPaymentTerms.Text = obj.Title;
                _selectPaymentTermId = obj.Id;
                if (!string.IsNullOrEmpty(txtInvoiceDate.Text))
                {
                    SetDueDate();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Sales Person Click Event        
        void RltSalesPerson_Click(object sender, EventArgs e)
        {
            try
            {
                var intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ReorderToFront);
                intent.PutExtra("isSalesPerson", true);
                intent.PutExtra("salesId", _salesId);
                // The result comes back under salesPersonRequestCode (1006).
                StartActivityForResult(intent, salesPersonRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// obj is deserialized from the picker's Model extra. A null model throws here and is only
        /// logged.
        /// </summary>
        private void AddSalesPerson(UserSearchModel obj)
        {
            try
            {
                _salesId = obj.Id;
                _selectedSalesPerson = obj;
                txtSalesPerson.Text = obj.Name;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Sales Channel Click Event
        /// <summary>
        /// Uses the same "dialog" tag as the payment terms dialog, so opening one removes the
        /// other.
        /// </summary>
        void RltSalesChannel_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                    fragmentTransaction.Remove(fragmentPrev);
                fragmentTransaction.AddToBackStack(null);
                // The current channel id is passed in. The choice comes back through
                // AddSalesChannelData to AddSalesChannel.
                var f = QuotationSalesChannelDialogFragment.NewInstace(_salesChannelId);
                f.Show(fragmentTransaction, "dialog");
                f.AddSalesChannelData += AddSalesChannel;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void AddSalesChannel(UserSearchModel obj)
        {
            try
            {
                _salesChannelId = obj.Id;
                txtSalesChannel.Text = obj.Name;
                _selectedSalesChannel = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        /// <summary>
        /// The request reads the selected models' ids, not the picker id fields, plus expiryDate
        /// and dueDate as strings. The update flag is true only when Item was set on the edit path
        /// in OnCreate. Only a true result closes the screen; on false the form stays open with its
        /// values.
        /// </summary>
        private async void CrerateUpdateInvoices()
        {
            try
            {
                CreateInvoiceRequest request = new CreateInvoiceRequest
                {
                    PaymentTermID = _selectPaymentTermId,
                    PartnerID = _selectedCustomer.Id,
                    PartnerShippingId = _selectedDeliveryAddress.Id,
                    SalePersonID = _selectedSalesPerson.Id,
                    SaleChannelId = _selectedSalesChannel.Id,
                    DateInvoice = expiryDate,
                    DateDue = dueDate
                };

                bool updated = await _createInvoiceViewModel.CreateOrUpdateInvoiceAsync(request, _createInvoiceViewModel.Item != null);
                if (updated)
                {
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region ApiNCall
        private async Task ApiCall()
        {
            try
            {
                // The default product is fetched only while the view model's Product is null, so
                // later resumes skip the call.
                if (_createInvoiceViewModel.Product == null)
                {
                    await _createInvoiceViewModel.GetProductDefault();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads lines into the view model, then redraws. Errors are caught and logged here, which
        /// matters for the unawaited call in OnCreate.
        /// </summary>
        private async Task GetInvoiceslineList()
        {
            try
            {
                await _createInvoiceViewModel.LoadOrderlineApiAsync();
                BindInvoiceLineData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region OrderlineView
        /// <summary>
        /// Sends the tapped line as JSON with IsEditInvoiceLine true. The edited line returns under
        /// the same InvoiceLineCode as a new one, and OnActivityResult tells them apart by looking
        /// up the product id.
        /// </summary>
        public void OpenInvoiceLineView(InvoiceLineModel orderLine)
        {
            try
            {
                var intent = new Intent(this, typeof(CreateInvoiceLineActivity));
                // SingleTop is used here, while the add path uses ReorderToFront.
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("InvoiceLine", JsonConvert.SerializeObject(orderLine));
                intent.PutExtra("IsEditInvoiceLine", true);
                StartActivityForResult(intent, InvoiceLineCode);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // The result of the line screen either deletes (a saved line stays, flagged
                // IsDeleted), replaces or adds one line in UpdatedOderlineItems, matched by
                // ProductId. Lines are treated as unique per product.
                if (requestCode == InvoiceLineCode && resultCode == Result.Ok)
                {
                    InvoiceLineModel updateInvoice = null;
                    InvoiceLineModel oldInvoice = null;
                    // InvoiceLine is the line to store. OldInvoice and UpdateInvoiceProduct are
                    // optional. When UpdateInvoiceProduct is present, the existing entry is found
                    // by OldInvoice's product id instead of the ProductId extra.
                    var invoiceline = data.GetStringExtra("InvoiceLine");
                    InvoiceLineModel invoiceLineModel = JsonExtension.Deserialize<InvoiceLineModel>(invoiceline);
                    var oInvoice = data.GetStringExtra("OldInvoice");
                    if (!string.IsNullOrEmpty(oInvoice))
                    {
                        oldInvoice = JsonExtension.Deserialize<InvoiceLineModel>(oInvoice);
                    }
                    var UpdateInvoiceProduct = data.GetStringExtra("UpdateInvoiceProduct");
                    if (!string.IsNullOrEmpty(UpdateInvoiceProduct))
                    {
                        updateInvoice = JsonExtension.Deserialize<InvoiceLineModel>(UpdateInvoiceProduct);
                    }
                    var isDeleteInvoiceLine = data.GetBooleanExtra("DeleteInvoiceLine", false);

                    // -1 marks a missing ProductId extra. Without both a line and a product id,
                    // the result is ignored and nothing is redrawn.
                    var productId = data.GetIntExtra("ProductId", -1);
                    if (invoiceLineModel != null && productId != -1)
                    {
                        if (isDeleteInvoiceLine)
                        {
                            // A line with Id 0 was never saved, so it is removed outright. A saved
                            // line is only flagged IsDeleted, so it stays in the view model's list
                            // while the adapter drops it.
                            int deletePosition = _createInvoiceViewModel.UpdatedOderlineItems.FindIndex(x => x.ProductId == productId);
                            if (invoiceLineModel.Id == 0) _createInvoiceViewModel.UpdatedOderlineItems.RemoveAt(deletePosition);
                            else _createInvoiceViewModel.UpdatedOderlineItems[deletePosition].IsDeleted = true;
                        }
                        else
                        {
                            int position = -1;
                            if (updateInvoice != null)
                            {
                                // When the product changed, the entry is found under the old
                                // product id. Example: lines for products 5 and 7; editing the
                                // second line to product 9 finds index 1 through
                                // OldInvoice.ProductId 7 and puts the product 9 line there.
                                position = _createInvoiceViewModel.UpdatedOderlineItems.FindIndex(x => x.ProductId == oldInvoice.ProductId);
                            }
                            else
                            {
                                position = _createInvoiceViewModel.UpdatedOderlineItems.FindIndex(x => x.ProductId == productId);
                            }
                            // Not found means a new line, which is flagged IsAdded and appended. A
                            // found line is replaced at the same index, so list order is kept.
                            if (position == -1)
                            {
                                invoiceLineModel.IsAdded = true;
                                _createInvoiceViewModel.UpdatedOderlineItems.Add(invoiceLineModel);
                            }
                            else
                            {
                                _createInvoiceViewModel.UpdatedOderlineItems.RemoveAt(position);
                                _createInvoiceViewModel.UpdatedOderlineItems.Insert(position, invoiceLineModel);

                            }
                        }
                        BindInvoiceLineData();
                    }
                }
                else if (requestCode == salesPersonRequestCode && resultCode == Result.Ok)
                {
                    // A null data intent passes null to the handler, whose catch logs the
                    // resulting exception.
                    var model = data != null ? JsonExtension.Deserialize<UserSearchModel>(data.GetStringExtra("Model")) : null;
                    AddSalesPerson(model);
                }
                else if (requestCode == customerRequestCode && resultCode == Result.Ok)
                {
                    var model = data != null ? JsonExtension.Deserialize<BaseTitleModel>(data.GetStringExtra("Model")) : null;
                    AddCustomer(model);
                }
                else if (requestCode == deliveryRequestCode && resultCode == Result.Ok)
                {
                    var model = data != null ? JsonExtension.Deserialize<BaseTitleModel>(data.GetStringExtra("Model")) : null;
                    AddDeliveryAddress(model);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// The adapter is created once and then given the updated lines not deleted. The list is
        /// hidden when there are none.
        /// </summary>
        public void BindInvoiceLineData()
        {
            try
            {
                // Each bind hands the adapter a new filtered copy, so lines flagged IsDeleted
                // never reach it while they stay in UpdatedOderlineItems.
                if (_createInvoiceViewModel.UpdatedOderlineItems.Any(x => !x.IsDeleted))
                {
                    recyclerInvoicesLine.Visibility = Android.Views.ViewStates.Visible;
                    if (createinvoicelineadapter == null)
                    {
                        createinvoicelineadapter = new CreateInvoiceLineAdapter(this, _createInvoiceViewModel.UpdatedOderlineItems.Where(x => !x.IsDeleted).ToList());
                        recyclerInvoicesLine.SetAdapter(createinvoicelineadapter);
                    }
                    else
                    {
                        createinvoicelineadapter.UpdateItem(_createInvoiceViewModel.UpdatedOderlineItems.Where(x => !x.IsDeleted).ToList());
                    }
                }
                else
                {
                    // Gone rather than Invisible, so the empty list takes no space in the layout.
                    recyclerInvoicesLine.Visibility = Android.Views.ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {

                ex.LogException();
            }
        }

        /// <summary>
        /// Listener for the invoice date dialog only. The due date dialog reports through
        /// InvoiceDueDate instead.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            try
            {
                // Set Invoice Date Text and Due Date Text on date set
                _invoicedatetime = new DateTime(year, month + 1, dayOfMonth);
                // The picker's month is zero-based, so the month + 1 above maps 0 to January. The
                // text uses Utils.DateFormat, while expiryDate, sent as DateInvoice, uses
                // Utils.YearFormat.
                txtInvoiceDate.Text = _invoicedatetime.ToString(Utils.DateFormat);
                expiryDate = _invoicedatetime.ToString(Utils.YearFormat);
                // Every new invoice date recomputes the due date from the current payment term
                // text.
                SetDueDate();
            }
            catch (Exception ex)
            {

                ex.LogException();
            }
        }

        /// <summary>
        /// Chooses a rule by comparing the payment term text with string resources. The
        /// payment_immediate text must match exactly; the others only need to be contained. The
        /// first branch that matches wins, and each branch writes both the displayed text and
        /// dueDate.
        /// </summary>
        void SetDueDate()
        {
            try
            {
                if (txtPaymentTerms.Text == Resources.GetString(Resource.String.payment_immediate))
                {
                    DateTime dateTime = _invoicedatetime;
                    // Adds 15 days. For example, the 20th of a 30-day month becomes the 5th of the
                    // next month.
                    dateTime = dateTime.AddDays(15);
                    txtDueDate.Text = dateTime.ToString(Utils.DateFormat);
                    dueDate = dateTime.ToString(Utils.YearFormat);
                }
                else if (txtPaymentTerms.Text.Contains(Resources.GetString(Resource.String.payment_15days)))
                {
                    DateTime dateTime = _invoicedatetime;
                    // Adds 30 days to the invoice date.
                    dateTime = dateTime.AddDays(30);
                    txtDueDate.Text = dateTime.ToString(Utils.DateFormat);
                    dueDate = dateTime.ToString(Utils.YearFormat);
                }
                else if (txtPaymentTerms.Text.Contains(Resources.GetString(Resource.String.payment_month_end)))
                {
                    DateTime dateTime = _invoicedatetime;
                    // Moves one calendar month ahead, then applies ToLastDayOfMonth to that date.
                    dateTime = dateTime.AddMonths(1);
                    dateTime = dateTime.ToLastDayOfMonth();
                    txtDueDate.Text = dateTime.ToString(Utils.DateFormat);
                    dueDate = dateTime.ToString(Utils.YearFormat);
                }
                else if (txtPaymentTerms.Text.Contains(Resources.GetString(Resource.String.payment_days_end)))
                {
                    // The due date is the invoice date itself.
                    DateTime dateTime = _invoicedatetime;
                    txtDueDate.Text = dateTime.ToString(Utils.DateFormat);
                    dueDate = dateTime.ToString(Utils.YearFormat);
                }
                else
                {
                    // Any other term text falls back to the due date of the invoice being edited.
                    // This branch sets both the displayed text and dueDate from that date.
                    DateTime dateTime = DateTime.Parse(_objInvoice.DueDate, CultureInfo.InvariantCulture);
                    // This is reached only after the parse above succeeds. For a new invoice
                    // _objInvoice is null, so this branch ends in the catch and the due date stays
                    // as it was.
                    txtDueDate.Text = dateTime.ToString(Utils.DateFormat);
                    dueDate = dateTime.ToString(Utils.YearFormat);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads all users and picks the one whose Id equals Settings.UserId as the default
        /// salesperson. An empty list or no match leaves the field blank.
        /// </summary>
        private async void SetDefaultSalesPersopnData()
        {
            try
            {
                await _searchDataViewModel.LoadUserApiAsync(false);
                if (_searchDataViewModel.FilterItems?.Count > 0)
                {
                    var sales = _searchDataViewModel.FilterItems.FirstOrDefault(x => x.Id == Settings.UserId);
                    if (sales != null)
                    {
                        _salesId = sales.Id;
                        txtSalesPerson.Text = sales.Name;
                        _selectedSalesPerson = sales;
                    }
                }
            }
            catch (Exception ex)
            {

                ex.LogException();
            }
        }

        /// <summary>
        /// Loads customers and picks the one whose Id equals _contactId, filling customer and
        /// delivery address the way AddCustomer does. Unlike AddCustomer, it fetches no payment
        /// term or due date. No match leaves both fields blank.
        /// </summary>
        private async void SetDefaultCustomer()
        {
            try
            {
                await _createInvoiceViewModel.LoadCustomerApiAsync();
                _createInvoiceViewModel.QutationCustomerFilterData("");
                if (_createInvoiceViewModel.CustomerFiltertems != null && _createInvoiceViewModel.CustomerFiltertems.Count > 0)
                {
                    var setCustomer = _createInvoiceViewModel.CustomerFiltertems.FirstOrDefault(x => x.Id == _contactId);
                    if (setCustomer != null)
                    {
                        _customerId = setCustomer.Id;
                        _deliveryId = setCustomer.Id;
                        txtCustomer.Text = setCustomer.Title;
                        _selectedCustomer = setCustomer;

                        txtDeliveryAddress.Text = setCustomer.Title;
                        _selectedDeliveryAddress = setCustomer;
                    }
                }

            }
            catch (Exception ex)
            {

                ex.LogException();
            }
        }       

        /// <summary>
        /// This is a separate Java listener, so the due date picker writes only to the due date
        /// text view it was given and reports the picked date through DateSelected.
        /// </summary>
        public class InvoiceDueDate : Java.Lang.Object, DatePickerDialog.IOnDateSetListener
        {
            /// <summary>
            /// The activity's due date text view. This listener only writes its Text.
            /// </summary>
            TextView _txtDueDate;
            /// <summary>
            /// Set by the activity to store the picked date in dueDate. If left null, a pick only
            /// updates the text.
            /// </summary>
            public Action<DateTime> DateSelected;

            public InvoiceDueDate(TextView txtDueDate)
            {
                _txtDueDate = txtDueDate;
            }

            public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
            {
                try
                {
                    // month + 1 converts the picker's zero-based month.
                    DateTime dateTime = new DateTime(year, month + 1, dayOfMonth);
                    _txtDueDate.Text = dateTime.ToString(Utils.DateFormat);
                    // Invoked after the text is updated. The null-conditional call means a
                    // subscriber is not required.
                    DateSelected?.Invoke(dateTime);
                }
                catch (Exception ex)
                {

                    ex.LogException();
                }
            }
        }
    }
}
