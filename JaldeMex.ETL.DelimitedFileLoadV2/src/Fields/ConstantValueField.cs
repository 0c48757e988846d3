/*
 * Defines a column whose every cell is the fixed Constant text, which the string visitor copies as
 * is whatever inputs it was given.
 */
using System.ComponentModel;

namespace JaldeMex.ETL.DelimitedFileLoadV2.Fields
{
    public class ConstantValueField : FieldBase
    {
        protected string constant;
        public string Constant
        {
            get { return constant; }
            set
            {
                constant = value;
            }
        }
        /// <summary>
        /// Only re-declares the base property with Browsable(false); reading and writing go
        /// straight to the FieldBase value.
        /// </summary>
        [Browsable(false)]
        public override bool IsSurroundHeaderTextEnabled
        {
            get
            {
                return base.IsSurroundHeaderTextEnabled;
            }
            set
            {
                base.IsSurroundHeaderTextEnabled = value;
            }
        }
        public override string DisplayName
        {
            get
            {
                return DelimitedFileLoadV2Resources.ConstantValueFieldDisplayName;
            }
        }
        public override void Accept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
