namespace AlriTra.Common
{
    /// <summary>
    /// The outcome a hardware part (PCB, camera, charger, maintenance command) reports: the result
    /// and the text that explains it.
    /// </summary>
    public class Error
    {
        public ReturnValue ErrorType { get; set; }
        public string Description { get; set; }

        public Error(ReturnValue errorType, string description)
        {
            ErrorType = errorType;
            Description = description;
        }
    }
}
