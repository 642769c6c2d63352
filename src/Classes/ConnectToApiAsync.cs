/*
 * Uploads finished backup zips to the web service for one account and reports whether every one
 * arrived intact. SendToServer asks the service for the account's remaining space, then sends the
 * files one at a time through SendFileToServer while each fits. It checks each upload by comparing
 * the server's reply with a locally computed MD5. The first file that does not fit, fails to
 * upload or comes back with a different hash stops the run with false. A file that does not fit or
 * a differing hash also sends an email and SMS warning. Exceptions also yield false, shown in a
 * message box or written to the service error log depending on callFromUI.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;

namespace JallaTia.Classes
{
    public class ConnectToApiAsync
    {
        public async Task<bool> SendToServer(List<SendBackupModel> backups, string email, bool isSendMessageToTelegram, bool callFromUI)
        {
            #region Try/catch

            try
            {
                string hash = "";
                // An empty list returns false without contacting the service, so the caller cannot
                // tell it apart from a failed upload.
                if (backups.Count > 0)
                {
                    #region GetRemainSpace

                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("ارسال درخواست به سرور و گرفتن حجم باقیمانده");
                    }
                    // The service figure is multiplied by 1024 × 1024 so it can be compared with
                    // file lengths in bytes; for example, 2 becomes 2,097,152.
                    var remainSpaceResult = new ConnectToApi().GetRemainingSpaceUser(email) * 1024d * 1024d;
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("Remain Space : " + remainSpaceResult.ToString());
                    }
                    #endregion

                    // Zero or negative space skips the loop and sends the low-space warning
                    // instead.
                    if (remainSpaceResult > 0)
                    {
                        foreach (var item in backups)
                        {
                            var sizeLengthResult = new FileInfo(item.ZipPath).Length;

                            if (ConstantVariable.IsSaveEventInService)
                            {
                                new ServiceLogEvents().WriteEvent("حجم فایل فشرده شده : " + sizeLengthResult.ToString());
                            }

                            // The comparison is strict: a 1,000-byte file needs more than 1,000
                            // bytes of remaining space.
                            if (sizeLengthResult < remainSpaceResult)
                            {
                                #region CheckSum

                                // The hash stays local; an upload counts as good only if the
                                // server's reply equals it.
                                hash = new CheckSum().CalculateHash(item);
                                if (ConstantVariable.IsSaveEventInService)
                                {
                                    new ServiceLogEvents().WriteEvent("CheckSum --- Hash :" + hash);
                                }
                                if (ConstantVariable.IsSaveEventInService)
                                {
                                    new ServiceLogEvents().WriteEvent("Send File To Server", "email: " + email, "ZipPath : " + item.ZipPath, "BackupName : " + item.BackupName);
                                } 
                                #endregion

                                // The reply is null when the zip is missing; otherwise it is the
                                // body text, whatever the HTTP status.
                                var response = await SendFileToServer(email, item.ZipPath, item.BackupName);
                                if (string.IsNullOrEmpty(response))
                                {
                                    if (ConstantVariable.IsSaveEventInService)
                                    {
                                        new ServiceLogEvents().WriteEvent("zip path not exist");
                                    }
                                }
                                if (!string.IsNullOrEmpty(response))
                                {
                                    
                                    // Surrounding double quotes are trimmed, so a JSON string
                                    // literal such as "ab01" matches ab01. Equals is ordinal and
                                    // case-sensitive against CheckSum's lowercase hex.
                                    if (response.Trim(new char[] { '"' }).Equals(hash))
                                    {
                                        if (ConstantVariable.IsSaveEventInService)
                                        {
                                            new ServiceLogEvents().WriteEvent("Hash Is Equal Response");
                                        }
                                        if (ConstantVariable.IsSaveEventInService)
                                        {
                                            new ServiceLogEvents().WriteEvent("گرفتن مجدد فضای باقیمانده از سرور بعد از ارسال فایل");
                                        }
                                        // Remaining space is fetched again after each verified
                                        // upload, so the next file is checked against the space
                                        // actually left.
                                        remainSpaceResult = new ConnectToApi().GetRemainingSpaceUser(email) * 1024d * 1024d;
                                        if (ConstantVariable.IsSaveEventInService)
                                        {
                                            new ServiceLogEvents().WriteEvent("RemainSpace Is : "+ remainSpaceResult.ToString());
                                        }
                                        if (isSendMessageToTelegram)
                                        {
                                            var messageTelegram =
                                           "فایل پشتیبان با نام " + item.ZipPath +
                                           " با موفقیت به سرور انتقال یافت";
                                            new Notification().SendToTelegram(messageTelegram, callFromUI);
                                        }
                                    }
                                    else
                                    {
                                        if (ConstantVariable.IsSaveEventInService)
                                        {
                                            new ServiceLogEvents().WriteEvent("response:" + response);
                                        }
                                        new Notification().SendEmailAndSms("هشدار",
                                            "فایل پشتیبان با نام " + item.ZipPath +
                                            " به درستی روی سرور ارسال نشد لطفا پیگیری نمایید", callFromUI);
                                        // A hash mismatch ends the whole run, and later backups in
                                        // the list are not attempted.
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (ConstantVariable.IsSaveEventInService)
                                    {
                                        new ServiceLogEvents().WriteEvent("فایل بر روی سرور ارسال نشد  ");
                                    }
                                    // A null or empty reply returns false with only a log event,
                                    // without an email or SMS warning.
                                    return false;
                                }
                            }
                            else
                            {
                                var messageForTelegram = "عدم ارسال فایل پشتیبان به سرور  ----- حجم فایل پشتبان بیشتر از فضای باقی مانده می باشد ";
                                new Notification().SendEmailAndSms("هشدار", messageForTelegram, callFromUI);
                                if (isSendMessageToTelegram)
                                {
                                    new Notification().SendToTelegram(messageForTelegram, callFromUI);
                                }
                                // A file too large for the remaining space stops the run here,
                                // even if later, smaller files would fit.
                                return false;
                            }
                        }

                        // Reached only when every backup in the list was sent and its hash
                        // verified.
                        return true;
                    }
                    var warningMessage = "عدم ارسال فایل پشتیبان به دلیل نبود حجم کافی در سرور";
                    new Notification().SendEmailAndSms("هشدار", warningMessage, callFromUI);
                    if (isSendMessageToTelegram)
                    {
                        new Notification().SendToTelegram(warningMessage, callFromUI);
                    }

                    return false;
                }
                else
                {
                    return false;
                }
            }


            catch (Exception exception)
            {
                if (callFromUI)
                {
                    // Application.Current.Dispatcher is the application's UI dispatcher, so the
                    // message box is shown on the UI thread even when this method resumed on
                    // another thread after an await.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(exception, "");
                        csGartevelMessageBox.Show(exception.Message, "");
                    });

                    return false;
                }
                else
                {
                    ClassExceptions.exception(exception, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), exception.Message);

                    return false;
                }

            }
            #endregion

        }

        /// <summary>
        /// Posts one zip as a multipart form and returns the raw reply body, or null when the file
        /// is missing. The HTTP status is not checked, so an error body is returned like any other
        /// text and then fails the hash comparison.
        /// </summary>
        private async Task<string> SendFileToServer(string email, string zipFilePath, string backupName)
        {

            #region Check File Is Exist

            if (File.Exists(zipFilePath))
            {
                // The whole file is read into memory. The MIME type comes from the file's
                // extension.
                var sendBackupObject = new SendBackupZipFile()
                {
                    Email = email,
                    Backup = new SendZipType()
                    {
                        FileName = backupName,
                        MimeType = MimeMapping.GetMimeMapping(zipFilePath),
                        Data = File.ReadAllBytes(zipFilePath)
                    }
                };
                var formData = new MultipartFormDataContent();
                // Json.NET writes the Data byte array as base64 inside this JSON part, with
                // camelCase names such as fileName. The same bytes are also sent raw in the zip
                // part, so the file travels twice.
                var model = JsonConvert.SerializeObject(sendBackupObject,
                    new JsonSerializerSettings
                    {
                        ContractResolver = new CamelCasePropertyNamesContractResolver()
                    });
                formData.Add(new StringContent(model, Encoding.UTF8, "application/json"), "SendBackupZipFile");
                var fileContent = new ByteArrayContent(sendBackupObject.Backup.Data);
                fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(sendBackupObject.Backup.MimeType);
                // The raw part is named zip and carries the backup name as its file name.
                formData.Add(fileContent, "zip", sendBackupObject.Backup.FileName);
                // The client, the form and the response are disposed once the answer is read.
                using (var client = new HttpClient())
                using (formData)
                using (var response = await client.PostAsync(ConstantVariable.UrlWeb + "/api/BackupUpload", formData))
                {
                    string resultResponse = response.Content.ReadAsStringAsync().Result;

                    return resultResponse;
                }
            }

            return null;


            #endregion

        }
    }
}
