/*
 * Backs a dialog list of BaseTitleModel entries where tapping a row flips that entry's IsSelected
 * flag and redraws the list with a check or uncheck icon. GetView reuses a row when its Tag
 * already holds an OrderLineTaxesDialogViewHolder; otherwise it inflates dialog_list_row and
 * caches the looked-up views in a new holder. The row's lnrMain carries the item position in its
 * Tag, and TxtTaxesNameClick reads it back to know which entry to toggle. Selection state lives in
 * the list's own objects, so whoever passed the list sees the toggles. UpdateItem swaps in a new
 * list and fragment and redraws.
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
using Android.Views.InputMethods;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Helpers;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.CRM.Quotation
{
    public class AttributeValueDialogAdapter : BaseAdapter<BaseTitleModel>
    {
        private Android.App.Activity _context;
        /// <summary>
        /// Held by reference, so each toggle writes straight into the caller's BaseTitleModel
        /// objects.
        /// </summary>
        private List<BaseTitleModel> _lstTaxes;
        private AttributeValueDialogFragment _fragment;

        public AttributeValueDialogAdapter(Android.App.Activity context, List<BaseTitleModel> lstTaxes, AttributeValueDialogFragment fragment)
        {
            _context = context;
            _lstTaxes = lstTaxes;
            _fragment = fragment;
        }

        /// <summary>
        /// Returns null instead of throwing when no list is set; an out-of-range position still
        /// throws.
        /// </summary>
        public override BaseTitleModel this[int position]
        {
            get
            {
                return _lstTaxes?[position];
            }
        }

        public override int Count
        {
            get
            {
                return _lstTaxes.Count;
            }
        }

        /// <summary>
        /// Row ids are just positions, so an id names whatever item currently sits at that index.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            BaseTitleModel item = _lstTaxes[position];

            OrderLineTaxesDialogViewHolder orderLineTaxesDialogViewHolder = null;
            try
            {
                // A recycled view is reused only if its Tag is a holder of this type; anything
                // else falls through to a fresh inflate.
                if (view != null)
                    orderLineTaxesDialogViewHolder = view.Tag as OrderLineTaxesDialogViewHolder;

                if (orderLineTaxesDialogViewHolder == null)
                {
                    orderLineTaxesDialogViewHolder = new OrderLineTaxesDialogViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.dialog_list_row, null);
                    view.Tag = orderLineTaxesDialogViewHolder;
                    orderLineTaxesDialogViewHolder.TaxesName = view.FindViewById<TextView>(Resource.Id.txtTaxesName);
                    orderLineTaxesDialogViewHolder.imgCheckUnCheck = view.FindViewById<ImageView>(Resource.Id.imgCheckUncheck);
                    orderLineTaxesDialogViewHolder.lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);

                    orderLineTaxesDialogViewHolder.TaxesName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    // Removing before adding leaves one subscription; this runs only when a holder
                    // is created, so recycled rows keep their single handler.
                    orderLineTaxesDialogViewHolder.lnrMain.Click -= TxtTaxesNameClick;
                    orderLineTaxesDialogViewHolder.lnrMain.Click += TxtTaxesNameClick;
                }

                // Refreshed on every bind because a recycled row may have shown another position;
                // the click handler reads this value to find its item.
                orderLineTaxesDialogViewHolder.lnrMain.Tag = position;
                orderLineTaxesDialogViewHolder.TaxesName.Text = item.Title;

                // Each branch sets both the icon and its tint, so a recycled row never keeps the
                // previous item's look. For example, a row that showed a checked item and is now
                // bound to an unchecked one has its color filter cleared.
                if (item.IsSelected)
                {
                    orderLineTaxesDialogViewHolder.imgCheckUnCheck.SetImageResource(Resource.Drawable.check);
                    orderLineTaxesDialogViewHolder.imgCheckUnCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                }
                else
                {
                    orderLineTaxesDialogViewHolder.imgCheckUnCheck.ClearColorFilter();
                    orderLineTaxesDialogViewHolder.imgCheckUnCheck.SetImageResource(Resource.Drawable.uncheck);
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        /// <summary>
        /// Flips the tapped entry and calls NotifyDataSetChanged so GetView redraws the icon. For
        /// example, tapping position 2 with IsSelected false sets it to true and shows the tinted
        /// check. Failures are logged and the tap is ignored.
        /// </summary>
        void TxtTaxesNameClick(object sender, EventArgs e)
        {
            try
            {
                var position = (int)(sender as LinearLayout).Tag;
                _lstTaxes[position].IsSelected = !_lstTaxes[position].IsSelected;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the list and fragment, then redraws; the new list's IsSelected values decide
        /// which icons appear.
        /// </summary>
        public void UpdateItem(List<BaseTitleModel> lstProduct, AttributeValueDialogFragment fragment)
        {
            try
            {
                _lstTaxes = lstProduct;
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
    /// Caches the three views of one dialog_list_row; it derives from Java.Lang.Object so it can be
    /// stored in View.Tag.
    /// </summary>
    public class OrderLineTaxesDialogViewHolder : Java.Lang.Object
    {
        public TextView TaxesName { get; set; }

        public ImageView imgCheckUnCheck { get; set; }

        public LinearLayout lnrMain { get; set; }
    }
}
