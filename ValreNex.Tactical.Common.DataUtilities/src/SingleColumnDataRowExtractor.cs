/*
 * Collects the text of one column, chosen by index, from each row it is given, as an
 * IDataRowProcessor. Initialize only checks that the index lies inside the table's columns.
 * ProcessDataRow then appends the cell's ToString() for non-null cells and skips rows that an
 * optional IHeaderComparison marks as header rows. Results build up in OutputCollection across
 * calls, and nothing here clears it.
 */
using System.Collections.Generic;
using System.Data;

namespace ValreNex.Tactical.Common.DataUtilities
{
    public class SingleColumnDataRowExtractor : IDataRowProcessor, ICollectionProvider<string>
    {
        private int m_ColumnIndex;
        private IList<string> m_OutputCollection;
        private IHeaderComparison m_HeaderComparison;
        private bool m_IsHeaderComparisonEnabled = true;
        
        /// <summary>
        /// Shared base for the public constructors; the header comparison starts null, which
        /// disables header skipping.
        /// </summary>
        private SingleColumnDataRowExtractor()
        {
            m_HeaderComparison = null;
        }
        
        public SingleColumnDataRowExtractor(int indexOfColumnToExtract)
            : this()
        {
            m_ColumnIndex = indexOfColumnToExtract;
            m_OutputCollection = new List<string>();
        }

        /// <summary>
        /// Chains to this(index), so a new empty list is created before the comparison is stored.
        /// </summary>
        public SingleColumnDataRowExtractor(int indexOfColumnToExtract, IHeaderComparison headerComparison)
            : this(indexOfColumnToExtract)
        {
            m_HeaderComparison = headerComparison;
        }

        /// <summary>
        /// Appends straight into the caller's list rather than a new one; a null list makes the
        /// first kept row throw on Add, and no header comparison is set.
        /// </summary>
        public SingleColumnDataRowExtractor(int indexOfColumnToExtract, IList<string> initialOutputList)
            : this()
        {
            m_ColumnIndex = indexOfColumnToExtract;
            m_OutputCollection = initialOutputList;            
        }

        #region IDataRowProcessor Members

        /// <summary>
        /// errorMsg stays empty even on failure; for example, index 3 on a 3-column table, or index
        /// -1, returns false.
        /// </summary>
        public bool Initialize(DataTable table, out string errorMsg)
        {
            errorMsg = string.Empty;
            bool isInitSuccessful = false;
            if (null != table && null != table.Columns && 0 <= m_ColumnIndex && m_ColumnIndex < table.Columns.Count)
            {
                isInitSuccessful = true;
            }
            return isInitSuccessful;
        }

        public void ProcessDataRow(DataRow row)
        {
            bool isDBNull = true;
            // Null and DBNull cells are dropped before the header check is consulted.
            if (!NullChecking.IsNull(row[m_ColumnIndex], isDBNull))
            {
                // A row is kept when header checking is disabled, no comparison is set, or the
                // comparison says it is not a header; with SimpleHeaderComparison, the table's
                // first row is skipped.
                if (!this.IsHeaderComparisonEnabled || null == this.HeaderComparison || !this.HeaderComparison.IsRowPartOfHeaderSection(row))
                {
                    this.AddToOutputList(row[m_ColumnIndex].ToString());
                }
            }
        }

        /// <summary>
        /// Because this method is virtual, a subclass can override where each kept value goes.
        /// </summary>
        public virtual void AddToOutputList(string item)
        {
            m_OutputCollection.Add(item);
        }

        #endregion

        #region ICollectionProvider<string> Members

        public ICollection<string> OutputCollection
        {
            // Returns the live list, not a copy, so callers see later additions and can change it.
            get { return m_OutputCollection; }
        }

        public IHeaderComparison HeaderComparison
        {
            get { return m_HeaderComparison; }
        }

        /// <summary>
        /// Defaults to true; it has an effect only when a header comparison was supplied.
        /// </summary>
        public bool IsHeaderComparisonEnabled
        {
            get { return m_IsHeaderComparisonEnabled; }
            set { m_IsHeaderComparisonEnabled = value; }
        }

        #endregion
    }
}
