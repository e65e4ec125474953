/*
 * Shows a payment terms picker as a dialog and reports the chosen term through the
 * AddCustomerVendorData callback rather than an activity result. The IsVendor argument decides
 * whether the vendor or the customer filter and preselected id are used. OnCreateView shows the
 * loader and starts Init, which loads terms through CreateContactViewModel and then calls
 * BindData. BindData filters by the search text and fills or hides the list. Search, clear and
 * cancel handlers are attached in OnResume and detached in OnPause.
 */
using System;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using GarteVel.Droid.Adapter.Contacts;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.Contacts
{
    public class CompanyCustomerVendorPaymentDialogFragment : DialogFragment
    {
        #region Private Variables
        TextView txtProjectDialogCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstCustomerVendor;
        ImageView imgSearchCancel;
        #endregion

        #region Public Variables
        /// <summary>
        /// Created in OnCreateView; Init loads into it and BindData filters from it.
        /// </summary>
        public CreateContactViewModel _createContactViewModel;
        /// <summary>
        /// Set by the caller after NewInstace; OnCreateView dismisses the dialog when it is null,
        /// and AddCustomerVendor invokes it with the chosen term.
        /// </summary>
        public Action<PaymentTermsModel> AddCustomerVendorData;
        CompanyCustomerVendorPaymentDialogAdapter companycustomervendoradapter;
        /// <summary>
        /// Read from the IsVendor argument; it stays false when no Arguments are set.
        /// </summary>
        bool _isVendor;
        /// <summary>
        /// Preselected ids for the two modes; BindData uses only the one that matches _isVendor.
        /// </summary>
        int _customerPaymentId;
        int _vendorPaymentId;
        /// <summary>
        /// The bundle is kept as Arguments and survives recreation, but the two payment ids are
        /// plain fields. After recreation those ids reset to 0, while _isVendor is restored, and
        /// the picker closes itself.
        /// </summary>
        public static CompanyCustomerVendorPaymentDialogFragment NewInstace(Bundle bundle,int customerPaymentId,int vendorPaymentId)
        {
            CompanyCustomerVendorPaymentDialogFragment fragment = new CompanyCustomerVendorPaymentDialogFragment();
            fragment.Arguments = bundle;
            fragment._customerPaymentId = customerPaymentId;
            fragment._vendorPaymentId = vendorPaymentId;
            return fragment;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Makes the dialog window full width with content height and replaces its background with
        /// a transparent drawable inset by 20 pixels on every side, so the layout shows with a
        /// margin around it.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            var d = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent);
            Android.Graphics.Drawables.InsetDrawable inset = new Android.Graphics.Drawables.InsetDrawable(d, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_fragment_customer_vendor, container, false);

            try
            {
                // A recreated dialog has lost its AddCustomerVendorData callback, so it closes itself.
                if (AddCustomerVendorData == null) Dismiss();
                TextView txtProjectDialog = view.FindViewById<TextView>(Resource.Id.txtProjectDialog);
                txtProjectDialogCancel = view.FindViewById<TextView>(Resource.Id.txtProjectDialogCancel);
                RelativeLayout rltDialogSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltDialogSearch);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                RelativeLayout rltResCustomerDetails = view.FindViewById<RelativeLayout>(Resource.Id.rltResCustomerDetails);
                lstCustomerVendor = view.FindViewById<ListView>(Resource.Id.lstData);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                // The loader shows and the empty panel hides until Init finishes.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                TextView txtCreateContact = view.FindViewById<TextView>(Resource.Id.txtCreateContact);
                txtCreateContact.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                ProgressBar progress_bar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                if (Arguments != null)
                {
                    // GetBoolean returns false when the key is absent, so a bundle without
                    // IsVendor gives the customer mode.
                    _isVendor = Arguments.GetBoolean("IsVendor");
                }
                _createContactViewModel = new CreateContactViewModel();
                // Both modes use the same title and hint; only the placeholder text in
                // txtCreateContact differs.
                if (_isVendor)
                {
                    txtProjectDialog.Text = LocalizationResources.PaymentTerms;
                    edtSearch.Hint = Resources.GetString(Resource.String.strSearchAllCompny);
                    txtCreateContact.Text = Resources.GetString(Resource.String.strVendorPlaceholder);
                }
                else
                {
                    txtProjectDialog.Text = LocalizationResources.PaymentTerms;
                    edtSearch.Hint = Resources.GetString(Resource.String.strSearchAllCompny);
                    txtCreateContact.Text = Resources.GetString(Resource.String.strCustomerPlaceholder);
                }
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Not awaited, so the view is returned while the terms load.
                Init();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }
        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // These three handlers pair with the removals in OnPause, keeping one subscription
                // each while resumed.
                this.edtSearch.TextChanged += EdtSearch_TextChanged;
                this.imgSearchCancel.Click += ImgSearchCancel_Click;
                this.txtProjectDialogCancel.Click += TxtProjectDialogCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public override void OnPause()
        {
            try
            {
                base.OnPause();
                this.edtSearch.TextChanged -= EdtSearch_TextChanged;
                this.imgSearchCancel.Click -= ImgSearchCancel_Click;
                this.txtProjectDialogCancel.Click -= TxtProjectDialogCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// The first tap clears the text, which raises TextChanged, shows the icon again and
        /// rebinds the unfiltered list. A tap on an empty box hides the keyboard and the icon.
        /// </summary>
        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    Utils.HideKeyboard(edtSearch);
                    imgSearchCancel.Visibility = ViewStates.Gone;
                }
                else
                {
                    edtSearch.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Every edit shows the clear icon and reruns the filter on the whole current text.
        /// </summary>
        private void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Hides the loader only after LoadPaymentTermsApiAsync completes, then binds. A failed
        /// load hides the loader in the catch block and logs, and BindData is not called.
        /// </summary>
        private async void Init()
        {
            try
            {
                await _createContactViewModel.LoadPaymentTermsApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        /// <summary>
        /// The header cancel text dismisses the dialog without calling the callback.
        /// </summary>
        private void TxtProjectDialogCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Vendor mode passes _vendorPaymentId and VendorPaymentTerms, and customer mode passes
        /// _customerPaymentId and CustomerPaymentTerms, along with the search text. The results are
        /// read from PaymentTermsFiltertems. Example: with _isVendor false, _customerPaymentId 3
        /// and text "net", customer terms are filtered by "net" with SelectPaymentTermsId set to 3.
        /// The adapter is created on the first non-empty result and updated afterwards, and an
        /// empty result swaps the list for the empty panel.
        /// </summary>
        private void BindData()
        {
            try
            {
                if(_isVendor)
                {
                    _createContactViewModel.SelectPaymentTermsId = _vendorPaymentId;
                    _createContactViewModel.CustomerFilterData(CreateContactPopupType.VendorPaymentTerms, edtSearch.Text);
                }
                else
                {
                    _createContactViewModel.SelectPaymentTermsId = _customerPaymentId;
                    _createContactViewModel.CustomerFilterData(CreateContactPopupType.CustomerPaymentTerms, edtSearch.Text);
                }
                if (_createContactViewModel.PaymentTermsFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstCustomerVendor.Visibility = ViewStates.Visible;
                    if (companycustomervendoradapter == null)
                    {
                        // The fragment itself is passed to the adapter together with the filtered
                        // items.
                        companycustomervendoradapter = new CompanyCustomerVendorPaymentDialogAdapter(Activity, _createContactViewModel.PaymentTermsFiltertems, this);
                        lstCustomerVendor.Adapter = companycustomervendoradapter;
                    }
                    else
                    {
                        companycustomervendoradapter.UpdateItem(_createContactViewModel.PaymentTermsFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstCustomerVendor.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Dismisses first and then invokes the callback with the chosen term. Because the call is
        /// null-conditional, a missing callback only closes the dialog.
        /// </summary>
        public void AddCustomerVendor(PaymentTermsModel addCustomerVendor)
        {
            try
            {
                Dialog.Dismiss();
                AddCustomerVendorData?.Invoke(addCustomerVendor);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

    }
}
