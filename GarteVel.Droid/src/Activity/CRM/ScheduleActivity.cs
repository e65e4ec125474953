/*
 * Collects an activity type, summary, due date, assignee and description, sends them as a
 * CreateScheduleRequest through ScheduleViewModel, and closes the screen when the call succeeds.
 * OnCreate reads the intent extras and loads defaults through the view model. It then fills the
 * form from the view model's existing Item, or from the signed-in user plus an optional
 * preselected activity. A picked activity comes back from ActivityDialogFragment through its
 * AddActivityData event, which also asks the backend for a due date; a picked assignee comes back
 * from ProductTaxActivity through OnActivityResult. Dates are shown in Utils.DateFormat and sent
 * in Utils.YearFormat, and the displayed text is the state the submit path parses.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Text.Style;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Fragments;
using GarteVel.Droid.Helper;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using Android.Support.V7.Widget;
using Java.Lang;
using System.Linq;

namespace GarteVel.Droid.Activity.CRM
{
    /// <summary>
    /// Locked to portrait; implementing IOnDateSetListener lets this same instance receive the
    /// picked date from every DatePickerDialog it builds.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class ScheduleActivity : BaseActivity, DatePickerDialog.IOnDateSetListener
    {
        #region Ui control
        private TextView txtActivityLabel, txtActivity, txtDueDate, txtAssign;
        private EditText edtSummary, edtDescription;
        #endregion

        #region Varibale and fields
        /// <summary>
        /// Two activity ids and two assignee ids are kept: _activityId is sent as ActivityTypeId
        /// and _activityID is passed to the activity picker, while _assignId is sent as UserId and
        /// _assignTo is passed to the assignee picker. AddActivity and AddAssign set each pair to
        /// one value.
        /// </summary>
        private int _leadId, _activityId, _assignId, _assignTo, _activityID;
        private string _activityName, _assignName;
        private Button btnSchedule;
        private DatePickerDialog _datePickerDialog;
        private RelativeLayout rltActivityLayout, rltdueDateLayout, rltAssignLayout;
        /// <summary>
        /// Holds the defaults loaded at start, the due-date results from AddActivity and the Item
        /// used for editing.
        /// </summary>
        public ScheduleViewModel _leadScheduleViewModel;
        bool _isFromQuotation = false;
        bool _isFromInvoice = false;
        View viewDueDate, viewAssign;
        UserSearchModel _userSearchModel;
        /// <summary>
        /// OnActivityResult only handles results tagged with this code, which RltAssignLayout_Click
        /// uses to launch the assignee picker.
        /// </summary>
        private int salesPersonRequestCode = 1006;
        #endregion

        #region Propertie and instance
        /// <summary>
        /// OnCreate treats a non-null Item as an existing entry to edit and null as a new one.
        /// </summary>
        private LeadScheduleModel Item
        {
            get
            {
                return _leadScheduleViewModel.Item;
            }
        }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.schedule_activity_layout);

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var txtTitleToolbar = FindViewById<TextView>(Resource.Id.txtCustomTitleToolbar);
                SetUpActionBar(toolbar, txtTitleToolbar, Resources.GetString(Resource.String.lbl_mail_activity_name));
                txtTitleToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                var rltParent = FindViewById<RelativeLayout>(Resource.Id.rltParent);
                SetToolRelative(rltParent);

                txtActivityLabel = FindViewById<TextView>(Resource.Id.txtActivityLabel);
                txtActivity = FindViewById<TextView>(Resource.Id.txtActivity);
                txtAssign = FindViewById<TextView>(Resource.Id.txtAssign);
                var txtAssignLabel = FindViewById<TextView>(Resource.Id.txtAssignLabel);
                var txtSummaryLabel = FindViewById<TextView>(Resource.Id.txtSummaryLabel);
                txtDueDate = FindViewById<TextView>(Resource.Id.txtDueDate);
                var txtDueLabel = FindViewById<TextView>(Resource.Id.txtDueLabel);
                edtSummary = FindViewById<EditText>(Resource.Id.edtSummary);
                edtDescription = FindViewById<EditText>(Resource.Id.edtDescription);
                rltActivityLayout = FindViewById<RelativeLayout>(Resource.Id.rltActivityLayout);
                rltdueDateLayout = FindViewById<RelativeLayout>(Resource.Id.rltdueDateLayout);
                rltAssignLayout = FindViewById<RelativeLayout>(Resource.Id.rltAssignLayout);
                viewDueDate = FindViewById<View>(Resource.Id.viewDueDate);
                viewAssign = FindViewById<View>(Resource.Id.viewAssign);
                var txtDescriptionLabel = FindViewById<TextView>(Resource.Id.txtDescriptionLabel);
                var lnrDesc = FindViewById<LinearLayout>(Resource.Id.lnrDesc);
                var lnrAssignLeadAssigndata = FindViewById<LinearLayout>(Resource.Id.lnrAssignLeadAssignData);
               
                btnSchedule = FindViewById<Button>(Resource.Id.btnSchedule);
                btnSchedule.Background = DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor,40);
                btnSchedule.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);


                txtActivityLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtActivity.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtAssign.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtAssignLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtSummaryLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtDueDate.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtDueLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                edtSummary.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtDescription.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtDescriptionLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                // The IsEdit extra carries an integer reference id, 0 when absent, which becomes
                // the view model's RefId rather than a yes/no flag.
                _leadId = Intent.GetIntExtra("leadId", 0);
                int refId = Intent.GetIntExtra("IsEdit", 0);
                // These flags pick the backend model the request targets in BtnSchedule_Click; the
                // quotation flag is checked first if both are true.
                _isFromQuotation = Intent.GetBooleanExtra("IsQuotation",false);
                _isFromInvoice = Intent.GetBooleanExtra("IsInvoice", false);
                bool IsLeadDetails = Intent.GetBooleanExtra("IsLeadDetails", false);

                var date = DateTime.Now;
                // DatePickerDialog counts months from 0, so March (3) is passed as 2 and OnDateSet
                // adds the 1 back. This instance is replaced each time the due-date row is tapped.
                _datePickerDialog = new DatePickerDialog(this, Resource.Style.DateDialogTheme, this, date.Year, date.Month - 1, date.Day);

                _activityName = string.Empty;
                _assignName = string.Empty;
                _leadScheduleViewModel = new ScheduleViewModel();
                _leadScheduleViewModel.RefId = refId;
                // OnCreate is async void, so the lifecycle continues once this await starts and
                // OnResume can attach handlers while the defaults still load; any exception here
                // is only logged.
                await _leadScheduleViewModel.DefaultGetApiAsync();
                // A backend deadline is shown first; the edit branch then overwrites it with the
                // item's own deadline, and the new branch falls back to today only when this was
                // empty.
                if(!string.IsNullOrEmpty(_leadScheduleViewModel._DefaultScheduleModel.DateDeadline))
                {
                    txtDueDate.Text = Convert.ToDateTime(_leadScheduleViewModel._DefaultScheduleModel.DateDeadline).ToString(Utils.DateFormat);
                }

                if (Item != null)
                {
                    txtTitleToolbar.Text = Resources.GetString(Resource.String.lbl_schedule_activity_title);
                    txtActivity.Text = Item.ActivityName;
                    // Invisible rather than Gone keeps the label's space, so the row does not
                    // shift when the activity text is empty.
                    txtActivityLabel.Visibility = !string.IsNullOrEmpty(txtActivity.Text) ? ViewStates.Visible : ViewStates.Invisible;
                    _activityName = Item.ActivityName;

                    edtSummary.Text = Item.Summary;
                    // Convert.ToDateTime parses with the current culture; a null string gives
                    // DateTime.MinValue rather than an exception.
                    txtDueDate.Text = Convert.ToDateTime(Item.DateDeadline).ToString(Utils.DateFormat);
                    txtAssign.Text = Item.AssignUserName;
                    _assignName = Item.AssignUserName;
                    _assignId = Item.AssignUserId;
                    _activityId = Item.ActivityId;
                    Utils.HtmlTextWithLink(this, edtDescription, Item.Description);
                    _assignTo = Item.AssignUserId;
                    _activityID = Item.ActivityId;
                }
                else
                {
                    if (IsLeadDetails)
                    {
                        // In lead-details mode the chosen activity arrives as a serialized
                        // BottomSheet, and its ActivityId and Name are copied into
                        // _userSearchModel so AddActivity can handle it like a pick from the
                        // dialog.
                        var actData = Intent.GetStringExtra("SelectedSchedule").Deserialize<BottomSheet>();
                        txtActivity.Text = actData.Name;
                        txtActivityLabel.Visibility = !string.IsNullOrEmpty(txtActivity.Text) ? ViewStates.Visible : ViewStates.Invisible;
                        _activityName = actData.Name;
                        _activityId = actData.ActivityId;
                        // This value lasts only until AddActivity below runs, which sets
                        // _activityID to actData.ActivityId, so both activity ids end up equal.
                        _activityID = actData.Id;

                        _userSearchModel = new UserSearchModel();
                        _userSearchModel.Id = actData.ActivityId;
                        _userSearchModel.Name = actData.Name;
                    }

                    // Due date defaults to today unless the backend gave one, and assignee to the
                    // signed-in user. _assignId and _assignTo come from different Settings members.
                    var dateTimeNow = DateTime.Now;
                    if (string.IsNullOrEmpty(_leadScheduleViewModel._DefaultScheduleModel.DateDeadline))
                        txtDueDate.Text = dateTimeNow.ToString(Utils.DateFormat);
                    txtAssign.Text = Settings.User.Name;

                    _assignName = Settings.User.Name;
                    _assignId = Settings.UserId;
                    _assignTo = Settings.User.UId;

                    // _userSearchModel is set only in lead-details mode. AddActivity is not
                    // awaited; it runs up to its backend call and finishes later. It parses
                    // txtDueDate, which must already be filled, so the due date has to be set
                    // before this call.
                    if (_userSearchModel != null)
                    {
                        AddActivity(_userSearchModel);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // Paired with the removals in OnPause, so each pause and resume cycle leaves one
                // subscription per control and a tap runs its handler once.
                rltActivityLayout.Click += RltActivityLayout_Click;
                rltAssignLayout.Click += RltAssignLayout_Click;
                btnSchedule.Click += BtnSchedule_Click;
                rltdueDateLayout.Click += RltdueDateLayout_Click;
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
                rltActivityLayout.Click -= RltActivityLayout_Click;
                rltAssignLayout.Click -= RltAssignLayout_Click;
                btnSchedule.Click -= BtnSchedule_Click;
                rltdueDateLayout.Click -= RltdueDateLayout_Click;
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
                // The picker reports months from 0, so month 11 becomes December (12) before
                // formatting with Utils.DateFormat, the format the rest of the screen parses back.
                txtDueDate.Text = new DateTime(year, month + 1, dayOfMonth).ToString(Utils.DateFormat);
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
                // Finish and the exit animation follow the base handling, so the same closing runs
                // for the hardware Back key, the toolbar Home item and a successful submit.
                base.OnBackPressed();
                Finish();
                Utils.ExitAnim(this);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_1toolbar, menu);
            try
            {
                // Only the toolbar action item is restyled; its title is scaled to 110 percent
                // across its whole length, since start holds the string length and is used as the
                // span end.
                for (int i = 0; i < menu.Size(); i++)
                {
                    IMenuItem mn;
                    mn = menu.GetItem(i);
                    if (mn.ItemId == Resource.Id.menu_item_toolbar_action)
                    {
                        var s = new SpannableString(this.Resources.GetString(Resource.String.lbl_schedule_act_menu));
                        int start = s.Length();
                        s.SetSpan(new RelativeSizeSpan(1.1f), 0, start, SpanTypes.ExclusiveExclusive);
                        mn.SetTitle(s);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                    case Resource.Id.menu_item_toolbar_action:
                        // The toolbar action runs the same submit path as the button; the handler
                        // reads neither sender nor e, so nulls are passed.
                        BtnSchedule_Click(null, null);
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

        private async void BtnSchedule_Click(object sender, EventArgs e)
        {
            try
            {
                // Loads the stored model-id entries; ResModelId is looked up among them by model
                // name.
                var resId = DataManager<ResIdModel>.Instance.GetAll();

                // Model name by origin: sale.order for quotations, account.invoice for invoices,
                // crm.lead otherwise. If no entry has that name, FirstOrDefault yields null,
                // reading Id throws and the catch logs it without sending. The due date is parsed
                // from its DateFormat text and reformatted to YearFormat. For a Meeting, UserId is
                // the signed-in user instead of the picked assignee.
                var createScheduleReq = new CreateScheduleRequest()
                {
                    ResModelId = _isFromQuotation ? resId.FirstOrDefault(x => x.Model.Equals("sale.order")).Id : _isFromInvoice ? resId.FirstOrDefault(x => x.Model.Equals("account.invoice")).Id : resId.FirstOrDefault(x => x.Model.Equals("crm.lead")).Id,
                    ActivityTypeId = _activityId,
                    Summary = edtSummary.Text,
                    DateDeadline = Convert.ToDateTime(txtDueDate.Text).ToString(Utils.YearFormat),
                    RefId = _leadId,
                    UserId = _activityName.Equals("Meeting") ? Settings.UserId : _assignId,
                    Description = edtDescription.Text
                };
                bool isEdit = false;
                if (_activityName.Equals("Meeting"))
                {
                    createScheduleReq.DateDeadline = Convert.ToDateTime(txtDueDate.Text).ToString(Utils.YearFormat);
                }
                // The meeting flag is taken from the visible activity text, while the UserId rule
                // above uses _activityName. Both are set from the same name in AddActivity and in
                // OnCreate, so they normally agree. isEdit fills the isMarkDone argument and stays
                // false; the view model itself updates an existing entry (its Item, from RefId).
                var isSuccess = await _leadScheduleViewModel.CreateScheduleAPIAsync(_leadId, createScheduleReq, isEdit, txtActivity.Text == "Meeting");
                // Only a successful call closes the screen through OnBackPressed; on failure the
                // form stays open with its input.
                if (isSuccess)
                {
                    OnBackPressed();
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltdueDateLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // The picker is rebuilt from the displayed text each time so it opens on the date
                // currently shown. DateTime.Parse uses the current culture and must accept
                // Utils.DateFormat output; otherwise the exception is logged and no picker
                // appears.
                var strDate = txtDueDate.Text;
                var date = DateTime.Parse(strDate);
                _datePickerDialog = new DatePickerDialog(this, Resource.Style.DateDialogTheme, this, date.Year, date.Month - 1, date.Day);
                _datePickerDialog.Show();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltActivityLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // Any earlier fragment tagged dialog is removed in the same transaction, so only
                // one picker is shown, and AddToBackStack lets Back dismiss it.
                var ft = SupportFragmentManager.BeginTransaction();
                var prev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);
                }
                ft.AddToBackStack(null);
                var dialogFragment = ActivityDialogFragment.NewInstace(_isFromQuotation,_isFromInvoice,_activityID);
                dialogFragment.Show(ft, "dialog");
                // The subscription is made on each new fragment instance, so a pick from one
                // opening calls AddActivity once.
                dialogFragment.AddActivityData += AddActivity;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private async void AddActivity(UserSearchModel obj)
        {
            try
            {
                // Both activity ids take the picked id here, whatever they held before.
                _activityID = obj.Id;
                txtActivity.Text = obj.Name;
                txtActivityLabel.Visibility = ViewStates.Visible;
                _activityName = obj.Name;
                _activityId = obj.Id;
                // Asks the backend for a due date from the signed-in user, the activity id, the
                // current due date in YearFormat and the summary. If the returned deadline is
                // empty, the displayed date is kept; otherwise it replaces it in DateFormat.
                var strDate = Convert.ToDateTime(txtDueDate.Text).ToString(Utils.YearFormat);
                await _leadScheduleViewModel.LoadDueDateApiAsync(Settings.UserId, obj.Id, strDate, edtSummary.Text);
                txtDueDate.Text = !string.IsNullOrEmpty(_leadScheduleViewModel._DueDateScheduleModel.DateDeadline) ? Convert.ToDateTime(_leadScheduleViewModel._DueDateScheduleModel.DateDeadline).ToString(Utils.DateFormat) : txtDueDate.Text.ToString();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltAssignLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens ProductTaxActivity in assign mode with the current _assignTo; ClearTop
                // clears any activities above an existing instance of it in the task.
                var intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isAssignTo", true);
                intent.PutExtra("assignTo", _assignTo);
                // The picked user comes back in OnActivityResult under salesPersonRequestCode.
                StartActivityForResult(intent, salesPersonRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // Cancelled or other result codes are ignored. A null data Intent gives a null
                // record; AddAssign then throws on obj.Id before changing anything, and the
                // exception is logged.
                if (requestCode == salesPersonRequestCode)
                {
                    if (resultCode == Result.Ok)
                    {
                        var record = data != null ? data.GetStringExtra("Model").Deserialize<UserSearchModel>() : null;
                        AddAssign(record);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private void AddAssign(UserSearchModel obj)
        {
            try
            {
                // A pick from the list sets both assignee ids to the same Id: _assignTo for
                // reopening the picker and _assignId for the request.
                _assignTo = obj.Id;
                txtAssign.Text = obj.Name;
                _assignName = obj.Name;
                _assignId = obj.Id;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
    }
}
