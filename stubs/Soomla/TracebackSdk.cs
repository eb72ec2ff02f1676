// Stand-in for the Soomla Traceback SDK's base types (outside code, not available here): the
// integration base class and the serializable key/value dictionary its settings asset uses.
using System;
using System.Collections.Generic;

namespace Soomla.Traceback
{
    /// <summary>An ad network integration the SDK loads: its identity and native libraries.</summary>
    public abstract class NativeTracebackIntegration
    {
        public abstract string GetIntegrationName();
        public abstract string GetIntegrationDisplayName();
        public abstract string GetIntegrationVersion();
        public abstract string[] GetDependencies();
        public abstract string GetiOSClassName();
        public abstract string GetAndroidClassName();
    }
}

namespace UnityEngine.Soomla.Traceback
{
    [Serializable]
    public class UnityKeyValuePair<K, V>
    {
        public UnityKeyValuePair() { }

        public UnityKeyValuePair(K key, V value)
        {
            Key = key;
            Value = value;
        }

        public K Key { get; set; }

        public virtual V Value { get; set; }
    }

    [Serializable]
    public class UnityNameValuePair<V> : UnityKeyValuePair<string, V>
    {
        public UnityNameValuePair(string key, V value) : base(key, value) { }
    }

    /// <summary>A dictionary kept as a serializable list of pairs; subclasses say how the list is held.</summary>
    [Serializable]
    public abstract class UnityDictionary<V>
    {
        protected abstract List<UnityKeyValuePair<string, V>> KeyValuePairs { get; set; }

        protected abstract void SetKeyValuePair(string key, V value);

        public V this[string key]
        {
            get
            {
                V value;
                if (!TryGetValue(key, out value))
                    throw new KeyNotFoundException(key);
                return value;
            }
            set
            {
                // Reading the pairs first lets the subclass create its list before it is written.
                if (KeyValuePairs != null)
                    SetKeyValuePair(key, value);
            }
        }

        public bool TryGetValue(string key, out V value)
        {
            foreach (UnityKeyValuePair<string, V> pair in KeyValuePairs)
                if (pair.Key == key)
                {
                    value = pair.Value;
                    return true;
                }
            value = default(V);
            return false;
        }
    }

    /// <summary>The SDK's JSON value type; only held in a field here.</summary>
    public class JSONObject { }
}
