/*
 * Binds a list of TaskModel items to swipeable rows through AndroidSwipeLayout's BaseSwipeAdapter:
 * GenerateView inflates the row layout and FillValues binds a task to it. Swiping from the right
 * is added only when the ProjectTask permission allows unlinking. Edit opens CreateTaskActivity
 * with the task as JSON. Delete and the star call the view model of whichever fragment hosts the
 * list, either TaskFragment or SubTaskFragment, and change the local list according to the result.
 * A final task with Id 0 is shown as a loading spinner instead of a normal row.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Widget;
using AndroidSwipeLayout;
using AndroidSwipeLayout.Adapters;
using GarteVel.Droid.Fragments;
using GarteVel.Helpers;
using GarteVel.Models;
using Java.Lang;
using Newtonsoft.Json;
using Android.Views;
using Square.Picasso;
using Fragment = Android.Support.V4.App.Fragment;

namespace GarteVel.Droid
{
    /// <summary>
    /// The hosting fragment is held in _taskSubFrag, and its concrete type decides which view model
    /// delete and favourite requests go to.
    /// </summary>
    public class TaskAdapter : BaseSwipeAdapter
    {
        Android.App.Activity _context;
        List<TaskModel> _lstTask;
        SwipeLayout _swipeLayout;
        /// <summary>
        /// Position of the row whose delete was last tapped, taken from the delete button's Tag.
        /// </summary>
        int _deletePosition;
        Fragment _taskSubFrag;

        public TaskAdapter(Android.App.Activity context, List<TaskModel> lstTask, Fragment taskSubFrag)
        {
            _context = context;
            _lstTask = lstTask;
            _taskSubFrag = taskSubFrag;
        }

        public override int Count
        {
            // Reads the list without a null check, so a list must be supplied before the adapter
            // is attached.
            get { return _lstTask.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Replaces both the list reference and the host fragment, so the view model used by the
        /// click handlers follows the newly supplied fragment.
        /// </summary>
        public void UpdateItem(List<TaskModel> lstTask, Fragment taskSubFrag)
        {
            try
            {
                _lstTask = lstTask;
                _taskSubFrag = taskSubFrag;
                NotifyDataSetChanged();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Every row uses the same id, and the base adapter uses it to find the SwipeLayout inside
        /// each generated row.
        /// </summary>
        public override int GetSwipeLayoutResourceId(int position)
        {
            return Resource.Id.swipe;
        }

        public override View GenerateView(int position, ViewGroup parent)
        {
            TaskModel task = _lstTask[position];
            // Inflating with a null root means the row's own layout parameters are not applied
            // against a parent.
            View view = LayoutInflater.From(_context).Inflate(Resource.Layout.row_tasks, null);
            return view;
        }

        public override void FillValues(int position, View convertView)
        {
            try
            {
                convertView.Tag = position;
                TaskModel task = _lstTask[position];

                TaskViewHolder holder = null;

                if (convertView != null)
                    holder = convertView.Tag as TaskViewHolder;

                if (holder == null)
                {
                    holder = new TaskViewHolder();
                    // The SwipeLayout is found through the same id that the base adapter uses.
                    _swipeLayout = convertView.FindViewById<SwipeLayout>(GetSwipeLayoutResourceId(position));

                    // With the permission, a drag from the right edge reveals the bottom_wrapper
                    // view.
                    if (GarteVel.Helpers.ModulePermission.ProjectTask.CanUnlink)
                    {
                        _swipeLayout.AddDrag(SwipeLayout.DragEdge.Right, _swipeLayout.FindViewById(Resource.Id.bottom_wrapper));
                    }
                    else
                    {
                        _swipeLayout.RemoveAllSwipeDeniers();
                    }

                    holder.txtDelete = _swipeLayout.FindViewById<TextView>(Resource.Id.txtDelete);
                    holder.txtEdit = _swipeLayout.FindViewById<TextView>(Resource.Id.txtEdit);
                    holder.lnrTaskMain = _swipeLayout.FindViewById<LinearLayout>(Resource.Id.lnrTaskMain);
                    holder.imgStar = _swipeLayout.FindViewById<ImageView>(Resource.Id.imgStar);
                    holder.imgState = _swipeLayout.FindViewById<ImageView>(Resource.Id.imgState);

                    holder.txtTaskName = convertView.FindViewById<TextView>(Resource.Id.txtTaskName);
                    holder.imgUserIcon = convertView.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                    holder.viewProgress = convertView.FindViewById<View>(Resource.Id.viewProgress);
                    holder.progressBarCircular = convertView.FindViewById<ProgressBar>(Resource.Id.progressBarCircular);
                    holder.lnrSwipeMain = convertView.FindViewById<LinearLayout>(Resource.Id.lnrSwipeMain);
                    // The spinner is tinted with the navigation colour by multiplying it over the
                    // drawable's own colour.
                    holder.progressBarCircular.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                    holder.txtDelete.Click -= TxtDelete_Click;
                    holder.txtDelete.Click += TxtDelete_Click;

                    holder.txtEdit.Click -= TxtEdit_Click;
                    holder.txtEdit.Click += TxtEdit_Click;

                    holder.imgStar.Click -= ImgStar_Click;
                    holder.imgStar.Click += ImgStar_Click;
                }

                // Click handlers are shared by all rows, so each clickable view is tagged with its
                // current position and the handler reads it back on tap.
                holder.txtEdit.Tag = position;
                holder.txtDelete.Tag = position;
                holder.lnrTaskMain.Tag = position;
                holder.imgStar.Tag = position;

                holder.txtTaskName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                holder.lnrTaskMain.Tag = position;
                holder.viewProgress.SetBackgroundColor(Color.ParseColor(task.Color));

                // A trailing task with Id 0 acts as a loading placeholder. In a list of 21 tasks
                // where index 20 has Id 0, that row shows only the spinner and hides its content.
                if (position == _lstTask.Count - 1 && _lstTask[position].Id == 0)
                {
                    holder.progressBarCircular.Visibility = ViewStates.Visible;
                    holder.lnrSwipeMain.Visibility = ViewStates.Gone;
                }
                else
                {
                    holder.progressBarCircular.Visibility = ViewStates.Gone;
                    holder.lnrSwipeMain.Visibility = ViewStates.Visible;
                    holder.txtTaskName.Text = task.Name;
                    // A Priority of exactly "1" means starred; any other string shows the empty
                    // star.
                    holder.imgStar.SetImageResource(_lstTask[position].Priority == "1" ? Resource.Drawable.ic_star_selected : Resource.Drawable.ic_star);

                    // Only Normal, Done and Blocked change the icon; any other state leaves
                    // imgState as it already was.
                    if (_lstTask[position].KanbanState == KanbanState.Normal)
                    {
                        holder.imgState.SetImageResource(Resource.Drawable.ic_state_circle_normal);
                    }
                    else if (_lstTask[position].KanbanState == KanbanState.Done)
                    {
                        holder.imgState.SetImageResource(Resource.Drawable.ic_state_circle);
                    }
                    else if (_lstTask[position].KanbanState == KanbanState.Blocked)
                    {
                        holder.imgState.SetImageResource(Resource.Drawable.ic_state_circle_improved);
                    }

                    // A null or empty URL sets the placeholder icon directly instead of requesting
                    // a remote image.
                    if (!string.IsNullOrEmpty(_lstTask[position].AssignUserUrl))
                    {
                        Utils.SetRemoteImage(holder.imgUserIcon, _lstTask[position].AssignUserUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                    }
                    else
                    {
                        holder.imgUserIcon.SetImageResource(Resource.Drawable.ic_user);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private void TxtEdit_Click(object sender, EventArgs e)
        {
            try
            {
                // The task goes to CreateTaskActivity twice: once as serialized JSON under "task"
                // and once as its id under "taskId".
                int pos = (int)(sender as TextView).Tag;
                Intent intent = new Intent(_context, typeof(CreateTaskActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("task", JsonConvert.SerializeObject(_lstTask[pos]));
                intent.PutExtra("taskId", _lstTask[pos].Id);
                _context.StartActivity(intent);
                Utils.EnterAnim(_context);
                // The button's grandparent must be the SwipeLayout. If it is not, the cast throws
                // after the activity has already started, and the exception is only logged.
                SwipeLayout swipeLayout = (SwipeLayout)(sender as TextView).Parent.Parent;
                if (swipeLayout != null)
                    swipeLayout.Close();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Deletes on the server first and removes locally only on success. It then makes the host
        /// reload: the task fragment rebinds and flags the TaskActivity, while the subtask fragment
        /// reloads from the API. The row's task is captured before the request and removed by
        /// reference afterwards.
        /// </summary>
        private async void TxtDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Sending a delete request to the fragment's view model needs a known host type;
                // for any other fragment type isDeleted stays false and the list is left
                // unchanged.
                _deletePosition = (int)(sender as TextView).Tag;
                TaskModel deleteTask = _lstTask[_deletePosition];
                bool isDeleted = false;
                if (_taskSubFrag != null)
                {
                    if (_taskSubFrag is TaskFragment)
                    {
                        isDeleted = await (_taskSubFrag as TaskFragment)._taskViewModel.DeleteTaskAsync(deleteTask.Id);
                    }
                    else if (_taskSubFrag is Fragments.Projects.SubTaskFragment)
                    {
                        isDeleted = await (_taskSubFrag as Fragments.Projects.SubTaskFragment)._subTaskViewModel.DeleteTaskAsync(deleteTask.Id);
                    }

                    if (isDeleted)
                    {
                        _lstTask.Remove(deleteTask);
                        if (_taskSubFrag is TaskFragment)
                        {
                            (_taskSubFrag as TaskFragment).BindData(APIGetType.FirstTime);
                            (_context as TaskActivity).IsDeleteLoaded = true;
                        }
                        else
                        {
                            (_taskSubFrag as Fragments.Projects.SubTaskFragment).LoadApi();
                        }
                    }
                }
                // The swipe is closed whether or not the delete succeeded, unless an exception was
                // thrown first.
                SwipeLayout swipeLayout = (SwipeLayout)(sender as TextView).Parent.Parent;
                if (swipeLayout != null)
                    swipeLayout.Close();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The star is toggled locally before the request is sent, and undone if the save reports
        /// failure. With no network the handler returns before touching the task.
        /// </summary>
        private async void ImgStar_Click(object sender, EventArgs e)
        {
            try
            {
                int pos = (int)(sender as Android.Widget.ImageView).Tag;
                if (!Utils.IsNetworkAvailable)
                    return;

                bool isFavourite = false;
                // Priority "1" becomes "0" with isFavourite false, and any other value becomes "1"
                // with isFavourite true.
                if (_lstTask[pos].Priority == "1")
                {
                    isFavourite = false;
                    _lstTask[pos].Priority = "0";
                }
                else
                {
                    isFavourite = true;
                    _lstTask[pos].Priority = "1";
                }

                // The view model receives !isFavourite, which is the state before the toggle. For
                // a task at "1", the priority is set to "0" and true is sent; if the save fails,
                // the priority is put back to "1".
                bool isSaved = false;
                if (_taskSubFrag != null)
                {
                    if (_taskSubFrag is TaskFragment)
                    {
                        isSaved = await (_taskSubFrag as TaskFragment)._taskViewModel.SaveFavoriteAsync(_lstTask[pos].Id, !isFavourite);
                    }
                    else if (_taskSubFrag is Fragments.Projects.SubTaskFragment)
                    {
                        isSaved = await (_taskSubFrag as Fragments.Projects.SubTaskFragment)._subTaskViewModel.SaveFavoriteAsync(_lstTask[pos].Id, !isFavourite);
                    }

                    if (isSaved)
                    {
                        NotifyDataSetChanged();
                    }
                    else
                    {
                        // On failure the local priority is reverted but the list is not redrawn,
                        // because the star image was never changed before the save.
                        _lstTask[pos].Priority = isFavourite ? "0" : "1";
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any loading indicator still showing is dismissed so a failed save does not leave
                // it on screen.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so an instance can be stored in View.Tag.
        /// </summary>
        private class TaskViewHolder : Java.Lang.Object
        {
            public ImageView imgState { get; set; }
            public TextView txtTaskName { get; set; }
            public ImageView imgUserIcon { get; set; }
            public ImageView imgStar { get; set; }
            public LinearLayout lnrTaskMain { get; set; }
            public View viewProgress { get; set; }
            public SwipeLayout swipeLayout { get; set; }
            public TextView txtDelete { get; set; }
            public TextView txtEdit { get; set; }
            public ProgressBar progressBarCircular { get; set; }
            public LinearLayout lnrSwipeMain { get; set; }
        }

        /// <summary>
        /// Opens TaskDetailsActivity for the tapped row, passing the task id under the "Task" key
        /// and reading the position from the layout's Tag.
        /// </summary>
        private void LnrTaskMain_Click(object sender, EventArgs e)
        {
            try
            {
                int pos = (int)(sender as Android.Widget.LinearLayout).Tag;
                Intent intent = new Intent(_context, typeof(TaskDetailsActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("Task", _lstTask[pos].Id);
                _context.StartActivity(intent);
                Utils.EnterAnim(_context);

            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Always returns null; the adapter reads tasks from its own list by position.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }
    }
}
