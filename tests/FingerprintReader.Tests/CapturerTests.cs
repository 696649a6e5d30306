/*
 * Drives the Capturer dialog through FormDriver. Each test sets a finger, shows the form with
 * steps that click controls or check its state, and then checks the dialog result and what
 * GetFinger returns. The STANDIN_READER_IMAGE variable decides, through DPUruNet's GetReaders,
 * whether a reader exists and which image it captures. Controls are looked up by name, so renaming
 * one in Capturer breaks these tests.
 */
using FingerprintReader.Controls;
using FingerprintReader.Helpers;
using FingerprintReader.Models;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FingerprintReader.Tests
{
    public class CapturerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh Capturer, which
        /// Dispose disposes.
        /// </summary>
        private readonly Capturer capturer = new Capturer();
        private readonly PictureBox pbFinger;
        private readonly Panel pnlButtons;
        private readonly TextBox txtFinger;

        public CapturerTests()
        {
            pbFinger = FormDriver.Find<PictureBox>(capturer, "pbFinger");
            pnlButtons = FormDriver.Find<Panel>(capturer, "pnlButtons");
            txtFinger = FormDriver.Find<TextBox>(capturer, "txtFinger");
        }

        public void Dispose()
        {
            capturer.Dispose();
            // The variable must be cleared because the tests share the process, and the tests that
            // set no image rely on GetReaders finding no reader.
            Environment.SetEnvironmentVariable("STANDIN_READER_IMAGE", null);
        }

        /// <summary>
        /// Both checks are needed: a print loaded from a file shows in pbFinger while the buttons
        /// stay disabled until a finger is named.
        /// </summary>
        private bool Captured()
        {
            return pbFinger.Image != null && pnlButtons.Enabled;
        }

        /// <summary>
        /// Builds a step for FormDriver.ShowDialog instead of clicking at once. Buttons get
        /// PerformClick; any other control has the named protected method raised at point (5, 5).
        /// The step always returns true.
        /// </summary>
        private Func<bool> Click(string name, string method = "PerformClick")
        {
            return () =>
            {
                var control = FormDriver.Find<Control>(capturer, name);
                if (method == "PerformClick")
                {
                    ((Button)control).PerformClick();
                }
                else
                {
                    FormDriver.Click(control, 5, 5, method);
                }
                return true;
            };
        }

        [Fact]
        public void CapturedPrintIsShownAndReturnedOnBewaren()
        {
            Environment.SetEnvironmentVariable("STANDIN_READER_IMAGE", FormDriver.WriteImage(300, 400));
            var finger = new FingerModel { Id = Guid.NewGuid(), Name = "Duim" };
            capturer.SetFinger(finger);

            var result = FormDriver.ShowDialog(capturer, Captured, Click("btnOK"));

            Assert.Equal(DialogResult.OK, result);
            var kept = capturer.GetFinger();
            // GetFinger hands back the very FingerModel that was given to SetFinger, with its
            // image filled in.
            Assert.Same(finger, kept);
            Assert.Equal("Duim", kept.Name);
            Assert.Equal(new Size(300, 400), kept.Image.Size);
            // The reader's capture turns each pixel into one grey byte, (R + G + B) / 3, so the
            // kept pixel has equal red, green and blue.
            Assert.Equal(Color.FromArgb(150, 150, 150).ToArgb(), kept.Image.GetPixel(50, 100).ToArgb());
            // pbFinger shows the print scaled to its own size, while the kept image keeps the
            // capture's 300 by 400.
            Assert.Equal(pbFinger.Size, pbFinger.Image.Size);
        }

        [Fact]
        public void ZoneClickNamesTheFingerAndOpensTheReaderOnceAsTheLogShows()
        {
            Environment.SetEnvironmentVariable("STANDIN_READER_IMAGE", FormDriver.WriteImage(30, 40));
            capturer.SetFinger(new FingerModel { Id = Guid.NewGuid() });
            var imgHand = FormDriver.Find<ImageMap>(capturer, "imgHand");
            ListView.ListViewItemCollection logs = null;

            FormDriver.ShowDialog(capturer,
                () =>
                {
                    // Nothing is named yet, so no reader is opened and nothing can be kept.
                    Assert.Null(pbFinger.Image);
                    Assert.False(pnlButtons.Enabled);
                    // (25, 100) falls in the hand zone that the form names Pink, which lets
                    // capture start.
                    FormDriver.Click(imgHand, 25, 100);
                    return txtFinger.Text == "Pink";
                },
                Captured,
                () =>
                {
                    // Renaming the finger to Duim must not open the reader again: the log checked
                    // below holds each reader message once.
                    FormDriver.Click(imgHand, 316, 207);
                    return txtFinger.Text == "Duim";
                },
                Click("lblStatus", "OnMouseDoubleClick"),
                () =>
                {
                    // Double-clicking the status label opened this LogViewer; its rows are read
                    // before it is closed so the dialog can go on.
                    var viewer = Application.OpenForms.OfType<LogViewer>().Single();
                    logs = FormDriver.Find<ListView>(viewer, "lvLogs").Items;
                    viewer.Close();
                    return true;
                },
                Click("btnCancel"));

            var messages = logs.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToList();
            Assert.Equal(new[] { "Vingerafdruk apparaat gevonden", "Vingerafdruk apparaat is gereed. Plaats uw vinger..." }, messages);
            // Each row's time is parsed back and must be within a minute of now, so entries carry
            // the current local time.
            Assert.All(logs.Cast<ListViewItem>(), i => Assert.True((DateTime.Now - DateTime.Parse(i.SubItems[0].Text)).TotalMinutes < 1));
        }

        [Fact]
        public void HoveringAZoneHighlightsIt()
        {
            var imageMap = new ImageMap { Size = new Size(100, 100), Image = new Bitmap(100, 100) };
            imageMap.AddZone(new Zone("Duim", 10, 10, 20, 20));
            var outside = new Bitmap(100, 100);
            var inside = new Bitmap(100, 100);

            // The control is drawn once after a move outside the zone and once after a move inside
            // it; only the zone's pixels may differ between the two drawings.
            FormDriver.Raise(imageMap, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 50, 50, 0));
            imageMap.DrawToBitmap(outside, new Rectangle(0, 0, 100, 100));
            FormDriver.Raise(imageMap, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 15, 15, 0));
            imageMap.DrawToBitmap(inside, new Rectangle(0, 0, 100, 100));

            Assert.Equal(Cursors.Hand, imageMap.Cursor);
            Assert.NotEqual(outside.GetPixel(20, 20), inside.GetPixel(20, 20));
            Assert.Equal(outside.GetPixel(50, 50), inside.GetPixel(50, 50));

            // Leaving the control must repaint it, or the highlight stays drawn.
            var invalidated = false;
            // Without a handle, Invalidate raises no Invalidated event, so the control is created
            // first.
            imageMap.CreateControl();
            imageMap.Invalidated += (s, e) => invalidated = true;
            FormDriver.Raise(imageMap, "OnMouseLeave", EventArgs.Empty);
            Assert.True(invalidated);
        }

        [Theory]
        [InlineData("btnCancel")]
        [InlineData("btnClose")]
        [InlineData("Escape")]
        public void EveryCloseButBewarenCancels(string how)
        {
            // The finger already has a name and an image, so the Cancel result comes from the way
            // the dialog is closed, not from missing data.
            capturer.SetFinger(new FingerModel { Id = Guid.NewGuid(), Name = "Pink", Image = new Bitmap(10, 10) });

            var result = FormDriver.ShowDialog(capturer, how != "Escape" ? Click(how) : () =>
            {
                // Escape goes through Form's protected ProcessDialogKey, the path Windows Forms
                // gives a pressed key.
                typeof(Form).GetMethod("ProcessDialogKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(capturer, new object[] { Keys.Escape });
                return true;
            });

            Assert.Equal(DialogResult.Cancel, result);
        }

        [Fact]
        public void GivenImageIsShownAndAMissingReaderIsReported()
        {
            // STANDIN_READER_IMAGE is unset here, so no reader is found, yet the given Bitmap must
            // come back as the same object.
            var image = new Bitmap(FormDriver.WriteImage(60, 80));
            capturer.SetFinger(new FingerModel { Id = Guid.NewGuid(), Name = "Pink", Image = image });
            var lblStatus = FormDriver.Find<Label>(capturer, "lblStatus");

            FormDriver.ShowDialog(capturer, () => lblStatus.Text == "Geen vingerafdruk apparaten gevonden", Click("btnOK"));

            Assert.Equal(pbFinger.Size, pbFinger.Image.Size);
            Assert.Same(image, capturer.GetFinger().Image);
        }

        [Fact]
        public void ExporterenSavesThePrintAsPngOfTheExportSize()
        {
            Environment.SetEnvironmentVariable("STANDIN_READER_IMAGE", FormDriver.WriteImage(30, 40));
            capturer.SetFinger(new FingerModel { Id = Guid.NewGuid(), Name = "Duim" });
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");

            // ChooseFile answers the file dialog that Exporteren opens with the temp path.
            FormDriver.ShowDialog(capturer, Captured, Click("btnExport"), FormDriver.ChooseFile(path), Click("btnCancel"));

            using (var exported = Image.FromFile(path))
            {
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, exported.RawFormat);
                // The 30 by 40 capture is scaled to ImageExportSize, 357 by 392.
                Assert.Equal(SettingsHelper.ImageExportSize, exported.Size);
            }
        }

        [Fact]
        public void PrintLoadedFromAFileIsKeptOnceAFingerIsNamed()
        {
            capturer.SetFinger(new FingerModel { Id = Guid.NewGuid() });
            var imgHand = FormDriver.Find<ImageMap>(capturer, "imgHand");

            FormDriver.ShowDialog(capturer,
                Click("pbFinger", "OnMouseDoubleClick"),
                FormDriver.ChooseFile(FormDriver.WriteImage(70, 90)),
                () =>
                {
                    Assert.NotNull(pbFinger.Image);
                    // A loaded print is shown but can't be kept until a zone names the finger.
                    Assert.False(pnlButtons.Enabled);
                    FormDriver.Click(imgHand, 316, 207);
                    return pnlButtons.Enabled;
                },
                Click("btnOK"));

            var finger = capturer.GetFinger();
            Assert.Equal("Duim", finger.Name);
            Assert.Equal(new Size(70, 90), finger.Image.Size);
        }
    }
}
