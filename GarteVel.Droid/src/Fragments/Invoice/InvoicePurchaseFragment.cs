/*
 * Shows the host activity's purchase invoices in a list with pull-to-refresh and a search box, and
 * leaves all loading to the PurchaseActivity passed to the constructor. Views are looked up once
 * in OnViewCreated, but the search box and its close button are found in the host activity's
 * layout, not in this fragment's. Typing rebinds through the activity. A pull reloads from the API
 * when online and calls BindData(true) when offline. The activity sends each resulting list back
 * through UpdateData. The refresh and close-button handlers are attached in OnResume and removed
 * in OnPause.
 */
using System;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Adapter.Invoice;
using System.Collections.Generic;
using GarteVel.Invoice;
using GarteVel.Models;
using Android.Graphics;

namespace GarteVel.Droid.Fragments.Invoice
{
    public class InvoicePurchaseFragment : BaseFragment
    {
        LinearLayout lnrEmptyView;
        LinearLayout lnrInvoiceSaleListView;
        RecyclerView recyclerInvoiceSale;
        SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// Set while a pull-to-refresh load is running, so further Refresh events are ignored until
        /// it ends.
        /// </summary>
        private bool refreshInProgress = false;
        EditText edtSearchView;
        ImageView imgClose;
        View viewTab;
        /// <summary>
        /// Target of every load and rebind from this fragment. It stays null when the parameterless
        /// constructor is used.
        /// </summary>
        PurchaseActivity _purchaseActivity;
        List<InvoiceOpctionRecord> _invoiceOpctionRecords;
        /// <summary>
        /// Last text seen in the search box. SearchInvoicePurchaseList reads this field, not its
        /// argument, to choose the close button's visibility.
        /// </summary>
        private String searchText = string.Empty;
        InvoicesPurchaseViewModel _invoicesPurchaseViewModel;

        public InvoicePurchaseFragment()
        {
        }

        public InvoicePurchaseFragment(PurchaseActivity purchaseActivity, List<InvoiceOpctionRecord> invoiceOpctionRecords)
        {
            _purchaseActivity = purchaseActivity;
            _invoiceOpctionRecords = invoiceOpctionRecords;

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without a parent, so the root's layout parameters are not taken from the
            // container. Views are looked up later, in OnViewCreated.
            View view = LayoutInflater.From(Activity).Inflate(Resource.Layout.fragment_invoice_purchase2, null);
            return view;
        }
        /// <summary>
        /// Created on the first non-empty UpdateData. After that it is reused, including after the
        /// view is recreated.
        /// </summary>
        InvoicesPurchaseAdapter invoicesPurchaseAdapter;
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // A failure part way through is only logged and leaves later fields unset. The
            // handlers that use those fields then throw and log in their own catch blocks.
            try
            {
                base.OnViewCreated(view, savedInstanceState);
                recyclerInvoiceSale = view.FindViewById<RecyclerView>(Resource.Id.recyclerInvoiceSale);
                lnrEmptyView = view.FindViewById<LinearLayout>(Resource.Id.empty_view);
                lnrEmptyView.SetBackgroundColor(new Color(ContextCompat.GetColor(Activity, Resource.Color.EmptyViewBackground)));
                TextView txt_NoRecord = view.FindViewById<TextView>(Resource.Id.txt_NoRecord);
                lnrInvoiceSaleListView = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceSaleListView);
                swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);
                RelativeLayout rltLoadingLayout = view.FindViewById<RelativeLayout>(Resource.Id.rltLoadingLayout);
                LinearLayout loadingContainer = view.FindViewById<LinearLayout>(Resource.Id.loadingContainer);
                ProgressBar progress_circular = view.FindViewById<ProgressBar>(Resource.Id.progress_circular);
                progress_circular.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                txt_NoRecord.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txt_NoRecord.Text = Resources.GetString(Resource.String.txt_invoice_purchase);
                viewTab = view.FindViewById<View>(Resource.Id.viewTab);

                recyclerInvoiceSale.SetLayoutManager(new LinearLayoutManager(Activity));

