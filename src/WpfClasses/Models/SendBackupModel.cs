/*
 * One backup archive and where it goes. Each SendTo flag has a matching _Successfull flag that
 * records the outcome for that target.
 */
namespace JallaTia.WpfClasses.Models
{
    public class SendBackupModel
    {
        public string BackupName { get; set; }
        public string ZipPath { get; set; }
        public bool SendToServer { get; set; }
        public bool SendToEmail { get; set; }
        public bool SendToTelegram { get; set; }
        public bool IsGartevel6 { get; set; }
        public bool SendToServer_Successfull { get; set; }
        public bool SendToEmail_Successfull { get; set; }
        public bool SendToTelegram_Successfull { get; set; }

        /// <summary>
        /// Nullable, so null is a third state distinct from false.
        /// </summary>
        public bool? IsSendSms { get; set; }

    }
}
