using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Web.UI.Design;
using System.Data;

using ValreNex.Tactical.Common.DateTimeUtilities;
using ValreNex.Tactical.Common.DataUtilities;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Abstract extract class that extracts data from an sql database.  Derived classes query the data source for each <see cref="SQData"/>
    /// pair and convert each resulting row into a tuple.
    /// </summary>
    public abstract class SqlExtractTask : SQThreadExtractTask
    {
        protected const String Key_QueryConnectionString = "SqlQueryConnectionString";
        protected const String Key_QueryConnectionStringDesc = "Enter the connection string to the SQL database containing the data to extract.";
        protected const String Key_QueryConnectionStringDisplayName = "SQL Database Connection String";

        protected const String Key_DatabaseCategory = "Database";




        /// <summary>
        /// This is a placeholder default. The database name is left in brackets and has to be
        /// replaced in configuration before queries can succeed.
        /// </summary>
        protected String m_connectionString = "server=(local); trusted_connection=true; database=[database]";

        /// <summary>
        /// Gets or sets the connection string of the source to make a connection to.
        /// </summary>
        [XmlElement(Key_QueryConnectionString)]
        [Category(Key_DatabaseCategory)]
        [Description(Key_QueryConnectionStringDesc)]
        [DisplayName(Key_QueryConnectionStringDisplayName)]
        [EditorAttribute(typeof(ConnectionStringEditor), typeof(UITypeEditor))]
        public String ConnectionString
        {
            get { return m_connectionString; }
            set { m_connectionString = value; }
        }

        /// <summary>
        /// Derived classes query the sql database for the given pair and return the result table.
        /// </summary>
        /// <param name="pair">The pair whose data is being queried.</param>
        /// <returns>The query result, or null if there is nothing to extract.</returns>
        protected abstract DataTable QueryDataSource(SQData pair);

        /// <summary>
        /// Derived classes transform a DataRow object into a TVTuple object, and return a boolean indicating whether the transformation was successful. 
        /// </summary>   
        /// <param name="row">The DataRow object that contains the query result (timestamp, demand)</param>
        /// <param name="tuple">The tuple to populate</param>
        /// <returns>true if conversion completed successfully, false otherwise.</returns>
        protected abstract Boolean CreateTupleFromDataRow(DataRow row, out TVTuple tuple);

        /// <summary>
        /// Queries the data source for the given pair and adds a tuple to the pair for each row that converts successfully.
        /// </summary>
        /// <param name="pair">The SQData object whose quantity is being extracted.</param>
        protected override void ExtractSourceQuantity(SQData pair)
        {
            if (pair != null)
            {
                // A null result means there is nothing to extract. The pair's tuple list is then
                // left unchanged, with no error.
                DataTable result = QueryDataSource(pair);
                if (result != null)
                {
                    foreach (DataRow row in result.Rows)
                    {
                        TVTuple tuple = null;
                        // Rows that fail conversion are dropped silently. The pair keeps only the
                        // tuples that converted, so a partly bad table still yields partial data.
                        if (CreateTupleFromDataRow(row, out tuple))
                        {
                            // Tuples are appended, never cleared, so anything already in
                            // pair.Tuples is kept.
                            pair.Tuples.Add(tuple);
                        }
                    }
                }
            }
        }
    }
}
