/*
 * Shows one tab of sale invoices for an InvoiceListActivity, starting from the list passed to the
 * constructor. OnCreateView does all the setup: it inflates the layout, applies fonts and tints,
 * and either binds the list or shows the empty notice. The activity then sends each new list
 * through UpdateData. While the fragment is resumed, pull-to-refresh asks the activity to reload:
 * online through LoadFilterApi or LoadApi, chosen by the selected sale filters, and offline
 * through BindData or BindDataSearch, chosen by the selected group-by items.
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
    public class InvoiceSaleTabFragment : BaseFragment
    {
        /// <summary>
        /// Target of every refresh call. Its sale filter, group-by and search fields are read
        /// directly, and it is null with the parameterless constructor.
        /// </summary>
        InvoiceListActivity _invoiceListActivity;
        /// <summary>
        /// Set only by the constructor, so a recreated view binds this original list again.
        /// </summary>
        List<InvoiceSaleModel> _invoiceSaleModels;
        private RecyclerView recyclerSale;
        private LinearLayout lnrEmptyView;
        private LinearLayout lnrSaleRecycleView;
        /// <summary>
        /// Survives view recreation and is reattached to the new RecyclerView instead of being
        /// rebuilt.
        /// </summary>
        InvoicesSaleListAdapter invoiceSaleListAdapter;
        SwipeRefreshLayout swipeRefreshLayoutSale;
        /// <summary>
        /// True from the start of a pull until its finally block, so a second pull during the await
        /// does nothing.
        /// </summary>
        private bool refreshInProgress = false;

        public InvoiceSaleTabFragment()
        {
        }

        public InvoiceSaleTabFragment(InvoiceListActivity invoiceListActivity, List<InvoiceSaleModel> invoiceSaleModels)
        {
            _invoiceListActivity = invoiceListActivity;
            _invoiceSaleModels = invoiceSaleModels;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without a parent. A failure in the setup below is only logged, and the view
            // is returned anyway.
            View view = LayoutInflater.From(Activity).Inflate(Resource.Layout.fragment_invoice_sale, null);
            try
            {
                lnrEmptyView = view.FindViewById<LinearLayout>(Resource.Id.empty_view);
                TextView txt_search_bold_string = view.FindViewById<TextView>(Resource.Id.txt_search_bold_string);
                TextView txt_NoRecord = view.FindViewById<TextView>(Resource.Id.txt_NoRecord);
                ImageView imgSeaerch = view.FindViewById<ImageView>(Resource.Id.imgSearch);
                imgSeaerch.SetColorFilter(Utils.TopNavBackgroundColor);
                swipeRefreshLayoutSale = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayoutSale);
                swipeRefreshLayoutSale.SetColorSchemeColors(Utils.colorSchemes);
                txt_search_bold_string.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txt_NoRecord.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txt_search_bold_string.Text = Resources.GetString(Resource.String.txt_search_bold_string);
                txt_NoRecord.Text = Resources.GetString(Resource.String.txt_invoice_sale_list);


                RelativeLayout rltLoadingLayout = view.FindViewById<RelativeLayout>(Resource.Id.rltLoadingLayout);
                LinearLayout loadingContainer = view.FindViewById<LinearLayout>(Resource.Id.loadingContainer);
                ProgressBar progress_circular = view.FindViewById<ProgressBar>(Resource.Id.progress_circular);
                progress_circular.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                lnrSaleRecycleView = view.FindViewById<LinearLayout>(Resource.Id.lnrSaleRecycleView);
                recyclerSale = view.FindViewById<RecyclerView>(Resource.Id.recyclerSale);
                recyclerSale.SetLayoutManager(new LinearLayoutManager(Activity));
                // invoiceSaleListAdapter is null on the first creation, so a new adapter is bound
                // to the new RecyclerView. If the view is recreated, the existing adapter is updated
                // and bound to the new RecyclerView.
                if (_invoiceSaleModels?.Count > 0)
                {
                    lnrSaleRecycleView.Visibility = ViewStates.Visible;
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    if (invoiceSaleListAdapter == null)
                    {
                        invoiceSaleListAdapter = new InvoicesSaleListAdapter(Activity, _invoiceSaleModels);
                        recyclerSale.SetAdapter(invoiceSaleListAdapter);
                    }
                    else
                    {
                        // The kept adapter receives the constructor-time list here, not the last
                        // list given to UpdateData.
                        invoiceSaleListAdapter.UpdateItem(_invoiceSaleModels);
                        recyclerSale.SetAdapter(invoiceSaleListAdapter);
                    }
                }
                else
                {
                    lnrSaleRecycleView.Visibility = ViewStates.Gone;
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
                // Matched by the removal in OnPause, so each pull reaches one handler only while
                // the tab is resumed.
                swipeRefreshLayoutSale.Refresh += SwipeRefreshLayoutSale_Refresh;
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
                swipeRefreshLayoutSale.Refresh -= SwipeRefreshLayoutSale_Refresh;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void SwipeRefreshLayoutSale_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayoutSale.Refreshing = true;
                    try
                    {
                        // Online, a non-empty sale filter selection, for example one item, awaits
                        // LoadFilterApi(false). An empty selection awaits LoadApi().
                        if (Utils.IsNetworkAvailable)
                        {
                            // A null filter list throws here. The inner catch logs it.
                            if (_invoiceListActivity._lstSelectedSaleFilterItems.Count > 0)
                            {
                                await _invoiceListActivity.LoadFilterApi(false);
                            }
                            else
                            {
                                await _invoiceListActivity.LoadApi();
                            }
                        }
                        else
                        {
                            // Offline, the close-search icon is shown only when the activity's
                            // search box has text. Then the group-by selection decides: an empty
                            // list calls BindData(true), and any item calls BindDataSearch().
                            _invoiceListActivity.imgCloseSearch.Visibility = string.IsNullOrEmpty(_invoiceListActivity.edtSearchView.Text) ? ViewStates.Gone : ViewStates.Visible;
                            if (_invoiceListActivity._lstSelectedSaleGroupByItems.Count <= 0)
                            {
                                _invoiceListActivity.BindData(true);
                            }
                            else
                            {
                                _invoiceListActivity.BindDataSearch();
                            }
                        }

                    }
                    catch (Exception ex) { ex.LogException(); }
                    finally
                    {
                        // The spinner and the flag are reset whether or not the load succeeded.
                        refreshInProgress = false;
                        if (swipeRefreshLayoutSale != null)
                        {
                            swipeRefreshLayoutSale.Refreshing = false;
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
        /// Receives each list the activity produces. A null or empty list shows the empty notice
        /// and leaves the adapter as it is. Otherwise the list is shown and the adapter is created
        /// once, then updated on later calls.
        /// </summary>
        public void UpdateData(List<InvoiceSaleModel> updateFilterItems)
        {
            try
            {
                if (updateFilterItems?.Count > 0)
                {
                    lnrSaleRecycleView.Visibility = ViewStates.Visible;
                    lnrEmptyView.Visibility = ViewStates.Gone;

                    if (invoiceSaleListAdapter == null)
                    {
                        invoiceSaleListAdapter = new InvoicesSaleListAdapter(Activity, updateFilterItems);
                        recyclerSale.SetAdapter(invoiceSaleListAdapter);
                    }
                    else
                    {
                        invoiceSaleListAdapter.UpdateItem(updateFilterItems);
                        // Reattaches only when the RecyclerView, for example a new one from a
                        // recreated view, does not already hold this adapter.
                        if (recyclerSale.GetAdapter() != invoiceSaleListAdapter)
                            recyclerSale.SetAdapter(invoiceSaleListAdapter);
                    }
                }
                else
                {
                    lnrSaleRecycleView.Visibility = ViewStates.Gone;
                    lnrEmptyView.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }
}
