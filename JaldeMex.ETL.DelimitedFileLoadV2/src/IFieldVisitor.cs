using JaldeMex.ETL.DelimitedFileLoadV2.Fields;
using JaldeMex.ETL.DelimitedFileLoadV2.StandardFields;

namespace JaldeMex.ETL.DelimitedFileLoadV2
{
	/// <summary>
	/// Interface for visitor pattern implementation
	/// </summary>
	public interface IFieldVisitor
	{
		/// <summary>
		/// Method for visiting <see cref="SourceNameField"/>
		/// </summary>
		/// <param name="nameField"><see cref="SourceNameField"/> to be visited</param>
		void Visit(SourceNameField nameField);

		/// <summary>
		/// Method for visiting <see cref="QuantityNameField"/>
		/// </summary>
		/// <param name="nameField"><see cref="QuantityNameField"/> to be visited</param>
		void Visit(QuantityNameField nameField);
		/// <summary>
		/// Method for visiting <see cref="DynamicFieldBase"/>
		/// </summary>
		/// <param name="field"><see cref="DynamicFieldBase"/> to be visited</param>
		void Visit(DynamicFieldBase field);
		/// <summary>
		/// Method for visiting <see cref="ConstantValueField"/>
		/// </summary>
		/// <param name="valueField"><see cref="ConstantValueField"/> to be visited</param>
		void Visit(ConstantValueField valueField);
		/// <summary>
		/// Method for visiting <see cref="NumericValueField"/>
		/// </summary>
		/// <param name="field"><see cref="NumericValueField"/> to be visited</param>
		void Visit(NumericValueField field);
		/// <summary>
		/// Method for visiting <see cref="DateTimeField"/>
		/// </summary>
		/// <param name="field"><see cref="DateTimeField"/> to be visited</param>
		void Visit(DateTimeField field);
		/// <summary>
		/// Method for visiting <see cref="TimeZoneNameField"/>
		/// </summary>
		/// <param name="nameField"><see cref="TimeZoneNameField"/> to be visited</param>
		void Visit(TimeZoneNameField nameField);

        /// <summary>
        /// Method for visiting <see cref="SourceQuantityField"/>
        /// </summary>
        /// <param name="sourceQuantityField"><see cref="SourceQuantityField"/> to be visited</param>
        void Visit(SourceQuantityField sourceQuantityField);
		
		/// <summary>
		/// Method for visiting <see cref="QuantityUnitNameField"/>
		/// </summary>
		/// <param name="quantityUnitNameField"><see cref="QuantityUnitNameField"/> to be visited</param>
		void Visit(QuantityUnitNameField quantityUnitNameField);
    }
}
