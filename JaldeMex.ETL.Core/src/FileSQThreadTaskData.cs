using System;
using JaldeMex.ETL.Core.Data;

namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// Contains data resulting from thread task.
	/// </summary>
	public class FileSQThreadTaskData
	{
		/// <summary>
		/// SQ pair to process
		/// </summary>
		private FileSQData pair;

		private Exception exception;

		private bool fatalError;

		/// <summary>
		/// SQ pair to process
		/// </summary>
		public FileSQData Pair
		{
			get { return pair; }
			set { pair = value; }
		}

		public Exception Exception
		{
			get { return exception; }
			set { exception = value; }
		}

		public bool FatalError
		{
			get { return fatalError; }
			set { fatalError = value; }
		}

		/// <summary>
		/// Initializes class instance with given parameters
		/// </summary>
		/// <param name="pair">SQ pair</param>
		public FileSQThreadTaskData(FileSQData pair)
		{
			// The pair is kept by reference, not copied.
			this.pair = pair;
			exception = null;
			fatalError = false;
		}
	}
}
