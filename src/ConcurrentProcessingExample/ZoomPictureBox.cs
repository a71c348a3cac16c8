/*
 * Turns a left-button drag over the picture into a zoom request: a press records the anchor, each
 * move while pressed rebuilds a rectangle from anchor to pointer and repaints it as a green
 * outline, and the release raises Zoomed with that rectangle. isMouseDown and isZooming carry the
 * gesture across the three mouse handlers, and a press and release without movement never raises
 * Zoomed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ConcurrentProcessingExample
{
    public class ZoomEventArgs : EventArgs
    {
        public Rectangle ZoomRectangle { get; set; }
    }

    public class ZoomPictureBox : PictureBox
    {
        // Events
        public event EventHandler<ZoomEventArgs> Zoomed;

        // Event invokes
        protected virtual void OnZoomed(Rectangle zoomRectangle)
        {
            if(Zoomed != null)
                Zoomed(this, new ZoomEventArgs() { ZoomRectangle = zoomRectangle });
        }

        // Data
        private bool isMouseDown = false;
        private Point mouseDownPoint = Point.Empty;
        private Rectangle zoomRectangle = Rectangle.Empty;
        private bool isZooming = false;

        // Event overrides
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            if(isZooming)
                pe.Graphics.DrawRectangle(Pens.Green, this.zoomRectangle);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.isMouseDown = true;
                this.mouseDownPoint = e.Location;
            }
            base.OnMouseDown(e);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            isMouseDown = false;
            if (this.isZooming)
            {
                isZooming = false;
                // isZooming is cleared first so the repaint after zooming drops the outline, and
                // MouseUp subscribers run before Zoomed handlers.
                base.OnMouseUp(e);
                OnZoomed(zoomRectangle);
            }
            else
            {
                base.OnMouseUp(e);
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {

            if (isMouseDown)
            {
                int sx = mouseDownPoint.X;
                int sy = mouseDownPoint.Y;
                int width;
                int height;
                // Normalises so the rectangle never has negative size: down at (50,40) and pointer
                // at (20,70) gives sx 20, width 30, sy 40, height 30.
                if (e.Location.X >= sx)
                {
                    width = e.Location.X - sx;
                }
                else
                {
                    sx = e.Location.X;
                    width = mouseDownPoint.X - sx;
                }
                if (e.Location.Y >= sy)
                {
                    height = e.Location.Y - sy;
                }
                else
                {
                    sy = e.Location.Y;
                    height = mouseDownPoint.Y - sy;
                }

                this.zoomRectangle = new Rectangle(
                    sx,
                    sy,
                    width,
                    height);

                this.isZooming = true;
                // Refresh repaints at once so the outline follows the pointer during the drag.
                this.Refresh();
            }

            base.OnMouseMove(e);
        }

    }
}
