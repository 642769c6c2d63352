/*
 * Application-wide settings stored as one entity, including a base message and token text.
 */
namespace JallaTia.WpfClasses.Models
{
    public class Setting : Entity
    {
        public bool SendReportToTelegram { get; set; }
        public bool IsSavedLogs { get; set; }
        public bool DeleteTempData { get; set; }
        /// <summary>
        /// These two are nullable, so null is a third state distinct from false.
        /// </summary>
        public bool? SystemShutDown { get; set; }
        public bool? DeleteOldBackup { get; set; }

        public string CustomMessageBase { get; set; }

        public string TokenBase { get; set; }

    }
}
