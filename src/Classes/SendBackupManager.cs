/*
 * Sends compressed backup files to three destinations and reports success as a bool: a web API,
 * email over Gmail SMTP, and Telegram. The cloud path checks the user's remaining space before
 * each upload and confirms each upload by comparing the server's reply with a local checksum. When
 * space runs out it can ask the server to clear old backups and retry. Outcomes are written back
 * onto each SendBackupModel and into jobInfo.SendDatabaseBackupModel, which SendToEmail updates by
 * BackupName. Errors either show a dialog or go to the service error log, and event logging
 * everywhere depends on ConstantVariable.IsSaveEventInService.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Windows;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using Newtonsoft.Json;
using RestSharp;
using telegram;

namespace JallaTia.Classes
{
    /// <summary>
    /// Holds no instance state, and every helper it uses is created fresh at each use, so separate
    /// instances share only the two static locks below.
    /// </summary>
    public class SendBackupManager
    {
        /// <summary>
        /// Static, so Telegram sends from every instance on any thread take turns around the shared
        /// csSendFile.lstPath list.
        /// </summary>
        private static readonly object TelegramLock = new object();
        /// <summary>
        /// Static, so one upload pass never interleaves its quota reads and uploads with another.
        /// C# locks are re-entrant for the owning thread, so the nested SendToServer calls below
        /// re-enter the lock instead of deadlocking.
        /// </summary>
        public static readonly object SendLock = new object();

        /// <summary>
        /// Returns true only when the list is non-empty and every backup in it ends with
        /// SendToServer_Successfull set. An empty list, a refusal for lack of space or any
        /// exception gives false.
        /// </summary>
        public bool SendToServer(List<SendBackupModel> backups, string email, bool isSendMessageToTelegram, JobInfo jobInfo, bool callFromUI, bool IsSendSms, string CustomMessage,string Token)
        {
            try
            {
                // The lock sits inside the try, so an exception releases it before the catch block
                // shows or logs the error.
                lock (SendLock)
                {
                    if (backups.Count > 0)
                    {
                        if (ConstantVariable.IsSaveEventInService)
                        {
                            new ServiceLogEvents().WriteEvent("ارسال درخواست به سرور و گرفتن حجم باقیمانده");
                        }
                       // The API answer is multiplied by 1024 twice to compare it with byte
                       // lengths, so an answer of 5 becomes 5,242,880 bytes. Each uploaded file's
                       // size is taken off it, so the next file is checked against what is left.
                       var  remainSpaceOnCloud = (new ConnectToApi().GetRemainingSpaceUser(email))*1024*1024;
                        

                        if (ConstantVariable.IsSaveEventInService)
                        {
                            new ServiceLogEvents().WriteEvent("Remain Space : " + remainSpaceOnCloud);
                        }


                        // A zero or negative answer skips the loop and goes straight to the
                        // clearing branch at the bottom.
                        if (remainSpaceOnCloud > 0)
                        {
                            foreach (var sendBackupModel in backups)
                            {
                                // FileInfo.Length throws if the zip is missing; the catch then
                                // reports the error and the call returns false.
                                var zipFileSize = new FileInfo(sendBackupModel.ZipPath).Length;
                                if (ConstantVariable.IsSaveEventInService)
                                {
                                    new ServiceLogEvents().WriteEvent("حجم فایل فشرده شده : " + zipFileSize);
                                }
                             


                                // The comparison is strictly smaller, so a 3,000,000-byte zip
                                // against exactly 3,000,000 bytes left goes to the else branch.
                                if (zipFileSize< remainSpaceOnCloud)
                                {
                                    // The hash is taken before the upload so SendBackupToServer
                                    // can compare it with the body the server returns.
                                    var hash = new CheckSum().CalculateHash(sendBackupModel);

                                    if (ConstantVariable.IsSaveEventInService)
                                    {
                                        new ServiceLogEvents().WriteEvent("CheckSum --- Hash :" + hash);
                                    }

                                    if (ConstantVariable.IsSaveEventInService)
                                    {
                                        new ServiceLogEvents().WriteEvent("Send File To Server", "email: " + email, "ZipPath : " + sendBackupModel.ZipPath, "BackupName : " + sendBackupModel.BackupName);
                                    }

                                    sendBackupModel.SendToServer_Successfull = SendBackupToServer(email, sendBackupModel.ZipPath, sendBackupModel.BackupName, hash, remainSpaceOnCloud, isSendMessageToTelegram, callFromUI, IsSendSms, CustomMessage,Token);
                                    // Only a verified upload lowers the running total; a failed
                                    // one leaves it unchanged. Example: with 10,485,760 left, a
                                    // successful 4,000,000-byte upload leaves 6,485,760 for the
                                    // next file.
                                    if (sendBackupModel.SendToServer_Successfull)
                                    {
                                        remainSpaceOnCloud -= zipFileSize;
                                    }
                                    // A record is added only while the job's list is empty, so at
                                    // most the first backup handled here is recorded, with
                                    // SendToServer fixed to true and the upload's result copied
                                    // in.
                                    if (jobInfo.SendDatabaseBackupModel.Count <= 0)
                                    {
                                        jobInfo.SendDatabaseBackupModel.Add(new SendBackupModel()
                                        {
                                            BackupName = sendBackupModel.BackupName,
                                            IsGartevel6 = sendBackupModel.IsGartevel6,
                                            SendToEmail = sendBackupModel.SendToEmail,
                                            SendToEmail_Successfull = sendBackupModel.SendToEmail_Successfull,
                                            SendToServer = true,
                                            SendToServer_Successfull = sendBackupModel.SendToServer_Successfull,
                                            SendToTelegram = sendBackupModel.SendToTelegram,
                                            SendToTelegram_Successfull = sendBackupModel.SendToTelegram_Successfull,
                                            ZipPath = sendBackupModel.ZipPath
                                        });
                                    }
                                    
                                    
                                }
                                else
                                {
                                    // With DeleteOldBackup on, a GET to api/Backup on
                                    // ConstantVariable.UrlWeb is sent with the email as a
                                    // parameter, and the space is read again afterwards. With it
                                    // off, the file is refused at once.
                                    if (ConstantVariable.DeleteOldBackup)
                                    {
                                        var clientCheck = new RestClient(ConstantVariable.UrlWeb);
                                        var request = new RestRequest("api/Backup", Method.GET);
                                        request.AddParameter("Email", email);


                                        // The fresh answer is compared with the running total,
                                        // which earlier uploads may have lowered. Example: with
                                        // 1,048,576 bytes left and a new answer of 2, the new
                                        // value is 2,097,152 bytes, so the retry runs.
                                        var response = clientCheck.Execute(request);
                                        // The retry runs only when the clear freed space, so a
                                        // server that frees nothing ends in the warning below.
                                        if (response.StatusCode == HttpStatusCode.OK && new ConnectToApi().GetRemainingSpaceUser(email) * 1024 * 1024 > remainSpaceOnCloud)
                                        {
                                            // After clearing, this file and the ones after it are
                                            // sent again; the files before it are not. The loop
                                            // then ends, and the final result comes from the Any
                                            // check below.
                                            SendToServer(backups.SkipWhile(m => m != sendBackupModel).ToList(), email, isSendMessageToTelegram, jobInfo, callFromUI, IsSendSms, CustomMessage, Token);
                                            // The nested call's own true or false is not kept
                                            // here.
                                            break;
                                        }
                                        else
                                        {
                                            string msg = "عدم ارسال فایل پشتیبان به سرور  ----- حجم فایل پشتبان بیشتر از فضای باقی مانده می باشد ";
                                            new Notification().SendEmailAndSms("هشدار", msg, callFromUI);
                                            // The refused file is flagged before returning, and
                                            // files after it in the list are not tried.
                                            sendBackupModel.SendToServer_Successfull = false;
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        // Same refusal as above but without trying to free space;
                                        // earlier uploads in this pass stay flagged as sent.
                                        string msg = "عدم ارسال فایل پشتیبان به سرور  ----- حجم فایل پشتبان بیشتر از فضای باقی مانده می باشد6666 ";
                                        new Notification().SendEmailAndSms("هشدار", msg, callFromUI);
                                        sendBackupModel.SendToServer_Successfull = false;
                                        return false;
                                    }
                                
                                }
                               
                            }
                            

                            // Checks the whole list passed to this call, so a file refused or
                            // failed inside a nested retry also makes this call return false.
                            if (backups.Any(m => !m.SendToServer_Successfull))
                            {
                                return false;
                            }

                            return true;
                        }
                        else
                        {
                            // Reached when the first space answer is zero or below; no file size
                            // is read and no upload is tried before the clearing request.
                            if (ConstantVariable.DeleteOldBackup)
                            {
                                var clientCheck = new RestClient(ConstantVariable.UrlWeb);
                                var request = new RestRequest("api/Backup", Method.GET);
                                request.AddParameter("Email", email);


                                var response = clientCheck.Execute(request);
                                // As in the loop, the retry runs only when the clear freed space;
                                // its result is the result of this call.
                                if (response.StatusCode == HttpStatusCode.OK && new ConnectToApi().GetRemainingSpaceUser(email) * 1024 * 1024 > remainSpaceOnCloud)
                                {
                                    // The retry gets the full list again. If the new answer is
                                    // still zero or below, another clearing request follows, and
                                    // this repeats only while each answer is strictly larger than
                                    // the one before.
                                    return SendToServer(backups, email, isSendMessageToTelegram, jobInfo, callFromUI, IsSendSms, CustomMessage, Token);
                                }
                                else
                                {
                                    string msg = "عدم ارسال فایل پشتیبان به دلیل نبود حجم کافی در سرور";
                                    new Notification().SendEmailAndSms("هشدار", msg, callFromUI);
                                    return false;
                                }
                            }
                            else
                            {
                                string msg = "عدم ارسال فایل پشتیبان به دلیل نبود حجم کافی در سرور";
                                new Notification().SendEmailAndSms("هشدار", msg, callFromUI);
                                return false;
                            }
                           
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The UI path shows the dialog through Dispatcher.Invoke so it runs on the UI
                // thread. The service path writes to the service error log and then reaches the
                // final return false.
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex, "");
                        csGartevelMessageBox.Show(ex.Message, "",
                            MessageBoxButton.OK);
                    });
                    return false;
                }
                else
                {
                    ClassExceptions.exception(ex, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
            }

            return false;
        }

        /// <summary>
        /// Uploads one zip and returns true only when the server answers 200 with a non-empty body
        /// that, after surrounding double quotes are trimmed, equals the local hash exactly and
        /// case-sensitively. For example, a body A1B2 wrapped in quote characters matches hash
        /// A1B2, but a1b2 would not.
        /// </summary>
        private bool SendBackupToServer(string email, string zipPath, string backupName, string hash, double remainSpaceOnCloud, bool isSendMessageToTelegram, bool callFromUI, bool IsSendSms, string CustomMessage,string Token)
        {
            var response = new ConnectToApi().SendFileToServer(email, zipPath, backupName, IsSendSms, CustomMessage,Token);

            if (!string.IsNullOrEmpty(response.Content) && response.StatusCode == HttpStatusCode.OK)
            {
                if (response.Content.Trim('"').Equals(hash))
                {
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("Hash Is Equal Response");
                    }
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("گرفتن مجدد فضای باقیمانده از سرور بعد از ارسال فایل");
                    }
                    // remainSpaceOnCloud is a by-value parameter, so this re-read reaches only the
                    // log below; the caller subtracts the file size from its own total.
                    remainSpaceOnCloud = (new ConnectToApi().GetRemainingSpaceUser(email))*1024*1024;
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("RemainSpace Is : " + remainSpaceOnCloud);
                    }
                    if (isSendMessageToTelegram)
                    {
                        string msgTelegram = "فایل پشتیبان با نام " + zipPath + " با موفقیت به سرور انتقال یافت";
                        new Notification().SendToTelegram(msgTelegram, callFromUI);
                    }

                    return true;
                }
                else
                {
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("response:" + response);
                    }
                   

                    // Here the server answered but its hash differs, so the user is warned by
                    // email and SMS. An empty or non-200 answer is only logged.
                    new Notification().SendEmailAndSms("هشدار", "فایل پشتیبان با نام " + zipPath + " به درستی روی سرور ارسال نشد لطفا پیگیری نمایید", callFromUI);


                    return false;
                }
            }
            else
            {
                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("فایل بر روی سرور ارسال نشد  ");
                }
            }


            return false;
        }

        /// <summary>
        /// Emails each backup as an attachment, one message per file, and returns true only after
        /// all have been sent. An empty list, no email config, an oversized file or any send
        /// exception gives false. No lock is taken here.
        /// </summary>
        public bool SendToEmail(string message, List<SendBackupModel> backups, bool isSendMessageToTelegram, JobInfo jobInfo, bool callFromUI)
        {
            try
            {
                if (backups.Count > 0)
                {
                    var emailService = new EmailClass();
                    var emailModel = emailService.LoadConfig();
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("خواندن تنظیمات ایمیل از پایگاه داده");
                    }
                    // With a null config nothing is sent; that path logs the fact and falls
                    // through to the final return false.
                    if (emailModel!=null)
                  {
                        foreach (var item in backups)
                        {
                            var zipFileSize = new FileInfo(item.ZipPath).Length;
                            if (ConstantVariable.IsSaveEventInService)
                            {
                                new ServiceLogEvents().WriteEvent("حجم فایل فشرده شده : " + zipFileSize);
                            }
                            // The comparison is strictly greater, so a file exactly at the limit
                            // is still sent. The first oversized file ends the call: files before
                            // it are already emailed and flagged, and files after it are never
                            // tried.
                            if (zipFileSize > ConstantVariable.SendEmailFileMaxLength)
                            {
                                if (ConstantVariable.IsSaveEventInService)
                                {
                                    new ServiceLogEvents().WriteEvent("حجم فایل فشرده ارسالی برای ایمیل بزرگتر از 24 می باشد");
                                }
                                new Notification().SendEmailAndSms("فایل پشتیبان ارسال نشد", "حجم فایل پشتیبان فشرده شده بیش از حد مجاز برای ارسال به ایمیل بود", true);
                                if (isSendMessageToTelegram)
                                {
                                    new Notification().SendToTelegram("حجم فایل پشتیبان فشرده شده بیش از حد مجاز برای ارسال به ایمیل بود", callFromUI);
                                }

                                item.SendToEmail_Successfull = false;
                                // A backup that has no record of its name yet, for example when
                                // the cloud step recorded a different backup first, is added.
                                if (jobInfo.SendDatabaseBackupModel.Exists(m => m.BackupName == item.BackupName))
                                {
                                    jobInfo.SendDatabaseBackupModel.Find(m => m.BackupName == item.BackupName).SendToEmail = true;
                                    jobInfo.SendDatabaseBackupModel.Find(m => m.BackupName == item.BackupName).SendToEmail_Successfull = false;
                                }
                                else
                                {
                                    jobInfo.SendDatabaseBackupModel.Add(item);
                                }

                                return false;
                            }
                            // The using blocks dispose the message, the attachment and the SMTP
                            // client, which releases the attachment's hold on the zip file once
                            // the send is done.
                            using (var mail = new System.Net.Mail.MailMessage())
                            {
                                mail.From = new System.Net.Mail.MailAddress(emailModel.SenderAddress);
                                mail.To.Add(emailModel.ReceiverAddress);
                                // The subject is a fixed prefix plus the backup name without its
                                // extension; for example, Sales.bak gives "GartevelBackupManager
                                // Sales".
                                mail.Subject = "GartevelBackupManager " + Path.GetFileNameWithoutExtension(item.BackupName);
                                mail.Body = message;

                                using (var attachment = new System.Net.Mail.Attachment(item.ZipPath))
                                {
                                    mail.Attachments.Add(attachment);
                                    // On port 587 with EnableSsl, SmtpClient upgrades the
                                    // connection with STARTTLS. The timeout of 600,000 ms allows
                                    // ten minutes for the whole send.
                                    using (var smtp = new System.Net.Mail.SmtpClient("smtp.gmail.com", 587)
                                    {
                                        Timeout = 600000,
                                        UseDefaultCredentials = false,
                                        Credentials = new NetworkCredential(emailModel.SenderAddress, emailModel.Password),
                                        EnableSsl = true
                                    })
                                    {
                                        if (ConstantVariable.IsSaveEventInService)
                                        {
                                            new ServiceLogEvents().WriteEvent("قبل از ارسال ایمیل");
                                        }
                                        // Send throws on any SMTP failure; the catch then returns
                                        // false, and this item is neither flagged true nor
                                        // recorded in jobInfo.
                                        smtp.Send(mail);
                                        if (ConstantVariable.IsSaveEventInService)
                                        {
                                            new ServiceLogEvents().WriteEvent("Email Is Send Successfully");
                                        }
                                        string msgTelegram = "فایل پشتیبان با نام " + item.BackupName + " با موفقیت به پست الکترونیکی انتقال یافت";
                                        if (isSendMessageToTelegram)
                                        {
                                            new Notification().SendToTelegram(msgTelegram, callFromUI);
                                        }
                                    }
                                    // Taking the attachment out of the message before the message
                                    // is disposed leaves the attachment's disposal to its own
                                    // using block.
                                    mail.Attachments.Remove(attachment);

                                    // Success is recorded only after Send has returned, either on
                                    // the existing record with this BackupName or by adding this
                                    // model itself.
                                    item.SendToEmail_Successfull = true;
                                    if (jobInfo.SendDatabaseBackupModel.Exists(m => m.BackupName == item.BackupName))
                                    {
                                        jobInfo.SendDatabaseBackupModel.Find(m => m.BackupName == item.BackupName).SendToEmail = true;
                                        jobInfo.SendDatabaseBackupModel.Find(m => m.BackupName == item.BackupName).SendToEmail_Successfull = true;
                                    }
                                    else
                                    {
                                        jobInfo.SendDatabaseBackupModel.Add(item);
                                    }
                                }
                            }
                        }
                        return true;
                    }
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("تنظیمات ایمیل ثبت نشده است");
                    }
                }
            }
            catch (Exception ex)
            {
                // Both paths record the exception through ClassExceptions first; only the service
                // path also writes the message to the service error log file.
                if (callFromUI)
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "",
                        MessageBoxButton.OK);
                    return false;
                }
                else
                {
                    ClassExceptions.exception(ex, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                    return false;
                }

            }
            return false;
        }

        /// <summary>
        /// Queues zip paths for Telegram and returns true once csSendFile.SendFile returns without
        /// an exception. An empty list, no config or a failed connection check returns false.
        /// </summary>
        public bool SendToTelegram(List<string> zipPaths, bool callFromUI)
        {
            try
            {
                if (zipPaths.Count > 0)
                {
                    var telegramConfig = new TelegramDbConfig().LoadConfig();
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("خواندن تنظیمات تلگرام از پایگاه داده");
                    }
                    // A null config is logged and falls through to the final return false.
                    if (telegramConfig != null)
                   {
                    
                        // ApiId is stored as text and parsed with int.Parse, so a non-numeric
                        // value throws FormatException and ends in the catch with false.
                        if (csSendFile.IsConnectToTelegram(telegramConfig.PhoneNumber, int.Parse(telegramConfig.ApiId), telegramConfig.HashCode) )
                        {
                            // Paths are added inside the lock, so they never join another
                            // thread's batch while it is sending.
                            lock (TelegramLock)
                            {
                                csSendFile.lstPath.AddRange(zipPaths);
                                if (ConstantVariable.IsSaveEventInService)
                                {
                                    new ServiceLogEvents().WriteEvent("قبل از ارسال فایل به تلگرام");
                                }
                                // Nothing SendFile returns is read here, so true means only that
                                // the call completed without throwing.
                                new csSendFile().SendFile(telegramConfig.PhoneNumber, telegramConfig.HashCode, int.Parse(telegramConfig.ApiId), callFromUI);
                                if (ConstantVariable.IsSaveEventInService)
                                {
                                    new ServiceLogEvents().WriteEvent("بعد از ارسال فایل به تلگرام");
                                }
                                return true;
                            }
                        }

                        // Reached when IsConnectToTelegram reports no connection; in that case
                        // nothing is added to the path list.
                        if (ConstantVariable.IsSaveEventInService)
                        {
                            new ServiceLogEvents().WriteEvent("عدم برقراری ارتباط با تلگرام", "Try Connect To Telegram With Method : IsConnectToTelegram");
                        }
                        return false;
                    }
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("تنظیمات تلگرام ثبت نشده است");
                    }
                }
            }
            catch (Exception exception)
            {
                // As in SendToEmail, the UI path reports through ClassExceptions and a dialog,
                // while the service path also writes to the service error log file.
                if (callFromUI)
                {
                    ClassExceptions.exception(exception, "");
                    csGartevelMessageBox.Show(exception.Message, "",
                        MessageBoxButton.OK);
                    return false;
                }
                else
                {
                    ClassExceptions.exception(exception, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), exception.Message);
                    return false;
                }
            }
            return false;
        }
    }
}
