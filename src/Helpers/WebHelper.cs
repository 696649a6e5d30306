/*
 * Talks to the server by HTTP POST to <ServerUrl>api/<action>, one public method per action. Each
 * method passes name/value pairs to BuildNameValueCollection, which encrypts and URL-encodes every
 * value. ExecWebRequest sends them and returns the reply text, which is parsed as JSON into a
 * result object. Authenticate stores the email and token in configuration, and the later calls
 * read them back. Exceptions are logged; most methods turn them into a message in err, while
 * ValidateToken treats them as success. SubmitFingerprint uses the multipart overload to upload
 * the packaged finger images.
 */
using FingerprintReader.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Web;

namespace FingerprintReader.Helpers
{
    public class WebHelper
    {
        /// <summary>
        /// Each member's name becomes the last URL segment through ToString, so renaming a member
        /// changes the endpoint it calls.
        /// </summary>
        private enum WebAction
        {
            Authenticate,
            ValidateToken,
            SubmitFingerprint,
            CheckWindowsSoftwareVersion,
        }

        /// <summary>
        /// First requires a network adapter to be up, then resolves a public host name. A failed
        /// lookup throws, is logged, and gives false.
        /// </summary>
        public static bool HasInternetConnection()
        {
            try
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                    return (Dns.GetHostEntry("www.google.com") != null);
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteError(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns true and stores email and token only when the server reports success. Otherwise
        /// err holds either the server's message or a message built from the exception.
        /// </summary>
        public static bool Authenticate(string email, string softwareKey, out string err)
        {
            err = null;

            try
            {
                // Besides the credentials, the request carries machine name, user name, OS version
                // and processor count. An empty reply deserializes to null, and the exception that
                // follows is caught below like a network failure.
                var obj = JsonConvert.DeserializeObject<AuthenticationResult>(ExecWebRequest(
                    WebAction.Authenticate,
                    BuildNameValueCollection(true, true,
                        "email", email,
                        "softwareKey", softwareKey,
                        "softwareVersion", SettingsHelper.ApplicationVersion,
                        // Additional info
                        "machineName", Environment.MachineName,
                        "machineUserName", Environment.UserName,
                        "osVersion", Environment.OSVersion.ToString(),
                        "cpuCount", Environment.ProcessorCount.ToString()
                    )
                ));
                if (obj.IsSucceeded)
                {
                    ConfigHelper.SetValue(ConfigurationKey.Email, email);
                    ConfigHelper.SetValue(ConfigurationKey.Token, obj.Token);
                    return true;
                }
                else
                {
                    err = obj.ErrorMessage;
                    return false;
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteError(ex);
                // The Dutch text is the fallback message handed to UIHelper when it does not
                // produce a message of its own.
                err = UIHelper.GetErrorMessageToShow(ex, "Er is een fout opgetreden tijdens het registreren van deze software.");
                return false;
            }
        }

        /// <summary>
        /// Sends the stored email and the token passed through GetTokenToSend. The result is false
        /// only when the server answers and rejects them.
        /// </summary>
        public static bool ValidateToken(out string err)
        {
            err = null;

            try
            {
                var token = ValidateTokenResult.GetTokenToSend(ConfigHelper.GetValue(ConfigurationKey.Token));
                var email = ConfigHelper.GetValue(ConfigurationKey.Email);
                var obj = JsonConvert.DeserializeObject<ValidateTokenResult>(ExecWebRequest(
                    WebAction.ValidateToken,
                    BuildNameValueCollection(true, true,
                        "email", email,
                        "token", token,
                        "softwareVersion", SettingsHelper.ApplicationVersion
                    )));
                if (obj.IsSucceeded)
                    return true;
                else
                {
                    err = obj.ErrorMessage;
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Returning true means a failed request lets the caller go on as if the token were
                // valid, with err still null.
                ApplicationLog.WriteError(ex);
                // Validation error SHOULD NOT set err, because this is not a error that we want to show to the user ...
                return true;
            }
        }

        /// <summary>
        /// Uploads the person as JSON, the remarks and all finger images. A server refusal gives
        /// false with the server's message, and an exception gives false with a display message.
        /// </summary>
        public static bool SubmitFingerprint(PersonModel person, string remarks, out string err)
        {
            err = null;

            try
            {
                var token = ValidateTokenResult.GetTokenToSend(ConfigHelper.GetValue(ConfigurationKey.Token));
                var email = ConfigHelper.GetValue(ConfigurationKey.Email);

                // Encrypt and zip all finger images to compress them ...
                var encryptedFiles = EncryptionHelper.PackageAndEncryptFiles(person.Fingers
                    .Select(f => new Tuple<string, byte[]>(f.Name, ImageHelper.ConvertImage(f.Image, SettingsHelper.ImageFileFormat)))
                );
                var obj = JsonConvert.DeserializeObject<SubmitFingerprintResult>(ExecWebRequest(
                    WebAction.SubmitFingerprint,
                    BuildNameValueCollection(true, true,
                        "email", email,
                        "token", token,
                        "person", JsonConvert.SerializeObject(person),
                        "remarks", remarks
                    ),
                    // Encrypted and ZIP packaged fingerprints!
                    encryptedFiles, "Fingerprints"
                ));
                if (obj.IsSucceeded)
                    return true;
                else
                {
                    err = obj.ErrorMessage;
                    return false;
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteError(ex);
                err = UIHelper.GetErrorMessageToShow(ex, "Er is een fout opgetreden tijdens het verzenden van de gegevens.");
                return false;
            }
        }

        /// <summary>
        /// True means a newer version exists, and its version and download URL are stored in
        /// SettingsHelper. False covers both "up to date" (err null) and failure (err set). Only
        /// the current version is sent.
        /// </summary>
        public static bool CheckWindowsSoftwareVersion(out string err)
        {
            err = null;

            try
            {
                var token = ValidateTokenResult.GetTokenToSend(ConfigHelper.GetValue(ConfigurationKey.Token));
                var email = ConfigHelper.GetValue(ConfigurationKey.Email);
                var version = SettingsHelper.ApplicationVersion;

                var obj = JsonConvert.DeserializeObject<CheckWindowsSoftwareVersionResult>(ExecWebRequest(
                    WebAction.CheckWindowsSoftwareVersion,
                    BuildNameValueCollection(true, true,
                        "userCurrentVersion", version
                    )
                ));
                if (obj.IsSucceeded)
                {
                    if (obj.NewVersionAvailable)
                    {
                        SettingsHelper.NewSoftwareVersion = obj.SoftwareVersion;
                        SettingsHelper.NewSoftwareVersionDownloadUrl = obj.SoftwareUrl;
                        return true;
                    }
                    return false;
                }
                else
                {
                    err = obj.ErrorMessage;
                    return false;
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteError(ex);
                err = UIHelper.GetErrorMessageToShow(ex, "Er is een fout opgetreden tijdens de controle van deze software versie.");
                return false;
            }
        }

        /// <summary>
        /// Builds a form-encoded body such as "email=X&amp;token=Y". Enumerating a
        /// NameValueCollection yields its keys. Keys are not encoded; values come already
        /// URL-encoded from BuildNameValueCollection.
        /// </summary>
        private static string ExecWebRequest(WebAction actionName, NameValueCollection postValues)
        {
            var strParams = String.Join("&", postValues
                .Cast<string>()
                .Select(v => v + "=" + postValues[v])
            );
            var dataBytes = Encoding.UTF8.GetBytes(strParams);
            // Create HTTP POST
            var webRequest = WebRequest.CreateHttp(String.Format("{0}api/{1}", SettingsHelper.ServerUrl, actionName.ToString()));
            webRequest.Method = "POST";
            webRequest.ContentType = "application/x-www-form-urlencoded";
            // The length is the UTF-8 byte count, not the character count, and it must be set
            // before GetRequestStream is called.
            webRequest.ContentLength = dataBytes.Length;
            webRequest.UserAgent = SettingsHelper.ApplicationTitle;
            // Write parameters to HTTP Request Data Stream
            using (var dataStream = webRequest.GetRequestStream())
            {
                dataStream.Write(dataBytes, 0, dataBytes.Length);
                dataStream.Close();
            }
            // Get HTTP Response and read result ...
            string result = null;
            // GetResponse throws a WebException on an error status, so callers reach their catch
            // blocks instead of parsing the reply.
            using (var webResponse = webRequest.GetResponse())
            using (var responseStream = webResponse.GetResponseStream())
            using (var sReader = new System.IO.StreamReader(responseStream))
            {
                result = sReader.ReadToEnd();
                responseStream.Close();
                webResponse.Close();
            }
            return result;
        }

        /// <summary>
        /// Builds the whole multipart body in memory first, so that ContentLength is known before
        /// anything is sent. The boundary is the hex tick count after a run of dashes.
        /// </summary>
        private static string ExecWebRequest(WebAction actionName, NameValueCollection postValues, byte[] fileToUpload, string uploadFileName)
        {
            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            var webRequest = WebRequest.CreateHttp(String.Format("{0}api/{1}", SettingsHelper.ServerUrl, actionName.ToString()));
            webRequest.ContentType = string.Format("multipart/form-data; boundary={0}", boundary);
            webRequest.Method = "POST";
            webRequest.KeepAlive = true;

            // Buld an HTTP request that can can stream a file and send other fields.
            using (var requestStream = new System.IO.MemoryStream())
            {
                // 0. NameValueCollection ... -----
                if (postValues != null)
                    foreach (string key in postValues.Keys)
                    {
                        // Each field becomes its own part, opened by CRLF and --boundary. Values
                        // are written as they arrive, which here means already encrypted and
                        // URL-encoded.
                        var formitem = string.Format("\r\n--{0}\r\nContent-Disposition: form-data; name=\"{1}\";\r\n\r\n{2}", boundary, key, postValues[key]);
                        var formitembytes = Encoding.UTF8.GetBytes(formitem);
                        requestStream.Write(formitembytes, 0, formitembytes.Length);
                    }
                // 1. HEAD ... -----
                var headerStartBytes = Encoding.ASCII.GetBytes(string.Format("\r\n--{0}\r\n", boundary));
                requestStream.Write(headerStartBytes, 0, headerStartBytes.Length);

                // The single file part always has the field name "file"; uploadFileName is only
                // the file name reported to the server.
                var headerBoundary = string.Format("Content-Disposition: form-data; name=\"file\"; filename=\"{0}\"\r\nContent-Type: application/octet-stream\r\n\r\n", uploadFileName);
                var headerBytes = Encoding.UTF8.GetBytes(headerBoundary);
                requestStream.Write(headerBytes, 0, headerBytes.Length);

                // 2. FILE ... -----
                using (var inputStream = new System.IO.MemoryStream(fileToUpload))
                {
                    // Copies the upload into the body in 1024-byte chunks. For example, 2500 bytes
                    // are copied as 1024, 1024 and 452.
                    byte[] buffer = new byte[1024];
                    int bytesRead = 0;
                    while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        requestStream.Write(buffer, 0, bytesRead);
                    }
                }
                // 3. FOOTER
                var footerBytes = Encoding.ASCII.GetBytes(string.Format("\r\n--{0}--", boundary));
                // The closing --boundary-- marks the end of the multipart body.
                requestStream.Write(footerBytes, 0, footerBytes.Length);

                // 4. Assign and send the HTTP request ...
                webRequest.ContentLength = requestStream.Length;
                using (System.IO.Stream r = webRequest.GetRequestStream())
                {
                    // The memory stream is still positioned at its end after writing, so it must
                    // be rewound or Read would copy nothing.
                    requestStream.Position = 0;
                    byte[] tempBuffer = new byte[requestStream.Length];
                    requestStream.Read(tempBuffer, 0, tempBuffer.Length);
                    requestStream.Close();
                    r.Write(tempBuffer, 0, tempBuffer.Length);
                }
            }
            // Get HTTP Response and read result ...
            string result = null;
            using (var webResponse = webRequest.GetResponse())
            using (var responseStream = webResponse.GetResponseStream())
            using (var sReader = new System.IO.StreamReader(responseStream))
            {
                result = sReader.ReadToEnd();
                responseStream.Close();
                webResponse.Close();
            }
            return result;
        }

        /// <summary>
        /// Takes a flat list of alternating names and values; an odd count throws. For example,
        /// ("email", "x") gives the key email with the value UrlEncode(Encrypt("x")). Names are
        /// never altered. URL encoding keeps characters such as &amp; or = in a value from
        /// splitting the form body.
        /// </summary>
        private static NameValueCollection BuildNameValueCollection(bool encryptValues, bool htmlEncode, params string[] nameValues)
        {
            if (nameValues.Length % 2 != 0)
            {
                throw new ArgumentException("Number of nameValues items should be en even number", "nameValues");
            }

            var collection = new NameValueCollection();
            // The loop steps by two, so nameValues[i] is always a name and nameValues[i + 1] its
            // value.
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                var val = encryptValues ? EncryptionHelper.Encrypt(nameValues[i + 1]) : nameValues[i + 1];
                if (htmlEncode)
                {
                    val = HttpUtility.UrlEncode(val);
                }
                collection.Add(nameValues[i], val);
            }

            return collection;
        }
    }
}
