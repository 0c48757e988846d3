/*
 * Turns one field definition into the text of one cell through double dispatch. Each static
 * ConvertFileElementToString overload builds a fresh visitor in one of three input modes: a
 * source-quantity pair with one tuple, a UTC timestamp with a row of values, or no inputs. It then
 * calls Accept on the element and returns the text that the matching Visit overload stored. Each
 * Visit reads the mode flags and writes either real data or a fixed placeholder, so the same field
 * list can be rendered for per-record rows, grouped rows or with no data.
 */
using JaldeMex.ETL.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JaldeMex.ETL.DelimitedFileLoadV2.Fields;
using ValreNex.Tactical.Common.DataUtilities.NumberConversion;
using JaldeMex.ETL.DelimitedFileLoadV2.StandardFields;

namespace JaldeMex.ETL.DelimitedFileLoadV2
{
    public class FileElementToStringVisitor : IFieldVisitor
    {
        private enum RequiredInputsType
        {
            [Description("A pair and TVTuple object is provided as inputs to the conversion.")]
            PairAndTVTuple,
            [Description("A collection of data grouped by UTC timestamp is provided as inputs to the conversion.")]
            TimestampUtcAndValues,
            [Description("No inputs are provided to the conversion.")]
            None
        }

        /// <summary>
        /// Default text written for a missing value in the pair-and-tuple mode.
        /// </summary>
        private static readonly string CNullValueStringDefaultValue = "NULL";
        
        /// <summary>
        /// Placeholder texts written when a field needs data that the current input mode does not
        /// supply.
        /// </summary>
        private static readonly string ValueFieldNotApplicableString = "No Value Info";
        private static readonly string SourceNameFieldNotApplicableString = "No Source Info";
        private static readonly string QuantityNameFieldNotApplicableString = "No Quantity Info";
        private static readonly string SourceQuantityNameFieldNotApplicableString = "No Source Quantity Info";
        private static readonly string UnitNameFieldNotApplicableString = "No Unit Info";
        private static readonly string TimestampFieldNotApplicableString = "No Timestamp Info";
        private static readonly string TimeZoneNameFieldNotApplicableString = "No Time Zone Info";

        /// <summary>
        /// Holds the result of the visit; each static converter reads it after Accept returns. It
        /// stays null if the visited overload assigns nothing.
        /// </summary>
        private string _convertedStringValue;
        private INumericValueStringConverter _numericValueStringConverter;
        private DateTime _timestampUtc;
        private List<double?> _values;
        private SQData _pair;
        private TVTuple _tuple;
        private RequiredInputsType _requiredInputsOption = RequiredInputsType.PairAndTVTuple;
        /// <summary>
        /// Together these two flags encode the mode: both false means pair and tuple, the first
        /// true means no inputs, and the second true means timestamp and values.
        /// </summary>
        private bool _isRequiredInputsOptionSetToNone = false;
        private bool _isRequiredInputsOptionSetToTimestampUtcAndValue = false;
        private NumericValueConverterFactory.NumericValueCultureType _numericValueToStringCultureOption = 
            NumericValueConverterFactory.NumericValueCultureType.UseCurrentCulture;
        private FileElementToStringVisitor(SQData pair, TVTuple tuple)
        {
            _requiredInputsOption = RequiredInputsType.PairAndTVTuple;
            _isRequiredInputsOptionSetToNone = false;
            _isRequiredInputsOptionSetToTimestampUtcAndValue = false;
            // The converter is fetched before any Visit runs, so a missing converter fails
            // construction rather than a later conversion.
            InitializeNumericValueConverter();
            _pair = pair;
            _tuple = tuple;
            NullValueString = CNullValueStringDefaultValue;
        }
        private FileElementToStringVisitor(DateTime timestampUtc, List<double?> values)
        {
            _requiredInputsOption = RequiredInputsType.TimestampUtcAndValues;
            _isRequiredInputsOptionSetToNone = false;
            _isRequiredInputsOptionSetToTimestampUtcAndValue = true;
            InitializeNumericValueConverter();
            _timestampUtc = timestampUtc;
            _values = values;
        }
        private FileElementToStringVisitor()
        {
            _requiredInputsOption = RequiredInputsType.None;
            _isRequiredInputsOptionSetToNone = true;
            _isRequiredInputsOptionSetToTimestampUtcAndValue = false;
            InitializeNumericValueConverter();
        }
        public string NullValueString { get; set; }
        public string NoValueReplacementString { get; set; }

