/*
 * On startup, makes BannerlordHelper's config backups when none exist yet, then runs WPF's normal
 * startup.
 */
using System.Windows;
using NovusLauncher.Core;

namespace NovusLauncher
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            BannerlordHelper.CreateBackupsIfNotExist();
            base.OnStartup(e);
        }
    }
}
