using System;

namespace ValreNex.Tactical.Common.DataUtilities.NumberConversion
{
	 /// <summary>
	 /// Contract for turning an optional double into text; null maps to a caller-chosen
	 /// replacement.
	 /// </summary>
	 public interface INumericValueStringConverter
	 {
		  /// <summary>
		  /// Convert the a Nullable of type double to a string.
		  /// If the value is null, a replacement string is returned.
		  /// </summary>
		  /// <param name="numericValue"></param>
		  /// <returns></returns>
		  string ConvertNumericValueToString( double? numericValue );
	 }
}
