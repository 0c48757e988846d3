using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace JaldeMex.Common.DataUtilities
{
    public class Utils
    {
        public const String Enp = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        //Salt used for password based key derivation (placeholder value).
        private static readonly byte[] SaltPlaceholder = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        //Returns encrypted byte[] of the input array.
        public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;

            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            // Close writes the final padded block. ms.ToArray still works after the stream is
            // closed.
            cs.Close();

            byte[] encryptedData = ms.ToArray();

            return encryptedData;
        }

        //Returns the encrypted input string as a Base64 string.
        public static string Encrypt(string clearText, string Password)
        {
            // Text is encoded as UTF-16 (Encoding.Unicode), and Decrypt(string, string) decodes
            // with the same encoding.
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);

            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(Password, SaltPlaceholder);
            // The 32 key bytes are drawn before the 16 IV bytes. Decrypt derives in the same
            // order, so changing the order on one side breaks round trips.
            byte[] encryptedData = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));

            return Convert.ToBase64String(encryptedData);


        }

        //Returns encrypted byte[] of the input array. Takes Password instead of Key and IV. 
        public static byte[] Encrypt(byte[] clearData, string Password)
        {
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(Password, SaltPlaceholder);
            
            return Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
        }


        //Returns byte[] after decrypting the input byte[].
        public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            // Close completes decryption, so a wrong key or altered data typically surfaces here
            // as a CryptographicException.
            cs.Close();

            byte[] decryptedData = ms.ToArray();

            return decryptedData;
        }

        //Returns decrypted string. Takes string input instead of bytes.
        public static string Decrypt(string cipherText, string Password)
        {
            // The input must be Base64, as produced by Encrypt(string, string). Other text throws
            // FormatException.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);

            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(Password, SaltPlaceholder);
            byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));

            return System.Text.Encoding.Unicode.GetString(decryptedData);
        }

        //Returns Decrypted byte[]. Takes Password instead of Key and IV.
        public static byte[] Decrypt(byte[] cipherData, string Password)
        {
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(Password, SaltPlaceholder);
            return Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

    }
}
