/*
 * Lets the user create or edit one timesheet entry: choose a project and a task in a picker
 * screen, choose a date, type a description and a duration, then save through
 * CreateTimesheetViewModel. OnCreate picks the mode from the intent: a nonzero "timesheetId" extra
 * sets the view model's RefId and, when its Item is present, fills every field and switches the
 * title to edit. Picker results come back through OnActivityResult into AddProject and AddTask,
 * which keep two parallel id pairs in step. The save menu item builds a CreateTimesheetRequest
 * from the fields, while a successful delete sets Result.Ok for the screen that started this one.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Activity
{
    /// <summary>
    /// Portrait-only; the activity is its own date listener, so the dialog's choice arrives in
    /// OnDateSet below.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CreateTimesheetActivity : BaseActivity, DatePickerDialog.IOnDateSetListener
    {
        TextView txtProjectName, txtTask, txtDate;
        EditText edtDescription, edtQuantity;
        Button btnDeleteTimeSheet;
        RelativeLayout rltProjectNameLayout, rltTaskLayout, rltdateLayout;
        DatePickerDialog _datePickerDialog;
        /// <summary>
        /// Request codes passed to StartActivityForResult; OnActivityResult compares against them
        /// to tell a project pick from a task pick.
        /// </summary>
        int projectRequestCode = 1002;
        int taskRequestCode = 1003;
        /// <summary>
        /// taskId and projectId are sent in the save request, while _taskId and _ProjectId are
        /// passed to the picker as the current selection; every assignment in this class writes
        /// both pairs together.
        /// </summary>
        int taskId;
        int timesheetId;
        int projectId;
        /// <summary>
        /// projectName doubles as the "project chosen" check: the task picker will not open while
        /// it is empty.
        /// </summary>
        string projectName;
        string taskName;
        int _ProjectId;
        int _taskId;

        /// <summary>
        /// Set only by the picker callbacks; choosing a project resets SelectedTaskModel to null.
        /// </summary>
        public ProjectModel SelectedProjectModel { get; private set; }
        public TaskModel SelectedTaskModel { get; private set; }
        
        public CreateTimesheetViewModel _createTimesheetViewModel;
        /// <summary>
        /// From the "IsEditTimeSheet" extra; passed to the view model on save to choose between
        /// create and update.
        /// </summary>
        private bool IsEdit;

        /// <summary>
        /// Read-only shortcut to the view model's entry; OnCreate reads it only after RefId has
        /// been assigned.
        /// </summary>
        TimesheetModel Item => _createTimesheetViewModel.Item;

        /// <summary>
        /// Binds views, applies fonts and sets defaults (today's date, hidden delete button, empty
        /// names), then in edit mode overwrites them from the loaded entry. The outer try logs and
        /// swallows any failure, so a setup error leaves a partly prepared screen instead of ending
        /// the app.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.LayoutTimeSheetCreateUpdate);

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var titleView = FindViewById<TextView>(Resource.Id.toolbar_title);
                var toobar = FindViewById<RelativeLayout>(Resource.Id.toobar);
                var lblTitle_ProjectName = FindViewById<TextView>(Resource.Id.title_ProjectName);
                var lblTitle_Task = FindViewById<TextView>(Resource.Id.title_Task);
                var lblTitle_Date = FindViewById<TextView>(Resource.Id.title_Date);
                var lblTitle_Desc = FindViewById<TextView>(Resource.Id.txtDescription);
                SetUpActionBar(toolbar, titleView, Resources.GetString(Resource.String.lbl_TimeSheetCreate));
                titleView.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                SetToolRelative(toobar);
                txtProjectName = FindViewById<TextView>(Resource.Id.txtProjectName);
                txtTask = FindViewById<TextView>(Resource.Id.txtTask);
                edtQuantity = FindViewById<EditText>(Resource.Id.edtQuantity);
                edtDescription = FindViewById<EditText>(Resource.Id.edtDescription);
                rltProjectNameLayout = FindViewById<RelativeLayout>(Resource.Id.rltProjectNameLayout);
                rltTaskLayout = FindViewById<RelativeLayout>(Resource.Id.rltTaskLayout);
                rltdateLayout = FindViewById<RelativeLayout>(Resource.Id.rltdateLayout);
                txtDate = FindViewById<TextView>(Resource.Id.txtDate);
                btnDeleteTimeSheet = FindViewById<Button>(Resource.Id.btnDeleteTimeSheet);
                // Delete stays hidden for new entries; only the edit path below can show it, and
                // only with the unlink permission.
                btnDeleteTimeSheet.Visibility = ViewStates.Gone;
                // The default date is today in Utils.DateFormat, the same text the save request
                // later sends as Date.
                txtDate.Text = DateTime.Now.ToString(Utils.DateFormat);
                lblTitle_ProjectName.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtProjectName.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                lblTitle_Task.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtTask.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                lblTitle_Date.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                lblTitle_Desc.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtDescription.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtDate.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtQuantity.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                btnDeleteTimeSheet.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                projectName = string.Empty;
                taskName = string.Empty;
                var date = DateTime.Now;
                // Android's date picker counts months from zero, so the current month is shifted
                // down by one; OnDateSet adds it back.
                _datePickerDialog = new DatePickerDialog(this, Resource.Style.MyDialogTheme, this, date.Year, date.Month - 1, date.Day);
                timesheetId = this.Intent.GetIntExtra("timesheetId", 0);
                IsEdit = this.Intent.GetBooleanExtra("IsEditTimeSheet", false);
                _createTimesheetViewModel = new CreateTimesheetViewModel();

                // A zero or missing "timesheetId" means create mode and skips the prefill.
                if (timesheetId != 0)
                {
                    _createTimesheetViewModel.RefId = timesheetId;
                    try
                    {
                        if (Item != null)
                        {
                            if (ModulePermission.Timesheet.CanUnlink)
                            {
                                btnDeleteTimeSheet.Visibility = ViewStates.Visible;
                            }

                            projectName = Item.ProjectName;
                            taskName = Item.TaskName;
                            txtProjectName.Text = Item.ProjectName;
                            txtTask.Text = Item.TaskName;
                            // The stored date is parsed with the invariant culture and shown in
                            // Utils.DateFormat, the same format the date picker writes.
                            txtDate.Text = DateTime.Parse(Item.Date, System.Globalization.CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                            edtDescription.Text = Item.Name;
                            timesheetId = Item.Id;
                            // Durations stored as "h:mm" are shown with a dot, e.g. "2:15" becomes
                            // "2.15"; CreateUpdateTimeSheet parses that text back as 2.15.
                            edtQuantity.Text = Item.Duration.Replace(":", ".");
                            projectId = Item.ProjectId;
                            taskId = Item.TaskId;
                            _ProjectId = Item.ProjectId;
                            _taskId = Item.TaskId;
                            titleView.Text = Resources.GetString(Resource.String.lbl_TImeSheetEdit);
                        }
                    }
                    catch (Exception e) { e.LogException(); }

                }
            }
            catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// Handlers are attached here and detached in OnPause, so each resume adds exactly one
        /// subscription; without the matching removal a second resume would run every click handler
        /// twice.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                rltProjectNameLayout.Click += RltProjectNameLayout_Click;
                rltTaskLayout.Click += RltTaskLayout_Click;
                btnDeleteTimeSheet.Click += BtnDeleteTimeSheet_Click;
                rltdateLayout.Click += RltdateLayout_Click;
            }
            catch (Exception e) { e.LogException(); }
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                rltProjectNameLayout.Click -= RltProjectNameLayout_Click;
                rltTaskLayout.Click -= RltTaskLayout_Click;
                btnDeleteTimeSheet.Click -= BtnDeleteTimeSheet_Click;
                rltdateLayout.Click -= RltdateLayout_Click;
            }
            catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// Opens the shared picker in task mode and passes the current task and project ids. Until
        /// a project has been chosen it shows an alert instead, and without a network connection it
        /// returns silently.
        /// </summary>
        private void RltTaskLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (projectName.StringEmptyOrNull())
                {
                    Utils.ShowAlertOnlyMessage(this, LocalizationResources.SelectProjectName);
                }
                else
                {
                    try
                    {
                        if (!Utils.IsNetworkAvailable)
                        {
                            return;
                        }
                        Intent intent = new Intent(this, typeof(ProductTaxActivity));
                        intent.AddFlags(ActivityFlags.ClearTop);
                        intent.PutExtra("isTask", true);
                        intent.PutExtra("taskId", _taskId);
                        intent.PutExtra("projectId", _ProjectId);
                        StartActivityForResult(intent, taskRequestCode);
                        Utils.EnterBottomAnim(this);
                    }
                    catch (Exception ex) { ex.LogException(); }
                }

            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Opens the same picker screen as the task field but in project mode; its result comes
        /// back under projectRequestCode. Without a network connection nothing happens.
        /// </summary>
        private void RltProjectNameLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isProject", true);
                intent.PutExtra("projectId", _ProjectId);
                StartActivityForResult(intent, projectRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Called from OnActivityResult with the deserialized pick; it updates both project id
        /// fields, the label and the name that the task picker checks.
        /// </summary>
        void AddProject(ProjectModel obj)
        {
            try
            {
                _ProjectId = obj.Id;
                txtProjectName.Text = obj.Name;
                projectName = obj.Name;
                projectId = obj.Id;
                // A new project makes the previous task invalid, so the task name, ids and
                // selection are cleared.
                _taskId = taskId = 0;
                taskName = string.Empty;
                txtTask.Text = string.Empty;
                SelectedTaskModel = null;
                SelectedProjectModel = obj;
            }
            catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// Applies a picked task to both task id fields, the label and the stored name; the project
        /// selection is left unchanged.
        /// </summary>
        void AddTask(TaskModel obj)
        {
            try
            {
                _taskId = obj.Id;
                txtTask.Text = obj.Name;
                taskId = obj.Id;
                taskName = obj.Name;
                SelectedTaskModel = obj;
            }
            catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// Reopens the date dialog at the date currently shown by parsing the field's text; if the
        /// field is empty, the last dialog built is shown again.
        /// </summary>
        private void RltdateLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtDate.Text))
                {
                    var dateString = this.txtDate.Text;
                    DateTime dateTime = DateTime.Parse(dateString);
                    _datePickerDialog = new DatePickerDialog(this, Resource.Style.MyDialogTheme, this, dateTime.Year, dateTime.Month - 1, dateTime.Day);
                }
                _datePickerDialog.Show();

            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Receives the picker's zero-based month: picking the first month gives month 0, which
        /// becomes DateTime month 1 before formatting.
        /// </summary>
        public void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth)
        {
            try
            {
                var date = new DateTime(year, month + 1, dayOfMonth);
                this.txtDate.Text = date.ToString(Utils.DateFormat);

            }
            catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// Deletes the entry loaded in OnCreate through the view model. Only on success does it set
        /// Result.Ok and finish, so the screen that started this one can react; on failure this
        /// screen stays open.
        /// </summary>
        private async void BtnDeleteTimeSheet_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                bool isSuccess = await _createTimesheetViewModel.DeleteTimesheetAsync();
                if (isSuccess)
                {
                    Intent intent = new Intent();
                    SetResult(Android.App.Result.Ok, intent);
                    Finish();
                    Utils.ExitAnim(this);
                }
            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Builds the save request from the current fields. UnitAmount is set only when a duration
        /// was typed; an unparsable duration throws before the request is sent, and the catch
        /// dismisses the loading indicator and logs the error.
        /// </summary>
        async void CreateUpdateTimeSheet()
        {
            try
            {
                // Date is the displayed text in Utils.DateFormat, not a DateTime value.
                var apiParam = new CreateTimesheetRequest()
                {
                    ProjectId = projectId,
                    TaskId = taskId,
                    Date = txtDate.Text,
                };
                if (!string.IsNullOrEmpty(edtQuantity.Text))
                {
                    // Typed input such as "1.30", "1,30" or "1:30" becomes 1.30m, whatever the
                    // device locale. The helper converts this to a float time before it is sent as
                    // UnitAmount.
                    var duration = Convert.ToDecimal(edtQuantity.Text.Replace(":", ".").Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    var floatDuration = GarteVel.Helpers.Utility.GetDurationToconvertInFloatTime(duration);
                    apiParam.UnitAmount = Convert.ToDouble(floatDuration);
                }
                apiParam.Description = edtDescription.Text;

                // IsEdit selects update or create inside the view model; on success the screen
                // closes through OnBackPressed.
                bool isSuccess = await _createTimesheetViewModel.CreateOrUpdateTimsheetAsync(apiParam, IsEdit);
                if (isSuccess)
                    OnBackPressed();
            }
            catch (Exception e) { LoadingIndicator.Instance.Dismiss(); e.LogException(); }
        }

        /// <summary>
        /// Both picker results arrive as serialized strings in the "projectModel" or "taskModel"
        /// extra; a pick that returns any result other than Ok changes nothing.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            try
            {
                if (requestCode == projectRequestCode && resultCode == Android.App.Result.Ok)
                {
                    var model = data?.GetStringExtra("projectModel").Deserialize<ProjectModel>();
                    AddProject(model);
                }
                else if (requestCode == taskRequestCode && resultCode == Android.App.Result.Ok)
                {
                    var model = data?.GetStringExtra("taskModel").Deserialize<TaskModel>();
                    AddTask(model);
                }
            }
            catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// Shared by the toolbar's Home button and a successful save; it finishes the activity and
        /// plays the exit animation.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                this.Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// Inflates the done menu and shows the save item's label at 1.1 times normal size;
        /// ExclusiveExclusive keeps the span from growing if text is inserted at either end.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.done_menu, menu);
            try
            {
                for (int i = 0; i < menu.Size(); i++)
                {
                    IMenuItem menuItem = menu.GetItem(i);
                    if (menuItem.ItemId == Resource.Id.actionSave)
                    {
                        SpannableString s = new SpannableString(Resources.GetString(Resource.String.lbl_Save));
                        int stringLength = s.Length();
                        s.SetSpan(new RelativeSizeSpan(1.1f), 0, stringLength, SpanTypes.ExclusiveExclusive);
                        menuItem.SetTitle(s);
                    }
                }
            }
            catch (Exception e) { e.LogException(); }
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Home acts like back; the save item starts CreateUpdateTimeSheet without awaiting it, so
        /// this returns at once while the request runs.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                    case Resource.Id.actionSave:
                        CreateUpdateTimeSheet();
                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception e) { e.LogException(); }
            return base.OnOptionsItemSelected(item);
        }
    }
}
