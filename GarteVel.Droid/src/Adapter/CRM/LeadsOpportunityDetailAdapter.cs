/*
 * Shows a lead opportunity's details in a RecyclerView whose only row is a header, because the
 * item count returns the header view-type constant, 1. The constructor or UpdateItems stores the
 * opportunity, its message list and its schedule list, and UpdateItems then asks the RecyclerView
 * to rebind. Binding position 0 passes all three to the header holder, keeps that holder in a
 * field and rebuilds its tag chips from the opportunity's tags. UpdateTagView relies on that
 * stored holder, so it does nothing until a header has been bound.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Models;
using MaterialChipView;
using System;
using System.Collections.Generic;

namespace GarteVel.Droid.Adapter.CRM
{
    using Activity = Android.App.Activity;
    public class LeadsOpportunityDetailAdapter : RecyclerView.Adapter
    {
        Activity _context;
        List<OpportunityMessageModel> _lstLeadOpportunityMessage;
        /// <summary>
        /// Set on each header bind so that UpdateTagView can reach the header's flex layout and tag
        /// views outside of binding.
        /// </summary>
        OpprtunityDetailsHeaderHolder headerHolder;
        public static int View_Header = 1;
        OpportunityModel _objOpportunityDetail;
        List<LeadScheduleModel> _lstLeadSchedule;
        public Action MarkDoneLoad;
        public static int ITEM_TYPE_COMMENT = 3;
        public static int ITEM_TYPE_NOTIFICATION = 2;
        public static int ITEM_TYPE_EMAIL = 4;
        bool _isSchedule;

        public LeadsOpportunityDetailAdapter(Activity context, List<OpportunityMessageModel> lstLeadOpportunityMessage, OpportunityModel objOpportunityDetail, List<LeadScheduleModel> lstLeadSchedule, bool isSchedule)
        {
            _context = context;
            _lstLeadOpportunityMessage = lstLeadOpportunityMessage;
            _objOpportunityDetail = objOpportunityDetail;
            _lstLeadSchedule = lstLeadSchedule;
            _isSchedule = isSchedule;
        }
        public override int ItemCount
        {
            get
            {
                // View_Header is 1, so the RecyclerView asks for exactly one row, at position 0.
                return View_Header;
            }
        }

        /// <summary>
        /// Position 0 is the header. Any other position is returned unchanged as its own view type,
        /// so the ITEM_TYPE_* values match only at positions 2 (notification), 3 (comment) and 4
        /// (email).
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
                return View_Header;
            else
                return position;
        }

        /// <summary>
        /// The adapter keeps references to the caller's lists, not copies. NotifyDataSetChanged
        /// makes the RecyclerView rebind, which refreshes the header and rebuilds its tags.
        /// </summary>
        public void UpdateItems(List<OpportunityMessageModel> lstLeadOpportunityMessage, OpportunityModel objOpportunityDetail, List<LeadScheduleModel> lstLeadSchedule, bool isSchedule)
        {
            try
            {
                _lstLeadOpportunityMessage = lstLeadOpportunityMessage;
                _objOpportunityDetail = objOpportunityDetail;
                _lstLeadSchedule = lstLeadSchedule;
                _isSchedule = isSchedule;
                NotifyDataSetChanged();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // Message rows read _lstLeadOpportunityMessage[position - 1] because the header
                // takes position 0; for example, position 2 reads message 1.
                var itemViewType = GetItemViewType(position);
                if (itemViewType == View_Header)
                {
                    headerHolder = holder as OpprtunityDetailsHeaderHolder;
                    headerHolder.BindData(_objOpportunityDetail, _lstLeadOpportunityMessage, _lstLeadSchedule);
                    // This runs after headerHolder is assigned, so UpdateTagView finds the holder
                    // that was just bound.
                    UpdateTagView(_objOpportunityDetail.Tags);
                }
                else if (itemViewType == ITEM_TYPE_NOTIFICATION)
                {
                    ((OpportunityDetailsNotificationViewHolder)holder).BindData(_lstLeadOpportunityMessage[position - 1]);
                }
                else if (itemViewType == ITEM_TYPE_COMMENT)
                {
                    ((OpportunityDetailsAttachmentsViewHolder)holder).BindData(_lstLeadOpportunityMessage[position - 1]);
                }
                else if (itemViewType == ITEM_TYPE_EMAIL)
                {
                    ((OpportunityDetailsEmailViewHolder)holder).BindData(_lstLeadOpportunityMessage[position - 1]);
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == View_Header)
            {
                // attachToRoot is false because the RecyclerView adds the returned view to the
                // parent itself.
                var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.crm_leads_opportunity_details_header_layout, parent, false);
                return new OpprtunityDetailsHeaderHolder(itemView, _context, this);
            }

            return null;
        }

        public void UpdateTagView(List<LeadTagModel> lstTags)
        {
            try
            {
                if (headerHolder == null) return;
                // Old chips are cleared first, so binding the header again does not duplicate
                // tags.
                headerHolder.flexLayout.RemoveAllViews();
                // A null tag list throws here; the exception is caught and logged, and the flex
                // layout is left empty.
                if (lstTags.Count > 0)
                {
                    headerHolder.flexLayout.Visibility = ViewStates.Visible;
                    headerHolder.viewTags.Visibility = ViewStates.Visible;
                    foreach (var item in lstTags)
                    {
                        // Each chip is wrapped in its own RelativeLayout with 5 dp padding on
                        // every side, which spaces the chips apart inside the flex layout.
                        RelativeLayout relativeLayout = new RelativeLayout(_context);
                        var layoutParams = new RelativeLayout.LayoutParams(
                                   RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                        relativeLayout.LayoutParameters = layoutParams;
                        relativeLayout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                        Chip newChip = new Chip(_context);
                        var layoutParamss = new RelativeLayout.LayoutParams(
                                   RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                        newChip.LayoutParameters = layoutParamss;

                        newChip.ChipText = item.Name;
                        newChip.TextColor = Color.White;
                        // Color.ParseColor throws on a string it cannot parse. That ends the loop,
                        // leaves the chips already added in place, and the exception is logged.
                        newChip.BackgroundColor = Color.ParseColor(item.Color);
                        newChip.StrokeSize = 1;
                        // The chip's Tag holds the tag model's Id, so a chip can be matched back
                        // to its tag.
                        newChip.Tag = item.Id;

                        relativeLayout.AddView(newChip);
                        headerHolder.flexLayout.AddView(relativeLayout);
                    }
                }
                else
                {
                    headerHolder.flexLayout.Visibility = ViewStates.Gone;
                    headerHolder.viewTags.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
            // This line sits after the try, so it still runs when building the chips failed. Only
            // the early return for a missing header holder skips it.
            headerHolder.txtLeadName.Focusable = true;
        }
    }
}
