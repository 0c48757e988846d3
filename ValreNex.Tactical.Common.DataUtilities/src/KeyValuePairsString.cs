using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;

namespace ValreNex.Tactical.Common.DataUtilities
{
	/// <remarks>
	/// Common/DataUtilities/KeyValuePairsString.cs
	/// Provides support for obtaining field values from the Description field.
	/// The string value is parsed into tokens using regular expressions.  The
	/// tokens in the Description must have the following format: "[key=value]"
	/// Optional arguments may be added to the string value using this format
	/// An example of an Description string with optional values is: 
	/// "[CRC=7E3C][BurstID_Rev=7]"
	/// The key values CRC & Burst ID Rev are dependent on other classes
	/// that instantiate the KeyValuePairsString class. i.e., the T.CAP 
	/// desription field contains the information "[CRC=7E3C][BurstID_Rev=7]
	/// while the Test Event description field only contains the CRC=7E3C 
	/// information.
	/// </remarks>

	public class KeyValuePairsString
	{
		/// <summary>
		/// Lazy quantifiers stop each key at the first '=' and each value at the first ']', so
		/// "[a=b=c]" gives key "a" and value "b=c", and a value can never contain ']'.
		/// </summary>
		private const string m_RegexPattern = @"\[(.*?)=(.*?)\]";

		private Dictionary<string, string> m_FieldDictionary = new Dictionary<string, string>();

		/// <summary>
		/// Construtor that takes the entire string to be parsed as an input. Takes an additional boolean
		/// out parameter that tells the calling method if the string parse succeeded
		/// </summary>
		/// <param name="kvpString"> a string to be parsed into a key-val pair in the constructor</param>
		/// <param name="wasStringParseSuccesful">true if the parse succeeded, false otherwise</param>
		public KeyValuePairsString(string kvpString, out bool wasStringParseSuccesful)
		{
			// Stays false unless at least one match has a non-empty key, so a string with no
			// "[key=value]" token, or only "[=x]" tokens, reports failure.
			wasStringParseSuccesful = false;

			FieldDictionary = new Dictionary<string, string>();
			// Any exception, including the one a null kvpString causes in IsMatch, is swallowed
			// and reported only through the out flag, leaving the tokens added so far in place.
			try
			{
				Regex reg = new Regex(m_RegexPattern);
				if (reg.IsMatch(kvpString))
				{
					for (Match matchedString = reg.Match(kvpString); matchedString.Success; matchedString = matchedString.NextMatch())
					{
						if (matchedString.Groups != null)
						{
							//if groups.count >= 3 then we've found the string and can parse out the key and values accordingly
							//Validate that there are at least 3 (groups[0], groups[1], & groups[2] ) and that none of the list are null
							if (matchedString.Groups.Count >= 3)
							{
								if (!NullChecking.IsAnyNull(matchedString.Groups[0], matchedString.Groups[1], matchedString.Groups[2]))
								{
									string str = matchedString.Groups[0].ToString();		//contains the full [key=value] string
									string key = matchedString.Groups[1].ToString();		//contains the key, "Test Result ID", for example
									string val = matchedString.Groups[2].ToString();		//contains the value, "1994", for example
									// A token with an empty key such as "[=5]" is skipped and does
									// not by itself count as success.
									if (string.IsNullOrEmpty(key) == false)
									{
										//Ensure that the key doesn't exist (in this implementation we didn't allow duplicates)
										string desiredKey = key;
										int suffixCounter = 1;
										// A repeated key is stored with a suffix instead of being
										// replaced: a second "CRC" becomes "CRC~1", a third
										// "CRC~2"; only the first keeps the plain name that
										// GetValue finds.
										while (FieldDictionary.ContainsKey(key))
										{
											key = string.Format("{0}~{1}", desiredKey, suffixCounter);
											suffixCounter++;
										}
										FieldDictionary.Add(key, val);
										wasStringParseSuccesful = true;
									}
								}
							}	//end if groups.count >= 3
						}	//end if groups != null
					}	//end for loop
				}	//end if string is a match
			}
			catch
			{
				wasStringParseSuccesful = false;
			}
		}	//end Constructor with reqards to parsing a string value

		/// <summary>
		/// The caller's dictionary is stored by reference, not copied, and may be null; GetValue
		/// and ToString both allow for null.
		/// </summary>
		public KeyValuePairsString(Dictionary<string, string> fieldDictionary)
		{
			FieldDictionary = fieldDictionary;	//by passing in a fieldDictionary, the assumption is that the test is valid.  That is, the validation
		}										//logic is contained in the test that passed an input of Dictionary<string, string>

		#region Properties
		public Dictionary<string, string> FieldDictionary
		{
			get
			{
				return m_FieldDictionary;
			}
			set
			{
				m_FieldDictionary = value;
			}
		}
		#endregion Properties

		#region Helpers
		/// <summary>
		/// helper function used to detrmine if the key field has a value and returns the value as an output parameter
		/// </summary>
		/// <param name="key">sting that contians the key value to look for, for example "Burst Number"</param>
		/// <param name="val">outputs "2049" contained in the description string "[Test Result ID = 2049]"</param>
		/// <returns></returns>
		public bool GetValue(string key, out string val)
		{
			bool retVal = false;
			val = string.Empty;

			if (FieldDictionary != null && FieldDictionary.ContainsKey(key))
			{
				val = FieldDictionary[key];
				retVal = true;
			}
			return retVal;
		}	//end method GetValue
		#endregion Helpers

		#region ToString Methods
		/// <summary>
		/// Overrides the default implementation so that it returns the complete, valid description field
		/// ie.) [key=value][key2=value2] etc...
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Falls back to the type name when the dictionary is null or empty, so ToString never
			// returns an empty string.
			string retVal = base.ToString();

			if (FieldDictionary != null)
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> kvp in FieldDictionary)
				{
					string key = kvp.Key;
					string val = kvp.Value;
					// Values are written unescaped, so a value holding ']' does not parse back to
					// the same pair; suffixed keys such as "CRC~1" are written with the suffix.
					sb.AppendFormat(@"[{0}={1}]", key, val);
				}
				string verifyString = sb.ToString();
				if (string.IsNullOrEmpty(verifyString) == false)
				{
					retVal = verifyString;
				}
			}
			return retVal;
		}
		#endregion ToString Method
	} 	//end class definition
}	//end namespace
