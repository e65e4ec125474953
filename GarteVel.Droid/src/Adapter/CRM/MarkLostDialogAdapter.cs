/*
 * Feeds a list of lost reasons into a list-style dialog and reports the tapped reason to a
 * MarkLostDialogFragment. GetView reuses recycled rows through a view holder kept in the row's
 * Tag. One click handler is attached per label, and the label's Tag is updated with the current
 * position on each call. When a label is tapped, TxtMarkLost_Click reads that position back and
 * passes the matching item to the fragment's SelectedListItem. UpdateItem replaces both the list
 * and the fragment before refreshing.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.CRM
{
    public class MarkLostDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        Android.App.Activity _context;
        List<BaseTitleModel> _lstLostReason;
        Fragments.CRM.MarkLostDialogFragment _markLostDialogFragment;

        public MarkLostDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstLostReason, Fragments.CRM.MarkLostDialogFragment markLostDialogFragment)
        {
            _context = context;
            _lstLostReason = lstLostReason;
            _markLostDialogFragment = markLostDialogFragment;
        }

        /// <summary>
        /// Returns null instead of indexing when no list has been set.
        /// </summary>
        public override BaseTitleModel this[int position]
        {
            get
            {
                if (_lstLostReason != null)
                {
                    return _lstLostReason[position];
                }
                else
                {
                    return null;
                }
            }
        }

        public override int Count
        {
            get
            {
                return _lstLostReason.Count;
            }
        }

        /// <summary>
        /// Uses the position itself as the id, so ids are only stable while the list is unchanged.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Swaps the fragment together with the list, so taps after a refresh report to the new
        /// fragment.
        /// </summary>
        public void UpdateItem( List<BaseTitleModel> lstLostReason, Fragments.CRM.MarkLostDialogFragment markLostDialogFragment)
        {
            try
            {
                _lstLostReason = lstLostReason;
                _markLostDialogFragment = markLostDialogFragment;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// A row is reused only when its Tag holds a LoseResponceDailogViewHolder. Otherwise a new
        /// row is inflated and set up, so the click handler is attached once per created row, not
        /// on every call.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            // This lookup sits outside the try block, so an out-of-range position throws to the
            // caller instead of being logged.
            BaseTitleModel DropDown = _lstLostReason[position];
            LoseResponceDailogViewHolder holder = null;
            try
            {
                if (row != null)
                {
                    holder = row.Tag as LoseResponceDailogViewHolder;
                }
                if (holder == null)
                {
                    holder = new LoseResponceDailogViewHolder();
                    row = LayoutInflater.From(_context).Inflate(Resource.Layout.bottompopup_list_item, null);
                    holder.txtMarkLost = row.FindViewById<TextView>(Resource.Id.txtMarkLost);

                    holder.txtMarkLost.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                    // Removing the handler before adding it keeps the label with exactly one
                    // subscription.
                    holder.txtMarkLost.Click -= TxtMarkLost_Click;
                    holder.txtMarkLost.Click += TxtMarkLost_Click;

                    row.Tag = holder;
                }

                // The position is rewritten on every call because a recycled label may now stand
                // for a different reason. For example, a row first made for position 0 and reused
                // at position 3 reports item 3 when tapped.
                holder.txtMarkLost.Tag = position;
                holder.txtMarkLost.Text = DropDown.Title;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return row;
        }

        /// <summary>
        /// Converts the boxed Tag back to an int, looks up that reason in the current list, and
        /// forwards it to the fragment. If no fragment is set, the tap does nothing.
        /// </summary>
        private void TxtMarkLost_Click(object sender, EventArgs e)
        {
            try
            {
                TextView txt = sender as TextView;
                int position = (int)txt.Tag;
                if (_markLostDialogFragment != null)
                {
                    _markLostDialogFragment.SelectedListItem(_lstLostReason[position]);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Inherits Java.Lang.Object because View.Tag in Xamarin.Android only accepts Java objects.
        /// </summary>
        private class LoseResponceDailogViewHolder : Java.Lang.Object
        {
            public TextView txtMarkLost { get; set; }
        }
    }
}
