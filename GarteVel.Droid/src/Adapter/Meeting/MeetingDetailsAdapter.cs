/*
 * Shows a meeting's details and its message thread in one RecyclerView list: item 0 is a header
 * with the meeting fields and chip rows for tags, reminders and attendees, and each later item is
 * one message. GetItemViewType maps each message's MessageType to a view type, OnCreateViewHolder
 * inflates the matching layout and holder, and OnBindViewHolder fills it. The notification,
 * comment and e-mail holders derive from BaseViewHolder, which fills the author name, time and
 * avatar before each subclass fills its own body. The adapter keeps the last bound header holder
 * in a field so the chip-building Update methods can reach its flexbox layouts, and those methods
 * do nothing until the header has been bound. Most methods catch exceptions and log them with
 * LogException instead of letting them propagate.
 */
using Android.Support.V7.Widget;
using GarteVel.Helpers;
using GarteVel.Droid;
using GarteVel.Models;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using System;
using Android.Graphics;
using MaterialChipView;
using Android.Widget;
using Android.Content;
using Android.Provider;
using Android.Support.V4.Content;
using System.Linq;

namespace GarteVel.Droid.Adapter.Meeting
{
    using Activity = Android.App.Activity;
    /// <summary>
    /// Adapter for the whole detail screen: one header row followed by one row per message, with
    /// the header also hosting three chip rows rebuilt on every header bind.
    /// </summary>
    public class MeetingDetailsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Activity used to build chip views and handed to each view holder for fonts, inflation
        /// and image loading.
        /// </summary>
        Activity _context;
        List<MeetingMessageModel> _lstMeetingMessage;
        /// <summary>
        /// Messages in display order; list row n (n ≥ 1) shows element n - 1, because row 0 is
        /// taken by the header.
        /// </summary>
        MeetingModel _meeting;
        /// <summary>
        /// Header holder from the most recent header bind; UpdateTagView, UpdateReminderView and
        /// UpdateAttendeeView write into its layouts and return early while it is null.
        /// </summary>
        MeetingDetailHeaderViewHolder viewHolder;
        /// <summary>
        /// Attendees shown as chips in the header; only Title and Id of each entry are read.
        /// </summary>
        List<BaseTitleModel> _lstMeetingAttendees;
        /// <summary>
        /// View-type codes returned by GetItemViewType and switched on in both OnCreateViewHolder
        /// and OnBindViewHolder, so each value must stay distinct.
        /// </summary>
        const int View_Header = 1;
        const int ITEM_TYPE_NOTIFICATION = 2;
        const int ITEM_TYPE_COMMENT = 3;
        const int ITEM_TYPE_EMAIL = 4;

        public MeetingDetailsAdapter(Activity context, List<MeetingMessageModel> lstMeetingMessage, MeetingModel meeting,List<BaseTitleModel> lstMeetingAttendees)
        {
            _context = context;
            _lstMeetingMessage = lstMeetingMessage;
            _meeting = meeting;
            _lstMeetingAttendees = lstMeetingAttendees;
        }

