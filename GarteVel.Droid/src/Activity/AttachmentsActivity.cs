/*
 * Shows a task's attachments in a three-column grid and closes the screen once none remain.
 * OnCreate wires the views and reads the task id from the intent. LoadData then either shows a
 * no-internet panel with a retry tap, or awaits the attachment load on _taskDetailViewModel, hands
 * the resulting list to taskAttachmentViewModel and calls BindData. BindData creates the adapter
 * on first use and refreshes it afterwards. DeleteAttachmentValue rebinds after a successful
 * delete, or leaves the screen when the list becomes empty.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Activity
{
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class AttachmentsActivity : BaseActivity
    {

        #region Declaration

        RecyclerView recyclerViewGallery;
        /// <summary>
        /// Owns the list the grid shows; LoadData fills it from _taskDetailViewModel and
        /// DeleteAttachmentValue deletes through it.
        /// </summary>
        public TaskAttachmentsViewModel taskAttachmentViewModel;
        /// <summary>
        /// Null until the first BindData that has items; later binds reuse it through UpdateIetm
        /// instead of creating a new adapter.
        /// </summary>
        AttachmentsTaskAdapter attachmentTaskAdapter;
        LinearLayout lnrLoader;
        /// <summary>
        /// Loads the attachments for the task id that OnCreate places in RefId.
        /// </summary>
        private TaskDetailViewModel _taskDetailViewModel;
        private RelativeLayout rltNoInternet;
        private LinearLayout lnrTapToRetry;
        /// <summary>
        /// Spinner shown for two seconds after each retry tap; it is separate from the progressBar
        /// tinted in OnCreate.
        /// </summary>
        private ProgressBar progress_bar;

        #endregion

        #region Overrides

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.AttachmentsActivity);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView toolbar_title = FindViewById<TextView>(Resource.Id.toolbar_title);
                SetUpActionBar(toolbar, toolbar_title, Resources.GetString(Resource.String.Strattachment));
                toolbar_title.SetTypeface(FontFactory.GetRobotoBold(this), Android.Graphics.TypefaceStyle.Normal);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                recyclerViewGallery = FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.recyclerViewGallery);
                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                // Both spinners are tinted with the top bar colour by multiplying it into their
                // indeterminate drawables.
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                ProgressBar progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                // Three columns, scrolling vertically.
                var _layoutManager = new Android.Support.V7.Widget.GridLayoutManager(this, 3);
                _layoutManager.Orientation = Android.Support.V7.Widget.LinearLayoutManager.Vertical;
                recyclerViewGallery.SetLayoutManager(_layoutManager);
                recyclerViewGallery.SetItemAnimator(new Android.Support.V7.Widget.DefaultItemAnimator());
                _taskDetailViewModel = new TaskDetailViewModel();
                taskAttachmentViewModel = new TaskAttachmentsViewModel();
                // A missing "TaskId" extra gives 0. RefId is set before LoadData, which awaits
                // LoadAttachments on this same view model.
                _taskDetailViewModel.RefId = Intent.GetIntExtra("TaskId", 0);

                LoadData();
            }
            catch (Exception ex)
            {
                // Hides the loader so a failed setup does not leave the spinner showing, then
                // logs.
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        /// <summary>
        /// async void, so callers cannot await it; every failure is caught and logged here and the
        /// loader hidden, rather than escaping to the caller.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // Removing before adding keeps exactly one subscription however many times
                    // LoadData runs offline, so one tap triggers one retry.
                    lnrTapToRetry.Click -= LnrTapToRetry_Click;
                    lnrTapToRetry.Click += LnrTapToRetry_Click;
                }
                else
                {
                    // The no-internet panel is hidden and the loader shown before the await, so a
                    // retry that reaches this branch replaces the offline view with the spinner.
                    rltNoInternet.Visibility = ViewStates.Gone;
                    lnrLoader.Visibility = ViewStates.Visible;
                    await _taskDetailViewModel.LoadAttachments();

                    // From here on, taskAttachmentViewModel's list is the one that BindData and
                    // deletions use.
                    this.taskAttachmentViewModel.TaskAttachmentItems = _taskDetailViewModel.TaskAttachmentItems;

                    // With no attachments there is nothing to show, so the activity closes instead
                    // of binding an empty grid.
                    if (taskAttachmentViewModel.TaskAttachmentItems.Count == 0)
                    {
                        OnBackPressed();
                        return;
                    }

                    BindData();
                }
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows progress_bar for a fixed 2000 ms through a Handler on the UI thread, independent
        /// of how long LoadData takes, then retries. LoadData decides again between the offline
        /// panel and the load.
        /// </summary>
        private void LnrTapToRetry_Click(object sender1, EventArgs e1)
        {
            progress_bar.Visibility = ViewStates.Visible;
            Action s = delegate
            {
                progress_bar.Visibility = ViewStates.Gone;
            };
            Handler handler = new Handler();
            handler.PostDelayed(s, 2000);
            LoadData();
        }

        /// <summary>
        /// With items, the adapter is created and attached on the first call and refreshed through
        /// UpdateIetm afterwards; with an empty list the grid is left as it was. The loader is
        /// hidden in either case.
        /// </summary>
        public void BindData()
        {
            try
            {
                if (taskAttachmentViewModel.TaskAttachmentItems.Count > 0)
                {
                    recyclerViewGallery.Visibility = ViewStates.Visible;
                    if (attachmentTaskAdapter == null)
                    {
                        attachmentTaskAdapter = new AttachmentsTaskAdapter(this, taskAttachmentViewModel.TaskAttachmentItems);
                        recyclerViewGallery.SetAdapter(attachmentTaskAdapter);
                    }
                    else
                    {
                        attachmentTaskAdapter.UpdateIetm(taskAttachmentViewModel.TaskAttachmentItems);
                    }
                }
                lnrLoader.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Awaits the view model's delete for the item at pos. On success with items left, the grid
        /// is rebound; on success with the list now empty, the screen closes; a false result
        /// changes nothing on screen.
        /// </summary>
        public async void DeleteAttachmentValue(int pos)
        {
            try
            {
                bool result = await taskAttachmentViewModel.DeleteAttachment(pos);

                if (result)
                {
                    if (taskAttachmentViewModel.TaskAttachmentItems.Count > 0)
                    {
                        BindData();
                    }
                    else
                    {
                        OnBackPressed();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
        #region Events
        public override void OnBackPressed()
        {
            try
            {
                // Finish and the exit call follow the base back handling, so the toolbar Home item
                // and each internal close share this one exit path.
                base.OnBackPressed();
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
                    // The toolbar's up arrow arrives as Android.Resource.Id.Home and is treated
                    // like a back press.
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }
        #endregion
    }
}
