/*
 * Turns foam items, a silhouette mask or an int array into WPF WriteableBitmaps, and saves a
 * BitmapSource as a scaled PNG. The two item painters share one pattern: reject items with a
 * negative ulc, size a Bgr32 bitmap from the items' extents, lock it and fill the back buffer with
 * a background colour. Each item then draws itself through PaintIntoCanvas, which receives the
 * buffer pointer, a stride in pixels and a colour. Finally the whole bitmap is marked dirty and
 * unlocked so that WPF shows the new pixels.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Drawing.Color;

namespace Common.FoamFile
{
    public static class Painter
    {
        /// <summary>
        /// Paints every item of a group in that group's colour. Min and Max run on the flattened
        /// items, so a groups list with no items throws InvalidOperationException.
        /// </summary>
        public static WriteableBitmap PaintGroupedFoamObjects(
                                                List<List<FoamItemRoi>> groups)
        {
            var foamItems = groups.SelectMany(x => x).ToList();
            // Items with a negative ulc are rejected before any pixel is written, and the message
            // names the first such item.
            var validationItem = foamItems.FirstOrDefault(fi => fi.ulc.x < 0 || fi.ulc.y < 0);
            if (validationItem != null) {
                throw new System.ArgumentOutOfRangeException(string.Format("Negative ULC values for part number {0} position {1} : <{2}, {3}>", validationItem.id, validationItem.position, validationItem.ulc.x, validationItem.ulc.y));
            }
            
            var xMin = foamItems.Min(z => z.ulc.x);
            // Width is the largest right edge (ulc.x + width) plus the smallest ulc.x; height is
            // the largest bottom edge. E.g. items at x 5 with width 10 and at x 20 with width 4
            // give 24 + 5 = 29.
            var xMax = foamItems.Max(x => x.ulc.x + x.width) + xMin;
            var yMax = foamItems.Max(y => y.ulc.y + y.height);

            var pixelFormat = PixelFormats.Bgr32;
            var im = new WriteableBitmap(xMax, yMax, 96, 96, pixelFormat, null); 
            // BackBufferStride is in bytes; dividing by 4 gives the row length in 32-bit pixels,
            // which is the unit PaintIntoCanvas receives.
            var stride = im.BackBufferStride / 4;

            im.Lock();
            // ToArgb fills the alpha byte, which Bgr32 ignores, so only the low three bytes of
            // each entry set blue, green and red.
            int[] Colors = { Color.Blue.ToArgb(), Color.Black.ToArgb(), Color.Brown.ToArgb(),
                Color.Crimson.ToArgb(), Color.DarkSalmon.ToArgb(), Color.DimGray.ToArgb(), 
                Color.FloralWhite.ToArgb(), Color.Honeydew.ToArgb(), Color.LimeGreen.ToArgb()};
            int Backcolor = 0x144578;

            unsafe
            {
                // The fill writes PixelHeight × PixelWidth consecutive ints, one per pixel,
                // starting at the beginning of the back buffer.
                var canvas = (int*)im.BackBuffer.ToPointer();
                for (int i = 0; i < im.PixelHeight; i++)
                {
                    for (int j = 0; j < im.PixelWidth; j++)
                    {
                        *canvas++ = Backcolor;
                    }
                }

                var index = 0;
                // Each group takes the next palette colour; after nine groups the colours repeat,
                // so the tenth group is blue like the first.
                foreach (var roiItemGroup in groups)
                {
                    foreach (var foamItem in roiItemGroup)
                    {
                        foamItem.PaintIntoCanvas(im.BackBuffer, stride, Colors[index]);
                    }
                    index++;

                    // modulo index by number of colours
                    if (index >= Colors.Length)
                    {
                        index = 0;
                    }
                }
            }
            
            // Marking the whole area dirty before Unlock makes WPF copy the back buffer to the
            // image on display.
            im.AddDirtyRect(new Int32Rect(0, 0, im.PixelWidth, im.PixelHeight));
            im.Unlock();

            return im;
        }

        /// <summary>
        /// Paints every item except Undefined in a colour chosen by its type, then paints
        /// silhouettes once more on top. Items with a negative ulc are rejected.
        /// </summary>
        public static WriteableBitmap PaintFoamFileObjects(
                                      List<FoamItemRoi> foamItems)
        {
            var validationItem = foamItems.FirstOrDefault(fi => fi.ulc.x < 0 || fi.ulc.y < 0);
            if (validationItem != null)
            {
                throw new System.ArgumentOutOfRangeException(string.Format("Negative ULC values for part number {0} position {1} : <{2}, {3}>", validationItem.id, validationItem.position, validationItem.ulc.x, validationItem.ulc.y));
            }

            var xMin = foamItems.Min(z => z.ulc.x);
            var xMax = foamItems.Max(x => x.ulc.x + x.width) + xMin;
            var yMax = foamItems.Max(y => y.ulc.y + y.height);

            var pixelFormat = PixelFormats.Bgr32;
            var im = new WriteableBitmap(xMax, yMax, 96, 96, pixelFormat, null);
            var stride = im.BackBufferStride / 4;

            im.Lock();
            
            var backcolor = 0x144578;
            var yellow = 0xffc800;
            var orange = 0xfa7d0e;
            var red = 0xfa0000;
            var magenta = 0xdc2cdc;
            
            unsafe
            {
                var canvas = (int*)im.BackBuffer.ToPointer();
                for (int i = 0; i < im.PixelHeight; i++)
                {
                    for (int j = 0; j < im.PixelWidth; j++)
                    {
                        *canvas++ = backcolor;
                    }
                }
            }

            // Items are painted in list order, so where items overlap, a later item covers an
            // earlier one.
            foreach (var foamItem in foamItems.Where(i => i.type != FoamObject.Undefined))
            {
                int colour;
                switch (foamItem.type)
                {
                    case FoamObject.Channel:
                        colour = yellow;
                        break;
                    case FoamObject.Notch:
                        colour = yellow;
                        break;
                    case FoamObject.Hole:
                        colour = yellow;
                        break;
                    case FoamObject.Silhouette:
                        colour = magenta;
                        break;
                    case FoamObject.Pallet:
                        colour = orange;
                        break;
                    // The continue skips the paint call below, so Error items never show in the
                    // bitmap.
                    case FoamObject.Error:
                        colour = red;
                        continue;
                    case FoamObject.EndOfFile:
                        colour = yellow;
                        break;
                    // Types without a case of their own, such as Dimension, are painted red.
                    default:
                        colour = red;
                        break;
                }
                foamItem.PaintIntoCanvas(im.BackBuffer, stride, colour);
            }
            // Draw the silhouettes again, those without a parent in black
            foreach (var silhouette in foamItems.Where(i => i.type == FoamObject.Silhouette))
            {
                // This pass runs after all other items, so silhouettes end up on top of anything
                // painted earlier; colour 0 sets all three channels to zero.
                int colour;
                if (silhouette.parent != -1)
                {
                    colour = magenta;
                } else
                {
                    colour = 0;
                }
                silhouette.PaintIntoCanvas(im.BackBuffer, stride, colour);
            }

            im.AddDirtyRect(new Int32Rect(0, 0, im.PixelWidth, im.PixelHeight));
            im.Unlock();

            return im;
        }
        /// <summary>
        /// Paints a silhouette mask into a WriteableBitmap.
        /// </summary>
        /// <param name="mask"></param>
        /// <returns></returns>
        public static WriteableBitmap PaintSilhouetteMask(SilhouetteMask mask)
        {
            // Only a negative Window.X is rejected; the bitmap takes the window's width and
            // height, and the mask paints itself into it in lime green.
            if (mask.Window.X < 0) {
                throw new System.ArgumentOutOfRangeException(string.Format("Negative ULC values for mask : <{0}, {1}>", mask.Window.X, mask.Window.Y));
            }
            
            var pixelFormat = PixelFormats.Bgr32;
            var im = new WriteableBitmap(mask.Window.Width, mask.Window.Height, 96, 96, pixelFormat, null);
            var stride = im.BackBufferStride / 4;

            im.Lock();
            mask.PaintIntoCanvas(im.BackBuffer, stride, Color.LimeGreen.ToArgb());
            im.AddDirtyRect(new Int32Rect(0, 0, im.PixelWidth, im.PixelHeight));
            im.Unlock();

            return im;
        }

        /// <summary>
        /// Shows an int array indexed [x, y] as an 8-bit greyscale image of the same width and
        /// height.
        /// </summary>
        public static WriteableBitmap PaintIntArray(int[,] data)
        {
            var width = data.GetLength(0);
            var height = data.GetLength(1);

            var minValue = int.MaxValue;
            var maxValue = int.MinValue;
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    minValue = System.Math.Min(minValue, data[x, y]);
                    maxValue = System.Math.Max(maxValue, data[x, y]);
                }
            }

            var pixelFormat = PixelFormats.Gray8;
            var im = new WriteableBitmap(width, height, 96, 96, pixelFormat, null);
            var stride = im.BackBufferStride;
            im.Lock();

            for (var y = 0; y < height; y++)
            {
                unsafe
                {
                    // Gray8 uses one byte per pixel, so each row's start is found from the stride
                    // in bytes, which skips any padding at the end of a row.
                    var canvas = (byte*)im.BackBuffer.ToPointer() + y * stride;

                    for (int x = 0; x < width; x++)
                    {
                        var a = data[x, y];

                        // Values are clamped, not scaled: 300 becomes 255 and -5 becomes 0.
                        if (a > 255) a = 255;
                        if (a < 0) a = 0;

                        *canvas++ = (byte)a;
                    }
                }
            }
           
            im.AddDirtyRect(new Int32Rect(0, 0, im.PixelWidth, im.PixelHeight));
            im.Unlock();

            return im;
        }

        public static void BitmapSourcePngSave(string filename,
                                        BitmapSource image,
                                        double scaleFactor)
        {
            // Both axes are scaled by scaleFactor (e.g. 0.5 halves width and height), and the
            // result is written as a single PNG frame; FileMode.Create replaces any existing file.
            var resizedImage = new TransformedBitmap(image,
                                             new ScaleTransform(scaleFactor,
                                                                scaleFactor));

            using (var fileStream = new FileStream(filename, FileMode.Create))
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(resizedImage));
                encoder.Save(fileStream);
                fileStream.Close();
            }
        }
    }
}
