/*
 * Shows the sale invoice list inside SaleActivity and lets the user refresh and search it, while
 * the host activity loads and binds the data. OnViewCreated finds the views and hooks the search
 * box. The search box and close icon belong to the activity's layout, not the fragment's. OnResume
 * and OnPause add and remove the refresh and close-icon handlers in pairs. A refresh or a search
 * change calls back into _saleActivity through LoadApi or BindData. UpdateData is the public entry
 * for a new list: it switches between the list and the empty view and reuses one adapter.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Util;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Adapter.Invoice;
using GarteVel.Invoice;
using GarteVel.Models;
using Android.Support.V7.Widget;
using Android.Support.V4.Widget;
using Android.Support.V4.Content;
using Android.Text;
using Android.Graphics;

namespace GarteVel.Droid.Fragments.Invoice
{
    public class InvoiceSaleFragment : BaseFragment
    {
        private LinearLayout lnrEmptyView;
        private LinearLayout lnrInvoiceSaleListView;
        private RecyclerView recyclerInvoiceSale;
        private SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// Set while a pull-to-refresh is running, so a second Refresh event that arrives before
        /// the first finishes is ignored instead of starting another load.
        /// </summary>
        private bool refreshInProgress;
        private EditText edtSearchView;
        private ImageView imgClose;
        private View viewTab;

        private SaleActivity _saleActivity;
        private List<InvoiceOpctionRecord> _invoiceOpctionRecords;
        private InvoicesSaleViewModel _invoicesSaleViewModel;
        private InvoicesSaleAdapter invoicesSaleAdapter;
        /// <summary>
        /// Holds the latest text of the search box, written by the TextChanged handler just before
        /// SearchInvoiceSaleList runs; that method tests this field, not its parameter, to decide
        /// whether the close icon shows.
        /// </summary>
        private string searchText = string.Empty;
        public InvoiceSaleFragment()
        {
        }
        /// <summary>
        /// The system recreates this fragment with the default constructor; _saleActivity is then
        /// taken from the host activity in OnViewCreated.
        /// </summary>
        public InvoiceSaleFragment(SaleActivity saleActivity, List<InvoiceOpctionRecord> invoiceOpctionRecords)
        {
            _saleActivity = saleActivity;
            _invoiceOpctionRecords = invoiceOpctionRecords;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated with no parent, so it is not attached here; the returned view
            // is what the system adds to the container.
            View view = LayoutInflater.From(base.Activity).Inflate(Resource.Layout.layout_invoice_sale, null);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                base.OnViewCreated(view, savedInstanceState);
                // Prefers the host activity; if the host is not a SaleActivity the cast gives null
                // and the instance passed to the constructor is kept.
                _saleActivity = Activity as SaleActivity ?? _saleActivity;
                recyclerInvoiceSale = view.FindViewById<RecyclerView>(Resource.Id.recyclerInvoiceSale);
                lnrEmptyView = view.FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                lnrEmptyView.SetBackgroundColor(new Color(ContextCompat.GetColor(Activity, Resource.Color.backgroundColor)));
                TextView txtInvoicesSaleEmpty = view.FindViewById<TextView>(Resource.Id.txtInvoicesSaleEmpty);
                lnrInvoiceSaleListView = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceSaleListView);

                swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);

                RelativeLayout rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                LinearLayout lnrCustomerView = view.FindViewById<LinearLayout>(Resource.Id.lnrCustomerView);
                ProgressBar pgLoader = view.FindViewById<ProgressBar>(Resource.Id.pgLoader);
                pgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                txtInvoicesSaleEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtInvoicesSaleEmpty.Text = Resources.GetString(Resource.String.Invoice_no_data);

                viewTab = view.FindViewById<View>(Resource.Id.viewTab);

                recyclerInvoiceSale.SetLayoutManager(new LinearLayoutManager(Activity));
                // Looked up on the activity rather than on the fragment's view, because the search
                // box and close icon are part of the host layout.
                edtSearchView = Activity.FindViewById<EditText>(Resource.Id.edtSearchView);
                imgClose = Activity.FindViewById<ImageView>(Resource.Id.imgClose);

                ImageView imgAdd = view.FindViewById<ImageView>(Resource.Id.imgAdd);
                imgAdd.SetColorFilter(Utils.TopNavBackgroundColor);
                _invoicesSaleViewModel = new InvoicesSaleViewModel();
                // Every change, including the clearing done by ImgClose_Click, stores the new text
                // and reruns the search.
                edtSearchView.TextChanged += (sender, e) =>
                {
                    searchText = (sender as EditText).Text;
                    SearchInvoiceSaleList((sender as EditText).Text);
                };

            }
            catch (Exception ex)
            {
                // A failure stops setup at the failing step and is only logged, so fields assigned
                // after that point stay null.
                ex.LogException();
            }
        }
        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Added here and removed in OnPause so each resume holds one subscription; adding
                // without the matching removal would run the handler once per past resume.
                swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
                imgClose.Click += ImgClose_Click;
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
                swipeRefreshLayout.Refresh -= SwipeRefreshLayout_Refresh;
                imgClose.Click -= ImgClose_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// This Event is call when page is refresh
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">EventArgs</param>
        async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayout.Refreshing = true;
                    try
                    {
                        // With a connection the host reloads from the API; offline the API is
                        // skipped and only BindData(true) is called.
                        if (Utils.IsNetworkAvailable)
                        {
                            await _saleActivity.LoadApi(false);
                        }
                        else
                        {
                            _saleActivity.BindData(true);
                        }
                        // Only reached on success; the catch below clears the flag if LoadApi
                        // throws.
                        refreshInProgress = false;
                        if (swipeRefreshLayout != null)
                            swipeRefreshLayout.Refreshing = false;
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                        refreshInProgress = false;
                        if (swipeRefreshLayout != null)
                            swipeRefreshLayout.Refreshing = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// This Event call to clear search text
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">EventArgs</param>
        void ImgClose_Click(object sender, EventArgs e)
        {
            try
            {
                // Closing takes two steps. With text present, the first tap only clears it, and
                // the resulting TextChanged stores the empty text and hides this icon through
                // SearchInvoiceSaleList. With the box already empty, a tap hides the icon and the
                // keyboard.
                if (String.IsNullOrEmpty(edtSearchView.Text))
                {
                    imgClose.Visibility = ViewStates.Gone;
                    Utils.HideKeyboard(edtSearchView);
                }
                else
                {
                    edtSearchView.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// This mehtod call to search operation
        /// </summary>
        /// <param name="text">Text.</param>
        void SearchInvoiceSaleList(string text)
        {
            try
            {
                // Example: typing "a" makes searchText non-empty and shows the close icon;
                // deleting back to an empty string hides it again.
                if (String.IsNullOrEmpty(searchText))
                {
                    imgClose.Visibility = ViewStates.Gone;
                }
                else
                {
                    imgClose.Visibility = ViewStates.Visible;
                }
                // Rebinding is left to the host activity; this fragment does no filtering of its
                // own.
                _saleActivity.BindData(true);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// This Method update UI after refresh
        /// </summary>
        /// <param name="updateInvoiceSale">Update invoice sale.</param>
        public void UpdateData(List<InvoiceSaleModel> updateInvoiceSale)
        {
            try
            {
                // Null and empty lists both fail this test, because a null Count compares as
                // false, so both show the empty view instead of the list.
                if (updateInvoiceSale?.Count > 0)
                {
                    lnrInvoiceSaleListView.Visibility = ViewStates.Visible;
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    // The adapter is created on the first non-empty list and reused afterwards.
                    if (invoicesSaleAdapter == null)
                    {
                        invoicesSaleAdapter = new InvoicesSaleAdapter(base.Activity, updateInvoiceSale, this);
                        recyclerInvoiceSale.SetAdapter(invoicesSaleAdapter);
                    }
                    else
                    {
                        invoicesSaleAdapter.UpdateItem(updateInvoiceSale);
                        // Needed after the view is recreated: the fragment keeps its adapter
                        // field, but the new RecyclerView built in OnViewCreated starts with no
                        // adapter.
                        if (recyclerInvoiceSale.GetAdapter() != invoicesSaleAdapter)
                            recyclerInvoiceSale.SetAdapter(invoicesSaleAdapter);
                    }
                }
                else
                {
                    lnrInvoiceSaleListView.Visibility = ViewStates.Gone;
                    lnrEmptyView.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
