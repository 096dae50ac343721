using System.Windows;
using System.ServiceModel;
using System.Windows.Resources;
using System.Windows.Shell;
using System.Windows.Controls;

using AtcAdminDatabase;
using AtcDataContracts;
using Common;

namespace ATC_Admin.Controls
{
    public partial class MainWindow : Window
    {
    }
}
