/*
 * Drives the single-choice leave type list inside LeaveTypeDialogFragment. GetView fills recycled
 * rows with each BaseTitleModel's Title and shows the tick only beside selected items. A tap on a
 * title clears every selection, marks the tapped item, passes it to the fragment's AddLeaveType
 * and refreshes the list, so the fragment and the ticks stay in step. UpdateItem replaces the list
 * and fragment the adapter works with.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarteVel.Droid;
using GarteVel.Droid.Fragments;
using GarteVel.Models;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter
{
    public class LeaveTypeDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        Android.App.Activity _context;
        /// <summary>
        /// The same List instance the caller passed in; selection changes made by taps land on the
        /// caller's BaseTitleModel objects.
        /// </summary>
        List<BaseTitleModel> _lstLeaveType;
        LeaveTypeDialogFragment _leaveTypeDialogFrg;

        public LeaveTypeDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstLeaveType, LeaveTypeDialogFragment leaveTypeDialogFrg)
        {
            _context = context;
            _lstLeaveType = lstLeaveType;
            _leaveTypeDialogFrg = leaveTypeDialogFrg;
        }

        public override BaseTitleModel this[int position]
        {
            get
            {
                if (_lstLeaveType != null)
                    return _lstLeaveType[position];
                else
                    return null;
            }
        }

        /// <summary>
        /// No null check here, unlike the indexer: a null list throws as soon as the ListView asks
        /// for the count.
        /// </summary>
        public override int Count
        {
            get
            {
                return _lstLeaveType.Count;
            }
        }

        /// <summary>
        /// The ListView gets the position back rather than the model; the typed indexer returns the
        /// BaseTitleModel.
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
            var view = convertView; // re-use an existing view, if one is available               
            // Fetched before the try, so a bad position is not caught by the logging handler
            // below.
            BaseTitleModel item = _lstLeaveType[position];
            LeaveTypeDialogAdapterViewHolder holder = null;
            try
            {
                // Check to see if view is null. If so, we have to inflate it.
                // ListView asks us to recycle the view for us.
                if (view != null)
                    holder = view.Tag as LeaveTypeDialogAdapterViewHolder;

                // Only new rows reach this block: inflation, view lookups, the font and the tick
                // tint happen once per row, and recycled rows reuse them through the holder.
                if (holder == null)
                {
                    holder = new LeaveTypeDialogAdapterViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.adapter_title_dialog, null);
                    holder.txtLeaveType = view.FindViewById<TextView>(Resource.Id.txtTitle);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.txtLeaveType.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    // The handler is attached when the row is created, and the removal before it
                    // ensures the TextView never holds it twice.
                    holder.txtLeaveType.Click -= TxtLeaveType_Click;
                    holder.txtLeaveType.Click += TxtLeaveType_Click;

                    view.Tag = holder;
                }

                // A recycled row may have moved, so the position is stored again on each bind for
                // TxtLeaveType_Click to read back.
                holder.txtLeaveType.Tag = position;
                holder.txtLeaveType.Text = item.Title;

                if (item.IsSelected)
                    holder.imgSelect.Visibility = ViewStates.Visible;
                else
                    holder.imgSelect.Visibility = ViewStates.Gone;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return view;
        }

        void TxtLeaveType_Click(object sender, EventArgs e)
        {
            try
            {
                // Recovers the row's position from the Tag written in GetView.
                int position = (int)((sender as TextView).Tag);
                // Each call of the lambda sets IsSelected to false and yields false, so every
                // leave type ends up unselected and nothing is collected.
                _lstLeaveType.FindAll(x => x.IsSelected = false);
                // Example: with items A, B, C and C selected, tapping A leaves only A selected,
                // sends A to AddLeaveType and redraws with the tick beside A; the handler never
                // deselects without selecting something.
                _lstLeaveType[position].IsSelected = true;
                _leaveTypeDialogFrg.AddLeaveType(_lstLeaveType[position]);
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Rebinds the adapter to a new list and fragment and redraws; failures are only logged.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstLeaveType, LeaveTypeDialogFragment leaveTypeDialogFrg)
        {
            try
            {
                _lstLeaveType = lstLeaveType;
                _leaveTypeDialogFrg = leaveTypeDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Cached per row in View.Tag, which needs a Java.Lang.Object.
    /// </summary>
    class LeaveTypeDialogAdapterViewHolder : Java.Lang.Object
    {
        //Your adapter views to re-use
        public TextView txtLeaveType { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
