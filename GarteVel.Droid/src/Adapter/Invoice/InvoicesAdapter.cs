/*
 * Shows a list of invoices, one LVInvoice row each, and opens an invoice's detail screen when its
 * row is tapped. The adapter keeps the list and passes each item to an InvoicesViewHolder, which
 * stores it in _item for its click handler. Binding fills the partner name, the signed total, an
 * optional invoice date and a status pill colored by state. UpdateItem replaces the list and
 * redraws all rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Helpers;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class InvoicesAdapter : RecyclerView.Adapter
    {
        private Android.App.Activity _activity;
        private List<InvoiceModel> _lstInvoices;

        public InvoicesAdapter(Android.App.Activity activity, List<InvoiceModel> lstInvoices)
        {
            _activity = activity;
            _lstInvoices = lstInvoices;
        }

        public override int ItemCount
        {
            get
            {
                return _lstInvoices.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                InvoicesViewHolder viewHolder = holder as InvoicesViewHolder;
                viewHolder.BindData(_lstInvoices[position]);
            }
            catch (Exception ex) { ex.LogException(); }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // There is one view type, so viewType is ignored and every row uses the LVInvoice
            // layout.
            View view = LayoutInflater.FromContext(_activity).Inflate(Resource.Layout.LVInvoice, parent, false);
            return new InvoicesViewHolder(view, _activity);
        }
        public void UpdateItem(List<InvoiceModel> lstInvoices)
        {
            try
            {
                _lstInvoices = lstInvoices;
                NotifyDataSetChanged();
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }

    public class InvoicesViewHolder : RecyclerView.ViewHolder
    {
        private Android.App.Activity _activity;
        private InvoiceModel _item;
        /// <summary>
        /// These views are looked up once in the constructor and reused on every rebind of this
        /// holder.
        /// </summary>
        TextView txtName, txtPrice, txtStatus, txtDate;

        public InvoicesViewHolder(View itemView, Android.App.Activity activity) : base(itemView)
        {
            try
            {
                _activity = activity;
                txtName = itemView.FindViewById<TextView>(Resource.Id.txtName);
                txtPrice = itemView.FindViewById<TextView>(Resource.Id.txtPrice);
                txtDate = itemView.FindViewById<TextView>(Resource.Id.txtDate);
                txtStatus = itemView.FindViewById<TextView>(Resource.Id.txtStatus);
                var rippleLayout = itemView.FindViewById<Com.Balysv.Materialripple.MaterialRippleLayout>(Resource.Id.rippleInvoiceId);

                txtName.SetTypeface(FontFactory.GetRobotoMedium(_activity), TypefaceStyle.Normal);
                txtPrice.SetTypeface(FontFactory.GetRobotoMedium(_activity), TypefaceStyle.Normal);
                txtDate.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                txtStatus.SetTypeface(FontFactory.GetRobotoMedium(_activity), TypefaceStyle.Normal);
                // Removing the handler before adding it keeps exactly one subscription of it on
                // the ripple view.
                rippleLayout.Click -= RippleLayout_Click;
                rippleLayout.Click += RippleLayout_Click;
            }
            catch (Exception ex) { ex.LogException(); }
        }

        public void BindData(InvoiceModel invoice)
        {
            try
            {
                _item = invoice;
                txtName.Text = _item.PartnerName;
                // The total is printed with its default ToString after the rupee symbol and a
                // space, so its sign comes from the value itself.
                txtPrice.Text = $"{"₹"} {_item.AmountTotalSigned.ToString()}";
                // Invisible rather than Gone keeps the row's layout fixed when an invoice has no
                // date.
                txtDate.Visibility = !string.IsNullOrEmpty(_item.InvoiceDate) ? ViewStates.Visible : ViewStates.Invisible;
                if (!string.IsNullOrEmpty(_item.InvoiceDate))
                    txtDate.Text = DateTime.Parse(_item.InvoiceDate, CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                txtStatus.Text = _item.State;
                // States are matched without regard to case through ToLower. A state outside these
                // six keeps whatever background the recycled view already had, and a null state
                // throws after its text is set.
                switch (_item.State.ToLower())
                {
                    case "draft":
                        txtStatus.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(_activity, Resource.Color.colorInvoiceStatusDraft)), 2);
                        break;

                    case "sale":
                        txtStatus.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(_activity, Resource.Color.colorInvoiceStatusSale)), 2);
                        break;

                    case "sent":
                        txtStatus.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(_activity, Resource.Color.colorInvoiceStatusSend)), 2);
                        break;

                    case "cancel":
                        txtStatus.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(_activity, Resource.Color.colorInvoiceStatusCancel)), 2);
                        break;

                    case "paid":
                        txtStatus.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(_activity, Resource.Color.colorInvoiceStatusPaid)), 2);
                        break;

                    case "open":
                        txtStatus.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(_activity, Resource.Color.colorInvoiceStatusOpen)), 2);
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Uses the item from the latest BindData, so a recycled row opens the invoice it currently
        /// shows. A tap before any bind finds _item null, and the catch logs that.
        /// </summary>
        private void RippleLayout_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(_activity, typeof(InvoiceDetailActivity));
                // SingleTop reuses an InvoiceDetailActivity already at the top of the task instead
                // of stacking a second copy.
                intent.AddFlags(ActivityFlags.SingleTop);
                // Extras are looked up by key, so the detail screen must read the exact names
                // InvoiceId and InvoiceState.
                intent.PutExtra("InvoiceId", _item.Id);
                intent.PutExtra("InvoiceState", _item.State);
                _activity.StartActivity(intent);
                Utils.EnterAnim(_activity);
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }
}
