/*
 * Keeps a job's named position counters in a list that is serialized with the job, and in a
 * key-to-counter dictionary that is excluded from XML and filled from that list on demand. The
 * indexer, add and delete first fill the dictionary when it is empty, so counters loaded through
 * the list setter can be found. The keyword and exact searches read the dictionary as it stands
 * and do not fill it. Adding a known key returns the existing counter instead of adding a
 * duplicate. PositionCounter itself is a serializable pair of key and value strings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace JaldeMex.ETL.Core
{
    public class PositionManager : JobAssistant, IPositionCounterTaskHelper
    {
        public PositionManager()
        {
            positionCounters = new List<PositionCounter>();
            positionCountersCache = new Dictionary<string, PositionCounter>();
        }

        /// <summary>
        /// Both collections are emptied together, so the dictionary keeps no entries for counters
        /// that are gone from the list.
        /// </summary>
        public void Clear()
        {
            positionCounters.Clear();
            positionCountersCache.Clear();

        }
        
        private List<PositionCounter> positionCounters;

        /// <summary>
        /// The setter leaves the dictionary untouched, and a later lookup rebuilds it from the new
        /// list only when it is empty.
        /// </summary>
        public List<PositionCounter> PositionCounters
        {
            get { return positionCounters; }
            set { positionCounters = value; }
        }

        private Dictionary<string, PositionCounter> positionCountersCache;

        [XmlIgnore]
        public Dictionary<string, PositionCounter> PositionCounterDictionary
        {
            // On every read, this getter adds any list counter whose key is missing, whether or
            // not the dictionary is empty, and then returns the live dictionary.
            get { PopulatePositionCounterDictionary(); return positionCountersCache; }
            set { positionCountersCache = value; }
        }

        private GroupPositionTracker groupPositionCounterInfo = new GroupPositionTracker();

        public GroupPositionTracker GroupPositionCounterInfo
        {
            get { return groupPositionCounterInfo; }
            set { groupPositionCounterInfo = value; }
        }

        public PositionCounter this[string index]
        {
            get
            {
                PopulateCache();
                // An unknown key gives null rather than an exception.
                return positionCountersCache.ContainsKey(index) ? positionCountersCache[index] : null;
            }
        }

        /// <summary>
        /// For a known key the stored counter is returned and value is ignored, so adding ("A","5")
        /// after ("A","1") returns the counter that holds "1".
        /// </summary>
        public PositionCounter AddPositionCounter(string key, string value)
        {
            PopulateCache();
            PositionCounter pc;
            if (positionCountersCache.ContainsKey(key))
            {
                pc = positionCountersCache[key];
            }
            else
            {
                pc = new PositionCounter(key, value);
                positionCounters.Add(pc);
                positionCountersCache.Add(key, pc);
            }
            return pc;
        }

        private void PopulateCache()
        {
            // A non-empty dictionary counts as filled, so counters added straight to the list
            // afterward are not picked up here.
            if (positionCountersCache.Count > 0) { return; }
            PopulatePositionCounterDictionary();
        }

        private void PopulatePositionCounterDictionary()
        {
            foreach (PositionCounter pc in positionCounters)
            {
                // Null entries and counters with an empty key, such as those built by the
                // parameterless constructor, are never indexed.
                if (pc == null || string.IsNullOrEmpty(pc.Key))// zero size is possible
                {
                    continue;
                }
                // When the list holds duplicate keys, the first counter wins.
                if (!positionCountersCache.ContainsKey(pc.Key))
                {
                    positionCountersCache.Add(pc.Key, pc);
                }
            }
        }

        /// <summary>
        /// Fills the cache from the list first, as the indexer does, so a counter loaded with the
        /// job is found. A null key throws.
        /// </summary>
        public bool DeletePositionCounter(PositionCounter pc)
        {
            if (pc == null)
            {
                return false;
            }

            // The dictionary entry is found by key, but List.Remove drops the first element equal
            // to pc, which means the same reference because PositionCounter does not override
            // Equals.
            PopulateCache();
            bool deleted = false;
            string key = pc.Key;
            if (positionCountersCache.ContainsKey(key))
            {
                positionCountersCache.Remove(key);
                positionCounters.Remove(pc);
                deleted = true;
            }
            return deleted;
        }

        /// <>
        /// Looks for PositionCounter with matching Key with position counter cache
        /// </>
        public PositionCounter FindByKeyword(string phrase)
        {
            PositionCounter result = null;
            // The first key containing phrase wins, in dictionary enumeration order, and an empty
            // phrase matches any key.
            foreach (var kvp in this.positionCountersCache)
            {
                if (kvp.Key.Contains(phrase))
                {
                    result = kvp.Value;
                    break;
                }
            }
            return result;
        }

        /// <>
        /// Looks for PositionCounter with matching Key with position counter cache 
        /// </>
        public PositionCounter FindExact(string key)
        {
            PositionCounter result = null;
            // This is a linear scan with ordinal string equality, giving the same result as a key
            // lookup on the dictionary without filling it first.
            foreach (var kvp in this.positionCountersCache)
            {
                if (kvp.Key.Equals(key))
                {
                    result = kvp.Value;
                    break;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// A serializable key and value pair that names one position counter.
    /// </summary>
    public class PositionCounter
    {
        private string key = null;
        private string val = null;

        [XmlElement("Key")]
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        [XmlElement("Val")]
        public string Val
        {
            get { return val; }
            set { val = value; }
        }

        public PositionCounter()
        {
            // XmlSerializer needs this parameterless form, which starts both strings empty, and
            // the manager skips empty keys when indexing.
            key = string.Empty;
            val = string.Empty;
        }

        public PositionCounter(string key, string val)
        {
            this.key = key;
            this.val = val;
        }

        public override string ToString()
        {
            // Shows only the key, so the value is not visible in logs or lists.
            return Key;
        }

        /// <>
        /// Returns a clone copy of this object to which no references remain.
        /// </>
        public PositionCounter Clone()
        {
            // Strings are immutable, so the copy shares no mutable state with this one.
            return new PositionCounter(key, val);
        }
    }
}
