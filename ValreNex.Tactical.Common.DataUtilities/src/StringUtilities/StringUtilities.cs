using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ValreNex.Tactical.Common.StringUtilities
{
    /// <summary>
    /// Helpers for building and checking text that goes into SQL statements.
    /// </summary>
    public static class StringUtilities
    {
        /// <summary>
        /// The values as comma-separated text in the invariant culture, e.g. "1,2,3". Null or no
        /// values give an empty string.
        /// </summary>
        public static string CSV<T>(IEnumerable<T> values)
        {
            if (values == null)
            {
                return string.Empty;
            }

            return string.Join(",", values.Select(value => Convert.ToString(value, CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// True when the whole text (surrounding white space allowed) is a whole number that fits
        /// in an Int32, e.g. "42" or "-7"; false for "", "4.2", "12abc" or null.
        /// </summary>
        public static bool IsInteger(string text)
        {
            int value;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }
    }
}
