/*
 * Holds a set of flags that say which measurement properties are enabled, plus a quantity value
 * and an aggregation type, all set through two constructors and exposed as settable properties.
 */
using System.Globalization;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
    public class MeasurementTripleStoreOptions
    {
        /// <summary>
        /// Chains to the full constructor with an empty quantity value, the cumulative and
        /// aggregation flags off, and average aggregation.
        /// </summary>
        public MeasurementTripleStoreOptions(bool isSetQuantityEnabled, bool isSetEngineeringNameEnabled, bool isSetDescriptiveNameEnabled) :
            this(isSetQuantityEnabled, string.Empty, isSetEngineeringNameEnabled, isSetDescriptiveNameEnabled, false, false, MeasurementAggregationType.average)
        {
        }

        /// <summary>
        /// Copies each argument into its property without checks, so a null quantity value is
        /// stored as given.
        /// </summary>
        public MeasurementTripleStoreOptions(bool isSetQuantityEnabled, string quantityObjectValue, bool isSetEngineeringNameEnabled, bool isSetDescriptiveNameEnabled, bool isSetCumulativePropertyEnabled, bool isSetAggregationEnabled, MeasurementAggregationType aggregationType)
        {
            this.IsSetQuantityEnabled = isSetQuantityEnabled;
            this.QuantityObjectValue = quantityObjectValue;
            this.IsSetEngineeringNameEnabled = isSetEngineeringNameEnabled;
            this.IsSetDescriptiveNameEnabled = isSetDescriptiveNameEnabled;
            this.IsSetCumulativePropertyEnabled = isSetCumulativePropertyEnabled;
            this.IsSetAggregationEnabled = isSetAggregationEnabled;
            this.AggregationType = aggregationType;
        }

        public bool IsSetQuantityEnabled { get; set; }
        public string QuantityObjectValue { get; set; }
        public bool IsSetEngineeringNameEnabled { get; set; }
        public bool IsSetDescriptiveNameEnabled { get; set; }
        public bool IsSetCumulativePropertyEnabled { get; set; }
        public bool IsSetAggregationEnabled { get; set; }
        public MeasurementAggregationType AggregationType { get; set; }
        /// <summary>
        /// Yields the enum member's name, such as "average" for the short constructor's default,
        /// using invariant culture rather than the current one.
        /// </summary>
        public string AggregationTypeAsString => System.Convert.ToString(this.AggregationType, CultureInfo.InvariantCulture);
    }
}
