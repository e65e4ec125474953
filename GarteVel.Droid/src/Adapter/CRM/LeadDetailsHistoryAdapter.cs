/*
 * Shows up to the first three lead messages in a RecyclerView, with one of three row layouts
 * picked by message type. GetItemViewType maps each message's MessageType to a numeric view type.
 * OnCreateViewHolder inflates the matching layout and holder for that number. OnBindViewHolder
 * casts the holder back by the same number and passes it the message and a first-row flag. The
 * public _isFirstLine field is overwritten on every bind, and the adapter hands itself to each
 * holder it creates.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using GarteVel.Helpers;
using GarteVel.Models;
using static Android.Support.V7.Widget.RecyclerView;

namespace GarteVel.Droid.Adapter.CRM
{
    using Activity = Android.App.Activity;
    public class LeadDetailsHistoryAdapter : RecyclerView.Adapter
    {
        private Activity _context;
        private List<LeadMessageModel> _lstLeadMessage;
        public bool _isFirstLine = false;
        /// <summary>
        /// These three values are the only view types that OnCreateViewHolder and OnBindViewHolder
        /// act on, and all three methods read the same fields.
        /// </summary>
        public static int ITEM_TYPE_COMMENT = 3;
        public static int ITEM_TYPE_NOTIFICATION = 2;
        public static int ITEM_TYPE_EMAIL = 4;

        public LeadDetailsHistoryAdapter(Activity context, List<LeadMessageModel> lstLeadMessage)
        {
            _context = context;
            _lstLeadMessage = lstLeadMessage;
        }

        /// <summary>
        /// Caps the row count at three, so 5 messages give 3 rows, 2 give 2 and an empty list gives
        /// 0. Only the head of the list is ever shown.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (_lstLeadMessage.Count < 3)
                {
                    return _lstLeadMessage.Count;
                }
                else
                    return 3;
            }
        }
        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            try
            {
                var viewType = GetItemViewType(position);

                // Only position 0 counts as the first line, and the flag is recomputed on every
                // bind because recycled holders can move between positions.
                if (position == 0)
                    _isFirstLine = true;
                else
                    _isFirstLine = false;

                // Each cast relies on OnCreateViewHolder having built the holder class for the
                // same view type. Any exception, including a failed cast, is logged and leaves the
                // row unbound.
                if (viewType == ITEM_TYPE_NOTIFICATION)
                    ((LeadHistoryNotificationViewHolder)holder).BindData(_lstLeadMessage[position], _isFirstLine);
                else if (viewType == ITEM_TYPE_COMMENT)
                    ((LeadHistoryAttachmentsViewHolder)holder).BindData(_lstLeadMessage[position], _isFirstLine);
                else if (viewType == ITEM_TYPE_EMAIL)
                    ((LeadHistoryEmailViewHolder)holder).BindData(_lstLeadMessage[position], _isFirstLine);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override int GetItemViewType(int position)
        {
            if (_lstLeadMessage[position].MessageType == MessageType.Notification)
                return ITEM_TYPE_NOTIFICATION;
            else if (_lstLeadMessage[position].MessageType == MessageType.Comment)
                return ITEM_TYPE_COMMENT;
            else if (_lstLeadMessage[position].MessageType == MessageType.Email)
                return ITEM_TYPE_EMAIL;

            // A MessageType other than the three mapped ones returns the position itself as the
            // view type.
            return position;
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == ITEM_TYPE_NOTIFICATION)
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.adapter_lead_history_notification, parent, false);
                var viewHolder = new LeadHistoryNotificationViewHolder(itemView, _context, this);
                return viewHolder;
            }
            else if (viewType == ITEM_TYPE_COMMENT)
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.adapter_lead_history_attachments, parent, false);
                var viewHolder = new LeadHistoryAttachmentsViewHolder(itemView, _context, this);
                return viewHolder;
            }
            else if (viewType == ITEM_TYPE_EMAIL)
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.adapter_lead_history_email, parent, false);
                var viewHolder = new LeadHistoryEmailViewHolder(itemView, _context, this);
                return viewHolder;
            }

            // A view type other than the three constants gets no holder.
            return null;
        }
    }
}
