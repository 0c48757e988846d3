using System;
using System.Globalization;

namespace ValreNex.Tactical.Common.DataUtilities.NumberConversion
{
	 /// <summary>
	 /// Formats doubles with a configurable culture; invariant by default.
	 /// </summary>
	 public class NumericValueStringConverter : INumericValueStringConverter
	 {
		  private CultureInfo _culture;
		  private readonly CultureInfo _defaultCultureInfo = CultureInfo.InvariantCulture;

		  public NumericValueStringConverter()
				: base()
		  {
				this.Culture = _defaultCultureInfo;
		  }

		  /// <summary>
		  /// This property gets or sets the culture information that is used to convert double values to strings.
		  /// If the property is not set already, the <see cref="CultureInfo.InvariantCulture"/> is returned.
		  /// </summary>
		  /// <returns>
		  ///    A culture info object that is used in string conversion.
		  /// </returns>
		  public CultureInfo Culture
		  {
				get
				{
					 // Setting Culture to null falls back to the invariant culture on the next
					 // read rather than failing.
					 if( _culture == null )
					 {
						  _culture = _defaultCultureInfo;
					 }

					 return _culture;
				}
				set
				{
					 _culture = value;
				}
		  }

		  /// <summary>
		  /// This property gets or sets the string replacement value for a null value encountered in the
		  /// <see cref="ConvertNumericValueToString"/> method. Since the number can be null, it is up to the
		  /// code to determine what to use as a replacement in this case.
		  /// </summary>
		  public string NullValueReplacementString { get; set; }

		  /// <summary>
		  /// Converts the double value provided to a string. If the value is null, the <see cref="NullValueReplacementString"/>
		  /// is returned instead.
		  /// </summary>
		  /// <param name="numericValue"></param>
		  /// <returns></returns>
		  public string ConvertNumericValueToString( double? numericValue )
		  {
				// With InvariantCulture 1234.5 gives "1234.5"; with a German culture it gives
				// "1234,5". A null value returns NullValueReplacementString, which itself is null
				// until set.
				string returnString = !numericValue.HasValue ? NullValueReplacementString : Convert.ToString( numericValue, Culture );
				return returnString;
		  }
	 }
}
