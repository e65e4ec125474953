/*
 * Binds sale invoice records to RecyclerView rows showing the partner name, the residual and total
 * amounts in rupees, the invoice number, the dates and a colored status badge, and opens an
 * invoice detail screen when a row is tapped. The adapter hands each position's model to the view
 * holder's BindData, which keeps it as the holder's current item. Because holders are recycled,
 * the click handler reads that stored item at tap time, so a tap opens the invoice last bound to
 * that row. UpdateItem points the adapter at a new list and redraws; holders keep no reference to
 * the list.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Helper;
using GarteVel.Models;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class InvoicesSaleAdapter : RecyclerView.Adapter
    {
        private Android.App.Activity _context;
        private List<InvoiceSaleModel> _invoiceSaleModels;
        /// <summary>
        /// Passed on to every view holder, which keeps it in a public field.
        /// </summary>
        private Android.Support.V4.App.Fragment _invoiceSaleFrag;

        public InvoicesSaleAdapter(Android.App.Activity context, List<InvoiceSaleModel> invoiceSaleModels, Android.Support.V4.App.Fragment invoiceSaleFrag)
        {
            _context = context;
            _invoiceSaleModels = invoiceSaleModels;
            _invoiceSaleFrag = invoiceSaleFrag;
        }

        public override int ItemCount
        {
            get { return _invoiceSaleModels.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                InvoiceSaleViewHolder vh = holder as InvoiceSaleViewHolder;
                // Holders come only from OnCreateViewHolder, so the cast yields an
                // InvoiceSaleViewHolder; all text, visibility and badge work happens in BindData.
                vh.BindData(_invoiceSaleModels[position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void UpdateItem(List<InvoiceSaleModel> invoiceSaleModels)
        {
            try
            {
                // The new list replaces the reference rather than being copied, so later changes
                // the caller makes to it show up on the next redraw.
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
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.InvoiceSaleRow, parent, false);
            // Each holder gets the activity for fonts, color lookups and starting the detail
            // screen.
            return new InvoiceSaleViewHolder(itemView, _context, _invoiceSaleFrag);
        }

        public class InvoiceSaleViewHolder : RecyclerView.ViewHolder
        {
            private Android.App.Activity _context;
            public Android.Support.V4.App.Fragment _invoiceSaleFrag;
            /// <summary>
            /// Set by BindData and read by the click handler; it stays null until the first bind,
            /// so a tap before that throws and is logged.
            /// </summary>
            private InvoiceSaleModel _item;

            public TextView txtInvoiceTitleName { get; set; }
            public TextView txtInvoiceAmountValue { get; set; }
            public TextView txtInvoiceNumber { get; set; }
            public TextView txtInvoiceDate { get; set; }
            public TextView txtExpirationDate { get; set; }
            public TextView txtInvoiceStatus { get; set; }
            public TextView txtInvoiceTotalValue { get; set; }
            public LinearLayout lnrInvoiceNumber { get; set; }
            public LinearLayout lnrInvoiceDate { get; set; }
            public LinearLayout lnrDueDate { get; set; }

            public InvoiceSaleViewHolder(View view, Android.App.Activity context, Android.Support.V4.App.Fragment invoiceSaleFrag) : base(view)
            {
                try
                {
                    _context = context;
                    _invoiceSaleFrag = invoiceSaleFrag;
                    txtInvoiceTitleName = view.FindViewById<TextView>(Resource.Id.txtInvoiceTitleName);
                    // Label views and the clickable container are only styled or wired here, so
                    // they stay locals.
                    TextView txtInvAmount = view.FindViewById<TextView>(Resource.Id.txtInvAmount);
                    txtInvoiceAmountValue = view.FindViewById<TextView>(Resource.Id.txtInvoiceAmountValue);
                    txtInvoiceNumber = view.FindViewById<TextView>(Resource.Id.txtInvoiceNumber);
                    txtInvoiceDate = view.FindViewById<TextView>(Resource.Id.txtInvoiceDate);
                    txtExpirationDate = view.FindViewById<TextView>(Resource.Id.txtExpirationDate);
                    txtInvoiceStatus = view.FindViewById<TextView>(Resource.Id.txtInvoiceStatus);
                    TextView txtInvoiceTotal = view.FindViewById<TextView>(Resource.Id.txtInvoiceTotal);
                    txtInvoiceTotalValue = view.FindViewById<TextView>(Resource.Id.txtInvoiceTotalValue);
                    LinearLayout lnrInvoicesSale = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoicesSale);
                    lnrInvoiceNumber = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceNumber);
                    lnrInvoiceDate = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceDate);
                    lnrDueDate = view.FindViewById<LinearLayout>(Resource.Id.lnrDueDate);

                    txtInvoiceTitleName.SetTypeface(FontFactory.GetRobotoBold(_context), TypefaceStyle.Bold);
                    txtInvAmount.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    txtInvoiceAmountValue.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    txtInvoiceNumber.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    txtInvoiceDate.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    txtExpirationDate.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    txtInvoiceStatus.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    txtInvoiceTotal.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    txtInvoiceTotalValue.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    // Removing before adding keeps one subscription on the row's container, so one
                    // tap starts one detail screen.
                    lnrInvoicesSale.Click -= LnrInvoicesSale_Click;
                    lnrInvoicesSale.Click += LnrInvoicesSale_Click;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            public void BindData(InvoiceSaleModel item)
            {
                try
                {
                    // Stored before any view is touched, so the click handler refers to this item
                    // even if a later step throws.
                    _item = item;
                    txtInvoiceTitleName.Text = _item.PartnerName;    //Party Name
                    // Formats as a leading space, the value, a space and the rupee sign, e.g. a
                    // value printing as 1500.5 shows " 1500.5 ₹"; ToString follows the current
                    // culture.
                    txtInvoiceAmountValue.Text = string.Format(" {0} {1}", _item.residual_signed.ToString(), "₹");

                    // Each optional field's container is hidden when its value is empty, which
                    // also hides text left from a previously bound row, since the date texts below
                    // are only set when a value is present.
                    lnrInvoiceNumber.Visibility = !string.IsNullOrEmpty(_item.number) ? ViewStates.Visible : ViewStates.Gone;
                    txtInvoiceNumber.Text = _item.number;
                    lnrInvoiceDate.Visibility = !string.IsNullOrEmpty(_item.date_invoice) ? ViewStates.Visible : ViewStates.Gone;
                    lnrDueDate.Visibility = !string.IsNullOrEmpty(_item.DueDate) ? ViewStates.Visible : ViewStates.Gone;

                    if (!string.IsNullOrEmpty(_item.date_invoice))
                        txtInvoiceDate.Text = DateTime.Parse(_item.date_invoice, CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                    if (!string.IsNullOrEmpty(_item.DueDate))
                        txtExpirationDate.Text = DateTime.Parse(_item.DueDate, CultureInfo.InvariantCulture).ToString(Utils.DateFormat);

                    txtInvoiceStatus.Text = _item.state;   //state

                    // A null state throws here and is logged, leaving the badge and total unset; a
                    // state outside the six cases keeps whatever background the view already had.
                    switch (_item.state.ToLower())
                    {
                        case "draft":
                            // Each case picks its own color resource; lowering the state first
                            // makes "Draft" and "draft" reach the same case.
                            txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.state_draft)), 2); break;
                        case "sale":
                            txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.state_sale)), 2); break;
                        case "sent":
                            txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.state_sent)), 2); break;
                        case "cancel":
                            txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.state_cancel)), 2); break;
                        case "paid":
                            txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.state_paid)), 2); break;
                        case "open":
                            txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.state_Open)), 2); break;
                    }

                    // Same format as the residual amount, e.g. a total printing as 2000 shows "
                    // 2000 ₹".
                    txtInvoiceTotalValue.Text = string.Format(" {0} {1}", _item.amount_total_signed.ToString(), "₹");
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            private void LnrInvoicesSale_Click(object sender, EventArgs e)
            {
                try
                {
                    Intent intent = new Intent(_context, typeof(InvoiceDetailActivity));
                    // With SingleTop, an InvoiceDetailActivity already at the top of the task is
                    // reused instead of being stacked again.
                    intent.AddFlags(ActivityFlags.SingleTop);
                    // The detail screen receives the invoice id and its state under these two
                    // keys.
                    intent.PutExtra("InvoiceId", _item.Id);
                    intent.PutExtra("InvoiceState", _item.state);
                    _context.StartActivity(intent);
                    Utils.EnterAnim(_context);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }
    }
}
