/*
 * Feeds a single-choice list of ProjectModel entries to a list view inside ProjectDialogFragment,
 * reusing the distribution row layout of a name plus a check icon. GetView builds a holder only
 * for views that lack one, stores it in the view's Tag, and on every call rebinds the name, the
 * check mark and the row position kept in the text view's Tag. A tap on a name reads that
 * position, clears every project's selection, marks the tapped project, passes it to the fragment
 * through AddProject and redraws. UpdateItem replaces both the list and the fragment that receives
 * picks.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    /// <summary>
    /// Project Dialog Adapter
    /// </summary>
    public class ProjectDialogAdapter : BaseAdapter<ProjectModel>
    {
        #region Declaration

        Android.App.Activity _context;
        List<ProjectModel> _lstProjectModels;
        ProjectDialogFragment _projectDialogFrg;
        #endregion

        public ProjectDialogAdapter(Android.App.Activity context, List<ProjectModel> lstProjectModels, ProjectDialogFragment projectDialogFrg)
        {
            _context = context;
            _lstProjectModels = lstProjectModels;
            _projectDialogFrg = projectDialogFrg;
        }

        /// <summary>
        /// Returns the model, or null when no list is set, unlike GetItem, which returns only the
        /// position.
        /// </summary>
        public override ProjectModel this[int position] => _lstProjectModels == null ? null : _lstProjectModels[position];

        public override int Count => _lstProjectModels.Count;

        public override Java.Lang.Object GetItem(int position)
        {
            // The position itself is returned as a Java object rather than the project.
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            var item = _lstProjectModels[position];
            ProjectDialogAdapterViewHolder holder = null;
            try
            {
                holder = view?.Tag as ProjectDialogAdapterViewHolder;
                //If holder is null then inflate view and initlaize holder
                if (holder == null)
                {
                    holder = new ProjectDialogAdapterViewHolder();
                    // Inflated without a parent, so the row root's layout attributes are not
                    // applied against the list.
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.dialog_distribution_item, null);
                    holder.txtProjectName = view.FindViewById<TextView>(Resource.Id.txtDistributionName);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);

                    //Fonts
                    holder.txtProjectName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                    //colors
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // Unsubscribing first keeps the handler attached once to this text view.
                    holder.txtProjectName.Click -= TxtProjectName_Click;
                    holder.txtProjectName.Click += TxtProjectName_Click;
                    view.Tag = holder;
                }

                // Rewritten on each bind because a recycled row can now stand for another
                // position; TxtProjectName_Click relies on this value.
                holder.txtProjectName.Tag = position;
                holder.txtProjectName.Text = item.Name;
                // Set in both directions so a recycled row never keeps the previous project's
                // check mark.
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        private void TxtProjectName_Click(object sender, EventArgs e)
        {
            try
            {
                var position = (int)(sender as TextView).Tag;
                // Deselect all projects
                _lstProjectModels.FindAll(x => x.IsSelected = false);
                // The FindAll pass has already set every IsSelected to false through its assigning
                // lambda, which matches nothing; marking this position leaves one project
                // selected, e.g. tapping row 2 of 5 leaves only index 2 true.
                _lstProjectModels[position].IsSelected = true;
                // The fragment gets the chosen project before the list redraws its check marks.
                _projectDialogFrg.AddProject(_lstProjectModels[position]);

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Update list
        /// </summary>
        /// <param name="lstProjectModels"></param>
        /// <param name="projectDialogFrg"></param>
        public void UpdateItem(List<ProjectModel> lstProjectModels, ProjectDialogFragment projectDialogFrg)
        {
            try
            {
                // Positions stored in row tags index this new list on the next tap, so the redraw
                // below brings them in line with it.
                _lstProjectModels = lstProjectModels;
                _projectDialogFrg = projectDialogFrg;

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    class ProjectDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtProjectName { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
