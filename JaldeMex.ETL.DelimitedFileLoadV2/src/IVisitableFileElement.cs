namespace JaldeMex.ETL.DelimitedFileLoadV2
{
	/// <summary>
	/// Interface declaring method allowing visitor-pattern use
	/// </summary>
	public interface IVisitableFileElement
	{
		/// <summary>
		/// Implements visitor pattern functionality
		/// </summary>
		/// <param name="visitor">Class implementing IFieldVisitor that will perform required action</param>
		void Accept(IFieldVisitor visitor);
	}
}
