/*
 * Lists purchase invoices in a RecyclerView, one card per InvoicePurchaseModel, using the same
 * rowInvoicesSale layout as the sale invoice list. The adapter keeps the model list and a fragment
 * reference and passes the fragment into every view holder it creates. On bind, the holder fills
 * in the partner name, the residual and total amounts with a rupee sign, the invoice number and
 * dates, and a status label. It hides the rows whose value is empty and colors the status label by
 * state. Tapping a card opens InvoiceDetailActivity with the bound invoice's id and state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;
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
    public class InvoicesPurchaseAdapter : RecyclerView.Adapter
    {
        Android.App.Activity _context;
        List<InvoicePurchaseModel> _invoicePurchaseModels;
        /// <summary>
        /// Kept only to be handed to each InvoicePurchaseViewHolder; the adapter itself does
        /// nothing else with it.
        /// </summary>
        Android.Support.V4.App.Fragment _invoicePurchaseFrag;


        public InvoicesPurchaseAdapter(Android.App.Activity context, List<InvoicePurchaseModel> invoicePurchaseModels, Android.Support.V4.App.Fragment invoicePurchaseFrag)
        {
            _context = context;
            _invoicePurchaseModels = invoicePurchaseModels;
            _invoicePurchaseFrag = invoicePurchaseFrag;
        }

        public override int ItemCount => _invoicePurchaseModels.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                var anounceHolder = holder as InvoicePurchaseViewHolder;
                anounceHolder.BindData(_invoicePurchaseModels[position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Swaps in the new list reference and redraws every row. The list is not copied, so later
        /// changes to it show up at the next bind.
        /// </summary>
        public void UpdateItem(List<InvoicePurchaseModel> invoicePurchaseModels)
        {
            try
            {
                _invoicePurchaseModels = invoicePurchaseModels;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Reuses the sale invoice row layout. The holder looks up that layout's ids, such as
            // txtStatusInvoiceSale and lnrMainInvoiceSale.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.rowInvoicesSale, parent, false);
            return new InvoicePurchaseViewHolder(itemView, _context, _invoicePurchaseFrag);
        }

        public class InvoicePurchaseViewHolder : RecyclerView.ViewHolder
        {
            Android.App.Activity _context;
            public Android.Support.V4.App.Fragment _invoicePurchaseFrag;
            /// <summary>
            /// The model from the latest BindData. The click handler reads Id and state from it; a
            /// click before any bind would throw, and the error would be logged.
            /// </summary>
            InvoicePurchaseModel _item;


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

            public InvoicePurchaseViewHolder(View view, Android.App.Activity context, Android.Support.V4.App.Fragment invoicePurchaseFrag) : base(view)
            {
                try
                {
                    _context = context;
                    _invoicePurchaseFrag = invoicePurchaseFrag;

                    txtInvoiceTitleName = view.FindViewById<TextView>(Resource.Id.txtInvoiceTitle);
                    TextView txtInvoiceAmount = view.FindViewById<TextView>(Resource.Id.txtInvoiceAmount);
                    txtInvoiceAmountValue = view.FindViewById<TextView>(Resource.Id.txtInvoiceAmountValue);
                    txtInvoiceNumber = view.FindViewById<TextView>(Resource.Id.txtInvoiceNumber);
                    txtInvoiceDate = view.FindViewById<TextView>(Resource.Id.txtInvoiceDate);
                    txtExpirationDate = view.FindViewById<TextView>(Resource.Id.txtExpirationDate);
                    txtInvoiceStatus = view.FindViewById<TextView>(Resource.Id.txtStatusInvoiceSale);
                    TextView txtTotal = view.FindViewById<TextView>(Resource.Id.txtTotal);
                    txtInvoiceTotalValue = view.FindViewById<TextView>(Resource.Id.txtTotalValue);
                    // The click handler goes on this outer layout rather than on single fields.
                    LinearLayout lnrInvoicesSale = view.FindViewById<LinearLayout>(Resource.Id.lnrMainInvoiceSale);

                    lnrInvoiceNumber = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceNumber);
                    lnrInvoiceDate = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceDate);
                    lnrDueDate = view.FindViewById<LinearLayout>(Resource.Id.lnrDueDate);

                    txtInvoiceTitleName.SetTypeface(FontFactory.GetRobotoBold(_context), TypefaceStyle.Bold);
                    txtInvoiceAmount.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    txtInvoiceAmountValue.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    txtInvoiceNumber.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    txtInvoiceDate.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    txtExpirationDate.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    txtInvoiceStatus.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    txtTotal.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    txtInvoiceTotalValue.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                    // Unsubscribing first leaves a single Click handler on the layout.
                    lnrInvoicesSale.Click -= LnrInvoicesSale_Click;
                    lnrInvoicesSale.Click += LnrInvoicesSale_Click;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            public void BindData(InvoicePurchaseModel invoicePurchaseModel)
            {
                try
                {
                    _item = invoicePurchaseModel;

                    txtInvoiceTitleName.Text = _item.PartnerName;
                    // The amount text is a leading space, the value's own ToString and the rupee
                    // sign. For a residual of 1250.5 this gives " 1250.5 ₹".
                    txtInvoiceAmountValue.Text = string.Format(" {0} {1}", _item.residual_signed.ToString(), "₹");

                    // The number, invoice date and due date rows are set to Gone when their string
                    // is null or empty. The card then shrinks instead of showing blank labels.
                    lnrInvoiceNumber.Visibility = string.IsNullOrEmpty(_item.number) ? ViewStates.Gone : ViewStates.Visible;
                    txtInvoiceNumber.Text = _item.number;

                    lnrInvoiceDate.Visibility = string.IsNullOrEmpty(_item.date_invoice) ? ViewStates.Gone : ViewStates.Visible;
                    lnrDueDate.Visibility = string.IsNullOrEmpty(_item.DueDate) ? ViewStates.Gone : ViewStates.Visible;

                    // Dates are parsed with the invariant culture, so the same stored string
                    // parses the same way whatever the device locale, then printed with
                    // Utils.DateFormat. A string that cannot be parsed throws FormatException,
                    // which is logged below and skips the rest of this bind, status and total
                    // included. Text is set only for non-empty dates; an empty date leaves the
                    // hidden view's old text.
                    if (!string.IsNullOrEmpty(_item.date_invoice))
                        txtInvoiceDate.Text = DateTime.Parse(_item.date_invoice, CultureInfo.InvariantCulture).ToString(Utils.DateFormat);

                    if (!string.IsNullOrEmpty(_item.DueDate))
                        txtExpirationDate.Text = DateTime.Parse(_item.DueDate, CultureInfo.InvariantCulture).ToString(Utils.DateFormat);

                    txtInvoiceStatus.Text = _item.state;

                    // Matching ignores case through ToLower, so "Paid" picks the paid color. A
                    // state outside these six leaves the label's background as it was. A null
                    // state throws here, which skips the total.
                    switch (_item.state.ToLower())
                    {
                        case "draft":
                            // The cases differ only in the color resource passed to
                            // DrawableUtils.CustomDrawable; the second argument is the same in all
                            // six.
                            txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new global::Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.draft)), 2);
                            break;
                        case "sale":
                            txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new global::Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.sale)), 2);
                            break;
                        case "sent":
                            txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new global::Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.sent)), 2);
                            break;
                        case "cancel":
                            txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new global::Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.cancel)), 2);
                            break;
                        case "paid":
                            txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new global::Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.paid)), 2);
                            break;
                        case "open":
                            txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new global::Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.open)), 2);
                            break;
                    }

                    // The total uses the same " value ₹" format as the amount above, built from
                    // amount_total_signed.
                    txtInvoiceTotalValue.Text = string.Format(" {0} {1}", _item.amount_total_signed.ToString(), "₹");
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            void LnrInvoicesSale_Click(object sender, EventArgs e)
            {
                try
                {
                    // With ClearTop, an InvoiceDetailActivity already in this task is brought
                    // forward and the activities above it are closed. The "InvoiceId" and
                    // "InvoiceState" extras come from the model bound last to this holder.
                    Intent intent = new Intent(_context, typeof(InvoiceDetailActivity));
                    intent.AddFlags(ActivityFlags.ClearTop);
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
