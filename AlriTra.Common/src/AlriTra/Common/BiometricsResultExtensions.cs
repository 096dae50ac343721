using System.ComponentModel;
using System.Globalization;

namespace AlriTra.Common
{
    /// <summary>
    /// Text of a biometric result in the user's language (the enum's localized type converter).
    /// </summary>
    public static class BiometricsResultExtensions
    {
        public static string ToLocalizedString(this BiometricsResult result)
        {
            return TypeDescriptor.GetConverter(typeof(BiometricsResult)).ConvertToString(null, CultureInfo.CurrentUICulture, result);
        }
    }
}
