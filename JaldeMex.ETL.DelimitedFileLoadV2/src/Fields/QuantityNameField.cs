/*
 * Defines a column holding the quantity's ResourceName. It is written only when the visitor has a
 * source-quantity pair; otherwise a placeholder text is written.
 */
namespace JaldeMex.ETL.DelimitedFileLoadV2.Fields
{
    public class QuantityNameField : FieldBase
    {
        public override string DisplayName
        {
            get
            {
                return DelimitedFileLoadV2Resources.QuantityNameFieldDisplayName;
            }
        }
        public override void Accept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