        private void InitializeNumericValueConverter()
        {
            _numericValueStringConverter = 
                NumericValueConverterFactory.GetNumericValueStringConverter(_numericValueToStringCultureOption);
            // Throws when the factory returns no converter, which stops conversion in every mode,
            // including modes that never format numbers.
            if (_numericValueStringConverter == null) throw new ApplicationException("Could not retrieve the object required to convert numeric values to text.");
        }

        /// <summary>
        /// Per-record mode: source, quantity, value, date, time zone and unit fields read the pair
        /// and tuple, while dynamic fields produce null because no values row is set.
        /// </summary>
        public static string ConvertFileElementToString(IVisitableFileElement fileElement, SQData pair, TVTuple tuple)
        {
            FileElementToStringVisitor visitor = new FileElementToStringVisitor(pair, tuple);

            fileElement.Accept(visitor);

            return visitor._convertedStringValue;
        }

        /// <summary>
        /// Grouped mode: dynamic fields write the comma-joined values and date fields write the
        /// timestamp, while fields tied to a single pair write their placeholders.
        /// </summary>
        public static string ConvertFileElementToString(IVisitableFileElement fileElement, DateTime timestampUtc, List<double?> values)
        {
            FileElementToStringVisitor visitor = new FileElementToStringVisitor(timestampUtc, values);

            fileElement.Accept(visitor);

            return visitor._convertedStringValue;
        }

        /// <summary>
        /// No-input mode: source, quantity, value, date, time zone, source-quantity and unit fields
        /// write their placeholders, constant fields still write their Constant, and dynamic fields
        /// produce null.
        /// </summary>
        public static string ConvertFileElementToString(IVisitableFileElement fileElement)
        {
            FileElementToStringVisitor visitor = new FileElementToStringVisitor();

            fileElement.Accept(visitor);

            return visitor._convertedStringValue;
        }

