/*
 * Holds one scan's issued and returned counts, the session-start issued tools and the status-check
 * results, as public fields.
 */
using System.Collections.Generic;
using DranoRio;

namespace ATCGUI.BusinessClasses.Tools
{
    public class SessionSummary
    {
        public List<BoxToolDisplay> SessionStartIssuedTools;
        public int IssuedThisScan;
        public int ReturnedThisScan;
        public IssuedToolStatusCheckResults BadStatusTools;

    }
}
