/*
 * Sends alert messages by email, SMS or Telegram, loading the stored sender, phone and Telegram
 * settings fresh on each call. Every method swallows its own errors. With callFromUI true, the
 * error is logged and shown in a message box through the WPF dispatcher; otherwise it is logged
 * and appended to the service error file from WindowsService. Telegram sends are serialized across
 * all instances by one static lock.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using System;
using System.Windows;

namespace JallaTia.Classes
{
    public class Notification
    {
        /// <summary>
        /// Email goes first, inside the same try as the SMS. Any email failure therefore skips the
        /// SMS and ends in the catch, and so does a null config, because there is no null check
        /// here, unlike SendEmail.
        /// </summary>
        public void SendEmailAndSms(string emailSubject,string message,bool callFromUI)
        {
            try
            {
                var config = new EmailClass().LoadConfig();
                // SenderAddress is passed for both of the first two arguments.
                new EmailClass().SendWarning(config.SenderAddress, config.SenderAddress, emailSubject, message, config.Password, callFromUI);

                var phoneNumber = new SmsClass().GetPhoneNumber();
                new ConnectToApi().SendSms(message, phoneNumber,callFromUI);
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    // Invoke runs the logging and the message box call on the UI thread, and this
                    // thread waits until that delegate returns.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex, string.Empty);
                        csGartevelMessageBox.Show(ex.Message, "",MessageBoxButton.OK);
                    });
                }
                else
                {
                    ClassExceptions.exception(ex, "");
                    // The flag passed to GetServiceExceptionFilePath does not change the path; it
                    // is always the error file in the fixed service folder.
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
            }
        }

        public void SendEmail(string subject, string message,bool callFromUI)
        {
            try
            {
                var config = new EmailClass().LoadConfig();

                // A null config means nothing is sent and nothing is reported.
                if (config != null)
                {
                    new EmailClass().SendWarning(config.SenderAddress, config.SenderAddress, subject, message,
                        config.Password, callFromUI);
                }
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex, string.Empty);
                        csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                    });
                }
                else
                {
                    ClassExceptions.exception(ex, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
            }
        }

        public void SendSms(string message,bool callFromUI)
        {
            try
            {
                var phoneNumber = new SmsClass().GetPhoneNumber();
                new ConnectToApi().SendSms(message, phoneNumber, callFromUI);
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex, string.Empty);
                        csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                    });
                }
                else
                {
                    ClassExceptions.exception(ex, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
            }
        }

        /// <summary>
        /// Static, so one lock is shared by every Notification instance in the process.
        /// </summary>
        static readonly object LockNotify = new object();

        public void SendToTelegram(string message, bool callFromUI)
        {
            try
            {
                var config = new TelegramDbConfig().LoadConfig();

                if (config != null)
                {
                    // The message, prefixed with the current time from ChangeToPersianDate and two
                    // spaces, is added to the shared lstMassage list outside the lock.
                    telegram.csSendFile.lstMassage.Add(new PersianDate().ChangeToPersianDate(DateTime.Now) + "  " + message);
                    lock (LockNotify)
                    {
                        new telegram.csSendMessage().sendTextMessage(config.PhoneNumber);
                        // The 20 second sleep stays inside the lock, so each send holds it for at
                        // least 20 s. Three threads arriving together finish roughly 20, 40 and 60
                        // s after the first one enters.
                        System.Threading.Thread.Sleep(20000);
                    }
                }
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex, string.Empty);
                        csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                    });
                }
                else
                {
                    ClassExceptions.exception(ex, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
            }
        }
    }
}
