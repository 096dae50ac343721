using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using ATCGUI.BusinessClasses;

namespace ATCGUI
{
    /// <summary>
    /// The state of the box's wireless network adapters.
    /// </summary>
    public partial class WirelessWindow : Window
    {
        private readonly MediatorGUI mMediator;

        public WirelessWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
        }

        public void Refresh()
        {
            InterfaceList.ItemsSource = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                .Select(n => string.Format("{0}: {1} ({2})", n.Name, n.OperationalStatus, n.Description))
                .ToList();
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
