using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Models.Common
{
    public class ApplicationInstance
    {
        public ConcurrentDictionary<string, object> Application { get; } = new ConcurrentDictionary<string, object>();

        public object Get(string key, object defaultValue)
        {
            // GetOrAdd stores the default only when the key is absent and returns the stored value,
            // so two callers that both miss get the same object.
            if (!Application.ContainsKey(key))
            {
                return Application.GetOrAdd(key, defaultValue);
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
