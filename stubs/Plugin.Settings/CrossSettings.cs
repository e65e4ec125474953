// Replacement for Xam.Plugins.Settings: CrossSettings.Current keeps the settings in a JSON file,
// like a phone's preferences. The file is $GARTEVEL_SETTINGS_FILE, else
// <ApplicationData>/GarteVel/settings.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> current = new Lazy<ISettings>(() => new FileSettings());

        public static ISettings Current => current.Value;
    }

    /// <summary>
    /// Settings held in memory and written to the JSON file on every change.
    /// </summary>
    class FileSettings : ISettings
    {
        readonly object gate = new object();
        readonly string path;
        readonly Dictionary<string, JToken> values;

        public FileSettings()
        {
            path = Environment.GetEnvironmentVariable("GARTEVEL_SETTINGS_FILE");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarteVel", "settings.json");
            // The file is read once, when Current is first used, and every later change comes from
            // this process; the real plugin reads the platform's preferences on each call.
            values = File.Exists(path) && new FileInfo(path).Length > 0
                ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path)) ?? new Dictionary<string, JToken>()
                : new Dictionary<string, JToken>();
        }

        T Get<T>(string key, T defaultValue)
        {
            lock (gate)
                return values.TryGetValue(key, out var token) && token.Type != JTokenType.Null ? token.ToObject<T>() : defaultValue;
        }

        bool Set(string key, JToken value)
        {
            lock (gate)
            {
                values[key] = value;
                Save();
            }
            return true;
        }

        void Save()
        {
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);
        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);
        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);
        public bool AddOrUpdateValue(string key, string value) => Set(key, value);
        public bool AddOrUpdateValue(string key, bool value) => Set(key, value);
        public bool AddOrUpdateValue(string key, int value) => Set(key, value);

        public void Clear()
        {
            lock (gate)
            {
                values.Clear();
                Save();
            }
        }
    }
}
