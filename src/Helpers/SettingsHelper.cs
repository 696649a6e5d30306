using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace FingerprintReader.Helpers
{
    public class SettingsHelper
    {
        public static string ApplicationVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public static string ApplicationTitle
        {
            get { return "FingerprintReader"; }
        }

        /// <summary>
        /// The format of every finger image file, which is named .png.
        /// </summary>
        public static ImageFormat ImageFileFormat
        {
            get { return ImageFormat.Png; }
        }

        /// <summary>
        /// The size an exported fingerprint image is scaled to.
        /// </summary>
        public static Size ImageExportSize
        {
            get { return new Size(357, 392); }
        }

        public static string ApplicationFingerImagesPath
        {
            get { return Path.Combine(IOHelper.GetCurrentDirectory(), "Fingers"); }
        }

        public static string ApplicationDatabasePath
        {
            get { return Path.Combine(IOHelper.GetCurrentDirectory(), "Data", "FingerprintReader.db"); }
        }

        /// <summary>
        /// The address of the product's server: the calling program's appSettings value ServerUrl,
        /// unless the program sets another.
        /// </summary>
        public static string ServerUrl { get; set; } = ConfigurationManager.AppSettings["ServerUrl"] ?? "http://app.example/";

        /// <summary>
        /// Set by WebHelper.CheckWindowsSoftwareVersion when the server offers a newer version.
        /// </summary>
        public static string NewSoftwareVersion { get; set; }

        public static string NewSoftwareVersionDownloadUrl { get; set; }
    }
}
