/*
 * Shows the enrollment view model in a window. The view model becomes the DataContext before
 * InitializeComponent so that bindings see it. Its WinForms NFaceView is placed in a
 * WindowsFormsHost in row 3 of MainGrid. On load, the window initializes the view model and starts
 * the camera, and it closes itself if either step throws.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using L5_Biometrics;
using System;

namespace L5_Biometrics
{
    /// <summary>
    /// Interaction logic for FacialRecognitionEnrollmentWindow.xaml
    /// </summary>
    public partial class FacialRecognitionEnrollmentWindow : Window
    {
        WindowsFormsHost mFaceViewHost;
        FacialRecognitionEnrollmentVM mVm;
        public FacialRecognitionEnrollmentWindow(Action<byte[], int> callback)
        {
            mVm = new FacialRecognitionEnrollmentVM(callback);

            DataContext = mVm;

            InitializeComponent();

            mFaceViewHost = new WindowsFormsHost
            {
                
            };
            mFaceViewHost.SetValue(Grid.RowProperty, 3);
            MainGrid.Children.Add(mFaceViewHost);
            mFaceViewHost.Child = mVm.FaceView;
        }

        private async void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await mVm.Initialize();
                await mVm.StartVideoAsync();
            }
            catch (Exception ex)
            {
                AlriTra.Common.Log.Write(ex);
                // Closing the window cancels enrollment through OnClosed.
                Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Save and cancel have already closed the view model; in every other case the callback
            // receives null and 0 from here.
            if(!mVm.IsClosed)
            {
                mVm.Close(false);
            }
            
            mFaceViewHost?.Dispose();

            base.OnClosed(e);
        }
    }
}
