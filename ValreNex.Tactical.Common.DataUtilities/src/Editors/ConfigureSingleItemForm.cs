using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace ValreNex.Tactical.Common.DataUtilities.Editors
{
	 public partial class ConfigureSingleItemForm : Form
	 {
		  #region Public Members

		  /// <summary>
		  /// Constructor
		  /// </summary>
		  /// <param name="configurationItem"></param>
		  public ConfigureSingleItemForm( SingleConfigurationItem configurationItem )
		  {
				// The item is kept but never written to by this form; callers read ConfiguredValue
				// after the dialog closes.
				m_ConfigurationItem = configurationItem;

				InitializeComponent();

				InitializeValues();

				// Create a managed WPF PasswordBox to use to encrypt the stored data using the System.Security.Cryptography.ProtectedData class:
				//   http://msdn.microsoft.com/en-us/library/system.security.cryptography.protecteddata(v=vs.110).aspx
				m_PasswordBox = new System.Windows.Controls.PasswordBox();
				// Entries longer than 1000 characters are cut off by the PasswordBox.
				m_PasswordBox.MaxLength = 1000;
				m_PasswordBox.BorderBrush = System.Windows.SystemColors.ControlDarkDarkBrush;

				// Load the managed control into the element host.
				elementHost1.Child = m_PasswordBox;
		  }

		  /// <summary>
		  /// This holds the configured value that is subsequently encrypted upon storage.
		  /// </summary>
		  public SecureString ConfiguredValue
		  {
				// SecurePassword returns a new SecureString on each read, so each call gives an
				// independent copy.
				get
				{
					 return m_PasswordBox.SecurePassword;
				}
		  }

		  #endregion Public Members

		  #region Private Members

		  private SingleConfigurationItem m_ConfigurationItem;
		  private System.Windows.Controls.PasswordBox m_PasswordBox;

		  /// <summary>
		  /// This method initializes all variables after the GUI componeents have been created
		  /// or when the GUI components are refreshed if any change to make those build out more
		  /// components.
		  /// </summary>
		  private void InitializeValues()
		  {
		  }

		  #endregion Private Members
	 }
}
