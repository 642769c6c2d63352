/*
 * Backs up each SQL Server database of a stored task into a TempData folder under the current
 * directory. It zips every .bak, deletes it and copies the zip to the task's destinations. Create
 * uses ConstantVariable.IsSaveEventInService to pick a task loop that writes progress events or a
 * plain one. Both loops send each database through BackupAndCompress, which again picks a logging
 * or plain worker and turns any failure into null. Each worker builds a random-suffixed file name,
 * a quoted BACKUP DATABASE command and a SQL-authentication connection string, then sets progress
 * flags on the shared JobInfo. When callFromUI is set, failures are shown in a message box through
 * the calling thread's dispatcher; otherwise they are written to the service error log file.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Security.Permissions;
using System.Text;
using System.Windows.Threading;

namespace JallaTia.Classes
{
    public class BackupAndCompressSql
    {
        #region BackupWithOutEventLog

        /// <summary>
        /// Returns one SendBackupModel per database of the task, or null if reading the task or
        /// creating the temp folder throws. A database whose own backup fails is left out of the
        /// list, and the remaining databases are still backed up.
        /// </summary>
        public List<SendBackupModel> Create(int taskId, string backupDateTime, bool isSendMessageToTelegram, JobInfo jobInfo, bool callFromUI)
        {
            #region  Try/Catch

            try
            {
                if (ConstantVariable.IsSaveEventInService)
                {
                    return CreateBackupWithWriteToEventServiceFile(taskId, backupDateTime, isSendMessageToTelegram,
                        jobInfo, callFromUI);
                }

                return CreateBackup(taskId, backupDateTime, isSendMessageToTelegram,
                    jobInfo, callFromUI);
            }
            catch (Exception exception)
            {

                // Failures outside BackupAndCompress arrive here, because BackupAndCompress
                // catches its own. Examples are reading the task, creating TempData or sending a
                // Telegram note. Dispatcher.CurrentDispatcher belongs to the calling thread, so
                // the message box runs on that thread.
                if (callFromUI)
                {
                    Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(exception, "");
                        csGartevelMessageBox.Show(exception.Message, "");
                    });
                }
                else
                {
                    ClassExceptions.exception(exception, "");
                   new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI),exception.Message);
                }

                // Null marks a failed task, while a task whose databases all failed returns an
                // empty list, so callers can tell the two apart.
                return null;
            } 
            #endregion

        }

        #endregion

        #region BackupWriteEventLog

        /// <summary>
        /// Logging counterpart of CreateBackup. Unlike CreateBackup, this loop leaves ScheduleTime
        /// as read, does not set jobInfo.Schedule and does not add models to
        /// jobInfo.SendDatabaseBackupModel. Callers that read those JobInfo fields therefore see
        /// different results depending on the flag.
        /// </summary>
        private List<SendBackupModel> CreateBackupWithWriteToEventServiceFile(int taskId, string backupDateTime, bool isSendMessageToTelegram, JobInfo jobInfo, bool callFromUI)
        {
            #region WriteServiceEvent

            var serviceEventObject = new ServiceLogEvents();

            if (ConstantVariable.IsSaveEventInService)
            {
                serviceEventObject.WriteEvent("قبل از فراخوانی وظیفه از پایگاه داده");
            } 
            #endregion

            #region GetTaskDetail

            var taskInfo = new DatabaseServices().GetTask(taskId);
            if (ConstantVariable.IsSaveEventInService)
            {
                #region WriteServiceEvent

                // ScheduleTime is nullable; without a value no time event is written.
                if (taskInfo.ScheduleTime != null)
                {
                    serviceEventObject.WriteEvent(
                        "Task Hour :" + taskInfo.ScheduleTime.Value.Hour + " Task Minute : " +
                        taskInfo.ScheduleTime.Value.Minute);

                } 
                #endregion
                #region WriteServiceEvent
                serviceEventObject.WriteEvent("خواندن  " + taskInfo.TaskTitle + " از پایگاه داده"); 
                #endregion
            } 
            #endregion

            #region CreateFolderForTempFile

            var destPath = Path.Combine(Environment.CurrentDirectory, "TempData");

            if (ConstantVariable.IsSaveEventInService)
            {
                #region WriteServiceEvent

                serviceEventObject.WriteEvent("مسیر موقت گرفتن فایل پشتیبان قبل از ساخت پوشه",destPath);
                
                #endregion
            }

            // CreateDirectory does nothing when TempData already exists, so files from earlier
            // runs stay beside the new ones; the random suffix in each backup name keeps them
            // apart.
            Directory.CreateDirectory(destPath);
            if (ConstantVariable.IsSaveEventInService)
            {
                #region WriteServiceEvent

                serviceEventObject.WriteEvent("Create Folder TempData",destPath);

                #endregion
            } 
            #endregion

            #region CreateBackup

            var otherPaths = taskInfo.DestinationList;
            List<SendBackupModel> backups = new List<SendBackupModel>();
            // Every database of the task uses the same server connection details and the same
            // destination list.
            foreach (var item in taskInfo.DatabaseList)
            {
                // BackupAndCompress returns null on failure (already reported); that database is
                // skipped and the loop goes on with the remaining ones.
                var sendBackup = BackupAndCompress(item, taskInfo.ServerInfo, destPath, backupDateTime,otherPaths,jobInfo,callFromUI);
                if (sendBackup == null)
                {
                    continue;
                }
                backups.Add(sendBackup);
                var messageTelegram = "فایل پشتیبان با نام " + sendBackup.BackupName +
                                      " روی سیستم داخلی با موفقیت گرفته شد";
                // The Telegram note goes out per database, and only after its backup, zip and
                // destination copies have all succeeded.
                if (isSendMessageToTelegram)
                {
                    new Notification().SendToTelegram(messageTelegram, callFromUI);
                }
            } 
            #endregion

            return backups;
        }

        #endregion

        #region BackupWithOutEventServiceFile

        private List<SendBackupModel> CreateBackup(int taskId, string backupDateTime, bool isSendMessageToTelegram, JobInfo jobInfo, bool callFromUI)
        {
            #region GetTaskDetail

            var taskInfo = new DatabaseServices().GetTask(taskId);

            // ScheduleTime is treated as UTC and turned into local time. A DateTime whose Kind is
            // Local makes ConvertTimeFromUtc throw, which ends in Create's catch. Any schedule
            // value also marks the job as scheduled.
            if (taskInfo.ScheduleTime != null)
            {
                taskInfo.ScheduleTime = TimeZoneInfo.ConvertTimeFromUtc(taskInfo.ScheduleTime.Value,TimeZoneInfo.Local);
                jobInfo.Schedule = true;
            }

            #endregion

            #region CreateFolderForTempFile

            var destPath = Path.Combine(Environment.CurrentDirectory, "TempData");
            Directory.CreateDirectory(destPath);

            #endregion

            #region CreateBackup

            var otherPaths = taskInfo.DestinationList;

            List<SendBackupModel> backups = new List<SendBackupModel>();
            foreach (var item in taskInfo.DatabaseList)
            {
                var sendBackup = BackupAndCompress(item, taskInfo.ServerInfo, destPath, backupDateTime,otherPaths, jobInfo, callFromUI);
                if (sendBackup == null)
                {
                    continue;
                }
                backups.Add(sendBackup);
                // Besides the returned list, the shared JobInfo also collects each successful
                // model.
                jobInfo.SendDatabaseBackupModel.Add(sendBackup);
                var messageTelegram = "فایل پشتیبان با نام " + sendBackup.BackupName +
                                      " روی سیستم داخلی با موفقیت گرفته شد";
                if (isSendMessageToTelegram)
                {
                    new Notification().SendToTelegram(messageTelegram, callFromUI);
                }
            }
            #endregion

            return backups;
        }

        #endregion

        #region BackupWithOutLog

        /// <summary>
        /// Runs one database through the worker chosen by the flag. Any exception is reported and
        /// becomes null, so the task loop skips that database; a .bak or zip already written to
        /// TempData stays there.
        /// </summary>
        private SendBackupModel BackupAndCompress(DatabaseModel database, ServerModel infoConnection, string destinationPath,
       string backupDateTime, List<DestinationModel> otherPaths,JobInfo jobInfo,bool callFromUI)
        {
            #region Try/Catch

            try
            {
                if (ConstantVariable.IsSaveEventInService)
                {
                    return BackupAndCompressWithWriteEventServiceFile(
                        database, infoConnection, destinationPath,
                        backupDateTime, otherPaths,jobInfo, callFromUI);
                }

                return BackupAndCompressWithoutLog(
                    database, infoConnection, destinationPath,
                    backupDateTime, otherPaths,jobInfo, callFromUI);
            }
            catch (Exception exception)
            {
                if (callFromUI)
                {
                    Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(exception, "");
                        csGartevelMessageBox.Show(exception.Message, "");
                    });
                }
                else
                {
                    ClassExceptions.exception(exception, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), exception.Message);
                }

                return null;
            }
            #endregion
        }

        private SendBackupModel BackupAndCompressWithoutLog(DatabaseModel database, ServerModel infoConnection, string destinationPath,
             string backupDateTime, List<DestinationModel> otherPaths, JobInfo jobInfo, bool callFromUI)
        {
            #region Create Backup File

            string backupName = CreateBackupName(database.TitleDatabase, backupDateTime);
            // BACKUP DATABASE ... TO DISK is written by the SQL Server service on its own machine,
            // while the zip step below reads the same path from this process. The two only meet
            // when the server writes to a folder this process can read at that path.
            string command = CreateBackupQuery(database.TitleDatabase, destinationPath, backupName);
            string connectionString = CreateConnectionString(infoConnection.ServerName, infoConnection.UserName,
                infoConnection.Password);
            // Both the connection and the command are disposed, also when ExecuteNonQuery throws.
            using (var connection = new SqlConnection(connectionString))
            using (var cmd = new SqlCommand(command, connection))
            {
                cmd.Connection.Open();
                // Zero means no timeout, as in the logging variant, so a large database is not
                // cut off after the default 30 seconds.
                cmd.CommandTimeout = 0;
                // The statement returns only after the server has finished writing the .bak file,
                // so zipping can start right after.
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }

            #endregion

            #region Create Zip File

            // Example: Sql_Sales_S_345.bak in TempData gives TempData\Sql_Sales_S_345.zip, which
            // is what ZipPath carries from here on.
            var zipPath = Path.Combine(destinationPath, Path.GetFileNameWithoutExtension(backupName) + ".zip");
            // The source .bak file is removed from TempData once it is zipped.
            new BackupZipFile().CreateZipFile(Path.Combine(destinationPath, backupName), zipPath);
            File.Delete(Path.Combine(destinationPath, backupName));
            // Set only after the zip is made and the .bak is deleted; a compression failure throws
            // before this line.
            jobInfo.CreateBackupToTempPath = true;

            #endregion

            #region CopyToPathDestination

            // A copy that throws leaves the method at once. Later destinations are not tried,
            // BackupAndCompress returns null for the database, its zip stays in TempData, and any
            // JobInfo flags already set remain set.
            foreach (var item in otherPaths)
            {
                // If any of server name, user or password is empty, the zip is copied directly
                // with the process's own rights. File.Copy is called without overwrite, so it
                // throws when a file of that name is already there.
                if (string.IsNullOrEmpty(item.ServerName) || string.IsNullOrEmpty(item.UserName) ||
                    string.IsNullOrEmpty(item.Password))
                {
                    var pathZip = Path.Combine(item.SelectedPath, Path.GetFileNameWithoutExtension(backupName) + ".zip");
                    File.Copy(zipPath, pathZip);
                    jobInfo.CopyBackupToOriginalPath = true;
                }
                else
                {
                    if (item.UserName.Contains("\\"))
                    {
                        var subs = item.UserName.Split('\\');
                        // The CopyToNetwork object is disposed when the block ends, so the copy
                        // runs while it is alive; unlike the local branch, an existing zip is
                        // overwritten.
                        using (new CopyToNetwork(subs[0], subs[1], item.Password))
                        {
                            new FileIOPermission(FileIOPermissionAccess.AllAccess, item.SelectedPath);
                            File.Copy(zipPath,
                                Path.Combine(item.SelectedPath, Path.GetFileNameWithoutExtension(backupName) + ".zip"), true);
                            jobInfo.CopyBackupToOriginalPath = true;
                        }
                    }
                    else
                    {
                        using (new CopyToNetwork(item.ServerName, item.UserName, item.Password))
                        {
                            new FileIOPermission(FileIOPermissionAccess.AllAccess, item.SelectedPath);
                            File.Copy(zipPath,
                                Path.Combine(item.SelectedPath, Path.GetFileNameWithoutExtension(backupName) + ".zip"), true);
                            jobInfo.CopyBackupToOriginalPath = true;
                        }
                    }
                }
            }

            #endregion

            // IsGartevel6 is always false for SQL backups. The Send* flags come from each
            // database's own settings.
            return new SendBackupModel
            {
                ZipPath = zipPath,
                BackupName = backupName,
                SendToServer = database.SelectedDatabase,
                SendToEmail = database.SendToEmail,
                IsSendSms = database.SendSMS,
                SendToTelegram = database.SendToTelegram,
                IsGartevel6 = false,
            };
        }

        #endregion

        #region BackupWithWriteEventLog

        /// <summary>
        /// Same steps as BackupAndCompressWithoutLog, with progress events written.
        /// </summary>
        private SendBackupModel BackupAndCompressWithWriteEventServiceFile(DatabaseModel database, ServerModel infoConnection, string destinationPath,
             string backupDateTime, List<DestinationModel> otherPaths, JobInfo jobInfo, bool callFromUI)
        {
            #region WriteServiceEvent

            // One event writer serves every step for this database.
            var serviceEventObject = new ServiceLogEvents();

            #endregion

            #region CreateBackup

            string backupName = CreateBackupName(database.TitleDatabase, backupDateTime);
            if (ConstantVariable.IsSaveEventInService)
            {
                serviceEventObject.WriteEvent("BackupName is :", backupName);
            }
            string command = CreateBackupQuery(database.TitleDatabase, destinationPath, backupName);
            if (ConstantVariable.IsSaveEventInService)
            {
                serviceEventObject.WriteEvent("Command is :", backupName);
            }
            string connectionString = CreateConnectionString(infoConnection.ServerName, infoConnection.UserName,
                infoConnection.Password);

            if (ConstantVariable.IsSaveEventInService)
            {
                serviceEventObject.WriteEvent("Connection is :", backupName);
            }
            using (var connection = new SqlConnection(connectionString))
            using (var cmd = new SqlCommand(command, connection))
            {
                if (ConstantVariable.IsSaveEventInService)
                {
                    serviceEventObject.WriteEvent("قبل از اجرای دستور پشتیبان گیری بر روی پایگاه داده");
                }
                // Zero disables the command timeout, as in the plain worker. It takes effect at
                // execution, so its place before Open does not matter.
                cmd.CommandTimeout = 0;
                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
                if (ConstantVariable.IsSaveEventInService)
                {
                    serviceEventObject.WriteEvent("Backup Successfully Completed");
                }
            }
            #endregion

            #region CreateZipFile

            var zipPath = Path.Combine(destinationPath, Path.GetFileNameWithoutExtension(backupName) + ".zip");
            if (ConstantVariable.IsSaveEventInService)
            {
                serviceEventObject.WriteEvent("مسیر فایل فشرده شده", zipPath);
            }
            new BackupZipFile().CreateZipFile(Path.Combine(destinationPath, backupName), zipPath);
            if (ConstantVariable.IsSaveEventInService)
            {
                serviceEventObject.WriteEvent("قبل از حذف فایل پشتیبان");
            }
            File.Delete(Path.Combine(destinationPath, backupName));
            jobInfo.CreateBackupToTempPath = true;
            if (ConstantVariable.IsSaveEventInService)
            {
                serviceEventObject.WriteEvent("Backup File Successfully Deleted");
            }

            #endregion

            #region CopyToPathDestination

            foreach (var item in otherPaths)
            {
                if (string.IsNullOrEmpty(item.ServerName) || string.IsNullOrEmpty(item.UserName) ||
                    string.IsNullOrEmpty(item.Password))
                {
                    // As in the plain worker, this local copy does not overwrite an existing zip.
                    File.Copy(zipPath, Path.Combine(item.SelectedPath, Path.GetFileNameWithoutExtension(backupName) + ".zip"));
                    jobInfo.CopyBackupToOriginalPath = true;
                }
                else
                {
                    if (item.UserName.Contains("\\"))
                    {
                        var subs = item.UserName.Split('\\');
                        using (new CopyToNetwork(subs[0], subs[1], item.Password))
                        {
                            new FileIOPermission(FileIOPermissionAccess.AllAccess, item.SelectedPath);
                            File.Copy(zipPath,
                                Path.Combine(item.SelectedPath, Path.GetFileNameWithoutExtension(backupName) + ".zip"), true);
                            jobInfo.CopyBackupToOriginalPath = true;
                        }
                    }
                    else
                    {
                        using (new CopyToNetwork(item.ServerName, item.UserName, item.Password))
                        {
                            new FileIOPermission(FileIOPermissionAccess.AllAccess, item.SelectedPath);
                            File.Copy(zipPath,
                                Path.Combine(item.SelectedPath, Path.GetFileNameWithoutExtension(backupName) + ".zip"), true);
                            jobInfo.CopyBackupToOriginalPath = true;
                        }
                    }
                }
            }

            if (ConstantVariable.IsSaveEventInService)
            {
                serviceEventObject.WriteEvent("کپی کردن فایل فشرده شده به مسیر های مقصد");
            }
            #endregion

            return new SendBackupModel
            {
                ZipPath = zipPath,
                BackupName = backupName,
                SendToServer = database.SelectedDatabase,
                SendToEmail = database.SendToEmail,
                IsSendSms = database.SendSMS,
                SendToTelegram = database.SendToTelegram,
                IsGartevel6 = false,
            };
        }

        #endregion

        /// <summary>
        /// The suffix is three characters, from index 2, of the text of a Guid's hash code.
        /// Example: Sales, stamp S and hash 123456789 give Sql_Sales_S_345.bak. A hash of
        /// -123456789 gives 234, because the minus sign takes index 0. A hash with fewer than five
        /// characters, such as 1234, makes Substring throw.
        /// </summary>
        private string CreateBackupName(string databaseName, string backupDateTime)
        {
            var randomName = Guid.NewGuid().GetHashCode().ToString().Substring(2, 3);

            return new StringBuilder("Sql_").Append(databaseName).Append("_").Append(backupDateTime).Append("_")
                .Append(randomName).Append(".bak").ToString();
        }

        /// <summary>
        /// The name is bracketed with any ] doubled, and the path is quoted with any ' doubled, so
        /// neither can end its literal early. Example: database a]b gives [a]]b], and a path part
        /// x'y is written as x''y. A null name becomes [].
        /// </summary>
        private string CreateBackupQuery(string databaseName, string destinationPath, string backupName)
        {
            return new StringBuilder("BACKUP DATABASE [").Append((databaseName ?? "").Replace("]", "]]")).Append("] TO DISK = '")
                .Append(Path.Combine(destinationPath, backupName).Replace("'", "''")).Append("'").ToString();
        }

        private string CreateConnectionString(string ServerName, string UserName, string Password)
        {
            // The builder quotes each value, so a ';' or '=' in a field stays part of it. Only SQL
            // authentication is built.
            return new SqlConnectionStringBuilder
            {
                DataSource = ServerName ?? "",
                UserID = UserName ?? "",
                Password = Password ?? ""
            }.ConnectionString;
        }
    }
}
