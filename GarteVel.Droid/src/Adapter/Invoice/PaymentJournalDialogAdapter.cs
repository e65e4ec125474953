/*
 * Supplies the rows of a payment-journal list in a dialog, showing each title with a check image
 * only on the selected entry. It reuses row views through a holder kept in the row's Tag, and the
 * text view's Tag holds the row position. A tap sets IsSelected on the tapped entry alone, calls
 * PaymentJournalDialogFragment.AddPaymentJounral and redraws the list so the check mark moves at
 * once. UpdateItem replaces the list and fragment and redraws.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments.Invoice;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class PaymentJournalDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        Android.App.Activity _context;
        List<BaseTitleModel> _lstPaymentJournalsModels;
        PaymentJournalDialogFragment _paymentJournalsDialogFragment;

        public PaymentJournalDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstPaymentJournalsModels, PaymentJournalDialogFragment paymentJournalsDialogFragment)
        {
            _context = context;
            _lstPaymentJournalsModels = lstPaymentJournalsModels;
            _paymentJournalsDialogFragment = paymentJournalsDialogFragment;
        }

        /// <summary>
        /// The position is returned both as the item and as its id. The indexer yields null for a
        /// null list, but Count reads the list directly.
        /// </summary>
        public override BaseTitleModel this[int position] { get { return _lstPaymentJournalsModels?[position]; } }
        public override int Count { get { return _lstPaymentJournalsModels.Count; } }
        public override Java.Lang.Object GetItem(int position) { return position; }
        public override long GetItemId(int position) { return position; }

        public void UpdateItem(List<BaseTitleModel> lstPaymentJournalsModels, PaymentJournalDialogFragment paymentJournalsDialogFragment)
        {
            try
            {
                _lstPaymentJournalsModels = lstPaymentJournalsModels;
                _paymentJournalsDialogFragment = paymentJournalsDialogFragment;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            var lstPaymentJournalsModel = _lstPaymentJournalsModels[position];
            PaymentJournalDialogAdapterViewHolder holder = null;

            try
            {
                // Views inflated here have their holder in Tag. A convertView without one is
                // replaced by a freshly inflated row.
                if (view != null)
                    holder = view.Tag as PaymentJournalDialogAdapterViewHolder;

                if (holder == null)
                {
                    holder = new PaymentJournalDialogAdapterViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.row_payment_journal, null);
                    holder.txtPaymentJounral = view.FindViewById<TextView>(Resource.Id.txtPaymentJounral);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.txtPaymentJounral.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    // The check image is tinted with the same colour as the top navigation bar.
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    // Unsubscribing before subscribing keeps the click handler attached once per
                    // text view.
                    holder.txtPaymentJounral.Click -= TxtPaymentJounral_Click;
                    holder.txtPaymentJounral.Click += TxtPaymentJounral_Click;
                    view.Tag = holder;
                }

                // Set on every bind so that a reused row reports the position it currently
                // displays, not the one it was created for.
                holder.txtPaymentJounral.Tag = position;
                holder.txtPaymentJounral.Text = lstPaymentJournalsModel.Title;
                // Gone rather than Invisible, so unselected rows reserve no space for the image.
                holder.imgSelect.Visibility = lstPaymentJournalsModel.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        private void TxtPaymentJounral_Click(object sender, EventArgs e)
        {
            try
            {
                // The position is recovered from the tapped text view's Tag, which GetView last
                // set.
                int position = (int)((TextView)sender).Tag;

                // The lambda assigns false and also returns false, so FindAll walks every element,
                // clearing each flag, and yields an empty list that is ignored.
                _lstPaymentJournalsModels.FindAll(x => x.IsSelected = false);

                _lstPaymentJournalsModels[position].IsSelected = true;

                // The fragment is given the model object itself, so it sees the same IsSelected
                // value that was just set.
                _paymentJournalsDialogFragment.AddPaymentJounral(_lstPaymentJournalsModels[position]);
                // The redraw after the fragment call makes GetView show the check image only on
                // the newly selected row.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    class PaymentJournalDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtPaymentJounral { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
