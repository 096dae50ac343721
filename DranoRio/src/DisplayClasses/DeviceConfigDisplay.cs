/*
 * Holds a device's configuration as bindable, editable properties and converts it to and from
 * BoxConfigurationData. Each setter stores a new value and calls OnPropertyChanged only when the
 * value differs. The timeout setters also re-raise related property names and clamp the stored
 * seconds into the TimeoutConsts ranges. The IDataErrorInfo indexer validates the two timeouts,
 * only while they are in effect, and keeps ImageQuality within 25 to 75. Update merges incoming
 * values into the edit copy for fields the user left unchanged, then overwrites this object's
 * fields. ToWcf writes a disabled timeout or AlwaysOpen as zero seconds, which the data
 * constructor reads back as disabled or AlwaysOpen.
 */
using System;
using System.Linq;
using Common.Resources;
using AlriTra.Common;
using AtcDataContracts;

namespace DranoRio.DisplayClasses
{
    /// <summary>
    /// MakeEditCopy and ShallowCopyFrom override EditableCopy members, and PostUpdatesToEditCopy
    /// reads the copy they produce through EditCopy. Bindings get validation through the
    /// IDataErrorInfo members at the end of the class.
    /// </summary>
    public class DeviceConfigDisplay : EditableCopy, System.ComponentModel.IDataErrorInfo
    {
        private AlriTra.Common.ImageStorageOptions mAuditImages;
        private bool mDualAudit;
        private bool mNotYourToolPrompt;
        /// <summary>
        /// Seconds. The value is kept while the timeout is disabled, so turning the timeout back on
        /// restores it, clamped into range by the InactivityTimeoutEnabled setter.
        /// </summary>
        private int mInactivityTimeout;
        /// <summary>
        /// Seconds. A config loaded with zero seconds stores 0 here. The setters for
        /// DrawerOpenTimeoutBehavior and InactivityTimeoutEnabled raise that 0 to the minimum when
        /// the timeout comes back into effect.
        /// </summary>
        private int mDrawerOpenTimeout;
        private DrawerOpenTimeoutBehavior mDrawerOpenTimeoutBehavior;
        private bool mInactivityTimeoutEnabled;       
        private bool mCompleteOpens;
        private Languages mLanguage;
        private bool mWorkOrderEntryEnabled;
        private bool mSecondLookKitVerify;
        private BoxAuditConfirmOptions mBoxAuditConfirmSettings;
        private AudioAlertLevel mAudioAlertLevel;
        private int mImageQuality;
        private bool mLogOutWarning;

        /// <summary>
        /// Compared by reference in its setter and in PostUpdatesToEditCopy. ToWcf treats a null
        /// value, or one whose Id is -1, as no server.
        /// </summary>
        private LocalFileServerDisplay mLocalFileServer;


        public AlriTra.Common.ImageStorageOptions AuditImages
        {
            get { return mAuditImages; }
            set
            {
                // The equality check skips both the assignment and the notification when the same
                // value is set again. The other simple setters below follow the same pattern.
                if (value != mAuditImages)
                {
                    mAuditImages = value;
                    OnPropertyChanged("AuditImages");
                }
            }
        }

        public bool DualAudit
        {
            get { return mDualAudit; }
            set
            {
                if (value != mDualAudit)
                {
                    mDualAudit = value;
                    OnPropertyChanged("DualAudit");
                }
            }
        }

        public bool NotYourToolPrompt
        {
            get { return mNotYourToolPrompt; }
            set
            {
                if (value != mNotYourToolPrompt)
                {
                    mNotYourToolPrompt = value;
                    OnPropertyChanged("NotYourToolPrompt");
                }
            }
        }


        public int InactivityTimeout
        {
            get { return mInactivityTimeout; }
            set
            {
                if (value != mInactivityTimeout)
                {
                    mInactivityTimeout = value;
                    OnPropertyChanged("InactivityTimeout");
                }
            }
        }

        public int DrawerOpenTimeout
        {
            get { return mDrawerOpenTimeout; }
            set
            {
                if(value != mDrawerOpenTimeout)
                {
                    mDrawerOpenTimeout = value;
                    OnPropertyChanged("DrawerOpenTimeout");
                }
            }
        }

