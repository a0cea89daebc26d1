// Stand-in for Plugin.Settings (Xam.Plugins.Settings is not served here): the app's preferences,
// kept in a file beside the program so that they outlive a restart, as a phone's do.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static SettingsFile Current { get; } = new SettingsFile(Path.Combine(AppContext.BaseDirectory, "settings.json"));
    }

    public class SettingsFile
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _values;

        public SettingsFile(string path)
        {
            _path = path;
            _values = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        public string GetValueOrDefault(string key, string defaultValue) =>
            _values.TryGetValue(key, out var value) ? value : defaultValue;

        public bool GetValueOrDefault(string key, bool defaultValue) =>
            _values.TryGetValue(key, out var value) ? bool.Parse(value) : defaultValue;

        public bool AddOrUpdateValue(string key, string value)
        {
            lock (_values)
            {
                _values[key] = value;
                File.WriteAllText(_path, JsonConvert.SerializeObject(_values));
            }
            return true;
        }

        public bool AddOrUpdateValue(string key, bool value) => AddOrUpdateValue(key, value.ToString());
    }
}
