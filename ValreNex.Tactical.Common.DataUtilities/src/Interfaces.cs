using ValreNex.Tactical.Common.DataUtilities.NumberConversion;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace ValreNex.Tactical.Common.DataUtilities
{
	 /// <summary>
	 /// Interface for all types of behaviors that provide a definition for an <see cref="IDataStoreConnectionInfo"/>.
	 /// <para>
	 /// Technical Note: This implements the Dictionary definition to provide the keyed indexer syntax to get a concrete
	 /// instance of a <see cref="IDataStoreConnectionInfo"/> from inside another object so connecting to a database is really
	 /// simple.
	 /// </para>
	 /// </summary>
	 public interface IConnectionInfoByName
	 {
		  /// <summary>
		  /// This returns the <see cref="IDataStoreConnectionInfo"/>.
		  /// <para>
		  /// This provides a mechanism for connection information to be found via a diciontary interface/indexer pairing.
		  /// This same capability is used as a way for concrete instances of the <see cref="IMeasurementGroupLookup"/> that
		  /// needs to have access to a connection string for its initial run.
		  /// </para>
		  /// </summary>
		  IDictionary<string, IDataStoreConnectionInfo> ConnectionInfoByName { get; }
	 }

	 /// <summary>
	 /// This interface defines a single data store connection element that can
	 /// hold the information and parse it up for connecting to a connection string
	 /// resource.
	 /// </summary>
	 /// <remarks>
	 /// Technial Note: This is used so concrete classes can have a common polymorphic
	 /// way of identifying connection resources on a data store (via an XML file) versus
	 /// having other logic worry about where the connection string is actually coming from.
	 /// </remarks>
	 public interface IDataStoreConnectionInfo
	 {
		  /// <summary>
		  /// Name or address of the SQL Server instance.
		  /// </summary>
		  string Server { get; set; }
		  /// <summary>
		  /// Database to open on the server.
		  /// </summary>
		  string InitialCatalog { get; set; }
		  /// <summary>
		  /// When true, Windows credentials are used instead of Credentials.
		  /// </summary>
		  bool TrustedConnection { get; set; }
		  /// <summary>
		  /// SqlCredential expects its password as a read-only SecureString.
		  /// </summary>
		  SqlCredential Credentials { get; set; }

		  /// <summary>
		  /// Returns the SqlConnectionStringBuilder for injecting into the SqlConnection class.
		  /// </summary>
		  SqlConnectionStringBuilder ConnectionStringBuilder { get; }

		  /// <summary>
		  /// This function connects / disconnects from the data store based on the connection information.
		  /// </summary>
		  /// <returns></returns>
		  bool TestConnection();
	 }

	 /// <summary>
	 /// This interface defines the base for all object that are abstractions for lists of
	 /// specific types of items.
	 /// </summary>
	 /// <typeparam name="T"></typeparam>
	 public interface ICollectionProvider<T>
	 {
		  /// <summary>
		  /// This property returns the collection in the concrete object.
		  /// </summary>
		  System.Collections.Generic.ICollection<T> OutputCollection { get; }
	 }

	 /// <summary>
	 /// This interface determines whether a <see cref="DataRow"/> belongs to the header section of a table.
	 /// </summary>
	 public interface IHeaderComparison
	 {
		  /// <summary>
		  /// Returns true when the row belongs to the header section rather than the data body.
		  /// </summary>
		  bool IsRowPartOfHeaderSection( DataRow row );
	 }

	 /// <summary>
	 /// This exposes a function that processes a single <see cref="DataRow"/> where the
	 /// generic processing routine can do whatever the client wants with that <see cref="DataRow"/>
	 /// from within the concrete "handler" that implements this interface.
	 /// </summary>
	 /// <remarks>
	 /// There can be one, or multiple <see cref="IDataRowProcessor"/>
	 /// instance(s) used during processing of a <see cref="DataTable"/>, where the
	 /// processing implementation controls how many <see cref="DataRow"/> the implementation
	 /// processes, etc.
	 /// </remarks>
	 public interface IDataRowProcessor
	 {
		  /// <summary>
		  /// This function lets the client initialize any required data columns/values
		  /// needed during processing before actually asking the routine to process
		  /// a <see cref="DataTable"/>. This returns true if initialization succeeded, and false
		  /// if not. Any errors are consumed / logged, and can be requested by reading the
		  /// errorMsg out parameter. If there is no error message, null is returned. The default
		  /// implementation is to just return true and not do any initialization.
		  /// </summary>
		  /// <param name="table"></param>
		  /// <param name="errorMsg"></param>
		  /// <returns></returns>
		  bool Initialize( DataTable table, out string errorMsg );

		  /// <summary>
		  /// This function processes a single <see cref="DataRow"/>, as defined by the
		  /// concrete implementation of the interface.
		  /// </summary>
		  /// <param name="itemToProcess"></param>
		  void ProcessDataRow( DataRow itemToProcess );
	 }

	 /// <summary>
	 /// This interface definition exposes a high-level routine that processes
	 /// a <see cref="DataTable"/> object and applies the <see cref="IDataRowProcessor"/>
	 /// provided via a KeyValuePair collection of (Key=index of data row processor in collection,
	 /// Value=<see cref="IDataRowProcessor"/> implementation) items that MUST have a key (int), value pair defined.
	 /// </summary>
	 public interface IDataTableProcessor
	 {
		  /// <summary>
		  /// This routine processes the input <see cref="DataTable"/>, and, calls
		  /// all subroutines passing a single data row as defined by the implementation
		  /// of the object the function is called on. The different implementations
		  /// are defined as a concrete implementation of the interface found / matched
		  /// based on a Key (int) of the key value pair (Key=int, Value=IDataRowProcessor)
		  /// that is the parameter passed in. If multiple functions are to be executed
		  /// against the <see cref="DataTable"/>, they are laid out in sequential order by the Key
		  /// and evaluated in the same sequential order.
		  /// </summary>
		  /// <param name="table"></param>
		  /// <param name="dataRowProcessors"></param>
		  void ProcessDataTable( DataTable table, ICollection<KeyValuePair<int, IDataRowProcessor>> dataRowProcessors );
	 }
}
