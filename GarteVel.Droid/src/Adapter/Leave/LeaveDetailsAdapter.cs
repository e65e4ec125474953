/*
 * Builds the leave detail screen as one list: a header row filled from the LeaveModel, followed by
 * one row per LeaveMessageModel. GetItemViewType maps each position to a view-type id by message
 * type, OnCreateViewHolder inflates the matching layout for that id, and OnBindViewHolder passes
 * the header the model and each message row its message at position - 1. UpdateItems swaps the
 * list and the model together and redraws every row. Bind and update failures are logged rather
 * than thrown, but GetItemViewType and OnCreateViewHolder have no try block, so their exceptions
 * propagate to RecyclerView.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using GarteVel.Helpers;
using GarteVel.Models;
using System;
using System.Collections.Generic;
using Color = Android.Graphics.Color;
using Fragment = Android.Support.V4.App.Fragment;

namespace GarteVel.Droid.Adapter.Leave
{
    using Activity = Android.App.Activity;

    /// <summary>
    /// Detail list: position 0 is always the header with the request fields; position n shows
    /// message n-1 of the thread.
    /// </summary>
    public class LeaveDetailsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Handed to every holder, which uses it to load fonts, inflate child rows and resolve
        /// drawables.
        /// </summary>
        Activity _context;
        /// <summary>
        /// Read by ItemCount, GetItemViewType and OnBindViewHolder; ItemCount reads Count without a
        /// check, so a null list throws there.
        /// </summary>
        List<LeaveMessageModel> _lstLeaveMessage;
        /// <summary>
        /// Only the header row reads this model; message rows never touch it.
        /// </summary>
        LeaveModel _leaveModel;
        /// <summary>
        /// Set each time position 0 is bound, so it holds the header holder that was bound most
        /// recently.
        /// </summary>
        LeaveHeaderHolder headerHolder;

        /// <summary>
        /// View-type ids. The header constant is also added to ItemCount as a count of one, so it
        /// must stay 1.
        /// </summary>
        public static int View_Header = 1;
        /// <summary>
        /// The four ids are distinct, so each one selects exactly one layout and holder class in
        /// OnCreateViewHolder.
        /// </summary>
        public static int ITEM_TYPE_COMMENT = 3;
        public static int ITEM_TYPE_NOTIFICATION = 2;
        public static int ITEM_TYPE_EMAIL = 4;

        /// <summary>
        /// Only stores what it is given; nothing is inflated or bound until RecyclerView asks for
        /// rows.
        /// </summary>
        public LeaveDetailsAdapter(Activity context, List<LeaveMessageModel> lstLeaveMessage, LeaveModel leaveModel)
        {
            _context = context;
            _lstLeaveMessage = lstLeaveMessage;
            _leaveModel = leaveModel;
        }

        /// <summary>
        /// Always at least one row, the header. For example, 3 messages give 4 rows and no messages
        /// give 1.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                // Both branches return Count + 1, because View_Header is 1.
                if (_lstLeaveMessage.Count > 0)
                    return _lstLeaveMessage.Count + View_Header;
                else
                    return View_Header;
            }
        }

        /// <summary>
        /// Call this whenever either the message list or the request changes. NotifyDataSetChanged
        /// recomputes view types and rebinds the header and every message, with no per-item diff.
        /// </summary>
        public void UpdateItems(List<LeaveMessageModel> lstLeaveMessage, LeaveModel leaveModel)
        {
            try
            {
                _lstLeaveMessage = lstLeaveMessage;
                _leaveModel = leaveModel;
                NotifyDataSetChanged();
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
                // The type is recomputed from the current list, so it matches the holder
                // OnCreateViewHolder built for this position only while the list is unchanged in
                // between.
                int itemViewType = GetItemViewType(position);

                // The header is bound from _leaveModel and reads nothing from the message list.
                if (itemViewType == View_Header)
                {
                    // The as cast yields null for a holder of another class; the BindData call
                    // then throws, and the exception is logged below.
                    headerHolder = holder as LeaveHeaderHolder;
                    headerHolder.BindData(_leaveModel);
                    // Returning here keeps position 0 from reaching the message branches, which
                    // would index message -1.
                    return;
                }

                // position - 1 skips the header, so row 1 binds message 0.
                if (itemViewType == ITEM_TYPE_NOTIFICATION)
                {
                    (holder as LeaveNotificationViewHolder).BindData(_lstLeaveMessage[position - 1]);
                }

                else if (itemViewType == ITEM_TYPE_COMMENT)
                {
                    (holder as LeaveAttachmentsViewHolder).BindData(_lstLeaveMessage[position - 1]);
                }

                else if (itemViewType == ITEM_TYPE_EMAIL)
                {
                    (holder as LeaveEmailViewHolder).BindData(_lstLeaveMessage[position - 1]);
                }
            }
            catch(Exception ex)
            {
                // This catches cast and index failures in this method; each holder's BindData also
                // catches and logs its own errors.
                ex.LogException();
            }
        }

        /// <summary>
        /// A message of any other type returns its own position as the view type.
        /// OnCreateViewHolder then returns null for it, unless the position happens to equal one of
        /// the known ids.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            // Position 0 is tested first, so position - 1 in the later branches is never negative.
            // A position past the list's end throws, and nothing here catches it.
            if (position == 0)
                return View_Header;
            else if (_lstLeaveMessage[position - 1].MessageType == MessageType.Notification)
                return ITEM_TYPE_NOTIFICATION;
            else if (_lstLeaveMessage[position - 1].MessageType == MessageType.Comment)
                return ITEM_TYPE_COMMENT;
            else if (_lstLeaveMessage[position - 1].MessageType == MessageType.Email)
                return ITEM_TYPE_EMAIL;

            return position;
        }

        /// <summary>
        /// Returns null for any view type it does not know.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Every branch inflates with attachToRoot false, because RecyclerView adds the row
            // view itself.
            if (viewType == View_Header)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.lv_header_leavedetails, parent, false);
                // The header holder receives only the activity; the message holders also receive
                // this adapter.
                return new LeaveHeaderHolder(v, _context);
            }
            else if (viewType == ITEM_TYPE_NOTIFICATION)
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.lv_message_notification_item, parent, false);
                return new LeaveNotificationViewHolder(itemView, _context, this);
            }
            else if (viewType == ITEM_TYPE_COMMENT)
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.lv_message_comment_item, parent, false);
                // Comment messages use the attachments holder, which shows the HTML body and a
                // horizontal attachment strip.
                return new LeaveAttachmentsViewHolder(itemView, _context, this);
            }
            else if (viewType == ITEM_TYPE_EMAIL)
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.lv_message_email_in_item, parent, false);
                // Email messages use the lv_message_email_in_item layout and the email holder.
                return new LeaveEmailViewHolder(itemView, _context, this);
            }
            return null;
        }

        /// <summary>
        /// Header card with the request's name, its optional HTML description, and the summary
        /// fields.
        /// </summary>
        public class LeaveHeaderHolder : RecyclerView.ViewHolder
        {
            public TextView txtLeaveName { get; set; }

            public TextView txtDescription { get; set; }
            public TextView txtDescriptionHtml { get; set; }
            public View viewDescription { get; set; }

            public TextView txtLeaveTypeValue { get; set; }
            
            public TextView txtStartDateValue { get; set; }
            
            public TextView txtEndDateValue { get; set; }
            
            public TextView txtNumberOfDayValue { get; set; }
            
            public TextView txtStatusValue { get; set; }

            Activity _activity;
            LeaveModel _item;

            /// <summary>
            /// Views are looked up and fonts set once per holder; BindData later changes only
            /// texts, colour and visibility.
            /// </summary>
            public LeaveHeaderHolder(View view, Activity activity) : base(view)
            {
                try
                {
                    _activity = activity;
                    txtLeaveName = view.FindViewById<TextView>(Resource.Id.txtLeaveName);
                    txtDescription = view.FindViewById<TextView>(Resource.Id.txtDescription);
                    txtDescriptionHtml = view.FindViewById<TextView>(Resource.Id.txtDescriptionHtml);
                    viewDescription = view.FindViewById<View>(Resource.Id.viewDescription);

                    // Caption TextViews stay local because they only need a font; only the value
                    // fields are properties rewritten on every bind.
                    TextView txtLeaveType = view.FindViewById<TextView>(Resource.Id.txtLeaveType);
                    txtLeaveTypeValue = view.FindViewById<TextView>(Resource.Id.txtLeaveTypeValue);

                    TextView txtStartDate = view.FindViewById<TextView>(Resource.Id.txtStartDate);
                    txtStartDateValue = view.FindViewById<TextView>(Resource.Id.txtStartDateValue);

                    TextView txtEndDate = view.FindViewById<TextView>(Resource.Id.txtEndDate);
                    txtEndDateValue = view.FindViewById<TextView>(Resource.Id.txtEndDateValue);

                    TextView txtNumberOfDay = view.FindViewById<TextView>(Resource.Id.txtNumberOfDay);
                    txtNumberOfDayValue = view.FindViewById<TextView>(Resource.Id.txtNumberOfDayValue);

                    TextView txtStatus = view.FindViewById<TextView>(Resource.Id.txtStatus);
                    txtStatusValue = view.FindViewById<TextView>(Resource.Id.txtStatusValue);
                    
                    txtLeaveName.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtDescription.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtDescriptionHtml.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);

                    txtLeaveTypeValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtLeaveType.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);

                    txtStartDate.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtStartDateValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);

                    txtEndDate.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtEndDateValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);

                    txtNumberOfDay.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtNumberOfDayValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);

                    txtStatus.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtStatusValue.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);         
                }
                catch (Exception ex)
                {
                    // If any lookup returns null, the next call on it throws, so the remaining
                    // lookups or fonts are skipped and the failure is logged.
                    ex.LogException();
                }
            }
            
            /// <summary>
            /// The description label, its HTML body and the divider are shown or hidden together.
            /// An empty or null description hides all three, so nothing stale shows after a rebind.
            /// </summary>
            public void BindData(LeaveModel item)
            {
                try
                {
                    // The model is stored on the holder but is only read within this method.
                    _item = item;
                    txtLeaveName.Text = _item.DisplayName;
                    if (!string.IsNullOrEmpty(_item.Description))
                    {
                        txtDescription.Visibility = ViewStates.Visible;
                        txtDescriptionHtml.Visibility = ViewStates.Visible;
                        viewDescription.Visibility = ViewStates.Visible;
                        // The description is parsed as HTML in legacy mode; the plain label above
                        // it is only the caption.
                        txtDescriptionHtml.TextFormatted = Html.FromHtml(_item.Description, FromHtmlOptions.ModeLegacy);
                    }

                    else
                    {
                        txtDescription.Visibility = ViewStates.Gone;
                        txtDescriptionHtml.Visibility = ViewStates.Gone;
                        viewDescription.Visibility = ViewStates.Gone;
                    }

                    // The summary fields are filled whether or not a description is present.
                    txtLeaveTypeValue.Text = _item.HolidayStatusName;
                    txtStartDateValue.Text = _item.DateFrom;
                    txtEndDateValue.Text = _item.DateTo;
                    txtNumberOfDayValue.Text = _item.NumberOfDaysTemp.ToString();
                    // On this screen the status colour applies only to the status text.
                    txtStatusValue.Text = _item.LeaveStatus;
                    // A colour string that cannot be parsed throws here after the status text has
                    // already been set.
                    txtStatusValue.SetTextColor(Color.ParseColor(_item.LeaveStatusTextcolor));
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }
    }
}
