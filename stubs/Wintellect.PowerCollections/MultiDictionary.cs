// Stand-in for PowerCollections' MultiDictionary, written for this program: a key maps to a collection of values.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Wintellect.PowerCollections
{
    public class MultiDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, ICollection<TValue>>>
    {
        private readonly Dictionary<TKey, List<TValue>> _Dictionary = new Dictionary<TKey, List<TValue>>();
        private readonly bool _AllowDuplicateValues;

        public MultiDictionary(bool allowDuplicateValues)
        {
            _AllowDuplicateValues = allowDuplicateValues;
        }

        public void Add(TKey key, TValue value)
        {
            List<TValue> values;
            if (!_Dictionary.TryGetValue(key, out values))
            {
                values = new List<TValue>();
                _Dictionary.Add(key, values);
            }
            if (_AllowDuplicateValues || !values.Contains(value))
            {
                values.Add(value);
            }
        }

        public bool ContainsKey(TKey key)
        {
            return _Dictionary.ContainsKey(key);
        }

        /// <summary>
        /// The values stored under the key; an empty collection for an unknown key.
        /// </summary>
        public ICollection<TValue> this[TKey key]
        {
            get
            {
                List<TValue> values;
                // An unknown key gets a new list that is never stored, so adding to it stores
                // nothing, unlike PowerCollections, whose indexer returns a view that adds under
                // the key.
                return _Dictionary.TryGetValue(key, out values) ? values : new List<TValue>();
            }
        }

        /// <summary>
        /// Every value under every key.
        /// </summary>
        public ICollection<TValue> Values
        {
            // A snapshot copy here, unlike PowerCollections' live view.
            get { return _Dictionary.Values.SelectMany(values => values).ToList(); }
        }

        public void Clear()
        {
            _Dictionary.Clear();
        }

        public IEnumerator<KeyValuePair<TKey, ICollection<TValue>>> GetEnumerator()
        {
            return _Dictionary.Select(pair => new KeyValuePair<TKey, ICollection<TValue>>(pair.Key, pair.Value)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
