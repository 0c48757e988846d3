/*
 * Defines a timestamp column. DateFormat is passed to DateTime.ToString when a cell is written,
 * and IsUtc chooses between the record's UTC timestamp and its source-local timestamp.
 */
using System.ComponentModel;

namespace JaldeMex.ETL.DelimitedFileLoadV2.Fields
{
    public class DateTimeField : FieldBase
    {
        /// <summary>
        /// Defaults to a year-month-day format with 24-hour time; a null or empty format makes
        /// DateTime.ToString fall back to the general pattern of the current culture.
        /// </summary>
        private string _dateFormat = CDateTimeFieldDefaultFormat;
        /// <summary>
        /// Defaults to UTC output. In the grouped timestamp mode the visitor does not read this
        /// flag and writes the UTC key.
        /// </summary>
        private bool _isUtc = true;
        private const string CDateTimeFieldDefaultFormat = "yyyy-MM-dd HH:mm:ss";
        [Category("General Settings")]
        [Description("The date format to use when writing dates to the file.")]
        [DisplayName("Date Format")]
        [Editor(typeof(string), typeof(string))]
        public string DateFormat
        {
            get
            {
                return _dateFormat;
            }
            set
            {
                _dateFormat = value;
            }
        }
        [Category("General Settings")]
        [Description("The date will be exported in UTC time if set to true, in source local time if set to false")]
        [DisplayName("Output in UTC ")]
        [Editor(typeof(string), typeof(string))]
        public bool IsUtc
        {
            get
            {
                return _isUtc;
            }
            set
            {
                _isUtc = value;
            }
        }
        public override string DisplayName
        {
            get
            {
                return DelimitedFileLoadV2Resources.DateTimeFieldDisplayName;
            }
        }
        public override void Accept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
