/*
 * Holds a drawer number with lists of tools checked in and out.
 */
using System.Collections.Generic;


namespace ATCGUI.BusinessClasses
{
    public class DrawerTransactionSummary
    {
        public int drawer;
        public List<BoxToolDisplay> toolsCheckedIn;
        public List<BoxToolDisplay> toolsCheckedOut;
    }
}
