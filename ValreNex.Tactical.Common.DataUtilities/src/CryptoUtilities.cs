using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;

namespace ValreNex.Tactical.Common.DataUtilities
{
	 /// <summary>
	 /// This class brings in simple utility functions that can be used to
	 /// encrypt or decrypt a string. You can use the <see cref="System.Security.Cryptography"/>
	 /// class, though this class brings in extra support for encrypting and decrypting strings
	 /// directly by using a <see cref="ProtectedData"/> class that uses the past-down entropy
	 /// value that is defined here. You can look at the <see cref="Encrypt"/> and
	 /// <see cref="Decrypt(string)"/> functions to see how the <see cref="ProtectedData"/> class is used.
	 /// <para>
	 /// This class also calls the <see cref="ProtectedData"/> class functions 
	 /// which means the Microsoft Win32 Cryptography API (CryptoAPI) is used in its
	 /// default configuration to protect the data.
	 /// </para>
	 /// </summary>
	 public static class CryptoUtilities
	 {
		  #region Private Static Fields

		  /// <summary>
		  /// The same entropy bytes must be passed to Protect and Unprotect; changing this value
		  /// makes every previously stored setting undecryptable.
		  /// </summary>
		  private static byte[] entropy = System.Text.Encoding.Unicode.GetBytes( "ENTROPY_PLACEHOLDER" );

		  #endregion Private Static Fields

		  #region Public Members

		  /// <summary>
		  /// This function encrypts the string provided and returns an encrypted string.
		  /// </summary>
		  /// <param name="input"></param>
		  /// <returns></returns>
		  public static string Encrypt( System.Security.SecureString input )
		  {
				// Defaults to LocalMachine scope, so any account on this machine can decrypt the
				// result, but no other machine can. The plain text is briefly held in a managed
				// string here.
				byte[] encryptedData = ProtectedData.Protect( Encoding.Unicode.GetBytes( ConvertSecureStringToString( input ) ), entropy, DataProtectionScope.LocalMachine );

				// Base64 keeps the ciphertext storable as text in configuration files.
				return Convert.ToBase64String( encryptedData );
		  }

		  /// <summary>
		  /// Same as the base Encrypt function, but you provided the scope (User or LocalMachine)
		  /// that will be used for the encryption.
		  /// </summary>
		  /// <param name="input"></param>
		  /// <param name="scope"></param>
		  /// <returns></returns>
		  public static string EncryptString( SecureString input, DataProtectionScope scope )
		  {
				// The scope chosen here must match the one passed to Decrypt, or decryption fails
				// and an empty SecureString comes back.
				byte[] encryptedData = ProtectedData.Protect( Encoding.Unicode.GetBytes( ConvertSecureStringToString( input ) ), entropy, scope );

				return Convert.ToBase64String( encryptedData );
		  }

		  /// <summary>
		  /// This function decrypts the string with the default scope, LocalMachine.
		  /// </summary>
		  /// <param name="encryptedData"></param>
		  /// <returns></returns>
		  public static SecureString Decrypt( string encryptedData )
		  {
				// Any failure (bad Base64, wrong scope, other machine or user, changed entropy) is
				// swallowed and yields an empty SecureString, so callers cannot tell "empty" from
				// "unreadable".
				try
				{
					 byte[] decryptedData = ProtectedData.Unprotect( Convert.FromBase64String( encryptedData ), entropy, DataProtectionScope.LocalMachine );

					 return ToSecureString( Encoding.Unicode.GetString( decryptedData ) );
				}
				catch
				{
					 return new SecureString();
				}
		  }

		  /// <summary>
		  /// This function decrypts the string, and requires the scope as well.
		  /// </summary>
		  /// <param name="encryptedData"></param>
		  /// <param name="scope"></param>
		  /// <returns></returns>
		  public static SecureString Decrypt( string encryptedData, DataProtectionScope scope )
		  {
				// Same failure rule as the LocalMachine overload: every exception becomes an empty
				// SecureString.
				try
				{
					 byte[] decryptedData = ProtectedData.Unprotect( Convert.FromBase64String( encryptedData ), entropy, scope );

					 return ToSecureString( Encoding.Unicode.GetString( decryptedData ) );
				}
				catch
				{
					 return new SecureString();
				}
		  }

		  /// <summary>
		  /// A plain old password string to convert to a <see cref="SecureString"/>. This works,
		  /// but is "less" secure because the input string could be captured in memory and is still
		  /// there since strings are immutable.
		  /// </summary>
		  /// <param name="input"></param>
		  /// <returns></returns>
		  public static SecureString ToSecureString( string input )
		  {
				// An empty string is allowed and yields an empty, read-only SecureString.
				if( input == null )
				{
					 throw new ArgumentNullException( "input" );
				}

				SecureString secure = new SecureString();

				foreach( char c in input )
				{
					 secure.AppendChar( c );
				}

				// You are ready to go!
				secure.MakeReadOnly();

				return secure;
		  }

		  /// <summary>
		  /// Converts the secure string into a normal C# string that is returned.
		  /// </summary>
		  /// <param name="input"></param>
		  /// <returns></returns>
		  public static string ConvertSecureStringToString( System.Security.SecureString input )
		  {
				string returnString = string.Empty;

				// The BSTR copy lives in unmanaged memory; the finally block zeroes it before
				// freeing so the plain text does not linger there.
				IntPtr pStr = System.Runtime.InteropServices.Marshal.SecureStringToBSTR( input );

				try
				{
					 returnString = System.Runtime.InteropServices.Marshal.PtrToStringBSTR( pStr );
				}
				finally
				{
					 System.Runtime.InteropServices.Marshal.ZeroFreeBSTR( pStr );
				}

				return returnString;
		  }

		  #endregion Public Members
	 }
}
