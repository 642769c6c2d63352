/*
 * Edits the stored messenger config: phone number, api id and hash code. The constructor loads the
 * config and shows the number in local form, turning a "0098" prefix into "0". Save turns a
 * leading "0" back into "0098" before storing. Typing in the number box is limited to digits, and
 * copy, cut and paste are blocked. Errors are passed to ClassExceptions.exception.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using JallaTia.Classes;

namespace JallaTia.WpfClasses.WindowPage
{
    /// <summary>
    /// Interaction logic for winSetTellNumber.xaml
    /// </summary>
    public partial class winSetTellNumber : Window
    {
        public winSetTellNumber()
        {
            InitializeComponent();

            try
            {
                TelegramDbConfig telegramDbconfig = new TelegramDbConfig();
                TelegramConfig telegramConfig = telegramDbconfig.LoadConfig();

                // With no stored config, all three boxes stay empty.
                if (telegramConfig != null)
                {
                    // Substring(4) drops the four-character prefix, so "00989121234567" is shown
                    // as "09121234567". Other numbers are shown as stored.
                    if (telegramConfig.PhoneNumber.StartsWith("0098"))
                    {
                        string number = "0" + telegramConfig.PhoneNumber.Substring(4);
                        txbSelectTellNumber.Text = number;
                    }
                    else
                    {
                        txbSelectTellNumber.Text = telegramConfig.PhoneNumber;
                    }
                    txbApiId.Text = telegramConfig.ApiId;
                    txbHashCode.Text = telegramConfig.HashCode;

                }
            }
            catch (Exception ex)
            {

                ClassExceptions.exception(ex);
            }

        }

        private void txbSelectTellNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                Regex regex = new Regex("[^0-9]+");
                // The pattern matches one or more non-digits. Such input is blocked silently,
                // without a message.
                e.Handled = regex.IsMatch(e.Text);
            }
            catch (Exception ex)
            {

                ClassExceptions.exception(ex);
            }

        }

        /// <summary>
        /// Stores the number with the messenger's api id and hash code; a leading "0" is stored as
        /// "0098", the reverse of what the constructor shows.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var number = txbSelectTellNumber.Text.Trim();
                if (string.IsNullOrEmpty(number))
                {
                    csGartevelMessageBox.Show("شماره تلفن همراه را وارد کنید", "", MessageBoxButton.OK);
                    return;
                }
                if (number.StartsWith("0"))
                {
                    // For example "09121234567" becomes "00989121234567". A number without a
                    // leading "0" is stored as typed.
                    number = "0098" + number.Substring(1);
                }
                // The hash code and api id are trimmed but not checked for emptiness.
                new TelegramDbConfig().SaveConfig(txbHashCode.Text.Trim(), txbApiId.Text.Trim(), number);
                csGartevelMessageBox.Show("تنظیمات ذخیره شد", "", MessageBoxButton.OK);
                // If any step above throws, the catch only passes the exception to
                // ClassExceptions.exception, and the window stays open without a success message.
                this.Close();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        private void txbSelectTellNumber_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());

                if (e.Command == ApplicationCommands.Copy ||
                     e.Command == ApplicationCommands.Cut ||
                     e.Command == ApplicationCommands.Paste)
                {
                    // Handling these commands cancels them, so only filtered typing reaches the
                    // number box.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }
    }
}
