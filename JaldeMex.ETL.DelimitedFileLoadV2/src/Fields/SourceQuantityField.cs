/*
 * Defines a column whose text joins a source name and a quantity name. The text serves as a
 * dynamic header label and, in per-record output, as the cell text. Four settings shape it: full
 * or short source name, full or short quantity name, and an optional delimiter between the two
 * parts. GetDynamicFieldHeaderName builds the text from whatever pair it is given.
 */
using JaldeMex.ETL.Core;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace JaldeMex.ETL.DelimitedFileLoadV2.Fields
{
    public class SourceQuantityField : FieldBase
    {
        private const string ConfigSettingCategorySourceQuantityNameOptions = "Source and Quantity Name Options";
        private const string ConfigSettingCategorySourceQuantityDelmiterOptions = "Source Quantity Delimiter Options";
        [Category(ConfigSettingCategorySourceQuantityNameOptions)]
        [DisplayName("Use the Fully Qualified Source Name in Header")]
        [Description("Determines if the fully qualified source name is used in this field's header label. " +
            "The fully qualified name includes the ID, namespace, name and type information. " +
            "If this is set to False, only the source name is used.")]
        public bool IsFullSourceNameInHeaderEnabled { get; set; }
        [Category(ConfigSettingCategorySourceQuantityNameOptions)]
        [DisplayName("Use the Fully Qualified Quantity Name in Header")]
        [Description("Determines if the fully qualified quantity name is used in this field's header label. " +
            "The fully qualified name includes the ID, namespace, name and type information. " +
            "If this is set to False, only the quantity name is used.")]
        public bool IsFullQuantityNameInHeaderEnabled { get; set; }
        [Category(ConfigSettingCategorySourceQuantityDelmiterOptions)]
        [DisplayName("Use the 'Source Quantity Delimiter'")]
        [Description("Determines if the source quantity delimiter is inserted between the source and quantity parts of this field's header label.")]
        public bool IsSourceQuantityDelimiterEnabled { get; set; }
        [Category(ConfigSettingCategorySourceQuantityDelmiterOptions)]
        [DisplayName("Source Quantity Delimiter")]
        [Description("The delimiter inserted between the source and quantity parts of this field's header label.")]
        public string SourceQuantityDelimiter { get; set; }

        /// <summary>
        /// A new field has the delimiter off and empty, and both name options default to false, so
        /// it joins the two short ResourceNames directly.
        /// </summary>
        public SourceQuantityField()
        {
            IsSourceQuantityDelimiterEnabled = false;
            SourceQuantityDelimiter = string.Empty;
        }
        public override void Accept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }
        public override string DisplayName
        {
            get { return "Source Quantity Field"; }
        }
        /// <summary>
        /// Appends the source part, then the optional delimiter, then the quantity part. Example:
        /// source ResourceName Feeder1 and quantity ResourceName Energy with the delimiter enabled
        /// as "_" give Feeder1_Energy. With the delimiter disabled the result is Feeder1Energy.
        /// Enabling either full-name option swaps in GetFullyQualifiedName for that part.
        /// </summary>
        public override string GetDynamicFieldHeaderName(SQData pair)
        {
            StringBuilder headerName = new StringBuilder();
            if (this.IsFullSourceNameInHeaderEnabled)
            {
                headerName.Append(pair.Source.GetFullyQualifiedName());
            }
            else
            {
                headerName.Append(pair.Source.ResourceName);
            }
            // The delimiter text is added only while the flag is true, so a configured delimiter
            // has no effect while the flag is off; an empty delimiter with the flag on adds
            // nothing.
            if (this.IsSourceQuantityDelimiterEnabled)
            {
                headerName.Append(SourceQuantityDelimiter);
            }
            if (this.IsFullQuantityNameInHeaderEnabled)
            {
                headerName.Append(pair.Quantity.GetFullyQualifiedName());
            }
            else
            {
                headerName.Append(pair.Quantity.ResourceName);
            }
            return headerName.ToString();
        }
    }
}
