/*
 * Defines a column holding the quantity's unit name, which the visitor reads from the quantity
 * metadata; ValueNotFoundText is written instead when no unit is available.
 */
using System.ComponentModel;

namespace JaldeMex.ETL.DelimitedFileLoadV2.StandardFields
{
    public class QuantityUnitNameField : Fields.FieldBase
    {
        public override string DisplayName
        {
            get
            {
                return DelimitedFileLoadV2Resources.QuantityUnitNameFieldDisplayName;
            }
        }

        /// <summary>
        /// Defaults to null, in which case the visitor's result is null when no unit is found.
        /// </summary>
        [DisplayName("Text to use if no unit is found")]
        [Description("This text will be written to the 'Unit Name' field if the incoming data does not provide any quantity unit information.")]
        public string ValueNotFoundText { get; set; }

        public override void Accept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
