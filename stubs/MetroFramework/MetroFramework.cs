// Stand-in for the MetroFramework UI library, which the package registry does not serve: plain
// WinForms controls with only the members that FingerprintReader uses.
using System.Drawing;
using System.Windows.Forms;

namespace MetroFramework
{
    public enum MetroLabelSize
    {
        Small,
        Medium,
        Tall,
    }

    public enum MetroColorStyle
    {
        Blue,
    }

    public enum MetroThemeStyle
    {
        Light,
    }

    public static class MetroFonts
    {
        public static Font Default(float size)
        {
            return new Font("Segoe UI", size, FontStyle.Regular, GraphicsUnit.Pixel);
        }

        public static Font DefaultLight(float size)
        {
            return new Font("Segoe UI Light", size, FontStyle.Regular, GraphicsUnit.Pixel);
        }
    }
}

namespace MetroFramework.Controls
{
    public class MetroLabel : Label
    {
        private MetroLabelSize fontSize = MetroLabelSize.Medium;

        public MetroLabel()
        {
            FontSize = MetroLabelSize.Medium;
        }

        /// <summary>
        /// Sets the label's font to the Metro font of that size: 12, 14 or 18 pixels.
        /// </summary>
        public MetroLabelSize FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                Font = MetroFonts.Default(value == MetroLabelSize.Small ? 12f : value == MetroLabelSize.Medium ? 14f : 18f);
            }
        }

        public bool UseCustomBackColor { get; set; }

        public bool UseCustomForeColor { get; set; }
    }

    public class MetroButton : Button
    {
        public bool UseCustomBackColor { get; set; }

        public bool UseSelectable { get; set; }

        public MetroColorStyle Style { get; set; }

        public MetroThemeStyle Theme { get; set; }
    }

    public class MetroTextBox : TextBox
    {
        public MetroTextBox()
        {
            CustomButton = new MetroButton();
        }

        /// <summary>
        /// The button beside the text; it is never shown here.
        /// </summary>
        public MetroButton CustomButton { get; private set; }

        public bool UseCustomBackColor { get; set; }

        public bool UseSelectable { get; set; }

        public Color WaterMarkColor { get; set; }

        public Font WaterMarkFont { get; set; }
    }
}

namespace MetroFramework.Forms
{
    /// <summary>
    /// Unused here; it makes the namespace that Capturer.cs imports.
    /// </summary>
    public class MetroForm : Form
    {
    }
}
