/*
 * The main window of the backup manager. On load it copies the stored settings into the static
 * ConstantVariable flags and into the check boxes. It then makes sure a user is signed in, hands
 * the history list to the log manager, starts the licence timer and opens one tab of ucJobs for
 * each saved task. Check-box clicks write each setting to the database and update the same
 * statics, which the jobs read. The buttons add or delete tasks, open owned modal dialogs through
 * ShowWindow, and drive the Windows service. Closing restarts the service when
 * ConstantVariable.ServiceRestart asks for it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JallaTia.Classes;
using JallaTia.WpfClasses.DatabaseManager;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using JallaTia.WpfClasses.UserControls.fld_Backup;
using JallaTia.WpfClasses.UserControls.fld_ucJob;
using JallaTia.WpfClasses.WindowPage;
using JallaTia.WpfClasses.WindowPage.fld_CustomMessage;

namespace JallaTia.WpfClasses.MainWindow.ManagmentBackup
{
    /// <summary>
    /// Interaction logic for winMain.xaml
    /// </summary>
    public partial class winMain : Window
    {
        public winMain()
        {
            InitializeComponent();
            // Registers this window with the message box so that dialogs and balloon notices have
            // an owner. It is set before Loaded runs, which already shows messages.
            csGartevelMessageBox.mainWindow = this;
        }

        /// <summary>
        /// Loads the settings, the user, the history, the tasks and the service status, and starts
        /// the licence timer.
        /// </summary>
        private void winMain_Loaded(object sender, RoutedEventArgs e)
        {
            // One try covers the whole load, so an exception at any step skips the steps after it,
            // such as building the task tabs, and only shows the message.
            try
            {
                var setting = new DatabaseServices().LoadSetting(true);
                // With no stored setting the statics keep their defaults and the boxes stay
                // unchecked. The later setting?.SendReportToTelegram check then yields false for
                // every job.
                if (setting != null)
                {
                    ConstantVariable.DeleteTempData = setting.DeleteTempData;
                    // Unset nullable settings count as false.
                    ConstantVariable.DeleteOldBackup = setting.DeleteOldBackup.GetValueOrDefault();
                    ConstantVariable.SystemShutDown = setting.SystemShutDown.GetValueOrDefault();
                    ConstantVariable.ISActiveLog = setting.IsSavedLogs;
                    chkSendReportToTelegram.IsChecked = setting.SendReportToTelegram;
                    chkSavedLog.IsChecked = setting.IsSavedLogs;
                    chkDeleteTempData.IsChecked = setting.DeleteTempData;
                    chkSystemShutDown.IsChecked = ConstantVariable.SystemShutDown;
                    chkDeleteOldBackup.IsChecked = ConstantVariable.DeleteOldBackup;
                }
                // EditSettingForIsSendSms stores the SMS flag on the first task row.
                ConstantVariable.IsSendSms = new DatabaseServices().GetAllTasks()?.FirstOrDefault()?.IsSendSms == true;
                // The box mirrors the flag just read, which is false when there are no tasks or
                // when the first task's IsSendSms is null.
                chkIsSendSms.IsChecked = ConstantVariable.IsSendSms;

                // With no remembered user the sign-in window comes first; closing it closes the program.
                var user = new DatabaseServices().GetUserInfo();
                // winLogin sets Email and UserID itself on a successful sign-in, so they are
                // filled here only for a remembered user.
                if (user == null || !user.RememberMe)
                {
                    // ShowDialog returns false or null when the window is closed without signing
                    // in. Only true, which winLogin sets on success, lets the load go on.
                    if (new winLogin() { Owner = this }.ShowDialog() != true)
                    {
                        // Return straight away so that nothing more is built on a window that is
                        // closing.
                        Close();
                        return;
                    }
                }
                else
                {
                    ConstantVariable.Email = user.Email;
                    ConstantVariable.UserID = user.UserId.ToString();
                }

                // The log manager is kept in a static so that other code can write to this history
                // list and space bar. It must exist before the stored log entries are added.
                ConstantVariable.LogManager = new LogUIManager(lsbHistory, prbSpace);
                ConstantVariable.LogManager.AddAllLog(new DatabaseServices().Get20Log());

                TimerServiceClass.CheckTimer();

                // The header list only supplies IDs. Each task is loaded in full, and IDs whose
                // task comes back null are skipped.
                foreach (var job in new DatabaseServices().LoadAllHeaderTask())
                {
                    var task = new DatabaseServices().GetTask(job.ID);
                    if (task != null)
                    {
                        // A task without ServerInfo passes null connection details. A null
                        // IsSendSms is passed as false. The Telegram report setting is the global
                        // one, taken once when the tab is built.
                        AddTaskTab(task.TaskTitle, new ucJobs(task.IsBackupFromSql, task.TaskID, task.ServerInfo?.ServerName, task.ServerInfo?.UserName, task.ServerInfo?.Password,
                            task.DatabaseList, task.DestinationList, task.SourcePathBackupFromApp, task.DestinationPathBackupFromApp, task.TaskTitle, task.HasSchedule, task.ScheduleTime,
                            task.Gartevel6SendTOServer, task.Gartevel6SendTOEmail, task.Gartevel6SendToTelegram, setting?.SendReportToTelegram == true, task.IsSendSms.GetValueOrDefault()));
                    }
                }

                ShowServiceStatus();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Each added tab is selected, so after loading, the last task's tab is the one shown.
        /// </summary>
        private void AddTaskTab(string title, ucJobs job)
        {
            tabTasks.Items.Add(new TabItem() { Header = title, Content = job });
            tabTasks.SelectedIndex = tabTasks.Items.Count - 1;
        }

        private void ShowServiceStatus()
        {
            // A null status from the service query is shown as "Not installed".
            txbServiceStatus.Text = new WindowsService().GetServiceStatus()?.ToString() ?? "Not installed";
        }

        /// <summary>
        /// Saves the changed setting and updates the flag the jobs read.
        /// </summary>
        private void chkSetting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An indeterminate box (IsChecked null) is saved as false.
                var value = ((CheckBox)sender).IsChecked == true;
                var databaseServices = new DatabaseServices();
                // The clicked box is found by reference comparison. A box that is not listed here
                // changes nothing.
                if (sender == chkSendReportToTelegram)
                {
                    // Only the database changes here. Tabs already built keep the value they were
                    // given when they were created.
                    databaseServices.EditSettingSendReportToTelegram(value);
                }
                else if (sender == chkSavedLog)
                {
                    databaseServices.EditSettingSavedLog(value);
                    ConstantVariable.ISActiveLog = value;
                }
                else if (sender == chkDeleteTempData)
                {
                    databaseServices.EditSettingForKeepTempData(value);
                    ConstantVariable.DeleteTempData = value;
                }
                else if (sender == chkSystemShutDown)
                {
                    databaseServices.EditSettingForSystemShutDown(value);
                    ConstantVariable.SystemShutDown = value;
                }
                else if (sender == chkDeleteOldBackup)
                {
                    databaseServices.EditSettingForDeleteOldBackup(value);
                    ConstantVariable.DeleteOldBackup = value;
                }
                else if (sender == chkIsSendSms)
                {
                    databaseServices.EditSettingForIsSendSms(value);
                    ConstantVariable.IsSendSms = value;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        private void btnNewTask_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The empty task is saved first so that the tab gets a real TaskID. A null result
                // adds no tab.
                var task = new DatabaseServices().SaveEmptyTask();
                if (task != null)
                {
                    var job = new ucJobs(task.TaskID);
                    job.txbTaskName.Text = task.TaskTitle;
                    AddTaskTab(task.TaskTitle, job);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        private void btnDeleteTask_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var tab = tabTasks.SelectedItem as TabItem;
                // The tab is removed only when the database delete succeeds. When nothing is
                // selected, nothing happens.
                if (tab?.Content is ucJobs job && new DatabaseServices().DeleteTask(job.TaskID))
                {
                    tabTasks.Items.Remove(tab);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        private void btnConfigEmail_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow(() => new winConfigEmail());
        }

        private void btnSmsNumber_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow(() => new winSelectPhoneNumber());
        }

        private void btnTellNumber_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow(() => new winSetTellNumber());
        }

        private void btnCustomMessage_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow(() => new winCustomMessage());
        }

        private void btnWholeLog_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow(() => new winShowWholeLog());
        }

        private void btnDevLog_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow(() => new WinShowDevLog());
        }

        /// <summary>
        /// The backup list reads from the web service as it is built, so building it can throw.
        /// </summary>
        private void btnBackupList_Click(object sender, RoutedEventArgs e)
        {
            // ShowWindow calls the factory inside its try, so a web error while ucBackupList is
            // being built is reported instead of crashing the program.
            ShowWindow(() => new Window() { Title = "Cloud backups", Width = 700, Height = 500, Content = new ucBackupList() });
        }

        /// <summary>
        /// Creating the window through a delegate puts the constructor inside the try as well. Each
        /// window is modal and owned by this one.
        /// </summary>
        private void ShowWindow(Func<Window> createWindow)
        {
            try
            {
                var win = createWindow();
                win.Owner = this;
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        private void lsbHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and then no window opens.
            // Clicking the item that is already selected raises no change, so the log is not
            // reopened.
            if (lsbHistory.SelectedItem is HistoryModel history)
            {
                ShowWindow(() => new winShowLog(history.HistoryID));
            }
        }

        private void btnStartService_Click(object sender, RoutedEventArgs e)
        {
            new WindowsService().StartService();
            ShowServiceStatus();
        }

        private void btnStopService_Click(object sender, RoutedEventArgs e)
        {
            new WindowsService().StopService();
            ShowServiceStatus();
        }

        private void btnRestartService_Click(object sender, RoutedEventArgs e)
        {
            new WindowsService().RestartService();
            ShowServiceStatus();
        }

        /// <summary>
        /// A run while the service was running asks for a restart, so the service takes up the
        /// saved tasks.
        /// </summary>
        private void winMain_Closing(object sender, CancelEventArgs e)
        {
            // ConstantVariable.ServiceRestart is not set in this window. It is read here only
            // once, on closing.
            if (ConstantVariable.ServiceRestart)
            {
                new WindowsService().RestartService();
            }
        }

        /// <summary>
        /// Shows a notice from csGartevelMessageBox.ShowBaloon.
        /// </summary>
        public void ShowMessage_ToolTip(string message)
        {
            // Dispatcher.Invoke lets callers on other threads post a notice. Each new notice
            // replaces the one shown before.
            Dispatcher.Invoke(() => cntToolTip.Content = new ucToolTipMessage(message));
        }
    }
}
