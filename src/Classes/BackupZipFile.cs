/*
 * Compresses backup data in two ways. CreateZipDirectory packs a folder's contents into a zip
 * through System.IO.Compression under a static lock. It reports failures rather than rethrowing
 * them, so callers get no failure signal. CreateZipFile compresses a single file, with winrar.exe
 * when C:\BackupService\WinRar exists and with the Ionic.Zip library otherwise. It takes no lock
 * and lets exceptions reach the caller, which BackupAndCompressSql relies on to drop a failed
 * database.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;
using Ionic.Zip;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows.Threading;

namespace JallaTia.Classes
{
    public class BackupZipFile
    {
        /// <summary>
        /// Static, so this lock serializes folder compressions across all instances and threads.
        /// </summary>
        public static object ZipLock = new object();
        public void CreateZipDirectory(string sourcePath, string destinationPathWithBackupName, bool callFromUI)
        {
            try
            {
                lock (ZipLock)
                {
                    #region WriteServiceEvent

                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("مسیر پوشه مبدا برای فشرده سازی : " + sourcePath, "مسیر مقصد : " + destinationPathWithBackupName);
                    } 
                    #endregion

                    #region ZipWithNetFramework

                    // With includeBaseDirectory false, entries are stored relative to sourcePath.
                    // The call throws if the destination file already exists, and that exception
                    // lands in the catch below.
                    System.IO.Compression.ZipFile.CreateFromDirectory(sourcePath, destinationPathWithBackupName, CompressionLevel.Optimal, false);
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("Zip File Successfully Is Created");
                    }

                    #endregion
                }
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show("خطا در فشرده سازی اطلاعات !", "");
                }
                else
                {
                    ClassExceptions.exception(ex, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
            }
        }

        public void CreateZipFile(string sourcePath, string destinationPathWithBackupName)
        {
            #region WriteServiceEvent

            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("قبل از ساخت فایل فشرده");
            } 
            #endregion

            #region ZipWithWinRar

            // Windows paths are case-insensitive, so this check and the working directory below
            // name the same folder. The archiver runs with a to add and -r to recurse, with both
            // paths quoted, and the method waits for it to exit.
            if (Directory.Exists(@"C:\BackupService\WinRar"))
            {
                using (Process compressWithWinRarProcess = new Process())
                {
                    compressWithWinRarProcess.StartInfo.WorkingDirectory = @"C:\BackupService\WinRAR\";
                    compressWithWinRarProcess.StartInfo.Arguments = "a -r \"" + destinationPathWithBackupName + "\" \"" + sourcePath + "\"";
                    compressWithWinRarProcess.StartInfo.FileName = "winrar.exe";
                    compressWithWinRarProcess.Start();
                    compressWithWinRarProcess.WaitForExit();
                }
            }
            else
            {
                // Without that folder, the file is added to a fresh archive at maximum compression
                // and saved to the destination path.
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
                    zip.AddFile(sourcePath);
                    zip.Save(destinationPathWithBackupName);
                }
            }


            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("Zip File Successfully Completed");
            } 
            #endregion
        }

    }
}
