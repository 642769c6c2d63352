/*
 * Backs up the top-level .Dat files of a source folder. It copies them into a randomly numbered
 * working folder under the source's TempData folder, zips that folder into TempData as
 * name_number.zip, and copies the zip to the destination, either locally or under a network logon.
 * It can then send a Telegram notice, and it deletes the working folder. The public entry picks a
 * variant that also writes progress events to the service event file when the debug marker file
 * exists. Both variants set the JobInfo flags as steps finish. Failures go to a dialog when called
 * from the UI, or to the service error log otherwise, and the entry then returns null.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;

using JallaTia.WpfClasses;

namespace JallaTia.Classes
{
    public class BackupAndCompressGartevel6
    {
        /// <summary>
        /// Static, so every instance shares it, and concurrent calls to GetGartevel6BackupName run
        /// one at a time.
        /// </summary>
        public static readonly object BackupNameLock = new object();

        /// <summary>
        /// Returns the full path of the zip left in TempData, or null. Null comes both when the
        /// source has no .Dat files and when any step throws, so a caller cannot tell the two apart
        /// from the result alone.
        /// </summary>
        public string BackupAndCompressFiles(string sourcePath, DestinationModel destinationPath, string backupName,
            bool isSendMessageToTelegram, bool callFromUI, JobInfo jobInfo)
        {
            try
            {
                // IsSaveEventInService checks for the marker file on every read, so creating or
                // deleting that file switches the variant between runs. Both branches do the same
                // backup steps.
                return (ConstantVariable.IsSaveEventInService)
                    ? BackupWithWriteToEvenServiceFile(sourcePath, destinationPath, backupName, isSendMessageToTelegram,
                        callFromUI, jobInfo)
                    : GetBackupAndCompress(sourcePath, destinationPath, backupName, isSendMessageToTelegram, callFromUI,
                        jobInfo);
            }
            catch (Exception ex)
            {
                // callFromUI picks the channel: a dialog on the calling thread's dispatcher, or
                // the service error log file.
                if (callFromUI)
                {
                    Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                    {
                        ClassExceptions.exception(ex, "");
                        csGartevelMessageBox.Show(ex.Message, "خطا!" , MessageBoxButton.OK);
                    }));
                }
                else
                {
                    ClassExceptions.exception(ex, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI),ex.Message);
                }
                // By this point the JobInfo flags show how far the job got before the failure.
                return null;
            }
            
        }

        /// <summary>
        /// Does the backup without event logging. It returns null before touching the disk when no
        /// .Dat files exist, and otherwise returns the TempData zip path.
        /// </summary>
        private string GetBackupAndCompress(string sourcePath, DestinationModel destinationPath, string backupName,
            bool isSendMessageToTelegram, bool callFromUI, JobInfo jobInfo)
        {
            var datFiles = GetDatFiles(sourcePath);
            if (datFiles == null)
            {
                return null;
            }
            // The working folder and the zip share this number, which pairs them and keeps
            // repeated backups with one name apart.
            var randNumber = GetRandomNumber();
            // The working folder sits inside the source folder. GetDatFiles looks at the top level
            // only, so files under TempData are never picked up as data.
            var destinationTempPath = Path.Combine(sourcePath, "TempData", randNumber);

            // A leftover folder of an earlier run with the same number is emptied first, so none
            // of its files go into this backup.
            if (Directory.Exists(destinationTempPath))
            {
                Directory.Delete(destinationTempPath, true);
            }
            if (!Directory.Exists(destinationTempPath))
            {
                Directory.CreateDirectory(destinationTempPath);
            }

            // This throws on the first file that fails to copy, so no zip is made from a partial
            // set, and the exception reaches the entry's catch.
            CopyGartevel6DatFilesToTempPath(datFiles, destinationTempPath, callFromUI);
            var zipPath = Path.Combine(sourcePath, "TempData");
            // The zip is written beside the working folder in TempData, not inside it, so deleting
            // the working folder afterwards keeps the zip.
            new BackupZipFile().CreateZipDirectory(destinationTempPath,
                Path.Combine(zipPath, backupName + "_" + randNumber + ".zip"), callFromUI);
            // Set before the destination copy, so a failed copy leaves this flag true and
            // CopyBackupToOriginalPath unset.
            jobInfo.CreateBackupToTempPath = true;


            // If any of server, user or password is blank, no logon is made and the zip is copied
            // to SelectedPath as the current account. This copy does not overwrite and throws if a
            // file of that name already exists there.
            if (string.IsNullOrEmpty(destinationPath.ServerName) ||
                string.IsNullOrEmpty(destinationPath.UserName) ||
                string.IsNullOrEmpty(destinationPath.Password))
            {
                File.Copy(Path.Combine(zipPath, backupName + "_" + randNumber + ".zip"),
                    Path.Combine(destinationPath?.SelectedPath, backupName + "_" + randNumber + ".zip"));
                jobInfo.CopyBackupToOriginalPath = true;
            }
            else if (destinationPath.UserName.Contains("\\"))
            {
                var userName = destinationPath.UserName.Split('\\');
                // The logon object is disposed when the using block ends, right after the
                // overwriting copy.
                using (new CopyToNetwork(userName[0], userName[1], destinationPath.Password))
                {
                    new FileIOPermission(FileIOPermissionAccess.AllAccess, destinationPath.SelectedPath);
                    File.Copy(Path.Combine(zipPath, backupName + "_" + randNumber + ".zip"),
                        Path.Combine(destinationPath?.SelectedPath, backupName + "_" + randNumber + ".zip"), true);
                    jobInfo.CopyBackupToOriginalPath = true;
                }
            }
            else
            {
                // Without a backslash, the server, user and password are passed through unchanged.
                using (new CopyToNetwork(destinationPath.ServerName, destinationPath.UserName, destinationPath.Password))
                {
                    new FileIOPermission(FileIOPermissionAccess.AllAccess, destinationPath.SelectedPath);
                    File.Copy(Path.Combine(zipPath, backupName + "_" + randNumber + ".zip"),
                        Path.Combine(destinationPath?.SelectedPath, backupName + "_" + randNumber + ".zip"), true);
                    jobInfo.CopyBackupToOriginalPath = true;
                }
            }

            // Runs only after the destination copy succeeded, so the notice never goes out for a
            // backup that did not reach its target.
            if (isSendMessageToTelegram)
            {
                var messageTelegram = $@"فایل پشتیبان با نام {backupName} روی سیستم داخلی با موفقیت گرفته شد";
                new Notification().SendToTelegram(messageTelegram,callFromUI);
            }
            // Reached only on success. After an exception the working folder stays on disk until
            // DeleteTempGartevel6Directory removes it or a later run draws the same number. The
            // zip in TempData is not removed here.
            Directory.Delete(destinationTempPath, true);
            // Points at the copy in TempData, not the destination. DeleteGartevel6ZipFile can
            // remove it later with TempData and the file name.
            return zipPath + "\\" + backupName + "_" + randNumber + ".zip";
        }

        /// <summary>
        /// Same steps, branches and result as GetBackupAndCompress, with an event written to the
        /// service event file before and after each stage. Each guard rechecks the marker file, so
        /// a file removed mid-run stops the later events.
        /// </summary>
        private string BackupWithWriteToEvenServiceFile(string sourcePath, DestinationModel destinationPath, string backupName,
            bool isSendMessageToTelegram, bool callFromUI, JobInfo jobInfo)
        {
            #region CreateBackup
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("قبل از گرفتن فایل های آسان از مسیر مبدا");
            }
            var datFiles = GetDatFiles(sourcePath);
            if (ConstantVariable.IsSaveEventInService)
            {
                // Logs the number of .Dat files found, or 0 when none were found.
                new ServiceLogEvents().WriteEvent((datFiles?.Count() ?? 0).ToString());
            }
            if (datFiles == null)
            {
                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("در مسیر مبدا فایل آسان یافت نشد");
                }
                return null;
            }
            var randNumber = GetRandomNumber();
            var destinationTempPath = Path.Combine(sourcePath, "TempData", randNumber);
            if (ConstantVariable.IsSaveEventInService)
            {
                // Both strings go into one event, each on its own line.
                new ServiceLogEvents().WriteEvent("تولید عدد تصادفی  : " + randNumber, "Temp Source Path : " + destinationTempPath);
            }
            #endregion
            #region CreateTempData
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("قبل از ساخن پوشه موقت");
            }
            if (Directory.Exists(destinationTempPath))
            {
                Directory.Delete(destinationTempPath, true);
            }
            if (!Directory.Exists(destinationTempPath))
            {
                Directory.CreateDirectory(destinationTempPath);
                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("Temp Directory Is Created");

                }
            }

            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("قبل از شروع عملیات کپی کردن فایل های آسان");
            }
            #endregion
            
            CopyGartevel6DatFilesToTempPath(datFiles, destinationTempPath,callFromUI);

            
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("بعد از  عملیات کپی کردن فایل های آسان");
            } 
            var zipPath = Path.Combine(sourcePath, "TempData");

            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("مسیر موقت فایل های فشرده", "Temp Zip Path : "+zipPath, "قبل از عملیات فشرده سازی");
            }
            new BackupZipFile().CreateZipDirectory(destinationTempPath,
                Path.Combine(zipPath, backupName + "_" + randNumber + ".zip"), callFromUI);
            jobInfo.CreateBackupToTempPath = true;

            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("قبل از شروع عملیات کپی فایل فشرده به مسیر مقصد");
            }

            if (string.IsNullOrEmpty(destinationPath.ServerName) ||
                string.IsNullOrEmpty(destinationPath.UserName) ||
                string.IsNullOrEmpty(destinationPath.Password))
            {
                // Unlike the others, this write has no marker-file guard. Server and user are
                // logged with the password masked.
                new ServiceLogEvents().WriteEvent(destinationPath.ServerName, destinationPath.UserName, "********");
                File.Copy(Path.Combine(zipPath, backupName + "_" + randNumber + ".zip"),
                    Path.Combine(destinationPath?.SelectedPath, backupName + "_" + randNumber + ".zip"));
                jobInfo.CopyBackupToOriginalPath = true;
            }
            else if (destinationPath.UserName.Contains("\\"))
            {
                var userName = destinationPath.UserName.Split('\\');
                using (new CopyToNetwork(userName[0], userName[1], destinationPath.Password))
                {
                    new FileIOPermission(FileIOPermissionAccess.AllAccess, destinationPath.SelectedPath);
                    File.Copy(Path.Combine(zipPath, backupName + "_" + randNumber + ".zip"),
                        Path.Combine(destinationPath?.SelectedPath, backupName + "_" + randNumber + ".zip"), true);
                    jobInfo.CopyBackupToOriginalPath = true;
                }
            }
            else
            {
                new ServiceLogEvents().WriteEvent(destinationPath.ServerName, destinationPath.UserName, "********");
                using (new CopyToNetwork(destinationPath.ServerName, destinationPath.UserName, destinationPath.Password))
                {
                    new FileIOPermission(FileIOPermissionAccess.AllAccess, destinationPath.SelectedPath);
                    File.Copy(Path.Combine(zipPath, backupName + "_" + randNumber + ".zip"),
                        Path.Combine(destinationPath?.SelectedPath, backupName + "_" + randNumber + ".zip"), true);
                    jobInfo.CopyBackupToOriginalPath = true;
                }
            }
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("Copy Is Successful");
            }


            if (isSendMessageToTelegram)
            {
                var messageTelegram = $@"فایل پشتیبان با نام {backupName} روی سیستم داخلی با موفقیت گرفته شد";
                new Notification().SendToTelegram(messageTelegram,callFromUI);
            }

            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("قبل از حذف پوشه تصادفی", "Temp Source Path : "+destinationTempPath);
            }
            Directory.Delete(destinationTempPath, true);
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("Directory Is Successfully Deleted");
            }

                return zipPath + "\\" + backupName + "_" + randNumber + ".zip";
                                                                                                                     
        }

        /// <summary>
        /// Builds "Gartevel6_" + the last segment of path + "_" + the Persian date + "-" + the
        /// time. For D:\Data\Acc at 14:05:09.123 this gives "Gartevel6_Acc_" + date +
        /// "-14-05-09-123". A trailing backslash makes the segment empty, which gives
        /// "Gartevel6__".
        /// </summary>
        public string GetGartevel6BackupName(string path)
        {
            lock (BackupNameLock)
            {
                var splitPath = path.Split('\\').LastOrDefault() + "_";
                var dt = DateTime.Now;
                var pc = new PersianDate();
                // Invariant culture fixes the digits and separators whatever the thread's culture.
                // Colons and the dot are replaced because Windows file names cannot contain
                // colons.
                var pDate = pc.ChangeToPersianDate(dt) + "-" + dt.ToString("HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)
                                .Replace('.', '-').Replace(':', '-');
                
                
                return new StringBuilder("Gartevel6_").Append(splitPath).Append(pDate)
                    .ToString();
            }
           
        }

        /// <summary>
        /// Lists only the top level. A folder with no .Dat files gives null instead of an empty
        /// array, which is why callers test for null. A missing folder throws.
        /// </summary>
        private string[] GetDatFiles(string path)
        {

            if (Directory.GetFiles(path, "*.Dat", SearchOption.TopDirectoryOnly).Length == 0)
                return null;
            return Directory.GetFiles(path, "*.Dat", SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Takes three characters from index 2 of the hash's decimal text. A hash of -1234567890
        /// gives "234", and 1234567890 gives "345".
        /// </summary>
        private string GetRandomNumber()
        {
            return (Guid.NewGuid().GetHashCode()).ToString().Substring(2, 3);
        }


        /// <summary>
        /// Copies each file by streaming, stopping at the first failure. The inner catch records
        /// the error and rethrows, and the outer catch records it again and rethrows to the backup
        /// method.
        /// </summary>
        private void CopyGartevel6DatFilesToTempPath(string[] datFiles, string tempDestinationPath,bool callFromUI)
        {
            try
            {
                foreach (var file in datFiles)
                {
                    try
                    {
                        // ReadWrite sharing lets this open files another process holds open for
                        // writing, provided that process's own sharing allows reading.
                        using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
                        )
                        {
                            var fileName = Path.GetFileName(file);
                            // FileMode.Create overwrites a file of the same name. Windows accepts
                            // "/" as a path separator here.
                            using (var dest = new FileStream(tempDestinationPath + "/" + fileName, FileMode.Create))
                            {
                                // A 64 KiB buffer copies files of any size without loading them
                                // whole into memory.
                                var buff = new byte[65536];
                                int bytesRead;
                                while ((bytesRead = source.Read(buff, 0, buff.Length)) > 0)
                                {
                                    dest.Write(buff, 0, bytesRead);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (callFromUI)
                        {
                            Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                            {
                                ClassExceptions.exception(e, "");
                            }));
                        }
                        else
                        {
                            new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI),e.Message + Environment.NewLine);
                        }
                        // A data file left out would make an incomplete backup look whole, so the
                        // backup fails.
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                    {
                        ClassExceptions.exception(ex, "");
                    }));
                }
                else
                {
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI),ex.Message + Environment.NewLine);
                }
                throw;
            }
        }


        /// <summary>
        /// Recursively deletes the given folder and reports any failure instead of throwing, so
        /// callers continue either way.
        /// </summary>
        public void DeleteTempGartevel6Directory(string path,bool callFromUI)
        {
            try
            {
                Directory.Delete(path, true);
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                    {
                        ClassExceptions.exception(ex, "");
                        csGartevelMessageBox.Show(ex.Message, "خطا!" , MessageBoxButton.OK);

                    }));
                }
                else
                {
                    ClassExceptions.exception(ex, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI),ex.Message);
                }
            }
        }

        /// <summary>
        /// backupName is joined as given with no extension added, so it must include ".zip". A
        /// missing file gives a warning, not an error.
        /// </summary>
        public void DeleteGartevel6ZipFile(string path, string backupName,bool callFromUI)
        {
            try
            {
                if (File.Exists(Path.Combine(path, backupName)))
                {
                    File.Delete(Path.Combine(path, backupName));
                }
                else
                {
                    if (callFromUI)
                    {
                        Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                        {
                            csGartevelMessageBox.Show("فایل یافت نشد", "هشدار", MessageBoxButton.OK);
                        }));
                    }
                    else
                    {
                        new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), "فایل یافت نشد");
                    }
                }
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                    {
                        ClassExceptions.exception(ex, "");
                        csGartevelMessageBox.Show(ex.Message, "خطا!" , MessageBoxButton.OK);
                    }));
                }
                else
                {
                    ClassExceptions.exception(ex, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI),ex.Message);
                }
            }
        }
    }
}
