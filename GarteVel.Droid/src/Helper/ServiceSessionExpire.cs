/*
 * Handles an expired session by clearing saved data through Utility.ClearAllData and sending the
 * user to LoginActivity. NewTask with ClearTask empties the current task first, so Back cannot
 * return to screens used before expiry. If the current activity is already LoginActivity, only the
 * data is cleared.
 */
using System;
using Android.App;
using Android.Content;
using GarteVel.Helpers;
using GarteVel.Interfaces;
using Plugin.CurrentActivity;
namespace GarteVel.Droid.Helper
{
    public class ServiceSessionExpire : IServiceSessionExpire
    {
        public void SessionExpire()
        {
            try
            {
                Utility.ClearAllData();
                if (!(CrossCurrentActivity.Current.Activity is LoginActivity))
                {
                    Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(LoginActivity));
                    intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    CrossCurrentActivity.Current.Activity.StartActivity(intent);
                    Utils.EnterAnim(CrossCurrentActivity.Current.Activity);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
