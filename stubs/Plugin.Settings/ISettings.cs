// Replacement for Xam.Plugins.Settings: the settings interface, with the members GarteVel calls.
namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Key-value settings that last across starts of the app.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, int value);
        void Clear();
    }
}
