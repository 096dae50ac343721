/*
 * Declares IGUIAgent, an interface of events and command methods, plus the delegate types its
 * events use. Every method except GetCameraCalData returns void, so none of them hands a result
 * back directly. Many events share CommandResponseDelegate, which carries only a ReturnValue and a
 * description, while a few events use richer delegates with drawer, pocket or camera data.
 */
using System;
using System.Collections.Generic;
using AlriTra.Common;
using AlriTra;

namespace AlriTraInit
{
    public delegate void ArchiveImageDelegate(int drawer, DateTime time, string path, ImageType imageType);
    public delegate void BadDrawerCloseDelegate(ReturnValue returnValue, string description, int drawer, bool trainingMode);
    public delegate void BoxStateDelegate(BoxState state, DrawerClosedStatus status);
    public delegate void CalImageDelegate(byte[] eeCalImage, int camera);
    public delegate void CalStatusUpdateDelegate(CalMessage message);
    public delegate void ChargerResponseDelegate(int command, byte[] payload);
    public delegate void ChargerStatusDelegate(ChargerStatus status);
    /// <summary>
    /// Nine IGUIAgent events share this delegate, so a handler attached to several of them cannot
    /// tell from its arguments alone which event fired.
    /// </summary>
    public delegate void CommandResponseDelegate(ReturnValue returnValue, string description);
    public delegate void DrawerToolDetectionStatesDelegate(int drawer, Dictionary<int, PocketDetectionData> toolStates);
    public delegate void DrawerTrainingAlignmentErrorDelegate(TrainingAlignmentError error);
    /// <summary>
    /// Adds a drawer, a camera tag dictionary and scanned pocket ids to the ReturnValue and
    /// description pair. Only ToolPresentSignaturesAquired uses it; ToolAbsentSignaturesAquired
    /// uses the plain CommandResponseDelegate and so reports no drawer or pocket ids.
    /// </summary>
    public delegate void PresentSignaturesAcquiredDelegate(ReturnValue value, string description, int drawer, Dictionary<int, int> cameraTagData, List<int> scannedPocketIds);
    /// <summary>
    /// Carries the question text and the labels for a true button and a false button.
    /// </summary>
    public delegate void TrainingQuestionDelegate(string question, string trueButton, string falseButton);


    public interface IGUIAgent
    {
        event DrawerToolDetectionStatesDelegate DrawerToolDetectionStates;
        event BoxStateDelegate BoxStateChanged;
        event ArchiveImageDelegate ArchiveImageSaved;
        event CommandResponseDelegate DrawerTrainingDataProcessed;
        event CommandResponseDelegate ToolAbsentSignaturesAquired;
        event PresentSignaturesAcquiredDelegate ToolPresentSignaturesAquired;
        event CommandResponseDelegate ReadyForShutdown;
        event CalImageDelegate NewCalImageAvailable;
        event ChargerStatusDelegate NewChargerStatusAvailable;
        event ChargerResponseDelegate NewChargerResponseAvailable;
        event CommandResponseDelegate SystemErrorOccurred;
        event CommandResponseDelegate SystemInitializationStatus;
        event CommandResponseDelegate DrawerTrainingStatus;
        event CommandResponseDelegate UserLogoutComplete;
        event CommandResponseDelegate LockBoxCommandResponse;
        event CommandResponseDelegate UnlockBoxCommandResponse;
        event BadDrawerCloseDelegate BadDrawerCloseError;
        event CalStatusUpdateDelegate CalStatusUpdate;
        event DrawerTrainingAlignmentErrorDelegate DrawerTrainingAlignmentError;
        /// <summary>
        /// These three events use plain EventHandler, so they carry nothing beyond the sender and
        /// EventArgs.
        /// </summary>
        event EventHandler UnlockedWhenWeShouldBeLocked;
        event EventHandler LockedWhenWeShouldBeUnlocked;
        event EventHandler ReadyForDrawerOpenPrompt;
        event TrainingQuestionDelegate MiddlewareHasTrainingQuestion;
        void BeginShutdownSequence();
        void CollectToolAbsentSignatures(int drawer);
	    void CollectSelectedToolsAbsentSignatures(int drawer, List<int> toolIDs);
        void CollectToolPresentSignatures(int drawer);
        void CollectSelectedToolsPresentSignatures(int drawer, List<int> toolIDs);
        void DrawerTrainingComplete(int drawer);
        void LockToolBox(bool keepAlive);
        void ReinitializeSystem();
        void QueryLockState();
        void SendToolBoxSerialNumber(string serialNumber);
        void CancelTraining();
        void TrainDrawer(string fileName, int drawer, bool forceAbsentSigs);
        void UnlockToolBox(bool inProductionMode);
        /// <summary>
        /// Takes a tool, a drawer, a value, an isDefault flag and a ToleranceType;
        /// UpdateDefaultTolerance below takes only the new number, with no tool or drawer.
        /// </summary>
        void UpdateTolerance(int toolId, int drawer, int tolerance,
            bool isDefault, ToleranceType type);
        void UpdateDefaultTolerance(int newTolerance);
        void SetArchiveImageStorageOptions(ImageStorageOptions setting, int quality);
        /// <summary>
        /// All operational options arrive packed together in one 16-bit short.
        /// </summary>
        void SetOperationalOptions(short flags);
        /// <summary>
        /// The only member that returns data synchronously, as an array of CameraCalData.
        /// </summary>
        CameraCalData[] GetCameraCalData();
        /// <summary>
        /// Its signature equals the AlriTra.TrainingQuestionResponse delegate, so it can be passed
        /// wherever that delegate is expected, for example new
        /// TrainingQuestionResponse(agent.TrainingQuestionResponse).
        /// </summary>
        void TrainingQuestionResponse(bool response, string info);
        void SetCameraDebugOptions(bool paintRois);
        void SetCameraSystemConfig(CameraSystemConfig data);
        void CancelCameraSystemConfig();
        void SendCalMessage(CalMessage message);
        void SetBatteryEjectMode(BatteryEjectModeCommand mode);
        void SendChargerPowerDown(int delaySeconds);
        /// <summary>
        /// Takes the unlock and lock delays as two separate plain ints; no unit is stated.
        /// </summary>
        void SetLockSwitchDelay(int unlockDelay, int lockDelay);
    }
}