        public DrawerOpenTimeoutBehavior DrawerOpenTimeoutBehavior
        {
            get { return mDrawerOpenTimeoutBehavior; }
            set
            {
                if (value != mDrawerOpenTimeoutBehavior)
                {
                    // Must be read before the assignment on the next line, because that assignment
                    // overwrites the old behavior that decides whether the clamp below runs.
                    var wasAlwaysOpen = mDrawerOpenTimeoutBehavior == DrawerOpenTimeoutBehavior.AlwaysOpen;

                    mDrawerOpenTimeoutBehavior = value;
                    // On a switch to AlwaysOpen, DrawerOpenTimeout is re-raised so that bound
                    // views query it again. IsDrawerOpenTimeoutValid now returns true, which
                    // clears any error shown for it.
                    if (mDrawerOpenTimeoutBehavior == DrawerOpenTimeoutBehavior.AlwaysOpen)
                        OnPropertyChanged("DrawerOpenTimeout");
                    OnPropertyChanged("DrawerOpenTimeoutBehavior");

                    // When the behavior leaves AlwaysOpen, the stored timeout may be 0 or out of
                    // range. For example, a stored 0 becomes MinDrawerOpenTimeoutSeconds. The
                    // assignment goes through the property, so a notification is raised only if
                    // clamping changed the value.
                    if(wasAlwaysOpen)
                    {
                        DrawerOpenTimeout =
                            Math.Min(
                                Math.Max(TimeoutConsts.MinDrawerOpenTimeoutSeconds, mDrawerOpenTimeout),
                                TimeoutConsts.MaxDrawerOpenTimeoutSeconds);
                    }
                }
            }
        }

        public bool InactivityTimeoutEnabled
        {
            get { return mInactivityTimeoutEnabled; }
            set
            {
                if (value != mInactivityTimeoutEnabled)
                {
                    mInactivityTimeoutEnabled = value;
                    // When the timeout is disabled, both timeout names are re-raised because both
                    // validity checks now pass whatever the stored seconds are. Any error shown
                    // for them therefore clears.
                    if (mInactivityTimeoutEnabled == false)
                    {
                        OnPropertyChanged("InactivityTimeout");
                        OnPropertyChanged("DrawerOpenTimeout");
                    }
                    OnPropertyChanged("InactivityTimeoutEnabled");

                    // Enabling clamps both stored timeouts into their ranges. For example, a
                    // config loaded with zero inactivity seconds becomes
                    // MinInactivityTimeoutSeconds. The drawer timeout is clamped here even when
                    // the behavior is AlwaysOpen.
                    if(mInactivityTimeoutEnabled)
                    {
                        InactivityTimeout =
                            Math.Min(
                                Math.Max(TimeoutConsts.MinInactivityTimeoutSeconds, mInactivityTimeout),
                                TimeoutConsts.MaxInactivityTimeoutSeconds);

                        DrawerOpenTimeout =
                            Math.Min(
                                Math.Max(TimeoutConsts.MinDrawerOpenTimeoutSeconds, mDrawerOpenTimeout),
                                TimeoutConsts.MaxDrawerOpenTimeoutSeconds);
                    }
                }
            }
        }

        public bool CompleteOpens
        {
            get { return mCompleteOpens; }
            set
            {
                if (value != mCompleteOpens)
                {
                    mCompleteOpens = value;
                    OnPropertyChanged("CompleteOpens");
                }
            }
        }


        public AlriTra.Common.Languages Language
        {
            get { return mLanguage; }
            set
            {
                if (value != mLanguage)
                {
                    mLanguage = value;
                    OnPropertyChanged("Language");
                }
            }
        }

        public bool WorkOrderEntryEnabled
        {
            get { return mWorkOrderEntryEnabled; }
            set
            {
                if (value != mWorkOrderEntryEnabled)
                {
                    mWorkOrderEntryEnabled = value;
                    OnPropertyChanged("WorkOrderEntryEnabled");
                }
            }
        }

        public bool SecondLookKitVerify
        {
            get
            {
                return mSecondLookKitVerify;
            }
            set
            {
                if (value != mSecondLookKitVerify)
                {
                    mSecondLookKitVerify = value;
                    OnPropertyChanged("SecondLookKitVerify");
                }
            }
        }

        public BoxAuditConfirmOptions BoxAuditConfirmSettings
        {
            get { return mBoxAuditConfirmSettings; }
            set
            {
                if (value != mBoxAuditConfirmSettings)
                {
                    mBoxAuditConfirmSettings = value;
                    OnPropertyChanged("BoxAuditConfirmSettings");
                }
            }
        }

