/*
 * Feeds a RecyclerView for a single task's detail screen: one header row describing the task,
 * followed by one row per task message. GetItemViewType picks a row type from the message's
 * MessageType, OnCreateViewHolder inflates the matching layout and holder, and OnBindViewHolder
 * passes the message at position minus one to that holder's BindData. The header holder is kept in
 * a field so UpdateTagView can rebuild its tag chips whenever the header is bound. Each message
 * holder extends BaseViewHolder, which fills in the author, avatar and time line before the
 * subclass fills in its body.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Helper;
using GarteVel.Helpers;
using GarteVel.Models;
using Square.Picasso;
using MaterialChipView;
using Android.Webkit;
using Com.Google.Android.Flexbox;
using Android.Support.V4.Content;

namespace GarteVel.Droid.Adapter
{
    /// <summary>
    /// Row zero is always the header, so every message row is shifted down by one and indexes into
    /// _lstTaskMessage at position - 1.
    /// </summary>
    public class TaskDetailsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Hosting activity, used for inflating, fonts, colors and starting activities;
        /// HeaderHolder later casts it to TaskDetailsActivity to read attachment counts.
        /// </summary>
        private Android.App.Activity _context;
        /// <summary>
        /// Message rows shown below the header; replaced as a whole by UpdateItems.
        /// </summary>
        private List<TaskMessageModel> _lstTaskMessage;
        private TaskModel _task;

        /// <summary>
        /// View type ids for the four row kinds; View_Header also serves as the count of header
        /// rows added in ItemCount.
        /// </summary>
        public static int View_Header = 1;
        public static int ITEM_TYPE_COMMENT = 3;
        public static int ITEM_TYPE_NOTIFICATION = 2;
        public static int ITEM_TYPE_EMAIL = 4;

        /// <summary>
        /// Set only when the header row is bound, so it stays null until then; UpdateTagView uses
        /// it to reach the tag layout.
        /// </summary>
        HeaderHolder headerHolder;
        public TaskDetailsAdapter(Android.App.Activity context, List<TaskMessageModel> lstTaskMessage, TaskModel task)
        {
            _context = context;
            _lstTaskMessage = lstTaskMessage;
            _task = task;
        }

        /// <summary>
        /// Always the message count plus one header row: with 3 messages this is 4, and with an
        /// empty list it is 1, so the header shows on its own.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (_lstTaskMessage.Count > 0)
                {
                    return _lstTaskMessage.Count + View_Header;
                }
                return View_Header;//default
            }
        }

        /// <summary>
        /// Swaps in new list and task references and asks the RecyclerView to rebind every row,
        /// which also rebinds the header and rebuilds its tag chips.
        /// </summary>
        public void UpdateItems(List<TaskMessageModel> lstTaskMessage, TaskModel task)
        {
            try
            {
                _lstTaskMessage = lstTaskMessage;
                _task = task;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Chooses the holder by view type and hands it the data; any exception from a binding is
        /// logged and that row is left as it was.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // Calls the same method the RecyclerView uses, so the cast below matches the
                // holder that OnCreateViewHolder built for this type.
                int itemType = GetItemViewType(position);

                //HEADER
                if (itemType == View_Header)
                {
                    // Captured here so UpdateTagView, which reads the field rather than a
                    // parameter, can reach the header's views.
                    headerHolder = holder as HeaderHolder;
                    headerHolder.BindData(_task);
                    // Runs after BindData because BindData sets viewDescription from description
                    // and tags, and UpdateTagView then forces it visible when there is at least
                    // one tag.
                    UpdateTagView(_task.Tags);
                    return;
                }

                // Messages start one row below the header: position 2 binds _lstTaskMessage[1].
                // Comment messages are shown by AttachmentsViewHolder, not a holder named for
                // comments.
                if (itemType == ITEM_TYPE_NOTIFICATION)
                {
                    ((NotificationViewHolder)holder).BindData(_lstTaskMessage[position - 1]);
                }
                else if (itemType == ITEM_TYPE_COMMENT)
                {
                    ((AttachmentsViewHolder)holder).BindData(_lstTaskMessage[position - 1]);
                }
                else if (itemType == ITEM_TYPE_EMAIL)
                {
                    ((EmailViewHolder)holder).BindData(_lstTaskMessage[position - 1]);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Position 0 maps to the header; every other position maps from its message's MessageType
        /// to one of the three message row types.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
                return View_Header;
            else
            {
                //FOR NOTIFICATION
                if (_lstTaskMessage[position - 1].MessageType == MessageType.Notification)
                {
                    return ITEM_TYPE_NOTIFICATION;
                }
                else if (_lstTaskMessage[position - 1].MessageType == MessageType.Comment)//FOR COMMENT
                {
                    return ITEM_TYPE_COMMENT;
                }
                else if (_lstTaskMessage[position - 1].MessageType == MessageType.Email)//FOR EMAIL
                {
                    return ITEM_TYPE_EMAIL;
                }
            }
            // Reached only for a message whose type is none of the three handled ones; the
            // position number itself is then returned as the view type.
            return position;
        }

        /// <summary>
        /// Each view type gets its own layout and holder type; message holders also receive the
        /// activity and this adapter. For any view type not matched here the method returns null.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == View_Header)
            {
                // Inflated with the parent but attachToRoot false, so the parent's layout
                // parameters apply while the RecyclerView stays in charge of adding the view.
                var itemView = LayoutInflater.From(parent.Context).
                    Inflate(Resource.Layout.footer_task_details, parent, false);
                return new HeaderHolder(itemView, _context);
            }
            if (viewType == ITEM_TYPE_NOTIFICATION)
            {
                View view = LayoutInflater.From(parent.Context).
                    Inflate(Resource.Layout.item_task_details_notification, parent, false);
                return new NotificationViewHolder(view, _context, this);
            }
            else if (viewType == ITEM_TYPE_COMMENT)
            {
                View view = LayoutInflater.From(parent.Context).
                    Inflate(Resource.Layout.item_task_details_comment, parent, false);
                return new AttachmentsViewHolder(view, _context, this);
            }
            else if (viewType == ITEM_TYPE_EMAIL)
            {
                View view = LayoutInflater.From(parent.Context).
                    Inflate(Resource.Layout.item_task_details_email, parent, false);
                return new EmailViewHolder(view, _context, this);
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the header's tag chips from scratch on every call, so binding twice never
        /// duplicates chips.
        /// </summary>
        public void UpdateTagView(List<TaskTagModel> lstTags)
        {
            try
            {
                // Nothing to draw into until the header row has been bound at least once.
                if (headerHolder == null)
                {
                    return;
                }

                headerHolder.flexLayout.RemoveAllViews();

                // With no tags only the chip layout is hidden; viewDescription keeps whatever
                // visibility BindData gave it.
                if (lstTags.Count > 0)
                {
                    headerHolder.flexLayout.Visibility = ViewStates.Visible;
                    headerHolder.viewDescription.Visibility = ViewStates.Visible;
                    for (int i = 0; i < lstTags.Count; i++)
                    {
                        // Each chip is wrapped in its own container with 5 dp padding on every
                        // side, which spaces neighbouring chips inside the flexbox.
                        RelativeLayout relchip = new RelativeLayout(_context);
                        RelativeLayout.LayoutParams relChipparam = new RelativeLayout.LayoutParams
                            (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        relchip.LayoutParameters = relChipparam;
                        relchip.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5),
                            Utils.DpToPixels(5), Utils.DpToPixels(5));

                        MaterialChipView.Chip tagChip = new MaterialChipView.Chip(_context);
                        RelativeLayout.LayoutParams chipParam = new RelativeLayout.LayoutParams
                            (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        tagChip.LayoutParameters = chipParam;
                        tagChip.ChipText = lstTags[i].Name;
                        tagChip.TextColor = Color.White.ToArgb();
                        // The tag's Color string is parsed as an Android color; a string
                        // ParseColor rejects throws, the exception is logged by the catch below,
                        // and the tags after it get no chips.
                        tagChip.BackgroundColor = Color.ParseColor(lstTags[i].Color).ToArgb();
                        tagChip.StrokeSize = 1;
                        // The tag's Id is stored on the chip view so the chip can later be matched
                        // back to its tag.
                        tagChip.Tag = lstTags[i].Id;

                        relchip.AddView(tagChip);

                        headerHolder.flexLayout.AddView(relchip);
                    }
                }
                else
                {
                    headerHolder.flexLayout.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // Runs after the try block whenever headerHolder was non-null, including when chip
            // building threw.
            headerHolder.txtTaskName.Focusable = true;
        }


        #region HEADER HOLDER

        /// <summary>
        /// Holds the header row's views: task name, assignee avatar or initial, due date, HTML
        /// description, subtask and attachment counters, and the tag flexbox that UpdateTagView
        /// fills.
        /// </summary>
        public class HeaderHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// Task from the last BindData; the two click handlers read its Id and Name, so they
            /// depend on BindData having run first.
            /// </summary>
            TaskModel _item;
            Android.App.Activity _activity;

            public TextView txtTaskName { get; set; }
            public ImageView imgUserICon { get; set; }
            public TextView txtLogo { get; set; }
            public TextView txtAssignedName { get; set; }
            public TextView txtDueDate { get; set; }
            public TextView txtDueDateValue { get; set; }
            public TextView txtDescription { get; set; }
            public TextView txtDescriptionHtml { get; set; }
            public WebView wvDescription { get; set; }
            public LinearLayout lnrDescription { get; set; }
            public View viewDescription { get; set; }
            public TextView txtSubTasksValue { get; set; }
            public RelativeLayout rltSubtasks { get; set; }
            public View viewSubtasks { get; set; }
            public FlexboxLayout flexLayout { get; set; }
            public LinearLayout lnrDueDate { get; set; }
            public ImageView imgCalendar { get; set; }
            public RelativeLayout rltAttachments { get; set; }
            public TextView txtAttachmentsValue { get; set; }
            public View viewAttachments { get; set; }

            /// <summary>
            /// Looks up all header views, applies fonts and the theme color from Utils, and wires
            /// the two click handlers; a missing view id throws and is logged, leaving later views
            /// unset.
            /// </summary>
            public HeaderHolder(View v, Android.App.Activity activity) : base(v)
            {
                try
                {
                    _activity = activity;
                    txtTaskName = v.FindViewById<TextView>(Resource.Id.txtTaskName);
                    imgUserICon = v.FindViewById<ImageView>(Resource.Id.imgUserICon);
                    txtLogo = v.FindViewById<TextView>(Resource.Id.txtLogo);
                    // Label views that are only styled here are kept as locals, not properties.
                    TextView txtAssigned = v.FindViewById<TextView>(Resource.Id.txtAssigned);
                    txtAssignedName = v.FindViewById<TextView>(Resource.Id.txtAssignedName);
                    txtDueDate = v.FindViewById<TextView>(Resource.Id.txtDueDate);
                    txtDueDateValue = v.FindViewById<TextView>(Resource.Id.txtDueDateValue);
                    txtDescription = v.FindViewById<TextView>(Resource.Id.txtDescription);
                    txtDescriptionHtml = v.FindViewById<TextView>(Resource.Id.txtDescriptionHtml);
                    wvDescription = v.FindViewById<WebView>(Resource.Id.wvDescription);
                    lnrDescription = v.FindViewById<LinearLayout>(Resource.Id.lnrDescription);
                    viewDescription = v.FindViewById<View>(Resource.Id.viewDescription);
                    TextView txtSubTasks = v.FindViewById<TextView>(Resource.Id.txtSubTasks);
                    txtSubTasksValue = v.FindViewById<TextView>(Resource.Id.txtSubTasksValue);
                    rltSubtasks = v.FindViewById<RelativeLayout>(Resource.Id.rltSubtasks);
                    viewSubtasks = v.FindViewById<View>(Resource.Id.viewSubtasks);
                    flexLayout = v.FindViewById<FlexboxLayout>(Resource.Id.flexLayout);
                    lnrDueDate = v.FindViewById<LinearLayout>(Resource.Id.lnrDueDate);
                    imgCalendar = v.FindViewById<ImageView>(Resource.Id.imgCalendar);
                    rltAttachments = v.FindViewById<RelativeLayout>(Resource.Id.rltAttachments);
                    TextView txtAttachments = v.FindViewById<TextView>(Resource.Id.txtAttachments);
                    txtAttachmentsValue = v.FindViewById<TextView>(Resource.Id.txtAttachmentsValue);
                    ImageView imgAttachments = v.FindViewById<ImageView>(Resource.Id.imgAttachments);
                    viewAttachments = v.FindViewById<View>(Resource.Id.viewAttachments);

                    txtTaskName.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtLogo.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtAssigned.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtAssignedName.SetTypeface(FontFactory.GetRobotoBold(activity), TypefaceStyle.Normal);
                    txtDueDate.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtDueDateValue.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtDescription.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtDescriptionHtml.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtSubTasks.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtSubTasksValue.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);
                    txtAttachments.SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);
                    txtAttachmentsValue.SetTypeface(FontFactory.GetRobotoRegular(activity), TypefaceStyle.Normal);

                    // Tints the attachment icon, due-date label and calendar icon with the theme
                    // color; BindData overrides several of these with the accent color when the
                    // task is overdue.
                    imgAttachments.SetColorFilter(Utils.TopNavBackgroundColor);
                    txtDueDate.SetTextColor(Utils.TopNavBackgroundColor);
                    imgCalendar.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
                    // Rounded due-date background built from the theme color with alpha 30 and
                    // radius 30.
                    lnrDueDate.Background = DrawableUtils.CustomDrawable(Utils.SetBackgroundColorAlpha(30), 30);

                    // Removing before adding keeps at most one subscription of each handler on the
                    // view.
                    rltSubtasks.Click -= RltSubtasks_Click;
                    rltSubtasks.Click += RltSubtasks_Click;

                    rltAttachments.Click -= RltAttachments_Click;
                    rltAttachments.Click += RltAttachments_Click;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            /// <summary>
            /// Opens the attachments screen for the bound task, passing its Id under the "TaskId"
            /// extra; SingleTop lets an instance already on top of the stack receive the intent
            /// instead of a new one being created.
            /// </summary>
            private void RltAttachments_Click(object sender, EventArgs e)
            {
                try
                {
                    Intent intent = new Intent(_activity, typeof(AttachmentsActivity));
                    intent.AddFlags(ActivityFlags.SingleTop);
                    intent.PutExtra("TaskId", _item.Id);
                    _activity.StartActivity(intent);
                    Utils.EnterAnim(_activity);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            /// <summary>
            /// Opens TaskActivity with IsSub set, passing this task's Id and Name under the
            /// ProjectId and ProjectName extras.
            /// </summary>
            private void RltSubtasks_Click(object sender, EventArgs e)
            {
                try
                {
                    Intent intent = new Intent(_activity, typeof(TaskActivity));
                    intent.AddFlags(ActivityFlags.SingleTop);
                    intent.PutExtra("IsSub", true);
                    intent.PutExtra("ProjectId", _item.Id);
                    intent.PutExtra("ProjectName", _item.Name);
                    _activity.StartActivity(intent);
                    Utils.EnterAnim(_activity);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            /// <summary>
            /// Fills every header view from the task; each optional section is shown or hidden
            /// depending on whether its data is present.
            /// </summary>
            public void BindData(TaskModel item)
            {
                try
                {
                    _item = item;
                    txtTaskName.Text = item.Name;
                    // With an avatar URL the remote image is shown, using ic_profile_2 as its
                    // placeholder drawable; otherwise a text badge shows the first character of
                    // the assignee name, e.g. "Maria" gives "M", or an empty string when there is
                    // no name.
                    if (!string.IsNullOrEmpty(item.AssignUserUrl))
                    {
                        imgUserICon.Visibility = ViewStates.Visible;
                        Utils.SetRemoteImage(imgUserICon, item.AssignUserUrl, true, false, ContextCompat.GetDrawable(_activity, Resource.Drawable.ic_profile_2));
                        txtLogo.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        imgUserICon.Visibility = ViewStates.Gone;
                        txtLogo.Visibility = ViewStates.Visible;
                        txtLogo.Text = string.IsNullOrEmpty(item.AssignUserName) ? string.Empty : item.AssignUserName.Substring(0, 1);
                    }
                    txtAssignedName.Text = item.AssignUserName;
                    // A due date is shown only when DateDeadline is non-empty; unparseable text
                    // makes DateTime.Parse throw, which is logged and skips every later step of
                    // this method.
                    if (!string.IsNullOrEmpty(item.DateDeadline))
                    {
                        DateTime dt = DateTime.Parse(item.DateDeadline);
                        // Dates are compared without their time of day, so a deadline of today
                        // still counts as not overdue; only a deadline before today switches to
                        // the accent colors.
                        if (DateTime.Today.Date <= dt.Date)
                        {
                            txtDueDateValue.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.settings_tintcolor));
                        }
                        else
                        {
                            txtDueDate.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.colorAccent));
                            txtDueDateValue.SetTextColor(ContextCompat.GetColorStateList(_activity, Resource.Color.colorAccent));
                            imgCalendar.BackgroundTintList = ColorStateList.ValueOf(_activity.Resources.GetColor(Resource.Color.colorAccent));
                            lnrDueDate.Background = _activity.Resources.GetDrawable(Resource.Drawable.bg_button_color2);
                        }
                        // The display text is parsed again with the invariant culture and
                        // formatted day-month-year, e.g. "2021-03-05" is shown as 05-03-2021.
                        txtDueDateValue.Text = DateTime.Parse(item.DateDeadline, CultureInfo.InvariantCulture).ToString("dd-MM-yyyy");
                        lnrDueDate.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        lnrDueDate.Visibility = ViewStates.Gone;
                    }

                    // The description block is hidden when there is no description; the HTML is
                    // still loaded into the WebView with JavaScript turned off and no base URL.
                    lnrDescription.Visibility = !string.IsNullOrEmpty(item.Description) ? ViewStates.Visible : ViewStates.Gone;
                    wvDescription.Settings.JavaScriptEnabled = false;
                    wvDescription.Settings.LoadWithOverviewMode = true;
                    wvDescription.LoadDataWithBaseURL(null, item.Description, "text/html", "UTF-8", null);

                    // The subtask counter and its divider appear only for a non-zero count.
                    if (item.SubtaskCount != 0)
                    {
                        rltSubtasks.Visibility = ViewStates.Visible;
                        viewSubtasks.Visibility = ViewStates.Visible;
                        txtSubTasksValue.Text = item.SubtaskCount.ToString();
                    }
                    else
                    {
                        rltSubtasks.Visibility = ViewStates.Gone;
                        viewSubtasks.Visibility = ViewStates.Gone;
                    }
                    // The attachment count comes from the hosting TaskDetailsActivity's view model
                    // rather than from the task; with any other activity type the cast yields null
                    // and the exception is logged.
                    if ((_activity as TaskDetailsActivity)._taskDetailViewModel.TaskAttachmentItems.Count > 0)
                    {
                        rltAttachments.Visibility = ViewStates.Visible;
                        viewAttachments.Visibility = ViewStates.Visible;
                        txtAttachmentsValue.Text = (_activity as TaskDetailsActivity)._taskDetailViewModel.TaskAttachmentItems.Count.ToString();
                    }
                    else
                    {
                        rltAttachments.Visibility = ViewStates.Gone;
                        viewAttachments.Visibility = ViewStates.Gone;
                    }
                    // The divider under the description stays visible when there are tags even
                    // without a description, because the tag chips sit in the same area.
                    viewDescription.Visibility = (!string.IsNullOrEmpty(item.Description) || item.Tags.Count > 0) ? ViewStates.Visible : ViewStates.Gone;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }

        #endregion
    }

    #region Message BASE HOLDER

    /// <summary>
    /// Shared top part of every message row: author name, avatar and a time line. Subclasses add
    /// their own body views and call this BindData first.
    /// </summary>
    public class BaseViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Private to this class; the subclasses declare their own fields with the same names and
        /// set them separately.
        /// </summary>
        Android.App.Activity _context;
        RecyclerView.Adapter _adapter;
        TaskMessageModel _item;

        public ImageView imgAssignIcon { get; set; }
        public TextView txtUserName { get; set; }
        public TextView txtTime { get; set; }

        /// <summary>
        /// Finds the three shared views and sets their fonts; the layout of every subclass must
        /// contain these ids.
        /// </summary>
        public BaseViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                imgAssignIcon = v.FindViewById<ImageView>(Resource.Id.imgAssignIcon);
                txtUserName = v.FindViewById<TextView>(Resource.Id.txtUserName);
                txtTime = v.FindViewById<TextView>(Resource.Id.txtTime);

                txtUserName.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtTime.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Called by each subclass's BindData through base, since the subclasses hide this method
        /// rather than override it.
        /// </summary>
        public void BindData(TaskMessageModel item)
        {
            try
            {
                _item = item;
                txtUserName.Text = item.AuthorUserName;
                // With a subtype description the line reads "<subtype> • <relative time>",
                // otherwise "<date> • <time>" using the date and time formats from Utils.
                if (!string.IsNullOrEmpty(item.SubTypeDescription))
                {
                    txtTime.Text = string.Format("{0} • {1}", item.SubTypeDescription, Utility.GetRelativeTime(item.CreateDate));
                }
                else
                {
                    txtTime.Text = string.Format("{0} • {1}", item.CreateDate.ToString(Utils.DateFormat), item.CreateDate.ToString(Utils.TimeFormat));
                }
                // Loads the author's avatar remotely when a URL exists, otherwise resets to the
                // default profile drawable so a recycled row does not keep the previous author's
                // picture.
                if (!string.IsNullOrEmpty(item.AuthorUserUrl))
                {
                    Utils.SetRemoteImage(imgAssignIcon, item.AuthorUserUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_profile_2));
                }
                else
                {
                    imgAssignIcon.SetImageResource(Resource.Drawable.ic_profile_2);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }


    /// <summary>
    /// Row for notification messages: a list of tracking-change lines when the message has any,
    /// otherwise its HTML body.
    /// </summary>
    public class NotificationViewHolder : BaseViewHolder
    {
        Android.App.Activity _context;
        RecyclerView.Adapter _adapter;
        TaskMessageModel _item;

        public LinearLayout lnrAddComment { get; set; }
        public TextView txtBody { get; set; }

        public NotificationViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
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
        /// Hides the base BindData; OnBindViewHolder casts to this type, so this version runs and
        /// calls the base first.
        /// </summary>
        public void BindData(TaskMessageModel item)
        {
            try
            {
                base.BindData(item);
                _item = item;
                // Tracking entries take priority over the body; the container is cleared first so
                // a recycled row does not pile up lines from earlier messages.
                if (item.Trackingvalue.Count > 0)
                {
                    lnrAddComment.RemoveAllViews();
                    txtBody.Visibility = ViewStates.Gone;
                    lnrAddComment.Visibility = ViewStates.Visible;
                    // Only used while filling each inflated row; the array is not kept after the
                    // loop.
                    TextView[] txtUserName = new TextView[item.Trackingvalue.Count];
                    for (int i = 0; i < item.Trackingvalue.Count; i++)
                    {
                        // Inflated with a null parent, so the root attributes of item_notification
                        // do not get layout parameters from the container; one view is added per
                        // tracking entry.
                        View itemView = LayoutInflater.From(_context).
                            Inflate(Resource.Layout.item_notification, null);
                        txtUserName[i] = itemView.FindViewById<TextView>(Resource.Id.txtDesc);
                        txtUserName[i].Text = item.Trackingvalue[i].TrackingDetail;
                        lnrAddComment.AddView(itemView);
                    }
                }
                else
                {
                    txtBody.Visibility = ViewStates.Visible;
                    lnrAddComment.Visibility = ViewStates.Gone;
                    // The body is rendered as HTML with links into the body text view.
                    Utils.HtmlTextWithLink(_context, txtBody, item.Body);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// Row for comment messages: HTML body text plus a horizontal list of the message's
    /// attachments.
    /// </summary>
    public class AttachmentsViewHolder : BaseViewHolder
    {
        Android.App.Activity _context;
        RecyclerView.Adapter _adapter;
        TaskMessageModel _item;
        /// <summary>
        /// Created on the first bind that has attachments and reused on later binds of this holder,
        /// which only pass it the new id list.
        /// </summary>
        AttachmentsAdapter _attachmentsadapter;

        public RecyclerView recyclerViewAttachments { get; set; }
        public TextView txtAttachmentsDescription { get; set; }
        public AttachmentsViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                recyclerViewAttachments = v.FindViewById<RecyclerView>(Resource.Id.recyclerViewAttachments);
                txtAttachmentsDescription = v.FindViewById<TextView>(Resource.Id.txtAttachmentsDescription);
                txtAttachmentsDescription.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                // Horizontal, non-reversed layout so attachments scroll sideways, starting at the
                // first item.
                LinearLayoutManager mLayoutManager = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
                mLayoutManager.ScrollToPosition(0);
                recyclerViewAttachments.SetLayoutManager(mLayoutManager);
                recyclerViewAttachments.SmoothScrollToPosition(0);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows the comment body, then shows or hides the attachment strip depending on whether
        /// the message has attachment ids.
        /// </summary>
        public void BindData(TaskMessageModel item)
        {
            try
            {
                base.BindData(item);
                _item = item;
                Utils.HtmlTextWithLink(_context, txtAttachmentsDescription, item.Body);
                if (item.AttachmentIds.Count > 0)
                {
                    recyclerViewAttachments.Visibility = ViewStates.Visible;
                    // First bind creates and attaches the adapter; later binds of a recycled
                    // holder call UpdateItem on the existing one instead.
                    if (_attachmentsadapter == null)
                    {
                        _attachmentsadapter = new AttachmentsAdapter(_context, item.AttachmentIds);
                        recyclerViewAttachments.SetAdapter(_attachmentsadapter);
                    }
                    else
                    {
                        _attachmentsadapter.UpdateItem(item.AttachmentIds);
                    }
                }
                else
                {
                    // The inner adapter is kept while hidden, so a later message with attachments
                    // reuses it.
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
    /// Row for email messages: the shared header part plus the email body rendered as HTML with
    /// links.
    /// </summary>
    public class EmailViewHolder : BaseViewHolder
    {
        Android.App.Activity _context;
        RecyclerView.Adapter _adapter;
        TaskMessageModel _item;

        public TextView txtEmailDescription { get; set; }

        public EmailViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v, context, adapter)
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
        /// Hides the base BindData like the other holders: base fields first, then the body.
        /// </summary>
        public void BindData(TaskMessageModel item)
        {
            try
            {
                base.BindData(item);
                _item = item;
                Utils.HtmlTextWithLink(_context, txtEmailDescription, item.Body);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
    #endregion
}
