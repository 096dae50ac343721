/*
 * Drives face enrollment from a live camera and hands the resulting template bytes and quality to
 * the callback given at construction. Initialize creates the Neurotec client, lists the cameras
 * and prepares a subject holding one face set for manual stream capture. StartVideoAsync then runs
 * CaptureAsync, and OnCapturingCompletedAsync repeats the capture until the status is Ok or
 * Canceled. The flags CapturingImages, CapturingTemplate and IsTemplateCaptured drive the
 * CanExecute of the four commands, and CommandManager.InvalidateRequerySuggested is called after
 * key changes so the buttons update. Close is reached from cancel, from save or from the window;
 * it extracts the template on success, disposes the SDK objects and invokes the callback.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Biometrics.Gui;
using Neurotec.Collections.ObjectModel;
using Neurotec.Devices;
using Neurotec.Licensing;
using AlriTra.Common;
using System.Windows.Forms.Integration;
using Common.Resources;

namespace L5_Biometrics
{
    public class FacialRecognitionEnrollmentVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Receives the template buffer and its quality, or null and 0 when enrollment ends without
        /// a captured template.
        /// </summary>
        private Action<byte[], int> mCallback;
        private NBiometricClient mBiometricClient;
        private NSubject mSubject;
        private NFace mFace;

        private string mStatus;
        private int mQuality;

        /// <summary>
        /// True while the stream and capture loop are meant to run. StartVideoAsync and the toggle
        /// command set it, and a capture that reaches Ok clears it.
        /// </summary>
        private bool mCapturingImages;
        private bool mCapturingTemplate;
        /// <summary>
        /// Set when a capture reaches Ok and cleared when a new template capture starts; it gates
        /// the save command and decides whether Close extracts a template.
        /// </summary>
        private bool mIsTemplateCaptured = false;
        /// <summary>
        /// Set at the start of Close, so the window's OnClosed can skip a second Close call.
        /// </summary>
        public bool IsClosed { get; private set; } = false;
        /// <summary>
        /// Filled in Initialize from the device manager's list.
        /// </summary>
        public ObservableCollection<NDevice> Cameras { get; } = new ObservableCollection<NDevice>();

        private string mUserInstructions;

        private bool mMultipleCamerasExist;
        public FacialRecognitionEnrollmentVM(Action<byte[], int> callback)
        {
            mCallback = callback;

            FaceView = new NFaceView();

            CancelCommand = new DranoRio.SimpleCommand
            {
                CanExecuteDelegate = x => true,
                ExecuteDelegate = x => CancelExecute()
            };

            // This works out to (CapturingImages and not CapturingTemplate) or (not
            // CapturingImages and IsTemplateCaptured). So the command is enabled while the stream
            // runs, or after a finished capture so it can be retaken. For example, right after
            // Initialize all flags are false and it is disabled.
            StartTemplateCaptureCommand = new DranoRio.SimpleCommand
            {
                CanExecuteDelegate = x => !(CapturingTemplate || !CapturingImages) || (!CapturingImages && IsTemplateCaptured) ,
                ExecuteDelegate = x => StartTemplateCaptureExecute()
            };

            SaveTemplateCommand = new DranoRio.SimpleCommand
            {
                CanExecuteDelegate = x => SaveCommandCanExecute(),
                ExecuteDelegate = x => SaveTemplateExecute()
            };
            // Disabled once a template exists, so the stream can't be toggled over a captured
            // face; StartTemplateCaptureExecute clears IsTemplateCaptured, which enables it again.
            ToggleImageCaptureCommand = new DranoRio.SimpleCommand
            {
                CanExecuteDelegate = x => !CapturingTemplate && !IsTemplateCaptured,
                ExecuteDelegate = x => ToggleImageCaptureExecute()
            };
        }

        public ICommand CancelCommand { get; }
        public ICommand StartTemplateCaptureCommand { get; }
        public ICommand SaveTemplateCommand { get; }
        public ICommand ToggleImageCaptureCommand { get; }

        private bool SaveCommandCanExecute()
        {
            return IsTemplateCaptured;
        }
        
        public NFaceView FaceView { get; private set; }

        public string Status
        {
            get => mStatus;
            set
            {
                mStatus = value;
                OnPropertyChanged("Status");
            }
        }

        public int Quality
        {
            get => mQuality;
            set
            {
                mQuality = value;
                OnPropertyChanged("Quality");
            }
        }

        public bool CapturingImages
        {
            get => mCapturingImages;
            set
            {
                mCapturingImages = value;
                OnPropertyChanged("CapturingImages");
            }
        }

        public bool CapturingTemplate
        {
            get => mCapturingTemplate;
            set
            {
                mCapturingTemplate = value;
                OnPropertyChanged("CapturingTemplate");
            }
        }

        public bool IsTemplateCaptured
        {
            get => mIsTemplateCaptured;
            set
            {
                mIsTemplateCaptured = value;
                OnPropertyChanged("IsTemplateCaptured");
            }
        }

        public string UserInstructions
        {
            get => mUserInstructions;
            set
            {
                mUserInstructions = value;
                OnPropertyChanged("UserInstructions");
            }
        }

        public bool MultipleCamerasExist
        {
            get => mMultipleCamerasExist;
            set
            {
                mMultipleCamerasExist = value;
                OnPropertyChanged("MultipleCamerasExist");
            }
        }

        public async Task StartVideoAsync()
        {
            try
            {
                // A null client means Initialize has not created it.
                if(mBiometricClient == null)
                {
                    Log.Write(Log.Type.WARN, "Null client, returning");
                    return;
                }

                // InvalidateRequerySuggested makes WPF re-query every CanExecute, because all the
                // commands depend on this flag.
                CapturingImages = true;
                CommandManager.InvalidateRequerySuggested();
                if (mBiometricClient.FaceCaptureDevice == null)
                {
                    Log.Write("No camera detected");
                    Status = GUIStrings.NoCamera;
                    return;
                }
                // This await lasts until the capture ends, including retries, because
                // OnCapturingCompletedAsync captures again on failure. StartTemplateCaptureExecute
                // calls ForceStart on this running capture.
                NBiometricStatus status = await mBiometricClient.CaptureAsync(mSubject);
                await OnCapturingCompletedAsync(status);
            }
            catch (Neurotec.AggregateException e)
            {
                Log.Write(e);
                // Only the first inner exception is checked: a licence error there shows the
                // licence message, and anything else shows the generic error.
                if (e.InnerExceptions.FirstOrDefault() is Neurotec.NotActivatedException)
                {
                    UserInstructions = GUIStrings.LicensesNotFound;
                }
                else
                {
                    UserInstructions = GUIStrings.UnhandledError;
                }
            }
            catch (Neurotec.NotActivatedException)
            {
                Log.Write(Log.Type.WARN, "No license");
                UserInstructions = GUIStrings.LicensesNotFound;
            }
        }

        public async Task Initialize()
        {
            // The flags are reset first so the commands start idle: toggle enabled, start-template
            // and save disabled.
            IsTemplateCaptured = false;
            CapturingImages = false;
            CapturingTemplate = false;
            try
            {
                UserInstructions = GUIStrings.FaceCaptureStartInstructions;

                Log.Write("Creating biometric client");
                mBiometricClient = new NBiometricClient { BiometricTypes = NBiometricType.Face, UseDeviceManager = true };

                await mBiometricClient.InitializeAsync();

                // Every device the manager lists is added, so MultipleCamerasExist becomes true
                // only with two or more. The SelectedCamera assignment below goes through its
                // setter; with no devices the value is null and the setter leaves the capture
                // device unchanged.
                foreach (var cam in mBiometricClient.DeviceManager.Devices)
                {
                    Cameras.Add(cam);
                }
                MultipleCamerasExist = Cameras.Count > 1;

                // If only one, this will grab it.
                SelectedCamera = mBiometricClient.DeviceManager.Devices.FirstOrDefault();

                // Unlike the login face, this one adds Manual to Stream;
                // StartTemplateCaptureExecute pairs with it by calling ForceStart on a running
                // capture.
                mFace = new NFace
                {
                    CaptureOptions = NBiometricCaptureOptions.Manual | NBiometricCaptureOptions.Stream
                };

                mSubject = new NSubject();
                mSubject.Faces.Add(mFace);
                // The preview and the captured template come from this one NFace object.
                FaceView.Face = mFace;
            }
            catch (Neurotec.AggregateException e)
            {
                Log.Write(e);
                if (e.InnerExceptions.FirstOrDefault() is Neurotec.NotActivatedException)
                {
                    UserInstructions = GUIStrings.LicensesNotFound;
                }
                else
                {
                    UserInstructions = GUIStrings.UnhandledError;
                }
            }
            catch (Neurotec.NotActivatedException)
            {
                UserInstructions = GUIStrings.LicensesNotFound;
            }
        }

        /// <summary>
        /// Reads the client's current device, so it is null before Initialize.
        /// </summary>
        public NDevice SelectedCamera
        {
            get
            {
                return mBiometricClient?.FaceCaptureDevice;
            }
            set
            {
                // A null value or a missing client changes nothing, though the notification is
                // still raised. Otherwise the running capture is cancelled before switching
                // devices, and a device that is not an NCamera becomes null through the as cast.
                if (value != null && mBiometricClient != null)
                {
                    mBiometricClient.Cancel();
                    mBiometricClient.FaceCaptureDevice = value as NCamera;
                }
                OnPropertyChanged("SelectedCamera");
            }
        }

        /// <summary>
        /// A Canceled status ends the loop with only Status updated. Any other non-Ok status clears
        /// the image and captures again in a nested call, and Ok marks the template as captured.
        /// For example, two failed statuses followed by Ok make three CaptureAsync calls and set
        /// IsTemplateCaptured once.
        /// </summary>
        private async Task OnCapturingCompletedAsync(NBiometricStatus status)
        {
            try
            {
                Status = status.ToString();
                if (status != NBiometricStatus.Canceled)
                {
                    if (status != NBiometricStatus.Ok)
                    {
                        // The retry starts with no image on the face, so a new image must be
                        // captured.
                        mSubject.Faces[0].Image = null;
                        UserInstructions = GUIStrings.FaceCaptureStartInstructions;
                        status = await mBiometricClient.CaptureAsync(mSubject);
                        await OnCapturingCompletedAsync(status);
                    }
                    else
                    {
                        UserInstructions = GUIStrings.FaceCaptureAcceptTemplateInstructions;

                        Log.Write("Template captured");
                        IsTemplateCaptured = true;
                        // After this, save and retake are enabled and the toggle is disabled; the
                        // requery makes the buttons show that.
                        CapturingImages = false;
                        CommandManager.InvalidateRequerySuggested();
                    }
                }
            }
            catch (Neurotec.AggregateException e)
            {
                Log.Write(e);
                if (e.InnerExceptions.FirstOrDefault() is Neurotec.NotActivatedException)
                {
                    UserInstructions = GUIStrings.LicensesNotFound;
                }
                else
                {
                    UserInstructions = GUIStrings.UnhandledError;
                }
            }
            catch (Neurotec.NotActivatedException)
            {
                Log.Write("no license");
                UserInstructions = GUIStrings.LicensesNotFound;
            }
            catch(Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// An async void command handler; only the two Neurotec exception kinds are handled here.
        /// </summary>
        private async void ToggleImageCaptureExecute()
        {
            try
            {
                if (CapturingImages)
                {
                    if (mBiometricClient != null)
                    {
                        // If the pending CaptureAsync then ends with Canceled,
                        // OnCapturingCompletedAsync only updates Status.
                        mBiometricClient.Cancel();
                    }
                    CapturingImages = !CapturingImages;
                    UserInstructions = GUIStrings.FaceCaptureCameraSelectInstructions;
                }
                else
                {
                    CapturingImages = !CapturingImages;
                    UserInstructions = GUIStrings.FaceCaptureStartInstructions;
                    // This await spans the whole capture loop, so the handler only continues once
                    // a capture ends.
                    await StartVideoAsync();
                }
            }
            catch (Neurotec.AggregateException e)
            {
                Log.Write(e);
                if (e.InnerExceptions.FirstOrDefault() is Neurotec.NotActivatedException)
                {
                    UserInstructions = GUIStrings.LicensesNotFound;
                }
                else
                {
                    UserInstructions = GUIStrings.UnhandledError;
                }
            }
            catch (Neurotec.NotActivatedException)
            {
                UserInstructions = GUIStrings.LicensesNotFound;
            }
        }

        /// <summary>
        /// Cancels any running capture, then closes without success, so the callback receives null
        /// and 0.
        /// </summary>
        private void CancelExecute()
        {
            if (mBiometricClient != null)
            {
                mBiometricClient.Cancel();
            }
            Close(false);
        }

        private async void StartTemplateCaptureExecute()
        {
            try
            {
                // Cleared first so save stays disabled until the new capture reaches Ok.
                IsTemplateCaptured = false;
                UserInstructions = GUIStrings.CapturingFace;
                // With the stream running, ForceStart acts on the pending capture; otherwise a new
                // capture is started and awaited until it ends.
                if (CapturingImages)
                {
                    mBiometricClient.ForceStart();
                }
                else
                {
                    await StartVideoAsync();
                }
                Status = GUIStrings.Extracting;
                Log.Write("Extracting");

            }
            catch (Neurotec.AggregateException e)
            {
                Log.Write(e);
                if (e.InnerExceptions.FirstOrDefault() is Neurotec.NotActivatedException)
                {
                    UserInstructions = GUIStrings.LicensesNotFound;
                }
                else
                {
                    UserInstructions = GUIStrings.UnhandledError;
                }
            }
            catch (Neurotec.NotActivatedException)
            {
                UserInstructions = GUIStrings.LicensesNotFound;
            }            
        }

        /// <summary>
        /// Close(true) yields bytes only while IsTemplateCaptured is set, which is also what the
        /// save command's CanExecute requires.
        /// </summary>
        private void SaveTemplateExecute()
        {
            Log.Write("User input");
            Close(true);
        }


        /// <summary>
        /// Each call invokes the callback, so the window checks IsClosed first to keep it to one
        /// report.
        /// </summary>
        public void Close(bool success)
        {
            IsClosed = true;

            int quality = 0;
            byte[] capturedImgBytes = null;

            // Cancels a possibly running capture before the subject is read and disposed.
            if (mBiometricClient != null && (CapturingImages || CapturingTemplate))
            {
                mBiometricClient.Cancel();
            }
            // Without success or a captured template, the callback receives null and 0.
            if (success && IsTemplateCaptured)
            {
                // Generate a template based on the captured subject.
                try
                {
                    // If reading the quality throws, the bytes are still passed on with quality 0;
                    // if reading the buffer throws, both stay at null and 0.
                    capturedImgBytes = mSubject.GetTemplateBuffer().ToArray();
                    // This will return the quality (the subject holds a single face)
                    quality = mSubject.GetTemplate().Faces.Records[0].Quality;
                }
                catch(Exception e)
                {
                    AlriTra.Common.Log.Write(e);
                }
            }
            // Everything is disposed before the callback runs, so the callback must not use the
            // client, the face view or the subject.
            mBiometricClient?.Dispose();

            FaceView?.Dispose();

            mSubject?.Dispose();
            mFace?.Dispose();

            mCallback?.Invoke(capturedImgBytes, quality);
        }
    }
}
