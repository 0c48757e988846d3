/*
 * Combines several column extractors into one line of text per DataRow. The extractor list is
 * built from column names or supplied directly. ExtractStringFromRow asks each extractor, in array
 * order, for a Descriptor and keeps the non-null ones. It joins them through a CompositeDescriptor
 * that uses ColumnOutputSeparator, and it reports through a ref flag whether any cell was null or
 * DBNull.
 */
using System.Collections;
using System.Data;
using System.Collections.Generic;

namespace ValreNex.Tactical.Common.DataUtilities
{
    public class DataRowStringExtractor
    {
        /// <summary>
        /// Never edited in place; AddColumnStringExtractor replaces the whole array on each
        /// addition.
        /// </summary>
        private DataColumnStringExtractor[] _columnStringExtractors;
        protected DataColumnStringExtractor[] ColumnStringExtractors
        {
            get { return this._columnStringExtractors; }
            set { this._columnStringExtractors = value; }
        }

        private string _separatorForColumnOutput = " ";
        /// <summary>
        /// Arbitrary separator placed between column outputs.
        /// Default value is " ".
        /// </summary>
        public string ColumnOutputSeparator
        {
            get { return this._separatorForColumnOutput; }
            set { this._separatorForColumnOutput = value; }
        }

        private bool _useSeparatorBetweenColumnOutputs = true;
        public bool UseSeparatorBetweenColumnOutputs
        {
            get { return this._useSeparatorBetweenColumnOutputs; }
            set { this._useSeparatorBetweenColumnOutputs = value; }
        }

        /// <summary>
        /// Starts with an empty array, so AddColumnStringExtractor always has something to copy.
        /// </summary>
        public DataRowStringExtractor()
        {
            ColumnStringExtractors = new DataColumnStringExtractor[0];
        }

        /// <summary>
        /// Output order follows the name order; a null array throws on enumeration, and a null name
        /// throws from DataColumnStringExtractor's constructor.
        /// </summary>
        public DataRowStringExtractor(string[] columnNames) : this()
        {
            foreach (string columnName in columnNames)
            {
                AddColumnStringExtractor(columnName);
            }
        }

        public DataRowStringExtractor(string columnName) : this()
        {
            AddColumnStringExtractor(columnName);
        }

        /// <summary>
        /// Does not chain to this(), so the array may be null; ExtractStringFromRow then returns an
        /// empty string.
        /// </summary>
        public DataRowStringExtractor(DataColumnStringExtractor[] columnStringExtractors)
        {
            ColumnStringExtractors = columnStringExtractors;
        }

        public string ExtractStringFromRow(DataRow dr, bool replaceNullsAndDBNulls, string valueIfNullOrDBNull, ref bool wereAnyValuesNull)
        {
            // Cleared first, then set once any column reports null, so the flag is an OR over all
            // columns.
            wereAnyValuesNull = false;
            string outputString = string.Empty; // Default to an empty string but should NEVER return null string.
            DataColumnStringExtractor[] dataColumnStringExtractors = this.ColumnStringExtractors;

            if (null != dataColumnStringExtractors)
            {
                bool useSeparatorBetweenColumns = this.UseSeparatorBetweenColumnOutputs;
                List<Descriptor> descriptors = new List<Descriptor>();
                foreach (DataColumnStringExtractor columnStringExtractor in dataColumnStringExtractors)
                {
                    bool isValueNullOrDBNull = false;
                    // This overload checks each column's existence and throws ApplicationException
                    // for a missing one, which aborts the whole row.
                    Descriptor des = columnStringExtractor.ExtractDescriptorFromColumn(dr, replaceNullsAndDBNulls, valueIfNullOrDBNull, ref isValueNullOrDBNull);
                    // A null descriptor is skipped rather than added, so it contributes no text
                    // and no separator.
                    if (null != des)
                    {
                        descriptors.Add(des);
                    }
                    if (isValueNullOrDBNull)
                    {
                        wereAnyValuesNull = true;
                    }
                }
                CompositeDescriptor compDesc = new CompositeDescriptor(descriptors);
                compDesc.Separator = this.ColumnOutputSeparator;
                outputString = compDesc.ToString(); // assume overridden ToString() works
            }
            return outputString;
        }

        /// <summary>
        /// Copies the array into an ArrayList, appends, and converts back, so each addition costs a
        /// full copy; the array-of-names constructor therefore does n copies for n names.
        /// </summary>
        protected void AddColumnStringExtractor(string columnName)
        {
            ArrayList columnStringExtractorsArrayList = new ArrayList(this.ColumnStringExtractors);
            DataColumnStringExtractor columnStringExtractor = new DataColumnStringExtractor(columnName);
            columnStringExtractorsArrayList.Add(columnStringExtractor);
            this.ColumnStringExtractors = columnStringExtractorsArrayList.ToArray(typeof(DataColumnStringExtractor)) as DataColumnStringExtractor[];
        }
    }

}
