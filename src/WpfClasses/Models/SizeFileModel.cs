/*
 * A file's name paired with its size as a long.
 */
namespace JallaTia.WpfClasses.Models
{
    public class SizeFileModel
    {
        public long SizeFile { get; set; }
        public string FileName { get; set; }
    }
}
