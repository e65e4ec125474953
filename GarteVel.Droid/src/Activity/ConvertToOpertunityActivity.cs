/*
 * Lets the user turn a lead into an opportunity by choosing a sales person, a sales channel and
 * how the customer is handled, then sending that choice to the server. OnCreate reads the lead ids
 * from the intent and loads the lead's customer record through the opportunity view model. It then
 * turns that record's user, team and partner ids into display titles, which seed the three
 * Selected* models and the matching id fields. The sales person and customer pickers report back
 * through OnActivityResult, and the channel dialog reports back through an event. The create
 * button reads the Selected* models and the current action, and on success returns to the lead and
 * opportunity list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Fragments;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using Square.Picasso;

namespace GarteVel.Droid.Activity
{
    /// <summary>
    /// Screen state lives in fields shared by every handler. The plain id fields and the Selected*
    /// models describe the same choices, so every setter updates them together.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class ConvertToOpertunityActivity : BaseActivity
    {
        /// <summary>
        /// _LeadId goes to the conversion API, while _itemid is used only to load the customer
        /// record. Each is 0 when the intent lacks its extra.
        /// </summary>
        int _LeadId;
        int _itemid;
        RelativeLayout rltSalesPersonLayout;
        RelativeLayout rltSalesChannelLayout;
        RelativeLayout rltCustomerLayout;

        TextView txtSalesPerson;
        TextView txtSalesChannel;
        TextView txtCustomerLabel;
        TextView txtCustomer;

        Button btnCreateOpertunity;
        RadioButton linkCustomer; 
        RadioButton createCustomer;
        RadioButton donotLinkCustomer;

        /// <summary>
        /// Holds the current customer handling. Its lower-cased enum name becomes the request's
        /// Action, so OpportunityAction.Exist is sent as "exist".
        /// </summary>
        OpportunityAction _opportunityaction;
        public OpportunityViewModel _opportunityViewModel;
        SearchDataViewModel _searchDataViewModel;

        /// <summary>
        /// These ids are passed to the pickers as intent extras or as the dialog's argument. They
        /// change together with the Selected* models below.
        /// </summary>
        int _salesId;
        int _customerId;
        int _salesChannelId;

        /// <summary>
        /// These start as new instances so the create button can read .Id without a null check. If
        /// nothing loads or is picked, the request carries whatever Id a new instance holds.
        /// </summary>
        UserSearchModel SelectedSalesPerson = new UserSearchModel();
        UserSearchModel SelectedSalesChannel = new UserSearchModel();
        BaseTitleModel SelectedCustomer = new BaseTitleModel();

        /// <summary>
        /// OnActivityResult uses these codes to tell the two ProductTaxActivity results apart, so
        /// they must stay distinct.
        /// </summary>
        int salesPersonRequestCode = 1006;
        int customerRequestCode = 1008;
        /// <summary>
        /// OnCreate is async void, so it returns to Android at its first await. OnResume can
        /// therefore attach the click handlers while the loads are still pending. Any exception is
        /// logged, and the screen keeps whatever had been filled in up to that point.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.ConvertToOpertunityActionScreen);

                var _toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var _txtToolBarTitle = FindViewById<TextView>(Resource.Id.txtToolBarTitle);
                SetUpActionBar(_toolbar, _txtToolBarTitle, LocalizeStrings.LocalizationResources.ConvertToOpportunity);
                _txtToolBarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                var toolbarRelative = FindViewById<RelativeLayout>(Resource.Id.toolbarRelative);
                SetToolRelative(toolbarRelative);

                _LeadId = this.Intent.GetIntExtra("LeadId", 0);
                _itemid = this.Intent.GetIntExtra("LeadDetailId", 0);

                var txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                var txtSubTitle = FindViewById<TextView>(Resource.Id.txtSubTitle);

                txtSalesPerson = FindViewById<TextView>(Resource.Id.txtSalesPerson);
                var txtSalesPersonLabel = FindViewById<TextView>(Resource.Id.txtSalesPersonLabel);

                txtSalesChannel = FindViewById<TextView>(Resource.Id.txtSalesChannel);
                var txtSalesChannelLabel = FindViewById<TextView>(Resource.Id.txtSalesChannelLabel);

                var txtNoteHeading = FindViewById<TextView>(Resource.Id.txtNoteHeading);
                txtCustomerLabel = FindViewById<TextView>(Resource.Id.txtCustomerLabel);

                txtCustomer = FindViewById<TextView>(Resource.Id.txtCustomer);
                linkCustomer = FindViewById<RadioButton>(Resource.Id.linkCustomer);
                createCustomer = FindViewById<RadioButton>(Resource.Id.createCustomer);
                donotLinkCustomer = FindViewById<RadioButton>(Resource.Id.donotLinkCustomer);

                linkCustomer.ButtonTintList = ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
                createCustomer.ButtonTintList = ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
                donotLinkCustomer.ButtonTintList = ColorStateList.ValueOf(Utils.TopNavBackgroundColor);

                rltSalesPersonLayout = FindViewById<RelativeLayout>(Resource.Id.rltSalesPersonLayout);
                rltSalesChannelLayout = FindViewById<RelativeLayout>(Resource.Id.rltSalesChannelLayout);
                rltCustomerLayout = FindViewById<RelativeLayout>(Resource.Id.rltCustomerLayout);

                btnCreateOpertunity = FindViewById<Button>(Resource.Id.btnCreateOpertunity);
                btnCreateOpertunity.Background = GarteVel.Droid.Helper.DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 40);
                btnCreateOpertunity.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                txtHeading.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Bold);
                txtNoteHeading.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Bold);
                txtSubTitle.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtSalesPersonLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtSalesChannelLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtCustomerLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                txtSalesPerson.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtSalesChannel.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtCustomer.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                // Nothing is the starting action until the server's customer record says
                // otherwise.
                _opportunityaction = OpportunityAction.Nothing;

                _opportunityViewModel = new OpportunityViewModel();
                _searchDataViewModel = new SearchDataViewModel();

                // This fills OpportunityCustomer, which the three lookups below read, so it must
                // finish before them.
                await _opportunityViewModel.LoadCustomerApiAsync(_itemid);
                // Each lookup turns one id from the customer record into an Id and Title pair. The
                // two flags differ per call: false,false for user_id, true,false for team_id and
                // false,true for partner_id. A null result leaves the text view and its id at
                // their defaults.
                var response = await _opportunityViewModel.LoadGetUserApiAsync(_opportunityViewModel.OpportunityCustomer.user_id, false, false);
                if (response != null)
                {
                    _salesId = response.Id;
                    txtSalesPerson.Text = response.Title;
                    SelectedSalesPerson.Id = response.Id;
                }

                response = await _opportunityViewModel.LoadGetUserApiAsync(_opportunityViewModel.OpportunityCustomer.team_id, true,false);
                if (response != null)
                {
                    _salesChannelId = response.Id;
                    txtSalesChannel.Text = response.Title;
                    SelectedSalesChannel.Id = response.Id;
                }

                response = await _opportunityViewModel.LoadGetUserApiAsync(_opportunityViewModel.OpportunityCustomer.partner_id, false,true);
                if (response != null)
                {
                    // _customerId is set here even when the action turns out to be Create or
                    // Nothing, so the request can still carry this partner id.
                    _customerId = response.Id;
                    txtCustomer.Text = response.Title;

                    SelectedCustomer.Id = response.Id;
                }

                if (_opportunityViewModel.OpportunityCustomer != null)
                {
                    // Actions are compared case-insensitively with the enum names, so the server
                    // value must match one of Create, Exist or Nothing. Any other
                    // value leaves no radio checked and keeps the Nothing default
                    // set above.
                    if (_opportunityViewModel.OpportunityCustomer.action.ToLower() == OpportunityAction.Create.ToString().ToLower())
                    {
                        // Create and Nothing hide the customer row and its label, and only Exist
                        // shows them, which matches the radio click handlers below.
                        createCustomer.Checked = true;
                        rltCustomerLayout.Visibility = ViewStates.Gone;
                        txtCustomerLabel.Visibility = ViewStates.Gone;

                        _opportunityaction = OpportunityAction.Create;
                    }
                    else if (_opportunityViewModel.OpportunityCustomer.action.ToLower() == OpportunityAction.Exist.ToString().ToLower())
                    {
                        linkCustomer.Checked = true;
                        rltCustomerLayout.Visibility = ViewStates.Visible;
                        txtCustomerLabel.Visibility = ViewStates.Visible;

                        _opportunityaction = OpportunityAction.Exist;
                    }
                    else if (_opportunityViewModel.OpportunityCustomer.action.ToLower() == OpportunityAction.Nothing.ToString().ToLower())
                    {
                        donotLinkCustomer.Checked = true;
                        rltCustomerLayout.Visibility = ViewStates.Gone;
                        txtCustomerLabel.Visibility = ViewStates.Gone;

                        _opportunityaction = OpportunityAction.Nothing;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        /// <summary>
        /// Handlers are attached here and removed in OnPause as a matched pair, so each resume adds
        /// exactly one subscription per control. Without the removal, one tap would run a handler
        /// once for every earlier resume.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();

                rltSalesPersonLayout.Click += RltSalesPersonLayout_Click;
                rltSalesChannelLayout.Click += RltSalesChannelLayout_Click;
                rltCustomerLayout.Click += RltCustomerLayout_Click;
                linkCustomer.Click += LinkCustomer_Click;
                createCustomer.Click += LinkCreateCustomer_Click;
                donotLinkCustomer.Click += DonotLinkCustomer_Click;
                btnCreateOpertunity.Click += BtnCreateOpertunity_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This detaches the same methods that OnResume attached. Both lists must name the same
        /// handlers, or subscriptions pile up across pause and resume.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();

                rltSalesPersonLayout.Click -= RltSalesPersonLayout_Click;
                rltSalesChannelLayout.Click -= RltSalesChannelLayout_Click;
                rltCustomerLayout.Click -= RltCustomerLayout_Click;
                linkCustomer.Click -= LinkCustomer_Click;
                createCustomer.Click -= LinkCreateCustomer_Click;
                donotLinkCustomer.Click -= DonotLinkCustomer_Click;
                btnCreateOpertunity.Click -= BtnCreateOpertunity_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Builds the request from the Selected* models rather than the plain id fields. PartnerId
        /// is sent whatever the action, so a customer loaded earlier still goes along with Create
        /// or Nothing.
        /// </summary>
        private async void BtnCreateOpertunity_Click(object sender, EventArgs e)
        {
            try
            {
                ConvertToOpportunityRequest request = new ConvertToOpportunityRequest()
                {
                    Action =_opportunityaction.ToString().ToLower(),
                    SaleChannelId = SelectedSalesChannel.Id,
                    PartnerId = SelectedCustomer.Id,
                    UserId = SelectedSalesPerson.Id,
                };


                // The view model reports success as a bool. On false the screen stays open with
                // its selections intact, and this method shows nothing.
                var response = await _opportunityViewModel.ConvertToOpportunityAPIAsync(request,_LeadId);
                if (response)
                {
                    // ClearTop brings back an existing LeadOpportunityActivity in the task and
                    // closes the screens above it instead of stacking a new copy. Finish then
                    // closes this screen as well.
                    Intent intent = new Intent(this, typeof(GarteVel.Droid.Activity.CRM.LeadOpportunityActivity));
                    intent.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(intent);
                    GarteVel.Droid.Utils.ExitAnim(this);
                    Finish();
                }


            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void LinkCustomer_Click(object sender, EventArgs e)
        {

            try
            {
                // The customer picker is shown only for Exist; Create and Nothing
                // hide it but keep the previous selection.
                rltCustomerLayout.Visibility = ViewStates.Visible;
                txtCustomerLabel.Visibility = ViewStates.Visible;

                _opportunityaction = OpportunityAction.Exist;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void LinkCreateCustomer_Click(object sender, EventArgs e)
        {
            try
            {
                rltCustomerLayout.Visibility = ViewStates.Gone;
                txtCustomerLabel.Visibility = ViewStates.Gone;

                // The radio click only records the choice. The request reads it when the create
                // button is tapped.
                _opportunityaction = OpportunityAction.Create;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The three radio click handlers are the only writers of _opportunityaction apart from
        /// OnCreate.
        /// </summary>
        private void DonotLinkCustomer_Click(object sender, EventArgs e)
        {

            try
            {
                rltCustomerLayout.Visibility = ViewStates.Gone;
                txtCustomerLabel.Visibility = ViewStates.Gone;

                _opportunityaction = OpportunityAction.Nothing;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        /// <summary>
        /// The toolbar Home button also reaches this method through OnOptionsItemSelected. The exit
        /// animation helper is called last, after the activity has been asked to finish.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {

                base.OnBackPressed();
                this.Finish();
                GarteVel.Droid.Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// When the network is down this returns without any message. The customer picker below has
        /// no such check.
        /// </summary>
        private void RltSalesPersonLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                // Opens ProductTaxActivity with isUserDialog set and the current _salesId. The
                // choice comes back in OnActivityResult under salesPersonRequestCode.
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isUserDialog", true);
                intent.PutExtra("salesId", _salesId);
                StartActivityForResult(intent, salesPersonRequestCode);


                GarteVel.Droid.Utils.EnterBottomAnim(this);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Any fragment already tagged "dialog" is removed in the same transaction that shows the
        /// new one, so only one dialog is shown. AddToBackStack lets Back dismiss it.
        /// </summary>
        private void RltSalesChannelLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                var ft = this.SupportFragmentManager.BeginTransaction();
                var prev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);
                }
                ft.AddToBackStack(null);
                var dialogFrag = SalesChannelDialogFragment.NewInstace(_salesChannelId);
                dialogFrag.Show(ft, "dialog");
                // The pick comes back through the AddChannelData event rather than an activity
                // result. Each click creates a new fragment, so each fragment carries a single
                // subscription.
                dialogFrag.AddChannelData += AddChannel;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Reuses ProductTaxActivity with isCustomer and IsFromQuotation set and the current
        /// _customerId. The result returns under customerRequestCode.
        /// </summary>
        private void RltCustomerLayout_Click(object sender, EventArgs e)
        { 
            try
            {
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isCustomer", true);
                intent.PutExtra("IsFromQuotation", true);
                intent.PutExtra("customerId", _customerId);
                StartActivityForResult(intent, customerRequestCode);
                
                
                GarteVel.Droid.Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces SelectedSalesPerson with the picked object itself, so the request later sends
        /// obj.Id. The label shows Name here, whereas OnCreate showed the lookup's Title.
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

        /// <summary>
        /// Updates the customer's id field, label and SelectedCustomer together. With a null obj
        /// the first line throws, the catch logs it, and the old values remain.
        /// </summary>
        private void AddCustomer(BaseTitleModel obj)
        {
            try
            {
                _customerId = obj.Id;
                txtCustomer.Text = obj.Title;

                SelectedCustomer = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handles the dialog fragment's AddChannelData event by setting the id, label and
        /// SelectedSalesChannel together.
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
        /// Routes the toolbar's Home button to OnBackPressed so both paths close the screen the
        /// same way. Other items, and the path after a logged exception, fall through to the base
        /// class.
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
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
           

        }

        /// <summary>
        /// Results are matched by request code, and only Result.Ok is used, so a cancelled picker
        /// leaves the current selection. The picker returns its choice as a serialized string in
        /// the "Model" extra. When data is null, a null model is handed to the setter.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == salesPersonRequestCode)
                {
                    if (resultCode == Result.Ok)
                    {
                        var model = data != null ? data.GetStringExtra("Model").Deserialize<UserSearchModel>() : null;

                        AddAssign(model);
                    }
                }
                else if (requestCode == customerRequestCode)
                {
                    if (resultCode == Result.Ok)
                    {
                        var model = data != null ? data.GetStringExtra("Model").Deserialize<BaseTitleModel>() : null;

                        AddCustomer(model);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Looks up the signed-in user, Settings.UserId, in the loaded user list and makes that
        /// user the sales person. If no item matches, the current choice stays. When FilterItems is
        /// null, the lifted comparison null &gt; 0 is false, so the block is skipped.
        /// </summary>
        async void SetDefaultSalesPersopnData()
        {
            try
            {
                await _searchDataViewModel.LoadUserApiAsync(false);
                if (_searchDataViewModel.FilterItems?.Count > 0)
                {
                    var defaultItem = _searchDataViewModel.FilterItems?.FirstOrDefault(x => x.Id == Settings.UserId);

                    if (defaultItem != null)
                    {
                        _salesId = defaultItem.Id;
                        txtSalesPerson.Text = defaultItem.Name;

                        SelectedSalesPerson = defaultItem;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Takes the first sales channel the API returns as the default. Only Id and Name are
        /// copied into a new UserSearchModel, which is what the create button reads.
        /// </summary>
        public async void SetDefaultSalesChannel()
        {
            try
            {
                await _opportunityViewModel.LoadSalesChannelApiAsync();
                if (_opportunityViewModel.Items?.Count > 0)
                {
                    var defaultItem = _opportunityViewModel.Items?.FirstOrDefault();

                    if (defaultItem != null)
                    {
                        _salesChannelId = defaultItem.Id;
                        txtSalesChannel.Text = defaultItem.Name;
                        UserSearchModel model = new UserSearchModel()
                        {
                            Id = defaultItem.Id,
                            Name = defaultItem.Name,
                        };
                        SelectedSalesChannel = model;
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
