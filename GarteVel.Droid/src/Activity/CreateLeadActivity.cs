/*
 * An Android screen that creates a new lead or edits an existing one, picked by whether the view
 * model built from the "lead" intent extra exposes a non-null Item. OnCreate binds and styles the
 * views, then either fills the form from Item or looks up the signed-in user as the default
 * salesperson. OnResume attaches the click handlers and OnPause detaches them. Choices come back
 * in two ways: the channel, branch and title dialog fragments call back into AddChannel, AddBranch
 * and AddTitle, while the tag, address and salesperson screens return through OnActivityResult.
 * Each path stores both a display text and an id or selected model. The Save menu item builds a
 * CreateLeadRequest from these fields and passes it to the view model, which decides between
 * create and update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Com.Google.Android.Flexbox;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using Newtonsoft.Json;
using MaterialChipView;
using Android.Support.V4.App;
using GarteVel.Droid.Fragments;
using Environment = Android.OS.Environment;

namespace GarteVel.Droid.Activity
{
    /// <summary>
    /// The activity is locked to portrait, so a rotation never recreates it and never reruns
    /// OnCreate in the middle of editing.
    /// </summary>
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CreateLeadActivity : BaseActivity
    {
        #region Class Variables

        /// <summary>
        /// CreateUpdateLead reads the Text of these inputs straight into the request, so whatever
        /// is typed when Save is pressed is what gets sent.
        /// </summary>
        EditText edtLead, edtContactName, edtCompanyName, edtJobPosition, edtPhone, edtEmail, edtWebsite, edtDescription, edtMobile;
        TextView txtSalesPerson, txtAddress, txtSalesChannel, txtTitle, txtTitleLabel, txtLeadInfo, txtAddAddress, txtBranch;

        RelativeLayout rltSalesPersonLayout, rltSalesChannelLayout, layoutTag, rltTitleLayout, rtlAddressLayout, rltBranchLayout;
        FlexboxLayout tagFlexLayout;
        View flexEmptyView;
        ImageView imgTag, imgStar1, imgStar2, imgStar3;
        Button btnDeleteLead;

        /// <summary>
        /// Priority is kept as a string from "0" to "3", which is the number of filled stars. New
        /// leads start at "0", edit mode copies Item.Priority, and the star handlers overwrite it.
        /// </summary>
        String priorityValue = "0";
        /// <summary>
        /// The selected models start as empty instances, so CreateUpdateLead can read their Id even
        /// when the user picked nothing. AddAssign, AddChannel, AddBranch and AddTitle replace them
        /// with the picked model.
        /// </summary>
        UserSearchModel SelectedSalesPerson = new UserSearchModel();
        UserSearchModel SelectedSalesChannel = new UserSearchModel();
        BaseTitleModel SelectedTitle = new BaseTitleModel();
        BaseTitleModel SelectedBranch = new BaseTitleModel();

        /// <summary>
        /// These request codes let OnActivityResult tell apart results from the tag screen (2), the
        /// address screen (3) and the salesperson screen (1006).
        /// </summary>
        private const int TagListCode = 2, AddAddressCode = 3;
        private int salesPersonRequestCode = 1006;
        public CreateLeadViewModel _createLeadViewModel;
        /// <summary>
        /// These are the tags shown as chips. The list is created once in OnCreate and afterwards
        /// only cleared and refilled. It is serialized to the tag screen, and its Ids become TagIds
        /// on save.
        /// </summary>
        List<LeadTagModel> _lstSelectedTags;
        /// <summary>
        /// The address stays null for a new lead until the address screen returns one. While it is
        /// null the address screen opens with IsEdit false and the request carries no address
        /// fields.
        /// </summary>
        AddressModel addressModel;
        public CreateTaskViewModel _createTaskViewModel;
        SearchDataViewModel _searchDataViewModel;

        /// <summary>
        /// A null Item means create mode and a non-null Item means edit mode. The same test is
        /// passed to CreateOrUpdateLeadAsync on save.
        /// </summary>
        LeadModel Item => _createLeadViewModel.Item;

        /// <summary>
        /// These ids are handed to the pickers so they can preselect the current choice. A
        /// _salesChannelId of 0 is read in OnResume as "no channel chosen yet".
        /// </summary>
        int _salesId = 0, _titleId = 0, _salesChannelId = 0, _branchId = 0;

        #endregion

        #region Override Methods

        /// <summary>
        /// Because this is async void, Android takes control back at the first await that does not
        /// finish at once. OnResume can therefore run before the form below is filled. Any
        /// exception stops the setup where it happened and is only logged.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_create_lead);

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var txtTitleToolbar = FindViewById<TextView>(Resource.Id.txtTitle);
                this.SetUpActionBar(toolbar, txtTitleToolbar, @Resources.GetString(Resource.String.app_createlead));
                txtTitleToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                var MainLayout = FindViewById<RelativeLayout>(Resource.Id.MainLayout);
                SetToolRelative(MainLayout);

                edtLead = FindViewById<EditText>(Resource.Id.edtLead);
                edtContactName = FindViewById<EditText>(Resource.Id.edtContactName);
                edtCompanyName = FindViewById<EditText>(Resource.Id.edtCompanyName);
                edtJobPosition = FindViewById<EditText>(Resource.Id.edtJobPosition);
                edtPhone = FindViewById<EditText>(Resource.Id.edtPhone);
                edtEmail = FindViewById<EditText>(Resource.Id.edtEmail);
                edtWebsite = FindViewById<EditText>(Resource.Id.edtWebsite);
                edtDescription = FindViewById<EditText>(Resource.Id.edtDescription);
                edtMobile = FindViewById<EditText>(Resource.Id.edtMobile);
                btnDeleteLead = FindViewById<Button>(Resource.Id.btnDeleteLead);
                // The delete button is hidden by default and shown further down only in edit mode
                // when the user has the unlink permission.
                btnDeleteLead.Visibility = ViewStates.Gone;

                var txtSalesPersonLabel = FindViewById<TextView>(Resource.Id.txtSalesPersonLabel);
                txtSalesPerson = FindViewById<TextView>(Resource.Id.txtSalesPerson);
                var txtSalesChannelLabel = FindViewById<TextView>(Resource.Id.txtSalesChannelLabel);
                txtSalesChannel = FindViewById<TextView>(Resource.Id.txtSalesChannel);

                var txtBranchLabel = FindViewById<TextView>(Resource.Id.txtBranchLabel);
                txtBranch = FindViewById<TextView>(Resource.Id.txtBranch);

                txtTitle = FindViewById<TextView>(Resource.Id.txtTitleValue);
                txtTitleLabel = FindViewById<TextView>(Resource.Id.txtTitleLabel);
                txtAddress = FindViewById<TextView>(Resource.Id.txtAddress);

                txtLeadInfo = FindViewById<TextView>(Resource.Id.txtLeadInfo);
                var txtLeadTag = FindViewById<TextView>(Resource.Id.txtLeadTag);
                var txtLeadPriority = FindViewById<TextView>(Resource.Id.txtLeadPriority);
                var txtLeadDescription = FindViewById<TextView>(Resource.Id.txtLeadDescription);
                imgTag = FindViewById<ImageView>(Resource.Id.imgTag);
                imgTag.SetColorFilter(Utils.TopNavBackgroundColor);
                rltSalesPersonLayout = FindViewById<RelativeLayout>(Resource.Id.rltSalesPersonLayout);
                rltSalesChannelLayout = FindViewById<RelativeLayout>(Resource.Id.rltSalesChannelLayout);
                rltBranchLayout = FindViewById<RelativeLayout>(Resource.Id.rltBranchLayout);
                layoutTag = FindViewById<RelativeLayout>(Resource.Id.layoutTag);
                rltTitleLayout = FindViewById<RelativeLayout>(Resource.Id.rltTitleLayout);
                rtlAddressLayout = FindViewById<RelativeLayout>(Resource.Id.rtlAddressLayout);
                // Tag chips are added to this flex container by SetTagView and by the tag branch
                // of OnActivityResult.
                tagFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.tagFlexLayout);
                tagFlexLayout.FlexWrap = 1;
                tagFlexLayout.AlignItems = 0;
                tagFlexLayout.AlignContent = 4;
                tagFlexLayout.SetShowDivider(2);
                // This placeholder is shown whenever there are no tag chips to display.
                flexEmptyView = FindViewById<View>(Resource.Id.flexEmptyView);

                btnDeleteLead.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                txtSalesPersonLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtSalesChannelLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtBranchLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                txtTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtTitleLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtAddress.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLeadInfo.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLeadTag.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLeadPriority.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtLeadDescription.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                txtSalesPerson.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtSalesChannel.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtBranch.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                edtLead.SetTypeface(FontFactory.GetRobotoMedium (this), TypefaceStyle.Normal);
                edtContactName.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtJobPosition.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtPhone.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtEmail.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtWebsite.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtMobile.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtDescription.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                var txtLeadTitleLabel = FindViewById<TextView>(Resource.Id.txtLeadTitleLabel);
                txtLeadTitleLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                var txtAddressLabel = FindViewById<TextView>(Resource.Id.txtAddressLabel);
                txtAddressLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtAddAddress = FindViewById<TextView>(Resource.Id.txtAddAddress);
                // The link reads as "add address" until a non-empty address is known, and then
                // switches to the edit text.
                txtAddAddress.Text = Resources.GetString(Resource.String.app_addaddress);
                txtAddAddress.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtAddAddress.SetTextColor(Utils.TopNavBackgroundColor);

                // The tag list must exist before SetTagView or OnActivityResult touch it. Both are
                // reached only after this point.
                _lstSelectedTags = new List<LeadTagModel>();
                imgStar1 = FindViewById<ImageView>(Resource.Id.imgStar1);
                imgStar2 = FindViewById<ImageView>(Resource.Id.imgStar2);
                imgStar3 = FindViewById<ImageView>(Resource.Id.imgStar3);

                // The same IsBranchShow flag also decides, a few lines below, whether the branch
                // id list is loaded, so the branch row and its data come and go together.
                if(Configuration.IsBranchShow)
                {
                    txtBranchLabel.Visibility = ViewStates.Visible;
                    rltBranchLayout.Visibility = ViewStates.Visible;
                } else
                {
                    txtBranchLabel.Visibility = ViewStates.Gone;
                    rltBranchLayout.Visibility = ViewStates.Gone;
                }

                // If the "lead" extra is missing, the value is 0. The view model gets this value
                // as RefId, and edit mode then depends only on whether its Item is non-null.
                int _refId = this.Intent.GetIntExtra("lead", 0);
                _createLeadViewModel = new CreateLeadViewModel { RefId = _refId };
                _createTaskViewModel = new CreateTaskViewModel();
                _searchDataViewModel = new SearchDataViewModel();

                if (Configuration.IsBranchShow)
                {
                    // This branch load is awaited before the Item check, so the form is filled
                    // only after it finishes.
                    await _createLeadViewModel.LoadOnChangeBranchIDsListApiAsync();
                }

                if (Item != null)
                {
                    txtTitleToolbar.Text = Resources.GetString(Resource.String.app_editLead);
                    if (ModulePermission.CRMLead.CanUnlink)
                    {
                        btnDeleteLead.Visibility = ViewStates.Visible;
                    }
                    edtLead.Text = Item?.Name;
                    edtContactName.Text = Item.ContactName;
                    edtCompanyName.Text = Item.PartnerName;
                    edtJobPosition.Text = Item.JobPosition;
                    edtPhone.Text = Item.PhoneNumber;
                    edtEmail.Text = Item.Email;
                    txtTitle.Text = Item.TitleName;
                    // Invisible rather than Gone keeps the label's space in the layout, so the
                    // title row does not shift when a title is later picked in AddTitle.
                    txtTitleLabel.Visibility = !string.IsNullOrEmpty(txtTitle.Text) ? ViewStates.Visible : ViewStates.Invisible;
                    edtMobile.Text = Item.MobileNumber;
                    edtWebsite.Text = Item.Website;
                    edtDescription.Text = Item.Description;
                    // An empty salesperson or channel name falls back to the placeholder resource
                    // string, so the row never shows blank text.
                    txtSalesPerson.Text = !string.IsNullOrEmpty(Item.SalePersonName) ? Item.SalePersonName : Resources.GetString(Resource.String.app_salespersoon);
                    txtSalesChannel.Text = !string.IsNullOrEmpty(Item.SaleChanneName) ? Item.SaleChanneName : Resources.GetString(Resource.String.app_saleschannel);
                    txtBranch.Text = Item.BranchName;
                    // Copying the stored priority means a save without touching the stars keeps
                    // the lead's existing priority.
                    priorityValue = Item.Priority;

                    // The number of filled star2 images equals the priority. For example, "2"
                    // fills the first two stars and leaves the third empty. Any other value keeps
                    // the layout's images, while priorityValue still holds that unknown value.
                    switch (Item.Priority)
                    {
                        case "0":
                            imgStar1.SetImageResource(Resource.Drawable.star);
                            imgStar2.SetImageResource(Resource.Drawable.star);
                            imgStar3.SetImageResource(Resource.Drawable.star);
                            break;
                        case "1":
                            imgStar1.SetImageResource(Resource.Drawable.star2);
                            imgStar2.SetImageResource(Resource.Drawable.star);
                            imgStar3.SetImageResource(Resource.Drawable.star);
                            break;
                        case "2":
                            imgStar1.SetImageResource(Resource.Drawable.star2);
                            imgStar2.SetImageResource(Resource.Drawable.star2);
                            imgStar3.SetImageResource(Resource.Drawable.star);
                            break;
                        case "3":
                            imgStar1.SetImageResource(Resource.Drawable.star2);
                            imgStar2.SetImageResource(Resource.Drawable.star2);
                            imgStar3.SetImageResource(Resource.Drawable.star2);
                            break;
                        default:
                            break;
                    }
                    
                    // If Tags is null the comparison is false, so SetTagView runs only when there
                    // is at least one tag. Otherwise _lstSelectedTags stays empty and saving sends
                    // no tags.
                    if (Item.Tags?.Count > 0)
                    {
                        SetTagView();
                    }
                   
                    // Each pick is stored twice. The Selected models feed the request, and the
                    // underscore ids feed the pickers' preselection, so both must be kept in step.
                    SelectedSalesPerson.Id = Item.SalePersonId;
                    SelectedSalesChannel.Id = Item.SaleChannelId;
                    SelectedTitle.Id = Item.TitleId;
                    SelectedBranch.Id = Item.BranchId;
                    _salesId = Item.SalePersonId;
                    _titleId = Item.TitleId;
                    _salesChannelId = Item.SaleChannelId;
                    _branchId = Item.BranchId;
                    // The address is rebuilt from the lead's flat fields so that the address
                    // screen and the request use one shape. In edit mode it is always non-null, so
                    // the address screen opens with IsEdit true even when every field is empty.
                    addressModel = new AddressModel
                    {
                        Street = Item.Street,
                        Street2 = Item.Street2,
                        City = Item.City,
                        StateId = Item.StateId,
                        State = Item.StateName,
                        CountryId = Item.CountryId,
                        Country = Item.CountryName,
                        Zipcode = Item.Zip,
                    };
                    // The address text and the edit label are set only when the formatted location
                    // is non-empty. Otherwise the "add address" state from above stays.
                    if (!string.IsNullOrEmpty(_createLeadViewModel.GetLocation(addressModel)))
                    {
                        txtAddAddress.Text = Resources.GetString(Resource.String.app_editaddress);
                        txtAddress.Text = _createLeadViewModel.GetLocation(addressModel);
                    }
                }
                else
                {
                    // This call is not awaited, so the salesperson lookup finishes later, possibly
                    // after OnResume has already run.
                    SetDefaultSalesPersopnData();
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// The handlers are attached here and removed in OnPause, so each view holds exactly one
        /// subscription while the screen is in front, even after returning from child screens.
        /// </summary>
        protected async  override void OnResume()
        {
            try
            {
                base.OnResume();
                layoutTag.Click += TagLayoutClick;
                btnDeleteLead.Click += BtnDeleteLead_Click;
                rltSalesPersonLayout.Click += RltSalesPersonLayout_Click;
                rltSalesChannelLayout.Click += RltSalesChannelLayout_Click;
                imgStar1.Click += ImgStar1_Click;
                imgStar2.Click += ImgStar2_Click;
                imgStar3.Click += ImgStar3_Click;
                rltBranchLayout.Click += RltBranchLayout_Click;
                rltTitleLayout.Click += RltTitleLayout_Click;
                rtlAddressLayout.Click += RtlAddressLayout_Click;

                // This runs on every resume, including the return from the tag, address and
                // salesperson screens. The first loaded channel is set only while no channel is
                // set yet. If the list is empty, Items[0] throws, and the exception is logged.
                await _createLeadViewModel.LoadSalesChannelApiAsync();
                if (_salesChannelId == 0)
                    AddChannel(_createLeadViewModel.Items[0]);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// This mirrors OnResume. Removing a handler that was never added is a no-op for C# events,
        /// so a pause after a failed OnResume is harmless.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                layoutTag.Click -= TagLayoutClick;
                btnDeleteLead.Click -= BtnDeleteLead_Click;
                rltSalesPersonLayout.Click -= RltSalesPersonLayout_Click;
                rltSalesChannelLayout.Click -= RltSalesChannelLayout_Click;
                imgStar1.Click -= ImgStar1_Click;
                imgStar2.Click -= ImgStar2_Click;
                imgStar3.Click -= ImgStar3_Click;
                rltBranchLayout.Click -= RltBranchLayout_Click;
                rltTitleLayout.Click -= RltTitleLayout_Click;
                rtlAddressLayout.Click -= RtlAddressLayout_Click;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Copies Item.Tags into _lstSelectedTags and rebuilds one chip per tag. Each chip is
        /// wrapped in a RelativeLayout with 5 dp padding that spaces it from its neighbours. The
        /// same chip-building steps are repeated in OnActivityResult, so a change to the chip look
        /// must be made in both places.
        /// </summary>
        void SetTagView()
        {
            try
            {
                if (Item.Tags != null)
                {
                    _lstSelectedTags.Clear();
                    _lstSelectedTags.AddRange(Item.Tags);
                    // Old chips are removed first so the chips always match the list and are never
                    // appended twice.
                    tagFlexLayout.RemoveAllViews();
                    flexEmptyView.Visibility = _lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;

                    foreach (var item in _lstSelectedTags)
                    {
                        RelativeLayout layout = new RelativeLayout(this);
                        RelativeLayout.LayoutParams relativeParams = new RelativeLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                        layout.LayoutParameters = relativeParams;
                        layout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                        MaterialChipView.Chip chip = new MaterialChipView.Chip(this);
                        RelativeLayout.LayoutParams paramsChip = new RelativeLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                        chip.LayoutParameters = paramsChip;
                        chip.ChipText = item.Name;
                        chip.TextColor = Android.Graphics.Color.White;
                        // Color.ParseColor throws on a color string it cannot read. The exception
                        // is caught below, and the chips added before that tag remain on screen.
                        chip.BackgroundColor = Android.Graphics.Color.ParseColor(item.Color);
                        chip.StrokeSize = 1;
                        chip.StrokeColor = Android.Graphics.Color.ParseColor(item.Color);
                        // The tag id is stored on the chip view so the chip can be matched back to
                        // its LeadTagModel.
                        chip.Tag = item.Id;
                        layout.AddView(chip);
                        tagFlexLayout.AddView(layout);
                    }
                    txtLeadInfo.Focusable = true;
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

        /// <summary>
        /// Opens the salesperson list with the current _salesId. The pick comes back in
        /// OnActivityResult under salesPersonRequestCode. With no network the click does nothing
        /// and shows no message.
        /// </summary>
        void RltSalesPersonLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;

                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                // ClearTop means that if the target activity is already in the task, the
                // activities above it are closed instead of a second copy being stacked.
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
        /// Any fragment already tagged "dialog" is removed in the same transaction before the new
        /// one is shown, so only one picker dialog exists at a time. The transaction also goes on
        /// the back stack, so Back closes the dialog first.
        /// </summary>
        private void RltSalesChannelLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;

                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);
                SalesChannelDialogFragment dialogFrag = SalesChannelDialogFragment.NewInstace(_salesChannelId);
                dialogFrag.Show(fragmentTransaction, "dialog");
                // The callback is subscribed to the new dialog instance on each click, so every
                // open adds its own handler to a fresh fragment.
                dialogFrag.AddChannelData += AddChannel;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// These are shared by the channel, branch and title click handlers and hold only the most
        /// recent transaction and the previous dialog.
        /// </summary>
        Android.Support.V4.App.FragmentTransaction fragmentTransaction;
        Android.Support.V4.App.Fragment fragmentPrev;

        /// <summary>
        /// OnActivityResult passes null here when the result intent had no data. obj.Id then throws
        /// before anything changes, so the previous salesperson stays and the exception is logged.
        /// </summary>
        private void AddAssign(UserSearchModel obj)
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

        private void RltBranchLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;

                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);
                LeadBranchDialogFragment dialogFrag = LeadBranchDialogFragment.NewInstace(_branchId);
                dialogFrag.Show(fragmentTransaction, "dialog");
                dialogFrag.AddBranchData += AddBranch;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The request built in CreateUpdateLead sets no branch, so SelectBranchId on the view
        /// model is the only place this screen hands on the branch choice.
        /// </summary>
        private void AddBranch(BaseTitleModel obj)
        {
            try
            {
                _branchId = obj.Id;
                txtBranch.Text = obj.Title;
                SelectedBranch = obj;
                _createLeadViewModel.SelectBranchId = _branchId;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This is called both by the channel dialog and by OnResume's default pick. After it runs,
        /// _salesChannelId is non-zero for any real channel, which stops OnResume from overriding
        /// the choice.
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
        /// Finish follows the base call and the exit animation is played. No result is set here,
        /// unlike DeleteLead, so the caller gets no Ok after a save.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Builds the request from the current inputs, the selected models, the tag ids and the
        /// priority. It closes the screen only when the view model reports success. As async void,
        /// it returns to the menu handler at once, so a second Save tap can start another call
        /// before the first one finishes.
        /// </summary>
        async void CreateUpdateLead()
        {
            try
            {
                CreateLeadRequest request = new CreateLeadRequest
                {
                    Name = edtLead.Text,
                    ContactName = edtContactName.Text,
                    PartnerName = edtCompanyName.Text,
                    JobPosition = edtJobPosition.Text,
                    PhoneNumber = edtPhone.Text,
                    Email = edtEmail.Text,
                    Website = edtWebsite.Text,
                    UserId = SelectedSalesPerson.Id,
                    SaleChannelId = SelectedSalesChannel.Id,
                    TagIds = _lstSelectedTags.Select(x => x.Id).ToList(),
                    Priority = priorityValue,
                    Mobile = edtMobile.Text,
                    Description = edtDescription.Text,
                    TitleId = SelectedTitle.Id
                };
                // Only the address ids and the text parts are copied. State and Country names are
                // display-only, and with no address the request address fields are left unset.
                if (addressModel != null)
                {
                    request.Street = addressModel.Street;
                    request.Street2 = addressModel.Street2;
                    request.City = addressModel.City;
                    request.CountryId = addressModel.CountryId;
                    request.StateId = addressModel.StateId;
                    request.ZipCode = addressModel.Zipcode;
                }
                // Passing Item != null lets the view model choose update for an existing lead and
                // create for a new one.
                if (await _createLeadViewModel.CreateOrUpdateLeadAsync(request, Item != null))
                {
                    OnBackPressed();
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Opens the tag screen with the current tags as JSON under "selectedTags". The chosen list
        /// comes back in OnActivityResult under TagListCode as "tagList".
        /// </summary>
        void TagLayoutClick(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(GarteVel.Droid.Activity.CRM.LeadTagListActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("selectedTags", JsonConvert.SerializeObject(_lstSelectedTags));
                StartActivityForResult(intent, TagListCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void BtnDeleteLead_Click(object sender, EventArgs e)
        {
            try
            {
                DeleteLead();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// With no network it returns silently. On success it sets Result.Ok with an empty intent,
        /// which is how the caller learns the lead is gone, and closes the screen.
        /// </summary>
        private async void DeleteLead()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;

                if (await _createLeadViewModel.DeleteLeadAsync())
                {
                    Intent data = new Intent();
                    SetResult(Result.Ok, data);
                    Finish();
                    Utils.ExitAnim(this);
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Sends IsEdit as whether an address exists. The model is sent as JSON, which Json.NET
        /// writes as "null" when there is no address. The edited address comes back under
        /// AddAddressCode.
        /// </summary>
        void RtlAddressLayout_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(AddAddressActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("IsEdit", addressModel != null);
                intent.PutExtra("AddressModel", JsonConvert.SerializeObject(addressModel));
                StartActivityForResult(intent, AddAddressCode);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same single-dialog pattern as the channel and branch pickers, seeded with the current
        /// _titleId. The pick arrives in AddTitle.
        /// </summary>
        void RltTitleLayout_Click(object sender, EventArgs e)
        {
            try
            {
                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);
                TitleDialogFragment dialogFrag = TitleDialogFragment.NewInstace(_titleId);
                dialogFrag.Show(fragmentTransaction, "dialog");
                dialogFrag.AddTitleData += AddTitle;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The star handlers set the priority to 1, 2 or 3 and fill that many stars. Clicking can
        /// never give "0", which comes only from the field's default or from Item.Priority.
        /// </summary>
        private void ImgStar1_Click(object sender, EventArgs e)
        {
            try
            {
                priorityValue = "1";
                imgStar1.SetImageResource(Resource.Drawable.star2);
                imgStar2.SetImageResource(Resource.Drawable.star);
                imgStar3.SetImageResource(Resource.Drawable.star);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgStar2_Click(object sender, EventArgs e)
        {
            try
            {
                priorityValue = "2";
                imgStar1.SetImageResource(Resource.Drawable.star2);
                imgStar2.SetImageResource(Resource.Drawable.star2);
                imgStar3.SetImageResource(Resource.Drawable.star);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgStar3_Click(object sender, EventArgs e)
        {
            try
            {
                priorityValue = "3";
                imgStar1.SetImageResource(Resource.Drawable.star2);
                imgStar2.SetImageResource(Resource.Drawable.star2);
                imgStar3.SetImageResource(Resource.Drawable.star2);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Results are handled only when the request code matches and the result is Ok, so a
        /// cancelled child screen leaves every field as it was. With the Ok result, a null data
        /// intent makes the tag and address branches throw, and that exception is logged.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == TagListCode && resultCode == Result.Ok)
                {
                    // The list is rebuilt from the returned JSON rather than merged, so tags the
                    // user removed on the tag screen disappear here.
                    var tagData = data.GetStringExtra("tagList").Deserialize<List<LeadTagModel>>();
                    if (tagData != null)
                    {
                        _lstSelectedTags.Clear();
                        _lstSelectedTags.AddRange(tagData);
                        tagFlexLayout.RemoveAllViews();
                        flexEmptyView.Visibility = _lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;

                        foreach (var item in _lstSelectedTags)
                        {
                            RelativeLayout layout = new RelativeLayout(this);
                            RelativeLayout.LayoutParams relativeParams = new RelativeLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                            layout.LayoutParameters = relativeParams;
                            layout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                            MaterialChipView.Chip chip = new MaterialChipView.Chip(this);
                            RelativeLayout.LayoutParams paramsChip = new RelativeLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                            chip.LayoutParameters = paramsChip;
                            chip.ChipText = item.Name;
                            chip.TextColor = Android.Graphics.Color.White;
                            chip.BackgroundColor = Android.Graphics.Color.ParseColor(item.Color);
                            chip.StrokeSize = 1;
                            chip.StrokeColor = Android.Graphics.Color.ParseColor(item.Color);
                            chip.Tag = item.Id;
                            layout.AddView(chip);
                            tagFlexLayout.AddView(layout);
                        }
                        txtLeadInfo.Focusable = true;
                    }
                    else
                    {
                        // When the returned tags cannot be read, only the placeholder is shown.
                        // _lstSelectedTags and the existing chips are left as they were and are
                        // still sent on save.
                        flexEmptyView.Visibility = ViewStates.Visible;
                    }
                }
                else if (requestCode == AddAddressCode && resultCode == Result.Ok)
                {
                    // The returned address replaces the old model whole, and the label switches
                    // between edit and add based on whether the formatted text is empty.
                    addressModel = data.GetStringExtra("AddressModel").Deserialize<AddressModel>();
                    txtAddress.Text = _createLeadViewModel.GetLocation(addressModel);
                    txtAddAddress.Text = !string.IsNullOrEmpty(txtAddress.Text) ? Resources.GetString(Resource.String.app_editaddress) : Resources.GetString(Resource.String.app_addaddress);
                }
                else if (requestCode == salesPersonRequestCode && resultCode == Result.Ok)
                {
                    // A missing data intent becomes null here, which AddAssign turns into a logged
                    // exception with no change made.
                    var selectedTax = data != null ? data.GetStringExtra("Model").Deserialize<UserSearchModel>() : null;
                    AddAssign(selectedTax);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The menu is inflated outside the try, so an inflate failure is not caught here. Only the
        /// Save title is restyled: RelativeSizeSpan(1.1f) over the whole text makes it 10% larger
        /// than the default menu text.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.SaveMenu, menu);
            try
            {
                for (int i = 0; i < menu.Size(); i++)
                {
                    var item = menu.GetItem(i);
                    if (item.ItemId == Resource.Id.MenuSave)
                    {
                        SpannableString s = new SpannableString(Resources.GetString(Resource.String.app_save));
                        int spanTextLength = s.Length();
                        s.SetSpan(new RelativeSizeSpan(1.1f), 0, spanTextLength, SpanTypes.ExclusiveInclusive);
                        item.SetTitle(s);
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Save starts CreateUpdateLead without waiting for it and reports the item as handled
        /// straight away. The screen closes later only if the save succeeds.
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
                    case Resource.Id.MenuSave:
                        CreateUpdateLead();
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

        #region Method
        /// <summary>
        /// Unlike edit mode's empty check, a picked title always makes the label visible.
        /// </summary>
        private void AddTitle(BaseTitleModel obj)
        {
            try
            {
                _titleId = obj.Id;
                txtTitle.Text = obj.Title;
                txtTitleLabel.Visibility = ViewStates.Visible;
                SelectedTitle = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        /// <summary>
        /// Loads the user list and picks the entry whose Id equals Settings.UserId as the default
        /// salesperson. If the list is empty or has no such user, the salesperson stays unset and
        /// the row keeps its layout text.
        /// </summary>
        private async void SetDefaultSalesPersopnData()
        {
            try
            {
                await _searchDataViewModel.LoadUserApiAsync(IsQuotation: false);
                if (_searchDataViewModel.FilterItems != null && _searchDataViewModel.FilterItems.Count > 0)
                {
                    var UserSearchModel = _searchDataViewModel.FilterItems.FirstOrDefault(x => x.Id == Settings.UserId);
                    if (UserSearchModel != null)
                    {
                        _salesId = UserSearchModel.Id;
                        txtSalesPerson.Text = UserSearchModel.Name;
                        SelectedSalesPerson = UserSearchModel;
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
