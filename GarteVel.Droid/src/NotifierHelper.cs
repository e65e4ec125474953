/*
 * Android implementation of INotifierHelper, registered with ServiceLocator in AppStart. Each
 * method forwards its arguments unchanged to the matching AlertExtensions method, using the
 * activity that CrossCurrentActivity currently tracks. Shared code can therefore show dialogs
 * without holding a reference to an activity.
 */
using System;
using GarteVel.Interfaces;
using GarteVel.Helpers;
using Android.App;
using Android.Widget;
using Plugin.CurrentActivity;
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;

namespace GarteVel.Droid
{
    public class NotifierHelper:INotifierHelper
    {
        #region ILoaderHelper

        //Custom Error
        public void ShowAlert(string message, string cancelText = "", string title = "", Action ButtonClick = null)
        {
            AlertExtensions.ShowAlert(CrossCurrentActivity.Current.Activity, message, cancelText,title, ButtonClick);
        }
        public void ShowAlertWithTwoButton(string message, string positiveButtonText, string negativeButtonText, Action<bool> ButtonClick = null, string title = "")
        {
            AlertExtensions.ShowAlertWithTwoButton(CrossCurrentActivity.Current.Activity, message, positiveButtonText, negativeButtonText, ButtonClick, title);
        }
        #endregion
    }
}
