/*
 * Turns camera frames into bitmaps and reshapes one-byte-per-pixel images. ExtractEEHeader parses
 * a raw frame's header, and its header size and resolution then drive EEBayerToWriteableBMP as it
 * demosaics the pixel bytes into a WPF bitmap. jpgImageOut instead decodes a JPEG that sits behind
 * a short prefix. RotateSilImage90 hands the index remapping to RotateImage90, and the two split
 * methods cut a region's image by column or by row. The methods share no state.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media;

using AlriTra.Common;

namespace AlriTra.Common
{
	public static class ImageFileSupport
	{
		/// <summary>
		/// A headerSize byte of 27 selects the big-endian layout; any other value selects the older
		/// little-endian one, which has four reserved bytes after the resolution.
		/// </summary>
		public static EEHeader ExtractEEHeader(byte[] data)
		{
			int i = 0;
			EEHeader hdr = new EEHeader();
			hdr.headerType = data[i++];
			hdr.headerSize = data[i++];
			if(hdr.headerSize == 27)
			{
				hdr.resolutionH = (data[i] << 8) + data[i + 1]; i += 2;
				hdr.resolutionV = (data[i] << 8) + data[i + 1]; i += 2;
				hdr.nFrames = data[i++];
				// Bytes 7 and 8 are where i points after the five bytes read before, so this
				// matches the other fields; e.g. 0xFF,0xFE casts to -2.
				hdr.yOffset = (short)((data[7] << 8) + data[8]); i += 2;
				hdr.exposure = (data[i] << 24) + (data[i + 1] << 16) + (data[i + 2] << 8) + data[i + 3]; i += 4;
				hdr.frameTime = (data[i] << 24) + (data[i + 1] << 16) + (data[i + 2] << 8) + data[i + 3]; i += 4;
				hdr.frequency = (data[i] << 24) + (data[i + 1] << 16) + (data[i + 2] << 8) + data[i + 3]; i += 4;
				hdr.redGainAnalog = data[i++];
				hdr.redGainDigital = data[i++];
				hdr.greenGainAnalog = data[i++];
				hdr.greenGainDigital = data[i++];
				hdr.blueGainAnalog = data[i++];
				hdr.blueGainDigital = data[i++];
			}
			else 
			{
				// Files using old style header. Left for backwards compatibility.
				hdr.resolutionH = (data[i + 1] << 8) + data[i]; i += 2;
				hdr.resolutionV = (data[i + 1] << 8) + data[i]; i += 2;
				i += 2;		// Skip reserved bytes
				i += 2;		// Skip reserved bytes
				hdr.nFrames = data[i++];
				hdr.yOffset = (short)((data[i + 1] << 8) + data[i]); i += 2;
				hdr.exposure = (data[i + 3] << 24) + (data[i + 2] << 16) + (data[i + 1] << 8) + data[i]; i += 4;
				hdr.frameTime = (data[i + 3] << 24) + (data[i + 2] << 16) + (data[i + 1] << 8) + data[i]; i += 4;
				hdr.frequency = (data[i + 3] << 24) + (data[i + 2] << 16) + (data[i + 1] << 8) + data[i]; i += 4;
				hdr.redGainAnalog = data[i++];
				hdr.redGainDigital = data[i++];
				hdr.greenGainAnalog = data[i++];
				hdr.greenGainDigital = data[i++];
				hdr.blueGainAnalog = data[i++];
				hdr.blueGainDigital = data[i++];
			}
			return hdr;
		}

		/// <summary>
		/// Pixel bytes follow the header, one per pixel and resolutionH per row. The first and last
		/// output rows stay unwritten, since each pixel needs raw rows above and below it.
		/// </summary>
		public static WriteableBitmap EEBayerToWriteableBMP(byte[] data)
		{
			EEHeader hdr = ExtractEEHeader(data);
			byte i = (byte)hdr.headerSize;
			System.Windows.Media.PixelFormat pf = PixelFormats.Bgr32;
			WriteableBitmap bmp = new WriteableBitmap(hdr.resolutionH, hdr.resolutionV, 96, 96, pf, null);
			int offset = bmp.BackBufferStride / 4;

			bmp.Lock();
			unsafe
			{
				int* pBuff = (int*)bmp.BackBuffer;
				pBuff += bmp.PixelWidth;
				// The three indices track the raw rows above, at and below the current pixel; for
				// y = 1 they start at rows 0, 1 and 2, and each advances one byte per pixel.
				int startGreen = i;
				int startRed = i + hdr.resolutionH;
				int startBlue = i + 2 * hdr.resolutionH;
				for (int y = 1; y < (bmp.PixelHeight - 1); y++)
				{
					for (int x = 0; x < bmp.PixelWidth; x++)
					{
						// Each pixel is packed as red<<16 | green<<8 | blue, which Bgr32 holds in
						// memory as blue, green, red bytes; red 255, green 128, blue 0 gives
						// 0x00FF8000.
						byte blue, green, red;
						// Row and column parity picks which colour the pixel's own raw value
						// supplies; the other two are averages of the four edge neighbours, the
						// four diagonals, or the two vertical or two horizontal neighbours.
						if (((y & 1) == 0) && ((x & 1) == 0))
						{ // Even line, even pixel
							red = data[startRed];
							green = (byte)((data[startGreen] + data[startBlue] + data[startRed - 1] + data[startRed + 1]) / 4);
							blue = (byte)((data[startGreen - 1] + data[startGreen + 1] + data[startBlue - 1] + data[startBlue + 1]) / 4);
						}
						else if (((y & 1) == 1) && ((y & 1 & (x & 1)) == 1))
						{ // Odd line, odd pixel
							blue = data[startRed];
							green = (byte)((data[startGreen] + data[startBlue] + data[startRed - 1] + data[startRed + 1]) / 4);
							red = (byte)((data[startGreen - 1] + data[startGreen + 1] + data[startBlue - 1] + data[startBlue + 1]) / 4);
						}
						else if ((y & 1) == 1)
						{ // Odd line, even pixel
							green = data[startRed];
							red = (byte)((data[startGreen] + data[startBlue]) / 2);
							blue = (byte)((data[startRed + 1] + data[startRed - 1]) / 2);
						}
						else
						{ // Even line, odd pixel
							green = data[startRed];
							blue = (byte)((data[startGreen] + data[startBlue]) / 2);
							red = (byte)((data[startRed + 1] + data[startRed - 1]) / 2);
						}
						*pBuff++ = (red << 16) + (green << 8) + blue;
						startGreen++; startRed++; startBlue++;
					}
				}
				// Specify the area of the bitmap that changed.
				bmp.AddDirtyRect(new System.Windows.Int32Rect(0, 0, bmp.PixelWidth, bmp.PixelHeight));
			}
			bmp.Unlock();
			return bmp;
		}

		/// <summary>
		/// Bytes are copied in order, 3 × width × height of them, so image.data must already follow
		/// the 24-bit bitmap's byte layout and hold at least that many bytes.
		/// </summary>
		public static Bitmap ImageDataToBMP(ImageData image)
		{
			Bitmap bmp = new Bitmap(image.width, image.height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			System.Drawing.Imaging.BitmapData bmd = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, bmp.PixelFormat);

			unsafe
			{
				byte* scan0 = (byte*)bmd.Scan0;
				int i = 0;
				for (int y = 0; y < bmp.Height; y++)
				{
					for (int x = 0; x < bmp.Width; x++)
					{
						scan0[i] = image.data[i]; i++;
						scan0[i] = image.data[i]; i++;
						scan0[i] = image.data[i]; i++;
					}
				}
			}
			bmp.UnlockBits(bmd);
			return bmp;
		}

		/// <summary>
		/// The frame holds a little-endian signed 16-bit row offset, then a time-stamp byte, then
		/// the JPEG stream; e.g. 0xFE,0xFF reads as 65534 and becomes 65534 - 65536 = -2.
		/// </summary>
		public static JpgData jpgImageOut(byte[] data)
		{
			int offsetY = data[0] + (data[1] << 8);
			if (offsetY > Int16.MaxValue)
				offsetY = offsetY - (UInt16.MaxValue + 1);

			byte timeStamp = data[2];

			// The stream stays open because GDI+ needs it for as long as the image is in use.
			Image image = Image.FromStream(new MemoryStream(data, 3, data.GetLength(0) - 3));
			Bitmap bmp = (Bitmap)image;
			bmp.SetResolution(96, 96);

			return new JpgData
			{
				image = bmp,
				yOffset = offsetY
			};
		}

		public static SilImage RotateSilImage90(Direction direction, SilImage image)
		{
			SilImage tmp = new SilImage
			{
				Height = image.Width,
				Width = image.Height
			};
			tmp.Data = RotateImage90(direction, new ImageData { height = image.Height, width = image.Width, data = image.Data }).data;
			return tmp;
		}

		/// <summary>
		/// The result is a new array with width and height swapped; a direction other than the two
		/// handled returns the input object itself.
		/// </summary>
		public static ImageData RotateImage90(Direction direction, ImageData image)
		{

			ImageData tmp = new ImageData
			{
				height = image.width,
				width = image.height,
				data = new byte[image.width * image.height]
			};

			if (direction == Direction.Clockwise)
			{
				for (int y = image.height - 1; y >= 0; y--)
				{
					for (int x = 0; x < image.width; x++)
					{
						// Source (x, y) goes to row x, column height-1-y; in a 3×2 image the
						// top-left byte lands at index 1, the top-right of the 2-wide result.
						tmp.data[x * image.height + (image.height - 1 - y)] = image.data[y * image.width + x];
					}
				}
			}
			else if (direction == Direction.CounterClockwise)
			{
				for (int x = image.width - 1; x >= 0; x--)
				{
					for (int y = 0; y < image.height; y++)
					{
						// Source (x, y) goes to row width-1-x, column y; the top-left byte of a
						// 3×2 image lands at index 4, the bottom-left of the result.
						tmp.data[(image.width - 1 - x) * image.height + y] = image.data[y * image.width + x];
					}
				}
			}
			else
			{
				return image;
			}
			return tmp;
		}

		/// <summary>
		/// splitLine uses the same coordinates as roi.upperLeft.pointX: with pointX 100, width 50
		/// and splitLine 120, part1 gets each row's first 20 columns and part2 the other 30.
		/// </summary>
		public static void SplitSilImage(RoiData roi, int splitLine, out SilImage part1, out SilImage part2)
		{
			part1 = new SilImage();
			part2 = new SilImage();
			part1.Height = roi.height;
			part1.Width = splitLine - roi.upperLeft.pointX;
			part1.Data = new byte[part1.Width * part1.Height];
			part2.Height = roi.height;
			part2.Width = roi.width - part1.Width;
			part2.Data = new byte[part2.Width * part2.Height];

			for (int row = 0; row < roi.roiImage.Height; row++)
			{
				Array.Copy(roi.roiImage.Data, (row * roi.roiImage.Width), part1.Data, (row * part1.Width), part1.Width);
				Array.Copy(roi.roiImage.Data, (row * roi.roiImage.Width) + part1.Width, part2.Data, (row * part2.Width), part2.Width);
			}
		}

		/// <summary>
		/// Rows are contiguous, so two block copies suffice: with width 5, height 10 and newHeight
		/// 4, part1 gets bytes 0–19 and part2 bytes 20–49.
		/// </summary>
		public static void SplitSilImageVertically(RoiData roi, int newHeight, out SilImage part1, out SilImage part2)
		{
			part1 = new SilImage();
			part2 = new SilImage();
			part1.Height = newHeight;
			part1.Width = roi.width;
			part1.Data = new byte[part1.Width * part1.Height];
			part2.Height = roi.height - newHeight;
			part2.Width = roi.width;
			part2.Data = new byte[part2.Width * part2.Height];

			Array.Copy(roi.roiImage.Data, part1.Data, part1.Data.Length);
			Array.Copy(roi.roiImage.Data, part1.Data.Length, part2.Data, 0, part2.Data.Length);
		}
		public static System.Windows.Media.ImageSource GetImageSourceFromFile(string path)
		{
			try
			{
				var bmp = new System.Windows.Media.Imaging.BitmapImage();

				if (string.IsNullOrEmpty(path) || !File.Exists(path))
				{
					return null;
				}

				var file = new FileInfo(path);

				// Need BeginInit when image has been changed after loading (such as modify filename)
				bmp.BeginInit();
				// FullName is an absolute path, so the Uri is absolute.
				bmp.UriSource = new Uri(file.FullName, UriKind.Absolute);
				// OnLoad decodes the image during EndInit and then releases the file, so read
				// errors land in the catch, which logs them and returns null.
				bmp.CacheOption = BitmapCacheOption.OnLoad;
				bmp.EndInit();

				return bmp;
			}
			catch(Exception e)
			{
				Log.Write(Log.Type.Error, "Could not load image from path: {0} : {1}", path, e);
				return null;
			}
		}

	}
}
