/*
 * Exposes a read-only display name for a file name provider.
 */
namespace JaldeMex.ETL.Core.FileNaming.Interfaces
{
	public interface IFileNameProviderDisplayName
	{
		string DisplayName { get; }
	}
}
