/*
 * Drives a form for creating, editing or duplicating a meeting: it collects subject, location,
 * description, a start, either a duration or an end date, tags, reminders and attendees, then
 * hands them to CreateMeetingModel as a CreateMeetingRequest. OnCreate binds the views and builds
 * three date pickers, then either fills the form from the model's Item after setting RefId from
 * the intent, or starts a new meeting with the signed-in user as attendee. The chosen start lives
 * in _date, which is written by OnDateSet, TimerClick and the nested MeetingDate listener, and
 * read by the all-day switch and CreateUpdateMeeting. Tag, reminder and attendee lists are
 * replaced wholesale by picker results and redrawn as chips. Click handlers are attached in
 * OnResume and detached in OnPause.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.OS;

using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using Com.Google.Android.Flexbox;

using GarteVel.Droid.Adapter;
using GarteVel.Droid.Fragments;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using Java.Lang;

using Newtonsoft.Json;

using static Android.Views.View;

namespace GarteVel.Droid.Activity.Meeting
{
    /// <summary>
    /// Locked to portrait. The activity is itself the date-set listener for the combined
    /// date-then-time start picker, while MeetingDate instances serve the date-only pickers.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CreateMeetingActivity : BaseActivity, Android.App.DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// Request code for the tag picker, matched in OnActivityResult. It must stay different
        /// from AttendeeRequestCode, or one result would be handled as the other.
        /// </summary>
        int TagListCode = 2;
        /// <summary>
        /// Request code for the attendee picker, matched in OnActivityResult.
        /// </summary>
        int AttendeeRequestCode = 1000;
        #region All Field

        /// <summary>
        /// Currently chosen tags. The list is refilled from the tag picker result or from
        /// Item.Tags, and its Ids are sent as TagIds.
        /// </summary>
        private List<MeetingTagModel> _lstSelectedTags = new List<MeetingTagModel>();
        /// <summary>
        /// Currently chosen reminders. They are serialized into the reminder dialog, replaced by
        /// SetReminderView, and their Ids are sent as Reminder.
        /// </summary>
        private List<ReminderModel> _lstReminderTaxes = new List<ReminderModel>();
        /// <summary>
        /// Currently chosen attendees. SetAttendeeView replaces this reference with a fresh copy,
        /// so other code must not keep an older reference to it.
        /// </summary>
        private List<AllAttendeesModel> _lstAttendee = new List<AllAttendeesModel>();
       
        EditText edtMeetingSubject, edtHours, edtLocation, edtDescription;
        RelativeLayout rltStartingAt, rltEndingAt, rltTagLayout, rltRemindersLayout, rltAttendesLayout;
        SwitchCompat switchAllDay;
        TextView txtStartingAt, txtEndingAt, txtEndingAtLabel;
        LinearLayout lnrDurationHours;
        /// <summary>
        /// Chip containers for tags, reminders and attendees. Each one is paired with the
        /// empty-state view declared below, which is shown only while its list has no entries.
        /// </summary>
        FlexboxLayout tagFlexLayout, otherReminderFlexLayout, otherAttendeeFlexLayout;
        View flexEmptyView, otherReminderEmptyView, otherAttendeeEmptyView;

        /// <summary>
        /// IsAllDay decides whether the start label carries a time and whether the end comes from
        /// the end-date label or from start plus duration. IsEdit and IsDuplicate come from the
        /// intent and are passed on when saving.
        /// </summary>
        bool IsAllDay, IsEdit, IsDuplicate;
        /// <summary>
        /// Stays 0 when the intent has no OpportunityId, and only a positive value is copied into
        /// the request.
        /// </summary>
        int _opportunityId;
        /// <summary>
        /// Start date-only picker (all-day), end date picker, and start picker for timed meetings,
        /// whose date is followed by a time picker. The click handlers rebuild each one at the date
        /// already shown.
        /// </summary>
        Android.App.DatePickerDialog _startDatePickerDialog, _endDatePickerDialog, _startDateTimePickerDialog;
        /// <summary>
        /// Written by OnDateSet in Utils.YearFormat.
        /// </summary>
        string _startDate;
        /// <summary>
        /// Chosen start. It is public so the nested MeetingDate listener can write it.
        /// DateTime.MinValue, its default, means no start has been chosen yet, and
        /// CreateUpdateMeeting then omits the start date and the end date taken from the end label.
        /// </summary>
        public DateTime _date;

        /// <summary>
        /// View model that owns the meeting being edited, the attendee and reminder sources, and
        /// the create, update and delete calls.
        /// </summary>
        CreateMeetingModel _createmeetingmodel;

        /// <summary>
        /// Shortcut to the model's meeting. OnCreate reads it right after RefId may have been set,
        /// and whether it is null there decides between the edit branch and the create branch.
        /// </summary>
        private MeetingModel Item
        {
            get { return _createmeetingmodel.Item; }
        }
        /// <summary>
        /// Hidden at startup and shown only when an existing meeting is loaded, it is not a
        /// duplicate, and the permission allows unlinking.
        /// </summary>
        Button btnDeleteMeeting;
        #endregion

        /// <summary>
        /// async void, so callers cannot await it. Any exception, including one thrown after the
        /// reminder load resumes, is only logged, and the form may then be left half filled.
        /// </summary>
        protected async override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_create_meeting);
                // Sets up the custom toolbar with the meetings title. The title is changed to the
                // edit title later if an existing meeting loads.
                var Toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var tvToolbarTitle = FindViewById<TextView>(Resource.Id.tvToolbarTitle);
                SetUpActionBar(Toolbar, tvToolbarTitle, Resources.GetString(Resource.String.txtMeetings));
                tvToolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                var rltToolbarLayout = FindViewById<RelativeLayout>(Resource.Id.rltToolbarLayout);
                SetToolRelative(rltToolbarLayout);

                edtMeetingSubject = FindViewById<EditText>(Resource.Id.edtMeetingSubject);
                edtHours = FindViewById<EditText>(Resource.Id.edtHours);
                edtLocation = FindViewById<EditText>(Resource.Id.edtLocation);
                edtDescription = FindViewById<EditText>(Resource.Id.edtDescription);

                rltStartingAt = FindViewById<RelativeLayout>(Resource.Id.rltStartingAt);
                rltEndingAt = FindViewById<RelativeLayout>(Resource.Id.rltEndingAt);
                rltTagLayout = FindViewById<RelativeLayout>(Resource.Id.rltTagLayout);
                rltRemindersLayout = FindViewById<RelativeLayout>(Resource.Id.rltRemindersLayout);
                rltAttendesLayout = FindViewById<RelativeLayout>(Resource.Id.rltAttendesLayout);
                txtStartingAt = FindViewById<TextView>(Resource.Id.txtStartingAt);
                txtEndingAt = FindViewById<TextView>(Resource.Id.txtEndingAt);
                txtEndingAtLabel = FindViewById<TextView>(Resource.Id.txtEndingAtLabel);
                lnrDurationHours = FindViewById<LinearLayout>(Resource.Id.lnrDurationHours);
                switchAllDay = FindViewById<SwitchCompat>(Resource.Id.switchAllDay);
                btnDeleteMeeting = FindViewById<Button>(Resource.Id.btnDeleteMeeting);
                btnDeleteMeeting.Visibility = ViewStates.Gone;

                // The labels below only receive fonts. They keep no reference because nothing else
                // touches them.
                TextView txtAllDay = FindViewById<TextView>(Resource.Id.txtAllDay);
                txtAllDay.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView txtMeetingSubject = FindViewById<TextView>(Resource.Id.txtMeetingSubject);
                txtMeetingSubject.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView txtTag = FindViewById<TextView>(Resource.Id.txtTag);
                txtTag.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView txtHours = FindViewById<TextView>(Resource.Id.txtHours);
                txtHours.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView txtLocation = FindViewById<TextView>(Resource.Id.txtLocation);
                txtLocation.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView txtDescription = FindViewById<TextView>(Resource.Id.txtDescription);
                txtDescription.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView txtStartingAtLabel = FindViewById<TextView>(Resource.Id.txtStartingAtLabel);
                txtStartingAtLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView txtReminders = FindViewById<TextView>(Resource.Id.txtReminders);
                txtReminders.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView txtAttendees = FindViewById<TextView>(Resource.Id.txtAttendees);
                txtAttendees.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView txtOtherAttendee = FindViewById<TextView>(Resource.Id.txtOtherAttendee);
                txtOtherAttendee.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView btnAdd = FindViewById<TextView>(Resource.Id.btnAdd);
                btnAdd.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView txtOtherReminders = FindViewById<TextView>(Resource.Id.txtOtherReminders);
                txtOtherReminders.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView txtReminderAdd = FindViewById<TextView>(Resource.Id.txtReminderAdd);
                txtReminderAdd.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                btnDeleteMeeting.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);


                // Tag chips are added to this container, and the empty view beside it is toggled
                // by whether any tags are chosen.
                tagFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.tagFlexLayout);
                flexEmptyView = FindViewById<View>(Resource.Id.tagEmptyView);

                var imgMeetingSubjeEdit = FindViewById<ImageView>(Resource.Id.imgMeetingSubjeEdit);
                imgMeetingSubjeEdit.SetColorFilter(Utils.TopNavBackgroundColor);

                var imgLocation = FindViewById<ImageView>(Resource.Id.imgLocation);
                imgLocation.SetColorFilter(Utils.TopNavBackgroundColor);

                otherReminderFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.otherReminderFlexLayout);
                otherReminderEmptyView = FindViewById<View>(Resource.Id.otherReminderEmptyView);

                otherAttendeeEmptyView = FindViewById<View>(Resource.Id.otherAttendeeEmptyView);
                otherAttendeeFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.otherAttendeeFlexLayout);

                // All three flex containers wrap chips onto new lines, align them to the start,
                // and put dividers between items.
                tagFlexLayout.FlexWrap = global::Com.Google.Android.Flexbox.FlexWrap.Wrap;
                tagFlexLayout.AlignItems = global::Com.Google.Android.Flexbox.AlignItems.FlexStart;
                tagFlexLayout.AlignContent = global::Com.Google.Android.Flexbox.AlignContent.SpaceAround;
                tagFlexLayout.SetShowDivider((int)ShowDividers.Middle);

                otherReminderFlexLayout.FlexWrap = global::Com.Google.Android.Flexbox.FlexWrap.Wrap;
                otherReminderFlexLayout.AlignItems = global::Com.Google.Android.Flexbox.AlignItems.FlexStart;
                otherReminderFlexLayout.AlignContent = global::Com.Google.Android.Flexbox.AlignContent.SpaceAround;
                otherReminderFlexLayout.SetShowDivider((int)ShowDividers.Middle);

                otherAttendeeFlexLayout.FlexWrap = global::Com.Google.Android.Flexbox.FlexWrap.Wrap;
                otherAttendeeFlexLayout.AlignItems = global::Com.Google.Android.Flexbox.AlignItems.FlexStart;
                otherAttendeeFlexLayout.AlignContent = global::Com.Google.Android.Flexbox.AlignContent.SpaceAround;
                otherAttendeeFlexLayout.SetShowDivider((int)ShowDividers.Middle);
                edtMeetingSubject.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtHours.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtLocation.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtDescription.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtStartingAt.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtEndingAt.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtEndingAtLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                // Starts with an empty tag selection, which SetTagView or a tag picker result
                // later fills.
                _lstSelectedTags = new List<MeetingTagModel>();

                DateTime now = DateTime.Now;

                // Android date pickers use zero-based months, hence Month - 1. For example, 15
                // March opens the picker at month 2. Every picker opens on today until a click
                // handler rebuilds it at an existing date.
                _startDateTimePickerDialog = new Android.App.DatePickerDialog(this, Resource.Style.my_dialog_theme, this, now.Year, now.Month - 1, now.Day);
                // The end picker's listener only writes the end label. The start date-only
                // picker's listener also sets _date, because its start flag is true.
                _endDatePickerDialog = new Android.App.DatePickerDialog(this, Resource.Style.my_dialog_theme, new MeetingDate(txtEndingAt, false, this), now.Year, now.Month - 1, now.Day);
                _startDatePickerDialog = new Android.App.DatePickerDialog(this, Resource.Style.my_dialog_theme, new MeetingDate(txtStartingAt, true, this), now.Year, now.Month - 1, now.Day);
                Utils.SetSwitchTintList(switchAllDay);

                // Missing extras default to false or 0, which means a plain new meeting with no
                // opportunity.
                IsEdit = Intent.GetBooleanExtra("IsEditMeeting", false);
                IsDuplicate = Intent.GetBooleanExtra("IsDuplicate", false);
                _opportunityId = Intent.GetIntExtra("OpportunityId", 0);
                string OportunityName = Intent.GetStringExtra("OpportunityName");
                _createmeetingmodel = new CreateMeetingModel();

                // The meeting id is only handed to the model when editing. With IsEdit false,
                // RefId keeps the model's default.
                if (IsEdit)
                {
                    _createmeetingmodel.RefId = Intent.GetIntExtra("MeetingId", 0);
                }

                if (Item != null)
                {
                    // Copies the stored meeting into the form. Duration is shown as text and
                    // cleared again below for all-day meetings.
                    edtLocation.Text = Item.Location;
                    edtHours.Text = Item.Duration.ToString();
                    edtDescription.Text = Item.Description;
                    edtMeetingSubject.Text = Item.Name;
                    // The start label has a date only for all-day meetings and a date with time
                    // otherwise, matching the format the switch handler uses.
                    txtStartingAt.Text = Item.AllDay ? Item.StartDate.ToString(Utils.DateFormat) : Item.StartDate.ToString(Utils.DateTimeFormat);
                    // _date is produced by formatting the start with the same string as the label
                    // and converting it back, so it holds what the label shows rather than the raw
                    // StartDate.
                    _date = Convert.ToDateTime(Item.AllDay ? Item.StartDate.ToString(Utils.DateFormat) : Item.StartDate.ToString(Utils.DateTimeFormat));
                    tvToolbarTitle.Text = Resources.GetString(Resource.String.txtEditMeeting);
                    if (!IsDuplicate && ModulePermission.Meeting.CanUnlink)
                    {
                        btnDeleteMeeting.Visibility = ViewStates.Visible;
                    }
                    // All-day meetings show the end-date row and hide the duration row. Timed
                    // meetings do the opposite, and their end is computed from the duration when
                    // saving.
                    if (Item.AllDay)
                    {
                        IsAllDay = true;
                        lnrDurationHours.Visibility = ViewStates.Gone;
                        rltEndingAt.Visibility = ViewStates.Visible;
                        txtEndingAtLabel.Visibility = ViewStates.Visible;
                        edtHours.Text = string.Empty;
                        // Setting Checked here happens before the first await and before OnResume
                        // attaches CheckedChange, so the switch handler does not run for this
                        // change.
                        switchAllDay.Checked = true;
                        txtEndingAt.Text = Item.StopDate.ToString(Utils.DateFormat);
                    }
                    else
                    {
                        IsAllDay = false;
                        lnrDurationHours.Visibility = ViewStates.Visible;
                        rltEndingAt.Visibility = ViewStates.Gone;
                        txtEndingAtLabel.Visibility = ViewStates.Gone;
                        switchAllDay.Checked = false;
                    }
                    _lstAttendee.Clear();
                    // Keeps only those attendee entries whose Id appears in the meeting's
                    // PartnerIds. Entries not in AttendeeItems are dropped.
                    _lstAttendee = _createmeetingmodel.AttendeeItems.Where(p => Item.PartnerIds.Any(p2 => p2 == p.Id)).ToList();
                    // The predicate assigns rather than compares, so FindAll sets IsSelected to
                    // true on every attendee. The returned list is discarded; only the side effect
                    // matters.
                    _lstAttendee.FindAll(x => x.IsSelected = true);
                    SetAttendeeView(_lstAttendee);

                    // OnCreate returns to Android at this await, so OnResume can run and handlers
                    // can fire before reminders and tags are shown. The lines after it run once
                    // the load finishes.
                    await _createmeetingmodel.LoadReminderApiAsync();
                    _createmeetingmodel.FilterReminderData("");
                    _lstReminderTaxes.Clear();
                    // Takes the meeting's own reminder list. SetReminderView then stores a copy in
                    // _lstReminderTaxes.
                    _lstReminderTaxes = Item.Reminders;
                    // Same assign-in-predicate pattern as for attendees: it marks every reminder
                    // as selected.
                    _lstReminderTaxes.FindAll(x => x.IsSelected = true);
                    SetReminderView(_lstReminderTaxes);
                    // With null Tags, ?.Count yields null and the comparison is false, so
                    // SetTagView is skipped and the empty view keeps its layout default.
                    if (Item.Tags?.Count > 0)
                    {
                        SetTagView();
                    }
                }
                else
                {
                    // A new meeting always starts with the signed-in user as the first attendee.
                    AllAttendeesModel pModel = new AllAttendeesModel
                    {
                        Id = Settings.User.PartnerId,
                        Title = Settings.User.Name
                    };
                    _lstAttendee.Add(pModel);
                    // Callers may preselect a second attendee through one of two extras. Each
                    // extra carries a JSON BaseTitleModel whose Id and Title become the attendee.
                    if (Intent.GetBooleanExtra("IsCreateMeeting", false))
                    {
                        // Deserializes the JSON extra. If the extra is missing or does not
                        // deserialize, the exception is logged and the rest of the form setup is
                        // skipped.
                        var item = Intent.GetStringExtra("IsAddMeeting").Deserialize<BaseTitleModel>();

                        AllAttendeesModel aModel = new AllAttendeesModel
                        {
                            Id = item.Id,
                            Title = item.Title
                        };

                        _lstAttendee.Add(aModel);
                    }
                    else if (Intent.GetBooleanExtra("IsCreatePipelineMeeting", false))
                    {
                        var item = Intent.GetStringExtra("IsPipelineMeetingName").Deserialize<BaseTitleModel>();
                        AllAttendeesModel aModel = new AllAttendeesModel
                        {
                            Id = item.Id,
                            Title = item.Title
                        };
                        _lstAttendee.Add(aModel);
                    }
                    // Prefills the subject with the opportunity name. When no name was passed, the
                    // extra is null.
                    edtMeetingSubject.Text = OportunityName;
                    // Marks every initial attendee selected, by the same side effect as in the
                    // edit branch, before drawing the chips.
                    _lstAttendee.FindAll(x => x.IsSelected = true);
                    SetAttendeeView(_lstAttendee);
                }
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Handlers are attached here and removed in OnPause, so each resume adds exactly one
        /// subscription and no handler runs while the activity is paused.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                rltTagLayout.Click += RltTagLayout_Click;
                rltStartingAt.Click += RltStartingAt_Click;
                rltEndingAt.Click += RltEndingAt_Click;
                rltRemindersLayout.Click += RltRemindersLayout_Click;
                switchAllDay.CheckedChange += SwitchAllDay_CheckedChange;
                btnDeleteMeeting.Click += BtnDeleteMeeting_Click;
                rltAttendesLayout.Click += RltAttendesLayout_Click;


            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Mirrors OnResume. Removing handlers that were never added does nothing, so a failed
        /// resume does not break this.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                rltTagLayout.Click -= RltTagLayout_Click;
                rltStartingAt.Click -= RltStartingAt_Click;
                rltEndingAt.Click -= RltEndingAt_Click;
                rltRemindersLayout.Click -= RltRemindersLayout_Click;
                switchAllDay.CheckedChange -= SwitchAllDay_CheckedChange;
                btnDeleteMeeting.Click -= BtnDeleteMeeting_Click;
                rltAttendesLayout.Click -= RltAttendesLayout_Click;
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Switches the form between all-day mode (start as a date only, end-date row) and timed
        /// mode (start with time, duration row). The start label is reformatted from _date.
        /// </summary>
        private void SwitchAllDay_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                if (e.IsChecked)
                {
                    IsAllDay = true;
                    // The start is only reformatted once one has been chosen. An empty label stays
                    // empty.
                    if (txtStartingAt.Text.Length > 0)
                    {
                        // IsAllDay was just set to true, so DateFormat is used and any time on
                        // _date is dropped from the label. _date itself keeps its time.
                        txtStartingAt.Text = _date.ToString(IsAllDay ? Utils.DateFormat : Utils.DateTimeFormat);
                    }
                    lnrDurationHours.Visibility = ViewStates.Gone;
                    rltEndingAt.Visibility = ViewStates.Visible;
                    txtEndingAtLabel.Visibility = ViewStates.Visible;
                }
                else
                {
                    IsAllDay = false;

                    if (txtStartingAt.Text.Length > 0)
                    {
                        // IsAllDay is false here, so DateTimeFormat is used. After an all-day date
                        // pick, _date has no time, so the label shows midnight until the start is
                        // picked again.
                        txtStartingAt.Text = _date.ToString(IsAllDay ? Utils.DateFormat : Utils.DateTimeFormat);
                    }
                    lnrDurationHours.Visibility = ViewStates.Visible;
                    rltEndingAt.Visibility = ViewStates.Gone;
                    txtEndingAtLabel.Visibility = ViewStates.Gone;
                }
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Opens the reminder dialog fragment. Without a network connection, the tap is ignored
        /// silently.
        /// </summary>
        private void RltRemindersLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;
                // An earlier dialog tagged "dialog" is removed in the same transaction, so only
                // one reminder dialog is shown at a time.
                var ft = this.SupportFragmentManager.BeginTransaction();
                var prev = this.SupportFragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);
                }
                Bundle bundle = new Bundle();
                // The dialog receives the current reminders as JSON so it can show them as
                // preselected.
                bundle.PutString("Reminders", JsonConvert.SerializeObject(_lstReminderTaxes));
                ft.AddToBackStack(null);
                // Create and show the dialog.
                var reminderDialog = ReminderDialogFragment.NewInstace(bundle);
                reminderDialog.Show(ft, "dialog");
                // The activity subscribes after Show. AddReminder receives the list the dialog
                // reports.
                reminderDialog.AddReminderData += AddReminder;
            }
            catch (System.Exception ex) { ex.LogException(); }
        }



        /// <summary>
        /// Rebuilds the end picker at the date in the end label, parsed with DateTime.Parse, so it
        /// opens on the date already chosen. An unparsable label throws, the exception is logged,
        /// and no picker opens.
        /// </summary>
        private void RltEndingAt_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtEndingAt.Text))
                {
                    string olddate = txtEndingAt.Text;
                    DateTime oldtime = DateTime.Parse(olddate);
                    _endDatePickerDialog = new Android.App.DatePickerDialog(this, Resource.Style.my_dialog_theme, new MeetingDate(txtEndingAt, false, this), oldtime.Year, oldtime.Month - 1, oldtime.Day);
                }
                _endDatePickerDialog.Show();
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// All-day mode opens the date-only picker, which writes the label and _date directly.
        /// Timed mode opens the activity's own picker, which continues into a time picker.
        /// </summary>
        private void RltStartingAt_Click(object sender, EventArgs e)
        {
            try
            {
                // Each branch first rebuilds its picker at the date currently shown in the start
                // label, so reopening starts from the prior choice.
                if (IsAllDay)
                {
                    if (!string.IsNullOrEmpty(txtStartingAt.Text))
                    {
                        string olddate = txtStartingAt.Text;
                        DateTime oldtime = DateTime.Parse(olddate);
                        _startDatePickerDialog = new Android.App.DatePickerDialog(this, Resource.Style.my_dialog_theme, new MeetingDate(txtStartingAt, true, this), oldtime.Year, oldtime.Month - 1, oldtime.Day);
                    }
                    _startDatePickerDialog.Show();
                }
                else
                {
                    if (!string.IsNullOrEmpty(txtStartingAt.Text))
                    {
                        string olddate = txtStartingAt.Text;
                        DateTime oldtime = DateTime.Parse(olddate);
                        _startDateTimePickerDialog = new Android.App.DatePickerDialog(this, Resource.Style.my_dialog_theme, this, oldtime.Year, oldtime.Month - 1, oldtime.Day);
                    }
                    _startDateTimePickerDialog.Show();
                }
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Opens the tag list with the current tags as JSON. The result returns through
        /// OnActivityResult under TagListCode.
        /// </summary>
        private void RltTagLayout_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(MeetingTagListActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("selectedTags", JsonConvert.SerializeObject(_lstSelectedTags));
                StartActivityForResult(intent, TagListCode);
                Utils.EnterBottomAnim(this);
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Date step of the timed start picker. It stores the chosen day at midnight, then opens
        /// the time picker, which writes the full date and time into the start label and calls
        /// TimerClick.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            try
            {
                // The picker month is zero-based. For example, month 2 with day 15 gives 15 March.
                _date = new DateTime(year, (month + 1), dayOfMonth);
                _startDate = _date.ToString(Utils.YearFormat);

                Utils.TimePicker(this, txtStartingAt, _date.ToString(Utils.DateFormat), TimerClick);
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Time-picker callback. It re-reads the start label in DateTimeFormat so _date also
        /// carries the chosen time. If parsing fails, the exception is logged and _date keeps the
        /// midnight value from OnDateSet.
        /// </summary>
        void TimerClick()
        {
            try
            {
                _date = DateTime.ParseExact(txtStartingAt.Text, Utils.DateTimeFormat, null);
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Handles the two picker results. Cancelled results leave the current tags and attendees
        /// unchanged.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == TagListCode && resultCode == Android.App.Result.Ok)
                {
                    // A null tag list keeps the previous selection but shows the empty view. A
                    // non-null list replaces the selection and the chips completely.
                    var tags = data.GetStringExtra("tagList").Deserialize<List<MeetingTagModel>>();
                    if (tags != null)
                    {
                        _lstSelectedTags.Clear();
                        _lstSelectedTags.AddRange(tags);
                        tagFlexLayout.RemoveAllViews();
                        flexEmptyView.Visibility = _lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;
                        // Tag chips drawn here all use the same fixed colour. SetTagView uses each
                        // tag's own colour.
                        foreach (var item in _lstSelectedTags)
                        {
                            RelativeLayout relativeLayout = new RelativeLayout(this);
                            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                            relativeLayout.LayoutParameters = layoutParams;
                            relativeLayout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));
                            MaterialChipView.Chip chip1 = new MaterialChipView.Chip(this);
                            RelativeLayout.LayoutParams layoutParams1 = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                            chip1.LayoutParameters = layoutParams1;
                            chip1.ChipText = item.Title;
                            chip1.TextColor = Android.Graphics.Color.White;
                            chip1.BackgroundColor = Android.Graphics.Color.ParseColor("#7e7e7e"); ;
                            chip1.StrokeSize = 1;
                            chip1.StrokeColor = Android.Graphics.Color.ParseColor("#7e7e7e");
                            chip1.Tag = item.Id;
                            relativeLayout.AddView(chip1);

                            tagFlexLayout.AddView(relativeLayout);
                        }
                        txtEndingAtLabel.Focusable = true;
                    }
                    else
                    {
                        flexEmptyView.Visibility = ViewStates.Visible;
                    }
                }
                if (requestCode == AttendeeRequestCode && resultCode == Android.App.Result.Ok)
                {
                    // Replaces the attendee selection with the picker's list.
                    var attendee = data != null ? data.GetStringExtra("Attendee").Deserialize<List<AllAttendeesModel>>() : null;
                    _lstAttendee.Clear();
                    _lstAttendee = attendee;
                    SetAttendeeView(_lstAttendee);
                }
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Builds the request from the form and saves. It is async void and started from the menu,
        /// so failures are only logged and the screen stays open unless the model reports success.
        /// </summary>
        private async void CreateUpdateMeeting()
        {
            try
            {
                CreateMeetingRequest param = new CreateMeetingRequest();

                param.Allday = IsAllDay;
                param.Name = edtMeetingSubject.Text;
                param.Location = edtLocation.Text;
                param.Description = edtDescription.Text;
                // Raw hours text. For timed meetings it is replaced below by a value that is never
                // empty.
                param.Duration = edtHours.Text;
                param.TagIds = _lstSelectedTags.Select(x => x.Id).ToList();
                param.Reminder = _lstReminderTaxes.Select(x => x.Id).ToList();
                param.AttendeesIds = _lstAttendee.Select(x => x.Id).ToList();
                // The opportunity link is only sent when a positive id came with the intent.
                if (_opportunityId > 0)
                {
                    param.default_opportunity_id = _opportunityId;
                }
                // The current time of day is appended to date-only values, so both start and end
                // carry a time.
                string _time = DateTime.Now.ToString("hh: mm tt");


                // All-day start is _date's date plus the current time. Timed start is the label
                // text as shown, which already includes the picked time.
                if (_date != DateTime.MinValue)
                {
                    param.StartDate = IsAllDay ? _date.ToString(Utils.DateFormat) + " " + _time : txtStartingAt.Text;
                }
                // The end comes from the end label plus the current time. For a timed meeting, the
                // block below overwrites it.
                if (!string.IsNullOrEmpty(txtEndingAt.Text) && _date != DateTime.MinValue)
                {
                    param.EndDate = Convert.ToDateTime(txtEndingAt.Text + " " + _time).ToString(Utils.DateTimeFormat);
                }
                // End equals start plus the duration in hours. For example, a start at 10:00 with
                // "1.5" ends at 11:30, and an empty field gives "0", so the end equals the start.
                // Non-numeric text throws and nothing is saved.
                if (!IsAllDay && !string.IsNullOrEmpty(txtStartingAt.Text))
                {
                    param.Duration = string.IsNullOrEmpty(edtHours.Text) ? "0" : edtHours.Text;
                    DateTime resultDate = Convert.ToDateTime(txtStartingAt.Text) + TimeSpan.FromHours(Convert.ToDouble(param.Duration));
                    param.EndDate = resultDate.ToString(Utils.DateTimeFormat);
                }

                // The model decides between create, update and duplicate from the flags, and the
                // screen closes only on success.
                var isUpdated = await _createmeetingmodel.CreateOrUpdateMeetingAsync(param, IsEdit, IsDuplicate);
                if (isUpdated)
                {
                    OnBackPressed();
                }
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Receives the list reported by the reminder dialog and redraws the reminders.
        /// SetReminderView stores a copy, so the list cleared here is discarded.
        /// </summary>
        void AddReminder(List<ReminderModel> obj)
        {
            try
            {
                _lstReminderTaxes.Clear();
                SetReminderView(obj);
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Stores a copy of the given reminders, then draws one fixed-colour chip per reminder,
        /// with the reminder Id as the chip tag. An empty list shows the empty view.
        /// </summary>
        void SetReminderView(List<ReminderModel> lstReminderTagTags)
        {
            try
            {
                otherReminderFlexLayout.RemoveAllViews();
                _lstReminderTaxes = lstReminderTagTags.ToList();
                otherReminderEmptyView.Visibility = lstReminderTagTags.Any() ? ViewStates.Gone : ViewStates.Visible;

                foreach (var item in lstReminderTagTags)
                {
                    RelativeLayout relativeLayout = new RelativeLayout(this);
                    RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                    relativeLayout.LayoutParameters = layoutParams;
                    relativeLayout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));
                    MaterialChipView.Chip chip1 = new MaterialChipView.Chip(this);
                    RelativeLayout.LayoutParams layoutParams1 = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                    chip1.LayoutParameters = layoutParams1;
                    chip1.ChipText = item.Title;
                    chip1.TextColor = Android.Graphics.Color.White;
                    chip1.BackgroundColor = Android.Graphics.Color.ParseColor("#7e7e7e"); ;
                    chip1.StrokeSize = 1;
                    chip1.StrokeColor = Android.Graphics.Color.ParseColor("#7e7e7e");
                    chip1.Tag = item.Id;
                    relativeLayout.AddView(chip1);

                    otherReminderFlexLayout.AddView(relativeLayout);
                }
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// The create action is always titled with the update string at 1.1 times the normal size,
        /// whether creating or editing. Inflation happens outside the try, so a menu resource error
        /// is not caught here.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.create_mennu, menu);
            try
            {
                for (int i = 0; i < menu.Size(); i++)
                {
                    IMenuItem item = menu.GetItem(i);
                    if (item.ItemId == Resource.Id.actionCreate)
                    {
                        Android.Text.SpannableString s = new Android.Text.SpannableString(Resources.GetString(Resource.String.txtUpdate));
                        var length = s.Length();
                        s.SetSpan(new RelativeSizeSpan(1.1f), 0, length, SpanTypes.ExclusiveExclusive);
                        item.SetTitle(s);
                    }
                }
            }
            catch (System.Exception ex) { ex.LogException(); }
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Finish after base.OnBackPressed, followed by the exit animation, is also how a
        /// successful save closes the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                Finish();
                Utils.ExitAnim(this);
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// The home arrow behaves like back. The create action starts saving without waiting, and
        /// returns true at once so the item counts as handled.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        {
                            OnBackPressed();
                        }
                        return true;
                    case Resource.Id.actionCreate:
                        {
                            CreateUpdateMeeting();
                        }
                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Deletes the loaded meeting. On success it returns Ok to the caller and closes. Without a
        /// network connection, the tap is ignored silently.
        /// </summary>
        private async void BtnDeleteMeeting_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;
                var isDeleted = await _createmeetingmodel.DeleteMeetingAsync();
                if (isDeleted)
                {
                    Intent intent = new Intent();
                    SetResult(Android.App.Result.Ok, intent);
                    Finish();
                    Utils.ExitAnim(this);
                }
            }
            catch (System.Exception ex) { ex.LogException(); }
        }



        /// <summary>
        /// Date listener for the date-only pickers. It writes the chosen date to its label, and for
        /// the start also to the activity's _date. The context must be a CreateMeetingActivity for
        /// that write to happen.
        /// </summary>
        public class MeetingDate : Java.Lang.Object, Android.App.DatePickerDialog.IOnDateSetListener
        {
            TextView _txtEndDate;
            bool _IsStartDate;
            Android.App.Activity _context;
            public MeetingDate(TextView txtEndDate, bool IsStartDate, Android.App.Activity context)
            {
                _txtEndDate = txtEndDate;
                _IsStartDate = IsStartDate;
                _context = context;
            }
            public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
            {
                try
                {
                    // The picker's zero-based month is shifted up by one, as in the activity's own
                    // OnDateSet.
                    DateTime _date = new DateTime(year, (month + 1), dayOfMonth);
                    _txtEndDate.Text = _date.ToString(Utils.DateFormat);
                    // Only the start updates _date. An end date is kept only as label text, which
                    // CreateUpdateMeeting parses when saving.
                    if (_IsStartDate)
                    {
                        (_context as CreateMeetingActivity)._date = _date;
                    }
                }
                catch (System.Exception ex) { ex.LogException(); }
            }
        }

        /// <summary>
        /// Opens the shared picker activity in attendee mode, with the current attendees as JSON.
        /// The result returns under AttendeeRequestCode.
        /// </summary>
        private void RltAttendesLayout_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isAttendee", true);
                intent.PutExtra("Attendees", JsonConvert.SerializeObject(_lstAttendee));
                StartActivityForResult(intent, AttendeeRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Stores a copy of the given attendees, then draws one fixed-colour chip per attendee,
        /// with the attendee Id as the chip tag. The copy comes first, so passing _lstAttendee
        /// itself still works.
        /// </summary>
        void SetAttendeeView(List<AllAttendeesModel> lstAttendeeIdTags)
        {
            try
            {
                otherAttendeeFlexLayout.RemoveAllViews();
                _lstAttendee = lstAttendeeIdTags.ToList();
                otherAttendeeEmptyView.Visibility = lstAttendeeIdTags.Any() ? ViewStates.Gone : ViewStates.Visible;

                foreach (var item in lstAttendeeIdTags)
                {
                    RelativeLayout relativeLayout = new RelativeLayout(this);
                    RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                    relativeLayout.LayoutParameters = layoutParams;
                    relativeLayout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));
                    MaterialChipView.Chip chip1 = new MaterialChipView.Chip(this);
                    RelativeLayout.LayoutParams layoutParams1 = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                    chip1.LayoutParameters = layoutParams1;
                    chip1.ChipText = item.Title;
                    chip1.TextColor = Android.Graphics.Color.White;
                    chip1.BackgroundColor = Android.Graphics.Color.ParseColor("#7e7e7e"); ;
                    chip1.StrokeSize = 1;
                    chip1.StrokeColor = Android.Graphics.Color.ParseColor("#7e7e7e");
                    chip1.Tag = item.Id;
                    relativeLayout.AddView(chip1);

                    otherAttendeeFlexLayout.AddView(relativeLayout);
                }
            }
            catch (System.Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Loads Item.Tags into the selection and draws chips in each tag's own colour, or a fixed
        /// colour when a tag has none. It is only called from the edit branch, where Item is
        /// non-null.
        /// </summary>
        void SetTagView()
        {
            try
            {
                if (Item.Tags != null)
                {
                    _lstSelectedTags.Clear();
                    _lstSelectedTags.AddRange(Item.Tags);
                    tagFlexLayout.RemoveAllViews();
                    flexEmptyView.Visibility = _lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;
                    foreach (var item in _lstSelectedTags)
                    {
                        RelativeLayout relativeLayout = new RelativeLayout(this);
                        RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                        relativeLayout.LayoutParameters = layoutParams;
                        relativeLayout.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));
                        MaterialChipView.Chip chip1 = new MaterialChipView.Chip(this);
                        RelativeLayout.LayoutParams layoutParams1 = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                        chip1.LayoutParameters = layoutParams1;
                        chip1.ChipText = item.Title;
                        chip1.TextColor = Android.Graphics.Color.White;
                        // Color.ParseColor throws on a malformed colour string. The exception is
                        // logged and the chips after that tag are not drawn.
                        if (item.Color != null)
                        {
                            chip1.BackgroundColor = Android.Graphics.Color.ParseColor(item.Color);
                            chip1.StrokeColor = Android.Graphics.Color.ParseColor(item.Color);
                        }
                        else
                        {
                            chip1.BackgroundColor = Android.Graphics.Color.ParseColor("#7e7e7e");
                            chip1.StrokeColor = Android.Graphics.Color.ParseColor("#7e7e7e");
                        }
                        chip1.StrokeSize = 1;
                        chip1.Tag = item.Id;
                        relativeLayout.AddView(chip1);

                        tagFlexLayout.AddView(relativeLayout);
                    }
                    txtEndingAtLabel.Focusable = true;
                }
                else
                {
                    flexEmptyView.Visibility = ViewStates.Visible;
                }

            }
            catch (System.Exception ex) { ex.LogException(); }
        }
    }
}
