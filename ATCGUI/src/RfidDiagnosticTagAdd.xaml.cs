using System;
using System.Linq;
using System.Windows;
using AlriTra.Common;
using ATCGUI.BusinessClasses;
using DranoRio;
using LockerHW;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI
{
    /// <summary>
    /// Gives a locker tool its RFID tag: a diagnostics scan lists the tags in the locker that no tool
    /// carries, and the chosen tag is stored on the chosen tagless tool.
    /// </summary>
    public partial class RfidDiagnosticTagAdd : Window
    {
        private const int ScanMs = 3000;
        private readonly MediatorGUI mMediator;

        public RfidDiagnosticTagAdd(MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
            mMediator.BoxEventAggregator.GetEvent<HWDiagnosticsResult>().Subscribe(OnDiagnosticsResult, ThreadOption.UIThread, true);
            Closed += (s, e) => mMediator.BoxEventAggregator.GetEvent<HWDiagnosticsResult>().Unsubscribe(OnDiagnosticsResult);
            RefreshTools();
        }

        private void RefreshTools()
        {
            ToolList.ItemsSource = mMediator.ToolDisplayList == null ? null
                : mMediator.ToolDisplayList.Where(t => t.Drawer == 0 && string.IsNullOrWhiteSpace(t.Tag)).ToList();
        }

        private void OnScanClick(object sender, RoutedEventArgs e)
        {
            ScanButton.IsEnabled = false;
            StatusText.Text = "";
            mMediator.BoxEventAggregator.GetEvent<HWDiagnosticsRequest>().Publish(ScanMs);
        }

        private void OnDiagnosticsResult(IDiagnosticsUpdate update)
        {
            var locker = update as LockerDiagnosticsUpdate;
            if (update.Type != DiagnosticsUpdateTypes.Finished || locker == null)
            {
                return;
            }
            ScanButton.IsEnabled = true;
            var known = mMediator.ToolDisplayList.Where(t => !string.IsNullOrWhiteSpace(t.Tag)).Select(t => t.Tag).ToList();
            TagList.ItemsSource = locker.ScanLists.SelectMany(l => l).Select(t => t.EpcTag)
                .Where(tag => !known.Contains(tag, StringComparer.OrdinalIgnoreCase))
                .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        private void OnAssignClick(object sender, RoutedEventArgs e)
        {
            string tag = TagList.SelectedItem as string;
            BoxToolDisplay tool = ToolList.SelectedItem as BoxToolDisplay;
            if (tag == null || tool == null)
            {
                return;
            }
            using (AtcBoxEntities db = new AtcBoxEntities(mMediator.DbConnection))
            {
                Tool dbTool = db.Tools.First(t => t.ToolID == tool.ToolId);
                dbTool.Tag = tag;
                db.SaveChanges();
            }
            tool.Tag = tag;
            mMediator.CreateLogEvent(LogActions.ToolTagChange, tool, tag);
            mMediator.BoxEventAggregator.GetEvent<RefreshToolList>().Publish(0);
            StatusText.Text = string.Format("{0}: {1}", tool.ToolName, tag);
            RefreshTools();
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
