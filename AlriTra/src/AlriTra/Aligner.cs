using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using AlriTra.Common;
using Common.FoamFile;

namespace AlriTra
{
    /// <summary>
    /// Silhouette tuning: moves the foam items to where their pockets are seen in a drawer image. Item
    /// coordinates are foam units; pixelsPerMil turns them into image pixels. For each silhouette or
    /// pallet the shift (within searchRadius image pixels, in steps of step pixels) is found at which
    /// the pixels inside the pocket differ most from the foam just around it; an item whose best
    /// contrast is too weak is marked as failed. Items are moved by their shift; when any item failed
    /// the work ends with an AlignerException naming them. Runs on a worker thread; progress messages
    /// come as ProgressChanged user state.
    /// </summary>
    public class Aligner : BackgroundWorker
    {
        private const int MAX_SAMPLES = 600;
        private const double MIN_CONTRAST = 12.0;

        private readonly string mImageFileName;
        private readonly double mPixelsPerMil;
        private readonly int mStep;
        private readonly bool mSaveDebugImages;
        private readonly int mSearchRadius;
        private readonly List<FoamItemRoi> mItems;

        public Aligner(string imageFileName, double pixelsPerMil, int step, bool saveDebugImages, int searchRadius, List<FoamItemRoi> items)
        {
            mImageFileName = imageFileName;
            mPixelsPerMil = pixelsPerMil;
            mStep = Math.Max(1, step);
            mSaveDebugImages = saveDebugImages;
            mSearchRadius = searchRadius;
            mItems = items;
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            byte[] gray;
            int width, height;
            using (var bitmap = new Bitmap(mImageFileName))
            {
                gray = ToGray(bitmap, out width, out height);
            }

            var targets = mItems.Where(i => i.type == FoamObject.Silhouette || i.type == FoamObject.Pallet).ToList();
            var failed = new List<FoamItemRoi>();
            for (int n = 0; n < targets.Count; n++)
            {
                if (CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                var item = targets[n];
                ReportProgress(n * 100 / Math.Max(1, targets.Count), string.Format("Aligning {0} ({1}/{2})", item.id, n + 1, targets.Count));

                int dx, dy;
                double contrast = FindBestShift(item, gray, width, height, out dx, out dy);
                if (contrast < MIN_CONTRAST)
                {
                    item.ErrorDisplay = string.Format("{0} could not be found in the drawer image", item.id);
                    failed.Add(item);
                    continue;
                }
                item.ulc = new XY
                {
                    x = item.ulc.x + (int)Math.Round(dx / mPixelsPerMil),
                    y = item.ulc.y + (int)Math.Round(dy / mPixelsPerMil)
                };
            }
            ReportProgress(100, "Alignment complete");

            if (failed.Count > 0)
            {
                var first = failed[0];
                throw new AlignerException
                {
                    DebugImagesAvailable = mSaveDebugImages,
                    Items = failed,
                    UserMessage = string.Format("{0} foam item(s) could not be aligned to the drawer image", failed.Count),
                    FailedRoiCoordinates = new Rectangle(
                        (int)(first.ulc.x * mPixelsPerMil), (int)(first.ulc.y * mPixelsPerMil),
                        (int)(first.width * mPixelsPerMil), (int)(first.height * mPixelsPerMil))
                };
            }
        }

        /// <summary>
        /// Returns the best contrast found and the image-pixel shift that gives it.
        /// </summary>
        private double FindBestShift(FoamItemRoi item, byte[] gray, int width, int height, out int bestDx, out int bestDy)
        {
            // sample points inside the silhouette and on a ring just outside its bounding box
            var inside = new List<Point>();
            int y = item.ulc.y;
            foreach (var row in item.runCodes)
            {
                foreach (var strip in row)
                {
                    for (int i = 0; i < strip.length; i++)
                    {
                        inside.Add(new Point((int)((item.ulc.x + strip.offset + i) * mPixelsPerMil), (int)(y * mPixelsPerMil)));
                    }
                }
                y++;
            }
            inside = Thin(inside);
            int left = (int)(item.ulc.x * mPixelsPerMil) - 3;
            int top = (int)(item.ulc.y * mPixelsPerMil) - 3;
            int right = (int)((item.ulc.x + item.width) * mPixelsPerMil) + 3;
            int bottom = (int)((item.ulc.y + item.height) * mPixelsPerMil) + 3;
            var outside = new List<Point>();
            for (int x = left; x <= right; x++)
            {
                outside.Add(new Point(x, top));
                outside.Add(new Point(x, bottom));
            }
            for (int yy = top; yy <= bottom; yy++)
            {
                outside.Add(new Point(left, yy));
                outside.Add(new Point(right, yy));
            }
            outside = Thin(outside);

            bestDx = 0;
            bestDy = 0;
            double best = -1;
            if (inside.Count == 0)
                return best;
            for (int dy = -mSearchRadius; dy <= mSearchRadius; dy += mStep)
            {
                for (int dx = -mSearchRadius; dx <= mSearchRadius; dx += mStep)
                {
                    double inMean = Mean(inside, dx, dy, gray, width, height);
                    double outMean = Mean(outside, dx, dy, gray, width, height);
                    if (double.IsNaN(inMean) || double.IsNaN(outMean))
                        continue;
                    double contrast = Math.Abs(inMean - outMean);
                    // ties go to the smaller shift
                    if (contrast > best || (contrast == best && Math.Abs(dx) + Math.Abs(dy) < Math.Abs(bestDx) + Math.Abs(bestDy)))
                    {
                        best = contrast;
                        bestDx = dx;
                        bestDy = dy;
                    }
                }
            }
            return best;
        }

        private static List<Point> Thin(List<Point> points)
        {
            if (points.Count <= MAX_SAMPLES)
                return points;
            int every = (points.Count + MAX_SAMPLES - 1) / MAX_SAMPLES;
            return points.Where((p, i) => i % every == 0).ToList();
        }

        private static double Mean(List<Point> points, int dx, int dy, byte[] gray, int width, int height)
        {
            long sum = 0;
            int count = 0;
            foreach (var p in points)
            {
                int x = p.X + dx;
                int y = p.Y + dy;
                if (x < 0 || y < 0 || x >= width || y >= height)
                    continue;
                sum += gray[y * width + x];
                count++;
            }
            return count == 0 ? double.NaN : (double)sum / count;
        }

        private static byte[] ToGray(Bitmap bitmap, out int width, out int height)
        {
            width = bitmap.Width;
            height = bitmap.Height;
            var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                var raw = new byte[data.Stride * height];
                Marshal.Copy(data.Scan0, raw, 0, raw.Length);
                var gray = new byte[width * height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int i = y * data.Stride + x * 3;
                        gray[y * width + x] = (byte)((raw[i] * 114 + raw[i + 1] * 587 + raw[i + 2] * 299) / 1000);
                    }
                }
                return gray;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}
