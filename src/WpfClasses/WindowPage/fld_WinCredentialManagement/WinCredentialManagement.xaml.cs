/*
 * Asks for a user name and a password and reports through the public Completed field whether the
 * user confirmed with both filled in; the window stores neither value itself, so the opener reads
 * the fields and Completed after it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JallaTia.WpfClasses.GartevelMessageBox;

namespace JallaTia.WpfClasses.WindowPage.fld_WinCredentialManagement
{
    /// <summary>
    /// Interaction logic for WinCredentialManagement.xaml
    /// </summary>
    public partial class WinCredentialManagement : Window
    {
        public bool Completed;
        public WinCredentialManagement()
        {
            Completed = false;
            InitializeComponent();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // If either field is empty, the window stays open with a message and Completed stays
            // false.
            if (String.IsNullOrEmpty(txtUserName.Text) || String.IsNullOrEmpty(txtPassword.Text))
            {
                csGartevelMessageBox.Show("لطفا نام کاربری و رمز عبور را وارد نمایید", "");
            }
            else
            {
                this.Close();
                Completed = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Completed = false;
            this.Close();
        }
    }
}
