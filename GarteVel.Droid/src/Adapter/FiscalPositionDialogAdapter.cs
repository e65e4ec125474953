/*
 * Drives a single-choice list of BaseTitleModel entries shown inside a
 * FiscalPositionDialogFragment. GetView recycles rows through a holder kept in the row view's Tag,
 * stores the row index in the title's Tag, and shows the check icon only on entries whose
 * IsSelected is true. Tapping a title clears the flag on every entry, sets it on the tapped one,
 * hands that entry to the fragment's AddFiscalPosition and redraws the list. The list and the
 * fragment can both be replaced later through UpdateItem.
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
    public class FiscalPositionDialogAdapter : Android.Widget.BaseAdapter<BaseTitleModel>
    {
        Activity _context;
        List<BaseTitleModel> _lstFiscalPosition;
        FiscalPositionDialogFragment _fiscalPositionDialogFrg;

        public FiscalPositionDialogAdapter(Activity context, List<BaseTitleModel> lstFiscalPosition, FiscalPositionDialogFragment fiscalPositionDialogFrg)
        {
            _context = context;
            _lstFiscalPosition = lstFiscalPosition;
            _fiscalPositionDialogFrg = fiscalPositionDialogFrg;
        }

        /// <summary>
        /// Returns null when no list is set; otherwise indexes the list directly, so an
        /// out-of-range position throws.
        /// </summary>
        public override BaseTitleModel this[int position]
        {
            get
            {
                if (_lstFiscalPosition != null)
                {
                    return _lstFiscalPosition[position];
                }

                return null;
            }
        }

        public override int Count
        {
            get { return _lstFiscalPosition.Count; }
        }

        /// <summary>
        /// Returns the position converted to a Java object, not the model; the typed indexer above
        /// gives the model.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        /// <summary>
        /// Row ids are just the positions, so they change whenever the list order changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // Read outside the try, so a bad position throws out of GetView instead of being
            // logged.
            BaseTitleModel fiscalPosition = _lstFiscalPosition[position];
            FiscalPositionDialogAdapterViewHolder holder = null;

            try
            {
                // A recycled row carries its holder in Tag; a new or untagged view gets a fresh
                // inflate below.
                if (view != null)
                    holder = view.Tag as FiscalPositionDialogAdapterViewHolder;

                if (holder == null)
                {
                    holder = new FiscalPositionDialogAdapterViewHolder();
                    // Inflated with a null parent, so the row relies on the layout's own sizes.
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.cv_fiscal_position, null);

                    //Get Items Reference...
                    holder.txtFiscalPosition = view.FindViewById<TextView>(Resource.Id.txtFiscalPosition);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);

                    //Set Medium Typeface...
                    holder.txtFiscalPosition.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    //Set Tint...
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // Removing before adding keeps exactly one subscription on this title view.
                    holder.txtFiscalPosition.Click -= TxtFiscalPosition_Click;
                    holder.txtFiscalPosition.Click += TxtFiscalPosition_Click;

                    view.Tag = holder;
                }

                // A single click handler serves every row, and recycled rows show different
                // entries, so the current index is stored here on each bind for the handler to
                // read.
                holder.txtFiscalPosition.Tag = position;
                holder.txtFiscalPosition.Text = fiscalPosition.Title;

                //To update the visibility of check box icon according to selection
                holder.imgSelect.Visibility = fiscalPosition.IsSelected == true ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception exc)
            {
                exc.LogException();
            }

            return view;
        }

        private void TxtFiscalPosition_Click(object sender, EventArgs e)
        {
            try
            {
                // Reads back the index stored in GetView. The FindAll below is run only for its
                // predicate, which sets IsSelected to false on every entry. For example, tapping
                // row 2 of 4 clears rows 0 to 3 and then marks row 2, which keeps one entry
                // selected.
                int position = (int)(sender as TextView).Tag;

                //Make all selected property in false
                _lstFiscalPosition.FindAll(x => x.IsSelected = false);

                //Mark the tapped item as selected
                _lstFiscalPosition[position].IsSelected = true;

                // The fragment gets the entry after the flags are updated, so it receives the one
                // marked as selected.
                _fiscalPositionDialogFrg.AddFiscalPosition(_lstFiscalPosition[position]);

                // Redrawing moves the check icon to the tapped row.
                NotifyDataSetChanged();
            }
            catch (Exception exc)
            {
                exc.LogException();
            }
        }

        public void UpdateItem(List<BaseTitleModel> lstFiscalPosition, FiscalPositionDialogFragment fiscalPositionDialogFrg)
        {
            try
            {
                // Replacing the fragment as well as the list makes later taps report to the new
                // dialog.
                _lstFiscalPosition = lstFiscalPosition;
                _fiscalPositionDialogFrg = fiscalPositionDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception exc)
            {
                exc.LogException();
            }
        }
    }

    /// <summary>
    /// Derives from Java.Lang.Object so it can be stored in an Android view's Tag.
    /// </summary>
    class FiscalPositionDialogAdapterViewHolder : Java.Lang.Object
    {
        //Declare Variables...
        public TextView txtFiscalPosition { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
