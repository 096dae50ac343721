/*
 * Binds ResourceEnumConverter to the Languages enum, using the GUIStrings resource manager.
 */
using Common.Resources;

namespace AlriTra.Common
{
    internal class LanguagesLocalizedEnumConverter : ResourceEnumConverter
    {
        public LanguagesLocalizedEnumConverter() : base(typeof(Languages), GUIStrings.ResourceManager)
        { }
    }
}
