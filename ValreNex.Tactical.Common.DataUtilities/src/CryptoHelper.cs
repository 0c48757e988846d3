using JaldeMex.Common.DataUtilities;
using System;
using System.Security;
using System.Security.Cryptography;

namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// Helper class for working with protected values using things like <see cref="CryptoUtilities"/>.
    /// </summary>
    public static class CryptoHelper
    {
        /// <summary>
        /// Version of the Encrypt method with the isInputInvalid parameter set to a local variable.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string Encrypt(string input, string defaultValue)
        {
            return Encrypt(input, defaultValue, out _);
        }

        /// <summary>
        /// Encrypts the <paramref name="input"/> using <see cref="System.Security.Cryptography.AesCryptoServiceProvider"/>. If an error occurs in the encryption, 
        /// false is returned and the <paramref name="input"/> will be replaced with the <paramref name="defaultValue"/>.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="defaultValue"></param>
        /// <param name="isInputInvalid"></param>
        /// <returns></returns>
        public static string Encrypt(string input, string defaultValue, out bool isInputInvalid)
        {
            // Starts as invalid so that any path leaving the try early reports the input as
            // unusable.
            isInputInvalid = true;

            try
            {
                var encryptedString = CryptoUtilities.Encrypt(CryptoUtilities.ToSecureString(input));
                isInputInvalid = false;

                return encryptedString;
            }
            catch (Exception)
            {
                isInputInvalid = true;
                // Any exception, including a null input, falls back to encrypting the default. If
                // the default also fails, that exception propagates from this catch.
                return CryptoUtilities.Encrypt(CryptoUtilities.ToSecureString(defaultValue));
            }
        }

        /// <summary>
        /// Replaces a CryptographicException with the default valid, but does not mask any other exceptions.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="defaultValue"></param>
        /// <param name="isInputInvalid"></param>
        /// <returns></returns>
        public static string EncryptInputOrDefaultValueOnCryptographicException(string input, string defaultValue, out bool isInputInvalid)
        {
            isInputInvalid = true;

            try
            {
                var encryptedString = CryptoUtilities.Encrypt(CryptoUtilities.ToSecureString(input));
                isInputInvalid = false;

                return encryptedString;
            }
            catch (CryptographicException)
            {
                isInputInvalid = true;
                return CryptoUtilities.Encrypt(CryptoUtilities.ToSecureString(defaultValue));
            }
        }

        /// <summary>
        /// Version of the DecryptConnectionString method with the isInputInvalid parameter set to a local variable.
        /// </summary>
        /// <param name="encryptedValue"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static SecureString DecryptConnectionString(string encryptedValue, string defaultValue)
        {
            return DecryptConnectionString(encryptedValue, defaultValue, out _);
         }

        /// <summary>
        /// Decrypts the using <see cref="System.Security.Cryptography.AesCryptoServiceProvider"/> given <paramref name="encryptedValue"/> if it is not a valid plain text connection string to a SQL Server. If the
        /// value is already in plain text format, then <paramref name="encryptedValue"/> is converted to a <see cref="System.Security.SecureString"/> followed by being set to read only mode. If an exception
        /// occurs, the given <paramref name="defaultValue"/> is then used to populate a <see cref="System.Security.SecureString"/> which is then flagged as read only.
        /// </summary>
        /// <param name="encryptedValue"></param>
        /// <param name="defaultValue"></param>
        /// <param name="isInputInvalid"></param>
        /// <returns></returns>
        public static SecureString DecryptConnectionString(string encryptedValue, string defaultValue, out bool isInputInvalid)
        {
            isInputInvalid = false;
            // The default is converted before the try, so a failure here throws rather than being
            // caught.
            var decryptedString = CryptoUtilities.ToSecureString(defaultValue);
            try
            {
                // Plain-text SQL connection strings pass through unencrypted, so stored values may
                // be either form. Only CryptographicException triggers the fallback.
                decryptedString = SqlUtilities.IsPlainTextSqlConnectionString(encryptedValue) ? CryptoUtilities.ToSecureString(encryptedValue) : CryptoUtilities.Decrypt(encryptedValue);
            }
            catch (CryptographicException)
            {
                // The earlier default conversion is replaced by a fresh one. Both paths end
                // read-only below.
                decryptedString = CryptoUtilities.ToSecureString(defaultValue);
                isInputInvalid = true;
            }
            // Then Set ReadOnly 
            decryptedString.MakeReadOnly();

            return decryptedString;
        }

        /// <summary>
        /// Decrypts the using <see cref="System.Security.Cryptography.AesCryptoServiceProvider"/> given <paramref name="encryptedValue"/>. If the
        /// value is stored in plain text format, then <paramref name="encryptedValue"/> is converted to a <see cref="System.Security.SecureString"/> followed by being set to read only mode. If an exception
        /// occurs, the given <paramref name="defaultValue"/> is then used to populate a <see cref="System.Security.SecureString"/> which is then flagged as read only.
        /// </summary>
        /// <param name="encryptedValue"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static SecureString Decrypt(string encryptedValue, string defaultValue)
        {
            SecureString decryptedString;
            try
            {
                // No plain-text check is made here, unlike DecryptConnectionString. Plain input is
                // treated as ciphertext and normally falls back to the default.
                decryptedString = CryptoUtilities.Decrypt(encryptedValue);
            }
            catch (CryptographicException)
            {
                decryptedString = CryptoUtilities.ToSecureString(defaultValue);
            }
            // Then Set ReadOnly 
            decryptedString.MakeReadOnly();

            return decryptedString;
        }

        /// <summary>
        /// Encrypts the <paramref name="newValue"/> using <see cref="JaldeMex.Common.DataUtilities.Utils.Encrypt(string, string)"/>. If an error occurs
        /// the given <paramref name="defaultValue"/> is used with encryption instead.
        /// </summary>
        /// <param name="newValue"></param>
        /// <param name="defaultValue"></param>
        /// <param name="derivationInput"></param>
        /// <returns></returns>
        [Obsolete("This method is deprecated and should not be used. Use the Encrypt() method instead.")]
        public static string EncryptViaSymmetricAlgorithm(string newValue, string defaultValue, string derivationInput)
        {
            try
            {
                // A bare catch, so any failure, not only cryptographic ones, falls back to
                // encrypting the default.
                return Utils.Encrypt(newValue, derivationInput);
            }
            catch
            {
                return Utils.Encrypt(defaultValue, derivationInput);
            }
        }

        /// <summary>
        /// Decrypts the value in the <paramref name="encryptedValue"/> using <see cref="JaldeMex.Common.DataUtilities.Utils.Decrypt(string, string)"/>. If an error occurs
        /// the given <paramref name="defaultValue"/> is then used with decryption.
        /// </summary>
        /// <param name="encryptedValue"></param>
        /// <param name="defaultValue"></param>
        /// <param name="derivationInput"></param>
        /// <returns></returns>
        [Obsolete("This method is deprecated and should not be used. Use the DecryptConnectionString() method instead.")]
        public static string DecryptViaSymmetricAlgorithm(string encryptedValue, string defaultValue, string derivationInput)
        {
            var decryptedString = defaultValue;
            try
            {
                // The plain-text pass-through matches DecryptConnectionString, but the result here
                // is an ordinary string.
                decryptedString = SqlUtilities.IsPlainTextSqlConnectionString(encryptedValue) ? encryptedValue : Utils.Decrypt(encryptedValue, derivationInput);
            }
            catch (CryptographicException)
            {
                decryptedString = defaultValue;
            }

            return decryptedString;
        }
    }
}
