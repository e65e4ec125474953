/*
 * Shows a list of address titles for a delivery address dialog fragment and reports the one the
 * user taps. Each row is an inflated spinner-item layout whose text shows a model's Title. Rows
 * are recycled through a view holder kept in the row's Tag. Each TextView's own Tag holds its row
 * position, so one shared click handler can find the matching model and pass it to the fragment's
 * AddDeliveryAddress. UpdateItem swaps in a new list and fragment, then asks the list view to
 * redraw.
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
    public class DeliveryAddressDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        private Activity _context;
        private List<BaseTitleModel> _lstDeliveryAddress;
        private DeliveryAddressDialogFragment _deliveryAddressDialogFrg;

        public DeliveryAddressDialogAdapter(Activity context, List<BaseTitleModel> lstDeliveryAddress, DeliveryAddressDialogFragment deliveryAddressDialogFrg)
        {
            _context = context;
            _lstDeliveryAddress = lstDeliveryAddress;
            _deliveryAddressDialogFrg = deliveryAddressDialogFrg;
        }


        /// <summary>
        /// Returns null instead of indexing when the list field is null.
        /// </summary>
        public override BaseTitleModel this[int position] { get { if (_lstDeliveryAddress != null) { return _lstDeliveryAddress[position]; } return null; } }

        public override int Count { get { return _lstDeliveryAddress.Count; } }

        /// <summary>
        /// Returns the position itself, wrapped as a Java object, not the model; use the indexer to
        /// get the model.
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
            // Read outside the try block, so a bad position throws to the caller instead of being
            // logged.
            BaseTitleModel item = _lstDeliveryAddress[position];
            DeliveryAddressDialogAdapterViewHolder holder = null;
            try
            {
                if (row != null)
                {
                    // If Tag holds anything other than this holder type, the cast yields null and
                    // a fresh row is inflated below.
                    holder = row.Tag as DeliveryAddressDialogAdapterViewHolder;
                }

                if (holder == null)
                {
                    holder = new DeliveryAddressDialogAdapterViewHolder();

                    row = LayoutInflater.From(_context).Inflate(Resource.Layout.layoutspinneritem, null);

                    holder.txtDeliveryAddress = row.FindViewById<TextView>(Resource.Id.txtitem);
                    holder.txtDeliveryAddress.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                    // Removing before adding keeps one subscription. The handler is attached only
                    // when a row is first built, because the position it needs is read from Tag at
                    // click time.
                    holder.txtDeliveryAddress.Click -= TxtDeliveryAddress_Click;
                    holder.txtDeliveryAddress.Click += TxtDeliveryAddress_Click;

                    row.Tag = holder;
                }

                // Set on every bind, new or recycled, so a reused row reports its current
                // position. For example, a row first shown at 0 and rebound at 5 makes a tap pick
                // list item 5.
                holder.txtDeliveryAddress.Tag = position;
                holder.txtDeliveryAddress.Text = item.Title;
            }
            catch (Exception ex) { ex.LogException(); }
            return row;
        }

        private void TxtDeliveryAddress_Click(object sender, EventArgs e)
        {
            try
            {
                // Reads back the position stored by GetView, so the tap maps to the item the row
                // shows now.
                int position = (int)((sender as TextView).Tag);
                _deliveryAddressDialogFrg.AddDeliveryAddress(_lstDeliveryAddress[position]);
            }
            catch (Exception ex) { ex.LogException(); }
        }

        public void UpdateItem(List<BaseTitleModel> lstDeliveryAddress, DeliveryAddressDialogFragment deliveryAddressDialogFrg)
        {
            try
            {
                _lstDeliveryAddress = lstDeliveryAddress;
                _deliveryAddressDialogFrg = deliveryAddressDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }

    class DeliveryAddressDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtDeliveryAddress { get; set; }
    }
}
