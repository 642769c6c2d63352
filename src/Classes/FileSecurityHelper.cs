using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace JallaTia.Classes
{
    /// <summary>
    /// Helpers that write their result to outputFile and return that same path.
    /// </summary>
    public static class FileSecurityHelper
    {
        /// <summary>
        /// Gets a MD5 from a file
        /// </summary>
        /// <param name="inputFile">Full path to input file</param>
        /// <param name="outputFile">Full path to output file</param>
        /// <returns>Full path to output file</returns>
        public static string GetFileMD5(string inputFile, string outputFile)
        {
            using (var md5Hash = MD5.Create())
            {
                using (var stream = File.OpenRead(inputFile))
                {
                    var hash = md5Hash.ComputeHash(stream);

                    var sBuilder = new StringBuilder();

                    // "x2" gives two lowercase hex digits per byte, so the 16-byte hash becomes 32
                    // characters, e.g. 0x0A becomes "0a".
                    foreach (var t in hash)
                        sBuilder.Append(t.ToString("x2"));

                    var md5 = sBuilder.ToString();

                    // Overwrites outputFile with only the hex string and no trailing newline.
                    File.WriteAllText(outputFile, md5);
                    return outputFile;
                }
            }
        }

        /// <summary>
        /// Encrypts the given file into the output file.
        /// </summary>
        /// <param name="inputFile">Full path to input file</param>
        /// <param name="outputFile">Full path to output file</param>
        /// <param name="password">Password for encryption</param>
        /// <returns>Full path to encrypted file</returns>
        public static string EncryptFile(string inputFile, string outputFile, string password)
        {
            using (var aes = Aes.Create())
            {
                var pdb = new Rfc2898DeriveBytes(password, Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>"));

                // Key and IV come from one derived byte stream: the first 32 bytes are the key,
                // the next 16 the IV. DecryptFile must take them in this order with the same salt,
                // or it cannot read the output.
                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);

                using (var fsOut = new FileStream(outputFile, FileMode.Create))
                {
                    // Disposing the CryptoStream before fsOut writes the final padded block, and
                    // the nesting keeps that order.
                    using (var cs = new CryptoStream(fsOut, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        using (var fsIn = new FileStream(inputFile, FileMode.Open))
                        {
                            fsIn.CopyTo(cs);
                        }
                    }
                }
            }

            return outputFile;
        }

        /// <summary>
        /// Decrypts the given file.
        /// </summary>
        /// <param name="inputFile">Full path to input file</param>
        /// <param name="outputFile">Full path to output file</param>
        /// <param name="password">Password for decryption</param>
        /// <returns>Full path to decrypted file</returns>
        public static string DecryptFile(string inputFile, string outputFile, string password)
        {
            using (var aes = Aes.Create())
            {
                var pdb = new Rfc2898DeriveBytes(password, Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>"));

                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);

                using (var fsOut = new FileStream(outputFile, FileMode.Create))
                {
                    // A wrong password usually fails the padding check on the last block, which
                    // throws on dispose after outputFile has been created.
                    using (var cs = new CryptoStream(fsOut, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        using (var fsIn = new FileStream(inputFile, FileMode.Open))
                        {
                            fsIn.CopyTo(cs);
                        }
                    }
                }
            }
           return outputFile;

        }

    }
}
