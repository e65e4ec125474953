/*
 * Presents payment terms titles as a single-choice list for a payment terms dialog fragment. Rows
 * reuse the spinner-item layout, showing a Title and a tinted select image. The image is visible
 * only for models whose IsSelected flag is set. A holder cached in each row's Tag avoids repeated
 * view lookups, and the TextView's Tag stores the row position for the shared click handler. A tap
 * clears all flags, marks the tapped model, passes it to the fragment's AddPaymentTerms and
 * redraws. UpdateItem swaps the list and fragment and redraws.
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
    public class PaymentTermsDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        private Activity _context;
        private List<BaseTitleModel> _lstPaymentTermsModels;
        private PaymentTermsDialogFragment _paymentTermsDialogFrg;

        public PaymentTermsDialogAdapter(Activity context, List<BaseTitleModel> lstPaymentTermsModels, PaymentTermsDialogFragment paymentTermsDialogFrg)
        {
            _context = context;
            _lstPaymentTermsModels = lstPaymentTermsModels;
            _paymentTermsDialogFrg = paymentTermsDialogFrg;
        }

        /// <summary>
        /// Null comes back only when the list field is null; otherwise the list is indexed
        /// directly.
        /// </summary>
        public override BaseTitleModel this[int position] { get { if (_lstPaymentTermsModels != null) { return _lstPaymentTermsModels[position]; } return null; } }

        public override int Count { get { return _lstPaymentTermsModels.Count; } }

        /// <summary>
        /// The position, not the model, is returned here; the indexer gives the model.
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
            // Retrieved before the try block, so a bad index surfaces to the caller.
            BaseTitleModel item = _lstPaymentTermsModels[position];
            PaymentTermsDialogAdapterViewHolder holder = null;
            try
            {
                if (row != null)
                {
                    // If the recycled row's Tag holds a different type, the cast gives null and a
                    // new row is inflated below.
                    holder = row.Tag as PaymentTermsDialogAdapterViewHolder;
                }

                if (holder == null)
                {
                    holder = new PaymentTermsDialogAdapterViewHolder();

                    row = LayoutInflater.From(_context).Inflate(Resource.Layout.layoutspinneritem, null);

                    holder.txtPaymentTerms = row.FindViewById<TextView>(Resource.Id.txtitem);
                    holder.imgSelect = row.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.txtPaymentTerms.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    // Colour tint and font are applied once per inflated row and persist through
                    // recycling.
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    // Attached only at inflation, with -= first to prevent double subscription.
                    // The handler learns its row from Tag, so it never needs rebinding.
                    holder.txtPaymentTerms.Click -= TxtPaymentTerms_Click;
                    holder.txtPaymentTerms.Click += TxtPaymentTerms_Click;

                    row.Tag = holder;
                }

                // Refreshed on every bind, because a recycled view may still hold the position of
                // the row it showed before.
                holder.txtPaymentTerms.Tag = position;
                holder.txtPaymentTerms.Text = item.Title;
                // Gone removes the image from layout when the item is not selected.
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex) { ex.LogException(); }
            return row;
        }

        private void TxtPaymentTerms_Click(object sender, EventArgs e)
        {
            try
            {
                int position = (int)((sender as TextView).Tag);
                // Each pass of the predicate sets IsSelected to false, so every item ends up
                // cleared. The list that FindAll returns is unused.
                _lstPaymentTermsModels.FindAll(x => x.IsSelected = false);
                // Leaves the tapped row as the only selected item. For example, tapping row 0
                // while row 2 is marked clears row 2 and marks row 0.
                _lstPaymentTermsModels[position].IsSelected = true;
                _paymentTermsDialogFrg.AddPaymentTerms(_lstPaymentTermsModels[position]);
                // Rebinds visible rows so the checkmark appears on the tapped row alone.
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }

        public void UpdateItem(List<BaseTitleModel> lstPaymentTermsModels, PaymentTermsDialogFragment paymentTermsDialogFrg)
        {
            try
            {
                // Any IsSelected flags already set in the incoming list show as checkmarks after
                // the redraw.
                _lstPaymentTermsModels = lstPaymentTermsModels;
                _paymentTermsDialogFrg = paymentTermsDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }

    class PaymentTermsDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtPaymentTerms { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
