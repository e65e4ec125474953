/*
 * Runs the login screen: it restores remembered credentials and company, lets the user pick a
 * company from a dialog, toggle remember-me and password visibility, and submit a login through
 * LoginViewModel. OnCreate binds views and fonts once. OnResume attaches click handlers and theme
 * colours, and OnPause removes the handlers, so each handler is attached once per visible period.
 * Picking a company updates both the runtime Configuration and the persisted Settings. A
 * successful login saves or clears credentials according to remember-me and replaces this screen
 * with LandingActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Widget;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Fragments;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using System;

using Plugin.Connectivity;
using GarteVel.LocalizeStrings;
using Android.Graphics;
using Android.Views;

namespace GarteVel.Droid
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LoginActivity : BaseActivity
    {
        private Button btnSignIn;
        private TextInputEditText edtUserName, edtPassword;
        private ImageView imgShowPassword, imgRemember;
        private View viewTop;
        /// <summary>
        /// Counts taps on viewTop since the last resume; OnResume resets it to 0.
        /// </summary>
        private int settingcount = 0;
        /// <summary>
        /// Holds the id of the chosen company, which is passed to the company dialog. Restoring a
        /// remembered DB sets it to 1 or 2; otherwise it comes from the dialog's CompanyModel and
        /// stays 0 until then.
        /// </summary>
        private int _comapnyId;

        private TextView txtSignIn, txtSignUp, txtVersion, txtCompanyValue;
        private RelativeLayout rltRemember, rltCompany;
        private bool IsRemember;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.Login);

                txtSignIn = FindViewById<TextView>(Resource.Id.txtSignIn);
                var txtdesc = FindViewById<TextView>(Resource.Id.txtdesc);
                rltCompany = FindViewById<RelativeLayout>(Resource.Id.CompanyLyt);
                var imgCompany = FindViewById<ImageView>(Resource.Id.imgCompany);
                txtCompanyValue = FindViewById<TextView>(Resource.Id.txtCompanyValue);
                var txtUsername = FindViewById<TextView>(Resource.Id.txtUsername);
                edtUserName = FindViewById<TextInputEditText>(Resource.Id.edtUserName);
                var txtPassword = FindViewById<TextView>(Resource.Id.txtPassword);
                edtPassword = FindViewById<TextInputEditText>(Resource.Id.edtPassword);
                var lnrHaveAnAccount = FindViewById<LinearLayout>(Resource.Id.HaveAnAccountLyt);
                txtSignUp = FindViewById<TextView>(Resource.Id.txtSignUp);
                btnSignIn = FindViewById<Button>(Resource.Id.btnSignIn);

                imgShowPassword = FindViewById<ImageView>(Resource.Id.imgShowPassword);

                viewTop = FindViewById<View>(Resource.Id.viewTop);

                rltRemember = FindViewById<RelativeLayout>(Resource.Id.RememberLyt);
                imgRemember = FindViewById<ImageView>(Resource.Id.imgRemember);

                var txtRemember = FindViewById<TextView>(Resource.Id.txtRemember);
                txtVersion = FindViewById<TextView>(Resource.Id.txtVersion);

                txtSignIn.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                txtdesc.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtCompanyValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtUsername.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                edtUserName.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtPassword.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                edtPassword.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtSignUp.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                btnSignIn.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                txtVersion.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                imgRemember.SetColorFilter(Utils.TopNavBackgroundColor);

                // This runs before the remembered values are restored, so the restore below reads
                // Settings only after it.
                Utility.ClearAllData();
                if (Settings.RememberMe)
                {
                    edtUserName.Text = Settings.UserName;
                    edtPassword.Text = Settings.Password;
                    // Only the two recognised DB values map to a label and an id. Any other stored
                    // value leaves the company text as the layout has it and _comapnyId at 0.
                    if (Settings.DB == "abd")
                    {
                        txtCompanyValue.Text = LocalizationResources.ABD;
                        _comapnyId = 1;
                    }
                    else if (Settings.DB == "rjkt")
                    {
                        txtCompanyValue.Text = LocalizationResources.RJKT;
                        _comapnyId = 2;
                    }
                }

                // IsRemember mirrors Settings.RememberMe, and RltRemember_Click flips both
                // together.
                IsRemember = Settings.RememberMe;
                imgRemember.SetImageResource(IsRemember ? Resource.Drawable.checkbox_on : Resource.Drawable.checkbox_off);

                // Renders Click"able" portion of TextView
                var signup = new MyClickableSpan(false);
                // The span's click opens RegisterActivity. ClearTop reuses a RegisterActivity
                // already in the task instead of stacking another one.
                signup.Click += v =>
                {
                    var intent = new Intent(this, typeof(RegisterActivity));
                    intent.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(intent);
                    Utils.EnterAnim(this);
                };
                string signupText = Resources.GetString(Resource.String.sign_up);
                // The clickable range is where the sign_up string occurs inside the longer
                // resource text. If it is absent, IndexOf returns -1 and SetSpan throws into the
                // catch, which leaves txtSignUp unformatted.
                int startSignupIndex = Resources.GetString(Resource.String.txterror_the_password_and_confirmation_password_do_not_match).IndexOf(signupText);

                var sign_up = new SpannableString(Resources.GetString(Resource.String.txterror_the_password_and_confirmation_password_do_not_match));
                sign_up.SetSpan(signup, startSignupIndex, startSignupIndex + signupText.Length, SpanTypes.ExclusiveExclusive);
                sign_up.SetSpan(new ForegroundColorSpan(Utils.TopNavBackgroundColor), startSignupIndex, startSignupIndex + signupText.Length, SpanTypes.ExclusiveExclusive);
                txtSignUp.TextFormatted = sign_up;
                // LinkMovementMethod is what lets the ClickableSpan receive taps. The transparent
                // highlight stops the tapped range from flashing a colour.
                txtSignUp.MovementMethod = new LinkMovementMethod();
                txtSignUp.SetHighlightColor(Color.Transparent);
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
                // Handlers are attached here and detached in OnPause, so repeated resume and pause
                // cycles never stack duplicate handlers. settingcount also restarts here, so the
                // tap count covers only one visible period.
                btnSignIn.Click += BtnSignIn_Click;
                rltCompany.Click += RltCompany_Click;
                rltRemember.Click += RltRemember_Click;
                imgShowPassword.Click += ImgShowPassword_Click;
                viewTop.Click += ViewTop_Click;
                settingcount = 0;
                viewTop.SetBackgroundColor(Utils.TopNavBackgroundColor);
                txtSignIn.SetTextColor(Utils.TopNavBackgroundColor);
                txtCompanyValue.SetTextColor(Utils.TopNavBackgroundColor);
                edtUserName.SetTextColor(Utils.TopNavBackgroundColor);
                edtPassword.SetTextColor(Utils.TopNavBackgroundColor);

                btnSignIn.Background = Droid.Helper.DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 40);

                // A short-lived LoginViewModel runs OnAppear and is disposed straight after.
                using (LoginViewModel viewModel = new LoginViewModel())
                {
                    viewModel.OnAppear();
                }


                // The version name is read from the package once and cached in Settings; later
                // resumes reuse the cached value.
                if (string.IsNullOrEmpty(Settings.AppVersion))
                {
                    var pInfo = PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0);
                    Settings.AppVersion = pInfo.VersionName;
                }

                txtVersion.Text = string.Format("App Ver {0}", Settings.AppVersion);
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
                btnSignIn.Click -= BtnSignIn_Click;
                rltCompany.Click -= RltCompany_Click;
                rltRemember.Click -= RltRemember_Click;
                imgShowPassword.Click -= ImgShowPassword_Click;
                viewTop.Click -= ViewTop_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltCompany_Click(object sender, EventArgs e)
        {
            try
            {
                // Taps while offline are ignored without any feedback.
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                // Any existing "dialog" fragment is removed in the same transaction, so only one
                // company dialog shows. AddToBackStack lets Back dismiss the dialog and undo the
                // transaction.
                var ft = SupportFragmentManager.BeginTransaction();
                var prev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);
                }
                ft.AddToBackStack(null);
                var dialogFragment = CompanyLoginDialogFragment.NewInstace(_comapnyId);
                dialogFragment.Show(ft, "dialog");
                // The handler is attached to each new dialog instance after Show, and the dialog
                // reports the picked CompanyModel through it.
                dialogFragment.AddCompanyData += AddCompanyList;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        private CompanyModel SelectedCompany = new CompanyModel();
        /// <summary>
        /// Applies a picked company. The Id is kept for the next dialog and the title is shown.
        /// DBName and Url go into both the runtime Configuration defaults and the persisted
        /// Settings, so the choice outlasts a restart.
        /// </summary>
        private void AddCompanyList(CompanyModel obj)
        {
            try
            {
                _comapnyId = obj.Id;
                txtCompanyValue.Text = obj.Title;
                Configuration.DefaultDB = obj.DBName;
                Configuration.DefaultBaseUrl = obj.Url;
                Settings.DB = obj.DBName;
                Settings.APIBaseUrl = obj.Url;

                SelectedCompany = obj;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltRemember_Click(object sender, EventArgs e)
        {
            try
            {
                if (IsRemember)
                {
                    IsRemember = false;
                    Settings.RememberMe = false;
                    imgRemember.SetImageResource(Resource.Drawable.checkbox_off);
                }
                else
                {
                    IsRemember = true;
                    Settings.RememberMe = true;
                    imgRemember.SetImageResource(Resource.Drawable.checkbox_on);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgShowPassword_Click(object sender, EventArgs e)
        {
            try
            {
                // A null TransformationMethod means the password is shown as plain text. A tap
                // then masks it and shows eye_hide; otherwise the tap unmasks it and shows
                // eye_show.
                if (edtPassword.TransformationMethod == null)
                {
                    edtPassword.TransformationMethod = PasswordTransformationMethod.Instance;
                    imgShowPassword.SetImageResource(Resource.Drawable.eye_hide);
                }
                else
                {
                    edtPassword.TransformationMethod = null;
                    imgShowPassword.SetImageResource(Resource.Drawable.eye_show);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void BtnSignIn_Click(object sender, EventArgs e)
        {
            try
            {
                // The company is sent as the displayed title text, not as its id.
                LoginRequest loginRequest = new LoginRequest
                {
                    Login = edtUserName.Text,
                    Password = edtPassword.Text
                    ,
                    Company = txtCompanyValue.Text
                };

                using (LoginViewModel loginViewModel = new LoginViewModel())
                {
                    // The callback receives the result of GetLoginAsync, and a false result does
                    // nothing here. Settings.RememberMe is read only on success, so it reflects
                    // the checkbox as it stands at that moment.
                    await loginViewModel.GetLoginAsync(loginRequest, IsSuccess =>
                    {
                        if (IsSuccess)
                        {
                            Settings.UserEmail = edtUserName.Text;
                            // With remember-me on, the username and password are stored for
                            // OnCreate to restore next time. With it off, both are cleared so
                            // nothing is restored.
                            if (Settings.RememberMe)
                            {
                                Settings.UserName = edtUserName.Text;
                                Settings.Password = edtPassword.Text;
                                if (Settings.DB == "abd")
                                {
                                    txtCompanyValue.Text = LocalizationResources.ABD;
                                }
                                else if (Settings.DB == "rjkt")
                                {
                                    txtCompanyValue.Text = LocalizationResources.RJKT;
                                }
                            }
                            else
                            {
                                Settings.UserName = string.Empty;
                                Settings.Password = string.Empty;
                            }

                            // Calling Finish after StartActivity removes the login screen from the
                            // back stack. The IsSplash extra is passed to LandingActivity as true.
                            var intent = new Intent(this, typeof(LandingActivity));
                            intent.AddFlags(ActivityFlags.ClearTop);
                            intent.PutExtra("IsSplash", true);
                            StartActivity(intent);
                            Finish();
                            Utils.EnterAnim(this);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ViewTop_Click(object sender, EventArgs e)
        {
            try
            {
                // Example: after a resume, the sixth tap makes settingcount 6 and opens
                // SettingsActivity. Each further tap before the next resume opens it again.
                settingcount++;
                if (settingcount > 5)
                {
                    StartActivity(new Intent(this, typeof(SettingsActivity)));
                    Utils.EnterAnim(this);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
