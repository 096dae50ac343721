using System;
using System.Collections.Generic;
using System.Drawing;

namespace Common.FoamFile
{
    /// <summary>
    /// Kinds of item a foam file holds.
    /// </summary>
    public enum FoamObject
    {
        Undefined,
        Silhouette,
        Pallet,
        Hole,
        Channel,
        Notch,
        Dimension,
        Item,
        Specimen,
        Error,
        EndOfFile,
        // Spellings the admin and the service use for foam file items.
        roi,
        cutout,
        gridText,
        LEFT_TOOL,
        EMPTY
    }

    public struct XY
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// A run of foam item pixels in one row, offset from the item's left edge.
    /// </summary>
    public struct Strip
    {
        public int offset;
        public int length;
    }

    /// <summary>
    /// An item of a foam file: its kind, upper-left corner (ulc), size and one list of runs per
    /// row (runCodes[0] is row ulc.y). position is the pocket position (-1 for none), id the part
    /// number, parent the position of the item holding it (-1 for none).
    /// </summary>
    public class FoamItemRoi
    {
        public FoamObject type;
        public XY ulc;
        public int width;
        public int height;
        public List<List<Strip>> runCodes = new List<List<Strip>>();
        public int position = -1;
        public string id;
        public string description;
        public int parent = -1;
        public int LineNumber;
        public string ErrorDisplay;

        public bool HasError
        {
            get { return !string.IsNullOrEmpty(ErrorDisplay); }
        }

        /// <summary>
        /// Sets every pixel of the item's runs to colour in a 32-bit canvas whose rows are stride
        /// pixels apart. Rows above the canvas (negative y) are skipped.
        /// </summary>
        public unsafe void PaintIntoCanvas(IntPtr canvas, int stride, int colour)
        {
            int* pixels = (int*)canvas.ToPointer();
            int y = ulc.y;
            foreach (List<Strip> row in runCodes)
            {
                if (y >= 0)
                {
                    foreach (Strip strip in row)
                    {
                        int x = ulc.x + strip.offset;
                        for (int i = 0; i < strip.length; i++)
                        {
                            pixels[y * stride + x + i] = colour;
                        }
                    }
                }
                y++;
            }
        }
    }

    /// <summary>
    /// A silhouette mask: Window is its place and size, Mask holds one byte per pixel of the
    /// window, row-major, non-zero where the silhouette is.
    /// </summary>
    public class SilhouetteMask
    {
        public Rectangle Window;
        public byte[] Mask;

        /// <summary>
        /// Sets the mask's pixels to colour in a 32-bit canvas of the window's size whose rows are
        /// stride pixels apart.
        /// </summary>
        public unsafe void PaintIntoCanvas(IntPtr canvas, int stride, int colour)
        {
            int* pixels = (int*)canvas.ToPointer();
            for (int y = 0; y < Window.Height; y++)
            {
                for (int x = 0; x < Window.Width; x++)
                {
                    if (Mask[y * Window.Width + x] != 0)
                    {
                        pixels[y * stride + x] = colour;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A tool as the database kept it before a foam file is reloaded: the tool and the pocket it
    /// sits in.
    /// </summary>
    public class PersistedToolData
    {
        public int ToolId { get; set; }
        public int PocketId { get; set; }
        public string Name { get; set; }
        public string PartNumber { get; set; }
    }

    /// <summary>
    /// Raised when foam items cannot be aligned to the drawer; carries the items at fault and the
    /// text for the user.
    /// </summary>
    public class AlignerException : Exception
    {
        public bool DebugImagesAvailable { get; set; }
        public List<FoamItemRoi> Items { get; set; }
        public string UserMessage { get; set; }
        public Rectangle FailedRoiCoordinates { get; set; }

        public override string Message
        {
            get { return UserMessage ?? base.Message; }
        }
    }
}
