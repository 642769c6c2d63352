/*
 * Entity Framework context opened with ConstantVariable.DataBaseConnectionString. It exposes one
 * set each for settings, tasks, users, email, SMS and Telegram configuration, databases,
 * destinations and server details.
 */
using JallaTia.WpfClasses.Models;
using System.Data.Entity;

namespace JallaTia.Classes
{
    public class BackupManagerContext : DbContext
    {
        public BackupManagerContext()
            : base(ConstantVariable.DataBaseConnectionString)
        {
        }

        public DbSet<Setting> Setting { get; set; }
        public DbSet<TaskModel> Task { get; set; }
        public DbSet<UserModel> User { get; set; }
        public DbSet<EmailModel> Email { get; set; }
        public DbSet<SmsConfig> SmsConfig { get; set; }
        public DbSet<TelegramConfig> TelegramConfig { get; set; }
        public DbSet<DatabaseModel> Databases { get; set; }
        public DbSet<DestinationModel> Destination { get; set; }
        public DbSet<ServerModel> ServerInfo { get; set; }
    }
}
