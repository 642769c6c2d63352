/*
 * Holds one backup file row: name, size as text and as a decimal, flags, and an optional row
 * number.
 */
namespace JallaTia.Classes
{
    public class BackupViewModel
    {
        public string FileName { get; set; }
        public string FileSize { get; set; }
        public bool IsGartevel6 { get; set; }
        public bool SelectRow { get; set; }

        public int? Row { get; set; }
        public bool IsPurchaseMobileApp { get; set; }
        public decimal FileSizeLong { get; internal set; }
    }
}
