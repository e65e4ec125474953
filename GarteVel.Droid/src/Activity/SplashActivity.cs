/*
 * Startup entry point: it prepares the database and module list, then after a two-second delay
 * opens DashboardActivity if Settings.IsLogin is true, or LoginActivity otherwise, and finishes
 * itself.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using GarteVel.Helpers;

namespace GarteVel.Droid.Activity
{
    /// <summary>
    /// MainLauncher makes this the app's launch screen; NoHistory keeps it off the back stack.
    /// </summary>
    [Android.App.Activity(Theme = "@style/SplashTheme", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class SplashActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                DataBase.Instance.CreateDB();

                Utility.SetModuleList();

                Action action;
                action = new Action(() =>
                {
                    if (Settings.IsLogin)
                    {
                        StartActivity(typeof(DashboardActivity));
                    }
                    else
                        StartActivity(typeof(LoginActivity));
                    Finish();
                    Utils.EnterAnim(this);
                });
                Android.OS.Handler h = new Android.OS.Handler();
                // The Handler is created on the UI thread in OnCreate, so the action runs there
                // after 2000 ms while the splash stays visible.
                h.PostDelayed(action, 2000);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

}
