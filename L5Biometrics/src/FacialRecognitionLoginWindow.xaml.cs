/*
 * Shows a face-recognition login window whose view model is built from a template file name and a
 * result callback. The view model's FaceView control is placed in grid row 3 through a
 * WindowsFormsHost. On load, initialization and picture taking run in sequence, and any exception
 * is logged and the view model is cancelled. Closing the window cancels the view model again and
 * disposes the host.
 */
using DranoRio;
using AlriTra.Common;
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Diagnostics.Contracts;
using Neurotec.Biometrics.Client;
using System.Windows.Forms.Integration;
using System.Drawing.Imaging;

namespace L5_Biometrics
{
    /// <summary>
    /// Interaction logic for FacialRecognitionLoginWindow.xaml
    /// </summary>
    public partial class FacialRecognitionLoginWindow : Window
    {
        WindowsFormsHost mFaceViewHost = null;

        FaceRecognitionLoginVM mVm = null;

        public FacialRecognitionLoginWindow(string templateFilename, Action<BiometricsResult> callback)
        {
            mVm = new FaceRecognitionLoginVM(templateFilename, callback);
            // DataContext is set before InitializeComponent so that bindings in the markup find
            // the view model when they are created.
            DataContext = mVm;
            InitializeComponent();

            mFaceViewHost = new WindowsFormsHost();
            mFaceViewHost.SetValue(Grid.RowProperty, 3);
            MainGrid.Children.Add(mFaceViewHost);
            mFaceViewHost.Child = mVm.FaceView;
        }

        private async void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            try {
                await mVm.Initialize();
                await mVm.TakePictures();
            } catch (Exception ex) {
                Log.Write(ex);
                mVm.EmergencyCancel();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            mVm?.EmergencyCancel();
            mFaceViewHost?.Dispose();
            base.OnClosed(e);
        }
    }
}
