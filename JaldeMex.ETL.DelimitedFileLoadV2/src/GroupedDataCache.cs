/*
 * Groups the tuples of many source-quantity pairs by their UTC timestamp, so that rows can be
 * written for each point in time. Two flags pick one of four dictionaries. The simple form keeps
 * only nullable double values, and the detailed form keeps SourceQuantityAndTuple entries that
 * retain their origin. Each form exists as a SortedDictionary, enumerated in ascending time, or as
 * a plain Dictionary. The constructor creates only the active dictionary, PopulateCacheFromData
 * fills it when it is null or empty, the GetEnumerator methods expose it, and InvalidateCache
 * drops all four so the next populate rebuilds from scratch.
 */
using JaldeMex.ETL.Core;
using System;
using System.Collections.Generic;

namespace JaldeMex.ETL.DelimitedFileLoadV2
{
    public class GroupedDataCache
    {
        /// <summary>
        /// After construction only the field matching the current flags is non-null; the other
        /// three stay null.
        /// </summary>
        private IDictionary<DateTime, List<Nullable<double>>> _dataByTimestampUtc = null;
        private SortedDictionary<DateTime, List<Nullable<double>>> _dataByTimestampUtcSorted = null;
        private IDictionary<DateTime, List<SourceQuantityAndTuple>> _pairAndDataByTimestampUtc = null;
        private SortedDictionary<DateTime, List<SourceQuantityAndTuple>> _pairAndDataByTimestampUtcSorted = null;
        /// <summary>
        /// Every accessor reads the flags at call time, so changing them later through the setters
        /// points to a dictionary that may still be null.
        /// </summary>
        public GroupedDataCache(bool useSimpleDataStructure, bool isSortEnabled)
        {
            UseSimpleDataStructure = useSimpleDataStructure;
            IsSortEnabled = isSortEnabled;
            InitializeActiveCache();
        }
        public bool UseSimpleDataStructure { get; set; }
        public bool IsSortEnabled { get; set; }
        /// <summary>
        /// Nulls every dictionary, which makes IsActiveCacheNull true, so the next populate call
        /// re-creates and refills the active one.
        /// </summary>
        public void InvalidateCache()
        {
            _dataByTimestampUtc = null;
            _dataByTimestampUtcSorted = null;
            _pairAndDataByTimestampUtc = null;
            _pairAndDataByTimestampUtcSorted = null;
        }
        private bool IsActiveCacheNull()
        {
            return (GetActiveCacheDataStructure() == null);
        }
        /// <summary>
        /// Dictionary and SortedDictionary both implement the non-generic ICollection, so this
        /// reads their Count. A null cache counts as not empty here; IsActiveCacheNull covers that
        /// case.
        /// </summary>
        private bool IsActiveCacheEmpty()
        {
            System.Collections.ICollection activeCache = GetActiveCacheDataStructure() as System.Collections.ICollection;
            return (activeCache != null && activeCache.Count == 0);
        }
        /// <summary>
        /// Returns the entries of the sorted simple dictionary in ascending timestamp order, or
        /// null when that dictionary has not been created.
        /// </summary>
        public IEnumerator<KeyValuePair<DateTime, List<Nullable<double>>>> GetEnumeratorForActiveSimpleCache()
        {
            if (IsSortEnabled)
            {
                if (_dataByTimestampUtcSorted == null)
                {
                    return null;
                }
                else
                {
                    return _dataByTimestampUtcSorted.GetEnumerator();
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the detailed dictionary that matches the sort flag, in ascending time when
        /// sorted and in unspecified order otherwise. It returns null when that dictionary has not
        /// been created, so callers must check for null before MoveNext.
        /// </summary>
        public IEnumerator<KeyValuePair<DateTime, List<SourceQuantityAndTuple>>> GetEnumeratorForActiveDetailedCache()
        {
            if (IsSortEnabled)
            {
                if (_pairAndDataByTimestampUtcSorted == null)
                {
                    return null;
                }
                else
                {
                    return _pairAndDataByTimestampUtcSorted.GetEnumerator();
                }
            }
            else
            {
                if (_pairAndDataByTimestampUtc == null)
                {
                    return null;
                }
                else
                {
                    return _pairAndDataByTimestampUtc.GetEnumerator();
                }
            }
        }
        /// <summary>
        /// Creates a new empty dictionary for the current flag combination only, replacing any
        /// existing one for that combination.
        /// </summary>
        private void InitializeActiveCache()
        {
            if (IsSortEnabled)
            {
                if (UseSimpleDataStructure)
                {
                    _dataByTimestampUtcSorted = new SortedDictionary<DateTime, List<Nullable<double>>>();
                }
                else
                {
                    _pairAndDataByTimestampUtcSorted = new SortedDictionary<DateTime, List<SourceQuantityAndTuple>>();
                }
            }
            else
            {
                if (UseSimpleDataStructure)
                {
                    _dataByTimestampUtc = new Dictionary<DateTime, List<Nullable<double>>>();
                }
                else
                {
                    _pairAndDataByTimestampUtc = new Dictionary<DateTime, List<SourceQuantityAndTuple>>();
                }
            }
        }
        /// <summary>
        /// Maps the two flags to one field, so the null and empty checks inspect the dictionary
        /// selected by the current flags.
        /// </summary>
        private object GetActiveCacheDataStructure()
        {
            object activeCacheData = null;
            if (IsSortEnabled)
            {
                if (UseSimpleDataStructure)
                {
                    activeCacheData = _dataByTimestampUtcSorted;
                }
                else
                {
                    activeCacheData = _pairAndDataByTimestampUtcSorted;
                }
            }
            else
            {
                if (UseSimpleDataStructure)
                {
                    activeCacheData = _dataByTimestampUtc;
                }
                else
                {
                    activeCacheData = _pairAndDataByTimestampUtc;
                }
            }
            return activeCacheData;
        }
        /// <summary>
        /// Dispatches on UseSimpleDataStructure only; the add, set and lookup helpers handle the
        /// sort flag.
        /// </summary>
        public void PopulateCacheFromData(IEnumerable<SQData> pairs)
        {
            if (UseSimpleDataStructure)
            {
                PopulateSimpleDataCache(pairs);
            }
            else
            {
                PopulateDetailedDataCache(pairs);
            }
        }
        /// <summary>
        /// Runs only when the active dictionary is null or empty, so a second call without InvalidateCache
        /// leaves the existing data untouched.
        /// </summary>
        protected virtual void PopulateSimpleDataCache(IEnumerable<SQData> pairs)
        {
            if (IsActiveCacheNull() || IsActiveCacheEmpty())
            {
                // Re-creating here turns a null cache into an empty one, and swaps in a fresh
                // instance for an empty one.
                InitializeActiveCache();
                // A null sequence leaves an empty active cache rather than throwing; null pairs
                // and null tuples are skipped below.
                if (pairs == null)
                {
                    return;
                }
                foreach (var pair in pairs)
                {
                    if (pair == null)
                    {
                        continue;
                    }
                    // pair.Tuples is enumerated without a null check, so each non-null pair must
                    // supply a sequence.
                    foreach (var dataRecord in pair.Tuples)
                    {
                        if (dataRecord == null)
                        {
                            continue;
                        }
                        DateTime utc = dataRecord.Timestamp.TimestampUTC;
                        // A non-numeric record still takes a slot as null, which keeps the list
                        // length equal to the number of records at that timestamp. Example: pair A
                        // has tuples at t1 and t2, and pair B has a numeric tuple at t1 and a
                        // non-numeric one at t2. The cache ends with t1 holding [A1, B1] and t2
                        // holding [A2, null], each list in the order of the pairs in the input.
                        double? val = dataRecord.IsValueNumeric ? Convert.ToDouble(dataRecord.Val) : new Nullable<double>();
                        if (ActiveCacheContainsKey(utc))
                        {
                            // Reads the simple dictionaries directly; the key was just confirmed
                            // present, so the indexer finds it.
                            List<Nullable<double>> existingValues = IsSortEnabled ? _dataByTimestampUtcSorted[utc] : _dataByTimestampUtc[utc];
                            if (existingValues == null)
                            {
                                // A stored null list is replaced by a new list holding this value.
                                existingValues = new List<double?> { val };
                                SetValueInActiveSimpleCache(utc, existingValues);
                            }
                            else
                            {
                                existingValues.Add(val); 
                            }
                        }
                        else
                        {
                            AddItemToActiveSimpleCache(utc, new List<double?> { val });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Overwrites or inserts the list for a key, and refuses to run while the detailed form is
        /// active.
        /// </summary>
        private void SetValueInActiveSimpleCache(DateTime key, List<Nullable<double>> values)
        {
            if (!UseSimpleDataStructure)
            {
                throw new ApplicationException("Cannot add values to cache. Simple cache is not active.");
            }
            if (IsSortEnabled)
            {
                _dataByTimestampUtcSorted[key] = values;
            }
            else
            {
                _dataByTimestampUtc[key] = values;
            }
        }
        /// <summary>
        /// Uses Add, which throws if the key already exists, so callers check
        /// ActiveCacheContainsKey first.
        /// </summary>
        private void AddItemToActiveSimpleCache(DateTime key, List<Nullable<double>> values)
        {
            if (!UseSimpleDataStructure)
            {
                throw new ApplicationException("Cannot add values to cache. Simple cache is not active.");
            }
            if (IsSortEnabled)
            {
                _dataByTimestampUtcSorted.Add(key, values);
            }
            else
            {
                _dataByTimestampUtc.Add(key, values);
            }
        }
        private void SetValueInActiveDetailedCache(DateTime key, List<SourceQuantityAndTuple> value)
        {
            if (UseSimpleDataStructure)
            {
                throw new ApplicationException("Cannot add values to cache. The detailed cache is not active.");
            }
            if (IsSortEnabled)
            {
                _pairAndDataByTimestampUtcSorted[key] = value;
            }
            else
            {
                _pairAndDataByTimestampUtc[key] = value;
            }
        }
        private void AddItemToActiveDetailedCache(DateTime key, List<SourceQuantityAndTuple> value)
        {
            if (UseSimpleDataStructure)
            {
                throw new ApplicationException("Cannot add values to cache. The detailed cache is not active.");
            }
            if (IsSortEnabled)
            {
                _pairAndDataByTimestampUtcSorted.Add(key, value);
            }
            else
            {
                _pairAndDataByTimestampUtc.Add(key, value);
            }
        }
        /// <summary>
        /// Overridable. It dereferences the dictionary chosen by the flags without a null check, so
        /// InitializeActiveCache must have run first.
        /// </summary>
        protected virtual bool ActiveCacheContainsKey(DateTime utc)
        {
            if (UseSimpleDataStructure)
            {
                return (IsSortEnabled ? _dataByTimestampUtcSorted.ContainsKey(utc) : _dataByTimestampUtc.ContainsKey(utc));
            }
            else
            {
                return (IsSortEnabled ? _pairAndDataByTimestampUtcSorted.ContainsKey(utc) : _pairAndDataByTimestampUtc.ContainsKey(utc));
            }
        }
        protected virtual void PopulateDetailedDataCache(IEnumerable<SQData> pairs)
        {
            if (IsActiveCacheNull() || IsActiveCacheEmpty())
            {
                InitializeActiveCache();
                if (pairs == null)
                {
                    return;
                }
                foreach (var pair in pairs)
                {
                    if (pair == null)
                    {
                        continue;
                    }
                    foreach (var dataRecord in pair.Tuples)
                    {
                        if (dataRecord == null)
                        {
                            continue;
                        }
                        DateTime utc = dataRecord.Timestamp.TimestampUTC;
                        // Each record is wrapped with its pair's source and quantity, so rows
                        // grouped by time still show where each value came from.
                        SourceQuantityAndTuple sqt = new SourceQuantityAndTuple(pair.Source, pair.Quantity, dataRecord);
                        if (ActiveCacheContainsKey(utc))
                        {
                            List<SourceQuantityAndTuple> existingDataPairing = GetValueFromActiveDetailedCache(utc);
                            if (existingDataPairing == null)
                            {
                                this.AddItemToActiveDetailedCache(utc, new List<SourceQuantityAndTuple>() { sqt });
                            }
                            else
                            {
                                // Appends in pair order, so the list at a timestamp follows the
                                // input sequence of pairs.
                                existingDataPairing.Add(sqt);
                            }
                        }
                        else
                        {
                            AddItemToActiveDetailedCache(utc, new List<SourceQuantityAndTuple>() { sqt });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the indexer, which throws KeyNotFoundException for an absent key; it returns null
        /// only when the dictionary itself is null.
        /// </summary>
        private List<SourceQuantityAndTuple> GetValueFromActiveDetailedCache(DateTime utc)
        {
            List<SourceQuantityAndTuple> value = null;
            if (IsSortEnabled)
            {
                if (_pairAndDataByTimestampUtcSorted != null)
                {
                    value = _pairAndDataByTimestampUtcSorted[utc];
                }
            }
            else
            {
                if (_pairAndDataByTimestampUtc != null)
                {
                    value = _pairAndDataByTimestampUtc[utc];
                }
            }
            return value;
        }
    }
}
