/*
 * Feeds a RecyclerView of quotation history messages, choosing one of three row layouts and
 * holders by each message's MessageType. GetItemViewType maps Notification, Comment and Email to
 * fixed view-type codes, and OnCreateViewHolder inflates the matching layout and holder.
 * OnBindViewHolder casts the holder back to that type and binds the message together with a flag
 * marking the first row. The visible count is capped at three unless the adapter's activity is a
 * LeadHistoryActivity, which shows the full list. QuotationHistoryBaseViewHolder holds the author
 * avatar, name and time views and fills them from a QuotationMessageModel.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Helpers;
using GarteVel.Models;
using Newtonsoft.Json;

namespace GarteVel.Droid.Adapter.CRM.Quotation
{
    public class QuotationDetailsHistoryAdapter : RecyclerView.Adapter
    {
        private Android.App.Activity _context;
        private List<QuotationMessageModel> _lstQuotationMessage;

        /// <summary>
        /// View-type codes returned by GetItemViewType and tested in both OnCreateViewHolder and
        /// OnBindViewHolder, so the two always pick the same holder class.
        /// </summary>
        public static int ITEM_TYPE_COMMENT = 3;
        public static int ITEM_TYPE_NOTIFICATION = 2;
        public static int ITEM_TYPE_EMAIL = 4;

        /// <summary>
        /// Set on each bind to whether the position is 0; being shared adapter state, it reflects
        /// only the most recent bind.
        /// </summary>
        public bool _isFirstLine;

        public QuotationDetailsHistoryAdapter(Android.App.Activity context, List<QuotationMessageModel> lstQuotationMessage)
        {
            this._context = context;
            _lstQuotationMessage = lstQuotationMessage;
        }

        public override int ItemCount
        {
            get
            {
                // The comparison is true when _context is a LeadHistoryActivity, since the as-cast
                // yields the same reference. It is also true when _context is null, because both
                // sides are then null. In those cases every message is counted.
                if (this._context == (this._context as LeadHistoryActivity))
                {
                    return _lstQuotationMessage.Count;
                }
                // Otherwise at most three rows are reported: a list of 5 messages reports 3, and a
                // list of 2 reports 2.
                if (_lstQuotationMessage.Count >= 3)
                {
                    return 3;
                }
                return _lstQuotationMessage.Count;
            }
        }

        /// <summary>
        /// Replaces the list and redraws; ItemCount applies its cap again to the new list.
        /// </summary>
        public void UpdateItem(List<QuotationMessageModel> lstQuotationMessage)
        {
            try
            {
                _lstQuotationMessage = lstQuotationMessage;
                this.NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The type is recomputed from the message so the cast below matches the holder
                // OnCreateViewHolder built for this type.
                int viewType = GetItemViewType(position);
                // Only position 0 counts as the first line, e.g. binding position 0 passes true
                // and position 1 passes false.
                if (position == 0)
                {
                    _isFirstLine = true;
                }
                else
                {
                    _isFirstLine = false;
                }
                if (viewType == ITEM_TYPE_NOTIFICATION)
                {
                    ((QuotationHistoryNotificationViewHolder)holder).BindData(_lstQuotationMessage[position], _isFirstLine);
                }
                else if (viewType == ITEM_TYPE_COMMENT)
                {
                    ((QuotationHistoryAttachmentsViewHolder)holder).BindData(_lstQuotationMessage[position], _isFirstLine);
                }
                else if (viewType == ITEM_TYPE_EMAIL)
                {
                    ((QuotationHistoryEmailViewHolder)holder).BindData(_lstQuotationMessage[position], _isFirstLine);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// For any MessageType other than Notification, Comment or Email, the position itself is
        /// returned as the view type.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (_lstQuotationMessage[position].MessageType == MessageType.Notification)
            {
                return ITEM_TYPE_NOTIFICATION;
            }
            else if (_lstQuotationMessage[position].MessageType == MessageType.Comment)
            {
                return ITEM_TYPE_COMMENT;
            }
            else if (_lstQuotationMessage[position].MessageType == MessageType.Email)
            {
                return ITEM_TYPE_EMAIL;
            }
            else
            {
                return position;
            }
        }

        /// <summary>
        /// Inflates with the parent for layout params but with attachToRoot false, since
        /// RecyclerView attaches the view itself; each holder receives the activity and this
        /// adapter.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == ITEM_TYPE_NOTIFICATION)
            {
                var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.layout_tracking_message_notification, parent, false);
                return new QuotationHistoryNotificationViewHolder(itemView, _context, this);
            }
            else if (viewType == ITEM_TYPE_COMMENT)
            {
                var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.layout_tracking_messages_attachment, parent, false);
                return new QuotationHistoryAttachmentsViewHolder(itemView, _context, this);
            }
            else if (viewType == ITEM_TYPE_EMAIL)
            {
                var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.layout_tracking_message_no_attachment, parent, false);
                return new QuotationHistoryEmailViewHolder(itemView, _context, this);
            }
            // Reached only for a view type other than the three codes.
            return null;
        }
    }

    /// <summary>
    /// Shared row parts for history entries: author avatar, author name, and a time line filled by
    /// BindData.
    /// </summary>
    public class QuotationHistoryBaseViewHolder : RecyclerView.ViewHolder
    {
        private Android.App.Activity _context;
        private RecyclerView.Adapter _adapter;

        public ImageView imgAssignIcon { get; set; }

        public TextView txtUserName { get; set; }

        public TextView txtTime { get; set; }

        /// <summary>
        /// Message most recently passed to BindData.
        /// </summary>
        private QuotationMessageModel _item;

        /// <summary>
        /// Looks the views up once and sets their fonts; if an id is missing from the layout, the
        /// typeface call throws, the exception is logged, and the holder is left partly set up.
        /// </summary>
        public QuotationHistoryBaseViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                imgAssignIcon = v.FindViewById<ImageView>(Resource.Id.imgAssignIcon);
                txtUserName = v.FindViewById<TextView>(Resource.Id.txtUserName);
                txtTime = v.FindViewById<TextView>(Resource.Id.txtTime);
                txtUserName.SetTypeface(FontFactory.GetRobotoMedium(context), Android.Graphics.TypefaceStyle.Normal);
                txtTime.SetTypeface(FontFactory.GetRobotoRegular(context), Android.Graphics.TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(QuotationMessageModel item)
        {
            try
            {
                _item = item;
                txtUserName.Text = item.AuthorUserName;

                // With a sub-type description, the time line reads "description • relative time".
                // Otherwise it shows the creation date and time, formatted with Utils.DateFormat
                // and Utils.TimeFormat and joined by a bullet.
                if (!string.IsNullOrEmpty(item.SubTypeDescription))
                {
                    this.txtTime.Text = string.Format("{0} • {1}", item.SubTypeDescription, Utility.GetRelativeTime(item.CreateDate));
                }
                else
                {
                    this.txtTime.Text = string.Format("{0} • {1}", item.CreateDate.ToString(Utils.DateFormat), item.CreateDate.ToString(Utils.TimeFormat));
                }

                // A remote avatar is loaded only when a URL exists, also passing the
                // my_profile_image drawable. Without a URL that drawable is set directly, so a
                // recycled row doesn't keep a previous author's picture.
                if (!string.IsNullOrEmpty(item.AuthorUserUrl))
                {
                    Utils.SetRemoteImage(imgAssignIcon, item.AuthorUserUrl, true, false, Android.Support.V4.Content.ContextCompat.GetDrawable(_context, Resource.Drawable.my_profile_image));
                }
                else
                {
                    imgAssignIcon.SetImageResource(Resource.Drawable.my_profile_image);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
