/*
 * Turns one named column of a DataRow into a labelled, formatted piece of text. Each instance
 * holds a column name, a value label that defaults to the column name, and format details. Every
 * string overload funnels into the full ExtractDescriptorFromColumn overload. That overload checks
 * that the column exists, detects a null or DBNull cell through NullChecking.IsNull, and
 * substitutes the replacement value. It then wraps label, value and format into a Descriptor, and
 * the Descriptor's ToString gives the returned text. The shorter overloads supply defaults: the
 * column's existence is checked, and a missing column throws.
 */
using System;
using System.Data;

namespace ValreNex.Tactical.Common.DataUtilities
{
    public class DataColumnStringExtractor
    {
        #region Localized Members
        private const string loc_ExceptionMessage_ColumnNameCannotBeNull = "Could not create an instance of DataColumnStringExtractor because the column name parameter was null.";
        private const string loc_ExceptionMessage_MissingColumnInDataRow = "Could not retrieve a string from the given data row because the column name associated with this instance does not exist in the row.";
        #endregion

        #region Public Members
        /// <summary>
        /// Used by the single-argument constructor, so an extractor built from only a column name
        /// gets this format string with one format item.
        /// </summary>
        public const string c_DefaultFormatString = "{0}";
        public const uint c_DefaultNumberOfFormatItems = 1;
        #endregion

        private string _columnName = string.Empty;
        public string ColumnName
        {
            get { return this._columnName; }
            set { this._columnName = value; }
        }

        private string _valueLabel = string.Empty;
        public string ValueLabel
        {
            get { return this._valueLabel; }
            set { this._valueLabel = value; }
        }

        private FormatStringDetailsType _formatStringDetails;
        public FormatStringDetailsType FormatStringDetails
        {
            get { return this._formatStringDetails; }
            set { this._formatStringDetails = value; }
        }

        /// <summary>
        /// Only a null name is rejected, with ApplicationException; an empty name is accepted and
        /// fails later, when the row is read.
        /// </summary>
        public DataColumnStringExtractor(string columnName)
        {
            if (null == columnName)
            {
                throw new ApplicationException(loc_ExceptionMessage_ColumnNameCannotBeNull);
            }
            this.ColumnName = columnName;

            // Use columnName as a default VALUE for the value label
            this.ValueLabel = columnName;
            this.FormatStringDetails = new FormatStringDetailsType(c_DefaultFormatString, c_DefaultNumberOfFormatItems);
        }

        /// <summary>
        /// Chaining to this(columnName) runs the null check first; the label and format set here
        /// then replace those defaults, and neither valueLabel nor formatString is checked for
        /// null.
        /// </summary>
        public DataColumnStringExtractor(string columnName, string valueLabel, string formatString, uint numberOfFormatItems) : this(columnName)
        {
            this.ValueLabel = valueLabel;
            this.FormatStringDetails = new FormatStringDetailsType(formatString, numberOfFormatItems);
        }

        /// <summary>
        /// Defaults to checking that the column exists and throwing ApplicationException if it does
        /// not.
        /// </summary>
        public virtual string ExtractStringFromColumn(DataRow dr, bool replaceNullAndDBNull, string valueIfNullOrDBNull, ref bool isValueNullOrDBNull)
        {
            bool checkForColumnExistence = true;
            bool throwIfColumnMissing = true;
            return ExtractStringFromColumn(dr, checkForColumnExistence, throwIfColumnMissing, replaceNullAndDBNull, valueIfNullOrDBNull, ref isValueNullOrDBNull);
        }

        /// <summary>
        /// The result is empty only when no descriptor comes back, which happens when the existence
        /// check is on, throwing is off and the column is absent.
        /// </summary>
        public virtual string ExtractStringFromColumn(DataRow dr, bool checkForColumnExistence, bool throwIfColumnMissing, bool replaceNullAndDBNull, string valueIfNullOrDBNull, ref bool isValueNullOrDBNull)
        {
            string descriptorStringVal = string.Empty;
            Descriptor descriptor = ExtractDescriptorFromColumn(dr, checkForColumnExistence, throwIfColumnMissing, replaceNullAndDBNull, valueIfNullOrDBNull, ref isValueNullOrDBNull);
            if (null != descriptor)
            {
                descriptorStringVal = descriptor.ToString();
            }
            return descriptorStringVal;
        }

        /// <summary>
        /// Null and DBNull cells become an empty string; the null flag is filled in but then
        /// discarded.
        /// </summary>
        public string ExtractStringFromColumn(DataRow dr)
        {
            bool replaceNullAndDBNull = true;
            string valueIfNullOrDBNull = string.Empty;
            bool isValueNullOrDBNull = false; // Not used in this variant of the function
            return ExtractStringFromColumn(dr, replaceNullAndDBNull, valueIfNullOrDBNull, ref isValueNullOrDBNull);
        }

        /// <summary>
        /// Builds a one-off extractor, so the label equals the column name and the default format
        /// is used; a null columnName throws from the constructor.
        /// </summary>
        public static string ExtractStringFromColumn(DataRow dr, string columnName)
        {
            DataColumnStringExtractor columnStringExtractor = new DataColumnStringExtractor(columnName);
            return columnStringExtractor.ExtractStringFromColumn(dr);
        }

        public virtual Descriptor ExtractDescriptorFromColumn(DataRow dr, bool replaceNullAndDBNull, string valueIfNullOrDBNull, ref bool isValueNullOrDBNull)
        {
            bool checkForColumnExistence = true;
            bool throwIfColumnMissing = true;
            return ExtractDescriptorFromColumn(dr, checkForColumnExistence, throwIfColumnMissing, replaceNullAndDBNull, valueIfNullOrDBNull, ref isValueNullOrDBNull);
        }

        public virtual Descriptor ExtractDescriptorFromColumn(DataRow dr, bool checkForColumnExistence, bool throwIfColumnMissing, bool replaceNullAndDBNull, string valueIfNullOrDBNull, ref bool isValueNullOrDBNull)
        {
            // Reset first, so an absent column reports "not null" rather than a stale value from
            // the caller.
            isValueNullOrDBNull = false;
            string dataField = string.Empty;
            Descriptor descriptor = null;
            bool columnExists = true;
            if (checkForColumnExistence)
            {
                // Requires dr and its Table to be non-null. With the check off, columnExists stays
                // true, and the indexer below throws for an absent column instead of this method
                // returning null.
                bool result = dr.Table.Columns.Contains(this.ColumnName);
                if (!result && throwIfColumnMissing)
                {
                    throw new ApplicationException(loc_ExceptionMessage_MissingColumnInDataRow);
                }
                else
                {
                    columnExists = result;
                }
            }
            if (columnExists)
            {
                object cellValue = dr[this.ColumnName];
                bool isDBNull = true;
                // The result drives both the caller's out flag and which branch fills dataField.
                isValueNullOrDBNull = NullChecking.IsNull(cellValue, isDBNull);
                if (isValueNullOrDBNull)
                {
                    // With replacement off, the value is empty whatever valueIfNullOrDBNull holds;
                    // for example, replace=true with "N/A" gives "N/A", and replace=false gives
                    // "".
                    dataField = (replaceNullAndDBNull) ? valueIfNullOrDBNull : string.Empty;
                }
                else
                {
                    dataField = cellValue.ToString(); // assume overridden ToString() works
                }
                // A descriptor is built even for null cells, so the label still appears in the
                // output.
                descriptor = new Descriptor(this.ValueLabel, dataField, this.FormatStringDetails);
            }
            return descriptor;
        }
    }
}
