using ThingMagic;
using AlriTra.Common;

namespace LockerHW
{
    public partial class TagReader
    {
        /// <summary>
        /// Logs the reader's identity and the settings that govern reads. A reader that cannot
        /// answer is logged, not treated as a failure.
        /// </summary>
        private void LogReaderInfo()
        {
            try
            {
                Log.Write("Tag reader hardware: {0}, software: {1}, region: {2}, read power: {3}, read plan: {4}",
                    mReader.ParamGet("/reader/version/hardware"),
                    mReader.ParamGet("/reader/version/software"),
                    mReader.ParamGet("/reader/region/id"),
                    mReader.ParamGet("/reader/radio/readPower"),
                    mReader.ParamGet("/reader/read/plan"));
            }
            catch (ReaderException e)
            {
                Log.Write(Log.Type.Warning, "Could not read tag reader info: {0}", e.Message);
            }
        }
    }
}
