using System;

namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// Information Object for storing shoulder-pair information.
	/// </summary>
	public class ShoulderData
	{
		#region Public Properties
		/// <summary>
		/// Owner
		/// </summary>
        public string Owner { get; set; }

		/// <summary>
		/// The Source in a pair.  These values are/should be the resource StartName.  The implementation
		/// of this class that we used is Extract Flat Tables, and we track the extract source(s), but this is the StartName.
		/// More generically, this is a key that will identify a certain set of shoulder data.
		/// </summary>
        public string Source { get; set; }

		/// <summary>
		/// The Quantity (or object) in a pair.  These values are/should be the resource StartName. 
		/// The implementation of this class that we used is Extract Flat Tables, and we track the extract source(s), but this is the StartName.
		/// More generically, this is a key that will identify a certain set of shoulder data.
		/// </summary>
        public string Quantity { get; set; }
		/// <summary>
		/// All of the data that makes up the tuple that needs to be interpolated or extrapolated.
		/// </summary>
        public TVTuple Tuple { get; set; }
        /// <summary>
        /// Key identifier of the shoulder data. Defaults to an empty string.
        /// </summary>
        public String Key { get; set; }
        /// <summary>
        /// Indicates how the key of the shoulder data is formed. Defaults to <see cref="ShoulderDataKeyOptionType.SQStartNames"/>.
        /// </summary>
        public ShoulderDataKeyOptionType KeyType { get; set; } 
		#endregion

        #region Constructors
            
        /// <summary>
        /// Construtor provided for taking key as caller input parameter along with <paramref name="owner"/> and <paramref name="tuple"/> 
        /// </summary>
        public ShoulderData(string owner, string key, TVTuple tuple) :
            this(owner, null, null, tuple)
        {
            // The chained constructor already set Tuple, so setting it again here changes nothing.
            // Source and Quantity stay null for a key-based entry.
            this.Tuple = tuple;
            this.Key = key;
            // This marks the entry as built from a caller key, not from names.
            this.KeyType = ShoulderDataKeyOptionType.Key;
        }

        /// <summary>
        /// Construtor provided for taking key as combination of <paramref name="source"/> and <paramref name="quantity"/> along with <paramref name="owner"/> and <paramref name="tuple" /> 
        /// </summary>
        public ShoulderData(string owner, string source, string quantity, TVTuple tuple)
        {
            this.Owner = owner;
            this.Source = source;
            this.Quantity = quantity;
            this.Tuple = tuple;
            // An entry built from a source and a quantity has no stored key;
            // ShoulderDataKeyGenerator builds it from those two names.
            Key = string.Empty;
            this.KeyType = ShoulderDataKeyOptionType.SQStartNames;
        }

        /// <summary>
        /// Default constructor that will enable object initialization
        /// </summary>
        public ShoulderData()
        {
            this.Owner = string.Empty;
            this.Source = string.Empty;
            this.Quantity = string.Empty;
            this.Tuple = null;
            this.Key = String.Empty;
            this.KeyType = ShoulderDataKeyOptionType.SQStartNames;
        }
        #endregion

    }
}
