/*
 * Displays the signed-in user's profile in a full-width dialog and offers logout. OnCreateView
 * only inflates the layout. OnViewCreated looks up the views, applies fonts and colors, fills the
 * text from the static Settings values and sizes two containers according to which profile fields
 * are present. Button handlers are attached in OnResume and removed in OnPause. Logout calls
 * DashboardViewModel.Logout and, only on success, replaces the task's screens with LoginActivity.
 */
using GarteVel.Droid.Activity;
using GarteVel.Droid.Helper;
using GarteVel.Helpers;
using GarteVel.ViewModels;
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;


namespace GarteVel.Droid.Fragments
{
    public class UserProfileFragment : DialogFragment
    {
        ImageView imgCancel;
        Button btnCancel, btnLogout;

        /// <summary>
        /// Returns a bare instance with no arguments, because everything shown is read from
        /// Settings each time the view is created.
        /// </summary>
        public static UserProfileFragment NewInstace()
        {
            return new UserProfileFragment();
        }

        public override void OnStart()
        {
            base.OnStart();
            // Full width and content height, on a transparent background inset by 20 pixels on
            // each side.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);
            ColorDrawable d = new ColorDrawable(Android.Graphics.Color.Transparent);
            InsetDrawable inset = new InsetDrawable(d, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        /// <summary>
        /// Inflation only; all binding happens in OnViewCreated, which runs after this returns the
        /// view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragmentuserprofile, container, false);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                base.OnViewCreated(view, savedInstanceState);
                var rltMainLayout = view.FindViewById<RelativeLayout>(Resource.Id.rltMainLayout);
                var lnrProffessional = view.FindViewById<LinearLayout>(Resource.Id.lnrProffessional);
                var txtProfileUserName = view.FindViewById<TextView>(Resource.Id.txtProfileUserName);
                var txtJobTitle = view.FindViewById<TextView>(Resource.Id.txtProfileUserJobtitle);
                var lnrProfileEmail = view.FindViewById<LinearLayout>(Resource.Id.lnrProfileEmail);
                var lnrProfileMobile = view.FindViewById<LinearLayout>(Resource.Id.lnrProfileMobile);
                var txtProfileUserEmailTitle = view.FindViewById<TextView>(Resource.Id.txtProfileUserEmailTitle);
                var txtProfileUserEmail = view.FindViewById<TextView>(Resource.Id.txtProfileUserEmail);
                var lnrProfileGender = view.FindViewById<LinearLayout>(Resource.Id.lnrProfileGender);
                var txtProfileUserMobileTitle = view.FindViewById<TextView>(Resource.Id.txtProfileUserMobileTitle);
                var txtProfileUserMobile = view.FindViewById<TextView>(Resource.Id.txtProfileUserMobile);
                var lnrProfileBirthday = view.FindViewById<LinearLayout>(Resource.Id.lnrProfileBirthday);
                var txtProfileUserGenderTitle = view.FindViewById<TextView>(Resource.Id.txtProfileUserGenderTitle);
                var txtProfileUserGender = view.FindViewById<TextView>(Resource.Id.txtProfileUserGender);
                var lnrProfileAnniversary = view.FindViewById<LinearLayout>(Resource.Id.lnrProfileAnniversary);
                var txtProfileUserBirthdayTitle = view.FindViewById<TextView>(Resource.Id.txtProfileUserBirthdayTitle);
                var txtProfileUserBirthday = view.FindViewById<TextView>(Resource.Id.txtProfileUserBirthday);
                var lnrProfileLeaveLeft = view.FindViewById<LinearLayout>(Resource.Id.lnrProfileLeaveLeft);
                var txtProfileUserAnniversaryTitle = view.FindViewById<TextView>(Resource.Id.txtProfileUserAnniversaryTitle);
                var txtProfileUserAnniversary = view.FindViewById<TextView>(Resource.Id.txtProfileUserAnniversary);
                btnCancel = view.FindViewById<Button>(Resource.Id.btnCancel);
                btnLogout = view.FindViewById<Button>(Resource.Id.btnLogout);
                imgCancel = view.FindViewById<ImageView>(Resource.Id.imgCancel);
                var imgEditProfile = view.FindViewById<ImageView>(Resource.Id.imgEditProfile);
                var rltLayout = view.FindViewById<RelativeLayout>(Resource.Id.rltLayout);
                var rltTitleBar = view.FindViewById<RelativeLayout>(Resource.Id.rltTitleBar);

                // The name and job title use the demi font in bold, the remaining labels and
                // values use it in normal style, and the two buttons use the medium font.
                txtProfileUserName.SetTypeface(FontFactory.GetRobotoDemi(Activity), Android.Graphics.TypefaceStyle.Bold);
                txtJobTitle.SetTypeface(FontFactory.GetRobotoDemi(Activity), Android.Graphics.TypefaceStyle.Bold);
                txtProfileUserEmailTitle.SetTypeface(FontFactory.GetRobotoDemi(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtProfileUserEmail.SetTypeface(FontFactory.GetRobotoDemi(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtProfileUserMobileTitle.SetTypeface(FontFactory.GetRobotoDemi(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtProfileUserMobile.SetTypeface(FontFactory.GetRobotoDemi(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtProfileUserGenderTitle.SetTypeface(FontFactory.GetRobotoDemi(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtProfileUserGender.SetTypeface(FontFactory.GetRobotoDemi(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtProfileUserBirthdayTitle.SetTypeface(FontFactory.GetRobotoDemi(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtProfileUserBirthday.SetTypeface(FontFactory.GetRobotoDemi(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtProfileUserAnniversaryTitle.SetTypeface(FontFactory.GetRobotoDemi(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtProfileUserAnniversary.SetTypeface(FontFactory.GetRobotoDemi(Activity), Android.Graphics.TypefaceStyle.Normal);
                btnLogout.SetTypeface(FontFactory.GetRobotoMedium(Activity), Android.Graphics.TypefaceStyle.Normal);
                btnCancel.SetTypeface(FontFactory.GetRobotoMedium(Activity), Android.Graphics.TypefaceStyle.Normal);
                // Logout takes the top bar color and Cancel takes the divider color from
                // resources, both built by DrawableUtils.CustomDrawable with the same 40 argument;
                // the header layout also uses the top bar color.
                btnLogout.Background = DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 40);
                btnCancel.Background = DrawableUtils.CustomDrawable(new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.divider_solid)), 40);
                rltLayout.Background = DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 0, 0, Utils.TopNavBackgroundColor, true);
                imgCancel.SetColorFilter(Android.Graphics.Color.White);
                txtProfileUserName.SetTextColor(Utils.TopNavBackgroundColor);
                // Settings.User and Settings.ProfileInformation are read without null checks; if
                // either is null, the exception is caught at the bottom and the rest of the
                // binding is skipped.
                txtProfileUserName.Text = Settings.User.Name;
                // The job title line is hidden when JobPosition is null or empty, and its text is
                // set either way.
                txtJobTitle.Visibility = !string.IsNullOrEmpty(Settings.ProfileInformation.JobPosition) ? ViewStates.Visible : ViewStates.Gone;
                txtJobTitle.Text = Settings.ProfileInformation.JobPosition;
                // Fixed heights apply only when UserEmail, MobilePhone, Gender and Birthday are
                // all non-empty and LeaveLeft's string form is non-empty. In that case
                // lnrProfileEmail becomes 110 dp and lnrProffessional 300 dp, converted to pixels
                // by Utils.DpToPixels; every other combination sets both to wrap content.
                if (!string.IsNullOrEmpty(Settings.UserEmail) && !string.IsNullOrEmpty(Settings.ProfileInformation.MobilePhone)
                    && !string.IsNullOrEmpty(Settings.ProfileInformation.Gender) && !string.IsNullOrEmpty(Settings.ProfileInformation.Birthday))
                {
                    if (!string.IsNullOrEmpty(Settings.ProfileInformation.LeaveLeft.ToString()))
                    {
                        // The casts depend on lnrProfileEmail's parent being a LinearLayout and
                        // lnrProffessional's parent a RelativeLayout, since these are the
                        // parameter types those parents supply.
                        var lnrProfessionalparam = (LinearLayout.LayoutParams)lnrProfileEmail.LayoutParameters;
                        // The parameters are changed and then assigned back, so the view requests
                        // a new layout with the new height.
                        lnrProfessionalparam.Height = Utils.DpToPixels(110);
                        lnrProfileEmail.LayoutParameters = lnrProfessionalparam;
                        var rltMainParam = (RelativeLayout.LayoutParams)lnrProffessional.LayoutParameters;
                        rltMainParam.Height = Utils.DpToPixels(300);
                        lnrProffessional.LayoutParameters = rltMainParam;
                    }
                    else
                    {
                        var lnrProfessionalparam = (LinearLayout.LayoutParams)lnrProfileEmail.LayoutParameters;
                        lnrProfessionalparam.Height = ViewGroup.LayoutParams.WrapContent;
                        lnrProfileEmail.LayoutParameters = lnrProfessionalparam;
                        var rltMainParam = (RelativeLayout.LayoutParams)lnrProffessional.LayoutParameters;
                        rltMainParam.Height = ViewGroup.LayoutParams.WrapContent;
                        lnrProffessional.LayoutParameters = rltMainParam;
                    }
                }
                else
                {
                    var lnrProfessionalparam = (LinearLayout.LayoutParams)lnrProfileEmail.LayoutParameters;
                    lnrProfessionalparam.Height = ViewGroup.LayoutParams.WrapContent;
                    lnrProfileEmail.LayoutParameters = lnrProfessionalparam;
                    var rltMainParam = (RelativeLayout.LayoutParams)lnrProffessional.LayoutParameters;
                    rltMainParam.Height = ViewGroup.LayoutParams.WrapContent;
                    lnrProffessional.LayoutParameters = rltMainParam;
                }

                // Each row's visibility follows the value tested on its own line: lnrProfileMobile
                // is shown when UserEmail is non-empty, lnrProfileGender when MobilePhone is,
                // lnrProfileBirthday when Gender is and lnrProfileAnniversary when Birthday is.
                // The text fields are filled whether or not their row is visible.
                lnrProfileMobile.Visibility = !string.IsNullOrEmpty(Settings.UserEmail) ? ViewStates.Visible : ViewStates.Gone;
                txtProfileUserEmail.Text = Settings.UserEmail;

                lnrProfileGender.Visibility = !string.IsNullOrEmpty(Settings.ProfileInformation.MobilePhone) ? ViewStates.Visible : ViewStates.Gone;
                txtProfileUserMobile.Text = Settings.ProfileInformation.MobilePhone;
                lnrProfileBirthday.Visibility = !string.IsNullOrEmpty(Settings.ProfileInformation.Gender) ? ViewStates.Visible : ViewStates.Gone;
                txtProfileUserGender.Text = Settings.ProfileInformation.Gender;
                lnrProfileAnniversary.Visibility = !string.IsNullOrEmpty(Settings.ProfileInformation.Birthday) ? ViewStates.Visible : ViewStates.Gone;
                txtProfileUserBirthday.Text = Settings.ProfileInformation.Birthday;

                // The leave row and its value both depend on Settings.IsLeaveModule, while the
                // value text is set from LeaveLeft either way.
                lnrProfileLeaveLeft.Visibility = Settings.IsLeaveModule ? ViewStates.Visible : ViewStates.Gone;
                txtProfileUserAnniversary.Visibility = Settings.IsLeaveModule ? ViewStates.Visible : ViewStates.Gone;
                txtProfileUserAnniversary.Text = Settings.ProfileInformation.LeaveLeft.ToString();

                // A non-empty ImageUrl loads the remote image and passes the user_default drawable
                // along with it; a null or empty one shows user_default directly.
                if (!string.IsNullOrEmpty(Settings.User.ImageUrl))
                {
                    Utils.SetRemoteImage(imgEditProfile, Settings.User.ImageUrl, true, false, ContextCompat.GetDrawable(Activity, Resource.Mipmap.user_default));
                }
                else
                {
                    imgEditProfile.SetImageResource(Resource.Mipmap.user_default);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are attached on each resume and removed on each pause, so after a pause
                // and resume a tap still reaches each handler only once.
                btnLogout.Click += BtnLogout_Click;
                btnCancel.Click += BtnCancel_Click;
                imgCancel.Click += ImgCancel_Click;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        public override void OnPause()
        {
            try
            {
                base.OnPause();
                btnLogout.Click -= BtnLogout_Click;
                btnCancel.Click -= BtnCancel_Click;
                imgCancel.Click -= ImgCancel_Click;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// The view model is disposed when the using block ends, after the awaited Logout task
        /// completes. The callback does nothing when IsSuccess is false, which leaves the dialog
        /// open.
        /// </summary>
        async void BtnLogout_Click(object sender, EventArgs e)
        {
            try
            {
                using(var dashboardViewModel = new DashboardViewModel())
                {
                    await dashboardViewModel.Logout(new Action<bool>((IsSuccess) =>
                    {
                        if(IsSuccess)
                        {
                            // On success: close the dialog, start LoginActivity with SingleTop,
                            // then FinishAffinity, which finishes this activity and those below it
                            // in the task with the same affinity, so the back button cannot return
                            // to the signed-in screens.
                            Dialog.Dismiss();
                            var loginIntent = new Intent(Activity, typeof(LoginActivity));
                            loginIntent.AddFlags(ActivityFlags.SingleTop);
                            StartActivity(loginIntent);
                            Activity.FinishAffinity();
                            Utils.EnterAnim(Activity);
                        }
                    }));
                }
            }
            catch(Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// The close icon and the Cancel button only dismiss the dialog; neither changes any
        /// Settings value.
        /// </summary>
        void ImgCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        void BtnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