        /// <summary>
        /// Combines the two confirm flags into one option. For example, (true, false) gives
        /// IssuedToolsOnly, (false, true) gives DrawerOpenOnly, and (false, false) gives None.
        /// ToWcf splits the option back into the same two flags.
        /// </summary>
        public static BoxAuditConfirmOptions GetBoxAuditConfirmOptions(bool toolConfirm, bool drawerConfirm)
        {
            BoxAuditConfirmOptions options = BoxAuditConfirmOptions.None;
            if (toolConfirm && drawerConfirm)
            {
                options = BoxAuditConfirmOptions.Both;
            }
            else if (toolConfirm)
            {
                options = BoxAuditConfirmOptions.IssuedToolsOnly;
            }
            else if (drawerConfirm)
            {
                options = BoxAuditConfirmOptions.DrawerOpenOnly;
            }
            return options;
        }

        public AudioAlertLevel AudioAlertLevel
        {
            get { return mAudioAlertLevel; }
            set
            {
                if (value != mAudioAlertLevel)
                {
                    mAudioAlertLevel = value;
                    OnPropertyChanged("AudioAlertLevel");
                }
            }
        }

        public int ImageQuality
        {
            get { return mImageQuality; }
            set
            {
                if (value != mImageQuality)
                {
                    mImageQuality = value;
                    OnPropertyChanged("ImageQuality");
                }
            }
        }

        public bool LogOutWarning
        {
            get { return mLogOutWarning; }
            set
            {
                if (value != mLogOutWarning)
                {
                    mLogOutWarning = value;
                    OnPropertyChanged("LogOutWarning");
                }
            }
        }

        public LocalFileServerDisplay LocalFileServer
        {
            get { return mLocalFileServer; }
            set
            {
                if(value != mLocalFileServer)
                {
                    mLocalFileServer = value;
                    OnPropertyChanged("LocalFileServer");
                }
            }
        }
                
        /// <summary>
        /// Builds the display from the service's data form. A zero inactivity timeout means the
        /// timeout is disabled. A zero drawer-open timeout means AlwaysOpen. Otherwise
        /// DrawerOpenLegacy chooses AutoLock over TimedClose. A null or empty Language falls back
        /// to English. Enum.Parse throws if AuditImages or Language holds a name the enum does not
        /// define. Any LogOutWarningOptions value other than None turns the warning on.
        /// </summary>
        public DeviceConfigDisplay(BoxConfigurationData config, LocalFileServerDisplay lfs) :
        this((AudioAlertLevel)config.AudioAlertLevel,
            (ImageStorageOptions)Enum.Parse(typeof(ImageStorageOptions), config.AuditImages),
            config.InactivityTimeoutSeconds,
            config.InactivityTimeoutSeconds != 0,
            config.DrawerOpenTimeoutSeconds,
            config.DrawerOpenTimeoutSeconds == 0 ? 
                DrawerOpenTimeoutBehavior.AlwaysOpen : 
                (config.DrawerOpenLegacy ? DrawerOpenTimeoutBehavior.AutoLock : DrawerOpenTimeoutBehavior.TimedClose),
            GetBoxAuditConfirmOptions(config.BoxAuditIssuedToolConfirm, config.BoxAuditDrawerConfirm),
            config.CompleteOpens,
            config.DualAudit,
            config.ImageQuality,
            (!string.IsNullOrEmpty(config.Language)) ? (Languages)Enum.Parse(typeof(Languages), config.Language) : Languages.English,
            lfs,
            config.NotYourToolPrompt,
            config.SecondLookKitVerify,
            config.WorkOrderEntryEnabled,
            config.LogOutWarningOptions != (int)LogOutWarningOptions.None
        ) { }

        /// <summary>
        /// Copies every value through the public getters. The LocalFileServer reference is shared
        /// with the source object, not duplicated.
        /// </summary>
        public DeviceConfigDisplay(DeviceConfigDisplay config)
            : this(
                config.AudioAlertLevel,
                config.AuditImages,
                config.InactivityTimeout,
                config.InactivityTimeoutEnabled,
                config.DrawerOpenTimeout,
                config.DrawerOpenTimeoutBehavior,
                config.BoxAuditConfirmSettings,
                config.CompleteOpens,
                config.DualAudit,
                config.ImageQuality,
                config.Language,
                config.LocalFileServer,
                config.NotYourToolPrompt,
                config.SecondLookKitVerify,
                config.WorkOrderEntryEnabled,
                config.LogOutWarning
            )
        { }

