/*
 * Declares plain data types for the AlriTra namespace. There are four enums for training states,
 * training events, system states and tool states, six value structs of coordinates, factors and
 * error fields, and one callback delegate; none of these types holds logic.
 */
using System;

namespace AlriTra
{
    /// <summary>
    /// No member has an explicit value, so each one's integer is its position from Idle = 0.
    /// Inserting or reordering members renumbers every later member wherever these values are
    /// stored or compared as integers.
    /// </summary>
    public enum TrainingStates
    {
        Idle,
        SettingFullResolution,
        SettingHalfResolution,
        CollectingSilhouetteTunerImage,
        StoringSilhouetteTunerImage,
        SilhouetteTuning,
        SettingManualMode,
        PreparingCameras,
        ProcessingFoamFile,
        ProcessingRois,
        ProcessingNotches,
        TellingCamerasDone,
        SettingProductionMode,
        DecideNextPhase,
        RequestingRemoveTools,
        StoringAbsentSignatures,
        RequestingReplaceTools,
        StoringPresentSignatures,
        CheckingIfWrongToolImageNeeded,
        LockingBoxForFullRes,
        LockingBoxForWrongToolImage,
        RetryLockBoxForWrongToolImage,
        SavingDrawerImage,
        RestoringImageOptions,
        UnlockingBoxAfterRois,
        UnlockingBoxAfterWrongToolImage,
        AreWeDone,
        RestoreImageOptions1,
        RetrySetHalfRes,
        StoringSelectedToolsPresentSignatures,
        StoringSelectedToolsAbsentSignatures,
        FailureRecovery,
        CheckForNewFoam
    }

    /// <summary>
    /// Also implicitly numbered, from TrainDrawerRequest = 0. Appending after FoamDecisionMade
    /// keeps existing values stable.
    /// </summary>
    public enum TrainingEvents
    {
        TrainDrawerRequest,
        MaintCommandSuccess,
        MaintCommandFailed,
        PcbSuccess,
        TargetDrawerClosedGoodScan,
        BoxLockedSuccessfully,
        SilhouetteTunerFailed,
        BoxUnlockedSuccessfully,
        SkipAbsentSignatures,
        DoAbsentSignatures,
        SilhouetteTuningImageSaved,
        SilhouetteTuningComplete,
        PcbError,
        PcbLockFailure,
        CameraSuccess,
        CameraError,
        FoamFileProcessed,
        RoisProcessed,
        NotchesProcessed,
        GetAbsentSigRequest,
        ReceivedSignatures,
        GetPresentSigRequest,
        TrainingComplete,
        TrainingError,
        TimedOut,
        UserCancel,
        WrongToolImageNeeded,
        WrongToolImageNotNeeded,
        DrawerImageSaved,
        DatabaseError,
        GetSelectedToolsPresentSigRequest,
        GetSelectedToolsAbsentSigRequest,
        FoamDecisionMade

    }

    public enum SystemState
    {
        Initializing,
        Idle,
        Unlocked,
        Processing
    }

    public enum ToolState
    {
        CheckedIn,
        CheckedOut
    }



    /// <summary>
    /// affine and cameraRCP declare the same four double fields but are separate types, so one
    /// cannot be assigned to the other without copying field by field.
    /// </summary>
    public struct affine
    {
        public Double cos, sin;
        public Double dx, dy;
    }

    public struct pointInt
    {
        public int x;
        public int y;
        /// <summary>
        /// The error travels with the coordinates, so a pointInt can carry a failure without a
        /// separate return value.
        /// </summary>
        public Common.Error error;
    }

    public struct slopeAndSpacing
    {
        public Double slope;
        public Double spacing;
    }

    /// <summary>
    /// Holds two Common.Error values: its own error and refDotLocation.error inside the nested
    /// pointInt. Copying this struct copies both nested structs.
    /// </summary>
    public struct rcpData
    {
        public pointInt refDotLocation;
        public int patternStart;
        public slopeAndSpacing slopeAndSpacing;
        public Common.Error error;
    }

    public struct pointDouble
    {
        public double x;
        public double y;
    }

    public struct cameraRCP
    {
        public Double cos, sin;
        public Double dx, dy;
    }

    /// <summary>
    /// Has the same parameter list as IGUIAgent.TrainingQuestionResponse, so that method can be
    /// bound to this delegate.
    /// </summary>
    public delegate void TrainingQuestionResponse(bool response, string info);


}
