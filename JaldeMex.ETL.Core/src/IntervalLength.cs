namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// Interval Length Definitions
	/// </summary>
	public class IntervalLength
	{
        #region Properties

		/// <summary>
		/// Source Property
		/// </summary>
        public string Source { get; set; }

		/// <summary>
		/// Quantity Property
		/// </summary>
		public string Quantity{ get; set; }

		/// <summary>
		/// IntervalMinutes Property
		/// </summary>
		public int IntervalMinutes{ get; set; }

		#endregion

        #region Constructors

		/// <summary>
		/// Default Constructor
		/// </summary>
		public IntervalLength()
		{
            // The defaults are empty strings rather than null, so callers can Trim or compare
            // these without a null check.
            Source = string.Empty;
            Quantity = string.Empty;
            // Zero here means the length is unset; nothing in this class rejects zero or negative
            // values.
            IntervalMinutes = 0;
		}

		/// <summary>
		/// Overloaded Constructor that provides a value for all <see cref="IntervalLength"/> properties
		/// </summary>
		/// <param name="source">Source of measurement.</param>
		/// <param name="quantity">Unit of measurement.</param>
		/// <param name="intervalMinutes">Length of in minutes.</param>
		public IntervalLength(string source, string quantity, int intervalMinutes)			
		{
            // The values are stored as given, with no null or range checks.
            Source = source;
            Quantity = quantity; 
            IntervalMinutes = intervalMinutes;
		}
		#endregion
	}
}
