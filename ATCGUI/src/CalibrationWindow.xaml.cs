using System;
using System.Windows;
using AlriTra.Common;
using ATCGUI.BusinessClasses;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI
{
    /// <summary>
    /// Follows a camera calibration the manufacturing window started: the middleware's status
    /// messages and calibration images. debugData shows images only, without a result to wait for.
    /// </summary>
    public partial class CalibrationWindow : Window
    {
        private readonly MediatorGUI mMediator;
        private readonly bool mDebugData;

        public CalibrationWindow(MediatorGUI mediator) : this(mediator, false)
        {
        }

        public CalibrationWindow(MediatorGUI mediator, bool debugData)
        {
            mMediator = mediator;
            mDebugData = debugData;
            InitializeComponent();
            mMediator.BoxEventAggregator.GetEvent<MediatorReportCalStatus>().Subscribe(OnCalStatus, ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<NewCalImageReady>().Subscribe(OnCalImage, ThreadOption.UIThread, true);
            Closed += OnClosed;
            Show();
        }

        private void OnCalStatus(CalMessage message)
        {
            StatusText.Text = string.Format("{0}: {1}", message.Type, message.Message);
        }

        private void OnCalImage(CalImage image)
        {
            try
            {
                CalImageView.Source = ImageFileSupport.EEBayerToWriteableBMP(image.Image);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Warning, "Calibration image of camera {0} not shown: {1}", image.CamIndex, e.Message);
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            if (!mDebugData)
            {
                mMediator.BoxEventAggregator.GetEvent<MediatorCancelConfiguration>().Publish(new object());
            }
            Close();
        }

        private void OnDoneClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            mMediator.BoxEventAggregator.GetEvent<MediatorReportCalStatus>().Unsubscribe(OnCalStatus);
            mMediator.BoxEventAggregator.GetEvent<NewCalImageReady>().Unsubscribe(OnCalImage);
        }
    }
}
