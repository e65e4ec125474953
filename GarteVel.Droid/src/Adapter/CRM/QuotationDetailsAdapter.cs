/*
 * Shows quotation details in a RecyclerView that has exactly one row, a header. OnBindViewHolder
 * hands the quotation, its messages and its schedules to QuotationHeaderHolder. It then rebuilds
 * the tag chips through UpdateTagView. The bound holder is kept in headerHolder, so UpdateTagView
 * can also redraw the tags later without a full rebind. UpdateItem replaces all the data and
 * redraws.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Models;
using MaterialChipView;
using System;
using System.Collections.Generic;
using static Android.Support.V7.Widget.RecyclerView;

namespace GarteVel.Droid.Adapter.CRM
{
    public class QuotationDetailsAdapter : RecyclerView.Adapter
    {
        private Android.App.Activity _context;
        private QuotationModel _objQuotation;
        private List<QuotationMessageModel> _lstQuotationMessage;
        private List<LeadScheduleModel> _lstQuotationSchedule;
        /// <summary>
        /// View_Header, which is 1, is both the header's view type and, through ItemCount, the
        /// number of rows.
        /// </summary>
        public static int View_Header = 1, ITEM_TYPE_NOTIFICATION = 2, ITEM_TYPE_COMMENT = 3, ITEM_TYPE_EMAIL = 4;
        /// <summary>
        /// Captured on bind; UpdateTagView returns without doing anything until it is set.
        /// </summary>
        private QuotationHeaderHolder headerHolder;
        private bool _isSchedule = false;

        public Action MarkDoneLoad;
        public QuotationDetailsAdapter(Android.App.Activity context, QuotationModel objQuotation, List<QuotationMessageModel> lstQuotationMessage, List<LeadScheduleModel> lstQuotationSchedule, bool isSchedule)
        {
            _context = context;
            _objQuotation = objQuotation;
            _lstQuotationMessage = lstQuotationMessage;
            _lstQuotationSchedule = lstQuotationSchedule;
            _isSchedule = isSchedule;
        }

        public override int ItemCount
        {
            // One row, so only position 0 is ever bound.
            get { return View_Header; }
        }

        public void UpdateItem(QuotationModel objQuotation, List<QuotationMessageModel> lstQuotationMessage, List<LeadScheduleModel> lstQuotationSchedule, bool isSchedule)
        {
            try
            {
                _objQuotation = objQuotation;
                _lstQuotationMessage = lstQuotationMessage;
                _lstQuotationSchedule = lstQuotationSchedule;
                _isSchedule = isSchedule;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            try
            {
                var type = GetItemViewType(position);

                if (type == View_Header)
                {
                    headerHolder = holder as QuotationHeaderHolder;
                    headerHolder.BindData(_objQuotation, _lstQuotationMessage, _lstQuotationSchedule);
                    // The chips are rebuilt after BindData on every bind, so they follow
                    // _objQuotation.Tags after UpdateItem.
                    UpdateTagView(_objQuotation.Tags);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override int GetItemViewType(int position)
        {
            // Position 0 maps to type 1 (View_Header); any other position returns its own number.
            if (position == 0)
            {
                return View_Header;
            }
            else
                return position;
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Only the header type gets a holder; the adapter passes itself so the holder can
            // reach it.
            if (viewType == View_Header)
            {
                View itemview = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.viewholder_headerquotationdetail, parent, false);
                return new QuotationHeaderHolder(itemview, _context, this);
            }
            return null;
        }

        public void UpdateTagView(List<LeadTagModel> lstTags)
        {
            try
            {

                if (headerHolder == null) return;
                // Clears the old chips first so repeated calls do not stack duplicates.
                headerHolder.tagFlexLayout.RemoveAllViews();
                // A null list throws and is logged. An empty list hides the flex layout, the tag
                // row and its divider line.
                if (lstTags.Count > 0)
                {
                    headerHolder.tagFlexLayout.Visibility = ViewStates.Visible;
                    headerHolder.lnrTags.Visibility = ViewStates.Visible;
                    headerHolder.lineTag.Visibility = ViewStates.Visible;

                    foreach (var tag in lstTags)
                    {
                        RelativeLayout root = new RelativeLayout(_context);
                        RelativeLayout.LayoutParams rootParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        root.LayoutParameters = rootParams;

                        // Each chip sits in its own RelativeLayout with 5dp padding on every side,
                        // which spaces the chips apart inside the flex layout.
                        root.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                        Chip chip = new Chip(_context);
                        RelativeLayout.LayoutParams chipParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        chip.LayoutParameters = chipParams;
                        chip.ChipText = tag.Name;
                        chip.TextColor = Color.White;
                        // The tag's colour string is parsed per chip. A string that cannot be
                        // parsed throws, the catch logs it, and the tags after it are not added.
                        chip.BackgroundColor = Color.ParseColor(tag.Color);
                        chip.StrokeSize = 1;
                        chip.Tag = tag.Id;
                        root.AddView(chip);
                        headerHolder.tagFlexLayout.AddView(root);
                    }
                }
                else
                {
                    headerHolder.tagFlexLayout.Visibility = ViewStates.Gone;
                    headerHolder.lnrTags.Visibility = ViewStates.Gone;
                    headerHolder.lineTag.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
