// Stand-in for the Firebase SDK (Firebase, Firebase.Analytics, Firebase.RemoteConfig): the
// dependency check always succeeds, analytics events are logged, and remote config is read from
// the key=value lines of the file named by REMOTE_CONFIG_FILE (no keys when unset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            // Always Available, at once; the real check can report missing dependencies.
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";

        public static void LogEvent(string name)
        {
            Debug.Log("Analytics event: " + name);
        }
    }
}

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        public ConfigValue(string stringValue)
        {
            StringValue = stringValue;
        }

        public string StringValue { get; }
    }

    public static class FirebaseRemoteConfig
    {
        private static Dictionary<string, string> fetched = new Dictionary<string, string>();
        private static Dictionary<string, string> current = new Dictionary<string, string>();

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            var values = new Dictionary<string, string>();
            string file = Environment.GetEnvironmentVariable("REMOTE_CONFIG_FILE");
            if (!string.IsNullOrEmpty(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int separator = line.IndexOf('=');
                    // Lines with no key before '=' are skipped; a repeated key keeps its last
                    // value.
                    if (separator > 0)
                        values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
            fetched = values;
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            current = fetched;
            return true;
        }

        public static IEnumerable<string> GetKeysByPrefix(string prefix)
        {
            return current.Keys.Where(key => key.StartsWith(prefix, StringComparison.Ordinal)).ToList();
        }

        public static ConfigValue GetValue(string key)
        {
            return new ConfigValue(current.TryGetValue(key, out string value) ? value : string.Empty);
        }
    }
}
