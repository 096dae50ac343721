using System;
using System.Windows;
using AlriTra.Common;
using ATCGUI.BusinessClasses;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI
{
    /// <summary>
    /// Service debugging: the RFID scan log, hardware diagnostics scans and the camera ROI overlay.
    /// </summary>
    public partial class DebugWindow : Window
    {
        private const int DiagnosticsScanMs = 2000;
        private readonly MediatorGUI mMediator;

        public DebugWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
            mMediator.BoxEventAggregator.GetEvent<RfidDebugLogAvailable>().Subscribe(OnDebugLog, ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<HWDiagnosticsResult>().Subscribe(OnDiagnostics, ThreadOption.UIThread, true);
            Closed += OnClosed;
        }

        private void OnDebugLog(string log)
        {
            LogText.AppendText(log + Environment.NewLine);
        }

        private void OnDiagnostics(IDiagnosticsUpdate update)
        {
            LogText.AppendText(update + Environment.NewLine);
        }

        private void OnPaintRoisClick(object sender, RoutedEventArgs e)
        {
            mMediator.BoxEventAggregator.GetEvent<SetCameraDebugOptionsRequest>().Publish(PaintRois.IsChecked == true);
        }

        private void OnDiagnosticsClick(object sender, RoutedEventArgs e)
        {
            mMediator.BoxEventAggregator.GetEvent<HWDiagnosticsRequest>().Publish(DiagnosticsScanMs);
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            mMediator.BoxEventAggregator.GetEvent<RfidDebugLogAvailable>().Unsubscribe(OnDebugLog);
            mMediator.BoxEventAggregator.GetEvent<HWDiagnosticsResult>().Unsubscribe(OnDiagnostics);
        }
    }
}
