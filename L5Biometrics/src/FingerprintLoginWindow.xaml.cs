/*
 * Shows the fingerprint login window bound to a FingerprintLoginVM. If constructing the view model
 * throws, the error is logged and the window still initializes without a view model. The callback
 * then receives UnknownError once the window has loaded.
 */
using DranoRio;
using AlriTra.Common;
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;

namespace L5_Biometrics
{
    /// <summary>
    /// Interaction logic for FingerprintLoginWindow.xaml
    /// </summary>
    public partial class FingerprintLoginWindow : Window
    {
        Action<BiometricsResult> mErrorCallback = null;

        bool mFatalError = false;

        public FingerprintLoginWindow(string templateFilePath, Action<BiometricsResult> callback)
        {
            try {
                DataContext = new FingerprintLoginVM(templateFilePath, callback);
            } catch (Exception e) {
                Log.Write(e);
                mFatalError = true;
                mErrorCallback = callback;
            }

            InitializeComponent();
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Set only when the view model constructor threw. A view model that was built reports
            // its own result through the callback.
            if (mFatalError) {
                mErrorCallback?.Invoke(BiometricsResult.UnknownError);
            }
        }
    }
}
