/*
 * A stored backup task: title, source path, a single app destination plus a list of destinations,
 * server credentials, the databases to back up, schedule, send flags, create, edit and recycle
 * dates, custom message and token text.
 */
using System;
using System.Collections.Generic;

namespace JallaTia.WpfClasses.Models
{
    public class TaskModel : Entity
    {
        public int TaskID { get; set; }
        public bool IsBackupFromSql { get; set; }
        /// <summary>
        /// A single DestinationModel, separate from the entries in DestinationList.
        /// </summary>
        public DestinationModel DestinationPathBackupFromApp { get; set; }
        public string DestinationPathCredential { get; set; }
        public string SourcePathBackupFromApp { get; set; }
        public string TaskTitle { get; set; }
        public ServerModel ServerInfo { get; set; }
        public List<DatabaseModel> DatabaseList { get; set; }
        public List<DestinationModel> DestinationList { get; set; }
        /// <summary>
        /// The time is nullable and stored next to the HasSchedule flag; nothing in this class ties
        /// the two together.
        /// </summary>
        public DateTime? ScheduleTime { get; set; }
        public bool HasSchedule { get; set; }
        public bool Gartevel6SendTOServer { get; set; }
        public bool Gartevel6SendTOEmail { get; set; }
        public bool Gartevel6SendToTelegram { get; set; }
        /// <summary>
        /// CreateDate always has a value, while EditDate and RecycleDate are nullable, so an
        /// unedited or unrecycled task can leave them null.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime? EditDate { get; set; }
        public DateTime? RecycleDate { get; set; }

        public bool? Recycle { get; set; }
        public bool? IsSendSms { get; set; }

        public string CustomMessage { get; set; }

        public string TokenStr { get; set; }
    }
}
