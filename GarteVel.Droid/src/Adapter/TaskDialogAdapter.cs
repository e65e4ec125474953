/*
 * Feeds a single-choice list of TaskModel entries to a list view in TaskDialogFragment, reusing
 * the distribution row layout plus a circular progress bar. A last item whose Id is 0 is drawn as
 * a loading spinner instead of a task name, and every other row shows the name with a check mark
 * when selected. Tapping a name clears all selections, marks that task, passes it to the fragment
 * through AddTask and redraws. UpdateItem replaces both the list and the fragment that receives
 * picks.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    /// <summary>
    /// Task Dialog Adapter
    /// </summary>
    public class TaskDialogAdapter : BaseAdapter<TaskModel>
    {
        #region Declaration

        Android.App.Activity _context;
        List<TaskModel> _lstTaskModels;
        TaskDialogFragment _taskDialogFrg;
        #endregion

        public TaskDialogAdapter(Android.App.Activity context, List<TaskModel> lstTaskModels, TaskDialogFragment taskDialogFrg)
        {
            _context = context;
            _lstTaskModels = lstTaskModels;
            _taskDialogFrg = taskDialogFrg;
        }

        public override TaskModel this[int position] => _lstTaskModels == null ? null : _lstTaskModels[position];

        public override int Count => _lstTaskModels.Count;

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns the position as a Java object, not the task; the typed indexer above gives
            // the model.
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            var item = _lstTaskModels[position];
            TaskDialogAdapterViewHolder holder = null;
            try
            {
                holder = view?.Tag as TaskDialogAdapterViewHolder;
                //If holder is null then inflate view and initlaize holder
                if (holder == null)
                {
                    holder = new TaskDialogAdapterViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.dialog_distribution_item, null);
                    holder.txtTaskName = view.FindViewById<TextView>(Resource.Id.txtDistributionName);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);

                    //fonts
                    holder.txtTaskName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                    //colors
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // The progress bar is looked up and tinted only when the row is first
                    // inflated; Multiply mode blends the navigation colour into the spinner
                    // drawable.
                    holder.progressBarCircular = view.FindViewById<ProgressBar>(Resource.Id.progressBarCircular);
                    holder.progressBarCircular.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                    holder.txtTaskName.Click -= TxtTaskName_Click;
                    holder.txtTaskName.Click += TxtTaskName_Click;
                    view.Tag = holder;
                }

                // Stored on every bind because recycled rows change position; TxtTaskName_Click
                // reads it back.
                holder.txtTaskName.Tag = position;

                // Only the final position can become the loading row, and only when its Id is 0;
                // e.g. with 6 items and Id 0 at index 5, row 5 shows the spinner, while Id 0 at
                // index 2 is drawn as a normal task.
                if (position == _lstTaskModels.Count - 1 && _lstTaskModels[position].Id == 0)
                {
                    holder.progressBarCircular.Visibility = ViewStates.Visible;
                    // Hiding the name also hides the only clickable view, so the loading row
                    // cannot be selected.
                    holder.txtTaskName.Visibility = ViewStates.Gone;
                    holder.imgSelect.Visibility = ViewStates.Gone;
                }
                else
                {
                    // Both views are reset here since a recycled row may have been the spinner row
                    // before.
                    holder.progressBarCircular.Visibility = ViewStates.Gone;
                    holder.txtTaskName.Visibility = ViewStates.Visible;

                    holder.txtTaskName.Text = item.Name;
                    holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        private void TxtTaskName_Click(object sender, EventArgs e)
        {
            try
            {
                var position = (int)(sender as TextView).Tag;
                // Its lambda assigns false to each IsSelected and returns false, so FindAll runs
                // over every task, clearing all selections, while its result goes unused.
                _lstTaskModels.FindAll(x => x.IsSelected = false);
                _lstTaskModels[position].IsSelected = true;
                // The fragment receives the chosen task; the redraw then shows its check mark
                // alone.
                _taskDialogFrg.AddTask(_lstTaskModels[position]);

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Update list item
        /// </summary>
        /// <param name="lstTaskModels"></param>
        /// <param name="taskDialogFrg"></param>
        public void UpdateItem(List<TaskModel> lstTaskModels, TaskDialogFragment taskDialogFrg)
        {
            try
            {
                // A new list can add or drop the trailing Id 0 item, and the redraw below shows or
                // hides the spinner row to match.
                _lstTaskModels = lstTaskModels;
                _taskDialogFrg = taskDialogFrg;

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    class TaskDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtTaskName { get; set; }
        public ImageView imgSelect { get; set; }
        public ProgressBar progressBarCircular { get; set; }
    }
}
