/*
 * Lists UserSearchModel entries as single-choice sales channels for
 * QuotationSalesChannelDialogFragment. GetView binds each model's Name to a recycled row and shows
 * the tick only for selected entries. A tap on a name runs TxtSalesChannel_Click, which deselects
 * every entry, selects the tapped one, gives it to the fragment's AddChannel and refreshes the
 * rows. UpdateItem points the adapter at a new list and fragment.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    public class QuotationSalesChannelDialogAdapter : BaseAdapter<UserSearchModel>
    {
        Android.App.Activity _context;
        /// <summary>
        /// Shared by reference with the caller, whose UserSearchModel objects have IsSelected
        /// changed by taps.
        /// </summary>
        List<UserSearchModel> _lstQuotationSalesChannelModels;
        QuotationSalesChannelDialogFragment _quotationSalesChannelDialogFragment;

        public QuotationSalesChannelDialogAdapter(Android.App.Activity context, List<UserSearchModel> lstQuotationSalesChannelModels, QuotationSalesChannelDialogFragment quotationSalesChannelDialogFragment)
        {
            _context = context;
            _lstQuotationSalesChannelModels = lstQuotationSalesChannelModels;
            _quotationSalesChannelDialogFragment = quotationSalesChannelDialogFragment;
        }

        public override UserSearchModel this[int position]
        {
            get
            {
                if (_lstQuotationSalesChannelModels != null)
                    return _lstQuotationSalesChannelModels[position];
                else
                    return null;
            }
        }

        /// <summary>
        /// Unlike the indexer this does not guard against a null list, so one must be set before
        /// the ListView queries the adapter.
        /// </summary>
        public override int Count
        {
            get
            {
                return _lstQuotationSalesChannelModels.Count;
            }
        }

        /// <summary>
        /// Hands back the position, not the model; use the typed indexer for the UserSearchModel.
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
            var view = convertView; // re-use an existing view, if one is available               
            // Outside the try block, so an index beyond the list end propagates instead of being
            // logged.
            UserSearchModel item = _lstQuotationSalesChannelModels[position];
            QuotationSalesChannelDialogAdapterViewHolder holder = null;
            try
            {
                // Check to see if view is null. If so, we have to inflate it.
                // ListView asks us to recycle the view for us.
                if (view != null)
                    holder = view.Tag as QuotationSalesChannelDialogAdapterViewHolder;

                // Runs only for rows that have no holder yet: the row is inflated, its views are
                // cached and the font and tick tint are applied once.
                if (holder == null)
                {
                    holder = new QuotationSalesChannelDialogAdapterViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.adapter_title_dialog, null);
                    holder.txtSalesChannel = view.FindViewById<TextView>(Resource.Id.txtTitle);
                    holder.imgSelect = view.FindViewById<ImageView>(Resource.Id.imgSelect);
                    holder.txtSalesChannel.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.imgSelect.SetColorFilter(Utils.TopNavBackgroundColor);
                    view.Tag = holder;
                }

                // Refreshed on every bind because a recycled row can display a different entry
                // than before.
                holder.txtSalesChannel.Tag = position;
                // This runs on every bind, not only at inflation; removing the handler before
                // adding it keeps exactly one subscription per TextView however often the row is
                // rebound.
                holder.txtSalesChannel.Click -= TxtSalesChannel_Click;
                holder.txtSalesChannel.Click += TxtSalesChannel_Click;
                // Rows show the model's Name.
                holder.txtSalesChannel.Text = item.Name;

                if (item.IsSelected)
                    holder.imgSelect.Visibility = ViewStates.Visible;
                else
                    holder.imgSelect.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return view;
        }

        void TxtSalesChannel_Click(object sender, EventArgs e)
        {
            try
            {
                // The position written into the Tag during the latest bind of this row.
                int position = (int)((sender as TextView).Tag);
                // The lambda assigns false to IsSelected on each entry while FindAll tests it,
                // which deselects the whole list; the result of FindAll is not used.
                _lstQuotationSalesChannelModels.FindAll(x => x.IsSelected = false);
                // Example: entries 0 to 3 with entry 1 selected; tapping entry 3 clears all, marks
                // entry 3, calls AddChannel with it and redraws so only row 3 shows the tick. A
                // repeat tap on entry 3 marks it again and calls AddChannel again.
                _lstQuotationSalesChannelModels[position].IsSelected = true;
                _quotationSalesChannelDialogFragment.AddChannel(_lstQuotationSalesChannelModels[position]);
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces both the list and the fragment, then redraws so rows reflect the new list; any
        /// exception is logged and swallowed.
        /// </summary>
        public void UpdateItem(List<UserSearchModel> lstQuotationSalesChannelModels, QuotationSalesChannelDialogFragment quotationSalesChannelDialogFragment)
        {
            try
            {
                _lstQuotationSalesChannelModels = lstQuotationSalesChannelModels;
                _quotationSalesChannelDialogFragment = quotationSalesChannelDialogFragment;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Cached in each row's Tag, which takes Java objects, hence the Java.Lang.Object base.
    /// </summary>
    class QuotationSalesChannelDialogAdapterViewHolder : Java.Lang.Object
    {
        //Your adapter views to re-use
        public TextView txtSalesChannel { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
