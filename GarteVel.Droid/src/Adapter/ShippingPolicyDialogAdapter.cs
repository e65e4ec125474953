/*
 * Presents PickingPolicyModel entries from the ViewModels namespace as a single-choice shipping
 * policy list for ShippingPolicyDialogFragment. GetView shows each entry's Value in a recycled row
 * and reveals the tick only when the entry's isSelected is true. Tapping a value clears isSelected
 * on every entry, sets it on the tapped one, passes that entry to the fragment's AddShippingPolicy
 * and redraws. UpdateItem replaces the list and fragment used from then on.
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
using GarteVel.ViewModels;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter
{
    public class ShippingPolicyDialogAdapter : BaseAdapter<PickingPolicyModel>
    {
        Android.App.Activity _context;
        /// <summary>
        /// Kept by reference, so the isSelected flags the caller sees are the ones taps change.
        /// </summary>
        List<PickingPolicyModel> _lstPickingPolicyModels;
        ShippingPolicyDialogFragment _shippingPolicyDialogFrg;

        public ShippingPolicyDialogAdapter(Android.App.Activity context, List<PickingPolicyModel> lstPickingPolicyModels, ShippingPolicyDialogFragment shippingPolicyDialogFrg)
        {
            _context = context;
            _lstPickingPolicyModels = lstPickingPolicyModels;
            _shippingPolicyDialogFrg = shippingPolicyDialogFrg;
        }

        public override PickingPolicyModel this[int position]
        {
            get
            {
                if (_lstPickingPolicyModels != null)
                    return _lstPickingPolicyModels[position];
                else
                    return null;
            }
        }

        /// <summary>
        /// Will throw if the list is null; the null check in the indexer does not cover it.
        /// </summary>
        public override int Count
        {
            get
            {
                return _lstPickingPolicyModels.Count;
            }
        }

        /// <summary>
        /// The position is returned in place of the model; the typed indexer returns the
        /// PickingPolicyModel.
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
            // Sits outside the try block, so an out-of-range position escapes to the caller
            // unlogged.
            PickingPolicyModel item = _lstPickingPolicyModels[position];
            ShippingPolicyDialogAdapterViewHolder holder = null;
            try
            {
                // Check to see if view is null. If so, we have to inflate it.
                // ListView asks us to recycle the view for us.
                if (view != null)
                    holder = view.Tag as ShippingPolicyDialogAdapterViewHolder;

                // Fresh rows are inflated and their views cached, styled and tinted once; recycled
                // rows skip this and only rebind below.
                if (holder == null)
                {
                    holder = new ShippingPolicyDialogAdapterViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.adapter_title_dialog, null);
                    holder.txtShippingPolicy = view.FindViewById<TextView>(Resource.Id.txtTitle);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.txtShippingPolicy.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    // Attached only for a new row; removing first guarantees the TextView ends
                    // with one subscription.
                    holder.txtShippingPolicy.Click -= TxtShippingPolicy_Click;
                    holder.txtShippingPolicy.Click += TxtShippingPolicy_Click;

                    view.Tag = holder;
                }

                // Stored anew on each bind because a reused row can now stand for a different
                // entry.
                holder.txtShippingPolicy.Tag = position;
                // The displayed text comes from Value, and selection from the lowercase isSelected
                // property.
                holder.txtShippingPolicy.Text = item.Value;

                if (item.isSelected)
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

        void TxtShippingPolicy_Click(object sender, EventArgs e)
        {
            try
            {
                // Reads back the position written during the latest GetView for this row.
                int position = (int)((sender as TextView).Tag);
                // Each lambda call sets isSelected to false and evaluates to false, so every
                // policy is deselected and FindAll's result is empty and unused.
                _lstPickingPolicyModels.FindAll(x => x.isSelected = false);
                // Example: policies P0 and P1 with P0 selected; tapping P1 clears both, marks P1,
                // calls AddShippingPolicy with P1 and redraws so only P1 shows the tick. Tapping
                // P1 again repeats the same steps.
                _lstPickingPolicyModels[position].isSelected = true;
                _shippingPolicyDialogFrg.AddShippingPolicy(_lstPickingPolicyModels[position]);
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Swaps the list and fragment references and redraws; exceptions are logged rather than
        /// thrown.
        /// </summary>
        public void UpdateItem(List<PickingPolicyModel> lstPickingPolicyModels, ShippingPolicyDialogFragment shippingPolicyDialogFrg)
        {
            try
            {
                _lstPickingPolicyModels = lstPickingPolicyModels;
                _shippingPolicyDialogFrg = shippingPolicyDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Each row keeps one of these in View.Tag, which accepts only Java objects.
    /// </summary>
    class ShippingPolicyDialogAdapterViewHolder : Java.Lang.Object
    {
        //Your adapter views to re-use
        public TextView txtShippingPolicy { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
