using System;
using System.IO;
using System.Media;
using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Finds and plays the box's spoken prompts: Sounds\&lt;Language&gt;\&lt;SoundFiles name&gt;.wav.
    /// </summary>
    public static class SoundHelper
    {
        /// <summary>
        /// The language of the prompts played (the box's language).
        /// </summary>
        public static Languages Language = Languages.English;

        public static event SoundMonitorErrorDelegate SoundError;

        public static string GetLocalizedSoundDirectory(Languages language)
        {
            return Path.Combine("Sounds", language.ToString());
        }

        public static string SoundFilesToFileName(SoundFiles sound)
        {
            return sound.ToString() + ".wav";
        }

        /// <summary>
        /// Plays without waiting; a missing or bad file is logged and reported, never thrown.
        /// </summary>
        public static void Play(SoundFiles sound)
        {
            string path = Path.Combine(GetLocalizedSoundDirectory(Language), SoundFilesToFileName(sound));
            try
            {
                using (var player = new SoundPlayer(path))
                {
                    player.Play();
                }
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Warning, "Could not play {0}: {1}", path, e.Message);
                SoundMonitorErrorDelegate handler = SoundError;
                if (handler != null) { handler(sound, e.Message); }
            }
        }
    }
}
