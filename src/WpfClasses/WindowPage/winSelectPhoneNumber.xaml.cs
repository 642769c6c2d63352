/*
 * Verifies a mobile number by SMS before storing it. Receive Code checks connectivity and texts a
 * five-character code. It then remembers that code and the number in public fields. Save compares
 * the typed code with the remembered one and stores the number captured at send time, not the
 * box's current text. Typing is limited to digits, and copy, cut and paste are blocked in the
 * number box.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using JallaTia.WpfClasses.Services;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.Classes;

namespace JallaTia.WpfClasses.WindowPage
{
    /// <summary>
    /// Interaction logic for winSelectPhoneNumber.xaml
    /// </summary>
    public partial class winSelectPhoneNumber : Window
    {
        public winSelectPhoneNumber()
        {
            InitializeComponent();
        }

        private void txtPhoneNumber_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());

                if (e.Command == ApplicationCommands.Copy ||
                     e.Command == ApplicationCommands.Cut ||
                     e.Command == ApplicationCommands.Paste)
                {
                    // Marking these commands handled cancels copy, cut and paste in the box, so
                    // text can only arrive through typing, which PreviewTextInput filters.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        /// <summary>
        /// Both fields stay null until a send succeeds, and a later successful send overwrites
        /// them.
        /// </summary>
        public string serialnumber;
        public string FirsPhoneNumberValid;
        private void btnReceiveCode_Click(object sender, RoutedEventArgs e)
        {
            NetworkClass networkClass = new NetworkClass();
            if (networkClass.IsConnectNetwork() != true)
            {
                csGartevelMessageBox.Show(" .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);
                return;
            }

            if (string.IsNullOrEmpty(txtPhoneNumber.Text))
            {
                csGartevelMessageBox.Show("شماره تلفن همراه را وارد کنید", "", MessageBoxButton.OK);
                return;
            }

            Guid newSerialnumber = Guid.NewGuid();
            // The code is the first five characters of a new Guid's default string, which are
            // lowercase hex digits such as "3f2a9".
            string number = newSerialnumber.ToString().Substring(0, 5);

            ConnectToApi connectToApi = new ConnectToApi();
            string result = connectToApi.SendSms(" شماره سریال جهت ثبت شماره موبایل در بکاپ منیجر:   " + number, txtPhoneNumber.Text, true);

            // A null or empty reply counts as a failed send. No message is shown, and the fields
            // keep any earlier code and number.
            if (string.IsNullOrEmpty(result))
            {
                return;
            }

            serialnumber = number;
            FirsPhoneNumberValid = txtPhoneNumber.Text;

        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtRegistryCode.Text))
            {
                csGartevelMessageBox.Show(" .لطفا کد اعتبار سنجی را وارد نمایید ", "", MessageBoxButton.OK);
                return;
            }

            // The comparison ignores case and surrounding spaces, so "3F2A9 " matches "3f2a9". A
            // null code is compared as "".
            if ((string.Equals(txtRegistryCode.Text.ToLower().Trim(), (serialnumber ?? "").ToLower().Trim(), StringComparison.CurrentCultureIgnoreCase)))
            {
                SmsClass smsClass = new SmsClass();
                smsClass.SaveOrEditSmsConfig(FirsPhoneNumberValid);
                this.Close();
            }
            else
            {
                csGartevelMessageBox.Show(" .کد وارد شده با کد ارسالی مغایرت دارد ", "", MessageBoxButton.OK);
                return;
            }
        }

        private void txtPhoneNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of non-digits, so true means reject. For example "5"
            // passes, while "a" is blocked and a message is shown.
            bool isValid = Regex.IsMatch(e.Text, @"[^0-9]+");
            if (isValid)
            {
                csGartevelMessageBox.Show("مقدار عددی وارد کنید", "", MessageBoxButton.OK);
            }
            e.Handled = isValid;
        }
    }
}
