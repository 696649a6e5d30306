/*
 * Exercises the window controls by calling their protected input and paint handlers through
 * FormDriver, so no real mouse or screen is needed. Each test builds its forms in code, drives
 * them with these calls and reads back window state, button visibility, form location, fonts or
 * painted pixels. Paint checks render onto an in-memory bitmap. The one test that needs a running
 * message loop starts it on a thread of its own.
 */
using FingerprintReader.Controls;
using FingerprintReader.Helpers;
using MetroFramework;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FingerprintReader.Tests
{
    public class ControlsTests
    {
        /// <summary>
        /// Exists only so that GetControlsOfType can be shown to skip subclasses of the type asked
        /// for.
        /// </summary>
        private class DerivedGroupBox : GroupBox
        {
        }

        [Fact]
        public void DraggingTheLabelMovesItsFormAndDoubleClickMaximizesWhenAllowed()
        {
            var label = new DraggableLabel { Location = new Point(10, 10) };
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100) })
            {
                // The form is not shown: with no window manager under Xvfb, Mono would read the
                // window state back as Normal.
                form.Controls.Add(label);
                // Each double-click toggles the state: the first maximizes, the second restores,
                // and with MaximizingAllowed off the form stays Normal.
                FormDriver.Click(label, 5, 5, "OnMouseDoubleClick");
                Assert.Equal(FormWindowState.Maximized, form.WindowState);
                FormDriver.Click(label, 5, 5, "OnMouseDoubleClick");
                Assert.Equal(FormWindowState.Normal, form.WindowState);
                label.MaximizingAllowed = false;
                FormDriver.Click(label, 5, 5, "OnMouseDoubleClick");
                Assert.Equal(FormWindowState.Normal, form.WindowState);

                form.Show();
                // Taken after Show and before the drag, because PointToScreen follows the form
                // once it moves. Pressing at (5,5) and moving to (50,40) should put the form where
                // the grab point lands under the cursor, hence the (-5,-5) offset.
                var expected = label.PointToScreen(new Point(50, 40));
                expected.Offset(-5, -5);
                FormDriver.Click(label, 5, 5, "OnMouseDown");
                FormDriver.Click(label, 50, 40, "OnMouseMove");
                FormDriver.Click(label, 50, 40, "OnMouseUp");
                Assert.Equal(expected, form.Location);
                // The button is already up, so this move must leave the form where it is.
                FormDriver.Click(label, 90, 90, "OnMouseMove");
                Assert.Equal(expected, form.Location);
            }
        }

        [Fact]
        public void WindowButtonsMaximizeRestoreMinimizeAndClose()
        {
            var buttons = new[] { new Button(), new Button(), new Button(), new Button() };
            using (var parent = new Form { IsMdiContainer = true })
            {
                // A child window keeps its state inside its parent, so it needs no window manager.
                var form = new Form { MdiParent = parent };
                form.Controls.AddRange(buttons);
                parent.Show();
                form.Show();
                // Buttons are passed as close, maximize, restore and minimize; while the form is
                // Normal only the maximize button of the pair is visible.
                ControlsHelper.HandleWindowButtons(buttons[0], buttons[1], buttons[2], buttons[3]);
                Assert.True(buttons[1].Visible);
                Assert.False(buttons[2].Visible);

                FormDriver.Click(buttons[1], 1, 1);
                Assert.Equal(FormWindowState.Maximized, form.WindowState);
                Assert.False(buttons[1].Visible);
                Assert.True(buttons[2].Visible);

                FormDriver.Click(buttons[2], 1, 1);
                Assert.Equal(FormWindowState.Normal, form.WindowState);
                Assert.True(buttons[1].Visible);
                Assert.False(buttons[2].Visible);

                FormDriver.Click(buttons[3], 1, 1);
                Assert.Equal(FormWindowState.Minimized, form.WindowState);

                // Closing disposes only the child form; its MDI parent stays open.
                FormDriver.Click(buttons[0], 1, 1);
                Assert.True(form.IsDisposed);
                Assert.False(parent.IsDisposed);
            }
        }

        [Fact]
        public void CloseButtonThatExitsTheApplicationClosesEveryForm()
        {
            Form other = null;
            var thread = new Thread(() =>
            {
                other = new Form();
                var close = new Button();
                var form = new Form();
                form.Controls.Add(close);
                // Acting in Shown means this thread's message loop is already running when the
                // close button is clicked.
                other.Shown += (s, e) =>
                {
                    form.Show();
                    // The last argument makes the close button exit the application, which must
                    // also end Application.Run for the form that was not clicked.
                    ControlsHelper.HandleWindowButtons(close, new Button(), new Button(), new Button(), true);
                    FormDriver.Click(close, 1, 1);
                };
                Application.Run(other);
            });
            thread.Start();

            // Without the exit, Application.Run would wait on the other form for ever.
            Assert.True(thread.Join(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void GetControlsOfTypeFindsExactlyThatTypeAndFingerFormSetsGroupBoxFonts()
        {
            var inner = new GroupBox();
            var outer = new GroupBox();
            outer.Controls.Add(inner);
            outer.Controls.Add(new DerivedGroupBox());
            using (var form = new FingerForm())
            {
                form.Controls.Add(outer);

                // Without recursion only the direct child is found; with it the nested box follows
                // its parent. The DerivedGroupBox is left out both times, since only that exact
                // type matches.
                Assert.Equal(new[] { outer }, form.GetControlsOfType<GroupBox>(false));
                Assert.Equal(new[] { outer, inner }, form.GetControlsOfType<GroupBox>(true));

                form.Show();
                // Showing the form gives even a nested group box the light Metro font of size 13.
                Assert.Equal(MetroFonts.DefaultLight(13f), inner.Font);
            }
        }

        [Fact]
        public void TransparentPanelWashesGreyOnlyWhenSemiTransparent()
        {
            var panel = new TransparentPanel { Size = new Size(10, 10) };
            // Paints the panel's background over a white bitmap and returns the centre pixel.
            Func<Color> paint = () =>
            {
                using (var bitmap = new Bitmap(10, 10))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    FormDriver.Raise(panel, "OnPaintBackground", new PaintEventArgs(graphics, panel.ClientRectangle));
                    return bitmap.GetPixel(5, 5);
                }
            };

            Assert.Equal(Color.White.ToArgb(), paint().ToArgb());
            panel.IsSemiTransparent = true;
            // When semi-transparent, the panel darkens the white centre to a red value of 193 to
            // 195.
            Assert.InRange(paint().R, 193, 195);
        }

        [Fact]
        public void FingerFormDrawsAGreyBorder()
        {
            using (var form = new FingerForm { ClientSize = new Size(20, 20) })
            using (var bitmap = new Bitmap(20, 20))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                // The form is never shown; OnPaint is raised on a bitmap's Graphics so that its
                // pixels can be read.
                FormDriver.Raise(form, "OnPaint", new PaintEventArgs(graphics, form.ClientRectangle));

                // The left edge and the bottom-right corner are drawn in grey 150, while the
                // centre keeps the white background.
                Assert.Equal(Color.FromArgb(150, 150, 150).ToArgb(), bitmap.GetPixel(0, 10).ToArgb());
                Assert.Equal(Color.FromArgb(150, 150, 150).ToArgb(), bitmap.GetPixel(19, 19).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(10, 10).ToArgb());
            }
        }
    }
}
