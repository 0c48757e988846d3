using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.Linq;

namespace ValreNex.Tactical.Common.DataUtilities
{
    #region Structs

    /// <summary>
    /// Groups a formatting string with a number of format item indices contained within the format string.
    /// </summary>
    public struct FormatStringDetailsType
    {
        /// <summary>
        /// The format string held by this FormatStringType.
        /// </summary>
        public string FormatString;

        /// <summary>
        /// The number of format items held by the format string.
        /// </summary>
        /// <seealso cref="System.Text.RegularExpressions.Regex"/>
        /// <seealso cref="System.String.Format()"/>
        public uint NumberOfFormatItems;

        /// <summary>
        /// Instantiates this struct with the specified format string and number of format items.
        /// </summary>
        public FormatStringDetailsType(string formatString, uint numberOfFormatItems)
        {
            // NumberOfFormatItems is not derived from the format string. Descriptor.ToString
            // trusts it to choose between one and two arguments, so keep the two consistent.
            FormatString = formatString;
            NumberOfFormatItems = numberOfFormatItems;            
        }
    }

    #endregion

    #region Classes
    /// <summary>
    /// Defines a basic abstraction for identifiers that distinguishes between 
    /// the actual value the identifier holds and the string representation of that value.
    /// </summary>
    /// <seealso cref="System.Text.RegularExpressions.Regex"/>
    /// <seealso cref="System.String.Format()"/>
    public class Descriptor
    {
        #region constants
        
        /// <summary>
        /// The regex pattern for a single whitespace character.
        /// </summary>
        private const string c_RegexPattern_SingleWhitespace = @"\s";
        
        /// <summary>
        /// The regex pattern for zero or more whitespace characters.
        /// </summary>
        private const string c_RegExPattern_ZeroOrMoreWhitespace = @"\s*";
        
        /// <summary>
        /// The string representation of a single whitespace character.
        /// </summary>
        private const string c_SingleWhitespace = " ";
        #endregion constants

        #region exception messages
        private const string loc_ExceptionMessage_FormatStringToRegExConversionError = "Unexpected error encountered while converting a format string to a regular expression pattern";
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes this object with the specified values.
        /// </summary>        
        /// <param name="label">The string label for this descriptor.</param>
        /// <param name="val">The string representation of the descriptor value.</param>
        /// <param name="format">A format string for this descriptor's ToString() method. The format items are 0 based indexes.  For example "{0}" corresponds to the first parameter of the String.Format() method.</param>
        /// <param name="numberOfFormatItems">The number of format items supported by the provided format string.</param>
        /// <seealso cref="System.String.Format()"/>
        public Descriptor(string label, string val, string format, uint numberOfFormatItems)
        {
            _label = label;
            _value = val;
            this.FormatStringDetails = new FormatStringDetailsType(format, numberOfFormatItems);
        }

        /// <summary>
        /// Instantiates this descriptor with the specified values.
        /// </summary>
        /// <param name="label">The string like descriptor of this descriptor.</param>
        /// <param name="val">The string representation of the descriptor value.</param>
        /// <param name="formatStringDetails">Contains format string and the number of format items supported by the format string.</param>
        /// <seealso cref="System.String.Format()"/>
        public Descriptor(string label, string val, FormatStringDetailsType formatStringDetails)
        {
            _label = label;
            _value = val;
            FormatStringDetails = formatStringDetails;
        }
        #endregion

        /// <summary>
        /// Gets or sets the value of this descriptor as a string representation.
        /// </summary>
        public string DescriptorValue 
        {
            get 
            {
                return _value;
            }
            set 
            { 
                _value = value; 
            } 
        }

        /// <summary>
        /// Gets or sets the details with respect to formatting string of this descriptor.
        /// 
        /// A format string for this descriptor's ToString() method. 
        /// The format items are 0 based indexes.  For example "{0}" corresponds to the first parameter of the String.Format() method.
        /// </summary>
        /// <seealso cref="System.String.Format()"/>
        /// <see cref="FormatStringDetailsType"/>
        public FormatStringDetailsType FormatStringDetails 
        {
            get 
            { 
                return _formatStringDetails;
            }
            set 
            {
                _formatStringDetails = value;
            }
        }

