/*
 * Runs a single form for creating, editing or deleting a contact, which may be a person or a
 * company, through CreateContactViewModel. OnCreate binds the views and picks the person or
 * company layout. In edit mode it also fills every field, the id trackers and the Selected* models
 * from the loaded Item. Each picker row opens either a child activity or a dialog fragment tagged
 * "dialog". Activity results come back through OnActivityResult by request code, and dialog picks
 * arrive through events that call an Add* method. CreateUpdateContact later reads those same
 * fields to build the save request, and click handlers are attached only between OnResume and
 * OnPause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Android.Util;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using GarteVel.Helpers;
using Com.Google.Android.Flexbox;
using GarteVel.Droid.Fragments;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Activity.Contacts;
using Android.Support.V4.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using GarteVel.Droid.Fragments.Contacts;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using MaterialChipView;

namespace GarteVel.Droid
{
    /// <summary>
    /// Activity for creating, editing and deleting a contact or company. The "IsComapny" extra
    /// picks the company layout, and the "EditContact" and "ContactId" extras make it load an
    /// existing contact through the view model. Successful saves and deletes close the screen.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CreateContactActivity : BaseActivity
    {
        #region Fields
        /// <summary>
        /// A new contact starts out ticked as a customer and unticked as a vendor. In edit mode
        /// both flags are overwritten from the loaded contact.
        /// </summary>
        private bool _isACustomer = true;
        /// <summary>
        /// Placeholder view, visible only when no tag chips are drawn in tagFlexLayout.
        /// </summary>
        private View flexEmptyView;
        /// <summary>
        /// Holds one padded RelativeLayout per tag, each wrapping a Chip. Both chip-drawing paths
        /// empty it before refilling it.
        /// </summary>
        private FlexboxLayout tagFlexLayout;
        /// <summary>
        /// Tick images that mirror _isACustomer and _isAVendor. Each toggle handler changes the
        /// flag and its image together.
        /// </summary>
        private ImageView imgIsaCustomer, imgIsaVendor;
        /// <summary>
        /// Tappable rows that toggle the customer and vendor flags.
        /// </summary>
        private LinearLayout lnrIsaCustomer, lnrIsaVendor;
        /// <summary>
        /// CreateUpdateContact reads these inputs directly at save time. Companies use
        /// edtCompanyContactName and people use edtContactName, so only one of the two name inputs
        /// ever reaches the request.
        /// </summary>
        private EditText edtContactName, edtJobPosition, edtPhone, edtEmail, edtWebsite, edtCompanyContactName, edtGstNumber, edtNotes, edtMobile;
        /// <summary>
        /// Each *Value TextView shows the picked title, and its caption TextView is made Visible or
        /// Invisible depending on whether that value is empty.
        /// </summary>
        private TextView txtAddress, txtCompany, txtCompanyValue, txtSalesPerson, txtSalesPersonValue, txtSalesPricelist, txtSalesPricelistValue, txtCustomerPaymentTerms, txtCustomerPaymentTermsValue,
            txtVendorPaymentTerms, txtVendorPaymentTermsValue, txtFiscalPositionInvoicing, txtFiscalPositionInvoicingValue, txtAddAddress, txtBranch, txtBranchValue;
        /// <summary>
        /// Tappable picker rows. Each one opens an activity or dialog whose result flows back into
        /// a matching Add* method.
        /// </summary>
        private RelativeLayout rltGstinLayout, rltCompanyLayout, rltSalesPerson, rltSalesPricelist, rltCustomerPaymentterms, rltFiscalPositionInvoicing, rltVendorPaymentTerms, rtlAddressLayout, rltBranch;
        /// <summary>
        /// Hidden in OnCreate and shown only when the EditContact extra is true.
        /// </summary>
        private Button btnDeleteContact;

        /// <summary>
        /// Tags currently shown as chips. In edit mode this field is replaced by the view model's
        /// FilterTagItems list itself. A later tag result clears and refills that same list, so the
        /// view model's list changes too.
        /// </summary>
        private List<Models.ContactTagModel> _lstSelectedTags = new List<Models.ContactTagModel>();
        /// <summary>
        /// Request codes for StartActivityForResult. Each of the four codes must stay distinct, or
        /// OnActivityResult would send one screen's result to the wrong branch.
        /// </summary>
        private const int TagListCode = 2;
        /// <summary>
        /// Request code for the address editor. Its result replaces _address wholesale.
        /// </summary>
        private const int AddAddressCode = 3;

        /// <summary>
        /// The Selected* models start as empty instances rather than null. CreateUpdateContact
        /// reads their Id without a null check, so an untouched picker sends whatever Id a new
        /// model holds.
        /// </summary>
        private UserSearchModel SelectedCompany = new UserSearchModel();
        private UserSearchModel SelectedSalesPerason = new UserSearchModel();
        private SalePricelistModel SelectedSalesPricelist = new SalePricelistModel();
        private PaymentTermsModel SelectedCustromerPayment = new PaymentTermsModel();
        private PaymentTermsModel SelectedVendorPayment = new PaymentTermsModel();
        private FiscalPositionModel SelectedFiscalPosition = new FiscalPositionModel();
        private BaseTitleModel SelectedBranch = new BaseTitleModel();
        /// <summary>
        /// These two codes live in the same request-code space as TagListCode and AddAddressCode
        /// and must not equal them.
        /// </summary>
        private int salesPersonRequestCode = 1006;
        /// <summary>
        /// Request code for the company picker. Its result is handed to AddComapny.
        /// </summary>
        private int companyRequestCode = 1007;

        /// <summary>
        /// Starts from the IsComapny extra and is overwritten from Item.IsCompany once a contact
        /// loads. CreateUpdateContact reads it to choose the name field and the IsCompany flag.
        /// </summary>
        private bool _isCompany;
        /// <summary>
        /// Defaults to false, so a new contact starts unticked as a vendor, matching the nocheck
        /// image the layout starts with.
        /// </summary>
        private bool _isAVendor;

        /// <summary>
        /// Created in OnCreate. Every load, tag fetch, company-default fetch, save and delete in
        /// this screen goes through this one instance.
        /// </summary>
        public CreateContactViewModel _createContactViewModel;
        public AddressViewModel _addressViewModel;
        /// <summary>
        /// Stays null until a contact loads, the address editor returns, or a picked company has an
        /// address. While it is null, CreateUpdateContact leaves the request's address fields
        /// untouched.
        /// </summary>
        private AddressModel _address;
        /// <summary>
        /// Kept as a field because both chip-drawing paths set its Focusable flag after redrawing
        /// tags.
        /// </summary>
        private TextInputLayout inputContactName;

        /// <summary>
        /// The ids of the current picks, passed to each picker so it can mark the current choice.
        /// _salesId and _salesPersonId are always assigned together. Only _salesPersonId goes into
        /// the save request.
        /// </summary>
        private int _companyNameId, _salesId, _salesPriceListId, _customerPaymentId, _vendorPaymentId, _fiscalPositionId, _salesPersonId,_branchId;
        /// <summary>
        /// Shared scratch fields, reassigned at the start of every dialog-opening click. They
        /// matter only within that one handler.
        /// </summary>
        private FragmentTransaction fragmentTransaction;
        private Fragment fragmentPrev;

        /// <summary>
        /// Null until an existing contact is loaded. A null Item is how the save step and the
        /// default-salesperson check tell create mode from edit mode.
        /// </summary>
        private ContactModel Item
        {
            // Reads the view model on every access, so Item reflects whichever FilterData call ran
            // last.
            get
            {
                return _createContactViewModel.Item;
            }
        }
        #endregion

        #region  Overrides
        /// <summary>
        /// async void, because lifecycle overrides cannot return a Task. Click handlers are
        /// attached in OnResume, which can run while the awaits here are still pending. The form
        /// may be tapped before the edit data has been applied.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                // The base call must come before SetContentView and any FindViewById.
                base.OnCreate(savedInstanceState);
                // Inflates the layout that every FindViewById below depends on. An id missing from
                // it gives null, and the first use of that view throws into the catch, leaving the
                // screen half set up.
                SetContentView(Resource.Layout.SettingsActivity);
                Android.Support.V7.Widget.Toolbar toolBar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolBar);
                TextView txtTitleToolbar = FindViewById<TextView>(Resource.Id.txtTitle);
                // Sets a provisional toolbar title. The person, company or edit title replaces it
                // further down.
                SetUpActionBar(toolBar, txtTitleToolbar, Resources.GetString(Resource.String.createContactTitle));
                txtTitleToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                RelativeLayout rltMainLayout = FindViewById<RelativeLayout>(Resource.Id.rltMainLayout);
                // Hands the root layout to the base activity helper before the views inside it are
                // configured.
                SetToolRelative(rltMainLayout);

                // Each view is looked up once here and kept in a field or local. Later handlers
                // use those references instead of searching again.
                edtCompanyContactName = FindViewById<EditText>(Resource.Id.edtCompanyContactName);
                edtContactName = FindViewById<EditText>(Resource.Id.edtContactName);
                edtJobPosition = FindViewById<EditText>(Resource.Id.edtJobPosition);
                edtPhone = FindViewById<EditText>(Resource.Id.edtPhone);
                edtEmail = FindViewById<EditText>(Resource.Id.edtEmail);
                edtWebsite = FindViewById<EditText>(Resource.Id.edtWebsite);
                edtGstNumber = FindViewById<EditText>(Resource.Id.edtGstNumber);
                edtNotes = FindViewById<EditText>(Resource.Id.edtNotes);
                edtMobile = FindViewById<EditText>(Resource.Id.edtMobile); 
                txtCompany = FindViewById<TextView>(Resource.Id.txtCompany);
                txtCompanyValue = FindViewById<TextView>(Resource.Id.txtCompanyValue);
                TextView txtNotes = FindViewById<TextView>(Resource.Id.txtNotes);
                rltGstinLayout = FindViewById<RelativeLayout>(Resource.Id.rltGstinLayout);
                rltCompanyLayout = FindViewById<RelativeLayout>(Resource.Id.rltCompanyLayout);
                tagFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.tagFlexLayout);
                flexEmptyView = FindViewById<View>(Resource.Id.flexEmptyView);
                // Wrap lets the tag chips flow onto several rows instead of overflowing a single
                // line.
                tagFlexLayout.FlexWrap = FlexWrap.Wrap;
                // FlexStart keeps chips top-aligned within each row, and SpaceAround spreads the
                // rows evenly when the container is taller than its content.
                tagFlexLayout.AlignItems = AlignItems.FlexStart;
                tagFlexLayout.AlignContent = AlignContent.SpaceAround;
                // Draws the flexbox divider only between neighbouring chips, never before the
                // first or after the last.
                tagFlexLayout.SetShowDivider(FlexboxLayout.ShowDividerMiddle);
                LinearLayout lnrContactLayout = FindViewById<LinearLayout>(Resource.Id.lnrContactLayout);
                LinearLayout lnrAddressLayout = FindViewById<LinearLayout>(Resource.Id.lnrAddressLayout);
                LinearLayout lnrBranchLayout = FindViewById<LinearLayout>(Resource.Id.lnrBranchLayout);
                rtlAddressLayout = FindViewById<RelativeLayout>(Resource.Id.rtlAddressLayout);
                LinearLayout lnrCompanyName = FindViewById<LinearLayout>(Resource.Id.lnrCompanyName);

                ImageView imgAddress = FindViewById<ImageView>(Resource.Id.imgAddress);
                // Tints the address icon with the same Utils.TopNavBackgroundColor used for the
                // customer and vendor ticks and the add-address link.
                imgAddress.SetColorFilter(Utils.TopNavBackgroundColor);

                txtAddress = FindViewById<TextView>(Resource.Id.txtAddress);
                txtAddress.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                TextView txtContactTitle = FindViewById<TextView>(Resource.Id.txtContactTitle);
                TextView txtAddressTitle = FindViewById<TextView>(Resource.Id.txtAddressTitle);
                TextView txtBankTitle = FindViewById<TextView>(Resource.Id.txtBankTitle);
                lnrIsaCustomer = FindViewById<LinearLayout>(Resource.Id.lnrIsaCustomer);
                TextView txtIsaCustomer = FindViewById<TextView>(Resource.Id.txtIsaCustomer);
                imgIsaCustomer = FindViewById<ImageView>(Resource.Id.imgIsaCustomer);
                rltSalesPerson = FindViewById<RelativeLayout>(Resource.Id.rltSalesPerson);
                txtSalesPerson = FindViewById<TextView>(Resource.Id.txtSalesPerson);
                txtSalesPersonValue = FindViewById<TextView>(Resource.Id.txtSalesPersonValue);
                txtSalesPricelist = FindViewById<TextView>(Resource.Id.txtSalesPricelist);
                rltSalesPricelist = FindViewById<RelativeLayout>(Resource.Id.rltSalesPricelist);
                txtSalesPricelistValue = FindViewById<TextView>(Resource.Id.txtSalesPricelistValue);
                TextView txtSalesTitle = FindViewById<TextView>(Resource.Id.txtSalesTitle);
                lnrIsaVendor = FindViewById<LinearLayout>(Resource.Id.lnrIsaVendor);
                TextView txtIsaVendor = FindViewById<TextView>(Resource.Id.txtIsaVendor);
                imgIsaVendor = FindViewById<ImageView>(Resource.Id.imgIsaVendor);
                imgIsaCustomer.SetColorFilter(Utils.TopNavBackgroundColor);
                imgIsaVendor.SetColorFilter(Utils.TopNavBackgroundColor);
                TextView txtInvoicing = FindViewById<TextView>(Resource.Id.txtInvoicing);
                TextView txtSalesInvoicing = FindViewById<TextView>(Resource.Id.txtSalesInvoicing);
                TextView txtBranchTitle = FindViewById<TextView>(Resource.Id.txtBranchTitle);
                rltBranch = FindViewById<RelativeLayout>(Resource.Id.rltBranch);
                txtBranch = FindViewById<TextView>(Resource.Id.txtBranch);
                txtBranchValue = FindViewById<TextView>(Resource.Id.txtBranchValue);
                txtCustomerPaymentTerms = FindViewById<TextView>(Resource.Id.txtCustomerPaymentTerms);
                rltCustomerPaymentterms = FindViewById<RelativeLayout>(Resource.Id.rltCustomerPaymentterms);
                txtCustomerPaymentTermsValue = FindViewById<TextView>(Resource.Id.txtCustomerPaymentTermsValue);
                TextView txtPurchasesInvoicing = FindViewById<TextView>(Resource.Id.txtPurchasesInvoicing);
                txtVendorPaymentTerms = FindViewById<TextView>(Resource.Id.txtVendorPaymentTerms);
                rltVendorPaymentTerms = FindViewById<RelativeLayout>(Resource.Id.rltVendorPaymentTerms);
                txtVendorPaymentTermsValue = FindViewById<TextView>(Resource.Id.txtVendorPaymentTermsValue);
                TextView txtFiscalInvoicing = FindViewById<TextView>(Resource.Id.txtFiscalInvoicing);
                txtFiscalPositionInvoicing = FindViewById<TextView>(Resource.Id.txtFiscalPositionInvoicing);
                rltFiscalPositionInvoicing = FindViewById<RelativeLayout>(Resource.Id.rltFiscalPositionInvoicing);
                txtFiscalPositionInvoicingValue = FindViewById<TextView>(Resource.Id.txtFiscalPositionInvoicingValue);
                TextInputLayout inputCompanyName = FindViewById<TextInputLayout>(Resource.Id.inputCompanyName);
                inputContactName = FindViewById<TextInputLayout>(Resource.Id.inputContactName);
                TextInputLayout inputLayoutJobPosition = FindViewById<TextInputLayout>(Resource.Id.inputLayoutJobPosition);
                btnDeleteContact = FindViewById<Button>(Resource.Id.btnDeleteContact);
                // Hidden first, so a new contact never offers Delete. The edit branch turns it
                // back on.
                btnDeleteContact.Visibility = ViewStates.Gone;
                btnDeleteContact.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                // Captions get Roboto Regular and picked values Roboto Medium, so a value stands
                // out from its label. Most section headers get Roboto Bold.
                txtNotes.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtCompany.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtCompanyValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtContactTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtAddressTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtBankTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                txtIsaCustomer.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtSalesPerson.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtSalesPersonValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtSalesPricelist.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtSalesPricelistValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtSalesTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                txtIsaVendor.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtInvoicing.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtBranchTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                txtSalesInvoicing.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                txtBranch.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtBranchValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtCustomerPaymentTerms.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtCustomerPaymentTermsValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtPurchasesInvoicing.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                txtVendorPaymentTerms.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtVendorPaymentTermsValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtFiscalInvoicing.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                txtFiscalPositionInvoicing.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtFiscalPositionInvoicingValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                TextView txtAddressHeader = FindViewById<TextView>(Resource.Id.txtAddressHeader);
                txtAddressHeader.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                TextView txtAddBankAccount = FindViewById<TextView>(Resource.Id.txtAddBankAccount);
                txtAddBankAccount.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtAddAddress = FindViewById<TextView>(Resource.Id.txtAddAddress);
                // The link starts with the "fill it" text. It switches to the edit text once a
                // non-empty formatted address is shown.
                txtAddAddress.Text = Resources.GetString(Resource.String.fillittext);
                txtAddAddress.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtAddAddress.SetTextColor(Utils.TopNavBackgroundColor);

                // Every typed input uses Roboto Medium, matching the picked-value texts.
                edtCompanyContactName.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtContactName.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtJobPosition.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtPhone.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtEmail.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtWebsite.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtGstNumber.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtNotes.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtMobile.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                // Sections that are always shown, whatever the contact type. The branches below
                // only toggle the type-specific ones.
                txtAddressTitle.Visibility = ViewStates.Visible;
                // These four are set Visible before the type switch. The person branch then hides
                // txtInvoicing again, so for people it ends up Gone.
                lnrContactLayout.Visibility = ViewStates.Visible;
                txtInvoicing.Visibility = ViewStates.Visible;
                lnrAddressLayout.Visibility = ViewStates.Visible;

                // The extra key is spelled "IsComapny" and must match the sender's spelling
                // exactly. With a missing extra the screen defaults to the person layout.
                _isCompany = Intent.GetBooleanExtra("IsComapny", false);

                // Companies get the invoicing, payment-term and fiscal sections plus their own
                // name field. People get the company link and job position instead. The edit
                // branch repeats this switch from Item.IsCompany, because the stored type
                // overrides the extra.
                if (_isCompany)
                {
                    // Company layout: the customer-terms, vendor-terms and fiscal rows show, the
                    // linked-company row and job position hide, and the company-name input
                    // replaces the person-name input.
                    txtInvoicing.Visibility = ViewStates.Visible;
                    txtSalesInvoicing.Visibility = ViewStates.Visible;
                    rltCustomerPaymentterms.Visibility = ViewStates.Visible;
                    txtPurchasesInvoicing.Visibility = ViewStates.Visible;
                    rltVendorPaymentTerms.Visibility = ViewStates.Visible;
                    txtFiscalInvoicing.Visibility = ViewStates.Visible;
                    rltFiscalPositionInvoicing.Visibility = ViewStates.Visible;
                    lnrCompanyName.Visibility = ViewStates.Gone;
                    inputContactName.Visibility = ViewStates.Gone;
                    inputCompanyName.Visibility = ViewStates.Visible;
                    edtCompanyContactName.Visibility = ViewStates.Visible;
                    inputContactName.Visibility = ViewStates.Gone;
                    edtJobPosition.Visibility = ViewStates.Gone;
                    inputLayoutJobPosition.Visibility = ViewStates.Gone;
                    // Companies get the updateCompanyBtnText title even in create mode. Edit mode
                    // later replaces it with editContact.
                    txtTitleToolbar.Text = Resources.GetString(Resource.String.updateCompanyBtnText);
                }
                else
                {
                    // Person layout: every invoicing header and row is Gone, and the company link,
                    // person-name input and job position are shown.
                    txtInvoicing.Visibility = ViewStates.Gone;
                    txtSalesInvoicing.Visibility = ViewStates.Gone;
                    rltCustomerPaymentterms.Visibility = ViewStates.Gone;
                    txtPurchasesInvoicing.Visibility = ViewStates.Gone;
                    rltVendorPaymentTerms.Visibility = ViewStates.Gone;
                    txtFiscalInvoicing.Visibility = ViewStates.Gone;
                    rltFiscalPositionInvoicing.Visibility = ViewStates.Gone;
                    lnrCompanyName.Visibility = ViewStates.Visible;
                    inputContactName.Visibility = ViewStates.Visible;
                    edtCompanyContactName.Visibility = ViewStates.Gone;
                    inputContactName.Visibility = ViewStates.Visible;
                    edtJobPosition.Visibility = ViewStates.Visible;
                    inputLayoutJobPosition.Visibility = ViewStates.Visible;
                    txtTitleToolbar.Text = Resources.GetString(Resource.String.createContactToolbarTitle);
                }

              
                // The branch section is shown only when the app configuration enables branches.
                // The branch id list is loaded below under the same condition.
                if (Configuration.IsBranchShow)
                {
                    // The branch header and its picker row are shown together, so a visible header
                    // always has a row to tap.
                    txtBranchTitle.Visibility = ViewStates.Visible;
                    lnrBranchLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtBranchTitle.Visibility = ViewStates.Gone;
                    lnrBranchLayout.Visibility = ViewStates.Gone;
                }

                // True means load and edit an existing contact. A missing extra gives false, and
                // the screen opens in create mode.
                bool Editcontact = Intent.GetBooleanExtra("EditContact", false);

                _addressViewModel = new AddressViewModel();
                // A fresh view model per activity instance, so nothing left over from an earlier
                // screen is reused.
                _createContactViewModel = new CreateContactViewModel();
                // First filter before RefId is set. In edit mode it runs again once RefId holds
                // the contact id, so Item comes from the second call.
                _createContactViewModel.FilterData(); 
                // When branches are disabled, the branch list is never requested and the branch
                // row stays Gone.
                if (Configuration.IsBranchShow)
                {
                    // Awaited before the edit block so that branch data exists before the
                    // contact's branch is applied.
                    await _createContactViewModel.LoadOnChangeBranchIDsListApiAsync();
                }

                // Edit mode. Item is read only after RefId is set and FilterData runs again.
                if (Editcontact)
                {
                    // A missing "ContactId" gives 0. With that id, Item may stay null and the form
                    // stays blank, though the delete button is still shown.
                    int Id = Intent.GetIntExtra("ContactId", 0);
                    // RefId must be set before the second FilterData, because that call is what
                    // makes Item refer to this contact.
                    _createContactViewModel.RefId = Id;
                    _createContactViewModel.FilterData();
                    // Shown as soon as edit mode is requested, before it is known whether Item
                    // loaded.
                    btnDeleteContact.Visibility = ViewStates.Visible;

                    if (Item != null)
                    {
                        // Overrides both the company and person titles set earlier.
                        txtTitleToolbar.Text = Resources.GetString(Resource.String.editContact);
                        // Both name inputs get the stored name, so whichever layout ends up
                        // visible shows it.
                        edtCompanyContactName.Text = Item.Name;
                        edtContactName.Text = Item.Name;
                        // Copies the stored link into SelectedCompany, so saving a person without
                        // touching the company picker sends the same CompanyId back.
                        SelectedCompany.Id = Item.CompanyId;
                        SelectedCompany.Name = Item.CompanyName;
                        txtCompanyValue.Text = Item.CompanyName;
                        // Field labels become Invisible rather than Gone when empty. The row keeps
                        // its height, so layouts don't jump when a value is picked later.
                        txtCompany.Visibility = !string.IsNullOrEmpty(txtCompanyValue.Text) ? ViewStates.Visible : ViewStates.Invisible;
                        // Passed to the company picker so it can mark the current company.
                        _companyNameId = Item.CompanyId;
                        // The free-text fields are copied straight from Item. CreateUpdateContact
                        // reads them back from these inputs.
                        edtPhone.Text = Item.Phone;
                        edtEmail.Text = Item.Email;
                        edtWebsite.Text = Item.Website;
                        edtMobile.Text = Item.Mobile;
                        // From here _isCompany follows the stored contact, not the launch extra.
                        // This decides which name field CreateUpdateContact reads.
                        _isCompany = Item.IsCompany;
                        // Vat loads into the GST input, and CreateUpdateContact sends that input
                        // as GSTIN.
                        edtGstNumber.Text = Item.Vat;
                        edtNotes.Text = Item.Comment;

                        // Stored flags replace the defaults, so a loaded non-customer appears
                        // unticked.
                        _isACustomer = Item.IsCustomer;
                        imgIsaCustomer.SetImageResource(_isACustomer ? Resource.Drawable.check : Resource.Drawable.nocheck);

                        _isAVendor = Item.IsVendor;
                        imgIsaVendor.SetImageResource(_isAVendor ? Resource.Drawable.check : Resource.Drawable.nocheck);

                        // Each picked value is copied as display text only. The matching ids are
                        // set into the Selected* models and trackers below.
                        txtSalesPricelistValue.Text = Item.PricelistName;
                        txtSalesPricelist.Visibility = !string.IsNullOrEmpty(txtSalesPricelistValue.Text) ? ViewStates.Visible : ViewStates.Invisible;

                        txtSalesPersonValue.Text = Item.SalesPersonName;
                        txtSalesPerson.Visibility = !string.IsNullOrEmpty(txtSalesPersonValue.Text) ? ViewStates.Visible : ViewStates.Invisible;

                        txtBranchValue.Text = Item.BranchName;
                        txtBranch.Visibility = !string.IsNullOrEmpty(txtBranchValue.Text) ? ViewStates.Visible : ViewStates.Invisible;

                        txtCustomerPaymentTermsValue.Text = Item.CustomerPaymentTermsName;
                        txtCustomerPaymentTerms.Visibility = !string.IsNullOrEmpty(txtCustomerPaymentTermsValue.Text) ? ViewStates.Visible : ViewStates.Invisible;

                        txtVendorPaymentTermsValue.Text = Item.PurchasePaymentTermsName;
                        txtVendorPaymentTerms.Visibility = !string.IsNullOrEmpty(txtVendorPaymentTermsValue.Text) ? ViewStates.Visible : ViewStates.Invisible;

                        txtFiscalPositionInvoicingValue.Text = Item.FiscalPositionName;
                        txtFiscalPositionInvoicing.Visibility = !string.IsNullOrEmpty(txtFiscalPositionInvoicingValue.Text) ? ViewStates.Visible : ViewStates.Invisible;

                        // Seeds the Selected* ids from the stored contact, so CreateUpdateContact
                        // resends them when their pickers are left untouched.
                        SelectedSalesPricelist.Id = Item.PricelistID;
                        SelectedVendorPayment.Id = Item.PurchasePaymentTermsId;
                        SelectedCustromerPayment.Id = Item.CustomerPaymentTermsId;
                        SelectedFiscalPosition.Id = Item.FiscalPositionId;
                        SelectedBranch.Id = Item.BranchId;

                        // The sales person id seeds both trackers. Leaving _salesPersonId nonzero
                        // here also stops SetDefaultSalesPersopnData from overwriting it.
                        _salesPersonId = Item.SalesPersonID;
                        _salesId = Item.SalesPersonID;
                        // Trackers passed to the pickers. They are kept apart from the Selected*
                        // models, which CreateUpdateContact reads instead.
                        _salesPriceListId = Item.PricelistID;
                        _branchId = Item.BranchId;
                        // The view model holds its own copy of the branch id. AddBranch must keep
                        // the two in step.
                        _createContactViewModel.SelectBranchId = _branchId;
                        // Both payment ids are kept because the shared payment dialog receives the
                        // two of them on every open.
                        _customerPaymentId = Item.CustomerPaymentTermsId;
                        _vendorPaymentId = Item.PurchasePaymentTermsId;
                        _fiscalPositionId = Item.FiscalPositionId;

                        // Redoes the layout switch from the stored type, since a contact opened
                        // with the wrong extra must still show the right fields.
                        if (Item.IsCompany)
                        {
                            txtInvoicing.Visibility = ViewStates.Visible;
                            txtSalesInvoicing.Visibility = ViewStates.Visible;
                            rltCustomerPaymentterms.Visibility = ViewStates.Visible;
                            txtPurchasesInvoicing.Visibility = ViewStates.Visible;
                            rltVendorPaymentTerms.Visibility = ViewStates.Visible;
                            txtFiscalInvoicing.Visibility = ViewStates.Visible;
                            rltFiscalPositionInvoicing.Visibility = ViewStates.Visible;
                            lnrCompanyName.Visibility = ViewStates.Gone;
                            inputContactName.Visibility = ViewStates.Gone;
                            inputCompanyName.Visibility = ViewStates.Visible;
                            edtCompanyContactName.Visibility = ViewStates.Visible;
                            inputContactName.Visibility = ViewStates.Gone;
                            edtJobPosition.Visibility = ViewStates.Gone;
                            inputLayoutJobPosition.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            // For people, the label TextViews are hidden as well. The earlier
                            // "Invisible when empty" rule would otherwise leave them taking up
                            // space.
                            txtInvoicing.Visibility = ViewStates.Gone;
                            txtSalesInvoicing.Visibility = ViewStates.Gone;
                            txtCustomerPaymentTerms.Visibility = ViewStates.Gone;
                            rltCustomerPaymentterms.Visibility = ViewStates.Gone;
                            txtPurchasesInvoicing.Visibility = ViewStates.Gone;
                            txtVendorPaymentTerms.Visibility = ViewStates.Gone;
                            rltVendorPaymentTerms.Visibility = ViewStates.Gone;
                            txtFiscalInvoicing.Visibility = ViewStates.Gone;
                            txtFiscalPositionInvoicing.Visibility = ViewStates.Gone;
                            rltFiscalPositionInvoicing.Visibility = ViewStates.Gone;
                            lnrCompanyName.Visibility = ViewStates.Visible;
                            inputContactName.Visibility = ViewStates.Visible;
                            edtCompanyContactName.Visibility = ViewStates.Gone;
                            inputContactName.Visibility = ViewStates.Visible;
                            edtJobPosition.Visibility = ViewStates.Visible;
                            inputLayoutJobPosition.Visibility = ViewStates.Visible;
                            // The job position is loaded only for people, because the company
                            // layout hides that input.
                            edtJobPosition.Text = Item.JobPosition;
                        }

                        // Uses the tags already filtered for this contact. If no tags are cached,
                        // they are fetched once and re-read.
                        _lstSelectedTags = _createContactViewModel.FilterTagItems;

                        // An empty TagItems cache triggers one tag fetch. FilterTagItems is then
                        // read again, since the earlier reference came from before the fetch.
                        if (_createContactViewModel.TagItems.Count == 0)
                        {
                            await _createContactViewModel.LoadTagAPIAsync();
                            _lstSelectedTags = _createContactViewModel.FilterTagItems;
                        }

                        // Called only here, inside the Item != null branch, which SetTagView needs
                        // because it reads Item.CategoryIds.
                        SetTagView();

                        // The address is rebuilt from the contact's flat fields so the address
                        // editor and the save request can use one model.
                        _address = new AddressModel()
                        {
                            Street = Item.Street,
                            Street2 = Item.Street2,
                            City = Item.City,
                            State = Item.StateName,
                            StateId = Item.StateId,
                            Country = Item.CountryName,
                            CountryId = Item.CountryId,
                            Zipcode = Item.Zip

                        };
                        // GetLocation turns the rebuilt model into the single display string. When
                        // it is empty, the link keeps its "fill it" text.
                        txtAddress.Text = _createContactViewModel.GetLocation(_address);
                        if (!string.IsNullOrEmpty(txtAddress.Text))
                        {
                            // A non-empty formatted address switches the link text from "fill it"
                            // to "edit".
                            txtAddAddress.Text = Resources.GetString(Resource.String.editText);
                        }
                    }
                }
                else
                {
                    // Create mode only. Edit mode relies on the stored sales person instead.
                    SetDefaultSalesPersopnData();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from an awaited load, is only logged. The form
                // stays in whatever state it had reached.
                ex.LogException();
            }
        }

        /// <summary>
        /// Create mode only. Presets the signed-in user as sales person when no contact is loaded
        /// and none has been picked.
        /// </summary>
        private void SetDefaultSalesPersopnData()
        {
            try
            {
                // Skips the default when a contact is loaded or a sales person is already set, so
                // it never overwrites a real choice.
                if (Item == null && _salesPersonId == 0)
                {
                    // The signed-in user's name and id become the displayed and saved sales
                    // person. Both trackers get the same id.
                    txtSalesPersonValue.Text = Settings.User.Name;
                    txtSalesPerson.Visibility = ViewStates.Visible;
                    _salesPersonId = Settings.UserId;
                    _salesId = _salesPersonId;
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflated outside the try, so the menu still exists even if the title styling below
            // throws.
            MenuInflater.Inflate(Resource.Menu.save_menu, menu);
            try
            {
                // Scans every inflated item. Only the save action gets the enlarged title, and any
                // others keep their resource titles.
                for (int i = 0; i < menu.Size(); i++)
                {
                    IMenuItem item = menu.GetItem(i);
                    if (item.ItemId == Resource.Id.action_save)
                    {
                        // Enlarges the Save title to 1.1 times its size across its whole length.
                        var s = new Android.Text.SpannableString(Resources.GetString(Resource.String.saveText));
                        int len = s.Length();
                        // ExclusiveExclusive covers the whole string, from index 0 to its length.
                        // Example: a 4-character title gets the span over indices 0 to 4.
                        s.SetSpan(new Android.Text.Style.RelativeSizeSpan(1.1f), 0, len, Android.Text.SpanTypes.ExclusiveExclusive);
                        item.SetTitle(s);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            // Returns the base result, so the menu is shown as the base activity decides.
            return base.OnCreateOptionsMenu(menu);
        }


#endregion

#region Action 

        /// <summary>
        /// Handlers are attached here and detached in OnPause in matching pairs. Adding one without
        /// its removal would fire it twice after each resume.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // Attached after base.OnResume. OnCreate's async part may still be running, so a
                // tap can reach a handler before edit data is applied.
                btnDeleteContact.Click += BtnDeleteContact_Click;
                rltCompanyLayout.Click += RltCompanyLayout_Click;
                rltGstinLayout.Click += RltGstinLayout_Click;
                lnrIsaCustomer.Click += LnrIsaCustomer_Click;
                lnrIsaVendor.Click += LnrIsaVendor_Click;
                rltSalesPerson.Click += RltSalesPerson_Click;
                rltSalesPricelist.Click += RltSalesPricelist_Click;
                rltCustomerPaymentterms.Click += RltCustomerPaymentterms_Click;
                rltVendorPaymentTerms.Click += RltVendorPaymentTerms_Click;
                rtlAddressLayout.Click += RtlAddressLayout_Click;
                rltBranch.Click += RltBranch_Click;
                rltFiscalPositionInvoicing.Click += RltFiscalPositionInvoicing_Click;               
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }                
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                // The removals mirror the additions one for one. A handler added in OnResume but
                // missing here would be attached again on each resume.
                btnDeleteContact.Click -= BtnDeleteContact_Click;
                rltCompanyLayout.Click -= RltCompanyLayout_Click;
                rltGstinLayout.Click -= RltGstinLayout_Click;
                lnrIsaCustomer.Click -= LnrIsaCustomer_Click;
                lnrIsaVendor.Click -= LnrIsaVendor_Click;
                rltSalesPerson.Click -= RltSalesPerson_Click;
                rltSalesPricelist.Click -= RltSalesPricelist_Click;
                rltCustomerPaymentterms.Click -= RltCustomerPaymentterms_Click;
                rltVendorPaymentTerms.Click -= RltVendorPaymentTerms_Click;
                rtlAddressLayout.Click -= RtlAddressLayout_Click;
                rltBranch.Click -= RltBranch_Click;
                rltFiscalPositionInvoicing.Click -= RltFiscalPositionInvoicing_Click;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// With no network the tap does nothing. On success the caller gets Result.Ok and the
        /// screen closes. If an error is thrown, the shared loading indicator is dismissed so it
        /// does not stay on screen.
        /// </summary>
        async void BtnDeleteContact_Click(object sender, EventArgs e)
        {
            try
            {
                // Offline taps return silently, with no message and no call to the view model.
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                // A false result keeps the screen open with its current data.
                bool value = await _createContactViewModel.DeleteContactAsync();
              
                if (value)
                {
                    var intent = new Intent();
                    // The result is set before Finish, so the caller receives Ok with an empty
                    // intent.
                    SetResult(Result.Ok, intent);
                    Finish();
                    // The exit animation follows Finish, so the closing transition matches the one
                    // used on entry.
                    Utils.ExitAnim(this);
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }        

        private void RtlAddressLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the address editor. Its result returns under AddAddressCode.
                var intent = new Intent(this, typeof(AddAddressActivity));
                // ClearTop is set on the launch intent, as with the other picker launches in this
                // screen.
                intent.AddFlags(ActivityFlags.ClearTop);
                // Tells the address editor whether an address already exists. When _address is
                // null, the JSON extra is "null".
                intent.PutExtra("IsEdit", _address != null);
                // The editor receives the current address as JSON, and the same key carries the
                // edited model back.
                intent.PutExtra("AddressModel", JsonConvert.SerializeObject(_address));
                StartActivityForResult(intent, AddAddressCode);
                // Plays the standard enter animation. The pickers use the bottom animation
                // instead.
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Each branch also requires Result.Ok, so a cancelled screen leaves the current value
        /// unchanged.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // Request codes are checked in order, and each branch also requires Ok. Any other
                // code or result falls through with no change.
                if (requestCode == TagListCode && resultCode == Result.Ok)
                {
                    // The tag list passes the full selection back. The chips are rebuilt from
                    // scratch instead of being merged.
                    var lstTags = data.GetStringExtra("tagList").Deserialize<List<ContactTagModel>>();

                    // A null deserialized list shows the placeholder and leaves the existing chips
                    // and selection as they were.
                    if (lstTags != null)
                    {
                        // Clear and AddRange refill the same list object instead of assigning a
                        // new one. A list shared with the view model therefore sees the new
                        // selection.
                        _lstSelectedTags.Clear();
                        _lstSelectedTags.AddRange(lstTags);
                        // Every old chip is removed before redrawing, so returned tags never
                        // duplicate existing chips.
                        tagFlexLayout.RemoveAllViews();
                        // The empty placeholder shows only when the returned list has no tags.
                        flexEmptyView.Visibility = _lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;
                        // Chips are drawn in list order, the same order CreateUpdateContact uses
                        // for CategoryIds.
                        foreach (var item in _lstSelectedTags)
                        {
                            // Each chip gets its own wrap-content wrapper with 5dp padding on all
                            // sides. That padding is what spaces the chips inside the flexbox.
                            RelativeLayout layout = new RelativeLayout(this);
                            var layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                            layout.LayoutParameters = layoutParams;
                            layout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                            // Fill and stroke both come from item.Color, and text is white.
                            // Color.ParseColor throws on a string it cannot parse, which stops the
                            // loop and leaves only the chips drawn so far.
                            var chip = new Chip(this)
                            {
                                LayoutParameters = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent,
                                RelativeLayout.LayoutParams.WrapContent),
                                ChipText = item.Name,
                                TextColor = Android.Graphics.Color.White.ToArgb(),
                                BackgroundColor = Android.Graphics.Color.ParseColor(item.Color),
                                StrokeSize = 1,
                                StrokeColor = Android.Graphics.Color.ParseColor(item.Color),
                                Tag = item.Id
                            };
                            // The chip's Tag holds the tag id, tying each drawn chip back to its
                            // model.
                            layout.AddView(chip);
                            tagFlexLayout.AddView(layout);
                        }
                        // Runs after every redraw, matching the same step in SetTagView.
                        inputContactName.Focusable = true;
                    }
                    else
                    {
                        flexEmptyView.Visibility = ViewStates.Visible;
                    }
                }
                else if (requestCode == AddAddressCode && resultCode == Result.Ok)
                {

                    // The address returned replaces the stored one. The link text follows whether
                    // its formatted location is empty.
                    _address = data.GetStringExtra("AddressModel").Deserialize<AddressModel>();
                    // The formatted location is rebuilt from the returned model, and the link text
                    // is then chosen from whether that text is empty.
                    txtAddress.Text = _createContactViewModel.GetLocation(_address);
                    txtAddAddress.Text = !string.IsNullOrEmpty(txtAddress.Text) ? Resources.GetString(Resource.String.editText) : Resources.GetString(Resource.String.fillittext);

                }
                else if (requestCode == salesPersonRequestCode && resultCode == Result.Ok)
                {
                    // A null data intent gives a null obj. AddSalesPerson then throws, and its
                    // catch logs the error and keeps the previous pick.
                    var obj = data != null ? data.GetStringExtra("Model").Deserialize<UserSearchModel>() : null;
                    // The returned user becomes both the displayed and the saved sales person.
                    AddSalesPerson(obj);
                }
                else if (requestCode == companyRequestCode && resultCode == Result.Ok)
                {
                    // Same pattern as the sales person branch. A null obj makes AddComapny throw
                    // inside its own try, and the current company stays.
                    var obj = data != null ? data.GetStringExtra("Model").Deserialize<UserSearchModel>() : null;
                    AddComapny(obj);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltSalesPerson_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                // The same picker activity serves both sales person and company picks. The
                // isSalesPerson and isContact extras select this mode.
                var intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isSalesPerson", true);
                intent.PutExtra("isContact", true);
                // Passes the current pick so the picker can mark it.
                intent.PutExtra("salesId", _salesId);
                // The result returns under salesPersonRequestCode, which OnActivityResult hands to
                // AddSalesPerson.
                StartActivityForResult(intent, salesPersonRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void AddSalesPerson(UserSearchModel obj)
        {
            try
            {
                // The displayed name, the picker tracker and the saved id all change together, so
                // no partial update is left on screen.
                _salesId = obj.Id;
                txtSalesPersonValue.Text = obj.Name;
                txtSalesPerson.Visibility = ViewStates.Visible;
                _salesPersonId = obj.Id;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void RltSalesPricelist_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                // Every picker dialog shares the "dialog" tag. Any earlier one is removed first so
                // only a single picker is on screen, and the transaction goes on the back stack so
                // Back dismisses it.
                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                // Looks up any dialog already shown under the shared "dialog" tag so the same
                // transaction removes it.
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                // Because the transaction is on the back stack, Back pops this dialog instead of
                // closing the activity.
                fragmentTransaction.AddToBackStack(null);

                // The current pricelist id is passed in so the dialog can mark the current pick.
                var dialog = CompanySalesPriceListDialogFragment.NewInstace(_salesPriceListId);
                dialog.Show(fragmentTransaction, "dialog");
                // The handler is attached after Show. The dialog must not raise its event before
                // the user picks a value.
                dialog.AddSalesPricelistData += AddSalesPriceList;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void AddSalesPriceList(SalePricelistModel obj)
        {
            try
            {
                // The tracker, display text and SelectedSalesPricelist are updated together.
                // CreateUpdateContact reads the id from SelectedSalesPricelist.
                _salesPriceListId = obj.Id;
                txtSalesPricelistValue.Text = obj.Title;
                txtSalesPricelist.Visibility = ViewStates.Visible;
                // The returned object replaces the starting empty model, so its Id is what gets
                // saved.
                SelectedSalesPricelist = obj;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
      
        private void RltBranch_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                // Same shared-tag replacement and back-stack step as the other picker dialogs.
                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);

                // The branch dialog receives the current branch id to mark it.
                var dialog = ContactBranchDialogFragment.NewInstace(_branchId);
                dialog.Show(fragmentTransaction, "dialog");
                dialog.AddBranchData += AddBranch;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void AddBranch(BaseTitleModel obj)
        {
            try
            {
                // After a pick, _branchId, SelectedBranch and the view model's SelectBranchId all
                // hold the same id.
                _branchId = obj.Id;
                txtBranchValue.Text = obj.Title;
                txtBranch.Visibility = ViewStates.Visible;
                SelectedBranch = obj;
                // Keeps the view model's branch id in step with the screen field.
                _createContactViewModel.SelectBranchId = _branchId;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void RltCustomerPaymentterms_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                // Same dialog-replacement sequence, here for customer payment terms.
                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);

                // One dialog serves both payment-term kinds. "IsVendor" tells it which one, and
                // both current ids are passed in.
                var bundle = new Bundle();
                // False asks the shared payment dialog for customer terms. The vendor handler
                // passes true.
                bundle.PutBoolean("IsVendor", false);
                // Both current payment ids go in on every open, whichever kind is being picked.
                var dialog = CompanyCustomerVendorPaymentDialogFragment.NewInstace(bundle, _customerPaymentId, _vendorPaymentId);
                dialog.Show(fragmentTransaction, "dialog");
                // This instance reports to AddCustomer. The vendor row attaches AddVendor to its
                // own instance, so each pick reaches only its own field.
                dialog.AddCustomerVendorData += AddCustomer;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void AddCustomer(PaymentTermsModel obj)
        {
            try
            {
                // Customer picks update only the customer tracker, text and model, and leave the
                // vendor ones alone.
                _customerPaymentId = obj.Id;
                txtCustomerPaymentTermsValue.Text = obj.Title;
                txtCustomerPaymentTerms.Visibility = ViewStates.Visible;
                // CreateUpdateContact sends this model's Id as CustomerPaymentTermID.
                SelectedCustromerPayment = obj;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void RltVendorPaymentTerms_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);

                var bundle = new Bundle();
                // True asks the shared dialog for vendor terms.
                bundle.PutBoolean("IsVendor", true);
                var dialog = CompanyCustomerVendorPaymentDialogFragment.NewInstace(bundle, _customerPaymentId, _vendorPaymentId);
                dialog.Show(fragmentTransaction, "dialog");
                // AddVendor updates only the vendor fields.
                dialog.AddCustomerVendorData += AddVendor;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void AddVendor(PaymentTermsModel obj)
        {
            try
            {
                // CreateUpdateContact sends SelectedVendorPayment.Id as VendorPaymentTermID.
                _vendorPaymentId = obj.Id;
                txtVendorPaymentTermsValue.Text = obj.Title;
                txtVendorPaymentTerms.Visibility = ViewStates.Visible;
                SelectedVendorPayment = obj;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void RltFiscalPositionInvoicing_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                // Same dialog-replacement sequence, here for the fiscal position.
                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);

                // The current fiscal position id is passed in to mark it.
                var dialog = CompanyFiscalPositionDialogFragment.NewInstace(_fiscalPositionId);
                dialog.Show(fragmentTransaction, "dialog");
                dialog.AddFiscalPositionData += AddFiscalPosition;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void AddFiscalPosition(FiscalPositionModel obj)
        {
            try
            {
                // Tracker, text and model are updated together. The request reads
                // SelectedFiscalPosition.Id.
                _fiscalPositionId = obj.Id;
                txtFiscalPositionInvoicingValue.Text = obj.Title;
                txtFiscalPositionInvoicing.Visibility = ViewStates.Visible;
                SelectedFiscalPosition = obj;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Flips the customer flag and its tick image together, so the image always matches the
        /// value that will be saved.
        /// </summary>
        private void LnrIsaCustomer_Click(object sender, EventArgs e)
        {
            try
            {
                // Each tap inverts the flag. Two taps return it to where it started, image
                // included.
                if (_isACustomer)
                {
                    _isACustomer = false;
                    imgIsaCustomer.SetImageResource(Resource.Drawable.nocheck);
                }
                else
                {
                    _isACustomer = true;
                    imgIsaCustomer.SetImageResource(Resource.Drawable.check);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        private void LnrIsaVendor_Click(object sender, EventArgs e)
        {
            try
            {
                // Same toggle as the customer flag, for the vendor flag and image.
                if (_isAVendor)
                {
                    _isAVendor = false;
                    imgIsaVendor.SetImageResource(Resource.Drawable.nocheck);
                }
                else
                {
                    _isAVendor = true;
                    imgIsaVendor.SetImageResource(Resource.Drawable.check);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltCompanyLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the shared picker in company mode. Unlike the other picker rows, this one
                // has no network check.
                var intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isCompany", true);
                // Passes the current company id so the picker can mark it.
                intent.PutExtra("companyId", _companyNameId);
                // The result returns under companyRequestCode, which OnActivityResult hands to
                // AddComapny.
                StartActivityForResult(intent, companyRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// async void, because it is called from OnActivityResult. Picking a company fetches its
        /// defaults. If the company has an address, it replaces any address entered so far.
        /// </summary>
        private async void AddComapny(UserSearchModel obj)
        {
            try
            {
                // The returned user replaces SelectedCompany, so CreateUpdateContact sends its Id
                // as CompanyId.
                _companyNameId = obj.Id;
                SelectedCompany = obj;
                txtCompanyValue.Text = SelectedCompany.Name;
                // The caption shows only when the picked company has a non-empty name, and goes
                // Invisible otherwise.
                txtCompany.Visibility = !string.IsNullOrEmpty(txtCompanyValue.Text) ? ViewStates.Visible : ViewStates.Invisible;
                // Awaited before CompanyAddress is read, because the address comes from this call.
                await _createContactViewModel.GetCompanyDefaultApiAsync(obj.Id);
                // A null CompanyAddress keeps any address already entered or loaded.
                if (_createContactViewModel.CompanyAddress != null)
                {
                    // Builds the same AddressModel shape that the edit-mode load uses, so the
                    // editor and the save step treat both the same way.
                    _address = new AddressModel()
                    {
                        Street = _createContactViewModel.CompanyAddress.Street,
                        Street2 = _createContactViewModel.CompanyAddress.Street2,
                        City = _createContactViewModel.CompanyAddress.City,
                        State = _createContactViewModel.CompanyAddress.StateName,
                        StateId = _createContactViewModel.CompanyAddress.StateId,
                        Country = _createContactViewModel.CompanyAddress.CountryName,
                        CountryId = _createContactViewModel.CompanyAddress.CountryId,
                        Zipcode = _createContactViewModel.CompanyAddress.Zip

                    };
                    // Shows the server-formatted Location rather than a GetLocation result.
                    txtAddress.Text = _createContactViewModel.CompanyAddress.Location;
                    // The link switches to edit text here without checking whether Location is
                    // empty.
                    txtAddAddress.Text = Resources.GetString(Resource.String.editText);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltGstinLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the tag list. Its result returns under TagListCode.
                var intent = new Intent(this, typeof(ContactTagListActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                // The current selection goes out as JSON, so the tag screen can start from it.
                intent.PutExtra("selectedTags", JsonConvert.SerializeObject(_lstSelectedTags));
                StartActivityForResult(intent, TagListCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Builds the save request from the form. Create or update is chosen by whether Item is
        /// loaded. Success closes the screen through OnBackPressed.
        /// </summary>
        private async void CreateUpdateContact()
        {
            try
            {
                // A fresh request is built on each save, and only the fields set below carry form
                // values.
                CreateContactRequest request = new CreateContactRequest();

                // Company records use the company-name field. People send the linked company and
                // job position instead.
                if (_isCompany)
                {
                    // Companies send only their name. CompanyId and JobPosition are not set for
                    // them.
                    request.IsCompany = true;
                    request.Name = edtCompanyContactName.Text;
                }
                else
                {
                    request.IsCompany = false;
                    // For people, the name comes from edtContactName, which both the load and the
                    // person layout use.
                    request.Name = edtContactName.Text;
                    // Comes from the edit-mode load or from AddComapny.
                    request.CompanyId = SelectedCompany.Id;
                    request.JobPosition = edtJobPosition.Text;
                }
                // Contact fields are sent as the inputs' current text, empty strings included.
                request.PhoneNumber = edtPhone.Text;
                request.Mobile = edtMobile.Text;
                request.Email = edtEmail.Text;
                request.Website = edtWebsite.Text;
                // The GST input feeds GSTIN. In edit mode that input was loaded from Item.Vat.
                request.GSTIN = edtGstNumber.Text;
                request.Note = edtNotes.Text;

                // Without an address, the address fields are left at the request's defaults.
                if (_address != null)
                {
                    // Street lines, city and zip are copied as stored in _address.
                    request.Street = _address.Street;
                    request.Street2 = _address.Street2;
                    request.City = _address.City;
                    // Only the state and country ids reach the request. The State and Country name
                    // fields of _address are not copied.
                    request.StateId = _address.StateId;
                    request.ZipCode = _address.Zipcode;
                    request.CountryId = _address.CountryId;
                }
                // The tick states go in as shown on screen at the moment of saving.
                request.IsCustomer = _isACustomer;
                // The sales person id comes from the tracker, set by the default, the edit load or
                // AddSalesPerson.
                request.SalePersonID = _salesPersonId;
                // Each picked id comes from its Selected* model. An untouched picker sends the
                // loaded value in edit mode, or the empty model's Id in create mode.
                request.PricelistID = SelectedSalesPricelist.Id;
                request.IsVandor = _isAVendor;
                request.CustomerPaymentTermID = SelectedCustromerPayment.Id;
                request.VendorPaymentTermID = SelectedVendorPayment.Id;
                request.FiscalPositionID = SelectedFiscalPosition.Id;
                // Tag ids are sent in chip order. An empty selection gives an empty list, not
                // null.
                request.CategoryIds = _lstSelectedTags.Select(x => x.Id).ToList();
               
                // The network check comes after the request is built, so an offline tap does
                // nothing and nothing is saved.
                if (!Utils.IsNetworkAvailable)
                {
                    // Offline saves return silently, with no message.
                    return;
                }
                // The second argument is true when a contact is loaded, which asks the view model
                // for an update instead of a create.
                bool value = await _createContactViewModel.CreateOrUpdateContactAsync(request, Item != null);

                if (value)
                {
                    // OnBackPressed ends the activity with its exit animation. A false result
                    // keeps the form open for another try.
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Edit mode only, since it reads Item.CategoryIds without a null check on Item. Draws the
        /// chips from _lstSelectedTags in the same way OnActivityResult does.
        /// </summary>
        private void SetTagView()
        {
            try
            {
                // When the contact has no CategoryIds list, no chips are drawn and the placeholder
                // shows, whatever _lstSelectedTags holds.
                if (Item.CategoryIds != null)
                {
                    // Removes any earlier chips so this draw starts from an empty container.
                    tagFlexLayout.RemoveAllViews();
                    // The placeholder shows only when the selected-tag list is empty.
                    flexEmptyView.Visibility = _lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;
                    foreach (var item in _lstSelectedTags)
                    {
                        RelativeLayout layout = new RelativeLayout(this);
                        var layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                        layout.LayoutParameters = layoutParams;
                        layout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                        var chip = new Chip(this)
                        {
                            LayoutParameters = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent,
                            RelativeLayout.LayoutParams.WrapContent),
                            ChipText = item.Name,
                            TextColor = Android.Graphics.Color.White.ToArgb(),
                            BackgroundColor = Android.Graphics.Color.ParseColor(item.Color),
                            StrokeSize = 1,
                            StrokeColor = Android.Graphics.Color.ParseColor(item.Color),
                            Tag = item.Id
                        };
                        layout.AddView(chip);
                        tagFlexLayout.AddView(layout);
                    }
                    // Matches the same step in the tag-result path.
                    inputContactName.Focusable = true;
                }
                else
                {
                    flexEmptyView.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public override void OnBackPressed()
        {
            try
            {
                // Finish after the base call makes sure the activity closes, and ExitAnim plays
                // the matching exit transition.
                base.OnBackPressed();
                // Finish runs right after the base call, and the exit animation plays last.
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                // Dispatches on the menu item's id. Handled items return true.
                switch (item.ItemId)
                {
                    // The toolbar's Home button closes the screen the same way the hardware Back
                    // key does.
                    case (Android.Resource.Id.Home):
                        OnBackPressed();
                        return true;
                    // Save starts an async void call and returns at once. The result is handled
                    // inside CreateUpdateContact.
                    case Resource.Id.action_save:
                        // Starts the save, which runs asynchronously. The menu tap is reported as
                        // handled straight away.
                        CreateUpdateContact();
                        return true;
                    default:
                        // Items not handled here go to the base implementation.
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception e)
            {
                // After an exception is logged, the base result decides whether the tap counts as
                // handled.
                e.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }
        #endregion
    }
}
