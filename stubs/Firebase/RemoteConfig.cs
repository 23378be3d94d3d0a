// Stand-in for Firebase.RemoteConfig (the static API the game calls): keeps the defaults the game
// sets; a fetch reads overrides from the JSON file named by FirebaseRemoteConfig.OverrideFile (set
// by the host or a test; unset or missing means no overrides), and activating makes them the values
// GetValue returns. Nothing goes over the network. Written from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        readonly string text;

        internal ConfigValue(string text) { this.text = text; }

        public string StringValue { get { return text ?? string.Empty; } }

        public long LongValue
        {
            get
            {
                long whole;
                if (long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole)) return whole;
                double real;
                if (double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out real)) return (long)real;
                return 0;
            }
        }

        public bool BooleanValue
        {
            get
            {
                string value = StringValue.Trim().ToLowerInvariant();
                return value == "true" || value == "1";
            }
        }
    }

    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        static Dictionary<string, string> active = new Dictionary<string, string>();
        static Dictionary<string, string> fetched;

        /// <summary>A JSON object file of key → value read on each fetch; null or a missing file means no overrides.</summary>
        public static string OverrideFile { get; set; }

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults.Clear();
            foreach (KeyValuePair<string, object> pair in values) defaults[pair.Key] = Text(pair.Value);
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            if (active.TryGetValue(key, out value) || defaults.TryGetValue(key, out value)) return new ConfigValue(value);
            return new ConfigValue(null);
        }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(OverrideFile) && File.Exists(OverrideFile))
            {
                try
                {
                    foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(OverrideFile)))
                        values[pair.Key] = Text(pair.Value);
                }
                catch (Exception e)
                {
                    return Task.FromException(e);
                }
            }
            fetched = values;
            return Task.CompletedTask;
        }

        /// <summary>Makes the last fetched values the active ones; false if nothing was fetched since the last activation.</summary>
        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            active = fetched;
            fetched = null;
            return true;
        }

        static string Text(object value)
        {
            if (value == null) return string.Empty;
            if (value is bool) return (bool)value ? "true" : "false";
            if (value is string) return (string)value;
            JToken token = value as JToken;
            if (token != null) return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
