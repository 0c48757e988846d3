using System.Collections.Generic;

namespace JaldeMex.ETL.Core.JobManagement
{
	/// <summary>
	/// Any task that represents a simple list of settings built on a Dictionary (such as the source name mapper tasks) 
	/// can implement this method and will automatically get the "table view" functionality.
	/// </summary>
	public interface IBrowsableSettingsTask
    {
		/// <summary>
		/// Returns the settings dictionary that the table view displays, one entry for each
		/// setting.
		/// </summary>
		IDictionary<string, object> GetBrowsableTaskSettings();
	}
}
