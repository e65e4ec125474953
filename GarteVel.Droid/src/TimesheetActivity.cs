/*
 * Shows the timesheet list with a search box, pull-to-refresh, an offline panel with tap-to-retry
 * and a floating menu for creating a timesheet. OnCreate looks up and styles the views once.
 * OnResume wires the search, close and refresh handlers, which OnPause removes, and then ApiCall
 * loads data through the TimesheetViewModel. Every path ends in BindData, which filters the view
 * model's items by the search text and shows either the list or the empty panel. The create menu
 * appears only when the Timesheet module permission allows creating, and it opens
 * CreateTimesheetActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid
{
    [Android.App.Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class TimesheetActivity : BaseActivity, View.IOnClickListener
    {
        private EditText searchText; private ImageView imgCloseSearch;
        private LinearLayout lnrEmptyView, lnrLoader, lnrRecyclerView, lnrTapToRetry;
        private EventHandler tapToRetryHandler;
        private SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// Set while a pull-to-refresh load runs, so that repeated Refresh events do not start
        /// overlapping loads.
        /// </summary>
        private bool refreshInProgress = false;
        RecyclerView timesheetRecyclerView;
        TimesheetAdapter timesheetAdapter;
        /// <summary>
        /// Holds what FilterItems returned on the last BindData.
        /// </summary>
        private List<TimesheetModel> lstTimeSheetFilter;
        private RelativeLayout rltNoInternet; ProgressBar progress_bar;
        TimesheetViewModel _timesheetViewModel;
        Clans.Fab.FloatingActionMenu fabTimeSheet;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // The layout must be set before any FindViewById below, which would otherwise find
                // nothing.
                SetContentView(Resource.Layout.TimesheetLayout); var toolbar = FindViewById<global::Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var Tv_title = FindViewById<TextView>(Resource.Id.TvTitle);
                var Title = this.Intent.GetStringExtra("TimesheetTitle");
                SetUpActionBar(toolbar, Tv_title, Title);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                var topNavigationLayout = FindViewById<RelativeLayout>(Resource.Id.RltTopNavigation);
                searchText = FindViewById<EditText>(Resource.Id.searchText);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.imgCloseSearch);
                topNavigationLayout.SetBackgroundColor(Utils.TopNavBackgroundColor);
                lnrRecyclerView = FindViewById<LinearLayout>(Resource.Id.lnrRecyclerView);
                swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);
                var txtNoResultLottieAnimFor = FindViewById<TextView>(Resource.Id.txtNoResultLottieAnimFor);
                var txtNoResultLottieAnimDescription = FindViewById<TextView>(Resource.Id.txtNoResultLottieAnimDescription);
                txtNoResultLottieAnimFor.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtNoResultLottieAnimDescription.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtNoResultLottieAnimFor.Text = Resources.GetString(Resource.String.lbl_no_timesheet_title);
                txtNoResultLottieAnimDescription.Text = Resources.GetString(Resource.String.lbl_no_timesheet_subtitle);
                Tv_title.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                var img_search = FindViewById<ImageView>(Resource.Id.imgSearch);
                img_search.SetColorFilter(Utils.TopNavBackgroundColor);
                fabTimeSheet = FindViewById<Clans.Fab.FloatingActionMenu>(Resource.Id.fabMenu);
                timesheetRecyclerView = FindViewById<RecyclerView>(Resource.Id.timeSheetList);
                timesheetRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
                rltNoInternet = this.FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = this.FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = this.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                var pbarLoading = this.FindViewById<ProgressBar>(Resource.Id.pbarLoading);
                pbarLoading.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                fabTimeSheet.SetOnMenuButtonClickListener(this);
                _timesheetViewModel = new TimesheetViewModel();
                // Without create permission the menu stays gone and no scroll listener is
                // attached. With it, the button is hidden here without animation and revealed
                // later in OnResume.
                fabTimeSheet.Visibility = ModulePermission.Timesheet.CanCreate ? ViewStates.Visible : ViewStates.Gone;
                fabTimeSheet.MenuButtonColorNormal = Utils.TopNavBackgroundColor.ToArgb();
                fabTimeSheet.MenuButtonColorPressed = Utils.TopNavBackgroundColor.ToArgb();
                fabTimeSheet.HideMenuButton(false);
                if (ModulePermission.Timesheet.CanCreate)
                {
                    timesheetRecyclerView.AddOnScrollListener(new ScrollFabMenu(fabTimeSheet));
                }
            }
            catch (Exception ex) { ex.LogException(); }
        }
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                var delay = 400;
                // Reveals the create button 400 ms after resuming, posted through mUiHandler.
                mUiHandler.PostDelayed(() => { fabTimeSheet.ShowMenuButton(ModulePermission.Timesheet.CanCreate); }, delay);
                delay += 150;
                // Handlers are added here and removed in OnPause, so each resume adds exactly one
                // subscription and leaving the screen stops search and refresh events.
                swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
                imgCloseSearch.Click += ImgCloseSearch_Click;
                searchText.TextChanged += SearchText_TextChanged;
                // Runs on every resume, so returning from creating or viewing a timesheet
                // refreshes the list.
                await ApiCall();
            }
            catch (Exception ex) { ex.LogException(); }
        }
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshLayout.Refresh -= SwipeRefreshLayout_Refresh;
                imgCloseSearch.Click -= ImgCloseSearch_Click;
                searchText.TextChanged -= SearchText_TextChanged;
            }
            catch (Exception ex) { ex.LogException(); }
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case global::Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception ex) { ex.LogException(); return base.OnOptionsItemSelected(item); }
        }
        async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                // Ignores a pull while an earlier one is still loading.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayout.Refreshing = true;
                    try
                    {
                        // Offline, the refresh only re-filters the items the view model already
                        // holds instead of calling LoadApi, which would show the no-internet
                        // panel.
                        if (Utils.IsNetworkAvailable)
                        {
                            await LoadApi();
                        }
                        else
                        {
                            BindData();
                        }
                        // LoadApi and BindData catch their own exceptions, so the flag and the
                        // spinner are reset after either one.
                        refreshInProgress = false;
                        if (swipeRefreshLayout != null)
                            swipeRefreshLayout.Refreshing = false;
                    }
                    catch (Exception ex) { ex.LogException(); }
                }
            }
            catch (Exception ex) { ex.LogException(); }
        }
        private void ImgCloseSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // A tap while there is text clears it, which raises TextChanged and rebinds the
                // full list. A second tap on the now empty box hides the keyboard and the close
                // icon.
                if (string.IsNullOrEmpty(searchText.Text))
                {
                    Utils.HideKeyboard(searchText);
                    imgCloseSearch.Visibility = ViewStates.Gone;
                }
                else
                    searchText.Text = string.Empty;
            }
            catch (Exception ex) { ex.LogException(); }
        }
        private void SearchText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // Shows the create button again while the user types, when creating is allowed.
                if (ModulePermission.Timesheet.CanCreate)
                {
                    fabTimeSheet.ShowMenuButton(true);
                }
                // Any change, including clearing, makes the close icon visible and re-filters the
                // current items; no new load is made.
                imgCloseSearch.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex) { ex.LogException(); }
        }
        private async Task ApiCall()
        {
            try
            {
                // With no items held yet, the loader covers the screen until the first load
                // finishes. Otherwise the cached items are shown at once and LoadApi runs without
                // being awaited, so the list updates again when fresh data arrives.
                if (_timesheetViewModel.Items.Count == 0)
                {
                    lnrLoader.Visibility = ViewStates.Visible;
                    await LoadApi();
                }
                else
                {
                    BindData();
                    LoadApi();
                }
            }
            catch (Exception ex) { lnrLoader.Visibility = ViewStates.Gone; ex.LogException(); }
        }
        private async Task LoadApi()
        {
            try
            {
                // Offline, the loader is hidden, the no-internet panel is shown and the method
                // returns without loading; a tap on the retry row calls LoadApi again.
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // The handler attached by an earlier offline attempt is removed first, so one
                    // tap starts one load. The progress bar is hidden after 2000 ms whatever the
                    // load's outcome.
                    lnrTapToRetry.Click -= tapToRetryHandler;
                    lnrTapToRetry.Click += tapToRetryHandler = (sender1, e1) => { progress_bar.Visibility = ViewStates.Visible; Action action = new Action(() => { progress_bar.Visibility = ViewStates.Gone; }); Handler handler = new Handler(); handler.PostDelayed(action, 2000); LoadApi(); };
                    return;
                }
                // The no-internet panel is hidden before loading, so a successful retry removes
                // it. The loader is hidden and the list is rebound only after the view model has
                // finished.
                rltNoInternet.Visibility = ViewStates.Gone;
                await _timesheetViewModel.LoadAPIAsync();
                lnrLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex) { lnrLoader.Visibility = ViewStates.Gone; ex.LogException(); }
        }
        private void BindData()
        {
            try
            {
                // Filters by the current search text each time, so a refresh keeps the user's
                // search applied.
                _timesheetViewModel.FilterData(searchText.Text.ToString());
                lstTimeSheetFilter = _timesheetViewModel.FilterItems;
                if (lstTimeSheetFilter.Count > 0)
                {
                    // The adapter is created on the first non-empty result and then reused through
                    // UpdateItem. An empty result leaves the adapter unchanged, and the list is
                    // hidden instead.
                    if (timesheetAdapter == null)
                    {
                        timesheetAdapter = new TimesheetAdapter(this, lstTimeSheetFilter);
                        timesheetRecyclerView.SetAdapter(timesheetAdapter);
                    }
                    else
                    {
                        timesheetAdapter.UpdateItem(lstTimeSheetFilter);
                    }
                }
                // Example: a search matching no timesheet gives Count 0, so the empty panel is
                // visible and both list views are gone; clearing the search brings them back.
                lnrEmptyView.Visibility = lstTimeSheetFilter.Any() ? ViewStates.Gone : ViewStates.Visible;
                lnrRecyclerView.Visibility = lstTimeSheetFilter.Any() ? ViewStates.Visible : ViewStates.Gone;
                timesheetRecyclerView.Visibility = lstTimeSheetFilter.Any() ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex) { ex.LogException(); }
        }
        public override void OnBackPressed()
        {
            try
            {
                // Finishes the activity and plays the exit transition after the default back
                // handling.
                base.OnBackPressed(); Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex) { ex.LogException(); }
        }
        /// <summary>
        /// Called by the floating menu's main button, which was registered in OnCreate. Opens the
        /// create screen with SingleTop, so an instance already at the top of the stack is reused.
        /// </summary>
        public void OnClick(View v)
        {
            try
            {
                var intent = new Android.Content.Intent(this, typeof(Activity.CreateTimesheetActivity));
                intent.AddFlags(Android.Content.ActivityFlags.SingleTop);
                this.StartActivity(intent); Utils.EnterAnim(this);
            }
            catch (Exception ex) { ex.LogException(); }
        }
        /// <summary>
        /// Posts the delayed menu-button reveal from OnResume.
        /// </summary>
        Handler mUiHandler = new Handler();
    }
}
