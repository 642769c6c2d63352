/*
 * Describes one backup job run: which file steps run (temp path, copy to the original path, temp
 * file deletion), the send targets, a per-backup send list, and the machine, user and contact
 * details that go with it.
 */
using System.Collections.Generic;

namespace JallaTia.WpfClasses.Models
{
    public class JobInfo
    {
        /// <summary>
        /// Starts the list empty, so callers can Add without a null check; the public setter can
        /// still replace it.
        /// </summary>
        public JobInfo()
        {
            SendDatabaseBackupModel = new List<SendBackupModel>();
        }

        public long JobInfoId { get; set; }
        public bool BackupType { get; set; }
        public bool Schedule { get; set; }
        public bool CreateBackupToTempPath { get; set; }
        public bool CopyBackupToOriginalPath { get; set; }
        /// <summary>
        /// These three targets are ints, while the matching per-backup flags in SendBackupModel are
        /// bools.
        /// </summary>
        public int SendBackupToServer { get; set; }
        public int SendBackupToEmail { get; set; }
        public int SendBackupToTelegram { get; set; }
        /// <summary>
        /// Each entry is one backup file with its own send targets and outcome flags.
        /// </summary>
        public List<SendBackupModel> SendDatabaseBackupModel { get; set; }
        public bool DeleteTempFile { get; set; }


        public string BackupName { get; set; }
        public string MyIP { get; set; }
        public string MyMAC { get; set; }
        public string MyUserName { get; set; }
        public string Email { get; set; }
        public string EmailPassword { get; set; }
        public string TelegramNumber { get; set; }
        public string SMSNumber { get; set; }

        public string BackupPath { get; set; }
        public string ComputerName { get; set; }

        public int JobID { get; set; }
    }
}