        /// <summary>
        /// Assigns the fields directly, bypassing the setters. No notifications are raised and
        /// nothing is clamped or validated, so out-of-range seconds or image quality stay stored
        /// until a setter or validation touches them.
        /// </summary>
        public DeviceConfigDisplay(
            AudioAlertLevel audioAlertLevel,
            ImageStorageOptions auditImages,
            int inactivityTimeoutSeconds,
            bool inactivityTimeoutEnabled,
            int drawerOpenTimeoutSeconds,
            DrawerOpenTimeoutBehavior drawerOpenTimeoutBehavior,
            BoxAuditConfirmOptions boxAuditConfirmOptions,
            bool completeDrawerOpens,
            bool dualAudit,
            int imageQuality,
            Languages language,
            LocalFileServerDisplay localFileServer,
            bool notYourToolPrompt,
            bool secondLookKitVerify,
            bool workOrderEntryEnabled,
            bool logOutWarningEnabled
        )
        {
            mAudioAlertLevel = audioAlertLevel;
            mAuditImages = auditImages;
            mInactivityTimeout = inactivityTimeoutSeconds;
            mInactivityTimeoutEnabled = inactivityTimeoutEnabled;
            mDrawerOpenTimeout = drawerOpenTimeoutSeconds;
            mDrawerOpenTimeoutBehavior = drawerOpenTimeoutBehavior;
            mBoxAuditConfirmSettings = boxAuditConfirmOptions;
            mCompleteOpens = completeDrawerOpens;
            mDualAudit = dualAudit;
            mImageQuality = imageQuality;
            mLanguage = language;
            mLocalFileServer = localFileServer;
            mNotYourToolPrompt = notYourToolPrompt;
            mSecondLookKitVerify = secondLookKitVerify;
            mWorkOrderEntryEnabled = workOrderEntryEnabled;
            mLogOutWarning = logOutWarningEnabled;
        }

        /// <summary>
        /// Builds the edit copy from the current values through the main constructor. The copy and
        /// this object share the same LocalFileServer instance.
        /// </summary>
        protected override object MakeEditCopy()
        {
            return new DeviceConfigDisplay(AudioAlertLevel, AuditImages, InactivityTimeout, InactivityTimeoutEnabled, DrawerOpenTimeout, DrawerOpenTimeoutBehavior, BoxAuditConfirmSettings, CompleteOpens, DualAudit, ImageQuality, Language, LocalFileServer, NotYourToolPrompt, SecondLookKitVerify, WorkOrderEntryEnabled, LogOutWarning);
        }

        /// <summary>
        /// Writes the fields directly, so no per-property notifications are raised. Update calls
        /// Refresh afterwards for that reason. The cast throws if the argument is not a
        /// DeviceConfigDisplay.
        /// </summary>
        protected override void ShallowCopyFrom(object copy)
        {
            DeviceConfigDisplay configCopy = (DeviceConfigDisplay)copy;

            this.mAudioAlertLevel = configCopy.AudioAlertLevel;
            this.mAuditImages = configCopy.AuditImages;
            this.mInactivityTimeout = configCopy.InactivityTimeout;
            this.mInactivityTimeoutEnabled = configCopy.InactivityTimeoutEnabled;
            this.mDrawerOpenTimeout = configCopy.DrawerOpenTimeout;
            this.mDrawerOpenTimeoutBehavior = configCopy.DrawerOpenTimeoutBehavior;
            this.mBoxAuditConfirmSettings = configCopy.BoxAuditConfirmSettings;
            this.mCompleteOpens = configCopy.CompleteOpens;
            this.mDualAudit = configCopy.DualAudit;
            this.mImageQuality = configCopy.ImageQuality;
            this.mLanguage = configCopy.Language;
            this.mLocalFileServer = configCopy.LocalFileServer;
            this.mNotYourToolPrompt = configCopy.NotYourToolPrompt;
            this.mSecondLookKitVerify = configCopy.SecondLookKitVerify;
            this.mWorkOrderEntryEnabled = configCopy.WorkOrderEntryEnabled;
            this.mLogOutWarning = configCopy.LogOutWarning;
        }


