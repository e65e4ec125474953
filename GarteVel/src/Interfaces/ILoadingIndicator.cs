namespace GarteVel.Interfaces
{
    /// <summary>
    /// Shows and hides the platform's busy indicator while a call runs.
    /// </summary>
    public interface ILoadingIndicator
    {
        void Show(string message = "Loading...");
        void Dismiss();
    }
}
