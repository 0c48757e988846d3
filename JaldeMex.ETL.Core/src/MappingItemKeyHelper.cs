using System;
using System.Text;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// A collection of static methods useful for retrieving values that are reliably unique ID values, 
    /// using fields defined in given mapping item objects.
    /// </summary>
    public static class MappingItemKeyHelper
    {
        /// <summary>
        /// Retrieve a unique identifier for the given source-quantity mapping, based on the fields defined in that object.
        ///  This is useful for dictionaries that use key-value pairs to determine whether a mapping is a duplicate.
        /// </summary>
        /// <param name="sm">The sourceMapping to inspect for unique information.</param>
        /// <param name="qm">The quantityMapping to inspect for unique information.</param>
        /// <returns>A unique key containing the StartName value of the given parameters.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when sm or qm is <c>null</c>.</exception>
        public static string GetPairKey(SourceMapping sm, QuantityMapping qm)
        {
            if (sm == null)
            {
                throw new ArgumentNullException("sm");
            }
            if (qm == null)
            {
                throw new ArgumentNullException("qm");
            }

            // Two mappings with the same start names give the same key whatever their other
            // fields. With "A" and "kWh" the key is "A:::kWh".
            return MakeKey(sm.StartName, qm.StartName);
        }

        /// <summary>
        /// Retrieve a unique identifier for the given source-quantity mapping, based on the fields defined in that object.
        ///  This is useful for dictionaries that use key-value pairs to determine whether a mapping is a duplicate.
        /// </summary>
        /// <param name="pair">A pairing of Source and Quantity data objects. The Source and Quantity
        /// properties contained in this pair will also be inspected individually.</param>
        /// <param name="useStartNames"> if set to <c>true</c> then fields <see cref="SQData.Source"/> and <see cref="SQData.Quantity"/> <see cref="Resource.StartName"/> property is used as input else the values of the 
        /// corresponding <see cref="SQData.Source"/> and <see cref="SQData.Quantity"/> <see cref="Resource.ResourceName"/> property is used as input to the key generator.</param>
        /// <returns>A unique key containing the name values of the given parameters - Start Names or ResourceName values
        /// depending on value of <c>useStartNames</c>, or a blank-string if the given pair fails a null/empty check.</returns>
        public static string GetPairKey(SQData pair, bool useStartNames)
        {
            // Unlike the overload above, this one returns an empty string instead of throwing, so
            // callers must treat an empty key as "no key".
            if (pair == null
                || pair.Source == null || pair.Quantity == null)
            {
                return String.Empty;
            }

            // Only the fields chosen by useStartNames must be non-blank; the other pair of names
            // is not checked.
            if (useStartNames &&
                (String.IsNullOrWhiteSpace(pair.Source.StartName) ||
                String.IsNullOrWhiteSpace(pair.Quantity.StartName)))
            {
                return String.Empty;
            }

            if (!useStartNames &&
                (String.IsNullOrWhiteSpace(pair.Source.ResourceName) ||
                String.IsNullOrWhiteSpace(pair.Quantity.ResourceName)))
            {
                return String.Empty;
            }

            if (useStartNames)
            {
                return MakeKey(pair.Source.StartName, pair.Quantity.StartName);
            }

            return MakeKey(pair.Source.ResourceName, pair.Quantity.ResourceName);
        }

        /// <summary>
        /// Retrieve a unique identifier for the given source-quantity mapping, based on the fields defined in that object.
        ///  This is useful for dictionaries that use key-value pairs to determine whether a mapping is a duplicate.
        /// </summary>
        /// <param name="source">The sourceMapping to inspect for unique information.</param>
        /// <param name="quantity">The quantityMapping to inspect for unique information.</param>
        /// <param name="useOldResourceNames"> Use Old Resource Name value or Resource Name value.</param>
        /// <returns>A unique key containing the ResourceName or OldResourceName value of the given parameters - <c> OldResourceName</c> or <c> ResourceName</c>
        /// depending on value of <c>useOldResourceName</c>, or a blank-string if the given pair fails a null/empty check.</returns>
        public static string GetPairKey(DataResource source, DataResource quantity, bool useOldResourceNames)
        {
            // Null or blank names give an empty string; no exception is thrown.
            if (source == null || quantity == null)
                return String.Empty;

            if (useOldResourceNames &&
                (String.IsNullOrWhiteSpace(source.OldResourceName) ||
                String.IsNullOrWhiteSpace(quantity.OldResourceName)))
            {
                return String.Empty;
            }
            if (!useOldResourceNames &&
                (String.IsNullOrWhiteSpace(source.ResourceName) ||
                String.IsNullOrWhiteSpace(quantity.ResourceName)))
            {
                return String.Empty;
            }

            if (useOldResourceNames)
            {
                return MakeKey(source.OldResourceName, quantity.OldResourceName);
            }
            
            return MakeKey(source.ResourceName, quantity.ResourceName);
        }

        /// <summary>
        /// Retrieve a unique identifier for the given source mapping, based on the fields defined in that object.
        /// This is useful for dictionaries that use key-value pairs to determine whether a mapping is a duplicate.
        /// </summary>
        /// <param name="sm">The sourceMapping to inspect for unique information.</param>
        /// <returns>A unique key containing the "StartName value" of the given parameter.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when sm value is <c>null</c>.</exception>
        public static string GetSourceKey(SourceMapping sm)
        {
            if (sm == null)
            {
                throw new ArgumentNullException("sm");
            }

            // The key is the raw StartName, so it may be null or empty.
            return sm.StartName;
        }

        /// <summary>
        /// Retrieve a unique identifier for the given quantity mapping, based on the fields defined in that object.
        /// This is useful for dictionaries that use key-value pairs to determine whether a mapping is a duplicate.
        /// </summary>
        /// <param name="qm">The quantityMapping to inspect for unique information.</param>
        /// <returns>A unique key containing the "StartName" value of the given parameter.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when qm value is <c>null</c>.</exception>
        public static string GetQuantityKey(QuantityMapping qm)
        {
            if (qm == null)
            {
                throw new ArgumentNullException("qm");
            }

            return qm.StartName;
        }

        /// <summary>
        /// A name that itself contains ":::" can make two different pairs give the same key:
        /// ("a:::b","c") and ("a","b:::c") both give "a:::b:::c".
        /// </summary>
        private static string MakeKey(string input1, string input2)
        {
            StringBuilder keyGenerator = new StringBuilder();
            keyGenerator.Append(input1);
            keyGenerator.Append(":::");
            keyGenerator.Append(input2);

            return keyGenerator.ToString();
        }
    }
}
