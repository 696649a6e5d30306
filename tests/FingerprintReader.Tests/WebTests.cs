/*
 * Runs WebHelper's licence, submission and version calls against a FingerprintServer listener
 * started in the test process on port 18765. The constructor removes the configuration and log
 * files and points SettingsHelper.ServerUrl at that port, so each test begins unregistered and
 * with an empty log. Tests that never call StartServer find nothing listening, which drives
 * WebHelper's error paths.
 */
using FingerprintReader.Helpers;
using FingerprintReader.Models;
using System;
using System.Drawing;
using System.IO;
using System.Net;
using Xunit;

namespace FingerprintReader.Tests
{
    /// <summary>
    /// Each test points WebHelper at the stand-in server on this machine.
    /// </summary>
    public class WebTests : IDisposable
    {
        /// <summary>
        /// The refusal message the server sends back; WebHelper must pass it on unchanged as its
        /// error text.
        /// </summary>
        private const string Refusal = "Deze software kan niet worden geregistreerd.";

        private static readonly string LogPath = Path.Combine(IOHelper.GetCurrentDirectory(), "FingerprintReader.log");

        private HttpListener server;

        public WebTests()
        {
            File.Delete(Path.Combine(IOHelper.GetCurrentDirectory(), "FingerprintReader.config.json"));
            File.Delete(LogPath);
            SettingsHelper.ServerUrl = "http://127.0.0.1:18765/";
        }

        public void Dispose()
        {
            // Only tests that called StartServer have a listener to close.
            if (server != null)
            {
                server.Close();
            }
        }

        private void StartServer(string newestVersion)
        {
            // The server answers with the given newest version and download URL.
            server = FingerprintServer.Program.Start(18765, newestVersion, "http://127.0.0.1/download");
        }

        [Fact]
        public void TheLicenceIsRefusedAndNothingIsStored()
        {
            StartServer("1.0");
            string err;

            Assert.False(WebHelper.Authenticate("jan@example.nl", "KEY", out err));
            Assert.Equal(Refusal, err);
            // After a refusal neither the email nor a token is stored.
            Assert.Equal(string.Empty, ConfigHelper.GetValue(ConfigurationKey.Email));
            Assert.Equal(string.Empty, ConfigHelper.GetValue(ConfigurationKey.Token));

            Assert.False(WebHelper.ValidateToken(out err));
            Assert.Equal(Refusal, err);
        }

        [Fact]
        public void SubmittedFingerprintsArriveAsAPackageAndAreRefused()
        {
            StartServer("1.0");
            var person = new PersonModel { Id = Guid.NewGuid() };
            person.Fingers.Add(new FingerModel { Id = Guid.NewGuid(), Name = "Duim", Image = new Bitmap(20, 20) });
            person.Fingers.Add(new FingerModel { Id = Guid.NewGuid(), Name = "Pink", Image = new Bitmap(20, 20) });
            string err;

            // The stand-in answers otherwise when the request holds no fingerprint package.
            Assert.False(WebHelper.SubmitFingerprint(person, "Opmerking", out err));
            Assert.Equal(Refusal, err);
        }

        [Fact]
        public void ANewerVersionAtTheServerIsReported()
        {
            string err;
            StartServer("0.9");
            // A server whose newest version is 0.9 reports no update.
            Assert.False(WebHelper.CheckWindowsSoftwareVersion(out err));
            // The listener is closed before a second one starts on the same port.
            server.Close();

            StartServer("2.1.0");
            // With 2.1.0 the call reports an update and stores the version and download URL in
            // SettingsHelper.
            Assert.True(WebHelper.CheckWindowsSoftwareVersion(out err));
            Assert.Null(err);
            Assert.Equal("2.1.0", SettingsHelper.NewSoftwareVersion);
            Assert.Equal("http://127.0.0.1/download", SettingsHelper.NewSoftwareVersionDownloadUrl);
        }

        [Fact]
        public void WithNoServerEachCallLogsTheErrorAndExplainsIt()
        {
            string err;

            Assert.False(WebHelper.Authenticate("jan@example.nl", "KEY", out err));
            Assert.StartsWith("Er is een fout opgetreden tijdens het registreren van deze software.", err);
            Assert.False(WebHelper.SubmitFingerprint(new PersonModel(), null, out err));
            Assert.StartsWith("Er is een fout opgetreden tijdens het verzenden van de gegevens.", err);
            Assert.False(WebHelper.CheckWindowsSoftwareVersion(out err));
            Assert.StartsWith("Er is een fout opgetreden tijdens de controle van deze software versie.", err);

            // A token that can't be checked is let pass, and nothing is shown.
            Assert.True(WebHelper.ValidateToken(out err));
            Assert.Null(err);
            // Splitting on WebException gives one piece more than the number of matches, so 5
            // pieces mean 4 logged errors: one per call, including the ValidateToken call that
            // still passed.
            Assert.Equal(4, File.ReadAllText(LogPath).Split(new[] { "WebException" }, StringSplitOptions.None).Length - 1);
        }
    }
}
