/*
 * Maps each language-specific sound file type back to the Languages value it belongs to.
 */
using System;

namespace AlriTra.Common
{
    public static class FileTypesExtensions
    {
        /// <summary>
        /// Only the nine Sound_ types are handled, and LanguagesExtensions.ToSoundFileType maps the
        /// same nine pairs the other way.
        /// </summary>
        public static Languages SoundFileToLanguage(this FileTypes fileType)
        {
            switch (fileType)
            {
                case FileTypes.Sound_De:
                    return Languages.German;
                case FileTypes.Sound_En:
                    return Languages.English;
                case FileTypes.Sound_Es:
                    return Languages.Spanish;
                case FileTypes.Sound_Fr:
                    return Languages.French;
                case FileTypes.Sound_It:
                    return Languages.Italian;
                case FileTypes.Sound_Ja:
                    return Languages.Japanese;
                case FileTypes.Sound_Ko:
                    return Languages.Korean;
                case FileTypes.Sound_Pt:
                    return Languages.Portuguese;
                case FileTypes.Sound_Zh:
                    return Languages.Chinese;
            }
            // Any other file type reaches this point and throws NotSupportedException with the
            // value's name in the message, rather than defaulting to a language.
            throw new NotSupportedException(String.Format("File type {0} is not supported", fileType.ToString()));
        }
    }
}
