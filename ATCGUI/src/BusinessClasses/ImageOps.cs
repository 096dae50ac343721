using System;
using System.Linq;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Image operations couldn't be in Common because they use WPF
    /// </summary>
    public static class ImageOps
    {
        /// <summary>
        /// Gets the image source from a relative file path.
        /// </summary>
        /// <param name="relativeFilePath">The relative file path.</param>
        /// <returns></returns>
        public static BitmapImage GetImageSourceFromRelativeFilePath(string relativeFilePath)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(relativeFilePath, UriKind.Relative);
            // Ignoring the image cache makes a file replaced on disk load fresh instead of showing
            // the copy already decoded.
            image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            // OnLoad reads the whole file during EndInit, so the file is not kept open after
            // loading.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            // A frozen image can be used from threads other than the one that created it.
            image.Freeze();

            return image;
        }

        /// <summary>
        /// Gets the image source from a resource.
        /// </summary>
        /// <param name="resourceFileName">Name of the resource file, relative to the resources folder</param>
        /// <returns></returns>
        public static BitmapImage GetImageSourceFromResource(string resourceFileName)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // The pack URI points at the application's own embedded Resources folder, not at a
            // file on disk.
            image.UriSource = new Uri(string.Format("pack://application:,,,/Resources/{0}", resourceFileName));
            image.EndInit();
            image.Freeze();

            return image;
        }
    }
}
