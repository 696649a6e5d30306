/*
 * Base form that draws a one-pixel gray border around its client area on every paint. Once loaded,
 * it gives group boxes a light 13-point Metro font and date pickers the regular 13-point Metro
 * font.
 */
using System.Drawing;
using System.Windows.Forms;
using FingerprintReader.Helpers;
using MetroFramework;

namespace FingerprintReader.Controls
{
    public class FingerForm : Form
    {
        public FingerForm()
        {
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // Runs after base.OnLoad, which raises the Load event, so controls added by Load
            // handlers also receive the fonts.
            SetFonts();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle rect = this.ClientRectangle;
            // RGB 150 gray, drawn along the edge of the client rectangle after the base paint so
            // nothing covers it.
            ControlPaint.DrawBorder(e.Graphics, rect, Color.FromArgb(150, 150, 150), ButtonBorderStyle.Solid);
        }

        private void SetFonts()
        {
            foreach (var gb in this.GetControlsOfType<GroupBox>(true))
            {
                gb.Font = MetroFonts.DefaultLight(13f);
            }

            foreach (var dp in this.GetControlsOfType<DateTimePicker>(true))
            {
                dp.Font = MetroFonts.Default(13f);
            }
        }
    }
}
