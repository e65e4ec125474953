/*
 * Displays one sales invoice per RecyclerView row and opens its detail screen on tap; the file
 * also holds a pager adapter for the sales-invoice tabs. The holder's constructor finds the row's
 * views once, sets their fonts and wires the row click. BindData then fills them for whichever
 * invoice the row currently shows and remembers that invoice. The click handler reads the
 * remembered invoice to pass its id and state to InvoiceDetailActivity. InvoiceSaleTabAdapter
 * creates one InvoiceSaleTabFragment per header, each built from the same activity and invoice
 * list.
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
    public class InvoiceSaleListViewHolder : RecyclerView.ViewHolder
    {
        #region Variables
        Android.App.Activity _context;
        /// <summary>
        /// Holds the invoice from the last BindData call; a tap before any bind finds it null, and
        /// the handler's catch logs the resulting exception.
        /// </summary>
        InvoiceSaleModel _item;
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

        public InvoiceSaleListViewHolder(View view, Android.App.Activity context) : base(view)
        {
            try
            {
                _context = context;

                txtInvoiceTitleName = view.FindViewById<TextView>(Resource.Id.textPartnerTitle);
                // The two title labels are looked up only to set their fonts and are not kept as
                // properties.
                TextView txtInvoiceAmountTitle = view.FindViewById<TextView>(Resource.Id.textResidualTitle);
                txtInvoiceAmountValue = view.FindViewById<TextView>(Resource.Id.textResidual);
                txtInvoiceNumber = view.FindViewById<TextView>(Resource.Id.textInvoiceNumber);
                txtInvoiceDate = view.FindViewById<TextView>(Resource.Id.textInvoiceDate);
                txtExpirationDate = view.FindViewById<TextView>(Resource.Id.textDueDate);
                txtInvoiceStatus = view.FindViewById<TextView>(Resource.Id.textState);
                TextView txtTotal = view.FindViewById<TextView>(Resource.Id.textTotalTitle);
                txtInvoiceTotalValue = view.FindViewById<TextView>(Resource.Id.textTotal);
                LinearLayout lnrInvoicesSale = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoicesSale);
                this.lnrInvoiceNumber = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceNumber);
                this.lnrInvoiceDate = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceDate);
                this.lnrDueDate = view.FindViewById<LinearLayout>(Resource.Id.lnrDueDate);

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

        public void BindData(InvoiceSaleModel item)
        {
            try
            {
                _item = item;
                this.txtInvoiceTitleName.Text = _item.PartnerName;
                // The amount gets a leading space and a trailing rupee sign, for example " 1250.5
                // ₹" for 1250.5. ToString uses the device's current culture, so the decimal
                // separator can differ.
                this.txtInvoiceAmountValue.Text = string.Format(" {0} {1}", _item.residual_signed.ToString(), "₹");

                // The invoice-number row is hidden when the number is null or empty, but the text
                // is still assigned either way.
                lnrInvoiceNumber.Visibility = !string.IsNullOrEmpty(_item.number) ? ViewStates.Visible : ViewStates.Gone;
                this.txtInvoiceNumber.Text = _item.number;

                this.lnrInvoiceDate.Visibility = !string.IsNullOrEmpty(_item.date_invoice) ? ViewStates.Visible : ViewStates.Gone;
                this.lnrDueDate.Visibility = !string.IsNullOrEmpty(_item.DueDate) ? ViewStates.Visible : ViewStates.Gone;

                // Date text is written only when a date is present. Otherwise its row is already
                // hidden, so stale text left in a recycled holder is never visible.
                if (!string.IsNullOrEmpty(_item.date_invoice))
                {
                    // The stored date is parsed with the invariant culture and shown in the app's
                    // date format. An unparseable string throws and skips the rest of this bind,
                    // so the status and total keep their previous values.
                    this.txtInvoiceDate.Text = DateTime.Parse(_item.date_invoice, System.Globalization.CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                }
                if (!string.IsNullOrEmpty(_item.DueDate))
                {
                    this.txtExpirationDate.Text = DateTime.Parse(_item.DueDate, System.Globalization.CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                }
                this.txtInvoiceStatus.Text = _item.state;
                // Lowercasing lets "Paid" and "paid" match the same case. A null state throws and
                // the catch logs it. A state not listed here leaves the badge background as it
                // was.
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
                        // Only the open state uses an invoice-specific color; the other states
                        // share the sales status colors.
                        this.txtInvoiceStatus.Background = DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(_context, Resource.Color.invoice_status_open)), 2);
                        break;
                }

                // The total uses the same space, number and rupee-sign format as the residual
                // amount above.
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
                // The extras are keyed by plain strings, so renaming a key here must be matched
                // wherever these extras are read.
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

    /// <summary>
    /// Builds one sales-invoice tab page per header; Count comes from the header list, not from the
    /// invoices.
    /// </summary>
    public class InvoiceSaleTabAdapter : FragmentStatePagerAdapter
    {
        #region Variables
        InvoiceListActivity _invoiceListActivity;
        List<InvoiceSaleModel> _lstInvoiceSaleModels;
        List<string> _lstHeader;
        #endregion

        #region Life Cycle
        public InvoiceSaleTabAdapter(Android.Support.V4.App.FragmentManager fm, InvoiceListActivity invoiceListActivity, List<string> lstHeader, List<InvoiceSaleModel> lstInvoiceSaleModels) : base(fm)
        {
            this._invoiceListActivity = invoiceListActivity;
            this._lstInvoiceSaleModels = lstInvoiceSaleModels;
            this._lstHeader = lstHeader;
        }

        public override int Count
        {
            get { return _lstHeader.Count; }
        }
        #endregion

        #region Override Function
        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // A plain Fragment is kept as a fallback, so the pager still gets a page if the
            // fragment constructor throws.
            Android.Support.V4.App.Fragment fragment = new Android.Support.V4.App.Fragment();
            try
            {
                // The position is ignored, so every tab gets an identical fragment built from the
                // same activity and list.
                fragment = new InvoiceSaleTabFragment(_invoiceListActivity, _lstInvoiceSaleModels);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return fragment;
        }
        #endregion
    }
}
