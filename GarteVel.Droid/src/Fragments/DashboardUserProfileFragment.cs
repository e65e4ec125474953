/*
 * Shows the signed-in user's profile as a dialog with a name, an avatar and a logout button.
 * OnCreateView inflates the layout, then OnViewCreated finds the controls, styles them, fills them
 * from Settings.User and stores the logout button and close icon in fields. OnResume attaches
 * click handlers to those two fields and OnPause detaches them, so the fields must be set before
 * the fragment resumes. Logout goes through DashboardViewModel and, on success, replaces the
 * task's screens with LoginActivity and signals session expiry through the located service.
 */
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using GarteVel.Interfaces;
using GarteVel.ViewModels;
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using GarteVel.Droid;
using Android.Graphics;
using GarteVel.Helpers;
using Android.Content;

namespace GarteVel.Droid.Fragments
{
    public class DashboardUserProfileFragment : DialogFragment
    {
        ImageView imgCancel;
        Button btnLogout;
        /// <summary>
        /// Looked up from ServiceLocator on each access rather than cached, and used only after a
        /// successful logout.
        /// </summary>
        public IServiceSessionExpire ServiceSessionExpire
        {
            get { return ServiceLocator.Instance.Get<IServiceSessionExpire>(); }
        }
        public static DashboardUserProfileFragment NewInstace()
        {
            return new DashboardUserProfileFragment();
        }
        public override void OnStart()
        {
            base.OnStart();
            // The dialog window is sized here: its width fills the screen and its height wraps the
            // content.
            Dialog.Window.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.WrapContent);
            ColorDrawable back = new ColorDrawable(Color.Transparent);
            // Wrapping a transparent drawable in a 20-pixel inset on every side leaves a
            // transparent margin around the full-width dialog content.
            InsetDrawable inset = new InsetDrawable(back, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the dialog attaches the returned view itself.
            return inflater.Inflate(Resource.Layout.fragment_profile, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                base.OnViewCreated(view, savedInstanceState);
                TextView tvUserName = view.FindViewById<TextView>(Resource.Id.txtname);
                btnLogout = view.FindViewById<Button>(Resource.Id.btn_save);
                imgCancel = view.FindViewById<ImageView>(Resource.Id.img_back);
                ImageView imgUser = view.FindViewById<ImageView>(Resource.Id.img_user);
                RelativeLayout LayoutAdd = view.FindViewById<RelativeLayout>(Resource.Id.layout_add);

                tvUserName.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                btnLogout.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                btnLogout.Background = GarteVel.Droid.Helper.DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 40);
                LayoutAdd.Background = GarteVel.Droid.Helper.DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 0, 0, (int)Utils.TopNavBackgroundColor, true);
                imgCancel.SetColorFilter(Color.White);
                tvUserName.Text = Settings.User.Name;
                // A null or empty image URL falls back to the local circle drawable, which is also
                // passed to the remote load.
                if (!string.IsNullOrEmpty(Settings.User.ImageUrl))
                {
                    Utils.SetRemoteImage(imgUser, Settings.User.ImageUrl, true, false, ContextCompat.GetDrawable(Activity, Resource.Drawable.circle_bg), 0, 0, 3);
                }
                else
                {

                    imgUser.SetImageResource(Resource.Drawable.circle_bg);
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
                // Handlers are added on every resume and removed on every pause, so each stays
                // subscribed once while the dialog is visible.
                btnLogout.Click += BtnLogout_Click;
                imgCancel.Click += ImgCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnPause()
        {
            try
            {
                base.OnPause();
                btnLogout.Click -= BtnLogout_Click;
                imgCancel.Click -= ImgCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        private async void BtnLogout_Click(object sender, EventArgs e)
        {
            try
            {
                using (DashboardViewModel dashboardViewModel = new DashboardViewModel())
                {
                    // The callback does nothing when logout fails, so the dialog stays open.
                    await dashboardViewModel.Logout(IsSuccess =>
                    {
                        if (IsSuccess)
                        {
                            Dialog.Dismiss();
                            Intent LoginIntent = new Intent(Activity, typeof(LoginActivity));
                            LoginIntent.AddFlags(ActivityFlags.SingleTop);
                            StartActivity(LoginIntent);
                            // FinishAffinity closes this activity and those below it in the task,
                            // so back navigation from LoginActivity cannot return to the
                            // dashboard.
                            Activity.FinishAffinity();
                            Utils.EnterAnim(Activity);
                            ServiceSessionExpire.SessionExpire();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgCancel_Click(object sender, EventArgs e)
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
