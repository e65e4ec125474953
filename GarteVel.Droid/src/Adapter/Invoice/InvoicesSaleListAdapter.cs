/*
 * Lists sale invoices in a RecyclerView, one rowInvoicesSale card per InvoiceSaleModel. The
 * adapter holds only the activity and the model list. It hands each row's model to
 * InvoiceSaleListViewHolder.BindData, chosen by position.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Helper;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class InvoicesSaleListAdapter : RecyclerView.Adapter
    {
        Android.App.Activity _context;
        List<InvoiceSaleModel> _invoiceSaleModels;

        public InvoicesSaleListAdapter(Android.App.Activity context, List<InvoiceSaleModel> invoiceSaleModels)
        {
            _context = context;
            _invoiceSaleModels = invoiceSaleModels;
        }

        /// <summary>
        /// Follows whichever list UpdateItem stored last.
        /// </summary>
        public override int ItemCount => _invoiceSaleModels.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                var anounceHolder = holder as InvoiceSaleListViewHolder;
                anounceHolder.BindData(_invoiceSaleModels[position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the list reference and redraws all rows. An exception raised while doing so is
        /// logged, not thrown on.
        /// </summary>
        public void UpdateItem(List<InvoiceSaleModel> invoiceSaleModels)
        {
            try
            {
                _invoiceSaleModels = invoiceSaleModels;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.rowInvoicesSale, parent, false);
            // The holder receives the activity context along with the inflated row.
            return new InvoiceSaleListViewHolder(itemView, _context);
        }

    }
}
