/*
 * Shows sales options as cards with an icon and a title, and opens the matching screen when a card
 * is tapped. The adapter binds each CRMOptionsModel into a SaleViewHolder, resolves the icon name
 * to a drawable at run time and stores the position in the row layout's Tag. Each holder keeps the
 * list it received at creation. On a tap, it compares the tapped title with the localized
 * quotation and orders titles and starts QuotationActivity with extras taken from the hosting
 * SalesOrderActivity.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    public class SalesOrderAdapter : RecyclerView.Adapter
    {
        Android.App.Activity _context;
        List<CRMOptionsModel> _listSalesOrder;

        public SalesOrderAdapter(Android.App.Activity context, List<CRMOptionsModel> listSalesOrder)
        {
            _context = context;
            _listSalesOrder = listSalesOrder;
        }

        public override int ItemCount
        {
            get
            {
                return _listSalesOrder.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                SaleViewHolder saleHolder = holder as SaleViewHolder;
                var sales = _listSalesOrder[position];

                // Stored on every bind, so a recycled row reports its current position to the
                // click handler.
                saleHolder.rltMain.Tag = position;
                if (!string.IsNullOrEmpty(sales.Icon))
                {
                    // Looks up a drawable whose resource name equals the Icon string; Android
                    // returns 0 when no resource has that name.
                    int imageResource = _context.Resources.GetIdentifier(sales.Icon, "drawable", _context.PackageName);
                    saleHolder.salesImage.SetImageResource(imageResource);
                    saleHolder.salesImage.SetColorFilter(Utils.TopNavBackgroundColor);
                }

                // Text is set only for a non-empty title.
                if (!string.IsNullOrEmpty(sales.Title))
                {
                    saleHolder.salesText.Text = sales.Title;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the options and redraws every row.
        /// </summary>
        public void UpdateItem(List<CRMOptionsModel> listCRM)
        {
            try
            {
                _listSalesOrder = listCRM;
                NotifyDataSetChanged();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.RowSales, parent, false);
            // The holder receives the list that is current at creation and indexes it with the
            // position read from the row's Tag.
            SaleViewHolder vh = new SaleViewHolder(itemView, _context, _listSalesOrder);
            return vh;
        }
    }

    public class SaleViewHolder : RecyclerView.ViewHolder
    {
        public ImageView salesImage { get; set; }
        public TextView salesText { get; set; }
        /// <summary>
        /// The count view exists in the layout; the constructor hides it, and nothing here shows it
        /// again.
        /// </summary>
        public TextView salesTextCount { get; set; }
        public RelativeLayout rltMain { get; set; }

        Android.App.Activity _context;
        List<CRMOptionsModel> _listSalesOrder;

        public SaleViewHolder(View itemview, Android.App.Activity context, List<CRMOptionsModel> listSalesOrder) : base(itemview)
        {
            try
            {
                _context = context;
                _listSalesOrder = listSalesOrder;
                salesImage = itemview.FindViewById<ImageView>(Resource.Id.salesImage);
                salesText = itemview.FindViewById<TextView>(Resource.Id.salesText);
                salesTextCount = itemview.FindViewById<TextView>(Resource.Id.salesTextCount);
                var cardViewSales = itemview.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.cardViewSales);
                rltMain = itemview.FindViewById<RelativeLayout>(Resource.Id.rltMain);

                salesText.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Bold);
                salesTextCount.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                salesTextCount.Visibility = ViewStates.Gone;

                // Subscribed once per holder, because the constructor runs once for each created
                // view.
                rltMain.Click -= RltMain_Click;
                rltMain.Click += RltMain_Click;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only two titles lead anywhere; tapping any other option does nothing.
        /// </summary>
        private void RltMain_Click(object sender, EventArgs e)
        {
            try
            {
                int pos = (int)(sender as RelativeLayout).Tag;

                // Titles are compared with the localized strings, so option titles must come from
                // the same resources. For example, a title equal to
                // LocalizationResources.QuotationTitle opens the quotation screen.
                if (_listSalesOrder[pos].Title.Equals(LocalizationResources.QuotationTitle))
                {
                    var i = new Intent(_context, typeof(Droid.Activity.CRM.QuotationActivity));
                    i.PutExtra("QuotationTitle", _listSalesOrder[pos].Title);
                    // The context is cast to SalesOrderActivity to read IsContact and the contact
                    // id, so this adapter must be hosted there.
                    i.PutExtra("IsContact", (_context as SalesOrderActivity).IsContact);
                    i.PutExtra("ContactId", (_context as SalesOrderActivity)._contactId);
                    // IsFromQuotation is added only when branch display is turned on in
                    // Configuration.
                    if (Configuration.IsBranchShow)
                    {
                        i.PutExtra("IsFromQuotation", true);
                    }
                    // SingleTop reuses a QuotationActivity already at the top of the task instead
                    // of stacking another one.
                    i.AddFlags(ActivityFlags.SingleTop);
                    _context.StartActivity(i);
                    // The transition animation is applied after the start request.
                    Droid.Utils.EnterAnim(_context);
                }
                else if (_listSalesOrder[pos].Title.Equals(LocalizationResources.Orders))
                {
                    // Orders opens the same QuotationActivity with the same extras, plus
                    // IsSalesOrder set to true so that activity can tell the two cases apart.
                    var i = new Intent(_context, typeof(Droid.Activity.CRM.QuotationActivity));
                    i.PutExtra("QuotationTitle", _listSalesOrder[pos].Title);
                    i.PutExtra("IsContact", (_context as SalesOrderActivity).IsContact);
                    i.PutExtra("ContactId", (_context as SalesOrderActivity)._contactId);
                    if (Configuration.IsBranchShow)
                    {
                        i.PutExtra("IsFromQuotation", true);
                    }
                    i.AddFlags(ActivityFlags.SingleTop);
                    i.PutExtra("IsSalesOrder", true);
                    _context.StartActivity(i);
                    Droid.Utils.EnterAnim(_context);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
