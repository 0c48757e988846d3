using System.Collections.Generic;

namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// The Fields that represent the columns of a Mapping Configuration Spreadsheet/CSV.
	/// </summary>
	public static class MappingConfigurationFields
	{
        /// <summary>
        /// The column representing the 'Tag' field
        /// </summary>
        public const string TagFieldKey = "TagFieldKey";

        /// <summary>
        /// The column representing the 'Source' field
        /// </summary>
        public const string SourceFieldKey = "SourceFieldKey";

        /// <summary>
        /// The column representing the 'Quantity' field
        /// </summary>
        public const string QuantityFieldKey = "QuantityFieldKey";

        /// <summary>
        /// The column representing the 'ExtractTag' field
        /// </summary>
        public const string ExtractTagFieldKey = "ExtractTagFieldKey";

        /// <summary>
        /// The column representing the 'ExtractSource' field
        /// </summary>
        public const string ExtractSourceFieldKey = "ExtractSourceFieldKey";

        /// <summary>
        /// The column representing the 'ExtractQuantity' field
        /// </summary>
        public const string ExtractQuantityFieldKey = "ExtractQuantityFieldKey";

        /// <summary>
        /// The column representing the 'LoadSource' field
        /// </summary>
        public const string LoadSourceFieldKey = "LoadSourceFieldKey";

        /// <summary>
        /// The column representing the 'LoadQuantity' field
        /// </summary>
        public const string LoadQuantityFieldKey = "LoadQuantityFieldKey";

        /// <summary>
        /// The column representing the 'LoadTag' field
        /// </summary>
        public const string LoadTagFieldKey = "LoadTagFieldKey";

        /// <summary>
        /// The column representing the 'Timezone'
        /// </summary>
        public const string TimeZoneFieldKey = "TimeZoneFieldKey";

        /// <summary>
        /// The column representing the 'ScaleFactor'
        /// </summary>
        public const string ScalingFieldKey = "ScalingFieldKey";

        /// <summary>
        /// Returns the default mapping field names dictionary.
        /// </summary>
        /// <returns>The default mapping field names dictionary.</returns>
        public static IDictionary<string, string> GetDefaultMappingFieldNamesByKey()
        {
            // TagFieldKey, SourceFieldKey and QuantityFieldKey have no default display name, so a
            // lookup of them in this dictionary throws.
            var mappingFields = new Dictionary<string, string>();
            // A new dictionary is built on every call, so callers may change it without affecting
            // other callers.
            mappingFields.Add(ExtractTagFieldKey, "Source Tag");
            mappingFields.Add(ExtractSourceFieldKey, "Extract Source");
            mappingFields.Add(ExtractQuantityFieldKey, "Extract Quantity");
            mappingFields.Add(LoadSourceFieldKey, "Load Source");
            mappingFields.Add(LoadQuantityFieldKey, "Load Quantity");
            mappingFields.Add(LoadTagFieldKey, "Load Tag");
            mappingFields.Add(TimeZoneFieldKey, "Time Zone");
            mappingFields.Add(ScalingFieldKey, "Scale");
            return mappingFields;
        }

		/// <summary>
		/// Labels and Constant names
		/// </summary>
        public static readonly string Source = JaldeMex.ETL.Core.Resources.Source;

        /// <summary>
        /// These are read from the resources when the class first initialises, so they follow the
        /// UI culture at that moment.
        /// </summary>
        public static readonly string Quantity = JaldeMex.ETL.Core.Resources.Quantity;

        public static readonly string Tag = JaldeMex.ETL.Core.Resources.Tag;
	}
}
