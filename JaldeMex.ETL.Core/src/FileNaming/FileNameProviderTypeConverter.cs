using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace JaldeMex.ETL.Core.FileNaming
{
    using JaldeMex.ETL.Core.FileNaming.Interfaces;

    /// <summary>
    /// The type converter for FileNameProviderBase types.
    /// </summary>
    public class FileNameProviderTypeConverter : TypeConverter
    {
        /// <summary>
        /// The convertor to convert types to file name providers.
        /// </summary>
        /// <param name="context">
        /// The context of the conversion.
        /// </param>
        /// <param name="culture">
        /// The culture info.
        /// </param>
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// <param name="destinationType">
        /// The destination type to convert to.
        /// </param>
        /// <returns>
        /// The converted object as a string if converting to string, or an instance descriptor for
        /// other types.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
            Type destinationType)
        {
            // Handle what to do if the destination is a string
            if (destinationType == typeof(string))
            {
                if (value == null)
                {
                    // A null value is shown with the single timestamp convention's display name.
                    return new SingleTimestampFileNamingConvention().DisplayName;
                }

                if (value is FileNameProviderBase)
                {
                    FileNameProviderBase fileNameProvider = (FileNameProviderBase) value;
                    return fileNameProvider.DisplayName;
                }
            }

            // Handle what to do if the destination is an instance descriptor
            if (destinationType == typeof(InstanceDescriptor))
            {
                if (value == null)
                {
                    // For a null value this returns a string even though an InstanceDescriptor was
                    // requested.
                    return new SingleTimestampFileNamingConvention().DisplayName;
                }

                if (value is FileNameProviderBase)
                {
                    // This instance is never used; the descriptor points at the parameterless
                    // constructor of the value's own type, so each subclass is described as itself.
                    FileNameProviderBase fileNameProvider = new SingleTimestampFileNamingConvention();
                    var constructor = value.GetType().GetConstructor(new Type[0]);

                    if (constructor != null)
                    {
                        return new InstanceDescriptor(constructor, new object[0]);
                    }

                }
            }

            // Other destination types, and non-provider values, fall to the default TypeConverter
            // behaviour.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// The convertor to convert strings to a file name provider.
        /// </summary>
        /// <param name="context">
        /// The context of the conversion.
        /// </param>
        /// <param name="culture">
        /// The culture info.
        /// </param>
        /// <param name="value">
        /// The corresponding string value.
        /// </param>
        /// <returns>
        /// The converted object.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Only the default file naming convention may be instantiated when converting from a string.
            return new SingleTimestampFileNamingConvention();
        }

        /// <summary>
        /// A value indicating whether the converter can convert from the specified source type.
        /// </summary>
        /// <param name="context">
        /// The type descriptor context.
        /// </param>
        /// <param name="sourceType">
        /// The source type to check conversion for.
        /// </param>
        /// <returns>
        /// A value indicating whether conversion is possible.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                // Strings are accepted so property grids can offer text entry; see ConvertFrom for
                // what it returns.
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// A value indicating whether the converter can convert the to the specified destination type.
        /// </summary>
        /// <param name="context">
        /// The type descriptor context.
        /// </param>
        /// <param name="destinationType">
        /// The destination type to check conversion for.
        /// </param>
        /// <returns>
        /// A value indicating whether conversion is possible.
        /// </returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor))
            {
                // Both targets handled in ConvertTo are advertised here.
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }
    }
}
