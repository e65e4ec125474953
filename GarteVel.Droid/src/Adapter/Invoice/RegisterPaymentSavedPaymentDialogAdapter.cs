/*
 * Supplies the rows of a saved-payment list in a dialog as plain title rows in the shared
 * payment-journal layout, with no check image and no selection state. A holder stored in the row's
 * Tag keeps the text view between reuses, and the text view's Tag holds the displayed position. A
 * tap looks up the entry at that position and passes it straight to
 * RegisterPaymentSavedPaymentDialogFragment.AddToken. UpdateItem swaps the list and fragment and
 * redraws.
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
    public class RegisterPaymentSavedPaymentDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        Android.App.Activity _context;
        List<BaseTitleModel> _lstRegisterPaymentSaved;
        RegisterPaymentSavedPaymentDialogFragment _registerPaymentSavedPaymentDialogFragment;

        public RegisterPaymentSavedPaymentDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstRegisterPaymentSaved, RegisterPaymentSavedPaymentDialogFragment registerPaymentSavedPaymentDialogFragment)
        {
            _context = context;
            _lstRegisterPaymentSaved = lstRegisterPaymentSaved;
            _registerPaymentSavedPaymentDialogFragment = registerPaymentSavedPaymentDialogFragment;
        }

        /// <summary>
        /// Position doubles as item and id. The indexer returns null for a null list through ?.,
        /// while Count reads the list directly.
        /// </summary>
        public override BaseTitleModel this[int position] { get { return _lstRegisterPaymentSaved?[position]; } }
        public override int Count { get { return _lstRegisterPaymentSaved.Count; } }
        public override Java.Lang.Object GetItem(int position) { return position; }
        public override long GetItemId(int position) { return position; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            var lstRegisterAccountModel = _lstRegisterPaymentSaved[position];
            RegisterPaymentSavePaymentViewHolder holder = null;

            try
            {

                // A holder found in Tag lets the row be reused. Otherwise a new row is inflated
                // and its holder attached.
                if (view != null)
                    holder = view.Tag as RegisterPaymentSavePaymentViewHolder;

                if (holder == null)
                {
                    holder = new RegisterPaymentSavePaymentViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.row_payment_journal, null);
                    // Only the text view of the shared layout is looked up, so its check image is
                    // never touched by this adapter.
                    holder.txtToken = view.FindViewById<TextView>(Resource.Id.txtPaymentJounral);
                    holder.txtToken.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    // Unsubscribe-then-subscribe keeps a single click handler on each text view.
                    holder.txtToken.Click -= TxtToken_Click;
                    holder.txtToken.Click += TxtToken_Click;
                    view.Tag = holder;
                }

                // Rewritten on every bind so that a reused row passes its current position to
                // TxtToken_Click.
                holder.txtToken.Tag = position;
                holder.txtToken.Text = lstRegisterAccountModel.Title;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        private void TxtToken_Click(object sender, EventArgs e)
        {
            try
            {
                // GetView stores the position as a boxed int, so it unboxes directly here.
                int position = (int)((TextView)sender).Tag;
                // No IsSelected flags are changed here. The entry is handed over as is.
                _registerPaymentSavedPaymentDialogFragment.AddToken(_lstRegisterPaymentSaved[position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the list and the fragment that receives taps, then redraws so the rows reflect
        /// the new list.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstRegisterPaymentSaved, RegisterPaymentSavedPaymentDialogFragment registerPaymentSavedPaymentDialogFragment)
        {
            try
            {
                _lstRegisterPaymentSaved = lstRegisterPaymentSaved;
                _registerPaymentSavedPaymentDialogFragment = registerPaymentSavedPaymentDialogFragment;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Derives from Java.Lang.Object so it can be stored in View.Tag. It holds only the title view
    /// because these rows show no check image.
    /// </summary>
    class RegisterPaymentSavePaymentViewHolder : Java.Lang.Object
    {
        public TextView txtToken { get; set; }
    }
}
