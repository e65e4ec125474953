/*
 * Runs the leave screen. Users whose leave role is Manager or Officer get a two-tab pager;
 * everyone else gets one embedded LeaveFragment. The screen also sets up toolbar search and filter
 * and a floating menu that opens CreateLeaveActivity. OnCreate finds the views and stores them in
 * fields, OnResume attaches the click and page handlers, and OnPause detaches them, so handlers
 * live only while the activity is in the foreground. Filter clicks and activity results go to
 * leaveF or leaveAllF, chosen by the pager's current item. Each handler catches and logs its
 * exceptions instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Leave;
using GarteVel.Droid.Fragments.Leave;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using Android.Content.PM;
using Android.Graphics;

namespace GarteVel.Droid.Activity.Leave
{
    /// <summary>
    /// Locks the screen to portrait, and AdjustPan pans the window instead of resizing it when the
    /// keyboard opens over the search field.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class LeaveActivity : BaseActivity, View.IOnClickListener
    {
        private LinearLayout lnrSearch;
        public ImageView imgSearch;
        public ImageView imgFilter;
        private TextView txtTitleToolbar;
        public EditText edtSearchView;
        public Clans.Fab.FloatingActionMenu fabLeave;
        private ViewPager _pager;
        /// <summary>
        /// Read when the pager's current item is 0, by both OnActivityResult and ImgFilter_Click.
        /// </summary>
        public Android.Support.V4.App.Fragment leaveF;
        /// <summary>
        /// Read when the pager's current item is 1; it is only assigned outside OnCreate.
        /// </summary>
        public Android.Support.V4.App.Fragment leaveAllF;
        /// <summary>
        /// Replaced with a new empty list on every OnCreate.
        /// </summary>
        public List<LeaveFilterType> leaveFilters;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.Leave);
                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbarId);
                txtTitleToolbar = FindViewById<TextView>(Resource.Id.txtTitle);
                // The toolbar title comes from the "LeaveTitle" extra of the launching intent.
                var leaveTitle = Intent.GetStringExtra("LeaveTitle");
                this.SetUpActionBar(toolbar, txtTitleToolbar, leaveTitle);
                txtTitleToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                imgSearch = FindViewById<ImageView>(Resource.Id.imgSearchView);
                imgFilter = FindViewById<ImageView>(Resource.Id.imgFilter);
                lnrSearch = FindViewById<LinearLayout>(Resource.Id.LL_SearchView);
                edtSearchView = FindViewById<EditText>(Resource.Id.edtSearchView);

                // Starting toolbar state shows filter and hides search; _pager_PageSelected shows
                // search only for pages after the first.
                imgFilter.SetImageResource(Resource.Drawable.ic_filter);
                imgFilter.Visibility = ViewStates.Visible;
                imgSearch.Visibility = ViewStates.Gone;

                leaveFilters = new List<LeaveFilterType>();

                var tabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
                _pager = FindViewById<ViewPager>(Resource.Id.vpRequestLeave);
                fabLeave = FindViewById<Clans.Fab.FloatingActionMenu>(Resource.Id.fabLeave);

                var fragmentLeave = FindViewById<FrameLayout>(Resource.Id.frmLeavePager);

                // The floating menu is shown only when the user has create permission.
                fabLeave.Visibility = ModulePermission.Leave.CanCreate ? ViewStates.Visible : ViewStates.Gone;
                // Role is null-checked before Leaves is read. Leaves is a string compared with the
                // enum names, so only Manager or Officer gets the tabbed layout.
                if (ModulePermission.Leave.Role != null && (ModulePermission.Leave.Role.Leaves == RoleLeaves.Manager.ToString() || ModulePermission.Leave.Role.Leaves == RoleLeaves.Officer.ToString()))
                {
                    tabLayout.Visibility = ViewStates.Visible;
                    _pager.Visibility = ViewStates.Visible;
                    fragmentLeave.Visibility = ViewStates.Gone;
                    LeaveTabAdapter adapter = new LeaveTabAdapter(SupportFragmentManager, this);
                    _pager.Adapter = adapter;
                    tabLayout.SetupWithViewPager(_pager);
                    tabLayout.SetBackgroundColor(new Color(Android.Resource.Color.White));
                    // Tab 0 is the user's own requests and tab 1 is the team's; GetTabAt needs the
                    // adapter to supply at least two pages.
                    tabLayout.GetTabAt(0).SetText(LocalizationResources.MyRequests);
                    tabLayout.GetTabAt(1).SetText(LocalizationResources.TeamRequests);

                    _pager.CurrentItem = 0;

                    // Unselected tabs use colorActionBar for text, and the selected tab's text and
                    // indicator use the top nav colour.
                    tabLayout.SetTabTextColors(ContextCompat.GetColor(this, Resource.Color.colorActionBar),
                                                           (int)Utils.TopNavBackgroundColor);
                    tabLayout.SetSelectedTabIndicatorColor(Utils.TopNavBackgroundColor.ToArgb());
                }
                else // Employee
                {
                    // This branch sets no pager adapter and relies on the hidden pager's current
                    // item reading 0, so later routing reaches leaveF.
                    tabLayout.Visibility = ViewStates.Gone;
                    _pager.Visibility = ViewStates.Gone;
                    fragmentLeave.Visibility = ViewStates.Visible;
                    leaveF = new LeaveFragment(this, true, 0);
                    // The fragment is tagged with the localized my_requests string, which can be
                    // used to look it up in the fragment manager.
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frmLeavePager,
                        leaveF, Resources.GetString(Resource.String.my_requests)).Commit();
                    // Asks the framework to rebuild the options menu after the fragment swap.
                    SupportInvalidateOptionsMenu();
                }

                //initialize background of FAB
                fabLeave.SetOnMenuButtonClickListener(this);
                // Normal and pressed colours are the same, so the button keeps one colour when
                // tapped.
                fabLeave.MenuButtonColorNormal = Utils.TopNavBackgroundColor.ToArgb();
                fabLeave.MenuButtonColorPressed = Utils.TopNavBackgroundColor.ToArgb();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                int delay = 400;
                // The menu button appears 400 ms after each resume, posted through mUiHandler on
                // the UI thread.
                mUiHandler.PostDelayed(() =>
                {
                    fabLeave.ShowMenuButton(ModulePermission.Leave.CanCreate);
                }, delay);
                delay += 150;
                // Subscribing here and unsubscribing in OnPause keeps each handler attached once,
                // however many times the activity pauses and resumes.
                imgSearch.Click += ImgSearch_Click;
                imgFilter.Click += ImgFilter_Click;
                _pager.PageSelected += _pager_PageSelected;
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
                imgSearch.Click -= ImgSearch_Click;
                imgFilter.Click -= ImgFilter_Click;
                _pager.PageSelected -= _pager_PageSelected;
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
                // Finish comes before Utils.ExitAnim so the exit transition plays as the activity
                // closes.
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
                    // The toolbar's home/up button acts like the hardware back button.
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;

                }
                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
                // Lets the base class handle the item after an error has been logged.
                return base.OnOptionsItemSelected(item);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // Forwards the result to the fragment of the visible tab, and only if the field
                // holds the expected fragment type.
                if (_pager.CurrentItem == 0)
                {
                    if (leaveF != null && (leaveF as LeaveFragment) != null)
                    {
                        leaveF.OnActivityResult(requestCode, (int)resultCode, data);
                    }
                }
                else if (_pager.CurrentItem == 1)
                {
                    if (leaveAllF != null && (leaveAllF as LeaveAllFragment) != null)
                    {
                        leaveAllF.OnActivityResult(requestCode, (int)resultCode, data);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// To load filterbottomsheet
        /// </summary>
        void ImgFilter_Click(object sender, EventArgs e)
        {
            try
            {
                // Calls UpdateFilter on the fragment of the visible tab; if that field is null or
                // another type, the exception is caught and logged.
                if (_pager.CurrentItem == 0)
                {
                    (leaveF as LeaveFragment).UpdateFilter();
                }
                else if (_pager.CurrentItem == 1)
                {
                    (leaveAllF as LeaveAllFragment).UpdateFilter();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void ImgSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Open search bar collapses: text cleared, search icon restored, filter shown,
                // keyboard hidden. Otherwise it expands, hiding the title and filter and showing a
                // down icon.
                if (lnrSearch.Visibility == ViewStates.Visible)
                {
                    lnrSearch.Visibility = ViewStates.Gone;
                    txtTitleToolbar.Visibility = ViewStates.Visible;
                    edtSearchView.Text = string.Empty;
                    imgSearch.SetImageResource(Resource.Drawable.ic_search);
                    imgFilter.Visibility = ViewStates.Visible;
                    Utils.HideKeyboard(imgSearch);
                }
                else
                {
                    lnrSearch.Visibility = ViewStates.Visible;
                    txtTitleToolbar.Visibility = ViewStates.Gone;
                    imgSearch.SetImageResource(Resource.Drawable.ic_down_white);
                    imgFilter.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        void _pager_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            try
            {
                // Any page past the first (the team tab) offers search.
                if (e.Position > 0)
                {
                    imgSearch.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Going back to the first page resets the toolbar to the collapsed-search
                    // state, with the same steps as ImgSearch_Click except hiding the keyboard.
                    imgSearch.Visibility = ViewStates.Gone;
                    lnrSearch.Visibility = ViewStates.Gone;
                    txtTitleToolbar.Visibility = ViewStates.Visible;
                    edtSearchView.Text = string.Empty;
                    imgSearch.SetImageResource(Resource.Drawable.ic_search);
                    imgFilter.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// To apply click event on Floating action button to open the create leave screen
        /// </summary>
        /// <param name="v"></param>
        public void OnClick(View v)
        {
            try
            {
                Intent intent = new Intent(this, typeof(CreateLeaveActivity));
                // ReorderToFront brings an existing CreateLeaveActivity in the task to the front
                // instead of stacking another one.
                intent.AddFlags(ActivityFlags.ReorderToFront);
                StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// A Handler built with no arguments binds to the looper of the thread that creates the
        /// activity, normally the main thread, so posted actions can touch views.
        /// </summary>
        private Handler mUiHandler = new Handler();
    }
}
