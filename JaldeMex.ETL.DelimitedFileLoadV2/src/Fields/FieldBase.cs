/*
 * Common base for each column definition of the delimited output. A field is a loadable Plugin
 * that carries header text, quoting options and a DisplayName for editors. It takes part in double
 * dispatch: Accept hands the field to an IFieldVisitor, and the visitor's overload for the
 * concrete type produces the cell text. A field also acts as its own header-name provider and
 * returns an empty dynamic name unless a subclass overrides that method.
 */
using JaldeMex.ETL.Core;
using JaldeMex.ETL.DelimitedFileLoadV2.Interfaces;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace JaldeMex.ETL.DelimitedFileLoadV2.Fields
{
    public abstract class FieldBase : Plugin, IVisitableFileElement, IDynamicHeaderNameProvider
    {
        /// <summary>
        /// Both surround strings default to a single double-quote character, so a wrapped value is
        /// written between two double quotes.
        /// </summary>
        public const string DefaultSurroundFieldStartCharacter = "\"";
        public const string DefaultSurroundFieldEndCharacter = "\"";
        private string _surroundFieldStartCharacter = DefaultSurroundFieldStartCharacter;
        private string _surroundFieldEndCharacter = DefaultSurroundFieldEndCharacter;
        string header;

        [XmlIgnore]
        [Browsable(false)]
        public abstract string DisplayName { get; }
        public abstract void Accept(IFieldVisitor visitor);
        /// <summary>
        /// RefreshProperties.All makes the property grid re-read every property after this one
        /// changes.
        /// </summary>
        [DisplayName("Header row value")]
        [Description("Header row value")]
        [RefreshProperties(RefreshProperties.All)]

        public string Header
        {
            get { return header; }
            set
            {
                header = value;
            }
        }
        [Browsable(false)]
        public int LastKnownZeroBasedStartIndex { get; set; }
        [DisplayName("Wrap field values in double quotes")]
        [Description("Set this to true if you want all values for this field to be wrapped in double quotes")]
        [RefreshProperties(RefreshProperties.All)]
        public bool IsSurroundFieldValuesEnabled { get; set; }
        [DisplayName("Wrap header text in double quotes")]
        [Description("Set this to true if you want all values for this field to be wrapped in double quotes")]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        public virtual bool IsSurroundHeaderTextEnabled { get; set; }
        [Browsable(false)]
        public string SurroundFieldStartText
        {
            get { return _surroundFieldStartCharacter; }
            set
            {
                _surroundFieldStartCharacter = value;
            }
        }
        [Browsable(false)]
        public string SurroundFieldEndText
        {
            get { return _surroundFieldEndCharacter; }
            set
            {
                _surroundFieldEndCharacter = value;
            }
        }
        public override string ToString()
        {
            // string.Format turns a null Header into an empty string, so ToString never returns
            // null; the collection editor shows this text for list entries.
            return string.Format("{0}", Header);
        }
        [Browsable(false)]
        public virtual bool IsHeaderNameDynamic
        {
            get { return false; }
            set { }
        }
        public virtual string GetDynamicFieldHeaderName(SQData pair)
        {
            return string.Empty;
        }
    }
}
