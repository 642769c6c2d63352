/*
 * Wraps the program's web service at ConstantVariable.UrlWeb: each method builds its own
 * RestClient and request, runs it synchronously, and turns a failed or non-OK call into a fallback
 * value (0, an empty string, an empty RestResponse or UnknowOccuredInValidate) instead of
 * throwing. Nothing is shared between calls except the static base address, so the methods can be
 * called in any order. Exceptions go to ClassExceptions.exception. The methods that take
 * callFromUI send them through ReportError instead, which shows a dialog on the UI thread or
 * writes to the service's error file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Web;
using System.Windows;
using JallaTia.Enums;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;

namespace JallaTia.Classes
{
    /// <summary>
    /// ارتباط با وب سرویس برنامه در ConstantVariable.UrlWeb
    /// </summary>
    public class ConnectToApi
    {
        /// <summary>
        /// گرفتن فضای باقی مانده کاربر روی سرور به مگابایت
        /// </summary>
        /// <param name="email">ایمیل کاربر</param>
        /// <returns>در صورت خطا صفر</returns>
        public double GetRemainingSpaceUser(string email)
        {
            try
            {
                // A new client per call, so no connection or cookie state carries over from one
                // request to the next.
                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/Capacity", Method.GET);
                request.AddQueryParameter("email", email);
                // Execute<T> also deserializes the body into CapacitySpaceForUserModel, which is
                // exposed as response.Data.
                var response = client.Execute<CapacitySpaceForUserModel>(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // A body that does not deserialize leaves Data null and yields 0, the same
                    // value as a failed call, so callers cannot tell a full quota from an error.
                    return response.Data?.RemainingSpace ?? 0;
                }
            }
            catch (Exception exception)
            {
                ClassExceptions.exception(exception);
            }
            // Reached on any non-OK status as well as after a caught exception.
            return 0;
        }

        /// <summary>
        /// ارسال پیامک از طریق وب سرویس
        /// </summary>
        /// <param name="message">متن پیام</param>
        /// <param name="phoneNumber">شماره موبایل</param>
        /// <param name="callFromUI">فراخوانی از فرم یا سرویس</param>
        /// <returns>پاسخ سرور، در صورت خطا خالی</returns>
        public string SendSms(string message, string phoneNumber, bool callFromUI)
        {
            try
            {
                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/Sms", Method.POST);
                request.AddParameter("message", message);
                request.AddParameter("phoneNumber", phoneNumber);
                var response = client.Execute(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // The raw body is returned as-is, so a JSON string reply keeps its surrounding
                    // quotes.
                    return response.Content ?? string.Empty;
                }
            }
            catch (Exception exception)
            {
                ReportError(exception, callFromUI);
            }
            return string.Empty;
        }

        /// <summary>
        /// ارسال فایل پشتیبان به سرور؛ سرور هش MD5 فایل دریافتی را برمی گرداند
        /// </summary>
        /// <returns>پاسخ سرور، در صورت خطا پاسخی بدون محتوا</returns>
        public IRestResponse SendFileToServer(string email, string zipPath, string backupName, bool isSendSms, string customMessage, string token)
        {
            try
            {
                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/BackupUpload", Method.POST);
                // The model is serialized with camel-case names, so Email travels as "email"
                // inside a JSON string that is sent as one ordinary parameter.
                var model = JsonConvert.SerializeObject(new SendBackupZipFile() { Email = email },
                    new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                request.AddParameter("SendBackupZipFile", model);
                request.AddParameter("IsSendSms", isSendSms);
                request.AddParameter("CustomMessage", customMessage);
                request.AddParameter("Token", token);
                // The whole zip is read into memory before sending. A missing path throws here and
                // is caught below. The MIME type is chosen from the file's extension.
                request.AddFile("zip", File.ReadAllBytes(zipPath), backupName, MimeMapping.GetMimeMapping(zipPath));
                // The response is returned whatever its status, so the caller must check
                // StatusCode and the returned hash itself.
                return client.Execute(request);
            }
            catch (Exception exception)
            {
                ClassExceptions.exception(exception);
            }
            // A fresh RestResponse has no content and a default status, which is not OK, so
            // callers that check for OK treat it as a failure.
            return new RestResponse();
        }

        /// <summary>
        /// اعتبارسنجی ایمیل کاربر
        /// </summary>
        /// <returns>در صورت عدم دسترسی به سرور UnknowOccuredInValidate</returns>
        public AccesFunctionType CheckValidateEmail(string email, bool callFromUI)
        {
            try
            {
                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/ValidateEmail", Method.GET);
                request.AddQueryParameter("email", email);
                var response = client.Execute(request);
                // A typical reply is the JSON string "EmailExpired": the quotes are trimmed and
                // the name parses. Enum.TryParse also accepts any integer text, such as "7", so
                // IsDefined is needed to reject numbers with no member.
                if (response.StatusCode == HttpStatusCode.OK &&
                    Enum.TryParse(response.Content.Trim('"'), out AccesFunctionType result) &&
                    Enum.IsDefined(typeof(AccesFunctionType), result))
                {
                    return result;
                }
            }
            catch (Exception exception)
            {
                ReportError(exception, callFromUI);
            }
            // Both an unreachable server and an unrecognised reply end here, so this value means
            // "no answer" rather than a refusal.
            return AccesFunctionType.UnknowOccuredInValidate;
        }

        /// <summary>
        /// گرفتن تاریخ انقضای حساب کاربر
        /// </summary>
        /// <returns>تاریخ انقضا به صورت Ticks، در صورت خطا خالی</returns>
        public string GetExpireDate(string email)
        {
            try
            {
                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/ExpireDate", Method.GET);
                request.AddQueryParameter("email", email);
                var response = client.Execute(request);
                if (response.StatusCode == HttpStatusCode.OK &&
                    DateTime.TryParse(response.Content.Trim('"'), CultureInfo.InvariantCulture, DateTimeStyles.None, out var expireDate))
                {
                    // Ticks, the count of 100-nanosecond intervals since 1/1/0001, written as
                    // decimal text.
                    return expireDate.Ticks.ToString();
                }
            }
            catch (Exception exception)
            {
                ClassExceptions.exception(exception);
            }
            return string.Empty;
        }

        /// <summary>
        /// ارسال گزارش اجرای وظیفه به سرور
        /// </summary>
        public void SendJobInfo(string email, JobInfo jobInfo)
        {
            try
            {
                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/JobInfo", Method.POST);
                request.AddQueryParameter("email", email);
                // The report goes as a JSON body while the e-mail goes in the query string.
                request.AddJsonBody(jobInfo);
                // The reply is ignored, so a rejected report is not noticed. Only an exception
                // reaches the log.
                client.Execute(request);
            }
            catch (Exception exception)
            {
                ClassExceptions.exception(exception);
            }
        }

        /// <summary>
        /// ثبت خطا: در فرم با پیام، در سرویس در فایل خطای سرویس
        /// </summary>
        private void ReportError(Exception exception, bool callFromUI)
        {
            // On the UI path the work is marshalled to the dispatcher because these calls may come
            // from a worker thread. Invoke blocks the caller until the message box is closed.
            if (callFromUI)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(exception, "");
                    csGartevelMessageBox.Show(exception.Message, "", MessageBoxButton.OK);
                });
            }
            else
            {
                ClassExceptions.exception(exception, "");
                // callFromUI is always false on this branch, so the path is the service's own
                // exception file.
                new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), exception.Message);
            }
        }
    }
}
