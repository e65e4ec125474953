/*
 * Supplies a list adapter of selectable tax titles to an order line taxes dialog, reusing row
 * views through a holder stored in each view's Tag. Tapping a row flips that tax's IsSelected
 * flag, tells the owning fragment to add or remove the tax, and refreshes the list so the check
 * icon follows the flag. UpdateItem swaps both the list and the fragment, then refreshes. The list
 * is held by reference, so selection flags are written into the caller's model objects.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Helpers;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.CRM
{
    using Activity = Android.App.Activity;
    public class OrderLineTaxesDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        #region Fields
        private Activity _context;
        private List<BaseTitleModel> _lstTaxes;
        private OrderLineTaxesDialogFragment _orderLineTaxesFragment;

        #endregion

        #region Constructors
        public OrderLineTaxesDialogAdapter(Activity context, List<BaseTitleModel> lstTaxes, OrderLineTaxesDialogFragment orderLineTaxesFragment)
        {
            _context = context;
            _lstTaxes = lstTaxes;
            _orderLineTaxesFragment = orderLineTaxesFragment;
        }
        #endregion

        #region Indexer Methods
        /// <summary>
        /// The null-conditional operator makes the indexer return null when no list is set.
        /// </summary>
        public override BaseTitleModel this[int position]
        {
            get { return _lstTaxes?[position] ; }
        }
        public override int Count
        {
            get { return _lstTaxes.Count; }
        }
        /// <summary>
        /// The position serves as the id, so ids follow list order and change whenever the list
        /// does.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        /// <summary>
        /// Reuses convertView when its Tag holds an OrderLineTaxesDialogViewHolder. Otherwise it
        /// inflates a new row, looks up its views once and stores the holder in the Tag, so
        /// recycled rows skip FindViewById.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            BaseTitleModel item = _lstTaxes[position];
            OrderLineTaxesDialogViewHolder viewHolder = null;
            try
            {
                if (view != null)
                {
                    viewHolder = view.Tag as OrderLineTaxesDialogViewHolder;
                }
                if (viewHolder == null)
                {
                    viewHolder = new OrderLineTaxesDialogViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.item_orderlinetaxesdialog, null);
                    view.Tag = viewHolder;
                    viewHolder.txtTaxesName = view.FindViewById<TextView>(Resource.Id.txtTaxesName);
                    viewHolder.imgCheckUnCheck = view.FindViewById<ImageView>(Resource.Id.imgCheckUnCheck);
                    viewHolder.lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);
                    viewHolder.txtTaxesName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    // Removing before adding leaves exactly one LnrMain_Click subscription on the
                    // row.
                    viewHolder.lnrMain.Click -= LnrMain_Click;
                    viewHolder.lnrMain.Click += LnrMain_Click;
                    view.Tag = viewHolder;
                }
                // The position is rewritten on every call, recycled rows included, because
                // LnrMain_Click reads it back from this Tag to find the tapped tax; a stale value
                // would toggle the wrong one.
                viewHolder.lnrMain.Tag = position;

                viewHolder.txtTaxesName.Text = item.Title;
                // Selected rows get the check icon tinted with Utils.TopNavBackgroundColor.
                // Unselected rows clear the tint so a recycled row does not keep it.
                if (item.IsSelected)
                {
                    viewHolder.imgCheckUnCheck.SetImageResource(Resource.Mipmap.check);
                    viewHolder.imgCheckUnCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                }
                else
                {
                    viewHolder.imgCheckUnCheck.ClearColorFilter();
                    viewHolder.imgCheckUnCheck.SetImageResource(Resource.Mipmap.uncheck);
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }
        #endregion

        #region Events
        /// <summary>
        /// Toggles the tax at the tapped position. For example, tapping unselected row 2 sets its
        /// IsSelected to true and calls AddTaxes with that model, and tapping it again sets it to
        /// false and calls RemoveTaxes. NotifyDataSetChanged then redraws the icons.
        /// </summary>
        private void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                int position = (int)((sender as LinearLayout).Tag);
                if (_lstTaxes[position].IsSelected)
                {
                    _lstTaxes[position].IsSelected = false;
                    _orderLineTaxesFragment.RemoveTaxes(_lstTaxes[position]);
                }
                else
                {
                    _lstTaxes[position].IsSelected = true;
                    _orderLineTaxesFragment.AddTaxes(_lstTaxes[position]);
                }
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Replaces both the tax list and the fragment that receives the add and remove calls, then
        /// redraws; clicks from then on go to the new fragment.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstTaxes, OrderLineTaxesDialogFragment orderLineTaxesFragment)
        {
            try
            {
                _lstTaxes = lstTaxes;
                _orderLineTaxesFragment = orderLineTaxesFragment;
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
    /// Holds a row's views. It derives from Java.Lang.Object so that it can be stored in View.Tag.
    /// </summary>
    public class OrderLineTaxesDialogViewHolder : Java.Lang.Object
    {
        #region Properties
        public TextView txtTaxesName { get; set; }
        public ImageView imgCheckUnCheck { get; set; }
        public LinearLayout lnrMain { get; set; }
        #endregion
    }
}
