/*
 * Drives the employee details screen's RecyclerView: row 0 is a header with the employee's
 * profile, tags and follow button, and each later row shows one message from the list, shifted by
 * one. GetItemViewType maps a message's MessageType to a view-type constant, OnCreateViewHolder
 * inflates the matching layout and holder, and OnBindViewHolder fills it. Binding the header
 * stores its holder in headerHolder. UpdateTagView and UpdateFollowUnFollow edit that holder in
 * place, so they can be called again to refresh tags or the follow button without a full rebind.
 * Both do nothing until the header has been bound once.
 */
using System;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using GarteVel.Droid.Activity.Employee;
using GarteVel.Helpers;
using GarteVel.Models;
using Android.Widget;
using GarteVel.Droid.Helper;
using MaterialChipView;
using System.Collections.Generic;
using GarteVel.LocalizeStrings;

namespace GarteVel.Droid.Adapter.Employee
{
    /// <summary>
    /// The activity passed in is also where the follow state comes from: the follow button handler
    /// and UpdateFollowUnFollow cast it to EmployeeDetailsActivity, so the adapter needs to be
    /// created with that activity type.
    /// </summary>
    public class EmployeeDetailsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View-type ids for the four row kinds. View_Header also serves as the number of header
        /// rows in ItemCount, so a list of 3 messages gives 3 + 1 = 4 rows; changing its value
        /// would change the row count as well as the header's type id.
        /// </summary>
        public static int View_Header = 1;
        public static int ITEM_TYPE_COMMENT = 3;
        public static int ITEM_TYPE_NOTIFICATION = 2;
        public static int ITEM_TYPE_EMAIL = 4;

        Android.App.Activity _context;

        /// <summary>
        /// Messages shown below the header: row n (n ≥ 1) shows element n - 1. The list is held by
        /// reference, as passed in, not copied.
        /// </summary>
        public List<EmployeeMessageModel> _lstEmployeeMessage;
        /// <summary>
        /// Most recently bound header holder, and the target of UpdateTagView and
        /// UpdateFollowUnFollow; it stays null until the first header bind.
        /// </summary>
        EmployeeDetaisHeaderHolder headerHolder;
        /// <summary>
        /// Employee shown in the header; its data, tags included, is reapplied each time the header
        /// is bound.
        /// </summary>
        EmployeeModel _objEmployeedetail;

        public EmployeeDetailsAdapter(Android.App.Activity context, List<EmployeeMessageModel> lstEmployeeMessage, EmployeeModel objEmployeedetail)
        {
            _context = context;
            _lstEmployeeMessage = lstEmployeeMessage;
            _objEmployeedetail = objEmployeedetail;
        }

