using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using AlriTra.Common;
using ATCGUI.BusinessClasses;

namespace ATCGUI
{
    /// <summary>
    /// Joins the box to an ATC service: the service's address and a badge or an ATC user name and
    /// password; the mediator runs the join (Assimilator) and this window shows its progress. A tag
    /// conflict shows the conflicting tools.
    /// </summary>
    public partial class ServiceConnectionWindow : Window
    {
        private readonly MediatorGUI mMediator;
        private readonly bool mFromServiceScreen;

        public ServiceConnectionWindow(MediatorGUI mediator, bool fromServiceScreen)
        {
            mMediator = mediator;
            mFromServiceScreen = fromServiceScreen;
            InitializeComponent();
            if (mMediator.ServiceConnection != null)
            {
                MachineBox.Text = mMediator.ServiceConnection.MachineName;
                PortBox.Text = mMediator.ServiceConnection.Port;
            }
        }

        private void OnJoinClick(object sender, RoutedEventArgs e)
        {
            var connection = new ServiceConnectionConfig();
            connection.LoadDefaults();
            connection.DisplayName = MachineBox.Text;
            connection.MachineName = MachineBox.Text;
            connection.Port = PortBox.Text;

            AssimilatorArguments args = string.IsNullOrWhiteSpace(BadgeBox.Text)
                ? new AssimilatorArguments(connection, UserBox.Text, PasswordBox.Password, mMediator.SerialNumber, AtcSoftwareVersion.Current, mMediator.HardwareType, mMediator.HardwareRevision, mMediator.ChargerConfiguration)
                : new AssimilatorArguments(connection, BadgeBox.Text, mMediator.SerialNumber, AtcSoftwareVersion.Current, mMediator.HardwareType, mMediator.HardwareRevision, mMediator.ChargerConfiguration);

            JoinButton.IsEnabled = false;
            mMediator.JoinService(args, OnProgress, OnCompleted);
        }

        private void OnProgress(object sender, ProgressChangedEventArgs e)
        {
            JoinProgress.Value = e.ProgressPercentage;
            StatusText.Text = e.UserState as string;
        }

        private void OnCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            JoinButton.IsEnabled = true;
            if (e.Cancelled)
            {
                StatusText.Text = Common.Resources.GUIStrings.ProcessCancelledByUser;
            }
            else if (e.Error is TagConflictException)
            {
                var conflict = (TagConflictException)e.Error;
                List<BoxToolDisplay> tools = mMediator.ToolDisplayList.Where(t => conflict.ConflictToolIds.Contains(t.ToolId)).ToList();
                new TagConflictScreen(tools) { Owner = this }.ShowDialog();
            }
            else if (e.Error != null)
            {
                StatusText.Text = e.Error.Message;
            }
            else
            {
                StatusText.Text = e.Result as string;
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            mMediator.CancelJoinService();
            Close();
        }
    }
}
