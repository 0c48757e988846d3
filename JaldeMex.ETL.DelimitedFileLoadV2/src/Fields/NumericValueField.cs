/*
 * Defines the column that carries each record's value. The string visitor writes the tuple value's
 * own ToString, or the null text when the tuple or its value is missing.
 */
namespace JaldeMex.ETL.DelimitedFileLoadV2.Fields
{
    public class NumericValueField : FieldBase
    {
        public override string DisplayName
        {
            get
            {
                return DelimitedFileLoadV2Resources.NumericValueFieldDisplayName;
            }
        }
        public override void Accept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
