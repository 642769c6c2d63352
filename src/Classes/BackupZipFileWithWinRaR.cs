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
                // The source path and backup name are quoted, so a space in either stays inside
                // its argument; a trailing backslash (a drive root) is doubled so that it does not
                // escape the closing quote.
                parameters.Append("\"").Append(gartevel6SourcePath.EndsWith("\\") ? gartevel6SourcePath + "\\" : gartevel6SourcePath).Append("\" \"").Append(BackupName).Append("\" ").Append("57704");
                new ServiceLogEvents().WriteEvent("Command:" + parameters);
                // The copy waits until the compressor has exited, so the zip is whole.
                using (var compressProcess = Process.Start(Environment.CurrentDirectory + "\\" + "Compress" + "\\" + "back_gartevel.exe", parameters.ToString()))
                {
                    compressProcess.WaitForExit();
                }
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
