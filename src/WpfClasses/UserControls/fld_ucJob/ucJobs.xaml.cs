/*
 * Holds the editor for one stored backup task, which works in one of two modes chosen by
 * ChkIsBackupFromGartevel: SQL Server databases copied to a list of destination folders, or a
 * Gartevel6 data folder copied to one destination. The task is loaded into the controls through
 * LoaducJobs, ShowDataBaseNames and the two mode-switch handlers. btnSave_Click and EditTask read
 * the controls back and write them to the task store under TaskID. RunNow checks the licence,
 * saves the form, then runs the backup and the server, email and Telegram sends on a worker thread
 * before it updates history and space. NameServer, UserName, Password and the list boxes are
 * shared state that the mode switches clear and reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using JallaTia.Classes;
using JallaTia.Enums;
using JallaTia.WpfClasses.Models;
using System.IO;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;
using JallaTia.WpfClasses.UserControls.fld_ucJob;
using JallaTia.WpfClasses.WindowPage.fld_CustomMessage;
using JallaTia.WpfClasses.WindowPage.fld_WinConnentServer;
using JallaTia.WpfClasses.WindowPage.fld_WinCredentialManagement;
using JallaTia.WpfClasses.WindowPage.fld_WinSelectDataBase;
using DevExpress.Xpf.Grid;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using ListBox = System.Windows.Controls.ListBox;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.Forms.MessageBox;
using Task = System.Threading.Tasks.Task;
using TextBox = System.Windows.Controls.TextBox;

namespace JallaTia.WpfClasses.UserControls.fld_ucJob
{
	/// <summary>
	/// Interaction logic for ucJobs.xaml
	/// </summary>
	public partial class ucJobs : UserControl
	{
		/// <summary>
		/// Key of the stored task. EditTask, GetTask, GetCustomMessage and GetToken all look the
		/// task up by this value.
		/// </summary>
		public int TaskID { get; set; }
		/// <summary>
		/// Set to true by both constructors and again after a failed run.
		/// </summary>
		public bool ActiveStartEvent;
		/// <summary>
		/// One time-picker instance for the life of the control. chkUseSchedule_Checked places it
		/// in dkpSelectedTime, and saves read its time through GetTime.
		/// </summary>
		public ucTimePicker TimeControl = new ucTimePicker();
		/// <summary>
		/// Titles of the chosen databases. This becomes null when LoaducJobs gets a null database
		/// list.
		/// </summary>
		public List<string> lstSelectedDatabase = new List<string>();
		public List<TaskModel> lstTasks = new List<TaskModel>();
		/// <summary>
		/// Scratch value shared by the three folder pickers. Each picker sets it to null before it
		/// opens its dialog, so a cancelled pick never reuses an earlier path.
		/// </summary>
		public string SelectPath;

		/// <summary>
		/// SQL connection details. The connect dialog or a loaded task fills them, and both mode
		/// switches blank them. btnCreateDatabase_Click needs all three to be non-empty.
		/// </summary>
		public string NameServer { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }

		public long Token { get; set; }

		/// <summary>
		/// Builds an empty editor in SQL mode for a task that already has a key. It does not call
		/// LoaducJobs, so every field keeps its XAML default.
		/// </summary>
		public ucJobs(int _taskId)
		{
			this.InitializeComponent();
			TaskID = _taskId;
			ActiveStartEvent = true;
			ChkIsBackupFromGartevel.Content = "SQL SERVER";
		}


		

		/// <summary>
		/// Builds the editor and fills it from a stored task. The constructor receives
		/// sendReportToTelegram but does not pass it on to LoaducJobs.
		/// </summary>
		public ucJobs(bool IsBackupfromsql, int _taskId, string servernameCon, string usernameCon, string passwordCon,
			List<DatabaseModel> DatabaseNames, List<DestinationModel> DestinationName, string SourcePathAppBackup, DestinationModel DestinationPathAppBackup, string taskTitle, bool HasSchedule, DateTime? ScheduleTime, bool SendTOServer, bool SendToEmail, bool SendToTelegram, bool sendReportToTelegram, bool isSendSMS)
		{
			this.InitializeComponent();
			LoaducJobs(IsBackupfromsql, _taskId, servernameCon, usernameCon, passwordCon, DatabaseNames, DestinationName, SourcePathAppBackup, DestinationPathAppBackup, taskTitle, HasSchedule, ScheduleTime, SendTOServer, SendToEmail, SendToTelegram, isSendSMS );
			ActiveStartEvent = true;
		}

		/// <summary>
		/// Fills the controls for one of the two modes. The SQL branch fills the connection, the
		/// database rows and the destinations. The Gartevel6 branch switches the panels, fills the
		/// paths and applies the channel ticks that the edition allows. Any exception is logged and
		/// shown, and the form is left partly filled.
		/// </summary>
		public void LoaducJobs(bool IsBackupfromsql, int _taskId, string servernameCon, string usernameCon, string passwordCon,
			List<DatabaseModel> DatabaseNames, List<DestinationModel> DestinationName, string SourcePathAppBackup, DestinationModel DestinationPathAppBackup, string taskTitle, bool HasSchedule, DateTime? ScheduleTime, bool SendTOServer, bool SendToEmail, bool SendToTelegram,bool IsSendSms)
		{
			try
			{
				// The password is replaced by a fixed mask before the arguments are logged, so the
				// real password never reaches the developer log.
				LogsDeveloperManagmentClass.CreateLogEvents("",LogsDeveloperManagmentClass.Args(IsBackupfromsql, _taskId, servernameCon, usernameCon, "****", DatabaseNames, DestinationName, SourcePathAppBackup, DestinationPathAppBackup, taskTitle, HasSchedule, ScheduleTime, SendTOServer));
				TaskID = _taskId;
				if (IsBackupfromsql)
				{
					ChkIsBackupFromGartevel.Content = "SQL SERVER";
					txbTaskName.Text = taskTitle;


					NameServer = servernameCon;
					txbServerName.Text = servernameCon;
					UserName = usernameCon;
					Password = passwordCon;

					lstSelectedDatabase = DatabaseNames?.Select(x=>x.TitleDatabase).ToList();
					// WPF does not allow Items.Add while ItemsSource is set, so ItemsSource is
					// cleared before the destinations are added below.
					lsbAddress.ItemsSource = null;

					chkUseSchedule.IsChecked = HasSchedule;
					TimeControl.SetTime(ScheduleTime);

					if (DestinationName != null)
					{
						foreach (DestinationModel t in DestinationName)
						{
							// Each destination is copied into a new DestinationModel, so the list
							// box never holds the caller's objects.
							lsbAddress.Items.Add(new DestinationModel()
							{
								SelectedPath = t.SelectedPath,
								ServerName = t.ServerName,
								UserName = t.UserName,
								Password = t.Password
							});
						}
					}
					ShowDataBaseNames(DatabaseNames);
				}
				else
				{

					// The feature switches only hide the checkboxes. They leave the ticks alone,
					// and the edition block below can set the ticks on hidden boxes.
					if (ConstantVariable.TurnServerOff)
					{
						chkWouldYouWantSendTOServer.Visibility = Visibility.Collapsed;
					}
					if (ConstantVariable.TurnEmailOff)
					{
						chkWouldYouWantSendTOEmail.Visibility = Visibility.Collapsed;
					}
					if (ConstantVariable.TurnTelegramOff)
					{
						chkWouldYouWantSendTOTelegtram.Visibility = Visibility.Collapsed;
					}

					ChkIsBackupFromGartevel.Content = "GARTEVEL6";
					grdBackupfromGartevel6.Visibility = Visibility.Visible;

					grdConnectToServer.Visibility = Visibility.Collapsed;
					grdSelectDatabase.Visibility = Visibility.Collapsed;
					grdSelectPath.Visibility = Visibility.Collapsed;

					txbDestinationGartevel6.Text = DestinationPathAppBackup?.SelectedPath;
			
					txbPathGartevel6.Text = SourcePathAppBackup;
					// Ticking the checkbox raises ChkIsBackupFromGartevel_Checked, which may save
					// the form and reload the fields from the stored task; the lines after this
					// then set them again.
					ChkIsBackupFromGartevel.IsChecked = !IsBackupfromsql;
					// Edition gates: the free edition hides all three send boxes. Silver hides
					// only the server box. Every other edition restores all three ticks plus SMS,
					// and SMS is set only in that branch.
					if (ConstantVariable.FreeVersion)
					{
						chkWouldYouWantSendTOServer.Visibility = Visibility.Collapsed;
						chkWouldYouWantSendTOEmail.Visibility = Visibility.Collapsed;
						chkWouldYouWantSendTOTelegtram.Visibility = Visibility.Collapsed;
					}
					else if (ConstantVariable.SilverVersion)
					{
						chkWouldYouWantSendTOServer.Visibility = Visibility.Collapsed;
						chkWouldYouWantSendTOEmail.IsChecked = SendToEmail;
						chkWouldYouWantSendTOTelegtram.IsChecked = SendToTelegram;
					}
					else
					{
						chkWouldYouWantSendTOServer.IsChecked = SendTOServer;
						chkWouldYouWantSendTOEmail.IsChecked = SendToEmail;
						chkWouldYouWantSendTOTelegtram.IsChecked = SendToTelegram;
						chkIsSendSms.IsChecked = IsSendSms;
					}

					// The title, the schedule and the time are set again after the mode checkbox's
					// Checked handler, so the caller's values win over whatever that handler
					// reloaded.
					txbTaskName.Text = taskTitle;
					chkUseSchedule.IsChecked = HasSchedule;
					TimeControl.SetTime(ScheduleTime);
					
				}
				
				
			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message,"",MessageBoxButton.OK);
			}
		}

		

		

		/// <summary>
		/// Opens the SQL connect dialog. A non-null ServerName on the dialog afterwards counts as a
		/// successful connection. Otherwise the stored connection and the server box stay as they
		/// were.
		/// </summary>
		private void btnConnectToServer_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var win = new winConnectToServer();
				// The dialog is prefilled only when all three stored values are non-empty. The
				// values are pushed in from its Loaded event.
				if (!string.IsNullOrEmpty(this.Password) && !string.IsNullOrEmpty(this.UserName) &&
				    !string.IsNullOrEmpty(this.NameServer))
				{
					win.Loaded += (s,ee) =>
					{
						win.txtServerName.Text = this.NameServer;
						win.txtUserName.Text = this.UserName;
						win.txtPassword.Password = this.Password;
					};
				}
				win.ShowDialog();
				if (win.ServerName != null)
				{
					this.NameServer = win.ServerName;
					this.UserName = win.UserName;
					this.Password = win.Pass;
					this.txbServerName.Text = this.NameServer;
				}
			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Lets the user pick databases on the connected server, then rebuilds the database rows.
		/// New rows keep the checkbox defaults of ucSelectedDBInstance, because no per-database
		/// flags are set here.
		/// </summary>
		private void btnCreateDatabase_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(NameServer))
				{
					winSelectionDataBase win = new winSelectionDataBase();
					win.NameServer = NameServer;
					win.UserName = UserName;
					win.Password = Password;
					

					win.ShowDialog();
					lstSelectedDatabase = win.lstSelectedDatabase;
					// An empty pick leaves the existing rows on screen, even though
					// lstSelectedDatabase now holds the empty result.
					if (lstSelectedDatabase.Count > 0)
					{
						lstAllInstance.Items.Clear();
						foreach (string t in lstSelectedDatabase)
						{
							ucSelectedDBInstance _db = new ucSelectedDBInstance(ConstantVariable.FreeVersion, ConstantVariable.GoldVersion, ConstantVariable.SilverVersion);
							_db.txbInstaceName.Text = t;
							lstAllInstance.Items.Add(_db);
						}
					}


				}
				else
				{
					csGartevelMessageBox.Show("ابتدا به سرور متصل شوید","",MessageBoxButton.OK);
				}

			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}

		}

		/// <summary>
		/// Rebuilds the database rows from stored models and sets each row's send flags by edition
		/// and configuration. A null list leaves the panel empty, because the clear runs first.
		/// </summary>
		public void ShowDataBaseNames(List<DatabaseModel> lstNameDatabase)
		{
			try
			{
				lstAllInstance.Items.Clear();
				if (lstNameDatabase != null)
				{
					foreach (DatabaseModel t in lstNameDatabase)
					{
						var _db = new ucSelectedDBInstance(ConstantVariable.FreeVersion, ConstantVariable.GoldVersion, ConstantVariable.SilverVersion);
						_db.txbInstaceName.Text = t.TitleDatabase;


						// Free edition: the server, email and Telegram ticks are forced off, and
						// SMS keeps the row's default. Other editions take the server tick from
						// SelectedDatabase only in Gold, and take the email tick only when an
						// email configuration loads.
						if (ConstantVariable.FreeVersion)
						{
							
							_db.chkSendToserver.IsChecked = false;
							_db.chkSendToEmail.IsChecked = false;
							_db.chkSendToTelegram.IsChecked = false;

						}
						else
						{

							if (ConstantVariable.GoldVersion)
							{

								_db.chkSendToserver.IsChecked = t.SelectedDatabase;

							}
							else
							{

								_db.chkSendToserver.IsChecked = false;


							}

							// The email configuration is loaded again for each row. For example,
							// three databases cause three LoadConfig calls.
							if (new EmailClass().LoadConfig() != null)
							{

								_db.chkSendToEmail.IsChecked = t.SendToEmail;

							}
							else
							{

								_db.chkSendToEmail.IsChecked = false;

							}


							_db.chkSendToTelegram.IsChecked = t.SendToTelegram;
							_db.chkSendSMS.IsChecked = t.SendSMS;

						}
						
						// The flag is cleared only after all the checkboxes above have been set.
						_db.IsInistalState = false;
						lstAllInstance.Items.Add(_db);
					}
				}
			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}

		/// <summary>
		/// Adds one destination folder for SQL mode. A path starting with a backslash is a network
		/// share and needs credentials from WinCredentialManagement. A local path is added with no
		/// credentials.
		/// </summary>
		private void btnSelectPath_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				FolderBrowserDialogEx folderDialog = new FolderBrowserDialogEx();
				folderDialog.Description = "انتخاب مسیر :";
				folderDialog.ShowNewFolderButton = true;
				folderDialog.ShowEditBox = true;
				folderDialog.ShowFullPathInEditBox = true;
				folderDialog.RootFolder = Environment.SpecialFolder.MyComputer;

				SelectPath = null;
				if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					SelectPath = folderDialog.SelectedPath;
					
					var win = new WinCredentialManagement();
					if (folderDialog.SelectedPath.StartsWith("\\"))
					{
						win.ShowDialog();
						if (win.Completed)
						{
							// The server is the text between the leading double backslash and the
							// next backslash. For example, \\nas\backups gives Substring(2) =
							// nas\backups and IndexOf = 3, so the server is nas. A bare \\nas
							// gives -1, and Substring then throws into the catch below.
							lsbAddress.Items.Add(new DestinationModel()
							{
								SelectedPath = SelectPath,
								ServerName = folderDialog.SelectedPath.Substring(2, folderDialog.SelectedPath.Substring(2).IndexOf('\\')),
								UserName = win.txtUserName.Text,
								Password = win.txtPassword.Text,
							});
						}
					}
					else if (!string.IsNullOrEmpty(SelectPath))
					{
						lsbAddress.Items.Add(new DestinationModel()
						{
							SelectedPath = SelectPath
						});
					}
					else
					{
						csGartevelMessageBox.Show("مسیر وارد شده نا معتبر می باشد","",MessageBoxButton.OK);
					}
				}
			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}

		/// <summary>
		/// Only the first selected entry is removed, even when several are selected. The entry is
		/// removed by its index in Items.
		/// </summary>
		private void MenuDeletePath_Click_1(object sender, RoutedEventArgs e)
		{
			try
			{
				LogsDeveloperManagmentClass.CreateLogEvents("",LogsDeveloperManagmentClass.Args());
				if (lsbAddress.SelectedItems.Count > 0)
				{
					int index = lsbAddress.Items.IndexOf(lsbAddress.SelectedItem);
					lsbAddress.Items.RemoveAt(index);
				}
			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}


        /// <summary>
        /// RunNow catches its own exceptions, so this async void handler has nothing to rethrow.
        /// </summary>
        private async void btnStart_Click(object sender, RoutedEventArgs e)
        {
            await RunNow();
        }

        /// <summary>
        /// Runs the task now. The licence is checked first, then the inputs are read and checked on
        /// the UI thread. Saving, backup and sending happen on a worker thread, and history and
        /// space are updated afterwards. Any exception restores the start button and shows the
        /// message.
        /// </summary>
        private async Task RunNow()
        {
            try
            {

                bool IsSendSms = chkIsSendSms.IsChecked.GetValueOrDefault();



                // The licence result decides whether the run continues. True refreshes the cached
                // expiry. No email, expired and stopped-by-admin return silently, logging only
                // when IsSaveEventInService is on. A validation failure falls back to the cached
                // expiry. Any other result goes on to the backup.
                var isValidate = new ConnectToApi().CheckValidateEmail(ConstantVariable.Email, true);
                if (isValidate == AccesFunctionType.True)
                {

                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("ایمیل فعال و دارای اعتبار است" + DateTime.Now.ToString());
                    }
                    var expireDate = new ConnectToApi().GetExpireDate(ConstantVariable.Email);
                    if (!string.IsNullOrEmpty(expireDate))
                    {
                        // The cached expiry is only refreshed on a successful check. An empty
                        // result leaves the old file in place.
                        File.WriteAllText("C:\\BackupService\\cfg.dll", expireDate);
                    }
                }
                else if (isValidate == AccesFunctionType.NOEmail)
                {
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("ایمیل فعال نیست" + DateTime.Now.ToString());
                    }
                    return;
                }
                else if (isValidate == AccesFunctionType.EmailExpired)
                {
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("تاریخ اعتبار ایمیل به پایان رسیده است" + DateTime.Now.ToString());
                    }
                    return;
                }
                else if (isValidate == AccesFunctionType.StopUserByAdmin)
                {
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("ایمیل مجاز به استفاده از نرم افزار نیست" + DateTime.Now.ToString());
                    }
                    return;
                }
                else if (isValidate == AccesFunctionType.UnknowOccuredInValidate)
                {
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("جهت اعتبار سنجی ایمیل سیستم به اینترنت دسترسی نداشت" + DateTime.Now.ToString());
                    }

                    // Offline fallback: the first line of the cached file is parsed as a tick
                    // count, and the run goes on only while the current time is not past it. For
                    // example, a stored 100 with now at 90 continues, and with now at 110 it
                    // returns. A missing file stops the run. A non-numeric line throws into the
                    // catch.
                    if (File.Exists("C:\\BackupService\\cfg.dll"))
                    {
                        var lines = File.ReadAllLines("C:\\BackupService\\cfg.dll")[0];
                        if (DateTime.Now.Ticks <= long.Parse(lines))
                        {

                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }


                }

                // Collects the results that are reported at the end through SendJobInfo. The
                // backup classes receive it as well.
                JobInfo jobInfo = new JobInfo();
                #region تعریف متغیر 

                // Every control value is read here on the UI thread, because the worker lambda
                // below uses these local copies.
                var sourceGartevel6Path = txbPathGartevel6.Text.Trim();
                var destinationGartevel6Path = new DestinationModel
                {
                    SelectedPath = txbDestinationGartevel6.Text.Trim(),
                    ServerName = txbServer.Text.Trim(),
                    UserName = txbUserName.Text.Trim(),
                    Password = txbPassword.Text.Trim()
                };
                jobInfo.BackupPath = destinationGartevel6Path.SelectedPath;
                var taskTitle = txbTaskName.Text.Trim();
                var serverName = txbServerName.Text.Trim();
                var chkIsBackupFromGartevel = ChkIsBackupFromGartevel.IsChecked;
                if (chkIsBackupFromGartevel == true)
                {
                    jobInfo.BackupType = true;
                }
                else
                {
                    jobInfo.BackupType = false;
                }
                var chkSendToServer = chkWouldYouWantSendTOServer.IsChecked;
                var chkSendToTelegram = chkWouldYouWantSendTOTelegtram.IsChecked;
                var chkSendToEmail = chkWouldYouWantSendTOEmail.IsChecked;
                var chkSchedule = chkUseSchedule.IsChecked;
                var isSendSms = chkIsSendSms.IsChecked.GetValueOrDefault();
               
                if (chkSchedule == true)
                {
                    jobInfo.Schedule = true;
                }
                else
                {
                    jobInfo.Schedule = false;
                }
                List<DatabaseModel> selectedDatabases = null;
                if (this.lstAllInstance.Items.Count > 0)
                {
                    // Cast throws if any row is not a ucSelectedDBInstance. The null checks give a
                    // null row a null title and all flags false.
                    selectedDatabases = lstAllInstance.Items.Cast<ucSelectedDBInstance>().Select(y => new DatabaseModel()
                    {
                        TitleDatabase = y?.txbInstaceName.Text,
                        SelectedDatabase = y != null && y.chkSendToserver.IsChecked.GetValueOrDefault(),
                        SendToTelegram = y != null && y.chkSendToTelegram.IsChecked.GetValueOrDefault(),
                        SendToEmail = y != null && y.chkSendToEmail.IsChecked.GetValueOrDefault(),
                        SendSMS = y != null && y.chkSendSMS.IsChecked.GetValueOrDefault()
                    }).ToList();
                    // Per-database send flags for the job report. They are set only when rows
                    // exist, so an empty grid leaves SendDatabaseBackupModel at the JobInfo
                    // default.
                    jobInfo.SendDatabaseBackupModel = selectedDatabases.Select(m => new SendBackupModel()
                    {
                        SendToServer = m.SelectedDatabase,
                        SendToEmail = m.SendToEmail,
                        SendToTelegram = m.SendToTelegram,
                        IsSendSms = m.SendSMS

                    }).ToList();
                }
                else
                {
                    selectedDatabases = new List<DatabaseModel>();
                }
                // Entries that are not a DestinationModel turn into null here instead of throwing.
                var lstDestination = lsbAddress.Items.Cast<object>().Select(item => item as DestinationModel).ToList();
                
                #endregion

                #region ثبت نام و گرفتن پشتیبان

                // The same required-field rules as btnSave_Click. These early returns come before
                // the loading indicator is shown, so nothing needs restoring.
                if (chkIsBackupFromGartevel == true)
                {
                    if (string.IsNullOrEmpty(sourceGartevel6Path) || string.IsNullOrEmpty(destinationGartevel6Path.SelectedPath))
                    {
                        csGartevelMessageBox.Show(" .لطفا تمام موارد را وارد کنید", "", MessageBoxButton.OK);
                        return;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(serverName) || this.lstAllInstance.Items.Count == 0 || this.lsbAddress.Items.Count == 0)
                    {
                        csGartevelMessageBox.Show(" .یرای گرفتن فایل پشتیبان باید تمام موارد زیر را وارد کنید", "", MessageBoxButton.OK);
                        return;
                    }
                }



                this.LoadingGif.Visibility = Visibility.Visible;
                btnStart.Visibility = Visibility.Hidden;
				// Task.Run with an async lambda unwraps the inner task, so this await waits for
				// the whole backup body. Its exceptions come back here and reach the catch below.
				await Task.Run((async () =>
                {


                    // Settings are loaded once, and their SendReportToTelegram flag is passed to
                    // every backup and send call below.
                    var setting = new DatabaseServices().LoadSetting(true);

                    if (chkIsBackupFromGartevel.GetValueOrDefault())
                    {

                        bool isSendToServerGartevel6 = false;
                        bool isSendToEmailGartevel6 = false;
                        bool isSendToTelegramGartevel6 = false;
                        // A log entry is written and the form is saved before the backup starts,
                        // so the stored task matches what is about to run.
                        new DatabaseServices().SaveLog(false, sourceGartevel6Path, destinationGartevel6Path.SelectedPath, DateTime.Now, true, new List<SizeFileModel>(), new List<string>(), taskTitle, new List<DestinationModel>());
                      
                        new DatabaseServices().EditTask(false, this.TaskID, taskTitle, string.Empty, string.Empty, string.Empty, selectedDatabases, new List<DestinationModel>(), sourceGartevel6Path,
                            destinationGartevel6Path, chkSendToServer==true, chkSendToEmail==true, chkSendToTelegram==true, chkSchedule==true, TimeControl.GetTime(),isSendSms);
                       
                        

                        var fullname = new BackupAndCompressGartevel6().GetGartevel6BackupName(sourceGartevel6Path);
						
						
                        jobInfo.BackupName = fullname;

                        // On failure this returns an empty path. The failure message below does
                        // not stop the run, and the sends still run with that path.
                        var destinationFile = new BackupAndCompressGartevel6().BackupAndCompressFiles(sourceGartevel6Path, destinationGartevel6Path, fullname,setting.SendReportToTelegram,true,jobInfo);


                        if (string.IsNullOrEmpty(destinationFile))
                        {
                            Dispatcher.Invoke(() =>
                            {
                                csGartevelMessageBox.Show("عملیات پشتیبان گیری با شکست مواجه شد ","",MessageBoxButton.OK);
                            });
                        }
                        // A running Windows service is flagged for restart after a manual backup,
                        // in both modes.
                        if (new WindowsService().GetServiceStatus() == ServiceControllerStatus.Running)
                        {
                            ConstantVariable.ServiceRestart = true;
                        }

                        
                        // Gartevel6 mode produces a single archive, so every channel gets this
                        // one-entry list.
                        List<SendBackupModel> lstbackups = new List<SendBackupModel>() { new SendBackupModel() { ZipPath = destinationFile, BackupName = fullname, IsGartevel6 = true } };

                        // The status of each channel goes from Process to Succeded on success and
                        // stays Process on failure. An unticked channel gets NotProcess.
                        if (chkSendToServer==true)
                        {
                            jobInfo.SendBackupToServer = SendBackupStatus.Process;
                            var customMessage = new DatabaseServices().GetCustomMessage(this.TaskID);
                            var token = new DatabaseServices().GetToken(this.TaskID);

                            isSendToServerGartevel6 = new SendBackupManager().SendToServer(lstbackups, ConstantVariable.Email,setting.SendReportToTelegram,jobInfo,true, IsSendSms, customMessage, token);
                            if (isSendToServerGartevel6)
                            {
                                jobInfo.SendBackupToServer = SendBackupStatus.Succeded;
                            }
                        }
                        else
                        {
                            jobInfo.SendBackupToServer = SendBackupStatus.NotProcess;
                        }

                        if (chkSendToEmail==true)
                        {
                            jobInfo.SendBackupToEmail = SendBackupStatus.Process;
                            string text = "فایل پشتیبان را میتوانید از قسمت ضمیمه دانلود کنید";
                            isSendToEmailGartevel6 = new SendBackupManager().SendToEmail(text, lstbackups, setting.SendReportToTelegram, jobInfo, true);
                            if (isSendToEmailGartevel6)
                            {
                                jobInfo.SendBackupToEmail = SendBackupStatus.Succeded;
                            }
                        }
                        else
                        {
                            jobInfo.SendBackupToEmail = SendBackupStatus.NotProcess;
                        }

                        if (chkSendToTelegram==true)
                        {
                            jobInfo.SendBackupToTelegram = SendBackupStatus.Process;
                            isSendToTelegramGartevel6 = new SendBackupManager().SendToTelegram(new List<string>() { destinationFile }, true);
                            if (isSendToTelegramGartevel6)
                            {
                                jobInfo.SendBackupToTelegram = SendBackupStatus.Succeded;
                            }
                        }
                        else
                        {
                            jobInfo.SendBackupToTelegram = SendBackupStatus.NotProcess;
                        }
                        // In this mode a server send that succeeds shows no message. Only a
                        // failure does, unlike email and Telegram.
                        if (chkSendToServer==true)
                        {
                            if (!isSendToServerGartevel6)
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به سرور با شکست مواجه شد","",MessageBoxButton.OK);
                                });
                            }
                            
                            
                        }
                        if (chkSendToEmail==true)
                        {
                            if (!isSendToEmailGartevel6)
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به ایمیل با شکست مواجه شد", "", MessageBoxButton.OK);
                                });
                            }
                            else
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به ایمیل با موفقیت انجام شد","",MessageBoxButton.OK);
                                });
                            }
                            


                        }
                        if (chkSendToTelegram==true)
                        {

                            if (!isSendToTelegramGartevel6)
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به تلگرام با شکست مواجه شد","",MessageBoxButton.OK);
                                });
                                
                            }
                            else
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به تلگرام با موفقیت انجام شد", "", MessageBoxButton.OK);
                                });
                                
                            }
                        }

                        // The local archive is removed only after every channel has used it; with
                        // DeleteTempData off it stays at the destination path. A failed backup
                        // has no archive to remove.
                        if (ConstantVariable.DeleteTempData && !string.IsNullOrEmpty(destinationFile))
                        {
                            File.Delete(destinationFile);
                        }


                    }
                    else
                    {
                        // SQL mode: every database ends up as its own backup entry, and each
                        // channel receives only the entries flagged for it.
                        bool isSendToServer = false;
                        bool isSendToEmail = false;
                        bool isSendToTelegram = false;

						// lstDestination was read from lsbAddress before the task started, like the
						// other inputs, as the list box belongs to the UI thread.
						new DatabaseServices().SaveLog(true,null,null,DateTime.Now, true, new List<SizeFileModel>(),selectedDatabases.Select(y=>y.TitleDatabase).ToList(),taskTitle,lstDestination);

						// The Gartevel6 fields are saved blank and the Gartevel6 send flags false,
						// so the stored task keeps SQL settings only.
						new DatabaseServices().EditTask(chkIsBackupFromGartevel == false, this.TaskID, taskTitle, this.NameServer, this.UserName, this.Password, selectedDatabases, lstDestination,
                            string.Empty, new DestinationModel(), false, false, false, chkSchedule==true, TimeControl.GetTime(), isSendSms);



                        // The backups are built for the stored task under TaskID, with the current
                        // date turned into a Persian date string. Each returned entry carries its
                        // own SendToServer, SendToEmail and SendToTelegram flags.
                        var lstbackups = new BackupAndCompressSql().Create(TaskID, new PersianDate().ChangeToPersianDate(DateTime.Now),setting.SendReportToTelegram,jobInfo,true);

                        if (new WindowsService().GetServiceStatus() == ServiceControllerStatus.Running)
                        {
                            ConstantVariable.ServiceRestart = true;
                        }

                        // An empty result shows the failure message, but the three sends below
                        // still run with empty lists.
                        if (lstbackups.Count == 0)
                        {

							Dispatcher.Invoke(() =>
                            {
                                csGartevelMessageBox.Show("عملیات پشتیبان گیری با شکست مواجه شد","",MessageBoxButton.OK);
                            });
                        }
                        var customMessage = new DatabaseServices().GetCustomMessage(this.TaskID);
                        var token = new DatabaseServices().GetToken(this.TaskID);
                        // Each channel is called with the entries filtered by its flag. Telegram
                        // gets only the zip paths. For example, two backups with only the first
                        // flagged for email send one file by email.
                        isSendToServer = new SendBackupManager().SendToServer(lstbackups.Where(y => y.SendToServer).ToList(), ConstantVariable.Email,setting.SendReportToTelegram,jobInfo,true, IsSendSms, customMessage, token);
                        string text = "فایل پشتیبان را میتوانید از قسمت ضمیمه دانلود کنید";
                        isSendToEmail =new SendBackupManager().SendToEmail(text, lstbackups.Where(y => y.SendToEmail).ToList(), setting.SendReportToTelegram,jobInfo,true);
                        isSendToTelegram = new SendBackupManager().SendToTelegram(lstbackups.Where(y => y.SendToTelegram).Select(y => y.ZipPath).ToList(),true);
                        
                        // Resolved against the current working directory. Directory.Delete throws
                        // if the folder is missing, and that ends the run through the outer catch
                        // after the sends.
                        var folderName = Path.Combine(Environment.CurrentDirectory, "TempData");
                        if (ConstantVariable.DeleteTempData)
                        {
                            Directory.Delete(folderName, true);
                        }
                        // A result message appears only for channels that at least one backup
                        // asked for, so unflagged channels stay silent.
                        if (lstbackups.Any(y => y.SendToServer) == true)
                        {
                            if (!isSendToServer)
                            {
                                Dispatcher.Invoke(() =>
                                    {
                                        csGartevelMessageBox.Show("ارسال فایل به سرور با شکست مواجه شد","",MessageBoxButton.OK);
                                    });
                                
                            }
                            else
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به سرور با موفقیت انجام شد", "", MessageBoxButton.OK);
                                });

                            }
                        }
                        if (lstbackups.Any(y => y.SendToEmail) == true)
                        {
                            if (!isSendToEmail)
                            {
								Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به ایمیل با شکست مواجه شد","",MessageBoxButton.OK);
                                });
                            }
                            else
                            {
								Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به ایمیل با موفقیت انجام شد", "", MessageBoxButton.OK);
                                });

                            }
						}
                        if (lstbackups.Any(y => y.SendToTelegram) == true)
                        {
                            if (!isSendToTelegram)
                            {
								Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به تلگرام با شکست مواجه شد","",MessageBoxButton.OK);
                                });
							}
                            else
                            {
								Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به تلگرام با موفقیت انجام شد", "", MessageBoxButton.OK);
                                });

                            }
						}
					}
					// The job report is sent for both modes once all channel statuses are known.
					SendJobInfo(jobInfo);
					
					return;

				}));
				
				#endregion

				#region ذخیره لاگ

				// Back on the UI thread: the newest history row is added to the log manager's
				// list.
				var ht = new DatabaseServices().GetLastIDAddDateFromLog();
                ConstantVariable.LogManager.AddLog(new HistoryModel()
                {
                    BackupDate = ht.BackupDate,
                    HistoryID = ht.HistoryID,
                    Status = ht.Status
                });
                // Passes GetSpace minus GetRemainingSpaceUserAndPercentage for the account. For
                // example, 100 and 40 give 60.
                ConstantVariable.LogManager.GetPercentagProcessBar(new SpaceCapacityManagerClass().GetSpace(ConstantVariable.Email) - new SpaceCapacityManagerClass().GetRemainingSpaceUserAndPercentage(ConstantVariable.Email));

				#endregion


				btnStart.Dispatcher.Invoke(() =>
				{
                    this.LoadingGif.Visibility = Visibility.Hidden;
                    btnStart.Visibility = Visibility.Visible;
                });

            }
            catch (Exception ex)
            {
                // The buttons are restored here as well, so a failed run never leaves the start
                // button hidden.
                ClassExceptions.exception(ex, "");
                ActiveStartEvent = true;
                
                this.LoadingGif.Visibility = Visibility.Hidden;
                btnStart.Visibility = Visibility.Visible;
                csGartevelMessageBox.Show(ex.Message,"",MessageBoxButton.OK);
            
            }
        }
        
        /// <summary>
        /// Not awaited: the report goes out on a background task and RunNow carries on. An
        /// exception there never reaches RunNow's catch.
        /// </summary>
        private void SendJobInfo(JobInfo jobInfo)
		{
			Task.Run(() =>
			{
				var connection = new ConnectToApi();

				connection.SendJobInfo(ConstantVariable.Email, jobInfo);
			});
		}



		/// <summary>
		/// Saves the form to the stored task without running it. First the fields of the inactive
		/// mode are blanked, then the required fields are checked, and then EditTask runs only if
		/// the task exists.
		/// </summary>
		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			try
			{


				#region تعریف متغیر

				var sourceGartevel6Path = txbPathGartevel6.Text.Trim();
				var destinationGartevel6Path = new DestinationModel
				{
					SelectedPath = txbDestinationGartevel6.Text.Trim(),
					ServerName = txbServer.Text.Trim(),
					UserName = txbUserName.Text.Trim(),
					Password = txbPassword.Text.Trim()
				};
				var taskTitle = txbTaskName.Text.Trim();
				var serverName = txbServerName.Text.Trim();
				var chkSendToServer = chkWouldYouWantSendTOServer.IsChecked;
				var chkSendToTelegram = chkWouldYouWantSendTOTelegtram.IsChecked;
				var chkSendToEmail = chkWouldYouWantSendTOEmail.IsChecked;
				var chkSchedule = chkUseSchedule.IsChecked;
				var chkBackupFromGartevel = ChkIsBackupFromGartevel.IsChecked;
				#endregion

				#region تعریف پارامتر بر اساس نسخه نرم افزار
				// One entry per database row, used only to read the SMS choice below.
				var outputisSendSms = lstAllInstance.Items.Cast<ucSelectedDBInstance>().Select(y => new DatabaseModel()
				{
					SendSMS = y.chkSendSMS.IsChecked.GetValueOrDefault()
				}).ToList();

				// Gartevel6 mode takes the SMS tick from the form. SQL mode takes it from the
				// first database row, and an empty grid gives null, which is saved as false. For
				// example, rows with SMS false and true save false.
				var isSendSms = chkBackupFromGartevel.GetValueOrDefault() ? chkIsSendSms.IsChecked : outputisSendSms.FirstOrDefault()?.SendSMS;

				// The inactive mode's data is cleared before the checks below. A Gartevel6 save
				// that fails them has already lost the SQL rows and destinations.
				if (chkBackupFromGartevel.GetValueOrDefault())
				{
						this.lstAllInstance.Items.Clear();
						this.lsbAddress.Items.Clear();
						

						this.UserName = "";
						this.Password = "";
						this.NameServer = "";
					

				}
				else
				{
						// SQL mode saves no Gartevel6 source, a null destination and no Gartevel6
						// send ticks.
						sourceGartevel6Path = "";
						destinationGartevel6Path = null;
						chkSendToServer = false;
						chkSendToTelegram = false;
						chkSendToEmail = false;
				}
				#endregion

				#region تعریف متغیر نهایی
				List<DatabaseModel> selectedDatabases = null;
				List<DestinationModel> lstDestination = null;

					if (this.lstAllInstance.Items.Count > 0)
					{
						selectedDatabases = lstAllInstance.Items.Cast<ucSelectedDBInstance>().Select(y => new DatabaseModel()
						{
							TitleDatabase = y?.txbInstaceName.Text,
							SelectedDatabase = y != null && y.chkSendToserver.IsChecked.GetValueOrDefault(),
							SendToTelegram = y != null && y.chkSendToTelegram.IsChecked.GetValueOrDefault(),
							SendToEmail = y != null && y.chkSendToEmail.IsChecked.GetValueOrDefault(),
							SendSMS = y != null && y.chkSendSMS.IsChecked.GetValueOrDefault()
						}).ToList();
					}
					else
					{
						selectedDatabases = new List<DatabaseModel>();
					}
				
				// Cast throws if any entry is not a DestinationModel.
				lstDestination = lsbAddress.Items.Count > 0 ? lsbAddress.Items.Cast<DestinationModel>().ToList() : new List<DestinationModel>();


				#endregion

				#region ثبت نام و گرفتن پشتیبان

				if (chkBackupFromGartevel.GetValueOrDefault())
				{
					if (string.IsNullOrEmpty(sourceGartevel6Path) || string.IsNullOrEmpty(destinationGartevel6Path?.SelectedPath))
					{
						csGartevelMessageBox.Show(" .لطفا تمام موارد را وارد کنید", "", MessageBoxButton.OK);
						return;
					}
				}
				else
				{
					if (string.IsNullOrEmpty(serverName) || this.lstAllInstance.Items.Count == 0 || this.lsbAddress.Items.Count == 0)
					{
						csGartevelMessageBox.Show(" .یرای گرفتن فایل پشتیبان باید تمام موارد زیر را وارد کنید", "", MessageBoxButton.OK);
						return;
					}
				}

				// A schedule tick with no time blocks the save.
				if (chkSchedule.GetValueOrDefault())
				{
					if (TimeControl.GetTime() == null)
					{
						csGartevelMessageBox.Show("  .به فیلد زمانبندی زمان اختصاص دهید و یا آن را غیر فعال کنید", "", MessageBoxButton.OK);
						return;
					}
				}


				// Only an existing task is edited. An unknown TaskID shows a not-found message and
				// nothing is written.
				if (new DatabaseServices().IsExistThisTask(this.TaskID, true))
				{
					new DatabaseServices().EditTask(ChkIsBackupFromGartevel.IsChecked == false, this.TaskID, taskTitle, this.NameServer, this.UserName, this.Password, selectedDatabases, lstDestination,
						sourceGartevel6Path, destinationGartevel6Path, chkSendToServer==true, chkSendToEmail == true, chkSendToTelegram == true, chkSchedule == true, TimeControl.GetTime(), isSendSms.GetValueOrDefault());
					csGartevelMessageBox.Show("وظیفه ویرایش شد", "", MessageBoxButton.OK);
				}
				else
				{
					csGartevelMessageBox.Show("وظیفه یافت نشد", "", MessageBoxButton.OK);
				}



				#endregion

			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}

		/// <summary>
		/// Picks the Gartevel6 source folder. A folder is accepted only if it holds RAZ.DAT. A
		/// rejected folder clears the box, and a cancelled dialog leaves the box unchanged.
		/// </summary>
		private void btnSelectPathGartevel6_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				SelectPath = null;
				var fbd = new FolderBrowserDialog();
				fbd.Description = "Dialog Title";
				fbd.ShowNewFolderButton = false;
				fbd.RootFolder = Environment.SpecialFolder.MyComputer;
				var result = fbd.ShowDialog();
				// Any result other than Cancel counts as a pick here, not only OK.
				if (result!=System.Windows.Forms.DialogResult.Cancel)
				{
					if (File.Exists(fbd.SelectedPath + @"\RAZ.DAT"))
					{
						SelectPath = fbd.SelectedPath;
					}
					else
					{
						txbPathGartevel6.Text = "";
						csGartevelMessageBox.Show(" .آدرس انتخاب شده حاوی فایل های آسان نیست","",MessageBoxButton.OK);
					}
				}
				
				if (!string.IsNullOrEmpty(SelectPath))
				{
					txbPathGartevel6.Text = SelectPath;
				}
			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}

		/// <summary>
		/// Picks the Gartevel6 destination. The pick is added to lsbAddress, and the visible path
		/// box and the hidden credential boxes are then taken from the newest entry.
		/// </summary>
		private void btnSelecDestinationGartevel6_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				FolderBrowserDialogEx folderDialog = new FolderBrowserDialogEx();
				folderDialog.Description = "انتخاب مسیر";
				folderDialog.ShowNewFolderButton = true;
				folderDialog.ShowEditBox = true;
				folderDialog.ShowFullPathInEditBox = true;
				folderDialog.RootFolder = Environment.SpecialFolder.MyComputer;
				SelectPath = null;
				// Any result other than Cancel is taken as a pick, so SelectPath may hold the
				// dialog's current path.
				if (folderDialog.ShowDialog() !=System.Windows.Forms.DialogResult.Cancel)
				{
					SelectPath = folderDialog.SelectedPath;
				}
				if (!string.IsNullOrEmpty(SelectPath))
				{
					var win = new WinCredentialManagement();
					if (folderDialog.SelectedPath.StartsWith("\\"))
					{
						win.ShowDialog();
						if (win.Completed)
						{
							// The share's server name is cut out the same way as in
							// btnSelectPath_Click. A path with no backslash after the host throws
							// into the catch.
							lsbAddress.Items.Add(new DestinationModel()
							{
								SelectedPath = SelectPath,
								ServerName = folderDialog.SelectedPath.Substring(2, folderDialog.SelectedPath.Substring(2).IndexOf('\\')),
								UserName = win.txtUserName.Text,
								Password = win.txtPassword.Text,
							});
						}
						else
						{
							// Without credentials the share is not taken, and the boxes below
							// keep the destination they had.
							return;
						}
					}
					else if (!string.IsNullOrEmpty(SelectPath))
					{
						lsbAddress.Items.Add(new DestinationModel()
						{
							SelectedPath = SelectPath
						});
					}
					else
					{
						csGartevelMessageBox.Show("مسیر وارد شده نا معتبر می باشد","",MessageBoxButton.OK);
					}
					// The text box shows the picked path, and the hidden server, user and password
					// boxes take their values from the last entry in lsbAddress, which is this pick.
					txbDestinationGartevel6.Text = SelectPath;
					if (lsbAddress.Items.Count > 0)
					{
						var des = lsbAddress.Items[lsbAddress.Items.Count - 1] as DestinationModel;
						txbServer.Text = des.ServerName;
						txbUserName.Text = des.UserName;
						txbPassword.Text = des.Password;
					}
				}


			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}

		/// <summary>
		/// Switches the editor to Gartevel6 mode. Any SQL input already on the form is saved first,
		/// then the task is reloaded. Gartevel6 fields are restored only if the stored task is in
		/// Gartevel6 mode, and all SQL state is cleared in every case.
		/// </summary>
		private void ChkIsBackupFromGartevel_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				LogsDeveloperManagmentClass.CreateLogEvents("",LogsDeveloperManagmentClass.Args());

				grdBackupfromGartevel6.Visibility = Visibility.Visible;

				grdConnectToServer.Visibility = Visibility.Collapsed;
				grdSelectDatabase.Visibility = Visibility.Collapsed;
				grdSelectPath.Visibility = Visibility.Collapsed;
				if (ConstantVariable.TurnServerOff)
				{
					chkWouldYouWantSendTOServer.Visibility = Visibility.Collapsed;
				}
				if (ConstantVariable.TurnEmailOff)
				{
					chkWouldYouWantSendTOEmail.Visibility = Visibility.Collapsed;
				}
				if (ConstantVariable.TurnTelegramOff)
				{
					chkWouldYouWantSendTOTelegtram.Visibility = Visibility.Collapsed;
				}

				ChkIsBackupFromGartevel.Content = "GARTEVEL6";
				// Saving only when some SQL input exists means that switching an empty form does
				// not write to the store.
				if (!string.IsNullOrEmpty(txbServerName.Text.Trim()) || this.lstAllInstance.Items.Count > 0 ||
				    this.lsbAddress.Items.Count > 0)
				{
					EditTask();
				}

				// This save happens before the read, so GetTask sees the values that were just
				// written. A null task throws into the catch.
				var task = new DatabaseServices().GetTask(TaskID, null);
				if (task.IsBackupFromSql == false)
				{
					chkWouldYouWantSendTOEmail.IsChecked = task.Gartevel6SendTOEmail;
					chkWouldYouWantSendTOServer.IsChecked = task.Gartevel6SendTOServer;
					chkWouldYouWantSendTOTelegtram.IsChecked = task.Gartevel6SendToTelegram;
					txbDestinationGartevel6.Text = task.DestinationPathBackupFromApp?.SelectedPath;
					txbServer.Text = task.DestinationPathBackupFromApp?.ServerName;
					txbUserName.Text = task.DestinationPathBackupFromApp?.UserName;
					txbPassword.Text = task.DestinationPathBackupFromApp?.Password;
					txbPathGartevel6.Text = task.SourcePathBackupFromApp;
					chkUseSchedule.IsChecked = task.HasSchedule;
					if (task.ScheduleTime != null)
					{
						TimeControl.SetTime(task.ScheduleTime);
					}
					// The SQL connection, the database rows and the destinations are cleared, so
					// nothing from SQL mode is carried into a Gartevel6 save.
					txbServerName.Text = "";
					lstAllSelectedDatabase.Items.Clear();
					lsbAddress.Items.Clear();
					lstSelectedDatabase = new List<string>();
					lstAllInstance.Items.Clear();
					UserName = "";
					NameServer = "";
					Password = "";
				}
				else
				{
					// The stored task is in SQL mode, so the form starts blank in Gartevel6 mode,
					// including the schedule time.
					chkWouldYouWantSendTOEmail.IsChecked = false;
					chkWouldYouWantSendTOServer.IsChecked = false;
					chkWouldYouWantSendTOTelegtram.IsChecked = false;
					txbDestinationGartevel6.Text = "";
					txbPathGartevel6.Text = "";
					chkUseSchedule.IsChecked = false;
					TimeControl.ClearTime();
					txbServerName.Text = "";
					lstAllSelectedDatabase.Items.Clear();
					lsbAddress.Items.Clear();
					lstSelectedDatabase = new List<string>();
					lstAllInstance.Items.Clear();
					UserName = "";
					NameServer = "";
					Password = "";
				}
			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}

		/// <summary>
		/// Writes the current form to the stored task without any checks. The mode-switch handlers
		/// call it to keep what was entered before they reload. The server name comes from the text
		/// box, not from NameServer.
		/// </summary>
		private void EditTask()
		{
			#region تعریف متغیر

			var sourceGartevel6Path = txbPathGartevel6.Text.Trim();
			var destinationGartevel6Path = new DestinationModel
			{
				SelectedPath = txbDestinationGartevel6.Text.Trim(),
				ServerName = txbServer.Text.Trim(),
				UserName = txbUserName.Text.Trim(),
				Password = txbPassword.Text.Trim()
			};
			var taskTitle = txbTaskName.Text.Trim();
			var serverName = txbServerName.Text.Trim();
			var chkSendToServer = chkWouldYouWantSendTOServer.IsChecked;
			var chkSendToTelegram = chkWouldYouWantSendTOTelegtram.IsChecked;
			var chkSendToEmail = chkWouldYouWantSendTOEmail.IsChecked;
			var chkSchedule = chkUseSchedule.IsChecked;
			var chkBackupFromGartevel = ChkIsBackupFromGartevel.IsChecked;

			#region تعریف متغیر نهایی
			List<DatabaseModel> selectedDatabases = null;
			List<DestinationModel> lstDestination = null;

			if (this.lstAllInstance.Items.Count > 0)
			{
				selectedDatabases = lstAllInstance.Items.Cast<ucSelectedDBInstance>().Select(y => new DatabaseModel()
				{
					TitleDatabase = y?.txbInstaceName.Text,
					SelectedDatabase = y != null && y.chkSendToserver.IsChecked.GetValueOrDefault(),
					SendToTelegram = y != null && y.chkSendToTelegram.IsChecked.GetValueOrDefault(),
					SendToEmail = y != null && y.chkSendToEmail.IsChecked.GetValueOrDefault(),
					SendSMS = y != null && y.chkSendSMS.IsChecked.GetValueOrDefault()
				}).ToList();
			}
			else
			{
				selectedDatabases = new List<DatabaseModel>();
			}

			lstDestination = lsbAddress.Items.Count > 0 ? lsbAddress.Items.Cast<DestinationModel>().ToList() : new List<DestinationModel>();


			#endregion


			#endregion

			var isSendSms = chkIsSendSms.IsChecked.GetValueOrDefault();

			// The first argument is the raw state of the mode checkbox, unlike the other EditTask
			// calls in this file.
			new DatabaseServices().EditTask(ChkIsBackupFromGartevel.IsChecked.GetValueOrDefault(), this.TaskID, taskTitle, serverName, this.UserName, this.Password, selectedDatabases, lstDestination,
					sourceGartevel6Path, destinationGartevel6Path, chkSendToServer==true, chkSendToEmail==true, chkSendToTelegram==true, chkSchedule == true, TimeControl.GetTime(),isSendSms);

		}
		
		/// <summary>
		/// Switches the editor to SQL mode. Any Gartevel6 input is saved first, then the task is
		/// reloaded. The connection, database rows and destinations are rebuilt only if the stored
		/// task is in SQL mode. Otherwise everything is blanked.
		/// </summary>
		private void ChkIsBackupFromGartevel_Unchecked(object sender, RoutedEventArgs e)
		{
			try
			{
				LogsDeveloperManagmentClass.CreateLogEvents("",LogsDeveloperManagmentClass.Args());


				grdBackupfromGartevel6.Visibility = Visibility.Collapsed;
				grdConnectToServer.Visibility = Visibility.Visible;
				grdSelectDatabase.Visibility = Visibility.Visible;
				grdSelectPath.Visibility = Visibility.Visible;
				ChkIsBackupFromGartevel.Content = "SQL SERVER";
				// Only a non-empty Gartevel6 source or destination triggers the save before the
				// reload.
				if (!string.IsNullOrEmpty(txbPathGartevel6.Text.Trim()) || !string.IsNullOrEmpty(txbDestinationGartevel6.Text.Trim()))
				{
					EditTask();
				}
				// A null task throws at the IsBackupFromSql check into the catch.
				var task = new DatabaseServices().GetTask(TaskID, null);
				if (task.IsBackupFromSql == true)
				{


					chkWouldYouWantSendTOEmail.IsChecked = false;
					chkWouldYouWantSendTOServer.IsChecked = false;
					chkWouldYouWantSendTOTelegtram.IsChecked = false;
					txbDestinationGartevel6.Text = "";
					txbPathGartevel6.Text = "";
					chkUseSchedule.IsChecked = task.HasSchedule;
					if (task.ScheduleTime != null)
					{
						TimeControl.SetTime(task.ScheduleTime);
					}
					txbServerName.Text = task?.ServerInfo?.ServerName;
					// The rows are appended without clearing lstAllInstance first, so they add to
					// any rows already on the panel.
					if (task.DatabaseList != null)
					{
						foreach (var t in task.DatabaseList)
						{
							ucSelectedDBInstance _db = new ucSelectedDBInstance(ConstantVariable.FreeVersion, ConstantVariable.GoldVersion, ConstantVariable.SilverVersion);
							_db.txbInstaceName.Text = t.TitleDatabase;
							_db.chkSendToserver.IsChecked = t.SelectedDatabase;
							_db.chkSendToEmail.IsChecked = t.SendToEmail;
							_db.chkSendToTelegram.IsChecked = t.SendToTelegram;
                            _db.chkSendSMS.IsChecked = t.SendSMS;
							lstAllInstance.Items.Add(_db);
						}

						// Kept in step with the rows just added. A task with no database list
						// leaves lstSelectedDatabase unchanged.
						lstSelectedDatabase = task.DatabaseList
							.Select(y => y.TitleDatabase).ToList();
					}

					this.UserName = task?.ServerInfo?.UserName;
					this.Password = task?.ServerInfo?.Password;

					NameServer = task?.ServerInfo?.ServerName;


					// As with the rows, the destinations are appended without clearing lsbAddress
					// first.
					if (task.DestinationList != null)
					{
						foreach (var t in task.DestinationList)
						{
							lsbAddress.Items.Add(new DestinationModel()
							{
								SelectedPath = t.SelectedPath,
								ServerName = t.ServerName,
								UserName = t.UserName,
								Password = t.Password
							});
						}
					}
				}
				else
				{
					// The stored task is in Gartevel6 mode, so the SQL side starts empty and the
					// schedule is cleared.
					chkWouldYouWantSendTOEmail.IsChecked = false;
					chkWouldYouWantSendTOServer.IsChecked = false;
					chkWouldYouWantSendTOTelegtram.IsChecked = false;
					txbDestinationGartevel6.Text = "";
					txbPathGartevel6.Text = "";
					chkUseSchedule.IsChecked = false;
					TimeControl.ClearTime();
					txbServerName.Text = "";
					lstAllSelectedDatabase.Items.Clear();
					lsbAddress.Items.Clear();
					lstSelectedDatabase = new List<string>();
					lstAllInstance.Items.Clear();
					UserName = "";
					NameServer = "";
					Password = "";
				}
				
			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}

		}

		/// <summary>
		/// The shared time picker is added only here, and the Unchecked handler clears it again.
		/// Checked fires only on a change, so the picker is never given two parents.
		/// </summary>
		private void chkUseSchedule_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				dkpSelectedTime.Children.Add(TimeControl);
				stkpDate.Visibility = Visibility.Visible;
				stkpTimeInfo.Visibility = Visibility.Visible;
			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}

		/// <summary>
		/// Unticking removes the picker and clears its time, so ticking again starts with no time
		/// set.
		/// </summary>
		private void chkUseSchedule_Unchecked(object sender, RoutedEventArgs e)
		{
			try
			{
				LogsDeveloperManagmentClass.CreateLogEvents("",LogsDeveloperManagmentClass.Args());


				dkpSelectedTime.Children.Clear();
				TimeControl.ClearTime();
				stkpDate.Visibility = Visibility.Collapsed;
				stkpTimeInfo.Visibility = Visibility.Collapsed;
			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}

		}

		/// <summary>
		/// A server tick needs a network connection. In the free edition a message is shown, and
		/// this handler itself does not change IsChecked.
		/// </summary>
		private void chkWouldYouWantSendTOServer_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (new NetworkClass().IsConnectNetwork())
				{
					if (ConstantVariable.FreeVersion)
					{
						csGartevelMessageBox.Show("انتقال به سرور در نسخه برنزی ممکن نیست","",MessageBoxButton.OK);
					}
					else
					{
						// The box is already ticked, so this assignment raises no new event.
						this.chkWouldYouWantSendTOServer.IsChecked = true;
					}

				}
				else
				{
					csGartevelMessageBox.Show( " .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);
				}

			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}
		/// <summary>
		/// An email tick needs the network and a saved email configuration. Without a configuration
		/// the box is unticked, which raises ChkWouldYouWantSendTOEmail_OnUnchecked and shows its
		/// message about entering an email first.
		/// </summary>
		private void chkWouldYouWantSendTOEmail_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				LogsDeveloperManagmentClass.CreateLogEvents("",LogsDeveloperManagmentClass.Args());

				if (new NetworkClass().IsConnectNetwork())
				{
					if (ConstantVariable.FreeVersion)
					{
						csGartevelMessageBox.Show("انتقال به ایمیل در نسخه برنزی ممکن نیست","",MessageBoxButton.OK);
					}
					else
					{
						var email = new EmailClass().LoadConfig();
						if (email == null)
						{
							this.chkWouldYouWantSendTOEmail.IsChecked = false;
						}
						else
						{
							this.chkWouldYouWantSendTOEmail.IsChecked = true;

						}

					}

				}
				else
				{
					csGartevelMessageBox.Show( " .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);

				}


			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}
		/// <summary>
		/// A Telegram tick needs the network and a working Telegram connection. If there is none
		/// the box is unticked, and the Unchecked handler then shows its message about connecting
		/// first.
		/// </summary>
		private void chkWouldYouWantSendTOTelegtram_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				LogsDeveloperManagmentClass.CreateLogEvents("",LogsDeveloperManagmentClass.Args());

				if (new NetworkClass().IsConnectNetwork())
				{
					if (ConstantVariable.FreeVersion)
					{
						csGartevelMessageBox.Show("انتقال به تلگرام در نسخه برنزی ممکن نیست","",MessageBoxButton.OK);

					}
					else
					{
						var IsExistTelegramApi = new ConnectionTelegram().IsConnectTelegram();
						if (!(IsExistTelegramApi))
						{
							this.chkWouldYouWantSendTOTelegtram.IsChecked = false;

						}
						else
						{
							this.chkWouldYouWantSendTOTelegtram.IsChecked = true;

						}


					}
				}
				else
				{
					csGartevelMessageBox.Show( " .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);

				}


			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}

		/// <summary>
		/// Unticking the server box also unticks SMS, because chkIsSendSms_Checked allows SMS only
		/// while the server box is ticked.
		/// </summary>
		private void ChkWouldYouWantSendTOServer_OnUnchecked(object sender, RoutedEventArgs e)
		{
			try
			{
				LogsDeveloperManagmentClass.CreateLogEvents("",LogsDeveloperManagmentClass.Args());

				if (new NetworkClass().IsConnectNetwork())
				{
					if (ConstantVariable.FreeVersion)
					{
						csGartevelMessageBox.Show("انتقال به تلگرام در نسخه برنزی ممکن نیست","",MessageBoxButton.OK);
					}
					else
					{
						this.chkWouldYouWantSendTOServer.IsChecked = false;
                        this.chkIsSendSms.IsChecked = false;

					}

				}
				else
				{
					csGartevelMessageBox.Show( " .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);

				}
			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}
		/// <summary>
		/// With no email configuration, the unticking handler shows the configure-email message.
		/// When a configuration exists, the assignment below only sets the value it already has.
		/// </summary>
		private void ChkWouldYouWantSendTOEmail_OnUnchecked(object sender, RoutedEventArgs e)
		{
			try
			{
				LogsDeveloperManagmentClass.CreateLogEvents("",LogsDeveloperManagmentClass.Args());

				if (new NetworkClass().IsConnectNetwork())
				{
					if (ConstantVariable.FreeVersion)
					{
						csGartevelMessageBox.Show("انتقال به تلگرام در نسخه برنزی ممکن نیست", "", MessageBoxButton.OK);
					}
					else
					{
						var email = new EmailClass().LoadConfig();
						if (email == null)
						{
							csGartevelMessageBox.Show(" .ابتدا از منوی تنظیمات، ایمیل خود را وارد کنید", "", MessageBoxButton.OK);

						}
						else
						{
							this.chkWouldYouWantSendTOEmail.IsChecked = false;

						}
					}
				}
				else
				{
					csGartevelMessageBox.Show( " .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);

				}
			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}
		/// <summary>
		/// The same pattern as the email handler, based on the Telegram connection check. When it
		/// fails, the user sees the connect-first message.
		/// </summary>
		private void ChkWouldYouWantSendTOTelegtram_OnUnchecked(object sender, RoutedEventArgs e)
		{
			try
			{
				LogsDeveloperManagmentClass.CreateLogEvents("",LogsDeveloperManagmentClass.Args());

				if (new NetworkClass().IsConnectNetwork())
				{
					if (ConstantVariable.FreeVersion)
					{
						csGartevelMessageBox.Show("انتقال به تلگرام در نسخه برنزی ممکن نیست","",MessageBoxButton.OK);
					}
					else
					{

						var IsExistTelegramApi = new ConnectionTelegram().IsConnectTelegram();
						if (!(IsExistTelegramApi))
						{
							csGartevelMessageBox.Show(" .ابتدا از منوی تنظیمات،به تلگرام متصل شوید", "", MessageBoxButton.OK);

						}
						else
						{
							this.chkWouldYouWantSendTOTelegtram.IsChecked = false;

						}
					}

				}
				else
				{
					csGartevelMessageBox.Show( " .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);

				}


			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

			}
		}

        /// <summary>
        /// The value is already false when this runs, so the assignment raises no further event.
        /// </summary>
        private void chkIsSendSms_Unchecked(object sender, RoutedEventArgs e)
        {
            chkIsSendSms.IsChecked = false;
            
        }

        /// <summary>
        /// SMS is tied to sending to the server. Ticking SMS while the server box is off unticks it
        /// straight away and tells the user why.
        /// </summary>
        private void chkIsSendSms_Checked(object sender, RoutedEventArgs e)
        {
            if (chkWouldYouWantSendTOServer.IsChecked.GetValueOrDefault())
            {
                chkIsSendSms.IsChecked = true;
            }
            else
            {
                chkIsSendSms.IsChecked = false;
                csGartevelMessageBox.Show( " جهت ارسال پیامک باید تیک ارسال به سرور زده شده باشد","",MessageBoxButton.OK);
            }

        }

        /// <summary>
        /// The custom message window opens only for a task that exists in the store. Errors are
        /// logged but not shown.
        /// </summary>
        private void btnCustomMessage_Click(object sender, RoutedEventArgs e)
        {
	        try
	        {
		        if (new DatabaseServices().IsExistThisTask(this.TaskID, true))
		        {
			        winCustomMessage win = new winCustomMessage(TaskID);

			        win.WindowStartupLocation = WindowStartupLocation.CenterScreen;

			        win.ShowDialog();
		        }
	        }
	        catch (Exception ex)
	        {
		        ClassExceptions.exception(ex, "");
	        }
        }
    }

}
