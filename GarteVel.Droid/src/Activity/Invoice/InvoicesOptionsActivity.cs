/*
 * Shows invoice options from an InvoicesOptionViewModel as one flat RecyclerView list, with a sale
 * header first and a purchase header inserted after the sale entries. OnCreate binds the views and
 * takes the toolbar title from the "InvoiceOptionsTitle" intent extra. Each OnResume attaches the
 * swipe-refresh handler and reloads with the progress bar shown, and OnPause detaches the handler.
 * A swipe reloads without the progress bar, or only rebinds the view model's current data when no
 * network is available. BindData rebuilds the list and hands it to a single adapter that is
 * created on the first bind.
 */
using Android.App;
using Android.OS;
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Widget;
using Android.Graphics;
using System.Linq;
using GarteVel.Droid.Adapter.Invoice;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using Android.Runtime;
using Android.Views;
using System.Threading.Tasks;
using GarteVel.Invoice;
using Android.Support.V4.Widget;

namespace GarteVel.Droid.Activity.Invoice
{
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class InvoicesOptionsActivity : BaseActivity
    {
        #region Private Variables

        private RecyclerView recyclerViewInvoice;
        private ProgressBar loaderProgressBar;
        private InvoiceListOptionsAdapter invoicesListOptionsAdapter;
        private SwipeRefreshLayout swipeRefreshInvoiceOptions;
        /// <summary>
        /// Guards against overlapping swipe refreshes. It is set before the load and cleared after
        /// it, so a second Refresh event during a load is ignored.
        /// </summary>
        private bool refreshInProgress = false;
        public InvoicesOptionViewModel invoicesOptionViewModel = new InvoicesOptionViewModel();
        /// <summary>
        /// Refilled from the view model on each bind. Its values are flattened in the dictionary's
        /// enumeration order.
        /// </summary>
        private Dictionary<string, List<InvoiceOpctionRecord>> _lstInvoiceOptionsSection = new Dictionary<string, List<InvoiceOpctionRecord>>();
        private List<InvoiceOpctionRecord> _lstInvoiceOptionsList = new List<InvoiceOpctionRecord>();
        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.InvoicesOptions);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var toolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);
                string invoiceOptionsTitle = Intent.GetStringExtra("InvoiceOptionsTitle");
                SetUpActionBar(toolbar, toolbarTitle, invoiceOptionsTitle);
                //Set Font for Toolbar Title
                toolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                swipeRefreshInvoiceOptions = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshInvoiceOptions);
                swipeRefreshInvoiceOptions.SetColorSchemeColors(Utils.colorSchemes);
                loaderProgressBar = FindViewById<ProgressBar>(Resource.Id.loaderProgressBar);
                loaderProgressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                recyclerViewInvoice = FindViewById<RecyclerView>(Resource.Id.card_recycler_view);
                recyclerViewInvoice.SetLayoutManager(new LinearLayoutManager(this, (int)Orientation.Vertical, false));
                
            }
            catch (Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                swipeRefreshInvoiceOptions.Refresh += SwipeRefreshInvoiceOptions_Refresh;
                // Every resume, including a return from another screen, reloads with the progress
                // bar shown.
                await LoadApi(true);
            }
            catch (Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshInvoiceOptions.Refresh -= SwipeRefreshInvoiceOptions_Refresh;
            }
            catch (Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        #region Options Menu
        //This event will be triggered when back button will press on ActionBar
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }

        //This event will be triggered when option menu will tap
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case global::Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (System.Exception ex)
            {
                ex.LogException(sourceFilePath: CurrentFilePath);
                return base.OnOptionsItemSelected(item);
            }
        }

        #endregion

        #region Events
        private async void SwipeRefreshInvoiceOptions_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (refreshInProgress == false)
                {
                    refreshInProgress = true;
                    swipeRefreshInvoiceOptions.Refreshing = true;
                    // LoadApi and BindData log their own errors, so the flag and spinner below are
                    // cleared after a failed load as well.
                    try { 
                    // When offline, the list is rebuilt from the view model's existing Items
                    // without a request.
                    if (Utils.IsNetworkAvailable)
                    {
                        // showLoader is false because the swipe spinner already marks the refresh.
                        await LoadApi(false);
                    }
                    else
                    {
                        BindData();
                    }
                        refreshInProgress = false;
                        if (swipeRefreshInvoiceOptions != null)
                        {
                            swipeRefreshInvoiceOptions.Refreshing = false;
                        }
                    }
                    catch (Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
                }
            }
            catch (Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }

        }
        #endregion

        #region ApiCall
        public async Task LoadApi(bool showLoader = true)
        {
            try
            {
                // The progress bar is for the load on resume; swipes pass false.
                if (showLoader)
                {
                    loaderProgressBar.Visibility = ViewStates.Visible;
                }
                await invoicesOptionViewModel.LoadAPIAsync(0, false);
                // If LoadAPIAsync throws, the catch skips both this hide and BindData, leaving the
                // previous list in place.
                if (showLoader)
                {
                    loaderProgressBar.Visibility = ViewStates.Gone;
                }
                BindData();
            }
            catch (Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }
        #endregion

        #region Private Methods
        private void BindData()
        {
            try
            {
                _lstInvoiceOptionsSection = invoicesOptionViewModel.getDictionary();
                // Flattening follows the dictionary's enumeration order, not record type.
                _lstInvoiceOptionsList = _lstInvoiceOptionsSection.SelectMany(x => x.Value).ToList();
                _lstInvoiceOptionsList.Insert(0, new InvoiceOpctionRecord { IsSection = true, name = LocalizationResources.SaleTitle });
                int salesCount = invoicesOptionViewModel.Items.records.Where(x => x.type == InvoiceType.sale.ToString()).Count();
                // The purchase header goes right after the sale records, which are counted from
                // Items.records. With 3 sale records the list is [Sale, s1, s2, s3, ...] and the
                // header lands at index 4. This position is right only when the flattened list
                // holds all sale records first. With no sale records it lands at 1, directly after
                // the sale header.
                _lstInvoiceOptionsList.Insert(salesCount + 1, new InvoiceOpctionRecord { IsSection = true, name = LocalizationResources.PurchaseTitle });
                // The adapter is created and attached once; later binds pass the new list to
                // UpdateItem instead of replacing the adapter.
                if (invoicesListOptionsAdapter == null)
                {
                    invoicesListOptionsAdapter = new InvoiceListOptionsAdapter(this, _lstInvoiceOptionsList);
                    recyclerViewInvoice.SetAdapter(invoicesListOptionsAdapter);
                }
                else
                {
                    invoicesListOptionsAdapter.UpdateItem(_lstInvoiceOptionsList);
                }

            }
            catch (Exception ex) { ex.LogException(sourceFilePath: CurrentFilePath); }
        }
        #endregion
    }
}
