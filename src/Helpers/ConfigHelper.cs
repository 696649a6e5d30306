using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace FingerprintReader.Helpers
{
    /// <summary>
    /// Values kept across runs, as JSON in a file in the application's folder.
    /// </summary>
    public class ConfigHelper
    {
        private static string ConfigPath
        {
            get { return Path.Combine(IOHelper.GetCurrentDirectory(), "FingerprintReader.config.json"); }
        }

        /// <summary>
        /// Returns the value last set for the key, or an empty string for a key never set.
        /// </summary>
        public static string GetValue(ConfigurationKey key)
        {
            string value;
            return Load().TryGetValue(key, out value) ? value : string.Empty;
        }

        public static void SetValue(ConfigurationKey key, string value)
        {
            var values = Load();
            values[key] = value;
            File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(values));
        }

        private static Dictionary<ConfigurationKey, string> Load()
        {
            if (!File.Exists(ConfigPath))
            {
                return new Dictionary<ConfigurationKey, string>();
            }

            return JsonConvert.DeserializeObject<Dictionary<ConfigurationKey, string>>(File.ReadAllText(ConfigPath));
        }
    }
}
