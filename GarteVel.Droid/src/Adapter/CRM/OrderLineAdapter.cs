/*
 * Lists a quotation's order lines in a RecyclerView and adds one footer row with the quotation
 * totals. ItemCount, GetItemViewType and OnBindViewHolder rest on one rule: the position equal to
 * the line count is the footer, and every other position is a line. OnCreateViewHolder inflates a
 * layout for each view type and builds a holder that finds its text views and sets fonts once.
 * OnBindViewHolder then fills in the texts through that holder's BindData on every bind. Apart
 * from ItemCount, each method catches any exception and logs it through LogException instead of
 * letting it propagate.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.CRM
{
    using Activity = Android.App.Activity;
    /// <summary>
    /// Shows one row for each order line followed by a single footer with the quotation totals.
    /// With three lines the positions are 0 to 2 for lines and 3 for the footer.
    /// </summary>
    public class OrderLineAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The Activity handed to every holder. All holders load fonts from it, and row holders
        /// also read label strings from its resources.
        /// </summary>
        private Activity _context;
        /// <summary>
        /// The list object itself is stored, not copied, so its Count at each call decides where
        /// the footer falls. It must not be null, because ItemCount reads it outside any try/catch.
        /// </summary>
        private List<OrderLineModel> _lstOrderline;
        /// <summary>
        /// Supplies only the footer totals. A null value is allowed and makes the footer bind skip
        /// writing text.
        /// </summary>
        private QuotationModel _objQuotation;
        /// <summary>
        /// These are view-type codes. The footer code is 0, not a count.
        /// </summary>
        private static int LAYOUT_FOOTER = 0;
        /// <summary>
        /// Used both as the row view type and, in ItemCount, as the number of footer rows, so
        /// changing its value also changes the item count.
        /// </summary>
        private static int LAYOUT_CHILD = 1;
        /// <summary>
        /// Null until the footer is first bound. OnBindViewHolder overwrites it on each footer
        /// bind.
        /// </summary>
        OrderLineFooterViewHolder orderLineFooterViewHolder = null;

        #region Constructors

        public OrderLineAdapter(Activity context, QuotationModel objQuotation, List<OrderLineModel> lstOrderline)
        {
            try
            {
                _context = context;
                _lstOrderline = lstOrderline;
                _objQuotation = objQuotation;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Override Functions

        public override int ItemCount
        {
            // LAYOUT_CHILD equals 1, so this adds the one footer row. An empty list still shows
            // the footer alone.
            get { return _lstOrderline.Count + LAYOUT_CHILD; }
        }

        /// <summary>
        /// With two lines, position 2 yields the footer code 0, and positions 0 and 1 yield the row
        /// code 1.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            try
            {
                // Only the position just past the last line is the footer; this must agree with
                // ItemCount.
                return (position == _lstOrderline.Count) ? LAYOUT_FOOTER : LAYOUT_CHILD;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // Reached only if the lookup throws, for example when the list is null. The position
            // is then returned as the view type.
            return position;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Replaces both the quotation and the lines together and redraws everything, because the
        /// footer totals depend on the quotation.
        /// </summary>
        public void UpdateItem(QuotationModel objQuotation, List<OrderLineModel> lstOrderline)
        {
            try
            {
                _objQuotation = objQuotation;
                _lstOrderline = lstOrderline;
                // NotifyDataSetChanged rebinds every visible row, the footer included, so new
                // totals appear even when the number of lines stays the same.
                base.NotifyDataSetChanged();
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
                // The type is worked out again from the position instead of being read from the
                // holder. It matches the type the holder was created with as long as the list has
                // not been replaced without a notify call in between.
                int itemType = GetItemViewType(position);
                if (itemType == LAYOUT_FOOTER)
                {
                    // Keeps a reference to the most recently bound footer holder.
                    orderLineFooterViewHolder = holder as OrderLineFooterViewHolder;
                    // For a holder of any other type the as cast gives null, and the exception
                    // from this call is caught and logged below.
                    orderLineFooterViewHolder.BindData(_objQuotation);
                    return;
                }
                // Line positions index the list directly because the footer comes after every
                // line, so position 1 binds _lstOrderline[1].
                if (itemType == LAYOUT_CHILD)
                {
                    (holder as OrderLineBaseViewHolder).BindData(_lstOrderline[position]);
                }
            }
            catch (Exception ex)
            {

                ex.LogException();
            }
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            try
            {
                if (viewType == LAYOUT_FOOTER)
                {
                    // Passing parent with attachToRoot false lets the layout parameters from the
                    // XML apply, while RecyclerView attaches the view itself.
                    View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_orderline_footer, parent, false);
                    return new OrderLineFooterViewHolder(v, _context);
                }
                else if (viewType == LAYOUT_CHILD)
                {
                    View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_orderline, parent, false);
                    return new OrderLineBaseViewHolder(v, _context);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // Reached when inflation fails or the view type is neither 0 nor 1.
            return null;
        }
        #endregion

        /// <summary>
        /// Footer with untaxed amount, taxes, round-off and total, each prefixed with the rupee
        /// sign. The round-off row is always made visible here.
        /// </summary>
        public class OrderLineFooterViewHolder : RecyclerView.ViewHolder
        {
            private Android.App.Activity _context;
            private QuotationModel _objQuotation;
            public TextView txtUntaxedAmountValue { get; set; }
            public TextView txtRoundOffAmountValue { get; set; }
            public TextView txtTaxesValue { get; set; }
            public TextView txtTotalValue { get; set; }
            /// <summary>
            /// Finds the label and value views once. The labels stay local variables because
            /// nothing changes them later, while the value views are kept as properties for
            /// BindData. If an id is missing from the layout, the first call on that null view
            /// throws and the rest of the setup is skipped.
            /// </summary>
            public OrderLineFooterViewHolder(View v, Activity context) : base(v)
            {
                try
                {
                    _context = context;
                    Android.Widget.TextView txtUntaxedAmount = v.FindViewById<Android.Widget.TextView>(Resource.Id.txtUntaxedAmount);
                    Android.Widget.TextView txtTaxes = v.FindViewById<Android.Widget.TextView>(Resource.Id.txtTaxes);
                    Android.Widget.TextView txtTotal = v.FindViewById<Android.Widget.TextView>(Resource.Id.txtTotal);
                    txtUntaxedAmountValue = v.FindViewById<Android.Widget.TextView>(Resource.Id.txtUntaxedAmountValue);
                    txtRoundOffAmountValue = v.FindViewById<Android.Widget.TextView>(Resource.Id.txtRoundOffAmountValue);
                    Android.Widget.TextView txtRoundOffAmount = v.FindViewById<Android.Widget.TextView>(Resource.Id.txtRoundOffAmount);
                    txtTaxesValue = v.FindViewById<Android.Widget.TextView>(Resource.Id.txtTaxesValue);
                    txtTotalValue = v.FindViewById<Android.Widget.TextView>(Resource.Id.txtTotalValue);
                    Android.Widget.TextView txtUntaxedAmountLabel = v.FindViewById<Android.Widget.TextView>(Resource.Id.txtUntaxedAmountLabel);
                    // All nine label and value views share the Roboto Medium face.
                    txtUntaxedAmount.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtTaxes.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtTotal.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtUntaxedAmountValue.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtRoundOffAmount.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtRoundOffAmountValue.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtTaxesValue.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtTotalValue.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtUntaxedAmountLabel.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtRoundOffAmount.Visibility = ViewStates.Visible;
                    txtRoundOffAmountValue.Visibility = ViewStates.Visible;
                    // Only the total label and value take the Utils.TopNavBackgroundColor text
                    // colour, which sets them apart from the other footer rows.
                    txtTotal.SetTextColor(Utils.TopNavBackgroundColor);
                    txtTotalValue.SetTextColor(Utils.TopNavBackgroundColor);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
            public void BindData(QuotationModel objQuotation)
            {
                try
                {
                    _objQuotation = objQuotation;
                    // A null quotation leaves the footer with whatever text the layout or an
                    // earlier bind left in it.
                    if (_objQuotation != null)
                    {
                        // Each amount is interpolated without a format string, so the text after
                        // the rupee sign and a space is the value's default string form.
                        txtUntaxedAmountValue.Text = $"₹ {objQuotation.AmountUnTax}";
                        txtTaxesValue.Text = $"₹ {objQuotation.AmountTax}";
                        txtRoundOffAmountValue.Text = $"₹ {objQuotation.AmountRoundOff}";
                        txtTotalValue.Text = $"₹ {objQuotation.AmountTotal}";
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }
    }

    /// <summary>
    /// Row for one order line: product, unit price, quantity, discount, second discount and
    /// subtotal.
    /// </summary>
    public class OrderLineBaseViewHolder : RecyclerView.ViewHolder
    {
        #region Fields                       
        /// <summary>
        /// Used for fonts in the constructor and for the label strings in BindData.
        /// </summary>
        private Activity _context;
        private OrderLineModel _item;
        public TextView txtProductName { get; set; }
        public TextView txtUnitPriceTaxes { get; set; }
        public TextView txtProductQuantity { get; set; }
        public TextView txtDiscount { get; set; }
        public TextView txtSubTotal { get; set; }
        public TextView txtMultiDiscount { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Product name and subtotal get Roboto Bold, and the four detail lines get Roboto Regular.
        /// As in the footer, a missing view id stops the setup at its first use.
        /// </summary>
        public OrderLineBaseViewHolder(View v, Activity context) : base(v)
        {
            try
            {
                _context = context;
                txtProductName = v.FindViewById<TextView>(Resource.Id.txtProductName);
                txtUnitPriceTaxes = v.FindViewById<TextView>(Resource.Id.txtUnitPriceTaxes);
                txtProductQuantity = v.FindViewById<TextView>(Resource.Id.txtProductQuantity);
                txtDiscount = v.FindViewById<TextView>(Resource.Id.txtDiscount);
                txtSubTotal = v.FindViewById<TextView>(Resource.Id.txtSubTotal);
                txtMultiDiscount = v.FindViewById<TextView>(Resource.Id.txtMultiDiscount);
                txtProductName.SetTypeface(FontFactory.GetRobotoBold(context), TypefaceStyle.Normal);
                txtSubTotal.SetTypeface(FontFactory.GetRobotoBold(context), TypefaceStyle.Normal);
                txtUnitPriceTaxes.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
                txtProductQuantity.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
                txtDiscount.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
                txtMultiDiscount.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Each detail text is built as a resource label, then " : ", then the value. For example,
        /// a Discount of 10 shows the lbl_Discount text followed by " : 10". The subtotal has no
        /// label, only the rupee sign.
        /// </summary>
        public void BindData(OrderLineModel item)
        {
            try
            {
                _item=item;
                
                // A null line leaves the previous texts of a recycled holder in place.
                if(_item!=null)
                {
                    txtProductName.Text = _item.ProductName;
                    txtDiscount.Text = $"{_context.Resources.GetString(Resource.String.lbl_Discount)} : {_item.Discount.ToString()}";
                    txtSubTotal.Text = $"₹ {_item.PriceSubtotal}";
                    txtProductQuantity.Text = $"{_context.Resources.GetString(Resource.String.lbl_Quantity)} : {_item.ProductUOMQty.ToString()}";
                    // The unit price shown comes from PriceUnitPerSqFt, under the
                    // lbl_UnitPriceTaxes label.
                    txtUnitPriceTaxes.Text = $"{_context.Resources.GetString(Resource.String.lbl_UnitPriceTaxes)} : {"₹ " + _item.PriceUnitPerSqFt.ToString()}";
                    // Discount2 is the value shown behind the lbl_Multi_Discount label.
                    txtMultiDiscount.Text = $"{_context.Resources.GetString(Resource.String.lbl_Multi_Discount)} : {_item.Discount2.ToString()}";
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
