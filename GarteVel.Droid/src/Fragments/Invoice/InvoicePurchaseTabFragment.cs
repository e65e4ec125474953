/*
 * Shows one tab of purchase invoices for an InvoicePurchaseListActivity, starting from the list
 * given to the constructor. OnCreateView inflates and styles the layout, then either fills the
 * RecyclerView or shows the empty notice. Later lists arrive through UpdateData. Pull-to-refresh
 * is hooked up only while the fragment is resumed. Online, it asks the activity to reload from the
 * API, using the filtered load when filter items are selected. Offline, it rebinds through
 * BindData or BindDataSearch, depending on the selected group-by items. The activity's public
 * filter, group-by and search fields are read directly.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Adapter.Invoice;
using GarteVel.Models;

namespace GarteVel.Droid.Fragments.Invoice
{
    public class InvoicePurchaseTabFragment : BaseFragment
    {
        /// <summary>
        /// Holds the refresh logic and the filter, group-by and search state this fragment reads.
        /// It is null with the parameterless constructor.
        /// </summary>
        InvoicePurchaseListActivity _invoicePurchaseListActivity;
        /// <summary>
        /// Assigned only in the constructor, so each view creation starts from this list, not from
        /// a list given later to UpdateData.
        /// </summary>
        List<InvoicePurchaseModel> _lstInvoicePurchaseModels;
        private RecyclerView recyclerPurchase;
        private LinearLayout lnrEmptyView;
        private LinearLayout lnrPurchaseRecycleView;
        /// <summary>
        /// Kept across view recreation, where it is updated and attached to the new RecyclerView
        /// instead of being rebuilt.
        /// </summary>
        InvoicesPurchaseListAdapter invoicesPurchaseListAdapter;
        SwipeRefreshLayout swipeRefreshLayoutPurchase;
        /// <summary>
        /// Blocks overlapping pulls while the activity's load is awaited.
        /// </summary>
        private bool refreshInProgress = false;

        public InvoicePurchaseTabFragment()
        {
        }

        public InvoicePurchaseTabFragment(InvoicePurchaseListActivity invoicePurchaseListActivity, List<InvoicePurchaseModel> lstInvoicePurchaseModels)
        {
            _invoicePurchaseListActivity = invoicePurchaseListActivity;
            _lstInvoicePurchaseModels = lstInvoicePurchaseModels;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // All setup, including the first data binding, happens here before the view is
            // returned. If a step throws, the exception is logged and the partly set up view is
            // still returned.
            View view = LayoutInflater.From(Activity).Inflate(Resource.Layout.fragment_invoice_purchase, null);
            try
            {
                lnrEmptyView = view.FindViewById<LinearLayout>(Resource.Id.empty_view);
                TextView txt_search_bold_string = view.FindViewById<TextView>(Resource.Id.txt_search_bold_string);
                TextView txt_NoRecord = view.FindViewById<TextView>(Resource.Id.txt_NoRecord);
                ImageView iMgSearch = view.FindViewById<ImageView>(Resource.Id.imgSearch);
                iMgSearch.SetColorFilter(Utils.TopNavBackgroundColor);
                swipeRefreshLayoutPurchase = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayoutPurchase);
                swipeRefreshLayoutPurchase.SetColorSchemeColors(Utils.colorSchemes);
                txt_search_bold_string.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txt_NoRecord.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txt_search_bold_string.Text = Resources.GetString(Resource.String.txt_search_bold_string);
                txt_NoRecord.Text = Resources.GetString(Resource.String.txt_invoice_sale_list);

                RelativeLayout rltLoadingLayout = view.FindViewById<RelativeLayout>(Resource.Id.rltLoadingLayout);
                LinearLayout loadingContainer = view.FindViewById<LinearLayout>(Resource.Id.loadingContainer);
                ProgressBar progress_circular = view.FindViewById<ProgressBar>(Resource.Id.progress_circular);
                progress_circular.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                lnrPurchaseRecycleView = view.FindViewById<LinearLayout>(Resource.Id.lnrPurchaseRecycleView);
                recyclerPurchase = view.FindViewById<RecyclerView>(Resource.Id.recyclerPurchase);
                recyclerPurchase.SetLayoutManager(new LinearLayoutManager(Activity));
                // A null or empty list shows the empty notice. The adapter is reused when this
                // field survives view recreation, and is given to the new RecyclerView.
                if (_lstInvoicePurchaseModels?.Count > 0)
                {
                    lnrPurchaseRecycleView.Visibility = ViewStates.Visible;
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    if (invoicesPurchaseListAdapter == null)
                    {
                        invoicesPurchaseListAdapter = new InvoicesPurchaseListAdapter(Activity, _lstInvoicePurchaseModels);
                        recyclerPurchase.SetAdapter(invoicesPurchaseListAdapter);
                    }
                    else
                    {
                        // Here UpdateItem is given the constructor-time list, not the latest list
                        // passed to UpdateData.
                        invoicesPurchaseListAdapter.UpdateItem(_lstInvoicePurchaseModels);
                        recyclerPurchase.SetAdapter(invoicesPurchaseListAdapter);
                    }
                }
                else
                {
                    lnrPurchaseRecycleView.Visibility = ViewStates.Gone;
                    lnrEmptyView.Visibility = ViewStates.Visible;
                }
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
                // Attached on resume and detached in OnPause, so only one subscription exists
                // while the tab is active.
                swipeRefreshLayoutPurchase.Refresh += SwipeRefreshLayoutPurchase_Refresh;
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
                swipeRefreshLayoutPurchase.Refresh -= SwipeRefreshLayoutPurchase_Refresh;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void SwipeRefreshLayoutPurchase_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayoutPurchase.Refreshing = true;
                    try
                    {
                        // Online, the selected filter items choose the load. For example, with two
                        // filters selected, LoadFilterApi(false) is awaited; with none, a plain
                        // LoadApi() is awaited.
                        if (Utils.IsNetworkAvailable)
                        {
                            // If this filter list is null, it throws into the inner catch.
                            if (_invoicePurchaseListActivity._lstSelectedPurchaseFilterItems.Count > 0)
                            {
                                await _invoicePurchaseListActivity.LoadFilterApi(false);
                            }
                            else
                            {
                                await _invoicePurchaseListActivity.LoadApi();
                            }
                        }
                        else
                        {
                            // Offline, the activity's close-search icon is first matched to its
                            // search text. Then the group-by selection picks the rebind: none
                            // selected calls BindData(true), one or more calls BindDataSearch(). A
                            // null group-by list throws into the inner catch.
                            _invoicePurchaseListActivity.imgCloseSearch.Visibility = string.IsNullOrEmpty(_invoicePurchaseListActivity.edtSearchView.Text) ? ViewStates.Gone : ViewStates.Visible;
                            if (_invoicePurchaseListActivity._lstSelectedPurchaseGroupByItems.Count <= 0)
                            {
                                _invoicePurchaseListActivity.BindData(true);
                            }
                            else
                            {
                                _invoicePurchaseListActivity.BindDataSearch();
                            }
                        }

                    }
                   catch(Exception ex) { ex.LogException(); }
                    finally
                    {
                        // The flag and the spinner are cleared whether or not the load succeeded.
                        refreshInProgress = false;
                        if (swipeRefreshLayoutPurchase != null)
                        {
                            swipeRefreshLayoutPurchase.Refreshing = false;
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
        /// The activity sends each new list here. A null or empty list shows the empty notice and
        /// leaves the adapter alone. Otherwise the list is shown and the adapter is created on
        /// first use or updated.
        /// </summary>
        public void UpdateData(List<InvoicePurchaseModel> updateFilterItems)
        {
            try
            {
                if (updateFilterItems?.Count > 0)
                {
                    lnrPurchaseRecycleView.Visibility = ViewStates.Visible;
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    if (invoicesPurchaseListAdapter == null)
                    {
                        invoicesPurchaseListAdapter = new InvoicesPurchaseListAdapter(Activity, updateFilterItems);
                        
                        recyclerPurchase.SetAdapter(invoicesPurchaseListAdapter);
                    }
                    else
                    {
                        invoicesPurchaseListAdapter.UpdateItem(updateFilterItems);
                        // The kept adapter may still belong to an earlier view's RecyclerView, so
                        // it is set on the current one only when it is not already attached there.
                        if (recyclerPurchase.GetAdapter() != invoicesPurchaseListAdapter)
                            recyclerPurchase.SetAdapter(invoicesPurchaseListAdapter);
                    }

                }
                else
                {
                    lnrPurchaseRecycleView.Visibility = ViewStates.Gone;
                    lnrEmptyView.Visibility = ViewStates.Visible;
                }
            }
            catch(Exception ex) { ex.LogException(); }
        }
    }
}
