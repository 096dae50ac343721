/*
 * Groups foam items that lie close together by drawing the groupable items one by one into a label
 * image. Before each run of pixels is written, the area around it is scanned for pixels that
 * earlier items have already labelled, and each hit marks that pair of items as neighbours. The
 * neighbour pairs become edges, which are merged into shared labels, renumbered into consecutive
 * group numbers and used to sort the items into lists. IsItemGroupable picks the item types that
 * take part, and LogGroupMembers writes one resulting list to the log.
 */
using AlriTra.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Common.FoamFile
{
    /// <summary>
    /// Create groups of foam items using a nearest neighbours approach
    /// 
    /// Rules:
    /// 1. Only impacting foam items are included
    /// 2. If a foam item has another item within a specified pixel distance
    //    then these two items are members of the same group
    /// 3. If a foam item bridges two existing groups then these groups
    ///    are merged together
    /// </summary>
    public static class Grouper
    {
        /// <summary>
        /// Each grouped item lands in exactly one list, and the lists come out in order of their
        /// lowest member index; an item with no neighbour forms a group of its own.
        /// </summary>
        public static List<List<FoamItemRoi>>
        CreateGroups(List<FoamItemRoi>roiItems, int groupingReach)
        {
            // Only Dimension, Pallet, Notch and Channel items are grouped; items of any other type
            // never appear in the result.
            var impactingItems = roiItems.Where(roi => IsItemGroupable(roi.type))
                .ToList();

            if (impactingItems.Count == 0)
            {
                return new List<List<FoamItemRoi>>();
            }
            // maxX and maxY are the last occupied pixel coordinates, e.g. ulc.y 10 with height 5
            // covers rows 10 to 14, so the arrays are sized one larger.
            var maxY = impactingItems.Max(item => item.ulc.y + item.height - 1);
            var maxX = impactingItems.Max(item => item.ulc.x + item.width - 1);
            var itemCount = impactingItems.Count;
            Log.Write("Creating groups with reach of {0} for {1} groupable items\n" +
                "Max X:{2} Max Y:{3}", groupingReach, itemCount, maxX, maxY);

            if (itemCount == 0)
            {
                Log.Write("No groupable items, returning empty list");
                return new List<List<FoamItemRoi>>();
            }

            // image array stores grouping information for each FoamItem roi
            // groups are labelled using their index (+1) thus zero means no item
            var imageArray = new int[maxX + 1, maxY + 1];
            // Entry [a, b] with a < b is set when item b has a pixel within reach of item a; only
            // this upper triangle is written, because any labelled pixel found by the scan belongs
            // to an item painted earlier.
            var itemNeighboursArray = new bool[itemCount, itemCount];

            var index = 1;

            foreach (var foamItem in impactingItems)
            {
                var y = foamItem.ulc.y;

                // Each runCode is one row of the item, starting at ulc.y and moving down one row
                // per runCode; each run holds an offset from ulc.x and a length.
                foreach (var runCode in foamItem.runCodes)
                {
                    var y1 = Math.Max(0, y - groupingReach);
                    var y2 = Math.Min(maxY, y + groupingReach);

                    foreach (var run in runCode)
                    {
                        if (run.length <= 0)
                        {
                            continue;
                        }
                        var x = foamItem.ulc.x + run.offset;
                        var x1 = Math.Max(0, x - groupingReach);
                        // The search window runs from reach pixels left of the run to reach pixels
                        // past its end, clamped to the image, and the scan below stops before x2.
                        var x2 = Math.Min(maxX, x + run.length + groupingReach);

                        //scan a rectangular area in the image
                        for (var rect_y = y1; rect_y <= y2; rect_y++)
                        {
                            for (var rect_x = x1; rect_x < x2; rect_x++)
                            {
                                var item_id = imageArray[rect_x, rect_y];
                                // Pixels that the current item painted in earlier rows are
                                // skipped, so an item is never its own neighbour.
                                if (item_id > 0 && item_id != index)
                                {
                                    itemNeighboursArray[item_id - 1, index - 1] = true;
                                }
                            }
                        }

                        // The run is written only after the scan, so later items can find it; x is
                        // advanced through the run here.
                        for (int len = 0; len < run.length; len++)
                        {
                            imageArray[x++, y] = index;
                        }
                    }

                    y++;
                }
                index++;
            }

            //create a list of edges representing indices of RoiItems
            var roiEdges = new List<XY>();
            for (int xCpt = 0; xCpt < itemCount; xCpt++)
            {
                for (int yCpt = xCpt + 1; yCpt < itemCount; yCpt++)
                {
                    if (itemNeighboursArray[xCpt, yCpt])
                    {
                        roiEdges.Add(new XY { x = xCpt, y = yCpt });
                    }
                }
            }

            var sz = roiEdges.Count;

            // roiItemsIndex is array of RoiItem indices
            var roiItemsIndex = new int[itemCount];
            for (int i = 0; i < itemCount; i++)
            {
                roiItemsIndex[i] = i;
            }

            // Simplify RoiItem index array - single pass
            for (int i = 0; i < sz; i++)
            {
                // For edge (a, b), every item from b onward that is labelled b is relabelled a.
                // E.g. with edges (0,2) and (1,2), the first edge sets item 2 to 0 and rewrites
                // the second edge to (0,1), which then sets item 1 to 0: one group of three.
                var face = roiEdges[i];
                for (int j = face.y; j < itemCount; j++)
                {
                    if (roiItemsIndex[j] == face.y)
                    {
                        roiItemsIndex[j] = face.x;
                    }
                }

                // Later edges that name b are redirected to a and swapped so that x stays the
                // smaller index, which lets later merges reach items already relabelled.
                for (int j = i + 1; j < sz; j++)
                {
                    var e2 = new XY { x = roiEdges[j].x, y = roiEdges[j].y };

                    if (e2.x == face.y) e2.x = face.x;
                    if (e2.y == face.y) e2.y = face.x;
                    if (e2.y < e2.x)
                    {
                        int tmp = e2.x; e2.x = e2.y; e2.y = tmp;
                    }

                    roiEdges[j] = e2;
                }
            }

            // Renumber roiItemsIndex (so cluster identifiers are unique) - single pass
            var count = 1;
            // Labels become consecutive group numbers. Item 0 keeps 0, and each label from item 1
            // on that is larger than count is replaced by count in this item and in every later
            // one; e.g. labels [0,1,2] stay as they are, with count ending at 2.
            for (int i = 1; i < itemCount - 1; i++)
            {
                if (roiItemsIndex[i] > count)
                {
                    var k = roiItemsIndex[i];
                    for (int j = i + 1; j < itemCount; j++)
                    {
                        if (roiItemsIndex[j] == k)
                        {
                            roiItemsIndex[j] = count;
                        }
                    }

                    roiItemsIndex[i] = count;
                    count++;
                }
                else if (roiItemsIndex[i] == count)
                {
                    count++;
                }
            }

            // The loop does not reach the last item; if its label is still above count, it takes
            // count, e.g. [0,0,2] becomes [0,0,1].
            if (roiItemsIndex[itemCount - 1] > count)
            {
                roiItemsIndex[itemCount - 1] = count;
            }

            // Create list of 'count' lists 
            var groupedItems = new List<List<FoamItemRoi>>(count + 1);

            for (int i = 0; i < (count + 1); i++)
            {
                groupedItems.Add(new List<FoamItemRoi>());
            }

            // Populate list of lists
            for (int i = 0; i < itemCount; i++)
            {
                var n = roiItemsIndex[i];
               
                groupedItems[n].Add(impactingItems[i]);
            }

            // Lists whose number no item received stay empty and are dropped here.
            groupedItems.RemoveAll(groups => groups.Count == 0);

            return groupedItems;
        }

        public static void LogGroupMembers(List<FoamItemRoi> groupMembers)
        {
            // Writes one line per member: the position right-aligned in four characters (blank
            // when it is -1), then the id and the description.
            var builder = new StringBuilder("Group members:");
            foreach (var foamItem in groupMembers)
            {
                builder.Append(string.Format("\n{0} {1} {2}",
                    (foamItem.position == -1 ? string.Empty : foamItem.position.ToString()).PadLeft(4),
                    foamItem.id, foamItem.description));
            }
            Log.Write(builder.ToString());
        }

        private static bool IsItemGroupable(FoamObject objectType)
        {
            return objectType == FoamObject.Dimension ||
                   objectType == FoamObject.Pallet ||
                   objectType == FoamObject.Notch ||
                   objectType == FoamObject.Channel;
        }
    }
}
