/*
 * Shows the tasks of one project, taking ProjectId and ProjectName from the launching intent. It
 * picks one of three layouts: a SubTaskFragment alone, a TaskFragment alone, or a two-tab pager
 * fed by TaskTabAdapter. The toolbar switches between the title and a search box, and the filter
 * icon opens a popup menu. The public menu, edtSearchView and fabTask fields expose these
 * controls. Click and page-scroll handlers are attached in OnResume and removed in OnPause.
 * IsDeleteLoaded is public and cleared only here: when it is set, the next page scroll raises
 * DeletedCompleted once and resets it.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using GarteVel.Droid.Helper;
using GarteVel.Droid.Fragments;
using Android.Graphics.Drawables;
using Android.Content;
using GarteVel.Helpers;
using GarteVel.Droid.Fragments.Projects;
using Android.Graphics;
using GarteVel.Droid.Activity;
using Android.Support.V4.View;
using Clans;
using GarteVel.Droid.Adapter;

namespace GarteVel.Droid
{
    /// <summary>
    /// The screen is locked to portrait, and the window is not resized when the keyboard opens.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustNothing, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TaskActivity : BaseActivity, View.IOnClickListener
    {
        /// <summary>
        /// Becomes 0 when the intent carries no ProjectId. It is passed to every fragment and to
        /// CreateTaskActivity.
        /// </summary>
        private int _projectId;
        private LinearLayout lnrSearch;
        private ImageView imgFilter;
        private ImageView imgSearch;
        private TextView txtTitleToolbar;
        /// <summary>
        /// Built in OnCreate from popup_status and anchored to the filter icon; ImgFilter_Click
        /// only shows it.
        /// </summary>
        public Android.Widget.PopupMenu menu;
        public EditText edtSearchView;
        public Clans.Fab.FloatingActionMenu fabTask;
        
        CustomViewPager customViewPager;
        /// <summary>
        /// When true, the next PageScrolled raises DeletedCompleted and clears this flag.
        /// </summary>
        public bool IsDeleteLoaded = false;

        public event Action DeletedCompleted;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // Create your application here
                SetContentView(Resource.Layout.activity_boards);

                //Toolbar
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar_default);
                txtTitleToolbar = FindViewById<TextView>(Resource.Id.txt_title);
                SetUpActionBar(toolbar, txtTitleToolbar, Resources.GetString(Resource.String.lbl_task));
                txtTitleToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                imgSearch = FindViewById<ImageView>(Resource.Id.search_cross_view);
                imgFilter = FindViewById<ImageView>(Resource.Id.filter_image_view);
                lnrSearch = FindViewById<LinearLayout>(Resource.Id.lnr_search);
                edtSearchView = FindViewById<EditText>(Resource.Id.search_view_edit);
                imgSearch.Visibility = ViewStates.Visible;
                imgFilter.Visibility = ViewStates.Visible;

                TabLayout tabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
                customViewPager = FindViewById<CustomViewPager>(Resource.Id.view_pager);
                fabTask = FindViewById<Clans.Fab.FloatingActionMenu>(Resource.Id.fabTask);

                var flHost = FindViewById<FrameLayout>(Resource.Id.fragment_container);
                // IsSub takes precedence over IsTimesheet. When neither is set,
                // Configuration.IsTaskTab decides between tabs and a single fragment.
                var IsSubTask = Intent.GetBooleanExtra("IsSub", false);
                var IsTimesheet = Intent.GetBooleanExtra("IsTimesheet", false);

                _projectId = Intent.GetIntExtra("ProjectId", 0);
                txtTitleToolbar.Text = Intent.GetStringExtra("ProjectName");

                // The themed wrapper gives the popup the popupMenuStyle look, and right gravity
                // aligns it with the filter icon.
                var wrapper = new ContextThemeWrapper(this, Resource.Style.popupMenuStyle);
                menu = new Android.Widget.PopupMenu(wrapper, imgFilter, GravityFlags.Right);
                menu.Inflate(Resource.Menu.popup_status);

                // Sets the default from the create permission. The sub-task branch below hides the
                // menu regardless.
                fabTask.Visibility = ModulePermission.ProjectTask.CanCreate ? ViewStates.Visible : ViewStates.Gone;



                // The sub-task and timesheet branches hide the tabs and pager and put a single
                // fragment into fragment_container.
                if (IsSubTask)
                {
                    tabLayout.Visibility = ViewStates.Gone;
                    customViewPager.Visibility = ViewStates.Gone;
                    flHost.Visibility = ViewStates.Visible;
                    this.SupportFragmentManager.BeginTransaction()
                        .Replace(Resource.Id.fragment_container, new SubTaskFragment(_projectId, this, false), Resources.GetString(Resource.String.lbl_task))
                        .Commit();
                    this.SupportInvalidateOptionsMenu();

                    fabTask.Visibility = ViewStates.Gone;

                }
                else if (IsTimesheet)
                {
                    tabLayout.Visibility = ViewStates.Gone;
                    customViewPager.Visibility = ViewStates.Gone;
                    flHost.Visibility = ViewStates.Visible;
                    this.SupportFragmentManager.BeginTransaction()
                        .Replace(Resource.Id.fragment_container, new TaskFragment(_projectId, this, false), Resources.GetString(Resource.String.lbl_task))
                        .Commit();
                    this.SupportInvalidateOptionsMenu();
                }
                else if (GarteVel.Helpers.Configuration.IsTaskTab)
                {
                    tabLayout.Visibility = ViewStates.Visible;
                    customViewPager.Visibility = ViewStates.Visible;
                    flHost.Visibility = ViewStates.Gone;

                    // The pager gets its pages from TaskTabAdapter. The code needs at least two
                    // pages, because GetTabAt(1) returns null otherwise.
                    TaskTabAdapter adapter = new TaskTabAdapter(SupportFragmentManager, _projectId, this);
                    customViewPager.Adapter = adapter;

                    tabLayout.SetupWithViewPager(customViewPager);

                    tabLayout.SetBackgroundColor(new Android.Graphics.Color(17170443));
                   
                    // Tab titles are set after SetupWithViewPager, which fills the tabs from the
                    // adapter, so these labels take their place.
                    tabLayout.GetTabAt(0).SetText(Resources.GetString(Resource.String.lbl_summary));
                    tabLayout.GetTabAt(1).SetText(Resources.GetString(Resource.String.lbl_tasks));

                    customViewPager.CurrentItem = 0;
                    // Unselected tabs use the app_background color and the selected tab uses the
                    // top-bar color.
                    tabLayout.SetTabTextColors(ContextCompat.GetColor(this, Resource.Color.app_background), Utils.TopNavBackgroundColor);
                    tabLayout.SetSelectedTabIndicatorColor(Utils.TopNavBackgroundColor.ToArgb());
                }
                else
                {
                    tabLayout.Visibility = ViewStates.Gone;
                    customViewPager.Visibility = ViewStates.Gone;
                    flHost.Visibility = ViewStates.Visible;
                    this.SupportFragmentManager.BeginTransaction()
                        .Replace(Resource.Id.fragment_container, new TaskFragment(_projectId, this, false), Resources.GetString(Resource.String.lbl_task))
                        .Commit();
                    this.SupportInvalidateOptionsMenu();
                }

                // Set after the branches, so the listener is attached in every layout, including
                // the one where the menu is hidden.
                fabTask.SetOnMenuButtonClickListener(this);
                fabTask.MenuButtonColorNormal = Utils.TopNavBackgroundColor.ToArgb();
                fabTask.MenuButtonColorPressed = Utils.TopNavBackgroundColor.ToArgb();
               
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }

        }

        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // Each += here is paired with a -= in OnPause so resuming again does not stack
                // handlers.
                imgSearch.Click += ImgSearch_Click;
                imgFilter.Click += ImgFilter_Click;
                customViewPager.PageScrolled += CustomViewPager_PageScrolled;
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
                imgSearch.Click -= ImgSearch_Click;
                imgFilter.Click -= ImgFilter_Click;
                customViewPager.PageScrolled -= CustomViewPager_PageScrolled;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// The search icon toggles search mode. While searching, the title and filter icon are
        /// hidden and the icon becomes a close button.
        /// </summary>
        private void ImgSearch_Click(object sender, EventArgs e)
        {
            try
            {
                if (lnrSearch.Visibility == ViewStates.Visible)
                {
                    lnrSearch.Visibility = ViewStates.Gone;
                    txtTitleToolbar.Visibility = ViewStates.Visible;
                    // Clearing the text on close leaves no filter applied after search is
                    // dismissed.
                    edtSearchView.Text = string.Empty;
                    imgSearch.SetImageResource(Resource.Drawable.new_outline_search);
                    imgFilter.Visibility = ViewStates.Visible;
                    Utils.HideKeyboard(imgSearch);
                }
                else
                {
                    lnrSearch.Visibility = ViewStates.Visible;
                    txtTitleToolbar.Visibility = ViewStates.Gone;
                    imgSearch.SetImageResource(Resource.Drawable.close);
                    imgFilter.Visibility = ViewStates.Gone;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException(); 
            }
        }

        private void ImgFilter_Click(object sender, EventArgs e)
        {
            try
            {
                // Shows the popup built in OnCreate; its item handling is attached elsewhere.
                menu.Show();
            }
            catch (System.Exception ex)
            {
                 ex.LogException();
            }

        }


        public override void OnBackPressed()
        {
            try
            {
                // Finishes after the base call, then plays the exit transition from Utils.
                base.OnBackPressed();
                Finish();
                Utils.ExitAnim(this);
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
        /// PageScrolled fires repeatedly while a page moves. Resetting the flag after Invoke means
        /// subscribers are notified only once per set.
        /// </summary>
        void CustomViewPager_PageScrolled(object sender, ViewPager.PageScrolledEventArgs e)
        {
            try
            {
                if (IsDeleteLoaded)
                {
                    DeletedCompleted?.Invoke();
                    IsDeleteLoaded = false;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
            
        }
        /// <summary>
        /// Only the floating menu button registers this listener, so every call opens
        /// CreateTaskActivity for the current project.
        /// </summary>
        public void OnClick(View v)
        {
            try
            {
                var intent = new Intent(this, typeof(CreateTaskActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("ProjectId", this._projectId);
                // The toolbar text holds the ProjectName extra set in OnCreate, so the name is
                // passed on unchanged.
                intent.PutExtra("ProjectName", this.txtTitleToolbar.Text);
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
