using System.Collections.Generic;
using System.Windows.Media;
using DranoRio;

namespace ATCGUI
{
    /// <summary>
    /// One group of tool regions ToolIdWindow outlines on the drawer picture: the regions, the
    /// outline colour, how far the outline sits outside each region, and the group's caption.
    /// </summary>
    public class ToolIdDisplaySet
    {
        public List<RoiCoordinateDisplay> rois;
        public SolidColorBrush colorBrush;
        public double offset;
        public string caption;
    }
}
