/*
 * Static helpers that test objects for null, and optionally also for DBNull.Value, and either
 * return a bool or throw ApplicationException with the caller's message. Each overload ends in
 * IsAnyNull(bool, object[]), which calls IsNull on each argument.
 */
using System;

namespace ValreNex.Tactical.Common.DataUtilities
{
	#region Public Classes, Delegates, Enums, & Interfaces
	#endregion
	
	#region Component To Be Exposed Through XML Web Service
	#endregion	
	
	#region Helper and Support Classes
	
	public class NullChecking
	{
		private	const string loc_ExceptionMessage_NullArgsInNullCheck = "Invalid input to null check method: the collection of objects to validate was null.";

		public static void ThrowExceptionIfAnyNull(string exceptionMessageIfAnyNull, params object[] args)
		{
			bool checkForDBNull = false;
			ThrowExceptionIfAnyNull(exceptionMessageIfAnyNull, checkForDBNull, args);
		}

		public static void ThrowExceptionIfAnyNullOrDBNull(string exceptionMessageIfAnyNull, params object[] args)
		{
			bool checkForDBNull = true;
			ThrowExceptionIfAnyNull(exceptionMessageIfAnyNull, checkForDBNull, args);
		}

		public static void ThrowExceptionIfAnyNull(string exceptionMessageIfAnyNull, bool checkForDBNull, params object[] args)
		{
			// Checked first because IsAnyNull enumerates args directly; a single literal null
			// passed as the params argument arrives as a null array and gets this fixed message.
			if (args == null)
			{
				throw new ApplicationException(loc_ExceptionMessage_NullArgsInNullCheck);
			}

			if (IsAnyNull(checkForDBNull, args))
			{
				throw new ApplicationException(exceptionMessageIfAnyNull);
			}
		}

		public static bool IsAnyNull(params object[] args)
		{
			bool checkForDBNull = false;
			return IsAnyNull(checkForDBNull, args);
		}

		public static bool IsAnyNull(bool checkForDBNull, params object[] args)
		{
			bool retVal = false;
			// There is no early exit, but the result matches stopping at the first null; empty
			// args give false.
			foreach (object arg in args)
			{
				if (IsNull(arg, checkForDBNull))
				{
					retVal = true;
				}
			}
			return retVal;
		}

		public static bool IsNull(object objectToCheck, bool checkForDBNull)
		{
			bool retVal = false;

			if (checkForDBNull)
			{
				// DBNull.Value is a single shared instance, so comparing references identifies it.
				retVal = ((objectToCheck == null) || (objectToCheck == DBNull.Value));
			}
			else
			{
				retVal = (objectToCheck == null);
			}

			return retVal;
		}


	}

	#endregion
}
