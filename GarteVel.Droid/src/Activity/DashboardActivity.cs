/*
 * Runs the dashboard screen. It sets up the toolbar, the notification badge, the user icon and a
 * recycler list. It then loads dashboard and user-activity data through two view models and shows
 * them in a DashboardListInvoiceAdapter. LoadApi fetches both view models' data and an
 * invoice-type flag when the network is available, then calls BindData. BindData switches between
 * the list and an empty view, creating the adapter once and only updating it afterwards. OnResume
 * attaches the click and swipe-refresh handlers and starts a reload, and OnPause detaches them, so
 * each resume adds each handler only once. The badge always mirrors Settings.UserActivityCount
 * after a load, and the popup menu's delete action clears stored data and goes back to login.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using GarteVel.Droid.Adapter;
using System;
using Android.Support.V7.Widget;
using Android.Views;
using GarteVel.Models;
using GarteVel.ViewModels;
using System.Collections.Generic;
using GarteVel.Droid.Fragments;
using GarteVel.Helpers;
using GarteVel.Droid.Helper;
using Android.Graphics.Drawables;
using System.Threading.Tasks;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Graphics;

namespace GarteVel.Droid.Activity
{
    [Android.App.Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class DashboardActivity : BaseActivity,
        Android.Widget.PopupMenu.IOnMenuItemClickListener
    {
        Android.Support.V7.Widget.Toolbar toolbar;
        public RecyclerView recyclerDashboard;
        LinearLayout lnrEmptyView;
        LinearLayout lnrLoader;
        LinearLayout lnrRecyclerView;
        TextView txtBadge;

        RelativeLayout relNotification;
        /// <summary>
        /// Guards SwipeRefreshLayout_Refresh against starting a second reload while one is still
        /// being awaited. It is set before the load and cleared after it returns.
        /// </summary>
        bool refreshInProgress;
        SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// Both lists point at the view models' Items collections and are reassigned on every
        /// BindData call, so the adapter always receives the current collections.
        /// </summary>
        List<DashboardModel> lstDashboard;
        /// <summary>
        /// Created lazily by the first BindData call that finds dashboard items. Later calls reuse
        /// it through UpdateItem instead of replacing the recycler's adapter.
        /// </summary>
        DashboardListInvoiceAdapter dashboardAdapter;
        ImageView imgUserIcon;
        DashboardViewModel _dashboardViewModel;
        View viewCircle;

        List<UserActivityModel> lstUserActivities;
        UserActivityViewModel _userActivityViewModel;

        /// <summary>
        /// Async void lifecycle override. Every exception in setup or in the awaited loads is
        /// caught and logged here, so a failure partway through leaves the remaining setup steps
        /// undone.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.dashboard_layout);

                toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                SetUpActionBar(toolbar, txtTitle, this.Resources.GetString(Resource.String.dashBoardTitle));
                SupportActionBar.SetDisplayHomeAsUpEnabled(false);

                relNotification = FindViewById<RelativeLayout>(Resource.Id.rltNotification);
                imgUserIcon = FindViewById<ImageView>(Resource.Id.imgUserIcon);
                ImageView imgEdit = FindViewById<ImageView>(Resource.Id.imgEdit);

                txtBadge = FindViewById<TextView>(Resource.Id.txtBadge);
                txtBadge.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtBadge.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, new Color(ContextCompat.GetColor(this, Resource.Color.mainColor)));
                
                // The notification area starts hidden; nothing in this class makes it visible
                // again, though its click handler is still wired in OnResume.
                relNotification.Visibility = ViewStates.Gone;

                recyclerDashboard = FindViewById<RecyclerView>(Resource.Id.recyclerDashboard);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmpttView);
                TextView txtTitle3 = FindViewById<TextView>(Resource.Id.txtTitle3);
                TextView txtTitle4 = FindViewById<TextView>(Resource.Id.txtTitle4);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                lnrRecyclerView = FindViewById<LinearLayout>(Resource.Id.lnrRecyclerView);
                swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swiperefresh);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);

                txtTitle3.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtTitle4.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtTitle3.Text = this.Resources.GetString(Resource.String.oopsNoDataFoundText);
                txtTitle4.Text = this.Resources.GetString(Resource.String.oopsNoDataFoundText);
                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                viewCircle = FindViewById<View>(Resource.Id.viewCircle);
                // Expects viewCircle's background to be a layer list whose first layer is a
                // gradient shape. That shape is tinted with the top-nav colour.
                var background = viewCircle.Background as Android.Graphics.Drawables.LayerDrawable;
                var shape = background.GetDrawable(0) as Android.Graphics.Drawables.GradientDrawable;
                shape.SetColor((int)Utils.TopNavBackgroundColor);

                recyclerDashboard.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                LinearLayoutManager mLayoutManager = new LinearLayoutManager(this);
                var RecyclerScrollListener = new RecyclerEndlessScrollListener(mLayoutManager, swipeRefreshLayout, this);
                recyclerDashboard.AddOnScrollListener(RecyclerScrollListener);
                viewCircle.Visibility = ViewStates.Gone;

                ImageView imgSearch = FindViewById<ImageView>(Resource.Id.imgSearch);
                imgSearch.SetColorFilter(Utils.TopNavBackgroundColor);

                ProgressBar progressBar1 = FindViewById<ProgressBar>(Resource.Id.progressBar1);
                progressBar1.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                imgUserIcon.Visibility = ViewStates.Visible;
                relNotification.Visibility = ViewStates.Gone;

                _dashboardViewModel = new DashboardViewModel();
                _userActivityViewModel = new UserActivityViewModel();

                // White fill with a 1dp border in the top-nav colour around the avatar.
                imgUserIcon.Background = DrawableUtils.CustomDrawable(Color.White, 0, Utils.DpToPixels(1), Utils.TopNavBackgroundColor.ToArgb());

                // The remote profile image is used only when a user is stored and has a non-empty
                // ImageUrl; otherwise the bundled placeholder is shown.
                if (Settings.User != null && !string.IsNullOrEmpty(Settings.User.ImageUrl))
                {
                    Utils.SetRemoteImage(imgUserIcon, Settings.User.ImageUrl, true, false, ContextCompat.GetDrawable(this, Resource.Drawable.no_profile_icon), 0, 0, 3);
                }
                else
                {
                    imgUserIcon.SetImageResource(Resource.Drawable.no_profile_icon);
                }

                // If either view model has no items yet, the loader is shown and the first load is
                // awaited before the badge is set. If both already hold items, they are bound at
                // once and a reload starts without being awaited.
                if (_dashboardViewModel.Items.Count == 0)
                {
                    lnrLoader.Visibility = ViewStates.Visible;
                    viewCircle.Visibility = ViewStates.Gone;
                    await LoadApi();
                }
                else if (_userActivityViewModel.Items.Count == 0)
                {
                    lnrLoader.Visibility = ViewStates.Visible;
                    viewCircle.Visibility = ViewStates.Gone;
                    await LoadApi();
                }
                else
                {
                    BindData();
                    LoadApi();
                }

                if (Settings.UserActivityCount > 0)
                {
                    txtBadge.Visibility = ViewStates.Visible;
                    txtBadge.Text = Settings.UserActivityCount.ToString();
                }
                else
                {
                    txtBadge.Visibility = ViewStates.Gone;
                }


                // Starts Utility.InitializationAPI on a thread-pool thread without awaiting it, so
                // onCreate does not wait for it. Its exceptions are not seen by the surrounding
                // catch.
                Task.Run(async () =>
                {
                    await Utility.InitializationAPI();
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handlers attached here are detached in OnPause. This keeps the += / -= pairs balanced
        /// across repeated pause/resume cycles. Every resume also triggers ApiCall.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();

                imgUserIcon.Click += ImgUserIcon_Click;
                swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
                relNotification.Click += RelNotification_Click;

                ApiCall();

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

                imgUserIcon.Click -= ImgUserIcon_Click;
                swipeRefreshLayout.Refresh -= SwipeRefreshLayout_Refresh;
                relNotification.Click -= RelNotification_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Removes any fragment already tagged "dialog" before showing the profile dialog under
        /// that same tag, so only one such dialog exists at a time. AddToBackStack lets Back pop
        /// the transaction.
        /// </summary>
        private void ImgUserIcon_Click(object sender, EventArgs e)
        {
            try
            {
                Android.Support.V4.App.FragmentTransaction ft = this.SupportFragmentManager.BeginTransaction();
                Android.Support.V4.App.Fragment prev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);
                }
                ft.AddToBackStack(null);

                UserProfileFragment userProfileFragment = UserProfileFragment.NewInstace();
                userProfileFragment.Show(ft, "dialog");
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// SingleTop reuses a UserActivity instance already at the top of the task instead of
        /// stacking another copy.
        /// </summary>
        private void RelNotification_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(UserActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                this.StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// With a network connection the data is reloaded from the API. Offline, only the cached
        /// view-model items are rebound. The refresh spinner is stopped once either path finishes.
        /// </summary>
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
                        if (Utils.IsNetworkAvailable)
                        {
                            await LoadApi();
                        }
                        else
                        {
                            BindData();
                        }

                        refreshInProgress = false;
                        if (swipeRefreshLayout != null)
                            swipeRefreshLayout.Refreshing = false;
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// OnAppear is called on the dashboard view model first, then LoadApi and LoadUserAcitivity
        /// are started without awaiting. They interleave on the UI thread, and whichever finishes
        /// last sets the badge.
        /// </summary>
        private void ApiCall()
        {
            try
            {
                if (_dashboardViewModel != null)
                {
                    _dashboardViewModel.OnAppear();
                }

                LoadApi();
                LoadUserAcitivity();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Offline, this only hides the loader and leaves whatever is on screen. Online, it awaits
        /// the dashboard load, then the user-activity load, then the invoice-type request. The
        /// invoice result is stored in Utils.IsInvoiceType before binding.
        /// </summary>
        private async Task LoadApi()
        {
            try
            {
                if (Utils.IsNetworkAvailable == false)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    return;
                }

                await _dashboardViewModel.LoadAPIAsync();
                await _userActivityViewModel.LoadAPIAsync();

                Utils.IsInvoiceType = await _dashboardViewModel.LoadInvoiceAPIAsync();
               
                #region Dashboard
                lnrLoader.Visibility = ViewStates.Gone;
              
                BindData();
                #endregion

                if (Settings.UserActivityCount > 0)
                {
                    txtBadge.Visibility = ViewStates.Visible;
                    txtBadge.Text = Settings.UserActivityCount.ToString();
                }
                else
                {
                    txtBadge.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                // The loader is hidden on failure too, so the screen does not stay on the spinner
                // after an API error.
                ex.LogException();
                lnrLoader.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Refreshes the badge from Settings.UserActivityCount after the dashboard view model's
        /// user-activity request. For example, a count of 3 shows "3" and a count of 0 hides the
        /// badge.
        /// </summary>
        private async Task LoadUserAcitivity()
        {
            try
            {
                await _dashboardViewModel.LoadUserActivityAPIAsync();
                if (Settings.UserActivityCount > 0)
                {
                    txtBadge.Visibility = ViewStates.Visible;
                    txtBadge.Text = Settings.UserActivityCount.ToString();
                }
                else
                {
                    txtBadge.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// With at least one dashboard item, the list is shown and the empty view hidden. The
        /// circle indicator appears only when there is also at least one user activity: 5 items and
        /// 0 activities show the list without the circle. With zero dashboard items, the empty view
        /// replaces both the list and the loader.
        /// </summary>
        private void BindData()
        {
            try
            {
                lstDashboard = _dashboardViewModel.Items;
                lstUserActivities = _userActivityViewModel.Items;

                if (lstDashboard.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    lnrRecyclerView.Visibility = ViewStates.Visible;
                    recyclerDashboard.Visibility = ViewStates.Visible;
                    viewCircle.Visibility = lstUserActivities.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                    if (dashboardAdapter == null)
                    {
                        dashboardAdapter = new DashboardListInvoiceAdapter(this, lstDashboard, lstUserActivities);
                        recyclerDashboard.SetAdapter(dashboardAdapter);
                    }
                    else
                    {
                        dashboardAdapter.UpdateItem(lstDashboard, lstUserActivities);
                    }


                }
                else
                {
                    lnrEmptyView.Visibility = ViewStates.Visible;
                    lnrLoader.Visibility = ViewStates.Gone;
                    lnrRecyclerView.Visibility = ViewStates.Gone;
                    recyclerDashboard.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// action_delete opens a confirmation alert whose result goes to DeleteClick. action_item3
        /// is consumed with no action. Any other item returns false so it is left unhandled.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_delete:
                    Utils.ShowAlert(this, string.Empty, this.Resources.GetString(Resource.String.okText), this.Resources.GetString(Resource.String.cancelText), DeleteClick, this.Resources.GetString(Resource.String.deleteMessageTitle));
                    return true;
                case Resource.Id.action_item3:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Acts only when the alert reports true. It clears all stored data, finishes this activity
        /// and then opens LoginActivity, so Back does not return to the dashboard.
        /// </summary>
        private void DeleteClick(bool isClicked)
        {
            try
            {
                if (isClicked)
                {
                    Utility.ClearAllData();

                    this.Finish();

                    Intent intent = new Intent(this, typeof(LoginActivity));
                    intent.AddFlags(ActivityFlags.SingleTop);
                    this.StartActivity(intent);
                    Utils.EnterAnim(this);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
