/*
 * Appends events to EventService.txt in the service folder, each argument on its own line. A
 * static lock keeps writers in this process from interleaving entries.
 */
using System.IO;
using System.Text;
using JallaTia.WpfClasses.DatabaseManager;
using JallaTia.WpfClasses.Services;
using JallaTia.WpfClasses;


namespace JallaTia.Classes
{
    public class ServiceLogEvents
    {
        

        public static readonly object MessageLock = new object();
        /// <summary>
        /// Builds the text before taking the lock to keep the locked part short. AppendLine plus
        /// WriteLine leaves a blank line after each entry.
        /// </summary>
        public void WriteEvent(params string[] events)
        {
            var path = Path.Combine(new WindowsService().GetServicePath(false),"EventService.txt");
            StringBuilder str = new StringBuilder();
            foreach (var evn in events)
            {
                str.AppendLine(evn);
            }
            
            lock (MessageLock)
            {
                using (StreamWriter w = new StreamWriter(path, true))
                {
                    w.WriteLine(str.ToString());
                    w.Flush();
                    w.Close();
                }
            }
        }

    }
}
