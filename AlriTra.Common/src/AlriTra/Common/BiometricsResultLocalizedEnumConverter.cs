/*
 * Binds ResourceEnumConverter to the BiometricsResult enum, using the GUIStrings resource manager.
 */
using Common.Resources;

namespace AlriTra.Common
{
    internal class BiometricsResultLocalizedEnumConverter : ResourceEnumConverter
    {
        public BiometricsResultLocalizedEnumConverter() : base(typeof(BiometricsResult), GUIStrings.ResourceManager)
        { }
    }
}
