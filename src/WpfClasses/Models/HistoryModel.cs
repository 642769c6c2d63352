/*
 * One backup history entry: the date, description, status text and whether the backup came from
 * SQL.
 */
using System;

namespace JallaTia.WpfClasses.Models
{
    public class HistoryModel
    {
        public int HistoryID { get; set; }
        public DateTime BackupDate { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public bool IsBackupFromSql { get; set; }
    }
}
