/*
 * Stores dictionary contents as two parallel public lists that a serializer can handle, and
 * answers lookups through a Dictionary built from those lists on first access. The cached
 * dictionary is never rebuilt, so changes to the lists after that first lookup are not seen.
 * Repeated keys make the build throw, and each key needs a value at the same index.
 */
using System;
using System.Collections.Generic;

namespace WeldaTix.Internal
{
    [Serializable]
    internal class SerializeableDictionary<K,V> where K : class where V : class
    {
        public List<K> keys = new List<K>();
        public List<V> values = new List<V>();

        Dictionary<K, V> _dict;

        Dictionary<K, V> dict
        {
            get
            {
                if (_dict == null)
                {
                    _dict = new Dictionary<K, V>();

                    for (int i = 0; i < keys.Count; i++)
                    {
                        _dict.Add(keys[i], values[i]);
                    }
                }

                return _dict;
            }
        }

        public SerializeableDictionary(List<Pair<K,V>> data)
        {
            foreach(Pair<K,V> pair in data)
            {
                keys.Add(pair.first);
                values.Add(pair.second);
            }
        }

        public V this[K key]
        {
            get { return dict[key]; }
        }

        public bool ContainsKey(K key)
        {
            return dict.ContainsKey(key);
        }

        public Dictionary<K,V>.ValueCollection Values
        {
            get
            {
                return dict.Values;
            }
        }

        public int Count { get { return dict.Count; } }
    }
}
