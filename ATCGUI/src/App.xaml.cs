/*
 * Sets the language of every FrameworkElement and Run to the current culture and keeps the
 * command-line arguments in the static Args. Any unhandled exception on the UI dispatcher is
 * turned into a logged fatal error, a message box and an application shutdown.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using AlriTra.Common;

namespace ATCGUI
{
    public partial class App : Application
    {
        public static string[] Args;

        protected override void OnStartup(StartupEventArgs e)
        {
            // set the xml culture language to match the current language
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(
                    XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

            // Tell the run element to use the language information as well
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(Run),
                new FrameworkPropertyMetadata(
                    XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

            // Args stays null until startup has run.
            Args = e.Args;

            base.OnStartup(e);
        }


        public App()
        {
            // Attached in the constructor, so the handler is in place before OnStartup and any
            // window is created.
            Dispatcher.UnhandledException += OnDispatcherUnhandledException;
        }

        private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Log.Write(Log.Type.FATAL, "An unhandled exception occurred: {0}", e.Exception);
            // The log is flushed before the message box blocks, so the record is written even if
            // the process ends during the prompt.
            Log.Flush();
            MessageBox.Show("An unhandled exception occurred", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            // Marking the exception handled stops WPF's default crash and leaves Shutdown to end
            // the application.
            e.Handled = true;
            Application.Current.Shutdown();
        }

    }
}
