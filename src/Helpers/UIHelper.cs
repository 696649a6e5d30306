using System;

namespace FingerprintReader.Helpers
{
    public class UIHelper
    {
        /// <summary>
        /// The message shown to the user: what failed, followed by the reason.
        /// </summary>
        public static string GetErrorMessageToShow(Exception ex, string message)
        {
            return string.Format("{0}{1}{2}", message, Environment.NewLine, ex.Message);
        }
    }
}
