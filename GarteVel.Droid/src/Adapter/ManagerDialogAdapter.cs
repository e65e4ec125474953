/*
 * Renders UserSearchModel entries as selectable manager rows inside a dialog and hands the chosen
 * manager to ManagerDialogFragment via AddManager. GetView reuses a recycled row through its
 * cached holder or inflates a new one, then writes the entry name, the check mark and the row
 * position. A tap on the name clears the flags across the whole list, sets the tapped entry's flag
 * and refreshes, so only the tapped entry stays checked. UpdateItem points both the list and the
 * fragment at new instances and redraws.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    public class ManagerDialogAdapter : BaseAdapter<UserSearchModel>
    {
        Android.App.Activity _context;
        /// <summary>
        /// The list is shared by reference; the IsSelected values it holds drive the check marks.
        /// </summary>
        List<UserSearchModel> _lstManagerModels;
        Fragments.ManagerDialogFragment _managerDialogFrg;

        public ManagerDialogAdapter(Android.App.Activity context, List<UserSearchModel> lstManagerModels, Fragments.ManagerDialogFragment managerDialogFrg)
        {
            _context = context;
            _lstManagerModels = lstManagerModels;
            _managerDialogFrg = managerDialogFrg;
        }

        #region override
        /// <summary>
        /// A null list gives null here, while Count below reads the list directly.
        /// </summary>
        public override UserSearchModel this[int position] { get { return (_lstManagerModels != null) ? _lstManagerModels[position] : null; } }

        public override int Count
        {
            get
            {
                return _lstManagerModels.Count;
            }
        }

        /// <summary>
        /// This returns the row position, not the manager object.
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
            // The model is read outside the try block, so an index error here escapes the logging
            // handler.
            UserSearchModel mManager = _lstManagerModels[position];

            ManagerDialogAdapterViewHolder mHolder = null;

            try
            {
                if (mView != null)
                    mHolder = mView.Tag as ManagerDialogAdapterViewHolder;

                // A new holder and row are created when there is no reusable view or its Tag is
                // not a manager holder.
                if (mHolder == null)
                {
                    mHolder = new ManagerDialogAdapterViewHolder();
                    mView = Android.Views.LayoutInflater.From(_context).Inflate(Resource.Layout.Row_Dialog_EMPLOYEE_DATA, null);
                    mHolder.txtManagerName = mView.FindViewById<TextView>(Resource.Id.txtTitle);
                    mHolder.imgSelect = mView.FindViewById<ImageView>(Resource.Id.imgSelect);

                    mHolder.txtManagerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    mHolder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // The handler is attached once per inflated row; the removal guards against a
                    // double subscription.
                    mHolder.txtManagerName.Click -= TxtManager_Click;
                    mHolder.txtManagerName.Click += TxtManager_Click;

                    mView.Tag = mHolder;
                }

                // The position is refreshed on each bind so a reused row reports its current
                // position when clicked.
                mHolder.txtManagerName.Tag = position;

                // The manager's Name fills the title; the check mark below follows IsSelected.
                mHolder.txtManagerName.Text = mManager.Name;
                mHolder.imgSelect.Visibility = mManager.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return mView;
        }
        #endregion

        #region Listener

        private void TxtManager_Click(object sender, EventArgs e)
        {
            try
            {
                // Reads back the position written in GetView, for example 0 for the first row.
                var position = (int)(sender as TextView).Tag;

                // The assignment inside the predicate resets IsSelected on all managers. Because
                // the predicate returns false, the discarded result is empty.
                _lstManagerModels.FindAll(x => x.IsSelected = false);
                _lstManagerModels[position].IsSelected = true;
                _managerDialogFrg.AddManager(_lstManagerModels[position]);

                // This redraw is what hides the old check mark and shows the new one.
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
        /// Replaces the list and fragment together so clicks stay consistent with what is
        /// displayed.
        /// </summary>
        public void UpdateItem(List<UserSearchModel> lstManagerModels, Fragments.ManagerDialogFragment managerDialogFrg)
        {
            try
            {
                _lstManagerModels = lstManagerModels;
                _managerDialogFrg = managerDialogFrg;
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
    /// Caches the title and check-mark views for one row; it is a Java object because it is stored
    /// in View.Tag.
    /// </summary>
    class ManagerDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtManagerName { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
