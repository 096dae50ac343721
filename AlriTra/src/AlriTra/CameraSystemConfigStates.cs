/*
 * Events and states for configuring cameras one at a time; the states list each camera's steps,
 * ending with a check for more cameras and a restore of the system.
 */
namespace AlriTra
{
    public enum ConfigEvents
    {
        StartRequested,
        CameraReady,
        CameraCommandSuccess,
        PCBCommandSuccess,
        NextCamera,
        CamerasDone,
        Error,
        SystemReinitialized
    }

    public enum ConfigStates
    {
        Idle,
        PrepareSystem,
        TurningOnCamera,
        SendingSystemConfig,
        SendingCameraID,
        SendingSerialNumber,
        TurningOffCamera,
        CheckForMoreCameras,
        RestoringSystem,
        Failure
    }
}
