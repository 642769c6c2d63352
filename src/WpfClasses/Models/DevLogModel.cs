/*
 * One log record: a message with its format arguments, plus the class path, line number and caller
 * it came from.
 */
namespace JallaTia.WpfClasses.Models
{
    public class DevLogModel
    {
        public string logMessage { get; set; }

        public object[] args { get; set; }

        public string pathClass { get; set; }

        public int lineNumber { get; set; }

        public string caller { get; set; }
    }
}
