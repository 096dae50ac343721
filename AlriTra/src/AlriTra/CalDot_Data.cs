using System;
using System.Collections.Generic;
using System.Linq;

namespace AlriTra
{
    // CLASSES

    public class WhiteBalanceStats
    {
        public CalDotFindResults Result;
        public double Red;
        public double Green;
        public double Blue;
        public int NumFids;
    }

    public class FidDetails
    {
        // The estimated center of the fiducial
        public double xCenter;
        public double yCenter;

        // The average brightness within the fiducial
        public double InteriorBrightness;
        // The average brightness in the exterior dark ring of the fiducial
        public double ExteriorBrightness;

        public int Area;            // the area of the fid in pixels

        // METHODS

        // return the linear distance between the centers of two fiducials
        public double DistanceBetweenFidCenters(FidDetails fid2)
        {
            double delta_x = xCenter - fid2.xCenter;
            double delta_y = yCenter - fid2.yCenter;
            return Math.Sqrt(Math.Pow(delta_x, 2) + Math.Pow(delta_y, 2));
        }
    }

    public class BrightnessStats
    {
        public double Average;
        public int Max, Min;
    }

    public class FidColumn
    {
        public List<FidDetails> Fids;
        public double xCenter;        // the average x-value for the column
        public double verticalSpread; // the distance from the halo of the first fid to the halo of the last fid
        public ColumnClass type;      // the classification of the column by its height
        public int LocationCode;      // the code indicating the location of the broken fid in the column

        public FidColumn()
        {
            Fids = new List<FidDetails>(5);
        }

        // use the measured vertical spread to determine how many fids it should have
        public void ClassifyFidColumn(double spacing)
        {
            double expectedV5Value = spacing * 4;
            // Spread is measured centre to centre from the first fid to the last, so it assumes
            // Fids is already ordered along the column and holds at least one fid, else Fids[0]
            // throws.
            verticalSpread = Fids[0].DistanceBetweenFidCenters(Fids.Last());
            double verticalDeviation = Math.Abs(expectedV5Value - verticalSpread);

            // With a spacing of 10 the expected height is 40, so a spread between 35 and 45 counts
            // as Space4 when the column holds 4 or 5 fids.
            if (verticalDeviation < spacing * .5) // Columns of 5 or 4 tend to have the same height
                if (Fids.Count == 4 || Fids.Count == 5)
                {
                    type = ColumnClass.Space4;
                    return;
                }

            // If the column is 3 long but height suggests it should be 4
            if (verticalDeviation - spacing < spacing * .5) // height discrepency suggests a single "missing" fid
                if (Fids.Count == 4)
                {
                    type = ColumnClass.Space3;
                    return;
                }

            // otherwise, our estimate of the height is likely wrong and the column is deviant
            type = ColumnClass.Deviant;
        }

        public void FindLocationCode(double spacing, double yCeiling, double yFloor)
        {
            int length = Fids.Count();

            // if the column contains five fids, the location code is 0 because it must be an interstitial column
            if (length == 5)
            {
                LocationCode = 0;
                return;
            }

            // DECODING SPACE-4 COLUMN LOCATION CODE

            if (type == ColumnClass.Space4)
            {
                // check for a location code of 2, 3, or 4. In those cases the lower spacing will be larger than normal
                for (int i = 1; i < length; i++) // start with the second fid and go to the end to find any skipped rows
                {
                    double skippedRowSpacing = Fids[i].DistanceBetweenFidCenters(Fids[i - 1]);
                    if (skippedRowSpacing > spacing * 1.5)
                    {
                        // With a skipped row between fids 1 and 2 (zero-based), i is 2 and the
                        // code becomes 3; the loop only yields codes 2 to 5.
                        LocationCode = i + 1; // + 1 is given because the skipped row was discovered in the distance between fids
                        return;
                    }
                }
                // If no skipped rows were found, a code remains unassigned
                return;
            }

            // DECODING SPACE-3 COLUMN LOCATION CODE

            if (type == ColumnClass.Space3)
            {
                // Calculate the distance of the empty halos to the upper and lower clocking fids.
                // The column with the largest empty space indicates the location of the skipped fid

                double lowerBreak = Fids[0].yCenter - yFloor;
                // The break compares gaps to the floor and ceiling, so the result depends on which
                // of those the caller passes as the larger y.
                double upperBreak = yCeiling - Fids.Last().yCenter;

                // Ties fall through to code 5.
                if (lowerBreak > upperBreak)
                {
                    LocationCode = 1;
                    return;
                }
                else
                {
                    LocationCode = 5;
                    return;
                }
            }

            // If the column is deviant, we can't find the code
            LocationCode = -1;
        }
    }

    public class ImageRange
    {
        public int xMin, xMax, yMin, yMax;

        public void CenterRangeOnFid(FidDetails fid, double fidSpacing)
        {
            // The cast truncates toward zero, so the box spans roughly one spacing around the fid
            // and its edges can shift by up to a pixel.
            xMin = (int)(fid.xCenter - fidSpacing / 2);
            xMax = (int)(fid.xCenter + fidSpacing / 2);

            yMin = (int)(fid.yCenter - fidSpacing / 2);
            yMax = (int)(fid.yCenter + fidSpacing / 2);
        }
    }
}
