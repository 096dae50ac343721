using System.Windows;

namespace ATC_Admin
{
    /// <summary>
    /// The admin's start: keeps the command line (MainWindow reads "-config" from Args) and creates
    /// the main window, whose constructor runs the service selection, connection, caching and login.
    /// </summary>
    public partial class App : Application
    {
        public static string[] Args { get; private set; } = new string[0];

        private void OnStartup(object sender, StartupEventArgs e)
        {
            Args = e.Args;

            // The fingerprint and face windows the employee tab enrols with (L5_Biometrics).
            DranoRio.BiometricsGui.Windows = new L5_Biometrics.BiometricWindows();

            var mainWindow = new MainWindow();

            // The constructor shuts the application down itself (and may return before its mediator
            // exists) when no service is selected, another instance runs, the service can't be reached
            // or an update is started; only a window with a logged-in user is shown.
            bool loggedIn;
            try
            {
                loggedIn = !mainWindow.AbortStartup && mainWindow.UserLoggedIn;
            }
            catch (System.NullReferenceException)
            {
                loggedIn = false;
            }
            if (!loggedIn)
            {
                Shutdown();
                return;
            }

            MainWindow = mainWindow;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            mainWindow.Show();
        }
    }
}
