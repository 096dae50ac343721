/*
 * Swaps pocket assignments so that tools no longer listed in newToolIds give up the pockets named
 * after their own ids. Each dropped tool that sits in another tool's pocket trades pockets with
 * whichever old tool holds the pocket equal to the dropped tool's id.
 */
using AlriTra.Common;
using System.Collections.Generic;
using System.Linq;

namespace Common.FoamFile
{
    public static class PocketFixer
    {
        public static void FixPersistedPocketData(List<PersistedToolData> oldTools, List<int> newToolIds)
        {
            List<PersistedToolData> gones = oldTools.Where(ot => newToolIds.Any(nti => nti == ot.ToolId) == false).ToList();
            for (int i = 0; i < gones.Count; ++i)
            {
                var goneTool = gones[i];
                // A dropped tool already in its own pocket needs no swap. Otherwise First requires
                // some old tool to hold that pocket, and throws if none does.
                if (goneTool.PocketId != goneTool.ToolId)
                {
                    var matchingTool = oldTools.First(ot => ot.PocketId == goneTool.ToolId);
                    var tmpPocketId = goneTool.PocketId;
                    goneTool.PocketId = matchingTool.PocketId;
                    matchingTool.PocketId = tmpPocketId;
                }

            }

        }
    }
}
