/*
 * Hosts fingerprint enrollment: the window creates a view model with the caller's callback and
 * binds to it. On close, the view model is closed with false unless it reports that it is already
 * closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AlriTra.Common;
using DranoRio;
using System.Resources;
using Futronic.SDKHelper;
using System.Windows.Threading;


namespace L5_Biometrics
{
    /// <summary>
    /// Interaction logic for FingerprintEnrollmentWindow.xaml
    /// </summary>
    public partial class FingerprintEnrollmentWindow : Window
    {
        FingerprintEnrollmentVM mVm = null;

        public FingerprintEnrollmentWindow(Action<byte[], int> callback)
        {
            mVm = new FingerprintEnrollmentVM(callback);
            DataContext = mVm;
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Skipping a view model that is already closed avoids closing it a second time.
            if (!mVm.IsClosed) {
                mVm.Close(false);
            }

            base.OnClosed(e);
        }
    }
}
