using JallaTia.WpfClasses.Models;
using Newtonsoft.Json;

namespace JallaTia.Classes
{
    /// <summary>
    /// The email address of a backup to be sent; the file itself is held in Backup.
    /// </summary>
    public class SendBackupZipFile
    {
        public string Email { get; set; }

        /// <summary>
        /// Left out of JSON, so serialized output carries only Email.
        /// </summary>
        [JsonIgnore]
        public SendZipType Backup { get; set; }
    }

    public class SendZipType
    {
        /// <summary>
        /// نام فایل پشتیبان
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// فرمت فایل به زیپ
        /// </summary>
        public string MimeType { get; set; }

        /// <summary>
        /// محتویات فایل پشتیبان
        /// </summary>
        public byte[] Data { get; set; }
    }
}
