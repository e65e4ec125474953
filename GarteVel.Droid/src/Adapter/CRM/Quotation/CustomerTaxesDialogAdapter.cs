/*
 * Shows tax titles in a dialog list with a check or uncheck icon per row and lets the user toggle
 * any number of them. GetView inflates a row once, stores its holder in the row's Tag, and on
 * every bind writes the row's position into the lnrMain Tag. LnrMain_Click reads that position
 * back, flips IsSelected on the shared model, calls the fragment's RemoveTaxes or AddTaxes, and
 * redraws the list. UpdateItem swaps in a new list and fragment, and the list must be non-null
 * before Count or GetView run.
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
    /// Multi-select tax list; each toggle updates the model and also tells the fragment to add or
    /// remove that tax, keeping both in step.
    /// </summary>
    public class CustomerTaxesDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        /// <summary>
        /// Used only to inflate rows and load the row font.
        /// </summary>
        private Android.App.Activity _context;
        /// <summary>
        /// Held by reference, so IsSelected changes made here are visible to whoever supplied the
        /// list.
        /// </summary>
        private List<BaseTitleModel> _lstCustomerTaxes;
        /// <summary>
        /// Told about every toggle through AddTaxes or RemoveTaxes.
        /// </summary>
        private CustomerTaxesDialogFragment _customerTaxesDialogFrag;

        public CustomerTaxesDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstCustomerTaxes, CustomerTaxesDialogFragment customerTaxesDialogFrag)
        {
            _context = context;
            _lstCustomerTaxes = lstCustomerTaxes;
            _customerTaxesDialogFrag = customerTaxesDialogFrag;
        }

        /// <summary>
        /// A null list gives null here, but a position outside the list still throws.
        /// </summary>
        public override BaseTitleModel this[int position]
        {
            get
            {
                if (_lstCustomerTaxes != null)
                {
                    return _lstCustomerTaxes[position];
                }
                return null;
            }
        }

        /// <summary>
        /// Unlike the indexer, this reads the list without a null check and throws when no list is
        /// set.
        /// </summary>
        public override int Count
        {
            get
            {
                return _lstCustomerTaxes.Count;
            }
        }

        /// <summary>
        /// The id is just the position, so it does not follow an item when UpdateItem reorders or
        /// replaces the list.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // Read before the try, so an out-of-range position throws out of GetView instead of
            // being logged.
            BaseTitleModel item = _lstCustomerTaxes[position];

            CustomerTaxesDialogAdapterViewHolder customerTaxesDialogAdapterViewHolder = null;
            try
            {
                // A recycled row is reused only when its Tag holds this holder type.
                if (view != null)
                    customerTaxesDialogAdapterViewHolder = view.Tag as CustomerTaxesDialogAdapterViewHolder;
                if (customerTaxesDialogAdapterViewHolder == null)
                {
                    customerTaxesDialogAdapterViewHolder = new CustomerTaxesDialogAdapterViewHolder();
                    // Inflating with a null parent drops the row's layout parameters from the XML
                    // root.
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.dialog_list_row, null);
                    customerTaxesDialogAdapterViewHolder.txtCustomerTaxes = view.FindViewById<TextView>(Resource.Id.txtTaxesName);
                    customerTaxesDialogAdapterViewHolder.imgCheckUnCheck = view.FindViewById<ImageView>(Resource.Id.imgCheckUncheck);
                    customerTaxesDialogAdapterViewHolder.lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);

                    customerTaxesDialogAdapterViewHolder.txtCustomerTaxes.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    // Removing first is a no-op on a freshly inflated row and keeps exactly one
                    // handler attached.
                    customerTaxesDialogAdapterViewHolder.lnrMain.Click -= LnrMain_Click;
                    customerTaxesDialogAdapterViewHolder.lnrMain.Click += LnrMain_Click;
                    // The Tag is set after the lookups, so an exception above leaves the row
                    // without a holder and it is rebuilt on its next reuse.
                    view.Tag = customerTaxesDialogAdapterViewHolder;
                }

                // Must be set on every bind; the click handler gets its index from here.
                customerTaxesDialogAdapterViewHolder.lnrMain.Tag = position;
                customerTaxesDialogAdapterViewHolder.txtCustomerTaxes.Text = item.Title;
                // The icon and its tint are both set in each branch so a recycled row never keeps
                // the previous item's state.
                if (item.IsSelected)
                {
                    customerTaxesDialogAdapterViewHolder.imgCheckUnCheck.SetImageResource(Resource.Drawable.check);
                    customerTaxesDialogAdapterViewHolder.imgCheckUnCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                }
                else
                {
                    customerTaxesDialogAdapterViewHolder.imgCheckUnCheck.ClearColorFilter();
                    customerTaxesDialogAdapterViewHolder.imgCheckUnCheck.SetImageResource(Resource.Drawable.uncheck);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // After a caught exception, whatever view was reached is returned, which can be a
            // recycled row still showing an earlier item.
            return view;
        }

        void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                // If the sender is not a LinearLayout or its Tag is not a boxed int, this throws
                // and the catch only logs it.
                var position = (int)(sender as LinearLayout).Tag;

                // The flag is changed before the fragment call, so a failing AddTaxes or
                // RemoveTaxes leaves the row toggled but the fragment out of step.
                if (_lstCustomerTaxes[position].IsSelected)
                {
                    _lstCustomerTaxes[position].IsSelected = false;
                    _customerTaxesDialogFrag.RemoveTaxes(_lstCustomerTaxes[position]);
                }
                else
                {
                    _lstCustomerTaxes[position].IsSelected = true;
                    _customerTaxesDialogFrag.AddTaxes(_lstCustomerTaxes[position]);
                }

                // Redraws every row so the tapped row's icon matches its new flag.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Both references are replaced; a null list here makes Count throw on the next layout
        /// pass.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstCustomerTaxes, CustomerTaxesDialogFragment customerTaxesDialogFrag)
        {
            try
            {
                _lstCustomerTaxes = lstCustomerTaxes;
                _customerTaxesDialogFrag = customerTaxesDialogFrag;
                this.NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Extends Java.Lang.Object so it can be stored in View.Tag, which only accepts Java objects.
    /// </summary>
    class CustomerTaxesDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtCustomerTaxes { get; set; }

        public ImageView imgCheckUnCheck { get; set; }

        public LinearLayout lnrMain { get; set; }
    }
}
