/*
 * Shows a form for creating a project and submits it through CreateProjectViewModel. OnCreate
 * finds and styles the views and builds the date dialog and view model. OnResume attaches the
 * click handlers and OnPause detaches them. The start date is set by the date dialog through
 * OnDateSet. The project leader comes from a separate picker screen whose result reaches
 * OnActivityResult and is stored by AddProjectLeader. The create button builds a request from
 * these values and closes the screen through OnBackPressed when the view model reports success.
 */
using System;
using Android.App;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.ViewModels;
using Android.Content;
using GarteVel.Models.Response;
using GarteVel.Models.Request;
using GarteVel.Models;

namespace GarteVel.Droid.Activity
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CreateProjectActivity : BaseActivity, DatePickerDialog.IOnDateSetListener
    {
        private TextView txtStartDate, txtProjectLeader;

        private EditText edtProjectName, edtDescription;

        private Button btnCreateProject;
        private RelativeLayout rltProjectLeaderLayout, rltStartDateLayout;

        private DatePickerDialog _datePickerDialog;

        private string projectLeaderName;
        /// <summary>
        /// Both leader id fields are set together in AddProjectLeader and stay 0 until a leader is
        /// picked. projectLeaderId goes into the request, and _projectLeaderId is passed to the
        /// picker screen.
        /// </summary>
        private int projectLeaderId;
        /// <summary>
        /// Passed to StartActivityForResult and checked in OnActivityResult, so only the leader
        /// picker's result is handled as a leader selection.
        /// </summary>
        private int projectLeaderRequestCode = 1006;
        private int _projectLeaderId;

        public CreateProjectViewModel _createProjectViewModel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // If any step throws, the exception is logged and the remaining setup steps are
            // skipped, leaving the later fields null.
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.create_project_layout);

                var toolBar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var title = FindViewById<TextView>(Resource.Id.txtHeaderText);
                SetUpActionBar(toolBar, title, Resources.GetString(Resource.String.DashProject));
                title.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                var txtProjectName = FindViewById<TextView>(Resource.Id.txt_project_name);
                var txtDescription = FindViewById<TextView>(Resource.Id.txt_details);
                txtStartDate = FindViewById<TextView>(Resource.Id.txt_start_date);
                var txtProjectLeaderLabel = FindViewById<TextView>(Resource.Id.txt_project_leader);
                txtProjectLeader = FindViewById<TextView>(Resource.Id.txt_project_leader_detail);
                var txtAttachementLabel = FindViewById<TextView>(Resource.Id.txt_attachment);

                edtProjectName = FindViewById<EditText>(Resource.Id.edt_projectname);

                edtDescription = FindViewById<EditText>(Resource.Id.edt_desc);

                rltProjectLeaderLayout = FindViewById<RelativeLayout>(Resource.Id.rlt_project_leader);
                rltStartDateLayout = FindViewById<RelativeLayout>(Resource.Id.rlt_start_date);

                btnCreateProject = FindViewById<Button>(Resource.Id.btn_create_project);
                // SrcAtop tints the button's state drawable with the top bar colour while keeping
                // the drawable's own shape and transparency.
                var background1 = btnCreateProject.Background as StateListDrawable;
                background1.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                btnCreateProject.Background = background1;
                btnCreateProject.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                txtProjectName.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtDescription.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtProjectLeaderLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtAttachementLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);


                txtStartDate.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtProjectLeader.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtProjectName.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtDescription.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
               
                DateTime dt = DateTime.Now;
                // The dialog opens on today's date. DatePickerDialog counts months from zero, so
                // April (Month 4) is passed as 3.
                _datePickerDialog = new DatePickerDialog(this, Resource.Style.DateDialog, this, dt.Year, (dt.Month) - 1, dt.Day);
               
                _createProjectViewModel = new CreateProjectViewModel();

                projectLeaderName =string.Empty;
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
                
                // Handlers are attached here and removed in OnPause, so each resume adds exactly
                // one handler. Without the removal, a click after two resumes would fire the
                // handler twice.
                rltStartDateLayout.Click += RltStartDateLayout_Click;
                rltProjectLeaderLayout.Click += RltProjectLeaderLayout_Click;
                btnCreateProject.Click += BtnCreateProject_Click;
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
                
                // Detaching in the same order as OnResume keeps the subscriptions balanced across
                // repeated pause and resume cycles.
                rltStartDateLayout.Click -= RltStartDateLayout_Click;
                rltProjectLeaderLayout.Click -= RltProjectLeaderLayout_Click;
                btnCreateProject.Click -= BtnCreateProject_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnBackPressed()
        {
            try
            {
                // The base call closes the activity, and Utils.ExitAnim then plays the closing
                // transition. Other exit paths call this method so they get the same animation.
                base.OnBackPressed();
                this.Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            try
            {
                // The picker reports a zero-based month, so March arrives as 2 and becomes 3 here.
                // The shown text is later parsed back when the request is built.
                var date = new DateTime(year, month + 1, dayOfMonth);
                txtStartDate.Text = (date.ToString(Utils.DateFormat));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnumAttribute] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);

                // The result is used only when the request code matches the leader picker and the
                // screen returned Ok. Cancelled or unrelated results are ignored.
                if (requestCode == projectLeaderRequestCode && resultCode == Result.Ok)
                {
                    // The picked user comes back as a serialized string in the "Model" extra. When
                    // no intent data is returned, null is passed on.
                    var obj = data != null ? data.GetStringExtra("Model").Deserialize<UserSearchModel>() : null;
                    AddProjectLeader(obj);
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void BtnCreateProject_Click(object sender, EventArgs e)
        {
            // The start date text, shown in Utils.DateFormat, is parsed with Convert.ToDateTime
            // under the current culture and rewritten in Utils.YearFormat. If parsing throws, the
            // exception is logged and no request is sent.
            try
            {
                // Nothing is validated before the request is sent. If no date was picked, Date
                // is null and left out; if no leader was picked, UserId stays 0.
                var request = new CreateProjectRequest()
                {
                    Date = string.IsNullOrEmpty(txtStartDate.Text) ? null : Convert.ToDateTime(txtStartDate.Text).ToString(Utils.YearFormat),
                    Description = edtDescription.Text,
                    Name = edtProjectName.Text,
                    UserId = projectLeaderId
                };
                // The view model reports whether creation succeeded. On false the form stays open
                // with its current values.
                if (
                   await _createProjectViewModel.CreateProjectAsync(request))
                {
                    // Success closes the screen through the same path as the back button, which
                    // includes the exit animation.
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltProjectLeaderLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the shared picker screen in leader mode and passes the current leader id
                // (0 until one is chosen). The choice returns through OnActivityResult under
                // projectLeaderRequestCode.
                var intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isProjectLeader", true);
                intent.PutExtra("projectleaderId", _projectLeaderId);
                // The request code ties the returned result to this picker.
                StartActivityForResult(intent, projectLeaderRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltStartDateLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // The same dialog instance from OnCreate is reused on every tap.
                _datePickerDialog.Show();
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
                var itemId = item.ItemId;
                // The toolbar's home/up button takes the same path as the hardware back button.
                if (itemId == Android.Resource.Id.Home)
                {
                    OnBackPressed();
                    return true;
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }

        private void AddProjectLeader(UserSearchModel obj)
        {
            try
            {
                // A null obj throws on this first access. The catch logs it, and the previously
                // stored leader and label stay unchanged.
                _projectLeaderId = obj.Id;
                txtProjectLeader.Text = obj.Name;
                projectLeaderName = obj.Name;
                projectLeaderId = obj.Id;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

    }
}
