using System;
using System.ComponentModel;
using System.Globalization;

namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// This class allows an enum to be converted to a string using the description attribute.
	/// </summary>
	public class EnumToStringUsingDescriptionConverter : EnumConverter
	{
		/// <summary>
		/// Parameterized constructor.
		/// </summary>
		/// <param name="type"></param>
		public EnumToStringUsingDescriptionConverter(Type type)
			: base(type)
		{
		}

		/// <summary>
		/// Function to determine if conversion into an enum is possible from the source type.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="sourceType"></param>
		/// <returns>Boolean value indicating if it is possible to convert the type provided.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Strings are accepted here because ConvertFrom matches them against descriptions and
			// field names.
			return (sourceType == typeof(string)) || TypeDescriptor.GetConverter(typeof(Enum)).CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts the value from the source type to the enum.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <returns>The converted enum.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// Text that matches no description or field name comes back as the same string,
				// not an enum value.
				return GetEnumValue(EnumType, (string)value);
			}
			if (value is Enum)
			{
				// Converting from an Enum returns its description string, not an enum.
				return GetEnumDescription((Enum)value);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the enum type to a given destination type.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <param name="destinationType"></param>
		/// <returns>The converted object.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is Enum && destinationType == typeof(string))
			{
				return GetEnumDescription((Enum)value);
			}
			if (value is string && destinationType == typeof(string))
			{
				// GetField returns null for text that is not a field name, and that causes a
				// NullReferenceException there.
				return GetEnumDescription(EnumType, (string)value);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Returns the description of an enum converted to a string.
		/// </summary>
		/// <param name="value"></param>
		/// <returns>The converted string.</returns>
		public static string GetEnumDescription(Enum value)
		{
			string name = value.ToString();
			// For a value that is no single named member, such as combined flags or an undefined
			// number, GetField returns null and this line throws.
			object[] attrs = value.GetType().GetField(name).GetCustomAttributes(typeof(DescriptionAttribute), false);
			// return the description as a string
			return ((attrs.Length > 0) ? ((DescriptionAttribute)attrs[0]).Description : name);
		}

		/// <summary>
		/// Returns the description of an enum converted to a string.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="name"></param>
		/// <returns>The converted string.</returns>
		public static string GetEnumDescription(Type value, string name)
		{
			object[] attrs = value.GetField(name).GetCustomAttributes(typeof(DescriptionAttribute), false);
			// return the description as a string
			return ((attrs.Length > 0) ? ((DescriptionAttribute)attrs[0]).Description : name);
		}

		/// <summary>
		/// Converts the description of an enum to its value.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="description"></param>
		/// <returns>The converted enum value.</returns>
		public static object GetEnumValue(Type value, string description)
		{
			// GetFields with no arguments returns only public fields, which for an enum are its
			// members, so the hidden value__ field is not matched.
			System.Reflection.FieldInfo[] fields = value.GetFields();
			foreach (System.Reflection.FieldInfo field in fields)
			{
				// get the description of this field
				DescriptionAttribute[] attrs = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
				// if the description for this field is found or the field name is found, parse the field
				if ((attrs.Length > 0 && attrs[0].Description == description) || field.Name == description)
				{
					// The argument is ignored for static enum fields; the member's boxed enum
					// value is returned.
					return field.GetValue(field.Name);
				}
			}
			// return the enum if not found
			return description;
		}
	}
}
