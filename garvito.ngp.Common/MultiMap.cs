/*
 * Maps each key to a HashSet, so a key holds each distinct value once. Add creates the set on the
 * first value for a key. Removing a key's last value also drops the key, so keys added and removed
 * through these methods never keep an empty set. Merge copies every key/value pair of another map
 * through Add. GetValues hands out the stored set itself, so changing that set changes the map.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.Common
{
    public class MultiMap<TKey, TValue> : Dictionary<TKey,HashSet<TValue>>
    {
        public MultiMap()
        {
        }
        
        public void Add(TKey key, TValue value)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            
            HashSet<TValue> valueList = null;
            if (!TryGetValue(key, out valueList))
            {
                valueList = new HashSet<TValue>();
                // base.Add reaches Dictionary's Add for the new set rather than this overload.
                base.Add(key, valueList);
            }
            
            // HashSet.Add ignores a value already present, so adding a duplicate leaves the map
            // unchanged.
            valueList.Add(value);
        }
        
        public bool ContainsValue(TKey key, TValue value)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            bool retVal = false;
            HashSet<TValue> valueList = null;
            if (TryGetValue(key, out valueList))
            {
                retVal = valueList.Contains(value);
            }
            return retVal;
        }
        
        public bool Remove(TKey key, TValue value)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            bool retVal = false;
            HashSet<TValue> valueList = null;
            if (TryGetValue(key, out valueList))
            {
                retVal = valueList.Remove(value);
                // For example, removing "x" from a key whose set is {"x"} leaves it empty, so the
                // key goes too; Remove(key) here is Dictionary's single-argument Remove.
                if (valueList.Count <= 0)
                {
                    Remove(key);
                }
            }
            return retVal;
        }

        public void Merge(MultiMap<TKey,TValue> toMergeWith)
        {
            // A null map merges as nothing.
            if (null == toMergeWith)
                return;

            foreach (KeyValuePair<TKey, HashSet<TValue>> kvp in toMergeWith)
            {
                foreach (var t in kvp.Value)
                    Add(kvp.Key, t);
            }
        }

        /// <summary>
        /// Return hashset or null
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="returnEmptySet">When no value return empty set instead null</param>
        /// <returns>Set of values</returns>
        public HashSet<TValue> GetValues(TKey key, bool returnEmptySet)
        {
            // Unlike the other methods, a null key reaches TryGetValue directly. The fresh empty
            // set for a missing key is not stored, so values added to it are lost.
            HashSet<TValue> set = null;
            if (this.TryGetValue(key, out set) == false && returnEmptySet)
            {
                set = new HashSet<TValue>();
            }
            return set;
        }
    }
}
