/*
 * Verifies a face from the camera against a stored reference template, and reports one
 * BiometricsResult through the callback given at construction. Initialize must run first: it
 * creates the Neurotec client and picks the camera. TakePictures then loads the template file and
 * starts a 15-second DispatcherTimer. It runs VerifyAsync, and OnCompleteAsync repeats the
 * verification until there is a match, a cancel or an error. The cancel command, the timer and
 * EmergencyCancel all end that loop by cancelling the client. Every outcome is reported through
 * Finish, which disposes the SDK objects and clears the callback so that later paths report
 * nothing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Biometrics.Gui;
using Neurotec.Collections.ObjectModel;
using Neurotec.Devices;
using Neurotec.Licensing;


namespace L5_Biometrics
{
    public class FaceRecognitionLoginVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Created in Initialize and disposed in Finish. TakePictures reads it without a null
        /// check, so calling it before Initialize ends in its general catch as Failure.
        /// </summary>
        private NBiometricClient mBiometricClient;
        /// <summary>
        /// The live subject built in TakePictures; it holds mFace as its only face, and
        /// OnCompleteAsync reaches that face as Faces[0].
        /// </summary>
        private NSubject mSubject;
        private NFace mFace;
        /// <summary>
        /// The reference subject read from mTemplateFilePath, against which every VerifyAsync call
        /// compares.
        /// </summary>
        private NSubject mTemplate;
        /// <summary>
        /// Finish sets this to null before invoking it, which is how EmergencyCancel tells a
        /// finished session from a running one.
        /// </summary>
        private Action<AlriTra.Common.BiometricsResult> mCallback;

        /// <summary>
        /// The timer starts in TakePictures, and the retries in OnCompleteAsync do not restart it,
        /// so this bounds the whole verification session and not each attempt.
        /// </summary>
        private const int INACTIVITY_TIMEOUT_SECS = 15;
        private System.Windows.Threading.DispatcherTimer mCloseTimer;

        private string mErrorMessage = "";

        private string mTemplateFilePath;

        public NFaceView FaceView { get; private set; }

        /// <summary>
        /// Only stores the arguments and builds the view and command; no SDK object exists until
        /// Initialize runs.
        /// </summary>
        public FaceRecognitionLoginVM(string templateFilename, Action<AlriTra.Common.BiometricsResult> callback)
        {
            mCallback = callback;
            mTemplateFilePath = templateFilename;
            FaceView = new NFaceView();
            CancelCommand = new DranoRio.SimpleCommand
            {
                CanExecuteDelegate = x => true,
                ExecuteDelegate = x => CancelExecute()
            };
        }

        /// <summary>
        /// Returns null both when the file is missing and when reading it throws (the latter is
        /// logged); TakePictures treats either case as NoReferenceSubject.
        /// </summary>
        private NSubject LoadReferenceSubject(string templatePath)
        {
            try
            {
                if (System.IO.File.Exists(templatePath))
                {
                    return NSubject.FromFile(templatePath);
                }
            }
            catch (Exception e)
            {
                AlriTra.Common.Log.Write(e);
            }

            return null;
        }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Initialize the Neurotec biometrics library. This must be done before the face view is added to the visual tree.
        /// </summary>
        public async Task Initialize()
        {
            try
            {
                AlriTra.Common.Log.Write("creating biometric client");
                AlriTra.Common.Log.Flush();
                // Face-only with the device manager enabled, so that after InitializeAsync the
                // camera can be taken from DeviceManager.Devices.
                mBiometricClient = new NBiometricClient { BiometricTypes = NBiometricType.Face, UseDeviceManager = true };

                AlriTra.Common.Log.Write("initializing biometric client");
                AlriTra.Common.Log.Flush();
                await mBiometricClient.InitializeAsync();

                // Take the first available camera
                mBiometricClient.FaceCaptureDevice = mBiometricClient.DeviceManager.Devices
                                                    .FirstOrDefault() as NCamera;

                // FaceCaptureDevice stays null when there are no devices or when the first device
                // is not an NCamera, because the as cast yields null; TakePictures checks for
                // this.
                AlriTra.Common.Log.Write($"client ready, camera = {mBiometricClient.FaceCaptureDevice?.DisplayName ?? "(none)"}");
            }
            catch (DllNotFoundException e)
            {
                AlriTra.Common.Log.Write(e);
                // Finish disposes the client here and reports once; if TakePictures is called
                // afterwards, its own Finish call reports nothing because the callback is already
                // cleared.
                Finish(AlriTra.Common.BiometricsResult.NeurotecLibrariesMissing);
            }
            catch (Exception e)
            {
                AlriTra.Common.Log.Write(e);
                Finish(AlriTra.Common.BiometricsResult.Failure);
            }
        }

        /// <summary>
        /// Called when the window is closed.
        /// </summary>
        public void EmergencyCancel()
        {
            // Nothing is left to cancel once Finish has reported, as when a result closes the window.
            if (mCallback == null)
            {
                return;
            }

            if (mCloseTimer != null)
            {
                mCloseTimer.Stop();
                mCloseTimer.Tick -= OnCloseTimerElapsed;
                mCloseTimer = null;
            }

            // Cancels the pending verification, disposes the client, face view and subject
            // through Finish, and reports Cancelled once.
            CancelExecute();
            Finish(AlriTra.Common.BiometricsResult.Cancelled);
        }

        /// <summary>
        /// Disposes every SDK object and detaches the timer before the callback, so the callback
        /// must not touch these objects afterwards. The callback is dropped before it runs, so it
        /// runs at most once.
        /// </summary>
        private void Finish(AlriTra.Common.BiometricsResult result)
        {
            mBiometricClient?.Dispose();
            FaceView?.Dispose();
            mSubject?.Dispose();
            mFace?.Dispose();

            if (mCloseTimer != null)
            {
                mCloseTimer.Stop();
                mCloseTimer.Tick -= OnCloseTimerElapsed;
                mCloseTimer = null;
            }

            Action<AlriTra.Common.BiometricsResult> callback = mCallback;
            mCallback = null;
            callback?.Invoke(result);
        }

        public async Task TakePictures()
        {
            try
            {
                AlriTra.Common.Log.Write("Loading reference template");
                // The template is read again on every call, so the next TakePictures picks up a
                // changed file.
                mTemplate = LoadReferenceSubject(mTemplateFilePath);

                if (mTemplate == null)
                {
                    // The template is checked before the camera, so a missing template is reported
                    // even when there is also no camera.
                    ErrorMessage = Common.Resources.GUIStrings.BiometricsResult_NoTemplateAvailable;
                    Finish(AlriTra.Common.BiometricsResult.NoReferenceSubject);
                    return;
                }
                if (mBiometricClient.FaceCaptureDevice == null)
                {
                    AlriTra.Common.Log.Write("No camera found");
                    ErrorMessage = Common.Resources.GUIStrings.NoCamera;
                    Finish(AlriTra.Common.BiometricsResult.Failure);
                    return;
                }

                // The timer is created once and then reused. Calling Stop before Start restarts
                // the full interval, so each TakePictures call gets a fresh 15 seconds.
                if (mCloseTimer == null)
                {
                    mCloseTimer = new System.Windows.Threading.DispatcherTimer();
                    mCloseTimer.Interval = System.TimeSpan.FromSeconds(INACTIVITY_TIMEOUT_SECS);
                    mCloseTimer.Tick += OnCloseTimerElapsed;
                }
                mCloseTimer.Stop();
                mCloseTimer.Start();

                // The same NFace goes into the subject and into FaceView, so the view shows the
                // face that VerifyAsync is capturing.
                mFace = new NFace()
                {
                    CaptureOptions = NBiometricCaptureOptions.Stream
                };

                mSubject = new NSubject();
                mSubject.Faces.Add(mFace);

                FaceView.Face = mFace;

                // The result is handed to OnCompleteAsync, which either maps it to a final result
                // or verifies again.
                NBiometricStatus status = await mBiometricClient.VerifyAsync(mSubject, mTemplate);

                // Check if matched
                await OnCompleteAsync(status);
            }
            catch (DllNotFoundException e)
            {
                AlriTra.Common.Log.Write(e);
                Finish(AlriTra.Common.BiometricsResult.NeurotecLibrariesMissing);
            }
            catch (Exception e)
            {
                AlriTra.Common.Log.Write(e);
                Finish(AlriTra.Common.BiometricsResult.Failure);
            }
        }
        
        /// <summary>
        /// DispatcherTimer raises Tick on the UI thread at every interval until Finish stops it.
        /// Each tick only cancels the client, and the pending verification then reports through
        /// OnCompleteAsync.
        /// </summary>
        private void OnCloseTimerElapsed(object sender, EventArgs e)
        {
            // Cancel it
            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARN, "Time elapsed, closing");
            CancelExecute();
        }

       
        /// <summary>
        /// Does nothing before Initialize has created the client, and never calls Finish itself;
        /// the awaiting VerifyAsync path reports the outcome.
        /// </summary>
        private void CancelExecute()
        {
            if (mBiometricClient != null)
            {
                mBiometricClient.Cancel();
            }
        }
        /// <summary>
        /// Recursive: each status other than Ok or Canceled leads to another VerifyAsync and a
        /// nested call, so the chain ends only at Ok, at Canceled or at an exception. For example,
        /// two non-matches followed by a match make three VerifyAsync calls and one Finish(OK).
        /// </summary>
        private async Task OnCompleteAsync(NBiometricStatus status)
        {
            AlriTra.Common.Log.Write($"Status = {status}");

            if (status == NBiometricStatus.Ok)
            {
                Finish(AlriTra.Common.BiometricsResult.OK);
            }
            else if (status == NBiometricStatus.Canceled)
            {
                Finish(AlriTra.Common.BiometricsResult.Cancelled);
            }
            else
            {
                // Retry until OK or fail.
                try
                {
                    // Clears the previous capture, so the next VerifyAsync starts with no image on
                    // the face.
                    mSubject.Faces[0].Image = null;
                    status = await mBiometricClient.VerifyAsync(mSubject, mTemplate);
                    await OnCompleteAsync(status);
                }
                catch (Exception e)
                {
                    // Exceptions from a retry are handled here and do not reach the catch in
                    // TakePictures; either way the result is Failure.
                    AlriTra.Common.Log.Write(e);
                    Finish(AlriTra.Common.BiometricsResult.Failure);
                }
            }
        }

        /// <summary>
        /// Raises the change notification on every set, even when the value is the same.
        /// </summary>
        public string ErrorMessage { get => mErrorMessage;
            set
            {
                mErrorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }
    }
}
