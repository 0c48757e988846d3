using System;
using System.Xml.Schema;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Security;

namespace ValreNex.Tactical.Common.DataUtilities
{
	#region Public Classes, Delegates, Enums, & Interfaces
	#endregion
	
	#region Component To Be Exposed Through XML Web Service
	#endregion	
	
	#region Helper and Support Classes
	
	public class OLEDBUtilities  
	{
		/// <summary>
		/// Returns a new table filled from one text query; any failure is rethrown as
		/// ApplicationException carrying the query text and the inner exception.
		/// </summary>
		public static DataTable QueryDataSource (string connectionString, string queryText)
		{
			DataTable retVal  = new DataTable();
			
			OleDbConnection connection = new OleDbConnection();
			OleDbCommand command	= new OleDbCommand();
			
			try
			{
				connection.ConnectionString = connectionString ;
				command.CommandText			= queryText;
				command.CommandType			=  CommandType.Text;
				// Timeout is in seconds, so a query may run up to one hour before failing.
				command.CommandTimeout		= 3600;
				command.Connection          = connection;

				OleDbDataAdapter adapter = new OleDbDataAdapter(command);
				
				//NOTE:  using the oleDB command is intelligent in that if there is a pkey on the table, it adds the 
				// access properties...this can cause table mods that may not be expected by the user.
				// so we use the adapter to force optimal data modification behavier
				adapter.Fill(retVal);
			}
			catch ( System.Exception exception )
			{
				string message = string.Format("Error executing query. \r\nQuery was:\r\n{0}\r\n\r\nException was: {1}", queryText , exception.Message);
				throw new ApplicationException ( message, exception );
			}
			finally
			{
				connection.Close();
			}
			return retVal;

		} //end method
	}
	#endregion
}
