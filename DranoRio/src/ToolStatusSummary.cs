/*
 * Plain data holder for issued and returned tool counts per drawer.
 */
namespace DranoRio
{
    public class ToolStatusSummary
    {
        public int IssuedTools;
        public int ReturnedTools;
        public int Drawer;
        public bool FinalNotification;
    }
}
