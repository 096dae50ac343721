/*
 * Guesses a file's text encoding from its byte order mark. It tries big-endian UTF-16, then
 * little-endian UTF-16, then UTF-8. It falls back to Encoding.Default when none matches or the
 * file cannot be read.
 */
using System.IO;
using System.Text;

namespace AlriTra.Common
{
    public static class FileEncoding
    {
        public static Encoding GetFileEncoding(string fileName)
        {
            Encoding encoding = null;
            FileInfo existingFile = new FileInfo(fileName);
            FileStream stream = null;
            try
            {
                stream = existingFile.OpenRead();

                // Order matters, because the first encoding whose preamble matches the file's
                // opening bytes wins.
                Encoding[] encodings =
                {
                Encoding.BigEndianUnicode,
                Encoding.Unicode,
                Encoding.UTF8
            };

                for (int i = 0; encoding == null && i < encodings.Length; i++)
                {
                    // Each candidate is compared from the file's first byte, so the stream is
                    // rewound before every try.
                    stream.Position = 0;
                    byte[] preamble = encodings[i].GetPreamble();

                    bool matchesPreamble = true;

                    // See if the preamble of each encoding matches the read bytes.
                    for (int p = 0; matchesPreamble && p < preamble.Length; p++)
                    {
                        // ReadByte returns -1 at end of file, which never equals a preamble byte,
                        // so a file shorter than a preamble cannot match it.
                        matchesPreamble = preamble[p] == stream.ReadByte();
                    }
                    if (matchesPreamble)
                    {
                        encoding = encodings[i];
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors such as a missing or locked file are logged and leave encoding null, so
                // the default below is used.
                Log.Write(Log.Type.Error, "GetFileEncoding threw an exception. {0}", ex.Message);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            // Failing all else, return the default.
            if (encoding == null)
            {
                Log.Write("GetFileEncoding returning default encoding value.");
                encoding = Encoding.Default;
            }

            return encoding;
        }

    }
}
