/*
 * Extension methods that show modal alert dialogs from any thread. Each posts its work to the
 * activity's UI thread, builds a non-cancelable dialog in the MyAlertDialogStyle theme, shows it,
 * and then recolors its buttons with Utils.TopNavBackgroundColor. The user's choice comes back
 * through an optional callback that runs when a button is pressed.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;
using GarteVel.Helpers;

namespace GarteVel.Droid
{
    public static class AlertExtensions
    {
        public static void ShowAlert(this Android.App.Activity activity, string message, string cancelText = "", string title = "", Action ButtonClick = null)
        {
            try
            {
                activity.RunOnUiThread(() =>
                {
                    var dialog = new AlertDialog.Builder(activity, Resource.Style.MyAlertDialogStyle);

                    // With cancel disabled, back presses and outside taps cannot dismiss the
                    // dialog, so the user must close it with a button, and that button runs the
                    // callback.
                    dialog.SetCancelable(false);
                    if (!string.IsNullOrEmpty(message))
                    {
                        dialog.SetMessage(message);
                    }
                    // The label comes from the Ok_Text string resource. If ButtonClick is null,
                    // pressing the button only closes the dialog.
                    dialog.SetPositiveButton(Resource.String.Ok_Text, (s, args) => {
                        ButtonClick?.Invoke();
                    });

                    var ret = dialog.Create();
                    ret.Show();

                    // This dialog has no negative button, so GetButton can return null here; an
                    // exception thrown inside the UI-thread lambda would not be caught by the try
                    // around it.
                    Button btnNeg = ret.GetButton((int)DialogButtonType.Negative);
                    btnNeg?.SetTextColor(Utils.TopNavBackgroundColor);

                    // Button views exist only once the dialog has been shown, which is why the
                    // recoloring comes after Show.
                    Button btnPos = ret.GetButton((int)DialogButtonType.Positive);
                    btnPos.SetTextColor(Utils.TopNavBackgroundColor);

                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Reports the user's answer as a bool: true for the positive button and false for the
        /// negative one.
        /// </summary>
        public static void ShowAlertWithTwoButton(this Android.App.Activity activity, string message, string positiveButtonText,string negativeButtonText, Action<bool> ButtonClick = null , string title = "")
        {
            try
            {
                activity.RunOnUiThread(() =>
                {
                    var dialog = new AlertDialog.Builder(activity, Resource.Style.MyAlertDialogStyle);
                    dialog.SetCancelable(false);
                    if (!string.IsNullOrEmpty(title))
                    {
                    	dialog.SetTitle(title);
                    }
                    if (!string.IsNullOrEmpty(message))
                    {
                        dialog.SetMessage(message);
                    }

                    dialog.SetPositiveButton(positiveButtonText, (s, args) => {
                        ButtonClick?.Invoke(true);
                    });

                    // A null, empty or whitespace negativeButtonText leaves only the positive
                    // button. The callback can then only receive true, and the negative-button
                    // lookup below yields nothing to recolor.
                    if(!string.IsNullOrWhiteSpace(negativeButtonText))
                    dialog.SetNegativeButton(negativeButtonText, (s, args) => {
                        ButtonClick?.Invoke(false);
                    });

                    var ret = dialog.Create();
                    ret.Show();

                    Button btnNeg = ret.GetButton((int)DialogButtonType.Negative);
                    btnNeg?.SetTextColor(Utils.TopNavBackgroundColor);

                    Button btnPos = ret.GetButton((int)DialogButtonType.Positive);
                    btnPos.SetTextColor(Utils.TopNavBackgroundColor);
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
