/*
 * Feeds a RecyclerView with one flat list of InvoiceOpctionRecord entries, where header rows and
 * option rows are mixed and each entry's IsSection flag sets its view type. GetItemViewType maps
 * that flag to 0 or 1, and OnCreateViewHolder inflates the matching layout and holder.
 * OnBindViewHolder then fills the row: a header gets its name and an icon chosen by whether the
 * name is the sale invoice type, and an option gets the whole list plus its position. Tapping an
 * option opens the sale or purchase invoice list screen, chosen by the record's type, and passes
 * the record's id as an extra.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Helpers;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class InvoiceListOptionsAdapter : RecyclerView.Adapter
    {
        Android.App.Activity _context;
        List<InvoiceOpctionRecord> _lstInvoiceOptions;

        /// <summary>
        /// These view-type codes are shared by GetItemViewType and OnCreateViewHolder, so both
        /// methods must agree on them.
        /// </summary>
        public static int View_Section = 0;
        public static int View_List = 1;

        public InvoiceListOptionsAdapter(Android.App.Activity context, List<InvoiceOpctionRecord> lstInvoiceOptions)
        {
            _context = context;
            _lstInvoiceOptions = lstInvoiceOptions;
        }

        public override int ItemCount => _lstInvoiceOptions.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                var type = GetItemViewType(position);

                if (type == View_Section)
                {
                    var sectionHolder = holder as InvoiceSectionOptionsRecyclerViewHolder;
                    // The name is compared with the enum name without regard to case. A header
                    // named "Sale" or "SALE" shows the receipt icon; any other name, "Purchase"
                    // included, shows the cart icon.
                    sectionHolder.imgInvoiceSection.SetImageResource(_lstInvoiceOptions[position].name.ToLower() == InvoiceType.sale.ToString().ToLower() ? Resource.Drawable.ic_receipt_48dp : Resource.Drawable.ic_addtocart);
                    sectionHolder.txtInvoiceSectionName.Text = _lstInvoiceOptions[position].name;
                }
                else if (type == View_List)
                {
                    var listHolder = holder as InvoiceListOptionsRecyclerViewHolder;
                    listHolder.BindData(_lstInvoiceOptions, position);
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only 0 or 1 is returned here, so for this adapter OnCreateViewHolder always takes one of
        /// its two inflate branches.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (_lstInvoiceOptions[position].IsSection)
            {
                return View_Section;
            }
            else
            {
                return View_List;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == View_Section)
            {
                View attachmentView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.rowInvoiceListSection, parent, false);
                return new InvoiceSectionOptionsRecyclerViewHolder(attachmentView, _context);
            }
            else if (viewType == View_List)
            {
                View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.rowInvoiceListOption, parent, false);
                return new InvoiceListOptionsRecyclerViewHolder(view, _context);
            }
            else
                return null;
        }

        /// <summary>
        /// Replaces the list reference and redraws all rows. View types are worked out again from
        /// each new entry's IsSection.
        /// </summary>
        public void UpdateItem(List<InvoiceOpctionRecord> lstInvoiceOptions)
        {
            try
            {
                _lstInvoiceOptions = lstInvoiceOptions;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    public class InvoiceSectionOptionsRecyclerViewHolder : RecyclerView.ViewHolder
    {
        Android.App.Activity _context;

        public LinearLayout lnrInvoiceSection { get; set; }
        public ImageView imgInvoiceSection { get; set; }
        public TextView txtInvoiceSectionName { get; set; }

        public InvoiceSectionOptionsRecyclerViewHolder(View view, Android.App.Activity context) : base(view)
        {
            try
            {
                _context = context;

                lnrInvoiceSection = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceSection);
                imgInvoiceSection = view.FindViewById<ImageView>(Resource.Id.imgInvoiceSection);
                txtInvoiceSectionName = view.FindViewById<TextView>(Resource.Id.txtInvoiceSectionName);

                // Both header icons are tinted with the primary_blue color resource, read through
                // ContextCompat, so the receipt and cart drawables share one color.
                imgInvoiceSection.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.primary_blue)));
                txtInvoiceSectionName.SetTypeface(FontFactory.GetRobotoBold(context), TypefaceStyle.Normal);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

    }

    public class InvoiceListOptionsRecyclerViewHolder : RecyclerView.ViewHolder
    {
        Android.App.Activity _context;
        /// <summary>
        /// The whole list and the index come from the last BindData. The click handler reads the
        /// record at _position from them.
        /// </summary>
        List<InvoiceOpctionRecord> _invoiceOpctionRecord;
        int _position;

        public LinearLayout lnrInvoiceListRow { get; set; }
        public TextView txtInvoiceListName { get; set; }

        public InvoiceListOptionsRecyclerViewHolder(View view, Android.App.Activity context) : base(view)
        {
            try
            {
                _context = context;

                LinearLayout lnrInvoiceListRow1 = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceListRow1);
                lnrInvoiceListRow = view.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceListRow);
                txtInvoiceListName = view.FindViewById<TextView>(Resource.Id.txtInvoiceListName);

                txtInvoiceListName.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                lnrInvoiceListRow.Click -= LnrInvoiceListRow_Click;
                lnrInvoiceListRow.Click += LnrInvoiceListRow_Click;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(List<InvoiceOpctionRecord> lstList, int position)
        {
            try
            {
                _invoiceOpctionRecord = lstList;
                _position = position;

                txtInvoiceListName.Text = _invoiceOpctionRecord[position].name;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Routing uses the record's type, not its name. The two checks are separate ifs, so a type
        /// that matches neither starts nothing. With ClearTop, if the target activity already runs
        /// in this task, the activities above it are closed and the intent goes to that instance.
        /// </summary>
        void LnrInvoiceListRow_Click(object sender, EventArgs e)
        {
            try
            {
                if (_invoiceOpctionRecord[_position].type.ToLower() == InvoiceType.sale.ToString().ToLower())
                {
                    Intent intent = new Intent(_context, typeof(InvoiceListActivity));
                    // Sale ids go under the "invoiceSaleId" key and purchase ids under
                    // "invoicePurchaseId". The receiving screen has to read the key that matches.
                    intent.PutExtra("invoiceSaleId", _invoiceOpctionRecord[_position].id);
                    intent.AddFlags(ActivityFlags.ClearTop);
                    _context.StartActivity(intent);
                    Utils.EnterAnim(_context);
                }

                if (_invoiceOpctionRecord[_position].type.ToLower() == InvoiceType.purchase.ToString().ToLower())
                {
                    Intent intent = new Intent(_context, typeof(InvoicePurchaseListActivity));
                    intent.PutExtra("invoicePurchaseId", _invoiceOpctionRecord[_position].id);
                    intent.AddFlags(ActivityFlags.ClearTop);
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
