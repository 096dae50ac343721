/*
 * Plain data holders with no methods, where each class pairs its result fields with an
 * AlriTra.Common.Error value.
 */
namespace AlriTra
{
    public class CameraVertAlign
    {
        public int rowStart;
        public int exposure;
        /// <summary>
        /// Array fields start out null until a caller assigns them.
        /// </summary>
        public int[] cutinFront;
        public int[] cutinBack;
        public int[] edgesFront;
        public int[] edgesBack;
        public int[] drawerLocations;
        public AlriTra.Common.Error error;
    }

    public class drawerRCP
    {
        public cameraRCP[] rcps;
        public double fidSpacing;
        public AlriTra.Common.Error error;
    }
}
