/*
 * Lets a label serve as a window's drag handle. Pressing any mouse button on it records the press
 * point, moving while pressed moves the containing form, and releasing ends the drag. A double
 * click switches the form between normal and maximized while MaximizingAllowed is true. The
 * dragging flag and startPoint are set in the mouse-down handler and read in the move handler, so
 * moves only have effect between a press and a release.
 */
using System.Drawing;
using System.Windows.Forms;
using MetroFramework;
using MetroFramework.Controls;

namespace FingerprintReader.Controls
{
    public class DraggableLabel : MetroLabel
    {
        /// <summary>
        /// Press position in the label's own client coordinates, subtracted from the cursor's
        /// screen position while dragging.
        /// </summary>
        private Point startPoint = new Point(0, 0);

        /// <summary>
        /// Determines if when the label is double clicked the form containing the label should be maximized.
        /// </summary>
        public bool MaximizingAllowed { get; set; }

        /// <summary>
        /// Set by a press of any mouse button and cleared on release; while false, mouse moves are
        /// ignored.
        /// </summary>
        private bool dragging;

        public DraggableLabel()
        {
            TextAlign = ContentAlignment.MiddleLeft;
            FontSize = MetroLabelSize.Tall;
            // Defaults to true, so double-click maximizing is on unless a caller turns it off.
            MaximizingAllowed = true;

            MouseDown += Label_MouseDown;
            MouseUp += Label_MouseUp;
            MouseMove += Label_MouseMove;
            MouseDoubleClick += Label_MouseDoubleClick;
        }

        private void Label_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (MaximizingAllowed)
            {
                // Only the Normal and Maximized states are switched; a minimized form is left as
                // it is.
                if (FindForm().WindowState == FormWindowState.Normal)
                {
                    FindForm().WindowState = FormWindowState.Maximized;
                }

                else if (FindForm().WindowState == FormWindowState.Maximized)
                {
                    FindForm().WindowState = FormWindowState.Normal;
                }
            }
        }

        private void Label_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                Point currentPoint = PointToScreen(e.Location);
                // Example: pressed at label point (10, 5) with the cursor now at screen (300,
                // 200), the form's top-left is placed at (290, 195).
                FindForm().Location = new Point(currentPoint.X - this.startPoint.X,
                                                currentPoint.Y - this.startPoint.Y);
            }
        }

        private void Label_MouseUp(object sender, MouseEventArgs e)
        {
            dragging = false;
        }

        private void Label_MouseDown(object sender, MouseEventArgs e)
        {
            dragging = true;
            startPoint = new Point(e.X, e.Y);
        }
    }
}
