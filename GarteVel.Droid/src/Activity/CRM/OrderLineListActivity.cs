/*
 * Shows the order lines of a quotation, which arrives in the intent as a serialized string, as a
 * vertical list. OnCreate sets up the views, builds the view model from that quotation and starts
 * LoadApi. Pull-to-refresh and the tap-to-retry panel run LoadApi again. LoadApi shows a
 * no-internet panel when offline; otherwise it awaits the view model's load and hands off to
 * BindData, which switches between the list and an empty view. The refresh handler is attached in
 * OnResume and detached in OnPause, so pulls are handled only between those two calls.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Support.V4.Widget;
using Android.Graphics;
using Android.Views;
using Android.Content.PM;
using GarteVel.ViewModels;
using GarteVel.Droid.Adapter.CRM;

namespace GarteVel.Droid.Activity.CRM
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class OrderLineListActivity : BaseActivity
    {
        LinearLayout lnrEmptyView, lnrLoader;
        RecyclerView recyclerViewOrderLine;
        SwipeRefreshLayout swipeRefreshOrderLine;
        /// <summary>
        /// Guards the swipe handler against re-entry: it is set before a refresh starts loading and
        /// cleared after the load returns normally, so pulls made while a load is awaited are
        /// ignored.
        /// </summary>
        bool refreshInProgress;
        RelativeLayout rltNoInternet;
        LinearLayout lnrTapToRetry;
        ProgressBar progress_bar;
        /// <summary>
        /// Holds the quotation and the loaded items. It is created in OnCreate before the first
        /// load, and both LoadApi and BindData read it without a null check.
        /// </summary>
        OrderLineViewModel _orderLineViewModel;
        /// <summary>
        /// Stays null until the first bind that has items. After that it is reused through
        /// UpdateItem, so the RecyclerView keeps a single adapter instance.
        /// </summary>
        OrderLineAdapter _orderLineAdapter;

        /// <summary>
        /// This is async void, so nothing awaits it. Any exception from setup or from the first
        /// load is logged here and not rethrown.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.OrderLineListLayout);

                Android.Support.V7.Widget.Toolbar toolbar_actionbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar_actionbar);
                TextView tvToolbar_Title = FindViewById<TextView>(Resource.Id.tvToolbar_Title);
                SetUpActionBar(toolbar_actionbar, tvToolbar_Title, Resources.GetString(Resource.String.tvTitle_OrderLine));
                tvToolbar_Title.SetTypeface(FontFactory.GetRobotoBold(this), Android.Graphics.TypefaceStyle.Normal);

                recyclerViewOrderLine = FindViewById<RecyclerView>(Resource.Id.recyclerViewOrderLine);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                TextView tvErrorTitle = FindViewById<TextView>(Resource.Id.tvErrorTitle);
                TextView tvErrorSubTitle = FindViewById<TextView>(Resource.Id.tvErrorSubTitle);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.loader);
                LinearLayout lnrLoadMore = FindViewById<LinearLayout>(Resource.Id.lnrLoadMore);

                swipeRefreshOrderLine = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshOrderLine);
                swipeRefreshOrderLine.SetColorSchemeColors(Utils.colorSchemes);//Refresh layout colors

                ImageView imgError = FindViewById<ImageView>(Resource.Id.imgError);
                imgError.SetColorFilter(Utils.TopNavBackgroundColor);

                tvErrorTitle.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);
                tvErrorSubTitle.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);
                tvErrorTitle.Text = Resources.GetString(Resource.String.tverror_no_record_found_title);
                tvErrorSubTitle.Text = Resources.GetString(Resource.String.tverror_no_record_found_subtitle);

                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                ProgressBar progressbarloadmore = FindViewById<ProgressBar>(Resource.Id.progressbarloadmore);
                progressbarloadmore.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                recyclerViewOrderLine.SetLayoutManager(new LinearLayoutManager(this));

                // The view model must hold the quotation before LoadApi runs, because the load and
                // the adapter both take it from the view model.
                GarteVel.Models.QuotationModel _objQuotation = Intent.GetStringExtra("ObjQuotation").Deserialize<GarteVel.Models.QuotationModel>();
                _orderLineViewModel = new OrderLineViewModel
                {
                    Quotation = _objQuotation
                };

                // On the first load while offline, this shows the no-internet panel rather than
                // the list or the empty view.
                await LoadApi();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // This pairs with the removal in OnPause. Without that removal, each resume would
                // add another subscription, and one pull would start several handlers.
                swipeRefreshOrderLine.Refresh += SwipeRefreshOrderLine_Refresh;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshOrderLine.Refresh -= SwipeRefreshOrderLine_Refresh;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                // The exit animation is applied after Finish so that it affects this activity's
                // close transition.
                this.Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                int id = item.ItemId;
                // Home is the action bar's up arrow. It is routed through OnBackPressed so it
                // finishes and animates exactly like the hardware back key.
                if (id == Android.Resource.Id.Home)
                {
                    OnBackPressed();

                    // Action bar Back click
                    return true;
                }

                return base.OnOptionsItemSelected(item);
            }
            catch (Exception e)
            {
                e.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }

        private async void SwipeRefreshOrderLine_Refresh(object sender, System.EventArgs e)
        {
            try
            {
                // A pull that arrives while a refresh is still running leaves the spinner and the
                // current data alone.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshOrderLine.Refreshing = true;
                    try
                    {
                        // When offline, the current items are rebound instead of calling LoadApi.
                        // LoadApi would hide the list behind the no-internet panel, so this keeps
                        // the last loaded lines visible.
                        if (Utils.IsNetworkAvailable)
                        {
                            await LoadApi();
                        }
                        else
                        {
                            BindData();
                        }
                        refreshInProgress = false;
                        // The spinner is turned off only on the normal path. If the load throws,
                        // the catch below only logs.
                        if (swipeRefreshOrderLine != null)
                        {
                            swipeRefreshOrderLine.Refreshing = false;
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void LnrTapToRetry_Click(object sender1, EventArgs e1)
        {
            progress_bar.Visibility = ViewStates.Visible;
            // The retry progress bar stays visible for a fixed 2000 ms, however long the request
            // actually takes. The real request progress is shown by lnrLoader inside LoadApi.
            Action action = () =>
            {
                progress_bar.Visibility = ViewStates.Gone;
            };

            new Handler().PostDelayed(action, 2000);
            // This call is not awaited, so the click returns at once. LoadApi catches and logs its
            // own failures.
            LoadApi();
        }

        private async System.Threading.Tasks.Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // Removing the handler before adding it keeps exactly one subscription. For
                    // example, three offline attempts in a row still leave one handler on the
                    // retry panel, not three.
                    lnrTapToRetry.Click -= LnrTapToRetry_Click;
                    lnrTapToRetry.Click += LnrTapToRetry_Click;
                    return;
                }
                // This clears the offline panel left by an earlier failed attempt once the network
                // is back.
                rltNoInternet.Visibility = ViewStates.Gone;
                lnrLoader.Visibility = ViewStates.Visible;

                // If this load throws, the catch hides the loader and skips BindData, so the list
                // or empty view keeps its previous state.
                await _orderLineViewModel.LoadApiAsync();
                lnrLoader.Visibility = ViewStates.Gone;

                BindData();
            }
            catch (Exception e)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                e.LogException();
            }
        }

        private void BindData()
        {
            try
            {
                // With zero items, the empty view is shown, using the no-record texts set in
                // OnCreate.
                if (_orderLineViewModel.Items.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    recyclerViewOrderLine.Visibility = ViewStates.Visible;

                    if (_orderLineAdapter == null)
                    {
                        // The adapter is created on the first bind that has items.
                        _orderLineAdapter = new OrderLineAdapter(this, _orderLineViewModel.Quotation, _orderLineViewModel.Items);
                        recyclerViewOrderLine.SetAdapter(_orderLineAdapter);
                    }
                    else
                    {
                        // Later binds pass the refreshed quotation and items to the existing
                        // adapter instead of replacing it.
                        _orderLineAdapter.UpdateItem(_orderLineViewModel.Quotation, _orderLineViewModel.Items);
                    }
                }
                else
                {
                    lnrEmptyView.Visibility = ViewStates.Visible;
                    recyclerViewOrderLine.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