        /// <summary>
        /// Three-way merge. A field the user has not edited still equals this object's old value,
        /// so it takes the update's value; an edited field keeps the user's value. For example,
        /// with original ImageQuality 50 and update 60, an edit copy at 50 becomes 60, while one at
        /// 40 stays 40. This must run before ShallowCopyFrom replaces the old values it compares
        /// against.
        /// </summary>
        private void PostUpdatesToEditCopy(DeviceConfigDisplay update)
        {
            // EditCopy is null when no copy is being edited. In that case nothing is merged and
            // only this object is updated by Update.
            DeviceConfigDisplay editCopy = (DeviceConfigDisplay)EditCopy;

            if (editCopy != null)
            {
                if (editCopy.mAudioAlertLevel == this.mAudioAlertLevel)
                    editCopy.mAudioAlertLevel = update.mAudioAlertLevel;
                if (editCopy.mAuditImages == this.mAuditImages)
                    editCopy.mAuditImages = update.mAuditImages;
                if (editCopy.mInactivityTimeout == this.mInactivityTimeout)
                    editCopy.mInactivityTimeout = update.mInactivityTimeout;
                if (editCopy.mInactivityTimeoutEnabled == this.mInactivityTimeoutEnabled)
                    editCopy.mInactivityTimeoutEnabled = update.mInactivityTimeoutEnabled;
                if (editCopy.mDrawerOpenTimeout == this.mDrawerOpenTimeout)
                    editCopy.mDrawerOpenTimeout = update.mDrawerOpenTimeout;
                if (editCopy.mDrawerOpenTimeoutBehavior == this.mDrawerOpenTimeoutBehavior)
                    editCopy.mDrawerOpenTimeoutBehavior = update.mDrawerOpenTimeoutBehavior;
                if (editCopy.mBoxAuditConfirmSettings == this.mBoxAuditConfirmSettings)
                    editCopy.mBoxAuditConfirmSettings = update.mBoxAuditConfirmSettings;
                if (editCopy.mCompleteOpens == this.mCompleteOpens)
                    editCopy.mCompleteOpens = update.mCompleteOpens;
                if (editCopy.mDualAudit == this.mDualAudit)
                    editCopy.mDualAudit = update.mDualAudit;
                if (editCopy.mImageQuality == this.mImageQuality)
                    editCopy.mImageQuality = update.mImageQuality;
                if (editCopy.mLanguage == this.mLanguage)
                    editCopy.mLanguage = update.mLanguage;
                // Reference comparison, so an equivalent but distinct LocalFileServerDisplay
                // counts as a user edit and is kept.
                if (editCopy.mLocalFileServer == this.mLocalFileServer)
                    editCopy.mLocalFileServer = update.mLocalFileServer;
                if (editCopy.mNotYourToolPrompt == this.mNotYourToolPrompt)
                    editCopy.mNotYourToolPrompt = update.mNotYourToolPrompt;
                if (editCopy.mSecondLookKitVerify == this.mSecondLookKitVerify)
                    editCopy.mSecondLookKitVerify = update.mSecondLookKitVerify;
                if (editCopy.mWorkOrderEntryEnabled == this.mWorkOrderEntryEnabled)
                    editCopy.mWorkOrderEntryEnabled = update.mWorkOrderEntryEnabled;
                if (editCopy.mLogOutWarning == this.mLogOutWarning)
                    editCopy.mLogOutWarning = update.mLogOutWarning;

                // Needed because the merge wrote the copy's fields directly and raised no
                // notifications of its own.
                editCopy.Refresh();
            }
        }
        
