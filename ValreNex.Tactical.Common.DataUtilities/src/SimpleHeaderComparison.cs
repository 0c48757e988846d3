/*
 * Treats a row as a header row exactly when it is the first row of its own table, comparing it
 * with Rows[0] through DataRow.Equals. A null row, a row with no table, an empty table or any
 * other row gives false.
 */
using System;
using System.Data;

namespace ValreNex.Tactical.Common.DataUtilities
{
    public class SimpleHeaderComparison : IHeaderComparison
    {
        public bool IsRowPartOfHeaderSection(DataRow row)
        {
            bool retVal = false;
            retVal = (null != row &&
                      null != row.Table &&
                      null != row.Table.Rows &&
                      row.Table.Rows.Count > 0 &&
                      null != row.Table.Rows[0] &&
                      row.Equals(row.Table.Rows[0]));
            return retVal;
        }
    }
}