        /// <summary>
        /// One header row plus one row per message; with an empty list only the header is shown,
        /// giving 1 row.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (_lstEmployeeMessage.Count <= 0)
                {
                    return View_Header;
                }
                return _lstEmployeeMessage.Count + View_Header;
            }
        }

        /// <summary>
        /// Swaps in the new list and employee by reference and asks the RecyclerView to rebind
        /// every row. That includes the header, which then reapplies the profile, tags and follow
        /// state from the new employee. Any exception is logged, not thrown.
        /// </summary>
        public void UpdateItems(List<EmployeeMessageModel> lstEmployeeMessage, EmployeeModel objEmployeedetail)
        {
            try
            {
                _lstEmployeeMessage = lstEmployeeMessage;
                _objEmployeedetail = objEmployeedetail;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Position 0 binds the header; any other position binds message position - 1 into the
        /// holder created for its type. For example, position 3 binds _lstEmployeeMessage[2].
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                int holderType = GetItemViewType(position);
                if (holderType == View_Header)
                {
                    // Kept so that UpdateTagView and UpdateFollowUnFollow, called just below and
                    // possibly later, can reach the header's views.
                    headerHolder = holder as EmployeeDetaisHeaderHolder;

                    headerHolder.txtFollowStatus.Tag = position;
                    // Holders are recycled, so removing the handler before adding it keeps exactly
                    // one subscription, and one call per click, however often the header is
                    // rebound.
                    headerHolder.txtFollowStatus.Click -= TxtFollowStatus_Click;
                    headerHolder.txtFollowStatus.Click += TxtFollowStatus_Click;
                    headerHolder.BindData(_objEmployeedetail);
                    // These two run after headerHolder is set, since both return at once while it
                    // is null.
                    UpdateTagView(_objEmployeedetail.Tags);
                    UpdateFollowUnFollow();
                    return;
                }

                // Each branch casts to the holder that OnCreateViewHolder makes for the same type
                // id, so that holder's own BindData runs.
                if (holderType == ITEM_TYPE_NOTIFICATION)
                {
                    var NotificationVh = (EmployeeDetailsNotificationViewHolder)holder;
                    NotificationVh.BindData(_lstEmployeeMessage[position - 1]);
                }
                else if (holderType == ITEM_TYPE_COMMENT)
                {
                    var attachmentsVh = (EmployeeDetailsAttachmentsViewHolder)holder;
                    attachmentsVh.BindData(_lstEmployeeMessage[position - 1]);
                }
                else if (holderType == ITEM_TYPE_EMAIL)
                {
                    var emailVh = (EmployeeDetailsEmailViewHolder)holder;
                    emailVh.BindData(_lstEmployeeMessage[position - 1]);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Follow button handler: the follow or unfollow action itself is carried out by the
        /// activity's FollowerEmployee. Exceptions from it are logged.
        /// </summary>
        void TxtFollowStatus_Click(object sender, EventArgs e)
        {
            try
            {
                (_context as EmployeeDetailsActivity).FollowerEmployee();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Maps a row to its view type: position 0 is always the header; otherwise the type comes
        /// from the MessageType of message position - 1. Example: with messages [Comment, Email],
        /// position 1 gives ITEM_TYPE_COMMENT (3) and position 2 gives ITEM_TYPE_EMAIL (4).
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return View_Header;
            }
            if (_lstEmployeeMessage[position - 1].MessageType == MessageType.Notification)
            {
                return ITEM_TYPE_NOTIFICATION;
            }
            if (_lstEmployeeMessage[position - 1].MessageType == MessageType.Comment)
            {
                return ITEM_TYPE_COMMENT;
            }
            if (_lstEmployeeMessage[position - 1].MessageType == MessageType.Email)
            {
                return ITEM_TYPE_EMAIL;
            }

            return position;
        }

        /// <summary>
        /// Inflates the layout for the view type, passing the parent so layout parameters resolve
        /// but with attachToRoot false, since the RecyclerView adds the view itself. Message
        /// holders also receive this adapter.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == View_Header)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.EmployeeDetailHeaderItemLayout, parent, false);
                return new EmployeeDetaisHeaderHolder(v, _context);
            }
            else if (viewType == ITEM_TYPE_NOTIFICATION)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.EmployeeDetailNotificationLayout, parent, false);
                return new EmployeeDetailsNotificationViewHolder(v, _context, this);
            }
            else if (viewType == ITEM_TYPE_COMMENT)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.EmployeeDetailAttachmentsLayout, parent, false);
                return new EmployeeDetailsAttachmentsViewHolder(v, _context, this);
            }
            else if (viewType == ITEM_TYPE_EMAIL)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.EmployeeDetailEmailLayout, parent, false);
                return new EmployeeDetailsEmailViewHolder(v, _context, this);
            }
            return null;
        }

        /// <summary>
        /// Restyles the follow button from the activity's IsUserFollowing flag. When following, it
        /// shows the upper-cased Following string in the nav colour on a white fill. Otherwise it
        /// shows the upper-cased Follow string in white on a nav-colour fill. Both drawables pass
        /// the same other arguments and differ only in the fill colour.
        /// </summary>
        public void UpdateFollowUnFollow()
        {
            try
            {
                // Nothing to restyle until the header has been bound.
                if (headerHolder == null)
                    return;

                var employeeActivity = _context as EmployeeDetailsActivity;

                if (employeeActivity.IsUserFollowing)
                {
                    headerHolder.txtFollowStatus.Text = _context.Resources.GetString(Resource.String.Following).ToUpper();
                    headerHolder.txtFollowStatus.SetTextColor(Utils.TopNavBackgroundColor);
                    headerHolder.txtFollowStatus.Background = DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 30, 1, Android.Graphics.Color.White.ToArgb(), false);
                }
                else
                {
                    headerHolder.txtFollowStatus.Text = _context.Resources.GetString(Resource.String.Follow).ToUpper();
                    headerHolder.txtFollowStatus.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.white));
                    headerHolder.txtFollowStatus.Background = DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 30, 1, Utils.TopNavBackgroundColor.ToArgb(), false);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Rebuilds the tag chips in the header's flex layout from lstTags, or hides the tag area
        /// when the list is empty.
        /// </summary>
        public void UpdateTagView(List<EmployeeTagModel> lstTags)
        {
            try
            {
                if (headerHolder == null)
                    return;
                // Cleared first so that repeated calls replace the chips instead of adding to
                // them.
                headerHolder.flexLayout.RemoveAllViews();

                if (lstTags.Count > 0)
                {
                    headerHolder.flexLayout.Visibility = ViewStates.Visible;
                    headerHolder.lnrEmployeeTag.Visibility = ViewStates.Visible;
                    foreach (EmployeeTagModel tag in lstTags)
                    {
                        // Each chip sits in its own wrapper with 5 dp padding on every side, which
                        // spaces the chips apart inside the flex layout.
                        RelativeLayout relativeLayout = new RelativeLayout(_context);
                        RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        relativeLayout.LayoutParameters = layoutParams;
                        relativeLayout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                        Chip chip = new Chip(_context);
                        RelativeLayout.LayoutParams chipLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        chip.LayoutParameters = chipLayoutParams;
                        chip.ChipText = tag.Name;
                        // Chip text is always white, so a tag whose colour parses to white gets
                        // the nav background colour instead; any other colour is used as given.
                        chip.TextColor = (int)Android.Graphics.Color.White;
                        // ParseColor throws for a colour string it cannot parse. The catch below
                        // then logs it, and the chips already added stay in place.
                        if (Android.Graphics.Color.ParseColor(tag.Color) == Android.Graphics.Color.White)
                        {
                            chip.BackgroundColor = Utils.TopNavBackgroundColor.ToArgb();
                        }
                        else
                        {
                            chip.BackgroundColor = (int)Android.Graphics.Color.ParseColor(tag.Color);
                        }
                        chip.StrokeSize = 1;
                        // The tag's Id is stored on the chip view.
                        chip.Tag = tag.Id;

                        relativeLayout.AddView(chip);
                        headerHolder.flexLayout.AddView(relativeLayout);
                    }
                }
                else
                {
                    // An empty list hides both the chip area and the row that contains it.
                    headerHolder.flexLayout.Visibility = ViewStates.Gone;
                    headerHolder.lnrEmployeeTag.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            headerHolder.txtEmployeeName.Focusable = true;
        }

        /// <summary>
        /// Holder for the header row: the constructor looks up and styles every view once, and
        /// BindData fills them from an EmployeeModel on each bind. Its views are public so the
        /// adapter can update the tags and follow button directly.
        /// </summary>
        public class EmployeeDetaisHeaderHolder : RecyclerView.ViewHolder
        {
            public ImageView imgUser { get; set; }
            public TextView txtEmployeeName { get; set; }
            public TextView txtJobPosition { get; set; }
            public TextView txtFollowStatus { get; set; }
            public TextView txtDepartment { get; set; }
            public TextView txtManager { get; set; }
            public TextView txtCoach { get; set; }
            public TextView txtWorkingHours { get; set; }
            public TextView txtPhone { get; set; }
            public TextView txtEmail { get; set; }
            public TextView txtDob { get; set; }
            public TextView txtAddress { get; set; }
            public TextView txtDescriptionLabel { get; set; }
            public TextView txtDescription { get; set; }

            public Com.Google.Android.Flexbox.FlexboxLayout flexLayout { get; set; }
            public LinearLayout lnrDepartment { get; set; }
            public LinearLayout lnrManager { get; set; }
            public LinearLayout lnrCoach { get; set; }
            public LinearLayout lnrWorkingHours { get; set; }
            public LinearLayout lnrPhone { get; set; }
            public LinearLayout lnrEmail { get; set; }
            public LinearLayout lnrAddress { get; set; }
            public LinearLayout lnrDob { get; set; }
            public LinearLayout lnrEmployeeTag { get; set; }

            Android.App.Activity _activity;
            public EmployeeDetaisHeaderHolder(View v, Android.App.Activity activity) : base(v)
            {
                try
                {
                    _activity = activity;

                    imgUser = v.FindViewById<ImageView>(Resource.Id.imgUser);
                    txtEmployeeName = v.FindViewById<TextView>(Resource.Id.txtEmployeeName);
                    txtJobPosition = v.FindViewById<TextView>(Resource.Id.txtJobPosition);
                    txtFollowStatus = v.FindViewById<TextView>(Resource.Id.txtFollowStatus);
                    // Label views are kept in locals because they are only set up here and not
                    // touched after construction.
                    TextView lblInformation = v.FindViewById<TextView>(Resource.Id.lblInformation);
                    txtDepartment = v.FindViewById<TextView>(Resource.Id.txtDepartment);
                    TextView lblDepartment = v.FindViewById<TextView>(Resource.Id.lblDepartment);
                    txtManager = v.FindViewById<TextView>(Resource.Id.txtManager);
                    TextView lblManager = v.FindViewById<TextView>(Resource.Id.lblManager);
                    txtCoach = v.FindViewById<TextView>(Resource.Id.txtCoach);
                    TextView lblCoach = v.FindViewById<TextView>(Resource.Id.lblCoach);
                    txtWorkingHours = v.FindViewById<TextView>(Resource.Id.txtWorkingHours);
                    TextView lblWorkingHours = v.FindViewById<TextView>(Resource.Id.lblWorkingHours);
                    txtPhone = v.FindViewById<TextView>(Resource.Id.txtPhone);
                    TextView lblPhone = v.FindViewById<TextView>(Resource.Id.lblPhone);
                    txtEmail = v.FindViewById<TextView>(Resource.Id.txtEmail);
                    TextView lblEmail = v.FindViewById<TextView>(Resource.Id.lblEmail);
                    txtDob = v.FindViewById<TextView>(Resource.Id.txtDob);
                    TextView lblDob = v.FindViewById<TextView>(Resource.Id.lblDob);
                    txtAddress = v.FindViewById<TextView>(Resource.Id.txtAddress);
                    TextView lblAddress = v.FindViewById<TextView>(Resource.Id.lblAddress);
                    txtDescriptionLabel = v.FindViewById<TextView>(Resource.Id.txtDescriptionLabel);
                    txtDescription = v.FindViewById<TextView>(Resource.Id.txtDescription);

                    flexLayout = v.FindViewById<Com.Google.Android.Flexbox.FlexboxLayout>(Resource.Id.flexLayout);
                    // These set the FlexboxLayout wrap, item alignment, content alignment and
                    // divider modes.
                    flexLayout.FlexWrap = Com.Google.Android.Flexbox.FlexWrap.Wrap;
                    flexLayout.AlignItems = Com.Google.Android.Flexbox.AlignItems.FlexStart;
                    flexLayout.AlignContent = Com.Google.Android.Flexbox.AlignContent.SpaceAround;
                    flexLayout.SetShowDivider(Com.Google.Android.Flexbox.FlexboxLayout.ShowDividerMiddle);

                    lnrDepartment = v.FindViewById<LinearLayout>(Resource.Id.lnrDepartment);
                    lnrManager = v.FindViewById<LinearLayout>(Resource.Id.lnrManager);
                    lnrCoach = v.FindViewById<LinearLayout>(Resource.Id.lnrCoach);
                    lnrWorkingHours = v.FindViewById<LinearLayout>(Resource.Id.lnrWorkingHours);
                    lnrPhone = v.FindViewById<LinearLayout>(Resource.Id.lnrPhone);
                    lnrEmail = v.FindViewById<LinearLayout>(Resource.Id.lnrEmail);
                    lnrDob = v.FindViewById<LinearLayout>(Resource.Id.lnrDob);
                    lnrAddress = v.FindViewById<LinearLayout>(Resource.Id.lnrAddress);
                    lnrEmployeeTag = v.FindViewById<LinearLayout>(Resource.Id.lnrEmployeeTag);

                    txtEmployeeName.SetTypeface(FontFactory.GetRobotoBold(activity), Android.Graphics.TypefaceStyle.Normal);
                    txtJobPosition.SetTypeface(FontFactory.GetRobotoRegular(activity), Android.Graphics.TypefaceStyle.Normal);
                    txtFollowStatus.SetTypeface(FontFactory.GetRobotoMedium(activity), Android.Graphics.TypefaceStyle.Normal);
                    lblInformation.SetTypeface(FontFactory.GetRobotoMedium(activity), Android.Graphics.TypefaceStyle.Normal);
                    // The date-of-birth label is the only label whose text is set in code, from
                    // LocalizationResources.
                    lblDob.Text = LocalizationResources.DateOfBirth;
                    lblDepartment.SetTypeface(FontFactory.GetRobotoRegular(activity), Android.Graphics.TypefaceStyle.Normal);
                    txtDepartment.SetTypeface(FontFactory.GetRobotoMedium(activity), Android.Graphics.TypefaceStyle.Normal);
                    lblManager.SetTypeface(FontFactory.GetRobotoRegular(activity), Android.Graphics.TypefaceStyle.Normal);
                    txtManager.SetTypeface(FontFactory.GetRobotoMedium(activity), Android.Graphics.TypefaceStyle.Normal);
                    lblCoach.SetTypeface(FontFactory.GetRobotoRegular(activity), Android.Graphics.TypefaceStyle.Normal);
                    txtCoach.SetTypeface(FontFactory.GetRobotoMedium(activity), Android.Graphics.TypefaceStyle.Normal);
                    lblWorkingHours.SetTypeface(FontFactory.GetRobotoRegular(activity), Android.Graphics.TypefaceStyle.Normal);
                    txtWorkingHours.SetTypeface(FontFactory.GetRobotoMedium(activity), Android.Graphics.TypefaceStyle.Normal);
                    lblPhone.SetTypeface(FontFactory.GetRobotoRegular(activity), Android.Graphics.TypefaceStyle.Normal);
                    txtPhone.SetTypeface(FontFactory.GetRobotoMedium(activity), Android.Graphics.TypefaceStyle.Normal);
                    lblEmail.SetTypeface(FontFactory.GetRobotoRegular(activity), Android.Graphics.TypefaceStyle.Normal);
                    txtEmail.SetTypeface(FontFactory.GetRobotoMedium(activity), Android.Graphics.TypefaceStyle.Normal);
                    lblDob.SetTypeface(FontFactory.GetRobotoRegular(activity), Android.Graphics.TypefaceStyle.Normal);
                    txtDob.SetTypeface(FontFactory.GetRobotoMedium(activity), Android.Graphics.TypefaceStyle.Normal);
                    lblAddress.SetTypeface(FontFactory.GetRobotoRegular(activity), Android.Graphics.TypefaceStyle.Normal);
                    txtAddress.SetTypeface(FontFactory.GetRobotoMedium(activity), Android.Graphics.TypefaceStyle.Normal);
                    txtDescriptionLabel.SetTypeface(FontFactory.GetRobotoMedium(activity), Android.Graphics.TypefaceStyle.Normal);
                    txtDescription.SetTypeface(FontFactory.GetRobotoRegular(activity), Android.Graphics.TypefaceStyle.Normal);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }

            /// <summary>
            /// Each optional value hides its whole row, label and text together, when it is null or
            /// empty, so no bare label is left. Name and job position have no row and hide only
            /// their own text view.
            /// </summary>
            public void BindData(EmployeeModel objEmployeedetail)
            {
                try
                {
                    // With an image URL, the remote image is loaded and the no-user drawable is
                    // passed as its placeholder; without a URL, that drawable is shown directly.
                    if (!string.IsNullOrEmpty(objEmployeedetail.ImageUrl))
                    {
                        Utils.SetRemoteImage(imgUser, objEmployeedetail.ImageUrl, true, true, ContextCompat.GetDrawable(_activity, Resource.Drawable.ic_nouserimage), 0, 0, 3, 0, Utils.TopNavBackgroundColor);
                    }
                    else
                    {
                        imgUser.SetImageResource(Resource.Drawable.ic_nouserimage);
                    }

                    txtEmployeeName.Visibility = string.IsNullOrEmpty(objEmployeedetail.Name) ? ViewStates.Gone : ViewStates.Visible;
                    txtEmployeeName.Text = objEmployeedetail.Name;

                    txtJobPosition.Visibility = string.IsNullOrEmpty(objEmployeedetail.JobPosition) ? ViewStates.Gone : ViewStates.Visible;
                    txtJobPosition.Text = objEmployeedetail.JobPosition;

                    lnrDepartment.Visibility = string.IsNullOrEmpty(objEmployeedetail.DepartmentName) ? ViewStates.Gone : ViewStates.Visible;
                    txtDepartment.Text = objEmployeedetail.DepartmentName;

                    lnrCoach.Visibility = string.IsNullOrEmpty(objEmployeedetail.CoachName) ? ViewStates.Gone : ViewStates.Visible;
                    txtCoach.Text = objEmployeedetail.CoachName;

                    lnrManager.Visibility = string.IsNullOrEmpty(objEmployeedetail.ManagerName) ? ViewStates.Gone : ViewStates.Visible;
                    txtManager.Text = objEmployeedetail.ManagerName;

                    lnrWorkingHours.Visibility = string.IsNullOrEmpty(objEmployeedetail.WorkingHours) ? ViewStates.Gone : ViewStates.Visible;
                    txtWorkingHours.Text = objEmployeedetail.WorkingHours;

                    lnrEmail.Visibility = string.IsNullOrEmpty(objEmployeedetail.WorkEmail) ? ViewStates.Gone : ViewStates.Visible;
                    txtEmail.Text = objEmployeedetail.WorkEmail;

                    lnrDob.Visibility = !string.IsNullOrEmpty(objEmployeedetail.Birthday) ? ViewStates.Visible : ViewStates.Gone;
                    txtDob.Text = objEmployeedetail.Birthday;

                    lnrPhone.Visibility = string.IsNullOrEmpty(objEmployeedetail.WorkPhone) ? ViewStates.Gone : ViewStates.Visible;
                    txtPhone.Text = objEmployeedetail.WorkPhone;

                    lnrAddress.Visibility = string.IsNullOrEmpty(objEmployeedetail.Address) ? ViewStates.Gone : ViewStates.Visible;
                    txtAddress.Text = objEmployeedetail.Address;

                    // The chained assignment shows or hides the description label and its text
                    // together.
                    txtDescriptionLabel.Visibility = txtDescription.Visibility = string.IsNullOrEmpty(objEmployeedetail.Description) ? ViewStates.Gone : ViewStates.Visible;
                    txtDescription.Text = objEmployeedetail.Description;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }
    }
}
