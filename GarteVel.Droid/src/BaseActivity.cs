/*
 * Gives activities a shared base that colours the status bar, toolbar and recent-apps entry, and
 * that shows or hides a no-internet banner. On each resume the activity subscribes to the app-wide
 * network-change event and at once applies the current connectivity. On pause it unsubscribes. A
 * bottom-sheet callback keeps a floating action button in step with the sheet and writes the sheet
 * state into the activity's IsFabExpanded flag, which the activity and its subclasses share.
 */
using System;
using Android.App;
using Android.Views;
using Android.Support.V7.App;
using Plugin.Connectivity;
using Android.Graphics;
using GarteVel.Helpers;
using Android.Support.V7.Widget;
using Android.Widget;
using Android.Support.Design.Widget;
using GarteVel.Models;
using GarteVel.ViewModels;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace GarteVel.Droid
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class BaseActivity : AppCompatActivity
    {
        /// <summary>
        /// BottomSheetStateChange sets this when the sheet reaches expanded or collapsed; other
        /// sheet states leave it unchanged.
        /// </summary>
        public bool IsFabExpanded { get; set; } = false;

        /// <summary>
        /// Source file named in the exceptions an activity logs: its own class file.
        /// </summary>
        protected string CurrentFilePath => GetType().Name + ".cs";

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                StatusbarColor(Utils.StatusbarBackgroundColor);

                // This subscription pairs with the removal in OnPause, so each resumed activity
                // holds exactly one handler. The direct call right after it updates the banner for
                // any connectivity change that happened while the activity was paused.
                AppStart.NetworkChangesReceiver.NetworkChanged += NetworkChangesReceiver_NetworkChanged;
                NetworkChangesReceiver_NetworkChanged(CrossConnectivity.Current.IsConnected);

                // The bitmap and task description are disposed once SetTaskDescription has applied
                // the app name, launcher icon and toolbar colour to the recent-apps entry.
                using (var headerIcon = BitmapFactory.DecodeResource(this.Resources, Resource.Mipmap.ic_launcher))
                using (var taskDesc = new ActivityManager.TaskDescription(this.Resources.GetString(Resource.String.app_name), headerIcon, Utils.TopNavBackgroundColor))
                    this.SetTaskDescription(taskDesc);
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
                // Without this removal, the shared receiver would keep calling into a paused
                // activity, and each later resume would add another handler.
                AppStart.NetworkChangesReceiver.NetworkChanged -= NetworkChangesReceiver_NetworkChanged;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void NetworkChangesReceiver_NetworkChanged(bool IsConnected)
        {
            try
            {
                // Only layouts that contain the NetWorkLyt banner are touched; other activities
                // skip it. The fonts and icon text are applied again on every call.
                if (FindViewById<LinearLayout>(Resource.Id.NetWorkLyt) != null)
                {
                    FindViewById<TextView>(Resource.Id.txtImageTitleNoInternet).SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                    FindViewById<TextView>(Resource.Id.txtImageNoInternet).SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    FindViewById<TextView>(Resource.Id.txtImageNoInternet).Text = Helpers.Strings.GetString("wifi");
                    // When connected, the banner is set to Gone so it takes no layout space; when
                    // offline, it is made visible.
                    if (IsConnected)
                    {
                        (FindViewById<LinearLayout>(Resource.Id.NetWorkLyt)).Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        (FindViewById<LinearLayout>(Resource.Id.NetWorkLyt)).Visibility = ViewStates.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void StatusbarColor(Android.Graphics.Color StatusColor)
        {
            try
            {
                // Colouring the status bar needs API 21 or newer, and older devices keep their
                // default. Translucent status must be cleared and drawing of system bar
                // backgrounds enabled, or SetStatusBarColor has no visible effect.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    this.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                    this.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    this.Window.SetStatusBarColor(StatusColor);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void StatusbarColorWhite()
        {
            try
            {
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    this.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                    this.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    this.Window.SetStatusBarColor(Android.Graphics.Color.White);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void SetUpActionBar(Toolbar toolbar, TextView txtTitleToolbar, string Title = "")
        {
            try
            {
                toolbar.SetBackgroundColor(Utils.TopNavBackgroundColor);
                toolbar.SetTitleTextColor((int)Utils.TopNavBarForegroundColor);
                // SupportActionBar is only available after SetSupportActionBar, so the lines below
                // depend on this order. The built-in title is blanked because the title is shown
                // in txtTitleToolbar instead, when that view is given.
                this.SetSupportActionBar(toolbar);
                this.SupportActionBar.Title = string.Empty;
                this.SupportActionBar.SetHomeButtonEnabled(true);
                this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                this.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.arrow_back);
                if (txtTitleToolbar != null)
                {
                    txtTitleToolbar.Text = Title;
                    txtTitleToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                }
                Utils.EditToolbar(toolbar, this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The cast requires rltMenu to sit directly inside a Toolbar. Layout params from any other
        /// parent make it throw; the exception is logged and the width stays unchanged. The new
        /// width comes from Utils.DpToPixels(0).
        /// </summary>
        public void SetToolRelative(RelativeLayout rltMenu)
        {
            try
            {
                var l = (Toolbar.LayoutParams)rltMenu.LayoutParameters;
                l.Width = Utils.DpToPixels(0);
                rltMenu.LayoutParameters = l;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

    }

    /// <summary>
    /// Bottom-sheet listener that rotates the FAB as the sheet slides and records the expanded or
    /// collapsed state on the owning activity, which must be a BaseActivity for the casts below to
    /// work.
    /// </summary>
    public class BottomSheetStateChange : Android.Support.Design.Widget.BottomSheetBehavior.BottomSheetCallback
    {
        private FloatingActionButton _fab;
        private Android.App.Activity _activity;
        private View _overlayView;

        public BottomSheetStateChange(Android.App.Activity activity, FloatingActionButton fab, View overlayView)
        {
            _fab = fab;
            _activity = activity;
            _overlayView = overlayView;
        }

        /// <summary>
        /// The rotation follows slide progress: an offset of 0 gives 0°, 0.5 gives 22.5° and 1
        /// (expanded) gives 45°. LeadDetailsActivity is excluded, so its FAB keeps its angle.
        /// </summary>
        public override void OnSlide(View bottomSheet, float slideOffset)
        {
            try
            {
                if (!(_activity is GarteVel.Droid.Activity.LeadDetailsActivity))
                {
                    _fab.Animate().Rotation(slideOffset * 45).Start();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnStateChanged(View bottomSheet, int newState)
        {
            try
            {
                // Only the expanded and collapsed states are handled; dragging, settling and
                // hidden leave the flag and the overlay as they are. On collapse the overlay is
                // hidden, and LeadDetailsActivity's FAB gets its more_vert icon back.
                switch (newState)
                {
                    // FAB is expanded
                    case BottomSheetBehavior.StateExpanded:
                        (_activity as BaseActivity).IsFabExpanded = true;
                        break;

                    // FAB is collapsed
                    case BottomSheetBehavior.StateCollapsed:
                        (_activity as BaseActivity).IsFabExpanded = false;
                        if (_activity is GarteVel.Droid.Activity.LeadDetailsActivity)
                        {
                            (_activity as GarteVel.Droid.Activity.LeadDetailsActivity).fabLeadMore.SetImageResource(Resource.Drawable.more_vert);
                        }
                        _overlayView.Visibility = ViewStates.Gone;
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
