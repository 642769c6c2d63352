/*
 * Shows the signed-in user's cloud backups in a grid next to an account header, both fetched
 * synchronously from the web service when the control is created. The delete buttons send a DELETE
 * request naming each backup file, then fetch the list again, so the grid shows what the server
 * returns afterwards. The select-all menu items flip the SelectRow flag on the current list and
 * rebind it so the checkboxes update.
 */
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.MainWindow.ManagmentBackup;
using JallaTia.WpfClasses.Services;
using DevExpress.Xpf.Core;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace JallaTia.WpfClasses.UserControls.fld_Backup
{
    /// <summary>
    /// Interaction logic for ucBackupList.xaml
    /// </summary>
    public partial class ucBackupList
    {
        /// <summary>
        /// Every request in this control targets the web service (ConstantVariable.UrlWeb) with the
        /// same "Api/Reports4" resource; only the HTTP method and parameters tell the calls apart.
        /// </summary>
        private static string BaseUri => ConstantVariable.UrlWeb;

        public ucBackupList()
        {
            InitializeComponent();
            // This runs on the UI thread during construction, so the constructor does not return
            // until both web calls have answered.
            LoadDataToGrids();
        }


        #region Load Data To Grids
        /// <summary>
        /// Requests the account header with IsUser set, from the same resource the backup list
        /// uses; LoadDataToGrids shows it in grdHeaderInformation.
        /// </summary>
        private BackupUserHeaderViewModel LoadHeader()
        {
            var client = new RestClient(BaseUri);
            var request = new RestRequest("Api/Reports4", Method.GET);
            request.AddParameter("email", ConstantVariable.Email);
            request.AddParameter("IsUser", true);
            return JsonConvert.DeserializeObject<BackupUserHeaderViewModel>(client.Execute(request).Content);
        }
        #endregion
        /// <summary>
        /// Fetches the backup list for ConstantVariable.Email and numbers the rows from 1 in the
        /// order the server sends them. It also converts each FileSize text into FileSizeLong.
        /// </summary>
        private List<BackupViewModel> LoadBackups()
        {
            int i = 1;
            var client = new RestClient(BaseUri);
            var request = new RestRequest("Api/Reports4", Method.GET);
            request.AddParameter("email", ConstantVariable.Email);
            // An empty or unreachable answer deserializes to null and is shown as no backups.
            var backups = JsonConvert.DeserializeObject<List<BackupViewModel>>(client.Execute(request).Content) ?? new List<BackupViewModel>();
            foreach (var item in backups)
            {
                item.Row = i++;
                decimal filesize;
                // The last two characters (a unit such as MB) are dropped and "/" is read as the
                // decimal mark. For example, "12/5MB" becomes "12.5", which parses to 12.5 under
                // the current culture. Text that still fails to parse leaves 0. A FileSize shorter
                // than two characters makes Substring throw.
                decimal.TryParse(item.FileSize.Substring(0, item.FileSize.Length - 2).Trim().Replace("/", "."), out filesize);
                item.FileSizeLong = filesize;
            }

            return backups;
        }
        public void LoadDataToGrids()
        {

            var items = LoadBackups();
            // Clearing ItemsSource first makes the grid drop its old rows before the new list is
            // bound.
            grdBackupList.ItemsSource = null;
            grdBackupList.ItemsSource = items;
            grdHeaderInformation.ItemsSource = new List<BackupUserHeaderViewModel> { LoadHeader() };
        }

        /// <summary>
        /// Deletes the highlighted row's backup by file name, then reloads only the list; the
        /// header is not fetched again.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var itemSelected = grdBackupList.SelectedItem as BackupViewModel;
                if (itemSelected != null)
                {
                    var client = new RestClient(BaseUri);
                    var request = new RestRequest("Api/Reports4", Method.DELETE);
                    request.AddParameter("email", ConstantVariable.Email);
                    request.AddParameter("BackupName", itemSelected.FileName);
                    // The response is not checked. RestSharp's Execute reports HTTP errors in the
                    // response instead of throwing, so only the reloaded list shows whether the
                    // delete took effect.
                    client.Execute(request);
                    grdBackupList.ItemsSource = null;
                    grdBackupList.ItemsSource = LoadBackups();
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var itemSelected = grdBackupList.SelectedItem as BackupViewModel;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnDeleteSelected_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Takes the rows whose checkbox is set. If ItemsSource is not a
                // List<BackupViewModel>, the cast gives null, and the resulting exception goes to
                // the catch.
                var itemSelected = (grdBackupList.ItemsSource as List<BackupViewModel>).Where(m => m.SelectRow).ToList();
                if (itemSelected != null)
                {
                    foreach (BackupViewModel item in itemSelected)
                    {
                        var client = new RestClient(BaseUri);
                        var request = new RestRequest("Api/Reports4", Method.DELETE);
                        request.AddParameter("email", ConstantVariable.Email);
                        request.AddParameter("BackupName", item.FileName);
                        // Sends one request per checked backup, one after another. A request that
                        // fails without throwing does not stop the rest.
                        client.Execute(request);
                    }
                    grdBackupList.ItemsSource = null;
                    grdBackupList.ItemsSource = LoadBackups();
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void mnuSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var lstBackups = grdBackupList.ItemsSource as List<BackupViewModel>;
                if (lstBackups != null)
                {
                    foreach (var item in lstBackups)
                    {
                        item.SelectRow = true;
                    }
                    // The same list instance is reassigned after ItemsSource is cleared. List<T>
                    // raises no change notifications, so rebinding is what makes the grid show the
                    // new flags.
                    grdBackupList.ItemsSource = null;
                    grdBackupList.ItemsSource = lstBackups;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }

        }

        /// <summary>
        /// Works like mnuSelectAll_Click but clears every SelectRow flag.
        /// </summary>
        private void mnuDeSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var lstBackups = grdBackupList.ItemsSource as List<BackupViewModel>;
                if (lstBackups != null)
                {
                    foreach (var item in lstBackups)
                    {
                        item.SelectRow = false;
                    }
                    grdBackupList.ItemsSource = null;
                    grdBackupList.ItemsSource = lstBackups;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }

        }
    }
}
