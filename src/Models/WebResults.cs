namespace FingerprintReader.Models
{
    /// <summary>
    /// The JSON that every call of WebHelper gets back.
    /// </summary>
    public class WebResult
    {
        public bool IsSucceeded { get; set; }

        public string ErrorMessage { get; set; }
    }

    public class AuthenticationResult : WebResult
    {
        public string Token { get; set; }
    }

    public class ValidateTokenResult : WebResult
    {
        /// <summary>
        /// The token as it is posted: the stored one, or empty where registration never stored one.
        /// </summary>
        public static string GetTokenToSend(string token)
        {
            return token ?? string.Empty;
        }
    }

    public class SubmitFingerprintResult : WebResult
    {
    }

    public class CheckWindowsSoftwareVersionResult : WebResult
    {
        public bool NewVersionAvailable { get; set; }

        public string SoftwareVersion { get; set; }

        public string SoftwareUrl { get; set; }
    }
}