        /// <summary>
        /// Gets or sets the label of this descriptor.
        /// </summary>
        public string Label 
        { 
            get
            {
                return _label; ;
            }
            set 
            {
                _label = value; 
            }
        }

        #region protected member variables
        /// <summary>
        /// Convenience access to the format string index make available through the FormatStringDetailsType.
        /// </summary>
        /// <seealso cref="Descriptor.FormatStringDetails"/>
        protected string FormatString {
            get
            {
                return _formatStringDetails.FormatString;
            }
        }

        /// <summary>
        /// Convenience access to the number of format string items made available through the formate string details. 
        /// </summary>
        /// <seealso cref="Descriptor.FormatStringDetails"/>
        protected uint NumberOfFormatItems {
            get
            {
                return _formatStringDetails.NumberOfFormatItems;
            }
        }

        /// <summary>
        /// The member variable holding the format string and number of format items.
        /// </summary>
        private FormatStringDetailsType _formatStringDetails;

        /// <summary>
        /// The textual description of this descriptor.
        /// </summary>
        private string _label;
        
        /// <summary>
        /// The string value that this descriptor holds.
        /// </summary>
        private string _value;
        #endregion protected member variables

        /// <summary>
        /// Returns a string representation of the regular expression pattern this Descriptor would use to parse a string to retrieve the values of this descriptor.
        /// </summary>
        /// <param name="options">Options defining special behavior for generating the regular expression pattern.</param>
        /// <returns>A string containing the appropriate regular expression pattern.</returns>
        /// <seealso cref="ValreNex.Tactical.Common.DataUtilities.RegExPatternGenerationOptions"/>
        /// <seealso cref="Descriptor.FormatStringDetails"/>
        /// <seealso cref="System.Text.RegularExpressions.Regex"/>
        /// <seealso cref="http://msdn.microsoft.com/en-us/library/az24scfc.aspx"/>
        protected string GetRegularExpressionPattern(RegExPatternGenerationOptions options)
        {
            string pattern = GetRegExPatternFromFormatString(FormatString, options);

            return pattern;
        }

        protected string GetRegExPatternFromFormatString(string formatString, RegExPatternGenerationOptions option)
        {
            // By default spaces are relaxed to optional whitespace and the format-item captures
            // are greedy.
            bool replaceWhitespaceWithRegexPattern = true;
            bool useGreedyAnyCharacterMatches = true;

            return GetRegExPatternFromFormatString(formatString, option, replaceWhitespaceWithRegexPattern, useGreedyAnyCharacterMatches);
        }

        protected string GetRegExPatternFromFormatString(string formatString, RegExPatternGenerationOptions option, bool replaceWhitespaceWithRegexPattern, bool useGreedyAnyCharacterMatches)
        {
            string regExPattern = string.Empty;
            string formattedString = formatString;

            // Greedy ".*" takes as much as it can. ".*?" stops at the earliest point where the
            // rest still matches, which matters when two format items sit close together.
            string anyCharacterPattern = useGreedyAnyCharacterMatches ? ".*" : ".*?";
            
            //replace each format item with the appropriate string
            bool patternContainsAtLeastOneFormatItem;
            List<string> doNotEscapeList = new List<string>();
            // For example, "{0} kWh" with IncludeNamedGroups becomes "(?<Group0>.*) kWh", and the
            // doNotEscapeList becomes ["(?<Group0>.*)", " "].
            formattedString = ReplaceFormatItemsWithRegexPatterns(formattedString, anyCharacterPattern, option, out patternContainsAtLeastOneFormatItem, out doNotEscapeList);

            // Without format items the whole string is literal, so it is escaped in one pass.
            if (!patternContainsAtLeastOneFormatItem)
            {
                regExPattern = Regex.Escape(formattedString);
            }
            else
            {
                // Everything is escaped except the inserted group patterns and spaces, since
                // escaping the groups would turn them into literal text.
                regExPattern = SelectiveRegexEscape(formattedString, doNotEscapeList);
			}

            // This runs last, on the escaped pattern. "{0} kWh" ends as "(?<Group0>.*)\s*kWh",
            // which also matches "12kWh" or "12   kWh".
            if (replaceWhitespaceWithRegexPattern)
            {
                regExPattern = regExPattern.Replace(c_SingleWhitespace, c_RegExPattern_ZeroOrMoreWhitespace);
            }

            return regExPattern;
        }

