using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.ServiceModel;
using System.Collections.Concurrent;
using AtcDataContracts;
using Common;
using AtcAdminDatabase;
using ATC_Admin.Controls;

namespace ATC_Admin
{
    /// <summary>
    /// Interaction logic for MainWindowLayout.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        ///
        /// Interaction logic for Reports Tab
        ///
        /// </summary>
        #region Reports

        private String ReportName;

        #endregion
    }
}
