/*
 * Binds a list of customers to single-selection rows in a customer picker dialog and passes the
 * tapped customer to the owning CustomerDialogFragment. GetView inflates a row or reuses a
 * recycled one, caches its widgets in a view holder, and stores the row position in the title's
 * Tag. The click handler reads that position back, clears every selection flag, marks the tapped
 * item, calls AddCustomer on the fragment and redraws the list. UpdateItem swaps the list and the
 * fragment together, so rendering and clicks always work on the same list.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    public class CustomerDialogAdapter : BaseAdapter<CustomerModel>
    {
        /// <summary>
        /// The list is held by reference, so selection flags set here are visible to any caller
        /// that holds the same list.
        /// </summary>
        Android.App.Activity _context;
        List<CustomerModel> _lstCustomer;
        CustomerDialogFragment _customerDialogFrg;

        public CustomerDialogAdapter(Android.App.Activity context, List<CustomerModel> lstCustomer, CustomerDialogFragment customerDialogFrg)
        {
            _context = context;
            _lstCustomer = lstCustomer;
            _customerDialogFrg = customerDialogFrg;
        }

        #region override
        /// <summary>
        /// Returns null when no list is assigned; otherwise it indexes straight into the list.
        /// </summary>
        public override CustomerModel this[int position] { get { return (_lstCustomer != null) ? _lstCustomer[position] : null; } }

        public override int Count
        {
            get
            {
                return _lstCustomer.Count;
            }
        }

        /// <summary>
        /// Returns the position boxed as a Java object, not the customer; callers that need the
        /// model use the typed indexer.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View mView = convertView;
            // The model is read before the try block, so an out-of-range position is not caught by
            // the handler below.
            CustomerModel mCustomer = _lstCustomer[position];

            CustomerDialogAdapterViewHolder mHolder = null;

            try
            {
                if (mView != null)
                    mHolder = mView.Tag as CustomerDialogAdapterViewHolder;

                if (mHolder == null)
                {
                    mHolder = new CustomerDialogAdapterViewHolder();
                    mView = Android.Views.LayoutInflater.From(_context).Inflate(Resource.Layout.Row_Dialog_EMPLOYEE_DATA, null);
                    mHolder.txtCustomerName = mView.FindViewById<TextView>(Resource.Id.txtTitle);
                    mHolder.imgSelect = mView.FindViewById<ImageView>(Resource.Id.imgSelect);

                    mHolder.txtCustomerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    mHolder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // Removing the handler before adding it leaves exactly one subscription; on a
                    // freshly inflated view the removal does nothing.
                    mHolder.txtCustomerName.Click -= TxtCustomerName_Click;
                    mHolder.txtCustomerName.Click += TxtCustomerName_Click;

                    mView.Tag = mHolder;
                }

                // This is rewritten on every bind because a recycled row may now stand for a
                // different position, and the click handler depends on it.
                mHolder.txtCustomerName.Tag = position;

                mHolder.txtCustomerName.Text = mCustomer.Title;
                mHolder.imgSelect.Visibility = mCustomer.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return mView;
        }
        #endregion

        #region Listener

        private void TxtCustomerName_Click(object sender, EventArgs e)
        {
            try
            {
                // Unboxes the position stored in GetView; for example, tapping the third row
                // yields 2.
                var position = (int)(sender as TextView).Tag;

                // The lambda assigns false and returns false, so FindAll visits every customer and
                // clears its flag; the returned empty list is discarded.
                _lstCustomer.FindAll(x => x.IsSelected = false);
                _lstCustomer[position].IsSelected = true;
                _customerDialogFrg.AddCustomer(_lstCustomer[position]);

                // Redraws the rows so the check mark moves from the old item to the new one.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Both references are replaced before the refresh, so later clicks index into the new list
        /// and notify the new fragment.
        /// </summary>
        public void UpdateItem(List<CustomerModel> lstCustomer, CustomerDialogFragment customerDialogFrg)
        {
            try
            {
                _lstCustomer = lstCustomer;
                _customerDialogFrg = customerDialogFrg;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }

    /// <summary>
    /// Derives from Java.Lang.Object because View.Tag accepts only Java objects.
    /// </summary>
    class CustomerDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtCustomerName { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
