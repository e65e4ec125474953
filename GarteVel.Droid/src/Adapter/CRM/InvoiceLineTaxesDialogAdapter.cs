/*
 * Backs a tax picker in which any number of taxes can be checked. GetView reuses row holders and
 * stores the position in each row's LinearLayout Tag, so one shared handler knows which tax was
 * tapped. Each tap toggles that tax's IsSelected, tells InvoiceLineTaxesDialogFragment to add or
 * remove it, and redraws so the check icons match. UpdateItem swaps in a new list and fragment.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.CRM;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Models;
using Java.Lang;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter.CRM
{
    public class InvoiceLineTaxesDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        Android.App.Activity _context;
        List<BaseTitleModel> _lstInvoiceLineTaxes;
        InvoiceLineTaxesDialogFragment _invoiceLineTaxesDialogFragment;

        public InvoiceLineTaxesDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstInvoiceLineTaxes, InvoiceLineTaxesDialogFragment invoiceLineTaxesDialogFragment)
        {
            this._context = context;
            this._lstInvoiceLineTaxes = lstInvoiceLineTaxes;
            this._invoiceLineTaxesDialogFragment = invoiceLineTaxesDialogFragment;
        }

        public override BaseTitleModel this[int position]
        {
            // Returns null when no list is set; Count reads the list directly.
            get { return _lstInvoiceLineTaxes?[position] ?? null; }
        }

        public override int Count
        {
            get { return _lstInvoiceLineTaxes.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            BaseTitleModel item = _lstInvoiceLineTaxes[position];

            InvoiceLineTaxesDialogViewHolder holder = null;

            try
            {
                // A recycled row supplies its holder through its Tag; otherwise a new row and
                // holder are built.
                if (row != null)
                    holder = row.Tag as InvoiceLineTaxesDialogViewHolder;

                if (holder == null)
                {
                    holder = new InvoiceLineTaxesDialogViewHolder();

                    // The row is inflated without a parent view, so the layout root's layout
                    // parameters are not applied.
                    row = LayoutInflater.From(_context).Inflate(Resource.Layout.layout_invoiceline_dialog_taxes_item, null);
                    
                    row.Tag = holder;

                    holder.txtTaxesName = row.FindViewById<TextView>(Resource.Id.txtName);
                    holder.imgCheckUnCheck = row.FindViewById<ImageView>(Resource.Id.imgCheckUnCheck);
                    holder.lnrMain = row.FindViewById<LinearLayout>(Resource.Id.lnrMain);

                    holder.txtTaxesName.SetTypeface(FontFactory.GetRobotoMedium(this._context), TypefaceStyle.Normal);

                    // The handler is attached only when the row is created; the Tag set below
                    // tells it which position the row currently shows.
                    holder.lnrMain.Click -= LnrMain_Click;
                    holder.lnrMain.Click += LnrMain_Click;
                }

                holder.lnrMain.Tag = position;
                holder.txtTaxesName.Text = item.Title;

                // A checked tax gets the checked icon in the top-bar color. An unchecked one has
                // its color filter cleared, because a recycled row may still carry the tint from a
                // checked tax.
                if (item.IsSelected)
                {
                    holder.imgCheckUnCheck.SetImageResource(Resource.Drawable.ic_check_checked);
                    holder.imgCheckUnCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                }
                else
                {
                    holder.imgCheckUnCheck.ClearColorFilter();
                    holder.imgCheckUnCheck.SetImageResource(Resource.Drawable.ic_check_un_check);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }

            return row;
        }

        /// <summary>
        /// Toggles the tapped tax: a selected one is unselected and removed from the fragment, and
        /// any other is selected and added. For example, tapping an unchecked row adds that tax,
        /// and the check appears after the redraw.
        /// </summary>
        private void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                int Index = (int)(sender as LinearLayout).Tag;

                if (_lstInvoiceLineTaxes[Index].IsSelected)
                {
                    _lstInvoiceLineTaxes[Index].IsSelected = false;
                    _invoiceLineTaxesDialogFragment.RemoveTaxes(_lstInvoiceLineTaxes[Index]);

                }
                else
                {
                    _lstInvoiceLineTaxes[Index].IsSelected = true;
                    _invoiceLineTaxesDialogFragment.AddTaxes(_lstInvoiceLineTaxes[Index]);
                }

                NotifyDataSetChanged();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the list and fragment and redraws; later taps index into the new list.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstProduct, InvoiceLineTaxesDialogFragment invoiceLineTaxesDialogFragment)
        {
            try
            {
                this._lstInvoiceLineTaxes = lstProduct;
                this._invoiceLineTaxesDialogFragment = invoiceLineTaxesDialogFragment;

                NotifyDataSetChanged();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// View references for one row, kept in the row's Tag.
    /// </summary>
    public class InvoiceLineTaxesDialogViewHolder : Java.Lang.Object
    {
        public TextView txtTaxesName { get; set; }
        public ImageView imgCheckUnCheck { get; set; }
        public LinearLayout lnrMain { get; set; }
    }
}
