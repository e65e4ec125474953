/*
 * Presents user search models as a single-choice list for a sales channel dialog fragment. Each
 * row shows the model's Name and a tinted select image, which is visible only while the model's
 * IsSelected flag is set. Rows are recycled through a holder kept in the row's Tag, and the
 * TextView's Tag carries the row position. A tap clears every flag in the list and sets the tapped
 * one. It then hands that model to the fragment's AddChannel and redraws, so the checkmark moves
 * to the new row.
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
    public class OpportunitySalesChannelDialogAdapter : BaseAdapter<UserSearchModel>
    {
        private Activity _context;
        private List<UserSearchModel> _lstSalesChannelModels;
        private OpportunitySalesChannelDialogFragment _salesChannelDialogFrg;

        public OpportunitySalesChannelDialogAdapter(Activity context, List<UserSearchModel> lstSalesChannelModels, OpportunitySalesChannelDialogFragment salesChannelDialogFrg)
        {
            _context = context;
            _lstSalesChannelModels = lstSalesChannelModels;
            _salesChannelDialogFrg = salesChannelDialogFrg;
        }

        /// <summary>
        /// Returns null when the list field is null, rather than indexing it.
        /// </summary>
        public override UserSearchModel this[int position] { get { if (_lstSalesChannelModels != null) { return _lstSalesChannelModels[position]; } return null; } }

        public override int Count { get { return _lstSalesChannelModels.Count; } }

        /// <summary>
        /// Yields the position, boxed as a Java object, rather than the model.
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
            // Fetched outside the try, so an invalid position is not caught here.
            UserSearchModel item = _lstSalesChannelModels[position];
            OpportunitySalesChannelDialogAdapterViewHolder holder = null;
            try
            {
                if (row != null)
                {
                    // A row whose Tag is not this holder type falls through to fresh inflation
                    // below.
                    holder = row.Tag as OpportunitySalesChannelDialogAdapterViewHolder;
                }

                if (holder == null)
                {
                    holder = new OpportunitySalesChannelDialogAdapterViewHolder();

                    row = LayoutInflater.From(_context).Inflate(Resource.Layout.layoutspinneritem, null);

                    holder.txtSalesChannel = row.FindViewById<TextView>(Resource.Id.txtitem);
                    holder.imgSelect = row.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.txtSalesChannel.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    // Tints the select image with the shared top-bar colour once, when the row is
                    // built.
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    row.Tag = holder;
                }

                holder.txtSalesChannel.Tag = position;
                // This adapter re-hooks the handler on every bind. The -= first keeps a single
                // subscription even though the same view is bound many times.
                holder.txtSalesChannel.Click -= TxtSalesChannel_Click;
                holder.txtSalesChannel.Click += TxtSalesChannel_Click;
                holder.txtSalesChannel.Text = item.Name;
                // Gone rather than Invisible, so an unselected row reserves no space for the
                // image.
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex) { ex.LogException(); }
            return row;
        }

        private void TxtSalesChannel_Click(object sender, EventArgs e)
        {
            try
            {
                int position = (int)((sender as TextView).Tag);
                // The lambda assigns false to each item's IsSelected as FindAll walks the list.
                // The returned list is discarded; the cleared flags are the effect.
                _lstSalesChannelModels.FindAll(x => x.IsSelected = false);
                // After clearing, only the tapped item is selected. For example, if item 1 was
                // selected and row 3 is tapped, all flags go false and then item 3 becomes true.
                _lstSalesChannelModels[position].IsSelected = true;
                _salesChannelDialogFrg.AddChannel(_lstSalesChannelModels[position]);
                // Redraws so GetView shows the image for the new selection and hides it for the
                // old one.
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Selection flags are not touched here; the checkmarks follow whatever IsSelected values
        /// the new list carries.
        /// </summary>
        public void UpdateItem(List<UserSearchModel> lstSalesChannelModels, OpportunitySalesChannelDialogFragment salesChannelDialogFrg)
        {
            try
            {
                _lstSalesChannelModels = lstSalesChannelModels;
                _salesChannelDialogFrg = salesChannelDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }

    class OpportunitySalesChannelDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtSalesChannel { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
