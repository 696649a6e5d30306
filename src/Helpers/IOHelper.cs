/*
 * Returns the folder that holds the executing assembly, taken from its Location path.
 */
using System.IO;
using System.Reflection;

namespace FingerprintReader.Helpers
{
    public class IOHelper
    {
        public static string GetCurrentDirectory()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
