// Stands in for Neurotec.Images: the image a face holds once captured. No camera is found here, so
// the stand-in never captures one; callers only clear it (NFace.Image = null).
namespace Neurotec.Images
{
    public sealed class NImage
    {
        internal NImage()
        {
        }
    }
}
