/*
 * Lets the user choose the channels a send goes to (server, email, Telegram and SMS) and keeps
 * each checkbox in step with a public flag. The constructor hides boxes according to the
 * ConstantVariable switches and the edition flags it is given. Each Checked handler checks network
 * access and the edition or configuration before it lets the box stay ticked and sets its flag. A
 * refusal unticks the box in code, which raises that box's Unchecked handler, and that handler
 * clears the flag. SMS depends on the server box: unticking the server box also unticks SMS, and
 * SMS cannot be ticked while the server box is unticked.
 */
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JallaTia.WpfClasses.UserControls
{
    /// <summary>
    /// Interaction logic for ucSelectedDBInstance.xaml
    /// </summary>
    public partial class ucSelectedDBInstance : UserControl
    {
        /// <summary>
        /// Edition flag from the constructor. The server, Telegram and email Checked handlers
        /// refuse to send while it is true, and the Telegram Unchecked handler branches on it.
        /// </summary>
        private Boolean _FreeVersionversion;
        private Boolean _GoldVersuin;
        private Boolean _SilverVersion;

        /// <summary>
        /// Channel flags that follow the checkboxes. Each is set true only by its Checked handler
        /// after its checks pass, and set false by its Unchecked handler, which also runs after
        /// every refusal.
        /// </summary>
        public bool SendServer = false;
        public bool SendEmail = false;
        public bool SendSMS = false;
        public bool SendTelegram = false;
        public bool IsInistalState = true;
        public ucSelectedDBInstance(Boolean freeVersion, Boolean IsGoldVersion, Boolean IsSilverVersion)
        {
            InitializeComponent();
            // Hidden keeps the box's layout space. These switches and the edition checks below
            // only ever hide boxes, so a box hidden by any one of them stays hidden.
            if (ConstantVariable.TurnServerOff)
                chkSendToserver.Visibility = Visibility.Hidden;
            if (ConstantVariable.TurnEmailOff)
                chkSendToEmail.Visibility = Visibility.Hidden;
            if (ConstantVariable.TurnTelegramOff)
                chkSendToTelegram.Visibility = Visibility.Hidden;
            // The SMS box is not hidden on any path here. It is blocked instead by the server rule
            // in its Checked handler.
            if (freeVersion==true)
            {
                chkSendToserver.Visibility = Visibility.Hidden;
                chkSendToEmail.Visibility = Visibility.Hidden;
                chkSendToTelegram.Visibility = Visibility.Hidden;
            }
            else if (IsSilverVersion == true)
                chkSendToserver.Visibility = Visibility.Hidden;
            this._FreeVersionversion = freeVersion;
            this._GoldVersuin = IsGoldVersion;
            this._SilverVersion = IsSilverVersion;
        }
        /// <summary>
        /// SendServer becomes true only when the network is reachable, the edition is not free, and
        /// ConstantVariable.GoldVersion is true. When refused, the box is unchecked as well, so
        /// IsChecked and SendServer stay in step.
        /// </summary>
        private void chkSendToserver_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                // A new NetworkClass is made on every tick, so connectivity is tested when the box
                // is ticked, not when the control was built.
                if (new NetworkClass().IsConnectNetwork())
                {
                    if (this._FreeVersionversion == true)
                    {
                        // Unticking here raises chkSendToserver_Unchecked, which clears SendServer
                        // and also unticks SMS.
                        chkSendToserver.IsChecked = false;
                        csGartevelMessageBox.Show("انتقال به سرور در نسخه برنزی ممکن نیست", "", MessageBoxButton.OK);
                    }
                    else if (ConstantVariable.GoldVersion == false)
                    {
                        chkSendToserver.IsChecked = false;
                        csGartevelMessageBox.Show("انتقال به سرور در نسخه نقره ای ممکن نیست", "", MessageBoxButton.OK);
                    }
                    else
                    {
                        // The box is already ticked when Checked fires, so this assignment changes
                        // nothing and raises no event. Only SendServer changes.
                        chkSendToserver.IsChecked = true;
                        SendServer = true;
                    }
                }
                else
                {
                    chkSendToserver.IsChecked = false;
                    csGartevelMessageBox.Show(" .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so the box and SendServer stay as they
                // were when the failure happened.
                ClassExceptions.exception(ex);
            }
        }

        private void chkSendToserver_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                // The server box is already unticked when this runs, so this assignment raises
                // nothing. Unticking SMS raises its own Unchecked handler, which clears SendSMS
                // just as the line below does.
                chkSendToserver.IsChecked = false;
                SendServer = false;
                chkSendSMS.IsChecked = false;
                SendSMS = false;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        private void chkSendToTelegram_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (new NetworkClass().IsConnectNetwork())
                {
                    // The Telegram connection is tested before the edition check, so it also runs
                    // on the free edition, where its result is not used.
                    Boolean IsConnectTelegram = new ConnectionTelegram().IsConnectTelegram();

                    if (this._FreeVersionversion == true)
                    {
                        // SendTelegram is cleared here as well as in the Unchecked handler that
                        // this uncheck raises.
                        chkSendToTelegram.IsChecked = false;
                        SendTelegram = false;
                        csGartevelMessageBox.Show("انتقال به تلگرام در نسخه برنزی ممکن نیست", "", MessageBoxButton.OK);
                    }
                    else if(IsConnectTelegram==false)
                    {
                        chkSendToTelegram.IsChecked = false;
                        SendTelegram = false;
                        csGartevelMessageBox.Show(" .ابتدا از منوی تنظیمات،به تلگرام متصل شوید", "", MessageBoxButton.OK);

                    }
                    else if (IsConnectTelegram==true)
                    {
                        chkSendToTelegram.IsChecked = true;
                        SendTelegram = true;
                    }
                   
                }
                else
                {
                    chkSendToTelegram.IsChecked = false;
                    SendTelegram = false;
                    csGartevelMessageBox.Show(" .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        private void chkSendToTelegram_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                // On the free edition this handler only shows a message and leaves SendTelegram
                // alone. The free path of the Checked handler clears SendTelegram right after it
                // unticks the box.
                if (this._FreeVersionversion == true)
                csGartevelMessageBox.Show(" .ابتدا از منوی تنظیمات،به تلگرام متصل شوید", "", MessageBoxButton.OK);
                else
                {
                    chkSendToTelegram.IsChecked = false;
                    SendTelegram = false;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        /// <summary>
        /// The email configuration must load (non-null) before SendEmail is set. The offline branch
        /// shows a message and unchecks the box, as the other refusals do.
        /// </summary>
        private void chkSendToEmail_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                if (new NetworkClass().IsConnectNetwork())
                {
                    if (this._FreeVersionversion == true)
                    {

                        chkSendToEmail.IsChecked = false;
                        csGartevelMessageBox.Show("انتقال به ایمیل در نسخه برنزی ممکن نیست", "", MessageBoxButton.OK);

                    }
                    else if (new EmailClass().LoadConfig() == null)
                    {
                        // Reached when LoadConfig returns null. LoadConfig is called again on
                        // every tick, so a configuration saved after the control was built is
                        // picked up. Unticking raises chkSendToEmail_Unchecked, which clears
                        // SendEmail.
                        chkSendToEmail.IsChecked = false;
                        csGartevelMessageBox.Show(" ابتدا از منوی تنظیمات، ایمیل خود را وارد کنید", "", MessageBoxButton.OK);
                    }
                    else
                    {
                        chkSendToEmail.IsChecked = true;
                        SendEmail = true;
                    }

                }
                else
                {
                    chkSendToEmail.IsChecked = false;
                    csGartevelMessageBox.Show(" دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        private void chkSendToEmail_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs for a user untick and also for each refusal in chkSendToEmail_Checked.
                chkSendToEmail.IsChecked = false;
                SendEmail = false;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        /// <summary>
        /// SMS depends on the server box's state, which a refused server send unchecks, so SMS
        /// needs a server send that was allowed.
        /// </summary>
        private void chkSendSMS_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a nullable bool, so only an explicit false blocks here.
                if(chkSendToserver.IsChecked==false)
                {
                    csGartevelMessageBox.Show(" جهت ارسال پیامک باید تیک ارسال به سرور حتما زده شده باشد ", "", MessageBoxButton.OK);
                    // Unticking raises chkSendSMS_UnChecked, which clears SendSMS. The return
                    // stops the lines below from ticking the box again.
                    chkSendSMS.IsChecked = false;
                    return;
                }
                chkSendSMS.IsChecked = true;
                SendSMS = true;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        private void chkSendSMS_UnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Also reached when chkSendToserver_Unchecked unticks SMS, so SendSMS follows the
                // server box.
                chkSendSMS.IsChecked = false;
                SendSMS = false;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }
    }
}
