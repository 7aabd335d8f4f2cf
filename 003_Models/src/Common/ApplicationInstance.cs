using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Models.Common
{
    public class ApplicationInstance
    {
        public ConcurrentDictionary<string, object> Application { get; } = new ConcurrentDictionary<string, object>();

        public object Get(string key, object defaultValue)
        {
            // ContainsKey followed by Set is two separate steps, so two callers can both miss and
            // each store its own default; only the first TryAdd wins.
            if (!Application.ContainsKey(key))
            {
                Set(key, defaultValue);
                return defaultValue;
            }
            return Application[key];
        }

        public void Set(string key, object value)
        {
            if (!Application.ContainsKey(key))
            {
                Application.TryAdd(key, value);
                return;
            }
            // The indexer overwrites any value already stored under the key.
            Application[key] = value;
        }
    }
}
