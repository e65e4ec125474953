/*
 * Presents a searchable list in a dialog, backed by a CreateQuotationViewModel, and hands the
 * tapped item to a callback. The window is sized in OnStart, and views are found and styled in
 * OnCreateView, which then starts Init. Init loads data and calls BindData. Every search-text
 * change calls BindData again, which filters and switches between the list and the empty panel.
 * Selecting an item via AddInvoiceAddress dismisses the dialog and invokes AddInvoiceAddressData;
 * the cancel label only dismisses.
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

    public class InvoiceAddressDialogFragment : DialogFragment
    {
        TextView txtOrderLineCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstInvoiceAddress;
        /// <summary>
        /// Assigned by the caller. It is invoked with the selected item after dismissal, and
        /// skipped if it is null.
        /// </summary>
        public Action<BaseTitleModel> AddInvoiceAddressData;
        InvoiceAddressDialogAdapter invoiceAddressDialogAdapter;
        public CreateQuotationViewModel _createQuotationViewModel;

        /// <summary>
        /// Creates the fragment with no arguments; everything it needs is built in OnCreateView.
        /// </summary>
        public static InvoiceAddressDialogFragment NewInstace()
        {
            return new InvoiceAddressDialogFragment();
        }

        public override void OnStart()
        {
            base.OnStart();
            // set the custom width and height
            Dialog.Window.SetLayout(-1, -2);
            // The -1 and -2 above are MatchParent width and WrapContent height. A transparent
            // drawable inset by 20 pixels on every side replaces the window background, giving a
            // transparent border around the content.
            var cd = new ColorDrawable(Color.Transparent);
            var inset = new InsetDrawable(cd, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        /// <summary>
        /// Uses the dialog_invoice_address layout. A failure during setup is logged and the view is
        /// still returned, possibly with some fields left null.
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
                lstInvoiceAddress = view.FindViewById<ListView>(Resource.Id.lstData);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                // The loader starts visible, and Init hides it once the load finishes or throws.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                TextView txtLoader = view.FindViewById<TextView>(Resource.Id.txtLoader);
                txtLoader.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtLoader.Text = Resources.GetString(Resource.String.lbl_Loading_Invoices);
                ProgressBar pBLoader = view.FindViewById<ProgressBar>(Resource.Id.pBLoader);
                pBLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                _createQuotationViewModel = new CreateQuotationViewModel();
                txtpopupClose.Text = LocalizationResources.InvoiceAddress;
                edtSearch.Hint = Resources.GetString(Resource.String.lbl_Search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);

                // Init is async void, so the view is returned while data is still loading.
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
                // Handlers live only between OnResume and OnPause, which keeps one subscription
                // per resume.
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
        /// The whole body sits in a try block because an async void cannot pass exceptions to its
        /// caller. Both the success path and the catch path hide the loader.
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
        /// Re-run on each text change, so the view model filters with the current search text
        /// before the count is checked.
        /// </summary>
        void BindData()
        {
            try
            {
                _createQuotationViewModel.CustomerFilterData(edtSearch.Text);

                if (_createQuotationViewModel.QuotationFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstInvoiceAddress.Visibility = ViewStates.Visible;

                    // The first non-empty result creates the adapter, and later results are pushed
                    // into it through UpdateItem.
                    if (invoiceAddressDialogAdapter == null)
                    {
                        invoiceAddressDialogAdapter = new InvoiceAddressDialogAdapter(Activity, _createQuotationViewModel.QuotationFiltertems, this);
                        lstInvoiceAddress.Adapter = invoiceAddressDialogAdapter;
                    }
                    else
                    {
                        invoiceAddressDialogAdapter.UpdateItem(_createQuotationViewModel.QuotationFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstInvoiceAddress.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The adapter holds this fragment. The dialog is closed first, and then the optional
        /// callback receives the chosen item.
        /// </summary>
        public void AddInvoiceAddress(BaseTitleModel addInvoiceAddress)
        {
            try
            {
                Dialog.Dismiss();

                AddInvoiceAddressData?.Invoke(addInvoiceAddress);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Dismisses the dialog without invoking the callback.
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
