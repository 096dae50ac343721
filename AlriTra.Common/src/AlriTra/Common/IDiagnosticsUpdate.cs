namespace AlriTra.Common
{
    /// <summary>
    /// A progress report from a hardware diagnostics run (for example the locker's antenna scan).
    /// </summary>
    public interface IDiagnosticsUpdate
    {
        DiagnosticsUpdateTypes Type { get; }
    }
}
