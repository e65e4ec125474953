/*
 * Shows invoice options as RecyclerView rows, each a tinted drawable icon and a title, and turns a
 * tap on the sale or purchase option into a screen listing the matching invoice records. The
 * adapter and every view holder it creates hold the same list instance, which is why UpdateItem
 * refills that list in place instead of swapping it. Binding writes each row's position into its
 * clickable layout's tag, and the click handler reads it back to find the tapped option. The
 * records sent on are read at tap time from the hosting InvoicesOptionsActivity's view model, not
 * from this adapter.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using System;
using System.Collections.Generic;
using Android.Widget;
using GarteVel.Models;
using GarteVel.LocalizeStrings;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Helpers;
using System.Linq;
using Newtonsoft.Json;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class InvoicesOptionsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The hosting activity resolves icon resources here, and view holders cast it to
        /// InvoicesOptionsActivity when a row is tapped.
        /// </summary>
        private Android.App.Activity _context;
        /// <summary>
        /// Passed by reference to each view holder, so changes made through UpdateItem are seen by
        /// their click handlers.
        /// </summary>
        private List<InvoicesOptionsModel> _lstInvoice;

        public InvoicesOptionsAdapter(Android.App.Activity context, List<InvoicesOptionsModel> lstInvoice)
        {
            _context = context;
            _lstInvoice = lstInvoice;
        }

        public override int ItemCount
        {
            get { return _lstInvoice.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                InvoicesViewHolder vh = holder as InvoicesViewHolder;
                var item = _lstInvoice[position];
                // The click handler reads this tag as the row index, so a row bound at position 2
                // is looked up as _lstInvoice[2]; rebinding a recycled row overwrites the tag.
                vh.rltMain.Tag = position;

                if (!string.IsNullOrEmpty(item.Icon))
                {
                    // Looks the icon name up as a drawable of this app's package at run time, so
                    // Icon must hold a drawable resource name.
                    int resId = _context.Resources.GetIdentifier(item.Icon, "drawable", _context.PackageName);
                    vh.imgDashboard.SetImageResource(resId);
                    vh.imgDashboard.SetColorFilter(Utils.TopNavBackgroundColor);
                }

                if (!string.IsNullOrEmpty(item.Title))
                {
                    vh.txtDashboard.Text = item.Title;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This replaces the contents of the adapter's list with the new items and redraws every
        /// row. The view holders share that list, so their click lookups see the new items.
        /// </summary>
        public void UpdateItem(List<InvoicesOptionsModel> lstInvoice)
        {
            try
            {
                // Copying first matters when the caller passes the adapter's own list: clearing it
                // would otherwise empty the source before AddRange reads it.
                var items = new List<InvoicesOptionsModel>(lstInvoice);
                _lstInvoice.Clear();
                _lstInvoice.AddRange(items);
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.DashboardRow, parent, false);
            // The holder receives the live list rather than a copy, so its click lookup stays in
            // step with what is bound.
            InvoicesViewHolder vh1 = new InvoicesViewHolder(itemView, _context, _lstInvoice);
            return vh1;
        }

        public class InvoicesViewHolder : RecyclerView.ViewHolder
        {
            private Android.App.Activity _context;
            private List<InvoicesOptionsModel> _listInvoice;

            public ImageView imgDashboard { get; set; }
            public TextView txtDashboard { get; set; }
            public TextView txtDashboardCount { get; set; }
            public RelativeLayout rltMain { get; set; }

            public InvoicesViewHolder(View itemview, Android.App.Activity context, List<InvoicesOptionsModel> listInvoice) : base(itemview)
            {
                try
                {
                    _context = context;
                    _listInvoice = listInvoice;

                    imgDashboard = itemview.FindViewById<ImageView>(Resource.Id.imgDashboard);
                    txtDashboard = itemview.FindViewById<TextView>(Resource.Id.txtDashboard);
                    txtDashboardCount = itemview.FindViewById<TextView>(Resource.Id.txtDashboardCount);
                    var cvHotSpot = itemview.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cvDashboard);
                    rltMain = itemview.FindViewById<RelativeLayout>(Resource.Id.rltDashboard);

                    txtDashboard.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Bold);
                    txtDashboardCount.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtDashboardCount.Visibility = ViewStates.Gone;

                    // Removing before adding keeps a single subscription, so one tap starts one
                    // activity.
                    rltMain.Click -= RltMain_Click;
                    rltMain.Click += RltMain_Click;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            private void RltMain_Click(object sender, EventArgs e)
            {
                try
                {
                    // This is the position the row had when it was last bound in OnBindViewHolder.
                    int index = (int)(sender as View).Tag;

                    // Options are told apart by comparing their title with the localized strings,
                    // so a title that matches neither string does nothing on tap.
                    if (_listInvoice[index].Title.Equals(LocalizationResources.SaleTitle))
                    {
                        List<InvoiceOpctionRecord> invoiceList = new List<InvoiceOpctionRecord>();
                        // Keeps only records whose type equals the enum name ignoring case, e.g. a
                        // type of "Sale" lowers to "sale" and matches InvoiceType.sale; if the
                        // context is not an InvoicesOptionsActivity the cast yields null and the
                        // resulting exception is logged below.
                        invoiceList = (_context as InvoicesOptionsActivity).invoicesOptionViewModel.Items.records.Where(x => x.type.ToLower() == InvoiceType.sale.ToString().ToLower()).ToList();

                        Intent intent = new Intent(_context, typeof(SaleActivity));
                        intent.AddFlags(ActivityFlags.ClearTop);
                        // The id is taken from the filtered record at the tapped option's row
                        // index, and the whole filtered list travels as a JSON string; an index
                        // past the end of the filtered list throws, is logged, and nothing opens.
                        intent.PutExtra("invoiceSaleId", invoiceList[index].id);
                        intent.PutExtra("invoiceSale", JsonConvert.SerializeObject(invoiceList));
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                    else if (_listInvoice[index].Title.Equals(LocalizationResources.PurchaseTitle))
                    {
                        List<InvoiceOpctionRecord> invoiceList = new List<InvoiceOpctionRecord>();
                        invoiceList = (_context as InvoicesOptionsActivity).invoicesOptionViewModel.Items.records.Where(x => x.type.ToLower() == InvoiceType.purchase.ToString().ToLower()).ToList();

                        Intent intent = new Intent(_context, typeof(PurchaseActivity));
                        intent.AddFlags(ActivityFlags.ClearTop);
                        // Here the id always comes from the first filtered record; an empty
                        // filtered list throws at this line and no activity starts.
                        intent.PutExtra("invoicePurchaseId", invoiceList[0].id);
                        intent.PutExtra("invoicePurchase", JsonConvert.SerializeObject(invoiceList));
                        _context.StartActivity(intent);
                        Utils.EnterAnim(_context);
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }
    }
}
