/*
 * Describes a key/value text layout (separator, enclosing characters, whether a key is present)
 * and derives from it both a string.Format pattern for writing entries and a regular expression
 * for reading them. Parse runs the expression, checks the first match with IsMatchValid, then
 * splits each repetition of the outer group on the separator into a Hashtable. The static
 * GetFormatString overloads build a temporary instance and call its virtual method.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace ValreNex.Tactical.Common.DataUtilities
{
	#region Public Classes, Delegates, Enums, & Interfaces
	#endregion
	
	#region Component To Be Exposed Through XML Web Service
	#endregion	
	
	#region Helper and Support Classes
	/// <summary>
	/// Used to specify the format a string with key value pairs is in.<br />
	/// e.g. Key=Value
	/// </summary>
	public class KeyValueStringFormat
	{
		#region Fields
			#region Constants
		private const char c_DefaultOpeningParenthesis = '[';
		private const char c_DefaultClosingParenthesis = ']';
		private const char c_DefaultKeyValueSeparator = '=';

		private const bool c_DefaultIncludeKey = true;

		/// <summary>
		/// Group 1 is the outer group that ends in ')+', so its Captures hold one entry per
		/// repetition, not just the last.
		/// </summary>
		private const int c_MainGroupIndexForParse = 1;
			#endregion

			#region Nested Types
		/// <summary>
		/// These member names become the regex group names through ToString, so renaming a member
		/// renames the group.
		/// </summary>
		protected enum RegExPatternGroupNames
		{
			Key,
			Value,
		}
			#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// Chains with IncludeKey true; IncludeParentheses stays true through its field
		/// initializer.
		/// </summary>
		public KeyValueStringFormat()
			: this(c_DefaultIncludeKey)
		{
		}
		#endregion

		#region Inline Properties
/// <summary>
/// Initializers run before any constructor body, so every instance starts with '=', '[' and ']' and
/// parentheses on; constructors overwrite only the flags they receive.
/// </summary>
protected char _keyValueSeparator = c_DefaultKeyValueSeparator;
protected char _openingParenthesis = c_DefaultOpeningParenthesis;
protected char _closingParenthesis = c_DefaultClosingParenthesis;
protected bool _includeParentheses = true;
protected bool _includeKey = c_DefaultIncludeKey;
		#endregion

		#region Constructors
		public KeyValueStringFormat(bool includeKey)
		{
			IncludeKey = includeKey;
		}

		public KeyValueStringFormat(bool includeKey, bool includeParentheses)
		{
			IncludeKey = includeKey;
			IncludeParentheses = includeParentheses;
		}
		#endregion Constructors

		#region Properties
		public char OpeningParenthesis
		{
			get
			{
				return _openingParenthesis;
			}
			set
			{
				_openingParenthesis = value;
			}
		}

		public char ClosingParenthesis
		{
			get
			{
				return _closingParenthesis;
			}
			set
			{
				_closingParenthesis = value;
			}
		}

		public bool IncludeParentheses
		{
			get
			{
				return _includeParentheses;
			}
			set
			{
				_includeParentheses = value;
			}
		}

		public bool IncludeKey
		{
			get
			{
				return _includeKey;
			}
			set
			{
				_includeKey = value;
			}
		}

		public char KeyValueSeparator
		{
			get
			{
				return _keyValueSeparator;
			}
			set
			{
				_keyValueSeparator = value;
			}
		}

		/// <summary>
		/// Rebuilt on every read, so property changes apply to the next Parse, and each
		/// configurable character is passed through Regex.Escape so it matches literally. With the
		/// defaults the result is ((?&lt;Key&gt;.*?)=\[(?&lt;Value&gt;.*?)\])+; with IncludeKey
		/// false it is (\[(?&lt;Value&gt;.*?)\])+.
		/// </summary>
		protected string RegularExpressionPattern
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				string wildCardPattern = ".*?";

				sb.Append("(");
				if (IncludeKey)
				{
					sb.Append("(?<");
					sb.Append(RegExPatternGroupNames.Key.ToString());
					sb.Append(">");
					sb.Append(wildCardPattern);
					sb.Append(")");
					sb.Append(Regex.Escape(KeyValueSeparator.ToString()));
				}

				if (IncludeParentheses)
				{
					sb.Append(Regex.Escape(OpeningParenthesis.ToString()));
				}

				sb.Append("(?<");
				sb.Append(RegExPatternGroupNames.Value.ToString());
				sb.Append(">");
				sb.Append(wildCardPattern);
				sb.Append(")");

				if (IncludeParentheses)
				{
					sb.Append(Regex.Escape(ClosingParenthesis.ToString()));
				}
				
				sb.Append(")+");

				return sb.ToString();
			}
		}
		#endregion Properties

		#region GetFormatString
		/// <summary>
		/// With the defaults this returns "[{0}={1}]" and a count of 2; with IncludeKey false it
		/// returns "[{0}]" and a count of 1, which is how many arguments callers must supply.
		/// </summary>
		public virtual string GetFormatString(out uint numberOfFormatItems)
		{
			string formatString = string.Empty;
			StringBuilder sb = new StringBuilder();

			bool includeKey = this.IncludeKey;

			if (this.IncludeParentheses)
			{
				sb.Append(this.OpeningParenthesis);
			}
			if (includeKey)
			{
				sb.Append("{");
				sb.Append("0");
				sb.Append("}");
				sb.Append(this.KeyValueSeparator);
			}

			sb.Append("{");
			// The value placeholder index is 1 after a key and 0 otherwise, and the item count is
			// that index plus one.
			uint f = (includeKey) ? Convert.ToUInt32(1) : Convert.ToUInt32(0);
			sb.Append(f);
			sb.Append("}");

			if (this.IncludeParentheses)
			{
				sb.Append(this.ClosingParenthesis);
			}

			formatString = sb.ToString();

			numberOfFormatItems = f + 1;

			return formatString;
		}
		#endregion GetFormatString

		/// <summary>
		/// isMatch only reports that the pattern matched; the table can still be empty when
		/// IsMatchValid fails or no capture contains the separator.
		/// </summary>
		protected Hashtable Parse(string stringToParse, bool trimParenthesesFromValues, ref bool isMatch)
		{
			isMatch = false;
			Hashtable table = new Hashtable();

			string pattern = RegularExpressionPattern;
			if (
				(pattern != null)
				&& (Regex.IsMatch(stringToParse, pattern))
			)
			{
				isMatch = true;
				Match m = System.Text.RegularExpressions.Regex.Match(stringToParse, pattern);
				if (IsMatchValid(m))
				{
					foreach (Capture c in m.Groups[c_MainGroupIndexForParse].Captures)
					{
						string keyValue = c.Value;
						// Only the first two pieces are used. With the defaults, the capture
						// "A=[5]" gives key "A" and value "[5]", which becomes "5" when trimming
						// is on.
						string[] split = keyValue.Split(KeyValueSeparator);
						if (
							(split != null)
							&& (2 <= split.Length)
						)
						{
							string key = split[0];
							string value = split[1];
							if (
								(trimParenthesesFromValues)
								&& (value.StartsWith(OpeningParenthesis.ToString()))
								&& (value.EndsWith(ClosingParenthesis.ToString()))
							)
							{
								value = value.Substring(0, value.Length - 1);
								value = value.Substring(1);
							}

							// Hashtable.Add throws when the key already exists, so a repeated key
							// makes Parse throw.
							table.Add(key, value);
						}
					}
				}
			}
			return table;
		}

		/// <summary>
		/// True only when there are at least two groups, group 1 has at least one capture, and no
		/// capture or capture Value is null.
		/// </summary>
		protected bool IsMatchValid(Match m)
		{
			bool isValid = false;
			
			if (
				(m != null)
				&& (m.Groups != null)
				&& (2 <= m.Groups.Count)
			)
			{
				CaptureCollection captures = m.Groups[c_MainGroupIndexForParse].Captures;
				if (
					(captures != null)
					&& (1 <= captures.Count)
				)
				{
					bool isValidPreCheck = true;
					foreach (Capture c in captures)
					{
						if (c == null)
						{
							isValidPreCheck = false;
							break;
						}

						if (c.Value == null)
						{
							isValidPreCheck = false;
							break;
						}
					}
					isValid = isValidPreCheck;
				}
			}
			return isValid;
		}

		#region Static Methods to use without instantiating class

		#region GetFormatString
		/// <summary>
		/// useLongName is passed as includeKey.
		/// </summary>
		public static string GetFormatString(bool useLongName, bool includeParentheses, out uint numberOfFormatItems)
		{
			numberOfFormatItems = 0;

			KeyValueStringFormat kvsf = new KeyValueStringFormat(useLongName, includeParentheses);
			return GetFormatString(kvsf, out numberOfFormatItems);
		}
		public static string GetFormatString(bool useLongName, out uint numberOfFormatItems)
		{
			numberOfFormatItems = 0;

			KeyValueStringFormat kvsf = new KeyValueStringFormat(useLongName);
			return GetFormatString(kvsf, out numberOfFormatItems);
		}

		/// <summary>
		/// Goes through the virtual method, so a subclass override determines the result.
		/// </summary>
		public static string GetFormatString(KeyValueStringFormat kvsf, out uint numberOfFormatItems)
		{
			numberOfFormatItems = 0;

			return kvsf.GetFormatString(out numberOfFormatItems);
		}
		#endregion GetFormatString

		#endregion Static Methods to use without instantiating class

	}
	#endregion
}
