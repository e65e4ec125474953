/*
 * Screen that creates a new employee or, when opened with a nonzero employeeId extra whose record
 * the view model returns, edits or deletes an existing one. OnCreate binds the views and fills
 * them from the view model's Item, and OnResume and OnPause attach and detach every click handler.
 * Department, job position and working hours are chosen in dialog fragments that call back through
 * events. Manager, coach and tags are chosen in other activities whose results arrive in
 * OnActivityResult. Each picker callback updates two id fields, the label and a name string, and
 * the Done menu item then builds a CreateEmployeeRequest from those ids, the tag list and the edit
 * texts.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using static MaterialChipView.Chip;

namespace GarteVel.Droid
{
    /// <summary>
    /// Locked to portrait, so rotating the device does not recreate the activity and rerun
    /// OnCreate.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateEmployeeActivity : BaseActivity
    {
        #region Variables
        TextView txtName, txtDepartment, txtJobPosition, txtManager, txtCoach, txtWorkingHours;
        EditText edtName, edtPhone, edtEmail, edtDescription, edtAddress;

        Button btnCreateEmployee;

        RelativeLayout layoutTag;

        RelativeLayout rltDepartmentLayout, rltJobPositionLayout, rltManagerLayout, rltCoachLayout, rltWorkingHoursLayout;

        Com.Google.Android.Flexbox.FlexboxLayout tagFlexLayout;

        View flexEmptyView;

        /// <summary>
        /// Tags currently chosen for the employee. Their ids become CategoryTagIds in the request,
        /// and the whole list is sent as JSON to the tag picker.
        /// </summary>
        List<EmployeeTagModel> lstEmployeeTags;

        /// <summary>
        /// Request code that OnActivityResult matches for the tag picker's result.
        /// </summary>
        private const int TagListCode = 2;

        /// <summary>
        /// Ids copied into the CreateEmployeeRequest on Done. They are zero in create mode until
        /// the user picks something.
        /// </summary>
        int _departmentId, _jobId, _managerId, _coachId, _workingHoursId;
        /// <summary>
        /// Ids handed to the pickers as the current selection. Each Add handler writes the same id
        /// here and into its lowercase partner on the line above, so the two sets are equal after
        /// any pick.
        /// </summary>
        int _ManagerId, _CoachId, _DepartmentId, _JobPositionId, _WorkingHoursId;

        /// <summary>
        /// Names of the current picks, kept alongside the labels' text. They are empty strings in
        /// create mode.
        /// </summary>
        string department, jobPosition, manager, coach, workingHours;

        /// <summary>
        /// Request codes for the manager and coach searches. They differ from TagListCode so
        /// OnActivityResult can tell the three results apart.
        /// </summary>
        private int managerRequestCode = 1004, coachRequestCode = 1005;

        /// <summary>
        /// Holds the loaded employee and makes the create, update and delete calls. RefId is the
        /// employee id taken from the intent.
        /// </summary>
        public CreateEmployeeViewModel _createEmployeeViewModel;

        /// <summary>
        /// Null in create mode. CreateEmployee passes whether it is non-null to
        /// CreateOrUpdateEmployeeAsync.
        /// </summary>
        EmployeeModel Item { get { return _createEmployeeViewModel.Item; } }

        /// <summary>
        /// Shared by the three dialog pickers. Each click begins a fresh transaction and stores it
        /// here.
        /// </summary>
        Android.Support.V4.App.FragmentTransaction fragmentTransaction;
        Android.Support.V4.App.Fragment fragmentPrev;
        #endregion

        #region Methods
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Everything, including base.OnCreate, runs inside one try. An exception from a
            // missing view stops setup at that point, and the views after it stay unbound.
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_create_employee);

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var txtToolbarTitle = FindViewById<TextView>(Resource.Id.tv_ToolbarTitle);
                SetUpActionBar(toolbar, txtToolbarTitle, Resources.GetString(Resource.String.new_employee));
                txtToolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                var llParentToolbar = FindViewById<RelativeLayout>(Resource.Id.llParentToolbar);
                SetToolRelative(llParentToolbar);

                txtName = FindViewById<TextView>(Resource.Id.txtName);
                var txtTag = FindViewById<TextView>(Resource.Id.txtTag);
                var txtDepartmentLabel = FindViewById<TextView>(Resource.Id.txtDepartmentLabel);
                txtDepartment = FindViewById<TextView>(Resource.Id.txtDepartment);
                var txtJobPositionLabel = FindViewById<TextView>(Resource.Id.txtJobPositionLabel);
                txtJobPosition = FindViewById<TextView>(Resource.Id.txtJobPosition);
                var txtManagerLabel = FindViewById<TextView>(Resource.Id.txtManagerLabel);
                txtManager = FindViewById<TextView>(Resource.Id.txtManager);
                var txtCoachLabel = FindViewById<TextView>(Resource.Id.txtCoachLabel);
                txtCoach = FindViewById<TextView>(Resource.Id.txtCoach);
                var txtWorkingHoursLabel = FindViewById<TextView>(Resource.Id.txtWorkingHoursLabel);
                txtWorkingHours = FindViewById<TextView>(Resource.Id.txtWorkingHours);
                var txtWorkPhoneLabel = FindViewById<TextView>(Resource.Id.txtWorkPhoneLabel);
                var txtWorkEmailLabel = FindViewById<TextView>(Resource.Id.txtWorkEmailLabel);

                layoutTag = FindViewById<RelativeLayout>(Resource.Id.layoutTag);
                tagFlexLayout = FindViewById<Com.Google.Android.Flexbox.FlexboxLayout>(Resource.Id.flexLayout);
                flexEmptyView = FindViewById<View>(Resource.Id.emptyTagView);

                rltDepartmentLayout = FindViewById<RelativeLayout>(Resource.Id.rlt_DepartmentLayout);
                rltJobPositionLayout = FindViewById<RelativeLayout>(Resource.Id.rlt_JobPositionLayout);
                rltManagerLayout = FindViewById<RelativeLayout>(Resource.Id.rlt_ManagerLayout);
                rltCoachLayout = FindViewById<RelativeLayout>(Resource.Id.rlt_CoachLayout);
                rltWorkingHoursLayout = FindViewById<RelativeLayout>(Resource.Id.rlt_WorkingHoursLayout);

                var img_DepartmentRight = FindViewById<ImageView>(Resource.Id.img_DepartmentRight);
                // Only the department row's arrow is tinted with the top bar color.
                img_DepartmentRight.SetColorFilter(Utils.TopNavBackgroundColor);


                edtName = FindViewById<EditText>(Resource.Id.edtName);
                edtPhone = FindViewById<EditText>(Resource.Id.edtPhone);
                edtEmail = FindViewById<EditText>(Resource.Id.edtEmail);
                edtDescription = FindViewById<EditText>(Resource.Id.edtDescription);
                var txtAddress = FindViewById<TextView>(Resource.Id.txtAddress);
                edtAddress = FindViewById<EditText>(Resource.Id.edtAddress);

                btnCreateEmployee = FindViewById<Button>(Resource.Id.btnCreateEmployee);
                var createEmployeebuttondrawable = btnCreateEmployee.Background as StateListDrawable;
                btnCreateEmployee.Background = createEmployeebuttondrawable;

                // Hidden by default. The button serves only as a delete button and is shown in
                // edit mode when the user may unlink employees.
                btnCreateEmployee.Visibility = ViewStates.Gone;

                btnCreateEmployee.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                edtAddress.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                txtName.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtTag.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtDepartmentLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtJobPositionLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtManagerLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtCoachLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtWorkingHoursLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtWorkPhoneLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtWorkEmailLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                txtDepartment.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtJobPosition.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtManager.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtCoach.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtWorkingHours.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtAddress.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                edtName.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtPhone.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtEmail.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtDescription.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                tagFlexLayout.FlexWrap = Com.Google.Android.Flexbox.FlexWrap.Wrap; //To enable wrapping across lines if these FlexboxLayout object are contained in another layout that has scrolling
                tagFlexLayout.AlignItems = Com.Google.Android.Flexbox.AlignItems.FlexStart;
                tagFlexLayout.AlignContent = Com.Google.Android.Flexbox.AlignContent.SpaceAround;
                // Dividers are drawn only between chips, not before the first or after the last.
                tagFlexLayout.SetShowDivider((int)Android.Widget.ShowDividers.Middle);

                // Every field starts empty, so create mode sends an empty tag list and zero ids
                // unless the user picks something.
                lstEmployeeTags = new List<EmployeeTagModel>();
                department = string.Empty;
                jobPosition = string.Empty;
                manager = string.Empty;
                coach = string.Empty;
                workingHours = string.Empty;

                // A missing extra yields 0, which selects create mode.
                int employeeId = Intent.GetIntExtra("employeeId", 0);
                _createEmployeeViewModel = new CreateEmployeeViewModel() { RefId = employeeId };

                // Edit mode needs both a nonzero id and a non-null Item. Otherwise the screen
                // stays a blank create form with the default title.
                if (employeeId != 0 && Item != null)
                {
                    txtToolbarTitle.Text = Resources.GetString(Resource.String.edit_employee_title);

                    // Delete is offered only with the unlink permission. Without it the button
                    // stays gone and the record can only be edited.
                    if (ModulePermission.Employee.CanUnlink)
                    {
                        btnCreateEmployee.Text = Resources.GetString(Resource.String.delete);
                        btnCreateEmployee.Visibility = ViewStates.Visible;
                    }

                    // Inner try, so a failure while copying one field is logged. The fields after
                    // the failing one keep their empty defaults.
                    try
                    {
                        edtName.Text = Item.Name;
                        // Keeps the empty list when the record has no tags, so the later Select
                        // and Any calls never see null.
                        lstEmployeeTags = Item.Tags ?? lstEmployeeTags;
                        // SetTagView copies Item.Tags again into a new list, so lstEmployeeTags
                        // ends up as a separate list rather than the model's own.
                        SetTagView(); //Bind Tags

                        department = Item.DepartmentName;
                        txtDepartment.Text = Item.DepartmentName;
                        // Each saved value fills three places: the stored name, the visible label
                        // and the request id.
                        _departmentId = Convert.ToInt32(Item.DepartmentId);

                        jobPosition = Item.JobPosition;
                        txtJobPosition.Text = Item.JobPosition;
                        _jobId = Convert.ToInt32(Item.JobId);

                        manager = Item.ManagerName;
                        txtManager.Text = Item.ManagerName;
                        _managerId = Convert.ToInt32(Item.ParentId);

                        coach = Item.CoachName;
                        txtCoach.Text = Item.CoachName;
                        _coachId = Convert.ToInt32(Item.CoachId);

                        workingHours = Item.WorkingHours;
                        txtWorkingHours.Text = Item.WorkingHours;
                        _workingHoursId = Convert.ToInt32(Item.ResourceCalendarId);

                        edtPhone.Text = Item.WorkPhone;
                        edtEmail.Text = Item.WorkEmail;
                        edtAddress.Text = Item.Address;
                        edtDescription.Text = Item.Description;


                        // The same ids are written again into the picker fields, so the dialogs
                        // and searches open with the saved values selected.
                        _ManagerId = Item.ParentId;
                        _CoachId = Item.CoachId;
                        _DepartmentId = Item.DepartmentId;
                        _JobPositionId = Item.JobId;
                        _WorkingHoursId = Item.ResourceCalendarId;
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnResume()
        {
            try
            {
                base.OnResume();

                // Handlers are attached here and removed in OnPause. After any number of pause and
                // resume cycles, each view has exactly one subscription.
                btnCreateEmployee.Click += BtnCreateEmployee_Click;

                layoutTag.Click += LayoutTag_Click;

                rltDepartmentLayout.Click += RltDepartmentLayout_Click;
                rltJobPositionLayout.Click += RltJobPositionLayout_Click;
                rltManagerLayout.Click += RltManagerLayout_Click;
                rltCoachLayout.Click += RltCoachLayout_Click;
                rltWorkingHoursLayout.Click += RltWorkingHoursLayout_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                // Detaching mirrors the attach list in OnResume. A handler added there but not
                // removed here would fire twice after the next resume.
                btnCreateEmployee.Click -= BtnCreateEmployee_Click;

                layoutTag.Click -= LayoutTag_Click;

                rltDepartmentLayout.Click -= RltDepartmentLayout_Click;
                rltJobPositionLayout.Click -= RltJobPositionLayout_Click;
                rltManagerLayout.Click -= RltManagerLayout_Click;
                rltCoachLayout.Click -= RltCoachLayout_Click;
                rltWorkingHoursLayout.Click -= RltWorkingHoursLayout_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        /// <summary>
        /// Deletes the loaded employee. The button is visible only in edit mode, so Item is set
        /// whenever this runs. Nothing happens offline. On success it returns Ok with an empty
        /// intent to the starting activity and closes with the exit animation; on false the screen
        /// stays open.
        /// </summary>
        async void BtnCreateEmployee_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;

                bool resultDelete = await _createEmployeeViewModel.DeleteEmployeeAsync();
                if (resultDelete)
                {
                    Intent intent = new Intent();
                    SetResult(Android.App.Result.Ok, intent);
                    Finish();
                    Utils.ExitAnim(this);
                }
            }
            catch(Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Builds the request from the current picks and inputs. It sends the request as an update
        /// when Item exists and as a create otherwise. Ids that were never picked stay 0.
        /// </summary>
        async void CreateEmployee()
        {
            try
            {
                // Tags become a list of their ids. For example, tags with ids 3 and 7 give
                // CategoryTagIds [3, 7].
                CreateEmployeeRequest request = new CreateEmployeeRequest()
                {
                    Name = edtName.Text,
                    CategoryTagIds = lstEmployeeTags.Select(x => x.Id).ToList(),
                    DepartmentId = _departmentId,
                    ParentId = _managerId,
                    CoachId = _coachId,
                    ResourceCalendarId = _workingHoursId,
                    WorkPhone = edtPhone.Text,
                    JobId = _jobId,
                    WorkEmail = edtEmail.Text,
                    WorkLocation = edtAddress.Text,
                    Description = edtDescription.Text
                };
                // On success the screen closes through OnBackPressed. On false it stays open with
                // the user's input intact.
                bool result = await _createEmployeeViewModel.CreateOrUpdateEmployeeAsync(request, Item != null);
                if (result)
                {
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                // The loading indicator is dismissed here so an exception does not leave it
                // covering the form.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// The Home button and a successful save both close through here, so they get the same exit
        /// animation.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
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
                    // CreateEmployee is not awaited. The screen closes only later, once the
                    // asynchronous save reports success.
                    case Resource.Id.action_done:
                        CreateEmployee();
                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            try
            {
                MenuInflater.Inflate(Resource.Menu.menu_done, menu);

                // Finds Done by its id rather than its position, so other menu items do not affect
                // the styling.
                for (int i = 0; i < menu.Size(); i++)
                {
                    IMenuItem item = menu.GetItem(i);
                    if (item.ItemId == Resource.Id.action_done)
                    {
                        SpannableString spanString = new SpannableString(Resources.GetString(Resource.String.done));
                        int end = spanString.Length();
                        // Enlarges the whole title to 1.1 times the normal text size. For example,
                        // 16sp text shows at 17.6sp.
                        spanString.SetSpan(new RelativeSizeSpan(1.1f), 0, end, SpanTypes.ExclusiveExclusive);
                        item.SetTitle(spanString);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return base.OnCreateOptionsMenu(menu);
        }
        #endregion

        #region Tag Methods
        /// <summary>
        /// Opens the tag picker with the current tags serialized as JSON under selectedTags. The
        /// chosen list comes back under tagList with TagListCode and is drawn by OnActivityResult.
        /// </summary>
        void LayoutTag_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(Droid.Activity.Employee.EmployeeTagActivity));
                // ClearTop closes any activities above an existing picker instance in the task
                // instead of stacking another picker.
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("selectedTags", Newtonsoft.Json.JsonConvert.SerializeObject(lstEmployeeTags));
                StartActivityForResult(intent, TagListCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Draws the saved record's tags as chips in the flex layout, replacing any chips already
        /// there. It reads Item directly, so it is called only in edit mode. When the tags are null
        /// it just shows the empty placeholder.
        /// </summary>
        void SetTagView()
        {
            try
            {
                if(Item.Tags != null)
                {
                    lstEmployeeTags = new List<EmployeeTagModel>();
                    lstEmployeeTags.AddRange(Item.Tags);

                    // Cleared first so that calling this again does not duplicate chips.
                    tagFlexLayout.RemoveAllViews();

                    // An empty list shows the placeholder view instead of an empty flex area.
                    flexEmptyView.Visibility = lstEmployeeTags.Any() ? ViewStates.Gone : ViewStates.Visible;

                    // An exception from ParseColor or any other chip step ends the loop in the
                    // catch. The chips added so far stay in place.
                    foreach (var tagItem in lstEmployeeTags)
                    {
                        // Each chip is wrapped in a RelativeLayout with 5dp padding on every side,
                        // which spaces the chips apart in the flex layout.
                        RelativeLayout rltView = new RelativeLayout(this);
                        RelativeLayout.LayoutParams relativeLayoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                        rltView.LayoutParameters = relativeLayoutParams;
                        rltView.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                        MaterialChipView.Chip chip = new MaterialChipView.Chip(this);
                        RelativeLayout.LayoutParams relativeChipLayoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                        chip.LayoutParameters = relativeChipLayoutParams;
                        chip.ChipText = tagItem.Name;
                        chip.TextColor = (int)Color.White;
                        // White text would vanish on a white chip. A tag whose color parses to
                        // white therefore gets the top bar color as its background; other colors
                        // are used as they are.
                        chip.BackgroundColor = (int)(Color.ParseColor(tagItem.Color) == Color.White ? Utils.TopNavBackgroundColor : Color.ParseColor(tagItem.Color));
                        chip.StrokeSize = 1;
                        // The stroke always keeps the tag's own color, so a white tag gets a white
                        // outline around the substituted fill.
                        chip.StrokeColor = (int)Color.ParseColor(tagItem.Color);
                        // The tag id is stored on the chip view itself.
                        chip.Tag = tagItem.Id;

                        rltView.AddView(chip);

                        tagFlexLayout.AddView(rltView);
                    }
                    txtName.Focusable = true;
                }
                else
                    flexEmptyView.Visibility = ViewStates.Visible;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Cancelled or failed results match none of the branches and change nothing.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);

                // The tag picker returns the full new selection. It replaces the old list, and the
                // chips are redrawn the same way SetTagView draws them.
                if (requestCode == TagListCode && resultCode == Android.App.Result.Ok)//assigning Tags
                {
                    // When this yields null, lstEmployeeTags and the existing chips are left
                    // unchanged, and the empty placeholder is made visible.
                    var tagList = data.GetStringExtra("tagList").Deserialize<List<EmployeeTagModel>>();
                    if (tagList != null)
                    {
                        lstEmployeeTags = new List<EmployeeTagModel>();
                        lstEmployeeTags.AddRange(tagList);

                        tagFlexLayout.RemoveAllViews();

                        flexEmptyView.Visibility = lstEmployeeTags.Any() ? ViewStates.Gone : ViewStates.Visible;

                        // Chips are built the same way as in SetTagView, including the
                        // white-to-top-bar-color substitution for the fill.
                        foreach (var tagItem in lstEmployeeTags)
                        {
                            RelativeLayout rltView = new RelativeLayout(this);
                            RelativeLayout.LayoutParams relativeLayoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                            rltView.LayoutParameters = relativeLayoutParams;
                            rltView.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                            MaterialChipView.Chip chip = new MaterialChipView.Chip(this);
                            RelativeLayout.LayoutParams relativeChipLayoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                            chip.LayoutParameters = relativeChipLayoutParams;
                            chip.ChipText = tagItem.Name;
                            chip.TextColor = (int)Color.White;
                            chip.BackgroundColor = (int)(Color.ParseColor(tagItem.Color) == Color.White ? Utils.TopNavBackgroundColor : Color.ParseColor(tagItem.Color));
                            chip.StrokeSize = 1;
                            chip.StrokeColor = (int)Color.ParseColor(tagItem.Color);
                            chip.Tag = tagItem.Id;

                            rltView.AddView(chip);

                            tagFlexLayout.AddView(rltView);
                        }
                    }
                    else
                        flexEmptyView.Visibility = ViewStates.Visible;
                }
                else if (requestCode == managerRequestCode && resultCode == Android.App.Result.Ok)
                {
                    //Data from UserSearch
                    var args = data != null ? data.GetStringExtra("Model").Deserialize<UserSearchModel>() : null;
                    // With no data, args is null. AddManager then throws on obj.Id before changing
                    // anything and logs the error in its own catch.
                    AddManager(args);
                }
                else if (requestCode == coachRequestCode && resultCode == Android.App.Result.Ok)
                {
                    //Data from UserSearch
                    var args = data != null ? data.GetStringExtra("Model").Deserialize<UserSearchModel>() : null;
                    // The same null handling as the manager branch applies here through AddCoach.
                    AddCoach(args);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region JobPosition
        /// <summary>
        /// Opens the job position dialog with the current pick preselected. Any fragment already
        /// tagged dialog is removed in the same transaction, so only one picker shows. Adding the
        /// transaction to the back stack lets Back dismiss the dialog. Offline taps are ignored.
        /// </summary>
        void RltJobPositionLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;

                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);
                JobPositionDialogFragment jobDialogFrag = JobPositionDialogFragment.NewInstace(_JobPositionId);
                jobDialogFrag.Show(fragmentTransaction, "dialog");
                // AddJobPosition runs when this dialog raises AddJobPositionData.
                jobDialogFrag.AddJobPositionData += AddJobPosition;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Records the pick in both id fields, the label and the name string. The new id is what
        /// the next dialog opens with and what the request sends as JobId.
        /// </summary>
        void AddJobPosition(UserSearchModel obj)
        {
            try
            {
                _JobPositionId = obj.Id;
                txtJobPosition.Text = obj.Name;
                jobPosition = obj.Name;
                _jobId = obj.Id;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Department
        /// <summary>
        /// Follows the same dialog flow as the job position picker, here for departments,
        /// preselecting the current department id.
        /// </summary>
        void RltDepartmentLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;

                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);
                DepartmentDialogFragment departmentDialogFrag = DepartmentDialogFragment.NewInstace(_DepartmentId);
                departmentDialogFrag.Show(fragmentTransaction, "dialog");
                departmentDialogFrag.AddDepartmentData += AddDepartment;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Works like AddJobPosition for departments. The id is sent as DepartmentId.
        /// </summary>
        void AddDepartment(UserSearchModel obj)
        {
            try
            {
                _DepartmentId = obj.Id;
                txtDepartment.Text = obj.Name;
                department = obj.Name;
                _departmentId = obj.Id;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Employee(Manager)
        /// <summary>
        /// Manager and coach are both chosen in ProductTaxActivity. The isManager flag and
        /// managerId tell it the role and the current selection, and managerRequestCode routes the
        /// result to AddManager. Offline taps are ignored.
        /// </summary>
        void RltManagerLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;

                Intent intent = new Intent(this, typeof(Droid.Activity.ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isManager", true);
                intent.PutExtra("managerId", _ManagerId);
                StartActivityForResult(intent, managerRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Stores the chosen user in both manager id fields, the label and the name. The id is sent
        /// as ParentId.
        /// </summary>
        void AddManager(UserSearchModel obj)
        {
            try
            {
                _ManagerId = obj.Id;
                txtManager.Text = obj.Name;
                manager = obj.Name;
                _managerId = obj.Id;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Employee(Coach)
        /// <summary>
        /// Opens the same search activity as the manager picker, flagged with isCoach and given the
        /// current coach id. coachRequestCode routes the result to AddCoach.
        /// </summary>
        void RltCoachLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;

                Intent intent = new Intent(this, typeof(Droid.Activity.ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isCoach", true);
                intent.PutExtra("coachId", _CoachId);
                StartActivityForResult(intent, coachRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Stores the chosen coach. A null obj throws on obj.Id and is logged, which leaves the old
        /// coach in place.
        /// </summary>
        void AddCoach(UserSearchModel obj)
        {
            try
            {
                _CoachId = obj.Id;
                txtCoach.Text = obj.Name;
                coach = obj.Name;
                _coachId = obj.Id;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Working Hours
        /// <summary>
        /// Follows the same dialog flow as the department and job position pickers, preselecting
        /// the current calendar id.
        /// </summary>
        void RltWorkingHoursLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;

                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);
                WorkingHoursDialogFragment workingHours = WorkingHoursDialogFragment.NewInstace(_WorkingHoursId);
                workingHours.Show(fragmentTransaction, "dialog");
                workingHours.AddWorkingHoursData += AddWorkingHours;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Stores the chosen working hours in both id fields, the label and the name. The id is
        /// sent as ResourceCalendarId.
        /// </summary>
        void AddWorkingHours(UserSearchModel obj)
        {
            try
            {
                _WorkingHoursId = obj.Id;
                txtWorkingHours.Text = obj.Name;
                workingHours = obj.Name;
                _workingHoursId = obj.Id;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

    }
}
