using System;

namespace GarteVel.Interfaces
{
    /// <summary>
    /// Shows alerts on the platform; ButtonClick runs when the user taps a button.
    /// </summary>
    public interface INotifierHelper
    {
        void ShowAlert(string message, string cancelText = "", string title = "", Action ButtonClick = null);
        void ShowAlertWithTwoButton(string message, string positiveButtonText, string negativeButtonText, Action<bool> ButtonClick = null, string title = "");
    }
}
