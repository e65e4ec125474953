/*
 * Shows a searchable list in a dialog, using a CreateQuotationViewModel as the data source, and
 * passes the item the user picks to a callback. OnStart sizes the dialog window. OnCreateView sets
 * up the views and the view model, then starts Init, which loads data and calls BindData. Text
 * changes call BindData again, which filters by the search text and toggles between the list and
 * the empty state. AddDeliveryAddress and the cancel label both dismiss the dialog; only
 * AddDeliveryAddress invokes AddDeliveryAddressData.
 */
using System;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Models;
using GarteVel.ViewModels;
using GarteVel.LocalizeStrings;

namespace GarteVel.Droid.Fragments
{

    public class DeliveryAddressDialogFragment : DialogFragment
    {
        TextView txtOrderLineCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstDeliveryAddress;
        /// <summary>
        /// Set by the caller. It receives the picked item after the dialog is dismissed, and
        /// nothing happens if it is null.
        /// </summary>
        public Action<BaseTitleModel> AddDeliveryAddressData;
        DeliveryAddressDialogAdapter deliveryAddressDialogAdapter;
        public CreateQuotationViewModel _createQuotationViewModel;

        /// <summary>
        /// Takes no arguments; the view model is created later, in OnCreateView.
        /// </summary>
        public static DeliveryAddressDialogFragment NewInstace()
        {
            return new DeliveryAddressDialogFragment();
        }

        public override void OnStart()
        {
            base.OnStart();
            // set the custom width and height
            Dialog.Window.SetLayout(-1, -2);
            // -1 and -2 above are MatchParent width and WrapContent height. The background is then
            // replaced with a transparent drawable inset by 20 pixels on each side, which leaves a
            // transparent margin around the layout.
            var cd = new ColorDrawable(Color.Transparent);
            var inset = new InsetDrawable(cd, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        /// <summary>
        /// Inflates the dialog_invoice_address layout. If setup throws, the exception is logged and
        /// the view is still returned, and fields after the failing line stay null.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_invoice_address, container, false);
            try
            {
                TextView txtpopupClose = view.FindViewById<TextView>(Resource.Id.txtpopupClose);
                txtOrderLineCancel = view.FindViewById<TextView>(Resource.Id.txtOrderLineCancel);
                LinearLayout toolbarPopup = view.FindViewById<LinearLayout>(Resource.Id.toolbarPopup);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                RelativeLayout rltCustomers = view.FindViewById<RelativeLayout>(Resource.Id.rltCustomers);
                lstDeliveryAddress = view.FindViewById<ListView>(Resource.Id.lstData);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                // The loader is visible from the start, and Init hides it when the load ends or
                // fails.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                TextView txtLoader = view.FindViewById<TextView>(Resource.Id.txtLoader);
                txtLoader.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtLoader.Text = Resources.GetString(Resource.String.lbl_Loading_DeliveryAddress);
                ProgressBar pBLoader = view.FindViewById<ProgressBar>(Resource.Id.pBLoader);
                pBLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                _createQuotationViewModel = new CreateQuotationViewModel();
                txtpopupClose.Text = LocalizationResources.DeliveryAddress;
                edtSearch.Hint = Resources.GetString(Resource.String.lbl_Search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);

                // Init is async void, so OnCreateView returns right away while the load continues.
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
                // Subscribed here and removed in OnPause, so each resume adds only one handler of
                // each kind.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                txtOrderLineCancel.Click += TxtOrderLineCancel_Click;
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
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                txtOrderLineCancel.Click -= TxtOrderLineCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Errors cannot reach the caller of an async void, so they are caught here, and the loader
        /// is hidden on both success and failure.
        /// </summary>
        async void Init()
        {
            try
            {
                await _createQuotationViewModel.LoadCustomerApiAsync();

                rltLoader.Visibility = ViewStates.Gone;

                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs after the load and on every text change, filtering the view model's data by the
        /// current search text.
        /// </summary>
        void BindData()
        {
            try
            {
                _createQuotationViewModel.CustomerFilterData(edtSearch.Text);

                if (_createQuotationViewModel.QuotationFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstDeliveryAddress.Visibility = ViewStates.Visible;

                    // The adapter is built once and later refreshed with UpdateItem instead of
                    // being replaced.
                    if (deliveryAddressDialogAdapter == null)
                    {
                        deliveryAddressDialogAdapter = new DeliveryAddressDialogAdapter(Activity, _createQuotationViewModel.QuotationFiltertems, this);
                        lstDeliveryAddress.Adapter = deliveryAddressDialogAdapter;
                    }
                    else
                    {
                        deliveryAddressDialogAdapter.UpdateItem(_createQuotationViewModel.QuotationFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstDeliveryAddress.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The adapter receives this fragment. The dialog is dismissed before the callback runs, so
        /// the callback sees the dialog already closed.
        /// </summary>
        public void AddDeliveryAddress(BaseTitleModel deliveryAddress)
        {
            try
            {
                Dialog.Dismiss();

                AddDeliveryAddressData?.Invoke(deliveryAddress);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closes the dialog without invoking the callback.
        /// </summary>
        void TxtOrderLineCancel_Click(object sender, System.EventArgs e)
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
    }
}
