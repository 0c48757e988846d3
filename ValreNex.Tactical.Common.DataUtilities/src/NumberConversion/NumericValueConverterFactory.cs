/*
 * Builds an INumericValueStringConverter for a culture option. The invariant option keeps the
 * converter's default culture, the current-culture option replaces it with the caller's current
 * culture, and any other value throws.
 */
using System;

namespace ValreNex.Tactical.Common.DataUtilities.NumberConversion
{
	 public class NumericValueConverterFactory
	 {
		  public enum NumericValueCultureType
		  {
				[System.ComponentModel.Description("Convert numeric values to text using the invariant culture")]
				UseInvariantCulture,

				[System.ComponentModel.Description("Convert numeric values to text using the the current culture")]
				UseCurrentCulture
		  }

		  public static INumericValueStringConverter GetNumericValueStringConverter( NumericValueCultureType option )
		  {
				INumericValueStringConverter returnConverter = null;
				switch( option )
				{
					 case NumericValueCultureType.UseInvariantCulture:
						  // The converter's constructor already sets Culture to the invariant
						  // culture, so nothing more is set here.
						  returnConverter = new NumericValueStringConverter();
						  break;

					 case NumericValueCultureType.UseCurrentCulture:
						  // The culture is read once, when the factory runs, so later changes to
						  // the thread's culture do not reach this converter.
						  returnConverter = new NumericValueStringConverter() { Culture = System.Globalization.CultureInfo.CurrentCulture };
						  break;

					 default:
						  // This is reached by integers cast to the enum that name no member, for
						  // example (NumericValueCultureType)5.
						  throw new ArgumentOutOfRangeException( "option" );
				}

				return returnConverter;
		  }
	 }
}
