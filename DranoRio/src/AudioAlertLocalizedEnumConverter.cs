/*
 * Binds ResourceEnumConverter to the AudioAlertLevel enum and the GUIStrings resource manager,
 * adding no logic of its own.
 */
using Common;
using AlriTra.Common;

namespace DranoRio
{
    internal class AudioAlertLocalizedEnumConverter : ResourceEnumConverter
    {
        public AudioAlertLocalizedEnumConverter() : 
            base(typeof(AudioAlertLevel), Common.Resources.GUIStrings.ResourceManager)
        {
        }
    }
}
