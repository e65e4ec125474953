using System;
using GarteVel.Interfaces;
using GarteVel.LocalizeStrings;

namespace GarteVel.Droid.Helper
{
    /// <summary>
    /// Tells the shared view models whether the device is online, from the connectivity plugin,
    /// and alerts the user when asked to.
    /// </summary>
    public class ConnectivityHelper : IConnectivityHelper
    {
        public bool IsNetworkAvailable(bool showMsg = false)
        {
            bool isAvailable = Utils.IsNetworkAvailable;
            try
            {
                if (!isAvailable && showMsg)
                {
                    ServiceLocator.Instance.Get<INotifierHelper>()?.ShowAlert(LocalizationResources.NointernetConnection);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return isAvailable;
        }
    }
}
