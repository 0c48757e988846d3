/*
 * Runs a set of row processors over every row of a DataTable in two passes. First, each non-null
 * processor is initialized with the table, and the first failure throws ApplicationException with
 * the processor's message inside the details. Then each row is passed to every processor in the
 * collection's enumeration order. The int keys are never read, and a null table or a null
 * collection means nothing runs.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace ValreNex.Tactical.Common.DataUtilities
{
    public class DataTableProcessor : IDataTableProcessor
    {
        #region Localized Members
        private const string loc_ProcessorInitErrorFormat = "A data row processor could not initialize properly: Details: [{0}]";
        #endregion
        #region IDataTableProcessor Members

        public void ProcessDataTable(DataTable table, ICollection<KeyValuePair<int, IDataRowProcessor>> dataRowProcessors)
        {
            if (null != table
                && null != table.Rows
                && null != dataRowProcessors)
            {
                foreach (KeyValuePair<int, IDataRowProcessor> entry in dataRowProcessors)
                {
                    IDataRowProcessor processor = entry.Value;
                    if (null != processor)
                    {
                        string errorMessage;
                        // Every initialization finishes before any row is processed, so a failing
                        // processor stops the run before the first row; processors initialized
                        // earlier stay initialized.
                        if (!processor.Initialize(table, out errorMessage))
                        {
                            string exMessage = string.Format(loc_ProcessorInitErrorFormat, errorMessage);
                            throw new ApplicationException(exMessage);
                        }
                    }
                }

                // Now process each row using each of the data row processors
                foreach (DataRow row in table.Rows)
                {
                    // Rows form the outer loop: row 1 goes through every processor before row 2
                    // reaches any of them.
                    foreach (KeyValuePair<int, IDataRowProcessor> entry in dataRowProcessors)
                    {
                        IDataRowProcessor processor = entry.Value;
                        if (null != row && null != processor)
                        {
                            processor.ProcessDataRow(row);
                        }
                    }
                }


            }
        }

        #endregion
    }
}
