/*
 * Picture box with named, clickable zones. Zones are hit-tested against the mouse position in the
 * order they were added. The zone under the pointer gets a translucent white fill and a hand
 * cursor, and a click inside a zone raises ZoneClicked with that zone. currentZone is the state
 * shared by mouse tracking and painting; each move or leave invalidates the control so OnPaint
 * redraws the highlight.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FingerprintReader.Controls
{
    public class ImageMap : PictureBox
    {
        /// <summary>
        /// Raised only when a click lands inside a zone; the zone itself is the event argument.
        /// </summary>
        public event EventHandler<Zone> ZoneClicked;

        private Zone currentZone;

        /// <summary>
        /// Order matters: where zones overlap, the earliest added one wins for both hover and
        /// click.
        /// </summary>
        private List<Zone> zones = new List<Zone>();

        public void AddZone(Zone zone)
        {
            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }

            zones.Add(zone);
        }

        public void ClearZones()
        {
            zones.Clear();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // Clears the highlight when the pointer leaves, since no further move event would
            // reset it.
            currentZone = null;
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // IsVisible tests the point in client coordinates, the same space as e.Location.
            currentZone = zones.FirstOrDefault(z => z.Region.IsVisible(e.Location));

            if (currentZone != null)
            {
                Cursor = Cursors.Hand;
                Invalidate();
            }
            else
            {
                Cursor = Cursors.Default;
                Invalidate();
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // Hit-tested afresh from the click position rather than reusing currentZone.
            Zone zone = zones.FirstOrDefault(z => z.Region.IsVisible(e.Location));

            if (zone != null && ZoneClicked != null)
            {
                ZoneClicked(this, zone);
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            if (currentZone != null)
            {
                // Alpha 150 of 255 keeps the image visible under the white highlight.
                using (Brush brush = new SolidBrush(Color.FromArgb(150, Color.White)))
                {
                    pe.Graphics.FillRegion(brush, currentZone.Region);
                }
            }
        }
    }

    public class Zone
    {
        public string Name { get; private set; }

        public Region Region { get; private set; }

        public Zone(string name, Region region)
        {
            Name = name;
            Region = region;
        }

        /// <summary>
        /// Convenience constructor for a rectangular zone given by its top-left corner and size.
        /// </summary>
        public Zone(string name, int x, int y, int width, int height)
        {
            Name = name;
            Region = new Region(new Rectangle(x, y, width, height));
        }
    }
}
