/*
 * Feeds quotations to a sticky-headers list. Each QuotationItem pairs a QuotationModel with the
 * HeaderKey that decides its group. GetView draws a row with name, amount, partner and a state
 * badge coloured by state. GetHeaderId and GetHeaderView let the list place one header, showing
 * the key, above each run of rows. updateItem swaps in a new list and redraws.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using com.refractored.components.stickylistheaders;
using GarteVel.Models;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter.CRM
{
    /// <summary>
    /// One row's data; Clone is a shallow MemberwiseClone, so a copy shares the same QuotationModel
    /// instance.
    /// </summary>
    public class QuotationItem : Java.Lang.Object, ICloneable
    {
        Object ICloneable.Clone() => this.MemberwiseClone();
        public string HeaderKey { get; set; }
        public QuotationModel quotation { get; set; }
    }
    /// <summary>
    /// Quotations shown under sticky headers. The header id is derived from the item's HeaderKey, so items with
    /// the same key have to sit next to each other to form one group.
    /// </summary>
    public class QuotationAdapter : BaseAdapter<QuotationItem>, IStickyListHeadersAdapter
    {
        private Android.App.Activity _context;
        private List<QuotationItem> _lstQuotation;

        public QuotationAdapter(Android.App.Activity context, List<QuotationItem> lstQuotation)
        {
            _context = context;
            _lstQuotation = lstQuotation;
        }

        public override QuotationItem this[int position]
        {
            // Returns null while the list is unset, whereas Count reads the list without that
            // check.
            get { if (_lstQuotation != null) return _lstQuotation[position]; else return null; }
        }

        public override int Count
        {
            get { return _lstQuotation.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Uses the position of the first row in the run of equal keys as the group id. A change in key
        /// between neighbouring rows starts a new header.
        /// </summary>
        public long GetHeaderId(int position)
        {
            int first = position;
            // Worked example: keys A, A, B, B, A give header ids 0, 0, 2, 2, 4. The last A forms
            // its own group because it is not next to the first two.
            while (first > 0 && _lstQuotation[first - 1].HeaderKey == _lstQuotation[position].HeaderKey)
                first--;
            return first;
        }

        /// <summary>
        /// Swaps the list reference rather than copying it, so later edits to the caller's list
        /// appear on the next redraw.
        /// </summary>
        public void updateItem(List<QuotationItem> lstQuotation)
        {
            try
            {
                _lstQuotation = lstQuotation;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // Any position inside a group has the same HeaderKey, so the header text is the
                // same whichever row of the group the list asks for.
                QuotationItem headerItem = _lstQuotation[position];
                QuotationHeaderViewHolder holder = null;

                // Unlike GetView, reuse assumes a non-null convertView already carries a header
                // holder in its Tag.
                if (convertView == null)
                {
                    holder = new QuotationHeaderViewHolder();

                    convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.adapter_quotation_header, null);
                    holder.txtHeader = convertView.FindViewById<TextView>(Resource.Id.txtHeader);
                    holder.txtHeader.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                    convertView.Tag = holder;
                }
                else
                {
                    holder = convertView.Tag as QuotationHeaderViewHolder;
                }
                holder.txtHeader.Text = headerItem.HeaderKey;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return convertView;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Read outside the try, so a bad position throws out of GetView instead of being
            // logged.
            QuotationModel quotation = _lstQuotation[position].quotation;
            View view = convertView;
            QuotationViewHolder holder = null;

            try
            {
                if (view != null)
                {
                    holder = view.Tag as QuotationViewHolder;
                }
                if (holder == null)
                {
                    holder = new QuotationViewHolder();

                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.adapter_quotation_item, null);
                    holder.txtName = view.FindViewById<TextView>(Resource.Id.txtName);
                    holder.txtPrice = view.FindViewById<TextView>(Resource.Id.txtPrice);
                    holder.txtDate = view.FindViewById<TextView>(Resource.Id.txtDate);
                    holder.txtState = view.FindViewById<TextView>(Resource.Id.txtState);

                    holder.txtName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtPrice.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtDate.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtState.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                    view.Tag = holder;
                }

                holder.txtName.Text = quotation.Name;
                // Prefixes the amount with the rupee sign and a space: AmountTotal 1500 shows "₹
                // 1500".
                holder.txtPrice.Text = string.Format("{0} {1}", "₹", quotation.AmountTotal.ToString());
                // The view named txtDate shows the partner name.
                holder.txtDate.Text = quotation.PartnerName;
                holder.txtState.Text = quotation.State;

                // States are matched case-insensitively, so "Draft" and "draft" colour alike.
                // States other than the four listed keep whatever background the view already had,
                // which may come from an earlier row on a recycled view. A null State throws and
                // is logged.
                switch (quotation.State.ToLower())
                {
                    case "draft":
                        holder.txtState.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.error_color)), 2);
                        break;
                    case "sale":
                        holder.txtState.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.md_teal_A400)), 2);
                        break;
                    case "sent":
                        holder.txtState.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.md_light_green_400)), 2);
                        break;
                    case "cancel":
                        holder.txtState.Background = Helper.DrawableUtils.CustomDrawable(new Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.md_grey_400)), 2);
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        /// <summary>
        /// Row holder kept in the view's Tag so the four text views are found only once per
        /// inflated row.
        /// </summary>
        public class QuotationViewHolder : Java.Lang.Object
        {
            public TextView txtName { get; set; }
            public TextView txtPrice { get; set; }
            public TextView txtDate { get; set; }
            public TextView txtState { get; set; }
        }
    }

    /// <summary>
    /// Header holder used by GetHeaderView to reuse the header's text view.
    /// </summary>
    public class QuotationHeaderViewHolder : Java.Lang.Object
    {
        public TextView txtHeader { get; set; }
    }
}
