/*
 * Shows one timesheet entry read-only, loaded through TimesheetDetailViewModel from the
 * "TimeSheetId" intent extra. OnCreate binds whatever Item already holds, and OnResume calls
 * GetItem and binds again, so returning from the edit screen refreshes the fields. The project and
 * task labels open their own detail screens, and the edit menu item, present only with write
 * permission, opens CreateTimesheetActivity for this entry. When that screen reports Result.Ok,
 * this screen closes too.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity;
using GarteVel.Models;
using GarteVel.ViewModels;


namespace GarteVel.Droid.Activity
{
    [Android.App.Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TimeSheetDetailActivity : BaseActivity
    {
        TextView txtProjectName, txtTask, txtDescription, txtDate, txtQuantity;
        private TimesheetDetailViewModel _timesheetDetailViewModel;
        /// <summary>
        /// Shortcut to the view model's entry; BindData leaves the fields untouched while it is
        /// null.
        /// </summary>
        TimesheetModel Item => _timesheetDetailViewModel.Item;

        /// <summary>
        /// Sets up the toolbar, fonts and views, hides the edit image and assigns the view model's
        /// RefId before the first bind.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.LayoutTimeSheetDetail);

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var titleView = FindViewById<TextView>(Resource.Id.toolbar_title);
                var toobar = FindViewById<RelativeLayout>(Resource.Id.toobar);
                var txttitle_ProjectName = FindViewById<TextView>(Resource.Id.title_ProjectName);
                var txttitle_Task = FindViewById<TextView>(Resource.Id.title_Task);
                var txttitle_Description = FindViewById<TextView>(Resource.Id.title_Description);
                var txttitle_Date = FindViewById<TextView>(Resource.Id.title_Date);
                var txttitle_Quantity = FindViewById<TextView>(Resource.Id.title_Quantity);

                SetUpActionBar(toolbar, titleView, Resources.GetString(Resource.String.lbl_TimeSheetDetail));
                titleView.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                SetToolRelative(toobar);
                txttitle_ProjectName.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtProjectName = FindViewById<TextView>(Resource.Id.txtProjectName);

                txttitle_Task.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtTask = FindViewById<TextView>(Resource.Id.txtTask);

                txttitle_Description.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtDescription = FindViewById<TextView>(Resource.Id.txtDescription);

                txttitle_Date.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtDate = FindViewById<TextView>(Resource.Id.txtDate);

                txttitle_Quantity.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtQuantity = FindViewById<TextView>(Resource.Id.txtQuantity);

                txtProjectName.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                txtTask.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtDescription.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtDate.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtQuantity.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                ImageView imganimation = FindViewById<ImageView>(Resource.Id.imgeditsetting);
                imganimation.Visibility = ViewStates.Gone;
                imganimation.SetImageResource(Resource.Drawable.edit_profilenew);
                // Project and task share the top navigation colour and are the only fields given
                // click handlers.
                txtProjectName.SetTextColor(Utils.TopNavBackgroundColor);
                txtTask.SetTextColor(Utils.TopNavBackgroundColor);

                // A missing extra gives 0, which is still assigned as RefId.
                int SelectedId = this.Intent.GetIntExtra("TimeSheetId", 0);
                _timesheetDetailViewModel = new TimesheetDetailViewModel { RefId = SelectedId };

                BindData();
            }
            catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// Handlers attach here and detach in OnPause, keeping one subscription per resume. ApiCall
        /// runs on every resume, including the first one after OnCreate, so the entry is read again
        /// after the edit screen closes.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                txtProjectName.Click += TxtProjectName_Click;
                txtTask.Click += TxtTask_Click;
                ApiCall();
            }
            catch (Exception e) { e.LogException(); }

        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                txtProjectName.Click -= TxtProjectName_Click;
                txtTask.Click -= TxtTask_Click;
            }
            catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// Opens task details keyed by the entry's TaskId under the "Task" extra; SingleTop reuses
        /// an instance already at the top of the stack.
        /// </summary>
        private void TxtTask_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(TaskDetailsActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("Task", Item.TaskId);
                StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Opens TaskActivity for the entry's project, with the "IsTimesheet" flag and the
        /// project's id and name.
        /// </summary>
        private void TxtProjectName_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(TaskActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("IsTimesheet", true);
                intent.PutExtra("ProjectId", Item.ProjectId);
                intent.PutExtra("ProjectName", Item.ProjectName);
                StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Here the actionSave item is the Edit entry: it opens the create screen in edit mode with
        /// this entry's id under request code 1, which OnActivityResult checks.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                    case Resource.Id.actionSave:
                        Intent intent = new Intent(this, typeof(CreateTimesheetActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        intent.PutExtra("timesheetId", Item.Id);
                        intent.PutExtra("IsEditTimeSheet", true);
                        StartActivityForResult(intent, 1);
                        Utils.EnterAnim(this);
                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception e) { e.LogException(); }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                this.Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// Without write permission the menu is never inflated, so no edit item appears and the
        /// actionSave branch above cannot be reached; otherwise the label is enlarged to 1.1 times.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (GarteVel.Helpers.ModulePermission.Timesheet.CanWrite)
            {
                this.MenuInflater.Inflate(Resource.Menu.done_menu, menu);
                try
                {
                    for (int i = 0; i < menu.Size(); i++)
                    {
                        IMenuItem menuItem = menu.GetItem(i);
                        if (menuItem.ItemId == Resource.Id.actionSave)
                        {
                            SpannableString s = new SpannableString(Resources.GetString(Resource.String.lbl_edit));
                            int stringLength = s.Length();
                            s.SetSpan(new Android.Text.Style.RelativeSizeSpan(1.1f), 0, stringLength, SpanTypes.ExclusiveExclusive);
                            menuItem.SetTitle(s);
                        }
                    }
                }
                catch (Exception e) { e.LogException(); }
            }
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// In CreateTimesheetActivity, Result.Ok is set by the delete path, so this closes the
        /// detail of an entry just removed; any other result leaves the screen open, and OnResume
        /// refreshes it.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == 1 && resultCode == Android.App.Result.Ok)
                {
                    OnBackPressed();
                }
            }
            catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// Calls GetItem on the view model and then binds from Item again; if either step throws,
        /// the error is logged and the fields keep their previous values.
        /// </summary>
        void ApiCall()
        {
            try
            {
                _timesheetDetailViewModel.GetItem();
                BindData();
            }
            catch (Exception e) { e.LogException(); ;
            }
        }
        /// <summary>
        /// Copies Item into the labels. The date is parsed with the invariant culture and shown in
        /// Utils.DateFormat, and a duration such as "1:45" is shown as "1.45", as the edit screen's
        /// field shows it.
        /// </summary>
        void BindData()
        {
            try
            {
                if (Item != null)
                {
                    txtProjectName.Text = Item.ProjectName;
                    txtTask.Text = Item.TaskName;
                    txtDescription.Text = Item.Name;
                    txtDate.Text = DateTime.Parse(Item.Date, System.Globalization.CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                    txtQuantity.Text = Item.Duration.Replace(":", ".");
                }
            }
            catch (Exception e) { e.LogException(); }
        }
    }
}
