/*
 * Shows the developer logs. These are a label for whether logging is active and two lists from
 * GetAllLogList: Item1 fills the event list and Item2 the exception list. Deleting clears all logs
 * and reloads the window. Typing in the search box filters the exception list by substring.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JallaTia.WpfClasses.WindowPage
{
    /// <summary>
    /// Interaction logic for winShowDevLog.xaml
    /// </summary>
    public partial class WinShowDevLog : Window
    {
        public WinShowDevLog()
        {
            InitializeComponent();
            LoadAllLog();
        }

        public void LoadAllLog()
        {
            try
            {
                // The flag is read only on load and reload, so the label does not follow later
                // changes.
                if (Classes.ConstantVariable.ISActiveLog == true)
                {
                    txbStatusLog.Text = "Active";
                    txbStatusLog.Foreground = new SolidColorBrush(Colors.Green);
                }
                else
                {
                    txbStatusLog.Text = "UnActive";
                    txbStatusLog.Foreground = new SolidColorBrush(Colors.Gray);
                }

                Tuple<List<string>, List<string>> tuple = LogsDeveloperManagmentClass.GetAllLogList();

                lstShowDevLog.ItemsSource = tuple.Item1;
                lstExeptionLog.ItemsSource = tuple.Item2;

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        private void btnDeleteAllLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.DeleteAllLogEvents();
                // Reloading makes the lists and status label reflect the deletion.
                LoadAllLog();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        private void txtSearchOnException_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke rereads the full exception list rather than filtering what is shown,
            // so deleting characters widens the results again.
            List<string> lstexeptionLog = LogsDeveloperManagmentClass.GetAllLogList().Item2;

            if (!string.IsNullOrEmpty(txtSearchOnException.Text))
            {
                // String.Contains here is ordinal and case-sensitive, so "error" does not match
                // "Error".
                List<string> filterLstExeption = lstexeptionLog.Where(x => x.Contains(txtSearchOnException.Text)).ToList();
                lstExeptionLog.ItemsSource = null;
                lstExeptionLog.ItemsSource = filterLstExeption;
            }
            else
            {
                lstExeptionLog.ItemsSource = null;
                lstExeptionLog.ItemsSource = lstexeptionLog;
            }

        }

        private void txtCommand_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
