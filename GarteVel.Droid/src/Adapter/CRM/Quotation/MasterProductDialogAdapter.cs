/*
 * Lets the user pick exactly one product from a dialog list, marking the picked row with a tinted
 * icon. GetView inflates a row once, keeps its holder in the row's Tag, and on each bind writes
 * the position into the name text view's Tag and shows or hides the icon from IsSelected.
 * TxtProductNameClick reads that position, clears every item's flag, sets the tapped one, hands it
 * to the fragment's AddProduct, and redraws. UpdateItem replaces the list and fragment; the list
 * must be non-null before Count or GetView run.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Helpers;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.CRM.Quotation
{
    /// <summary>
    /// Single-select product picker: a tap clears every other selection, marks the tapped row and
    /// passes it to the fragment.
    /// </summary>
    public class MasterProductDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        private Android.App.Activity _context;
        /// <summary>
        /// Shared by reference, so clearing selections on a tap also clears them in the caller's
        /// list.
        /// </summary>
        private List<BaseTitleModel> _lstProduct;
        private MasterProductDialogFragment _fragment;

        public MasterProductDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstProduct, MasterProductDialogFragment fragment)
        {
            _context = context;
            _lstProduct = lstProduct;
            _fragment = fragment;
        }

        public override BaseTitleModel this[int position]
        {
            get
            {
                // Yields null when no list is set; Count and GetView do not make that check.
                return _lstProduct?[position];
            }
        }

        public override int Count
        {
            get
            {
                // Throws when the list is null.
                return _lstProduct.Count;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            View view = convertView;
            // Outside the try, so a bad position escapes GetView.
            BaseTitleModel item = _lstProduct[position];

            InvoiceLineProductDialogViewHolder invoiceLineViewHolder = null;
            try
            {
                // Reuse a recycled row only if its Tag holds this holder type.
                if (view != null)
                    invoiceLineViewHolder = view.Tag as InvoiceLineProductDialogViewHolder;

                if (invoiceLineViewHolder == null)
                {
                    invoiceLineViewHolder = new InvoiceLineProductDialogViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.layout_income_account_row, null);
                    view.Tag = invoiceLineViewHolder;
                    invoiceLineViewHolder.ProductName = view.FindViewById<TextView>(Resource.Id.txtTaxesName);
                    invoiceLineViewHolder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);
                    invoiceLineViewHolder.ProductName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    // The tint is set once at creation, since this icon is only ever shown or
                    // hidden, never swapped.
                    invoiceLineViewHolder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    // The handler is on the text view, not the whole row, and is attached once per
                    // inflated row.
                    invoiceLineViewHolder.ProductName.Click -= TxtProductNameClick;
                    invoiceLineViewHolder.ProductName.Click += TxtProductNameClick;
                }

                // Reset on every bind so a recycled row reports its current index when tapped.
                invoiceLineViewHolder.ProductName.Tag = position;
                invoiceLineViewHolder.ProductName.Text = item.Title;

                // Gone rather than Invisible, so an unselected row reserves no room for the icon.
                if (item.IsSelected)
                {
                    invoiceLineViewHolder.imgSelect.Visibility = ViewStates.Visible;
                }
                else
                {
                    invoiceLineViewHolder.imgSelect.Visibility = ViewStates.Gone;
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        void TxtProductNameClick(object sender, EventArgs e)
        {
            try
            {
                // A Tag that is not a boxed int throws here and is only logged.
                var position = (int)(sender as TextView).Tag;
                // The lambda assigns false instead of comparing, so FindAll runs it on every item
                // and clears all selections; the list it returns is not used.
                _lstProduct.FindAll(x => x.IsSelected = false);
                // Marking the row after the clear leaves exactly one product selected, e.g.
                // tapping row 2 in a 5-row list leaves only item 2 selected.
                _lstProduct[position].IsSelected = true;
                // Called after the flags are updated, so the product the fragment receives already
                // has IsSelected set.
                _fragment.AddProduct(_lstProduct[position]);
                // Redraws all rows so the previously selected row hides its icon.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// A new list may arrive with several items selected; single selection is only enforced on
        /// the next tap.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstProduct, MasterProductDialogFragment fragment)
        {
            try
            {
                _lstProduct = lstProduct;
                _fragment = fragment;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Extends Java.Lang.Object so it can be stored in View.Tag.
    /// </summary>
    public class InvoiceLineProductDialogViewHolder : Java.Lang.Object
    {
        public TextView ProductName { get; set; }

        public ImageView imgSelect { get; set; }
    }
}