        /// <summary>
        /// Converts the settings to the service's data form. The zero-second encoding here is the
        /// inverse of the BoxConfigurationData constructor.
        /// </summary>
        public BoxConfigurationData ToWcf()
        {
            WcfLocalFileServer localFileServer = null;
            // An Id of -1 is sent as no local file server, the same as a null LocalFileServer.
            if ((LocalFileServer != null) && (LocalFileServer.Id != -1))
            {
                localFileServer = LocalFileServer.ToWcfLocalFileServer();
            }

            // Zero seconds are sent when the inactivity timeout is disabled, and for the drawer
            // timeout also when the behavior is AlwaysOpen. For example, with the timeout disabled
            // and TimedClose at 30 seconds, DrawerOpenTimeoutSeconds is 0, which reloads as
            // AlwaysOpen. DrawerOpenLegacy is set from AutoLock alone. LogOutWarning true is sent
            // as AllLogout.
            return new BoxConfigurationData()
            {
                AuditImages = this.AuditImages.ToString(),
                DualAudit = this.DualAudit,
                NotYourToolPrompt = this.NotYourToolPrompt,
                InactivityTimeoutSeconds = InactivityTimeoutEnabled ? InactivityTimeout : 0,
                DrawerOpenTimeoutSeconds = InactivityTimeoutEnabled && DrawerOpenTimeoutBehavior != DrawerOpenTimeoutBehavior.AlwaysOpen ? DrawerOpenTimeout : 0,
                DrawerOpenLegacy = DrawerOpenTimeoutBehavior == DrawerOpenTimeoutBehavior.AutoLock,
                CompleteOpens = this.CompleteOpens,
                Language = this.Language.ToString(),
                WorkOrderEntryEnabled = this.WorkOrderEntryEnabled,
                SecondLookKitVerify = this.SecondLookKitVerify,
                BoxAuditDrawerConfirm = (
                    BoxAuditConfirmSettings == BoxAuditConfirmOptions.Both ||
                    BoxAuditConfirmSettings == BoxAuditConfirmOptions.DrawerOpenOnly
                ),
                BoxAuditIssuedToolConfirm = (
                    BoxAuditConfirmSettings == BoxAuditConfirmOptions.Both ||
                    BoxAuditConfirmSettings == BoxAuditConfirmOptions.IssuedToolsOnly
                ),
                AudioAlertLevel = (int)AudioAlertLevel,
                ImageQuality = this.ImageQuality,
                LocalFileServer = localFileServer,
                LogOutWarningOptions = LogOutWarning ? (int)LogOutWarningOptions.AllLogout : (int)LogOutWarningOptions.None,
            };
        }

        /// <summary>
        /// ShallowCopyFrom must follow PostUpdatesToEditCopy, because the merge compares the edit
        /// copy against this object's values from before the update. Refresh then makes up for the
        /// direct field writes.
        /// </summary>
        public void Update(DeviceConfigDisplay update)
        {
            PostUpdatesToEditCopy(update);
            ShallowCopyFrom(update);
            this.Refresh();
        }


        /// <summary>
        /// Always empty, so no object-level error is reported. All validation is per property,
        /// through the indexer.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns null when the property has no error, including for every name other than the
        /// three handled here.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string result = null;

                switch (propertyName)
                {
                    case "InactivityTimeout":
                        if (!IsInactivityTimeoutValid())
                            result = GUIStrings.InactivityTimeoutInvalid;
                        break;
                    case "DrawerOpenTimeout":
                        if (!IsDrawerOpenTimeoutValid())
                            result = GUIStrings.DrawerOpenTimeoutInvalid;
                        break;
                    case "ImageQuality":
                        // Bounds are inclusive, so 25 and 75 pass and 80 fails. The message is
                        // formatted with both bounds.
                        if (mImageQuality < 25 ||
                            mImageQuality > 75)
                            result = string.Format(GUIStrings.InvalidImageQuality, 25, 75);
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// A disabled timeout is always valid, so the stored 0 from a disabled config raises no
        /// error.
        /// </summary>
        private bool IsInactivityTimeoutValid()
        {
            return !mInactivityTimeoutEnabled ||
                IsTimeOutValid(mInactivityTimeout, TimeoutConsts.MinInactivityTimeoutSeconds, TimeoutConsts.MaxInactivityTimeoutSeconds);
        }

        /// <summary>
        /// The drawer timeout is checked only while it is in effect, meaning the inactivity timeout
        /// is enabled and the behavior is not AlwaysOpen.
        /// </summary>
        private bool IsDrawerOpenTimeoutValid()
        {
            if(!mInactivityTimeoutEnabled ||
                mDrawerOpenTimeoutBehavior == DrawerOpenTimeoutBehavior.AlwaysOpen)
            {
                return true;
            }

            return IsTimeOutValid(mDrawerOpenTimeout, TimeoutConsts.MinDrawerOpenTimeoutSeconds, TimeoutConsts.MaxDrawerOpenTimeoutSeconds);
        }

        /// <summary>
        /// Both bounds are inclusive: a timeout equal to minTimeout or maxTimeout is valid.
        /// </summary>
        private bool IsTimeOutValid(int timeout, int minTimeout, int maxTimeout)
        {
            if (timeout < minTimeout || timeout > maxTimeout)
            {
                return false;
            }

            return true;
        }
    }
}
