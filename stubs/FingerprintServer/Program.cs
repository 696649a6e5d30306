// Stand-in for the product's server, which can't be had here: it answers api/<action> on
// 127.0.0.1 with the JSON that WebHelper reads. It refuses the licence always: registration
// (Authenticate), ValidateToken and SubmitFingerprint, which needs the token that only registration
// brings. CheckWindowsSoftwareVersion compares the posted version with the newest one it was given.
using FingerprintReader.Helpers;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace FingerprintServer
{
    public static class Program
    {
        /// <summary>
        /// FingerprintServer.exe port newestVersion downloadUrl
        /// </summary>
        public static void Main(string[] args)
        {
            using (Start(int.Parse(args[0]), args[1], args[2]))
            {
                Console.WriteLine(string.Format("Luistert op http://127.0.0.1:{0}/", args[0]));
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public static HttpListener Start(int port, string newestVersion, string downloadUrl)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();

            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Answer(listener.GetContext(), newestVersion, downloadUrl);
                    }
                    catch (HttpListenerException)
                    {
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }) { IsBackground = true }.Start();

            return listener;
        }

        private static void Answer(HttpListenerContext context, string newestVersion, string downloadUrl)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                body = reader.ReadToEnd();
            }

            object answer;
            switch (context.Request.Url.AbsolutePath)
            {
                case "/api/CheckWindowsSoftwareVersion":
                    var version = EncryptionHelper.Decrypt(HttpUtility.ParseQueryString(body)["userCurrentVersion"]);
                    answer = new { IsSucceeded = true, NewVersionAvailable = new Version(newestVersion) > new Version(version), SoftwareVersion = newestVersion, SoftwareUrl = downloadUrl };
                    break;
                case "/api/SubmitFingerprint":
                    answer = body.Contains("filename=\"Fingerprints\"") ? Refusal() : new { IsSucceeded = false, ErrorMessage = "Er zijn geen vingerafdrukken ontvangen." };
                    break;
                case "/api/Authenticate":
                case "/api/ValidateToken":
                    answer = Refusal();
                    break;
                default:
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
            }

            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static object Refusal()
        {
            return new { IsSucceeded = false, ErrorMessage = "Deze software kan niet worden geregistreerd." };
        }
    }
}
