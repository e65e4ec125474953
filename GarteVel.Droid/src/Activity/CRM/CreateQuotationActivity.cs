/*
 * Drives a four-step Android form that creates or edits a quotation or sales order: customer
 * details, other information (dates, branch, warehouse, shipping, people, tags), order lines, and
 * terms. OnCreate reads the intent extras and loads defaults. When editing, it copies a
 * deserialized QuotationModel into the views and into paired id fields and Selected* models.
 * OnResume attaches click handlers, redraws the current step and fills defaults that are still
 * empty; OnPause detaches the handlers. Pickers open either as dialog fragments whose events call
 * the Add* methods, or as child activities whose results return through OnActivityResult by
 * request code. Lytnext_Click walks idx_state through array_state, and on the last step
 * CreateUpdateQuotation builds the request from the Selected* models and text fields and sends it
 * through CreateQuotationViewModel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using Square.Picasso;
using Android.Support.V7.Widget;
using Android.Graphics;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Droid.Helper;
using Android.Text.Style;
using Newtonsoft.Json;
using GarteVel.Droid.Fragments;
using Android.Text;
using MaterialChipView;
using Com.Google.Android.Flexbox;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Com.Balysv.Materialripple;
using Android.Support.V4.App;
using Android.Support.Design.Widget;

namespace GarteVel.Droid.Activity.CRM
{
    /// <summary>
    /// Fixed to portrait. The class is also the date-set listener for the expiry date dialog, so
    /// OnDateSet below receives that dialog's picks.
    /// </summary>
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CreateQuotationActivity : BaseActivity, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// Each value TextView shows a chosen value. Most are paired with an underscore id field
        /// and a Selected* model, and the Add* methods update all three together. The request is
        /// built from the Selected* models and some of the texts, so the three must stay in step.
        /// </summary>
        TextView txtCustomer, txtInvoiceAddress, txtDeliveryAddress, txtExpirationDate, txtPriceList, txtPaymentTerms, txtShippingPolicy,
            txtSalesPerson, txtSalesChannel, txtOrderDate, txtBranchLabel, txtBranch, txtWareHouseLabel, txtWareHouse, txtFiscalPosition,
            txtCustomerInformation, txtOrderLineState, txtOtherInformationState,txtNext,txtTermsConditions;
        /// <summary>
        /// Tap targets for every field. Their Click handlers are attached in OnResume and detached
        /// in OnPause, so a handler never runs while the activity is paused.
        /// </summary>
        RelativeLayout rltCustomerLayout, rltInvoiceAddressLayout, rltDeliveryAddressLayout, rltExpirationDateLayout, rltPriceListLayout, rltPaymentTermsLayout,
            rltShippingPolicyLayout, rltSalesPersonLayout, layoutOtherTag, rltSalesChannelLayout, rltOrderDateLayout, rtlOrderLine, rltTermsandConditions, rltBranchLayout,
            rltWareHouseLayout, rltFiscalPositionLayout,rltTermsConditions;
        /// <summary>
        /// Both dialogs are replaced by a new instance on each click while their field holds a
        /// date, so they open on that date rather than on the date they were created with.
        /// </summary>
        DatePickerDialog datePickerDialog, orderDatePicker;
        /// <summary>
        /// expiryDate holds the expiry value sent as ValidityDate, and OnDateSet writes it in
        /// Utils.YearFormat. orderDate is only used as an "already filled" marker in
        /// SetDefaultValues. shipphingPolicyText is passed to the shipping dialog to preselect the
        /// current choice.
        /// </summary>
        string expiryDate, orderDate, shipphingPolicyText;
        /// <summary>
        /// Public so adapters and other screens built with this activity can reach the same view
        /// model. Order lines, terms, totals and round-off state all live on it, not in this
        /// activity.
        /// </summary>
        public CreateQuotationViewModel _createQuotationViewModel;
        /// <summary>
        /// Item is non-null only when the screen is in edit mode and the "Quotation" extra
        /// deserialized. Several checks treat a null Item as a new document.
        /// </summary>
        QuotationModel Item;
        /// <summary>
        /// Tags shown as chips in othertagFlexLayout. The list is serialized to the tag screen,
        /// replaced from its result, and its ids become TagIds in the saved request.
        /// </summary>
        List<LeadTagModel> lstSelectedTags;
        /// <summary>
        /// Request codes for child activities. OnActivityResult dispatches on the value alone, so
        /// these must stay distinct from the codes in salesPersonRequestCode and its neighbours
        /// below.
        /// </summary>
        const int TagListCode = 2, OrderLineCode = 3, TermsConditionCode = 4;
        /// <summary>
        /// IsEdit comes from the intent and selects update over create in titles, defaults and the
        /// save call. validate is set only while the first step is current, and every later Next
        /// press reads the stored result.
        /// </summary>
        bool IsEdit, IsSalesOrder,validate;
        /// <summary>
        /// Read from the intent and forwarded unchanged to the customer picker.
        /// </summary>
        bool isFromQuotation;
        /// <summary>
        /// One panel per step. DisplayFragment makes exactly one of the four visible and hides the
        /// other three.
        /// </summary>
        LinearLayout lnrCustomerInformation, lnrOrderLine, lnrOtherInformation,lnrTermsConditionLayout;
        /// <summary>
        /// otherflexEmptyView is the placeholder shown when no tag chips exist. The three line
        /// views connect the step icons and are recoloured as steps are passed.
        /// </summary>
        View otherflexEmptyView,line_first,line_second,line_third;
        FlexboxLayout othertagFlexLayout;
        /// <summary>
        /// edtTermsCondition's text is saved as Note. When Configuration.IsPrivayPolicy is set,
        /// Next from the first step refuses to continue while it is empty.
        /// </summary>
        EditText edtCustomerReference, edtTermsCondition;
        RecyclerView recyclerOrderLine,recyclerTermsandConditions;

        /// <summary>
        /// Created lazily by BindOrderLineData the first time there is a line to show.
        /// QuotationUpdateCart calls it directly, so it must already exist when that method runs.
        /// </summary>
        public CreateQuotationOrderLineAdapter _createQuotationOrderLineAdapter;
        public CreateTermsandConditionAdapter _createTermsandConditionAdapter;

        /// <summary>
        /// Only its FilterItems list is read, in AddCustomer, to reset the salesperson to the
        /// signed-in user.
        /// </summary>
        SearchDataViewModel _searchDataViewModel;
        /// <summary>
        /// Step header icons. A grey colour filter marks a step not reached yet, the top-nav colour
        /// filter marks a passed one, and the current step's filter is cleared.
        /// </summary>
        ImageView imgCustomerInformation,imgOrderLineState,imgOtherInformation, imgTermsConditions;

        /// <summary>
        /// Request codes for the ProductTaxActivity pickers. OnActivityResult deserializes each
        /// reply from the "Model" extra into the matching Add* method.
        /// </summary>
        int salesPersonRequestCode = 1006, customerRequestCode = 1008, invoiceRequestCode = 1009, deliveryRequestCode = 1010;

        MaterialRippleLayout lytnext, lytprevious;
        /// <summary>
        /// Current step, stored so OnResume can redraw it. It holds the enum's default value until
        /// the first Next or Previous press assigns it from array_state.
        /// </summary>
        SaleOrderState salesorderstate;
         /// <summary>
         /// Step order. idx_state indexes this array, Next moves forward by one, and on the last
         /// index (3, TermsCondition) Next saves instead of advancing.
         /// </summary>
         SaleOrderState[] array_state = new SaleOrderState[] {
            SaleOrderState.ContactInformation ,
            SaleOrderState.OtherInformation,
            SaleOrderState.OrderLines,
            SaleOrderState.TermsCondition,
         };

        /// <summary>
        /// Index into array_state. It starts at 0 and stays within 0 to 3, because Previous stops
        /// at 0 and Next saves at 3.
        /// </summary>
        int idx_state;
        /// <summary>
        /// Plain ids mirroring the Selected* models. They preselect entries in the picker dialogs
        /// and intents. _salesChannelId goes straight into the request, and _branchId decides
        /// whether "BranchId" is sent to the order line screen.
        /// </summary>
        int _customerId, _invoiceId, _deliveryId, _salesId,_salesChannelId,_paymentId,_priceListId,_branchId,_warehouseId,_fiscalPositionId,_customerIDFromContact;
        /// <summary>
        /// Target position in UpdatedOderlineItems for a returned order line. -1 means append.
        /// </summary>
        int _index;
        /// <summary>
        /// From the "PipelineId" extra. Only a value above 0 is sent as opportunity_id.
        /// </summary>
        int _pipelineId;
        /// <summary>
        /// Snapshot of the order lines whose IsDeleted flag is false, rebuilt each time the totals
        /// are recounted.
        /// </summary>
        List<OrderLineModel> _lstOrderLine;

        /// <summary>
        /// Selected* models start as empty instances, so reading .Id before a pick gives 0. The
        /// Add* methods replace the whole instance rather than changing it.
        /// </summary>
        BaseTitleModel SelectedCustomer = new BaseTitleModel();
        BaseTitleModel SelectedInvoice = new BaseTitleModel();
        BaseTitleModel SelectedDelivery = new BaseTitleModel();
        /// <summary>
        /// Public, and its Id is the price list passed to every totals count and to the order line
        /// screen.
        /// </summary>
        public BaseTitleModel SelectedPriceList = new BaseTitleModel();
        BaseTitleModel SelectedPaymentTerms = new BaseTitleModel();

        /// <summary>
        /// A null or empty Key means no shipping policy is chosen yet. SetDefaultValues tests
        /// exactly that before filling in a default.
        /// </summary>
        PickingPolicyModel SelectedShippingPolicy = new PickingPolicyModel();
        UserSearchModel SelectedSalesChannel = new UserSearchModel();
        UserSearchModel SelectedSalesPerson = new UserSearchModel();

        BaseTitleModel SelectedFiscalPosition = new BaseTitleModel();
        BaseTitleModel SelectedBranch = new BaseTitleModel();
        BaseTitleModel SelectedWareHouse = new BaseTitleModel();
        /// <summary>
        /// Built on the first step only, so the view model can validate the customer, address and
        /// price list ids. CreateUpdateQuotation builds its own separate request for the save.
        /// </summary>
        CreateQuotationRequest _createQuotationRequest;
        /// <summary>
        /// Shared by every dialog click handler. Each click begins a new transaction and overwrites
        /// both fields.
        /// </summary>
        Android.Support.V4.App.FragmentTransaction fragmentTransaction;
        Android.Support.V4.App.Fragment fragmentPrev;
        public string previousRoundOffCountValue = "";
        /// <summary>
        /// Being async void, OnCreate hands control back to Android at its first await. OnResume
        /// can then attach handlers, redraw the step and run ApiCall before the defaults, branch
        /// lists and edit data below have finished loading.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                // base.OnCreate must run before SetContentView and the FindViewById calls that
                // depend on it.
                base.OnCreate(savedInstanceState);
                //Bind views
                SetContentView(Resource.Layout.CreateQuotationActivity);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var txtTitleToolbar = FindViewById<TextView>(Resource.Id.txtTitleToolbar);
                SetUpActionBar(toolbar, txtTitleToolbar);

                // Only the toolbar, Next label and title strings change with this flag in the code
                // here.
                IsSalesOrder = Intent.GetBooleanExtra("IsSalesOrder", false);
                txtTitleToolbar.Text = IsSalesOrder ? Resources.GetString(Resource.String.createsalesorder) : Resources.GetString(Resource.String.createquotation);
                txtTitleToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                var toolRelative = FindViewById<RelativeLayout>(Resource.Id.toolRelative);
                SetToolRelative(toolRelative);

                #region Compact-Ui
                // InitCompact must run before OnResume, because it finds lytnext, lytprevious and
                // the step header views that OnResume and DisplayFragment use.
                InitCompact();
                #endregion

                var txtLabelCustomer = FindViewById<TextView>(Resource.Id.txtLabelCustomer);
                txtCustomer = FindViewById<TextView>(Resource.Id.txtCustomer);
                var txtLabelInvoiceAddress = FindViewById<TextView>(Resource.Id.txtLabelInvoiceAddress);
                txtInvoiceAddress = FindViewById<TextView>(Resource.Id.txtInvoiceAddress);
                var txtLabelDeliveryAddress = FindViewById<TextView>(Resource.Id.txtLabelDeliveryAddress);
                txtDeliveryAddress = FindViewById<TextView>(Resource.Id.txtDeliveryAddress);
                var txtLabelExpirationDate = FindViewById<TextView>(Resource.Id.txtLabelExpirationDate);
                txtExpirationDate = FindViewById<TextView>(Resource.Id.txtExpirationDate);
                var txtLabelPriceList = FindViewById<TextView>(Resource.Id.txtLabelPriceList);
                txtPriceList = FindViewById<TextView>(Resource.Id.txtPriceList);
                var txtLabelPaymentTerms = FindViewById<TextView>(Resource.Id.txtLabelPaymentTerms);
                txtPaymentTerms = FindViewById<TextView>(Resource.Id.txtPaymentTerms);
                var txtLabelShippingPolicy = FindViewById<TextView>(Resource.Id.txtLabelShippingPolicy);
                var imgNextPicking = FindViewById<ImageView>(Resource.Id.imgNextPicking);
                imgNextPicking.SetColorFilter(Utils.TopNavBackgroundColor);
                var txtLabelBranch = FindViewById<TextView>(Resource.Id.txtLabelBranch);
                txtBranchLabel = FindViewById<TextView>(Resource.Id.txtBranchLabel);
                txtBranch = FindViewById<TextView>(Resource.Id.txtBranch);
                txtWareHouseLabel = FindViewById<TextView>(Resource.Id.txtWareHouseLabel);
                txtWareHouse = FindViewById<TextView>(Resource.Id.txtWareHouse);
                var txtShippingPolicyHint = FindViewById<TextView>(Resource.Id.txtShippingPolicyHint);
                txtShippingPolicy = FindViewById<TextView>(Resource.Id.txtShippingPolicy);
                var txtLabelSalesPerson = FindViewById<TextView>(Resource.Id.txtLabelSalesPerson);
                var txtSalesPersonHint = FindViewById<TextView>(Resource.Id.txtSalesPersonHint);
                txtSalesPerson = FindViewById<TextView>(Resource.Id.txtSalesPerson);
                var txtLabelSalesChannel = FindViewById<TextView>(Resource.Id.txtLabelSalesChannel);
                var txtSalesChannelHint = FindViewById<TextView>(Resource.Id.txtSalesChannelHint);
                txtSalesChannel = FindViewById<TextView>(Resource.Id.txtSalesChannel);
                var txtLabelOrderDate = FindViewById<TextView>(Resource.Id.txtLabelOrderDate);
                var txtOrderDateHint = FindViewById<TextView>(Resource.Id.txtOrderDateHint);
                txtOrderDate = FindViewById<TextView>(Resource.Id.txtOrderDate);
                var txtLabelFiscalPosition = FindViewById<TextView>(Resource.Id.txtLabelFiscalPosition);
                txtFiscalPosition = FindViewById<TextView>(Resource.Id.txtFiscalPosition);
                edtCustomerReference = FindViewById<EditText>(Resource.Id.edtCustomerReference);
                edtTermsCondition = FindViewById<EditText>(Resource.Id.edtTermsCondition);
                // Today's date in "dd MMM yy" is shown until a saved or default date replaces it.
                // This text is parsed again when the order date dialog opens and when saving, so
                // anything written here must stay parseable as a date.
                txtOrderDate.Text = DateTime.Now.ToString("dd MMM yy");

                rltCustomerLayout = FindViewById<RelativeLayout>(Resource.Id.rltCustomerLayout);
                rltBranchLayout = FindViewById<RelativeLayout>(Resource.Id.rltBranchLayout);
                rltWareHouseLayout = FindViewById<RelativeLayout>(Resource.Id.rltWareHouseLayout);
                rltInvoiceAddressLayout = FindViewById<RelativeLayout>(Resource.Id.rltInvoiceAddressLayout);
                rltDeliveryAddressLayout = FindViewById<RelativeLayout>(Resource.Id.rltDeliveryAddressLayout);
                rltExpirationDateLayout = FindViewById<RelativeLayout>(Resource.Id.rltExpirationDateLayout);
                rltPriceListLayout = FindViewById<RelativeLayout>(Resource.Id.rltPriceListLayout);
                rltPaymentTermsLayout = FindViewById<RelativeLayout>(Resource.Id.rltPaymentTermsLayout);
                rltFiscalPositionLayout = FindViewById<RelativeLayout>(Resource.Id.rltFiscalPositionLayout);
                rltShippingPolicyLayout = FindViewById<RelativeLayout>(Resource.Id.rltShippingPolicyLayout);
                rltSalesPersonLayout = FindViewById<RelativeLayout>(Resource.Id.rltSalesPersonLayout);
                layoutOtherTag = FindViewById<RelativeLayout>(Resource.Id.layoutOtherTag);
                rltSalesChannelLayout = FindViewById<RelativeLayout>(Resource.Id.rltSalesChannelLayout);
                rltOrderDateLayout = FindViewById<RelativeLayout>(Resource.Id.rltOrderDateLayout);
                rtlOrderLine = FindViewById<RelativeLayout>(Resource.Id.rtlOrderLine);
                recyclerOrderLine = FindViewById<RecyclerView>(Resource.Id.recyclerOrderLine);
                // Each list gets a vertical LinearLayoutManager. With nested scrolling off, the
                // list scrolls with the page that contains it instead of scrolling on its own.
                recyclerOrderLine.SetLayoutManager(new LinearLayoutManager(this));
                recyclerOrderLine.NestedScrollingEnabled = false;
                rltTermsandConditions = FindViewById<RelativeLayout>(Resource.Id.rltTermsandConditions);
                recyclerTermsandConditions = FindViewById<RecyclerView>(Resource.Id.recyclerTermsandConditions);
                recyclerTermsandConditions.SetLayoutManager(new LinearLayoutManager(this));
                recyclerTermsandConditions.NestedScrollingEnabled = false;

                txtLabelCustomer.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtCustomer.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLabelInvoiceAddress.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtInvoiceAddress.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLabelDeliveryAddress.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtDeliveryAddress.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLabelExpirationDate.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtExpirationDate.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLabelPriceList.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtPriceList.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLabelPaymentTerms.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtPaymentTerms.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLabelShippingPolicy.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                edtTermsCondition.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLabelBranch.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                txtBranchLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtBranch.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtWareHouseLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtWareHouse.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtShippingPolicyHint.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtShippingPolicy.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLabelSalesPerson.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                txtSalesPersonHint.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtSalesPerson.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLabelSalesChannel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtSalesChannelHint.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtSalesChannel.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtCustomerReference.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLabelOrderDate.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                txtOrderDateHint.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtOrderDate.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                otherflexEmptyView = FindViewById<View>(Resource.Id.flexEmptyView);
                othertagFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.flexLayout);
                var txtLabelOtherTags = FindViewById<TextView>(Resource.Id.txtLabelOtherTags);
                txtLabelOtherTags.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                var imgArrowOtherTags = FindViewById<ImageView>(Resource.Id.imgNextOtherTags);
                var txtArrowOtherTags = FindViewById<TextView>(Resource.Id.txtArrowOtherTags);
                txtArrowOtherTags.SetTextColor(Utils.TopNavBackgroundColor);
                var txtOtherTags = FindViewById<TextView>(Resource.Id.txtOtherTags);
                txtOtherTags.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                var imgNextPOSOrderLine = FindViewById<ImageView>(Resource.Id.imgNextOrderLine);
                var txtArrowNextPOSOrderLine = FindViewById<TextView>(Resource.Id.txtArrowNextOrderLine);
                txtArrowNextPOSOrderLine.SetTextColor(Utils.TopNavBackgroundColor);

                // Tag chips wrap onto new rows, align to the start of each row, and spread rows
                // evenly, with dividers between items.
                othertagFlexLayout.FlexWrap = FlexWrap.Wrap;
                othertagFlexLayout.AlignItems = AlignItems.FlexStart;
                othertagFlexLayout.AlignContent = AlignContent.SpaceAround;
                othertagFlexLayout.SetShowDivider(FlexboxLayout.ShowDividerMiddle);
                // Starts empty for a new document. It is filled from Item.Tags in SetTagView or
                // from the tag screen's result.
                lstSelectedTags = new List<LeadTagModel>();
                var date = DateTime.Now;
                // DatePickerDialog takes a 0-based month, hence Month - 1, and the two dialogs
                // open on today. The expiry dialog reports to this activity's OnDateSet, while the
                // order date dialog reports to QuotationDate.
                datePickerDialog = new DatePickerDialog(this, Resource.Style.MyDialogTheme, this, date.Year, date.Month - 1, date.Day);
                orderDatePicker = new DatePickerDialog(this, Resource.Style.MyDialogTheme, new QuotationDate(txtOrderDate), date.Year, date.Month - 1, date.Day);
                // Both view models and the order line list are created before the first await,
                // because OnResume and the handlers it attaches may read them once OnCreate
                // yields.
                _createQuotationViewModel = new CreateQuotationViewModel();
                _searchDataViewModel = new SearchDataViewModel();
                _lstOrderLine = new List<OrderLineModel>();
                // A new document starts in Automatic round-off mode. In edit mode the saved mode
                // replaces this further down.
                _createQuotationViewModel.OrderlineCounting.applyRoundOff = ApplyRoundOff.Automatic.ToString();
                // Branch selection is shown only when the configuration enables branches. The same
                // flag also decides whether a warehouse needs a branch first.
                if (Configuration.IsBranchShow)
                {
                    txtBranchLabel.Visibility = ViewStates.Visible;
                    rltBranchLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtBranchLabel.Visibility = ViewStates.Gone;
                    rltBranchLayout.Visibility = ViewStates.Gone;
                }

                // IsContact selects which extra supplies the customer id for a new document. Both
                // ids are read only in the else branch further down, after the defaults have been
                // fetched.
                IsEdit = Intent.GetBooleanExtra("IsEditQuotation", false);
                bool IsContact = Intent.GetBooleanExtra("IsContact", false);
                _pipelineId = Intent.GetIntExtra("PipelineId", 0);
                isFromQuotation = Intent.GetBooleanExtra("IsFromQuotation", false);
                // In edit mode the id becomes the view model's RefId and the JSON extra becomes
                // Item. If the "Quotation" extra is missing, Item stays null, so the new-document
                // path below runs while IsEdit is still true.
                if (IsEdit)
                {
                    int Id = Intent.GetIntExtra("QuotationId", 0);
                    Item = Intent.GetStringExtra("Quotation")?.Deserialize<QuotationModel>();
                    _createQuotationViewModel.RefId = Id;
                    _createQuotationViewModel.Item = Item;
                }

                // Defaults are fetched only for a new document. The contact id passed here is
                // still 0, because it is read from the intent further down.
                if (_createQuotationViewModel.Item == null)
                {
                    await _createQuotationViewModel.GetDefaultApiAsync(_customerIDFromContact);
                }
                // Branch-dependent lists are loaded for new and edited documents alike. An edited
                // document loads them again for its own branch further down.
                if (Configuration.IsBranchShow)
                {
                    await _createQuotationViewModel.LoadOnChangeBranchIDsListApiAsync();
                }
                // When terms are enabled, the default terms are loaded and bound for every
                // document. In edit mode the terms block below binds the same list again.
                if (Configuration.IsTearmsandConduction)
                {
                    await _createQuotationViewModel.GetDefaultTermsAndConductionAsync();
                    BindTermsConditionData();
                }
                // Edit path: each saved value goes to its text view, to the matching Selected*
                // model's Id and to the plain id field. Any of the three can then be used later
                // without another lookup.
                if (Item != null)
                {
                    txtCustomer.Text = Item.PartnerName;
                    txtInvoiceAddress.Text = Item.PartnerInvoiceName;
                    txtDeliveryAddress.Text = Item.PartnerShippingName;
                    txtPriceList.Text = Item.PricelistName;
                    txtPaymentTerms.Text = Item.PaymentTermName;
                    // ValidityDate is parsed with the invariant culture and shown in
                    // Utils.DateFormat. expiryDate gets the same DateFormat string here, and
                    // OnDateSet replaces it with a YearFormat string only if a new date is picked.
                    txtExpirationDate.Text = string.IsNullOrEmpty(Item.ValidityDate) ? string.Empty :
                        DateTime.Parse(Item.ValidityDate, CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                    txtOrderDate.Text = Item.DateOrder.ToString(Utils.DateFormat, CultureInfo.InvariantCulture);
                    txtShippingPolicy.Text = Item.PickingPolicyText;
                    txtSalesPerson.Text = Item.SalePersonName;
                    txtSalesChannel.Text = Item.SaleChannelName;
                    edtTermsCondition.Text = Item.Note;
                    edtCustomerReference.Text = Item.CustomerReference;

                    // Only the Id of each existing Selected* instance is set. Their titles stay
                    // empty, because the titles appear only in the text views.
                    SelectedSalesPerson.Id = Item.SalePersonId;
                    SelectedCustomer.Id = Item.PartnerId;
                    SelectedInvoice.Id = Item.PartnerInvoiceId;
                    SelectedDelivery.Id = Item.PartnerShippingId;
                    SelectedPriceList.Id = Item.PricelistId;
                    SelectedPaymentTerms.Id = Item.PaymentTermId;
                    expiryDate = string.IsNullOrEmpty(Item.ValidityDate) ? string.Empty :
                        DateTime.Parse(Item.ValidityDate, CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                    orderDate = Item.DateOrder.ToString(Utils.DateFormat, CultureInfo.InvariantCulture);
                    _customerId = Item.PartnerId;
                    _deliveryId = Item.PartnerShippingId;
                    _invoiceId = Item.PartnerInvoiceId;
                    _salesId = Item.SalePersonId;
                    _salesChannelId = Item.SaleChannelId;
                    _paymentId = Item.PaymentTermId;
                    _priceListId = Item.PricelistId;
                    var picking = new PickingPolicyModel { id = Convert.ToInt32(Item.PickingPolicyId), Value = Item.PickingPolicyText, Key = Item.PickingPolicy, isSelected = true };
                    // Keeps the saved policy text so the shipping dialog opens with it
                    // preselected.
                    shipphingPolicyText = Item.PickingPolicyText;

                    // Chips are built only when the saved document has tags. SetTagView also
                    // requires TagIds to be non-null before it draws them.
                    if (Item.Tags?.Count > 0)
                    {
                        SetTagView();
                    }

                    // The toolbar switches to the update wording. Lytnext_Click applies the same
                    // choice to the Next label on the last step.
                    txtTitleToolbar.Text = IsSalesOrder ? Resources.GetString(Resource.String.updatesalesorder) : Resources.GetString(Resource.String.updatequotation);

                    #region OrderLine
                    // Both branches reload order lines from the server; the first also binds the
                    // lines that already exist before the reload.
                    if (_createQuotationViewModel.OderlineItems != null && _createQuotationViewModel.OderlineItems.Any())
                    {
                        BindOrderLineData();
                        await GetOrderlineList();
                    }
                    else
                    {
                        await GetOrderlineList();
                    }
                    #endregion

                    #region Terms Condition
                    if (_createQuotationViewModel.SelectedtearmsandConductionItem != null && _createQuotationViewModel.SelectedtearmsandConductionItem.Any())
                    {
                        BindTermsConditionData();
                    }
                    #endregion


                    // Totals and round-off come from the saved document. A missing mode falls back
                    // to Auto.
                    _createQuotationViewModel.OrderlineCounting.amountRoundOff = Item.AmountRoundOff;
                    _createQuotationViewModel.OrderlineCounting.applyRoundOff = Item.ApplyRoundOff ?? ApplyRoundOff.Automatic.ToString();
                    _createQuotationViewModel.OrderlineCounting.amount_tax = Item.AmountTax;
                    _createQuotationViewModel.OrderlineCounting.amount_untaxed = Item.AmountUnTax;
                    _createQuotationViewModel.OrderlineCounting.amount_total = Item.AmountTotal;
                    // Branch, warehouse and fiscal position are copied after the totals.
                    // _warehouseId and _branchId feed the picker dialogs and the order line
                    // intent.
                    SelectedWareHouse.Id = Item.WarehouseId;
                    SelectedBranch.Id = Item.BranchId;
                    SelectedFiscalPosition.Id = Item.FiscalPositionId;
                    txtBranch.Text = Item.BranchName;
                    txtWareHouse.Text = Item.WarehouseName;
                    txtFiscalPosition.Text = Item.FiscalPositionName;

                    // _branchId being non-zero is what makes the order line screens receive a
                    // "BranchId" extra.
                    _warehouseId = Item.WarehouseId;
                    _branchId = Item.BranchId;
                    // With branches on, the branch-dependent lists are reloaded for the saved
                    // branch so the warehouse choices match it.
                    if (Configuration.IsBranchShow)
                    {
                        _createQuotationViewModel.SelectBranchId = Item.BranchId;
                        await _createQuotationViewModel.LoadOnChangeBranchApiAsync();
                    }
                    // Used to preselect the saved fiscal position when its dialog opens.
                    _fiscalPositionId = Item.FiscalPositionId;

                }
                else
                {
                    // New-document path: the customer id comes from "ContactId" when opened from a
                    // contact and from "PatnerId" otherwise, and is 0 when the extra is absent.
                    if (IsContact)
                    {
                        var contactId = Intent.GetIntExtra("ContactId",0);
                        _customerIDFromContact = contactId;
                    }
                    else
                    {
                        _customerIDFromContact = Intent.GetIntExtra("PatnerId",0);
                    }
                    // SetDefaultCustomerData runs synchronously, but the AddCustomer call it may
                    // make and SetDefaultSalesChannel are async void. Both keep loading after this
                    // method moves on to the shipping policy.
                    SetDefaultCustomerData();
                    SetDefaultSalesChannel();
                    // This assumes the view model already holds at least one picking policy; an
                    // empty list throws here and the rest of setup is skipped.
                    var shippingpolicy = _createQuotationViewModel.PickingPolicyItems.FirstOrDefault();
                    txtShippingPolicy.Text = shippingpolicy.Value;
                    SelectedShippingPolicy.Key = shippingpolicy.Key;
                    shipphingPolicyText = shippingpolicy.Value;
                }
            }
            catch (Exception ex)
            {
                // Any exception here is logged and stops the rest of the setup, so views set
                // before the failure keep their values and the rest stay at their layout defaults.
                ex.LogException();
            }
        }

        /// <summary>
        /// async void, like OnCreate. The handlers are attached before the first await, so the
        /// fields respond even while ApiCall is still loading.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            try
            {
                // Handlers are added on resume and removed on pause, so each click fires once
                // however often the screen resumes.
                rltCustomerLayout.Click += RltCustomerLayout_Click;
                rltInvoiceAddressLayout.Click += RltInvoiceAddressLayout_Click;
                rltDeliveryAddressLayout.Click += RltDeliveryAddressLayout_Click;
                rltExpirationDateLayout.Click += RltExpirationDateLayout_Click;
                rltPriceListLayout.Click += RltPriceListLayout_Click;
                rltPaymentTermsLayout.Click += RltPaymentTermsLayout_Click;
                rltShippingPolicyLayout.Click += RltShippingPolicyLayout_Click;
                rltSalesPersonLayout.Click += RltSalesPersonLayout_Click;
                layoutOtherTag.Click += LayoutOtherTag_Click;
                rltSalesChannelLayout.Click += RltSalesChannelLayout_Click;
                rltOrderDateLayout.Click += RltOrderDateLayout_Click;
                rtlOrderLine.Click += RtlOrderLine_Click;
                rltTermsandConditions.Click += RltTermsandConditions_Click;
                rltBranchLayout.Click += RltBranchLayout_Click;
                rltWareHouseLayout.Click += RltWareHouseLayout_Click;
                rltFiscalPositionLayout.Click += RltFiscalPositionLayout_Click;

                lytnext.Click += Lytnext_Click;
                lytprevious.Click += Lytprevious_Click;


                // The current step is redrawn on every resume, and ApiCall then refills defaults
                // that are still empty.
                DisplayFragment(salesorderstate);

                // Awaited only inside this method, so Android does not wait for it. A field picked
                // while it runs can be overwritten only where ApiCall still finds that field empty
                // or 0.
                await ApiCall();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Removes the exact handlers added in OnResume. Without this, every resume would add
        /// another subscription and one click would fire several times.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            try
            {
                rltCustomerLayout.Click -= RltCustomerLayout_Click;
                rltInvoiceAddressLayout.Click -= RltInvoiceAddressLayout_Click;
                rltDeliveryAddressLayout.Click -= RltDeliveryAddressLayout_Click;
                rltExpirationDateLayout.Click -= RltExpirationDateLayout_Click;
                rltPriceListLayout.Click -= RltPriceListLayout_Click;
                rltPaymentTermsLayout.Click -= RltPaymentTermsLayout_Click;
                rltShippingPolicyLayout.Click -= RltShippingPolicyLayout_Click;
                rltSalesPersonLayout.Click -= RltSalesPersonLayout_Click;
                layoutOtherTag.Click -= LayoutOtherTag_Click;
                rltSalesChannelLayout.Click -= RltSalesChannelLayout_Click;
                rltOrderDateLayout.Click -= RltOrderDateLayout_Click;
                rtlOrderLine.Click -= RtlOrderLine_Click;
                rltTermsandConditions.Click -= RltTermsandConditions_Click;
                rltBranchLayout.Click -= RltBranchLayout_Click;
                rltWareHouseLayout.Click -= RltWareHouseLayout_Click;
                rltFiscalPositionLayout.Click -= RltFiscalPositionLayout_Click;


                lytnext.Click -= Lytnext_Click;
                lytprevious.Click -= Lytprevious_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// Decides warehouse visibility first, then fills defaults. It runs on every resume, and
        /// each default it sets is guarded by an "empty" test, so repeated runs keep the user's
        /// picks.
        /// </summary>
        async Task ApiCall()
        {
            try
            {
               await _createQuotationViewModel.WarehouseVisibilityService();
               // A chained assignment: the same visibility goes to both the warehouse row and its
               // label.
               rltWareHouseLayout.Visibility = txtWareHouseLabel.Visibility = _createQuotationViewModel.ShowWareHouse ? ViewStates.Visible : ViewStates.Gone;

                // Defaults apply only to a new document. A salesperson id of 0 means none is set,
                // so the signed-in user is used.
                if (Item == null && !IsEdit)
                {
                    SetDefaultValues();
                }
                if (SelectedSalesPerson.Id == 0)
                {
                    // Text, Id, _salesId and Name are all set together. The save reads
                    // SelectedSalesPerson.Id, and the picker is preselected from _salesId.
                    txtSalesPerson.Text = Settings.User.Name;
                    SelectedSalesPerson.Id = Settings.UserId;
                    _salesId = Settings.UserId;
                    SelectedSalesPerson.Name = Settings.User.Name;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Looks up the step header views and the Next and Previous buttons and gives them their
        /// starting look: the first step in the top-nav colour and the other three steps greyed.
        /// </summary>
        void InitCompact()
        {
            try
            {
                line_first = FindViewById<View>(Resource.Id.line_first);
                line_second = FindViewById<View>(Resource.Id.line_second);
                line_third = FindViewById<View>(Resource.Id.line_third);
                // The third connector line and the terms header are made visible, so the header
                // shows all four steps.
                line_third.Visibility = ViewStates.Visible;

                imgCustomerInformation = FindViewById<ImageView>(Resource.Id.imgCustomerInformation);
                txtCustomerInformation = FindViewById<TextView>(Resource.Id.txtCustomerInformation);

                imgOrderLineState = FindViewById<ImageView>(Resource.Id.imgOrderLineState);
                txtOrderLineState = FindViewById<TextView>(Resource.Id.txtOrderLineState);

                imgOtherInformation = FindViewById<ImageView>(Resource.Id.imgOtherInformation);
                txtOtherInformationState = FindViewById<TextView>(Resource.Id.txtOtherInformationState);

                rltTermsConditions = FindViewById<RelativeLayout>(Resource.Id.rltTermsConditions);
                imgTermsConditions = FindViewById<ImageView>(Resource.Id.imgTermsConditions);
                txtTermsConditions = FindViewById<TextView>(Resource.Id.txtTermsConditions);
                rltTermsConditions.Visibility = ViewStates.Visible;

                lnrCustomerInformation = FindViewById<LinearLayout>(Resource.Id.lnrCustomerInformation);
                lnrOrderLine = FindViewById<LinearLayout>(Resource.Id.lnrOrderLine);
                lnrOtherInformation = FindViewById<LinearLayout>(Resource.Id.lnrOtherInformation);
                lnrTermsConditionLayout = FindViewById<LinearLayout>(Resource.Id.lnrTermsConditionLayout);

                lytnext = FindViewById<MaterialRippleLayout>(Resource.Id.lytNext);
                lytprevious = FindViewById<MaterialRippleLayout>(Resource.Id.lytPrevious);

                txtCustomerInformation.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtOrderLineState.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtOtherInformationState.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtTermsConditions.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);


                // All four icons get the same drawable in the top-nav colour. The grey filter
                // added below on three of them is what marks those steps as not reached yet.
                imgCustomerInformation.SetImageDrawable(DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 0, 4, 0, true));
                imgOrderLineState.SetImageDrawable(DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 0, 4, 0, true));
                imgOtherInformation.SetImageDrawable(DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 0, 4, 0, true));
                imgTermsConditions.SetImageDrawable(DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 0, 4, 0, true));
                imgOrderLineState.SetColorFilter(new Color(ContextCompat.GetColor(this, Resource.Color.global_box_stroke_color)), PorterDuff.Mode.SrcAtop);
                imgOtherInformation.SetColorFilter(new Color(ContextCompat.GetColor(this, Resource.Color.global_box_stroke_color)), PorterDuff.Mode.SrcAtop);
                imgTermsConditions.SetColorFilter(new Color(ContextCompat.GetColor(this, Resource.Color.global_box_stroke_color)), PorterDuff.Mode.SrcAtop);


                lytnext.SetBackgroundColor(Utils.TopNavBackgroundColor);
                // Previous uses the top-nav colour with alpha 80, so it looks lighter than Next.
                lytprevious.SetBackgroundColor(Utils.SetBackgroundColorAlpha(80));

                txtNext = FindViewById<TextView>(Resource.Id.txtNext);
                txtNext.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// Picks the first sales channel from the loaded list as the default. A null or empty list,
        /// or a null first entry, leaves the field as it was.
        /// </summary>
        async void SetDefaultSalesChannel()
        {
            try
            {
                //Sales Channel
                await _createQuotationViewModel.LoadSalesChannelApiAsync();
                if (_createQuotationViewModel.SaleChannelItems != null && _createQuotationViewModel.SaleChannelItems.Count > 0)
                {
                    var data = _createQuotationViewModel.SaleChannelItems.FirstOrDefault();
                    if (data != null)
                    {
                        _salesChannelId = data.Id;
                        txtSalesChannel.Text = data.Name;
                        // The whole model is kept, and the id also goes to _salesChannelId, which
                        // is what the request reads.
                        SelectedSalesChannel = data;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Redraws the step header and shows only the panel for the given step. RefreshStepTitle
        /// first resets all four titles to the plain text colour; each case then colours the
        /// current title, passed lines and icons in the top-nav colour, greys the later ones and
        /// clears the filter on the current icon.
        /// </summary>
        void DisplayFragment(SaleOrderState state)
        {
            try
            {
                RefreshStepTitle();
                switch (state)
                {
                    // First step: all three connector lines are reset to the background colour,
                    // and the second step's icon is greyed again. This handles returning here with
                    // Previous.
                    case SaleOrderState.ContactInformation:
                        txtCustomerInformation.SetTextColor(Utils.TopNavBackgroundColor);
                        imgCustomerInformation.ClearColorFilter();
                        line_first.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.global_box_background_color)));
                        line_second.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.global_box_background_color)));
                        line_third.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.global_box_background_color)));
                        imgOtherInformation.SetColorFilter(new Color(ContextCompat.GetColor(this, Resource.Color.global_box_stroke_color)), PorterDuff.Mode.SrcAtop);

                        lnrCustomerInformation.Visibility = ViewStates.Visible;
                        lnrOtherInformation.Visibility = ViewStates.Gone;
                        lnrOrderLine.Visibility = ViewStates.Gone;
                        lnrTermsConditionLayout.Visibility = ViewStates.Gone;
                        break;
                    // Second step: the first line and customer icon are marked passed, and the
                    // customer title is faded to alpha 80.
                    case SaleOrderState.OtherInformation:
                        line_first.SetBackgroundColor(Utils.TopNavBackgroundColor);
                        imgCustomerInformation.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                        imgOtherInformation.ClearColorFilter();
                        txtOtherInformationState.SetTextColor(Utils.TopNavBackgroundColor);
                        txtCustomerInformation.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                        line_second.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.global_box_background_color)));
                        imgOrderLineState.SetColorFilter(new Color(ContextCompat.GetColor(this, Resource.Color.global_box_stroke_color)), PorterDuff.Mode.SrcAtop);

                        lnrCustomerInformation.Visibility = ViewStates.Gone;
                        lnrOtherInformation.Visibility = ViewStates.Visible;
                        lnrOrderLine.Visibility = ViewStates.Gone;
                        lnrTermsConditionLayout.Visibility = ViewStates.Gone;
                        // Entering the second step on a new document fills only the fields still
                        // empty; fields the user already set stay unchanged.
                        if (!IsEdit)
                        {
                            SetDefaultValues();
                        }
                        break;
                    // Third step: the second line and the other-information icon are marked
                    // passed, and the terms icon is greyed so it shows as not reached.
                    case SaleOrderState.OrderLines:
                        line_second.SetBackgroundColor(Utils.TopNavBackgroundColor);
                        imgOtherInformation.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                        imgOrderLineState.ClearColorFilter();
                        txtOrderLineState.SetTextColor(Utils.TopNavBackgroundColor);
                        txtOtherInformationState.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                        txtCustomerInformation.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                        line_third.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.global_box_background_color)));
                        imgTermsConditions.SetColorFilter(new Color(ContextCompat.GetColor(this, Resource.Color.global_box_stroke_color)), PorterDuff.Mode.SrcAtop);

                        lnrCustomerInformation.Visibility = ViewStates.Gone;
                        lnrOtherInformation.Visibility = ViewStates.Gone;
                        lnrOrderLine.Visibility = ViewStates.Visible;
                        lnrTermsConditionLayout.Visibility = ViewStates.Gone;
                        break;
                    // Last step: the third line and the order-line icon are marked passed, and all
                    // three earlier titles are faded.
                    case SaleOrderState.TermsCondition:
                        line_third.SetBackgroundColor(Utils.TopNavBackgroundColor);
                        imgOrderLineState.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                        imgTermsConditions.ClearColorFilter();
                        txtTermsConditions.SetTextColor(Utils.TopNavBackgroundColor);
                        txtOtherInformationState.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                        txtCustomerInformation.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                        txtOrderLineState.SetTextColor(Utils.SetBackgroundColorAlpha(80));

                        lnrCustomerInformation.Visibility = ViewStates.Gone;
                        lnrOtherInformation.Visibility = ViewStates.Gone;
                        lnrOrderLine.Visibility = ViewStates.Gone;
                        lnrTermsConditionLayout.Visibility = ViewStates.Visible;
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        //Set Default Values
        public async void SetDefaultValues()
        {
            // Each block fills a field only if it is still empty or 0, and nothing runs while
            // DefaultItem is null. So ApiCall and the second step can both call this without
            // undoing the user's choices.
            try
            {
                if (_createQuotationViewModel.DefaultItem != null)
                {
                    // orderDate stores the invariant-culture text. The visible text uses the
                    // current culture with the same Utils.DateFormat pattern.
                    if (string.IsNullOrEmpty(orderDate))
                    {
                        orderDate = _createQuotationViewModel.DefaultItem.DateOrder.ToString(Utils.DateFormat, CultureInfo.InvariantCulture);
                        txtOrderDate.Text = _createQuotationViewModel.DefaultItem.DateOrder.ToString(Utils.DateFormat);
                    }
                    if (string.IsNullOrEmpty(SelectedShippingPolicy.Key))
                    {
                        // The picking policy list is read only after this load has been awaited.
                        await _createQuotationViewModel.LoadWarehouseApiAsync();
                        if (_createQuotationViewModel.FilterPickingPolicyItems != null)
                        {
                            // FirstOrDefault(...).Value throws when no policy matches the default
                            // key.
                            txtShippingPolicy.Text = _createQuotationViewModel.FilterPickingPolicyItems.FirstOrDefault(x => x.Key == _createQuotationViewModel.DefaultItem.PickingPolicy).Value;
                        }
                        SelectedShippingPolicy.Key = _createQuotationViewModel.DefaultItem.PickingPolicy;
                    }
                    // Without branches the default warehouse is set at once; with branches it
                    // waits until a branch is chosen.
                    if (Configuration.IsBranchShow == false && SelectedWareHouse.Id == 0)
                    {
                        await _createQuotationViewModel.LoadWarehouseApiAsync();
                        _warehouseId = _createQuotationViewModel.DefaultItem.WareHouseId;
                       // Inside this block IsBranchShow is false, so both ternaries take their
                       // non-branch side. The warehouse title is looked up by the default id in
                       // QuotationItems.
                       txtWareHouse.Text = Configuration.IsBranchShow ? "" : _createQuotationViewModel.QuotationItems.FirstOrDefault(x => x.Id == _createQuotationViewModel.DefaultItem.WareHouseId).Title;
                        SelectedWareHouse.Id = Configuration.IsBranchShow ? 0 : _createQuotationViewModel.DefaultItem.WareHouseId;
                    }
                    if (Configuration.IsBranchShow && SelectedBranch.Id == 0)
                    {
                        // With branches on, the default branch is looked up in QuotationItems
                        // after LoadBranchApiAsync. The warehouse stays empty until a branch is
                        // chosen, as AddBranch handles.
                        await _createQuotationViewModel.LoadBranchApiAsync();
                        _branchId = _createQuotationViewModel.DefaultItem.BranchId;
                        // A default branch id of 0 means no default branch, so the field stays
                        // empty.
                        if (_branchId != 0)
                        {
                            txtBranch.Text = _createQuotationViewModel.QuotationItems.FirstOrDefault(x => x.Id == _createQuotationViewModel.DefaultItem.BranchId).Title;
                            SelectedBranch.Id = _createQuotationViewModel.DefaultItem.BranchId;
                        }
                    }
                    // The default salesperson is used only when its id is found in
                    // SalePersonItems; otherwise the field stays unset. ApiCall then falls back to
                    // the signed-in user.
                    if (SelectedSalesPerson.Id == 0)
                    {
                        var salesPerson = _createQuotationViewModel.SalePersonItems.FirstOrDefault(x => x.Id == _createQuotationViewModel.DefaultItem.SalesPersonId);
                        if (salesPerson != null)
                        {
                            SelectedSalesPerson.Id = salesPerson.Id;
                            txtSalesPerson.Text = salesPerson.Title;
                            _salesId = salesPerson.Id;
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
        /// Resets all four step titles to the normal text colour. DisplayFragment calls it first so
        /// that a title highlighted earlier does not stay highlighted after a step change.
        /// </summary>
        void RefreshStepTitle()
        {
            try
            {
                txtCustomerInformation.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.global_textview_color));
                txtOrderLineState.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.global_textview_color));
                txtOtherInformationState.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.global_textview_color));
                txtTermsConditions.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.global_textview_color));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        //Delete Quotation
        async void BtnDeleteQuotation_Click(object sender, EventArgs e)
        {
            // Without a network this returns silently. On success it sets Result.Ok for the screen
            // that opened this one and closes. On failure the screen stays open.
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;
                bool isSuccess = await _createQuotationViewModel.DeleteQuotationAsync();
                if (isSuccess)
                {
                    var returnIntent = new Intent();
                    SetResult(Result.Ok, returnIntent);
                    Finish();
                    Utils.ExitAnim(this);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        //Btn Previous and Next Click
        void Lytprevious_Click(object sender, EventArgs e)
        {
            try
            {
                // The first step has no previous one. The Next label shows the create or update
                // text only while the terms step is current.
                if (idx_state > 0)
                {
                    idx_state--;
                    if (array_state[idx_state] == SaleOrderState.TermsCondition)
                    {
                        if (IsEdit)
                        {
                            txtNext.Text = IsSalesOrder ? Resources.GetString(Resource.String.updatesalesorder) : Resources.GetString(Resource.String.updatequotation);
                        }
                        else
                        {
                            txtNext.Text = IsSalesOrder ? Resources.GetString(Resource.String.createsalesorder) : Resources.GetString(Resource.String.createquotation);
                        }

                    }
                    else
                    {
                        txtNext.Text = Resources.GetString(Resource.String.global_next);

                    }
                    // The state is stored before redrawing, so a later OnResume shows this same
                    // step.
                    salesorderstate = array_state[idx_state];
                    DisplayFragment(array_state[idx_state]);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        async void Lytnext_Click(object sender, EventArgs e)
        {
            try
            {
                // The request is built and validated only on the first step, and the flag then
                // gates every later Next press. A failed check here blocks all further steps until
                // the customer step passes.
                if (array_state[idx_state] == SaleOrderState.ContactInformation)
                {

                    // Only the customer, invoice, delivery and price list ids are set here. That
                    // is all the first-step check receives.
                    _createQuotationRequest = new CreateQuotationRequest
                    {
                        PartnerID = SelectedCustomer.Id,
                        PartnerInvoiceID = SelectedInvoice.Id,
                        PartnerShippingID = SelectedDelivery.Id,
                        PricelistID = SelectedPriceList.Id,
                    };
                    validate = _createQuotationViewModel.CheckValidation(_createQuotationRequest);
                    // Totals are counted for the current price list as the first step is left. The
                    // round-off mode and amount it yields are copied into the request.
                    await _createQuotationViewModel.OrderlineAmountCounting(SelectedPriceList.Id, true);
                    _createQuotationRequest.ApplyRoundOff = _createQuotationViewModel.OrderlineCounting.applyRoundOff;
                    _createQuotationRequest.RoundOffAmount = _createQuotationViewModel.OrderlineCounting.amountRoundOff;
                }
                // A failed check leaves validate false. Nothing below runs, and the step does not
                // change.
                if (validate)
                {
                    // On the last step Next saves instead of advancing. When terms are required,
                    // at least one selected term must exist before saving.
                    if (idx_state == array_state.Length - 1)
                    {
                        // Example: at index 3 with terms enabled and an empty selected list, an
                        // alert is shown and nothing is saved. With one or more terms,
                        // CreateUpdateQuotation runs.
                        if (Configuration.IsTearmsandConduction && _createQuotationViewModel.SelectedtearmsandConductionItem.Count <= 0)
                        {
                            AlertExtensions.ShowAlert(this, LocalizationResources.TermsConditionValidations, LocalizationResources.Ok, "");
                            return;
                        }
                        CreateUpdateQuotation();
                        return;
                    }
                    idx_state++;
                    // idx_state is advanced before the checks, so each failed check steps it back
                    // by one to stay on the current screen.
                    if (array_state[idx_state] == SaleOrderState.OtherInformation)
                    {
                        if (Configuration.IsPrivayPolicy && string.IsNullOrEmpty(edtTermsCondition.Text))
                        {
                            AlertExtensions.ShowAlert(this, LocalizationResources.SelectTermsCondition, "","");
                            idx_state--;
                            return;
                        }
                        // Index 1 has passed its check: the state is stored and the
                        // other-information panel is shown, which also applies defaults for a new
                        // document.
                        salesorderstate = array_state[idx_state];
                        DisplayFragment(array_state[idx_state]);
                    }
                    else if (array_state[idx_state] == SaleOrderState.OrderLines)
                    {
                        if (Configuration.IsBranchShow)
                        {
                            if (string.IsNullOrEmpty(txtBranch.Text))
                            {
                                AlertExtensions.ShowAlert(this, LocalizationResources.SelectBranch, "","");
                                idx_state--;
                                return;
                            }
                            else if (string.IsNullOrEmpty(txtWareHouse.Text))
                            {
                                AlertExtensions.ShowAlert(this,LocalizationResources.SelectWarehouse, "","");
                                idx_state--;
                                return;
                            }

                        }
                        // Branch and warehouse were both present, or branches are off: the
                        // order-lines panel is shown and the current round-off values are copied
                        // into the request again.
                        salesorderstate = array_state[idx_state];
                        DisplayFragment(array_state[idx_state]);
                        if (_createQuotationViewModel.OrderlineCounting != null)
                        {
                            _createQuotationRequest.ApplyRoundOff = _createQuotationViewModel.OrderlineCounting.applyRoundOff;
                            _createQuotationRequest.RoundOffAmount = _createQuotationViewModel.OrderlineCounting.amountRoundOff;
                        }
                    }
                    else if (array_state[idx_state] == SaleOrderState.TermsCondition)
                    {
                        // The terms step can only be reached with at least one order line in
                        // UpdatedOderlineItems.
                        if (_createQuotationViewModel.UpdatedOderlineItems.Count <= 0)
                        {
                            AlertExtensions.ShowAlert(this, LocalizationResources.Orderlinevalidation, LocalizationResources.Ok, "");
                            idx_state--;
                            return;
                        }
                        // On reaching the last step, the Next label changes to the create or
                        // update wording for a quotation or a sales order, matching the save it
                        // will trigger.
                        if (IsEdit)
                        {
                            txtNext.Text = IsSalesOrder ? Resources.GetString(Resource.String.updatesalesorder) : Resources.GetString(Resource.String.updatequotation);
                        }
                        else
                        {
                            txtNext.Text = IsSalesOrder ? Resources.GetString(Resource.String.createsalesorder) : Resources.GetString(Resource.String.createquotation);
                        }
                        salesorderstate = array_state[idx_state];
                        DisplayFragment(array_state[idx_state]);
                    }
                    else
                    {
                        txtNext.Text = Resources.GetString(Resource.String.global_next);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the fiscal position picker with the current id preselected. A pick reaches
        /// AddFiscalPosition through the dialog's event.
        /// </summary>
        void RltFiscalPositionLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;
                fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                // Any dialog already showing under the shared "dialog" tag is removed first, so
                // only one picker is open at a time.
                fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                // Adding to the back stack lets Back dismiss the dialog and undo the transaction.
                fragmentTransaction.AddToBackStack(null);
                var dialogFragment = FiscalPositionDialogFragment.NewInstace(_fiscalPositionId);
                dialogFragment.Show(fragmentTransaction, "dialog");
                // Each click creates a new dialog instance, so this handler is attached once per
                // dialog and never builds up on one object.
                dialogFragment.AddFiscalPositionData += AddFiscalPosition;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the branch picker with _branchId preselected. A pick runs AddBranch, which also
        /// clears the warehouse.
        /// </summary>
        void RltBranchLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;
                fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);
                var dialogFragment = BranchDialogFragment.NewInstace(_branchId);
                dialogFragment.Show(fragmentTransaction, "dialog");
                dialogFragment.AddBranchData += AddBranch;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Both branches open the same warehouse dialog with _warehouseId preselected. They differ
        /// only in the branch-text check when branches are enabled.
        /// </summary>
        void RltWareHouseLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // With branches on, a warehouse can only be picked after a branch is set.
                if (Configuration.IsBranchShow)
                {
                    if (!string.IsNullOrEmpty(txtBranch.Text))
                    {
                        if (!Utils.IsNetworkAvailable)
                            return;
                        fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                        fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                        if (fragmentPrev != null)
                        {
                            fragmentTransaction.Remove(fragmentPrev);
                        }
                        fragmentTransaction.AddToBackStack(null);
                        var dialogFragment = WareHouseDialogFragment.NewInstace(_warehouseId);
                        dialogFragment.Show(fragmentTransaction, "dialog");
                        dialogFragment.AddWareHouseData += AddWareHouse;
                    }
                    else
                    {
                        AlertExtensions.ShowAlert(this, LocalizationResources.SelectBranch,"","");
                    }
                }
                else
                {
                    if (!Utils.IsNetworkAvailable)
                        return;
                    fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                    fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                    if (fragmentPrev != null)
                    {
                        fragmentTransaction.Remove(fragmentPrev);
                    }
                    fragmentTransaction.AddToBackStack(null);
                    var dialogFragment = WareHouseDialogFragment.NewInstace(_warehouseId);
                    dialogFragment.Show(fragmentTransaction, "dialog");
                    dialogFragment.AddWareHouseData += AddWareHouse;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads the lines from the server, then recounts and rebinds them through
        /// SetOrderlineView. That call is async void, so this task finishes before the totals and
        /// list are ready.
        /// </summary>
        async System.Threading.Tasks.Task GetOrderlineList()
        {
            try
            {
                await _createQuotationViewModel.LoadOrderlineApiAsync();
                SetOrderlineView();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// With an empty text, the dialog created in OnCreate, which opens on today, is reused. The
        /// chosen date goes only into txtOrderDate, through QuotationDate.
        /// </summary>
        void RltOrderDateLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtOrderDate.Text))
                {
                    string date = txtOrderDate.Text;
                    // This parses with the current culture, while the save path uses the invariant
                    // culture.
                    DateTime orderdate = DateTime.Parse(date);
                    orderDatePicker = new DatePickerDialog(this, Resource.Style.MyDialogTheme, new QuotationDate(txtOrderDate), orderdate.Year, orderdate.Month - 1, orderdate.Day);
                }
                orderDatePicker.Show();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the sales channel picker with the current channel preselected. A pick runs
        /// AddSalesChannel.
        /// </summary>
        void RltSalesChannelLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;
                fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }

                fragmentTransaction.AddToBackStack(null);
                var dialogFragment = QuotationSalesChannelDialogFragment.NewInstace(_salesChannelId);
                dialogFragment.Show(fragmentTransaction, "dialog");
                dialogFragment.AddSalesChannelData += AddSalesChannel;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the tag list screen with TagListCode. Its "tagList" result replaces
        /// lstSelectedTags and all chips in OnActivityResult.
        /// </summary>
        void LayoutOtherTag_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(LeadTagListActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                // The current tags are passed in so the list screen opens with them already
                // selected.
                intent.PutExtra("selectedTags", JsonConvert.SerializeObject(lstSelectedTags));
                StartActivityForResult(intent, TagListCode);
                Utils.EnterBottomAnim(this);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The shared ProductTaxActivity acts as the salesperson picker when given these flags. The
        /// current _salesId preselects an entry, and the reply arrives under
        /// salesPersonRequestCode.
        /// </summary>
        void RltSalesPersonLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isSalesPerson", true);
                intent.PutExtra("isQuotation", true);
                intent.PutExtra("salesId", _salesId);
                StartActivityForResult(intent, salesPersonRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The dialog gets the policy text, not an id, so preselection depends on
        /// shipphingPolicyText matching a policy Value.
        /// </summary>
        void RltShippingPolicyLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;
                fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }

                fragmentTransaction.AddToBackStack(null);
                var dialogFragment = ShippingPolicyDialogFragment.NewInstace(shipphingPolicyText);
                dialogFragment.Show(fragmentTransaction, "dialog");
                dialogFragment.AddShippingPolicyData += AddShippingPolicy;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the order line screen for a new line. Its reply comes back under OrderLineCode
        /// and, with no "OldOrderLine" extra, is appended to UpdatedOderlineItems.
        /// </summary>
        void RtlOrderLine_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(CreateOrderLineActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                // The price list and branch travel with the intent so the line screen can use them
                // for prices and stock.
                if (SelectedPriceList != null)
                {
                    intent.PutExtra("PriceList", SelectedPriceList.Id);
                }
                if (_branchId != 0)
                {
                    intent.PutExtra("BranchId", _branchId);
                }
                // -1 opens the child screen for a new line, not an edit.
                intent.PutExtra("OrderLinePosition", -1);
                StartActivityForResult(intent, OrderLineCode);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The current selection is sent as JSON. Terms returned as an addition are appended to it
        /// in OnActivityResult, and a delete removes by id.
        /// </summary>
        void RltTermsandConditions_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(CreateTermsandConditionActivity));
                intent.PutExtra("TermsCondition", JsonConvert.SerializeObject(_createQuotationViewModel.SelectedtearmsandConductionItem));
                intent.AddFlags(ActivityFlags.ClearTop);
               
                StartActivityForResult(intent, TermsConditionCode);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Builds a new request from the Selected* models and the text fields, not from
        /// _createQuotationRequest. Any field never chosen is sent as 0 or an empty value.
        /// </summary>
        async void CreateUpdateQuotation()
        {
            try
            {
                CreateQuotationRequest obj = new CreateQuotationRequest
                {
                    PartnerID = SelectedCustomer.Id,
                    PartnerInvoiceID = SelectedInvoice.Id,
                    PartnerShippingID = SelectedDelivery.Id,
                    PricelistID = SelectedPriceList.Id,
                    PaymentTermId = SelectedPaymentTerms.Id,
                    CustomerReference = edtCustomerReference.Text,
                    Note = edtTermsCondition.Text,
                    PickingPolicy = SelectedShippingPolicy.Key,
                    SaleChannelId = _salesChannelId,
                    SalePersonId = SelectedSalesPerson.Id,
                    BranchId = SelectedBranch.Id,
                    WareHouseId = SelectedWareHouse.Id,
                    FiscalPositionId = SelectedFiscalPosition.Id,
                    TagIds = lstSelectedTags.Select(x => x.Id).ToList()
                };
                // Only a positive pipeline id links the document to an opportunity.
                if (_pipelineId > 0)
                {
                    obj.opportunity_id = _pipelineId;
                }
                // The shown text only decides whether the field is sent; the value sent is
                // expiryDate.
                if (!string.IsNullOrEmpty(txtExpirationDate.Text))
                {
                    obj.ValidityDate = expiryDate;
                }
                if (!string.IsNullOrEmpty(txtOrderDate.Text))
                {
                    // The chosen day is joined to the current UTC clock time, giving "<YearFormat
                    // date> HH:mm:ss". The text is parsed with the invariant culture, falling back
                    // to the current culture in which it may have been displayed.
                    var time = DateTime.UtcNow.ToString("HH:mm:ss");
                    DateTime parsedOrderDate;
                    if (!DateTime.TryParse(txtOrderDate.Text, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedOrderDate))
                        parsedOrderDate = DateTime.Parse(txtOrderDate.Text, CultureInfo.CurrentCulture);
                    // Example: a text parsed as 5 March and sent at 14:03:09 UTC gives the day in
                    // Utils.YearFormat, then a space, then "14:03:09".
                    var date = parsedOrderDate.ToString(Utils.YearFormat);
                    obj.OrderDate = $"{date} {time}";
                }
                // RoundOffAmount is taken from the view model as it stands. The mode set here is
                // replaced by the lowercase word worked out below.
                if (_createQuotationViewModel.OrderlineCounting != null)
                {
                    obj.ApplyRoundOff = _createQuotationViewModel.OrderlineCounting.applyRoundOff;
                    obj.RoundOffAmount = _createQuotationViewModel.OrderlineCounting.amountRoundOff;
                }



                var applyRoundOff = string.Empty;
                // The view model keeps the round-off mode as the enum name, but the request
                // carries the lowercase word. Any value other than Auto or Manual becomes "no".
                // This assignment overrides the one made just above.
                if (_createQuotationViewModel.OrderlineCounting.applyRoundOff == ApplyRoundOff.Automatic.ToString())
                {
                    // Example: "Automatic" maps to "auto", "Manual" to "manual", and anything
                    // else, including null, to "no".
                    applyRoundOff = "auto";
                }
                else if (_createQuotationViewModel.OrderlineCounting.applyRoundOff == ApplyRoundOff.Manual.ToString())
                {
                    applyRoundOff = "manual";
                }
                else
                {
                    applyRoundOff = "no";
                }
                obj.ApplyRoundOff = applyRoundOff;
                // IsEdit tells the view model whether to create a new document or update the
                // existing one. A false result leaves the screen open.
                bool IsSuccess = await _createQuotationViewModel.CreateOrUpdateQuotationAsync(obj, IsEdit);
                if (IsSuccess)
                {
                    // On success the screen closes itself without setting a result.
                    OnBackPressed();
                    Utils.ExitAnim(this);
                    Finish();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Adds a single delete action, relabelled from menuRolesDone, when editing is allowed to
        /// unlink. Otherwise only the base menu is shown.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            try
            {
                // The delete item appears only when editing and when the user may unlink
                // quotations.
                if (IsEdit && ModulePermission.CRMQuotation.CanUnlink)
                {
                    MenuInflater.Inflate(Resource.Menu.menu_roles, menu);
                    // The menu is walked to find menuRolesDone, and its title is set to the delete
                    // text at 1.1 times the normal size.
                    for (int i = 0; i < menu.Size(); i++)
                    {
                        IMenuItem menuItem = menu.GetItem(i);
                        if (menuItem.ItemId == Resource.Id.menuRolesDone)
                        {
                            SpannableString s = new SpannableString(Resources.GetString(Resource.String.salesperson_deletecustomer));
                            int spanLength = s.Length();
                            s.SetSpan(new RelativeSizeSpan(1.1f), 0, spanLength, SpanTypes.ExclusiveExclusive);
                            menuItem.SetTitle(s);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // The base result is returned even after an exception, so the menu is still displayed.
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Closes the screen and plays the exit animation. Toolbar Home and a successful save both
        /// come through here.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Home goes back, and the delete item calls the delete handler with null arguments, which
        /// it does not read. Other items go to the base class.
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
                    case Resource.Id.menuRolesDone:
                        BtnDeleteQuotation_Click(null, null);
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

        /// <summary>
        /// Opens the payment terms picker with _paymentId preselected. Choosing a customer later
        /// replaces the pick with that customer's default terms.
        /// </summary>
        void RltPaymentTermsLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;
                fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }

                fragmentTransaction.AddToBackStack(null);
                var dialogFragment = PaymentTermsDialogFragment.NewInstace(_paymentId);
                dialogFragment.Show(fragmentTransaction, "dialog");
                dialogFragment.AddPaymentTermsData += AddPaymentTerms;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// AddPriceList only records the choice. Line totals use the new SelectedPriceList.Id the
        /// next time SetOrderlineView, QuotationUpdateCart or a first-step Next runs.
        /// </summary>
        void RltPriceListLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;
                fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                fragmentPrev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }

                fragmentTransaction.AddToBackStack(null);
                var dialogFragment = PriceListDialogFragment.NewInstace(_priceListId);
                dialogFragment.Show(fragmentTransaction, "dialog");
                dialogFragment.AddPriceListData += AddPriceList;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// An existing expiry text is parsed with the current culture, and the dialog reopens on
        /// that date. Otherwise the dialog made in OnCreate, set to today, is shown.
        /// </summary>
        void RltExpirationDateLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtExpirationDate.Text))
                {
                    string date = txtExpirationDate.Text;
                    DateTime expiredate = DateTime.Parse(date);
                    datePickerDialog = new DatePickerDialog(this, Resource.Style.MyDialogTheme, this, expiredate.Year, expiredate.Month - 1, expiredate.Day);
                }
                datePickerDialog.Show();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            try
            {
                // DatePicker months run 0 to 11, hence month + 1. Example: year 2024, month 0, day
                // 5 gives 5 January. The screen shows Utils.DateFormat, but expiryDate keeps
                // Utils.YearFormat because that string is what goes into the request.
                var _date = new DateTime(year, month + 1, dayOfMonth);

                txtExpirationDate.Text = _date.ToString(Utils.DateFormat);
                expiryDate = _date.ToString(Utils.YearFormat);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens ProductTaxActivity as a delivery address picker, with _deliveryId preselected. The
        /// reply updates only the delivery address.
        /// </summary>
        void RltDeliveryAddressLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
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
        /// Opens ProductTaxActivity as an invoice address picker, with _invoiceId preselected. The
        /// reply updates only the invoice address.
        /// </summary>
        void RltInvoiceAddressLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isInvoice", true);
                intent.PutExtra("invoiceId", _invoiceId);
                StartActivityForResult(intent, invoiceRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens ProductTaxActivity as a customer picker. A reply runs AddCustomer, which also
        /// resets both addresses, the price list and the payment terms.
        /// </summary>
        void RltCustomerLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isCustomer", true);
                intent.PutExtra("IsFromQuotation", isFromQuotation);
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
        /// Recounts totals and round-off for the current lines and refreshes only the adapter's
        /// footer. Unlike SetOrderlineView it does not rebind the list, and it needs
        /// _createQuotationOrderLineAdapter to exist already.
        /// </summary>
        public async void QuotationUpdateCart()
        {
            try
            {
                _lstOrderLine = _createQuotationViewModel.UpdatedOderlineItems.Where(x => x.IsDeleted == false).ToList();
                await _createQuotationViewModel.OrderlineAmountCounting(SelectedPriceList.Id, true);
                // Round-off is recalculated when the mode is Auto or a positive round-off amount
                // is already set. A Manual mode with amount 0 keeps the plain totals.
                if (_createQuotationViewModel.OrderlineCounting.applyRoundOff == ApplyRoundOff.Automatic.ToString() || _createQuotationViewModel.OrderlineCounting.amountRoundOff > 0)
                {
                    await _createQuotationViewModel.OrderlineRoundOffAmountCounting(true);
                }
                _createQuotationOrderLineAdapter.UpdateFooterItem(_createQuotationViewModel);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Totals are counted before BindOrderLineData, so a new or updated adapter receives
        /// OrderlineCounting with the current values. Example: mode "Manual" with amount 0.5
        /// recounts the round-off; "Manual" with 0 does not.
        /// </summary>
        public async void SetOrderlineView()
        {
            try
            {
                _lstOrderLine = _createQuotationViewModel.UpdatedOderlineItems.Where(x => x.IsDeleted == false).ToList();
                await _createQuotationViewModel.OrderlineAmountCounting(SelectedPriceList.Id, true);
                if (_createQuotationViewModel.OrderlineCounting.applyRoundOff == ApplyRoundOff.Automatic.ToString() || _createQuotationViewModel.OrderlineCounting.amountRoundOff > 0)
                {
                    await _createQuotationViewModel.OrderlineRoundOffAmountCounting(true);
                }
                BindOrderLineData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        //Get result from class
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Each branch requires Result.Ok and its own request code, so cancelled pickers leave
            // everything unchanged. The base call runs first.
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == TagListCode && resultCode == Result.Ok)
                {
                    // A non-null tag list replaces the selection and rebuilds every chip from
                    // scratch. A null list only shows the empty placeholder and keeps the old
                    // selection.
                    var strItems = data.GetStringExtra("tagList").Deserialize<List<LeadTagModel>>();
                    if (strItems != null)
                    {
                        lstSelectedTags.Clear();
                        lstSelectedTags.AddRange(strItems);
                        othertagFlexLayout.RemoveAllViews();
                        // The empty placeholder shows only when no tags are selected. Each tag
                        // becomes a chip coloured by its Color string, which must parse as a
                        // colour.
                        otherflexEmptyView.Visibility = lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;
                        foreach (var item in lstSelectedTags)
                        {
                            RelativeLayout layoutChip = new RelativeLayout(this);
                            RelativeLayout.LayoutParams relativeLayout = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            layoutChip.LayoutParameters = relativeLayout;
                            layoutChip.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));
                            Chip chip = new Chip(this);
                            RelativeLayout.LayoutParams relativeParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            chip.LayoutParameters = relativeParams;
                            chip.ChipText = item.Name;
                            chip.TextColor = (int)Color.White;
                            chip.BackgroundColor = (int)Color.ParseColor(item.Color);
                            chip.StrokeSize = 1;
                            chip.StrokeColor = (int)Color.ParseColor(item.Color);
                            chip.Tag = item.Id;
                            layoutChip.AddView(chip);
                            othertagFlexLayout.AddView(layoutChip);
                        }
                        // Same final step as SetTagView after the chips are built.
                        txtCustomer.Focusable = true;
                    }
                    else
                    {
                        otherflexEmptyView.Visibility = ViewStates.Visible;
                    }
                }
                else if (requestCode == OrderLineCode && resultCode == Result.Ok)
                {
                    // The line arrives as JSON, and its unit id and name are sent as separate
                    // extras and copied onto the model. The unit therefore comes from the extras
                    // rather than from the JSON.
                    var strOrderLine = data.GetStringExtra("OrderLine");
                    var orderLineUOMId = data.GetIntExtra("OrderLineUOM", 0);
                    var orderLineUOMName = data.GetStringExtra("OrderLineUOMName");
                    var orderLine = strOrderLine.Deserialize<OrderLineModel>();
                    orderLine.UOMId = orderLineUOMId;
                    orderLine.UOMName = orderLineUOMName;
                    // The edited line's position comes back under "OrderLineModel", the key
                    // OpenOrderLineView sent it with. It defaults to 0.
                    var orderLinePosition = data.GetIntExtra("OrderLineModel", 0);
                    // editOrderLinePosition, editOrderLine and the terms-condition position, edit
                    // and old-list values below are read but never used; only the listed branches
                    // change state.
                    var editOrderLinePosition = data.GetIntExtra("OrderLinePosition", -1);

                    OrderLineModel editOrderLine = null;
                    OrderLineModel oldOrderLine = null;

                    var strNewOrderLine = data.GetStringExtra("OrderLine");
                    var newOrderLine = strNewOrderLine.Deserialize<OrderLineModel>();
                    newOrderLine.UOMId = orderLineUOMId;
                    newOrderLine.UOMName = orderLineUOMName;

                    var strOldOrderLine = data.GetStringExtra("OldOrderLine");
                    if (!string.IsNullOrEmpty(strOldOrderLine))
                    {
                        oldOrderLine = strOldOrderLine.Deserialize<OrderLineModel>();
                    }
                    var strEditOrderLine = data.GetStringExtra("UpdateQuotationProduct");
                    if (!string.IsNullOrEmpty(strEditOrderLine))
                    {
                        editOrderLine = strEditOrderLine.Deserialize<OrderLineModel>();
                    }
                    // "DeleteOrderLine" set to true turns the reply into a removal by ProductId
                    // instead of an add or replace.
                    bool isDelete = data.GetBooleanExtra("DeleteOrderLine", false);

                    //Add New Product
                    int productId = data.GetIntExtra("ProductId", -1);
                    // Nothing changes unless the child returned a "ProductId" extra; the default
                    // of -1 means none was sent.
                    if (orderLine != null && productId != -1)
                    {
                        if (isDelete)
                        {
                            // A delete matches by ProductId, so when two lines share a product
                            // only the first is removed. The line is flagged IsDeleted and queued
                            // in DeleteOderlineItems before it is dropped from
                            // UpdatedOderlineItems, so the server can still be told about it.
                            var delOrderLine = _createQuotationViewModel.UpdatedOderlineItems.Where(x => x.ProductId == productId).FirstOrDefault();
                            delOrderLine.IsDeleted = true;
                            _createQuotationViewModel.DeleteOderlineItems.Add(delOrderLine);
                            var deletedIndex = _createQuotationViewModel.UpdatedOderlineItems.FindIndex(x => x.ProductId == productId);
                            _createQuotationViewModel.UpdatedOderlineItems.RemoveAt(deletedIndex);
                        }
                        else
                        {
                            //Update product in basket
                            _index = oldOrderLine != null ? orderLinePosition : -1;
                            if (_index == -1)
                            {
                                _createQuotationViewModel.UpdatedOderlineItems.Add(newOrderLine);
                            }
                            else
                            {
                                _createQuotationViewModel.UpdatedOderlineItems.RemoveAt(_index);
                                _createQuotationViewModel.UpdatedOderlineItems.Insert(_index, newOrderLine);
                            }
                        }
                        // Totals are recounted and the list rebound after every add, replace or
                        // delete.
                        SetOrderlineView();
                    }
                }
                else if (requestCode == TermsConditionCode && resultCode == Result.Ok)
                {
                    // The reply carries a JSON list of terms under "TermsCondition". The delete id
                    // is read from "TermsConditonId", with a default of -1 when absent.
                    var strTerms = data.GetStringExtra("TermsCondition");
                    int termsId = data.GetIntExtra("TermsConditionId",0);
                    string termsName = data.GetStringExtra("TermsConditionName");
                    string termsDescription = data.GetStringExtra("TermsConditionDescription");
                    var termsCondition = strTerms.Deserialize<List<TermsAndConductionModel>>();
                    var termsConditionPosition = data.GetIntExtra("TermsConditionModel", 0);
                    var editTermsConditionPosition = data.GetIntExtra("TermsConditionPosition", -1);

                    List<TermsAndConductionModel> editTermsCondition = null;
                    List<TermsAndConductionModel> oldTermsCondition = null;

                    var strNewTermsCondition = data.GetStringExtra("TermsCondition");
                    var newTermsCondition = strNewTermsCondition.Deserialize<List<TermsAndConductionModel>>();

                    var strOldTermsCondition = data.GetStringExtra("OldTermsCondition");
                    if (!string.IsNullOrEmpty(strOldTermsCondition))
                    {
                        oldTermsCondition = strOldTermsCondition.Deserialize<List<TermsAndConductionModel>>();
                    }
                    var strEditTermsCondition = data.GetStringExtra("UpdateTermsCondition");
                    if (!string.IsNullOrEmpty(strEditTermsCondition))
                    {
                        editTermsCondition = strEditTermsCondition.Deserialize<List<TermsAndConductionModel>>();
                    }
                    bool isDelete = data.GetBooleanExtra("DeleteTermsCondition", false);

                    int termsConditionId = data.GetIntExtra("TermsConditonId", -1);
                    // A null list changes nothing. Otherwise the selection is changed and the
                    // terms list is rebound.
                    if (termsCondition != null)
                    {
                        if (isDelete)
                        {
                            // A delete removes only the first entry whose id matches, and a
                            // missing id (index -1) is ignored. Otherwise every returned entry is
                            // appended with no duplicate check, so adding the same term twice
                            // lists it twice.
                            var deletedIndex = _createQuotationViewModel.SelectedtearmsandConductionItem.FindIndex(x => x.id == termsConditionId);
                            if (deletedIndex >= 0)
                                _createQuotationViewModel.SelectedtearmsandConductionItem.RemoveAt(deletedIndex);
                        }
                        else
                        {
                            foreach (var termstoAdd in termsCondition)
                            {
                                _createQuotationViewModel.SelectedtearmsandConductionItem.Add(termstoAdd);
                            }
                        }
                        BindTermsConditionData();
                    }
                }
                else if (requestCode == salesPersonRequestCode && resultCode == Result.Ok)
                {
                    // The reply's "Model" JSON becomes the picked salesperson. If there is no data
                    // or model, AddSalesPerson gets null, its first line throws, and the exception
                    // is logged there without changing anything.
                    UserSearchModel obj = data != null ? data.GetStringExtra("Model")?.Deserialize<UserSearchModel>() : null;
                    AddSalesPerson(obj);
                }
                else if (requestCode == customerRequestCode && resultCode == Result.Ok)
                {
                    // The same pattern as the salesperson reply, with a BaseTitleModel handed to
                    // AddCustomer.
                    BaseTitleModel obj = data != null ? data.GetStringExtra("Model")?.Deserialize<BaseTitleModel>() : null;
                    AddCustomer(obj);
                }
                else if (requestCode == invoiceRequestCode && resultCode == Result.Ok)
                {
                    BaseTitleModel obj = data != null ? data.GetStringExtra("Model")?.Deserialize<BaseTitleModel>() : null;
                    AddInvoiceAddress(obj);
                }
                else if (requestCode == deliveryRequestCode && resultCode == Result.Ok)
                {
                    BaseTitleModel obj = data != null ? data.GetStringExtra("Model")?.Deserialize<BaseTitleModel>() : null;
                    AddDeliveryAddress(obj);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }



        /// <summary>
        /// Opens the order line screen to edit an existing line. The line, its unit, price list and
        /// branch are sent, and IsEditOrderLine marks the edit. The reply is handled under
        /// OrderLineCode like a new line.
        /// </summary>
        public void OpenOrderLineView(OrderLineModel orderLine, int pos)
        {
            try
            {
                Intent intent = new Intent(this, typeof(CreateOrderLineActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("OrderLine", JsonConvert.SerializeObject(orderLine));
                // The adapter position travels as "OrderLineModel" and returns under the same key,
                // so the edited line can be replaced in place.
                intent.PutExtra("OrderLineModel", pos);
                intent.PutExtra("OrderLineUOM", orderLine.UOMId);
                intent.PutExtra("OrderLineUOMName", orderLine.UOMName);
                if (SelectedPriceList != null)
                {
                    intent.PutExtra("PriceList", SelectedPriceList.Id);
                }
                if (_branchId != 0)
                {
                    intent.PutExtra("BranchId", _branchId);
                }
                intent.PutExtra("IsEditOrderLine", true);
                StartActivityForResult(intent, OrderLineCode);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        //Bind quotation order line list to RecyclerView
        public void BindOrderLineData()
        {
            // With at least one line, the list is shown and the adapter is created on first use or
            // updated afterwards. With none, the list is hidden but the adapter is kept for later
            // updates.
            try
            {
                if (_createQuotationViewModel.UpdatedOderlineItems.Any())
                {
                    recyclerOrderLine.Visibility = ViewStates.Visible;
                    if (_createQuotationOrderLineAdapter == null)
                    {
                        _createQuotationOrderLineAdapter = new CreateQuotationOrderLineAdapter(this, _createQuotationViewModel.OrderlineCounting, _createQuotationViewModel);
                        recyclerOrderLine.SetAdapter(_createQuotationOrderLineAdapter);
                    }
                    else
                    {
                        
                        _createQuotationOrderLineAdapter.UpdateItem(_createQuotationViewModel.OrderlineCounting, _createQuotationViewModel);
                    }
                }
                else
                    recyclerOrderLine.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
       //Bind quotation Terms and Condition list to RecyclerView
       public void BindTermsConditionData()
        {
            // Works like BindOrderLineData for the selected terms: the adapter is created once,
            // updated later, and the list is hidden when the selection is empty.
            try
            {
                if (_createQuotationViewModel.SelectedtearmsandConductionItem.Any())
                {
                    recyclerTermsandConditions.Visibility = ViewStates.Visible;
                    if (_createTermsandConditionAdapter == null)
                    {
                        _createTermsandConditionAdapter = new CreateTermsandConditionAdapter(this, _createQuotationViewModel.SelectedtearmsandConductionItem);
                        recyclerTermsandConditions.SetAdapter(_createTermsandConditionAdapter);
                    }
                    else
                    {

                        _createTermsandConditionAdapter.UpdateItem(_createQuotationViewModel.SelectedtearmsandConductionItem);
                    }
                }
                else
                    recyclerTermsandConditions.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        async void AddCustomer(BaseTitleModel obj)
        {
            try
            {
                // A newly chosen customer also becomes the invoice and delivery address. Price
                // list and payment terms are then replaced by the server defaults for that
                // customer, overwriting any earlier picks.
                _customerId = obj.Id;
                _invoiceId = obj.Id;
                _deliveryId = obj.Id;

                txtCustomer.Text = obj.Title;
                SelectedCustomer = obj;
                txtInvoiceAddress.Text = obj.Title;
                SelectedInvoice = obj;
                txtDeliveryAddress.Text = obj.Title;
                SelectedDelivery = obj;

                // The salesperson resets to the signed-in user only when that user is in the
                // already loaded search results.
                if (_searchDataViewModel.FilterItems?.Count > 0)
                {
                    var user = _searchDataViewModel.FilterItems.FirstOrDefault(x => x.Id == Settings.UserId);
                    if (user != null)
                    {
                        txtSalesPerson.Text = user.Name;
                        SelectedSalesPerson = user;
                    }
                }

                //Price List & Payment Terms
                await _createQuotationViewModel.GetPriceListAndPaymentAsync(SelectedCustomer.Id);
                txtPriceList.Text = _createQuotationViewModel._PricelistPaymentTerms.PriceListName;
                var priceList = new BaseTitleModel
                {
                    Id = _createQuotationViewModel._PricelistPaymentTerms.PriceListId,
                    Title = _createQuotationViewModel._PricelistPaymentTerms.PriceListName
                };
                SelectedPriceList = priceList;
                _priceListId = _createQuotationViewModel._PricelistPaymentTerms.PriceListId;
                txtPaymentTerms.Text = _createQuotationViewModel._PricelistPaymentTerms.PaymentTermsName;
                var paymentTerms = new BaseTitleModel
                {
                    Id = _createQuotationViewModel._PricelistPaymentTerms.PaymentTermsId,
                    Title = _createQuotationViewModel._PricelistPaymentTerms.PaymentTermsName
                };
                SelectedPaymentTerms = paymentTerms;
                _paymentId = _createQuotationViewModel._PricelistPaymentTerms.PaymentTermsId;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces only the invoice address. The customer and delivery address stay as they are.
        /// </summary>
        void AddInvoiceAddress(BaseTitleModel obj)
        {
            try
            {
                _invoiceId = obj.Id;
                txtInvoiceAddress.Text = obj.Title;
                SelectedInvoice = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces only the delivery address, keeping its id, text and model in step.
        /// </summary>
        void AddDeliveryAddress(BaseTitleModel obj)
        {
            try
            {
                _deliveryId = obj.Id;
                txtDeliveryAddress.Text = obj.Title;
                SelectedDelivery = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The id preselects the next price list dialog, and SelectedPriceList.Id is what goes into
        /// totals, the request and the order line screen.
        /// </summary>
        void AddPriceList(BaseTitleModel obj)
        {
            try
            {
                _priceListId = obj.Id;
                txtPriceList.Text = obj.Title;
                SelectedPriceList = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The payment terms id goes into the request through SelectedPaymentTerms.Id.
        /// </summary>
        void AddPaymentTerms(BaseTitleModel obj)
        {
            try
            {
                _paymentId = obj.Id;
                txtPaymentTerms.Text = obj.Title;
                SelectedPaymentTerms = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The whole model is kept, because its Key is what the request sends as PickingPolicy. The
        /// Value is kept for display and for preselection.
        /// </summary>
        void AddShippingPolicy(PickingPolicyModel obj)
        {
            try
            {
                txtShippingPolicy.Text = obj.Value;
                SelectedShippingPolicy = obj;
                shipphingPolicyText = obj.Value;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The id is read straight from _salesChannelId when saving, so that field matters more
        /// than the stored model.
        /// </summary>
        void AddSalesChannel(UserSearchModel obj)
        {
            try
            {
                _salesChannelId = obj.Id;
                txtSalesChannel.Text = obj.Name;
                SelectedSalesChannel = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The request sends SelectedSalesPerson.Id, and _salesId preselects the picker next time.
        /// </summary>
        void AddSalesPerson(UserSearchModel obj)
        {
            try
            {
                _salesId = obj.Id;
                txtSalesPerson.Text = obj.Name;
                SelectedSalesPerson = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// A new branch clears the warehouse, because warehouses depend on the branch. Until
        /// another warehouse is picked, SelectedWareHouse is null, and the empty warehouse text
        /// stops Next from leaving the second step.
        /// </summary>
        async void AddBranch(BaseTitleModel obj)
        {
            try
            {
                _branchId = obj.Id;
                txtBranch.Text = obj.Title;
                SelectedBranch = obj;
                //OnChange Branch
                _warehouseId = 0;
                txtWareHouse.Text = string.Empty;
                SelectedWareHouse = null;
                _createQuotationViewModel.SelectBranchId = obj.Id;
                // Branch-dependent lists are reloaded for the new branch before a warehouse can be
                // chosen from them.
                await _createQuotationViewModel.LoadOnChangeBranchApiAsync();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Recorded in all three places. Its text being non-empty is what lets Next pass the branch
        /// check.
        /// </summary>
        void AddWareHouse(BaseTitleModel obj)
        {
            try
            {
                _warehouseId = obj.Id;
                txtWareHouse.Text = obj.Title;
                SelectedWareHouse = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The fiscal position id is saved through SelectedFiscalPosition.Id and preselected next
        /// time through _fiscalPositionId.
        /// </summary>
        void AddFiscalPosition(BaseTitleModel obj)
        {
            try
            {
                _fiscalPositionId = obj.Id;
                txtFiscalPosition.Text = obj.Title;
                SelectedFiscalPosition = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the selection with the saved tags and draws one chip per tag. Each chip has a
        /// white label, a fill and 1-unit stroke in the tag's colour, and the tag id as its view
        /// Tag.
        /// </summary>
        void SetTagView()
        {
            try
            {
                // Chips come from Item.Tags, but this check tests Item.TagIds.
                if (Item.TagIds != null)
                {
                    lstSelectedTags.Clear();
                    lstSelectedTags.AddRange(Item.Tags);
                    othertagFlexLayout.RemoveAllViews();
                    otherflexEmptyView.Visibility = lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;
                    foreach (var item in lstSelectedTags)
                    {
                        RelativeLayout layoutChip = new RelativeLayout(this);
                        RelativeLayout.LayoutParams relativeLayout = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        layoutChip.LayoutParameters = relativeLayout;
                        layoutChip.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));
                        Chip chip = new Chip(this);
                        RelativeLayout.LayoutParams relativeParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        chip.LayoutParameters = relativeParams;
                        chip.ChipText = item.Name;
                        chip.TextColor = (int)Color.White;
                        chip.BackgroundColor = (int)Color.ParseColor(item.Color);
                        chip.StrokeSize = 1;
                        chip.StrokeColor = (int)Color.ParseColor(item.Color);
                        chip.Tag = item.Id;
                        layoutChip.AddView(chip);
                        othertagFlexLayout.AddView(layoutChip);
                    }
                    // Matches the end of the tag-result branch in OnActivityResult.
                    txtCustomer.Focusable = true;
                }
                else
                {
                    otherflexEmptyView.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// A null or empty customer list does nothing. A customer matching the id from the intent
        /// is applied through AddCustomer, which also sets the addresses, price list and payment
        /// terms.
        /// </summary>
        void SetDefaultCustomerData()
        {
            try
            {
                if (_createQuotationViewModel.QuotationCustomertems != null && _createQuotationViewModel.QuotationCustomertems.Count > 0)
                {
                    // The filter is reset with an empty string before looking up the customer by
                    // the id passed in.
                    _createQuotationViewModel.QuotationCustomerFilterData("");
                    var customerItem = _createQuotationViewModel.QuotationCustomertems.FirstOrDefault(x => x.Id == _customerIDFromContact);
                    if (customerItem != null)
                    {
                        AddCustomer(customerItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This listener writes the picked order date straight into the given text view.
        /// </summary>
        public class QuotationDate : Java.Lang.Object, DatePickerDialog.IOnDateSetListener
        {
            /// <summary>
            /// The text view is held by reference, so the picked date appears in the activity's own
            /// order date field. Java.Lang.Object is the base Android needs for a C# class to
            /// implement this Java listener.
            /// </summary>
            TextView txtorderdate;
            public QuotationDate(TextView txtorderdate)
            {
                this.txtorderdate = txtorderdate;
            }
            /// <summary>
            /// Called by the order date dialog with the picked date. An invalid date would throw in
            /// the DateTime constructor and be logged, leaving the text unchanged.
            /// </summary>
            public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
            {
                try
                {
                    // DatePicker months are 0-based. Only the text view is updated;
                    // CreateUpdateQuotation later reads the order date back from that text.
                    var _date = new DateTime(year, month + 1, dayOfMonth);
                    txtorderdate.Text = _date.ToString(Utils.DateFormat);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }
    }
}
