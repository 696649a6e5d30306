/*
 * Appends each exception's full text, after the local time, to FingerprintReader.log in IOHelper's
 * current directory, reopening the file on every call.
 */
using System;
using System.IO;

namespace FingerprintReader.Helpers
{
    public class ApplicationLog
    {
        private static string LogPath
        {
            get { return Path.Combine(IOHelper.GetCurrentDirectory(), "FingerprintReader.log"); }
        }

        public static void WriteError(Exception ex)
        {
            File.AppendAllText(LogPath, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, ex, Environment.NewLine));
        }
    }
}
