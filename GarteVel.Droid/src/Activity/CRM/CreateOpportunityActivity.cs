/*
 * Runs the screen that creates, edits or duplicates a CRM opportunity, chosen by the IsEdit,
 * IsDuplicate and IsContact intent extras. OnCreate binds the views and either fills the form from
 * a JSON opportunity or sets defaults: the signed-in user as salesperson and, in the contact flow,
 * the matching customer. Customer, salesperson, tags and address are picked on other activities,
 * whose results come back by request code to OnActivityResult. Sales channel and branch are picked
 * in dialog fragments that call back into AddChannel and AddBranch. All picks are kept in fields
 * and the view model, and the save menu item builds one request from them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Com.Google.Android.Flexbox;
using GarteVel.Droid.Fragments;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using Newtonsoft.Json;
using Android.Runtime;

namespace GarteVel.Droid.Activity.CRM
{
    /// <summary>
    /// Locks the screen to portrait. The class also implements the date-set listener, so the
    /// closing-date picker reports back through OnDateSet here.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateOpportunityActivity : BaseActivity, DatePickerDialog.IOnDateSetListener
    {
        #region Properties

        /// <summary>
        /// The label above the customer value is made Visible once a customer is shown and
        /// Invisible otherwise, so the row keeps its height either way.
        /// </summary>
        TextView txtCustomerLabel;
        TextView txtCustomer;

        TextView txtSalesPersonLabel;
        TextView txtSalesPerson;
        TextView txtAddAddress;
        /// <summary>
        /// Priority as a string from "0" to "3", the number of lit stars: the loaded opportunity's
        /// on edit, then what the star click handlers set.
        /// </summary>
        string priorityValue = "0";
        TextView txtSalesChannel;

        TextView txtExpectedClosingLabel;
        TextView txtExpectedClosing;
        TextView txtAddress;
        /// <summary>
        /// Closing date in Utils.YearFormat, sent as ClosingDate on save. It stays empty until a
        /// date is loaded or picked. txtExpectedClosing shows the same date in Utils.DateFormat.
        /// </summary>
        string expectedClosingDate = string.Empty;
        TextView txtBranchLabel;
        TextView txtBranch;
        /// <summary>
        /// These free-text fields are copied as typed into the request on save. Nothing on this
        /// screen checks them first.
        /// </summary>
        EditText edtOpertunity, edtEmail, edtPhone, edtCustomerName;
        EditText edtWebsite, edtContactName, edtJobPosition, edtMobile;
        /// <summary>
        /// The three star images are always set together with priorityValue, by the edit-load
        /// switch and by the star click handlers.
        /// </summary>
        ImageView imgStar1, imgStar2, imgStar3;
        RelativeLayout rltCustomerLayout, rltSalesPersonLayout, rltSalesChannelLayout, rltExepetedClosingLayout;
        RelativeLayout layoutTag;
        RelativeLayout rtlAddressLayout, rltBranchLayout;

        /// <summary>
        /// Save sends SelectedCustomer.Id and SelectedSalesChannel.Id as the partner and channel.
        /// Picker callbacks replace these models whole, while the edit load only sets their Id.
        /// </summary>
        UserSearchModel SelectedSalesPerson = new UserSearchModel();
        UserSearchModel SelectedSalesChannel = new UserSearchModel();
        BaseTitleModel SelectedCustomer = new BaseTitleModel();
        BaseTitleModel SelectedBranch = new BaseTitleModel();


        /// <summary>
        /// Holds one chip per selected tag. flexEmptyView is shown in its place when no tag is
        /// selected.
        /// </summary>
        FlexboxLayout tagFlexLayout;
        View flexEmptyView;
        Button btnDeleteOpportunity;
        /// <summary>
        /// Created at today's date in OnCreate. Each tap on the closing row recreates it at the
        /// shown date whenever a date is already set.
        /// </summary>
        DatePickerDialog datePickerDialog;
        public CreateOpportunityViewModel _createOpportunityViewModel;
        /// <summary>
        /// Tags now on screen. Their Ids become TagIds on save, and the list is passed as JSON to
        /// the tag list screen.
        /// </summary>
        List<LeadTagModel> lstSelectedTags;

        /// <summary>
        /// Request codes for StartActivityForResult. OnActivityResult tells the results apart by
        /// them, so all four values must stay distinct.
        /// </summary>
        const int TagListCode = 2;
        const int AddAddressCode = 3;

        /// <summary>
        /// Ids of the current picks, with 0 meaning none. _salesId and _salesPersonId are always
        /// set together. _customerId, _branchId and _salesChannelId are handed to the pickers as
        /// the current choice. _contactId is read only in the contact flow.
        /// </summary>
        int _contactId, _salesId, _customerId, _salesChannelId, _salesPersonId, _branchId;
        int salesPersonRequestCode = 1006, customerRequestCode = 1008;
        /// <summary>
        /// IsDuplicate loads the same data as an edit. It also keeps the create title, hides
        /// delete, and is passed to the view model on save.
        /// </summary>
        bool IsEdit, isDuplicate;
        /// <summary>
        /// The opportunity loaded in edit mode, or null when creating. Save treats it being
        /// non-null as an update and copies from it the fields this screen doesn't show.
        /// </summary>
        OpportunityModel _objOpportunity;
        /// <summary>
        /// Address sent on save. It is set by the edit load, the address screen or the customer
        /// defaults. While null, save leaves the request's address fields unset.
        /// </summary>
        AddressModel _address;
        #endregion
        /// <summary>
        /// async void: once an await yields, Android carries on with the lifecycle, so OnResume may
        /// run before the edit data has been filled in.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_createOpportunity);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView txtTitleToolbar = FindViewById<TextView>(Resource.Id.txtTitle);
                SetUpActionBar(toolbar, txtTitleToolbar, Resources.GetString(Resource.String.CreateOpportunityTitle));
                txtTitleToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                RelativeLayout loadingOverlay = FindViewById<RelativeLayout>(Resource.Id.loadingOverlay);
                SetToolRelative(loadingOverlay);

                txtCustomerLabel = FindViewById<TextView>(Resource.Id.txtCustomerLabel);
                txtCustomer = FindViewById<TextView>(Resource.Id.txtCustomer);

                txtSalesPersonLabel = FindViewById<TextView>(Resource.Id.txtSalesPersonLabel);
                txtSalesPerson = FindViewById<TextView>(Resource.Id.txtSalesPerson);


                TextView txtSalesChannelLabel = FindViewById<TextView>(Resource.Id.txtSalesChannelLabel);
                txtSalesChannel = FindViewById<TextView>(Resource.Id.txtSalesChannel);

                txtBranchLabel = FindViewById<TextView>(Resource.Id.txtBranchLabel);
                txtBranch = FindViewById<TextView>(Resource.Id.txtBranch);

                txtExpectedClosingLabel = FindViewById<TextView>(Resource.Id.txtExpectedClosingLabel);
                txtExpectedClosing = FindViewById<TextView>(Resource.Id.txtExpectedClosing);

                TextView txtAddressLabel = FindViewById<TextView>(Resource.Id.txtAddressLabel);
                TextView txtEmailLabel = FindViewById<TextView>(Resource.Id.txtEmailLabel);
                TextView txtOpertunityLabel = FindViewById<TextView>(Resource.Id.txtOpertunityLabel);
                txtAddress = FindViewById<TextView>(Resource.Id.txtAddress);
                btnDeleteOpportunity = FindViewById<Button>(Resource.Id.btnDeleteOpportunity);
                // Delete starts hidden. Only the edit path shows it, and only with the unlink
                // permission on a non-duplicate.
                btnDeleteOpportunity.Visibility = ViewStates.Gone;


                edtOpertunity = FindViewById<EditText>(Resource.Id.edtOpertunity);
                edtEmail = FindViewById<EditText>(Resource.Id.edtEmail);
                edtPhone = FindViewById<EditText>(Resource.Id.edtPhone);
                edtCustomerName = FindViewById<EditText>(Resource.Id.edtCustomerName);
                edtWebsite = FindViewById<EditText>(Resource.Id.edtWebsite);
                edtContactName = FindViewById<EditText>(Resource.Id.edtContactName);
                edtJobPosition = FindViewById<EditText>(Resource.Id.edtJobPosition);
                edtMobile = FindViewById<EditText>(Resource.Id.edtMobile);

                imgStar1 = FindViewById<ImageView>(Resource.Id.imgStar1);
                imgStar2 = FindViewById<ImageView>(Resource.Id.imgStar2);
                imgStar3 = FindViewById<ImageView>(Resource.Id.imgStar3);

                rltCustomerLayout = FindViewById<RelativeLayout>(Resource.Id.rltCustomerLayout);
                rltSalesPersonLayout = FindViewById<RelativeLayout>(Resource.Id.rltSalesPersonLayout);
                rltExepetedClosingLayout = FindViewById<RelativeLayout>(Resource.Id.rltExepetedClosingLayout);
                rltSalesChannelLayout = FindViewById<RelativeLayout>(Resource.Id.rltSalesChannelLayout);
                rltBranchLayout = FindViewById<RelativeLayout>(Resource.Id.rltBranchLayout);
                rtlAddressLayout = FindViewById<RelativeLayout>(Resource.Id.rltAddressLayout);
                layoutTag = FindViewById<RelativeLayout>(Resource.Id.layoutTag);

                ImageView imgOpertunity = FindViewById<ImageView>(Resource.Id.imgOpertunity);
                imgOpertunity.SetColorFilter(Utils.TopNavBackgroundColor);

                txtCustomerLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtCustomer.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtSalesPersonLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtSalesPerson.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtSalesChannelLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtSalesChannel.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtBranchLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtBranch.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtExpectedClosingLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtExpectedClosing.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtAddressLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtEmailLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtOpertunityLabel.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtAddress.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtOpertunity.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtEmail.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtPhone.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtCustomerName.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtWebsite.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtContactName.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtJobPosition.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                btnDeleteOpportunity.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                edtMobile.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                TextView txtTags = FindViewById<TextView>(Resource.Id.txtTags);
                txtTags.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                txtAddAddress = FindViewById<TextView>(Resource.Id.txtAddAddress);
                // This label switches between the add and edit address strings, depending on
                // whether any address text is shown.
                txtAddAddress.Text = Resources.GetString(Resource.String.CreateOpportunityAddAddress);
                txtAddAddress.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtAddAddress.SetTextColor(Utils.TopNavBackgroundColor);
                tagFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.flex_layout);
                flexEmptyView = FindViewById<View>(Resource.Id.flexEmptyView);

                // Chips wrap onto new rows, align to the top, get space around rows, and have
                // dividers only between items.
                tagFlexLayout.FlexWrap = FlexWrap.Wrap;
                tagFlexLayout.AlignItems = AlignItems.FlexStart;
                tagFlexLayout.AlignContent = AlignContent.SpaceAround; 
                tagFlexLayout.SetShowDivider(FlexboxLayout.ShowDividerMiddle);
                // Invisible keeps the label's space while the row stays usable. Gone removes both
                // label and row when branches aren't shown.
                if (Configuration.IsBranchShow)
                {
                    txtBranchLabel.Visibility = ViewStates.Invisible;
                    rltBranchLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtBranchLabel.Visibility = ViewStates.Gone;
                    rltBranchLayout.Visibility = ViewStates.Gone;
                }
                lstSelectedTags = new List<LeadTagModel>();

                // Android's DatePickerDialog counts months from 0, so DateTime.Month is lowered by
                // one. For example, month 12 is passed as 11. OnDateSet adds the one back.
                var date = DateTime.Now;
                datePickerDialog = new DatePickerDialog(this, Resource.Style.dialog_theme,
                                                        this, date.Year, date.Month - 1, date.Day);

                _createOpportunityViewModel = new CreateOpportunityViewModel();
                // A missing extra reads as false, so a plain launch opens an empty create form.
                IsEdit = Intent.GetBooleanExtra("IsEdit", false);
                bool IsContact = Intent.GetBooleanExtra("IsContact", false);
                isDuplicate = Intent.GetBooleanExtra("IsDuplicate", false);
                if (Configuration.IsBranchShow)
                {
                    // The branch list is loaded before the form is filled, and only when branches
                    // are shown.
                    await _createOpportunityViewModel.LoadOnChangeBranchIDsListApiAsync();
                }
                if (IsEdit)
                {
                    // The opportunity arrives as a JSON string extra, and its Id is handed to the
                    // view model as RefId.
                    _objOpportunity = Intent.GetStringExtra("Opportunity").Deserialize<OpportunityModel>();
                    _createOpportunityViewModel.RefId = _objOpportunity.Id;
                    // A duplicate hides this button again further down.
                    if (ModulePermission.CRMLead.CanUnlink)
                    {
                        btnDeleteOpportunity.Visibility = ViewStates.Visible;

                    }
                    if (_objOpportunity != null)
                    {
                        _createOpportunityViewModel.Item = _objOpportunity;
                        // A duplicate keeps the create title. Only a plain edit switches to the
                        // edit title.
                        if (!isDuplicate)
                        {
                            txtTitleToolbar.Text = Resources.GetString(Resource.String.OpportunityDetailsEditTitle);
                        }
                        edtOpertunity.Text = _objOpportunity.Name;
                        txtCustomer.Text = _objOpportunity.PartnerName;
                        txtCustomerLabel.Visibility = !string.IsNullOrEmpty(txtCustomer.Text) ? ViewStates.Visible : ViewStates.Invisible;
                        txtBranch.Text = _objOpportunity.BranchName;
                        txtBranchLabel.Visibility = !string.IsNullOrEmpty(txtBranch.Text) ? ViewStates.Visible : ViewStates.Invisible;

                        edtEmail.Text = _objOpportunity.EmailFrom;
                        edtPhone.Text = _objOpportunity.Phone;
                        txtSalesPerson.Text = _objOpportunity.UserName;
                        txtSalesChannel.Text = _objOpportunity.SalesChannelName;
                        edtMobile.Text = _objOpportunity.Mobile;
                        // The deadline is parsed with the invariant culture and kept in two
                        // formats, one for display and one for the request. An empty deadline
                        // leaves both unset and the label hidden.
                        if (!string.IsNullOrEmpty(_objOpportunity.date_deadline))
                        {
                            txtExpectedClosing.Text = DateTime.Parse(_objOpportunity.date_deadline, CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                            expectedClosingDate = DateTime.Parse(_objOpportunity.date_deadline, CultureInfo.InvariantCulture).ToString(Utils.YearFormat);
                            txtExpectedClosingLabel.Visibility = !string.IsNullOrEmpty(txtExpectedClosing.Text) ? ViewStates.Visible : ViewStates.Invisible;
                        }
                        edtCustomerName.Text = _objOpportunity.CustomerName;
                        edtWebsite.Text = _objOpportunity.Website;
                        edtContactName.Text = _objOpportunity.ContactName;
                        edtJobPosition.Text = _objOpportunity.JobPosition;
                        // Ids go both into the Selected models and into the plain fields, so the
                        // pickers open at the current choices and save sends the same values.
                        SelectedCustomer.Id = _objOpportunity.PartnerId;
                        SelectedSalesChannel.Id = _objOpportunity.SalesChannelId;
                        SelectedBranch.Id = _objOpportunity.BranchId;
                        _salesPersonId = _objOpportunity.UserId;
                        _branchId = _objOpportunity.BranchId;
                        _customerId = _objOpportunity.PartnerId;
                        _salesId = _objOpportunity.UserId;
                        _salesChannelId = _objOpportunity.SalesChannelId;
                        _createOpportunityViewModel.SelectBranchId = _objOpportunity.BranchId;
                        // The switch lights as many stars as the value says. A value outside "0"
                        // to "3" leaves the star images as laid out, but priorityValue still holds
                        // it and save sends it.
                        priorityValue = _objOpportunity.Priority;
                        switch (_objOpportunity.Priority)
                        {
                            case "0":
                                imgStar1.SetImageResource(Resource.Drawable.ic_star_disable);
                                imgStar2.SetImageResource(Resource.Drawable.ic_star_disable);
                                imgStar3.SetImageResource(Resource.Drawable.ic_star_disable);
                                break;
                            case "1":
                                imgStar1.SetImageResource(Resource.Drawable.ic_star_enable);
                                imgStar2.SetImageResource(Resource.Drawable.ic_star_disable);
                                imgStar3.SetImageResource(Resource.Drawable.ic_star_disable);
                                break;
                            case "2":
                                imgStar1.SetImageResource(Resource.Drawable.ic_star_enable);
                                imgStar2.SetImageResource(Resource.Drawable.ic_star_enable);
                                imgStar3.SetImageResource(Resource.Drawable.ic_star_disable);
                                break;
                            case "3":
                                imgStar1.SetImageResource(Resource.Drawable.ic_star_enable);
                                imgStar2.SetImageResource(Resource.Drawable.ic_star_enable);
                                imgStar3.SetImageResource(Resource.Drawable.ic_star_enable);
                                break;
                        }
                        // The flat address fields of the opportunity are gathered into the same
                        // model type the address screen returns, so editing and saving handle both
                        // the same way.
                        _address = new AddressModel
                        {
                            Street = _objOpportunity.Street,
                            Street2 = _objOpportunity.Street2,
                            City = _objOpportunity.City,
                            State = _objOpportunity.StateName,
                            StateId = _objOpportunity.StateId,
                            Country = _objOpportunity.CountryName,
                            CountryId = _objOpportunity.CountryId,
                            Zipcode = _objOpportunity.Zip,
                        };
                        if (isDuplicate)
                        {
                            btnDeleteOpportunity.Visibility = ViewStates.Gone;
                        }
                        // The view model turns the address into display text. Any text switches
                        // the button label to its edit wording.
                        txtAddress.Text = _createOpportunityViewModel.GetLocation(_address);
                        if (!string.IsNullOrEmpty(txtAddress.Text))
                        {
                            txtAddAddress.Text = Resources.GetString(Resource.String.CreateOpportunityEditAddress);
                        }
                        SetTagView(_objOpportunity.Tags);

                        // Returning here skips the salesperson and customer defaults below, so an
                        // edit keeps the loaded salesperson.
                        return;
                    }
                }
                else
                {
                    // New opportunity: the salesperson defaults to the signed-in user.
                    SetDefaultSalesPersopnData();

                    if (IsContact)
                    {
                        // A missing ContactId reads as 0. SetDefaultCustomerData picks the
                        // customer whose Id matches.
                        _contactId = Intent.GetIntExtra("ContactId", 0);
                        SetDefaultCustomerData();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the screen stays with whatever had been filled in up
                // to that point.
                ex.LogException();
            }
        }

        /// <summary>
        /// Handlers are added here and removed in OnPause, so each view has exactly one
        /// subscription while the screen is in front.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                rltCustomerLayout.Click += RltCustomerLayout_Click;
                rltSalesPersonLayout.Click += RltSalesPersonLayout_Click;
                rltSalesChannelLayout.Click += RltSalesChannelLayout_Click;
                rltExepetedClosingLayout.Click += RltExepetedClosingLayout_Click;
                layoutTag.Click += LayoutTag_Click;
                btnDeleteOpportunity.Click += BtnDeleteOpportunity_Click;
                rltBranchLayout.Click += RltBranchLayout_Click;

                imgStar1.Click += ImgStar1_Click;
                imgStar2.Click += ImgStar2_Click;
                imgStar3.Click += ImgStar3_Click;

                rtlAddressLayout.Click += RtlAddressLayout_Click;
                // This runs on every resume, including after returning from a picker or the
                // address screen. It sets the sales channel to the first entry of the loaded list
                // only while no channel is set yet.
                await ApiCall();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Must remove exactly what OnResume adds. A handler added there without a matching removal
        /// here would be attached once more on every resume.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                rltCustomerLayout.Click -= RltCustomerLayout_Click;
                rltSalesPersonLayout.Click -= RltSalesPersonLayout_Click;
                rltSalesChannelLayout.Click -= RltSalesChannelLayout_Click;
                rltExepetedClosingLayout.Click -= RltExepetedClosingLayout_Click;
                layoutTag.Click -= LayoutTag_Click;
                btnDeleteOpportunity.Click -= BtnDeleteOpportunity_Click;
                rltBranchLayout.Click -= RltBranchLayout_Click;
                imgStar1.Click -= ImgStar1_Click;
                imgStar2.Click -= ImgStar2_Click;
                imgStar3.Click -= ImgStar3_Click;
                rtlAddressLayout.Click -= RtlAddressLayout_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Called from OnCreate with the loaded tags. An empty list only shows the empty view and
        /// leaves lstSelectedTags and any chips as they are. A null list throws on Count, and the
        /// catch logs it.
        /// </summary>
        private void SetTagView(List<LeadTagModel> _lstTagItem)
        {
            try
            {
                if (_lstTagItem.Count > 0)
                {
                    lstSelectedTags.Clear();
                    lstSelectedTags.AddRange(_lstTagItem);
                    tagFlexLayout.RemoveAllViews();
                    // Count is above zero here, so Any() is true and the empty view gets hidden.
                    flexEmptyView.Visibility = lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;
                    foreach (var item in lstSelectedTags)
                    {
                        // Each chip is wrapped in a RelativeLayout with 5dp padding on every side,
                        // which sets the gap between chips in the flex layout.
                        var tagItem = new RelativeLayout(this);
                        RelativeLayout.LayoutParams tagItemGroupParamas = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                        tagItem.LayoutParameters = tagItemGroupParamas;
                        tagItem.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));
                        var chip_btn = new MaterialChipView.Chip(this);
                        RelativeLayout.LayoutParams radioGroupParamas = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                        chip_btn.LayoutParameters = radioGroupParamas;
                        chip_btn.ChipText = item.Name;
                        chip_btn.TextColor = Android.Graphics.Color.White.ToArgb();
                        // ParseColor throws on a color string it can't read. The catch then logs
                        // it, and later tags get no chip even though lstSelectedTags already holds
                        // them.
                        chip_btn.BackgroundColor = Color.ParseColor(item.Color);
                        chip_btn.StrokeSize = 1;
                        chip_btn.StrokeColor = Color.ParseColor(item.Color);
                        // The chip's Tag keeps the tag Id.
                        chip_btn.Tag = item.Id;
                        tagItem.AddView(chip_btn);
                        tagFlexLayout.AddView(tagItem);
                    }
                    txtCustomerLabel.Focusable = true;
                }
                else
                {
                    flexEmptyView.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Without network, the click does nothing. When the view model reports success, the caller
        /// gets Result.Ok with an empty intent and the screen closes. On false, it stays open.
        /// </summary>
        async void BtnDeleteOpportunity_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                if (await _createOpportunityViewModel.DeleteOpportunityAsync())
                {
                    Intent intent = new Intent();
                    SetResult(Result.Ok, intent);
                    Finish();
                    Utils.ExitAnim(this);

                }
            }
            catch (Exception ex)
            {
                // Dismissed here so a failed delete doesn't leave the shared loading indicator on
                // screen.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the address editor with the current address as JSON. IsEdit is true whenever an
        /// address exists, and a null address is serialized as "null". The result comes back under
        /// AddAddressCode.
        /// </summary>
        void RtlAddressLayout_Click(object sender, EventArgs e)
        {
            try
            {
                Intent addAddressIntent = new Intent(this, typeof(AddAddressActivity));
                addAddressIntent.AddFlags(ActivityFlags.ClearTop);
                addAddressIntent.PutExtra("IsEdit", _address != null);
                addAddressIntent.PutExtra("AddressModel", JsonConvert.SerializeObject(_address));

                StartActivityForResult(addAddressIntent, AddAddressCode);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Each star click sets priorityValue to the star's number and lights that many stars. No
        /// click sets "0", so once a star is picked, priority can't return to none from this
        /// screen.
        /// </summary>
        void ImgStar1_Click(object sender, EventArgs e)
        {
            try
            {
                priorityValue = "1";
                imgStar1.SetImageResource(Resource.Drawable.ic_star_enable);
                imgStar2.SetImageResource(Resource.Drawable.ic_star_disable);
                imgStar3.SetImageResource(Resource.Drawable.ic_star_disable);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void ImgStar2_Click(object sender, EventArgs e)
        {
            try
            {
                priorityValue = "2";
                imgStar1.SetImageResource(Resource.Drawable.ic_star_enable);
                imgStar2.SetImageResource(Resource.Drawable.ic_star_enable);
                imgStar3.SetImageResource(Resource.Drawable.ic_star_disable);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void ImgStar3_Click(object sender, EventArgs e)
        {
            try
            {
                priorityValue = "3";
                imgStar1.SetImageResource(Resource.Drawable.ic_star_enable);
                imgStar2.SetImageResource(Resource.Drawable.ic_star_enable);
                imgStar3.SetImageResource(Resource.Drawable.ic_star_enable);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Reloads the channel list on each resume. While _salesChannelId is 0, the first entry
        /// becomes the selection through AddChannel. An empty list throws on [0], the catch logs
        /// it, and the channel stays unset.
        /// </summary>
        async Task ApiCall()
        {
            try
            {
                await _createOpportunityViewModel.LoadSaleschannelApiAsync();
                if (_salesChannelId == 0)
                    AddChannel(_createOpportunityViewModel.SalesChannelList[0]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// async void, started from the menu, so the menu handler returns before the save finishes.
        /// The request is built from the fields as they are at the moment of the tap.
        /// </summary>
        async void CrerateUpdateOpportunity()
        {
            try
            {
                // Partner and channel come from the Selected models, the salesperson from
                // _salesPersonId. The branch isn't part of this request; the view model's
                // SelectBranchId is the only place it is handed on.
                CreateOpportunityRequest objCreateOpportunity = new CreateOpportunityRequest
                {
                    Name =  edtOpertunity.Text,
                    PartnerID = SelectedCustomer.Id,
                    Email = edtEmail.Text,
                    Phone = edtPhone.Text,
                    SalePersonId = _salesPersonId,
                    SaleChannelId = SelectedSalesChannel.Id,
                    ClosingDate = expectedClosingDate,
                    Priority = priorityValue,
                    JobPosition =  edtJobPosition.Text,
                    TagIds = lstSelectedTags.Select(x => x.Id).ToList(),
                    CustomerName = edtCustomerName.Text,
                    ContactName = edtContactName.Text,
                    Website = edtWebsite.Text,
                    Mobile = edtMobile.Text,
                };
                // With no address, the request's address fields stay at their defaults.
                if (_address != null)
                {
                    objCreateOpportunity.Street = _address.Street;
                    objCreateOpportunity.Street2 = _address.Street2;
                    objCreateOpportunity.City = _address.City;
                    objCreateOpportunity.CountryId = _address.CountryId;
                    objCreateOpportunity.StateId = _address.StateId;
                    objCreateOpportunity.ZipCode = _address.Zipcode;
                }
                // These fields aren't editable here. They are copied from the loaded opportunity
                // so an update or duplicate sends them back unchanged. For a new opportunity they
                // keep their defaults.
                if (_objOpportunity != null)
                {
                    objCreateOpportunity.PlannedRevenue = _objOpportunity.PlannedRevenue;
                    objCreateOpportunity.Probability = _objOpportunity.Probability;
                    objCreateOpportunity.Active = _objOpportunity.Active;
                    objCreateOpportunity.Type = _objOpportunity.Type;
                    objCreateOpportunity.StageID = _objOpportunity.StageId;

                }
                // The update flag is true whenever an opportunity was loaded, duplicates included,
                // and isDuplicate is passed alongside it. On success the screen leaves through
                // OnBackPressed. On false the form stays open for another try.
                if (await _createOpportunityViewModel.CreateOrUpdateQuotationAsync(objCreateOpportunity, _objOpportunity != null, isDuplicate))
                {
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Sends the current tags as JSON to the tag list screen. Its answer is handled under
        /// TagListCode.
        /// </summary>
        void LayoutTag_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(LeadTagListActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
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
        /// When a date is shown, the picker is recreated at that date so it opens there; otherwise
        /// the dialog made at today's date is reused. This parse uses the current culture on
        /// DateFormat text, unlike the invariant parse in OnCreate.
        /// </summary>
        void RltExepetedClosingLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtExpectedClosing.Text))
                {
                    var selectedDate = txtExpectedClosing.Text;
                    DateTime date = DateTime.Parse(selectedDate);
                    datePickerDialog = new DatePickerDialog(this, Resource.Style.dialog_theme,
                                                           this, date.Year, date.Month - 1, date.Day);
                }
                datePickerDialog.Show();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The callback's month starts at 0, so the +1 gives the DateTime month. For example,
        /// picker month 0 becomes January. The display text and the request value are refreshed
        /// together.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            try
            {
                DateTime date = new DateTime(year, month + 1, dayOfMonth);
                txtExpectedClosing.Text = date.ToString(Utils.DateFormat);
                expectedClosingDate = date.ToString(Utils.YearFormat);
                txtExpectedClosingLabel.Visibility = !string.IsNullOrEmpty(txtExpectedClosing.Text) ? ViewStates.Visible : ViewStates.Invisible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Without network, the click does nothing. Any fragment tagged "dialog" is removed in the
        /// same transaction. The back stack entry lets back close the dialog. The current channel
        /// id is passed in, and AddChannel is attached to the new instance.
        /// </summary>
        void RltSalesChannelLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                Android.Support.V4.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                Android.Support.V4.App.Fragment prev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);

                }
                ft.AddToBackStack(null);
                OpportunitySalesChannelDialogFragment dialogfragment = OpportunitySalesChannelDialogFragment.NewInstace(_salesChannelId);
                dialogfragment.Show(ft, "dialog");
                dialogfragment.AddChannelData += AddChannel;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens ProductTaxActivity in salesperson mode with the current id. The pick comes back as
        /// a JSON "Model" extra under salesPersonRequestCode.
        /// </summary>
        private void RltSalesPersonLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isSalesPerson", true);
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
        /// Follows the channel dialog pattern: network check, removal of the old "dialog" fragment,
        /// the back stack entry, and a callback to AddBranch.
        /// </summary>
        private void RltBranchLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                Android.Support.V4.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                Android.Support.V4.App.Fragment prev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);

                }
                ft.AddToBackStack(null);
                OpportunityBranchDialogFragment dialogfragment = OpportunityBranchDialogFragment.NewInstace(_branchId);
                dialogfragment.Show(ft, "dialog");
                dialogfragment.AddBranchData += AddBranch;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Updates the id, the text, the label and the model. It also sets the view model's
        /// SelectBranchId, which is where the chosen branch is handed on.
        /// </summary>
        private void AddBranch(BaseTitleModel obj)
        {
            try
            {
                _branchId = obj.Id;
                txtBranch.Text = obj.Title;
                txtBranchLabel.Visibility = ViewStates.Visible;
                SelectedBranch = obj;
                _createOpportunityViewModel.SelectBranchId = _branchId;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Reuses ProductTaxActivity in customer mode with the IsFromQuotation flag and the current
        /// id. The pick comes back under customerRequestCode.
        /// </summary>
        private void RltCustomerLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isCustomer", true);
                intent.PutExtra("IsFromQuotation", true);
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
        /// Results are routed by request code, and results other than Ok are ignored. Each branch
        /// reads one JSON string extra from data and deserializes it.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {

            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // Rebuilds the chips like SetTagView, except that an empty non-null list clears
                // them and shows the empty view, so every tag can be removed. A null result only
                // shows the empty view and keeps the old chips.
                if (requestCode == TagListCode && resultCode == Result.Ok)
                {
                    var selectedTags = data.GetStringExtra("tagList").Deserialize<List<LeadTagModel>>();
                    if (selectedTags != null)
                    {


                        lstSelectedTags.Clear();
                        lstSelectedTags.AddRange(selectedTags);
                        tagFlexLayout.RemoveAllViews();
                        flexEmptyView.Visibility = lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;
                        foreach (var item in lstSelectedTags)
                        {
                            var tagItem = new RelativeLayout(this);
                            RelativeLayout.LayoutParams tagItemGroupParamas = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                            tagItem.LayoutParameters = tagItemGroupParamas;
                            tagItem.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));
                            var chip_btn = new MaterialChipView.Chip(this);
                            RelativeLayout.LayoutParams radioGroupParamas = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                            chip_btn.LayoutParameters = radioGroupParamas;
                            chip_btn.ChipText = item.Name;
                            chip_btn.TextColor = Android.Graphics.Color.White.ToArgb();
                            chip_btn.BackgroundColor = Color.ParseColor(item.Color);
                            chip_btn.StrokeSize = 1;
                            chip_btn.StrokeColor = Color.ParseColor(item.Color);
                            chip_btn.Tag = item.Id;
                            tagItem.AddView(chip_btn);
                            tagFlexLayout.AddView(tagItem);
                        }
                        txtCustomerLabel.Focusable = true;
                    }
                    else
                    {
                        flexEmptyView.Visibility = ViewStates.Visible;
                    }
                }
                else if (requestCode == AddAddressCode && resultCode == Result.Ok)
                {
                    // The address screen returns the whole model, which replaces _address.
                    _address = data.GetStringExtra("AddressModel").Deserialize<AddressModel>();
                    txtAddress.Text = _createOpportunityViewModel.GetLocation(_address);
                    txtAddAddress.Text = !string.IsNullOrEmpty(txtAddress.Text) ? Resources.GetString(Resource.String.CreateOpportunityEditAddress) : Resources.GetString(Resource.String.CreateOpportunityAddAddress);
                }
                else if (requestCode == salesPersonRequestCode && resultCode == Result.Ok)
                {
                    // This is the only branch that checks data for null. A null model then makes
                    // AddAssign throw on obj.Id, which is logged, and the salesperson stays as it
                    // was.
                    var salesPerson = data != null ? data.GetStringExtra("Model").Deserialize<UserSearchModel>() : null;
                    AddAssign(salesPerson);
                }
                else if (requestCode == customerRequestCode && resultCode == Result.Ok)
                {
                    // AddCustomer also loads and applies that customer's default contact details.
                    var customer = data.GetStringExtra("Model").Deserialize<BaseTitleModel>();
                    AddCustomer(customer);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }
        /// <summary>
        /// The save item, action_mail, gets the HelpSaveBtn text at 1.1 times the normal size.
        /// OnOptionsItemSelected runs the save when it is tapped.
        /// </summary>
        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_mail, menu);
            try
            {
                for (int i = 0; i < menu.Size(); i++)
                {
                    var menuItem = menu.GetItem(i);
                    if (menuItem.ItemId == Resource.Id.action_mail)
                    {
                        var text = new SpannableString(Resources.GetString(Resource.String.HelpSaveBtn));
                        int length = text.Length();
                        text.SetSpan(new RelativeSizeSpan(1.1f), 0, length, SpanTypes.ExclusiveExclusive);
                        menuItem.SetTitle(text);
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
        /// Also the way out after a successful save. The exit animation runs after Finish.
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

        /// <summary>
        /// Handles the toolbar's home button and save. Any other item, or an exception, falls back
        /// to the base handler.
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
                    case Resource.Id.action_mail:
                        CrerateUpdateOpportunity();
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
        /// async void, so callers go on at once. The customer is shown right away. The customer's
        /// defaults are then fetched and overwrite the contact fields, and an empty default blanks
        /// its field, replacing anything typed.
        /// </summary>
        private async void AddCustomer(BaseTitleModel obj)
        {
            try
            {
                _customerId = obj.Id;
                txtCustomer.Text = obj.Title;
                txtCustomerLabel.Visibility = ViewStates.Visible;
                SelectedCustomer = obj;
                #region Load Customer Default value
                await _createOpportunityViewModel.GetCustomerDefaultApiAsync(obj.Id);
                // When no defaults come back, the fields and _address keep their current values.
                if (_createOpportunityViewModel.OpportunityDefaults != null)
                {
                    var value = _createOpportunityViewModel.OpportunityDefaults;
                    edtEmail.Text = !value.EmailFrom.IsEmpty() ? value.EmailFrom : string.Empty;
                    edtPhone.Text = !value.Phone.IsEmpty() ? value.Phone : string.Empty;
                    edtCustomerName.Text = !value.PartnerName.IsEmpty() ? value.PartnerName : string.Empty;
                    // The shown address comes from the server's Location text. _address is built
                    // below from the separate parts, and those parts are what save sends.
                    txtAddress.Text = !value.Location.IsEmpty() ? value.Location : string.Empty;
                    txtAddAddress.Text = !string.IsNullOrEmpty(txtAddress.Text) ? Resources.GetString(Resource.String.CreateOpportunityEditAddress) : Resources.GetString(Resource.String.CreateOpportunityAddAddress);
                    edtWebsite.Text = !value.Website.IsEmpty() ? value.Website : string.Empty;
                    edtContactName.Text = !value.ContactName.IsEmpty() ? value.ContactName : string.Empty;
                    edtJobPosition.Text = !value.JobPosition.IsEmpty() ? value.JobPosition : string.Empty;
                    edtMobile.Text = !value.Mobile.IsEmpty() ? value.Mobile : string.Empty;
                    // _address is replaced whole, so the next save sends this customer's address.
                    _address = new AddressModel();
                    _address.Street = value.Street;
                    _address.Street2 = value.Street2;
                    _address.City = value.City;
                    _address.StateId = value.StateId;
                    _address.CountryId = value.CountryId;
                    _address.Zipcode = value.Zip;
                    _address.Country = value.CountryName;
                    _address.State = value.StateName;
                }
                #endregion
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Sets both salesperson ids together and shows the name. The label's visibility isn't
        /// touched here.
        /// </summary>
        private void AddAssign(UserSearchModel obj)
        {
            try
            {
                _salesId = obj.Id;
                txtSalesPerson.Text = obj.Name;
                _salesPersonId = obj.Id;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Called both by the ApiCall default and by the channel dialog callback. It keeps the id,
        /// the text and the model in step.
        /// </summary>
        private void AddChannel(UserSearchModel obj)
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
        /// Acts only when no opportunity is loaded and no salesperson is set. It then fills in the
        /// signed-in user's name and id.
        /// </summary>
        void SetDefaultSalesPersopnData()
        {
            try
            {
                if (_objOpportunity == null && _salesPersonId == 0)
                {
                    txtSalesPerson.Text = Settings.User.Name;
                    txtSalesPersonLabel.Visibility = ViewStates.Visible;
                    _salesPersonId = Settings.UserId;
                    _salesId = _salesPersonId;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Looks the contact up by Id among the view model's QuotationItems once CustomerFilterData
        /// has run. If the list is null or empty, or nothing matches, the customer stays unset.
        /// </summary>
        void SetDefaultCustomerData()
        {
            try
            {
                _createOpportunityViewModel.CustomerFilterData("");
                if (_createOpportunityViewModel.QuotationItems != null && _createOpportunityViewModel.QuotationItems.Count > 0)
                {
                    var item = _createOpportunityViewModel.QuotationItems.FirstOrDefault(x => x.Id == _contactId);
                    if (item != null)
                    {
                        AddCustomer(item);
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
