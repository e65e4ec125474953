namespace GarteVel.Droid
{
    /// <summary>
    /// Platform stored in Settings.DeviceOS. UserService reads 0 as iOS and any other value as
    /// Android.
    /// </summary>
    public enum DeviceOS
    {
        IOS = 0,
        Android = 1
    }
}
