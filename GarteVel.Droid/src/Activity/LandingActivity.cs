/*
 * Shows an animated splash screen while app initialization runs, then replaces itself with the
 * dashboard. The wait text appears after a fixed delay. Failures are only logged, and this screen
 * stays in place.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using GarteVel.Helpers;
using Utility = GarteVel.Helpers.Utility;

namespace GarteVel.Droid.Activity
{
    [Android.App.ActivityAttribute(ScreenOrientation = ScreenOrientation.Portrait)]
    public class LandingActivity : BaseActivity
    {
        /// <summary>
        /// Declared async void so this lifecycle method can await initialization; exceptions thrown
        /// after the await are still caught by the handler below.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.Landing);
                var progrssbar = FindViewById<ProgressBar>(Resource.Id.progressBar1);
                var txtProgress = FindViewById<TextView>(Resource.Id.textPR);
                var txtLogo = FindViewById<LinearLayout>(Resource.Id.linear);
                txtProgress.SetTypeface(FontFactory.GetRobotoMedium(this), Android.Graphics.TypefaceStyle.Normal);
                progrssbar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                Action action = () =>
                {
                    txtProgress.Text = Resources.GetString(Resource.String.PleaseWait);
                };
                Android.OS.Handler handler = new Android.OS.Handler();
                // 2500 ms after creation, the progress label switches to the please-wait string,
                // however long initialization takes.
                handler.PostDelayed(action, 2500L);

                var anim = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.slideinnew);
                // One animation instance is started on the logo, the progress bar and the label,
                // so all three slide in together.
                txtLogo.StartAnimation(anim);
                progrssbar.StartAnimation(anim);
                txtProgress.StartAnimation(anim);

                await GarteVel.Helpers.Utility.InitializationAPI();
                // Finishing right after starting the dashboard removes this screen from the back
                // stack, so Back cannot return to it.
                StartActivity(typeof(DashboardActivity));
                Finish();
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();                
            }
        }

    }
}
