/*
 * Collects email, name, password and confirmation for a new account and submits them through
 * RegisterViewModel. OnCreate finds the views and applies fonts and the navigation color. It also
 * turns the login word inside the register message into a tappable link that goes back. Focus
 * handlers switch each field's icon and underline between a nav-colored active look and a
 * placeholder look; they and the register click are attached in OnResume and detached in OnPause.
 * A successful registration shows an alert that leads to the login screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System;
using Android.OS;
using Android.Text;
using Android.Support.V4.Content;
using Android.Util;
using GarteVel.LocalizeStrings;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using Android.Text.Method;
using Android.Text.Style;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Droid.Helper;
using Android.Support.V7.App;

namespace GarteVel.Droid.Activity
{
    [Android.App.ActivityAttribute(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait,WindowSoftInputMode = SoftInput.AdjustNothing)]
    public class RegisterActivity : BaseActivity
    {
        /// <summary>
        /// Each field has a matching icon and underline view, declared below, which that field's
        /// focus handler updates together.
        /// </summary>
        EditText edtEmail, edtUser, edtPassword, edtConfirmPassword;
        Button btnRegister;

        ImageView imgEmail, imgUser, imgPassword, imgConfirmPassword;
        View viewEmail, viewUser, viewPassword, viewConfirmPassword;

        /// <summary>
        /// All setup sits in one try block, so a failure at any step is logged and the steps after
        /// it are skipped.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.Register);
                TextView textRegister = FindViewById<TextView>(Resource.Id.registerTitle);
                TextView textCreateAccount = FindViewById<TextView>(Resource.Id.registerCreateAccount);
                TextView textPolicyTerm = FindViewById<TextView>(Resource.Id.registerPolicyTerm);
                
                edtEmail = FindViewById<EditText>(Resource.Id.registerEmailID);
                edtUser = FindViewById<EditText>(Resource.Id.registerUserID);
                edtPassword = FindViewById<EditText>(Resource.Id.registerPassword);
                edtConfirmPassword = FindViewById<EditText>(Resource.Id.registerConfirmPassword);
                btnRegister = FindViewById<Button>(Resource.Id.registerButton);

                imgEmail = FindViewById<ImageView>(Resource.Id.imgemail);
                imgUser = FindViewById<ImageView>(Resource.Id.imguser);
                imgPassword = FindViewById<ImageView>(Resource.Id.imglock);
                imgConfirmPassword = FindViewById<ImageView>(Resource.Id.imgconfirmpassword);

                // Icons start in the placeholder tint, the same look the focus handlers restore
                // when a field loses focus.
                imgEmail.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.PlaceHolder_Color)));
                imgUser.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.PlaceHolder_Color)));
                imgPassword.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.PlaceHolder_Color)));
                imgConfirmPassword.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.PlaceHolder_Color)));

                viewEmail = FindViewById<View>(Resource.Id.viewEmail);
                viewUser = FindViewById<View>(Resource.Id.viewUser);
                viewPassword = FindViewById<View>(Resource.Id.viewPassword);
                viewConfirmPassword = FindViewById<View>(Resource.Id.viewConfirmPassword);

                var topView = FindViewById<View>(Resource.Id.view_top);
                topView.SetBackgroundColor(Utils.TopNavBackgroundColor);

                textRegister.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                textCreateAccount.SetTypeface(FontFactory.GetRobotoRegularItalic(this), TypefaceStyle.Normal);
                edtEmail.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtUser.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtPassword.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtConfirmPassword.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                textPolicyTerm.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                btnRegister.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                textRegister.SetTextColor(Utils.TopNavBackgroundColor);
                textCreateAccount.SetTextColor(Utils.TopNavBackgroundColor);
                // The button background is built by DrawableUtils from the navigation color.
                btnRegister.Background = DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 5);

                MyClickableSpan clickableSpan = new MyClickableSpan(false);
                // Tapping the link runs OnBackPressed, which closes this screen rather than
                // opening a new one.
                clickableSpan.Click += obj => OnBackPressed();
                string login = Resources.GetString(Resource.String.login);
                // IndexOf finds where the login word sits in the message. For example, in "Already
                // have an account? Login" with login "Login", the start is 25 and the span covers
                // 25 to 30. If the word is absent, the result is -1, which is not a valid span
                // start.
                var startIndexOfLink = Resources.GetString(Resource.String.registermsg).IndexOf(login);
                var spanString = new Android.Text.SpannableString(Resources.GetString(Resource.String.registermsg));                

                // Both spans cover the same range, so the link is both colored and tappable.
                // ExclusiveExclusive keeps them from growing when text is inserted at either end
                // of that range.
                spanString.SetSpan(clickableSpan, startIndexOfLink, startIndexOfLink + login.Length, SpanTypes.ExclusiveExclusive);
                spanString.SetSpan(new ForegroundColorSpan(Utils.TopNavBackgroundColor), startIndexOfLink, startIndexOfLink + login.Length, SpanTypes.ExclusiveExclusive);
                textPolicyTerm.TextFormatted = spanString;
                // LinkMovementMethod is what lets the ClickableSpan receive taps; the transparent
                // highlight hides the color otherwise shown when the link is touched.
                textPolicyTerm.MovementMethod = new LinkMovementMethod();
                textPolicyTerm.SetHighlightColor(Color.Transparent);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                StatusbarColorWhite();
                // Paired with the removals in OnPause, so there is one subscription per visible
                // period and a focus change or click never runs a handler twice.
                edtEmail.FocusChange += (EdtEmail_FocusChange);
                edtUser.FocusChange += (EdtUser_FocusChange);
                edtPassword.FocusChange += (EdtPassword_FocusChange);
                edtConfirmPassword.FocusChange += (EdtConfirmPassword_FocusChange);
                btnRegister.Click += (BtnRegister_Click);
            }
            catch (Exception e)
            {
                e.LogException();
            }
            
        }
        protected override void OnPause() {
            try
            {
                base.OnPause();
                edtEmail.FocusChange -= (EdtEmail_FocusChange);
                edtUser.FocusChange -= (EdtUser_FocusChange);
                edtPassword.FocusChange -= (EdtPassword_FocusChange);
                edtConfirmPassword.FocusChange -= (EdtConfirmPassword_FocusChange);
                btnRegister.Click -= (BtnRegister_Click);
            } catch (Exception e)
            {
                e.LogException();
            }
            
            
        }
        /// <summary>
        /// Runs the base Back handling first, then plays the exit transition and finishes.
        /// </summary>
        public override void OnBackPressed() {
            try
            {
                base.OnBackPressed();
                Utils.ExitAnim(this);
                Finish();
            }
            catch (Exception e)
            {
                e.LogException();
            }
            
        }
        public override bool OnOptionsItemSelected(IMenuItem item) {
            try
            {
                int id = item.ItemId;
                // The toolbar Home item behaves like Back.
                if (id == Android.Resource.Id.Home)
                {
                    OnBackPressed();
                    return true;
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (Exception e)
            {
                e.LogException();
                return base.OnOptionsItemSelected(item);
            }

        }
        /// <summary>
        /// On gaining focus, the active icon is swapped in and both it and the underline are tinted
        /// with the navigation color. On losing focus, the inactive icon, the placeholder tint and
        /// the line color are restored.
        /// </summary>
        private void EdtEmail_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            try
            {
                if (e.HasFocus)
                {
                    imgEmail.SetImageResource(Resource.Drawable.email_activer);
                    imgEmail.SetColorFilter(Utils.TopNavBackgroundColor);
                    viewEmail.SetBackgroundColor(Utils.TopNavBackgroundColor);
                }
                else
                {
                    imgEmail.ClearColorFilter();
                    imgEmail.SetImageResource(Resource.Drawable.email_deactiver);
                    imgEmail.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.PlaceHolder_Color)));
                    // SetBackgroundResource takes a color resource id here, while the focused
                    // branch passes a color value that is already resolved.
                    viewEmail.SetBackgroundResource(Resource.Color.Register_ET_Line);
                }
            }
            catch (Exception baseEx)
            {
                baseEx.LogException();
            }

        }
        /// <summary>
        /// The same active and inactive styling as the email field, applied to the name field's
        /// icon and underline.
        /// </summary>
        private void EdtUser_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            try
            {
                if (e.HasFocus)
                {
                    imgUser.SetImageResource(Resource.Drawable.user_active);
                    imgUser.SetColorFilter(Utils.TopNavBackgroundColor);
                    viewUser.SetBackgroundColor(Utils.TopNavBackgroundColor);
                }
                else
                {
                    imgUser.ClearColorFilter();
                    imgUser.SetImageResource(Resource.Drawable.user_active);
                    imgUser.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.PlaceHolder_Color)));
                    viewUser.SetBackgroundResource(Resource.Color.Register_ET_Line);
                }
            }
            catch (Exception baseEx)
            {
                baseEx.LogException();
            }
        }
        /// <summary>
        /// The same styling pattern for the password field, using the password icons.
        /// </summary>
        private void EdtPassword_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            try
            {
                if (e.HasFocus)
                {
                    imgPassword.SetImageResource(Resource.Drawable.password_active);
                    imgPassword.SetColorFilter(Utils.TopNavBackgroundColor);
                    viewPassword.SetBackgroundColor(Utils.TopNavBackgroundColor);
                }
                else
                {
                    imgPassword.ClearColorFilter();
                    imgPassword.SetImageResource(Resource.Drawable.password_deactive);
                    imgPassword.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.PlaceHolder_Color)));
                    viewPassword.SetBackgroundResource(Resource.Color.Register_ET_Line);
                }
            }
            catch (Exception baseEx)
            {
                baseEx.LogException();
            }
        }
        /// <summary>
        /// The confirmation field uses the same password icons, so both password fields look alike
        /// in each state.
        /// </summary>
        private void EdtConfirmPassword_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            try
            {
                if (e.HasFocus)
                {
                    imgConfirmPassword.SetImageResource(Resource.Drawable.password_active);
                    imgConfirmPassword.SetColorFilter(Utils.TopNavBackgroundColor);
                    viewConfirmPassword.SetBackgroundColor(Utils.TopNavBackgroundColor);
                }
                else
                {
                    imgConfirmPassword.ClearColorFilter();
                    imgConfirmPassword.SetImageResource(Resource.Drawable.password_deactive);
                    imgConfirmPassword.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.PlaceHolder_Color)));
                    viewConfirmPassword.SetBackgroundResource(Resource.Color.Register_ET_Line);
                }
            }
            catch (Exception baseEx)
            {
                baseEx.LogException();
            }
        }

        /// <summary>
        /// Declared async void so the click can await registration. The field text is sent as
        /// typed, and this method makes no checks on it.
        /// </summary>
        private async void BtnRegister_Click(object sender, EventArgs e)
        {
            try
            {
                var request = new RegisterRequestModel()
                {
                    Email = edtEmail.Text,
                    Name = edtUser.Text,
                    Password = edtPassword.Text,
                    ConfirmPassword = edtConfirmPassword.Text
                };

                // The using block disposes the view model once the task from GetRegisterAsync
                // completes.
                using (RegisterViewModel viewModel = new RegisterViewModel())
                {
                    await viewModel.GetRegisterAsync(request, (IsSuccess) =>
                    {
                        // Only success produces a message here; on failure this callback does
                        // nothing.
                        if (IsSuccess)
                        {
                            // The alert receives RegisterClick as its callback, which finishes
                            // this screen and opens login.
                            AlertExtensions.ShowAlert(this,
                                LocalizationResources.RegistrationSuccess,
                                LocalizationResources.Ok,
                                string.Empty, RegisterClick);
                        }
                    });
                }
            }
            catch (Exception baseEx)
            {
                baseEx.LogException();
            }
        }
        /// <summary>
        /// Finishes this screen and opens LoginActivity. SingleTop makes Android reuse a
        /// LoginActivity already at the top of the task instead of creating another, delivering the
        /// intent to it.
        /// </summary>
        private void RegisterClick()
        {
            try
            {
                Finish();
                var intent_signin = new Intent(this, typeof(LoginActivity));
                intent_signin.AddFlags(ActivityFlags.SingleTop);
                StartActivity(intent_signin);
                Utils.EnterAnim(this);
            }
            catch (Exception baseEx)
            {
                baseEx.LogException();
            }
        }

        
    }
}
