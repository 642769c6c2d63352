/*
 * Sends mail through Gmail's SMTP server, checks address syntax, and keeps the sender's email
 * settings in a database row. SendWarning is the path the UI and the background service use; its
 * failures go to the logs, not to the caller. AllowLessSecureGmail is a test send that returns
 * whether it worked and guides the user when sending fails. All three settings methods go through
 * BackupManagerContext, keyed by ConstantVariable.EmailId.
 */
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using System;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Windows;

namespace JallaTia.WpfClasses.Services
{
    public class EmailClass
    {
        /// <summary>
        /// Sends one plain-text message and reports the result where the caller can see it. A UI
        /// caller gets the message body in a message box; a service caller gets it written to the
        /// service error log file. No exception escapes this method.
        /// </summary>
        public void SendWarning(string FromEmail, string ToEmail, string Subject, string Message, string Password, bool callFromUI)
        {
            try
            {
                using (MailMessage mail = new MailMessage())
                {
                    mail.From = new MailAddress(FromEmail);
                    mail.To.Add(ToEmail);
                    mail.Subject = Subject;
                    mail.Body = Message;
                    using (SmtpClient smtp = new SmtpClient("smtp.gmail.com", 587))
                    {
                        // Timeout is in milliseconds, so 600000 is ten minutes.
                        smtp.Timeout = 600000;
                        smtp.UseDefaultCredentials = false;
                        // The sender address also serves as the SMTP login name, so Password must
                        // belong to that account.
                        smtp.Credentials = new NetworkCredential(FromEmail, Password);
                        // Port 587 needs EnableSsl, so the session is upgraded with STARTTLS
                        // before the credentials are sent.
                        smtp.EnableSsl = true;
                        smtp.Send(mail);
                        if (callFromUI)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                csGartevelMessageBox.Show(Message);
                            });
                        }
                        else
                        {
                            new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Both branches record the exception in the XML log. Only the service branch also
                // writes its message to the service log file.
                if (callFromUI)
                {
                    ClassExceptions.exception(ex);
                }
                else
                {
                    ClassExceptions.exception(ex);
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
            }
        }

        /// <summary>
        /// Does a real test send with the same SMTP settings as SendWarning and returns true only
        /// when Send completes. A refused recipient, any other SmtpException and a TimeoutException
        /// each get their own message box and developer log entry. Other exception types pass to
        /// the caller, such as the FormatException that MailAddress throws for a malformed address.
        /// </summary>
        public bool AllowLessSecureGmail(string FromEmail, string ToEmail, string Subject, string Message, string Password)
        {
            bool flag = false;
            try
            {
                using (MailMessage mail = new MailMessage())
                {
                    mail.From = new MailAddress(FromEmail);
                    mail.To.Add(ToEmail);
                    mail.Subject = Subject;
                    mail.Body = Message;
                    using (SmtpClient smtp = new SmtpClient("smtp.gmail.com", 587))
                    {
                        smtp.Timeout = 600000;
                        smtp.UseDefaultCredentials = false;
                        smtp.Credentials = new NetworkCredential(FromEmail, Password);
                        smtp.EnableSsl = true;
                        smtp.Send(mail);
                        flag = true;
                    }
                }
            }
            catch (System.Net.Mail.SmtpFailedRecipientException ex)
            {
                csGartevelMessageBox.Show(" .اتصال برقرار نشد، دسترسی به smtp.gmail.com با شکست مواجه شد.");
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args(FromEmail, ToEmail, Subject, Message, "***"), null, 89, "AllowLessSecureGmail");
            }
            catch (System.Net.Mail.SmtpException ex)
            {
                // For any other SMTP failure, the user is asked whether to open the Google account
                // page that controls app access. Answering Yes opens it in the default browser.
                if (csGartevelMessageBox.Show(" ابتدا از صحت آدرس و رمز ایمیل خود اطمینان حاصل کنید در غیر اینصورت ایمیل شما اجازه دسترسی برنامه را محدود کرده."
                    + "ابتدا با مرورگر خود وارد حساب کاربری خود شده سپس کلید تایید را زده و از جیمیل خود اجازه را صادر کنید", "عدم اتصال",
                     MessageBoxButton.YesNo, MessageBoxImage.Asterisk).ToString() == "Yes")
                {
                    System.Diagnostics.Process.Start("https://myaccount.google.com/lesssecureapps");
                }
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args(FromEmail, ToEmail, Subject, Message, "***"), null, 100, "AllowLessSecureGmail");
            }
            catch (TimeoutException ex)
            {
                csGartevelMessageBox.Show("مدت 10 دقیقه از ارسال ایمیل گذشته ، و فایلی ارسال نشده لطفا سرعت شبکه اینترنت خود را بررسی کنید", "The operation has timed out.");
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args(FromEmail, ToEmail, Subject, Message, "***"), null, 105, "AllowLessSecureGmail");
            }
            return flag;
        }

        public bool IsValid(string email)
        {
            try
            {
                var check = new System.Text.RegularExpressions.Regex(@"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|"
                + @"([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9]"
                + @"[\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$", RegexOptions.IgnoreCase);
                return check.IsMatch(email);
            }
            catch (Exception ex)
            {
                // A null email makes IsMatch throw. The exception is logged and the address is
                // treated as invalid.
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args(), null, 125, "IsValid");
                return false;
            }
        }

        #region "Security and connections"

        /// <summary>
        /// Keeps a single settings row, fixed at EmailId 1, inserting it the first time and
        /// overwriting it afterwards. The password is stored as given. Returns false when the
        /// save fails.
        /// </summary>
        public bool SaveOrEditConfig(string password, string sender, string receiver)
        {
            try
            {
                using (var DataContext = new BackupManagerContext())
                {
                    var edit = DataContext.Email.FirstOrDefault(m => m.EmailId == ConstantVariable.EmailId);
                    if (edit == null)
                    {
                        var item = new EmailModel();
                        item.EmailId = ConstantVariable.EmailId;
                        item.Password = password;
                        item.ReceiverAddress = receiver;
                        item.SenderAddress = sender;
                        DataContext.Email.Add(item);
                    }
                    else
                    {
                        edit.SenderAddress = sender;
                        edit.Password = password;
                        edit.ReceiverAddress = receiver;
                        edit.EmailId = ConstantVariable.EmailId;
                    }
                    DataContext.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args(), null, 176, "SaveOrEditConfig");
                return false;
            }
        }

        /// <summary>
        /// Returns the settings row, or null when none is saved or the database cannot be read.
        /// </summary>
        public EmailModel LoadConfig()
        {
            try
            {
                using (var DataContext = new BackupManagerContext())
                {
                    return DataContext.Email.FirstOrDefault(m => m.EmailId == ConstantVariable.EmailId);
                }
            }
            catch (Exception ex)
            {
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args(), null, 194, "LoadConfig");
                return null;
            }
        }

        /// <summary>
        /// Deletes the settings row. When no row exists, Remove receives null and throws; the error
        /// is logged and nothing changes.
        /// </summary>
        public void RemoveConfig()
        {
            try
            {
                using (var DataContext = new BackupManagerContext())
                {
                    var delete = DataContext.Email.FirstOrDefault(m => m.EmailId == ConstantVariable.EmailId);
                    DataContext.Email.Remove(delete);
                    DataContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args(), null, 213, "RemoveConfig");
            }
        }
        #endregion
    }
}
