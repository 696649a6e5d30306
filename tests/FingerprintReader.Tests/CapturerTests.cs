using FingerprintReader.Models;
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace FingerprintReader.Tests
{
    public class CapturerTests
    {
        [Fact]
        public void CapturedPrintIsShownAndReturnedOnBewaren()
        {
            Environment.SetEnvironmentVariable("STANDIN_READER_IMAGE", FormDriver.WriteImage(300, 400));
            var finger = new FingerModel { Id = Guid.NewGuid(), Name = "Duim" };

            using (var capturer = new Capturer())
            {
                capturer.SetFinger(finger);
                var pbFinger = FormDriver.Find<PictureBox>(capturer, "pbFinger");
                var btnOK = FormDriver.Find<Button>(capturer, "btnOK");

                var result = FormDriver.ShowDialog(capturer, () =>
                {
                    if (pbFinger.Image == null || !btnOK.Parent.Enabled)
                    {
                        return false;
                    }
                    btnOK.PerformClick();
                    return true;
                });

                Assert.Equal(DialogResult.OK, result);
                var kept = capturer.GetFinger();
                Assert.Same(finger, kept);
                Assert.Equal("Duim", kept.Name);
                Assert.Equal(300, kept.Image.Width);
                Assert.Equal(400, kept.Image.Height);
                Assert.Equal(Color.FromArgb(150, 150, 150).ToArgb(), kept.Image.GetPixel(50, 100).ToArgb());
            }
        }
    }
}
