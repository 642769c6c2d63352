/*
 * Shows the details of one backup history record, loaded by ID when the window is built. It sums
 * the recorded file sizes into megabytes and shows date, task name and a status label. It then
 * picks a details layout from whether files were recorded, the backup kind and the status. The
 * file list shows each size divided by 1000.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;

namespace JallaTia.WpfClasses.WindowPage
{
    /// <summary>
    /// Interaction logic for winShowLog.xaml
    /// </summary>
    public partial class winShowLog : Window
    {
        /// <summary>
        /// Set once from the constructor argument and passed to GetOneLog as a string.
        /// </summary>
        int historyID;
        public winShowLog(int _historyID)
        {
            InitializeComponent();
            historyID = _historyID;
            Loadloginformation();
        }

        public void Loadloginformation()
        {

            try
            {
                Classes.DatabaseServices databaseServices = new Classes.DatabaseServices();
                Log model = databaseServices.GetOneLog(historyID.ToString());
                long collectSize = 0;
                long TotalSize = 0;

                foreach (SizeFileModel item in model.FileSizeAndNameList)
                {
                    collectSize += item.SizeFile;
                }

                if (collectSize != 0)
                {
                    // Integer division truncates, so 2,500,000 bytes gives 2, and anything under
                    // 1,000,000 shows 0.
                    TotalSize = collectSize / 1000000;
                }

                txbAllSizeFile.Text = "MB " + TotalSize.ToString();
                // In a custom format "/" is the current culture's date separator, so the output
                // may not use slashes.
                txbBackupdate.Text = model.CteateDate.ToString("yyyy/MM/dd");
                txbNameTask.Text = model.TaskName;

                // Status decides the label first. A successful run reads "SQL Backup" or
                // "GARTEVEL6 Backup" depending on IsBackupFromSql, and any failed run reads
                // "Error". The colour check below relies on these exact strings.
                txbStatus.Text = model.Status && model.IsBackupFromSql ? "SQL Backup" : model.Status && model.IsBackupFromSql == false ? "GARTEVEL6 Backup" : model.Status == false && model.IsBackupFromSql == false ? "Error" : model.Status == false && model.IsBackupFromSql ? "Error" : "Error";
                if (txbStatus.Text == "GARTEVEL6 Backup" || txbStatus.Text == "SQL Backup")
                {
                    txbStatus.Foreground = new SolidColorBrush(Colors.Green);
                }
                else
                {
                    txbStatus.Foreground = new SolidColorBrush(Colors.Red);

                }

                txbLogID.Text = model.LogID;

                List<SizeFileModel> Files = new List<SizeFileModel>();

                // The branches are checked in order. A non-empty file list wins whatever the
                // status. Next comes a successful non-SQL backup, which shows source and
                // destination paths and hides the size panel. Then any failure. The last case is a
                // successful SQL backup with no files, which lists database names and file paths.
                if (model.FileSizeAndNameList.Count != 0)
                {
                    txbdetailsFiles.Text = "(لیست بکاپ ها)";
                    txbdetailsFiles.Foreground = new SolidColorBrush(Colors.Green);
                }
                else if (model.IsBackupFromSql == false && model.Status == true)
                {
                    stkpSourcePath.Visibility = Visibility.Visible;
                    stkpDestinationPath.Visibility = Visibility.Visible;
                    txbdetailsFiles.Text = "( بکاپ گیری از نرم افزار با موفقیت انجام شد. )";
                    txbSourcePath.Text = model.SourcePathAppBackup;
                    stkpSizeFile.Visibility = Visibility.Collapsed;
                    txbDestinationPath.Text = model.DestinationPathAppBackup;
                    txbdetailsFiles.Foreground = new SolidColorBrush(Colors.Green);
                }
                else if (model.Status == false)
                {
                    txbdetailsFiles.Text = "(عملیات نا موفق)";
                    txbdetailsFiles.Foreground = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    txbdetailsFiles.Text = "( بکاپ گیری از نرم افزار با موفقیت انجام شد. )";

                    // WPF requires Items to be empty before ItemsSource is assigned, otherwise
                    // assignment throws.
                    lsbDestinationPath.Items.Clear();
                    lsbDestinationPath.ItemsSource = model.PathFileList;

                    lsbSourcePath.Items.Clear();
                    lsbSourcePath.ItemsSource = model.DatabaseNameList;
                    txbdetailsFiles.Foreground = new SolidColorBrush(Colors.Green);
                }
                foreach (SizeFileModel item in model.FileSizeAndNameList)
                {
                    // Sizes are divided by 1000 with truncation, so 1,536,789 becomes 1536. New
                    // models are built, so the loaded record's sizes are left unchanged.
                    long Size = item.SizeFile / 1000;
                    Files.Add(new SizeFileModel() { SizeFile = Size, FileName = item.FileName });
                }
                lsbBackupFileAdnName.ItemsSource = Files;
            }
            catch (Exception ex)
            {

                // Any failure is logged and shown. Fields filled before the failure keep their
                // values.
                Services.ClassExceptions.exception(ex);
                GartevelMessageBox.csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }
    }
}
