using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.ETL.Core
{
    /// <>
    /// A stateful plugin that maintains shoulder data between jobs or Runs.
    /// </>
    public class ShoulderManager : JobAssistant, IShoulderDataReader
    {
        /// <summary>
        /// Serialized as the persisted shoulder state; the lookup below is rebuilt from this list,
        /// so only entries here survive a reload.
        /// </summary>
        [XmlArray(ElementName = "ShoulderDataList")]
        public List<ShoulderData> ShoulderDataList { get; set; }

        /// <summary>
        /// Passed to ShoulderDataKeyGenerator at construction; the generator keeps the value
        /// set by the last constructor run.
        /// </summary>
        private ShoulderDataKeyOptionType KeyType { get; set; }

        public ShoulderManager() // parameterless constructor
        {
            ShoulderDataList = new List<ShoulderData>();
            shoulderDataLookup = new Dictionary<String, Dictionary<String, ShoulderData>>();
            KeyType = ShoulderDataKeyOptionType.SQStartNames;
            // The key type is set on the generator statically, so it applies to every
            // ShoulderManager in the process.
            ShoulderDataKeyGenerator.KeyType = KeyType;
        }

        //use this constructor to create and use Shouldermanager with current app configuration
        public ShoulderManager(ShoulderDataKeyOptionType keyType): this() 
        {
                KeyType = keyType;
                ShoulderDataKeyGenerator.KeyType = KeyType;
        }


        /// <summary>
        /// Outer key is the owner (module), inner key is the generated pair key; the values are the
        /// same objects held in ShoulderDataList.
        /// </summary>
        private Dictionary<String,Dictionary<String,ShoulderData>> shoulderDataLookup;

        private bool isLookupBuilt = false;
        
        /// <summary>
        /// On duplicate owner and key, the later list entry wins, because of the assignment after
        /// the existence checks.
        /// </summary>
        private void BuildLookup()
        {
            shoulderDataLookup.Clear();
            foreach(ShoulderData sd in ShoulderDataList)
            {
                String id = ShoulderDataKeyGenerator.GenerateKey(sd);
                if (!shoulderDataLookup.ContainsKey(sd.Owner))
                {
                    Dictionary<String, ShoulderData> map = new Dictionary<string, ShoulderData>();
                    map.Add(id, sd);
                    shoulderDataLookup.Add(sd.Owner, map);
                }

                if (!shoulderDataLookup[sd.Owner].ContainsKey(id))
                {
                    shoulderDataLookup[sd.Owner].Add(id, sd);
                }
                shoulderDataLookup[sd.Owner][id] = sd;
            }
            isLookupBuilt = true;
        }

        /// <>
        /// Gets the name of the module, this pair data, this source, this quantity.
        /// </>
        /// <returns>The name of the module, this pair data, this source, this quantity.</returns>
        public TVTuple GetShoulderDataFor(String module, SQData pair, String source, String quantity)
        {
            // The key is built from the pair's position counter key, so a pair whose
            // PositionCounter is null throws here.
            String key = ShoulderDataKeyGenerator.GenerateKey(pair.PositionCounter.Key, source, quantity);
            lock (this)
            {
                // The lookup is built lazily on first read so that a list filled by
                // deserialization is indexed before use.
                if (!isLookupBuilt)
                {
                    BuildLookup();
                }

                if (shoulderDataLookup.ContainsKey(module))
                {
                    if (shoulderDataLookup[module].ContainsKey(key))
                    {
                        return shoulderDataLookup[module][key].Tuple;
                    }
                }
            }
            // Null means no shoulder value is recorded for this module and pair.
            return null;
        }

        /// <>
        /// Sets the last TVTuple of this pair data, this source, this quantity.
        /// </>
        /// <param name="module">The name of the module.</param>
        /// <param name="source">The source name.</param>
        /// <param name="quantity">The pair's quantity name.</param>
        /// <param name="pair">The SQData.</param>
        /// <exception cref="ApplicationException">Cannot set shoulder data. The pair or its collection of data records was invalid</exception>
        public void SetShoulderDataFor(String module, String source, String quantity, SQData pair)
        {
            // Validate pair
            if ((pair == null) || (pair.Tuples == null) || (pair.Tuples.Count == 0))
            {
                // An empty tuple list is rejected because the last tuple is taken as the shoulder
                // value.
                throw new ApplicationException("Cannot set shoulder data. The pair or its collection of data records was invalid or empty.");
            }
            SetShoulderDataFor(module, source, quantity, pair, pair.Tuples[pair.Tuples.Count - 1]);
        }

        /// <>
        /// Sets this TVTuple of this pair data, this source, this quantity.
        /// </>
        /// <param name="module">The name of the module.</param>
        /// <param name="source">The source name.</param>
        /// <param name="quantity">The pair's quantity name.</param>
        /// <param name="pair">The SQData.</param>
        /// <param name="tuple">The SQData tuple to use as shoulder data.</param>
        private void SetShoulderDataFor(String module, String source, String quantity, SQData pair, TVTuple tuple)
        {
            // The lookup is not built here; a set before any get can add entries beside
            // deserialized ones with the same key.
            String key = ShoulderDataKeyGenerator.GenerateKey(pair.PositionCounter.Key, source, quantity);
            lock (this)
            {
                if (!shoulderDataLookup.ContainsKey(module))
                {
                    Dictionary<String, ShoulderData> map = new Dictionary<string, ShoulderData>();
                    shoulderDataLookup.Add(module, map);
                }
                if (!shoulderDataLookup[module].ContainsKey(key))
                {
                    // A copy of the tuple is stored so later changes to the pair's data do not
                    // alter the saved value. With caller keys the key is stored too, so that
                    // BuildLookup finds the entry under it after a reload.
                    ShoulderData sd = new ShoulderData(module, source, quantity, new TVTuple(tuple)) { Key = ShoulderDataKeyGenerator.DoesCallerProvideKey ? key : string.Empty };
                    shoulderDataLookup[module].Add(key, sd);
                    ShoulderDataList.Add(sd);
                }
                shoulderDataLookup[module][key].Tuple = new TVTuple(tuple);
            }
        }

    }
}
