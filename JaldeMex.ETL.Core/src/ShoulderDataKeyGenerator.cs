using System;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Utility that helps in generating key for <see cref="ShoulderData" />.
    /// </summary>
    public static class ShoulderDataKeyGenerator
    {
        #region Private and Internal Members

        /// <summary>
        /// Format for pair key
        /// </summary>
        private const string FORMAT_PAIR_KEY = "{0}{1}";
        /// <summary>
        /// This static field is shared by the whole process, and every GenerateKey call reads it,
        /// not the KeyType of each entry. Changing it changes the keys for all existing data.
        /// </summary>
        public static ShoulderDataKeyOptionType KeyType = ShoulderDataKeyOptionType.SQStartNames;

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a value indicating whether caller provides key while constructing <see cref="ShoulderData" />.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [does caller provide key]; otherwise, <c>false</c>.
        /// </value>
        public static Boolean DoesCallerProvideKey
        {
            get { return KeyType.Equals(ShoulderDataKeyOptionType.Key) ? true : false; }
        }

        /// <summary>
        /// Generates the key for 
        /// </summary>
        /// <param name="key" /> the caller provided key.
        /// <param name="source" /> the key of the source resource.
        /// <param name="quantity" /> the key of the quantity resource.
        public static String GenerateKey(String key, String source, String quantity)
        {
            // The names are joined with no separator, so ("ab","c") and ("a","bc") both give
            // "abc". Null names turn into empty strings.
            return DoesCallerProvideKey ? (key) : String.Format(FORMAT_PAIR_KEY, source, quantity);
        }

        /// <summary>
        /// Gets the key for shoulder data.
        /// </summary>
        /// <param name="shoulderDataEntry">The shoulder data entry.</param>
        /// <returns><see cref="String" /> that represents <see cref="ShoulderData.Key" /></returns>
        public static string GenerateKey(ShoulderData shoulderDataEntry)
        {
            // The entry's own KeyType is ignored; only the static KeyType decides which form is
            // used.
            return GenerateKey(shoulderDataEntry.Key, shoulderDataEntry.Source, shoulderDataEntry.Quantity);
        }

        #endregion
    }
}
