/*
 * Drops an empty, randomly named .wat file into a Watcher folder under the service path, creating
 * the folder if needed. Any failure is logged and shown in a dialog on the application's UI
 * dispatcher.
 */
using System;
using System.IO;
using System.Windows;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;

namespace JallaTia.Classes
{
    public class ServiceFileWatcher
    {
        

        public void AddFileToTempDirectoryWatcher()
        {
            try
            {
                var tempDirectoryPath = new WindowsService().GetServicePath(true) + "\\Watcher";
                if (!Directory.Exists(tempDirectoryPath))
                {
                    Directory.CreateDirectory(tempDirectoryPath);
                }
                // Takes the first five characters of the hash's text. A hash of -98765432 gives
                // "Watcher-9876.wat".
                var fileName = "Watcher" + (Guid.NewGuid().GetHashCode()).ToString().Substring(0, 5) + ".wat";
                File.Create(Path.Combine(tempDirectoryPath, fileName)).Dispose();
            }
            catch (Exception ex)
            {

                // Application.Current.Dispatcher runs the dialog on the UI thread from any caller
                // thread. This assumes a WPF Application is running.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "خطا!", MessageBoxButton.OK);

                }));

            }

        }
    }
}
