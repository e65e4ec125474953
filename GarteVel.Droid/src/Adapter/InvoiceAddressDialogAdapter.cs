/*
 * Lists invoice address titles inside an invoice address dialog fragment and forwards the tapped
 * one to the fragment's AddInvoiceAddress. GetView inflates the spinner-item layout once per new
 * row and caches its TextView in a holder stored in the row's Tag. Recycled rows reuse that
 * holder. On each bind, GetView writes the row position into the TextView's Tag, and the click
 * handler later reads it back to index the current list. UpdateItem replaces both the list and the
 * fragment reference, then triggers a redraw.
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
    public class InvoiceAddressDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        private Activity _context;
        private List<BaseTitleModel> _lstInvoiceAddress;
        private InvoiceAddressDialogFragment _invoiceAddressDialogFrg;

        public InvoiceAddressDialogAdapter(Activity context, List<BaseTitleModel> lstInvoiceAddress, InvoiceAddressDialogFragment invoiceAddressDialogFrg)
        {
            _context = context;
            _lstInvoiceAddress = lstInvoiceAddress;
            _invoiceAddressDialogFrg = invoiceAddressDialogFrg;
        }


        /// <summary>
        /// Gives null only when the list field is null; otherwise it indexes the list directly.
        /// </summary>
        public override BaseTitleModel this[int position] { get { if (_lstInvoiceAddress != null) { return _lstInvoiceAddress[position]; } return null; } }

        public override int Count { get { return _lstInvoiceAddress.Count; } }

        /// <summary>
        /// The adapter identifies items by position alone, so this returns the position rather than
        /// the model.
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
            // Looked up before the try, so an index outside the list escapes to the caller.
            BaseTitleModel item = _lstInvoiceAddress[position];
            InvoiceAddressDialogAdapterViewHolder holder = null;
            try
            {
                if (row != null)
                {
                    // Any row without this holder type in its Tag is treated as new and replaced
                    // by a freshly inflated one.
                    holder = row.Tag as InvoiceAddressDialogAdapterViewHolder;
                }

                if (holder == null)
                {
                    holder = new InvoiceAddressDialogAdapterViewHolder();

                    row = LayoutInflater.From(_context).Inflate(Resource.Layout.layoutspinneritem, null);

                    holder.txtInvoiceAddress = row.FindViewById<TextView>(Resource.Id.txtitem);
                    holder.txtInvoiceAddress.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                    // The click hookup happens once per inflated row, and the -= before += guards
                    // against a double subscription.
                    holder.txtInvoiceAddress.Click -= TxtInvoiceAddress_Click;
                    holder.txtInvoiceAddress.Click += TxtInvoiceAddress_Click;

                    row.Tag = holder;
                }

                // Rewritten on every bind, because a recycled TextView may have carried another
                // position. For example, a view reused from row 1 for row 4 now yields item 4 when
                // tapped.
                holder.txtInvoiceAddress.Tag = position;
                holder.txtInvoiceAddress.Text = item.Title;
            }
            catch (Exception ex) { ex.LogException(); }
            return row;
        }

        private void TxtInvoiceAddress_Click(object sender, EventArgs e)
        {
            try
            {
                // Turns the stored Tag back into the row index, then sends that list entry to the
                // fragment.
                int position = (int)((sender as TextView).Tag);
                _invoiceAddressDialogFrg.AddInvoiceAddress(_lstInvoiceAddress[position]);
            }
            catch (Exception ex) { ex.LogException(); }
        }

        public void UpdateItem(List<BaseTitleModel> lstInvoiceAddress, InvoiceAddressDialogFragment invoiceAddressdialogfrg)
        {
            try
            {
                _lstInvoiceAddress = lstInvoiceAddress;
                _invoiceAddressDialogFrg = invoiceAddressdialogfrg;
                // Asks the list view to rebuild its rows from the new list.
                NotifyDataSetChanged();
            }
            catch(Exception ex) { ex.LogException(); }
        }
    }

    class InvoiceAddressDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtInvoiceAddress { get; set; }
    }
}