        public void Visit(SourceNameField sourceNameField)
        {
            bool isPairAndTupleInput = !_isRequiredInputsOptionSetToNone && !_isRequiredInputsOptionSetToTimestampUtcAndValue;
            // _pair.Source is dereferenced without a null check, so callers must pass a pair with
            // a source in this mode.
            _convertedStringValue = (isPairAndTupleInput) ? _pair.Source.ResourceName : SourceNameFieldNotApplicableString;
        }
        public void Visit(QuantityNameField nameField)
        {
            bool isPairAndTupleInput = !_isRequiredInputsOptionSetToNone && !_isRequiredInputsOptionSetToTimestampUtcAndValue;
            _convertedStringValue = isPairAndTupleInput ? _pair.Quantity.ResourceName : QuantityNameFieldNotApplicableString;
        }
        public void Visit(DynamicFieldBase field)
        {
            // Only the grouped mode sets _values; in the other modes the result is left
            // unassigned.
            if (_values != null)
            {
                List<string> valuesConvertedToString = new List<string>();
                // Example: values [1.5, null, 2] become the text of 1.5, then NullValueString,
                // then the text of 2, joined with commas. Each number is formatted by the culture
                // converter.
                foreach (var value in _values)
                {
                    if (value == null)
                    {
                        valuesConvertedToString.Add(NullValueString); 
                    }
                    else
                    {
                        valuesConvertedToString.Add(_numericValueStringConverter.ConvertNumericValueToString(value));
                    }
                }
                this._convertedStringValue = String.Join(",", valuesConvertedToString.ToArray());
            }
        }
        public void Visit(ConstantValueField valueField)
        {
            // Copied as is in every mode; a null Constant gives a null result.
            this._convertedStringValue = valueField.Constant;
        }
        public void Visit(NumericValueField field)
        {
            bool isPairAndTupleInput = !_isRequiredInputsOptionSetToNone && !_isRequiredInputsOptionSetToTimestampUtcAndValue;
            if (isPairAndTupleInput)
            {
                // Uses Val.ToString rather than the culture converter; a missing tuple or a
                // missing value writes NullValueString.
                _convertedStringValue = _tuple != null && _tuple.Val != null ? _tuple.Val.ToString() : NullValueString;
            }
            else
            {
                _convertedStringValue = ValueFieldNotApplicableString;
            }
        }
        public void Visit(DateTimeField field)
        {
            bool isPairAndTupleInput = !_isRequiredInputsOptionSetToNone && !_isRequiredInputsOptionSetToTimestampUtcAndValue;
            if (isPairAndTupleInput)
            {
                // IsUtc picks the UTC timestamp or the source-local timestamp, and both are
                // formatted with DateFormat. This branch needs a non-null tuple.
                _convertedStringValue = (field.IsUtc) ? _tuple.Timestamp.TimestampUTC.ToString(field.DateFormat) : _tuple.Timestamp.TimestampSourceLocal.ToString(field.DateFormat);
            }
            else if (_isRequiredInputsOptionSetToTimestampUtcAndValue)
            {
                // Grouped rows are keyed by UTC time, so this writes the UTC key whatever IsUtc
                // says.
                _convertedStringValue = _timestampUtc.ToString(field.DateFormat);
            }
            else
            {
                _convertedStringValue = TimestampFieldNotApplicableString;
            }
        }
        public void Visit(TimeZoneNameField nameField)
        {
            bool isPairAndTupleInput = !_isRequiredInputsOptionSetToNone && !_isRequiredInputsOptionSetToTimestampUtcAndValue;
            if (isPairAndTupleInput)
            {
                // Needs a tuple with a timestamp; only a null Timezone falls back to the
                // placeholder.
                _convertedStringValue = (_tuple.Timestamp.Timezone != null) ? _tuple.Timestamp.Timezone.ToString() : TimeZoneNameFieldNotApplicableString;
            }
            else
            {
                _convertedStringValue = TimeZoneNameFieldNotApplicableString;
            }
        }
        public void Visit(SourceQuantityField sourceQuantityField)
        {
            if (_isRequiredInputsOptionSetToNone || _isRequiredInputsOptionSetToTimestampUtcAndValue)
            {
                _convertedStringValue = SourceQuantityNameFieldNotApplicableString;
            }
            else
            {
                // Reuses the header-name builder, so the cell shows the same source and quantity
                // label that the field builds for a dynamic header.
                _convertedStringValue = sourceQuantityField.GetDynamicFieldHeaderName(_pair);
            }
        }
        public void Visit(QuantityUnitNameField quantityUnitNameField)
        {
            // Cleared first so that a null field yields an empty string rather than null.
            _convertedStringValue = string.Empty;
            if (quantityUnitNameField == null) return;

            if (_isRequiredInputsOptionSetToNone || _isRequiredInputsOptionSetToTimestampUtcAndValue)
            {
                _convertedStringValue = UnitNameFieldNotApplicableString;
            }
            else
            {
                // ValueNotFoundText is the fallback. It is replaced only when the quantity's
                // metadata holds a non-null QuantityUnitName entry, whose ToString then becomes
                // the cell text. A null pair, quantity or dictionary keeps the fallback.
                _convertedStringValue = quantityUnitNameField.ValueNotFoundText;
                const string CMetadataDictionaryQuantityUnitNameKey = "QuantityUnitName";
                if (_pair != null && _pair.Quantity != null && _pair.Quantity.ResourceMetaDataDictionary != null && _pair.Quantity.ResourceMetaDataDictionary.ContainsKey(CMetadataDictionaryQuantityUnitNameKey))
                {
                    var qtyUnitName = _pair.Quantity.ResourceMetaDataDictionary[CMetadataDictionaryQuantityUnitNameKey];
                    if (qtyUnitName != null)
                    {
                        _convertedStringValue = qtyUnitName.ToString();
                    }
                }
            }
        }
    }
}
