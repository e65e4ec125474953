/*
 * Drives a single-choice list of warehouse entries (BaseTitleModel) for a WareHouseDialogFragment,
 * reusing the fiscal-position row layout and its view ids. Rows are recycled through a holder
 * stored in the row's Tag, and each title carries its row index in its own Tag. A tap clears
 * IsSelected everywhere, marks the tapped entry, passes it to the fragment's AddWareHouse and
 * redraws, so only that row shows the check icon. UpdateItem swaps both the list and the fragment.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.IO;
using Square.Picasso;

using GarteVel.Models;
using GarteVel.Droid.Fragments;

namespace GarteVel.Droid.Adapter
{
    using Activity = Android.App.Activity;
    public class WareHouseDialogAdapter : Android.Widget.BaseAdapter<BaseTitleModel>
    {
        Activity _context;
        List<BaseTitleModel> _lstWareHouse;
        WareHouseDialogFragment _wareHouseDialogFrg;

        public WareHouseDialogAdapter(Activity context, List<BaseTitleModel> lstWareHouse, WareHouseDialogFragment wareHouseDialogFrg)
        {
            _context = context;
            _lstWareHouse = lstWareHouse;
            _wareHouseDialogFrg = wareHouseDialogFrg;
        }

        /// <summary>
        /// Gives null only when the list is unset; a position outside the list throws.
        /// </summary>
        public override BaseTitleModel this[int position]
        {
            get
            {
                if (_lstWareHouse != null)
                {
                    return _lstWareHouse[position];
                }

                return null;
            }
        }

        public override int Count
        {
            get { return _lstWareHouse.Count; }
        }

        /// <summary>
        /// Yields the position as a Java object rather than the entry; use the indexer to get the
        /// model.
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
            View view = convertView;
            // Fetched before the try, so an invalid position escapes GetView without being logged.
            BaseTitleModel wareHouse = _lstWareHouse[position];
            WareHouseDialogAdapterViewHolder holder = null;

            try
            {
                if (view != null)
                    holder = view.Tag as WareHouseDialogAdapterViewHolder;

                if (holder == null)
                {
                    holder = new WareHouseDialogAdapterViewHolder();
                    // The row layout and the txtFiscalPosition id are shared with the
                    // fiscal-position list, so changing that layout affects both dialogs.
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.cv_fiscal_position, null);

                    //Get Items Reference...
                    holder.txtWareHouse = view.FindViewById<TextView>(Resource.Id.txtFiscalPosition);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);

                    //Set Medium Typeface...
                    holder.txtWareHouse.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    //Set Tint...
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // The remove-then-add pair leaves a single handler on the title no matter how
                    // often this branch runs.
                    holder.txtWareHouse.Click -= TxtWareHouse_Click;
                    holder.txtWareHouse.Click += TxtWareHouse_Click;

                    view.Tag = holder;
                }

                // The index must be rewritten on every bind because a recycled title may now show
                // a different entry.
                holder.txtWareHouse.Tag = position;
                holder.txtWareHouse.Text = wareHouse.Title;

                //To update the visibility of check box icon according to selection
                holder.imgSelect.Visibility = wareHouse.IsSelected == true ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception exc)
            {
                exc.LogException();
            }

            return view;
        }

        private void TxtWareHouse_Click(object sender, EventArgs e)
        {
            try
            {
                // Recovers the index written in GetView. The FindAll that follows is used only for
                // its predicate, which sets IsSelected to false on each entry; with 5 entries and
                // row 3 tapped, all five are cleared and then row 3 alone is set.
                int position = (int)(sender as TextView).Tag;

                //Make all selected property in false
                _lstWareHouse.FindAll(x => x.IsSelected = false);

                //Mark the tapped item as selected
                _lstWareHouse[position].IsSelected = true;

                // Called after the flags change, so the fragment receives the entry now marked as
                // selected.
                _wareHouseDialogFrg.AddWareHouse(_lstWareHouse[position]);

                // Redraw makes GetView show the icon only on the newly selected row.
                NotifyDataSetChanged();
            }
            catch (Exception exc)
            {
                exc.LogException();
            }
        }

        public void UpdateItem(List<BaseTitleModel> lstWareHouse, WareHouseDialogFragment wareHouseDialogFrg)
        {
            try
            {
                // The new list's own IsSelected flags decide which row shows the icon after the
                // redraw.
                _lstWareHouse = lstWareHouse;
                _wareHouseDialogFrg = wareHouseDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception exc)
            {
                exc.LogException();
            }
        }
    }

    /// <summary>
    /// Must be a Java.Lang.Object so it can be kept in an Android view's Tag for row reuse.
    /// </summary>
    class WareHouseDialogAdapterViewHolder : Java.Lang.Object
    {
        //Declare Variables...
        public TextView txtWareHouse { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
