using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace JallaTia.Classes
{
    /// <summary>
    /// EncryptString and DecryptString must use the same key text, mode and padding. Changing any
    /// of them means strings encrypted earlier can no longer be decrypted.
    /// </summary>
    public class BackupManagerMD5
    {
        public static string EncryptString(string Message)
        {
            // Create a UTFEncoder object called utf.
            var utf = new UTF8Encoding();
            // Create the MD5 provider.
            var MD5 = new MD5CryptoServiceProvider();
            // Derive the key from the MD5 hash of the key text
            byte[] DESKey = MD5.ComputeHash(utf.GetBytes("YOUR_ENCRYPTION_KEY"));
            // Create new TripleDES crypto service object.
            var TDES = new TripleDESCryptoServiceProvider();
            //Sets encryption key
            TDES.Key = DESKey;
            //Sets cipher mode of algoritm
            TDES.Mode = CipherMode.ECB;
            //Sets the padding mode
            TDES.Padding = PaddingMode.PKCS7;

            // Text is encoded as UTF-8 here and decoded as UTF-8 on the way back, so any string
            // round-trips.
            byte[] Buffer = utf.GetBytes(Message);
            byte[] Encrypted;
            try
            {
                // Create an encryptor
                ICryptoTransform TEncrytor = TDES.CreateEncryptor();
                //returns the result
                Encrypted = TEncrytor.TransformFinalBlock(Buffer, 0, Buffer.Length);
            }
            finally
            {
                // Clear the TripleDes and Hashprovider services.
                TDES.Clear();
                // Runs even when the transform throws.
                MD5.Clear();
            }

            // Return the encrypted data as a Base64 string.
            return Convert.ToBase64String(Encrypted);
        }

        //Message : Base64 encrypted string
        //is used to decrypt a string and return the output.

        public static string DecryptString(string Message)
        {
            // Create a UTFEncoder object called utf.
            var utf = new UTF8Encoding();
            
            // Create the MD5 provider.
            var MD5 = new MD5CryptoServiceProvider();
            // Derive the key from the MD5 hash of the key text
            byte[] DESKey = MD5.ComputeHash(utf.GetBytes("YOUR_ENCRYPTION_KEY"));

            // Create new TripleDES crypto service object.
            var TDES = new TripleDESCryptoServiceProvider();
            //Sets encryption key
            TDES.Key = DESKey;
            //Sets cipher mode of algoritm
            TDES.Mode = CipherMode.ECB;
            //Sets the padding mode
            TDES.Padding = PaddingMode.PKCS7;

            //A byte arry used to convert Encrypted string into bytes
            //Message is the encrypted message
            byte[] Buffer = Convert.FromBase64String(Message);
            // Input that is not Base64 makes FromBase64String throw first. Data made with a
            // different key or damaged data throws a CryptographicException here when the padding
            // is checked.
            byte[] Decrypted;
            try
            {
                // Create a decryptor
                ICryptoTransform TEncrytor = TDES.CreateDecryptor();
                //returns the result
                 Decrypted = TEncrytor.TransformFinalBlock(Buffer, 0, Buffer.Length);
            }
            finally
            {
                // Clear the TripleDes and Hashprovider services.
                TDES.Clear();
                MD5.Clear();
            }

            // Return the decrypted data as a string.
            return utf.GetString(Decrypted);
        }
    }
}
