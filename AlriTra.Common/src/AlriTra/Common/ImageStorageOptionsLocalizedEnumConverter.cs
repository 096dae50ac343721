/*
 * Binds ResourceEnumConverter to the ImageStorageOptions enum, using the GUIStrings resource
 * manager.
 */
using Common.Resources;

namespace AlriTra.Common
{
    internal class ImageStorageOptionsLocalizedEnumConverter : ResourceEnumConverter
    {
        public ImageStorageOptionsLocalizedEnumConverter() : base(typeof(ImageStorageOptions), GUIStrings.ResourceManager)
        { }
    }
}
