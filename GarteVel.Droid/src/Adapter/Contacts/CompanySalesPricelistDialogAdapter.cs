/*
 * Shows sale price lists in a dialog as title rows with a checkmark and lets the user pick one.
 * GetView inflates or recycles each row and binds the list's title and selection state. It stores
 * the row's position on the title view. TxtSalesPriceList_Click uses that position to clear all
 * flags, mark the tapped list, send it to the fragment through AddPriceList and redraw.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarteVel.Models;
using GarteVel.Droid.Fragments.Contacts;
using static Android.Views.View;

namespace GarteVel.Droid.Adapter.Contacts
{
    public class CompanySalesPricelistDialogAdapter : BaseAdapter<SalePricelistModel>
    {
        Android.App.Activity _context;
        List<SalePricelistModel> _lstSalesPriceList;
        /// <summary>
        /// Fragment that receives the chosen price list. UpdateItem replaces it along with the
        /// data.
        /// </summary>
        private CompanySalesPriceListDialogFragment _companySalesPricelistDialogFrg;
        public CompanySalesPricelistDialogAdapter(Android.App.Activity context, List<SalePricelistModel> lstSalesPriceList, CompanySalesPriceListDialogFragment companySalesPricelistDialogFrg)
        {
            _context = context;
            _lstSalesPriceList = lstSalesPriceList;
            _companySalesPricelistDialogFrg = companySalesPricelistDialogFrg;
        }

        /// <summary>
        /// Returns null when no list is set.
        /// </summary>
        public override SalePricelistModel this[int position]
        {
            get
            {
                if (_lstSalesPriceList != null)
                    return _lstSalesPriceList[position];
                return null;
            }
        }

        //Item Count
        public override int Count
        {
            get
            {
                return _lstSalesPriceList.Count;
            }
        }

        //Item id
        public override long GetItemId(int position)
        {
            // The id is the position, not a property of the price list.
            return position;
        }

        /// <summary>
        /// Swaps the data and fragment and rebinds the visible rows. Exceptions are logged only.
        /// </summary>
        public void UpdateItem(List<SalePricelistModel> lstSalesPriceList, CompanySalesPriceListDialogFragment companySalesPricelistDialogFrg)
        {
            try
            {
                _lstSalesPriceList = lstSalesPriceList;
                _companySalesPricelistDialogFrg = companySalesPricelistDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        //Fill content of each row
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            SalePricelistModel item = _lstSalesPriceList[position];
            CompanySalesPricelistViewHolder holder = null;
            try
            {
                // Re-use the recycled view if we can. If the view is null we need
                // to inflate a view and wire up the UI components ourselves
                if (row != null)
                    holder = row.Tag as CompanySalesPricelistViewHolder;
                // A row is inflated and wired only when no recycled row with this holder type is
                // available.
                if (holder == null)
                {
                    holder = new CompanySalesPricelistViewHolder();
                    // Reuses the customer/vendor row layout, so the title lives in the view with
                    // id txt_customer_vendor.
                    row = _context.LayoutInflater.Inflate(Resource.Layout.CustomerVendorListRowItem, null);

                    holder.txtSalesPriceList = row.FindViewById<TextView>(Resource.Id.txt_customer_vendor);
                    holder.imgSelect = row.FindViewById<ImageView>(Resource.Id.img_check);

                    holder.txtSalesPriceList.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // Removing the handler first keeps a single subscription on the title view.
                    holder.txtSalesPriceList.Click -= TxtSalesPriceList_Click;
                    holder.txtSalesPriceList.Click += TxtSalesPriceList_Click;
                    row.Tag = holder;
                }

                // The position is updated on each bind because recycled rows keep the handler
                // attached once. The click reads the current value from here.
                holder.txtSalesPriceList.Tag = position;

                holder.txtSalesPriceList.Text = item.Title;
                // The checkmark is visible only for the entry whose IsSelected flag is set.
                holder.imgSelect.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception e)
            {
                e.LogException();
            }

            return row;
        }

        /// <summary>
        /// Single-selection handler for a tapped title.
        /// </summary>
        private void TxtSalesPriceList_Click(object sender, EventArgs e)
        {
            try
            {
                var position = (int)(sender as TextView).Tag;
                // The predicate sets IsSelected to false on each element and returns false, so
                // every flag is cleared and the empty result is discarded.
                _lstSalesPriceList.FindAll((x) => x.IsSelected = false);
                _lstSalesPriceList[position].IsSelected = true;

                // The fragment receives the chosen list before the redraw that moves the
                // checkmark.
                _companySalesPricelistDialogFrg.AddPriceList(_lstSalesPriceList[position]);
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in the row's Tag.
        /// </summary>
        class CompanySalesPricelistViewHolder : Java.Lang.Object
        {
            public TextView txtSalesPriceList { get; set; }
            public ImageView imgSelect { get; set; }
        }
    }
}
