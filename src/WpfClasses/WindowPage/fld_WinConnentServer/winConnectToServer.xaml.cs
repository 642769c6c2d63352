/*
 * Collects a server name, user name and password, checks them with
 * ConnectToServerClass.IsValidServer, and hands them back through the public UserName, Pass and
 * ServerName properties, which the opener reads after the window closes. Save-and-close fills
 * those properties only when the check passes and then closes the window; otherwise it shows a
 * message and stays open. Test connection runs the same check without storing anything or closing,
 * and it first requires all three fields to be non-empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;

namespace JallaTia.WpfClasses.WindowPage.fld_WinConnentServer
{
    /// <summary>
    /// Interaction logic for winConnectToServer.xaml
    /// </summary>
    public partial class winConnectToServer : Window
    {
        public string UserName { get; set; }
        public string Pass { get; set; }
        public string ServerName { get; set; }

        public winConnectToServer()
        {
            InitializeComponent();
        }

        private void btnSaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            ConnectToServerClass cts = new ConnectToServerClass();
            try
            {
                // Both credentials are cleared before the check, so a failed attempt leaves them
                // empty; ServerName is not cleared and keeps any earlier value.
                Pass = UserName = "";
                UserName = "";
                // Unlike the test button, this handler makes no emptiness check; the raw field
                // values go straight to IsValidServer.
                if (cts.IsValidServer(txtServerName.Text, txtUserName.Text, txtPassword.Password))
                {
                    UserName = txtUserName.Text;
                    Pass = txtPassword.Password;
                    ServerName = txtServerName.Text;
                    this.Close();
                }
                else
                {
                    csGartevelMessageBox.Show(" .به سرور متصل نشدید", "");
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes without touching the properties, so they keep whatever the last save
                // attempt left in them.
                this.Close();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnTestConnection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(txtServerName.Text) && !String.IsNullOrEmpty(txtUserName.Text) && !String.IsNullOrEmpty(txtPassword.Password))
                {
                    ConnectToServerClass cts = new ConnectToServerClass();
                    if (cts.IsValidServer(txtServerName.Text, txtUserName.Text, txtPassword.Password))
                    {
                        csGartevelMessageBox.Show(" .اتصال موفقیت آمیز بود", "");
                    }
                    else
                    {
                        csGartevelMessageBox.Show(" .اتصال با شکست موجه شد", "");
                    }
                }
                else
                {
                    csGartevelMessageBox.Show(" .نام کاربری، نام سرور و پسورد را وارد کنید", "");
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }
    }
}
