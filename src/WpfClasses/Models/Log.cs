/*
 * Result record for one task run: status, task name, date, file sizes and names, paths, database
 * names, and the app backup source and destination.
 */
using System;
using System.Collections.Generic;

namespace JallaTia.WpfClasses.Models
{
    public class Log
    {
        /// <summary>
        /// All three lists start empty, so a new Log reports no files, paths or databases instead
        /// of nulls.
        /// </summary>
        public Log()
        {
            FileSizeAndNameList = new List<SizeFileModel>();
            PathFileList = new List<string>();
            DatabaseNameList = new List<string>();
        }

        public string LogID { get; set; }
        public bool Status { get; set; }
        public string TaskName { get; set; }
        public DateTime CteateDate { get; set; }

        public List<SizeFileModel> FileSizeAndNameList { get; set; }
        public List<string> PathFileList { get; set; }

        public List<string> DatabaseNameList { get; set; }

        public bool IsBackupFromSql { get; set; }
        public string SourcePathAppBackup { get; set; }
        public string DestinationPathAppBackup { get; set; }
    }
}