        private string ReplaceFormatItemsWithRegexPatterns(string pattern, string anyCharacterPattern, RegExPatternGenerationOptions option, out bool patternContainsAtLeastOneFormatItem, out List<string> doNotEscapeStrings)
        {
            bool shouldFormatItemPatternBeInFormatString = false;
            // For named groups the replacement still contains "{0}", which is filled with each
            // index in the loop below.
            string replacementString = GetReplacementString(anyCharacterPattern, option, ref shouldFormatItemPatternBeInFormatString);
            
            doNotEscapeStrings = new List<string>();
            patternContainsAtLeastOneFormatItem = false;

            //this is an arbitrary limit and is probably larger than we will ever use
            for(int i =0; i <50; i++)
            {
                // Only the bare forms {0} through {49} are replaced. Forms such as "{0:N2}" or
                // "{50}" stay in the text and are escaped as literals.
                StringBuilder sb = new StringBuilder();
                sb.Append("{");
                sb.Append(i);
                sb.Append("}");
                
                string formatItem = sb.ToString();

                // For example, with IncludeNamedGroups and i = 3, "(?<Group{0}>.*)" becomes
                // "(?<Group3>.*)". For the other options every index gets the same group text.
                string finalReplacementString = shouldFormatItemPatternBeInFormatString ? string.Format(replacementString, i) : replacementString;

                if (pattern.Contains(formatItem))
                {
                    patternContainsAtLeastOneFormatItem = true;
                    pattern = pattern.Replace(formatItem, finalReplacementString);
                    // Each replacement is recorded so SelectiveRegexEscape leaves it unescaped.
                    // Repeated entries do no harm.
                    doNotEscapeStrings.Add(finalReplacementString);
                }
            }

            // The space is protected too, because Regex.Escape would turn " " into "\ " and the
            // later whitespace replacement would no longer find it.
            if (!doNotEscapeStrings.Contains(c_SingleWhitespace))
            {
                doNotEscapeStrings.Add(c_SingleWhitespace);
            }

            return pattern;
        }

        private string SelectiveRegexEscape(string pattern, List<string> doNotEscapeStrings)
        {
            string escapedRegexPattern = string.Empty;
            string remainder = pattern;
            bool completedSerialization = false;
            
            while (!completedSerialization)
            {
                string nextOccurence = string.Empty;
                bool foundDoNotEscape = GetNextOccurence(remainder,  doNotEscapeStrings, out nextOccurence);

				// An empty entry would be found at index 0 without consuming anything, so the loop
				// would never end. Throwing stops that.
				if (foundDoNotEscape && string.IsNullOrEmpty(nextOccurence))
				{
					throw new ApplicationException(loc_ExceptionMessage_FormatStringToRegExConversionError);
				}

                string substringToEscape = string.Empty;
                //serialize everything up to the next do not escape substring
                if (foundDoNotEscape)
                {
                    // The text before the protected substring is escaped, the substring is copied
                    // as is, and the walk continues after it. "(?<Group0>.*) kWh" yields "", the
                    // group, " ", then "kWh".
                    int doNotEscapeIndex = remainder.IndexOf(nextOccurence);                    
                    substringToEscape = remainder.Substring(0, doNotEscapeIndex);
                    string escaped = Regex.Escape(substringToEscape);
                    escapedRegexPattern += escaped;
                    escapedRegexPattern += nextOccurence;
                    remainder = remainder.Substring(doNotEscapeIndex + nextOccurence.Length);
                }
                else
                {
                    substringToEscape = remainder;
                    escapedRegexPattern += Regex.Escape(substringToEscape);
                    remainder = string.Empty;
                }

                // An empty pattern finishes after one pass and produces an empty string.
                if (string.IsNullOrEmpty(remainder))
                {
                    completedSerialization = true;
                }
            }

            return escapedRegexPattern;
        }

