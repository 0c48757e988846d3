/*
 * Holds one data-log reading made of two parts: stamp info (source ID and UTC timestamp, plus an
 * optional fraction of a second) and value info (quantity ID and numeric value). Either part can
 * be filled by the constructors or by the two Set methods. The Contains checks report which parts
 * are present. ConvertToDataLog2Row builds a row only when both parts are complete, using the four
 * columns from CreateDataLog2TableSchema; FractionOfASecond is not written to that row.
 */
using System;
using System.Data;

namespace JaldeMex.ETL.Common.StruxurewarePowerMonitoringUtilities
{
    public class IonEnterpriseDataLogRecord
    {
        private System.Nullable<int> _sourceId;
        private System.Nullable<short> _quantityId;
        private System.Nullable<DateTime> _timestampUtc;
        private System.Nullable<Double> _value;
        private System.Nullable<float> _timestampFractionOfASecond;
        
        /// <summary>
        /// Every Time a value is assigned to _value
        /// this arg is set to true.
        /// This bool is used to determine if an arg
        /// value that is null  has been set.
        /// Ex. _value to zero.
        /// </summary>
        private bool _hasValueBeenSet = false;

        public IonEnterpriseDataLogRecord()
        {
        }

        /// <summary>
        /// Create a DataLog row with all essential DataLog Stamp infromation
        /// and combines that with all essential Data Log information
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="quantityId"></param>
        /// <param name="timestampUtc"></param>
        /// <param name="numericValue"></param>
        public IonEnterpriseDataLogRecord(
            int sourceId,
            short quantityId,
            DateTime timestampUtc,
            double? numericValue
        )
        {
            this.SourceId    = sourceId;
            this.QuantityId  = quantityId;
            this.TimestampUtc = timestampUtc;
            // This goes through the property rather than the field, so _hasValueBeenSet becomes
            // true even when numericValue is null, and the record counts as complete.
            this.Value       = numericValue;
        }

        /// <summary>
        /// Create a DataLog row with all essential DataLog Stamp infromation
        /// and combines that with all essential Data Log information
        /// its sufficient to create a unique Data Log 2 Record.
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="quantityId"></param>
        /// <param name="timestampUtc"></param>
        /// <param name="numericValue"></param>
        /// <param name="fractionOfASecond"></param>      
        public IonEnterpriseDataLogRecord(
            int sourceId,
            short quantityId,
            DateTime timestampUtc,
            Double? numericValue,
            short fractionOfASecond
        )
            : this(
                sourceId,
                quantityId,
                timestampUtc,
                numericValue
            )
        {

            // The short is widened to float, so a fractionOfASecond of 12 becomes 12.0f.
            this.FractionOfASecond = (float)fractionOfASecond;
        }


        /// <summary>
        /// Stamp-only constructor: QuantityId and Value stay null, so ContainsOnlyDataLogStampInfo
        /// returns true and ContainsDataLogAndDataLogStampInfo returns false.
        /// </summary>
        public IonEnterpriseDataLogRecord(int sourceId, DateTime timestampUtc, float fractionOfASecond)
        {
            this.SourceId = sourceId;
            this.TimestampUtc = timestampUtc;
            this.FractionOfASecond = fractionOfASecond;
        }

        /// <summary>
        /// Value-only constructor; ContainsOnlyDataLogInfo returns true only when numericValue is
        /// non-null, because that check reads Value itself.
        /// </summary>
        public IonEnterpriseDataLogRecord(Double? numericValue, short quantityId)
        {
            this.Value = numericValue;
            this.QuantityId = quantityId;
        }

        public int? SourceId
        {
            get { return _sourceId; }
            set { _sourceId = value; }
        }
        public short? QuantityId
        {
            get { return _quantityId; }
            set { _quantityId = value; }

        }
        public DateTime? TimestampUtc
        {
            get { return _timestampUtc; }
            set { _timestampUtc = value; }
        }

