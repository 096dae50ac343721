namespace AlriTra.Common
{
    /// <summary>
    /// Stage of a hardware diagnostics run reported through IDiagnosticsUpdate.
    /// </summary>
    public enum DiagnosticsUpdateTypes
    {
        Initialization,
        InProgress,
        Finished
    }
}
