using JallaTia.WpfClasses.GartevelMessageBox;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace JallaTia.Classes
{
    /// <summary>
    /// Runs the external compressor, copies its zip to a destination, and returns the zip's local
    /// path, or "" on failure.
    /// </summary>
    public class BackupZipFileWithWinRaR
    {
        public string ZipAndCopyToDestinationPath(string gartevel6SourcePath, string BackupName, string gartevel6DestinationPath,
            bool callFromUI)
        {
            try
            {
                var parameters = new StringBuilder();
                // Arguments are space-joined without quotes, so a source path or backup name
                // containing spaces is split into several arguments.
                parameters.Append(gartevel6SourcePath).Append(" ").Append(BackupName).Append(" ").Append("57704");
                new ServiceLogEvents().WriteEvent("Command:" + parameters);
                // Process.Start does not wait for the process to exit, so the next line's copy can
                // run before the zip exists or while it is still being written.
                Process.Start(Environment.CurrentDirectory + "\\" + "Compress" + "\\" + "back_gartevel.exe", parameters.ToString());
                // No overwrite flag, so an existing file with the same name at the destination
                // throws and makes the method return "".
                File.Copy(Environment.CurrentDirectory + "\\" + BackupName + ".zip",
                    Path.Combine(gartevel6DestinationPath, BackupName + ".zip"));
                return Environment.CurrentDirectory + "\\" + BackupName + ".zip";
            }
            catch (Exception exception)
            {
                new ServiceLogEvents().WriteEvent(
                    "exception into Class BackupZipFileWithWinRaR And Method ZipAndCopyToDestinationPath:" +
                    exception.Message,
                    "exception ZipAndCopyToDestinationPath  StackTrace:" + exception.StackTrace);
                if (callFromUI)
                {
                    csGartevelMessageBox.Show("خطا در فشرده سازی اطلاعات !", "");
                }
                else
                {
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), exception.Message);
                }

                return "";
            }
        }
    }
}
