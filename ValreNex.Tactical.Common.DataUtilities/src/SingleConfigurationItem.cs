using System.Security;
using System.ComponentModel;
using ValreNex.Tactical.Common.DataUtilities.Editors;
using System.Drawing.Design;

namespace ValreNex.Tactical.Common.DataUtilities
{
	 /// <summary>
	 /// This is a definition for a single configuration item that contains all the information required to configure a single setting.
	 /// The type converter is assigned to this class so the PropertyGrid can convert the input into a single string.
	 /// The UITypeEditor brings in the user interface to allow the user to configure the value with a dialog.
	 /// </summary>
	 [TypeConverter( typeof( SingleConfigurationItemConverter ) )]
	 [Editor( typeof( SingleConfigurationItemEditor ), typeof( UITypeEditor ) )]
	 public class SingleConfigurationItem
	 {
		  #region Public Members

		  /// <summary>
		  /// Base constructor
		  /// </summary>
		  public SingleConfigurationItem()
		  {
				// Build out empty encrypted string.
				ConfigurationItemValue = CryptoUtilities.ToSecureString( string.Empty );
		  }

		  /// <summary>
		  /// Constructor that allows for direct definition of configuration item value.
		  /// </summary>
		  /// <param name="itemValue">The encrypted string for the configuration item value</param>
		  public SingleConfigurationItem( SecureString itemValue )
		  {
				// A null value is rejected so the converter and encryption code can rely on a
				// non-null SecureString.
				if( itemValue == null )
				{
					 throw new System.ArgumentNullException( "itemValue", "The configuration item's value cannot be null." );
				}
				else
				{
					 // The instance is stored as given, not copied, so later changes to it by the
					 // caller show through here.
					 ConfigurationItemValue = itemValue;
				}
		  }

		  /// <summary>
		  /// Keep the configuration item value. Also, this is not browseable so we can hide this.
		  /// </summary>
		  [Browsable( false )]
		  public SecureString ConfigurationItemValue { get; set; }

		  #endregion Public Members
	 }
}
