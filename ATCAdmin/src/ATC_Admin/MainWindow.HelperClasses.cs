/*
 * Holds two small data holders nested in MainWindow, a WPF multi-value converter that turns a
 * bound list of inventory statuses into newline-separated text, and an installer that adds a root
 * certificate and its revocation list to the enterprise root store during setup. The converter
 * reads three binding values in a fixed order: the status list, a show-everything flag and a list
 * of status ids to keep. The installer's Install step runs the base install, then switches the
 * working directory to a Certificates folder and runs certutil once per file. A certutil failure
 * is reported in a message box and does not fail the install.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Data;

using DranoRio.DisplayClasses;

using Common.FoamFile;

namespace ATC_Admin
{
    /// <summary>
    /// Interaction logic for MainWindowLayout.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Groups a drawer number, a parser instance and ROI lists so they can be passed around as
        /// one object.
        /// </summary>
        private class FoamFilePushData
        {
            public int DrawerNum;
            public AlriTra.Parser FoamReader;
            public List<FoamItemRoi> RoiItems;
            public List<string> RoiInfo;
        }

        private class PleaseWaitClient
        {
            public string Client;
            public string DisplayText;
        }
    }

    public class InventoryStatusesToStringConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Expects values[0] to be the status list, values[1] a boxed bool and values[2] a
        /// List&lt;int&gt; of status ids.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any unresolved binding yields the text "ERROR" instead of an exception.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue ||
                values[2] == DependencyProperty.UnsetValue)
                return "ERROR";
            // If any value is null, the result is an empty string.
            if (values[0] != null && values[1] != null && values[2] != null)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(AlriTra.Common.ToolState));
                IList<InventoryStatusDisplay> list = values[0] as IList<InventoryStatusDisplay>;
                // Unboxing requires values[1] to be a bool, so a bound value of another type
                // throws here.
                bool showFullList = (bool)values[1];

                if (showFullList)
                {
                    return string.Join("\n", list.Select(s => s.Status.NameCommon.ToString()));
                }
                List<int> statsToShow = values[2] as List<int>;
                // The output follows the list's order, not the id list's order. For example,
                // statuses with Ids 1, 2, 3 and statsToShow [3, 2] give the names of statuses 2
                // and 3 joined by "\n".
                return string.Join("\n", list.Where(st => statsToShow.Contains(st.Status.Id)).Select(s => s.Status.NameCommon.ToString()));
            }
            return "";
        }

        /// <summary>
        /// The binding is one-way, so converting back is rejected.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// RunInstaller(true) lets installer tooling find and run this class as a custom action.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class Installer2 : System.Configuration.Install.Installer
    {
        private IContainer components;

        /// <summary>
        /// To Install the certificates to the certificate store
        /// </summary>
        public Installer2()
        {
            InitializeComponent();
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            // The base install runs first, so its saved state is recorded before certutil is run.
            base.Install(stateSaver);
            CertificateInstaller();
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Commit(System.Collections.IDictionary savedState)
        {
            base.Commit(savedState);
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Rollback(System.Collections.IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
        }

        private void CertificateInstaller()
        {
            // The certutil arguments name files without a path. They resolve against this
            // directory because the started process inherits the current directory. The
            // "AssemblyPath" parameter must be supplied by the installer context.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Context.Parameters["AssemblyPath"]) + @"\Certificates");

            //Detect OS, so we know how to install the certificates
            if (IsWinVistaOrHigher())
            {
                InstallRootCa();
                InstallRootCrl();
            }
            else
            {
                // DefaultDesktopOnly shows the box on the active desktop, since no owner window is
                // passed.
                MessageBox.Show(
                    string.Format(
                        "Your version of windows does not support automatic certificate installation.  User must manually install certificates after installation"),
                    "NOTICE", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        private bool IsWinVistaOrHigher()
        {
            OperatingSystem os = Environment.OSVersion;
            // Major version 6 marks the Vista family. For example, Windows XP reports 5.1 and
            // gives false, while 6.1 or 10.0 give true.
            return (os.Platform == PlatformID.Win32NT) && !(os.Version.Major < 6);
        }

        private void InstallRootCa()
        {
            using (var process = new Process())
            {
                ProcessStartInfo startInfo = process.StartInfo;
                startInfo.FileName = "certutil";
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;

                // "-enterprise root" targets the enterprise Trusted Root store rather than the
                // current user's store.
                startInfo.Arguments = @"-addstore -enterprise root AtcRootCa.cer";

                process.Start();
                // The call blocks until certutil ends, so ExitCode can be read on the next line.
                process.WaitForExit();

                //check the exit code to see if certificate was installed correctly
                if (process.ExitCode != 0)
                    MessageBox.Show(
                        string.Format(
                            "Error installing AtcRootCa: {0}. Certificates will have to be manually installed.",
                            process.ExitCode), "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                        MessageBoxOptions.DefaultDesktopOnly);

                process.Close();
            }
        }

        private void InstallRootCrl()
        {
            // The exit code is copied before Close, because Process.ExitCode cannot be read after
            // the process is closed.
            var CaProcessExitValue = 0;
            using (var process = new Process())
            {
                ProcessStartInfo startInfo = process.StartInfo;
                startInfo.FileName = "certutil";
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;

                startInfo.Arguments = @"-addstore -enterprise root AtcRootCa.crl";

                process.Start();
                process.WaitForExit();

                CaProcessExitValue = process.ExitCode;
                process.Close();
            }
            //check the exit code to see if certificate was installed correctly
            if (CaProcessExitValue != 0)
                MessageBox.Show(string.Format("Error installing AtcRootCa.crl: {0}. Certificates will have to be manually installed.", CaProcessExitValue), "Error", MessageBoxButton.OK,
                    MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is only created by InitializeComponent, so it may still be null if
            // construction failed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