                // These two views come from the host activity's layout, so that layout must
                // already contain them. A missing search box makes the TextChanged hookup below
                // throw, which is only logged.
                edtSearchView = Activity.FindViewById<EditText>(Resource.Id.edtSearchView);
                imgClose = Activity.FindViewById<ImageView>(Resource.Id.imgCloseSearch);
                ImageView imgSearch = view.FindViewById<ImageView>(Resource.Id.imgSearch);
                imgSearch.SetColorFilter(Utils.TopNavBackgroundColor);
                _invoicesPurchaseViewModel = new InvoicesPurchaseViewModel();

                // Added once per view creation and never removed, unlike the Refresh and Click
                // handlers. Every text change, including one made in code, stores the text and
                // rebinds.
                edtSearchView.TextChanged += delegate (object sender, TextChangedEventArgs e)
                {
                    searchText = (sender as EditText).Text;
                    SearchInvoicePurchaseList((sender as EditText).Text);
                };
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Paired with the removal in OnPause, so one subscription exists per resume and a
                // pull does not run the handler twice.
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

        private async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                // A pull made while an earlier one is still awaiting LoadApi is dropped here, not
                // queued.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayout.Refreshing = true;
                    try
                    {
                        if (Utils.IsNetworkAvailable)
                        {
                            await _purchaseActivity.LoadApi(false);
                        }
                        else
                        {
                            _purchaseActivity.BindData(true);
                        }
                    }
                    catch (Exception ex) { ex.LogException(); }
                    finally
                    {
                        // Cleared whether or not LoadApi or BindData threw, so later pulls run.
                        refreshInProgress = false;
                        if (swipeRefreshLayout != null)
                        {
                            swipeRefreshLayout.Refreshing = false;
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
        /// Works in two stages. With text present, clearing it fires TextChanged, which hides this
        /// button and rebinds. The empty branch runs only if the button is tapped while the box is
        /// already empty; it then hides the button and the keyboard.
        /// </summary>
        private void ImgClose_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(edtSearchView.Text))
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
        /// Only toggles the close button and calls BindData(true). It does so on every change,
        /// including clearing the box to empty.
        /// </summary>
        private void SearchInvoicePurchaseList(string text)
        {
            try
            {
                if (string.IsNullOrEmpty(searchText))
                {
                    imgClose.Visibility = ViewStates.Gone;

                }
                else
                {
                    imgClose.Visibility = ViewStates.Visible;
                }
                _purchaseActivity.BindData(true);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The activity pushes each list through here. A null or empty list shows the empty view.
        /// Otherwise the list view is shown, and the adapter is either created once, with a
        /// reference to this fragment, or refreshed with UpdateItem.
        /// </summary>
        public void UpdateData(List<InvoicePurchaseModel> updateInvoiceSale)
        {
            try
            {
                if (updateInvoiceSale?.Count > 0)
                {
                    lnrInvoiceSaleListView.Visibility = ViewStates.Visible;
                    lnrEmptyView.Visibility = ViewStates.Gone;

                    if (invoicesPurchaseAdapter == null)
                    {
                        invoicesPurchaseAdapter = new InvoicesPurchaseAdapter(Activity, updateInvoiceSale, this);
                        recyclerInvoiceSale.SetAdapter(invoicesPurchaseAdapter);
                    }
                    else
                    {
                        invoicesPurchaseAdapter.UpdateItem(updateInvoiceSale);
                        // A recreated view has a new RecyclerView with no adapter, so the kept
                        // adapter is attached to it. Otherwise the existing attachment is left as
                        // it is.
                        if (recyclerInvoiceSale.GetAdapter() != invoicesPurchaseAdapter)
                            recyclerInvoiceSale.SetAdapter(invoicesPurchaseAdapter);
                    }
                }
                else
                {
                    lnrInvoiceSaleListView.Visibility = ViewStates.Gone;
                    lnrEmptyView.Visibility = ViewStates.Visible;
                }
            }
            catch(Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
