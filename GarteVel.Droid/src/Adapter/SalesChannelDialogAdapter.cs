/*
 * Presents UserSearchModel entries as sales channels in a single-choice dialog list and forwards
 * the picked entry to SalesChannelDialogFragment through AddChannel. For each row, GetView either
 * reuses the holder found in a recycled view's Tag or inflates the title-and-check-mark layout. It
 * then writes the name, sets the check-mark visibility from IsSelected, and stores the position in
 * the title's Tag. The click handler uses that position to move the single selection and refresh
 * the rows. UpdateItem must supply both the new list and the fragment, because clicks write to one
 * and notify the other.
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
    public class SalesChannelDialogAdapter : BaseAdapter<UserSearchModel>
    {
        Android.App.Activity _context;
        /// <summary>
        /// The models are referenced, not copied, so the selection set here is visible to the
        /// caller's list.
        /// </summary>
        List<UserSearchModel> _lstSalesChannelModels;
        SalesChannelDialogFragment _salesChannelDialogFrg;

        public SalesChannelDialogAdapter(Android.App.Activity context, List<UserSearchModel> lstSalesChannelModels, SalesChannelDialogFragment salesChannelDialogFrg)
        {
            _context = context;
            _lstSalesChannelModels = lstSalesChannelModels;
            _salesChannelDialogFrg = salesChannelDialogFrg;
        }

        #region override
        /// <summary>
        /// Null comes back only if no list is assigned; otherwise the list's own bounds apply.
        /// </summary>
        public override UserSearchModel this[int position] { get { return (_lstSalesChannelModels != null) ? _lstSalesChannelModels[position] : null; } }

        public override int Count
        {
            get
            {
                return _lstSalesChannelModels.Count;
            }
        }

        /// <summary>
        /// Returns the boxed position; the typed indexer is the way to get the channel itself.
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
            // This is fetched outside the try block, so an invalid position throws to the caller
            // unlogged.
            UserSearchModel mSalesChannel = _lstSalesChannelModels[position];

            SalesChannelDialogAdapterViewHolder mHolder = null;

            try
            {
                if (mView != null)
                    mHolder = mView.Tag as SalesChannelDialogAdapterViewHolder;

                // Both a missing convertView and a Tag of another type lead to a freshly inflated
                // row.
                if (mHolder == null)
                {
                    mHolder = new SalesChannelDialogAdapterViewHolder();
                    mView = Android.Views.LayoutInflater.From(_context).Inflate(Resource.Layout.Row_Dialog_EMPLOYEE_DATA, null);
                    mHolder.txtSalesChannel = mView.FindViewById<TextView>(Resource.Id.txtTitle);
                    mHolder.imgSelect = mView.FindViewById<ImageView>(Resource.Id.imgSelect);

                    mHolder.txtSalesChannel.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    mHolder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);

                    // Subscribing only on new rows, after a removal, gives each title exactly one
                    // click handler.
                    mHolder.txtSalesChannel.Click -= TxtSalesChannel_Click;
                    mHolder.txtSalesChannel.Click += TxtSalesChannel_Click;

                    mView.Tag = mHolder;
                }

                // The bound position must be reset here, since recycled rows are rebound to other
                // positions while scrolling.
                mHolder.txtSalesChannel.Tag = position;

                mHolder.txtSalesChannel.Text = mSalesChannel.Name;
                // A Gone check mark takes no space in the row, unlike Invisible.
                mHolder.imgSelect.Visibility = mSalesChannel.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return mView;
        }
        #endregion

        #region Listener

        private void TxtSalesChannel_Click(object sender, EventArgs e)
        {
            try
            {
                // Unboxes the position stored during binding; tapping the fifth row gives 4.
                var position = (int)(sender as TextView).Tag;

                // The predicate both assigns false to each channel's flag and returns false.
                // FindAll therefore touches every item and returns an empty list, which is
                // dropped.
                _lstSalesChannelModels.FindAll(x => x.IsSelected = false);
                _lstSalesChannelModels[position].IsSelected = true;
                // The fragment is given the channel object that was just flagged as selected.
                _salesChannelDialogFrg.AddChannel(_lstSalesChannelModels[position]);

                // Rebinding all visible rows moves the check mark to the newly selected channel.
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
        /// Swaps the data and the fragment that receives clicks, then redraws with the new list.
        /// </summary>
        public void UpdateItem(List<UserSearchModel> lstSalesChannelModels, SalesChannelDialogFragment salesChannelDialogFrg)
        {
            try
            {
                _lstSalesChannelModels = lstSalesChannelModels;
                _salesChannelDialogFrg = salesChannelDialogFrg;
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
    /// Holds the title and check-mark widgets; as a Java object it can be stored in View.Tag.
    /// </summary>
    class SalesChannelDialogAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtSalesChannel { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
