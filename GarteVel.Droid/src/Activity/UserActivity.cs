/*
 * Shows the user's activity records in a list, loaded through a view model and displayed with
 * swipe-to-refresh. OnResume attaches the swipe handler and calls ApiCall, and OnPause detaches
 * it. ApiCall either shows a full-screen loader and waits for LoadApi, or binds the items already
 * held and refreshes them without waiting. LoadApi checks the network: offline, it shows the
 * no-internet panel with a tap-to-retry; online, it awaits the view model's load and then calls
 * BindData. BindData picks between the list and the empty view, and it creates the adapter only
 * once, passing later lists to that same adapter.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Models;
using GarteVel.ViewModels;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using GarteVel.Droid.Adapter;

namespace GarteVel.Droid.Activity
{
    /// <summary>
    /// Lists the user's recent activities. It shows cached items at once when there are any,
    /// refreshes from the API, and shows an empty view or an offline tap-to-retry panel.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class UserActivity : BaseActivity
    {
        /// <summary>
        /// These panels are switched only by Visibility; the loader shows only when there are no
        /// items yet, and the empty view shows only when a bind finds zero items.
        /// </summary>
        LinearLayout lnrEmptyView;
        LinearLayout lnrLoader;
        LinearLayout lnrRecyclerView;
        LinearLayout lnrTapToRetry;
        SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// Guards against overlapping refreshes from repeated swipe events.
        /// </summary>
        bool refreshInProgress;
        /// <summary>
        /// The handler is stored so later offline loads can see it is already attached; the shown
        /// code never removes it or sets it back to null, so it stays attached for the life of the
        /// activity.
        /// </summary>
        EventHandler tapToRetryHandler;
        RecyclerView activityRecycleView;
        RelativeLayout rltNoInternet;
        ProgressBar progress_bar;
        /// <summary>
        /// The adapter is created on the first bind that finds items and is reused after that.
        /// </summary>
        UserActivityAdapter userActivityAdapter;
        List<UserActivityModel> lstActivities;
        /// <summary>
        /// The view model lives as long as this activity instance, so a second OnResume finds the
        /// Items loaded earlier and takes the cached path in ApiCall.
        /// </summary>
        UserActivityViewModel userActivityViewModel;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.layout_recycleview);

                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                // The title comes from a string resource and is passed with the toolbar to the
                // base class helper.
                SetUpActionBar(toolbar, txtTitle, Resources.GetString(Resource.String.activities));
                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                lnrRecyclerView = FindViewById<LinearLayout>(Resource.Id.lnrRecyclerView);
                swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
                // The refresh spinner colours come from the shared Utils palette.
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);

                TextView txtMessage = FindViewById<TextView>(Resource.Id.txtMessage);
                txtMessage.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtMessage.Text = Resources.GetString(Resource.String.avenue_text1);

                TextView txtDetail = FindViewById<TextView>(Resource.Id.txtDetail);
                txtDetail.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtDetail.Text = Resources.GetString(Resource.String.avenue_text2);

                ImageView imgRefresh = FindViewById<ImageView>(Resource.Id.imgRefresh);
                imgRefresh.SetColorFilter(Utils.TopNavBackgroundColor);
                ProgressBar progressBar_loader = FindViewById<ProgressBar>(Resource.Id.progress_bar_loader);
                progressBar_loader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                activityRecycleView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
                activityRecycleView.SetLayoutManager(new LinearLayoutManager(this));
                // The empty view starts hidden and stays so until a bind finds zero items.
                lnrEmptyView.Visibility = ViewStates.Gone;


                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);


                // The view model is created last, after every view lookup, so later methods can
                // use both.
                userActivityViewModel = new UserActivityViewModel();


            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                // Subscribing here and unsubscribing in OnPause keeps a single subscription while
                // the screen is visible; subscribing in OnCreate would leave it active while
                // paused.
                swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
                // Reloads on every resume, so data is refreshed each time the user comes back to
                // this screen.
                await ApiCall();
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
                swipeRefreshLayout.Refresh -= SwipeRefreshLayout_Refresh;
            }
            catch (Exception e)
            {
                e.LogException();
            }

        }
        /// <summary>
        /// Runs on a swipe gesture; the flag makes a second swipe during a refresh do nothing.
        /// </summary>
        private async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayout.Refreshing = true;
                    if (Utils.IsNetworkAvailable)
                    {
                        // LoadApi is awaited, so the flag and spinner below are reset only
                        // when the request finishes.
                        await LoadApi();
                    }
                    else
                    {
                        // Offline, a swipe only rebinds the items already held and does not show
                        // the no-internet panel.
                        BindData();
                    }
                    refreshInProgress = false;
                    // The view is checked again because the await above may finish after the
                    // screen has changed.
                    if (swipeRefreshLayout != null)
                        swipeRefreshLayout.Refreshing = false;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        private async Task ApiCall()
        {
            try
            {
                // With no items yet, the full-screen loader is shown and the load is awaited.
                // Otherwise cached items are shown first and refreshed in the background.
                if (userActivityViewModel.Items.Count == 0)
                {
                    lnrLoader.Visibility = ViewStates.Visible;
                    await LoadApi();
                }
                else
                {
                    BindData();
                    // This call is not awaited, so ApiCall returns right after the cached bind;
                    // when the load finishes, LoadApi calls BindData again, which hands the new
                    // list to the existing adapter.
                    LoadApi();
                }
            }
            catch (Exception e)
            {
                // Hides the loader on failure so the screen is not left on a spinner.
                lnrLoader.Visibility = ViewStates.Gone;
                e.LogException();
            }
        }
        /// <summary>
        /// For example, with three items the list is shown and the adapter is created on the first
        /// call and updated on later ones; with zero items the empty view is shown and the loader,
        /// list container and RecyclerView are hidden.
        /// </summary>
        private void BindData()
        {
            try
            {
                // The adapter keeps the view model's list. Later loads are passed through
                // UpdateItem.
                lstActivities = userActivityViewModel.Items;
                // The non-empty branch does not hide the loader; LoadApi hides it before calling
                // here, and the cached path in ApiCall never showed it.
                if (lstActivities.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    lnrRecyclerView.Visibility = ViewStates.Visible;
                    activityRecycleView.Visibility = ViewStates.Visible;
                    if (userActivityAdapter == null)
                    {
                        userActivityAdapter = new UserActivityAdapter(this, lstActivities);
                        activityRecycleView.SetAdapter(userActivityAdapter);
                    }
                    else
                    {
                        userActivityAdapter.UpdateItem(lstActivities);
                    }
                }
                else
                {
                    lnrEmptyView.Visibility = ViewStates.Visible;
                    lnrLoader.Visibility = ViewStates.Gone;
                    lnrRecyclerView.Visibility = ViewStates.Gone;
                    activityRecycleView.Visibility = ViewStates.Gone;
                }

            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        /// <summary>
        /// Never throws: every failure is logged and the loader is hidden, so callers that don't
        /// await it are not disturbed.
        /// </summary>
        private async Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    // The loader is hidden so the no-internet panel takes its place.
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // The delegate is added only once, so one tap runs a single retry.
                    if (tapToRetryHandler == null)
                        lnrTapToRetry.Click += tapToRetryHandler = delegate (object sender1, EventArgs e1)
                    {
                        // The retry spinner shows for a fixed 2 seconds (2000 ms), however long
                        // the retry takes.
                        progress_bar.Visibility = ViewStates.Visible;
                        // Hides the retry spinner when the delayed post fires.
                        Action action = delegate ()
                        {
                            progress_bar.Visibility = ViewStates.Gone;
                        };
                        // A Handler made with no arguments uses the looper of the thread that
                        // creates it, here the UI thread running the click, so the delayed action
                        // can change the view.
                        Handler refreshHandler = new Handler();
                        refreshHandler.PostDelayed(action, 2000L);
                        // The retry is not awaited; if the device is still offline, LoadApi shows
                        // the panel again and skips adding another handler because the field is
                        // already set.
                        LoadApi();
                    };
                }
                else
                {
                    // When the network is back, the panel from an earlier offline load is hidden
                    // before loading.
                    rltNoInternet.Visibility = ViewStates.Gone;
                    // BindData runs only after the load completes, so the list reflects the view
                    // model's updated Items.
                    await userActivityViewModel.LoadAPIAsync();
                    lnrLoader.Visibility = ViewStates.Gone;
                    BindData();
                }
            }
            catch (Exception e)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                e.LogException();
            }
        }
        public override void OnBackPressed()
        {
            try
            {
                // base.OnBackPressed already finishes the activity. Finish is called again so the
                // custom exit animation runs right after.
                base.OnBackPressed();
                Finish();
                // The exit animation is applied after Finish, so the screen closes with the shared
                // transition.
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
                switch (item.ItemId)
                {
                    // The toolbar's home arrow goes through OnBackPressed, so it closes the screen
                    // with the same exit animation as the back button.
                    case Android.Resource.Id.Home:
                        {
                            OnBackPressed();
                            return true;
                        }
                    default:
                        {
                            // Other menu items are passed to the base class.
                            return base.OnOptionsItemSelected(item);
                        }
                }
            }
            catch (Exception e)
            {
                e.LogException();
                // If handling throws, the item is still passed to the base class, so a result is
                // always returned.
                return base.OnOptionsItemSelected(item);
            }
        }
    }
}
