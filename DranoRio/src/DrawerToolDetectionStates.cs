using System.Collections.Generic;
using AlriTra.Common;

namespace DranoRio
{
    /// <summary>
    /// The detection result of one drawer scan: the drawer (1-based) and the state seen in each
    /// pocket, keyed by pocket id.
    /// </summary>
    public class DrawerToolDetectionStates
    {
        public int drawer;
        public Dictionary<int, PocketDetectionData> toolStates;
    }
}
