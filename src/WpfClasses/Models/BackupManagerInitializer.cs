/*
 * Entity Framework initializer that creates the BackupManagerContext database only when it is
 * missing; its seed step adds no rows.
 */
using JallaTia.Classes;

namespace JallaTia.WpfClasses.Models
{
    public class BackupManagerInitializer : System.Data.Entity.CreateDatabaseIfNotExists<BackupManagerContext>
    {
        protected override void Seed(BackupManagerContext context)
        {
            context.SaveChanges();
            base.Seed(context);
        }
    }
}
