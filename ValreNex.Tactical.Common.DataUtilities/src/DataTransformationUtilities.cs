using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// Static helpers that read typed values from rows, turn tables into text lines and build
    /// DataTable.Select filter strings.
    /// </summary>
    public class DataTransformationUtilities
    {
        #region Localized Members
        private const string loc_ExceptionMessage_InvalidTableOrColumnParameters = "Could not extract strings from the given data table because the data table was null, or the list of column names was null or empty.";
        private const string loc_ExceptionMessage_InvalidTableOrDataRowStringExtractor = "Could not extract strings from the given data table because the data table was null, or the object responsible for extracting strings from the data table was null.";
        private const string loc_ExceptionMessage_MissingColumn = "An expected column was not found in the given data table. Could not extract data from the table.";
        #endregion

        #region external members
        private const string c_DateTimeFormatString_ODBCCanonicalDateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";
        #endregion

        #region methods

        #region DataTable validation
        /// <summary>
        /// Sees if all columns passed exist in the DataTable.
        /// Throws an exception if even one of them does not exit
        /// </summary>
        /// <param name="dt">The DataTable being tested</param>
        /// <param name="columnNames">The list of all the columns in the DataTable</param>
        /// <param name="exceptionMessage">Message to be passed in the exception thrown when a column is missing</param>
        public static void ThrowExceptionIfAnyColumnMissing(DataTable dt, string[] columnNames, string exceptionMessage)
        {
            // A null table or name list passes silently rather than throwing.
            if (null != dt && null != columnNames)
            {
                foreach (string columnName in columnNames)
                {
                    if (!dt.Columns.Contains(columnName))
                    {
                        throw new ApplicationException(exceptionMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Checks to see if all columns passed exist in the DataTable
        /// </summary>
        /// <param name="table">The DataTable being checked</param>
        /// <param name="columnNames">The list of columns</param>
        /// <returns>True if atleast one of them do not exist, false otherwise.</returns>
        public static bool IsAnyColumnMissing(DataTable table, string[] columnNames)
        {
            bool ret = false;
            // A null table counts as missing columns only when names were asked for; a null or
            // empty list reports nothing missing.
            if (null == table && null != columnNames && 0 != columnNames.Length)
            {
                ret = true;
            }
            else if (null != table && null != columnNames)
            {
                foreach (string columnName in columnNames)
                {
                    if (!table.Columns.Contains(columnName))
                    {
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }
        #endregion

        #region DataTable to StringArray extraction
        public static string[] GetStringArrayFromDataTable(DataTable dt, string[] columnNames, string exceptionMessageIfColumnMissing, bool excludeRowsWithAnyNullValue, bool replaceNullsAndDBNulls, string valueIfNullOrDBNull)
        {
            // Checked before the column test, because ThrowExceptionIfAnyColumnMissing ignores
            // null input.
            if (null == dt || null == columnNames || columnNames.Length == 0)
            {
                throw new ApplicationException(loc_ExceptionMessage_InvalidTableOrColumnParameters);
            }
            // Validate existence of all columns.
            DataTransformationUtilities.ThrowExceptionIfAnyColumnMissing(dt, columnNames, exceptionMessageIfColumnMissing);
            DataRowStringExtractor drse = new DataRowStringExtractor(columnNames);
            return GetStringArrayFromDataTable(dt, drse, exceptionMessageIfColumnMissing, excludeRowsWithAnyNullValue, replaceNullsAndDBNulls, valueIfNullOrDBNull);
        }

        public static string[] GetStringArrayFromDataTable(DataTable dt, DataRowStringExtractor drse, string exceptionMessageIfColumnMissing, bool excludeRowsWithAnyNullValue, bool replaceNullsAndDBNulls, string valueIfNullOrDBNull)
        {
            string[] ret = new string[0];
            ArrayList retList = new ArrayList();

            // The extractor overload is public, so it repeats the null check on its own arguments.
            NullChecking.ThrowExceptionIfAnyNull(loc_ExceptionMessage_InvalidTableOrDataRowStringExtractor, new object[] { dt, drse });

            // Select() with no filter returns every row in the table's current sort order.
            DataRow[] rows = dt.Select();
            if (null != rows)
            {
                foreach (DataRow row in rows)
                {
                    bool wereAnyColumnValuesNull = false;
                    string rowText = drse.ExtractStringFromRow(row, replaceNullsAndDBNulls, valueIfNullOrDBNull, ref wereAnyColumnValuesNull);

                    AddRowTextToList(retList, rowText, excludeRowsWithAnyNullValue, wereAnyColumnValuesNull);
                }
                if (null != retList)
                {
                    ret = retList.ToArray(typeof(string)) as string[];
                }
            }
            return ret;
        }

        public static string[] GetStringArrayFromDataTable(DataTable dt, DataRowStringExtractor drse)
        {
            //default argument values:
            bool excludeRowsWithAnyNullValue = true;
            // Defaults drop any row with a null value, so no replacement text is ever needed.
            bool replaceNullsAndDBNulls = false;
            string valueIfNullOrDBNull = string.Empty;

            return GetStringArrayFromDataTable(dt, drse, loc_ExceptionMessage_MissingColumn,
                excludeRowsWithAnyNullValue, replaceNullsAndDBNulls, valueIfNullOrDBNull);
        }

        private static void AddRowTextToList(ArrayList list, string rowText, bool excludeRowsWithAnyNullValue, bool wereAnyColumnValuesNull)
        {
            // Equivalent to: keep the row unless exclusion is on and a value was null.
            if (!excludeRowsWithAnyNullValue || (excludeRowsWithAnyNullValue && !wereAnyColumnValuesNull))
            {
                list.Add(rowText.ToString());
            }
        }

        #endregion

        #region Read Column Values from DataRow

        /// <summary>
        /// Retrieves the object in a particular column in a GIVEN data row.
        /// </summary>
        /// <param name="dr">The data row containing the actual data.</param>
        /// <param name="columnName">The name of the column containing the object.</param>
        /// <param name="outputVal">The outputted object from the column.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool GetObjectFromRow(DataRow dr, string columnName, out object outputVal)
        {
            bool ret = false;
            outputVal = null;

            // DataRow returns DBNull.Value, not null, for an empty cell, so this still returns
            // true with a DBNull output.
            object objectInColumn = dr[columnName];
            if (null != objectInColumn)
            {
                outputVal = objectInColumn;
                ret = true;
            }
            return ret;
        }

        public static bool GetByteArrayFromRow(DataRow row, string columnName, out byte[] byteArray)
        {
            bool ret = false;
            byteArray = null;
            object objectInColumn = null;
            if (DataTransformationUtilities.GetObjectFromRow(row, columnName, out objectInColumn))
            {
                // A DBNull or any non-byte[] value gives false with a null array.
                byteArray = objectInColumn as byte[];
                if (null != byteArray)
                {
                    ret = true;
                }
            }
            return ret;
        }



        /// <summary>
        /// Retrieves the string in a particular column in a GIVEN data row.
        /// </summary>
        /// <param name="dr">The data row containing the actual data.</param>
        /// <param name="columnName">The name of the column containing the string.</param>
        /// <param name="outputString">the outputted string from the column</param>
        /// <returns>True if the conversion is successful, false otherwise.</returns>
        public static bool GetStringFromRow(DataRow dr, string columnName, out string outputString)
        {
            bool ret = false;
            outputString = string.Empty;

            object objectInColumn = null;

            if (DataTransformationUtilities.GetObjectFromRow(dr, columnName, out objectInColumn))
            {
                // A DBNull cell comes out as an empty string and true.
                outputString = objectInColumn.ToString(); //assume that objectInColumn's overridden ToString works
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Retrieves the int32 (i.e. int) in a particular column in a GIVEN data row.
        ///
        /// </summary>
        /// <param name="dr">This data row containing the actual data.</param>
        /// <param name="columnName">The name of the column containing the int32.</param>
        /// <param name="outputVal">The outputted int32 (out).</param>
        /// <returns>True if the conversion is successful, false otherwise.</returns>
        public static bool GetInt32FromRow(DataRow dr, string columnName, out int outputVal)
        {
            bool ret = false;
            outputVal = 0;
            object objectInColumn
                = dr[columnName];
            if (null != objectInColumn)
            {
                //TryParse will check for null and
                //convert the object from the column into an int
                ret = Int32.TryParse(objectInColumn.ToString(), out outputVal);
            }
            return ret;
        }

        public static bool GetInt16FromRow(DataRow dr, string columnName, out Int16 outputVal)
        {
            bool ret = false;
            outputVal = 0;
            object objectInColumn
                = dr[columnName];
            if (null != objectInColumn)
            {
                ret = Int16.TryParse(objectInColumn.ToString(), out outputVal);
            }
            return ret;
        }

        /// <summary>
        /// Retrieves the double in a specified column from a GIVEN data row.
        /// Makes the assumption that the underlying System Culture is US, Japan, etc.
        /// (i.e where the double is represented with a '.' symbol. See the overridden GetDoubleFromRow() for a statement of the assumption).
        /// </summary>
        /// <param name="dr">The data row containing the actual data.</param>
        /// <param name="columnName">The name of the column containing the double.</param>
        /// <param name="outputVal">The outputted double.</param>
        /// <returns>True if the conversion if the double is successful, false otherwise.</returns>
        public static bool GetDoubleFromRow(DataRow dr, string columnName, out double outputVal)
        {
            bool ret = false;
            outputVal = 0;
            object objectInColumn = dr[columnName];
            if (null != objectInColumn)
            {
                // TryParse will deal with null cases (returns false)
                ret = Double.TryParse(objectInColumn.ToString(), out outputVal); // assume here that the overridden string is working. Also see overloaded GetDoubleFromRow
            }
            return ret;
        }

        /// <summary>
        /// Retrieves the double in a specified column from a GIVEN data row.
        /// Also specify the culture info so that the format of the double (i.e. '.' or ',')
        /// can be adapted to the underlying System's Culture Info, and which can be specified at runtime.
        /// </summary>
        /// <param name="dr">The data row containing the actual data.</param>
        /// <param name="columnName">The name of the column containing the double.</param>
        /// <param name="cultureInfo">The culture info that specifies the format of the double.</param>
        /// <param name="outputVal">The outputted double.</param>
        /// <returns>True if the conversion is successful, false otherwise.</returns>
        public static bool GetDoubleFromRow(DataRow dr, string columnName, CultureInfo cultureInfo, out double outputVal)
        {
            bool ret = false;
            outputVal = 0;
            // IsNull filters DBNull first; NumberStyles.Any also allows currency symbols,
            // thousands separators and exponents.
            if (!dr.IsNull(columnName))
            {
                ret = Double.TryParse(dr[columnName].ToString(), NumberStyles.Any, cultureInfo, out outputVal); // in the case of NULL this will simply return false
            }
            return ret;
        }

        ///<summary>
        ///Retrieves the double from a specified column index from a GIVEN data row
        ///Also specify the culture info so that the format of the double (i.e. '.) or ',')
        ///can be adapted to the underlying System's Culture Info
        ///</summary>
        /// <param name="dr">The data row containing the actual data.</param>
        /// <param name="columnIndex">The index of the column containing the double.</param>
        /// <param name="cultureInfo">The culture info that specifies the format of the double.</param>
        /// <param name="outputVal">The outputted double.</param>
        ///<returns>True if the conversion is successful, false otherwise.</returns>
        public static bool GetDoubleFromRow(DataRow dr, int columnIndex, CultureInfo cultureInfo, out double outputVal)
        {
            bool ret = false;
            outputVal = 0;
            // A negative index is not guarded and throws from the column collection.
            if ((dr.Table.Columns.Count > columnIndex) && !(dr.IsNull(columnIndex)))
            {
                string columnName = dr.Table.Columns[columnIndex].ColumnName;
                ret = DataTransformationUtilities.GetDoubleFromRow(dr, columnName, cultureInfo, out outputVal);
            }
            return ret;
        }

        public static bool GetDoubleFromRow(DataRow dr, int columnIndex, out double outputVal)
        {
            bool ret = false;
            outputVal = 0;
            // The indexer never returns null here, so a DBNull cell still reaches the parse, which
            // then returns false.
            if (null != dr[columnIndex])
            {
                string columnName = dr.Table.Columns[columnIndex].ColumnName;
                ret = DataTransformationUtilities.GetDoubleFromRow(dr, columnName, out outputVal);
            }
            return ret;
        }


        /// <summary>
        /// Retrieves the float in a specified column from a GIVEN data row.
        /// Makes the assumption that the underlying System Culture is US, Japan, etc.
        /// (i.e where the float is represented with a '.' symbol)
        /// </summary>
        /// <param name="dr">The data row containing the actual data.</param>
        /// <param name="columnName">The name of the column containing the float.</param>
        /// <param name="outputVal">The outputted float.</param>
        /// <returns>True if the conversion if the float is successful, false otherwise.</returns>
        public static bool GetFloatFromRow(DataRow dr, string columnName, out float outputVal)
        {
            bool ret = false;
            outputVal = 0;
            object objectInColumn = dr[columnName];
            if (null != objectInColumn)
            {
                ret = Single.TryParse(objectInColumn.ToString(), out outputVal); // assume here that the overridden string is working.
            }
            return ret;
        }

        public static bool GetDateTimeFromRow(DataRow dr, string columnName, out DateTime outputVal)
        {
            bool ret = false;
            outputVal = new DateTime();
            object objectInColumn = dr[columnName];
            if (null != objectInColumn && !(objectInColumn is DBNull))
            {
                // A DBNull cell returns false; an unconvertible value throws.
                outputVal = Convert.ToDateTime(objectInColumn);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Convert a DateTime object to one verion of the ODBC canonical datetime format.
        /// This corresponds to an SQL timestamp, i.e. YYYY-MM-DD HH:MM:SS.FFF
        /// </summary>
        public static string GetODBCCanonicalDateTimeString(DateTime dt)
        {
            // Example: 5 March 2021 14:07:09.123 gives "2021-03-05 14:07:09.123". Uses the current
            // culture's calendar and separators.
            return dt.ToString(c_DateTimeFormatString_ODBCCanonicalDateTimeFormat);
        }

        #endregion

        #region QueryUtilities

        public static bool GetQueryForDataTableAfterTimeStampSingleColumnFilter(DataTable table, int firstColIndex, string firstColValue, int timestampColIndex, string timestampColValue, out string query)
        {
            bool retVal = false;
            query = string.Empty;
            // An out-of-range index throws from the indexer instead of returning false.
            if (null != table.Columns[firstColIndex] && null != table.Columns[timestampColIndex])
            {
                // The filter value has its single quotes escaped; the column name and timestamp
                // text are inserted as given.
                query = string.Format("[{0}] = '{1}' AND [{2}] > Convert(#{3}#,System.DateTime)", table.Columns[firstColIndex].ColumnName, SqlUtilities.EscapeSingleQuotes(firstColValue), table.Columns[timestampColIndex].ColumnName, timestampColValue);
                retVal = true;
            }
            return retVal;
        }

        public static bool GetQueryForDataTableAfterTimeStampTicksNoColumnFilter(DataTable table, int timestampTicksColIndex, long timestampTicksValue, out string query)
        {
            bool retVal = false;
            query = string.Empty;
            if (null != table.Columns[timestampTicksColIndex])
            {
                // Example: a column "Ticks" and value 637500000000000000 give "[Ticks] >
                // 637500000000000000".
                query = string.Format("[{0}] > {1}", table.Columns[timestampTicksColIndex].ColumnName, timestampTicksValue.ToString());
                retVal = true;
            }
            return retVal;
        }

        public static bool GetQueryForDataTableAfterTimeStampTicksSingleColumnFilter(DataTable table, int firstColIndex, string firstColValue, int timestampTicksColIndex, long timestampTicksValue, out string query)
        {
            bool retVal = false;
            query = string.Empty;
            if (null != table.Columns[firstColIndex] && null != table.Columns[timestampTicksColIndex])
            {
                query = string.Format("[{0}] = '{1}' AND [{2}] > {3}", table.Columns[firstColIndex].ColumnName, SqlUtilities.EscapeSingleQuotes(firstColValue), table.Columns[timestampTicksColIndex].ColumnName, timestampTicksValue.ToString());
                retVal = true;
            }
            return retVal;
        }

        public static bool GetQueryForDataTableAfterTimeStampTicksDoubleColumnFilter(DataTable table, int firstColIndex, string firstColValue, int secondColIndex, string secondColValue, int timestampTicksColIndex, long timestampTicksValue, out string query)
        {
            bool retVal = false;
            query = string.Empty;
            // secondColIndex is not part of this check and throws on its own if out of range.
            if (null != table.Columns[firstColIndex] && null != table.Columns[timestampTicksColIndex])
            {
                query = string.Format("[{0}] = '{1}' AND [{2}] = '{3}' AND [{4}] > {5}", table.Columns[firstColIndex].ColumnName, SqlUtilities.EscapeSingleQuotes(firstColValue), table.Columns[secondColIndex].ColumnName, SqlUtilities.EscapeSingleQuotes(secondColValue), table.Columns[timestampTicksColIndex].ColumnName, timestampTicksValue.ToString());
                retVal = true;
            }
            return retVal;
        }

        public static bool GetQueryForDataTableAfterTimeStampNoColumnFilter(DataTable table, int timestampColIndex, string timestampColValue, out string query)
        {
            bool retVal = false;
            query = string.Empty;
            // The only query builder that checks the index range up front and returns false
            // instead of throwing.
            if (0 <= timestampColIndex && timestampColIndex < table.Columns.Count)
            {
                query = string.Format("[{0}] > Convert(#{1}#,System.DateTime)", table.Columns[timestampColIndex].ColumnName, timestampColValue);
                retVal = true;
            }
            return retVal;
        }




        #endregion

        #endregion

        #region HeaderNamesToIndex
        /// <summary>
        /// Treats row 0 as the header row and matches its cell values, not DataColumn names. An
        /// empty table throws at the indexer below.
        /// </summary>
        public static bool GetColumnIndexFromHeaderName(string headerName, DataTable table, out int index)
        {
            bool retVal = false;
            index = 0;
            DataRow dataRow = table.Rows[0];
            if (dataRow == null || dataRow.ItemArray == null)
            {
                return retVal;
            }
            foreach (DataColumn col in table.Columns)
            {
                // if the headerName is equal to the header name in the datrow
                if (null != col && headerName.Equals(dataRow[col.ColumnName]))
                {
                    index = table.Columns.IndexOf(col);
                    retVal = true;
                }
            }
            return retVal;
        }
        #endregion

        /// <summary>
        /// Use this when the file and hence the Datatable you are dealing
        /// with might not have a header row
        /// if it does have headers then use the GetColumnIndexFromHeaderName else
        /// use GetZeroBasedColumnIndex
        /// </summary>
        public static bool GetColumnIndexFromHeaderName(string headerName, DataTable table, bool hasHeader, out int index)
        {
            if (!hasHeader)
            {
                // As there are no header we take friendly assumption that user
                // will provide us with column index
                index = 0;
                bool retVal = false;
                // convert into a 0 base index.
                if (!DataTransformationUtilities.GetZeroBasedColumnIndex(headerName, out index))
                {
                    return retVal;
                }
                retVal = true;
                return retVal;
            }
            else
            {
                return DataTransformationUtilities.GetColumnIndexFromHeaderName(headerName, table, out index);
            }
        }

        #region IndexFromExcelHeader
        /// <summary>
        /// takes in a value which is based on 1 and
        /// return it as a base 0 index. sets the out param ans
        /// and returns true if success else false
        /// </summary>
        public static bool GetZeroBasedColumnIndex(string oneBasedColumnIndex, out int index)
        {
            bool ret = false;
            index = 0;

            int oneBasedIndex = 0;
            if (!Int32.TryParse(oneBasedColumnIndex, out oneBasedIndex))
            {
                return ret;
            }
            // Example: "3" gives 2. "0" or a negative number fails; the out value then holds the
            // negative result.
            index = oneBasedIndex - 1;

            // the one-based index cant be less than 1
            if (index < 0)
            {
                return ret;
            }
            ret = true;
            return ret;
        }
        #endregion

        /// <summary>
        /// See if the given data row is equal to one of the first N rows in the given table
        /// </summary>
        public static bool IsRowEqualToOneOfFirstNTableRows(DataRow row, DataTable table, uint N)
        {
            bool retVal = false;
            if (null != row && null != table && null != table.Rows)
            {
                // The cap keeps the loop inside the table; N = 0 always returns false.
                uint max = Math.Min(N, (uint)table.Rows.Count);
                for (uint i = 0; i < max; i++)
                {
                    int j = (int)i;
                    // DataRow.Equals is reference equality, so a different row with the same
                    // values does not match.
                    if (null != table.Rows[j] && row.Equals(table.Rows[j]))
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        public static bool PopulateMappingDictionaryFromXmlFile(IXmlMappingFileReader xmlMappingFileReader,
                                                                out TS_Dictionary<string, string> mappingDictionary,
                                                                out string errorMessage)
        {
            bool successful = false;
            errorMessage = string.Empty;
            // The out dictionary is never null on a failed read; it is left as a new empty one.
            mappingDictionary = new TS_Dictionary<string, string>();
            if (null != xmlMappingFileReader)
            {
                successful = xmlMappingFileReader.ReadFromXmlFile(out errorMessage);
            }
            // The provider cast runs even when the reader is null; the result is then null too, so
            // successful stays false.
            IMappingDictionaryProvider mappingDictionaryProvider = xmlMappingFileReader as IMappingDictionaryProvider;
            if (successful && null != mappingDictionaryProvider)
            {
                mappingDictionary = mappingDictionaryProvider.GetMappingDictionary();
                // A null dictionary from the provider is passed on through the out parameter
                // together with false.
                if (null == mappingDictionary)
                {
                    successful = false;
                    errorMessage = "Succesfully read from file but failed to retrieve the mapping dictionary object.";
                }
            }
            else if (successful)
            {
                successful = false;
                errorMessage = "Succesfully read from file but failed to retrieve the mapping dictionary object.";
            }
            return successful;
        }
    }
}
