/*
 * A WPF window for editing the settings in AtcPreferences.xml, testing the database, file share
 * and web service they point to, creating a blank database, clearing old archive images and
 * event-log rows, and installing a software update. At startup the file is read into
 * mStoredPreferences and copied into bound properties and the two password boxes. Any edit sets
 * EditMode. Save checks the fields, encrypts any password typed since the last load, writes the
 * values back into the held Preferences object and serializes it to the same file. Undo copies the
 * held object back to the screen without rereading the file. Some actions use the on-screen values
 * and others use the saved ones.
 */
using AtcAdminDatabase;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using DranoRio;
using AlriTra.Common;
using Ionic.Zip;
using Microsoft.Win32;

namespace ServiceConfig
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// This version string is written to the startup log, compared with an update file's
        /// version in UpdateSoftwareClick, shown in the update confirmation, and recorded in the
        /// update history entry.
        /// </summary>
        private const string CurrentSystemVersion = "8.10.2.0";

        /// <summary>
        /// The preferences last loaded from or saved to disk. UndoUserEdits redisplays them, and
        /// SaveButtonClick compares against them to detect that the web service is being turned on.
        /// Save assigns the new values into this same object before writing it out.
        /// </summary>
        private Preferences mStoredPreferences;
        /// <summary>
        /// Used only by the host connection test, which runs UpdateAdminDatabase on the admin
        /// database after the test-table check passes.
        /// </summary>
        private readonly AdminDbUpdater updater = new AdminDbUpdater();
        private readonly EfDbOperator db = new EfDbOperator();
        private string mSystemName = "";
        private string mSQLServer = "";
        private string mDbName = "";
        private string mFileServer = "";
        private string mHostDbUserName = "";
        private bool mClientUseServiceForDbInfo;
        private string mClientDbUserName = "";
        private string mServicePort = "";
        private string mStreamingPort = "";
        private string mMetaDataPort = "";
        private bool mServiceAsTimeServer;
        private bool mClientDbUseWindowsAuthentication;
        private bool mSADbUseWindowsAuthentication;
        private bool mHostDbUseWindowsAuthentication;
        private bool mIsWebServiceEnabled;
        private string mWebServicePort = "";
        private string mWebServiceMetaDataPort = "";
        /// <summary>
        /// Mirrors Preferences.ModifiedConfig. When it is true, VerifyWebServiceCertificate returns
        /// without looking for or installing the certificate.
        /// </summary>
        private bool mModifiedConfig;

        /// <summary>
        /// EditMode becomes true on any user change and goes back to false when the display is
        /// reset or a save completes.
        /// </summary>
        private bool mEditMode = false;
        /// <summary>
        /// Set by the first change to the host password box. It tells ConfirmHostPWOk that the box
        /// holds typed plain text that must be encrypted before it is used or saved.
        /// </summary>
        private bool mHostPWEditMode = false;
        /// <summary>
        /// Does the same job for the client password box, as checked by ConfirmClientPWOk.
        /// </summary>
        private bool mClientPWEditMode = false;

        /// <summary>
        /// Builds the window and loads the preferences file, so the controls show the saved
        /// settings as soon as it opens.
        /// </summary>
        public MainWindow()
        {
            // Log.SelfHost is called before the first Log.Write so that the startup banner goes
            // through the log set up here.
            Log.SelfHost();
            Log.Write("***********************************\n Starting service configuration program (Version {0})", CurrentSystemVersion);
            // The window is its own data context, and it is set before InitializeComponent so that
            // the XAML bindings resolve against these properties from the start.
            DataContext = this;

            InitializeComponent();

            // Passing true makes InitializeDisplay read AtcPreferences.xml. A failure there is
            // shown in a message box rather than stopping the window from opening.
            InitializeDisplay(true);
        }

        /// <summary>
        /// The setters of these bound properties store the value and raise PropertyChanged only
        /// when it differs from the current one. Assigning the same value again therefore sends no
        /// notification.
        /// </summary>
        public string SystemName
        {
            get { return mSystemName; }
            set
            {
                if (mSystemName != value)
                {
                    mSystemName = value;
                    OnPropertyChanged("SystemName");
                }
            }
        }

        public string SQLServer
        {
            get { return mSQLServer; }
            set
            {
                if (mSQLServer != value)
                {
                    mSQLServer = value;
                    OnPropertyChanged("SQLServer");
                }
            }
        }

        public string DbName
        {
            get { return mDbName; }
            set
            {
                if (mDbName != value)
                {
                    mDbName = value;
                    OnPropertyChanged("DbName");
                }
            }
        }

        public string FileServer
        {
            get { return mFileServer; }
            set
            {
                if (mFileServer != value)
                {
                    mFileServer = value;
                    OnPropertyChanged("FileServer");
                }
            }
        }

        public string HostDbUserName
        {
            get { return mHostDbUserName; }
            set
            {
                if (mHostDbUserName != value)
                {
                    mHostDbUserName = value;
                    OnPropertyChanged("HostDbUserName");
                }
            }
        }

        public string ClientDbUserName
        {
            get { return mClientDbUserName; }
            set
            {
                if (mClientDbUserName != value)
                {
                    mClientDbUserName = value;
                    OnPropertyChanged("ClientDbUserName");
                }
            }
        }

        public string ServicePort
        {
            get { return mServicePort; }
            set
            {
                if (mServicePort != value)
                {
                    mServicePort = value;
                    OnPropertyChanged("ServicePort");
                }
            }
        }

        public string StreamingPort
        {
            get { return mStreamingPort; }
            set
            {
                if (mStreamingPort != value)
                {
                    mStreamingPort = value;
                    OnPropertyChanged("StreamingPort");
                }
            }
        }

        public string MetaDataPort
        {
            get { return mMetaDataPort; }
            set
            {
                if (mMetaDataPort != value)
                {
                    mMetaDataPort = value;
                    OnPropertyChanged("MetaDataPort");
                }
            }
        }

        public bool ClientUseServiceForDbInfo
        {
            get { return mClientUseServiceForDbInfo; }
            set
            {
                if (mClientUseServiceForDbInfo != value)
                {
                    mClientUseServiceForDbInfo = value;
                    OnPropertyChanged("ClientUseServiceForDbInfo");
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, this setter raises PropertyChanged on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public bool ServiceAsTimeServer
        {
            get { return mServiceAsTimeServer; }
            set
            {
                mServiceAsTimeServer = value;
                OnPropertyChanged("ServiceAsTimeServer");
            }
        }

        public bool ClientDbUseWindowsAuthentication
        {
            get { return mClientDbUseWindowsAuthentication; }
            set
            {
                if (mClientDbUseWindowsAuthentication != value)
                {
                    mClientDbUseWindowsAuthentication = value;
                    OnPropertyChanged("ClientDbUseWindowsAuthentication");
                }
            }
        }

        public bool SADbUseWindowsAuthentication
        {
            get { return mSADbUseWindowsAuthentication; }
            set
            {
                if (mSADbUseWindowsAuthentication != value)
                {
                    mSADbUseWindowsAuthentication = value;
                    OnPropertyChanged("SADbUseWindowsAuthentication");
                }
            }
        }

        public bool HostDbUseWindowsAuthentication
        {
            get { return mHostDbUseWindowsAuthentication; }
            set
            {
                if (mHostDbUseWindowsAuthentication != value)
                {
                    mHostDbUseWindowsAuthentication = value;
                    OnPropertyChanged("HostDbUseWindowsAuthentication");
                }
            }
        }

        public bool IsWebServiceEnabled
        {
            get { return mIsWebServiceEnabled; }
            set
            {
                if (mIsWebServiceEnabled != value)
                {
                    mIsWebServiceEnabled = value;
                    OnPropertyChanged("IsWebServiceEnabled");
                }
            }
        }

        public bool ModifiedConfig
        {
            get { return mModifiedConfig; }
            set
            {
                if (mModifiedConfig != value)
                {
                    mModifiedConfig = value;
                    OnPropertyChanged("ModifiedConfig");
                }
            }
        }

        public bool EditMode
        {
            get { return mEditMode; }
            set
            {
                if (mEditMode != value)
                {
                    mEditMode = value;
                    OnPropertyChanged("EditMode");
                }
            }
        }

        public bool HostPWEditMode
        {
            get { return mHostPWEditMode; }
            set
            {
                if (mHostPWEditMode != value)
                {
                    mHostPWEditMode = value;
                    OnPropertyChanged("HostPWEditMode");
                }
            }
        }

        public bool ClientPWEditMode
        {
            get { return mClientPWEditMode; }
            set
            {
                if (mClientPWEditMode != value)
                {
                    mClientPWEditMode = value;
                    OnPropertyChanged("ClientPWEditMode");
                }
            }
        }

        public string WebServicePort
        {
            get { return mWebServicePort; }
            set
            {
                if (mWebServicePort != value)
                {
                    mWebServicePort = value;
                    OnPropertyChanged("WebServicePort");
                }
            }
        }

        public string WebServiceMetaDataPort
        {
            get { return mWebServiceMetaDataPort; }
            set
            {
                if (mWebServiceMetaDataPort != value)
                {
                    mWebServiceMetaDataPort = value;
                    OnPropertyChanged("WebServiceMetaDataPort");
                }
            }
        }

        /// <summary>
        /// Reads AtcPreferences.xml from the working directory. If no Windows service name is
        /// stored, it fills in the default display name so the service list has something to
        /// preselect.
        /// </summary>
        private Preferences LoadConfigPreferences()
        {
            var preferences = Preferences.LoadFromXml("AtcPreferences.xml");
            if (string.IsNullOrWhiteSpace(preferences.WindowsServiceName))
            {
                preferences.WindowsServiceName = "ATC System Service";
            }
            return preferences;
        }

        /// <summary>
        /// Copies every displayed setting from the given preferences onto the bound properties and
        /// controls. The numeric ports are turned into strings because the port fields are edited
        /// as text and parsed again on save.
        /// </summary>
        private void ResetDisplayedPreferences(Preferences preferences)
        {
            SystemName = preferences.ServiceName;
            SQLServer = preferences.DatabaseServer;
            HostDbUserName = preferences.DatabaseUser;
            ClientDbUserName = preferences.AdminDatabaseUser;
            // The stored passwords are put straight into the boxes in the form they were saved in.
            // They are encrypted only when ConfirmHostPWOk or ConfirmClientPWOk finds a fresh
            // edit.
            HostPasswordBox.Password = preferences.DatabasePassword;
            ClientPasswordBox.Password = preferences.AdminDatabasePassword;
            DbName = preferences.DatabaseName;
            FileServer = preferences.FileServerPath;
            IsWebServiceEnabled = preferences.IsWebServiceEnabled;
            ServicePort = preferences.AtcServicePort.ToString();
            StreamingPort = preferences.AtcServiceStreamingPort.ToString();
            MetaDataPort = preferences.AtcServiceMetaDataPort.ToString();
            WebServicePort = preferences.AtcWebServicePort.ToString();
            WebServiceMetaDataPort = preferences.AtcWebServiceMetaDataPort.ToString();
            EnableWebService.IsChecked = preferences.IsWebServiceEnabled;
            ClientUseServiceForDbInfo = preferences.UseServiceForDbCalls;
            ServiceAsTimeServer = preferences.UseServiceAsTimeServer;
            ModifiedConfig = preferences.ModifiedConfig;

            // Windows authentication is inferred rather than stored. It is on whenever either the
            // user name or the password is empty. For example, user "svc" with an empty password
            // gives true, and both fields filled gives false.
            HostDbUseWindowsAuthentication = string.IsNullOrEmpty(HostDbUserName) || string.IsNullOrEmpty(HostPasswordBox.Password);
            ClientDbUseWindowsAuthentication = string.IsNullOrEmpty(ClientDbUserName) || string.IsNullOrEmpty(ClientPasswordBox.Password);

            // These flags are cleared last, after every field and password box above has been
            // assigned, so the values just loaded count as unedited.
            EditMode = false;
            HostPWEditMode = false;
            ClientPWEditMode = false;
        }

        /// <summary>
        /// Fills the service combo box with the sorted display names of services that run in their
        /// own process. It preselects the target only when that exact display name is in the list.
        /// Otherwise the selection is left unset, and save would then store a null service name.
        /// </summary>
        private void RefreshWindowsServicesList(string targetServiceName)
        {
            var windowsServices = ServiceController.GetServices();

            WindowsServices.ItemsSource =
                windowsServices.Where(s => s.ServiceType == ServiceType.Win32OwnProcess)
                    .Select(s => s.DisplayName).ToList().OrderBy(s => s);

            if (WindowsServices.Items.Contains(targetServiceName))
            {
                WindowsServices.SelectedItem = targetServiceName;
            }
        }

        /// <summary>
        /// With loadFromFile false, the display is rebuilt from the preferences already held in
        /// memory, which is how Undo discards edits. With true, the file is read again first.
        /// </summary>
        private void InitializeDisplay(bool loadFromFile)
        {
            try
            {
                if (loadFromFile)
                {
                    // what is currently stored as the applied configuration
                    mStoredPreferences = LoadConfigPreferences();
                    Log.Write(mStoredPreferences.LogInfo());
                }

                RefreshWindowsServicesList(mStoredPreferences.WindowsServiceName);
                ResetDisplayedPreferences(mStoredPreferences);

                // Limits both date pickers to today or earlier, so a cutoff date in the future
                // can't be chosen.
                ClearImagesFromDate.DisplayDateEnd = DateTime.Today;
                ClearLogEventsFromDate.DisplayDateEnd = DateTime.Today;

            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to initialize display: " + ex);
            }
        }

        /// <summary>
        /// Edits exist only in the bound properties and controls, so redisplaying the held
        /// preferences is enough to undo them.
        /// </summary>
        private void UndoUserEdits()
        {
            InitializeDisplay(false);
        }


        /// <summary>
        /// Lists the SQL Server instances that answer on the network in a popup menu. Picking an
        /// entry sets SQLServer.
        /// </summary>
        private void SQLBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            // offers the SQL Server instances that answer on the network as "server\instance"
            Cursor = System.Windows.Input.Cursors.Wait;
            // GetDataSources blocks until the network search ends, which is why the wait cursor is
            // shown only around this call.
            DataTable sources = SqlDataSourceEnumerator.Instance.GetDataSources();
            Cursor = null;

            var menu = new ContextMenu { PlacementTarget = SQLBrowseButton };
            foreach (DataRow row in sources.Rows)
            {
                // A default instance has no instance name. For such a row, `as string` yields
                // null, and only the server name is used. For example, server "DBHOST" with
                // instance "SQLEXPRESS" gives "DBHOST\SQLEXPRESS", while an empty instance gives
                // "DBHOST".
                string instance = row["InstanceName"] as string;
                string server = string.IsNullOrEmpty(instance) ? (string)row["ServerName"] : row["ServerName"] + @"\" + instance;
                var item = new MenuItem { Header = new TextBlock { Text = server } };
                // `server` is declared inside the loop, so each menu item's handler captures its
                // own value rather than the last one.
                item.Click += (s, a) => SQLServer = server;
                menu.Items.Add(item);
            }

            // When no rows come back, the user gets a message instead of an empty menu.
            if (menu.Items.Count == 0)
            {
                MessageBox.Show("No SQL Server instances were found.");
                return;
            }
            menu.IsOpen = true;
        }

        /// <summary>
        /// Runs a SQL script embedded as a WPF resource under Resources/. The script text is split
        /// into batches on the text "GO", with empty pieces dropped, and each batch runs on a
        /// connection that is opened and closed around it. The try wraps the whole loop, so the
        /// first failing batch is logged and shown and the rest of that script is skipped. The
        /// caller still goes on to its next script.
        /// </summary>
        private void ExecuteSqlScript(string connectionName, string fileName)
        {
            using (var conn = (new SqlConnection { ConnectionString = connectionName }))
            {
                using (
                    var stream =
                        Application.GetResourceStream(
                            new Uri($"pack://application:,,,/ServiceConfig;component/Resources/{fileName}")).Stream)
                using (var reader = new StreamReader(stream))
                {
                    var sqlCommands = reader.ReadToEnd().Split(new[] { "GO" }, StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        foreach (var commandString in sqlCommands)
                        {
                            conn.Open();
                            var cmd = new SqlCommand(commandString, conn);
                            cmd.ExecuteReader();
                            conn.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(Log.Type.Error, "Failed to execute SQL command: {0}", ex);
                        MessageBox.Show($"Failed to execute SQL command: {ex}");
                    }
                }
            }
        }

        /// <summary>
        /// Creates the database by running four embedded scripts against the typed SQL Server,
        /// using either the SA login fields or Windows authentication. It asks for confirmation
        /// first and finishes with a message telling the user to review any errors shown along the
        /// way.
        /// </summary>
        private void CreateDatabaseButton_Click(object sender, RoutedEventArgs e)
        {
            var confirm = MessageBox.Show("This will attempt to create a blank database on the SQL server that has been specified.  Are you sure that you want to do this?", "", MessageBoxButton.YesNo);
            if (confirm != MessageBoxResult.Yes)
            {
                return;
            }
            Log.Write("User requested create blank database on server {0}", SQLServer);
            // A null SQLServer becomes an empty data source, so the builder gets a value and the
            // failure surfaces when the scripts try to connect.
            var connectionBuilder = new SqlConnectionStringBuilder { DataSource = SQLServer ?? string.Empty };
            // IsChecked is nullable. Only an explicit true selects integrated security, and
            // unchecked or indeterminate use the typed SA user name and password.
            if (SAWindowsAuthenticationBox.IsChecked != null && SAWindowsAuthenticationBox.IsChecked.Value)
            {
                connectionBuilder.IntegratedSecurity = true;
            }
            else
            {
                connectionBuilder.UserID = SAUserNameTextBox.Text;
                connectionBuilder.Password = SAPasswordBox.Password;
            }

            // The catalog is set just before each script runs. Scripts 1 and 3 run in master, and
            // scripts 2 and 4 connect to ATC-Administrator, so that database has to exist by the
            // time script 2 opens its connection.
            connectionBuilder.InitialCatalog = "master";
            ExecuteSqlScript(connectionBuilder.ConnectionString, "ATC Create SQL dB (1 of 4).sql");

            connectionBuilder.InitialCatalog = "ATC-Administrator";
            ExecuteSqlScript(connectionBuilder.ConnectionString, "ATC Create SQL dB (2 of 4).sql");

            connectionBuilder.InitialCatalog = "master";
            ExecuteSqlScript(connectionBuilder.ConnectionString, "ATC Create SQL dB (3 of 4).sql");

            connectionBuilder.InitialCatalog = "ATC-Administrator";
            ExecuteSqlScript(connectionBuilder.ConnectionString, "ATC Create SQL dB (4 of 4).sql");

            Log.Write("Blank database creation done");
            MessageBox.Show("Database creation script completed.  Please address any error messages that might have appeared during the process.");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips raising the event when nothing has subscribed to it.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        #region Config


        /// <summary>
        /// These three handlers let any text, check box or combo box change in the form mark it as
        /// edited.
        /// </summary>
        private void UserEditTextChanged(object sender, TextChangedEventArgs e)
        {
            EditMode = true;
        }

        private void UserEditBoolChanged(object sender, RoutedEventArgs e)
        {
            EditMode = true;
        }

        private void UserEditComboChanged(object sender, SelectionChangedEventArgs e)
        {
            EditMode = true;
        }

        /// <summary>
        /// Finds the selected display name among the installed services and shows that service's
        /// current status.
        /// </summary>
        private void OnServiceStatusRefreshClick(object sender, RoutedEventArgs e)
        {
            if (WindowsServices.SelectedItem != null)
            {
                var service =
                    new ServiceController(
                        ServiceController.GetServices()
                            .FirstOrDefault(s => s.DisplayName == (string)WindowsServices.SelectedItem).ServiceName);
                ServiceStatusTextBlock.Text = service.Status.ToString();
            }
            else
            {
                MessageBox.Show("Please select the ATC Windows Service");
            }
        }

        /// <summary>
        /// Starts the selected service and waits up to 10 seconds for it to report Running. If it
        /// doesn't get there in time, WaitForStatus throws a timeout exception, which is caught
        /// below and shown as a start failure.
        /// </summary>
        private void OnServiceStartClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Log.Write("User input");
                if (WindowsServices.SelectedItem != null)
                {
                    var service =
                        new ServiceController(
                            ServiceController.GetServices()
                                .FirstOrDefault(s => s.DisplayName == (string)WindowsServices.SelectedItem).ServiceName);
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 0, 10));
                    // Refresh rereads the service state so that the status text shows the state
                    // after the wait.
                    service.Refresh();
                    ServiceStatusTextBlock.Text = service.Status.ToString();
                }
                else
                {
                    MessageBox.Show("Please select the ATC Windows Service");
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "Cannot start service: {0}", ex);
                MessageBox.Show($"Failed to start the ATC Service: {ex}");
            }
        }

        /// <summary>
        /// Stops the selected service and waits up to 10 seconds for Stopped. UpdateSoftwareClick
        /// also calls it directly with null event arguments, which this method never reads.
        /// </summary>
        private void OnServiceStopClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Log.Write("User input");
                if (WindowsServices.SelectedItem != null)
                {
                    var service =
                        new ServiceController(
                            ServiceController.GetServices().FirstOrDefault(s => s.DisplayName == (string)WindowsServices.SelectedItem).ServiceName);
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 0, 10));
                    service.Refresh();
                    ServiceStatusTextBlock.Text = service.Status.ToString();
                }
                else
                {
                    MessageBox.Show("Please select the ATC Windows Service");
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "Cannot stop service: {0}", ex); 
                MessageBox.Show($"Failed to stop the ATC Service: {ex}");
            }
        }

        /// <summary>
        /// Validates the form and writes it to AtcPreferences.xml. The first field that fails shows
        /// a message and ends the save with nothing written, so later fields are not checked.
        /// </summary>
        private void SaveButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Log.Write("User requested save changes");
                // The certificate is checked only when the web service goes from disabled in the
                // saved preferences to checked on screen. Re-saving while it is already enabled
                // skips this.
                if (!mStoredPreferences.IsWebServiceEnabled && EnableWebService.IsChecked == true)
                {
                    VerifyWebServiceCertificate();
                    MessageBox.Show("To complete enabling of the web service the ATC system service must be stopped and restarted.");
                }

                // Both checks always return true. Their real work is encrypting any freshly typed
                // password in its box, so from here on the boxes hold the form that is saved.
                if (ConfirmHostPWOk() && ConfirmClientPWOk())
                {
                    if (!HostDbUseWindowsAuthentication && string.IsNullOrWhiteSpace(HostDbUserName))
                    {
                        MessageBox.Show("Please enter a value for the Service Host Database Account User Name field");
                        return;
                    }
                    // A client user name is needed only when the client uses neither Windows
                    // authentication nor the service for its database details.
                    if (!ClientDbUseWindowsAuthentication && !ClientUseServiceForDbInfo && string.IsNullOrWhiteSpace(ClientDbUserName))
                    {
                        MessageBox.Show("Please enter a value for the Client Database Account User Name field");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(SystemName))
                    {
                        MessageBox.Show("Please enter a value for the ATC System Name field");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(SQLServer))
                    {
                        MessageBox.Show("Please enter a value for the SQL Server field");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(DbName))
                    {
                        MessageBox.Show("Please enter a value for the dB Name field");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(FileServer))
                    {
                        MessageBox.Show("Please enter a value for the file storage location field");
                        return;
                    }
                    int port;
                    // Each port must parse as an integer in the range 1 to 65535. For example,
                    // "0", "65536" and "80a" are all rejected with the message for that field.
                    if (!int.TryParse(ServicePort, out port) || !IsValidPort(port))
                    {
                        MessageBox.Show("Please enter a valid service port (1-65535)");
                        return;
                    }
                    int streamingPort;
                    if (!int.TryParse(StreamingPort, out streamingPort) || !IsValidPort(streamingPort))
                    {
                        MessageBox.Show("Please enter a valid service streaming port (1-65535)");
                        return;
                    }
                    int metadataPort;
                    if (!int.TryParse(MetaDataPort, out metadataPort) || !IsValidPort(metadataPort))
                    {
                        MessageBox.Show("Please enter a valid service metadata port (1-65535)");
                        return;
                    }
                    int webServicePort;
                    if (!int.TryParse(WebServicePort, out webServicePort) || !IsValidPort(webServicePort))
                    {
                        MessageBox.Show("Please enter a valid web service port (1-65535)");
                        return;
                    }
                    int webServiceMetaDataPort;
                    if (!int.TryParse(WebServiceMetaDataPort, out webServiceMetaDataPort) || !IsValidPort(webServiceMetaDataPort))
                    {
                        MessageBox.Show("Please enter a valid web service metadata port (1-65535)");
                        return;
                    }

                    // everything appears to be set correctly, so save off the preferences
                    var preferences = mStoredPreferences;
                    // The service is stored by its display name, which is what
                    // RefreshWindowsServicesList matches against on the next load.
                    preferences.WindowsServiceName = (string)WindowsServices.SelectedItem;
                    preferences.ServiceName = SystemName;
                    preferences.AdminDatabasePassword = ClientPasswordBox.Password;
                    preferences.AdminDatabaseUser = ClientDbUserName;
                    preferences.DatabaseUser = HostDbUserName;
                    preferences.DatabasePassword = HostPasswordBox.Password;
                    preferences.DatabaseServer = SQLServer;
                    preferences.DatabaseName = DbName;
                    preferences.FileServerPath = FileServer;
                    preferences.IsWebServiceEnabled = IsWebServiceEnabled;
                    preferences.AtcServicePort = port;
                    preferences.AtcServiceStreamingPort = streamingPort;
                    preferences.AtcServiceMetaDataPort = metadataPort;
                    preferences.AtcWebServicePort = webServicePort;
                    preferences.AtcWebServiceMetaDataPort = webServiceMetaDataPort;
                    preferences.UseServiceForDbCalls = ClientUseServiceForDbInfo;
                    preferences.UseServiceAsTimeServer = ServiceAsTimeServer;
                    preferences.ModifiedConfig = ModifiedConfig;

                    var ser = new XmlSerializer(typeof(Preferences));
                    // Writes to the working-directory file that LoadConfigPreferences reads,
                    // overwriting it with the serialized object.
                    var tw = new StreamWriter("AtcPreferences.xml");
                    ser.Serialize(tw, preferences);
                    tw.Close();

                    mStoredPreferences = preferences;
                    // Clearing EditMode after a successful write marks the saved values as the new
                    // baseline.
                    EditMode = false;

                    Log.Write(preferences.LogInfo());
                    Log.Write("Completed save changes");

                    MessageBox.Show(Common.Resources.GUIStrings.ServiceRestartForChanges);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Write(Log.Type.Error, "Failed in SaveButton_Click: {0}", ex);
                MessageBox.Show($"Failed to save: {ex.Message}");
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "Failed in SaveButton_Click: {0}", ex);
                MessageBox.Show("Failed to save settings: " + ex);
            }
        }

        /// <summary>
        /// Accepts 1 through 65535. Zero and anything above the 16-bit port range fail.
        /// </summary>
        private bool IsValidPort(int port)
        {
            return port > 0 && port < 65536;
        }

        /// <summary>
        /// Makes sure a certificate with subject name AtcWsCert is in the local machine's personal
        /// store. If none is found, it installs one from Certificates\AtcWsCert.pfx under the
        /// working directory, unless the configuration is marked as modified.
        /// </summary>
        private void VerifyWebServiceCertificate()
        {
            if (ModifiedConfig)
            {
                Log.Write("ModifiedConfig is true so don't install the default cert");
                return;
            }

            using (var certStore = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                try
                {
                    // The store is opened read-write because the certificate may need to be added.
                    // The finally block closes it on every path, including the early return when
                    // the pfx file is missing.
                    certStore.Open(OpenFlags.ReadWrite);

                    // FindBySubjectName matches any certificate whose subject contains the name.
                    // Passing false for validOnly also counts expired or untrusted ones as already
                    // installed.
                    if (certStore.Certificates.Find(X509FindType.FindBySubjectName, "AtcWsCert", false).Count == 0)
                    {
                        Log.Write("Did not find AtcWsCert certificate in Current User store, trying to add it now");

                        string wsFileName;
                        if (File.Exists(@".\Certificates\AtcWsCert.pfx"))
                        {
                            wsFileName = @".\Certificates\AtcWsCert.pfx";
                        }
                        else
                        {
                            MessageBox.Show("The web service could not be properly configured because the AtcWsCert web service certificate was not installed and does not exist for installation.");
                            return;
                        }


                        // MachineKeySet with PersistKeySet stores the private key in the machine
                        // key container and keeps it after this process ends, so it stays with the
                        // certificate added to the LocalMachine store.
                        var theCert = new X509Certificate2(wsFileName, GetWebCertPassword(),
                            X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);

                        certStore.Add(theCert);

                        Log.Write("Successfully added AtcWsCert certificate to local machine store");
                    }
                    Log.Write("Found the AtcWsCert local machine certificate");
                }
                finally
                {
                    certStore.Close();
                }
            }
        }

        /// <summary>
        /// Reads the first line of wsCertPassword.txt from the working directory and decrypts it.
        /// An empty or missing first line returns null, while a missing file makes StreamReader
        /// throw.
        /// </summary>
        private static string GetWebCertPassword()
        {
            string password = null;

            using (var file = new StreamReader(@"wsCertPassword.txt"))
            {
                var encPassword = file.ReadLine();
                if (!string.IsNullOrEmpty(encPassword))
                {
                    password = Common.Encryption.DesDecrypt(encPassword);
                }
            }

            return password;
        }

        /// <summary>
        /// When the host password was edited, the box text is replaced with its encrypted form
        /// before the flag is cleared. A second call then sees the flag off and doesn't encrypt the
        /// text a second time.
        /// </summary>
        private bool ConfirmHostPWOk()
        {
            if (HostPWEditMode)
            {
                HostPasswordBox.Password = EncryptString(HostPasswordBox.Password);
                HostPWEditMode = false;
            }
            return true;
        }

        /// <summary>
        /// Does the same for the client password box, keyed on ClientPWEditMode.
        /// </summary>
        private bool ConfirmClientPWOk()
        {
            if (ClientPWEditMode)
            {
                ClientPasswordBox.Password = EncryptString(ClientPasswordBox.Password);
                ClientPWEditMode = false;
            }
            return true;
        }

        private void UndoButtonClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User requested cancel changes");
            UndoUserEdits();
        }

        /// <summary>
        /// Encrypts any freshly typed passwords before testing, so the connection factory gets
        /// passwords in the same form as saved ones.
        /// </summary>
        private void TestHostConnectionButton_Click(object sender, RoutedEventArgs e)
        {
            Log.Write("User requested test host connection");
            if (ConfirmHostPWOk() && ConfirmClientPWOk())
            {
                TestDbConnections();
            }
        }

        /// <summary>
        /// Tests the host login, then the client login, using the on-screen server, database and
        /// accounts. `connection` names the step under way, so any failure message names the right
        /// account. Each test is skipped with a notice when it uses Windows authentication, and the
        /// client test is also skipped when clients get their details from the service.
        /// </summary>
        private void TestDbConnections()
        {
            var attempt = AtcErrorCodes.NoError;
            var connection = "Host";
            try
            {
                if (HostDbUseWindowsAuthentication)
                {
                    Log.Write("Skipping host db test (using Windows authentication)");
                    MessageBox.Show("Skipping Host dB test (using Windows authentication)");
                }
                else
                {
                    Log.Write("Testing host db connection");
                    using (var adminDb = new AtcAdminDatabaseEntities(AdminConnectionStringFactory.CreateDatabaseConnection(
                        SQLServer, DbName, HostDbUserName, HostPasswordBox.Password, AdminConsts.AdminGuiEntity)))
                    {
                        // The host account proves it can create, write to and drop a table. Then
                        // UpdateAdminDatabase runs against the same database, and a non-success
                        // code from it ends the test with that code shown.
                        TestAddDeleteTable(adminDb);
                        attempt = updater.UpdateAdminDatabase(adminDb);
                    }
                    if (attempt != AtcErrorCodes.NoError)
                    {
                        MessageBox.Show($"{connection} connection test failed: {attempt.ToString()}");
                        return;
                    }
                }
                if (ClientUseServiceForDbInfo)
                {
                    Log.Write("Skipping client db test (using service for dB info)");
                    MessageBox.Show("Skipping client dB test (using service for dB info)");
                }
                else if (ClientDbUseWindowsAuthentication)
                {
                    Log.Write("Skipping client db test (using Windows authentication)");
                    MessageBox.Show("Skipping client dB test (using Windows authentication)");
                }
                else
                {
                    Log.Write("Testing client db connection");
                    // The label changes before the client connection is made, so an exception
                    // thrown from here on is reported as a Client failure.
                    connection = "Client";
                    using (var adminDb = new AtcAdminDatabaseEntities(AdminConnectionStringFactory.CreateDatabaseConnection(
                        SQLServer, DbName, ClientDbUserName, ClientPasswordBox.Password, AdminConsts.AdminGuiEntity)))
                    {
                        // First() reads one employee row, which shows the client login can read
                        // that table. It throws if the table is empty, and that is then reported
                        // as a failure.
                        adminDb.Employees.First();
                    }
                }
            }
            catch (Exception ex)
            {
                // The underlying exception is used because the Entity Framework layer wraps SQL
                // errors. Only a SqlException's Number picks one of the specific error codes, and
                // anything else becomes AdminDbError.
                var exBase = ex.GetBaseException();
                if (exBase is SqlException)
                {
                    var exSql = exBase as SqlException;
                    Log.Write("{2} test connection sql exception = {0}, : {1}", exSql.Number, exSql, connection);

                    if (exSql.Number == -1) // login timeout
                    {
                        attempt = AtcErrorCodes.AdminDbCannotFindServer;
                    }
                    else if (exSql.Number == 4060) // cannot open
                    {
                        attempt = AtcErrorCodes.AdminDbCannotOpenDb;
                    }
                    else if (exSql.Number == 18456) // login failure
                    {
                        attempt = AtcErrorCodes.AdminDbRejectedUser;
                    }
                    else if (exSql.Number == 1088 || exSql.Number == 262) // Cannot perform alter/create on '.mdf'/'.ldf'
                    {
                        attempt = AtcErrorCodes.AdminDbPermissionFailure; // dB creation permission failure -> not useful for users
                    }
                    else
                    {
                        attempt = AtcErrorCodes.AdminDbError;
                    }
                }
                else
                {
                    Log.Write("{1} test connection non-sql exception = {0}", ex, connection);
                    attempt = AtcErrorCodes.AdminDbError;
                }
            }
            if (attempt != AtcErrorCodes.NoError)
            {
                Log.Write("Test db connection failed");
                MessageBox.Show($"{connection} connection test failed: {attempt.ToString()}");
            }
            else
            {
                Log.Write("Test db connection successful");
                MessageBox.Show("Database connections successful");
            }
        }

        /// <summary>
        /// Any TestTable left over from an earlier run is dropped first so that the CREATE below
        /// cannot fail on an existing table. Then the table is created, given one row and dropped.
        /// </summary>
        private void TestAddDeleteTable(AtcAdminDatabaseEntities context)
        {
            if (db.DoesDbTableExist(context, "TestTable"))
            {
                DeleteTestTable(context);
            }
            AddTestTable(context);
            WriteToTestTable(context);
            DeleteTestTable(context);
        }

        private void AddTestTable(AtcAdminDatabaseEntities context)
        {
            Log.Write("Creating TestTable");
            context.ExecuteStoreCommand(@"
                    CREATE TABLE [dbo].[TestTable]
                    (
                        TestColumn              nvarchar(255)   NOT NULL
                    )
                ");
        }

        private void WriteToTestTable(AtcAdminDatabaseEntities context)
        {
            Log.Write("Inserting row into TestTable");
            context.ExecuteStoreCommand(@"
                        INSERT into [dbo].[TestTable] (TestColumn)
                        VALUES ('test column entry')
                    ");
        }

        private void DeleteTestTable(AtcAdminDatabaseEntities context)
        {
            Log.Write("Deleting TestTable");
            context.ExecuteStoreCommand(@"
                    DROP TABLE [dbo].[TestTable]
                ");
        }

        /// <summary>
        /// Passwords are saved and handed on in this encrypted form. The same library's DesDecrypt
        /// is used in GetWebCertPassword.
        /// </summary>
        private string EncryptString(string plainText)
        {
            return Common.Encryption.DesEncrypt(plainText);
        }

        /// <summary>
        /// Switching the SA login to Windows authentication clears the typed SA credentials, so
        /// CreateDatabaseButton_Click never mixes them with integrated security.
        /// </summary>
        private void SAWindowsAuthenticationBoxChecked(object sender, RoutedEventArgs e)
        {
            SAUserNameTextBox.Text = string.Empty;
            SAPasswordBox.Password = string.Empty;
        }

        /// <summary>
        /// When saved host credentials exist, switching to Windows authentication asks for
        /// confirmation, because those credentials will be cleared. If the user declines, the flag
        /// is set back to false. With no saved credentials, the fields are simply cleared.
        /// </summary>
        private void HostWindowsAuthenticationBoxChecked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(mStoredPreferences.DatabaseUser) && !string.IsNullOrEmpty(mStoredPreferences.DatabasePassword))
            {
                if (
                    MessageBox.Show(
                        $"Using Windows Authentication for the Host SQL account requires your SQL administrator to allow db_datareader, db_datawriter, and db_ddladmin roles to the {DbName} database for the Windows account running the ATC Service.  Are you sure that you want to do this?",
                        "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    EditMode = true;
                    HostDbUserName = string.Empty;
                    HostPasswordBox.Password = string.Empty;
                }
                else
                {
                    HostDbUseWindowsAuthentication = false;
                }
            }
            else
            {
                HostDbUserName = string.Empty;
                HostPasswordBox.Password = string.Empty;
            }
        }

        private void HostWindowsAuthenticationBoxUnchecked(object sender, RoutedEventArgs e)
        {
            EditMode = true;
        }

        /// <summary>
        /// This mirrors the host handler for the client account. The warning lists only the read
        /// role needed by every user of the administration software.
        /// </summary>
        private void ClientWindowsAuthenticationBoxChecked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(mStoredPreferences.AdminDatabaseUser) && !string.IsNullOrEmpty(mStoredPreferences.AdminDatabasePassword))
            {
                if (
                    MessageBox.Show(
                        $"Using Windows Authentication for the Client SQL account requires your SQL administrator to allow db_datareader roles to the {DbName} database for the Windows account of all users using the ATC Administrationsoftware.  Are you sure that you want to do this?",
                        "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    EditMode = true;
                    ClientDbUserName = string.Empty;
                    ClientPasswordBox.Password = string.Empty;
                }
                else
                {
                    ClientDbUseWindowsAuthentication = false;
                }
            }
            else
            {
                ClientDbUserName = string.Empty;
                ClientPasswordBox.Password = string.Empty;
            }
        }

        private void ClientWindowsAuthenticationBoxUnchecked(object sender, RoutedEventArgs e)
        {
            EditMode = true;
        }

        /// <summary>
        /// Only the first change after a load or save sets the flags. Later keystrokes leave them
        /// as they are until ConfirmClientPWOk encrypts the text and clears the flag.
        /// </summary>
        private void ClientPassword_TextChanged(object sender, RoutedEventArgs e)
        {
            if (!ClientPWEditMode)
            {
                ClientPWEditMode = true;
                EditMode = true;
            }
        }

        private void HostPassword_TextChanged(object sender, RoutedEventArgs e)
        {
            if (!HostPWEditMode)
            {
                HostPWEditMode = true;
                EditMode = true;
            }
        }

        /// <summary>
        /// Checks that the file storage path typed in the FileServerName box, saved or not, can be
        /// written to. It deletes any old test.txt there, creates and writes a new one, and then
        /// deletes it, all inside an Impersonator scope that ends when the using block exits.
        /// </summary>
        private void OnTestFileStorageLocation(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new Impersonator("Local System", "NT AUTHORITY", ""))
                {
                    var testFilePath = FileServerName.Text + @"\test.txt";
                    if (File.Exists(testFilePath))
                    {
                        File.Delete(testFilePath);
                    }

                    using (var outputFile = File.CreateText(testFilePath))
                    {
                        outputFile.WriteLine("This is a test.  This is only a test.");
                    }
                    File.Delete(testFilePath);
                }

                MessageBox.Show("Successful client connection!");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fail!: " + ex);
            }
        }

        private void OnEnableWebServiceClick(object sender, RoutedEventArgs e)
        {
            EditMode = true;
        }

        /// <summary>
        /// Calls GetSoftwareVersion on the web service at localhost on the saved port, not the one
        /// on screen, so port changes must be saved before they can be tested. The button is
        /// disabled during the call and re-enabled afterwards, since both catches handle the error
        /// without rethrowing.
        /// </summary>
        private void OnTestWebServiceClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            TestWebService.IsEnabled = false;

            try
            {
                var serviceBinding = new WSHttpBinding()
                {
                    Security =
                    {
                        Mode = SecurityMode.Message,
                        Message = {ClientCredentialType = MessageCredentialType.Certificate}
                    },
                    MaxReceivedMessageSize = 4194303,
                    MessageEncoding = WSMessageEncoding.Mtom,
                    ReliableSession =
                    {
                        Enabled = true,
                        InactivityTimeout = TimeSpan.MaxValue
                    }
                };
                Log.Write("Created binding.");

                // The DNS identity AtcWsCert must match the certificate the service presents, or
                // WCF rejects the connection.
                var address = new EndpointAddress(new Uri($"http://localhost:{mStoredPreferences.AtcWebServicePort}/"),
                    EndpointIdentity.CreateDnsIdentity("AtcWsCert"));
                Log.Write("Created address.");

                var channelFactory = new ChannelFactory<AtcSystemService.IAtcCommunicationService>(serviceBinding, address);
                if (channelFactory.Credentials != null)
                {
                    // The client signs with the AtcWsCert certificate from the local machine
                    // store. If no certificate with that subject is found there, SetCertificate
                    // throws InvalidOperationException, which the first catch reports as a
                    // certificate problem.
                    channelFactory.Credentials.ClientCertificate.SetCertificate(StoreLocation.LocalMachine,
                                                                                StoreName.My,
                                                                                X509FindType
                                                                                    .FindBySubjectDistinguishedName,
                                                                                "CN=AtcWsCert");
                    channelFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode =
                        System.ServiceModel.Security.X509CertificateValidationMode.None;
                }
                var proxy = channelFactory.CreateChannel();

                var version = proxy.GetSoftwareVersion();
                var message = $"Successfully verified that the web service is up and running. Version = {version}";
                Log.Write(message);
                MessageBox.Show(message);
            }
            catch (System.InvalidOperationException ex)
            {
                Log.Write("Failed to get the web service certificate.  Make sure the AtcWsCert is properly installed. {0}", ex);
                MessageBox.Show("Failed to get the web service certificate.  Make sure the AtcWsCert is properly installed.");
            }
            catch (Exception ex)
            {
                Log.Write("TestWebService failed to connect to the web service. {0}", ex);
                MessageBox.Show("Failed to make a connection to the web service.  Make sure the web service port is correct and that you restarted the ATC Service to complete enabling of the web service.");
            }

            TestWebService.IsEnabled = true;
        }

        /// <summary>
        /// Deletes archive image files dated before the chosen date, after two confirmations, and
        /// then removes directories left empty. The button stays disabled while this runs and is
        /// re-enabled on every exit path.
        /// </summary>
        private void OnClearImagesClick(object sender, RoutedEventArgs e)
        {
            int deleteCount = 0;
            ClearImagesButton.IsEnabled = false;

            if (!ClearImagesFromDate.SelectedDate.HasValue)
            {
                MessageBox.Show("You must select a date for the oldest images you wish to save.");
                ClearImagesButton.IsEnabled = true;
                return;
            }

            if (MessageBox.Show($"WARNING: You are about to remove archive images older than {ClearImagesFromDate.SelectedDate} from the system.  These images will be permanently removed.  Are you sure you wish to continue?", "Warning!", MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                ClearImagesButton.IsEnabled = true;
                return;
            }

            if (MessageBox.Show($"WARNING: You are about to remove archive images older than {ClearImagesFromDate.SelectedDate} from the system.  These images will be permanently removed.  Are you REALLY sure you wish to continue?", "Warning!", MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                ClearImagesButton.IsEnabled = true;
                return;
            }

            try
            {
                Log.Write(Log.Type.Verbose, "Clearing archive images prior to {0}", ClearImagesFromDate.SelectedDate.ToString());

                // The search starts at the archive root under the saved file server path, not the
                // one on screen, and includes every subdirectory.
                var path = ArchiveImagePath.GetArchiveImageRootPath(mStoredPreferences.FileServerPath);

                foreach (var file in Directory.GetFiles(path, "*.*", SearchOption.AllDirectories))
                {
                    var fileInfo = new FileInfo(file);
                    DateTime? fileDate = ArchiveImagePath.GetDateFromArchiveImageFileName(fileInfo.Name);
                    // A file whose name gives no date triggers a prompt. Answering No stops the
                    // whole scan, although the empty-directory cleanup still runs.
                    if (!fileDate.HasValue && MessageBox.Show($"Could not delete {fileInfo.Name} file because it was not a valid archive image format. Do you want to continue?", null, MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        Log.Write(Log.Type.Verbose, "User did not continue after prompt for invalid file {0}", fileInfo.Name);
                        break;
                    }
                    // A null date makes this comparison false, so undated files are never deleted.
                    // Dated files are deleted only when strictly before the selected date; a file
                    // dated the selected day itself is kept.
                    if (fileDate < ClearImagesFromDate.SelectedDate)
                    {
                        try
                        {
                            fileInfo.Delete();
                            deleteCount++;
                        }
                        catch (UnauthorizedAccessException)
                        {
                            if (MessageBox.Show($"Could not delete {fileInfo.Name} file because it was read only. Do you want to continue?", null, MessageBoxButton.YesNo) == MessageBoxResult.No)
                            {
                                Log.Write(Log.Type.Verbose, "User did not continue after prompt for possilbe read only file {0}", fileInfo.Name);
                                break;
                            }
                        }
                    }
                }

                CleanUpEmptyDirs(path);

            }
            catch (DirectoryNotFoundException dirEx)
            {
                Log.Write("Failed to clean out old image files because the ImageArchive dir didn't exist! {0}", dirEx);
                MessageBox.Show("Failed to clean out old image files because the ImageArchive dir didn't exist!");
            }
            catch (Exception ex)
            {
                Log.Write("Failed to clean out old image files! {0}", ex);
                MessageBox.Show("Failed to clean out old image files!  Contact Dortatro technical support for assistance.");
            }

            // The count covers only files actually deleted. The "Done" message appears even after
            // one of the failures above.
            Log.Write("Deleted {0} images", deleteCount);
            MessageBox.Show("Done");
            ClearImagesButton.IsEnabled = true;
        }

        /// <summary>
        /// Works through the tree depth-first, so child directories are emptied and removed before
        /// their parent is checked. A parent left with only empty subdirectories is therefore
        /// removed in the same pass.
        /// </summary>
        static void CleanUpEmptyDirs(string path)
        {
            var dirs = Directory.GetDirectories(path);
            foreach (var dir in dirs)
            {
                CleanUpEmptyDirs(dir);
            }

            // Directory.GetDirectories returns paths without a trailing separator, so the
            // "ArchiveImages\" check can only match a path passed in with that trailing backslash.
            // That is what keeps the starting directory when it is given in that form.
            if (Directory.GetDirectories(path).Count() == 0 && Directory.GetFiles(path).Count() == 0 && !path.EndsWith("ArchiveImages\\"))
            {
                Directory.Delete(path);
            }
        }

        /// <summary>
        /// Deletes event-log rows with EventTime before the chosen date, after two confirmations.
        /// The button is disabled for the duration.
        /// </summary>
        private void OnClearLogEventsClick(object sender, RoutedEventArgs e)
        {
            ClearLogEventsButton.IsEnabled = false;

            if (!ClearLogEventsFromDate.SelectedDate.HasValue)
            {
                MessageBox.Show("You must select a date for the oldest history events you wish to save.");
                ClearLogEventsButton.IsEnabled = true;
                return;
            }

            if (MessageBox.Show($"WARNING: You are about to remove history events older than {ClearLogEventsFromDate.SelectedDate} from the system.  These events will be permanently removed.  Are you sure you wish to continue?", "Warning!", MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                ClearLogEventsButton.IsEnabled = true;
                return;
            }

            if (MessageBox.Show($"WARNING: You are about to remove history events older than {ClearLogEventsFromDate.SelectedDate} from the system.  These events will be permanently removed.  Are you REALLY sure you wish to continue?", "Warning!", MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                ClearLogEventsButton.IsEnabled = true;
                return;
            }

            try
            {
                Log.Write(Log.Type.Verbose, "About to delete event logs older than {0}", ClearLogEventsFromDate.SelectedDate.ToString());
                // The connection comes from the preferences file reread from disk, using the
                // service host account, not from the unsaved on-screen fields.
                var preferences = LoadConfigPreferences();

                using (var adminDb = new AtcAdminDatabaseEntities(AdminConnectionStringFactory.CreateDatabaseConnection(
                    preferences.DatabaseServer, preferences.DatabaseName, preferences.DatabaseUser, preferences.DatabasePassword, AdminConsts.AdminServiceEntity)))
                {
                    // The command timeout is raised to 180 seconds for a large delete. A timeout
                    // still goes to the catch, whose message suggests picking an earlier date. The
                    // date is passed as a parameter rather than built into the SQL text.
                    adminDb.CommandTimeout = 180;
                    adminDb.ExecuteStoreCommand("DELETE FROM Eventlog WHERE EventTime < @clearTime", new SqlParameter("@clearTime", ClearLogEventsFromDate.SelectedDate));
                }

            }
            catch (Exception ex)
            {
                Log.Write("Failed to clear out log events. {0}", ex);
                MessageBox.Show("Failed to clean out old history events!  Attempting to delete a large number of events at once could cause a command timeout.  Try a date further back in time to reduce the number of events.  If that won't work  contact Dortatro technical support for assistance.");
            }
            Log.Write("Finished deleting event logs");
            MessageBox.Show("Done");
            ClearLogEventsButton.IsEnabled = true;
        }

        /// <summary>
        /// Installs an update from an ATC-&lt;version&gt;.atcu file. In order, it checks version
        /// compatibility and the active devices' hardware, confirms with the user, stops the
        /// selected service, unpacks the update, records a history event and starts Updater.exe
        /// before closing this window. A failure to stop the service or to write the history event
        /// only warns and continues, but failures in unpacking end the update.
        /// </summary>
        private void UpdateSoftwareClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            try
            {
                var ofd = new OpenFileDialog
                {
                    DefaultExt = ".atcu",
                    Filter = @"ATC Unencrypted Update File (.atcu)|*.atcu",
                    Multiselect = false,
                    RestoreDirectory = true
                };
                if (ofd.ShowDialog() == true)
                {
                    // Keeps only the file name. LastIndexOf returns -1 when there is no backslash,
                    // which makes start 0 and keeps the whole string.
                    var start = ofd.FileName.LastIndexOf(@"\", StringComparison.Ordinal) + 1;
                    var fileName = ofd.FileName.Substring(start);

                    // parse updater version
                    if (fileName.StartsWith("ATC-") && fileName.EndsWith(".atcu"))
                    {
                        var verInfo = new int[4];

                        AtcSoftwareVersion updateVersion;
                        try
                        {
                            // The version is the text between the 4-character "ATC-" prefix and
                            // the 5-character ".atcu" suffix. For a 16-character name, that is 16
                            // - 5 - 4 = 7 characters starting at index 4. A name that
                            // AtcSoftwareVersion can't parse throws into the catch below.
                            updateVersion = new AtcSoftwareVersion(fileName.Substring("ATC-".Length, fileName.Length - ".atcu".Length - "ATC-".Length));
                            var currentVersion = new AtcSoftwareVersion(CurrentSystemVersion);

                            Log.Write("Update version = {0}", updateVersion.ToString());
                            if (!currentVersion.CanUpdateTo(updateVersion))
                            {
                                Log.Write(Log.Type.Error, "Software version not compatible; Current Version = {0}, Update Version = {1}", currentVersion.ToString(), updateVersion.ToString());
                                MessageBox.Show("The software version that you have selected is not compatible with your ATC system.");
                                return;
                            }
                            // These are the hardware types the target version lacks support for.
                            // The update is blocked if any active box in the on-screen host
                            // database has a HardwareConfig equal to one of these types' integer
                            // values.
                            var unSupportedHardwareTypes = currentVersion.UnsupportedHardware(updateVersion);
                            List<Box> boxes;

                            using (var adminDb = new AtcAdminDatabaseEntities(AdminConnectionStringFactory.CreateDatabaseConnection(
                                                                  SQLServer, DbName, HostDbUserName, HostPasswordBox.Password, AdminConsts.AdminGuiEntity)))
                            {
                                boxes = adminDb.Boxes.Where(d => !(d.Deactivated)).ToList();
                            }
                            foreach (var type in unSupportedHardwareTypes)
                            {
                                var hardware = (int)type;
                                if (boxes.Any(d => !d.Deactivated && d.HardwareConfig == hardware))
                                {
                                    Log.Write("Attempt to downgrade to version {0}.{1}.{2}.{3} blocked because it is not compatible with all of the devices in your system: Type = {4}", verInfo[0], verInfo[1], verInfo[2], verInfo[3], type.ToString());
                                    MessageBox.Show("The software version that you have selected is not compatible with all of the ATC devices in your system.");
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Write(Log.Type.Error, "Failed to parse System Update filename ({0}): {1}",
                                ofd.FileName, ex);
                            MessageBox.Show(Common.Resources.GUIStrings.FailedToLoadSystemUpdateFile);
                            return;
                        }
                        Log.Write("Asking user to confirm pending software update");
                        if (MessageBox.Show($"{Common.Resources.GUIStrings.SystemUpdateAreYouSure}\n" +
                                            $"     {Common.Resources.GUIStrings.CurrentVersion}: {CurrentSystemVersion}\n" +
                                            $"     {Common.Resources.GUIStrings.UpdateVersion}: {updateVersion}",
                                            Common.Resources.GUIStrings.ConfirmSystemUpdate,
                                            MessageBoxButton.YesNo)
                            == MessageBoxResult.Yes)
                        {
                            Log.Write("User confirmed pending software update");
                            var serviceName = string.Empty;
                            try
                            {
                                // The service name is looked up from the selected display name and
                                // kept for the arguments passed to Updater.exe. Without a
                                // selection, the update stops before anything is unpacked.
                                if (WindowsServices.SelectedItem != null)
                                {
                                    serviceName =
                                        ServiceController.GetServices()
                                            .FirstOrDefault(s => s.DisplayName == (string)WindowsServices.SelectedItem).ServiceName;
                                    var service = new ServiceController(serviceName);
                                    if (service.Status != ServiceControllerStatus.Stopped)
                                    {
                                        Log.Write("About to stop service");
                                        OnServiceStopClick(this, null);
                                    }
                                    else
                                    {
                                        Log.Write("Service is already stopped");
                                    }
                                }
                                else
                                {
                                    Log.Write("No selected service, informing user that a service must be selected to perform update");
                                    MessageBox.Show("Please select the ATC Windows Service");
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Write("Failed to properly stop the service. {0}", ex);
                                // This warning still lets the update go on, so the user is asked
                                // to stop the service by hand before pressing OK.
                                MessageBox.Show("Failed to stop the service.  Please ensure the service has been stopped before pressing OK to continue.");
                            }
                            try
                            {
                                Log.Write("Saving zip files to updates directory");
                                using (var zip = ZipFile.Read(ofd.FileName))
                                {
                                    var encryptedServiceZip = zip["service.zip"];
                                    var adminZip = zip["admin.zip"];
                                    var boxZip = zip["box.zip"];
                                    // The package must hold exactly three entries, named
                                    // service.zip, admin.zip and box.zip. Anything else is
                                    // rejected before extraction. Otherwise all three are
                                    // extracted, overwriting existing files, into
                                    // Updates\<version>.
                                    if (zip.Entries.Count != 3 || encryptedServiceZip == null ||
                                        adminZip == null || boxZip == null)
                                    {
                                        Log.Write(Log.Type.Error, "Improper update file");
                                        throw new Exception("Improper update file");
                                    }

                                    zip.ExtractAll(Path.Combine(@"Updates\", updateVersion.ToString()),
                                                ExtractExistingFileAction.OverwriteSilently);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Write("Failed to copy the software update zip files into the updates directory. {0}", ex);
                                MessageBox.Show(
                                    "Failed to copy the software update zip files into the updates directory.");
                                return;
                            }

                            try
                            {
                                Log.Write("Extracting service update");
                                // service.zip is extracted from the versioned Updates folder into
                                // a separate Update\ folder, overwriting existing files.
                                using (
                                    var zip =
                                        ZipFile.Read(string.Format("{0}\\{1}\\{2}", @"Updates\", updateVersion.ToString(),
                                                                   "service.zip")))
                                {
                                    zip.ExtractAll(@"Update\",
                                                ExtractExistingFileAction.OverwriteSilently);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Write("Failed to copy the service update zip file into the update directory. {0}", ex);
                                MessageBox.Show("Failed to copy the service update zip file into the update directory.");
                                return;
                            }

                            try
                            {
                                Log.Write("Inserting event log to record update");
                                using (var dbContext = new AtcAdminDatabaseEntities(AdminConnectionStringFactory.CreateDatabaseConnection(
                                    SQLServer, DbName, HostDbUserName, HostPasswordBox.Password, AdminConsts.AdminGuiEntity)))
                                {
                                    // The history entry records the from and to versions with a
                                    // UTC timestamp. A failure here is shown but does not stop the
                                    // update.
                                    var telemetry = $"{Common.Resources.GUIStrings.From}: {CurrentSystemVersion} {Common.Resources.GUIStrings.To}: {updateVersion}";
                                    var log = new EventLog { ActionId = (int)LogActions.ManualSystemSoftwareUpdate, EventTime = DateTime.UtcNow, Data = telemetry };
                                    dbContext.EventLogs.AddObject(log);
                                    dbContext.SaveChanges();
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Write("Failed to add a manual software update event to the history. {0}", ex);
                                MessageBox.Show("Failed to add a manual software update event to the history.");
                            }

                            try
                            {
                                Log.Write("Running updater to complete update");
                                // The arguments are this process's id, the batch file name, the
                                // quoted host executable name and the quoted service name. For
                                // process 1234 and service "Svc", that gives: 1234
                                // AtcServiceUpdater.bat "AtcSystemServiceHost.exe" "Svc".
                                var arguments = System.Diagnostics.Process.GetCurrentProcess().Id + " AtcServiceUpdater.bat " + "\"AtcSystemServiceHost.exe\" \"" + serviceName + "\"";
                                System.Diagnostics.Process.Start(@".\Updater.exe", arguments);
                            }
                            catch (Exception ex)
                            {
                                Log.Write(Log.Type.Error, "Failed: {0}", ex);
                                MessageBox.Show(Common.Resources.GUIStrings.FailedToLoadSystemUpdateFile);
                            }
                            Log.Write("Closing application");
                            // The window closes after the updater launch whether or not the launch
                            // succeeded.
                            Close();
                        }
                        else
                        {
                            Log.Write("User canceled pending software update");
                        }
                    }
                    else
                    {
                        Log.Write(Log.Type.Error, "Failed to parse header or footer in System Update filename ({0})",
                            ofd.FileName);
                        MessageBox.Show(Common.Resources.GUIStrings.FailedToLoadSystemUpdateFile);
                    }
                }
                else
                {
                    Log.Write("User did not select a file");
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "Failed to update system software: {0}", ex);
                MessageBox.Show(Common.Resources.GUIStrings.FailedToUpdateSystem);
            }
        }
        #endregion

        /// <summary>
        /// Marks the form as edited when the modified-configuration option changes.
        /// </summary>
        private void OnEnableModifiedConfigChanged(object sender, RoutedEventArgs e)
        {
            EditMode = true;
        }
    }
}
