/*
 * Converts a tool silhouette between two forms kept in a FoamFileData: rows of pixel strips (an
 * offset and length per run) and an 8-bit mask where 0xFF marks a set pixel and 0 a clear one.
 * SilDataToImage scales the strips into toolData.roiImage. ApplyMinimumFeatureSizeToImage then
 * widens runs narrower than 36 pixels, and DilateImage builds a ring mask in dilationData from
 * repeated 3x3 dilations of that mask. ImageToSilData turns both masks a quarter turn clockwise
 * and re-encodes them as strips. Each public method reports its work by changing the FoamFileData
 * passed in.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Collections.Generic;

namespace AlriTra.Common
{
    public class SilImage : EEImage
    {
        /// <summary>
        /// Every instance, including those the methods below create, is marked 8bpp indexed with
        /// Stride 1, matching the one-byte-per-pixel buffers they assign to Data.
        /// </summary>
        public SilImage()
        {
            Stride = 1;
            Format = PixelFormat.Format8bppIndexed;
        }

        //This method will convert the old AlriTra SIL data stored in a foam file (.fat) to a picture that can be displayed.
        public Bitmap SilDataToImage(FoamFileData tool, double pixelsPerPoint, double offsetX, double offsetY)
        {
            // The unscaled sizes are saved because toolData.width and height are overwritten just
            // below, while the row lookup still needs the source row count.
            int tmpHeight = tool.toolData.height;
            int tmpWidth = tool.toolData.width;

            // Each value is scaled and gets +0.5 before the cast, which rounds to nearest for
            // non-negative results; for example, pixelsPerPoint 2 and width 10 give width 20.
            tool.toolData.upperLeft.pointX = (short)(pixelsPerPoint * (tool.toolData.upperLeft.pointX + offsetX) + 0.5);
            tool.toolData.upperLeft.pointY = (short)(pixelsPerPoint * (tool.toolData.upperLeft.pointY + offsetY) + 0.5);
            tool.toolData.width = (int)(pixelsPerPoint * tmpWidth + 0.5);
            tool.toolData.height = (int)(pixelsPerPoint * tmpHeight + 0.5);

            // A fresh buffer, so every pixel starts at 0 and only pixels covered by a strip become
            // 0xFF.
            byte[] image = new byte[tool.toolData.width * tool.toolData.height];
            for (int row = 0; row < tool.toolData.height; row++)
            {
                // Nearest-neighbour row lookup: with pixelsPerPoint 2, output row 5 reads source
                // row (int)(2.5 + 0.5) = 3. The clamp stops the last output rows from indexing
                // past the source rows.
                int testRow = (int)(row / pixelsPerPoint + 0.5);
                testRow = Math.Min(testRow, tmpHeight - 1);
                for (int stripInRow = 0; stripInRow < tool.toolData.roiRows[testRow].stripCount; stripInRow++)
                {
                    int xOffset = tool.toolData.roiRows[testRow].rowStrips[stripInRow].offset;
                    int y = xOffset + tool.toolData.roiRows[testRow].rowStrips[stripInRow].length;
                    // Strip ends are scaled the same way, and the end is exclusive: offset 3,
                    // length 4, offsetX 0 and pixelsPerPoint 2 give start 6 and end 14, filling
                    // pixels 6 to 13.
                    int start = (int)(pixelsPerPoint * (xOffset + offsetX) + 0.5);
                    int end = (int)(pixelsPerPoint * (y + offsetX) + 0.5);
                    // Clipping to the scaled width keeps a shifted strip from spilling into the
                    // start of the next row.
                    for (int pixel = start; pixel < Math.Min(end, tool.toolData.width); pixel++)
                    {
                        image[row * tool.toolData.width + pixel] = 0xFF;
                    }
                }
            }

            SilImage silImage = new SilImage();
            silImage.Width = tool.toolData.width;
            silImage.Height = tool.toolData.height;
            silImage.Data = image;

            // The new mask replaces toolData.roiImage, and callers must read it from there because
            // the method returns null.
            tool.toolData.roiImage = silImage;
            return null;
        }

        /// <summary>
        /// Widens every horizontal or vertical run of 0xFF pixels shorter than MFS so that it spans
        /// roughly MFS pixels. It enlarges the mask and shifts upperLeft when a widened run would
        /// pass an edge. Both scans run on the unchanged mask before any pixel is written, so row
        /// widening never changes which column runs are found. It reads toolData.roiImage, which
        /// SilDataToImage produces.
        /// </summary>
        public Bitmap ApplyMinimumFeatureSizeToImage(FoamFileData tool)
        {
            // Minimum feature size in pixels; runs of this length or longer are left alone.
            int MFS = 36;
            List<intXY> rowStart = new List<intXY>();
            List<intXY> rowEnd = new List<intXY>();

            //Process the rows
            for (int row = 0; row < tool.toolData.roiImage.Height; row++)
            {
                bool inFeature = false;
                int startX = 0;
                for (int col = 0; col < tool.toolData.roiImage.Width; col++)
                {
                    int index = row * tool.toolData.roiImage.Width + col;
                    // A run ends only at a 0 byte, so a byte that is neither 0 nor 0xFF neither
                    // starts nor ends a run. A run whose length col - startX is below MFS is
                    // recorded by its first and last column.
                    if (inFeature && tool.toolData.roiImage.Data[index] == 0)
                    {
                        if (col - startX < MFS)
                        {
                            intXY temp = new intXY();
                            temp.x = startX;
                            temp.y = row;
                            rowStart.Add(temp);
                            temp.x = col - 1;
                            rowEnd.Add(temp);
                        }
                        inFeature = false;
                    }
                    else if (!inFeature && tool.toolData.roiImage.Data[index] == 0xFF)
                    {
                        inFeature = true;
                        startX = col;
                    }
                }
                // A run still open at the right edge is measured to Width and closed at the last
                // column.
                if (inFeature && tool.toolData.roiImage.Width - startX < MFS)
                {
                    intXY temp = new intXY();
                    temp.x = startX;
                    temp.y = row;
                    rowStart.Add(temp);
                    temp.x = tool.toolData.roiImage.Width - 1;
                    rowEnd.Add(temp);
                }
            }

            //Process the columns
            List<intXY> colStart = new List<intXY>();
            List<intXY> colEnd = new List<intXY>();

            // Same scan down each column, with x fixed and y as the run coordinate.
            for (int j = 0; j < tool.toolData.roiImage.Width; j++)
            {
                bool inFeature = false;
                int startY = 0;
                for (int i = 0; i < tool.toolData.roiImage.Height; i++)
                {
                    int index = i * tool.toolData.roiImage.Width + j;
                    if (inFeature && tool.toolData.roiImage.Data[index] == 0)
                    {
                        if (i - startY < MFS)
                        {
                            intXY temp = new intXY();
                            temp.x = j;
                            temp.y = startY;
                            colStart.Add(temp);
                            temp.y = i - 1;
                            colEnd.Add(temp);
                        }
                        inFeature = false;
                    }
                    else if (!inFeature && tool.toolData.roiImage.Data[index] == 0xFF)
                    {
                        inFeature = true;
                        startY = i;
                    }
                }
                if (inFeature && tool.toolData.roiImage.Height - startY < MFS)
                {
                    intXY temp = new intXY();
                    temp.x = j;
                    temp.y = startY;
                    colStart.Add(temp);
                    temp.y = tool.toolData.roiImage.Height - 1;
                    colEnd.Add(temp);
                }
            }

            // Nothing is changed when no short run was found in either direction.
            if (rowStart.Count > 0 || colStart.Count > 0)
            {

                // The bounds start at the current frame and can only grow, so miX and miY stay at
                // or below 0, and maX and maY stay at or above the last index.
                int miX = 0;
                int maX = tool.toolData.roiImage.Width - 1;
                for (int i = 0; i < rowStart.Count; i++)
                {
                    // Half the shortfall, rounded by Math.Round (midpoints go to even), is added
                    // on each side. A recorded run always has end - start of at most MFS - 2, so
                    // this is at least 1. Example: start 10 and end 30 give round(16 / 2.0) = 8,
                    // so pixels 2 to 9 and 31 to 38 are set later.
                    int ii = (int)Math.Round((MFS - rowEnd[i].x + rowStart[i].x) / 2.0);
                    miX = Math.Min(miX, rowStart[i].x - ii);
                    maX = Math.Max(maX, rowEnd[i].x + ii);
                }

                int miY = 0;
                int maY = tool.toolData.roiImage.Height - 1;
                for (int i = 0; i < colStart.Count; i++)
                {
                    int ii = (int)Math.Round((MFS - colEnd[i].y + colStart[i].y) / 2.0);
                    miY = Math.Min(miY, colStart[i].y - ii);
                    maY = Math.Max(maY, colEnd[i].y + ii);
                }

                // The mask is enlarged only when some widening passes an edge. Old pixels are
                // copied in at offset (-miX, -miY), upperLeft moves by miX and miY (zero or
                // negative), and width and height follow, so the shape keeps its place in tool
                // coordinates.
                if (miY < 0 || maY >= tool.toolData.roiImage.Height || miX < 0 || maX >= tool.toolData.roiImage.Width)
                {
                    SilImage newImage = new SilImage();
                    newImage.Width = maX - miX + 1;
                    newImage.Height = maY - miY + 1;

                    byte[] newData = new byte[newImage.Width * newImage.Height];
                    for (int x = 0; x < tool.toolData.roiImage.Width; x++)
                    {
                        for (int y = 0; y < tool.toolData.roiImage.Height; y++)
                        {
                            int oi = y * tool.toolData.roiImage.Width + x;
                            int ni = (y - miY) * newImage.Width + (x - miX);

                            newData[ni] = tool.toolData.roiImage.Data[oi];
                        }
                    }
                    newImage.Data = newData;
                    tool.toolData.roiImage = newImage;

                    tool.toolData.upperLeft.pointX += (short)miX;
                    tool.toolData.upperLeft.pointY += (short)miY;
                    tool.toolData.width = newImage.Width;
                    tool.toolData.height = newImage.Height;
                }

                //update the image using MFS
                for (int i = 0; i < rowStart.Count; i++)
                {
                    // Recomputes the same side extension as the bounds pass. Indexes subtract miX
                    // and miY so they land in the enlarged mask, or in the original one when both
                    // are 0.
                    int s = (int)Math.Round((MFS - rowEnd[i].x + rowStart[i].x) / 2.0);
                    for (int j = 1; j <= s; j++)
                    {
                        int index = (rowStart[i].y - miY) * tool.toolData.roiImage.Width + (rowStart[i].x - miX - j);
                        tool.toolData.roiImage.Data[index] = 0xFF;
                        index = (rowEnd[i].y - miY) * tool.toolData.roiImage.Width + (rowEnd[i].x - miX + j);
                        tool.toolData.roiImage.Data[index] = 0xFF;
                    }
                }
                // Columns are widened after rows, setting pixels above the start and below the end
                // of each short vertical run.
                for (int i = 0; i < colStart.Count; i++)
                {
                    int s = (int)Math.Round((MFS - colEnd[i].y + colStart[i].y) / 2.0);
                    for (int j = 1; j <= s; j++)
                    {
                        int index = (colStart[i].y - miY - j) * tool.toolData.roiImage.Width + (colStart[i].x - miX);
                        tool.toolData.roiImage.Data[index] = 0xFF;
                        index = (colEnd[i].y - miY + j) * tool.toolData.roiImage.Width + (colEnd[i].x - miX);
                        tool.toolData.roiImage.Data[index] = 0xFF;
                    }
                }
            }

            // The result is left in toolData.roiImage; the return value is null.
            return null;
        }


        /// <summary>
        /// Builds dilationData as a ring. The tool mask is dilated innerDilation times, that result
        /// is dilated outerDilation more times, and the inner result's pixels are then cleared from
        /// the outer one. This leaves a band outerDilation steps wide that begins innerDilation
        /// steps out from the tool. It reads toolData.roiImage, so that mask must exist first.
        /// </summary>
        public Bitmap DilateImage(FoamFileData tool, int innerDilation, int outerDilation)
        {
            // If either count is 0, the else branch gives dilationData the tool's frame and an
            // all-zero mask.
            if (innerDilation != 0 && outerDilation != 0)
            {
                // Each ToolMapDilate pass adds one pixel on every side: a 10x8 tool with inner 2
                // and outer 3 gives tempMap 14x12 and dMap 20x18.
                RoiData tempMap = ToolMapDilate(tool.toolData, innerDilation);
                RoiData dMap = ToolMapDilate(tempMap, outerDilation);

                SilImage newImage = new SilImage();
                newImage.Height = dMap.height;
                newImage.Width = dMap.width;
                newImage.Data = new Byte[dMap.width * dMap.height];

                // tempMap is placed into dMap's frame at offset (outerDilation, outerDilation),
                // which lines it up because the outer passes grew each side by exactly that much.
                byte[] innerData = new byte[dMap.height * dMap.width];
                for (int row = 0; row < tempMap.height; row++)
                {
                    for (int col = 0; col < tempMap.width; col++)
                    {
                        innerData[col + outerDilation + (row + outerDilation) * dMap.width] = tempMap.roiImage.Data[col + row * tempMap.width];
                    }
                }

                Array.Copy(dMap.roiImage.Data, newImage.Data, newImage.Data.Length);
                // Clearing the pixels set in the inner shape leaves only the ring in newImage.
                for (int i = 0; i < newImage.Data.Length; i++)
                {
                    if (newImage.Data[i] == 0xFF && innerData[i] == 0xFF)
                    {
                        newImage.Data[i] = 0;
                    }
                }
                // The ring's frame sits innerDilation + outerDilation pixels up and left of the
                // tool, matching the total growth of the two dilations.
                tool.dilationData.upperLeft.pointX = (short)(tool.toolData.upperLeft.pointX - (innerDilation + outerDilation));
                tool.dilationData.upperLeft.pointY = (short)(tool.toolData.upperLeft.pointY - (innerDilation + outerDilation));
                tool.dilationData.height = newImage.Height;
                tool.dilationData.width = newImage.Width;
                tool.dilationData.roiImage = new SilImage();
                tool.dilationData.roiImage.Width = newImage.Width;
                tool.dilationData.roiImage.Height = newImage.Height;
                tool.dilationData.roiImage.Data = newImage.Data;
            }
            else
            {
                tool.dilationData.upperLeft.pointX = tool.toolData.upperLeft.pointX;
                tool.dilationData.upperLeft.pointY = tool.toolData.upperLeft.pointY;
                tool.dilationData.height = tool.toolData.height;
                tool.dilationData.width = tool.toolData.width;
                tool.dilationData.roiImage = new SilImage();
                tool.dilationData.roiImage.Width = tool.toolData.width;
                tool.dilationData.roiImage.Height = tool.toolData.height;
                tool.dilationData.roiImage.Data = new Byte[tool.dilationData.roiImage.Width * tool.dilationData.roiImage.Height];
            }

            return null;
        }

        /// <summary>
        /// One pass of 3x3 dilation, repeated by recursion until dilations reaches 0. The output is
        /// one pixel larger on each side and upperLeft moves by -1. An output pixel becomes 0xFF
        /// when any byte under its 3x3 window in the input is nonzero. With 0 passes it returns the
        /// input object itself.
        /// </summary>
        private RoiData ToolMapDilate(RoiData input, int dilations)
        {
            if (dilations == 0)
            {
                return input;
            }

            RoiData result = new RoiData();
            result.upperLeft.pointX = (short)(input.upperLeft.pointX - 1);
            result.upperLeft.pointY = (short)(input.upperLeft.pointY - 1);
            result.width = input.width + 2;
            result.height = input.height + 2;
            result.roiImage = new SilImage();
            result.roiImage.Width = result.width;
            result.roiImage.Height = result.height;
            result.roiImage.Data = new byte[result.width * result.height];

            byte[] dest = result.roiImage.Data;
            byte[] src = input.roiImage.Data;

            int sindex = 0;
            int dindex = 0;
            // Three line buffers of length input.width + 4 hold the input rows above, at and below
            // the current output row. Each row is copied in at index 2, so the zero bytes on
            // either side pad the window at the left and right edges.
            int len = result.width + 2;
            byte[][] lines = new byte[3][];
            for (int i = 0; i < 3; i++)
            {
                lines[i] = new byte[len];
            }
            for (int i = 0; i < input.width; i++)
            {
                // lines[2] starts with input row 0 while lines[0] and lines[1] are zero, so output
                // row 0, which lies one row above the input, sees only that row. Example: a 1x1
                // input with its pixel set becomes a 3x3 output with all nine pixels set.
                lines[2][2 + i] = src[i];
            }
            sindex = input.width;
            for (int row = 0; row < result.height; row++)
            {
                //dilate this row
                int x;
                byte[] bits = new byte[3];
                for (x = 0; x < result.width; x++)
                {
                    bool found = false;
                    for (int j = 0; j < 3; j++)
                    {
                        // The window for output column x covers line indexes x to x + 2. Those are
                        // input columns x - 2 to x, centred on input column x - 1, which is where
                        // output column x maps.
                        Array.Copy(lines[j], x, bits, 0, 3);
                        for (int k = 0; k < 3; k++)
                        {
                            if (bits[k] != 0)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found == true)
                        {
                            break;
                        }
                    }
                    if (found == true)
                    {
                        dest[dindex + x] = 0xFF;
                    }
                }

                dindex += result.width;

                //setup lines for processing the next row
                Array.Copy(lines[1], lines[0], len);
                Array.Copy(lines[2], lines[1], len);

                // The test row < result.height - 3 equals row + 1 < input.height, so input row row
                // + 1 is loaded while it exists. After that, lines[2] is zeroed to pad the bottom
                // edge.
                if (row < result.height - 3)
                {
                    //load next line
                    for (int i = 0; i < input.width; i++)
                    {
                        lines[2][i + 2] = src[i + sindex];
                    }
                    sindex += input.width;
                }
                else
                {
                    //No more lines
                    for (int i = 0; i < len; i++)
                    {
                        lines[2][i] = 0;
                    }
                }

            }
            // Each recursion adds one more pass, so n dilations grow every side by n pixels.
            return ToolMapDilate(result, dilations - 1);
        }


        /// <summary>
        /// Turns both masks a quarter turn clockwise and re-encodes them as strips. It replaces
        /// toolData and dilationData with new RoiData values and returns the number of set pixels
        /// in the tool mask. Width and height swap, upperLeft.pointY takes the old pointX, and
        /// pointX becomes the old pointY plus the old height. It reads dilationData.roiImage, which
        /// DilateImage sets.
        /// </summary>
        public int ImageToSilData(FoamFileData roi, int drawer)
        {
            RoiData tool = new RoiData();
            RoiData dilation = new RoiData();

            tool.upperLeft.pointX = (short)(roi.toolData.upperLeft.pointY + roi.toolData.height + 0.5);
            tool.upperLeft.pointY = roi.toolData.upperLeft.pointX;
            tool.height = roi.toolData.width;
            tool.width = roi.toolData.height;
            if (roi.toolData.roiImage == null)
            {
                tool.roiImage = null;
            }
            else 
            { 
                tool.roiImage = ImageFileSupport.RotateSilImage90(Direction.Clockwise, roi.toolData.roiImage);
            }

            dilation.upperLeft.pointX = (short)(roi.dilationData.upperLeft.pointY + roi.dilationData.height + 0.5);
            dilation.upperLeft.pointY = roi.dilationData.upperLeft.pointX;
            dilation.height = roi.dilationData.width;
            dilation.width = roi.dilationData.height;
            dilation.roiImage = ImageFileSupport.RotateSilImage90(Direction.Clockwise, roi.dilationData.roiImage);
         
            // Only the tool's pixel count is returned; the count for the dilation is discarded.
            int pixelsInSil = CreatePixelStrips(tool);
            CreatePixelStrips(dilation);

            // These are assigned only after both encodings finish, replacing the caller's data
            // with the rotated frames.
            roi.toolData = tool;
            roi.dilationData = dilation;

            return pixelsInSil;
        }

        /// <summary>
        /// Rebuilds roi.roiRows from the mask, one Row per image row, each listing its runs of 0xFF
        /// as offset and length, and returns the total count of 0xFF pixels. Example: row bytes 0,
        /// FF, FF, 0, FF give strips (1, 2) and (4, 1) and add 3 to the count.
        /// </summary>
        private int CreatePixelStrips(RoiData roi)
        {
            int part = 0;

            //Check for null image if one doesn't exist then create new rows
            //with no strips
            roi.roiRows = new Row[roi.height];
            if (roi.roiImage == null)
            {
                for (int row = 0; row < roi.height; row++)
                {
                    roi.roiRows[row].stripCount = 0;
                }
            }
            else
            {
                byte[] image = roi.roiImage.Data;
                //convert the DataImage frolm a MapData (image) to a ToolMap (strips)
                List<PixelStrip> pixelStrips = new List<PixelStrip>();

                for (int row = 0; row < roi.height; row++)
                {
                    bool inPixelStrip = false;
                    PixelStrip currentPixelStrip = new PixelStrip();
                    for (int col = 0; col < roi.width; col++)
                    {
                        // Any byte other than 0xFF ends the current strip here, unlike the
                        // minimum-feature scan, where only 0 does.
                        if (image[row * roi.width + col] == 0xFF)
                        {
                            part++;
                            if (!inPixelStrip)
                            {
                                inPixelStrip = true;
                                currentPixelStrip = new PixelStrip();
                                currentPixelStrip.offset = (short)col;
                            }
                            currentPixelStrip.length++;
                        }
                        else if (inPixelStrip)
                        {
                            inPixelStrip = false;
                            pixelStrips.Add(currentPixelStrip);
                        }
                    }
                    // A strip that touches the right edge is closed and stored here.
                    if (inPixelStrip)
                    {
                        inPixelStrip = false;
                        pixelStrips.Add(currentPixelStrip);
                    }
                    roi.roiRows[row].stripCount = (short)pixelStrips.Count;
                    roi.roiRows[row].rowStrips = new PixelStrip[pixelStrips.Count];
                    int index = 0;
                    foreach (PixelStrip stride in pixelStrips)
                    {
                        roi.roiRows[row].rowStrips[index].offset = stride.offset;
                        roi.roiRows[row].rowStrips[index++].length = stride.length;
                    }
                    // The list is cleared per row so each Row holds only its own strips.
                    pixelStrips.Clear();
                }
            }
            return part;
        }


    }
}
