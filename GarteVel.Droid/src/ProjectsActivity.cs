/*
 * Shows a searchable, pull-to-refresh list of projects from a ProjectViewModel. Tapping a row
 * opens TaskActivity for that project, and the floating menu button opens CreateProjectActivity.
 * OnCreate finds the views and builds the view model. OnResume attaches the refresh, clear-search
 * and text-change handlers and starts ApiCall; OnPause detaches the same handlers, so each visible
 * period has one subscription. Loaded data goes from LoadAPIAsync into the view model, then
 * BindData filters it by the search text and pushes it into the single adapter. When the network
 * is unavailable, the tap-to-retry view is shown instead of loading.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Content.PM;
using Android.Content;
using GarteVel.ViewModels;
using Android.Widget;
using GarteVel.Models;
using GarteVel.Droid.Fragments;
using Android.Support.V4.View;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V4.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using GarteVel.Droid.Fragments.Projects;
using Android.Support.V4.App;
using Android.Runtime;
using GarteVel.Helpers;
using Android.Support.V4.Widget;
using Android.Views.InputMethods;
using GarteVel.Droid.Helper;
using Java.Lang;
using GarteVel.Services;
using Clans.Fab;
using System.Threading.Tasks;
using GarteVel.Droid.Activity;
namespace GarteVel.Droid
{
    /// <summary>
    /// The screen is locked to portrait, and the window is not resized when the soft keyboard
    /// opens.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustNothing, ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProjectsActivity : BaseActivity, AdapterView.IOnItemClickListener, View.IOnClickListener
    {
        private LinearLayout lnrEmptyView;
        private LinearLayout lnrLoader;
        private LinearLayout lnrListView;
        private LinearLayout lnrTapToRetry;
        /// <summary>
        /// Keeps the delegate last attached to the retry view so LoadApi can detach exactly that
        /// one before attaching a new one.
        /// </summary>
        private EventHandler tapToRetryHandler;
        private ListView lstProjects;
        private SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// Set while a pull-to-refresh is running, so further refresh events are ignored until it
        /// is cleared.
        /// </summary>
        private bool refreshInProgress = false;
        /// <summary>
        /// Latest filtered list. OnItemClick indexes it by list position, so it has to match what
        /// the adapter is showing.
        /// </summary>
        private List<ProjectModel> _lstProject;
        /// <summary>
        /// Stays null until the first BindData that has items, then is reused through UpdateItem.
        /// </summary>
        ProjectsAdapter projectAdapter;
        private EditText searchText;
        private ImageView imgCloseSearch;
        private RelativeLayout rltNoInternet;
        private ProgressBar progress_bar;
        public ProjectViewModel _projectViewModel;
        private FloatingActionMenu fabProject;
        /// <summary>
        /// Passed to the adapter only when it is constructed.
        /// </summary>
        int animationtype = Utils.FADE_IN;
        /// <summary>
        /// Used to delay showing the menu button after resume.
        /// </summary>
        private Handler mUiHandler = new Handler();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_wrapper);

                //Toolbar
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar_default);
                TextView txtTitleToolbar = FindViewById<TextView>(Resource.Id.txt_title);
                // The ProjectTitle extra from the launching intent becomes the toolbar title. It
                // is null when the extra is absent.
                string toolbarTitle = Intent.GetStringExtra("ProjectTitle");
                SetUpActionBar(toolbar, txtTitleToolbar, toolbarTitle);
                ImageView imgSearch = FindViewById<ImageView>(Resource.Id.search_cross_view);
                ImageView imgFilter = FindViewById<ImageView>(Resource.Id.filter_image_view);

                lstProjects = FindViewById<ListView>(Resource.Id.lst_project);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                TextView txtProjects = FindViewById<TextView>(Resource.Id.txt_project);
                TextView txtCreateProject = FindViewById<TextView>(Resource.Id.txt_create_project);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                lnrListView = FindViewById<LinearLayout>(Resource.Id.lnrListView);
                swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.pull_to_refresh);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);
                RelativeLayout rltHeader = FindViewById<RelativeLayout>(Resource.Id.rlt_header);
                searchText = FindViewById<EditText>(Resource.Id.search_view_edit);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.close_imageview);

                
                rltHeader.SetBackgroundColor(Utils.TopNavBackgroundColor);

                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.tap_to_retry_view);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.ll_tap_to_reload);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar1);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                ProgressBar progressLoader = FindViewById<ProgressBar>(Resource.Id.progress_loader);
                progressLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                ImageView filter = FindViewById<ImageView>(Resource.Id.filter_image_view);
                filter.SetColorFilter((Utils.TopNavBackgroundColor));

                fabProject = FindViewById<FloatingActionMenu>(Resource.Id.fabProject);

                // Routes row taps to OnItemClick below.
                lstProjects.OnItemClickListener = this;

                txtProjects.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtCreateProject.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                txtProjects.Text = this.Resources.GetString(Resource.String.today_no_data_title);
                txtCreateProject.Text = this.Resources.GetString(Resource.String.project_no_data_text);

                txtTitleToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                _projectViewModel = new ProjectViewModel();
                // Filtering with an empty string before any load sets up FilterItems. ApiCall
                // later checks its Count to choose between a blocking first load and a background
                // reload.
                _projectViewModel.FilterData("");

                // Whether the menu exists at all depends on the project create permission. It is
                // hidden without animation here and revealed later by OnResume.
                fabProject.Visibility = ModulePermission.Project.CanCreate ? ViewStates.Visible : ViewStates.Gone;
                fabProject.SetOnMenuButtonClickListener(this);
                fabProject.MenuButtonColorNormal = Utils.TopNavBackgroundColor.ToArgb();
                fabProject.MenuButtonColorPressed = Utils.TopNavBackgroundColor.ToArgb();
                fabProject.HideMenuButton(false);

                // The scroll hook that lets Utils.ListScroll react to list movement is attached
                // only when the menu can be visible.
                if(ModulePermission.Project.CanCreate)
                {
                    lstProjects.Scroll += (object o, AbsListView.ScrollEventArgs e) =>
                    {
                        Utils.ListScroll(lstProjects, fabProject);
                    };
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// As an async void override, base.OnResume and the handler subscriptions all run before
        /// the first await, so resuming is not held up by loading.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                int delay = 400;
                // The menu button appears 400 ms after resume. The create permission flag is
                // passed to ShowMenuButton.
                mUiHandler.PostDelayed(() =>
                {
                    fabProject.ShowMenuButton(ModulePermission.Project.CanCreate);
                }, delay);
                delay += 150;
                // Each += here is paired with a -= in OnPause. Without the pairing, every resume
                // would add one more handler and events would run several times.
                swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
                imgCloseSearch.Click += ImgCloseSearch_Click;
                searchText.TextChanged += SearchText_TextChanged;
                // Exceptions from the load are caught by this method's try block and logged, not
                // rethrown.
                await ApiCall();
                
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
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
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
        
        /// <summary>
        /// Finishes after the base call, then plays the exit transition from Utils.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                Finish();
                Utils.ExitAnim(this);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Only the floating menu button registers this listener, so every call opens the create
        /// screen.
        /// </summary>
        public void OnClick(View v)
        {
            try
            {
                var intent = new Intent(this, typeof(CreateProjectActivity));
                // SingleTop reuses an instance already at the top of the stack instead of creating
                // another.
                intent.AddFlags(ActivityFlags.SingleTop);
                StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (System.Exception ex)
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
                    // The toolbar's up arrow behaves like the back button.
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                }

                return base.OnOptionsItemSelected(item);

            }
            catch (System.Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }

        }

        /// <summary>
        /// When online, a pull runs a full LoadApi. When offline, it only rebinds the cached items
        /// with the current filter. The flag and spinner are reset after either path.
        /// </summary>
        private async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                // A pull that arrives while a refresh is in progress does nothing.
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
                        {
                            swipeRefreshLayout.Refreshing = false;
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
        /// <summary>
        /// Closing takes two steps. The first tap empties the text, which raises TextChanged and
        /// rebinds the full list. A tap on text that is already empty hides the keyboard and the
        /// close icon.
        /// </summary>
        private void ImgCloseSearch_Click(object sender, EventArgs e)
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
            catch (System.Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// Runs on every edit, including the clear done by ImgCloseSearch_Click. It refilters
        /// locally with no network call, shows the close icon again and, where creation is allowed,
        /// makes the menu visible.
        /// </summary>
        private void SearchText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (ModulePermission.Project.CanCreate)
                {
                    fabProject.Visibility = ViewStates.Visible;
                }
                imgCloseSearch.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Empty FilterItems means nothing is shown yet, so the loader appears and the first load
        /// is awaited with IsFirst true. Otherwise the cached items are bound at once and a reload
        /// runs unawaited, rebinding when it ends. For example, returning from a task screen with 5
        /// filtered projects shows those 5 immediately.
        /// </summary>
        private async System.Threading.Tasks.Task ApiCall()
        {
            try
            {
                if (_projectViewModel.FilterItems.Count == 0)
                {
                    lnrLoader.Visibility = ViewStates.Visible;
                    await LoadApi(true);
                }
                else
                {
                    BindData();
                    // Not awaited, so OnResume finishes while the reload continues. LoadApi
                    // catches its own exceptions.
                    LoadApi();
                }
            }
            catch (System.Exception ex)
            {
                // Hides the loader so a failed first load does not leave it showing.
                this.lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// IsFirst does not change which path runs here; it is only forwarded to BindData.
        /// </summary>
        async Task LoadApi(bool IsFirst = false)
        {
            try
            {
                // Offline: show the retry view and stop. Each offline pass replaces the click
                // delegate on lnrTapToRetry, so a single tap starts one reload.
                if (!Utils.IsNetworkAvailable)
                {
                    this.lnrLoader.Visibility = ViewStates.Gone;
                    this.rltNoInternet.Visibility = ViewStates.Visible;
                    this.lnrTapToRetry.Click -= tapToRetryHandler;
                    // A retry tap shows the small progress bar for 2 seconds and calls LoadApi
                    // again without awaiting. If the device is still offline, that call replaces
                    // this handler with a fresh one.
                    this.lnrTapToRetry.Click += tapToRetryHandler = delegate
                    {
                        progress_bar.Visibility = ViewStates.Visible;
                        Action action = new Action(() =>
                        {
                            progress_bar.Visibility = ViewStates.Gone;
                        });
                        Handler h = new Handler();
                        h.PostDelayed(action, 2000);
                        LoadApi();
                    };
                    return;
                }
                else
                {
                    this.rltNoInternet.Visibility = ViewStates.Gone;

                    // The loader stays visible and nothing is rebound until the view model has
                    // finished loading.
                    await _projectViewModel.LoadAPIAsync();

                    this.lnrLoader.Visibility = ViewStates.Gone;
                    BindData(IsFirst);
                }
                
            }
            catch (System.Exception ex)
            {
                // A failed load still hides the loader, leaving whatever was bound before.
                this.lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Refilters with the current search text, then shows either the list or the empty view.
        /// The adapter is created once and reused, and later binds push the new items into it.
        /// </summary>
        void BindData(bool IsFirst = false)
        {
            try
            {
                // The search box is read on every call, so the list reflects the text typed at
                // that moment.
                _projectViewModel.FilterData(searchText.Text);
                _lstProject = _projectViewModel.FilterItems;

                if (_lstProject.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    lnrListView.Visibility = ViewStates.Visible;
                    lstProjects.Visibility = ViewStates.Visible;

                    // Both branches do the same work. IsFirst only matters as a constructor
                    // argument when the adapter does not exist yet.
                    if (IsFirst)
                    {
                        if (projectAdapter == null)
                        {
                            projectAdapter = new ProjectsAdapter(this, _lstProject, animationtype, lstProjects, IsFirst);
                            lstProjects.Adapter = projectAdapter;
                        }
                        else
                        {
                            projectAdapter.UpdateItem(_lstProject);
                        }
                    }
                    else
                    {
                        if (projectAdapter == null)
                        {
                            projectAdapter = new ProjectsAdapter(this, _lstProject, animationtype, lstProjects, IsFirst);
                            lstProjects.Adapter = projectAdapter;
                        }
                        else
                        {
                            projectAdapter.UpdateItem(_lstProject);
                        }
                    }
                }
                else
                {
                    // An empty result also hides the loader, because this path can end a first
                    // load.
                    lnrEmptyView.Visibility = ViewStates.Visible;
                    lnrLoader.Visibility = ViewStates.Gone;
                    lnrListView.Visibility = ViewStates.Gone;
                    lstProjects.Visibility = ViewStates.Gone;
                }

            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// Refilters with the current search text before indexing, so position refers to the same
        /// list the adapter shows.
        /// </summary>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            try
            {
                var intent = new Intent(this, typeof(TaskActivity));
                _projectViewModel.FilterData(searchText.Text);
                _lstProject = _projectViewModel.FilterItems;
                intent.AddFlags(ActivityFlags.SingleTop);
                // TaskActivity reads these two extras into its project id and toolbar title.
                intent.PutExtra("ProjectId", _lstProject[position].Id);
                intent.PutExtra("ProjectName", _lstProject[position].Name);
                StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
