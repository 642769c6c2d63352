using System.Windows;
using JallaTia.WpfClasses.Models;

namespace JallaTia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Registers the database initializer before the main window opens its first context.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            System.Data.Entity.Database.SetInitializer(new BackupManagerInitializer());
            base.OnStartup(e);
        }
    }
}
