using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Linq;

namespace ValreNex.Tactical.Common.DataUtilities.Editors
{
	 /// <summary>
	 /// This converts a <see cref="SingleConfigurationItem"/> into a display string for the PropertyGrid.
	 /// </summary>
	 public class SingleConfigurationItemConverter : TypeConverter
	 {
		  #region Private Fields

		  private const char PasswordChar = '•'; // from IIsPasswordBox implementation

		  #endregion Private Fields

		  #region Public Methods

		  /// <summary>
		  /// This converts the data item into a string to show that it is configured or not configured
		  /// </summary>
		  /// <param name="context"></param>
		  /// <param name="culture"></param>
		  /// <param name="value"></param>
		  /// <param name="destType"></param>
		  /// <returns></returns>
		  public override object ConvertTo( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destType )
		  {
				// Only string conversion of this type is handled; every other request goes to the
				// base converter.
				if( destType == typeof( string ) && value is SingleConfigurationItem )
				{
					 string returnText = "Click to configure →";
					 SingleConfigurationItem configItem = value as SingleConfigurationItem;
					 // Any non-empty value shows a fixed 12 bullets, so the display never reveals
					 // the real length.
					 if( configItem != null && configItem.ConfigurationItemValue != null && configItem.ConfigurationItemValue.Length > 0 )
					 {
						  returnText = new string( PasswordChar, 12 );
					 }

					 return returnText;
				}

				// fall back on base
				return base.ConvertTo( context, culture, value, destType );
		  }

		  #endregion Public Methods
	 }
}
