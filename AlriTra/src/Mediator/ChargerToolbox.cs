using AlriTra;
using AlriTra.Common;

namespace Mediator
{
    public delegate void ChargerResponseDelegate(ATC_HardwareCommands command, byte[] payload);

    public delegate void ChargerStatusDelegate(ChargerStatus status);

    /// <summary>
    /// The charger side of the tool box's PCB: battery eject, delayed power-off, and the charger's
    /// status and command responses.
    /// </summary>
    public interface IChargerToolbox
    {
        event ChargerResponseDelegate ChargerResponseAlert;
        event ChargerStatusDelegate ChargerStatusAlert;
        void SetBatteryEjectMode(BatteryEjectModeCommand mode);
        void PowerOffSystem(int shutdownDelaySeconds);
    }
}
