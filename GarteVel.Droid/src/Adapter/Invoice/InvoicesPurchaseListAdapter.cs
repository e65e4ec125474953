/*
 * Lists purchase invoices in a RecyclerView, one row per invoice, and opens an invoice's detail
 * screen when its row is tapped. OnCreateViewHolder inflates the sales-invoice row layout and
 * wraps it in an InvoicePurchaseListViewHolder. Its view ids, fonts and status colors therefore
 * match the sales list. OnBindViewHolder hands the invoice at each position to the holder's
 * BindData, which fills the row and remembers the invoice for the click handler. UpdateItem
 * replaces the whole list and asks the RecyclerView to rebind every visible row.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Fragments.Invoice;
using GarteVel.Droid.Helper;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class InvoicesPurchaseListAdapter : RecyclerView.Adapter
    {
        #region Variables
        Android.App.Activity _context;
        /// <summary>
        /// The list must not be null, because ItemCount reads its Count directly.
        /// </summary>
        List<InvoicePurchaseModel> _invoicePurchaseModels;
        #endregion

        #region Life Cycle
        public InvoicesPurchaseListAdapter(Android.App.Activity context, List<InvoicePurchaseModel> invoicePurchaseModels)
        {
            _context = context;
            _invoicePurchaseModels = invoicePurchaseModels;
        }

        public override int ItemCount
        {
            get { return _invoicePurchaseModels.Count; }
        }
        #endregion

        #region Override Function
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The cast always succeeds here, because OnCreateViewHolder only ever creates
                // InvoicePurchaseListViewHolder instances.
                InvoicePurchaseListViewHolder vh = holder as InvoicePurchaseListViewHolder;
                // A position outside the list throws, and the catch below logs it instead of
                // crashing the list.
                vh.BindData(_invoicePurchaseModels[position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void UpdateItem(List<InvoicePurchaseModel> invoicePurchaseModels)
        {
            try
            {
                // The adapter keeps the caller's list object itself, not a copy. Later edits to
                // that list appear only after another notify or rebind.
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
            // The row reuses the sales-invoice layout, so the view ids looked up in the purchase
            // holder come from that layout.
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.li_invoices_sale_list, parent, false);
            // The activity is handed to the holder for fonts, status colors and starting the
            // detail screen.
            return new InvoicePurchaseListViewHolder(itemView, _context);
        }
        #endregion
    }

    public class InvoicePurchaseListViewHolder : RecyclerView.ViewHolder
    {
        #region Variables
        Android.App.Activity _context;
        /// <summary>
        /// Holds the invoice from the last BindData call; the click handler reads it, so a tap
        /// before any bind hits null and is logged by its catch.
        /// </summary>
        InvoicePurchaseModel _item;
        #endregion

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

        public InvoicePurchaseListViewHolder(View view, Android.App.Activity context) : base(view)
        {
            try
            {
                _context = context;

                txtInvoiceTitleName = view.FindViewById<TextView>(Resource.Id.textPartnerTitle);
                // The two title labels are looked up only so their fonts can be set and are not
                // stored.
                TextView txtInvoiceAmountTitle = view.FindViewById<TextView>(Resource.Id.textResidualTitle);
                txtInvoiceAmountValue = view.FindViewById<TextView>(Resource.Id.textResidual);
                txtInvoiceNumber = view.FindViewById<TextView>(Resource.Id.textInvoiceNumber);
                txtInvoiceDate = view.FindViewById<TextView>(Resource.Id.textInvoiceDate);
                txtExpirationDate = view.FindViewById<TextView>(Resource.Id.textDueDate);
                txtInvoiceStatus = view.FindViewById<TextView>(Resource.Id.textState);
                TextView txtTotal = view.FindViewById<TextView>(Resource.Id.textTotalTitle);
                txtInvoiceTotalValue = view.FindViewById<TextView>(Resource.Id.textTotal);
                LinearLayout lnrInvoicesSale = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoicesSale);
                lnrInvoiceNumber = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceNumber);
                lnrInvoiceDate = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceDate);
                lnrDueDate = view.FindViewById<LinearLayout>(Resource.Id.lnrDueDate);

                txtInvoiceTitleName.SetTypeface(FontFactory.GetRobotoBold(_context), TypefaceStyle.Bold);
                txtInvoiceAmountTitle.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtInvoiceAmountValue.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtInvoiceNumber.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtInvoiceDate.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtExpirationDate.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtInvoiceStatus.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtTotal.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtInvoiceTotalValue.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                // Removing the handler before adding it keeps a single click subscription on the
                // row container.
                view.FindViewById<LinearLayout>(Resource.Id.lnrInvoicesSale).Click -= LnrInvoicesSale_Click;
                view.FindViewById<LinearLayout>(Resource.Id.lnrInvoicesSale).Click += LnrInvoicesSale_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(InvoicePurchaseModel item)
        {
            try
            {
                _item = item;
                this.txtInvoiceTitleName.Text = _item.PartnerName;
                // The residual amount is shown with a leading space and a trailing rupee sign, for
                // example " 300 ₹" for 300.
                this.txtInvoiceAmountValue.Text = string.Format(" {0} {1}", _item.residual_signed.ToString(), "₹");

                // The number row collapses when the invoice has no number; the text is assigned
                // regardless.
                lnrInvoiceNumber.Visibility = !string.IsNullOrEmpty(_item.number) ? ViewStates.Visible : ViewStates.Gone;
                this.txtInvoiceNumber.Text = _item.number;

                this.lnrInvoiceDate.Visibility = !string.IsNullOrEmpty(_item.date_invoice) ? ViewStates.Visible : ViewStates.Gone;
                this.lnrDueDate.Visibility = !string.IsNullOrEmpty(_item.DueDate) ? ViewStates.Visible : ViewStates.Gone;

                // Each date is written only when present. When absent, its row is already gone, so
                // stale text from a recycled row stays hidden.
                if (!string.IsNullOrEmpty(_item.date_invoice))
                {
                    // The date is parsed with the invariant culture and reformatted with the app's
                    // date format. A bad value throws, and the status and total lines below are
                    // skipped for this bind.
                    this.txtInvoiceDate.Text = DateTime.Parse(_item.date_invoice, System.Globalization.CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                }
                if (!string.IsNullOrEmpty(_item.DueDate))
                {
                    this.txtExpirationDate.Text = DateTime.Parse(_item.DueDate, System.Globalization.CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                }
                this.txtInvoiceStatus.Text = _item.state;
                // The state is compared in lowercase. A null state throws into the catch. A state
                // not listed here keeps the badge's earlier background.
                switch (_item.state.ToLower())
                {
                    case "draft":
                        this.txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.sale_status_draft)), 2);
                        break;
                    case "sale":
                        this.txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.sale_status_sale)), 2);
                        break;
                    case "sent":
                        this.txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.sale_status_sent)), 2);
                        break;
                    case "cancel":
                        this.txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.sale_status_cancel)), 2);
                        break;
                    case "paid":
                        this.txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.sale_status_paid)), 2);
                        break;
                    case "open":
                        // The open state is the only one using an invoice-specific color; the rest
                        // reuse the sales status colors.
                        this.txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.invoice_status_open)), 2);
                        break;
                }

                // The total follows the same leading-space, trailing-rupee format as the residual
                // amount.
                this.txtInvoiceTotalValue.Text = string.Format(" {0} {1}", _item.amount_total_signed.ToString(), "₹");
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void LnrInvoicesSale_Click(object sender, System.EventArgs e)
        {
            try
            {
                Intent intent = new Intent(_context, typeof(InvoiceDetailActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                // These are the same extra keys as in the sales list, so the detail screen gets
                // the id and state in the same form from either list.
                intent.PutExtra("InvoiceId", _item.Id);
                intent.PutExtra("InvoiceState", _item.state);
                // SingleTop, added above, reuses the detail activity if it is already on top
                // rather than starting another copy.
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
