/*
 * Defines a column holding the source's ResourceName. It is written only when the visitor has a
 * source-quantity pair; otherwise a placeholder text is written.
 */
namespace JaldeMex.ETL.DelimitedFileLoadV2.Fields
{
    public class SourceNameField : FieldBase
    {
        protected string m_Source;

        public override string DisplayName
        {
            get
            {
                return DelimitedFileLoadV2Resources.SourceNameFieldDisplayName;
            }
        }
        public override void Accept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