        public Double? Value
        {
            get { return _value; }
            set
            {
                _value = value;
                _hasValueBeenSet = true;
            }
        }

        /// <summary>
        /// Frames here are our fraction of a second
        /// </summary>
        public float? FractionOfASecond
        {
            get { return _timestampFractionOfASecond; }
            set { _timestampFractionOfASecond = value; }
        }

        public virtual bool ContainsOnlyDataLogStampInfo()
        {
            // This reads Value rather than _hasValueBeenSet, so a record whose Value was
            // explicitly set to null still counts as stamp-only once its QuantityId is null.
            return (this.SourceId != null && this.TimestampUtc != null
                && this.Value == null && this.QuantityId==null);
        }

        public virtual bool ContainsOnlyDataLogInfo()
        {
            return (this.Value != null && this.QuantityId != null
                && this.SourceId == null && this.TimestampUtc == null);

        }

        public virtual bool ContainsDataLogAndDataLogStampInfo()
        {
            // Completeness uses _hasValueBeenSet instead of Value != null. A reading explicitly
            // stored as null therefore converts, while one whose Value was never assigned does
            // not.
            return (this.SourceId != null && this.QuantityId != null
                    && this.TimestampUtc != null && _hasValueBeenSet);
        }

        public virtual bool IsNearDuplicate(int sourceId, short quantityId
            , DateTime timestampUtc
        )
        {
            // These are lifted nullable comparisons, so a null SourceId, QuantityId or
            // TimestampUtc makes the result false. Value and fraction are ignored, so two readings
            // that differ only in value still match.
            return (this.SourceId == sourceId && this.QuantityId == quantityId
                && this.TimestampUtc == timestampUtc);
        }

        public virtual void SetDataLogStampProperties(
            int sourceId,
            DateTime timestampUtc
        )
        {
            this.SourceId =  sourceId;
            this.TimestampUtc = timestampUtc;
        }

        public virtual void SetDataLogProperties(
            short quantityId,
            double? value
        )
        {
            this.QuantityId = quantityId;
            this.Value = value;
        }

        /// <summary>
        /// Returns false and leaves dataRow null unless ContainsDataLogAndDataLogStampInfo holds.
        /// </summary>
        public virtual bool ConvertToDataLog2Row(out DataRow dataRow)
        {
            bool wasRecordConverted = ContainsDataLogAndDataLogStampInfo();
            bool result = false;

            dataRow = null;

            if (wasRecordConverted)
            {
                // Each call builds a fresh table. NewRow does not add the row to that table's
                // Rows, so the row's owner is a throwaway table with the same schema.
                DataTable tbl = CreateDataLog2TableSchema();
                dataRow = tbl.NewRow();

                // The completeness check guarantees SourceId, QuantityId and TimestampUtc are
                // non-null here, so these boxed values fit the typed columns.
                dataRow["SourceID"] = this.SourceId;
                dataRow["QuantityID"] = this.QuantityId;
                dataRow["TimestampUTC"] = this.TimestampUtc;
                // A null Value is stored as DBNull.Value, the DataRow form of a missing value,
                // instead of a plain null.
                dataRow["Value"] = this.Value.HasValue ? (object)this.Value.Value : DBNull.Value;

                result = true;
            }

            return result;
        }

        /// <summary>
        /// The column types mirror the record's fields: Int32 for SourceId, Int16 for QuantityId,
        /// DateTime for TimestampUtc and Double for Value.
        /// </summary>
        public static DataTable CreateDataLog2TableSchema()
        {
            DataTable dataLog2Table = new DataTable();
            dataLog2Table.Columns.Add("SourceID", typeof(System.Int32));
            dataLog2Table.Columns.Add("QuantityID", typeof(System.Int16));
            dataLog2Table.Columns.Add("TimestampUTC", typeof(System.DateTime));
            dataLog2Table.Columns.Add("Value", typeof(System.Double));
            return dataLog2Table;
        }
    }
}
