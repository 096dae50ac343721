/*
 * Maps each Languages value to a two-letter culture code and to the sound file type for that
 * language.
 */
using System;

namespace AlriTra.Common
{
    public static class LanguagesExtensions
    {
        /// <summary>
        /// Returns ISO 639-1 language codes; for example, Languages.German gives "de" and
        /// Languages.Chinese gives "zh".
        /// </summary>
        public static string ToCultureString(this Languages language)
        {
            switch (language)
            {
                case Languages.English:
                    return "en";
                case Languages.French:
                    return "fr";
                case Languages.German:
                    return "de";
                case Languages.Italian:
                    return "it";
                case Languages.Portuguese:
                    return "pt";
                case Languages.Spanish:
                    return "es";
                case Languages.Korean:
                    return "ko";
                case Languages.Japanese:
                    return "ja";
                case Languages.Chinese:
                    return "zh";
            }
            // An unlisted value does not throw here. It is logged as an error, and the method
            // falls back to "en" so callers always get a usable culture string.
            Log.Write(Log.Type.Error, "Language value {0} not supported in ToCultureString extension method", language.ToString());
            return "en";
        }

        /// <summary>
        /// Inverse of FileTypesExtensions.SoundFileToLanguage for the nine listed languages.
        /// </summary>
        public static FileTypes ToSoundFileType(this Languages language)
        {
            switch (language)
            {
                case Languages.English:
                    return FileTypes.Sound_En;
                case Languages.French:
                    return FileTypes.Sound_Fr;
                case Languages.German:
                    return FileTypes.Sound_De;
                case Languages.Italian:
                    return FileTypes.Sound_It;
                case Languages.Portuguese:
                    return FileTypes.Sound_Pt;
                case Languages.Spanish:
                    return FileTypes.Sound_Es;
                case Languages.Korean:
                    return FileTypes.Sound_Ko;
                case Languages.Japanese:
                    return FileTypes.Sound_Ja;
                case Languages.Chinese:
                    return FileTypes.Sound_Zh;
            }
            // An unlisted value throws NotSupportedException with no message, unlike
            // ToCultureString, which logs and falls back to English.
            throw new NotSupportedException();
        }

    }
}
