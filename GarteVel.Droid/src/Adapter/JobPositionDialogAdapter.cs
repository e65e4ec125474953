/*
 * Shows a list of UserSearchModel entries as job positions in a picker dialog, allowing one
 * selection at a time, and reports the chosen entry to JobPositionDialogFragment through AddRole.
 * Rows share the plain title-and-check-mark layout. A view holder stored in each row's Tag avoids
 * repeated view lookups. The title's Tag carries the bound position, which the click handler uses
 * to find the entry. Selecting an entry mutates the IsSelected flags on the shared list and then
 * triggers a redraw. UpdateItem replaces the list and fragment in one step before refreshing.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    public class JobPositionDialogAdapter : BaseAdapter<UserSearchModel>
    {
        Android.App.Activity _context;
        /// <summary>
        /// The models are shared with the caller; clicks write IsSelected directly on these
        /// objects.
        /// </summary>
        List<UserSearchModel> _lstJobPositionModels;
        Fragments.JobPositionDialogFragment _jobPositionDialogFrg;

        public JobPositionDialogAdapter(Android.App.Activity context, List<UserSearchModel> lstJobPositionModels, Fragments.JobPositionDialogFragment jobPositionDialogFrg)
        {
            _context = context;
            _lstJobPositionModels = lstJobPositionModels;
            _jobPositionDialogFrg = jobPositionDialogFrg;
        }

        #region override
        /// <summary>
        /// This yields null only when the list field is null; otherwise an invalid position throws
        /// from the list.
        /// </summary>
        public override UserSearchModel this[int position] { get { return (_lstJobPositionModels != null) ? _lstJobPositionModels[position] : null; } }

        public override int Count
        {
            get
            {
                return _lstJobPositionModels.Count;
            }
        }

        /// <summary>
        /// The boxed position is returned here rather than the model, which the typed indexer
        /// provides.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View mView = convertView;
            // This lookup sits outside the try block, so a bad position propagates to the caller
            // instead of being logged.
            UserSearchModel mJobPosition = _lstJobPositionModels[position];

            JobPositionDialogAdapterViewHolder mHolder = null;

            try
            {
                if (mView != null)
                    mHolder = mView.Tag as JobPositionDialogAdapterViewHolder;

                // A holder is missing when there is no convertView or when the recycled view's Tag
                // holds something else; both cases inflate a new row.
                if (mHolder == null)
                {
                    mHolder = new JobPositionDialogAdapterViewHolder();
                    mView = Android.Views.LayoutInflater.From(_context).Inflate(Resource.Layout.Row_Dialog_EMPLOYEE_DATA, null);
                    mHolder.txtJobPositionName = mView.FindViewById<TextView>(Resource.Id.txtTitle);
                    mHolder.imgSelect = mView.FindViewById<ImageView>(Resource.Id.imgSelect);

                    mHolder.txtJobPositionName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    mHolder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // This runs only for new rows, and the preceding removal keeps the handler
                    // from being attached twice.
                    mHolder.txtJobPositionName.Click -= TxtJobPosition_Click;
                    mHolder.txtJobPositionName.Click += TxtJobPosition_Click;

                    mView.Tag = mHolder;
                }

                // The position is stamped on every bind, since the same recycled TextView can show
                // a different entry after scrolling.
                mHolder.txtJobPositionName.Tag = position;

                mHolder.txtJobPositionName.Text = mJobPosition.Name;
                // The check mark is visible only while the entry's IsSelected is true, and Gone
                // otherwise, so it takes no space.
                mHolder.imgSelect.Visibility = mJobPosition.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return mView;
        }
        #endregion

        #region Listener

        private void TxtJobPosition_Click(object sender, EventArgs e)
        {
            try
            {
                // The sender is the title TextView whose Tag was set in GetView.
                var position = (int)(sender as TextView).Tag;

                // Each element's flag is set to false by the predicate's assignment. The predicate
                // itself evaluates to false, so nothing is collected and the result is ignored.
                _lstJobPositionModels.FindAll(x => x.IsSelected = false);
                _lstJobPositionModels[position].IsSelected = true;
                // AddRole receives the entry that has just been flagged as selected.
                _jobPositionDialogFrg.AddRole(_lstJobPositionModels[position]);

                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Used to reuse this adapter for new data; the same position indexing then applies to the
        /// replacement list.
        /// </summary>
        public void UpdateItem(List<UserSearchModel> lstJobpositionModels, Fragments.JobPositionDialogFragment jobPositionDialogFrg)
        {
            try
            {
                _lstJobPositionModels = lstJobpositionModels;
                _jobPositionDialogFrg = jobPositionDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds references to the row's widgets; it is a Java object so it can live in View.Tag.
    /// </summary>
    class JobPositionDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtJobPositionName { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
