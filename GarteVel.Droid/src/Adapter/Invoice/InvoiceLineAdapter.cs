/*
 * Shows an invoice in a RecyclerView as one row per invoice line, followed by one footer row with
 * the invoice's untaxed amount, taxes and total. The adapter reports one more item than the line
 * list holds. GetItemViewType gives the footer type to the position equal to the list count and
 * the line type to every other position. OnCreateViewHolder inflates the matching layout into
 * InvoiceLineFooterViewHolder or InvoiceLineBaseViewHolder, and OnBindViewHolder passes either the
 * invoice or the line at that position to the holder's BindData. UpdateItem replaces the invoice
 * and the lines together and redraws every row.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Models;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class InvoiceLineAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The activity is passed on to both holder types, which use it to load fonts and string
        /// resources.
        /// </summary>
        private Android.App.Activity _context;
        private List<InvoiceLineModel> _lstOrderline;
        private InvoiceModel _objInvoice;

        /// <summary>
        /// These view-type codes are compared in GetItemViewType, OnBindViewHolder and
        /// OnCreateViewHolder. LAYOUT_CHILD is also added in ItemCount as the footer's slot, so
        /// giving it any value other than 1 would change the number of rows.
        /// </summary>
        private static int LAYOUT_FOOTER = 0;
        private static int LAYOUT_CHILD = 1;

        public InvoiceLineAdapter(Android.App.Activity context, InvoiceModel objInvoice, List<InvoiceLineModel> lstOrderline)
        {
            try
            {
                _context = context;
                _lstOrderline = lstOrderline;
                _objInvoice = objInvoice;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Reassigned to the footer holder each time the footer row is bound.
        /// </summary>
        private InvoiceLineFooterViewHolder invoiceLineFooterViewHolder = null;

        public override int ItemCount
        {
            get
            {
                // With 3 lines this returns 4: positions 0 to 2 are lines and position 3 is the
                // footer. An empty list gives 1, so only the footer shows.
                return _lstOrderline.Count + LAYOUT_CHILD;
            }
        }

        public override int GetItemViewType(int position)
        {
            try
            {
                // Only the last position, which equals the line count, is the footer. Every lower
                // position indexes a real line.
                return position == _lstOrderline.Count ? LAYOUT_FOOTER : LAYOUT_CHILD;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return position;
        }

        /// <summary>
        /// Both the invoice and the lines are replaced before NotifyDataSetChanged. The rebind then
        /// refreshes the footer totals as well as the line rows.
        /// </summary>
        public void UpdateItem(InvoiceModel objInvoice, List<InvoiceLineModel> lstOrderline)
        {
            try
            {
                _objInvoice = objInvoice;
                _lstOrderline = lstOrderline;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The type is worked out again from the position, so the branch below matches the
                // holder that OnCreateViewHolder built for that type.
                int viewType = GetItemViewType(position);

                if (viewType == LAYOUT_FOOTER)
                {
                    invoiceLineFooterViewHolder = holder as InvoiceLineFooterViewHolder;
                    invoiceLineFooterViewHolder.BindData(_objInvoice);
                    return;
                }
                // For line rows the position is below the list count, so indexing _lstOrderline
                // stays in range.
                if (viewType == LAYOUT_CHILD)
                {
                    ((InvoiceLineBaseViewHolder)holder).BindData(_lstOrderline[position]);
                    return;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == LAYOUT_FOOTER)
            {
                // Passing the parent with attachToRoot false gives the row the parent's layout
                // params and leaves attaching to the RecyclerView.
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_invoice_footer, parent, false);
                return new InvoiceLineFooterViewHolder(v, _context);
            }
            else if (viewType == LAYOUT_CHILD)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_invoice_line_item, parent, false);
                return new InvoiceLineBaseViewHolder(v, _context);
            }
            return null;
        }

        /// <summary>
        /// Footer row. Its constructor styles the title and value views once, and BindData rewrites
        /// only the three value texts on each bind.
        /// </summary>
        public class InvoiceLineFooterViewHolder : RecyclerView.ViewHolder
        {
            private Android.App.Activity _context;
            private InvoiceModel _objInvoice;

            public TextView txtUntaxedAmountValue { get; set; }
            public TextView txtTaxesValue { get; set; }
            public TextView txtTotalValue { get; set; }

            /// <summary>
            /// Only the value views are kept as properties because only they change per bind. The
            /// title views are styled here and then dropped.
            /// </summary>
            public InvoiceLineFooterViewHolder(View v, Android.App.Activity context) : base(v)
            {
                try
                {
                    _context = context;

                    TextView txtUntaxedAmountTitle = v.FindViewById<TextView>(Resource.Id.txtUntaxedAmountTitle);
                    TextView txtTaxesTitle = v.FindViewById<TextView>(Resource.Id.txtTaxesTitle);
                    TextView txtTotalTitle = v.FindViewById<TextView>(Resource.Id.txtTotalTitle);
                    txtUntaxedAmountValue = v.FindViewById<TextView>(Resource.Id.txtUntaxedAmountValue);
                    txtTaxesValue = v.FindViewById<TextView>(Resource.Id.txtTaxesValue);
                    txtTotalValue = v.FindViewById<TextView>(Resource.Id.txtTotalValue);

                    txtUntaxedAmountTitle.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtTaxesTitle.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtTotalTitle.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtUntaxedAmountValue.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtTaxesValue.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtTotalValue.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);

                    // The total title and value are coloured with Utils.TopNavBackgroundColor so
                    // they stand apart from the other two amounts.
                    txtTotalTitle.SetTextColor(Utils.TopNavBackgroundColor);
                    txtTotalValue.SetTextColor(Utils.TopNavBackgroundColor);

                    // The delivered label in the footer layout is only given the medium font and
                    // is never filled from the invoice.
                    TextView txtDeliverd = v.FindViewById<TextView>(Resource.Id.txtDelivered);
                    txtDeliverd.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            public void BindData(InvoiceModel objInvoice)
            {
                try
                {
                    _objInvoice = objInvoice;

                    // Each amount is shown as the rupee sign, a space and the value as
                    // string.Format renders it by default, with no fixed number of decimals. For
                    // example, an AmountTotal of 1250.5 shows as "₹ 1250.5".
                    txtUntaxedAmountValue.Text = string.Format("{0} {1}", "₹", objInvoice.AmountUnTax);
                    txtTaxesValue.Text = string.Format("{0} {1}", "₹", objInvoice.AmountTax);
                    txtTotalValue.Text = string.Format("{0} {1}", "₹", objInvoice.AmountTotal);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }
    }

    /// <summary>
    /// Row for a single invoice line. The constructor looks up and styles the views once, and
    /// BindData fills them from one InvoiceLineModel.
    /// </summary>
    public class InvoiceLineBaseViewHolder : RecyclerView.ViewHolder
    {
        private Android.App.Activity _context;
        private InvoiceLineModel _item;

        public InvoiceLineBaseViewHolder(View v, Android.App.Activity context) : base(v)
        {
            try
            {
                _context = context;

                this.txtProductName = v.FindViewById<TextView>(Resource.Id.txtArticle);
                this.txtUnitPriceTaxes = v.FindViewById<TextView>(Resource.Id.txtUnitPriceTaxes);
                this.txtProductQuantity = v.FindViewById<TextView>(Resource.Id.txtProductQuantity);
                this.txtDiscount = v.FindViewById<TextView>(Resource.Id.txtDiscount);
                this.txtSubTotal = v.FindViewById<TextView>(Resource.Id.txtSubTotal);
                TextView txtUnitSoldDot = v.FindViewById<TextView>(Resource.Id.txtUnitSoldDot);
                // The dot view in the shared line layout is hidden in every row this holder
                // builds.
                txtUnitSoldDot.Visibility = ViewStates.Gone;

                // The product name uses the medium font and the subtotal the bold font. The unit
                // price, quantity and discount use the regular font.
                txtProductName.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtSubTotal.SetTypeface(FontFactory.GetRobotoBold(context), TypefaceStyle.Normal);
                txtUnitPriceTaxes.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
                txtProductQuantity.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
                txtDiscount.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public TextView txtProductName { get; set; }
        public TextView txtUnitPriceTaxes { get; set; }
        public TextView txtProductQuantity { get; set; }
        public TextView txtDiscount { get; set; }
        public TextView txtSubTotal { get; set; }

        public void BindData(InvoiceLineModel item)
        {
            try
            {
                // The model is stored, then the view texts are set from it.
                _item = item;

                txtProductName.Text = _item.ProductName;
                // Each label row follows the pattern "<resource label> : <value>". For example, a
                // Discount of 10 shows as "<label> : 10".
                txtDiscount.Text = string.Format("{0} : {1}", _context.Resources.GetString(Resource.String.lbldiscountandqty), _item.Discount.ToString());
                txtSubTotal.Text = string.Format("{0} {1}", "₹", _item.PriceSubtotal);
                txtProductQuantity.Text = string.Format("{0} : {1}", _context.Resources.GetString(Resource.String.lblsubtotal), _item.Quantity.ToString());
                // Here the rupee sign is placed inside the value part, so a PriceUnit of 99 shows
                // as "<label> : ₹ 99".
                txtUnitPriceTaxes.Text = string.Format("{0} : {1}", _context.Resources.GetString(Resource.String.lblunit_a_tax), "₹ " + _item.PriceUnit.ToString());
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
