/*
 * Computes the MD5 of the file at a backup's ZipPath as 32 lowercase hex digits; for example,
 * bytes AB 01 become ab01. SendToServer compares this value with the server's reply.
 */
using JallaTia.WpfClasses.Models;
using System;
using System.IO;
using System.Security.Cryptography;

namespace JallaTia.Classes
{
    public class CheckSum
    {
        public string CalculateHash(SendBackupModel backupModel)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(backupModel.ZipPath))
                {
                    var hashResult = md5.ComputeHash(stream);
                    return BitConverter.ToString(hashResult).Replace("-", "").ToLowerInvariant();
                    
                }
            }
        }

      
    }
}
