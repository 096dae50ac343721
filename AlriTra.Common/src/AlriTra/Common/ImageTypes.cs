using System.Drawing;
using System.Drawing.Imaging;

namespace AlriTra.Common
{
    /// <summary>
    /// A camera image: Data holds Height rows of Width pixels, Stride bytes per pixel, in Format.
    /// </summary>
    public class EEImage
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public byte[] Data { get; set; }
        public int Stride { get; set; }
        public PixelFormat Format { get; set; }
    }

    /// <summary>
    /// Header of a raw camera image file, as ImageFileSupport.ExtractEEHeader reads it.
    /// </summary>
    public class EEHeader
    {
        public int headerType;
        public int headerSize;
        public int resolutionH;
        public int resolutionV;
        public int nFrames;
        public short yOffset;
        public int exposure;
        public int frameTime;
        public int frequency;
        public int redGainAnalog;
        public int redGainDigital;
        public int greenGainAnalog;
        public int greenGainDigital;
        public int blueGainAnalog;
        public int blueGainDigital;
    }

    /// <summary>
    /// Raw image bytes, row-major, width by height.
    /// </summary>
    public class ImageData
    {
        public int width;
        public int height;
        public byte[] data;
    }

    /// <summary>
    /// A decoded camera JPEG and the vertical offset the camera sent with it.
    /// </summary>
    public class JpgData
    {
        public Bitmap image;
        public int yOffset;
    }

    public struct intXY
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// Upper-left corner of a region, in pixels.
    /// </summary>
    public struct RoiPoint
    {
        public short pointX;
        public short pointY;
    }

    /// <summary>
    /// A run of set pixels in one row: it starts offset pixels from the region's left edge.
    /// </summary>
    public struct PixelStrip
    {
        public short offset;
        public short length;
    }

    /// <summary>
    /// One row of a region as its runs of set pixels.
    /// </summary>
    public struct Row
    {
        public short stripCount;
        public PixelStrip[] rowStrips;
    }

    /// <summary>
    /// A region of interest: its corner and size, its rows as pixel strips (roiRows) and/or as a
    /// one-byte-per-pixel image (roiImage, 0xFF = set).
    /// </summary>
    public class RoiData
    {
        public RoiPoint upperLeft;
        public int width;
        public int height;
        public Row[] roiRows;
        public SilImage roiImage;
    }

    /// <summary>
    /// A tool's region from the foam file: the tool's own silhouette (toolData) and the ring
    /// around it (dilationData), with the camera that sees it and that camera's region id.
    /// </summary>
    public class FoamFileData
    {
        public int toolId;
        public RoiData toolData = new RoiData();
        public RoiData dilationData = new RoiData();
        public int camera;
        public int camerID;
        public bool splitROI;
    }

    /// <summary>
    /// One colour of a tool's colour signature, as a camera reports it.
    /// </summary>
    public class CameraColor
    {
        public byte hue;
        public byte saturation;
        public byte intensity;
        public byte percent;
    }
}
