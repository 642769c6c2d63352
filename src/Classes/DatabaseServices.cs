/*
 * Stores and reads the backup program's data through BackupManagerContext: a single settings row,
 * backup tasks with their database, destination and server rows, a user row, and per-task message
 * and token texts. It also keeps an XML history of backup runs at ConstantVariable.PathDBLog,
 * which SaveLog appends to and the log readers parse. Database methods open a context in a using
 * block, except that GetTask can reuse a context passed in by EditTask, so the entities it loads
 * stay tracked and one SaveChanges writes the later edits. Each method catches its own exceptions
 * and logs them through ClassExceptions; most also show a message box, some of them on the WPF
 * dispatcher. Methods with a result return a fallback on failure: null, false, 0, an empty string
 * or an empty list. Settings are read as the first row of their table; LoadSetting creates that
 * row with defaults through SaveSetting when none exists. Task IDs and log entry IDs are both
 * numbered as the current maximum plus one.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows;
using System.IO;
using System.Windows.Controls;

namespace JallaTia.Classes
{
    /// <summary>
    /// دسترسی به دیتابیس که در حالت ردروز و رایت انجام می شود
    /// </summary>
    public class DatabaseServices
    {
        /// <summary>
        /// لود تنظیمات برنامه 
        /// </summary>
        /// <returns>تنظیمات استفاده شده در نرم افزار</returns>
        public Setting LoadSetting(bool callFromUI)
        {
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    // The settings table is used as a single-row store. This method and every
                    // other settings reader and writer here take the first row and ignore any
                    // others.
                    var res = dbcon.Setting.FirstOrDefault();

                    // On a first run there is no row yet. SaveSetting inserts one with defaults
                    // using its own context, and the query is repeated on this context so the
                    // caller gets the stored row. If SaveSetting failed, it has already shown its
                    // own message, and the second read returns null.
                    if (res == null)
                    {
                        SaveSetting();
                        res = dbcon.Setting.FirstOrDefault();
                    }

                    return res;
                }
            }
            catch (Exception ex)
            {
                // callFromUI chooses how the failure is reported. From the UI, the log call and
                // the message box run through the dispatcher. Otherwise no box is shown, and the
                // message is appended to the service error file whose path
                // GetServiceExceptionFilePath derives from the same flag.
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex, "");
                        csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                    });
                }
                else
                {
                    ClassExceptions.exception(ex, "");
                    WindowsService winserv = new WindowsService();
                    winserv.WriteOnServiceErrorLogFile(winserv.GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
                // Callers get null for any failure, so they must check the result before reading
                // setting fields.
                return null;
            }
        }


        /// <summary>
        /// متد برای ویرایش وضیعت ارسال و عدم ارسال گزارش بک آپ به تلگرام
        /// </summary>
        /// <param name="sendReportToTelegram"></param>
        public void EditSettingSendReportToTelegram(bool sendReportToTelegram)

        {
            // The EditSetting methods share one pattern: load the first settings row, change one
            // flag, save. If no settings row exists yet, the call does nothing and does not create
            // one; only LoadSetting creates it.
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {

                    var settingObj = dbcon.Setting.FirstOrDefault();
                    if (settingObj != null)
                    {
                        settingObj.SendReportToTelegram = sendReportToTelegram;
                        dbcon.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                // Dispatcher.Invoke runs the log call and the message box on the UI thread and
                // blocks until they finish. A caller on another thread therefore waits until the
                // user closes the box.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

                });
            }
        }
        /// <summary>
        /// متد برای ویرایش وضیعت ذخیره سازی لاگ
        /// </summary>
        /// <param name="isSavedLog"></param>
        public void EditSettingSavedLog(bool isSavedLog)

        {
            // Only IsSavedLogs changes; with no settings row the call is a no-op and reports
            // nothing.
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    var settingObj = dbcon.Setting.FirstOrDefault();
                    if (settingObj != null)
                    {
                        settingObj.IsSavedLogs = isSavedLog;
                        dbcon.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {

                Application.Current.Dispatcher.Invoke(() =>
               {
                   ClassExceptions.exception(ex, "");
                   csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
               });
            }
        }

        /// <summary>
        /// متد برای ویرایش وضیعت حذف داده های موقت
        /// </summary>
        /// <param name="DeleteData"></param>
        public void EditSettingForKeepTempData(bool DeleteData)

        {
            // The argument is stored unchanged in DeleteTempData; no inversion happens between the
            // parameter and the field.
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    var settingObj = dbcon.Setting.FirstOrDefault();
                    if (settingObj != null)
                    {
                        settingObj.DeleteTempData = DeleteData;
                        dbcon.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {

                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });
            }
        }



        /// <summary>
        /// متد برای ویرایش وضیعت خاموش کردن سیستم
        /// </summary>
        /// <param name="SystemShut"></param>
        public void EditSettingForSystemShutDown(bool SystemShut)

        {
            // Only the SystemShutDown flag is stored here; nothing else is triggered by this save.
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    var settingObj = dbcon.Setting.FirstOrDefault();
                    if (settingObj != null)
                    {
                        settingObj.SystemShutDown = SystemShut;
                        dbcon.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {

                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });
            }
        }

        /// <summary>
        /// متد برای ویرایش وضیعت حذف بک آپ های قدیمی
        /// </summary>
        /// <param name="IsDelete"></param>
        public void EditSettingForDeleteOldBackup(bool IsDelete)

        {
            // Same single-row pattern, writing DeleteOldBackup; the other flags keep their stored
            // values.
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    var settingObj = dbcon.Setting.FirstOrDefault();
                    if (settingObj != null)
                    {
                        settingObj.DeleteOldBackup = IsDelete;
                        dbcon.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });
            }
        }

        /// <summary>
        /// متد برای ویرایش وضیعت ارسال پیامک
        /// </summary>
        /// <param name="IsSendSms"></param>
        public void EditSettingForIsSendSms(bool IsSendSms)

        {
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    var settingObj = dbcon.Task.FirstOrDefault();
                    if (settingObj != null)
                    {
                        settingObj.IsSendSms = IsSendSms;
                        dbcon.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {

                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });
            }
        }
        /// <summary>
        /// متد برای ذخیره سازی در جدول تنظیمات
        /// </summary>
        public void SaveSetting()
        {
            // Adds a row without checking whether one already exists. LoadSetting calls it only
            // after finding none, and the settings readers use only the first row.
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    // Defaults for a fresh settings row: Telegram reports off, logs kept,
                    // temporary data deleted, system shutdown off, old backups deleted.
                    // CustomMessageBase and TokenBase are not set here.
                    Setting setting = new Setting();
                    setting.SendReportToTelegram = false;
                    setting.IsSavedLogs = true;
                    setting.DeleteTempData = true;
                    setting.SystemShutDown = false;
                    setting.DeleteOldBackup = true;

                    dbcon.Setting.Add(setting);
                    dbcon.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                // Errors are shown through the dispatcher because LoadSetting can call this from a
                // service path as well as from the UI.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });
            }

        }

        /// <summary>
        /// متد ذخیره سازی تسک ایجاد شده
        /// </summary>
        /// <returns></returns>
        public TaskModel SaveEmptyTask()
        {
            try
            {
                // The developer log entry is written before any database work, so it appears even
                // when the insert then fails.
                LogsDeveloperManagmentClass.CreateLogEvents("Save Empty Task", LogsDeveloperManagmentClass.Args(), null);

                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    // The next ID is the highest TaskID plus one; for tasks 1, 2 and 5 it is 6,
                    // and for an empty table it is 1. A value of 0 means CreateIDForEachTask
                    // failed and logged its error.
                    int taskId = CreateIDForEachTask();
                    // The title is a fixed label followed by the ID, e.g. the label plus "6". A
                    // new task starts as an SQL backup with no databases, destinations, sending or
                    // schedule. ServerInfo starts as an empty ServerModel rather than null.
                    TaskModel tasksModels = new TaskModel()
                    {
                        TaskID = taskId,
                        TaskTitle = "وظیفه شماره " + taskId.ToString(),
                        IsBackupFromSql = true,
                        DatabaseList = null,
                        Gartevel6SendTOEmail = false,
                        Gartevel6SendTOServer = false,
                        Gartevel6SendToTelegram = false,
                        DestinationList = null,
                        SourcePathBackupFromApp = null,
                        DestinationPathBackupFromApp = null,
                        HasSchedule = false,
                        CreateDate = DateTime.Now,
                        ServerInfo=new ServerModel(),
                        EditDate=null,
                    };
                    // Add and SaveChanges insert the task; the ID is set by the code above rather
                    // than read back from the database.
                    dbcon.Task.Add(tasksModels);
                    dbcon.SaveChanges();
                    // Once the using block ends, the returned object is no longer tracked. Later
                    // changes must go through EditTask, which reloads the task by its ID.
                    return tasksModels;
                }
            }
            catch (Exception ex)
            {
                // Unlike the settings methods, this catch shows the message box on the current
                // thread without the dispatcher.
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return null;
            }
        }
        /// <summary>
        /// میاد کونترل میکنه ایدی شماره چند داره و زمان ساخت ایدی جدا از این فراخوانی می شود
        /// </summary>
        /// <returns></returns>
        public int CreateIDForEachTask()
        {
            try
            {
                // The Any check comes first because Max over an empty set of non-nullable int
                // throws in LINQ to Entities. With rows present, the result is the highest stored
                // TaskID plus one.
                using (BackupManagerContext dbcon = new BackupManagerContext())
                    return dbcon.Task.Any() ? dbcon.Task.Max(m => m.TaskID) + 1 : 1;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                // The normal path never returns 0, since the lowest ID it produces is 1. In
                // SaveCustomMessage, 0 means the settings row rather than a task.
                return 0;
            }
        }
        /// <summary>
        /// ایا این تسک شمارع طوع وجود خارجی دارد - برای جلوگیری از دوبار وارد شدن یک تسک / دوبار انتخاب یک تسک
        /// </summary>
        public bool IsExistThisTask(int taskId, bool callFromUI)
        {
            try
            {
                // Any becomes an existence query, so no task row is loaded. Recycled tasks still
                // count as existing.
                using (BackupManagerContext dbcon = new BackupManagerContext())

                    return dbcon.Task.Any(m => m.TaskID == taskId);
            }
            catch (Exception ex)
            {
                // Same reporting split as LoadSetting, except that no message box is shown even on
                // the UI path.
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex, "");
                    });
                }
                else
                {

                    ClassExceptions.exception(ex, "");
                    WindowsService winserv = new WindowsService();
                    winserv.WriteOnServiceErrorLogFile(winserv.GetServiceExceptionFilePath(callFromUI), ex.Message);
                }

                // A failure returns false, which callers cannot tell apart from "no such task".
                return false;
            }
        }
        /// <summary>
        /// لود لیست هدر تسک - عنوان و ایدی تسک 
        /// </summary>
        /// <returns></returns>
        public List<JobModel> LoadAllHeaderTask()
        {
            // The list is created before the try so the catch can return it; on failure the caller
            // gets an empty list, not null.
            List<JobModel> job = new List<JobModel>();

            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    // The projection fetches only the ID and title columns. Unlike GetAllTasks, it
                    // does not filter on Recycle, so recycled tasks are listed too.
                    job = dbcon.Task.Select(y => new JobModel() { ID = y.TaskID, JobTilte = y.TaskTitle }).ToList();
                    return job;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                return job;
            }
        }

        /// <summary>
        /// یک تسک را از جدول تسک می آورد
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public TaskModel GetTask(int taskId, BackupManagerContext dbcon = null)
        {
            try
            {
                // With a caller's context, the loaded task and its rows stay tracked by that
                // context. EditTask relies on this: its field assignments and its own SaveChanges
                // then apply to these entities. Without a context, one is created and disposed
                // below.
                if (dbcon != null)
                {
                    // When no task has this ID, res is null and the next line throws. The catch
                    // then shows the message and returns null.
                    var res = dbcon.Task.FirstOrDefault(m => m.TaskID == taskId);
                    // Afterwards DatabaseList and DestinationList are never null: each holds the
                    // task's matching rows, or a new empty list when there are none.
                    res.DatabaseList = dbcon.Databases.Where(p => p.TaskID == res.TaskID).Any() ? dbcon.Databases.Where(p => p.TaskID == res.TaskID).ToList() : new List<DatabaseModel>();
                    res.DestinationList = dbcon.Destination.Where(m => m.TaskID == res.TaskID).Any() ? dbcon.Destination.Where(m => m.TaskID == res.TaskID).ToList() : new List<DestinationModel>();
                    // ServerInfo is null when the task has no server row.
                    res.ServerInfo = dbcon.ServerInfo.FirstOrDefault(m => m.TaskID == res.TaskID);
                    // On this path DestinationPathBackupFromApp is filled only for SQL tasks, from
                    // the first destination row. The own-context path below fills it for every
                    // task.
                    if (res.IsBackupFromSql)
                    {
                        res.DestinationPathBackupFromApp = dbcon.Destination.FirstOrDefault(m => m.TaskID == taskId);
                    }


                    return res;
                }
                // The parameter variable is reused for the new context, which the using block
                // disposes before the result is returned.
                using (dbcon = new BackupManagerContext())
                {
                    var res = dbcon.Task.FirstOrDefault(m => m.TaskID == taskId);
                    res.DatabaseList = dbcon.Databases.Where(p => p.TaskID == res.TaskID).Any() ? dbcon.Databases.Where(p => p.TaskID == res.TaskID).ToList() : new List<DatabaseModel>();
                    res.DestinationList = dbcon.Destination.Where(m => m.TaskID == res.TaskID).Any() ? dbcon.Destination.Where(m => m.TaskID == res.TaskID).ToList() : new List<DestinationModel>();
                    res.ServerInfo = dbcon.ServerInfo.FirstOrDefault(m => m.TaskID == res.TaskID);
                    // Every task, SQL or app, gets its first destination row here, or null when it
                    // has none.
                    res.DestinationPathBackupFromApp = dbcon.Destination.FirstOrDefault(m => m.TaskID == taskId);
                    return res;
                }

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                // Both lookup paths end here on failure, including an unknown ID.
                return null;
            }
        }
        /// <summary>
        /// گرفتن متن توضیحات برای ایمیل یا تلگرام
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public string GetCustomMessage(int taskId)
        {
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    // The text is resolved in order: the task's own CustomMessage, then the
                    // settings row's CustomMessageBase. For a task whose message is empty, the
                    // base text is returned.
                    var res = dbcon.Task.FirstOrDefault(m => m.TaskID == taskId);
                    if (res != null)
                    {
                        if (string.IsNullOrEmpty(res.CustomMessage))
                        {
                            // The result can be null when there is no settings row or its base
                            // message is unset.
                            return dbcon.Setting.FirstOrDefault()?.CustomMessageBase;
                        }

                        return res.CustomMessage;
                    }
                    else
                    {
                        // An unknown task ID gives an empty string; the fallback to the settings
                        // text is not used then.
                        return "";
                    }

                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                return "";
            }
        }
        /// <summary>
        ///  گرفتن متن توکن برای تلگرام
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public string GetToken(int taskId)
        {
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    // Same lookup order as GetCustomMessage, applied to TokenStr with TokenBase as
                    // the fallback.
                    var res = dbcon.Task.FirstOrDefault(m => m.TaskID == taskId);
                    if (res != null)
                    {
                        if (string.IsNullOrEmpty(res.TokenStr))
                        {
                            // The result can be null when no settings row exists or TokenBase is
                            // unset.
                            return dbcon.Setting.FirstOrDefault()?.TokenBase;
                        }

                        return res.TokenStr;
                    }
                    else
                    {
                        return "";
                    }

                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                return "";
            }
        }

        /// <summary>
        /// لیست تمام تسک ها
        /// </summary>
        /// <returns></returns>
        public List<TaskModel> GetAllTasks()
        {
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())

                    return dbcon.Task.Where(m=>m.Recycle==false || m.Recycle==null).ToList();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                // Unlike LoadAllHeaderTask, failure returns null rather than an empty list.
                return null;
            }
        }

        /// <summary>
        /// متد برای حذف تسک
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public bool DeleteTask(int taskId)
        {
            // A missing task makes Remove throw, and the catch block turns that into false.
            // The task's database and destination rows point at it, so they are removed with it in
            // one save; its server row stays.
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    var res = dbcon.Task.FirstOrDefault(m => m.TaskID == taskId);

                    // RemoveRange and Remove only mark rows for deletion. Nothing is written until
                    // the single SaveChanges, so a throw at Remove leaves the database untouched.
                    dbcon.Databases.RemoveRange(dbcon.Databases.Where(m => m.TaskID == taskId));
                    dbcon.Destination.RemoveRange(dbcon.Destination.Where(m => m.TaskID == taskId));
                    dbcon.Task.Remove(res);
                    dbcon.SaveChanges();
                    return true;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                return false;
            }
        }

        /// <summary>
        /// ویرایش یک تسک
        /// </summary>
        /// <param name="IsBackupFromSql"></param>
        /// <param name="taskId"></param>
        /// <param name="taskName"></param>
        /// <param name="serverName"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="databaseList"></param>
        /// <param name="AddressList"></param>
        /// <param name="SourcePathGartevel6"></param>
        /// <param name="DestinationPathGartevel6"></param>
        /// <param name="SendToServer"></param>
        /// <param name="SendToEmail"></param>
        /// <param name="SendToTelegram"></param>
        /// <param name="HasSchedule"></param>
        /// <param name="ScheduleTime"></param>
        /// <param name="IsSendSms"></param>
        /// <returns></returns>
        public bool EditTask(bool IsBackupFromSql,
                        int taskId,
                           string taskName,
                           string serverName,
                           string userName,
                           string password,
                           List<DatabaseModel> databaseList,
                           List<DestinationModel> AddressList,
                           string SourcePathGartevel6,
                           DestinationModel DestinationPathGartevel6,
                           bool SendToServer,
                           bool SendToEmail,
                           bool SendToTelegram,
                           bool HasSchedule,
                           DateTime? ScheduleTime,
                           bool IsSendSms)
        {
            // Overwrites an existing task with the edit form's values. For SQL tasks the database
            // and destination rows are replaced by the passed lists; the server row is replaced;
            // the task fields are overwritten. After a successful save, the file-watcher call
            // runs. It returns false for a missing schedule time, an unknown task or a failure.
            try
            {

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The password is passed to the developer log as "***", so its value is not
                    // written there. SendToEmail, SendToTelegram and IsSendSms are not among the
                    // logged arguments.
                    LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args(IsBackupFromSql, taskId, taskName, serverName, userName, "***", databaseList, AddressList, SourcePathGartevel6, DestinationPathGartevel6, SendToServer, HasSchedule, ScheduleTime), null);
                });

                // A schedule with no time is rejected before any database change. For example,
                // HasSchedule true with a null ScheduleTime shows the prompt and returns false.
                if (HasSchedule && ScheduleTime == null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        csGartevelMessageBox.Show("لطفا زمان را تنظیم کنید", "", MessageBoxButton.OK);

                    });
                    return false;
                }
                List<DatabaseModel> dbList = new List<DatabaseModel>();
                List<DestinationModel> desList = new List<DestinationModel>();
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    // GetTask gets this context, so the loaded task is tracked here and the final
                    // SaveChanges writes the assignments below. For an unknown ID, GetTask shows
                    // its own message and returns null, and this method returns false.
                    var taskModel = GetTask(taskId, dbcon);
                    if (taskModel != null)
                    {
                        // For SQL tasks the old database and destination rows are deleted first.
                        // The passed lists are then stamped with taskId and added, so the task
                        // ends with exactly the passed rows. Both lists must be non-null; a null
                        // list throws in its foreach and lands in the catch.
                        if (IsBackupFromSql)
                        {
                            var dbRes = dbcon.Databases.Where(m => m.TaskID == taskId).ToList();
                            if (dbRes != null)
                            {
                                dbcon.Databases.RemoveRange(dbRes);
                                // This SaveChanges commits the deletions on their own, before the
                                // new rows are added. If a later step throws, the deletions stay.
                                dbcon.SaveChanges();
                            }

                            foreach (var item in databaseList)
                            {
                                // Setting TaskID ties each passed row to this task, whatever
                                // TaskID it carried when it came from the form.
                                item.TaskID = taskId;
                            }

                            var desRes = dbcon.Destination.Where(m => m.TaskID == taskId).ToList();
                            if (desRes != null)
                            {
                                dbcon.Destination.RemoveRange(desRes);
                                dbcon.SaveChanges();
                            }

                            foreach (var item in AddressList)
                            {
                                item.TaskID = taskId;
                            }
                            // The caller's objects are added as they are, so they become tracked
                            // entities of this context.
                            dbList = databaseList;
                            // AddRange is skipped for an empty list. An edit that clears every
                            // database therefore leaves the task with no database rows.
                            if (dbList.Count > 0)
                                dbcon.Databases.AddRange(dbList);
                            desList = AddressList;
                            if (desList.Count > 0)
                                dbcon.Destination.AddRange(desList);
                        }
                        // For app (non-SQL) backups, all stored destination rows are removed.
                        // The new destination's SelectedPath is also copied onto the task as
                        // DestinationPathCredential.
                        if (DestinationPathGartevel6 != null && !IsBackupFromSql)
                        {
                            var desRes = dbcon.Destination.Where(m => m.TaskID == taskId).ToList();
                            dbcon.Destination.RemoveRange(desRes);
                            dbcon.SaveChanges();
                            taskModel.DestinationPathCredential = DestinationPathGartevel6.SelectedPath;
                            DestinationPathGartevel6.TaskID = taskId;
                            taskModel.DestinationPathBackupFromApp = DestinationPathGartevel6;
                        }

                        // TaskID is set to the ID the task was loaded by, so its value does not
                        // change.
                        taskModel.TaskTitle = taskName;
                        taskModel.TaskID = taskId;
                        taskModel.IsBackupFromSql = IsBackupFromSql;
                        // The existing server row is deleted and saved. It is then replaced by a
                        // new ServerModel built from the arguments and attached through
                        // ServerInfo, so the stored row carries the values from this edit.
                        var serverRes = dbcon.ServerInfo.FirstOrDefault(m => m.TaskID == taskId);
                        if (serverRes != null)
                        {
                            dbcon.ServerInfo.Remove(serverRes);
                            dbcon.SaveChanges();
                        }
                        taskModel.ServerInfo = new ServerModel()
                        {
                            TaskID=taskId,
                            Password = password,
                            UserName = userName,
                            ServerName = serverName
                        };
                        taskModel.Gartevel6SendTOEmail = SendToEmail;
                        taskModel.Gartevel6SendTOServer = SendToServer;
                        taskModel.Gartevel6SendToTelegram = SendToTelegram;
                        taskModel.SourcePathBackupFromApp = SourcePathGartevel6;
                        // This assigns the argument for every task type, so for SQL tasks
                        // DestinationPathBackupFromApp ends up as whatever was passed, possibly
                        // null.
                        taskModel.DestinationPathBackupFromApp = DestinationPathGartevel6;
                        taskModel.ScheduleTime = ScheduleTime;
                        taskModel.HasSchedule = HasSchedule;
                        // EditDate records this edit; CreateDate keeps the value set when the task
                        // was created.
                        taskModel.EditDate = DateTime.Now;
                        taskModel.IsSendSms = IsSendSms;
                        // A single SaveChanges writes all the field changes together with the rows
                        // added to this context above.
                        dbcon.SaveChanges();
                        // The watcher call runs only when the save above has not thrown.
                        ServiceFileWatcher fileWatcher = new ServiceFileWatcher();
                        fileWatcher.AddFileToTempDirectoryWatcher();
                        return true;
                    }
                    // Reached only when GetTask returned null.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Failures are reported on the UI thread; the method returns false whether the
                // error came before or after some rows were already changed.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });
                return false;
            }
        }

        /// <summary>
        /// ثبت لاگ تسک در فایل ایکس ام ال
        /// </summary>
        /// <param name="IsBackupFromSql"></param>
        /// <param name="SourcePathBackupFromApp"></param>
        /// <param name="DestinationPathBackupFromApp"></param>
        /// <param name="CreateBackUpTime"></param>
        /// <param name="State"></param>
        /// <param name="sizefile"></param>
        /// <param name="databaseNameList"></param>
        /// <param name="TaskName"></param>
        /// <param name="AddressList"></param>
        /// <returns></returns>
        public void SaveLog(bool IsBackupFromSql, string SourcePathBackupFromApp, string DestinationPathBackupFromApp, DateTime CreateBackUpTime, bool State, List<SizeFileModel> sizefile, List<string> databaseNameList, string TaskName, List<DestinationModel> AddressList)
        {
            // Appends one run record to the XML history. The Log element carries ID, time, status,
            // task name and backup kind attributes, plus Files, Databases, Destination and
            // BackupFromDatFile children. The first call creates the file with an AllLog root.
            // sizefile, databaseNameList and AddressList must be non-null, or the loops throw and
            // the error is shown through the catch.
            try
            {
                string path = ConstantVariable.PathDBLog;
                if (!File.Exists(path))
                {
                    // With no file yet, the document is built from scratch: an AllLog root holding
                    // one Log element whose ID is fixed at 1.
                    XmlDocument xdoc = new XmlDocument();
                    XmlNode xroot = xdoc.CreateElement("AllLog");
                    xdoc.AppendChild(xroot);

                    XmlNode node = xdoc.CreateElement("Log");
                    xroot.AppendChild(node);

                    XmlAttribute idAttr = xdoc.CreateAttribute("ID");
                    idAttr.Value = "1";
                    node.Attributes.Append(idAttr);

                    XmlAttribute dateAttr = xdoc.CreateAttribute("DateTimeCteate");
                    // The first entry's time uses a fixed pattern with a 24-hour clock, so a
                    // culture without an AM/PM marker reads it back right. Later entries use
                    // DateTime.ToString() with the current culture. The readers parse both forms
                    // with DateTime.Parse.
                    dateAttr.Value = CreateBackUpTime.ToString("yyyy/MM/dd HH:mm:ss");
                    node.Attributes.Append(dateAttr);

                    XmlAttribute StatusAttr = xdoc.CreateAttribute("Status");
                    // bool.ToString writes "True" or "False". The readers compare Status with
                    // "True" and also parse it with bool.Parse, so this form must be kept.
                    StatusAttr.Value = State.ToString();
                    node.Attributes.Append(StatusAttr);

                    XmlAttribute TaskNameAttr = xdoc.CreateAttribute("TaskName");
                    TaskNameAttr.Value = TaskName;
                    node.Attributes.Append(TaskNameAttr);


                    XmlAttribute IsBackupFromSqlAttr = xdoc.CreateAttribute("IsBackupFromSql");
                    // Stored as "True" or "False" and read back with bool.Parse in every reader.
                    IsBackupFromSqlAttr.Value = IsBackupFromSql.ToString();
                    node.Attributes.Append(IsBackupFromSqlAttr);

                    XmlNode node2 = xdoc.CreateElement("Files");
                    node.AppendChild(node2);
                    foreach (var item in sizefile)
                    {
                        XmlNode node3 = xdoc.CreateElement("File");
                        XmlAttribute FileNameAttr = xdoc.CreateAttribute("Name");
                        FileNameAttr.Value = item.FileName;
                        node3.Attributes.Append(FileNameAttr);

                        XmlAttribute FileSizeAttr = xdoc.CreateAttribute("Size");
                        // The size is written as integer text; GetOneLog reads it back with
                        // long.Parse.
                        FileSizeAttr.Value = item.SizeFile.ToString();
                        node3.Attributes.Append(FileSizeAttr);
                        node2.AppendChild(node3);
                    }


                    XmlNode node4 = xdoc.CreateElement("Databases");
                    node.AppendChild(node4);
                    foreach (var item in databaseNameList)
                    {
                        XmlNode node5 = xdoc.CreateElement("Database");
                        XmlAttribute DatabaseNameAttr = xdoc.CreateAttribute("DatabaseName");
                        DatabaseNameAttr.Value = item;
                        node5.Attributes.Append(DatabaseNameAttr);
                        node4.AppendChild(node5);
                    }

                    XmlNode node6 = xdoc.CreateElement("Destination");
                    node.AppendChild(node6);
                    foreach (var item in AddressList)
                    {
                        XmlNode node7 = xdoc.CreateElement("Address");
                        XmlAttribute PathAttr = xdoc.CreateAttribute("Path");
                        PathAttr.Value = item.SelectedPath;
                        node7.Attributes.Append(PathAttr);
                        node6.AppendChild(node7);
                    }
                    // BackupFromDatFile is written for every run, SQL or app. GetOneLog reads both
                    // its attributes whatever the backup kind.
                    XmlNode nodeBackupApp = xdoc.CreateElement("BackupFromDatFile");
                    node.AppendChild(nodeBackupApp);
                    XmlAttribute DestinationPathAttr = xdoc.CreateAttribute("DestinationPath");
                    DestinationPathAttr.Value = DestinationPathBackupFromApp;
                    nodeBackupApp.Attributes.Append(DestinationPathAttr);
                    XmlAttribute SourcePathAttr = xdoc.CreateAttribute("SourcePath");
                    SourcePathAttr.Value = SourcePathBackupFromApp;
                    nodeBackupApp.Attributes.Append(SourcePathAttr);

                    // Save writes the whole document to the path, which creates the file.
                    xdoc.Save(path);
                }
                else
                {
                    // With an existing file, the whole document is loaded, a new Log is appended
                    // under the root, and the entire file is rewritten.
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.Load(path);
                    // The body runs once per AllLog element; a file with one root gets exactly one
                    // new entry.
                    var Allchild = xdoc.SelectNodes("//AllLog");
                    foreach (XmlNode item in Allchild)
                    {
                        var RootChild = xdoc.SelectNodes("//AllLog/Log"); // همه چایلد رووت
                        List<int> res = new List<int>();
                        foreach (XmlNode item2 in RootChild)
                        {
                            // Every Log element must carry an integer ID attribute. Otherwise
                            // int.Parse throws and no entry is written.
                            int RootID = int.Parse(item2.Attributes["ID"].Value);
                            res.Add(RootID);
                        }
                        // The new ID is the highest existing ID plus one; for IDs 1, 2 and 7 it is
                        // 8. With no Log children, FirstOrDefault yields 0 and the new ID is 1.
                        int maxID = res.OrderByDescending(x => x).FirstOrDefault() + 1;


                        XmlNode node = xdoc.CreateElement("Log");
                        item.AppendChild(node);

                        XmlAttribute idAttr = xdoc.CreateAttribute("ID");
                        idAttr.Value = maxID.ToString();
                        node.Attributes.Append(idAttr);

                        XmlAttribute dateAttr = xdoc.CreateAttribute("DateTimeCteate");
                        dateAttr.Value = CreateBackUpTime.ToString();
                        node.Attributes.Append(dateAttr);

                        XmlAttribute StatusAttr = xdoc.CreateAttribute("Status");
                        StatusAttr.Value = State.ToString();
                        node.Attributes.Append(StatusAttr);

                        XmlAttribute TaskNameAttr = xdoc.CreateAttribute("TaskName");
                        TaskNameAttr.Value = TaskName;
                        node.Attributes.Append(TaskNameAttr);

                        XmlAttribute IsBackupFromSqlAttr = xdoc.CreateAttribute("IsBackupFromSql");
                        IsBackupFromSqlAttr.Value = IsBackupFromSql.ToString();
                        node.Attributes.Append(IsBackupFromSqlAttr);

                        XmlNode node2 = xdoc.CreateElement("Files");
                        node.AppendChild(node2);
                        foreach (var item2 in sizefile)
                        {
                            XmlNode node3 = xdoc.CreateElement("File");
                            XmlAttribute FileNameAttr = xdoc.CreateAttribute("Name");
                            FileNameAttr.Value = item2.FileName;
                            node3.Attributes.Append(FileNameAttr);

                            XmlAttribute FileSizeAttr = xdoc.CreateAttribute("Size");
                            FileSizeAttr.Value = item2.SizeFile.ToString();
                            node3.Attributes.Append(FileSizeAttr);
                            node2.AppendChild(node3);
                        }


                        XmlNode node4 = xdoc.CreateElement("Databases");
                        node.AppendChild(node4);
                        foreach (var item3 in databaseNameList)
                        {
                            XmlNode node5 = xdoc.CreateElement("Database");
                            XmlAttribute DatabaseNameAttr = xdoc.CreateAttribute("DatabaseName");
                            DatabaseNameAttr.Value = item3;
                            node5.Attributes.Append(DatabaseNameAttr);
                            node4.AppendChild(node5);
                        }

                        XmlNode node6 = xdoc.CreateElement("Destination");
                        node.AppendChild(node6);
                        foreach (var item3 in AddressList)
                        {
                            XmlNode node7 = xdoc.CreateElement("Address");
                            XmlAttribute PathAttr = xdoc.CreateAttribute("Path");
                            PathAttr.Value = item3.SelectedPath;
                            node7.Attributes.Append(PathAttr);
                            node6.AppendChild(node7);
                        }

                        XmlNode nodeBackupApp = xdoc.CreateElement("BackupFromDatFile");
                        node.AppendChild(nodeBackupApp);
                        XmlAttribute DestinationPathAttr = xdoc.CreateAttribute("DestinationPath");
                        DestinationPathAttr.Value = DestinationPathBackupFromApp;
                        nodeBackupApp.Attributes.Append(DestinationPathAttr);
                        XmlAttribute SourcePathAttr = xdoc.CreateAttribute("SourcePath");
                        SourcePathAttr.Value = SourcePathBackupFromApp;
                        nodeBackupApp.Attributes.Append(SourcePathAttr);

                        // Saving here, inside the loop, writes the file once for each root
                        // processed.
                        xdoc.Save(path);
                    }
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });
            }
        }
        /// <summary>
        /// ایدی و تاریخ آخرین لاگ
        /// </summary>
        /// <returns></returns>
        public HistoryModel GetLastIDAddDateFromLog()
        {
            // Returns the newest history entry as a HistoryModel. A missing file gives an empty
            // model, and so does a failure after the error is shown.
            HistoryModel lh = new HistoryModel();
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The developer log call is made through the dispatcher, so this method blocks
                    // until the UI thread has run it.
                    LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args(), null);
                });

                string path = ConstantVariable.PathDBLog;
                if (!File.Exists(path))
                    return lh;

                List<string> objectDate = new List<string>();
                string maxHistoryID = "";
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(path);

                var RootChild = xdoc.SelectNodes("//AllLog");
                foreach (XmlNode item in RootChild)
                {
                    // The root's last child is taken as the newest entry, because SaveLog always
                    // appends. If the root has no children, LastChild is null and the lookup
                    // throws into the catch.
                    maxHistoryID = item.LastChild.Attributes["ID"].Value;
                }
                if (!string.IsNullOrEmpty(maxHistoryID))
                {
                    foreach (var item in RootChild)
                    {
                        // The remembered ID is then matched against every Log element, and the
                        // matching entry's attributes fill the model.
                        foreach (XmlNode item2 in xdoc.SelectNodes("//AllLog/Log"))
                        {
                            if (item2.Attributes["ID"].Value == maxHistoryID)
                            {
                                lh.BackupDate = DateTime.Parse(item2.Attributes["DateTimeCteate"].Value);
                                lh.HistoryID = int.Parse(item2.Attributes["ID"].Value);
                                // Status maps "True" to "Full Sql" and anything else to "Error
                                // Sql". An entry with IsBackupFromSql false is then relabelled
                                // "Full App" whatever its status; for example, Status False with
                                // IsBackupFromSql False gives "Full App".
                                lh.Status = item2.Attributes["Status"].Value == "True" ? "Full Sql" : "Error Sql";
                                if (!bool.Parse(item2.Attributes["IsBackupFromSql"].Value))
                                {
                                    lh.Status = "Full App";
                                }
                                else if (!bool.Parse(item2.Attributes["IsBackupFromSql"].Value) && !bool.Parse(item2.Attributes["Status"].Value))
                                {
                                    lh.Status = "Error Sql";
                                }
                                // IsBackupFromSql is copied so callers can tell app and SQL
                                // entries apart without reading the label text.
                                lh.IsBackupFromSql = bool.Parse(item2.Attributes["IsBackupFromSql"].Value);
                            }
                        }
                    }
                }
                return lh;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });
                return lh;
            }
        }

        /// <summary>
        /// گرفتن بیست لاگ آخر 
        /// </summary>
        /// <returns></returns>
        public List<HistoryModel> Get20Log()
        {
            // Reads every history entry and returns the 20 with the highest IDs, newest first; IDs
            // 1 to 35 give 35 down to 16. If parsing fails partway, the entries read so far are
            // still sorted and capped, since the return comes after the catch.
            var hist = new List<HistoryModel>();
            try
            {


                string path = ConstantVariable.PathDBLog;
                if (!File.Exists(path))
                    return hist;
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(path);
                var Allchild = xdoc.SelectNodes("//AllLog");
                foreach (XmlNode item in Allchild)
                {
                    // Every child of the root is read as a Log element with ID, Status,
                    // DateTimeCteate and IsBackupFromSql attributes.
                    foreach (XmlNode item2 in item.ChildNodes)
                    {
                        HistoryModel his = new HistoryModel();
                        his.HistoryID = int.Parse(item2.Attributes["ID"].Value);
                        // Uses the same status labels as GetLastIDAddDateFromLog: "Full Sql",
                        // "Error Sql", or "Full App" for any non-SQL entry.
                        his.Status =item2.Attributes["Status"].Value == "True" ? "Full Sql" : "Error Sql";
                        his.BackupDate = DateTime.Parse(item2.Attributes["DateTimeCteate"].Value);
                        if(!bool.Parse(item2.Attributes["IsBackupFromSql"].Value))
                        {
                            his.Status = "Full App";
                        }
                        else if(!bool.Parse(item2.Attributes["IsBackupFromSql"].Value) && !bool.Parse(item2.Attributes["Status"].Value))
                        {
                            his.Status = "Error Sql";
                        }
                        hist.Add(his);
                    }
                }

            }
            catch (Exception ex)
            {
                // Only logged; no message box is shown here, unlike GetAllLog.
                ClassExceptions.exception(ex, "");
            }
            // Sorting by the numeric ID rather than by date gives the order in which SaveLog
            // numbered the entries.
            return hist.OrderByDescending(m => m.HistoryID).Take(20).ToList();
        }

        /// <summary>
        /// گرفتن لاگ ها
        /// </summary>
        /// <returns></returns>
        public List<HistoryModel> GetAllLog()
        {
            // Same parsing and labels as Get20Log, but with no cap and in file order. A failure
            // shows a message and returns the entries parsed up to that point.
            var hist = new List<HistoryModel>();
            try
            {

                string path = ConstantVariable.PathDBLog;
                if (!File.Exists(path))
                    return hist;
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(path);
                var Allchild = xdoc.SelectNodes("//AllLog");
                foreach (XmlNode item in Allchild)
                {
                    foreach (XmlNode item2 in item.ChildNodes)
                    {
                        HistoryModel his = new HistoryModel();
                        his.HistoryID = int.Parse(item2.Attributes["ID"].Value);
                        his.Status = item2.Attributes["Status"].Value == "True" ? "Full Sql" : "Error Sql";
                        his.BackupDate = DateTime.Parse(item2.Attributes["DateTimeCteate"].Value);
                        if (!bool.Parse(item2.Attributes["IsBackupFromSql"].Value))
                        {
                            his.Status = "Full App";
                        }
                        else if (!bool.Parse(item2.Attributes["IsBackupFromSql"].Value) && !bool.Parse(item2.Attributes["Status"].Value))
                        {
                            his.Status = "Error Sql";
                        }
                        hist.Add(his);
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
            return hist;
        }

        /// <summary>
        /// گرفتن یک لاگ موردنظر
        /// </summary>
        /// <param name="LogId"></param>
        /// <returns></returns>
        public Log GetOneLog(string LogId)
        {
            // Finds the entry whose ID attribute equals LogId and fills a Log with its attributes
            // and child lists. An unknown ID returns the new Log with whatever defaults it was
            // constructed with.
            var hist = new Log();
            try
            {
                string path = ConstantVariable.PathDBLog;
                if (!File.Exists(path))
                    return hist;
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(path);

                var Allchild = xdoc.SelectNodes("//AllLog");
                foreach (XmlNode item in Allchild)
                {
                    foreach (XmlNode item2 in item.ChildNodes)
                    {
                        // The IDs are compared as strings, so "07" does not match an entry stored
                        // as "7".
                        if (item2.Attributes["ID"].Value == LogId)
                        {
                            hist.CteateDate = DateTime.Parse(item2.Attributes["DateTimeCteate"].Value);
                            hist.Status = bool.Parse(item2.Attributes["Status"].Value);
                            hist.LogID = item2.Attributes["ID"].Value;
                            hist.TaskName = item2.Attributes["TaskName"].Value;
                            hist.IsBackupFromSql = bool.Parse(item2.Attributes["IsBackupFromSql"].Value);
                            // Child elements are handled by name, and any other name is ignored.
                            // File sizes go to FileSizeAndNameList, database names to
                            // DatabaseNameList, destination paths to PathFileList, and the app
                            // paths come from BackupFromDatFile.
                            foreach (XmlNode item3 in item2.ChildNodes)
                            {
                                if (item3.Name == "Files")
                                {
                                    foreach (XmlNode item4 in item3.ChildNodes)
                                    {
                                        hist.FileSizeAndNameList.Add(new SizeFileModel()
                                        {
                                            FileName = item4.Attributes["Name"].Value,
                                            SizeFile = long.Parse(item4.Attributes["Size"].Value)
                                        });
                                    }
                                    continue;
                                }
                                else if (item3.Name == "Databases")
                                {
                                    foreach (XmlNode item4 in item3.ChildNodes)
                                    {
                                        hist.DatabaseNameList.Add(item4.Attributes["DatabaseName"].Value);
                                    }
                                    continue;
                                }
                                else if (item3.Name == "Destination")
                                {
                                    foreach (XmlNode item4 in item3.ChildNodes)
                                    {
                                        hist.PathFileList.Add(item4.Attributes["Path"].Value);
                                    }
                                    continue;
                                }
                                else if (item3.Name == "BackupFromDatFile")
                                {
                                    // Both attributes are read straight into the result; SaveLog
                                    // writes them for every entry.
                                    hist.DestinationPathAppBackup = item3.Attributes["DestinationPath"].Value;
                                    hist.SourcePathAppBackup = item3.Attributes["SourcePath"].Value;
                                }
                            }

                        }
                    }
                }
                return hist;

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return hist;
            }
        }

        #region for user

        /// <summary>
        /// Keeps one stored user: the first user row is updated when present, otherwise a new row
        /// is inserted. A login as a different user overwrites the stored one, and CreateDate is
        /// set only on insert.
        /// </summary>
        public void SaveUserDetail(int userId, string personName, string email, int roleId, string roleTitle, DateTime expireDate, bool rememberInformation)
        {
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    var res = dbcon.User.FirstOrDefault();
                    if (res != null)
                    {
                        res.Email = email;
                        res.ExpireDate = expireDate;
                        res.FullName = personName;
                        res.RememberMe = rememberInformation;

                        res.RoleId = roleId;
                        res.RoleTitle = roleTitle;
                        res.UserId = userId;
                        dbcon.SaveChanges();
                    }
                    else
                    {
                        dbcon.User.Add(new UserModel()
                        { Email = email, UserId = userId, CreateDate = DateTime.Now, ExpireDate = expireDate, RoleTitle = roleTitle, FullName = personName, RememberMe = rememberInformation, RoleId = roleId });
                        dbcon.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Returns the first user row, or null when there is none or the query fails.
        /// </summary>
        public UserModel GetUserInfo()
        {
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    return dbcon.User.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
            return null;
        }
        #endregion
        /// <summary>
        /// لود کردن شدول بک آپ گیری
        /// </summary>
        /// <returns></returns>
        public List<TaskModel> FindScheduleBackup()
        {
            // Collects every task with HasSchedule true and a ScheduleTime set, loaded in full so
            // the lists are filled. Recycled tasks are not filtered out.
            List<TaskModel> ScheduleBackupList = new List<TaskModel>();
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    // Only IDs are selected here; each task is then loaded by GetTask with its own
                    // context. Three scheduled tasks mean one ID query plus GetTask's queries for
                    // each.
                    var res = dbcon.Task.Where(t => t.HasSchedule == true && t.ScheduleTime != null).Select(t => t.TaskID).ToList();
                    foreach (var item in res)
                    {
                        // If GetTask fails for an ID, it shows its own message and a null entry is
                        // added to the list.
                        ScheduleBackupList.Add(GetTask(item));
                    }
                    return ScheduleBackupList;
                }

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return ScheduleBackupList;
            }
        }
        /// <summary>
        /// چک کردن ایا این سرویس زمان بندی دارد یا خیر
        /// </summary>
        /// <returns></returns>
        public bool CheckIsExistSchedule()
        {
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    // Only HasSchedule is tested, while FindScheduleBackup also requires
                    // ScheduleTime. A task flagged without a time makes this true but is skipped
                    // there.
                    var res = dbcon.Task.Any(m => m.HasSchedule == true);
                    return res;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
            return false;


        }

        #region TextMessage
        /// <summary>
        /// TaskID selects the target: 0 writes the base message and token on the settings row, and
        /// a positive ID writes the task's own. It returns true only when a row was found and
        /// saved. A negative ID, a missing row or a failure returns false.
        /// </summary>
        public bool SaveCustomMessage(string Message, string Token, int TaskID = 0)
        {
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    //ارسال از طریق پنل تنظیمات
                    if (TaskID == 0)
                    {
                        var settingModel = dbcon.Setting.FirstOrDefault();
                        if (settingModel != null)
                        {
                            settingModel.CustomMessageBase = Message;
                            settingModel.TokenBase = Token;
                            dbcon.SaveChanges();
                            return true;
                        }
                    }
                    //ارسال از طریق فرم اد تسک کلیک روی برترسال
                    if (TaskID > 0)
                    {
                        var taskModel = dbcon.Task.FirstOrDefault(m => m.TaskID == TaskID);
                        if (taskModel != null)
                        {
                            taskModel.CustomMessage = Message;
                            taskModel.TokenStr = Token;
                            dbcon.SaveChanges();
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
            return false;
        }
        /// <summary>
        /// taskid 0 returns the settings base message. A positive ID returns the task's message,
        /// using the base when the task's own is empty. A negative ID or a failure returns an empty
        /// string, and an unknown task gives null.
        /// </summary>
        public string LoadCustomMessage(int taskid)
        {
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    if (taskid == 0)
                    {
                        var settingModel = dbcon.Setting.FirstOrDefault();
                        return settingModel?.CustomMessageBase;
                    }

                    if (taskid > 0)
                    {
                        var taskModel = dbcon.Task.FirstOrDefault(m => m.TaskID == taskid);
                        if (string.IsNullOrEmpty(taskModel?.CustomMessage) && taskModel != null)
                        {
                            // The fallback is written only to the loaded entity; no SaveChanges
                            // follows, so the stored task row is unchanged. If there is no
                            // settings row, this line throws and the catch returns an empty
                            // string.
                            taskModel.CustomMessage = dbcon.Setting.FirstOrDefault().CustomMessageBase;
                        }
                        return taskModel?.CustomMessage;
                    }

                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
            return "";
        }
        /// <summary>
        /// Same rules as LoadCustomMessage, applied to TokenStr with TokenBase as the fallback.
        /// </summary>
        public string LoadToken(int taskid)
        {
            try
            {
                using (BackupManagerContext dbcon = new BackupManagerContext())
                {
                    if (taskid == 0)
                    {
                        var settingModel = dbcon.Setting.FirstOrDefault();
                        return settingModel?.TokenBase;
                    }

                    if (taskid > 0)
                    {
                        var taskModel = dbcon.Task.FirstOrDefault(m => m.TaskID == taskid);
                        if (string.IsNullOrEmpty(taskModel?.TokenStr) && taskModel != null)
                        {
                            // As in LoadCustomMessage, the base token is set only on the in-memory
                            // entity and not saved. A missing settings row throws into the catch.
                            taskModel.TokenStr = dbcon.Setting.FirstOrDefault().TokenBase;
                        }
                        return taskModel?.TokenStr;
                    }

                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
            return "";
        }
        #endregion

    }
}
