/*
 * Stores application settings, backup tasks and the signed-in user's details in MongoDB
 * collections reached through Database.Current, and keeps a history of backup runs in an XML file
 * at ConstantVariable.PathDBLog. The Setting and User collections are each read and updated as if
 * they held a single document: reads take the first match of an empty filter, and updates use that
 * same empty filter. Tasks are identified by an integer TaskID, one above the largest existing ID;
 * task methods take that ID as text and convert it to a number before querying. History entries
 * are appended as Log elements under an AllLog root with increasing ID attributes, and the reader
 * methods parse those attributes back into HistoryModel and Log objects. Failures are caught in
 * every method and passed to ClassExceptions.exception; most methods also show a message box, and
 * some route the report through the WPF dispatcher or, when callFromUI is false, to the service
 * error log file.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;

using MongoDB.Driver;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.ServiceProcess;
using System.Xml;
using System.IO;

namespace JallaTia.Classes
{
    /// <summary>
    /// Has no fields, so each call opens its collection or reads the XML file again and nothing is
    /// cached between calls.
    /// </summary>
    public class DatabaseServicesOld
    {



        #region --setting--
        /// <summary>
        /// Returns the settings document, creating one with default values the first time it is
        /// missing, or null when any step throws. callFromUI chooses how the failure is reported: a
        /// message box on the UI thread, or the service error log file with no UI at all.
        /// </summary>
        public Setting LoadSetting(bool callFromUI)
        {
            try
            {
                // An empty filter matches every document, so FirstOrDefault returns whichever one
                // the server yields first; this relies on the collection holding one settings
                // document.
                var filter = Builders<Setting>.Filter.Empty;

                var col=Database.Current.GetCollection<Setting>("Setting");
                var setting = col.Find(filter).FirstOrDefault();
                // On a fresh database there is no document yet. SaveSetting inserts the defaults
                // and the second Find reads them back. SaveSetting handles its own errors, so if
                // its insert fails the second Find still returns null.
                if(setting == null)
                {
                    SaveSetting();
                    setting=col.Find(filter).FirstOrDefault();
                }
                return setting;
            }
            catch (Exception ex)
            {
                // The message box must run on the UI thread, so UI callers report through the
                // dispatcher, while service callers only log to a file.
                if (callFromUI)
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                        ClassExceptions.exception(ex, "");
                     csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                 }));
                else
                {
                    ClassExceptions.exception(ex, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
                // Callers must handle a null result, which is returned for every failure.
                return null;
            }
        }
        /// <summary>
        /// Changes only the Telegram flag on the existing settings document. If no document exists,
        /// nothing is written. The catch uses Application.Current.Dispatcher, so a running WPF
        /// application is required.
        /// </summary>
        public void EditSettingSendReportToTelegram(bool sendReportToTelegram)
        {
            try
            {
                var col=Database.Current.GetCollection<Setting>("Setting");
                Setting setting = col.Find(Builders<Setting>.Filter.Empty)
                            .FirstOrDefault();
                // The update happens only when a document was found. UpdateOne without upsert
                // would not create one anyway, so LoadSetting is the only path that creates
                // settings.
                if (setting != null)
                {
                    var update = Builders<Setting>.Update.Set(y => y.SendReportToTelegram, sendReportToTelegram);

                    // The same empty filter as the read, so the update lands on the first settings
                    // document.
                    col.UpdateOne(Builders<Setting>.Filter.Empty, update);

                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                }));
            }
        }
        /// <summary>
        /// Sets IsSavedLogs on the existing settings document, following the same find-then-update
        /// steps as the Telegram flag.
        /// </summary>
        public void EditSettingSavedLog(bool isSavedLog)
        {
            try
            {
                var col=Database.Current.GetCollection<Setting>("Setting");

                Setting setting = col.Find(Builders<Setting>.Filter.Empty)
                            .FirstOrDefault();
                if (setting != null)
                {
                    var update = Builders<Setting>.Update.Set(y => y.IsSavedLogs, isSavedLog);

                    col.UpdateOne(Builders<Setting>.Filter.Empty, update);

                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                }));
            }
        }
        /// <summary>
        /// The DeleteData argument is written to the DeleteTempData field; nothing changes when no
        /// settings document exists.
        /// </summary>
        public void EditSettingForKeepTempData(bool DeleteData)
        {
            try
            {
                var col=Database.Current.GetCollection<Setting>("Setting");
                Setting setting = col.Find(Builders<Setting>.Filter.Empty)
                            .FirstOrDefault();
                if (setting != null)
                {
                    var update = Builders<Setting>.Update.Set(y => y.DeleteTempData, DeleteData);

                    col.UpdateOne(Builders<Setting>.Filter.Empty, update);

                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                }));
            }
        }
        /// <summary>
        /// Inserts a new settings document with fixed defaults: Telegram reporting off, log saving
        /// on, temporary data deletion on. It does not look for an existing document first, so each
        /// call adds another document.
        /// </summary>
        public void SaveSetting()
        {
            try
            {
                Setting settings = new Setting();
                settings.SendReportToTelegram = false;
                settings.IsSavedLogs = true;
                settings.DeleteTempData = true;
                Database.Current.GetCollection<Setting>("Setting").InsertOne(settings);
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                }));
            }
        }
        #endregion

        #region --Task--
        /// <summary>
        /// Creates a placeholder task with the next free ID and default fields, stores it, and
        /// returns it. EditTask later fills in its fields by matching TaskID. Returns null when the
        /// insert throws.
        /// </summary>
        public TaskModel SaveEmptyTask()
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("Save Empty Task", LogsDeveloperManagmentClass.Args(), null, 143, "SaveEmptyTask");
                // CreateIDForEachTask returns 0 when its query fails, and that 0 is used here as
                // the task's ID.
                int ID = CreateIDForEachTask();
                TaskModel task = new TaskModel();
                task.TaskID = ID;
                // The default title is a fixed prefix followed by the ID, so task 4 gets the
                // prefix followed by "4".
                task.TaskTitle = "وظیفه شماره " + ID;
                task.IsBackupFromSql = true;
                task.DatabaseList = null;
                task.Gartevel6SendTOEmail = false;
                task.Gartevel6SendTOServer = false;
                task.Gartevel6SendToTelegram = false;
                task.DestinationList = null;
                task.SourcePathBackupFromApp = null;
                task.DestinationPathBackupFromApp = null;
                task.HasSchedule = false;
                // Stored from local time; the driver saves DateTime values as UTC.
                task.CreateDate = DateTime.Now;


                var col=Database.Current.GetCollection<TaskModel>("Task");
                col.InsertOne(task);
                return task;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return null;
            }

        }
        /// <summary>
        /// Produces the next task ID as one more than the largest stored TaskID, for example 1, 2
        /// and 5 give 6. IDs freed by deletions are not reused. Returns 1 for an empty collection
        /// and 0 when the query throws.
        /// </summary>
        public int CreateIDForEachTask()
        {
            try
            {
                var filter = Builders<TaskModel>.Filter.Empty;
                var col = Database.Current.GetCollection<TaskModel>("Task");
                // Max() on an empty list throws, so emptiness is checked first and the first ID is
                // 1.
                var results = col.Find(filter).Any();
                if (results == false)
                    return 1;
                // Only TaskID is projected, so the whole task documents are not loaded just to
                // find the maximum.
                return col.Find(filter).Project(y=>y.TaskID).ToList().Max() + 1;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                return 0;
            }
        }
        /// <summary>
        /// Reports whether a task with this numeric ID exists. A database failure also returns
        /// false, so callers cannot tell a missing task from a failed query. On the UI path the
        /// error is only recorded and no message box is shown.
        /// </summary>
        public bool IsExistThisTask(int taskId, bool callFromUI)
        {
            try
            {
                var col=Database.Current.GetCollection<TaskModel>("Task");
                return col.Find(y=>y.TaskID==taskId).Any();
            }
            catch (Exception ex)
            {
                if (callFromUI)
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ClassExceptions.exception(ex, "");
                    }));
                else
                {
                    ClassExceptions.exception(ex, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
                return false;

            }
        }
        /// <summary>
        /// Projects each task to a JobModel that carries only its ID and title, for listing. On
        /// failure it returns the still-empty list.
        /// </summary>
        public List<JobModel> LoadAllHeaderTask()
        {
            List<JobModel> allJobModel = new List<JobModel>();
            try
            {
                var filter = Builders<TaskModel>.Filter.Empty;
                var col=Database.Current.GetCollection<TaskModel>("Task");
                allJobModel = col.Find(filter).Project(
                    y => new JobModel() 
                    { 
                        ID = y.TaskID, 
                        JobTilte = y.TaskTitle
                    }).ToList();  
                return allJobModel;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                return allJobModel;
            }
        }
        /// <summary>
        /// Loads one task by its ID text and shifts ScheduleTime to local time for display.
        /// Convert.ToInt32 throws on non-numeric text, which leads to a message box and a null
        /// result. Null text converts to 0.
        /// </summary>
        public TaskModel GetTask(string taskId)
        {
            try
            {

                // TaskID is stored as a number, so the ID text is compared as one.
                var filter = Builders<TaskModel>.Filter
                    .Eq("TaskID", Convert.ToInt32(taskId));
                var col=Database.Current.GetCollection<TaskModel>("Task");
                var job = col.Find(filter).FirstOrDefault();
                // When no task matches, job is null, this line throws, and the catch returns null
                // after showing the message.
                if(job.ScheduleTime.HasValue)
                job.ScheduleTime= TimeZoneInfo.ConvertTimeFromUtc(job.ScheduleTime.Value, TimeZoneInfo.Local);
                return job;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return null;
            }
        }
        /// <summary>
        /// Deletes the task with the given numeric ID text; returns false both when none matched
        /// and when the conversion or the delete throws.
        /// </summary>
        public bool DeleteTask(string taskId)
        {
            try
            {
                var filter = Builders<TaskModel>.Filter
                    .Eq("TaskID", Convert.ToInt32(taskId));
                var col=Database.Current.GetCollection<TaskModel>("Task");
                // DeleteOne removes at most one matching document; false when nothing matched.
                return col.DeleteOne(filter).DeletedCount > 0;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                return false;
            }
        }
        /// <summary>
        /// Overwrites every editable field of an existing task and returns true only when the task
        /// was found and updated. It validates the schedule first and returns false without
        /// touching the database when a schedule is requested with no time. Both message boxes go
        /// through the dispatcher, so it can be called off the UI thread.
        /// </summary>
        public bool EditTask(bool IsBackupFromSql, string taskId, string taskName, string serverName, string userName, string password, List<DatabaseModel> databaseList, List<DestinationModel> AddressList,string SourcePathGartevel6, DestinationModel DestinationPathGartevel6,
            bool SendToServer, bool SendToEmail, bool SendToTelegram, bool HasSchedule, DateTime? ScheduleTime)
        {
            try
            {
                // The real password is replaced by a fixed mask in the logged arguments, so it
                // does not reach the developer log.
                Application.Current.Dispatcher.Invoke(new Action(() => {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args(IsBackupFromSql, taskId, taskName, serverName, userName, "****", databaseList, AddressList, SourcePathGartevel6, DestinationPathGartevel6,
            SendToServer,HasSchedule,ScheduleTime)); }));
                // HasSchedule true needs a time; the two null checks test the same condition on a
                // nullable DateTime.
                if (HasSchedule==true && (ScheduleTime==null||!ScheduleTime.HasValue))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => { csGartevelMessageBox.Show("لطفا زمان را تنظیم کنید", "", MessageBoxButton.OK); }));
                    return false;
                }
                var filter1 = Builders<TaskModel>.Filter
                   .Eq("TaskID", Convert.ToInt32(taskId));
                var col=Database.Current.GetCollection<TaskModel>("Task");
                var result = col
                              .Find(filter1).FirstOrDefault();
                if (result != null)
                {
                    // TaskID is set to the value it was matched on, so it does not change.
                    // ServerInfo is replaced by a new ServerModel built from the three connection
                    // arguments, and the password is stored as passed.
                    var update = Builders<TaskModel>.Update
                        .Set(y => y.TaskTitle, taskName)
                        .Set("TaskID", Convert.ToInt32(taskId))
                        .Set(y => y.IsBackupFromSql, IsBackupFromSql)
                        .Set(y=>y.ServerInfo, new ServerModel() { Password=password,UserName=userName,ServerName=serverName})
                        .Set(y => y.DatabaseList, databaseList)
                        .Set(y => y.DestinationList, AddressList)
                        .Set(y => y.Gartevel6SendTOEmail, SendToEmail)
                        .Set(y => y.Gartevel6SendTOServer, SendToServer)
                        .Set(y => y.Gartevel6SendToTelegram, SendToTelegram)
                        .Set(y => y.SourcePathBackupFromApp, SourcePathGartevel6)
                        .Set(y => y.DestinationPathBackupFromApp, DestinationPathGartevel6)
                        .Set(y => y.ScheduleTime, ScheduleTime)
                        .Set(y => y.HasSchedule, HasSchedule)
                    .Set(y=>y.EditDate,DateTime.Now);
                    // ScheduleTime is saved as passed, and the driver converts it to UTC; GetTask
                    // converts it back to local time on the next read.
                    col.UpdateOne(filter1, update);

                    // Runs only after a successful update; a missing task or a failed validation
                    // skips it.
                    new ServiceFileWatcher().AddFileToTempDirectoryWatcher();

                    return true;
                }
                // No task had this ID, so nothing was written.
                return false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                }));
                return false;

            }
        }
        #endregion

        #region ---Log---
        /// <summary>
        /// Appends one history entry for a backup run to the XML log file. When the file does not
        /// exist, it builds a new document with an AllLog root and a first entry with ID 1.
        /// Otherwise it loads the file, gives the new entry the next ID and appends it. Each entry
        /// records time, success, task name and backup kind as attributes, plus child elements for
        /// files, databases, destinations and the app source and destination paths.
        /// </summary>
        public void SaveLog(bool IsBackupFromSql, string SourcePathBackupFromApp,string DestinationPathBackupFromApp,DateTime CreateBackUpTime, bool State, List<SizeFileModel> sizefile, List<string> databaseNameList, string TaskName, List<DestinationModel> AddressList)
        {
            try
            {
                string path = ConstantVariable.PathDBLog;

                // First run: there is no file to load, so the document and its root are created
                // here.
                if (File.Exists(path) == false)
                {
                    XmlDocument doc = new XmlDocument();

                    //////create root node
                    XmlNode parentNodeRoot = doc.CreateElement("AllLog");
                    doc.AppendChild(parentNodeRoot);


                    //============================ log======================
                    XmlNode parentNodeLog = doc.CreateElement("Log");
                    parentNodeRoot.AppendChild(parentNodeLog);

                    XmlAttribute attr = doc.CreateAttribute("ID");
                    // The first entry always gets ID 1; later entries continue from the highest
                    // stored ID.
                    attr.Value = "1";
                    parentNodeLog.Attributes.Append(attr);

                    XmlAttribute attrTime = doc.CreateAttribute("DateTimeCteate");
                    // Custom format with a 12-hour clock and the culture's AM/PM designator, so
                    // 14:05:09 is written as 02:05:09 followed by the PM designator. The "/" is
                    // also replaced by the current culture's date separator. The reader methods
                    // parse it back with DateTime.Parse under the current culture.
                    attrTime.Value = CreateBackUpTime.ToString("yyyy/MM/dd hh:mm:ss tt");
                    parentNodeLog.Attributes.Append(attrTime);

                    XmlAttribute attrStatus = doc.CreateAttribute("Status");
                    // bool.ToString writes "True" or "False". The readers compare Status with
                    // "True" and parse it with bool.Parse, so these exact words matter.
                    attrStatus.Value = State.ToString();
                    parentNodeLog.Attributes.Append(attrStatus);

                    XmlAttribute attrTask = doc.CreateAttribute("TaskName");
                    attrTask.Value = TaskName;
                    parentNodeLog.Attributes.Append(attrTask);

                    XmlAttribute IsBackupFromSqlAttribute = doc.CreateAttribute("IsBackupFromSql");
                    IsBackupFromSqlAttribute.Value = IsBackupFromSql.ToString();
                    parentNodeLog.Attributes.Append(IsBackupFromSqlAttribute);

                    //====files
                    XmlNode parentNodefiles = doc.CreateElement("Files");
                    parentNodeLog.AppendChild(parentNodefiles);

                    // Every list argument must be non-null. A null list throws here, the catch
                    // reports it, and because Save has not run yet, nothing is written.
                    foreach (var itemFile in sizefile)
                    {
                        XmlNode parentFile = doc.CreateElement("File");

                        XmlAttribute attrName = doc.CreateAttribute("Name");
                        attrName.Value = itemFile.FileName;
                        parentFile.Attributes.Append(attrName);

                        XmlAttribute attrSize = doc.CreateAttribute("Size");
                        // The size is written as a plain integer so GetOneLog can read it back
                        // with long.Parse.
                        attrSize.Value =itemFile.SizeFile.ToString();
                        parentFile.Attributes.Append(attrSize);

                        parentNodefiles.AppendChild(parentFile);
                    }

                    //====databas
                    XmlNode parentNodeDatabasEs = doc.CreateElement("Databases");
                    parentNodeLog.AppendChild(parentNodeDatabasEs);

                    foreach (var itemDatabse in databaseNameList)
                    {
                        XmlNode parentFile = doc.CreateElement("Database");

                        XmlAttribute attrName = doc.CreateAttribute("DatabaseName");
                        attrName.Value = itemDatabse;
                        parentFile.Attributes.Append(attrName);

                        parentNodeDatabasEs.AppendChild(parentFile);
                    }

                    //====destination
                    XmlNode parentNodeDestination = doc.CreateElement("Destination");
                    parentNodeLog.AppendChild(parentNodeDestination);

                    foreach (var itemDes in AddressList)
                    {
                        XmlNode parentDestAdd = doc.CreateElement("Address");

                        XmlAttribute attrPath = doc.CreateAttribute("Path");
                        // Only the selected path of each destination is kept; the rest of
                        // DestinationModel is not logged.
                        attrPath.Value = itemDes.SelectedPath;
                        parentDestAdd.Attributes.Append(attrPath);

                        parentNodeDestination.AppendChild(parentDestAdd);
                    }

                    //====app
                    XmlNode parentNodeApp = doc.CreateElement("BackupFromDatFile");
                    parentNodeLog.AppendChild(parentNodeApp);

                    XmlAttribute attrDestinationPath = doc.CreateAttribute("DestinationPath");
                    attrDestinationPath.Value = DestinationPathBackupFromApp;
                    parentNodeApp.Attributes.Append(attrDestinationPath);

                    XmlAttribute attrSourcePath = doc.CreateAttribute("SourcePath");
                    attrSourcePath.Value = SourcePathBackupFromApp;
                    parentNodeApp.Attributes.Append(attrSourcePath);

                    // The new file holds exactly one Log element at this point.
                    doc.Save(path);
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(path);
                    // The file written above has a single AllLog root, so this loop body runs once
                    // and saves once.
                    foreach (XmlNode allLogNode in doc.SelectNodes("//AllLog"))
                    {
                        // Collects every Log ID in the file. int.Parse throws if any entry lacks a
                        // numeric ID, which aborts the append.
                        var list_LogNode = doc.SelectNodes("//AllLog/Log");
                        List<int> list_id = new List<int>();

                        foreach (XmlNode item in list_LogNode)
                        {
                            int ID_log = int.Parse(item.Attributes["ID"].Value);
                            list_id.Add(ID_log);
                        }
 

                        // Descending order with FirstOrDefault gives the maximum, or 0 when there
                        // are no entries, where Max() would throw. For example, IDs 1, 2 and 3
                        // give 4, and an empty root gives 1.
                        int Last_id_Log = list_id.OrderByDescending(x => x).FirstOrDefault();
                        int id = Last_id_Log + 1;

                        //Create log
                        XmlNode parentNodeLog = doc.CreateElement("Log");
                        // Appending at the end keeps the newest entry as the root's last child,
                        // which GetLastIDAddDateFromLog relies on.
                        allLogNode.AppendChild(parentNodeLog);

                        XmlAttribute attr = doc.CreateAttribute("ID");
                        attr.Value = id.ToString();
                        parentNodeLog.Attributes.Append(attr);

                        XmlAttribute attrTime = doc.CreateAttribute("DateTimeCteate");
                        // Here the time uses the culture's default DateTime text rather than the
                        // custom format used for the first entry. Both forms are read back with
                        // DateTime.Parse.
                        attrTime.Value = CreateBackUpTime.ToString();
                        parentNodeLog.Attributes.Append(attrTime);

                        XmlAttribute attrStatus = doc.CreateAttribute("Status");
                        attrStatus.Value = State.ToString();
                        parentNodeLog.Attributes.Append(attrStatus);

                        XmlAttribute attrTask = doc.CreateAttribute("TaskName");
                        attrTask.Value = TaskName;
                        parentNodeLog.Attributes.Append(attrTask);

                        XmlAttribute IsBackupFromSqlAttribute = doc.CreateAttribute("IsBackupFromSql");
                        IsBackupFromSqlAttribute.Value = IsBackupFromSql.ToString();
                        parentNodeLog.Attributes.Append(IsBackupFromSqlAttribute);


                        //====files
                        XmlNode parentNodefiles = doc.CreateElement("Files");
                        parentNodeLog.AppendChild(parentNodefiles);

                        foreach (var itemFile in sizefile)
                        {
                            XmlNode parentFile = doc.CreateElement("File");

                            XmlAttribute attrName = doc.CreateAttribute("Name");
                            attrName.Value = itemFile.FileName;
                            parentFile.Attributes.Append(attrName);

                            XmlAttribute attrSize = doc.CreateAttribute("Size");
                            attrSize.Value = itemFile.SizeFile.ToString();
                            parentFile.Attributes.Append(attrSize);

                            parentNodefiles.AppendChild(parentFile);
                        }

                        //====databas
                        XmlNode parentNodeDatabasEs = doc.CreateElement("Databases");
                        parentNodeLog.AppendChild(parentNodeDatabasEs);

                        foreach (var itemDatabse in databaseNameList)
                        {
                            XmlNode parentFile = doc.CreateElement("Database");

                            XmlAttribute attrName = doc.CreateAttribute("DatabaseName");
                            attrName.Value = itemDatabse;
                            parentFile.Attributes.Append(attrName);

                            parentNodeDatabasEs.AppendChild(parentFile);
                        }

                        //====destination
                        XmlNode parentNodeDestination = doc.CreateElement("Destination");
                        parentNodeLog.AppendChild(parentNodeDestination);

                        foreach (var itemDes in AddressList)
                        {
                            XmlNode parentDestAdd = doc.CreateElement("Address");

                            XmlAttribute attrPath = doc.CreateAttribute("Path");
                            attrPath.Value = itemDes.SelectedPath;
                            parentDestAdd.Attributes.Append(attrPath);

                            parentNodeDestination.AppendChild(parentDestAdd);
                        }

                        //====app
                        XmlNode parentNodeApp = doc.CreateElement("BackupFromDatFile");
                        parentNodeLog.AppendChild(parentNodeApp);

                        XmlAttribute attrDestinationPath = doc.CreateAttribute("DestinationPath");
                        attrDestinationPath.Value = DestinationPathBackupFromApp;
                        parentNodeApp.Attributes.Append(attrDestinationPath);

                        XmlAttribute attrSourcePath = doc.CreateAttribute("SourcePath");
                        attrSourcePath.Value = SourcePathBackupFromApp;
                        parentNodeApp.Attributes.Append(attrSourcePath);

                        // Writes the whole document back to disk, replacing the previous file
                        // contents.
                        doc.Save(path);
                    }
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                }));
            }
        }
        /// <summary>
        /// Builds a summary of the most recently appended history entry: its ID, time, backup kind
        /// and a status label. Returns an empty HistoryModel when the file does not exist or any
        /// step throws.
        /// </summary>
        public HistoryModel GetLastIDAddDateFromLog()
        {
            HistoryModel historyModel = new HistoryModel();
            try
            {
                // The developer log call goes through the dispatcher, so this method needs a
                // running WPF application even though it only reads a file.
                Application.Current.Dispatcher.Invoke(new Action(() => { LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args()); }));
                string path = ConstantVariable.PathDBLog;
                if (File.Exists(path) == false)
                {
                    return historyModel;
                }

                string LastId = "";
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                XmlNodeList list = doc.SelectNodes("//AllLog");
                foreach (XmlNode allLogNode in list)
                {
                    // Takes the ID of the root's last child, which SaveLog makes the newest entry.
                    // An empty root has no LastChild, so this throws and the method returns the
                    // empty model.
                    LastId = allLogNode.LastChild.Attributes["ID"].Value;
                }
                if (string.IsNullOrEmpty(LastId) == false)
                {
                    var list_NodeList = doc.SelectNodes("//AllLog");
                    foreach (XmlNode allLogNode in list_NodeList)
                    {
                        foreach (XmlNode node in doc.SelectNodes("//AllLog/Log"))
                        {

                            // A second pass finds the entry carrying that ID and copies its
                            // attributes into the model.
                            if (node.Attributes["ID"].Value == LastId)
                            {
                                historyModel.BackupDate = DateTime.Parse(node.Attributes["DateTimeCteate"].Value);
                                historyModel.HistoryID = int.Parse(node.Attributes["ID"].Value);
                                // The label starts from the Status text: "True" gives "Full Sql"
                                // and anything else gives "Error Sql". The next check then
                                // relabels every non-SQL backup as "Full App", whatever its
                                // Status.
                                historyModel.Status = node.Attributes["Status"].Value == "True" ? "Full Sql" : "Error Sql";

                                if (bool.Parse(node.Attributes["IsBackupFromSql"].Value) == false)
                                {
                                    historyModel.Status = "Full App";

                                }
                                else if (bool.Parse(node.Attributes["IsBackupFromSql"].Value) == false && bool.Parse(node.Attributes["Status"].Value) == false)
                                {
                                    historyModel.Status = "Error Sql";

                                }
                                // bool.Parse accepts only "True" or "False" (in any letter case);
                                // other text throws and ends in the catch.
                                historyModel.IsBackupFromSql = bool.Parse(node.Attributes["IsBackupFromSql"].Value);

                            }

                        }
                    }
                }
                return historyModel;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                }));
                return historyModel;
            }
        }
        /// <summary>
        /// Reads every history entry and returns the 20 with the highest IDs, newest first. If
        /// parsing fails partway, the catch still lets the entries read so far be sorted, trimmed
        /// and returned.
        /// </summary>
        public List<HistoryModel> Get20Log()
        {
            List<HistoryModel> HistoryModelList = new List<HistoryModel>();
            try
            {
                string path = ConstantVariable.PathDBLog;
                if (File.Exists(path) == false)
                {
                    return HistoryModelList;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                XmlNodeList list = doc.SelectNodes("//AllLog");
                foreach (XmlNode allLogNode in list)
                {
                    // Every child of the root is read as a Log, so each one needs ID, Status,
                    // DateTimeCteate and IsBackupFromSql attributes.
                    foreach (XmlNode node in allLogNode.ChildNodes)
                    {
                        HistoryModel Historylog = new HistoryModel();
                        Historylog.HistoryID = int.Parse(node.Attributes["ID"].Value);
                        // Worked cases: Status False with IsBackupFromSql True gives "Error Sql";
                        // Status True with IsBackupFromSql True gives "Full Sql"; any entry with
                        // IsBackupFromSql False ends as "Full App".
                        Historylog.Status = node.Attributes["Status"].Value == "True" ? "Full Sql" : "Error Sql";
                        // Parsed with the current culture, so the time must have been written
                        // under a compatible culture setting.
                        Historylog.BackupDate = DateTime.Parse(node.Attributes["DateTimeCteate"].Value);
                        if (bool.Parse(node.Attributes["IsBackupFromSql"].Value) == false)
                        {
                            Historylog.Status = "Full App";
                        }
                        else if ((bool.Parse(node.Attributes["IsBackupFromSql"].Value) == false && bool.Parse(node.Attributes["Status"].Value) == false))
                        {
                            Historylog.Status = "Error Sql";

                        }
                        HistoryModelList.Add(Historylog);
                    }

                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }

            // Sorting by ID, not by file order, picks the newest entries; IDs 1 to 25 return 25
            // down to 6.
            return (from m in HistoryModelList orderby m.HistoryID descending select m).Take(20).ToList();
        }
        /// <summary>
        /// Builds the same summaries as Get20Log, but keeps all entries in file order, which is
        /// ascending append order. On failure it returns whatever was read before the exception.
        /// </summary>
        public List<HistoryModel> GetAllLog()
        {
            List<HistoryModel> HistoryModelList = new List<HistoryModel>();
            try
            {
                string path = ConstantVariable.PathDBLog;
                if (File.Exists(path) == false)
                {
                    return HistoryModelList;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                XmlNodeList list = doc.SelectNodes("//AllLog");
                foreach (XmlNode allLogNode in list)
                {
                    foreach (XmlNode node in allLogNode.ChildNodes)
                    {
                        HistoryModel Historylog = new HistoryModel();
                        Historylog.HistoryID = int.Parse(node.Attributes["ID"].Value);
                        Historylog.Status = node.Attributes["Status"].Value == "True" ? "Full Sql" : "Error Sql";
                        Historylog.BackupDate = DateTime.Parse(node.Attributes["DateTimeCteate"].Value);
                        if (bool.Parse(node.Attributes["IsBackupFromSql"].Value) == false)
                        {
                            Historylog.Status = "Full App";
                        }
                        else if ((bool.Parse(node.Attributes["IsBackupFromSql"].Value) == false && bool.Parse(node.Attributes["Status"].Value) == false))
                        {
                            Historylog.Status = "Error Sql";

                        }

                        HistoryModelList.Add(Historylog);
                    }

                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
            return HistoryModelList;
        }
        /// <summary>
        /// Loads the full detail of the entry whose ID text equals LogId. IDs are compared as exact
        /// strings, so "07" does not match "7". Returns an empty Log when the file is missing or no
        /// entry matches, and a partly filled one when parsing fails midway.
        /// </summary>
        public Log GetOneLog(string LogId)
        {
            Log log = new Log();
            try
            {
                string path = ConstantVariable.PathDBLog;
                if (File.Exists(path) == false)
                {
                    return log;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                XmlNodeList list = doc.SelectNodes("//AllLog");
                foreach (XmlNode allLogNode in list)
                {
                    foreach (XmlNode node in allLogNode.ChildNodes)
                    {

                        if (node.Attributes["ID"].Value == LogId)
                        {
                            log.CteateDate = DateTime.Parse(node.Attributes["DateTimeCteate"].Value);
                            log.Status = bool.Parse(node.Attributes["Status"].Value);
                            log.LogID = node.Attributes["ID"].Value;
                            log.TaskName = node.Attributes["TaskName"].Value;
                            log.IsBackupFromSql = bool.Parse(node.Attributes["IsBackupFromSql"].Value);

                            // Child elements are told apart by name and appended to the Log's
                            // lists rather than replacing them; unknown element names are ignored.
                            foreach (XmlNode childNode in node.ChildNodes)
                            {
                                if (childNode.Name == "Files")
                                {
                                    foreach (XmlNode childNodeFile in childNode.ChildNodes)
                                    {
                                        // long.Parse reads back the integer size written by
                                        // SaveLog; a missing or non-numeric Size attribute throws
                                        // and ends the lookup.
                                        log.FileSizeAndNameList.Add(new SizeFileModel()
                                        {
                                            FileName = childNodeFile.Attributes["Name"].Value,
                                            SizeFile = long.Parse(childNodeFile.Attributes["Size"].Value)
                                        });
                                    }
                                }
                                else if (childNode.Name == "Databases")
                                {
                                    foreach (XmlNode childNodeDb in childNode.ChildNodes)
                                    {
                                        log.DatabaseNameList.Add(childNodeDb.Attributes["DatabaseName"].Value);
                                    }
                                }
                                else if (childNode.Name == "Destination")
                                {
                                    foreach (XmlNode childNodeDes in childNode.ChildNodes)
                                    {
                                        log.PathFileList.Add(childNodeDes.Attributes["Path"].Value);
                                    }
                                }
                                else if (childNode.Name == "BackupFromDatFile")
                                {
                                    // Both attributes are read unconditionally, so a
                                    // BackupFromDatFile element without them throws here.
                                    log.DestinationPathAppBackup = childNode.Attributes["DestinationPath"].Value;
                                    log.SourcePathAppBackup = childNode.Attributes["SourcePath"].Value;
                                }
                            }

                        }

                    }

                }
                return log;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return log;
            }
        }
        #endregion

        #region --User---
        /// <summary>
        /// Stores the user's details in the single-document User collection: it updates the first
        /// document when one exists and inserts one otherwise. CreateDate is set only on insert, so
        /// later saves keep the time of the first save. The comparison uses the empty filter rather
        /// than userId, so signing in as another user overwrites the same document.
        /// </summary>
        public void SaveUserDetail(int userId,string personName, string email,int roleId,string roleTitle,DateTime expireDate,bool rememberInformation)
        {
            try
            {
                var filter = Builders<UserModel>.Filter.Empty;

                var col = Database.Current.GetCollection<UserModel>("User");
                 
                var result = col.Find(filter).FirstOrDefault();
                if (result != null)
                {
                    var update = Builders<UserModel>.Update
                                .Set(y => y.Email, email)
                                .Set(y => y.ExpireDate, expireDate)
                                .Set(y => y.FullName, personName)
                                .Set(y => y.RememberMe, rememberInformation)
                                .Set(y => y.RoleId, roleId)
                                .Set(y => y.RoleTitle, roleTitle) 
                                .Set(y => y.UserId, userId);

                    // Matches the same first document the read above found, since both use the
                    // empty filter.
                    col.UpdateOne(filter, update);

                }
                else
                {
                    col.InsertOne(new UserModel()
                    {
                        Email=email,
                        UserId=userId,
                        CreateDate=DateTime.Now,
                        ExpireDate=expireDate,
                        RoleTitle=roleTitle,
                        FullName=personName,
                        RememberMe=rememberInformation,
                        RoleId=roleId 
                    });
                }

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// Returns the stored user document, or null when the collection is empty or the query
        /// throws.
        /// </summary>
        public UserModel GetUserInfo()
        {
            try
            {
                var filter = Builders<UserModel>.Filter.Empty;
                var col = Database.Current.GetCollection<UserModel>("User");
                return col.Find(filter).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
            return null;
        }
        #endregion

        #region Get schedule task 
        /// <summary>
        /// Returns every task that has scheduling switched on and a stored time. ScheduleTime comes
        /// back as stored and is not converted to local time here, unlike in GetTask. An empty list
        /// is returned on failure.
        /// </summary>
        public List<TaskModel> FindScheduleBackup()
        {

            List<TaskModel> TaskModelList = new List<TaskModel>();
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());

                // Both conditions are needed: EditTask stores ScheduleTime as given even when
                // HasSchedule is false, and the time check excludes flagged tasks without one.
                var filter = Builders<TaskModel>.Filter.Where(y => y.HasSchedule == true && y.ScheduleTime != null);
                var col = Database.Current.GetCollection<TaskModel>("Task");
                return col.Find(filter).ToList();

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return TaskModelList;
            }
        }
        /// <summary>
        /// Reports whether any task has HasSchedule set. Unlike FindScheduleBackup it does not test
        /// ScheduleTime, so it can be true while that method returns an empty list. Returns false
        /// after showing the error when the query throws.
        /// </summary>
        public bool CheckIsExistSchedule()
        {
            try
            {
                var col = Database.Current.GetCollection<TaskModel>("Task");
                return col.Find(y=>y.HasSchedule==true).Any();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, ""); 
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
            return false;
        }
        #endregion


    }
}
