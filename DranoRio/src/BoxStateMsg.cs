using AlriTra.Common;

namespace DranoRio
{
    /// <summary>
    /// A toolbox state change from the middleware: the new box state (a drawer number while a
    /// drawer is open) and the drawers' closed status.
    /// </summary>
    public class BoxStateMsg
    {
        public BoxState State;
        public DrawerClosedStatus Status;
    }
}
