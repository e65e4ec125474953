/*
 * Runs the employee list screen. OnCreate wires views, colours and fonts, creates an
 * EmployeeViewModel and shows the floating create menu only with create permission. OnResume
 * attaches the refresh, search-close and text-changed handlers, and OnPause removes them, so each
 * resume holds one subscription; it then loads through ApiCall. The first visit shows a loader and
 * waits for data, while later visits bind cached items at once and refresh in the background.
 * LoadApi fetches through the view model when online or shows a tap-to-retry panel when offline.
 * BindData filters by the search text into a lazily created adapter or an empty view.
 */
using System;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Clans.Fab;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Com.Balysv.Materialripple;
using GarteVel;
using GarteVel.Droid;
using GarteVel.Helpers;
using GarteVel.ViewModels;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Adapter.Employee;
using Newtonsoft.Json;
using Android.Graphics.Drawables;
using Android.Views.InputMethods;


namespace GarteVel.Droid
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class EmployeeActivity : BaseActivity, View.IOnClickListener
    {
        private LinearLayout lnrEmptyView, lnrLoader, lnrListView;
        private SwipeRefreshLayout swipeRefreshLayoutEmployee;
        /// <summary>
        /// refreshInProgress drops swipe events that arrive while a refresh is awaited.
        /// IsRetryHooked keeps the retry handler attached only once for the activity's lifetime.
        /// </summary>
        bool refreshInProgress, IsRetryHooked;
        EditText searchText;
        ImageView imgCloseSearch;
        RelativeLayout rltNoInternet;
        LinearLayout lnrTapToRetry;
        ProgressBar progress_bar;
        /// <summary>
        /// Created with the activity on the UI thread, so delayed actions posted to it run on the
        /// UI thread.
        /// </summary>
        Handler mUiHandler = new Handler();
        public EmployeeViewModel _employeeViewModel;
        private RecyclerView recyclerViewEmployee;
        /// <summary>
        /// Created on the first BindData that has matches, then reused and fed new lists through
        /// UpdateItem.
        /// </summary>
        GarteVel.Droid.Adapter.Employee.EmployeeRecyclerAdapter empolyeeRecyclerAdapter;
        private Clans.Fab.FloatingActionMenu fabEmployee;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.employee_activity);
                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView txtTitle = FindViewById<TextView>(Resource.Id.Toolbar_Title);

                // The title comes from the "EmployeeTitle" extra and is null when the starter did
                // not supply it.
                string title = Intent.GetStringExtra("EmployeeTitle");
                SetUpActionBar(toolbar, txtTitle, title);
                recyclerViewEmployee = FindViewById<RecyclerView>(Resource.Id.recyclerView);

                recyclerViewEmployee.SetLayoutManager(new LinearLayoutManager(this));

                //Empty Information
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                TextView txtEmpInformation = FindViewById<TextView>(Resource.Id.txtEmpInformation);
                TextView txtEmpDetailInformation = FindViewById<TextView>(Resource.Id.txtEmpDetailInformation);

                //Loader, ListView and SwipeRefreshLayout
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                lnrListView = FindViewById<LinearLayout>(Resource.Id.lnrListView);
                swipeRefreshLayoutEmployee = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayoutEmployee);
                swipeRefreshLayoutEmployee.SetColorSchemeColors(Utils.colorSchemes);
                //search view
                RelativeLayout rltSearchView = FindViewById<RelativeLayout>(Resource.Id.rltSearchView);
                searchText = FindViewById<EditText>(Resource.Id.searchText);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.imgCloseSearch);
                rltSearchView.SetBackgroundColor(Utils.TopNavBackgroundColor);
                //No Internet
                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.noInternetMain);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                ProgressBar progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                //Empty Image
                ImageView imgEmpInformation = FindViewById<ImageView>(Resource.Id.imgEmpInformation);
                imgEmpInformation.SetColorFilter(Utils.TopNavBackgroundColor);
                fabEmployee = FindViewById<Clans.Fab.FloatingActionMenu>(Resource.Id.fabEmployee);

                //Font Family
                txtEmpInformation.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtEmpDetailInformation.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtEmpInformation.Text = Resources.GetString(Resource.String.strNoEmployee);
                txtEmpDetailInformation.Text = Resources.GetString(Resource.String.strNoEmployeeDetail);
                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                _employeeViewModel = new EmployeeViewModel();
                fabEmployee.Visibility = ModulePermission.Employee.CanCreate ? ViewStates.Visible : ViewStates.Gone;
                fabEmployee.SetOnMenuButtonClickListener(this);
                fabEmployee.MenuButtonColorNormal = Utils.TopNavBackgroundColor.ToArgb();
                fabEmployee.MenuButtonColorPressed = Utils.TopNavBackgroundColor.ToArgb();
                // The menu starts hidden without animation so OnResume can reveal it after a
                // delay.
                fabEmployee.HideMenuButton(false);
                if (ModulePermission.Employee.CanCreate)
                {
                    // The scroll listener is attached only when creating is allowed, since
                    // otherwise the menu stays Gone.
                    recyclerViewEmployee.AddOnScrollListener(new ScrollFabMenu(fabEmployee));
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                int delay = 400;

                mUiHandler.PostDelayed(() =>
                {
                    // The argument is the animation flag. Showing 400 ms after resume lets the
                    // screen transition finish first.
                    fabEmployee.ShowMenuButton(ModulePermission.Employee.CanCreate);
                }, delay);

                delay += 150;

                // Adding the handlers here and removing them in OnPause means a screen that
                // resumes repeatedly never stacks duplicate handlers.
                swipeRefreshLayoutEmployee.Refresh += SwipeRefreshLayoutEmployee_Refresh;

                imgCloseSearch.Click += ImgCloseSearch_Click;

                searchText.TextChanged += SearchText_TextChanged;

                // OnResume is async void, so the surrounding try is the only place exceptions from
                // the load are caught.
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
                swipeRefreshLayoutEmployee.Refresh -= SwipeRefreshLayoutEmployee_Refresh;

                imgCloseSearch.Click -= ImgCloseSearch_Click;

                searchText.TextChanged -= SearchText_TextChanged;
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
                // The exit animation is applied right after finishing so the closing transition
                // uses it.
                this.Finish();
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
                    // The toolbar's home arrow goes through OnBackPressed so it finishes and
                    // animates the same way as the back key.
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// The flag makes overlapping pulls a no-op until the current one ends. When offline, the
        /// handler only re-filters the items already loaded, so the spinner stops without any
        /// fetch.
        /// </summary>
        async void SwipeRefreshLayoutEmployee_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayoutEmployee.Refreshing = true;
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
                        if (swipeRefreshLayoutEmployee != null)
                        {
                            swipeRefreshLayoutEmployee.Refreshing = false;
                        }
                        return;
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
        /// Items.Count is zero only until the first successful load. For example, on returning from
        /// the create screen with 20 cached employees, BindData shows them at once. LoadApi then
        /// runs without being awaited, so OnResume returns, and it rebinds when the fetch
        /// completes.
        /// </summary>
        private async Task ApiCall()
        {
            try
            {
                if (_employeeViewModel.Items.Count == 0)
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
                // Offline: shows the retry panel and returns without loading. The retry handler
                // is added on the first offline call only, so one tap starts one load.
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    if (IsRetryHooked) return;
                    IsRetryHooked = true;
                    // Each tap shows the small progress bar for a fixed 2000 ms, whatever happens,
                    // and calls LoadApi again. If the device is still offline, the IsRetryHooked
                    // check stops a second handler from being added.
                    lnrTapToRetry.Click += (sender1, e1) =>
                           {
                               progress_bar.Visibility = ViewStates.Visible;
                               Action hideProgressAction = new System.Action(() =>
                               {
                                   progress_bar.Visibility = ViewStates.Gone;
                               });
                               // A separate handler is created per tap; it is also bound to the UI
                               // thread because click events arrive there.
                               Handler mUIHandler = new Handler();
                               mUIHandler.PostDelayed(hideProgressAction, 2000);
                               LoadApi();
                           };
                    return;
                }
                // The no-internet panel is hidden before fetching so a successful retry clears it.
                rltNoInternet.Visibility = ViewStates.Gone;
                await _employeeViewModel.LoadAPIAsync();
                // The loader is hidden only after the fetch. BindData then applies the current
                // search text to the fresh items.
                lnrLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                // On failure the loader is still hidden so the screen is not left spinning. Any
                // previously bound list stays on screen.
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }


        /// <summary>
        /// The close icon acts in two steps. A tap with text clears it, which fires TextChanged and
        /// rebinds the full list. A tap on an empty field hides the keyboard and the icon.
        /// </summary>
        void ImgCloseSearch_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(searchText.Text))
                {
                    Utils.HideKeyboard(searchText);
                    imgCloseSearch.Visibility = ViewStates.Gone;
                }
                else
                {
                    searchText.Text = string.Empty;
                }
            }
            catch (Exception ex)
            { ex.LogException(); }


        }

        /// <summary>
        /// Every text change refilters the whole list. It also re-shows the menu, which the scroll
        /// listener may have hidden.
        /// </summary>
        void SearchText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (ModulePermission.Employee.CanCreate)
                {
                    fabEmployee.ShowMenuButton(true);
                }
                imgCloseSearch.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }
        /// <summary>
        /// FilterData is given the raw search text, which may be empty. With no matches the empty
        /// view replaces the list, and the adapter keeps its previous items until the next match.
        /// </summary>
        void BindData()
        {
            try
            {
                _employeeViewModel.FilterData(searchText.Text);
                if (_employeeViewModel.FilterItems.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    lnrListView.Visibility = ViewStates.Visible;
                    if (empolyeeRecyclerAdapter == null)
                    {
                        empolyeeRecyclerAdapter = new Adapter.Employee.EmployeeRecyclerAdapter(this, _employeeViewModel.FilterItems);
                        recyclerViewEmployee.SetAdapter(empolyeeRecyclerAdapter);
                    }
                    else
                    {
                        empolyeeRecyclerAdapter.UpdateItem(_employeeViewModel.FilterItems);
                    }
                }
                else
                {
                    lnrEmptyView.Visibility = ViewStates.Visible;
                    lnrListView.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Invoked only by the floating menu button through SetOnMenuButtonClickListener, so no
        /// view id check is needed.
        /// </summary>
        public void OnClick(View v)
        {
            try
            {
                var intent = new Intent(this, typeof(CreateEmployeeActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
