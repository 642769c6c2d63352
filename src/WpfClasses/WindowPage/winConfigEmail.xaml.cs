/*
 * Configures the email account used as a sender. The address is the typed local part plus the text
 * of EmailSecondPart, and the password comes from a password box. Check sends a test mail from
 * that address to itself. Save sends the same test and stores the config only if it succeeds.
 * Delete clears the fields and removes the stored config. On opening, LoadWindow fills the local
 * part and password from any stored config.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JallaTia.WpfClasses.WindowPage
{
    /// <summary>
    /// Interaction logic for winConfigEmail.xaml
    /// </summary>
    public partial class winConfigEmail : Window
    {
        public winConfigEmail()
        {
            InitializeComponent();
            LoadWindow();
        }

        private void btnCheckValidation_Click(object sender, RoutedEventArgs e)
        {
            EmailClass emailClass = new EmailClass();
            // The two control texts are joined with nothing inserted between them, so the
            // separator between local part and domain has to come from one of the controls' own
            // text.
            string senderAddress = txbYourEmail.Text + EmailSecondPart.Text;

            bool isEmailSyntaxValid = emailClass.IsValid(senderAddress);

            if (!isEmailSyntaxValid)
            {
                MessageBox.Show("آدرس یکی از ایمیل ها درست نیست");
                return;
            }
            // The same address goes in as both of the first two arguments, so the test message is
            // sent by the account to itself.
            bool result = emailClass.AllowLessSecureGmail(senderAddress, senderAddress, "GartevelBackupManager", "Check Valid Email Config From BackupManager Application.", txbPassword.Password);
            if (result)
            {
                csGartevelMessageBox.Show(" .ایمیل اعتبارسنجی با موفقیت ارسال شد", "", MessageBoxButton.OK);
            }
            else
            {
                csGartevelMessageBox.Show("ارسال با شکست مواجه شد.آدرس  و کلمه عبور را بررسی کنید ", "", MessageBoxButton.OK);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            EmailClass emailClass = new EmailClass();
            string senderAddress = txbYourEmail.Text + EmailSecondPart.Text;

            bool isEmailSyntaxValid = emailClass.IsValid(senderAddress);

            if (!isEmailSyntaxValid)
            {
                csGartevelMessageBox.Show("آدرس یکی از ایمیل ها درست نیست", "", MessageBoxButton.OK);
                return;
            }

            // Save sends the same test mail first and stores the password and address only if it
            // succeeds, so a failed send leaves the stored config unchanged; a failed store is
            // reported as a failed save.
            bool result = emailClass.AllowLessSecureGmail(senderAddress, senderAddress, "BackupManager", "Check Valid Email Config From BackupManager Application.", txbPassword.Password);
            if (result && emailClass.SaveOrEditConfig(txbPassword.Password, senderAddress, senderAddress))
            {
                csGartevelMessageBox.Show(" .ذخیره سازی موفقیت آمیز بود", "", MessageBoxButton.OK);
                // The window closes only on a successful save, so after a failure the user can
                // correct the fields and try again.
                this.Close();
            }
            else
            {
                csGartevelMessageBox.Show("ذخیره با شکست مواجه شد.آدرس  ، کلمه عبور و مقصد را بررسی کنید ", "", MessageBoxButton.OK);
            }
        }

        public void LoadWindow()
        {
            try
            {
                EmailClass emailClass = new EmailClass();
                Models.EmailModel emailModel = emailClass.LoadConfig();

                // LoadConfig returning null means nothing is stored, and the window stays blank.
                if (emailModel == null)
                {
                    return;
                }

                string[] senderAddress = emailModel.SenderAddress.Split('@');
                txbYourEmail.Text = senderAddress[0];
                txbPassword.Password = emailModel.Password;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }

        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            txbYourEmail.Text = "";
            txbPassword.Password = "";
            txbYourEmail.Text = "";
            EmailClass emailClass = new EmailClass();
            // The fields are cleared before the stored config is removed, and nothing reloads them
            // afterwards.
            emailClass.RemoveConfig();
        }

        private void btnShow_Click(object sender, RoutedEventArgs e)
        {
            // Shows the current contents of the password box as plain text in a message box.
            csGartevelMessageBox.Show(txbPassword.Password, "", MessageBoxButton.OK);
        }
    }
}
