/*
 * Fills a dialog list with UserSearchModel entries that represent working-hour options, allowing
 * only one to be checked, and reports the choice to WorkingHoursDialogFragment via
 * AddWorkingHours. Each row uses the shared title-and-check-mark layout. A cached holder in the
 * row's Tag is reused when Android passes back a recycled view. The title's Tag records which
 * position the row currently shows, and the click handler relies on this to find the tapped entry.
 * Clicking rewrites IsSelected across the list before calling the fragment and redrawing.
 * UpdateItem swaps the list and fragment together.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    public class WorkingHoursDialogAdapter : BaseAdapter<UserSearchModel>
    {
        Android.App.Activity _context;
        /// <summary>
        /// This list is shared with the caller and its IsSelected flags are changed on click.
        /// </summary>
        List<UserSearchModel> _lstWorkingHoursModels;
        Fragments.WorkingHoursDialogFragment _workinghoursDialogFrg;

        public WorkingHoursDialogAdapter(Android.App.Activity context, List<UserSearchModel> lstWorkingHoursModels, Fragments.WorkingHoursDialogFragment workinghoursDialogFrg)
        {
            _context = context;
            _lstWorkingHoursModels = lstWorkingHoursModels;
            _workinghoursDialogFrg = workinghoursDialogFrg;
        }

        #region override
        /// <summary>
        /// Returns null only when the list field is unset.
        /// </summary>
        public override UserSearchModel this[int position] { get { return (_lstWorkingHoursModels != null) ? _lstWorkingHoursModels[position] : null; } }

        public override int Count
        {
            get
            {
                return _lstWorkingHoursModels.Count;
            }
        }

        /// <summary>
        /// The result is the position boxed as a Java object, not the model.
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
            // Read before entering the try block, so an index failure here reaches the caller
            // without being logged.
            UserSearchModel mWorkingHoursModel = _lstWorkingHoursModels[position];

            WorkingHoursDialogAdapterViewHolder mHolder = null;

            try
            {
                if (mView != null)
                    mHolder = mView.Tag as WorkingHoursDialogAdapterViewHolder;

                // Without a matching holder from the recycled view, a new row is inflated and its
                // widgets are looked up once.
                if (mHolder == null)
                {
                    mHolder = new WorkingHoursDialogAdapterViewHolder();
                    mView = Android.Views.LayoutInflater.From(_context).Inflate(Resource.Layout.Row_Dialog_EMPLOYEE_DATA, null);
                    mHolder.txtWorkingHours = mView.FindViewById<TextView>(Resource.Id.txtTitle);
                    mHolder.imgSelect = mView.FindViewById<ImageView>(Resource.Id.imgSelect);

                    mHolder.txtWorkingHours.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    mHolder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // The removal runs before the addition so that only one handler ever fires per
                    // title view.
                    mHolder.txtWorkingHours.Click -= TxtWorkingHours_Click;
                    mHolder.txtWorkingHours.Click += TxtWorkingHours_Click;

                    mView.Tag = mHolder;
                }

                // The position is refreshed on every bind because a reused row may sit at a new
                // position.
                mHolder.txtWorkingHours.Tag = position;

                mHolder.txtWorkingHours.Text = mWorkingHoursModel.Name;
                // The check mark follows the model flag and is Gone for every unselected option.
                mHolder.imgSelect.Visibility = mWorkingHoursModel.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return mView;
        }
        #endregion

        #region Listener

        private void TxtWorkingHours_Click(object sender, EventArgs e)
        {
            try
            {
                // The position comes from the Tag written in GetView; the first row gives 0.
                var position = (int)(sender as TextView).Tag;

                // Every option's IsSelected is set to false by the assignment in the predicate.
                // The predicate's false result means FindAll returns an empty list, which is
                // unused.
                _lstWorkingHoursModels.FindAll(x => x.IsSelected = false);
                _lstWorkingHoursModels[position].IsSelected = true;
                // The fragment receives the option that has just been marked selected.
                _workinghoursDialogFrg.AddWorkingHours(_lstWorkingHoursModels[position]);

                // Triggers GetView again for visible rows so the check marks match the new flags.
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
        /// Replaces both the list and the fragment so that later taps and rendering use the same
        /// new list.
        /// </summary>
        public void UpdateItem(List<UserSearchModel> lstWorkingHoursModels, Fragments.WorkingHoursDialogFragment workinghoursDialogFrg)
        {
            try
            {
                _lstWorkingHoursModels = lstWorkingHoursModels;
                _workinghoursDialogFrg = workinghoursDialogFrg;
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
    /// Stores one row's widgets; deriving from Java.Lang.Object lets it be placed in View.Tag.
    /// </summary>
    class WorkingHoursDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtWorkingHours { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
