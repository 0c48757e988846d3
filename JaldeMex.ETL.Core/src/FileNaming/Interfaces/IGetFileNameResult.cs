/*
 * Result of a file name lookup: a success flag, the file name, and an error message.
 */
namespace JaldeMex.ETL.Core.FileNaming.Interfaces
{
	public interface IGetFileNameResult
	{
		bool WasOperationSuccessful { get; set; }

		string FileName { get; set; }

		string ErrorMessage { get; set; }

	}
}
