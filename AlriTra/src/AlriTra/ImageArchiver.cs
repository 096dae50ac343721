/*
 * Collects archive images from each camera, and once every camera has finished its transfer,
 * stitches matching images side by side into one bitmap per round. Each bitmap is saved under
 * Images\ and announced to the mediator. Image queues and completion flags are indexed by camera
 * number and share lock(this), so enqueuing waits while a session is being stitched. After each
 * session the flags are cleared and upload completion is reported on a thread-pool thread, whether
 * or not stitching succeeded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using AlriTra.Common;
using Common.Resources;

namespace AlriTra
{
	class ImageArchiver : IColleague
	{
        private readonly IMediator mMediator;
        /// <summary>
        /// One FIFO queue per camera index. Six are allocated, so data.camera must be 0 to 5; the
        /// queue order decides which images are stitched together.
        /// </summary>
        private readonly Queue<ArchiveImageData>[] mImageQueues;
        /// <summary>
        /// Set when a camera reports its transfer complete, and cleared after each stitching
        /// session.
        /// </summary>
        private readonly bool[] mTransferComplete;
        public ImageArchiver(IMediator mediator)
        {
            mMediator = mediator;
            mImageQueues = new Queue<ArchiveImageData>[6];
            for (int i = 0; i < mImageQueues.Length; i++)
            {
                mImageQueues[i] = new Queue<ArchiveImageData>();
            }
            mTransferComplete = new bool[6];
            for (int i = 0; i < mTransferComplete.Length; i++)
            {
                mTransferComplete[i] = false;
            }
            mediator.MediatorArchiveDataUploaded += OnMediatorArchiveDataUploaded;
            mediator.MediatorArchiveImageTransferComplete += OnMediatorArchiveImageTransferComplete; 
        }

        private void OnMediatorArchiveDataUploaded(ArchiveImageData data)
        {
            lock (this)
            {
                mImageQueues[data.camera].Enqueue(data);
            }
        }
        /// <summary>
        /// Only indices below NumCameras are checked. Example with NumCameras = 3: cameras 0 and 2
        /// report, done stays false; when camera 1 reports, all three flags are true and stitching
        /// runs inside the lock.
        /// </summary>
        private void OnMediatorArchiveImageTransferComplete(int camera)
        {
            lock (this)
            {
                bool done = true;
                mTransferComplete[camera] = true;
                for (int i = 0; i < mMediator.NumCameras; i++)
                {
                    if (!mTransferComplete[i])
                    {
                        done = false;
                    }
                }
                if (done)
                {
                    StitchAllSessionImages();
                }
            }
        }
        
        /// <summary>
        /// The round count comes from camera 0's queue. Each round dequeues one image from every
        /// camera, in camera order, so round j combines each camera's j-th image.
        /// </summary>
        private void StitchAllSessionImages()
        {
            int numPics = mImageQueues[0].Count;
            int imageQuality;
            if (mMediator.TrainingMode)
            {
                imageQuality = 75;
            }
            else
            {
                imageQuality = mMediator.Configuration.ImageQuality;
            }

            // Guarantee a minimum imageQuality 25.
            imageQuality = Math.Max(imageQuality, 25);

            // Any exception ends the remaining rounds and is reported as InstanceFailure. Images
            // still in the queues stay there for a later session.
            try
            {
                for (int j = 0; j < numPics; j++)
                {
                    ArchiveImageData[] picArray = new ArchiveImageData[mMediator.NumCameras];
                    for (int i = 0; i < mMediator.NumCameras; i++)
                    {
                        picArray[i] = mImageQueues[i].Dequeue();
                    }
                    Bitmap stitchedImage = StitchImages(picArray);
                    SaveArchiveImageToJpeg(picArray[0].drawer, picArray[0].type, mMediator.BoxSerialNumber, 
                        stitchedImage, imageQuality);
                }

            }
            catch (Exception ex)
            {
                string msg = string.Format("{0} {1}", GUIStrings.StitchingError, ex);
                Log.Write(Log.Type.Error, msg);
                mMediator.ReportSystemError(ReturnValue.InstanceFailure,GUIStrings.StitchingError);
            }
            // Runs after the try, so the next session starts with cleared flags even when
            // stitching failed.
            for (int i = 0; i < mMediator.NumCameras; i++)
            {
                mTransferComplete[i] = false;
            }
            // Queued to the thread pool so the mediator callback runs outside this lock and off
            // the caller's thread.
            ThreadPool.QueueUserWorkItem(mMediator.ReportArchiveImageUploadComplete);
        }
        /// <summary>
        /// Each camera image is placed at its yOffset as its horizontal position, full height, with
        /// height taken from the first image. Width is the largest yOffset plus image width,
        /// rounded up to a multiple of 4; for example, 1282 becomes 1284.
        /// </summary>
        private Bitmap StitchImages(ArchiveImageData[] imageData)
        {
            int numCameras = imageData.Length;
            JpgData[] image = new JpgData[numCameras];
            for (int i = 0; i < numCameras; i++)
            {
                image[i] = ImageFileSupport.jpgImageOut(imageData[i].eeData);
            }
            int height = image[0].image.Height;
            int width = 0;
            for (int i = 0; i < numCameras; i++)
            {
                width = Math.Max(width, (image[i].yOffset) + image[i].image.Width);
            }
            if (width % 4 != 0)
            {
                width += (4 - (width % 4));
            }
            Bitmap stitchedImage = new Bitmap(width, height, image[0].image.PixelFormat);
            stitchedImage.SetResolution(96, 96);
            Graphics g = Graphics.FromImage(stitchedImage);
            for (int i = 0; i < numCameras; i++)
            {
                int posX = image[i].yOffset;
                int dx = 0;
                // A negative offset crops the left edge. With posX = -10, dx becomes 10, and
                // source columns from 10 onward are drawn starting at x = 0.
                if (posX < 0)
                {
                    dx += (0 - posX);
                    posX = 0;
                }
                g.DrawImage(image[i].image, new Rectangle(posX, 0, image[i].image.Width - dx, height),
                    new Rectangle(dx, 0, image[i].image.Width - dx, height), GraphicsUnit.Pixel);
            } 
            g.Dispose();
            return stitchedImage;
        }
        /// <summary>
        /// The name is "Dwr", the drawer as two digits (3 becomes "03"), the type name, local time
        /// as yyyyMMddHHmmss, and the serial number. The relative Images\ path depends on the
        /// current directory; a failing Save throws into StitchAllSessionImages' catch.
        /// </summary>
        private void SaveArchiveImageToJpeg(int drawer, ImageType type, string serialNumber, Bitmap image, long imageQuality)
        {
            DateTime now = DateTime.Now;
            string dateTimeString = string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}", now.Year, now.Month, now.Day,
                now.Hour, now.Minute, now.Second);
            string fileName = string.Format("Dwr{0:D2}{1}{2}{3}.jpg", drawer, type.ToString(), dateTimeString, serialNumber);
            string filePath = @"Images\" + fileName;

            EncoderParameters encParams = new EncoderParameters(1);
            encParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, imageQuality);
            // The second encoder in the list GetImageEncoders returns is used.
            ImageCodecInfo[] codec = ImageCodecInfo.GetImageEncoders();

            image.Save(filePath, codec[1], encParams);

            // The time is read again and converted to UTC, so it is not the same reading used in
            // the file name.
            ArchiveImageData imageData = new ArchiveImageData
            {
                drawer = drawer,
                type = type,
                time = DateTime.Now.ToUniversalTime(),
                fileName = fileName
            };

            mMediator.ArchiveImageReady(imageData);
        }
        /// <summary>
        /// Does nothing; the subscriptions are made in the constructor.
        /// </summary>
        public void Start()
		{
		}
    }
}
