/*
 * Fills a ListView in the sales person dialog with each SalePersonModel's Title. Each row's
 * TextView carries its position in its tag, and a tap passes the matching model to the dialog
 * fragment's AddSalesPerson. UpdateItem replaces the list and the fragment and redraws the rows.
 */
using System;
using System.Collections.Generic;
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments.Invoice;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Invoice
{
    using Activity = Android.App.Activity;
    public class InvoicesSalesPersonDialogAdapter : BaseAdapter<SalePersonModel>
    {
        Activity _context;
        List<SalePersonModel> _lstSalesPerson;
        InvoicesSalesPersonDialogFragment _invoicesSalesPersonDialogFragment;

        public InvoicesSalesPersonDialogAdapter(Activity context, List<SalePersonModel> lstSalesPerson, InvoicesSalesPersonDialogFragment invoicesSalesPersonDialogFragment)
        {
            _context = context;
            _lstSalesPerson = lstSalesPerson;
            _invoicesSalesPersonDialogFragment = invoicesSalesPersonDialogFragment;
        }

        /// <summary>
        /// Returns null when the list is null, but Count and GetView would throw in that case, so
        /// the list must be set before the adapter is shown.
        /// </summary>
        public override SalePersonModel this[int position]
        {
            get
            {
                if (_lstSalesPerson != null)
                {
                    return _lstSalesPerson[position];
                }

                return null;
            }
        }

        public override int Count
        {
            get { return _lstSalesPerson.Count; }
        }

        public override long GetItemId(int position)
        {

            // The position serves as the row id, so ids follow list order rather than the item.
            return position;
        }

        public void UpdateItem(List<SalePersonModel> lstSalesPerson, InvoicesSalesPersonDialogFragment invoicesSalesPersonDialogFragment)
        {
            try
            {
                _lstSalesPerson = lstSalesPerson;
                _invoicesSalesPersonDialogFragment = invoicesSalesPersonDialogFragment;
                NotifyDataSetChanged();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // Read before the try block, so a position outside the list throws out of GetView
            // instead of being logged.
            var item = _lstSalesPerson[position];

            InvoicesSalesPersonaDialogAdapterViewHolder holder = null;

            try
            {
                if (view != null)
                    holder = view.Tag as InvoicesSalesPersonaDialogAdapterViewHolder;

                if (holder == null)
                {
                    holder = new InvoicesSalesPersonaDialogAdapterViewHolder();

                    view =
                        LayoutInflater.From(_context).Inflate(Resource.Layout.row_invoice_sales_person_dialog, null);

                    holder.txtSalesPerson = view.FindViewById<TextView>(Resource.Id.txtSalesPerson);
                    holder.txtSalesPerson.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    view.Tag = holder;
                }

                // Updated on every call so that a recycled row's tap resolves to the item it shows
                // now.
                holder.txtSalesPerson.Tag = position;
                // This runs on every GetView, including for reused views; removing the handler
                // first keeps exactly one subscription per TextView.
                holder.txtSalesPerson.Click -= TxtSalesPerson_Click;
                holder.txtSalesPerson.Click += TxtSalesPerson_Click;
                holder.txtSalesPerson.Text = item.Title;
            }
            catch (Exception e)
            {
                e.LogException();
            }
            return view;
        }

        private void TxtSalesPerson_Click(object sender, EventArgs e)
        {
            try
            {
                // The position comes from the tapped view's tag, and the model is looked up in the
                // current list at tap time, so a list swapped in by UpdateItem is honoured.
                int pos = (int)(sender as TextView).Tag;

                _invoicesSalesPersonDialogFragment.AddSalesPerson(_lstSalesPerson[pos]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Cached row view stored in the row's Tag; it derives from Java.Lang.Object so that it can
        /// be set as an Android view tag.
        /// </summary>
        private class InvoicesSalesPersonaDialogAdapterViewHolder : Java.Lang.Object
        {
            public TextView txtSalesPerson { get; set; }
        }
    }
}
