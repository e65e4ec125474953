/*
 * Shows a searchable, filterable list in a dialog-style screen and returns the chosen item to the
 * hosting activity as a JSON result. OnCreateView wires up the views, creates a
 * SearchCustomerViewModel and starts Init, which loads data through the view model and then calls
 * BindData. BindData passes the search text and a mode-dependent selected id to the view model,
 * then shows either the filtered list or the empty state. Text and cancel-icon handlers exist only
 * between OnResume and OnPause. AddCustomer ends the flow by setting the activity result and
 * finishing the activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Helper;
using GarteVel.Models;
using GarteVel.ViewModels;
using GarteVel.LocalizeStrings;
using Newtonsoft.Json;

namespace GarteVel.Droid.Fragments
{
    public class CustomerDialogFragment : BaseFragment
    {
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstCustomers;
        public Action<CustomerModel> AddCustomerData;
        private CustomerDialogAdapter customerdialogadapter;
        SearchCustomerViewModel _searchCustomerViewModel;
        ImageView imgSearchCancel;
        /// <summary>
        /// The mode flags are tested in the order customer, invoice, delivery, so if several are
        /// true the first one wins. If none is true, the loader keeps its layout text and BindData
        /// leaves the selected id untouched.
        /// </summary>
        bool _isCustomer;
        bool _isInvoice;
        bool _isDelivery;
        /// <summary>
        /// Each mode has its own id, and BindData copies the matching one into the view model's
        /// SelectCustomerId.
        /// </summary>
        int _customerId, _deliveryId, _invoiceId;
        bool _isFromQuotations;

        /// <summary>
        /// All state is set through an object initializer on the new instance, so these arguments
        /// exist only as fields of this fragment.
        /// </summary>
        public static CustomerDialogFragment NewInstace(bool isCustomer, bool isFromQuotations, bool isInvoice, bool isDelivery, int customerId, int invoiceId, int deliveryId)
        {
            return new CustomerDialogFragment { _isCustomer = isCustomer, _isFromQuotations = isFromQuotations, _isInvoice = isInvoice, _isDelivery = isDelivery, _customerId = customerId, _deliveryId = deliveryId, _invoiceId = invoiceId };
        }

        /// <summary>
        /// Init is started without awaiting its task, so the view is returned while the load is
        /// still running. If any setup step throws, the exception is logged and the view is still
        /// returned, and fields assigned after the failing line stay null.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_customer, container, false);

            try
            {
                TextView txtpopupClose = view.FindViewById<TextView>(Resource.Id.txtpopupClose);
                LinearLayout toolbarPopup = view.FindViewById<LinearLayout>(Resource.Id.toolbarPopup);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                RelativeLayout rltCustomers = view.FindViewById<RelativeLayout>(Resource.Id.rltCustomers);
                RelativeLayout rltData = view.FindViewById<RelativeLayout>(Resource.Id.rltData);
                lstCustomers = view.FindViewById<ListView>(Resource.Id.lstData);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                TextView txtLoader = view.FindViewById<TextView>(Resource.Id.txtLoader);
                txtLoader.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                ProgressBar pBLoader = view.FindViewById<ProgressBar>(Resource.Id.pBLoader);
                pBLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                toolbarPopup.SetBackgroundColor(Utils.TopNavBackgroundColor);

                rltData.Background = DrawableUtils.CustomDrawable(Color.Transparent, 5, 0, (int)Color.White, false);

                lnrPopupEmpty.Visibility = ViewStates.Gone;

                txtpopupClose.Text = LocalizationResources.Customer;

                if (_isCustomer)
                {
                    txtLoader.Text = Resources.GetString(Resource.String.lbl_Loading_Customers);
                }
                else if (_isInvoice)
                {
                    txtLoader.Text = Resources.GetString(Resource.String.lbl_Loading_Invoices);
                }
                else if (_isDelivery)
                {
                    txtLoader.Text = Resources.GetString(Resource.String.lbl_Loading_DeliveryAddress);
                   
                }

                edtSearch.Hint = Resources.GetString(Resource.String.lbl_Search);
                edtSearch.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                // The view model has to exist before Init runs, because Init and BindData both
                // read it.
                _searchCustomerViewModel = new SearchCustomerViewModel();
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
                // Handlers are added here and removed in OnPause, so each pause and resume cycle
                // leaves exactly one subscription of each.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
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
                imgSearchCancel.Click -= ImgSearchCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        async System.Threading.Tasks.Task Init()
        {
            try
            {
                // With no network nothing is loaded; the loader is hidden and the empty state is
                // shown.
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    return;
                }

                // Only the customer path shows the loader. Both paths wait for the load before
                // BindData runs, and errors from the load are caught here.
                if (_isCustomer)
                {
                    rltLoader.Visibility = ViewStates.Visible;
                    await _searchCustomerViewModel.LoadCustomerApiAsync(_isFromQuotations);
                }
                else
                    await _searchCustomerViewModel.LoadCustomerApiAsync(false);
                // The loader is hidden after either path's load, so it is also hidden when it was
                // never shown.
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
                // Any text change, including the one caused by clearing the box, shows the cancel
                // icon again and refilters the list.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The cancel icon acts in two taps. With "abc" typed, the first tap clears the
                // text, TextChanged rebinds the list and the icon stays visible. The second tap
                // finds the box empty, hides the icon and closes the keyboard.
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    Utils.HideKeyboard(edtSearch);
                }
                else
                    edtSearch.Text = string.Empty;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Called after the initial load and on every keystroke, so filtering runs again against
        /// the view model's loaded data each time.
        /// </summary>
        void BindData()
        {
            try
            {
                // The selected id is set before filtering, so the view model can use it while it
                // builds Filtertems.
                if (_isCustomer)
                {
                    _searchCustomerViewModel.SelectCustomerId = _customerId;

                }
                else if (_isInvoice)
                {
                    _searchCustomerViewModel.SelectCustomerId = _invoiceId;
                }
                else if (_isDelivery)
                {
                    _searchCustomerViewModel.SelectCustomerId = _deliveryId;
                }

                _searchCustomerViewModel.CustomerFilterData(edtSearch.Text);

                if (_searchCustomerViewModel.Filtertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstCustomers.Visibility = ViewStates.Visible;

                    // The adapter is created once and then reused through UpdateItem, which keeps
                    // the same ListView adapter across searches.
                    if (customerdialogadapter == null)
                    {
                        customerdialogadapter = new CustomerDialogAdapter(Activity, _searchCustomerViewModel.Filtertems, this);
                        lstCustomers.Adapter = customerdialogadapter;
                    }
                    else
                    {
                        customerdialogadapter.UpdateItem(_searchCustomerViewModel.Filtertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstCustomers.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The adapter is given this fragment, and this method finishes the flow. The chosen model
        /// is serialized to JSON under the "Model" extra, returned with Result.Ok, and the hosting
        /// activity is finished.
        /// </summary>
        public void AddCustomer(CustomerModel addCustomer)
        {
            try
            {
                Intent returnIntent = new Intent();
                returnIntent.AddFlags(ActivityFlags.ClearTop);
                returnIntent.PutExtra("Model", JsonConvert.SerializeObject(addCustomer));
                Activity.SetResult(Result.Ok, returnIntent);
                Activity.Finish();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
