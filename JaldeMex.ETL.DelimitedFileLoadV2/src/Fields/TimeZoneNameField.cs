/*
 * Defines a column holding the ToString of the record timestamp's time zone. The visitor writes a
 * placeholder text when there is no pair and tuple, or when the zone is null.
 */
using JaldeMex.ETL.DelimitedFileLoadV2.Fields;

namespace JaldeMex.ETL.DelimitedFileLoadV2.Fields
{
    public class TimeZoneNameField : FieldBase
    {
        public override string DisplayName
        {
            get
            {
                return DelimitedFileLoadV2Resources.TimeZoneNameFieldDisplayName;
            }
        }
        public override void Accept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
