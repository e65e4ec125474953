namespace GarteVel.Interfaces
{
    /// <summary>
    /// Called when the server reports the session as expired.
    /// </summary>
    public interface IServiceSessionExpire
    {
        void SessionExpire();
    }
}
