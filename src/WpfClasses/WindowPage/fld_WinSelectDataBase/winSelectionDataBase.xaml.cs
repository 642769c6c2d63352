/*
 * Lists the databases on a server through ShowInstancesDatabase and returns the ones the user
 * ticks in lstSelectedDatabase. NameServer, UserName and Password must be set before the window
 * loads, because Window_Loaded and both select-all handlers pass them on every query. Toggling
 * select-all queries the server again with the fourth argument true or false and rebinds the list,
 * so earlier per-item ticks are replaced. Save-and-close reads the ticks from the bound
 * DatabaseModel items.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;

namespace JallaTia.WpfClasses.WindowPage.fld_WinSelectDataBase
{
    /// <summary>
    /// Interaction logic for winSelectionDataBase.xaml
    /// </summary>
    public partial class winSelectionDataBase : Window
    {
        /// <summary>
        /// Filled by save-and-close and read by the opener; this class only appends to it and never
        /// clears it.
        /// </summary>
        public List<string> lstSelectedDatabase = new List<string>();
        public string NameServer { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public winSelectionDataBase()
        {
            InitializeComponent();
        }

        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // ItemsSource is set to null first so the list box drops the old items before the
                // new query result is bound.
                lsbSelectDatabase.ItemsSource = null;
                lsbSelectDatabase.ItemsSource = new ShowInstancesDatabase().GetAllDatabaseInSqlServer(NameServer, UserName, Password, true);
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                lsbSelectDatabase.ItemsSource = null;
                lsbSelectDatabase.ItemsSource = new ShowInstancesDatabase().GetAllDatabaseInSqlServer(NameServer, UserName, Password, false);
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                lsbSelectDatabase.ItemsSource = new ShowInstancesDatabase().GetAllDatabaseInSqlServer(NameServer, UserName, Password, false);
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnCansel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnSaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var Item in lsbSelectDatabase.ItemsSource)
                {
                    // Each item is cast to DatabaseModel; an item of another type becomes null,
                    // and the exception that follows is handled in the catch below.
                    if ((Item as DatabaseModel).SelectedDatabase == true)
                    {
                        lstSelectedDatabase.Add((Item as DatabaseModel).TitleDatabase);
                    }
                }

                this.Close();
            }
            catch (Exception ex)
            {
                // On any failure the error is logged and shown, and the window closes.
                // lstSelectedDatabase may then hold only the names added before the failure, or
                // none at all if ItemsSource was null.
                ClassExceptions.exception(ex, "");
                WpfClasses.GartevelMessageBox.csGartevelMessageBox.Show(ex.Message, "");
                this.Close();
            }
        }
    }
}
