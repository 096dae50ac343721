using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ATC_Admin.BusinessClasses;
using AlriTra.Common;
using GUIStrings = Common.Resources.GUIStrings;

namespace ATC_Admin
{
    /// <summary>
    /// Chooses the ATC System Service the admin connects to: one of the services in the admin
    /// preferences, or a new machine and port. The choice becomes the preferences'
    /// SelectedServiceConnectionConfig and is saved to AtcAdminPreferences.xml.
    /// </summary>
    public partial class ServiceSelectorWindow : Window
    {
        private readonly MainWindow mMainWindow;

        public bool UserCancel { get; private set; }

        public ServiceSelectorWindow(MainWindow mainWindow)
        {
            mMainWindow = mainWindow;
            InitializeComponent();
        }

        private AdminPreferences Preferences
        {
            get { return mMainWindow.CurrentAdminPreferences; }
        }

        /// <summary>
        /// Without force, a service already selected (or the only one known) is taken without
        /// asking; otherwise the window asks the user.
        /// </summary>
        public void ShowDialog(bool force)
        {
            var configs = Preferences.ServiceConnectionConfigs ?? new ServiceConnectionConfig[0];
            if (!force)
            {
                var selected = Preferences.SelectedServiceConnectionConfig;
                if (selected != null && configs.Any(c => c.MachineName == selected.MachineName && c.Port == selected.Port))
                {
                    UserCancel = false;
                    return;
                }
                if (configs.Length == 1)
                {
                    Select(configs[0]);
                    return;
                }
            }

            ServicesListBox.ItemsSource = configs;
            ServicesListBox.SelectedItem = configs.FirstOrDefault(c => Preferences.SelectedServiceConnectionConfig != null
                && c.MachineName == Preferences.SelectedServiceConnectionConfig.MachineName
                && c.Port == Preferences.SelectedServiceConnectionConfig.Port) ?? configs.FirstOrDefault();
            UserCancel = true;
            ShowDialog();
        }

        private void Select(ServiceConnectionConfig config)
        {
            Preferences.SelectedServiceConnectionConfig = config;
            if (!AdminPreferencesManager.SaveAdminPreferences(Preferences))
            {
                MessageBox.Show(GUIStrings.FailedToSaveAdminPreferences);
            }
            UserCancel = false;
        }

        private void OnServiceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var config = ServicesListBox.SelectedItem as ServiceConnectionConfig;
            if (config != null)
            {
                MachineNameBox.Text = config.MachineName;
                PortBox.Text = config.Port;
            }
        }

        private void OnConnectClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            string machine = MachineNameBox.Text.Trim();
            string port = PortBox.Text.Trim();
            int portNumber;
            if (machine.Length == 0 || !int.TryParse(port, out portNumber) || portNumber <= 0 || portNumber > 65535)
            {
                MessageBox.Show(GUIStrings.BadServicePath);
                return;
            }

            var configs = Preferences.ServiceConnectionConfigs ?? new ServiceConnectionConfig[0];
            var config = configs.FirstOrDefault(c => string.Equals(c.MachineName, machine, StringComparison.OrdinalIgnoreCase) && c.Port == port);
            if (config == null)
            {
                // A machine not in the list yet is added with the default bindings and certificates.
                config = new ServiceConnectionConfig();
                config.LoadDefaults();
                config.MachineName = machine;
                config.DisplayName = machine;
                config.Port = port;
                Preferences.ServiceConnectionConfigs = configs.Concat(new[] { config }).ToArray();
            }

            Select(config);
            DialogResult = true;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            UserCancel = true;
            DialogResult = false;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (DialogResult != true)
            {
                UserCancel = true;
            }
        }
    }
}
