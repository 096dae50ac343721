using System.Windows;

namespace ServiceConfig
{
    /// <summary>
    /// The service configuration tool's start: opens MainWindow, whose constructor loads
    /// AtcPreferences.xml from the working folder and lists the Windows services; closing it ends
    /// the program.
    /// </summary>
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            new MainWindow().Show();
        }
    }
}