        /// <summary>
        /// Counts the header plus one row per message, so an empty message list still yields 1 and
        /// shows the header alone; with 3 messages the count is 4.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (_lstMeetingMessage.Count > 0)
                {
                    return _lstMeetingMessage.Count + 1;
                }
                return 1;
            }
        }

        /// <summary>
        /// Position 0 is the header; any other position reads message index position - 1, so with
        /// three messages positions 1, 2 and 3 read indexes 0, 1 and 2.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return View_Header;
            }
            if (_lstMeetingMessage[position - 1].MessageType == MessageType.Notification)
            {
                return ITEM_TYPE_NOTIFICATION;

            }
            else if (_lstMeetingMessage[position - 1].MessageType == MessageType.Comment)
            {
                return ITEM_TYPE_COMMENT;

            }
            else if (_lstMeetingMessage[position - 1].MessageType == MessageType.Email)
            {
                return ITEM_TYPE_EMAIL;
            }
            return position;

        }

        /// <summary>
        /// GetItemViewType is recomputed for the position, so each cast below matches the holder
        /// type OnCreateViewHolder built for that same view type.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The case labels are the view-type constants: header, notification, comment and
                // e-mail.
                switch (GetItemViewType(position))
                {
                    case View_Header:
                        // Storing the header holder here is what lets the three Update calls below
                        // find the chip layouts; they must run after this assignment.
                        viewHolder = holder as MeetingDetailHeaderViewHolder;
                        viewHolder.BindData(_meeting);
                        // Chip rows are rebuilt on every header bind, so a rebind triggered by
                        // UpdateItem also refreshes tags, reminders and attendees.
                        UpdateTagView(_meeting.Tags);
                        UpdateReminderView(_meeting.Reminders);
                        UpdateAttendeeView(_lstMeetingAttendees);
                        return;
                    case ITEM_TYPE_NOTIFICATION:
                        var notificationViewHolder = holder as NotificationViewHolder;
                        // Message rows subtract one from the position to skip the header.
                        notificationViewHolder.BindData(_lstMeetingMessage[position - 1]);
                        break;

                    case ITEM_TYPE_COMMENT:
                        // Comment messages use the attachments holder, which shows the body text
                        // and a horizontal list of attachment ids.
                        var attachmentviewholder = holder as AttachmentsViewHolder;
                        attachmentviewholder.BindData(_lstMeetingMessage[position - 1]);
                        break;
                    case ITEM_TYPE_EMAIL:
                        var emailViewHolder = holder as EmailViewHolder;
                        emailViewHolder.BindData(_lstMeetingMessage[position - 1]);
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failed bind is only logged; the row is left as far as binding got.
                ex.LogException();
            }
        }

        /// <summary>
        /// Inflates the layout for the requested view type with attachToRoot false, since
        /// RecyclerView attaches the row itself; the parent is passed so the layout's params are
        /// resolved against it.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case View_Header:
                    {
                        var headerview = Android.Views.LayoutInflater.From(parent.Context).
                                                Inflate(Resource.Layout.Meeting_Detail_Header, parent, false);
                        // The header holder receives only the activity, while the message holders
                        // below also receive this adapter.
                        return new MeetingDetailHeaderViewHolder(headerview, _context);
                    }
                case ITEM_TYPE_NOTIFICATION:
                    {
                        var notificationview = Android.Views.LayoutInflater.From(parent.Context).
                                                Inflate(Resource.Layout.Meeting_Notification_Item, parent, false);
                        return new NotificationViewHolder(notificationview, _context, this);
                    }
                case ITEM_TYPE_COMMENT:
                    {
                        var commentView = Android.Views.LayoutInflater.From(parent.Context).
                                               Inflate(Resource.Layout.Meeting_Comment_Item, parent, false);
                        return new AttachmentsViewHolder(commentView, _context, this);
                    }
                case ITEM_TYPE_EMAIL:
                    {
                        var emailView = Android.Views.LayoutInflater.From(parent.Context).
                                               Inflate(Resource.Layout.Meeting_Email_Item, parent, false);
                        return new EmailViewHolder(emailView, _context, this);
                    }
            }
            return null;

        }

        /// <summary>
        /// Replaces all three data references at once; the lists are held by reference, so later
        /// changes the caller makes to them only appear after another bind.
        /// </summary>
        public void UpdateItem(List<MeetingMessageModel> lstMeetingMessage, MeetingModel meeting, List<BaseTitleModel> lstMeetingAttendees)
        {
            try
            {
                _lstMeetingMessage = lstMeetingMessage;
                _meeting = meeting;
                _lstMeetingAttendees = lstMeetingAttendees;
                // NotifyDataSetChanged rebinds every row, header included, so the chip rows are
                // rebuilt as well.
                this.NotifyDataSetChanged();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Old chips are removed first so a repeat call does not duplicate them, then each tag
        /// becomes a Chip wrapped in a RelativeLayout with 5 dp padding on every side and is added
        /// to the flexbox in list order.
        /// </summary>
        public void UpdateTagView(List<MeetingTagModel> lstTags)
        {
            try
            {
                if (viewHolder == null)
                {
                    return;
                }
                viewHolder.flexboxLayout.RemoveAllViews();
                // The outer container and the flexbox are shown or hidden on the same condition;
                // with an empty list both end up Gone.
                viewHolder.rltFleaxLayout.Visibility = lstTags.Any() ? ViewStates.Visible : ViewStates.Gone;

                if (lstTags.Count > 0)
                {
                    viewHolder.flexboxLayout.Visibility = ViewStates.Visible;
                    foreach (var item in lstTags)
                    {
                        var outerParams = new RelativeLayout(_context);
                        var outerlayoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent,
                                                                         RelativeLayout.LayoutParams.WrapContent);
                        outerParams.LayoutParameters = outerlayoutParams;
                        // Padding on the wrapper rather than the chip is what spaces neighbouring
                        // chips apart inside the wrapping flexbox.
                        outerParams.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                        var chip = new Chip(_context);
                        var params_chip = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent,
                                                                           RelativeLayout.LayoutParams.WrapContent);
                        chip.LayoutParameters = params_chip;

                        chip.ChipText = item.Title;
                        chip.TextColor = (int)Color.White;
                        // All chips built here use white text on a fixed background color parsed
                        // from a hex string, with a stroke size of 1.
                        chip.BackgroundColor = (int)Color.ParseColor("#7e7e7e");
                        chip.StrokeSize = 1;
                        // Each chip carries its model's Id in Tag.
                        chip.Tag = item.Id;
                        outerParams.AddView(chip);
                        viewHolder.flexboxLayout.AddView(outerParams);
                    }
                }
                else
                {
                    viewHolder.flexboxLayout.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // Runs after the try block even when an exception was logged, but not on the early
            // return when no header is bound.
            viewHolder.txtMeetingName.Focusable = true;
        }

        /// <summary>
        /// Same chip-building steps as UpdateTagView applied to the reminders row; lnrReminders is
        /// the outer container toggled here.
        /// </summary>
        public void UpdateReminderView(List<ReminderModel> lstReminder)
        {
            try
            {
                if (viewHolder == null)
                    return;
                viewHolder.reminderflexLayout.RemoveAllViews();
                viewHolder.lnrReminders.Visibility = lstReminder.Any() ? ViewStates.Visible : ViewStates.Gone;
                if (lstReminder.Count > 0)
                {
                    viewHolder.reminderflexLayout.Visibility = ViewStates.Visible;
                    foreach (var item in lstReminder)
                    {
                        var outerParams = new RelativeLayout(_context);
                        var outerlayoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent,
                                                                         RelativeLayout.LayoutParams.WrapContent);
                        outerParams.LayoutParameters = outerlayoutParams;
                        // Reminder wrappers get no left padding, unlike tag and attendee wrappers,
                        // so the first chip sits flush with the row's left edge and neighbouring
                        // chips are 5 dp apart from the right padding.
                        outerParams.SetPadding(Utils.DpToPixels(0), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                        var chip = new Chip(_context);
                        var params_chip = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent,
                                                                           RelativeLayout.LayoutParams.WrapContent);
                        chip.LayoutParameters = params_chip;

                        chip.ChipText = item.Title;
                        chip.TextColor = (int)Color.White;
                        chip.BackgroundColor = (int)Color.ParseColor("#7e7e7e");
                        chip.StrokeSize = 1;
                        chip.Tag = item.Id;
                        outerParams.AddView(chip);
                        viewHolder.reminderflexLayout.AddView(outerParams);
                    }
                }
                else
                {
                    viewHolder.reminderflexLayout.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            viewHolder.txtMeetingName.Focusable = true;
        }

        /// <summary>
        /// Builds attendee chips the same way as the other two Update methods; here only the
        /// flexbox's own visibility changes and no outer container is toggled.
        /// </summary>
        public void UpdateAttendeeView(List<BaseTitleModel> lstAttendees)
        {
            try
            {
                if (viewHolder == null)
                    return;
                viewHolder.attendeesflexLayout.RemoveAllViews();

                if (lstAttendees.Count > 0)
                {
                    viewHolder.attendeesflexLayout.Visibility = ViewStates.Visible;
                    foreach (var item in lstAttendees)
                    {
                        var outerParams = new RelativeLayout(_context);
                        var outerlayoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent,
                                                                         RelativeLayout.LayoutParams.WrapContent);
                        outerParams.LayoutParameters = outerlayoutParams;
                        outerParams.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                        var chip = new Chip(_context);
                        var params_chip = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent,
                                                                           RelativeLayout.LayoutParams.WrapContent);
                        chip.LayoutParameters = params_chip;

                        chip.ChipText = item.Title;
                        chip.TextColor = (int)Color.White;
                        chip.BackgroundColor = (int)Color.ParseColor("#7e7e7e");
                        chip.StrokeSize = 1;
                        chip.Tag = item.Id;
                        outerParams.AddView(chip);
                        viewHolder.attendeesflexLayout.AddView(outerParams);
                    }
                }
                else
                {
                    viewHolder.attendeesflexLayout.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            viewHolder.txtMeetingName.Focusable = true;
        }
    }

    /// <summary>
    /// Header row holder: looks up the meeting fields and the three flexbox chip rows once,
    /// configures their layout and fonts, and BindData fills in one meeting's values.
    /// </summary>
    public class MeetingDetailHeaderViewHolder : RecyclerView.ViewHolder
    {
        Activity _context;
        /// <summary>
        /// flexboxLayout holds tag chips, reminderflexLayout reminder chips and attendeesflexLayout
        /// attendee chips; they are public so the adapter can fill them.
        /// </summary>
        public Com.Google.Android.Flexbox.FlexboxLayout flexboxLayout { get; set; }
        MeetingModel _item;
        public Com.Google.Android.Flexbox.FlexboxLayout reminderflexLayout { get; set; }
        public Com.Google.Android.Flexbox.FlexboxLayout attendeesflexLayout { get; set; }
        public LinearLayout lnrReminders { get; set; }
        LinearLayout lnrLocation, lnrEndingAt, lnrDuration;

        public TextView txtMeetingName { get; set; }
        TextView txtAlldayValue, txtDescriptionValue, txtStartingAtValue, txtEndingAtValue, txtDurationValue, txtLocationValue;
        public LinearLayout lnrDescription { get; set; }
        /// <summary>
        /// Wraps the tag flexbox and is hidden together with it when there are no tags.
        /// </summary>
        public RelativeLayout rltFleaxLayout { get; set; }

        public MeetingDetailHeaderViewHolder(View itemView, Activity context) : base(itemView)
        {
            try
            {
                _context = context;
                flexboxLayout = itemView.FindViewById<Com.Google.Android.Flexbox.FlexboxLayout>(Resource.Id.flexboxLayout);
                lnrDescription = itemView.FindViewById<LinearLayout>(Resource.Id.lnrDescription);
                lnrEndingAt = itemView.FindViewById<LinearLayout>(Resource.Id.lnrEndingAt);
                rltFleaxLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.rltFleaxLayout);

                lnrDuration = itemView.FindViewById<LinearLayout>(Resource.Id.lnrDuration);
                lnrReminders = itemView.FindViewById<LinearLayout>(Resource.Id.lnrReminders);
                lnrLocation = itemView.FindViewById<LinearLayout>(Resource.Id.lnrLocation);

                reminderflexLayout = itemView.FindViewById<Com.Google.Android.Flexbox.FlexboxLayout>(Resource.Id.reminderflexLayout);
                attendeesflexLayout = itemView.FindViewById<Com.Google.Android.Flexbox.FlexboxLayout>(Resource.Id.attendeesflexLayout);

                // Each of the three flexbox layouts wraps chips onto new lines, aligns them to the
                // line start, spaces the lines evenly and draws dividers only between items.
                attendeesflexLayout.FlexWrap = Com.Google.Android.Flexbox.FlexWrap.Wrap;
                attendeesflexLayout.AlignItems = Com.Google.Android.Flexbox.AlignItems.FlexStart;
                attendeesflexLayout.AlignContent = Com.Google.Android.Flexbox.AlignContent.SpaceAround;
                attendeesflexLayout.SetShowDivider(Com.Google.Android.Flexbox.FlexboxLayout.ShowDividerMiddle);


                flexboxLayout.FlexWrap = Com.Google.Android.Flexbox.FlexWrap.Wrap;
                flexboxLayout.AlignItems = Com.Google.Android.Flexbox.AlignItems.FlexStart;
                flexboxLayout.AlignContent = Com.Google.Android.Flexbox.AlignContent.SpaceAround;
                flexboxLayout.SetShowDivider(Com.Google.Android.Flexbox.FlexboxLayout.ShowDividerMiddle);


                reminderflexLayout.FlexWrap = Com.Google.Android.Flexbox.FlexWrap.Wrap;
                reminderflexLayout.AlignItems = Com.Google.Android.Flexbox.AlignItems.FlexStart;
                reminderflexLayout.AlignContent = Com.Google.Android.Flexbox.AlignContent.SpaceAround;
                reminderflexLayout.SetShowDivider(Com.Google.Android.Flexbox.FlexboxLayout.ShowDividerMiddle);
                #region TextView
                txtMeetingName = itemView.FindViewById<TextView>(Resource.Id.txtMeetingName);

                txtDescriptionValue = itemView.FindViewById<TextView>(Resource.Id.txtDescriptionValue);

                txtStartingAtValue = itemView.FindViewById<TextView>(Resource.Id.txtStartingAtValue);

                txtEndingAtValue = itemView.FindViewById<TextView>(Resource.Id.txtEndingAtValue);

                txtDurationValue = itemView.FindViewById<TextView>(Resource.Id.txtDurationValue);
                // Label views are locals: they are only styled here and never changed on bind.
                var txtDescription = itemView.FindViewById<TextView>(Resource.Id.txtDescription);

                txtLocationValue = itemView.FindViewById<TextView>(Resource.Id.txtLocationValue);

                txtAlldayValue = itemView.FindViewById<TextView>(Resource.Id.txtAlldayValue);
                #endregion

                // Value fields use the medium font; the labels below use the regular font, except
                // the attendees label, which also uses medium.
                txtMeetingName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtDescriptionValue.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtStartingAtValue.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtEndingAtValue.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtDurationValue.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtDescription.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtLocationValue.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                #region TextView
                var txtAttendeesLabel = itemView.FindViewById<TextView>(Resource.Id.txtAttendeesLabel);

                TextView txtAllDay = itemView.FindViewById<TextView>(Resource.Id.txtAllDay);

                TextView txtStartingAt = itemView.FindViewById<TextView>(Resource.Id.txtStartingAt);

                TextView txtEndingAt = itemView.FindViewById<TextView>(Resource.Id.txtEndingAt);

                TextView txtDuration = itemView.FindViewById<TextView>(Resource.Id.txtDuration);

                TextView txtReminders = itemView.FindViewById<TextView>(Resource.Id.txtReminders);

                TextView txtLocation = itemView.FindViewById<TextView>(Resource.Id.txtLocation);
                #endregion

                txtAttendeesLabel.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtAllDay.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtStartingAt.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtEndingAt.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtDuration.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtReminders.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                txtLocation.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// All-day meetings show start and end as dates without time and hide duration, while timed
        /// meetings show start date and time plus duration and hide the end row.
        /// </summary>
        public void BindData(MeetingModel item)
        {
            try
            {
                _item = item;
                txtMeetingName.Text = _item.Name;
                // Description goes through HtmlTextWithLink rather than plain Text, and its row is
                // hidden when the description is null or empty.
                Utils.HtmlTextWithLink(_context, txtDescriptionValue, _item.Description);

                lnrDescription.Visibility = string.IsNullOrEmpty(_item.Description) ? ViewStates.Gone : ViewStates.Visible;

                txtAlldayValue.SetText(_item.AllDay ? Resource.String.Yes : Resource.String.No);
                // All-day starts read StartDateTime through Convert.ToDateTime with
                // Utils.DateFormat, while timed starts read StartDate with Utils.DateTimeFormat,
                // so the two cases use different source fields.
                txtStartingAtValue.Text = _item.AllDay ? Convert.ToDateTime(_item.StartDateTime).ToString(Utils.DateFormat) : (_item.StartDate).ToString(Utils.DateTimeFormat);
                lnrEndingAt.Visibility = _item.AllDay ? ViewStates.Visible : ViewStates.Gone;
                lnrDuration.Visibility = _item.AllDay ? ViewStates.Gone : ViewStates.Visible;
                // Only whichever of end date and duration is visible gets written; the hidden
                // field keeps its previous text.
                if (_item.AllDay)
                {
                    txtEndingAtValue.Text = Convert.ToDateTime(_item.StopDateTime).ToString(Utils.DateFormat);
                }
                else
                {
                    txtDurationValue.Text = _item.Duration.ToString();

                }
                txtLocationValue.Text = _item.Location;
                // Location row is hidden on null or empty, the same rule as the description.
                lnrLocation.Visibility = string.IsNullOrEmpty(_item.Location) ? ViewStates.Gone : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Base holder for message rows: finds the author avatar, name and time views, and BindData
    /// fills them from a MeetingMessageModel before each subclass fills its own body.
    /// </summary>
    public class BaseViewHolder : RecyclerView.ViewHolder
    {
        Activity _context;
        RecyclerView.Adapter _adapter;
        MeetingMessageModel _item;

        public ImageView imgAssignIcon { get; set; }

        public TextView txtUserName { get; set; }

        public TextView txtTime { get; set; }

        /// <summary>
        /// Looks up the avatar, name and time views in each message layout and sets their fonts
        /// once per holder.
        /// </summary>
        public BaseViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                imgAssignIcon = v.FindViewById<ImageView>(Resource.Id.imgAssignedIcon);

                txtUserName = v.FindViewById<TextView>(Resource.Id.txtUserName);

                txtTime = v.FindViewById<TextView>(Resource.Id.txtTime);
                txtUserName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                txtTime.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(MeetingMessageModel item)
        {
            try
            {
                _item = item;
                txtUserName.Text = _item.AuthorUserName;
                // With a SubTypeDescription the time line reads that text, a bullet, then
                // GetRelativeTime of CreateDate; without it the line is CreateDate formatted with
                // Utils.DateFormat, a bullet, then the same date with Utils.TimeFormat.
                if (!string.IsNullOrEmpty(_item.SubTypeDescription))
                {
                    txtTime.Text = System.String.Format("{0} • {1}", _item.SubTypeDescription, Utility.GetRelativeTime(_item.CreateDate));
                }
                else
                {
                    txtTime.Text = System.String.Format("{0} • {1}", _item.CreateDate.ToString(Utils.DateFormat), _item.CreateDate.ToString(Utils.TimeFormat));
                }
                // Avatar loads from the author URL with the placeholder drawable passed in; with
                // no URL the placeholder is set directly, so a recycled row does not keep the
                // previous author's image.
                if (!string.IsNullOrEmpty(_item.AuthorUserUrl))
                {
                    Utils.SetRemoteImage(imgAssignIcon, _item.AuthorUserUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.user_placeholder));
                }
                else
                {
                    imgAssignIcon.SetImageResource(Resource.Drawable.user_placeholder);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Holder for notification messages: shows either a list of tracking details or the HTML body,
    /// never both at once.
    /// </summary>
    public class NotificationViewHolder : BaseViewHolder
    {
        /// <summary>
        /// These fields are separate from BaseViewHolder's private fields of the same names, which
        /// are not visible here; both sets are filled from the same constructor arguments.
        /// </summary>
        Activity _context;
        RecyclerView.Adapter _adapter;
        MeetingMessageModel _item;
        public LinearLayout lnrAddComment { get; set; }

        public TextView txtBody { get; set; }

        public NotificationViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {

            try
            {
                _context = context;
                _adapter = adapter;
                lnrAddComment = v.FindViewById<LinearLayout>(Resource.Id.lnrAddComment);
                txtBody = v.FindViewById<TextView>(Resource.Id.txtBody);

            }
            catch (Exception ex)
            {
                ex.LogException();

            }

        }

        /// <summary>
        /// Declared with new, so it hides BaseViewHolder.BindData: the adapter calls it through a
        /// NotificationViewHolder variable, which selects this version, whereas a call through a
        /// BaseViewHolder reference would fill only the author row.
        /// </summary>
        public new void BindData(MeetingMessageModel item)
        {
            try
            {

                base.BindData(item);
                _item = item;
                // With tracking values the body is hidden and one inflated row per value is added;
                // for example, two values give two rows showing their TrackingDetail text in list
                // order.
                if (_item.Trackingvalue.Count > 0)
                {
                    // Clearing first keeps rows from a previously bound message from piling up in
                    // a recycled holder.
                    lnrAddComment.RemoveAllViews();
                    txtBody.Visibility = ViewStates.Gone;
                    lnrAddComment.Visibility = ViewStates.Visible;
                    for (int i = 0; i < _item.Trackingvalue.Count; i++)
                    {
                        // Inflated with no parent, so the row receives its layout params from
                        // lnrAddComment when it is added.
                        View view = LayoutInflater.From(_context).Inflate(Resource.Layout.Meeting_Notification_Comment, null);
                        TextView[] txtviewCom = new TextView[_item.Trackingvalue.Count];
                        txtviewCom[i] = view.FindViewById<TextView>(Resource.Id.txtComment);
                        txtviewCom[i].Text = _item.Trackingvalue[i].TrackingDetail;
                        lnrAddComment.AddView(view);
                    }

                }
                else
                {
                    // Without tracking values the body is shown through HtmlTextWithLink and the
                    // tracking container is hidden, with any earlier rows left in it but
                    // invisible.
                    txtBody.Visibility = ViewStates.Visible;
                    lnrAddComment.Visibility = ViewStates.Gone;
                    Utils.HtmlTextWithLink(_context, txtBody, _item.Body);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();

            }
        }
    }

    /// <summary>
    /// Holder for comment messages: shows the body as HTML and the message's attachment ids in a
    /// nested horizontal RecyclerView.
    /// </summary>
    public class AttachmentsViewHolder:BaseViewHolder
    {
        Activity _context;
        RecyclerView.Adapter _adapter;
        MeetingMessageModel _item;
        /// <summary>
        /// Nested adapter for the attachment list, created on the first bind that has attachments
        /// and reused on later binds of this holder.
        /// </summary>
        AttachmentsAdapter _attachmentsAdapter;

        public RecyclerView recyclerViewAttachments { get; set; }

        public TextView txtAttachmentsDescription { get; set; }

        public AttachmentsViewHolder(View v,Activity context,RecyclerView.Adapter adapter)
            :base(v,context,adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                recyclerViewAttachments = v.FindViewById<RecyclerView>(Resource.Id.recyclerViewAttachments);

                txtAttachmentsDescription = v.FindViewById<TextView>(Resource.Id.txtAttachmentsDescription);
                txtAttachmentsDescription.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);

                // Horizontal, non-reversed layout so attachments scroll sideways, starting at
                // position 0.
                LinearLayoutManager layoutManager = new LinearLayoutManager(_context, LinearLayoutManager.Horizontal, false);
                layoutManager.ScrollToPosition(0);
                recyclerViewAttachments.SetLayoutManager(layoutManager);
                recyclerViewAttachments.SmoothScrollToPosition(0);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        new public void BindData(MeetingMessageModel item)
        {
            try
            {
                // Author row is filled first through the hidden base method, then the body and
                // attachments.
                base.BindData(item);
                _item = item;
                Utils.HtmlTextWithLink(_context, txtAttachmentsDescription, _item.Body);

                // An empty AttachmentIds list hides the nested list and leaves the nested adapter
                // and its items untouched.
                if (_item.AttachmentIds.Count > 0)
                {
                    recyclerViewAttachments.Visibility = ViewStates.Visible;

                    // Holders are recycled across messages, so later binds swap the new ids into
                    // the existing adapter through UpdateItem instead of building another one.
                    if (_attachmentsAdapter == null)
                    {
                        _attachmentsAdapter = new AttachmentsAdapter(_context, _item.AttachmentIds);
                        recyclerViewAttachments.SetAdapter(_attachmentsAdapter);
                    }
                    else
                    {
                        _attachmentsAdapter.UpdateItem(_item.AttachmentIds);
                    }
                }
                else
                {
                    recyclerViewAttachments.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Holder for e-mail messages: fills the shared author row, then shows the body through
    /// HtmlTextWithLink.
    /// </summary>
    public class EmailViewHolder : BaseViewHolder
    {
        Activity _context;
        RecyclerView.Adapter _adapter;
        MeetingMessageModel _item;
        public TextView txtEmailDescription { get; set; }

        public EmailViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;

                txtEmailDescription = v.FindViewById<TextView>(Resource.Id.txtEmailDescription);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Hides BaseViewHolder.BindData the same way as the other message holders, and fills the
        /// base author row before the e-mail body.
        /// </summary>
        new public void BindData(MeetingMessageModel item)
        {
            try
            {
                base.BindData(item);
                _item = item;

                Utils.HtmlTextWithLink(_context, txtEmailDescription, _item.Body);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
