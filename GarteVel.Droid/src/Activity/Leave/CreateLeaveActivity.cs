/*
 * Drives a screen for creating, editing, duplicating or deleting a leave entry, going through
 * CreateLeaveViewModel to load defaults, compute the day count and save. Each date is chosen in a
 * DatePickerDialog and then a time in a TimePickerDialog built by the static TimePicker. After
 * each time pick, the start and end texts are sent to GetNumberOfDays, whose result fills the end
 * date and duration views and the shared _days field. The start picker reports back to this
 * activity's own OnDateSet, while the end picker reports to a LeaveEndDate instance created when
 * it opens. Click handlers are attached in OnResume and detached in OnPause, and the Done menu
 * item turns the view texts into a CreateLeaveRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Activity.Leave
{
    /// <summary>
    /// Portrait only; AdjustPan pans the window instead of resizing it when the keyboard opens.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class CreateLeaveActivity : BaseActivity, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// Read from the "IsEdit" extra. The toolbar title and the delete button check IsDuplicate
        /// only when this is true, and both flags are passed to CreateOrUpdateLeaveAsync on save.
        /// </summary>
        private bool IsEdit = false;
        private bool IsDuplicate = false;
        /// <summary>
        /// Becomes true once a start date is set or the end picker has been opened. It is copied by
        /// value into each new LeaveEndDate, so a listener keeps the value it had when its dialog
        /// was built.
        /// </summary>
        private bool isStartDateSelected = false;
        private EditText edtDescription;
        private TextView txtDurationLabel;
        private TextView txtLeaveType, txtStartDate, txtEndDate, txtDuration;
        private RelativeLayout rltenddateLayout;
        private RelativeLayout rltstartdateLayout;
        private RelativeLayout rltleaveTypeLayout;
        private DatePickerDialog startDatePickerDialog;
        private DatePickerDialog endDatePickerDialog;
        /// <summary>
        /// Receives the string that TimePicker returns in OnDateSet, which is the start view's text
        /// at the moment the time dialog opens.
        /// </summary>
        private string startDate;
        private CreateLeaveViewModel createLeaveViewModel;
        private Button btnDeleteLeave;
        /// <summary>
        /// Last day count returned by GetNumberOfDays. It is public so the static TimePicker can
        /// read and update it through a cast of its activity, and it is sent back with each new
        /// count request.
        /// </summary>
        public double _days = 0;
        /// <summary>
        /// Leave type id handed to the type dialog and to day-count requests; OnCreate and
        /// AddLeaveType keep it in step with SelectedLeaveTypes.Id.
        /// </summary>
        int _leaveTypeId = 0;
        /// <summary>
        /// Its Id becomes LeaveTypeId in the save request; it starts as an empty model so Id can be
        /// read even if no type was ever picked.
        /// </summary>
        private BaseTitleModel SelectedLeaveTypes = new BaseTitleModel();

        /// <summary>
        /// Read-through to the view model's Item; it may be null, which OnCreate checks before
        /// filling the form.
        /// </summary>
        LeaveModel leaveModel
        {
            get { return createLeaveViewModel.Item; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.create_leave);
                var otoolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var otxttoolbar = FindViewById<TextView>(Resource.Id.txtCreateToolbar);
                SetUpActionBar(otoolbar, otxttoolbar, Resources.GetString(Resource.String.txtCreatePageTitle));
                otxttoolbar.SetTypeface(FontFactory.GetRobotoBold(this), Android.Graphics.TypefaceStyle.Normal);

                var orltCommon = FindViewById<RelativeLayout>(Resource.Id.rltCommon);
                SetToolRelative(orltCommon);

                var otxtStartDateL = FindViewById<TextView>(Resource.Id.txtStartDateLabel);
                var otxtenddateL = FindViewById<TextView>(Resource.Id.txtEndDateLabel);
                var otxtDurationL = FindViewById<TextView>(Resource.Id.txtDurationsLabel);
                txtDurationLabel = FindViewById<TextView>(Resource.Id.txtDurationsL);
                edtDescription = FindViewById<EditText>(Resource.Id.edtDescription);
                txtLeaveType = FindViewById<TextView>(Resource.Id.txtLeaveType);
                txtStartDate = FindViewById<TextView>(Resource.Id.txtStartDate);
                txtEndDate = FindViewById<TextView>(Resource.Id.txtEndDate);
                txtDuration = FindViewById<TextView>(Resource.Id.txtDurations);
                var otxtLeavetypeLabel = FindViewById<TextView>(Resource.Id.txtLeavetype);

                rltstartdateLayout = FindViewById<RelativeLayout>(Resource.Id.rltstartdateLayout);
                rltenddateLayout = FindViewById<RelativeLayout>(Resource.Id.rltenddateLayout);
                rltleaveTypeLayout = FindViewById<RelativeLayout>(Resource.Id.rltLeaveTypeLayout);
                btnDeleteLeave = FindViewById<Button>(Resource.Id.btnDeleteLeave);
                // Hidden by default; only the plain edit path below can show it.
                btnDeleteLeave.Visibility = ViewStates.Gone;
                btnDeleteLeave.SetTypeface(FontFactory.GetRobotoBold(this), Android.Graphics.TypefaceStyle.Normal);

                otxtStartDateL.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);
                otxtenddateL.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);
                otxtDurationL.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);
                txtDurationLabel.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);
                edtDescription.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);
                txtLeaveType.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);
                txtStartDate.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);
                txtEndDate.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);
                txtDuration.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);
                otxtLeavetypeLabel.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);

                // Must exist before LoadDefaultValueApi and the leaveModel reads, since both go
                // through it.
                createLeaveViewModel = new CreateLeaveViewModel();

                // This call is async void and is not awaited. The code below runs while the
                // defaults are still loading; leaveModel does not wait for them, as it is read
                // from the local store.
                LoadDefaultValueApi();

                // DatePickerDialog takes a zero-based month, so today's month is reduced by one;
                // for example, 15 March opens as month 2, day 15. This dialog reports to this
                // activity's OnDateSet and is replaced in the start click handler once a start
                // date is shown.
                var orderDate = DateTime.Now;
                startDatePickerDialog = new DatePickerDialog(this, Resource.Style.SpinnerDatePickerStyle, this, orderDate.Year, orderDate.Month - 1, orderDate.Day);

                // Missing extras default to false, and to 0 for LeaveId.
                IsEdit = Intent.GetBooleanExtra("IsEdit", false);
                IsDuplicate = Intent.GetBooleanExtra("IsDuplicate", false);
                // Shows 0 until a stored model or a day-count result replaces it.
                txtDuration.Text = _days.ToString();
                if (IsEdit)
                {
                    var orderId = Intent.GetIntExtra("LeaveId", 0);
                    // RefId tells the view model which leave to update or delete.
                    createLeaveViewModel.RefId = orderId;

                    // A duplicate keeps the create title and the delete button stays hidden.
                    if (IsDuplicate)
                    {
                        otxttoolbar.Text = Resources.GetString(Resource.String.txtCreatePageTitle);
                    }
                    else
                    {
                        otxttoolbar.Text = Resources.GetString(Resource.String.txtEditPageTitle);
                        // Delete is offered only for a plain edit, and only when the Leave module
                        // permission CanUnlink is set.
                        btnDeleteLeave.Visibility = Helpers.ModulePermission.Leave.CanUnlink ? ViewStates.Visible : ViewStates.Gone;
                    }
                }

                // Dates are shown exactly as stored, so later DateTime.Parse and
                // Convert.ToDateTime calls on these views must be able to read that text.
                if (leaveModel != null)
                {
                    edtDescription.Text = leaveModel.Description;
                    txtDuration.Text = leaveModel.NumberOfDaysTemp.ToString();
                    txtLeaveType.Text = leaveModel.HolidayStatusName;
                    // The stored type goes into both SelectedLeaveTypes.Id and _leaveTypeId, so
                    // saving without reselecting keeps the type and the type dialog receives it.
                    SelectedLeaveTypes.Id = leaveModel.HolidayStatusId;
                    txtStartDate.Text = leaveModel.DateFrom;
                    txtEndDate.Text = leaveModel.DateTo;
                    _leaveTypeId = leaveModel.HolidayStatusId;
                }
            }
            catch (System.Exception ex)
            {
                // All setup shares one try, so a failure partway leaves the later views unset and
                // is only logged.
                ex.LogException();
            }
        }

        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // Attached here and removed in OnPause, so repeated resume and pause cycles never
                // stack duplicate handlers.
                rltstartdateLayout.Click += RltstartdateLayout_Click;
                rltenddateLayout.Click += RltenddateLayout_Click;
                rltleaveTypeLayout.Click += RltleaveTypeLayout_Click;
                btnDeleteLeave.Click += BtnDeleteLeave_Click;
            }

            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                rltstartdateLayout.Click -= RltstartdateLayout_Click;
                rltenddateLayout.Click -= RltenddateLayout_Click;
                rltleaveTypeLayout.Click -= RltleaveTypeLayout_Click;
                btnDeleteLeave.Click -= BtnDeleteLeave_Click;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private async void LoadDefaultValueApi()
        {
            try
            {
                // With no network the defaults are skipped without any message, and the form
                // relies on the stored model alone.
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                // The indicator is dismissed both after the call and in the catch, so a failing
                // request does not leave it on screen.
                LoadingIndicator.Instance.Show("Loading...");
                await createLeaveViewModel.GetDefaultLeave();
                LoadingIndicator.Instance.Dismiss();

                // An employee id of 0 after loading is treated as a failed default load; the
                // alert's callback, OkClicked, leaves the screen.
                if (Settings.EmployeeId == 0)
                {
                    Utils.ShowAlert(this, string.Empty, LocalizeStrings.LocalizationResources.Ok, string.Empty, OkClicked, this.Resources.GetString(Resource.String.msgProblemInRetriveDefaultValues));
                }
            }
            catch (System.Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Only an affirmative answer closes the screen, through OnBackPressed.
        /// </summary>
        private void OkClicked(bool IsYes)
        {
            try
            {
                if (IsYes)
                {
                    OnBackPressed();
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                // Finish follows base.OnBackPressed and is followed by the exit animation;
                // CrerateUpdateLeave relies on this method to close the screen.
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void BtnDeleteLeave_Click(object sender, EventArgs e)
        {
            try
            {
                this.DeleteLeave();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private async void DeleteLeave()
        {

            try
            {
                // Offline, delete does nothing and shows no message.
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                var response = await createLeaveViewModel.DeleteLeaveAsync();
                // A false result leaves the screen open and unchanged.
                if (response)
                {
                    var returnIntent = new Intent();
                    // Reports Result.Ok to the calling activity before closing.
                    SetResult(Result.Ok, returnIntent);
                    Finish();
                    Utils.ExitAnim(this);
                }
            }
            catch (System.Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        private void RltleaveTypeLayout_Click(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    if (!Utils.IsNetworkAvailable)
                    {
                        return;
                    }

                    // Any earlier fragment tagged "dialog" is removed in the same transaction so
                    // only one type picker is shown, and AddToBackStack lets Back dismiss the new
                    // one.
                    var ft = SupportFragmentManager.BeginTransaction();
                    var prev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                        ft.Remove(prev);
                    ft.AddToBackStack(null);

                    // Create and show the dialog.
                    var dialog = LeaveTypeDialogFragment.NewInstace(_leaveTypeId);
                    dialog.Show(ft, "dialog");
                    // Each click creates a new dialog, so each instance gets exactly one
                    // AddLeaveType subscription.
                    dialog.AddLeaveTypeData += AddLeaveType;

                }
                catch (System.Exception ex)
                {
                    ex.LogException();
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltenddateLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // The end date can only be picked after a start date is shown; otherwise the click
                // does nothing.
                if (!string.IsNullOrEmpty(txtStartDate.Text))
                {
                    string startdate = txtStartDate.Text;
                    // Parsed with the current culture; text it cannot read throws, the error is
                    // logged and no dialog opens.
                    var value = DateTime.Parse(startdate);
                    var mindate = Java.Util.Calendar.Instance;
                    // Calendar months are zero-based as well. Only year, month and day are set, so
                    // the other fields keep the current time of day.
                    mindate.Set(value.Year, value.Month - 1, value.Day);

                    // Arguments are positional: the start view fills the listener's txtendDate
                    // slot and the end view fills txtEndDateLabel. As a result, inside
                    // LeaveEndDate _txtEnddate is the start view and _txtEndDateLabel is the end
                    // view. The dialog opens on the start date.
                    endDatePickerDialog = new DatePickerDialog(this, Resource.Style.SpinnerDatePickerStyle, new LeaveEndDate(txtStartDate, txtEndDate, txtDurationLabel, createLeaveViewModel, txtStartDate.Text, this, txtDuration, _leaveTypeId, isStartDateSelected), value.Year, value.Month - 1, value.Day);
                    // When an end date is already shown, the dialog is rebuilt with the same
                    // listener arguments so it opens on that end date.
                    if (!string.IsNullOrEmpty(txtEndDate.Text))
                    {
                        string endvalue = txtEndDate.Text;
                        var dateendvalue = DateTime.Parse(endvalue);
                        endDatePickerDialog = new DatePickerDialog(this, Resource.Style.SpinnerDatePickerStyle, new LeaveEndDate(txtStartDate, txtEndDate, txtDurationLabel, createLeaveViewModel, txtStartDate.Text, this, txtDuration, _leaveTypeId, isStartDateSelected), dateendvalue.Year, dateendvalue.Month - 1, dateendvalue.Day);
                    }
                    // Days before the start date cannot be chosen.
                    endDatePickerDialog.DatePicker.MinDate = mindate.TimeInMillis;
                    endDatePickerDialog.Show();
                    // Set only after the listener was built, so that listener received the
                    // previous value.
                    isStartDateSelected = true;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltstartdateLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // With no start text, the dialog built in OnCreate opens on today; otherwise a new
                // dialog opens on the shown start date.
                if (!string.IsNullOrEmpty(txtStartDate.Text))
                {
                    string startdate = txtStartDate.Text;
                    var value = DateTime.Parse(startdate);
                    startDatePickerDialog = new DatePickerDialog(this, Resource.Style.SpinnerDatePickerStyle, this, value.Year, value.Month - 1, value.Day);
                }
                startDatePickerDialog.Show();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            try
            {
                // Android gives a zero-based month, so adding one converts it; for example, month
                // 0 becomes January.
                var selectedDate = new DateTime(year, month + 1, dayOfMonth);
                isStartDateSelected = true;
                // Start mode: the chosen date, formatted with Utils.DateFormat, gets a time
                // appended once the user picks one. The end view's current text is passed so the
                // day count uses the end already shown.
                startDate = CreateLeaveActivity.TimePicker(this, txtStartDate, txtEndDate, txtDuration, txtDurationLabel, selectedDate.ToString(Utils.DateFormat), _leaveTypeId, isStartDateSelected, selectedDate.ToString(), txtEndDate.Text);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Listener for the end-date dialog. It keeps the views and values it was given when the
        /// end picker opened.
        /// </summary>
        public class LeaveEndDate : Java.Lang.Object, DatePickerDialog.IOnDateSetListener
        {
            private TextView _txtEnddate;
            private CreateLeaveViewModel _createLeaveViewModel;
            private Android.App.Activity _activity;
            private string _startDate;
            private TextView _txtDuration;
            private bool _isStartDateSelected;
            private TextView _txtEndDateLabel;
            private TextView _txtDurationLabel;
            private int _LeaveTypeid;

            public LeaveEndDate(TextView txtendDate, TextView txtEndDateLabel, TextView txtDurationLabel, CreateLeaveViewModel createLeaveViewModel, string startDate, Android.App.Activity activity, TextView txtDuration, int LeaveTypeid, bool isStartDateSelected)
            {
                this._txtEndDateLabel = txtEndDateLabel;
                this._txtEnddate = txtendDate;
                this._createLeaveViewModel = createLeaveViewModel;
                this._startDate = startDate;
                this._isStartDateSelected = isStartDateSelected;
                this._activity = activity;
                this._txtDurationLabel = txtDurationLabel;
                this._txtDuration = txtDuration;
                this._LeaveTypeid = LeaveTypeid;
            }

            public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
            {
                try
                {
                    var selectedDate = new DateTime(year, month + 1, dayOfMonth);
                    // Calls TimePicker in end mode, with isStartDateSelected false and endleave
                    // true. The time dialog starts at the end view's existing time, and the chosen
                    // date, formatted with Utils.DateFormat, is passed as endDate. The start view
                    // goes in as txtTime, so its current text becomes the start of the range.
                    string EndSelectedDate = TimePicker(this._activity, this._txtEnddate, this._txtEndDateLabel, this._txtDuration, this._txtDurationLabel, this._startDate, this._LeaveTypeid, false, this._txtEnddate.Text, selectedDate.ToString(Utils.DateFormat), true);
                }
                catch (System.Exception ex)
                {
                    ex.LogException();
                }
            }
        }

        /// <summary>
        /// Shows a 24-hour time dialog. On confirmation it writes the combined date and time into
        /// the start view in start mode, or into the end view in end mode. It then asks
        /// GetNumberOfDays for the count, which may also replace the end date with the server's
        /// DateTo.
        /// </summary>
        public static string TimePicker(Android.App.Activity activity, TextView txtTime, TextView txtEndDateLabel, TextView txtDuration, TextView txtDurationLabel, string selectedDate, int LeaveTypeid, bool isStartDateSelected, string startdate, string endDate, bool endleave = false)
        {
            string str = string.Empty;
            try
            {
                // The initial time defaults to now.
                var currentTime1 = Java.Util.Calendar.Instance;
                int hour = currentTime1.Get(Java.Util.CalendarField.HourOfDay);
                int minute = currentTime1.Get(Java.Util.CalendarField.Minute);
                // In end mode, if an end is already shown, the dialog starts at that end's hour
                // and minute; Convert.ToDateTime reads it with the current culture.
                if (endleave && !string.IsNullOrEmpty(txtEndDateLabel.Text))
                {
                    var enddate = Convert.ToDateTime(txtEndDateLabel.Text);
                    hour = enddate.Hour;
                    minute = enddate.Minute;
                }


                TimePickerDialog dialog = new TimePickerDialog(activity, Android.Resource.Style.ThemeHoloLightDialog,
                    async (s, args) =>
                    {
                        try
                        {
                        // Example: hour 9 and minute 5 build "9:5", ParseExact with "H:m" gives
                        // 09:05, which is formatted as "9:5:00" and reformatted below as
                        // "09:05:00".
                        var time = new StringBuilder().Append(args.HourOfDay).Append(":").Append(args.Minute).ToString();
                        var date = DateTime.ParseExact(time, "H:m", null);

                        string selecttime = date.ToString("H:m:ss", CultureInfo.InvariantCulture);
                        // Start mode: the start view and startdate both become "<selectedDate>
                        // HH:mm:ss", while endDate stays the end text passed in by the caller.
                        if (isStartDateSelected)
                        {
                            txtTime.Text = string.Format("{0} {1}", selectedDate, DateTime.Parse(selecttime).ToString("HH:mm:ss"));
                            startdate = string.Format("{0} {1}", selectedDate, DateTime.Parse(selecttime).ToString("HH:mm:ss"));
                        }
                        else
                        {
                            // End mode: the start is taken from txtTime, the start view, and the
                            // end is the chosen date plus the picked time, shown at once in the
                            // end view.
                            startdate = txtTime.Text.ToString();
                            endDate = string.Format("{0} {1}", endDate, DateTime.Parse(selecttime).ToString("HH:mm:ss"));
                            txtEndDateLabel.Text = endDate;
                        }
                        if (startdate != null || endDate != null)
                        {
                            // A separate view model instance from the activity's, created only for
                            // this request.
                            var createLeaveViewModel = new CreateLeaveViewModel();
                            // No count is requested without a start; a missing end is sent as an
                            // empty string.
                            if (!string.IsNullOrEmpty(startdate))
                            {
                                var startDateTime = Convert.ToDateTime(startdate).ToString(Utils.YearTimeSecondFormat);
                                var endDateTime = !string.IsNullOrEmpty(endDate) ? Convert.ToDateTime(endDate).ToString(Utils.YearTimeSecondFormat) : string.Empty;

                                // The cast requires the activity to be a CreateLeaveActivity; any
                                // other activity makes this throw, and the catch only logs it. The
                                // activity's current _days is sent with the request.
                                var leaveData = await createLeaveViewModel.GetNumberOfDays(startDateTime, endDateTime, LeaveTypeid, isStartDateSelected, (activity as CreateLeaveActivity)._days.ToString());
                                if (leaveData != null)
                                {
                                    // When the server returns DateTo, it replaces the shown end
                                    // and is reformatted as "dd MMM yyyy HH:mm:ss".
                                    if (!string.IsNullOrEmpty(leaveData.DateTo))
                                    {
                                        endDate = Convert.ToDateTime(leaveData.DateTo).ToString();
                                        txtEndDateLabel.Text = Convert.ToDateTime(endDate).ToString("dd MMM yyyy HH:mm:ss");
                                    }
                                    // The duration view and _days are updated together, so the
                                    // next request sends the new count.
                                    txtDuration.Text = leaveData.NumberOfDays.ToString();
                                    (activity as CreateLeaveActivity)._days = leaveData.NumberOfDays;
                                }
                            }

                        }

                        }
                        catch (System.Exception ex)
                        {
                            ex.LogException();
                        }
                    }, hour, minute, true);
                // A transparent window background leaves only the themed picker content visible.
                dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
                dialog.Show();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }

            // This is read right after the dialog is shown, before any time is chosen, so it is
            // the text txtTime held when the dialog opened. An exception above also falls through
            // to this line.
            return txtTime.Text;
        }
        /// <summary>
        /// Callback from the type dialog. The new id takes effect on the next date or time pick,
        /// since each picker reads _leaveTypeId when it opens.
        /// </summary>
        public void AddLeaveType(BaseTitleModel obj)
        {
            try
            {
                _leaveTypeId = obj.Id;
                txtLeaveType.Text = obj.Title;
                SelectedLeaveTypes = obj;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        #region Menu Items

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflated outside the try, so the menu still exists if the title styling fails.
            MenuInflater.Inflate(Resource.Menu.done_menu, menu);
            try
            {
                for (int i = 0; i < menu.Size(); i++)
                {
                    IMenuItem mi = menu.GetItem(i);
                    if (mi.ItemId == Resource.Id.menu_done)
                    {
                        SpannableString spanString = new SpannableString(this.Resources.GetString(Resource.String.done));
                        int end = spanString.Length();
                        // Enlarges the whole Done title by 10 percent.
                        spanString.SetSpan(new RelativeSizeSpan(1.1f), 0, end, SpanTypes.ExclusiveExclusive);
                        mi.SetTitle(spanString);
                    }
                }
            }
            catch (System.Exception e)
            {
                e.LogException();
            }
            return base.OnCreateOptionsMenu(menu);
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    // The toolbar's up arrow behaves like Back.
                    case Android.Resource.Id.Home:
                        this.OnBackPressed();
                        return true;
                    case Resource.Id.menu_done:
                        this.CrerateUpdateLeave();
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
        /// Builds the request straight from the view texts and leaves any empty field unset. Dates
        /// are reparsed with the current culture and reformatted to Utils.YearTimeSecondFormat, and
        /// the duration text must parse as a double. Any parse error is logged and nothing is sent.
        /// </summary>
        private async void CrerateUpdateLeave()
        {
            try
            {
                CreateLeaveRequest request = new CreateLeaveRequest();
                request.Description = edtDescription.Text;
                request.LeaveTypeId = SelectedLeaveTypes.Id;
                if (!string.IsNullOrEmpty(txtStartDate.Text))
                {
                    request.DateFrom = Convert.ToDateTime(txtStartDate.Text).ToString(Utils.YearTimeSecondFormat);
                }
                if (!string.IsNullOrEmpty(txtEndDate.Text))
                {
                    request.DateTo = Convert.ToDateTime(txtEndDate.Text).ToString(Utils.YearTimeSecondFormat);
                }
                if (!string.IsNullOrEmpty(txtDuration.Text))
                {
                    request.NumberOfDays = Convert.ToDouble(txtDuration.Text);
                }

                // A false response keeps the screen open with the entered values.
                var response = await createLeaveViewModel.CreateOrUpdateLeaveAsync(request, IsEdit, IsDuplicate);
                if (response)
                {
                    // Result.Ok is set before closing so the caller receives it. OnBackPressed
                    // already calls Finish and Utils.ExitAnim.
                    SetResult(Result.Ok);
                    this.OnBackPressed();
                    Utils.ExitAnim(this);
                    Finish();
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
