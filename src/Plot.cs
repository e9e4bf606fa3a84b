/*
 * Draws a list of sample values as a grey line across a picture box and lets a mouse drag mark a
 * range of samples, shaded in blue. Only the y values set the drawing: sample i is drawn at x =
 * i·width/(count−1), the inverse of how a mouse x maps back to an index. A press records the index
 * under the cursor as the anchor; moves and the release stretch the selection between the anchor
 * and the current index, and the release then clears the anchor. SetSelection clamps any range
 * into the sample indexes and repaints.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EqComp
{
    /// <summary>
    /// The trace of a row drawn with GDI+; dragging the mouse across it selects a range of
    /// samples, kept as sample indexes.
    /// </summary>
    public class Plot
    {
        public PictureBox control;

        private List<PointF> points = new List<PointF>();
        private int selectionStart = 0;
        private int selectionEnd = 0;
        /// <summary>
        /// −1 while no button is held; Drag changes the selection only while this holds an index.
        /// </summary>
        private int dragStart = -1;

        public Plot(Panel parent, int width)
        {
            this.control = new PictureBox();
            this.control.Location = new Point(0, 0);
            this.control.Size = new Size(width, parent.Height);
            this.control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.control.BackColor = Style.DarkColor;
            this.control.Paint += this.Draw;
            // Registered before any other MouseUp handler, so the selection is finished when
            // those read it.
            this.control.MouseDown += (s, e) => { this.dragStart = this.IndexAt(e.X); this.Drag(e.X); };
            this.control.MouseMove += (s, e) => this.Drag(e.X);
            this.control.MouseUp += (s, e) => { this.Drag(e.X); this.dragStart = -1; };
            parent.Controls.Add(this.control);
        }

        public void AddXY(double x, double y)
        {
            this.points.Add(new PointF((float)x, (float)y));
        }

        public void ResetXY()
        {
            this.points.Clear();
            this.control.Invalidate();
        }

        public void SetSelection(int start, int end)
        {
            // With no samples Count−1 is −1, so both ends become 0. Example: 400 samples and (−5,
            // 900) become (0, 399); the end is never below the start.
            this.selectionStart = Math.Max(0, Math.Min(start, this.points.Count - 1));
            this.selectionEnd = Math.Max(this.selectionStart, Math.Min(end, this.points.Count - 1));
            this.control.Invalidate();
        }

        public int GetSelectionStart()
        {
            return this.selectionStart;
        }

        public int GetSelectionEnd()
        {
            return this.selectionEnd;
        }

        private void Drag(int x)
        {
            if (this.dragStart >= 0)
            {
                int i = this.IndexAt(x);
                this.SetSelection(Math.Min(this.dragStart, i), Math.Max(this.dragStart, i));
            }
        }

        private int IndexAt(int x)
        {
            // Nearest sample to a pixel: with 401 samples on 400 pixels, x = 100 gives index 100.
            // Out-of-range results are clamped later by SetSelection.
            return (int)Math.Round((double)x * (this.points.Count - 1) / this.control.Width);
        }

        private float PixelX(int i)
        {
            // Max keeps the divisor at least 1 when there is one sample or none.
            return (float)i * this.control.Width / Math.Max(1, this.points.Count - 1);
        }

        private void Draw(object sender, PaintEventArgs e)
        {
            if (this.points.Count < 2)
            {
                return;
            }
            // Scaled by the largest absolute y but by no less than 1, so a flat zero trace does
            // not divide by zero and traces peaking under 1 are not stretched.
            float MAX = Math.Max(1, this.points.Max(p => Math.Abs(p.Y)));
            float HALF = this.control.Height / 2f;
            using (Brush SHADE = new SolidBrush(Color.FromArgb(80, Style.DodgerBlue)))
            {
                e.Graphics.FillRectangle(SHADE, PixelX(this.selectionStart), 0, PixelX(this.selectionEnd) - PixelX(this.selectionStart), this.control.Height);
            }
            // Positive values go up from the middle line; the largest peak reaches the top or
            // bottom edge.
            e.Graphics.DrawLines(Pens.LightGray, this.points.Select((p, i) => new PointF(PixelX(i), HALF - p.Y / MAX * HALF)).ToArray());
        }
    }
}
