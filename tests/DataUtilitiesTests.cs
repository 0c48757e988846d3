/*
 * Unit tests for the data utilities: bracketed key/value strings, format strings, string and
 * connection-string encryption, SQL connection-string checks and culture-aware number formatting.
 * Each test builds its input inline and calls the library directly. There is no shared state
 * between the tests. The only helper turns a SecureString back into plain text so that decrypted
 * results can be compared.
 */
using System.Runtime.InteropServices;
using System.Security;
using JaldeMex.Common.DataUtilities;
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DataUtilities.NumberConversion;
using Xunit;

namespace JaldeMexETL.Tests
{
    public class DataUtilitiesTests
    {
        /// <summary>
        /// Copies the SecureString into an unmanaged BSTR and reads it back as a managed string so
        /// the tests can compare decrypted connection strings with Assert.Equal.
        /// </summary>
        private static string Plain(SecureString s)
        {
            var ptr = Marshal.SecureStringToBSTR(s);
            // The finally block zeroes and frees the BSTR even if reading it throws, so the
            // plaintext copy never stays in unmanaged memory.
            try { return Marshal.PtrToStringBSTR(ptr); } finally { Marshal.ZeroFreeBSTR(ptr); }
        }

        [Fact]
        public void KeyValuePairsString_ParsesTokensSuffixesRepeatsAndWritesThemBack()
        {
            // The input has a repeated CRC key and a token with an empty key, which is how it
            // exercises suffixing and dropping in one call.
            var kvp = new KeyValuePairsString("[CRC=7E3C][BurstID_Rev=7][CRC=AA][=5]", out bool ok);
            Assert.True(ok);
            Assert.True(kvp.GetValue("CRC", out string crc));
            Assert.Equal("7E3C", crc);
            // The second CRC is stored under the key with a "~1" suffix, so the first value keeps
            // the plain key that GetValue returns.
            Assert.Equal("AA", kvp.FieldDictionary["CRC~1"]);
            Assert.False(kvp.GetValue("", out _));
            // The round trip drops the empty-key token "[=5]" and writes the repeated key with its
            // "~1" suffix, so the output differs from the input.
            Assert.Equal("[CRC=7E3C][BurstID_Rev=7][CRC~1=AA]", kvp.ToString());

            // Text without any bracketed token, and also null input, report failure through the
            // out flag rather than throwing.
            new KeyValuePairsString("no tokens here", out bool none);
            Assert.False(none);
            new KeyValuePairsString(null, out bool nullInput);
            Assert.False(nullInput);
        }

        [Theory]
        [InlineData(true, true, "[{0}={1}]", 2u)]
        [InlineData(false, true, "[{0}]", 1u)]
        [InlineData(true, false, "{0}={1}", 2u)]
        public void KeyValueStringFormat_BuildsFormatString(bool includeKey, bool parentheses, string expected, uint items)
        {
            // The out count is the number of placeholders in the returned format: two when the key
            // is included and one when only the value is.
            Assert.Equal(expected, KeyValueStringFormat.GetFormatString(includeKey, parentheses, out uint count));
            Assert.Equal(items, count);
        }

        [Fact]
        public void Utils_EncryptDecryptRoundTripWithPassword()
        {
            // Encrypting with the same password that Decrypt uses must give text that differs from
            // the input and decrypts back to it unchanged.
            string cipher = Utils.Encrypt("Server=.;Password=secret", Utils.Enp);
            Assert.NotEqual("Server=.;Password=secret", cipher);
            Assert.Equal("Server=.;Password=secret", Utils.Decrypt(cipher, Utils.Enp));
        }

        [Fact]
        public void CryptoHelper_EncryptsAndDecryptsConnectionStringsAndPassesPlainTextThrough()
        {
            const string cs = "Data Source=127.0.0.1;Initial Catalog=ION_Data;User ID=sa;Password=pw";
            // An empty second argument still produces ciphertext, and the invalid flag stays
            // false.
            string cipher = CryptoHelper.Encrypt(cs, string.Empty, out bool invalid);
            Assert.False(invalid);
            Assert.DoesNotContain("Initial Catalog", cipher);
            // Decryption returns a SecureString, so Plain is needed to compare it with the
            // original connection string.
            Assert.Equal(cs, Plain(CryptoHelper.DecryptConnectionString(cipher, "default", out bool badCipher)));
            Assert.False(badCipher);
            // A value that is already a plain connection string comes back unchanged instead of
            // being treated as ciphertext.
            Assert.Equal(cs, Plain(CryptoHelper.DecryptConnectionString(cs, "default")));
            // Input that is neither valid ciphertext nor a plain connection string yields an empty
            // secure string.
            Assert.Equal(string.Empty, Plain(CryptoHelper.DecryptConnectionString("bm90IGEgY2lwaGVy", "default")));
        }

        [Theory]
        [InlineData("Data Source=srv;Initial Catalog=ION_Network;Integrated Security=True", true)]
        [InlineData("", false)]
        [InlineData(null, false)]
        [InlineData("not a connection string", false)]
        public void SqlUtilities_RecognisesPlainTextConnectionStrings(string cs, bool expected)
        {
            Assert.Equal(expected, SqlUtilities.IsPlainTextSqlConnectionString(cs));
        }

        [Fact]
        public void SqlUtilities_ConnectionTestFailsForAMalformedString()
        {
            // A string that cannot be parsed returns false rather than throwing, so no server is
            // ever contacted.
            Assert.False(SqlUtilities.TestConnectionString("not a connection string"));
        }

        [Fact]
        public void SqlUtilities_RedactsPasswordOnly()
        {
            // Only the password value is removed, while the other keywords keep their original
            // text.
            string redacted = SqlUtilities.GetConnectionStringWithPasswordRedacted("Data Source=srv;Password=secret;User ID=sa");
            Assert.DoesNotContain("secret", redacted);
            Assert.Contains("Data Source=srv", redacted);
            Assert.Contains("User ID=sa", redacted);
        }

        [Fact]
        public void NumericValueStringConverter_UsesCultureAndNullReplacement()
        {
            var invariant = NumericValueConverterFactory.GetNumericValueStringConverter(NumericValueConverterFactory.NumericValueCultureType.UseInvariantCulture);
            Assert.Equal("1234.5", invariant.ConvertNumericValueToString(1234.5));
            // With a German culture the decimal separator becomes a comma, and null is written as
            // the configured replacement string.
            var german = new NumericValueStringConverter { Culture = new System.Globalization.CultureInfo("de-DE"), NullValueReplacementString = "NULL" };
            Assert.Equal("1234,5", german.ConvertNumericValueToString(1234.5));
            Assert.Equal("NULL", german.ConvertNumericValueToString(null));
            // Seven is not a defined culture-type value, so the factory throws instead of
            // returning a default converter.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => NumericValueConverterFactory.GetNumericValueStringConverter((NumericValueConverterFactory.NumericValueCultureType)7));
        }
    }
}
