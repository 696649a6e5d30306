using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

namespace FingerprintReader.Tests
{
    /// <summary>
    /// Drives a dialog as a user would: on every timer tick of the dialog's own thread the current
    /// step runs until it returns true. A step that opens another dialog counts as done while that
    /// dialog is open, so the next step runs inside it. A failed step, or steps that take longer
    /// than 10 s, close every open form; the failure is thrown after ShowDialog returns.
    /// </summary>
    internal static class FormDriver
    {
        public static DialogResult ShowDialog(Form form, params Func<bool>[] steps)
        {
            var step = 0;
            var started = DateTime.Now;
            Exception error = null;

            using (var timer = new Timer { Interval = 50 })
            {
                // Mono fires no tick while a tick handler runs, so a step runs from the message
                // queue and the timer goes on ticking inside any dialog that the step opens.
                Action run = () =>
                {
                    try
                    {
                        timer.Start();
                        if (step < steps.Length)
                        {
                            var current = step++;
                            if (!steps[current]())
                            {
                                step = current;
                            }
                        }
                        if (DateTime.Now - started > TimeSpan.FromSeconds(10))
                        {
                            throw new TimeoutException(string.Format("Step {0} of {1} did not finish", step, steps.Length));
                        }
                    }
                    catch (Exception ex)
                    {
                        timer.Stop();
                        error = error ?? ex;
                        foreach (var open in Application.OpenForms.Cast<Form>().Reverse().ToList())
                        {
                            open.Close();
                        }
                    }
                };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    form.BeginInvoke(run);
                };
                form.Shown += (s, e) => timer.Start();

                var result = form.ShowDialog();
                if (error != null)
                {
                    ExceptionDispatchInfo.Capture(error).Throw();
                }
                Assert.Equal(steps.Length, step);
                return result;
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Calls a control's protected On... method, as the window's input would.
        /// </summary>
        public static void Raise(Control control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        public static void Click(Control control, int x, int y, string method = "OnMouseClick")
        {
            Raise(control, method, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        /// <summary>
        /// A step that types the path into the file dialog once it is open and confirms it; it is
        /// done when the dialog has closed.
        /// </summary>
        public static Func<bool> ChooseFile(string path)
        {
            var chosen = false;
            return () =>
            {
                var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.GetType().DeclaringType == typeof(CommonDialog));
                if (dialog == null)
                {
                    return chosen;
                }
                if (!chosen)
                {
                    // Mono's dialog names no control: the file name box is the upper plain combo box.
                    dialog.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).OrderBy(c => c.Top).First().Text = path;
                    dialog.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
                    chosen = true;
                }
                return false;
            };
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
