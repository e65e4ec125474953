/*
 * Shows the lines of one invoice in a pull-to-refresh list, with an empty view, a loading overlay
 * and a no-network panel with tap-to-retry. OnCreate finds the views and builds the view model
 * from an invoice passed in the launching intent. OnResume attaches the swipe handler and starts
 * ApiCall, and OnPause detaches it. Every load goes through LoadApi, which asks the view model for
 * data and then calls BindData to show the list or the empty view. The refreshInProgress flag
 * stops a second pull from starting while one is still running.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using GarteVel.Droid.Adapter.Invoice;
using Android.Support.V4.Widget;
using GarteVel.ViewModels;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Graphics;
using GarteVel.Models;

namespace GarteVel.Droid.Activity.Invoice
{
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class InvoiceLineListActivity : BaseActivity
    {
        LinearLayout lnrEmptyView;
        LinearLayout lnrLoader;
        RecyclerView recyclerViewInvoiceLine;
        SwipeRefreshLayout swipeRefreshInvoiceLine;
        /// <summary>
        /// Set when a swipe refresh starts and cleared once its load has finished, so a pull made
        /// during a running refresh is ignored.
        /// </summary>
        bool refreshInProgress = false;
        RelativeLayout rltNoInternet;
        LinearLayout lnrTapToRetry;
        ProgressBar progress_bar;
        /// <summary>
        /// Created on the first BindData that finds items, then reused so later loads only push new
        /// data into it.
        /// </summary>
        InvoiceLineAdapter invoiceLineAdapter;
        /// <summary>
        /// Holds the invoice from the intent and the loaded Items, and every load and bind method
        /// reads from it.
        /// </summary>
        InvoiceLineViewModel _invoiceLineViewModel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.act_invoice_line_list);

                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView toolbar_title = FindViewById<TextView>(Resource.Id.toolbar_title);
                SetUpActionBar(toolbar, toolbar_title, Resources.GetString(Resource.String.str_invoice_line));
                toolbar_title.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                recyclerViewInvoiceLine = FindViewById<RecyclerView>(Resource.Id.recyclerViewInvoiceLine);
                lnrEmptyView = (LinearLayout)FindViewById(Resource.Id.lnrEmptyView);
                TextView txtEmptyTitle = FindViewById<TextView>(Resource.Id.txtEmptyTitle);
                TextView txtEmptyMessage = FindViewById<TextView>(Resource.Id.txtEmptyMessage);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                LinearLayout lnrLoaderNoData = FindViewById<LinearLayout>(Resource.Id.lnrLoaderNoData);
                swipeRefreshInvoiceLine = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshInvoiceLine);
                swipeRefreshInvoiceLine.SetColorSchemeColors(Utils.colorSchemes);

                ImageView viewColorFilter = FindViewById<ImageView>(Resource.Id.viewColorFilter);
                viewColorFilter.SetColorFilter(Utils.TopNavBackgroundColor);


                txtEmptyTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtEmptyMessage.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                txtEmptyTitle.Text = this.Resources.GetString(Resource.String.str_no_records);
                txtEmptyMessage.Text = this.Resources.GetString(Resource.String.str_no_invoice_snapshot);

                rltNoInternet = (RelativeLayout)FindViewById(Resource.Id.rltNoInternet);
                lnrTapToRetry = (LinearLayout)FindViewById(Resource.Id.lnrTapToRetry);
                progress_bar = (ProgressBar)FindViewById(Resource.Id.progress_bar);
                // Multiply tints the spinner with the top navigation colour, as is also done for
                // the no-data spinner below.
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                ProgressBar progress_bar1 = FindViewById<ProgressBar>(Resource.Id.progress_bar_nodata);
                progress_bar1.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                // LinearLayoutManager lays the rows out vertically, one under another, by default.
                recyclerViewInvoiceLine.SetLayoutManager(new LinearLayoutManager(this));

                // The caller must put the serialized invoice under the "ObjInvoice" extra. Only
                // the invoice is set here, and Items are filled later by LoadApiAsync.
                InvoiceModel objInvoice = Intent.GetStringExtra("ObjInvoice").Deserialize<InvoiceModel>();
                _invoiceLineViewModel = new InvoiceLineViewModel
                {
                    Invoice = objInvoice
                };

            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The handler is added on every resume and removed in OnPause, so it is attached once
        /// while the screen is visible.
        /// </summary>
        protected async override void OnResume()
        {
            try
            {
                base.OnResume();
                swipeRefreshInvoiceLine.Refresh += SwipeRefreshInvoiceLine_Refresh;

                // Awaited so that errors from the first load reach this catch and are logged.
                await ApiCall();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshInvoiceLine.Refresh -= SwipeRefreshInvoiceLine_Refresh;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();

                // After the base handling, Finish is called and then Utils.ExitAnim runs for this
                // activity.
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    // The toolbar's Home (up) item takes the same exit path as the back button.
                    case Android.Resource.Id.Home:
                        {
                            OnBackPressed();
                            return true;
                        }
                    default:
                        {
                            return base.OnOptionsItemSelected(item);
                        }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }

        private async void SwipeRefreshInvoiceLine_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshInvoiceLine.Refreshing = true;
                    try
                    {
                        // When offline, the items already held are shown again instead of starting
                        // a load. LoadApi would only show the no-internet panel.
                        if (Utils.IsNetworkAvailable)
                        {
                            await LoadApi();
                        }
                        else
                        {
                            BindData();
                        }
                        // Reached only after the load or bind has returned, so the spinner stays
                        // visible for the whole load.
                        refreshInProgress = false;
                        if (swipeRefreshInvoiceLine != null)
                        {
                            swipeRefreshInvoiceLine.Refreshing = false;
                        }

                    }
                    catch (System.Exception ex)
                    {
                        ex.LogException();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private async Task ApiCall()
        {
            try
            {
                // On a first visit with no items, the full loader is shown and the load is
                // awaited. Otherwise the items already held are shown at once and refreshed in the
                // background.
                if (_invoiceLineViewModel.Items == null || _invoiceLineViewModel.Items.Count == 0)
                {
                    lnrLoader.Visibility = ViewStates.Visible;
                    await LoadApi();
                }
                else
                {
                    BindData();
                    // Not awaited, so ApiCall returns before the refresh finishes. LoadApi catches
                    // and logs its own errors.
                    LoadApi();
                }
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private async Task LoadApi()
        {
            try
            {
                // When offline, the loader is hidden and the no-internet panel with its retry
                // control is shown, and no request is made.
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // Removing the handler before adding it keeps exactly one handler attached,
                    // even when LoadApi hits the offline branch many times.
                    lnrTapToRetry.Click -= LnrTapToRetry_Click;
                    lnrTapToRetry.Click += LnrTapToRetry_Click;
                    return;

                }
                rltNoInternet.Visibility = ViewStates.Gone;
                // The loader is hidden only after the view model finishes loading. BindData then
                // draws whatever Items now holds.
                await _invoiceLineViewModel.LoadApiAsync();
                lnrLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void LnrTapToRetry_Click(object sender1, EventArgs e1)
        {
            // The retry spinner is shown for a fixed 2000 ms, however long the load takes, because
            // LoadApi is started without being awaited.
            progress_bar.Visibility = ViewStates.Visible;
            Action action = () => { progress_bar.Visibility = ViewStates.Gone; };
            Handler handler = new Handler();
            handler.PostDelayed(action, 2000);
            LoadApi();
        }

        private void BindData()
        {
            try
            {
                // Any items show the list and hide the empty view. A count of zero does the
                // reverse.
                if (_invoiceLineViewModel.Items.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    recyclerViewInvoiceLine.Visibility = ViewStates.Visible;
                    // Only the first bind creates and attaches the adapter. Later binds hand the
                    // current invoice and items to UpdateItem.
                    if (invoiceLineAdapter == null)
                    {
                        invoiceLineAdapter = new InvoiceLineAdapter(this, _invoiceLineViewModel.Invoice, _invoiceLineViewModel.Items);
                        recyclerViewInvoiceLine.SetAdapter(invoiceLineAdapter);
                    }
                    else
                    {
                        invoiceLineAdapter.UpdateItem(_invoiceLineViewModel.Invoice, _invoiceLineViewModel.Items);
                    }
                }
                else
                {
                    lnrEmptyView.Visibility = ViewStates.Visible;
                    recyclerViewInvoiceLine.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
