/*
 * Stores and reads the Telegram settings as a single row in the BackupManagerContext table, using
 * a fresh context for each call.
 */
using JallaTia.WpfClasses.Models;
using System.Linq;

namespace JallaTia.Classes
{
    /// <summary>
    /// کلاس مرتبط با تنظیمات تلگرام
    /// </summary>
    public class TelegramDbConfig
    {
        public void SaveConfig(string hashCode, string apiCode, string mobile)
        {
            using (BackupManagerContext db = new BackupManagerContext())
            {
                // An existing row is updated in place, so repeated saves keep a single row; only
                // an empty table gets an insert.
                if (db.TelegramConfig.Any())
                {
                    var config = db.TelegramConfig.FirstOrDefault();
                    if (config != null)
                    {
                        config.PhoneNumber = mobile;
                        config.HashCode = hashCode;
                        config.ApiId = apiCode;
                        db.SaveChanges();
                    }
                }
                else
                {
                    TelegramConfig TelegramInfo = new TelegramConfig
                    {
                        PhoneNumber = mobile,
                        ApiId = apiCode,
                        HashCode = hashCode
                    };

                    db.TelegramConfig.Add(TelegramInfo);
                    db.SaveChanges();
                }
            }
        }

        public TelegramConfig LoadConfig()
        {
            using (BackupManagerContext db = new BackupManagerContext())
            {
                // Returns the first row, or null when none is saved. The context is disposed on
                // return, so the returned entity is no longer tracked.
                var config = db.TelegramConfig.FirstOrDefault();
                return config;
            }
        }
    }
}