        private static string GetReplacementString(string anyCharacterPattern, RegExPatternGenerationOptions option, ref bool resultContainsFormatItem)
        {
            resultContainsFormatItem = false;
            string resultString = string.Empty;

            // Any option value other than the three handled here yields an empty replacement, so
            // format items are simply removed.
            if (option == RegExPatternGenerationOptions.NoGroups)
            {
                resultString = anyCharacterPattern;
            }
            else if (option == RegExPatternGenerationOptions.IncludeGroups)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("(");
                sb.Append(anyCharacterPattern);
                sb.Append(")");

                resultString = sb.ToString();
            }
            else if (option == RegExPatternGenerationOptions.IncludeNamedGroups)
            {
                // "{0}" stays in the group name for ReplaceFormatItemsWithRegexPatterns to fill.
                // This gives names Group0, Group1 and so on, matching the format item indexes.
                string formatParamFormat = "{0}";
                
                StringBuilder sb = new StringBuilder();
                sb.Append("(");
                sb.Append("?<");
                sb.Append("Group");
                sb.Append(formatParamFormat);
                sb.Append(">");
                sb.Append(anyCharacterPattern);
                sb.Append(")");

                resultString = sb.ToString();

                resultContainsFormatItem = true;
            }
            
            return resultString;
        }

        private bool GetNextOccurence(string searchString, List<string> substrings, out string nextOccurence)
        {
            bool foundMatch = false;
            nextOccurence = string.Empty;

            //find the earliest occurrence of a substring
            int earliestIndexSoFar = Int32.MaxValue;
            Dictionary<int, string> indexToSubstringMapping = new Dictionary<int, string>();

			// On a tie at the same index, the substring earlier in the list wins. Format-item
			// patterns are added before the space, so they take precedence.
			foreach (string substr in substrings)
			{
				if (searchString.Contains(substr))
				{
					int foundAtIndex = searchString.IndexOf(substr);
					if (foundAtIndex < earliestIndexSoFar)
					{
						earliestIndexSoFar = foundAtIndex;
					}
					if (!indexToSubstringMapping.ContainsKey(foundAtIndex))
					{
						indexToSubstringMapping.Add(foundAtIndex, substr);
					}
					foundMatch = true;
				}
			}

            if (foundMatch)
            {
                if (indexToSubstringMapping != null && indexToSubstringMapping.ContainsKey(earliestIndexSoFar))
                {
                    nextOccurence = indexToSubstringMapping[earliestIndexSoFar];
                }
            }

            return foundMatch;
        }

        /// <summary>
        /// Returns a dictionary of regex group name to value for Descriptors generated as "Named". See Descriptor.GenerateNamedDescriptorsFromRegexMatches for more info.
        /// </summary>
        /// <param name="stringToParse">The string to parse.</param>
        /// <param name="trimWhitespace">True to trim any leading or trailing whitespace on the values in the dictionary.</param>
        /// <returns></returns>
        public Dictionary<string, string> ParseValues(string stringToParse, bool trimWhitespace)
        {
            string pattern = GetRegularExpressionPattern(RegExPatternGenerationOptions.IncludeNamedGroups);

			bool patternWasGenerated = false;
            Dictionary<string, string> parsedValues = GetValuesByGroupName(stringToParse, trimWhitespace, ref patternWasGenerated);

            return parsedValues;
        }

        /// <summary>
        /// Returns a dictionary of regex group name to value for Descriptors generated as "Named". See Descriptor.GenerateNamedDescriptorsFromRegexMatches for more info.
        /// </summary>
        /// <param name="stringToParse">The string to parse.</param>
        /// <param name="trimWhitespace">True to trim any leading or trailing whitespace on the values in the dictionary.</param>
        /// <returns></returns>
        public Dictionary<string, string> GetValuesByGroupName(string stringToParse, bool trimWhitespace, ref bool wasValidPatternGenerated)
        {
            // Keys come from Regex.GetGroupNames, which includes "0" for the whole match besides
            // Group0, Group1 and so on. No match gives an empty dictionary.
            Dictionary<string, string> results = new Dictionary<string, string>();

            Regex reg = null;

            GroupCollection matches = Match(stringToParse, out reg);

            if (reg != null && matches != null)
            {
                string[] groupNames = reg.GetGroupNames();

                if (groupNames != null)
                {
                    foreach (string groupName in groupNames)
                    {
                        // A group that took no part in the match gives an empty Value.
                        Group group = matches[groupName];
                        string value = group.Value;

                        if (trimWhitespace)
                        {
                            value = value.Trim();
                        }

                        results.Add(groupName, value);
                    }
                }
            }

            return results;
        }
        
