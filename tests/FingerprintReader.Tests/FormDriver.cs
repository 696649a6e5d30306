using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace FingerprintReader.Tests
{
    /// <summary>
    /// Drives a dialog as a user would: each step runs on the dialog's own thread, on every timer
    /// tick, until it returns true; the dialog is closed when the steps take longer than 10 s.
    /// </summary>
    internal static class FormDriver
    {
        public static DialogResult ShowDialog(Form form, params Func<bool>[] steps)
        {
            var step = 0;
            var started = DateTime.Now;

            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    if (step < steps.Length && steps[step]())
                    {
                        step++;
                    }
                    if (DateTime.Now - started > TimeSpan.FromSeconds(10))
                    {
                        timer.Stop();
                        form.Close();
                    }
                };
                form.Shown += (s, e) => timer.Start();

                var result = form.ShowDialog();
                Assert.Equal(steps.Length, step);
                return result;
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Writes a grey image of that size, whose pixel at (x, y) has the grey value (x + y) % 256.
        /// </summary>
        public static string WriteImage(int width, int height)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (var bitmap = new Bitmap(width, height))
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        var grey = (x + y) % 256;
                        bitmap.SetPixel(x, y, Color.FromArgb(grey, grey, grey));
                    }
                }
                bitmap.Save(path);
            }
            return path;
        }
    }
}
