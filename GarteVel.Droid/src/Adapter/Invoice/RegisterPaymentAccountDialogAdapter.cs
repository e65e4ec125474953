/*
 * Supplies the rows of an account-picking list for registering a payment, reusing the shared
 * payment-journal row layout. Each row shows a title, with a check image only where IsSelected is
 * true. A holder kept in the row's Tag avoids repeated view lookups, and the text view's Tag
 * carries the position for the click handler. A tap clears every selection, marks the tapped
 * account and passes it to RegisterPaymentAccountDialogFragment.AddAccount. UpdateItem swaps the
 * list and fragment and redraws.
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
    public class RegisterPaymentAccountDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        Android.App.Activity _context;
        List<BaseTitleModel> _lstRegisterPaymentAccount;
        RegisterPaymentAccountDialogFragment _registerPaymentAccountDialogFragment;

        public RegisterPaymentAccountDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstRegisterPaymentAccount, RegisterPaymentAccountDialogFragment registerPaymentAccountDialogFragment)
        {
            _context = context;
            _lstRegisterPaymentAccount = lstRegisterPaymentAccount;
            _registerPaymentAccountDialogFragment = registerPaymentAccountDialogFragment;
        }

        /// <summary>
        /// Items and ids are the positions themselves. A null list gives null from the indexer
        /// through ?., while Count reads the list without that check.
        /// </summary>
        public override BaseTitleModel this[int position] { get { return _lstRegisterPaymentAccount?[position]; } }
        public override int Count { get { return _lstRegisterPaymentAccount.Count; } }
        public override Java.Lang.Object GetItem(int position) { return position; }
        public override long GetItemId(int position) { return position; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            var lstRegisterAccountModel = _lstRegisterPaymentAccount[position];
            RegisterPaymentAccountViewHolder holder = null;

            try
            {
                // If the recycled view has no holder of this type in its Tag, a new row is
                // inflated instead of using it.
                if (view != null)
                    holder = view.Tag as RegisterPaymentAccountViewHolder;

                if (holder == null)
                {
                    holder = new RegisterPaymentAccountViewHolder();
                    // The same row layout and view ids as the journal dialogs are used, so the
                    // text view's id name does not match this list.
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.row_payment_journal, null);
                    holder.txtRegisterPayment = view.FindViewById<TextView>(Resource.Id.txtPaymentJounral);
                    holder.txtRegisterPayment.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    // Removing before adding means the text view never carries two copies of the
                    // handler.
                    holder.txtRegisterPayment.Click -= TxtRegisterPayment_Click;
                    holder.txtRegisterPayment.Click += TxtRegisterPayment_Click;
                    view.Tag = holder;
                }

                // The position is refreshed on each bind because a reused row can move to another
                // entry. TxtRegisterPayment_Click unboxes this value.
                holder.txtRegisterPayment.Tag = position;
                holder.txtRegisterPayment.Text = lstRegisterAccountModel.Title;
                holder.imgSelect.Visibility = lstRegisterAccountModel.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        private void TxtRegisterPayment_Click(object sender, EventArgs e)
        {
            try

            {
                // The cast to int works because GetView stores a boxed int in Tag.
                int position = (int)((TextView)sender).Tag;

                // The assignment inside the predicate sets every item's flag to false and returns
                // false, so the list returned by FindAll is empty and is not used.
                _lstRegisterPaymentAccount.FindAll(x => x.IsSelected = false);

                // After the clear, only the tapped entry is marked, giving a single selection.
                _lstRegisterPaymentAccount[position].IsSelected = true;

                // The fragment receives the model instance from this list.
                _registerPaymentAccountDialogFragment.AddAccount(_lstRegisterPaymentAccount[position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the list and the fragment that receives taps together, then asks the list to
        /// redraw with the new data.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstRegisterPaymentAccount, RegisterPaymentAccountDialogFragment registerPaymentAccountDialogFragment)
        {
            try
            {
                _lstRegisterPaymentAccount = lstRegisterPaymentAccount;
                _registerPaymentAccountDialogFragment = registerPaymentAccountDialogFragment;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// The holder derives from Java.Lang.Object so it can sit in View.Tag.
    /// </summary>
    class RegisterPaymentAccountViewHolder : Java.Lang.Object
    {
        public TextView txtRegisterPayment { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
