/*
 * Manages the backup Windows service and its error log file. The service executable's path is read
 * through WMI and split into a drive and a folder. Those are typed into a hidden cmd.exe through
 * its redirected input, so the executable can be run with start, uninstall or install.
 * ServiceController is then polled or waited on to follow the result. StopService and
 * RestartService both remove and reinstall the service, and only RestartService starts it again.
 * Every wait is capped by ServiceWait, and all of it runs synchronously on the calling thread.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Management;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Windows;

namespace JallaTia.Classes
{
    public class WindowsService
    {
        /// <summary>
        /// How long each wait for the service (to start, to be removed, to be installed again)
        /// lasts at most, so a service that never gets there does not hang the caller.
        /// </summary>
        private static readonly TimeSpan ServiceWait = TimeSpan.FromMinutes(2);

        /// <summary>
        /// Appends one line made of the local time, a colon and the message, creating the file if
        /// it is missing. Any failure, such as a missing folder, is only logged through
        /// ClassExceptions.
        /// </summary>
        public void WriteOnServiceErrorLogFile(string path, string message)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(path, append: true))
                {
                    sw.WriteLine(DateTime.Now.ToString() + ":" + message);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        public string GetServicePath(bool callFromUI)
        {
            // The callFromUI argument is ignored; the folder is fixed.
            return @"c:\BackupService";
        }

        /// <summary>
        /// Always ServiceException.txt inside the fixed service folder; Notification writes its
        /// non-UI errors here.
        /// </summary>
        public string GetServiceExceptionFilePath(bool callFromUI)
        {
            return Path.Combine(GetServicePath(callFromUI), @"ServiceException.txt");
        }

        /// <summary>
        /// Gets the drive from the service's registered command line. For example, a quoted
        /// PathName of "D:\Svc\Bin\BackupService.exe" splits on backslashes into a first part made
        /// of the quote plus D:, and dropping the first character leaves D:. Returns empty if the
        /// lookup fails.
        /// </summary>
        private string GetServiceDrive(bool callFromUI)
        {
            string path = "";
            try
            {
                var serviceName = "GartevelBackup";
                using (var wmiService = new ManagementObject("Win32_Service.Name='" + serviceName + "'"))
                {
                    // Get throws when no service has that name, which lands in the catch and
                    // leaves the empty result.
                    wmiService.Get();
                    var pathParts = wmiService["PathName"].ToString().Split('\\');
                    path = pathParts[0].Substring(1, (pathParts[0].Length - 1));
                }
            }
            catch (Exception ex)
            {
                // Outside the UI the error is dropped without logging.
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex, string.Empty);
                    });
                }
            }
            return path;
        }

        /// <summary>
        /// Rebuilds the folder from the parts after the drive, skipping any part that contains the
        /// executable name. For the quoted "D:\Svc\Bin\BackupService.exe", the parts Svc and Bin
        /// give Svc\Bin, relative to the drive root.
        /// </summary>
        private string GetServiceFolder(bool callFromUI)
        {
            string path = "";
            try
            {
                var serviceName = "GartevelBackup";
                using (var wmiService = new ManagementObject("Win32_Service.Name='" + serviceName + "'"))
                {
                    wmiService.Get();
                    var pathParts = wmiService["PathName"].ToString().Split('\\');
                    for (int i = 1; i < pathParts.Length; i++)
                    {
                        if (!pathParts[i].Contains("BackupService.exe"))
                        {
                            if (string.IsNullOrEmpty(path))
                            {
                                path = pathParts[i];
                            }
                            else
                            {
                                path = path + @"\" + pathParts[i];
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex, string.Empty);
                    });
                }

            }
            return path;
        }

        /// <summary>
        /// Returns null when the status cannot be read, for example when no service of that name is
        /// installed, since reading Status throws then.
        /// </summary>
        public ServiceControllerStatus? GetServiceStatus()
        {
            try
            {
                const string serviceName = "GartevelBackup";
                using (ServiceController sc = new ServiceController(serviceName))
                {
                    return sc.Status;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }

            return null;
        }

        /// <summary>
        /// Returns false when the service is missing, when it is in any status other than Stopped
        /// (nothing is done then), or when any step throws, with the error logged through the
        /// dispatcher. Otherwise it returns true after the start command, by which point
        /// WaitForStatus has seen Running unless standard input could not be written.
        /// </summary>
        public bool StartService()
        {
            try
            {
                // Matched by exact, case-sensitive ServiceName among all installed services.
                ServiceController scServices = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup");

                if (scServices != null && scServices.Status == ServiceControllerStatus.Stopped)
                {
                    Process proc = new Process();
                    // The shell reads its commands from the redirected standard input and shows no
                    // window.
                    ProcessStartInfo procStartInfo = new ProcessStartInfo
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        FileName = "cmd.exe",
                        Verb = "runas",
                        RedirectStandardInput = true,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };
                    proc.StartInfo = procStartInfo;
                    proc.Start();
                    using (StreamWriter sw = proc.StandardInput)
                    {
                        if (sw.BaseStream.CanWrite)
                        {
                            // Order matters: the drive line switches drive, cd\ goes to its root,
                            // and the folder from GetServiceFolder is relative to that root.
                            sw.WriteLine(GetServiceDrive(true));
                            sw.WriteLine(@"cd\");
                            sw.WriteLine("cd " + GetServiceFolder(true));
                            sw.WriteLine("BackupService.exe start");
                            // Waits at most ServiceWait for Running; a service that never starts
                            // throws a timeout into the catch below.
                            scServices.WaitForStatus(ServiceControllerStatus.Running, ServiceWait);
                            proc.StandardInput.Close();
                        }
                    }
                    // Close frees the Process object; it neither waits for cmd.exe to exit nor
                    // ends it.
                    proc.Close();
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, string.Empty);
                });
                return false;
            }
        }

        /// <summary>
        /// Despite its name this uninstalls the service, then waits for it to be removed. The
        /// ServiceController throws once the service is gone, and the catch reinstalls it and waits
        /// for it to reappear.
        /// </summary>
        public void StopService()
        {
            try
            {
                ServiceController scServices = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup");

                // When the service is not installed, nothing runs and ServiceRestart is left
                // unchanged.
                if (scServices != null)
                {
                    Process proc = new Process();
                    ProcessStartInfo procStartInfo = new ProcessStartInfo
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        FileName = "cmd.exe",
                        Verb = "runas",
                        RedirectStandardInput = true,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };
                    proc.StartInfo = procStartInfo;
                    proc.Start();
                    using (StreamWriter sw = proc.StandardInput)
                    {
                        if (sw.BaseStream.CanWrite)
                        {
                            sw.WriteLine(GetServiceDrive(true));
                            sw.WriteLine(@"cd\");
                            sw.WriteLine("cd "+GetServiceFolder(true));
                            sw.WriteLine("BackupService.exe uninstall");
                            // The limit is set after the uninstall command is written, so
                            // ServiceWait counts from then.
                            var limit = DateTime.Now.Add(ServiceWait);
                            try
                            {
                                // The uninstall stops the service and then removes it. Reading
                                // Status throws once it is removed, which leads into the reinstall
                                // below, so reaching Stopped does not end the wait; it ends after
                                // ServiceWait if the service is never removed. Refresh is needed
                                // because Status is cached.
                                while (DateTime.Now < limit)
                                {
                                    // Polls once a second, so removal is noticed within about a
                                    // second.
                                    Thread.Sleep(1000);
                                    scServices.Refresh();
                                    _ = scServices.Status;
                                }
                            }
                            catch
                            {
                                try
                                {
                                    // The install command goes to the same shell, which is still
                                    // in the service folder from the earlier cd.
                                    sw.WriteLine("BackupService.exe install");
                                    // Polling ends once the service name is registered again, or
                                    // after ServiceWait.
                                    limit = DateTime.Now.Add(ServiceWait);
                                    // Unlike RestartService, no start command follows, so here the
                                    // service is left installed but not started.
                                    while (ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup") == null && DateTime.Now < limit)
                                    {
                                        Thread.Sleep(1000);
                                    }
                                }
                                catch
                                {
                                    // If the reinstall wait throws, this falls back to waiting for
                                    // the service to reach Running, for at most ServiceWait.
                                    limit = DateTime.Now.Add(ServiceWait);
                                    ServiceController scServices2 = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup");
                                    if (scServices2 != null)
                                    {
                                        while (scServices2.Status != ServiceControllerStatus.Running && DateTime.Now < limit)
                                        {
                                            Thread.Sleep(1000);
                                            scServices2.Refresh();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    proc.Close();
                    // Reached after the whole sequence unless an exception escaped to the outer
                    // catch. ServiceRestart is cleared whether or not the reinstall succeeded,
                    // including when the service was never removed.
                    ConstantVariable.ServiceRestart = false;
                }
            }
            catch (Exception ex)
            {
                // The outer catch always goes through Application.Current.Dispatcher, so this
                // method needs to run inside the WPF application.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, string.Empty);
                });
            }
        }

        /// <summary>
        /// Removes, reinstalls and starts the service through one shell session. In the worst case
        /// it blocks for about eight minutes: up to ServiceWait for removal, ServiceWait for the
        /// name to reappear, ServiceWait in WaitForStatus, then ServiceWait more in the fallback
        /// after that times out. If the service is not removed within the first ServiceWait, the
        /// loop ends without throwing and nothing is reinstalled or started.
        /// </summary>
        public void RestartService()
        {
            try
            {
                ServiceController scServices = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup");
                if (scServices != null)
                {
                    Process proc = new Process();
                    ProcessStartInfo procStartInfo = new ProcessStartInfo
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        FileName = "cmd.exe",
                        Verb = "runas",
                        RedirectStandardInput = true,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };
                    proc.StartInfo = procStartInfo;
                    proc.Start();
                    using (StreamWriter sw = proc.StandardInput)
                    {
                        if (sw.BaseStream.CanWrite)
                        {
                            sw.WriteLine(GetServiceDrive(true));
                            sw.WriteLine(@"cd\");
                            sw.WriteLine("cd " + GetServiceFolder(true));
                            sw.WriteLine("BackupService.exe uninstall");
                            var limit = DateTime.Now.Add(ServiceWait);
                            try
                            {
                                // A throw here means the uninstalled service no longer exists,
                                // which is what leads into the reinstall branch. The service is
                                // stopped before it is removed, so the wait goes on past Stopped,
                                // for at most ServiceWait.
                                while (DateTime.Now < limit)
                                {
                                    Thread.Sleep(1000);
                                    scServices.Refresh();
                                    _ = scServices.Status;
                                }
                            }
                            catch
                            {
                                try
                                {
                                    sw.WriteLine("BackupService.exe install");
                                    // A fresh limit covers both the registration poll and the
                                    // Running loop below, while WaitForStatus uses its own
                                    // ServiceWait.
                                    limit = DateTime.Now.Add(ServiceWait);
                                    while (ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup") == null && DateTime.Now < limit)
                                    {
                                        Thread.Sleep(1000);
                                    }
                                    // A fresh lookup is used for the reinstalled service instead
                                    // of scServices, whose Status read threw above.
                                    ServiceController scServices2 = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup");
                                    if (scServices2 != null)
                                    {
                                        sw.WriteLine("BackupService.exe start");
                                        // Waits at most ServiceWait for Running, which the service
                                        // may reach without a poll seeing StartPending; a timeout
                                        // throws into the fallback below.
                                        scServices2.WaitForStatus(ServiceControllerStatus.Running, ServiceWait);
                                        scServices2.Refresh();
                                        while (scServices2.Status != ServiceControllerStatus.Running && DateTime.Now < limit)
                                        {
                                            Thread.Sleep(1000);
                                            scServices2.Refresh();
                                        }
                                    }
                                }
                                catch
                                {
                                    // Falls back to waiting for Running, for at most ServiceWait,
                                    // if the reinstall or start steps throw.
                                    limit = DateTime.Now.Add(ServiceWait);
                                    // If the service is not found, nothing is waited for and the
                                    // method goes on to close the shell.
                                    ServiceController scServices2 = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup");
                                    if (scServices2 != null)
                                    {
                                        while (scServices2.Status != ServiceControllerStatus.Running && DateTime.Now < limit)
                                        {
                                            Thread.Sleep(1000);
                                            scServices2.Refresh();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    proc.Close();
                    // Cleared on the same terms as in StopService.
                    ConstantVariable.ServiceRestart = false;
                }
            }
            catch (Exception ex)
            {
                // Unlike the other catches in this class, logging and the message box run directly
                // on the calling thread, not through the dispatcher.
                ClassExceptions.exception(ex, string.Empty);
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }
    }
}
