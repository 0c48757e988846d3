/*
 * Base for columns whose header text is computed at run time: IsHeaderNameDynamic is fixed to
 * true, and the header provider is held only in memory.
 */
using JaldeMex.ETL.DelimitedFileLoadV2.Fields;
using JaldeMex.ETL.DelimitedFileLoadV2.Interfaces;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JaldeMex.ETL.DelimitedFileLoadV2.Fields
{
    public abstract class DynamicFieldBase : FieldBase, IDynamicHeaderField
    {
        public override bool IsHeaderNameDynamic
        {
            get { return true; }
        }
        /// <summary>
        /// Subclasses that do not override Accept reach the visitor's DynamicFieldBase overload,
        /// which writes the grouped values row.
        /// </summary>
        public override void Accept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }
        /// <summary>
        /// XmlIgnore keeps the provider out of serialized settings, so it has to be assigned again
        /// after loading.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public IDynamicHeaderNameProvider DynamicHeaderNameProvider
        {
            get;
            set;
        }
    }
}
