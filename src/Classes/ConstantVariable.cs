using JallaTia.WpfClasses.DatabaseManager;
using JallaTia.WpfClasses.Services;
using System;
using System.IO;

using JallaTia.WpfClasses.Models;

namespace JallaTia.Classes
{
    /// <summary>
    /// Settings shared by the whole process. Paths built on Environment.CurrentDirectory depend on
    /// the process's current folder, not on the folder of the executable.
    /// </summary>
    public static class ConstantVariable
    {
        public const int EmailId = 1;

        /// <summary>
        /// ثبت وقایع در سرویس شروع سرویس
        /// </summary>
        public static bool IsSaveEventInService => File.Exists("c:\\backupService\\isDebug.txt");
        /// <summary>
        /// ثبت وقایع دیتابیس در فرم
        /// </summary>
        public static LogUIManager LogManager { get; set; }

        /// <summary>
        /// مقدار همدنی فعال و غیرفعال بودن لاگ اسکن آسان
        /// </summary>
        public static bool ISActiveLog { get; set; }
        /// <summary>
        /// مسیر فایل لاگ 
        /// </summary>
        public static string PathLogText => Environment.CurrentDirectory + @"\EventLogDevelop.txt";
        /// <summary>
        /// مسیر فایل لاگ جدول جاب‌ها
        /// </summary>
        public static string PathDBLog => Environment.CurrentDirectory + @"\LogTask.xml";
        /// <summary>
        /// مسیر فایل تتغییر مسیر ذخیره فایل ً
        /// </summary>
        public static string PathCHKSaveLog => Environment.CurrentDirectory + @"\IsSavedLogs.txt";

        /// <summary>
        /// حذف فایل موقت
        /// </summary>
        public static bool DeleteTempData { get; set; }

        /// <summary>
        /// خاموش کردن سیستم پس از اتمام تهیه نسخه پشتیبان
        /// </summary>
        public static bool SystemShutDown { get; set; }

        /// <summary>
        /// استفاده از متد حذف پشتیبان قدیمی پس از تهیه نسخه پشتیبان
        /// </summary>
        public static bool DeleteOldBackup { get; set; }

        /// <summary>
        /// ارسال  پیام به موبایل کاربر پس از اتمام عملیات پشتیبان گیری
        /// </summary>
        public static bool IsSendSms { get; set; }

        /// <summary>
        /// لیت وب سرویس سرور دوم
        /// </summary>
        public static string UrlWeb {
            get
            {
                // The file is read on every access and only its first line is used. An empty file
                // gives an empty array, so [0] throws.
                if (File.Exists(Environment.CurrentDirectory + @"\UrlWeb.txt"))
                {
                    return File.ReadAllLines(Environment.CurrentDirectory + @"\UrlWeb.txt")[0];
                }
                else
                {
                    return "http://service.example";
                }
            }
        }

        /// <summary>
        /// جستجوی ایمیل حساب کاربری ادمین
        /// </summary>
        public static string Email { get; set; }

        /// <summary>
        /// ری استارت کردن سرویس
        /// </summary>
        public static bool ServiceRestart { get; set; }
        public static bool TurnServerOff = false;
        public static bool TurnEmailOff = false;
        public static bool TurnTelegramOff = true;

        public static string UserID { get; set; }
        public static string password { get; set; }
     

        /// <summary>
        /// حمل مقدار درصد افزایش پس از هربار تهیه نسخه پشتیبان
        /// </summary>
        public static double? ProcessBarValue { get; set; }

        /// <summary>
        /// با گرفتن مسیر تاریخ در گرگورین تاریخ شمسی را برمی گرداند
        /// </summary>
        public static string getPersianDate(DateTime d)
        {
            // Month and day are not zero-padded. Example: year 1402, month 1, day 5 gives
            // "1402-1-5".
            System.Globalization.PersianCalendar pc = new System.Globalization.PersianCalendar();

            return string.Format("{0}-{1}-{2}", pc.GetYear(d), pc.GetMonth(d), pc.GetDayOfMonth(d));
        }

        /// <summary>
        /// Cache of the connection string; "" means not loaded yet.
        /// </summary>
        private static string  dbConStr = "";
        /// <summary>
        /// رشته اتصال به پایگاه داده
        /// </summary>
        public static string DataBaseConnectionString
        {
            get
            {
                // If the file's first line is empty, the cache stays "" and the file is read again
                // on every access.
                if (dbConStr != "")
                    return dbConStr;
                
                // The file is created with default contents only when missing. Once read, the
                // value is cached, so later edits take effect only in a new process.
                var filePath = @"C:\BackupService\ConnectionDB.dll";
                if (!File.Exists(filePath))
                {
                    File.WriteAllText(filePath, "Data Source=.;Initial Catalog=BackupManager;user id=YOUR_DB_USER;Password=YOUR_DB_PASSWORD;");
                }
                dbConStr = File.ReadAllLines(filePath)[0];
                return dbConStr;
            }

        }

        /// <summary>
        /// اندازه فایل برای ایمیل
        /// </summary>
        public const int SendEmailFileMaxLength= 24000000;

        public static bool GoldVersion { get; set; }
        public static bool SilverVersion { get; set; }
        public static bool FreeVersion { get; set; }

    }
}
