using DranoRio;
using ATCGUI.BusinessClasses;
using AlriTra.Common;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace ATCGUI
{
    /// <summary>
    /// Interaction logic for ServiceWindow.xaml
    /// </summary>
    public partial class ServiceWindow : Window
    {
        readonly MediatorGUI mMediator;
        bool mPaintRoisSent;
        ManufacturingWindow mManufacturingWindow;
        WirelessWindow mWirelessWindow;
        private ServicePingWindow mServicePingWindow;

        /// <summary>
        /// This is a hard-coded scancode map that disables gui access to the caps lock & windows keys
        /// </summary>
        private readonly byte[] mScancodeMap = { 0, 0, 0, 0, 0, 0, 0, 0, 5, 0, 0, 0, 0, 0, 91, 224, 0, 0, 92, 224, 0, 0, 56, 224, 0, 0, 56, 0, 0, 0, 0, 0 };

        /// <summary>
        /// This class is responsible for handling user interaction on the Service Window
        /// </summary>
        /// <param name="mediator"></param>
        public ServiceWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
            // DataContext is set after InitializeComponent, so XAML bindings resolve against the
            // mediator.
            DataContext = mMediator;

            // GUIDEV-994: Check registry, update button text
            var scancodemap = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Keyboard Layout\").GetValueNames();
            bool keyboardremaps = false;
            foreach (var keyname in scancodemap)
            {
                // The comparison is exact and case-sensitive, so a value name that differs only in
                // case is not matched.
                if (keyname == "Scancode Map")
                {
                    keyboardremaps = true;
                    break;
                }
            }

            if (keyboardremaps)
            {
                KeyboardRemapButton.Content = Common.Resources.GUIStrings.DisableKeyboardRemapping;
            }
            else
            {
                KeyboardRemapButton.Content = Common.Resources.GUIStrings.EnableKeyboardRemapping;
            }
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="HookTimeoutConfiguration"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnHookTimeoutConfigureClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User Input");

            try
            {
                // The argument string is the numeric op code, a space, then the current user's
                // SID, for example "<op> <sid>".
                LaunchDeviceConfigProcess(string.Format("{0} {1}", ((int)DeviceOSConfigModes.HookTimeoutConfig).ToString(), OperatingSystemConfig.CurrentUserSID));
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", ex);
                mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().
                    Publish(new MsgResponse
                                {
                                    Description = Common.Resources.GUIStrings.Error,
                                    Value = ReturnValue.Failure
                                }
                    );
            }
        }

        /// <summary>
        /// Launch the DeviceConfig process to handle changes that require Administrative rights.
        /// </summary>
        private void LaunchDeviceConfigProcess(string arguments)
        {
            try
            {
                // Run this entirely within its own process so that it can run elevated if required and not have
                //  to elevate the entire ATC-GUI. If we displayed UI the process would have to be owner of the
                //  desktop making communications with ATC-GUI significantly more complex. We'd need access to
                //  the console session which shouldn't be possible in the user session. NOTE that Administrators
                //  would be allowed to connect to the console session but obviously we donr't handle badging in
                //  and running the entire service at Administrator level just to call DeviceConfig out-stream.
                Process process = new Process
                {
                    EnableRaisingEvents = false,
                    StartInfo = { FileName = @"DeviceConfig.exe", Arguments = arguments }
                };
                // Start throws if DeviceConfig.exe cannot be found or started. The catch below
                // logs it and rethrows so each caller can show its own failure message.
                process.Start();
                // WaitForExit blocks the UI thread until DeviceConfig ends, so the window stays
                // unresponsive while the helper runs. The success message follows any exit,
                // because the exit code is never read.
                process.WaitForExit();
                process.Close();

                // Report results from DeviceConfig back to the user.
                mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().
                  Publish(new MsgResponse
                  {
                      Value = ReturnValue.OperationSucceeded,
                      Description = Common.Resources.GUIStrings.ChangesImplementedAfterPowerCycle,
                      Buttons = ButtonOptions.OkOnly
                  }
                    );
            }
            catch (Exception ex)
            {
                // The exception is logged here and again by the caller, so one failure leaves two
                // log entries.
                Log.Write(Log.Type.Error, "Failed: {0}", ex);
                // Indicate to caller that we failed (user message already output if we got this far).
                throw;
            }
        }

        /// <summary>
        /// Event handler. Called by Auto Configure Internal Network Settings button for handling click events.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnInternalNetworkAutoConfigureClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User Input");
            // This button now only informs the user. Nothing is launched or changed.
            MessageBox.Show("Built-in internal network configuration is no longer available. Contact technical support for assistance.");
        }

        /// <summary>
        /// Event handler. Called by Auto Configure Disk Write Cache Strategy button for handling click events.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDiskWriteCacheConfigureClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User Input");

            try
            {
                // Only the numeric op code is sent for the disk cache change. No further arguments
                // follow.
                LaunchDeviceConfigProcess(((int)DeviceOSConfigModes.DiskWriteCacheSetup).ToString());
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().
                    Publish(new MsgResponse
                    {
                        Description = Common.Resources.GUIStrings.Error,
                        Value = ReturnValue.Failure
                    }
                    );
            }
        }

        /// <summary>
        /// GUIDEV-994: Event handler for the Disable/Enable Keyboard Remap button
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnKeyboardRemapClick(object sender, RoutedEventArgs e)
        {
            try
            {
                /// Check if the user-defined scancode map exists.  If it does exist, delete it.  Otherwise write the appropriate bytes to a value called "Scancode Map" under the registry key "SYSTEM\CurrentControlSet\Control\Keyboard Layout\".
                /// The conversation goes like this from the ATC_GUI to DeviceConfig:
                /// ATCGui sends " <op code> <registry hive> <registry path to value name> <value name> <bytes of the scancode map> "
                /// The op codes are
                ///         0 Manage the Hook time-out value
                ///         1 Automatically configure the Internal Network Settings
                ///         2 Get Keyboard Remap State
                ///         3 Set Keyboard Remap State as Enabled
                ///         4 Manage the Hook Time-Out value
                ///         5 Change the Disk Write Cache values.
                /// The registry hive switch is "HKEY_LOCAL_MACHINE" = -1
                /// The registry path and the value name are strings surrounded by double quotes
                /// The bytes of the scancode map are the afore-mentioned array.  But they are converted to text with spaces inbetween they are sigened as.
                /// The "value type" - is always 0, because that's the only thing needed for this operation.
                /// DeviceConfig decodes those and goes about business.

                string registryhive = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Keyboard Layout";
                const string subvalue = "Scancode Map";
                // Registry.GetValue returns the supplied default, null, when the value is absent.
                // It returns null as well when the key does not exist.
                object scancodemapValue = Microsoft.Win32.Registry.GetValue(registryhive, subvalue, null);

                // Any existing "Scancode Map" value, whatever its bytes, counts as remapping being
                // on. This branch asks DeviceConfig to remove it.
                if (scancodemapValue != null)
                {
                    // Arguments are the op code, the hive switch -1, the quoted key path, the
                    // quoted value name and a value type of 0. Quoting keeps the spaces in
                    // "Keyboard Layout" and "Scancode Map" inside single arguments.
                    LaunchDeviceConfigProcess(string.Format("{0} {1} {2} {3} {4}", (int)DeviceOSConfigModes.RegistryChange, -1, string.Format("\"{0}\"", registryhive), string.Format("\"{0}\"", subvalue), 0));
                    // The label changes only when LaunchDeviceConfigProcess returns normally. If
                    // it throws, the label keeps its old text.
                    KeyboardRemapButton.Content = Common.Resources.GUIStrings.EnableKeyboardRemapping;
                }

                else
                {
                    var _keyboardDataValue = new StringBuilder();
                    // Each byte is written in decimal followed by a space. For example, {0, 5}
                    // becomes "0 5 ", and the trailing space ends up in the argument string.
                    foreach (var _value in mScancodeMap)
                        _keyboardDataValue.Append(string.Format("{0} ", (int)_value));
                    LaunchDeviceConfigProcess(string.Format("{0} {1} {2} {3} {4}", (int)DeviceOSConfigModes.RegistryChange, (int)RegistryValueKind.Binary, string.Format("\"{0}\"", registryhive), string.Format("\"{0}\"", subvalue), _keyboardDataValue.ToString()));
                    // As in the other branch, the label only flips after the helper process has
                    // exited without an exception.
                    KeyboardRemapButton.Content = Common.Resources.GUIStrings.DisableKeyboardRemapping;
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", ex);
                mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().
                  Publish(new MsgResponse
                  {
                      Description = Common.Resources.GUIStrings.Error,
                      Value = ReturnValue.Failure
                  });
            }
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="ExitGui"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnExitGuiClick(object sender, RoutedEventArgs e)
        {
            // The exit is not logged here. The shutdown is left to subscribers of
            // ShutdownSystemRequest.
            mMediator.BoxEventAggregator.GetEvent<ShutdownSystemRequest>().Publish(
                new ShutdownArgs
                {
                    ShutdownType = ShutdownOptions.ServiceOpenShutdown
                });
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="NetworkSettings"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnNetworkSettingsClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User requested Network Settings window from the service window.");
            mMediator.LaunchOsNetworkSettings();
        }

        /// <summary>
        /// Event handler.
        /// Called when the user clicks the Wireless Networks button.
        /// Ensures any existing window is refreshed to the current system state and
        /// brought to the foreground.
        /// Tablet input users should note that screen scaling does confuse the process
        /// (mouse, etc) and focus may need to be switched manually in such instances.
        /// </summary>
        /// <param name="sender">Event generator.</param>
        /// <param name="e">Event data/arguments.</param>
        private void OnWirelessClick(object sender, RoutedEventArgs e)
        {
            // The wireless window is created once and reused on later clicks. Setting Owner keeps
            // it above this window and closes it with this window.
            if (mWirelessWindow == null)
            {
                mWirelessWindow = new WirelessWindow(mMediator)
                {
                    Owner = this
                };
            }

            // Refresh runs before Show, so a reopened window shows the current system state rather
            // than what it showed earlier.
            mWirelessWindow.Refresh();
            mWirelessWindow.Show();
        }

        /// <summary>
        /// Event handler.
        /// Called when the user clicks the Service Connection Ping button.
        /// Ensures any existing window is refreshed to the current system state and
        /// brought to the foreground.
        /// Tablet input users should note that screen scaling does confuse the process
        /// (mouse, etc) and focus may need to be switched manually in such instances.
        /// </summary>
        /// <param name="sender">Event generator.</param>
        /// <param name="e">Event data/arguments.</param>
        private void OnServicePingTestClick(object sender, RoutedEventArgs e)
        {
            // Same reuse pattern as the wireless window: one instance per service window.
            if (mServicePingWindow == null)
            {
                mServicePingWindow = new ServicePingWindow(mMediator)
                {
                    Owner = this
                };
            }

            mServicePingWindow.Refresh();
            mServicePingWindow.Show();
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="SystemProperties"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSystemPropertiesClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception is reported with the fixed system-properties message and is not
                // logged.
                OperatingSystemConfig.LaunchSystemProperties();
            }
            catch
            {
                mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().
                    Publish(new MsgResponse
                                {
                                    Description = Common.Resources.GUIStrings.SystemPropertiesFailed,
                                    Value = ReturnValue.Failure
                                }
                    );
            }
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="TaskManager"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnTaskManagerClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The process is started and not waited for. Only a failure to start reaches the
                // catch, which shows the Task Manager message.
                new Process
                {
                    EnableRaisingEvents = false,
                    StartInfo = { FileName = @"taskmgr.exe", WindowStyle = ProcessWindowStyle.Normal }
                }.Start();
            }
            catch
            {
                mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().
                    Publish(new MsgResponse
                                {
                                    Description = Common.Resources.GUIStrings.TaskManagerFailed,
                                    Value = ReturnValue.Failure
                                }
                    );
            }
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="WindowsExplorer"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnWindowsExplorerClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Started without waiting. A start failure shows the Explorer message.
                new Process
                {
                    EnableRaisingEvents = false,
                    StartInfo = { FileName = @"explorer.exe", WindowStyle = ProcessWindowStyle.Normal }
                }.Start();
            }
            catch
            {
                mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().
                    Publish(new MsgResponse
                                {
                                    Description = Common.Resources.GUIStrings.WindowsExplorerFailed,
                                    Value = ReturnValue.Failure
                                }
                    );
            }
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the SSMS button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSSMSClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Started without waiting. A start failure shows the SQL Server Management Studio
                // message.
                new Process
                {
                    EnableRaisingEvents = false,
                    StartInfo = { FileName = @"ssms.exe", WindowStyle = ProcessWindowStyle.Normal }
                }.Start();
            }
            catch
            {
                mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().
                    Publish(new MsgResponse
                    {
                        Description = Common.Resources.GUIStrings.SQLServerMgmtStudioFailed,
                        Value = ReturnValue.Failure
                    }
                    );
            }
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="UniversalCardReaderConfigurator"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnUniversalCardReaderConfiguratorClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Locations are tried in this order and the first existing file wins.
                var possibleLocations = new[]
                {
                    @"C:\Program Files (x86)\RF IDeas\pcProx5\pcProxConfig.exe",
                    @"C:\Program Files\RF IDeas\pcProx5\pcProxConfig.exe",
                    @"C:\Program Files (x86)\RF IDeas\pcProx\pcProxConfig.exe",
                    @"C:\Program Files\RF IDeas\pcProx\pcProxConfig.exe",
            };

                var process= new Process { EnableRaisingEvents = false };

                // FileName starts as null so the check below can tell that no location matched.
                process.StartInfo.FileName = null;
                foreach (var path in possibleLocations)
                {
                    if (File.Exists(path))
                    {
                        process.StartInfo.FileName = path;
                        // The working directory is set to the executable's folder so the tool
                        // starts beside its own files.
                        process.StartInfo.WorkingDirectory = Path.GetDirectoryName(path);
                        break;
                    }
                }

                // A missing executable becomes an exception so the single catch below logs it and
                // shows the configurator failure message.
                if (string.IsNullOrWhiteSpace(process.StartInfo.FileName))
                {
                    throw new Exception("File not found");
                }

                process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                process.Start();
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", ex);
                mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().
                  Publish(new MsgResponse
                  {
                      Description = Common.Resources.GUIStrings.UniversalCardReaderConfiguratorFailed,
                      Value = ReturnValue.Failure
                  }
                    );
            }
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="Calibration"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnCalibrationClick(object sender, RoutedEventArgs e)
        {
            // The manufacturing window is created once and reused, owned by this window.
            if (mManufacturingWindow == null)
            {
                mManufacturingWindow = new ManufacturingWindow(mMediator)
                {
                    Owner = this
                };
            }
            mManufacturingWindow.ShowWindow();
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="HardwareConfiguration"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnHardwareConfigurationClick(object sender, RoutedEventArgs e)
        {
            // The previous ChargerPi state is captured before the reset so a change can be
            // detected at the end.
            var wasConfiguredPreviously = mMediator.ChargerConfiguration.HasFlag( ChargerConfig.ChargerPi );
            // The configuration is rebuilt from the answers. If every question gets No, it stays
            // None.
            mMediator.ChargerConfiguration = ChargerConfig.None;

            // Only Yes sets the flag. No leaves it unset.
            if (MessageBoxResult.Yes == MessageBox.Show(Common.Resources.GUIStrings.ExternalBatteryBaysPresentQuery, @"", MessageBoxButton.YesNo))
            {
                mMediator.ChargerConfiguration |= ChargerConfig.ExternalBatteries;
            }

            if (MessageBoxResult.Yes == MessageBox.Show(Common.Resources.GUIStrings.InternalUpsBatteryPresentQuery, @"", MessageBoxButton.YesNo))
            {
                mMediator.ChargerConfiguration |= ChargerConfig.InternalBattery;
            }

            // This is true when either battery question was answered Yes. It is computed before
            // the ChargerPi question, so ChargerPi alone never makes it true, and that question is
            // asked only when a battery is present.
            var internalNetworkAutoConfigureEnabled = ( (int)mMediator.ChargerConfiguration != 0 );

            if (internalNetworkAutoConfigureEnabled && MessageBoxResult.Yes == MessageBox.Show(Common.Resources.GUIStrings.LockboardPiPresentQuery, @"", MessageBoxButton.YesNo))
            {
                mMediator.ChargerConfiguration |= ChargerConfig.ChargerPi;
            }

            // The same parameter name is stored twice, as a boolean here and as the numeric flag
            // value on the next line.
            mMediator.SetBooleanParameter(BoxParameterNames.ChargerConfiguration, internalNetworkAutoConfigureEnabled);
            mMediator.SetLongParameter(BoxParameterNames.ChargerConfiguration, (int)mMediator.ChargerConfiguration);

            // The re-run prompt appears when the ChargerPi flag changed in either direction.
            // Otherwise only a restart is requested.
            if (mMediator.ChargerConfiguration.HasFlag( ChargerConfig.ChargerPi ) != wasConfiguredPreviously)
            {
                MessageBox.Show( @"Please re-run internal network configuration. Contact technical support for assistance." );
            }
            else
            {
                MessageBox.Show( Common.Resources.GUIStrings.UserRestartRequired );
            }
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="ViewLogFile"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnViewLogFileClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetCurrentLog may return null. The dialog then opens in .\Log relative to the
                // current directory with no file preselected.
                FileInfo logFile = Log.GetCurrentLog();

                //Create OpenFileDialog
                var dlg = new OpenFileDialog
                {
                    DefaultExt = string.Format(".{0}", "log"),
                    Filter = string.Format("Log files (.{0})|*.{0}", "log"),
                    InitialDirectory =  logFile == null ? ".\\Log": logFile.DirectoryName,
                    RestoreDirectory = true,
                    Multiselect = false,
                    FileName = logFile == null ? "": logFile.Name
                };

                //Display OpenFileDialog by calling ShowDialog method
                bool? result = dlg.ShowDialog();

                //Launch notepad with the selected file.
                if (result.GetValueOrDefault())
                {
                    // Notepad starts only when the dialog returns true. Cancel or close does
                    // nothing.
                    Process.Start(new ProcessStartInfo { FileName = "notepad.exe", Arguments = dlg.FileName, WindowStyle = ProcessWindowStyle.Maximized });
                }
            }
            catch (Exception ex)
            {
                // Failures from the dialog or from starting Notepad are logged and shown as one
                // generic message.
                Log.Write(Log.Type.Error, "Could not open selected log file: {0}", ex);
                MessageBox.Show("Could not open selected log file");
            }
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="CalTouchScreen"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnCalTouchScreenClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User requested touch screen calibration from the service window");
            mMediator.LaunchTouchScreenCalibration();
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="ServiceConfiguration"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnServiceConfigurationClick(object sender, RoutedEventArgs e)
        {
            // Unlike the wireless and ping windows, a new service connection window is created on
            // every click, so repeated clicks open several.
            var serviceConnnection = new ServiceConnectionWindow(mMediator, true) { Owner = this };
            serviceConnnection.Show();
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="ScanTest"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        void OnScanTestClick(object sender, RoutedEventArgs e)
        {

            // A new debug window is opened on each click.
            new DebugWindow(mMediator) { Owner = this }.Show();            
        }

        private void OnRfidDiagnosticTagAddClick(object sender, RoutedEventArgs e)
        {
            // A new tag window is opened on each click.
            new RfidDiagnosticTagAdd(mMediator) {Owner = this }.Show();
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="Back"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        void OnBackClick(object sender, RoutedEventArgs e)
        {
            // The window is collapsed rather than closed, so this instance and the child windows
            // it holds stay alive for reuse.
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Event handler.
        /// Called when the user clicks somewhere on the service window.
        /// Ensures that the auto-logout timer is reset.
        /// </summary>
        /// <param name="sender">Event generator.</param>
        /// <param name="e">Event data/arguments.</param>
        private void WindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseDown tunnels from the window down, so any click, including one on a
            // button, resets the logout timer before the button handles it.
            LogoutMonitor.ResetAutoLogoffTimer();
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="ChangeDateTime"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDateTimeClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User requested Date/Time change from the service window.");
            mMediator.LaunchOsDateTimeSettings();
        }

        /// <summary>
        /// Event handler.  Raised when the user clicks the <paramref name="PaintRois"/> button on the ATC GUI
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnPaintRoisClick(object sender, RoutedEventArgs e)
        {
            // The camera debug request is published at most once per window instance. Later clicks
            // do nothing, even after Back.
            if (mPaintRoisSent == false)
            {
                mPaintRoisSent = true;
                mMediator.BoxEventAggregator.GetEvent<SetCameraDebugOptionsRequest>().Publish(true);
            }
        }
    }
}
