using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using ATCGUI.BusinessClasses;

namespace ATCGUI
{
    /// <summary>
    /// Checks the way to the service: a ping of its machine and a TCP connect to its port.
    /// </summary>
    public partial class ServicePingWindow : Window
    {
        private const int TimeoutMs = 3000;
        private readonly MediatorGUI mMediator;

        public ServicePingWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
        }

        public void Refresh()
        {
            ResultList.Items.Clear();
            ServiceConnectionConfigResult(TroubleShootingSteps.Ping);
            ServiceConnectionConfigResult(TroubleShootingSteps.TcpPing);
        }

        private void ServiceConnectionConfigResult(TroubleShootingSteps step)
        {
            if (mMediator.ServiceConnection == null)
            {
                ResultList.Items.Add(string.Format("{0}: no service", step));
                return;
            }
            string host = mMediator.ServiceConnection.MachineName;
            string result;
            try
            {
                if (step == TroubleShootingSteps.Ping)
                {
                    using (var ping = new Ping())
                    {
                        PingReply reply = ping.Send(host, TimeoutMs);
                        result = string.Format("{0} {1} ms", reply.Status, reply.RoundtripTime);
                    }
                }
                else
                {
                    using (var client = new TcpClient())
                    {
                        bool connected = client.ConnectAsync(host, int.Parse(mMediator.ServiceConnection.Port)).Wait(TimeoutMs);
                        result = connected ? "Connected" : "Timed out";
                    }
                }
            }
            catch (Exception e)
            {
                result = e.GetBaseException().Message;
            }
            ResultList.Items.Add(string.Format("{0} {1}: {2}", step, host, result));
        }

        private void OnRefreshClick(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
