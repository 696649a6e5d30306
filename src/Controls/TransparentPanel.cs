/*
 * Panel that lets whatever lies beneath it show through, optionally tinted with a translucent
 * gray.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FingerprintReader.Controls
{
    public class TransparentPanel : Panel
    {
        public TransparentPanel()
        {
        }

        [Browsable(true)]
        public bool IsSemiTransparent { get; set; }

        protected override CreateParams CreateParams
        {
            get
            {
                const int WS_EX_TRANSPARENT = 0x20;
                CreateParams cp = base.CreateParams;
                // Adds the WS_EX_TRANSPARENT extended window style to the parameters used when the
                // window is created.
                cp.ExStyle |= WS_EX_TRANSPARENT;

                return cp;
            }
        }

        /// <summary>
        /// base.OnPaintBackground is not called, so no background is erased; when IsSemiTransparent
        /// is false nothing is painted here at all.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (IsSemiTransparent)
            {
                // Alpha 100 over gray RGB 100, 100, 100.
                using (Brush brush = new SolidBrush(Color.FromArgb(100, 100, 100, 100)))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }
        }
    }
}
