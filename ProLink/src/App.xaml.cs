using System.Windows;

namespace ProLink.Shell
{
    /// <summary>
    /// The program's start: the bootstrapper builds the container and shows the shell.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new Bootstrapper().Run(e.Args);
        }
    }
}
