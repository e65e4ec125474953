/*
 * Shows payment terms in a dialog as single-line rows and lets the user pick one. GetView inflates
 * or recycles a row, shows the term's title and shows a checkmark when IsSelected is set. Each
 * bind stores the row's position on the title view. TxtCustomerVendor_Click uses that position to
 * clear every flag, mark the tapped term, hand it to the dialog fragment through AddCustomerVendor
 * and redraw.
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
    public class CompanyCustomerVendorPaymentDialogAdapter : BaseAdapter<PaymentTermsModel>
    {
        Android.App.Activity _context;
        List<PaymentTermsModel> _lstPaymentTerms;
        /// <summary>
        /// Fragment that receives the chosen term. UpdateItem replaces it together with the list.
        /// </summary>
        private CompanyCustomerVendorPaymentDialogFragment _companyCustomerVendorDialogFrg;
        public CompanyCustomerVendorPaymentDialogAdapter(Android.App.Activity context, List<PaymentTermsModel> lstPaymentTerms, CompanyCustomerVendorPaymentDialogFragment companyCustomerVendorDialogFrg)
        {
            _context = context;
            _lstPaymentTerms = lstPaymentTerms;
            _companyCustomerVendorDialogFrg = companyCustomerVendorDialogFrg;
        }

        /// <summary>
        /// Yields null while no list is assigned.
        /// </summary>
        public override PaymentTermsModel this[int position]
        {
            get
            {
                if (_lstPaymentTerms != null)
                    return _lstPaymentTerms[position];
                return null;
            }
        }

        //Item Count
        public override int Count
        {
            get
            {
                return _lstPaymentTerms.Count;
            }
        }

        //Item id
        public override long GetItemId(int position)
        {
            // The position doubles as the id, so it refers to whatever item sits there at the
            // moment.
            return position;
        }

        /// <summary>
        /// Replaces the data and the receiving fragment, then rebinds the visible rows. Errors are
        /// only logged.
        /// </summary>
        public void UpdateItem(List<PaymentTermsModel> lstPaymentTerms, CompanyCustomerVendorPaymentDialogFragment companyCustomerVendorDialogFrg)
        {
            try
            {
                _lstPaymentTerms = lstPaymentTerms;
                _companyCustomerVendorDialogFrg = companyCustomerVendorDialogFrg;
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
            PaymentTermsModel item = _lstPaymentTerms[position];
            CompanyCustomerVendorViewHolder holder = null;
            try
            {
                // Re-use the recycled view if we can. If the view is null we need
                // to inflate a view and wire up the UI components ourselves
                if (row != null)
                    holder = row.Tag as CompanyCustomerVendorViewHolder;
                // A new row is inflated only when no usable recycled row exists. Font, tint and
                // click wiring therefore happen once per physical row.
                if (holder == null)
                {
                    holder = new CompanyCustomerVendorViewHolder();
                    row = _context.LayoutInflater.Inflate(Resource.Layout.CustomerVendorListRowItem, null);

                    holder.txtCustomerVendor = row.FindViewById<TextView>(Resource.Id.txt_customer_vendor);
                    holder.imgSelect = row.FindViewById<ImageView>(Resource.Id.img_check);

                    holder.txtCustomerVendor.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // Unsubscribing first guarantees a single subscription on this view.
                    holder.txtCustomerVendor.Click -= TxtCustomerVendor_Click;
                    holder.txtCustomerVendor.Click += TxtCustomerVendor_Click;
                    row.Tag = holder;
                }

                // The position is refreshed on every bind because recycled rows keep the handler
                // attached once at inflation. The click reads the current position from here.
                holder.txtCustomerVendor.Tag = position;

                holder.txtCustomerVendor.Text = item.Title;
                // The checkmark is shown only for the item whose IsSelected flag is set.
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
        private void TxtCustomerVendor_Click(object sender, EventArgs e)
        {
            try
            {
                var position = (int)(sender as TextView).Tag;
                // The lambda sets IsSelected to false on every element and yields false, so all
                // flags are cleared and the empty result is ignored.
                _lstPaymentTerms.FindAll((x) => x.IsSelected = false);
                _lstPaymentTerms[position].IsSelected = true;

                // The fragment gets the chosen term before the list is redrawn to move the
                // checkmark.
                _companyCustomerVendorDialogFrg.AddCustomerVendor(_lstPaymentTerms[position]);
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so the row's Tag can hold it.
        /// </summary>
        class CompanyCustomerVendorViewHolder : Java.Lang.Object
        {
            public TextView txtCustomerVendor { get; set; }
            public ImageView imgSelect { get; set; }
        }
    }
}
