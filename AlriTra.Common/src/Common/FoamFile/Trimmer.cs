/*
 * Reshapes foam regions of interest in place: moving the top or bottom edge, padding the region,
 * or replacing it with a circle or ring. A region is its upper-left corner ulc, a width, a height
 * and runCodes, which holds one list of strips per row; each strip is an offset from ulc.x and a
 * length. Each method keeps the runCodes row count equal to height. TrimRoiListForCameras applies
 * the top trim to a whole list. It then drops items that were trimmed away entirely, or rejects
 * the list when such an item is a hole or pallet.
 */
using AlriTra.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.FoamFile
{
    public static class Trimmer
    {
        public static void TrimItemBelowDepth(int depth, FoamItemRoi item)
        {
            // Removes the rows lying at y values less than depth. Example: ulc.y 5, height 10,
            // depth 8 trims 3 rows, giving ulc.y 8 and height 7. An item lying wholly short of
            // depth is clamped to height 0 and keeps no row lists.
            if (item.ulc.y < depth)
            {
                int trim = depth - item.ulc.y;
                if (trim > item.height)
                {
                    trim = item.height;
                }
                item.height -= trim;
                item.ulc.y = depth;
                item.runCodes.RemoveRange(0, trim);
                Log.Write("Roi position {0} had {1} rows removed from top, new height is {2}", item.position, trim, item.height);
            }
        }

        public static void TrimItemAboveDepth(int depth, FoamItemRoi item)
        {
            // maxDepth is the y of the last row. Example: ulc.y 5, height 10 gives 14; depth 12
            // trims 2 rows, so the last kept row is at y 12. ulc.y stays unchanged.
            int maxDepth = item.ulc.y + item.height - 1;
            if (maxDepth > depth)
            {
                int trim = maxDepth - depth;
                if (trim > item.height)
                {
                    trim = item.height;
                }

                item.height -= trim;
                // Once height has been reduced, it is also the index of the first row to drop, so
                // the last trim row lists go.
                item.runCodes.RemoveRange(item.height, trim);
                Log.Write("Roi position {0} had {1} rows removed from bottom, new height is {2}", item.position, trim, item.height);
            }

        }

        public static void ExpandFoamOut(int pixels, FoamItemRoi item)
        {
            int moves = pixels;
            // The left shift is limited by ulc.x so the corner never goes below column 0. The
            // right side always gains the full pixels.
            if (item.ulc.x < pixels)
            {
                moves = item.ulc.x;
            }
            item.ulc.x = item.ulc.x - moves;
            item.width += moves;

            List<List<Strip>> expandedBands = new List<List<Strip>>();
            foreach (List<Strip> strips in item.runCodes)
            {
                List<Strip> expandedBand = new List<Strip>();
                foreach (Strip strip in strips)
                {
                    // Offsets are relative to ulc.x, so after the corner moves left each strip
                    // shifts right by the same amount to keep its absolute columns.
                    expandedBand.Add(new Strip { offset = strip.offset + moves, length = strip.length });
                }

                expandedBands.Add(expandedBand);
            }
            item.runCodes = expandedBands;

            item.width += pixels;

            moves = pixels;
            // Padding rows hold a single zero-length strip. Rows added on top move ulc.y up one
            // each, while rows added at the bottom only raise height.
            while ((item.ulc.y >= 0) && moves-- > 0)
            {
                item.ulc.y -= 1;
                item.height += 1;
                item.runCodes.Insert(0, new List<Strip> { new Strip { offset = 0, length = 0 } });
            }

            moves = pixels;
            while (moves-- > 0)
            {
                item.height += 1;
                item.runCodes.Add(new List<Strip> { new Strip { offset = 0, length = 0 } });
            }

        }

        /// <summary>
        /// This method uses equation of a circle to compute how many pixels in a row are affected.
        /// Overcomplicated because a one-size-fits-all algorigthm. Original circle is assumed to be smaller than
        /// the ROI. This will be mostly usefull if you cut a circle out inside the foam.
        /// </summary>
        public static void CutCircleInRoiCenter(FoamItemRoi item, int radius)
        {
            // The radius may exceed one dimension but not both. A radius below 1 leaves the region
            // untouched.
            if (radius > item.height && radius > item.width)
            {
                throw new ArgumentOutOfRangeException("Radius exceeds both roi height & width");
            }

            if (radius < 1)
            {
                return;
            }

            int verticalOffsetToCenter = item.height / 2;
            int topRow = verticalOffsetToCenter - radius;
            if (topRow < 0)
            {
                topRow = 0;
            }
            int bottomRow = verticalOffsetToCenter + radius;
            if (bottomRow > item.height - 1)
            {
                bottomRow = item.height - 1;
            }

            int horzontalOffsetToCenter = item.width / 2;

            for (int row = topRow; row <= bottomRow; row++)
            {
                // Half-chord of the circle at this row, rounded. Example: radius 3, two rows from
                // centre gives sqrt(9 - 4) = 2.24, rounded to 2. The cut then spans centre column
                // minus 2 to plus 2, clipped to the region.
                int halfRowLength = (int)Math.Round(Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(verticalOffsetToCenter - row, 2)));
                int leftmostCol = horzontalOffsetToCenter - halfRowLength;
                if (leftmostCol < 0)
                {
                    leftmostCol = 0;
                }
                int rightmostCol = horzontalOffsetToCenter + halfRowLength;
                if (rightmostCol > item.width - 1)
                {
                    rightmostCol = item.width - 1;
                }

                var strips = item.runCodes[row];
                var newStrips = new List<Strip>();
                foreach (var strip in strips)
                {
                    // Each strip is compared with the cut columns leftmostCol..rightmostCol. A
                    // strip clear of the cut is copied. A strip spanning the whole cut is split in
                    // two. A strip overlapping one edge keeps only its outer part. A strip lying
                    // wholly inside matches no branch and is dropped.
                    if (((strip.offset + strip.length) < leftmostCol) || (strip.offset > rightmostCol))
                    {
                        newStrips.Add(new Strip { offset = strip.offset, length = strip.length });
                    }
                    else if ((strip.offset < leftmostCol) && ((strip.offset + strip.length) > rightmostCol))
                    {
                        int newLstrip = leftmostCol - strip.offset;
                        if (newLstrip > 0)
                        {
                            newStrips.Add(new Strip { offset = strip.offset, length = newLstrip });
                        }

                        // Last covered column is offset + length - 1, so the part after the cut
                        // has that minus rightmostCol columns. Example: offset 0, length 10, cut
                        // 3..6 leaves 0..2 (length 3) and 7..9 (length 3).
                        int newRstrip = strip.offset + strip.length - 1 - rightmostCol;
                        if (newRstrip > 0)
                        {
                            newStrips.Add(new Strip { offset = rightmostCol + 1, length = newRstrip });
                        }
                    }
                    else if (strip.offset < leftmostCol)
                    {
                        int newLstrip = leftmostCol - strip.offset;
                        if (newLstrip > 0)
                        {
                            newStrips.Add(new Strip { offset = strip.offset, length = newLstrip });
                        }

                    }
                    else if ((strip.offset + strip.length) > rightmostCol)
                    {
                        int newRstrip = strip.offset + strip.length - 1 - rightmostCol;
                        if (newRstrip > 0)
                        {
                            newStrips.Add(new Strip { offset = rightmostCol + 1, length = newRstrip });
                        }
                    }
                }
                item.runCodes[row] = newStrips;
            }

        }

        public static void ReplaceRoiWithCircle(FoamItemRoi item, int radius)
        {
            if (radius < 0)
            {
                throw new ArgumentOutOfRangeException("Radius cannot be negative");
            }

            // The centre of the old region is kept, and the new square of side 2r + 1 is placed
            // around it, so any previous shape and size are discarded.
            int xCenter = item.ulc.x + item.width / 2;
            int yCenter = item.ulc.y + item.height / 2;

            int newHeight = (radius * 2) + 1;
            int newWidth = (radius * 2) + 1;

            int newLeft = xCenter - radius;
            int newTop = yCenter - radius;

            item.ulc = new XY { x = newLeft, y = newTop };
            item.height = newHeight;
            item.width = newWidth;

            var runCodes = new List<List<Strip>>(newHeight);

            int middleRowOffset = radius;
            for (int row = 0; row < newHeight; row++)
            {
                // Each row gets one strip centred on column radius. Example: radius 2 gives a
                // single column in rows 0 and 4 (sqrt 0), and columns 0..4 in rows 1 to 3 (sqrt 3
                // rounds to 2). Radius 0 gives one 1x1 strip.
                int halfRowLength = (int)Math.Round(Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(middleRowOffset - row, 2)));
                int leftmostCol = middleRowOffset - halfRowLength;
                if (leftmostCol < 0)
                {
                    leftmostCol = 0;
                }
                int rightmostCol = middleRowOffset + halfRowLength;
                if (rightmostCol > item.width - 1)
                {
                    rightmostCol = item.width - 1;
                }

                var strips = new List<Strip>();
                if (rightmostCol - leftmostCol + 1 > 0)
                {
                    Strip strip = new Strip { offset = leftmostCol, length = rightmostCol - leftmostCol + 1 };
                    strips.Add(strip);
                }

                runCodes.Add(strips);
            }

            item.runCodes = runCodes;

        }

        public static void ReplaceRoiWithCutoutCircle(FoamItemRoi item, int innerRadius, int outerRadius)
        {
            if (innerRadius < 0 || outerRadius < 0)
            {
                throw new ArgumentOutOfRangeException("Radii cannot be negative");
            }
            if (innerRadius > outerRadius)
            {
                throw new ArgumentOutOfRangeException("Inner radius cannot be greater than outer radius");
            }

            // The order matters. Building the outer circle first makes height/2 and width/2 equal
            // outerRadius, so CutCircleInRoiCenter cuts around the same centre. An inner radius of
            // 0 leaves a solid disk.
            ReplaceRoiWithCircle(item, outerRadius);
            CutCircleInRoiCenter(item, innerRadius);
        }

        public static void TrimItemLeftSide(int leftLimit, FoamItemRoi item)
        {
            if (item.ulc.x < leftLimit)
            {
                throw new System.NotImplementedException();
            }
        }

        public static void TrimItemRightSide(int rightLimit, FoamItemRoi item)
        {
            if (item.ulc.x + item.width - 1 > rightLimit)
            {
                throw new System.NotImplementedException();
            }
        }

        public static void TrimRoiListForCameras(List<FoamItemRoi> items, int backLine)
        {
            // Every item loses its rows at y values less than backLine. Items fully past it end
            // with height 0.
            foreach (FoamItemRoi item in items)
            {
                TrimItemBelowDepth(backLine, item);
            }

            List<FoamItemRoi> forRemoval = new List<FoamItemRoi>();
            // The ToList snapshot lets items be removed from the list while the zero-height
            // entries are being enumerated.
            foreach (FoamItemRoi item in items.Where(i => i.height == 0).ToList())
            {
                // A fully trimmed hole or pallet cannot just be dropped, so it is gathered for the
                // error. Any other type is removed from the list with a warning.
                if (item.type == FoamObject.Hole || item.type == FoamObject.Pallet)
                {
                    forRemoval.Add(item);
                }
                else
                {
                    Log.Write(Log.Type.Warning, "Removing trimmed item {0} {1} from list", item.type.ToString(), item.id);
                    items.Remove(item);
                }
            }

            // Non-hole items have already been removed from the caller's list before this
            // exception reports the collected holes and pallets.
            if (forRemoval.Count > 0)
            {
                throw new AlignerException { DebugImagesAvailable = false, Items = forRemoval, UserMessage = Resources.GUIStrings.SilhouettesTooFarBack };
            }
        }

    }
}
