/*
 * xUnit tests for the backup helpers: string and file encryption round trips, MD5 hashing of
 * files, and zip creation. xUnit builds a new instance for each test, so every test gets its own
 * temporary folder, which Dispose deletes afterwards. WriteFile puts small text files in that
 * folder as inputs.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using JallaTia.Classes;
using JallaTia.WpfClasses.Models;
using Xunit;

namespace JallaTia.Tests
{
    public class BackupFileTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" form, 32 hex digits, keeps folders from colliding between tests that run
        /// in parallel.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jallatia-" + Guid.NewGuid().ToString("N"))).FullName;

        private string WriteFile(string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            // The delete is recursive because the tests leave encrypted, decrypted and zip files
            // behind.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void EncryptStringThenDecryptStringGivesTheTextBack()
        {
            // Non-ASCII text checks that the round trip keeps Unicode characters as well as ASCII
            // ones.
            var secret = BackupManagerMD5.EncryptString("Data Source=.;Password=رمز");

            Assert.NotEqual("Data Source=.;Password=رمز", secret);
            Assert.Equal("Data Source=.;Password=رمز", BackupManagerMD5.DecryptString(secret));
        }

        [Fact]
        public void EncryptFileThenDecryptFileGivesTheFileBackOnlyWithItsPassword()
        {
            var plain = WriteFile("RAZ.DAT", "ledger rows");
            var encrypted = FileSecurityHelper.EncryptFile(plain, Path.Combine(folder, "RAZ.enc"), "p@ss");

            Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(encrypted));
            var decrypted = FileSecurityHelper.DecryptFile(encrypted, Path.Combine(folder, "RAZ.out"), "p@ss");
            Assert.Equal("ledger rows", File.ReadAllText(decrypted));

            var wrong = Path.Combine(folder, "RAZ.wrong");
            // Whether or not a wrong password throws, the written output must not hold the plain
            // text.
            try
            {
                FileSecurityHelper.DecryptFile(encrypted, wrong, "other");
            }
            catch (CryptographicException)
            {
            }
            Assert.NotEqual("ledger rows", File.ReadAllText(wrong));
        }

        [Fact]
        public void GetFileMD5WritesTheFilesLowercaseHexMD5()
        {
            var output = FileSecurityHelper.GetFileMD5(WriteFile("a.txt", "abc"), Path.Combine(folder, "a.md5"));

            // The expected value is the lowercase hex MD5 of the three bytes written.
            // File.WriteAllText adds no byte-order mark, so the file holds only those bytes.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", File.ReadAllText(output));
        }

        [Fact]
        public void CalculateHashIsTheLowercaseHexMD5OfTheZip()
        {
            var zip = WriteFile("backup.zip", "abc");

            // The same bytes as the MD5 test give the same hash, which shows that the file's
            // extension plays no part.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", new CheckSum().CalculateHash(new SendBackupModel() { ZipPath = zip }));
        }

        [Fact]
        public void CreateZipFileMakesAnArchiveThatHoldsTheFile()
        {
            var bak = WriteFile("Sql_Sales_1400-1-1_123.bak", "backup pages");
            var zipPath = Path.Combine(folder, "Sql_Sales_1400-1-1_123.zip");

            new BackupZipFile().CreateZipFile(bak, zipPath);

            using (var zip = Ionic.Zip.ZipFile.Read(zipPath))
            {
                // EndsWith allows the archive to store the file under a folder prefix.
                var entry = zip.Entries.Single(e => e.FileName.EndsWith("Sql_Sales_1400-1-1_123.bak"));
                using (var content = new MemoryStream())
                {
                    entry.Extract(content);
                    Assert.Equal("backup pages", Encoding.UTF8.GetString(content.ToArray()));
                }
            }
        }
    }
}
