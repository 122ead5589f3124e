using System;
using System.Collections.Generic;

// The callers name this class Belvador.TimedCache (007) and TimedCache from namespace Belvador (005);
// it stands here, in the framework every part references.
namespace Belvador
{
    /// <summary>
    /// Keeps objects under a key until their time runs out.
    /// </summary>
    public static class TimedCache
    {
        static readonly Dictionary<string, KeyValuePair<DateTime, object>> _Cache = new Dictionary<string, KeyValuePair<DateTime, object>>();

        public static T RetrieveObject<T>(string key)
        {
            lock (_Cache)
            {
                KeyValuePair<DateTime, object> entry;
                if (key == null || !_Cache.TryGetValue(key, out entry))
                    return default(T);
                if (entry.Key < DateTime.UtcNow)
                {
                    _Cache.Remove(key);
                    return default(T);
                }
                return entry.Value is T ? (T)entry.Value : default(T);
            }
        }

        public static void AddObjectToCach(string key, object value, TimeSpan timeToLive)
        {
            lock (_Cache)
            {
                _Cache[key] = new KeyValuePair<DateTime, object>(DateTime.UtcNow.Add(timeToLive), value);
            }
        }

        public static void ClearAll()
        {
            lock (_Cache)
            {
                _Cache.Clear();
            }
        }
    }
}
