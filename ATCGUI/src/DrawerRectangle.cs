namespace ATCGUI
{
    /// <summary>
    /// One drawer of the system being defined: its place in the stack (from the top) and its
    /// height in drawer slots, shown by DefineSystemWindow's drawer list.
    /// </summary>
    public class DrawerRectangle
    {
        public int Index { get; private set; }
        public int HeightRatio { get; private set; }

        public DrawerRectangle(int index, int heightRatio)
        {
            Index = index;
            HeightRatio = heightRatio;
        }
    }
}
