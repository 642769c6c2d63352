/*
 * Shows the full history log in a list box, opens a winShowLog dialog for the entry the user
 * picks, and offers a Ctrl+M key combination that resets the local store. The history comes from
 * DatabaseServices.GetAllLog and is drawn by a LogUIManager bound to lsbHistory. The reset drops
 * five collections from Database.Current and then shuts the application down, but only when
 * WindowsService reports the service as stopped.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.DatabaseManager;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;

namespace JallaTia.WpfClasses.WindowPage
{
    /// <summary>
    /// Interaction logic for winShowWholeLog.xaml
    /// </summary>
    public partial class winShowWholeLog : Window
    {
        /// <summary>
        /// Builds the history list through a LogUIManager of its own bound to this list box, so the
        /// main window's ConstantVariable.LogManager stays in place. Failures go to
        /// ClassExceptions and the window still opens.
        /// </summary>
        public winShowWholeLog()
        {
            try
            {
                InitializeComponent();

                List<HistoryModel> AllHistory = new List<HistoryModel>();
                DatabaseServices DBServices = new DatabaseServices();
                AllHistory = DBServices.GetAllLog();
                var logManager = new LogUIManager(lsbHistory, null);
                logManager.AddAllLog(DBServices.GetAllLog());
                lsbHistory = logManager.lbMainLog;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void lsbHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedItem is cast to HistoryModel to get its HistoryID; when the selection is
                // cleared it is null, and the exception that follows goes to ClassExceptions
                // without opening a dialog.
                winShowLog win = new winShowLog((lsbHistory.SelectedItem as HistoryModel).HistoryID);
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void WinShowWholeLog_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only the left Ctrl key is checked, and it must be held down while M is pressed.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && e.Key == Key.M)
            {
                // The drop runs only when the service reports Stopped; any other status, including
                // a pending one, shows the stop-first message instead.
                if (new WindowsService().GetServiceStatus() == ServiceControllerStatus.Stopped)
                {
                    Database.Current.DropCollection("Task");
                    Database.Current.DropCollection("Setting");
                    Database.Current.DropCollection("Email");
                    Database.Current.DropCollection("TelegramConfig");
                    Database.Current.DropCollection("User");
                    csGartevelMessageBox.Show("Database Removed Successfully", "");
                    // The application shuts down right after the drop instead of carrying on with
                    // the removed collections.
                    Application.Current.Shutdown();
                }
                else
                {
                    csGartevelMessageBox.Show("ابتدا سرویس را متوقف نمایید", "");
                }
            }
        }
    }
}
