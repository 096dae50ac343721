/*
 * Declares the result callback of a maintenance command and the events and states of the state
 * machine that runs such a command.
 */
using AlriTra.Common;

namespace AlriTra
{
    public delegate void MaintCommandResultDelegate(Error result);
    #region enums

    internal enum MaintEvents
    {
        GotRequest,
        PcbSuccess,
        PcbErrror,
        CameraSuccess,
        CameraError
    }

    internal enum MaintStates
    {
        Idle,
        SettingManualMode,
        SendingCommand,
        SettingProductionMode
    }
    #endregion
}
