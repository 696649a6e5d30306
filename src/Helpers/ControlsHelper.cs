/*
 * Wires a form's close, maximize, restore and minimize buttons to window actions, and collects
 * child controls of one exact type. HandleWindowButtons sets which of maximize and restore is
 * visible, fades disabled buttons, then subscribes click handlers. It also adds a form Resize
 * handler that writes the same captured isMaximized variable, so exactly one of maximize and
 * restore stays visible.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace FingerprintReader.Helpers
{
    public static class ControlsHelper
    {
        /// <summary>
        /// All four buttons must already sit on a form, because FindForm's result is used without a
        /// null check. Each call adds another set of handlers and fades disabled images again.
        /// </summary>
        public static void HandleWindowButtons(Button btnClose, Button btnMaximize, Button btnRestore, Button btnMinimize, bool closeActionIsApplicationExit = false)
        {
            var isMaximized = btnMaximize.FindForm().WindowState == FormWindowState.Maximized;

            btnMaximize.Visible = !isMaximized;
            btnRestore.Visible = isMaximized;

            // Enabled is read only at this moment, so a button enabled or disabled later keeps its
            // current image. An opacity of 0.3 keeps 30% of each pixel's alpha.
            if (!btnClose.Enabled)
            {
                btnClose.BackgroundImage = ImageHelper.ChangeOpacity(btnClose.BackgroundImage, 0.3f);
            }
            if (!btnMaximize.Enabled)
            {
                btnMaximize.BackgroundImage = ImageHelper.ChangeOpacity(btnMaximize.BackgroundImage, 0.3f);
            }
            if (!btnRestore.Enabled)
            {
                btnRestore.BackgroundImage = ImageHelper.ChangeOpacity(btnRestore.BackgroundImage, 0.3f);
            }
            if (!btnMinimize.Enabled)
            {
                btnMinimize.BackgroundImage = ImageHelper.ChangeOpacity(btnMinimize.BackgroundImage, 0.3f);
            }

            // Keeps the two buttons in step whenever the window state changes, including by means
            // other than these buttons.
            btnMaximize.FindForm().Resize += (s, e) =>
            {
                isMaximized = ((Form)s).WindowState == FormWindowState.Maximized;

                btnMaximize.Visible = !isMaximized;
                btnRestore.Visible = isMaximized;
            };

            btnClose.MouseClick += (s, a) =>
            {
                var form = ((Button)s).FindForm();
                form.Close();
                // The form is closed first; when the flag is set, Application.Exit then ends the
                // whole application as well.
                if (closeActionIsApplicationExit)
                {
                    Application.Exit();
                }
            };
            btnMaximize.MouseClick += (s, a) =>
            {
                var form = ((Button)s).FindForm();
                form.WindowState = FormWindowState.Maximized;
            };
            btnRestore.MouseClick += (s, a) =>
            {
                var form = ((Button)s).FindForm();
                form.WindowState = FormWindowState.Normal;
            };
            btnMinimize.MouseClick += (s, a) =>
            {
                var form = ((Button)s).FindForm();
                form.WindowState = FormWindowState.Minimized;
            };
        }

        /// <summary>
        /// Walks the control tree depth first, listing each match before its descendants, and never
        /// includes the parent itself. With recursive false, only direct children are checked.
        /// </summary>
        public static List<T> GetControlsOfType<T>(this Control parent, bool recursive = true) where T : Control
        {
            var list = new List<T>();

            foreach (Control c in parent.Controls)
            {
                // Only controls of EXACT type
                if (c.GetType() == typeof(T))
                {
                    // Types are compared exactly, so a control whose class derives from T is not
                    // listed.
                    list.Add((T)c);
                }
                // Enumerate into child controls ??
                if (recursive && c.HasChildren)
                {
                    list.AddRange(GetControlsOfType<T>(c, recursive));
                }
            }

            return list;
        }
    }
}