        /// <summary>
        /// Performs a match to generate a group collection by whih values of this descriptor can be determined
        /// </summary>
        /// <param name="input">the string to match</param>
        /// <param name="reg">an output paramter containing a reference to the regex object constructed as part of the match </param>
        /// <returns>A collection of groups containing the generated results.</returns>
        public GroupCollection Match(string input, out Regex reg)
        {
            GroupCollection matches = null;
            reg = null;

            bool wasValidPatternGenerated = false;
            // The pattern is built once to test and again to capture. Both come from
            // GetDefaultPattern, so they agree.
            bool matched = IsMatch(input, ref wasValidPatternGenerated);

            if (matched)
            {
                if(wasValidPatternGenerated)
                {
                    string pattern = GetDefaultPattern();

                    // The pattern is not anchored, so a match may lie anywhere inside input.
                    // "Theta{0}" also matches within "xTheta12".
                    reg = new Regex(pattern);
                    System.Text.RegularExpressions.Match match = reg.Match(input);
                    if (match != null && match.Groups != null)
                    {
                        matches = match.Groups;
                    }                    
                }
            }

            return matches;
        }

        /// <summary>
        /// Performs a match against a string to determine if it is possible to retrieve the values held by this descriptor.
        /// </summary>
        /// <param name="input">The string to check a match on.</param>
        /// <returns>True if a match was possible, false if a match was not possible.</returns>
        /// <seealso cref="Regex.IsMatch"/>
        public bool IsMatch(string input, ref bool wasValidPatternGenerated)
        {
            bool retVal = false;
            wasValidPatternGenerated = false;

            string pattern = GetDefaultPattern();

			// An empty pattern, which an empty format string yields, counts as no match and leaves
			// wasValidPatternGenerated false.
			if (!string.IsNullOrEmpty(pattern))
            {
                // Regex.IsMatch throws ArgumentNullException for a null input.
                retVal = Regex.IsMatch(input, pattern);
                wasValidPatternGenerated = true;
            }
            
            return retVal;
        }

        private string GetDefaultPattern()
        {
            return GetRegularExpressionPattern(RegExPatternGenerationOptions.IncludeNamedGroups);
        }

        /// <summary>
        /// Returns a string representation of this Descriptor. 
        /// Warning!! ToString() is really meant to be called when GetRegularExpressionPatter method returns to a regular expression that only identifies one match.
        /// The logic has been added to return the appropriate value (for the specified format string) if GetRegularExpressionPatter returned a regular expression that would match multiple formats.
        /// Suppose there are two quantities of similar type, Theta1 and Theta2.  Theta1's regular expression should not pick up matches for Theta2.  If you ToString() method would return Theta12.  
        /// If you really want the full match value, call the GetValuesByGroupName instead of this method.
        /// </summary>
        public override string ToString()
        {
            string retVal = string.Empty;
            //use the format string as necessary
            string formatString = FormatString;
            uint numFormatParams = NumberOfFormatItems;
            string val = DescriptorValue;

			// An empty format string or empty value gives an empty string rather than a partly
			// filled format.
			if (!string.IsNullOrEmpty(formatString) && !string.IsNullOrEmpty(val))
            {
                // With zero or one items, {0} is the value. With more, {0} is Label and {1} the
                // value, so "{0}={1}" with label "Phase" and value "A" gives "Phase=A". An index
                // beyond the supplied arguments makes string.Format throw FormatException.
                if (numFormatParams <= 1)
                {
                    retVal = string.Format(formatString, val);
                }
                else
                {
                    retVal = string.Format(formatString, Label, val);
                }
            }

			
            return retVal;
        }


        #endregion methods
    }
}
