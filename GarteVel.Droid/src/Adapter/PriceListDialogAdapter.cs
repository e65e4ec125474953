/*
 * Shows price list titles as a single-choice list for a price list dialog fragment. Each
 * spinner-item row carries a Title and a select image, which is tinted once and shown only when
 * the model is flagged selected. Recycled rows keep their holder in Tag, and each TextView's Tag
 * is refreshed with the row position so the shared click handler can locate the model. Tapping
 * clears all selections, selects the tapped model, reports it through AddPriceList and redraws the
 * list.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Models;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter
{
    using Activity = Android.App.Activity;
    public class PriceListDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        private Activity _context;
        private List<BaseTitleModel> _lstPriceListModels;
        private PriceListDialogFragment _priceListDialogFrg;

        public PriceListDialogAdapter(Activity context, List<BaseTitleModel> lstPriceListModels, PriceListDialogFragment priceListDialogFrg)
        {
            _context = context;
            _lstPriceListModels = lstPriceListModels;
            _priceListDialogFrg = priceListDialogFrg;
        }

        /// <summary>
        /// A null list field makes this return null instead of indexing.
        /// </summary>
        public override BaseTitleModel this[int position] { get { if (_lstPriceListModels != null) { return _lstPriceListModels[position]; } return null; } }

        public override int Count { get { return _lstPriceListModels.Count; } }

        /// <summary>
        /// Hands back the row position as a Java object; the model itself comes from the indexer.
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
            View row = convertView;
            // This lookup sits outside the try, so an out-of-range position is not logged but
            // thrown.
            BaseTitleModel item = _lstPriceListModels[position];
            PriceListDialogAdapterViewHolder holder = null;
            try
            {
                if (row != null)
                {
                    // A Tag that is not this holder type leaves holder null, forcing a fresh
                    // inflate.
                    holder = row.Tag as PriceListDialogAdapterViewHolder;
                }

                if (holder == null)
                {
                    holder = new PriceListDialogAdapterViewHolder();

                    row = LayoutInflater.From(_context).Inflate(Resource.Layout.layoutspinneritem, null);

                    holder.txtPriceList = row.FindViewById<TextView>(Resource.Id.txtitem);
                    holder.imgSelect = row.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.txtPriceList.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    // Wired once per new row, with the -= guarding against a second subscription.
                    // The position comes from Tag when the tap happens.
                    holder.txtPriceList.Click -= TxtPriceList_Click;
                    holder.txtPriceList.Click += TxtPriceList_Click;

                    row.Tag = holder;
                }

                // Rewritten each bind, so a recycled view points at its current row.
                holder.txtPriceList.Tag = position;
                holder.txtPriceList.Text = item.Title;
                // Visibility tracks the model flag, using Gone for unselected items so the image
                // takes no space.
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex) { ex.LogException(); }
            return row;
        }

        private void TxtPriceList_Click(object sender, EventArgs e)
        {
            try
            {
                int position = (int)((sender as TextView).Tag);
                // Setting the flag inside the predicate clears IsSelected on every list item. The
                // result of FindAll is ignored.
                _lstPriceListModels.FindAll(x => x.IsSelected = false);
                // Marks just the tapped entry. For example, with four items and item 3 marked, a
                // tap on row 1 leaves only item 1 flagged.
                _lstPriceListModels[position].IsSelected = true;
                _priceListDialogFrg.AddPriceList(_lstPriceListModels[position]);
                // The redraw makes GetView show the new checkmark and hide the old one.
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }

        public void UpdateItem(List<BaseTitleModel> lstPriceListModels, PriceListDialogFragment priceListDialogFrg)
        {
            try
            {
                // The new list's own IsSelected values decide which rows show a checkmark.
                _lstPriceListModels = lstPriceListModels;
                _priceListDialogFrg = priceListDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }

    class PriceListDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtPriceList { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
