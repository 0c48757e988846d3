using System;
using System.Data;
using System.Globalization;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification.ResourceLookup;

namespace JaldeMex.ETL.Core.Common.DataResourceMapping.NameMappers
{
    /// <summary>
    /// Mapping key provider for data logged by the EGX300 file extract: a logged value is identified
    /// by its register address, which ION_Network keeps as the measurement address (the derived
    /// "IONHandle" column that IONNetworkDAO.GetIASMeasurementAddressInfoByDeviceName adds). That
    /// address is the key the source/measurement pairs are grouped under.
    /// </summary>
    public class TwidoToSpmTopicMapping : IIonSQPairMappingKeyProvider
    {
        /// <summary>
        /// Returns false (key -1) for rows that cannot be loaded against: a missing row or column, a
        /// null source or measurement, or a handle below zero (the address in Segment2 was not a
        /// valid hexadecimal number).
        /// </summary>
        public bool GetMappingKey(out int mappingKey, DataRow measurementAddressRow, string lookupKeyForMeasurementIDColumn, string ionHandleColumnName, string ionSourceIdColumnName)
        {
            mappingKey = -1;
            if (measurementAddressRow == null || measurementAddressRow.Table == null)
            {
                return false;
            }

            // The measurement column is named through the table's extended properties, like the
            // other IAS_MeasurementAddress columns.
            DataTable table = measurementAddressRow.Table;
            string measurementIdColumnName = Convert.ToString(table.ExtendedProperties[lookupKeyForMeasurementIDColumn], CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(measurementIdColumnName))
            {
                measurementIdColumnName = lookupKeyForMeasurementIDColumn;
            }

            foreach (string columnName in new[] { ionHandleColumnName, measurementIdColumnName, ionSourceIdColumnName })
            {
                if (string.IsNullOrEmpty(columnName) || !table.Columns.Contains(columnName) || measurementAddressRow.IsNull(columnName))
                {
                    return false;
                }
            }

            int handle = Convert.ToInt32(measurementAddressRow[ionHandleColumnName], CultureInfo.InvariantCulture);
            if (handle < 0)
            {
                return false;
            }

            mappingKey = handle;
            return true;
        }
    }
}
