/*
 * Backs a product picker list in which at most one product is selected at a time. GetView reuses
 * row holders, and the Tag on each row's TextView carries the position, so one shared click
 * handler knows which product was tapped. A tap clears every selection, marks the tapped product,
 * passes it to InvoiceLineProductDialogFragment.AddProduct and redraws. UpdateItem swaps in a new
 * list and fragment.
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
    public class InvoiceLineProductDialogAdapter : BaseAdapter<ProductModel>
    {
        Android.App.Activity _context;
        List<ProductModel> _lstProduct;
        InvoiceLineProductDialogFragment _invoiceLineProductDialogFragment;

        public InvoiceLineProductDialogAdapter(Android.App.Activity context, List<ProductModel> lstProduct, InvoiceLineProductDialogFragment invoiceLineProductDialogFragment)
        {
            this._context = context;
            this._lstProduct = lstProduct;
            this._invoiceLineProductDialogFragment = invoiceLineProductDialogFragment;
        }

        public override ProductModel this[int position]
        {
            // Returns null when no list is set; Count below reads the list without that check.
            get { return _lstProduct?[position] ?? null; }
        }

        public override int Count
        {
            get { return _lstProduct.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            ProductModel item = _lstProduct[position];

            InvoiceLineProductDialogViewHolder holder = null;

            try
            {
                // A recycled row brings its holder in its Tag. Without one, a new row is inflated,
                // styled and given the click handler, so the handler is attached once per row
                // rather than on every bind.
                if (row != null)
                    holder = row.Tag as InvoiceLineProductDialogViewHolder;

                if (holder == null)
                {
                    holder = new InvoiceLineProductDialogViewHolder();

                    // Inflated without a parent, so layout parameters from the layout's root
                    // element are not applied.
                    row = LayoutInflater.From(_context).Inflate(Resource.Layout.layout_spinner_item, null);
                    row.Tag = holder;

                    holder.txtProductName = row.FindViewById<TextView>(Resource.Id.txtName);
                    holder.imgSelect = row.FindViewById<ImageView>(Resource.Id.imgSelect);


                    holder.txtProductName.SetTypeface(FontFactory.GetRobotoMedium(this._context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    holder.txtProductName.Click -= TxtProductNameClick;
                    holder.txtProductName.Click += TxtProductNameClick;
                }

                // The position is refreshed on every bind because a recycled row can show a
                // different product.
                holder.txtProductName.Tag = position;
                holder.txtProductName.Text = item.Title;
                // The check icon shows only on the selected product.
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }

            return row;
        }

        private void TxtProductNameClick(object sender, EventArgs e)
        {
            try
            {
                int Index = (int)(sender as TextView).Tag;

                // The predicate sets IsSelected to false on each product, which clears every
                // selection; the list that FindAll returns is not used.
                _lstProduct.FindAll(x => x.IsSelected = false);

                _lstProduct[Index].IsSelected = true;
                _invoiceLineProductDialogFragment.AddProduct(_lstProduct[Index]);
                // Redraws all rows so the check icon moves to the new choice.
                NotifyDataSetChanged();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the list and fragment references and redraws; later taps index into the new
        /// list.
        /// </summary>
        public void UpdateItem(List<ProductModel> lstProduct, InvoiceLineProductDialogFragment invoiceLineProductDialogFragment)
        {
            try
            {
                this._lstProduct = lstProduct;
                this._invoiceLineProductDialogFragment = invoiceLineProductDialogFragment;
                NotifyDataSetChanged();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Holds a row's views and is stored in the row's Tag; it derives from Java.Lang.Object so that
    /// it can be set as a Tag.
    /// </summary>
    public class InvoiceLineProductDialogViewHolder : Java.Lang.Object
    {
        public TextView txtProductName { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
