namespace GarteVel.Interfaces
{
    /// <summary>
    /// Tells whether the device has a network; with showMsg the user is told when it has none.
    /// </summary>
    public interface IConnectivityHelper
    {
        bool IsNetworkAvailable(bool showMsg = false);
    }
}
