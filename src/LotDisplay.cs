/*
 * SetData stores the lists passed in by Form1.Recalculate and repaints. ScreenPoints recomputes
 * running coordinates on every paint and every click, so drawing and hit testing always agree. The
 * control's Text is drawn at the top left.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MiscloseApp
{
	// draws a lot's lines from its start point, north up, scaled to fit; a curve as its chord
	public class LotDisplay : Control
	{
		private List<Bearing> bearList = new List<Bearing>();
		private List<double> distList = new List<double>();

		public LotDisplay()
		{
			// Double buffering paints without flicker, and ResizeRedraw refits the scale whenever
			// the control is resized.
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		public void SetData(List<Bearing> bearList, List<double> distList, List<double> arcList, List<double> radList, List<bool> arcTypeList)
		{
			// Keeps the caller's lists themselves; the arc and radius lists are not kept.
			this.bearList = bearList;
			this.distList = distList;
			Invalidate();
		}

		private PointF[] ScreenPoints()
		{
			double[] east = new double[bearList.Count + 1];
			double[] north = new double[bearList.Count + 1];
			for (int i = 0; i < bearList.Count; i++)
			{
				// Radiate writes the line's own offset into slot i + 1, and the previous point is
				// then added to make it a running coordinate; slot 0 stays at the origin.
				Calcs.Radiate(bearList[i].DValue, distList[i], ref east[i + 1], ref north[i + 1]);
				east[i + 1] += east[i];
				north[i + 1] += north[i];
			}
			// Keeps a 20-pixel margin on each side, and the smaller ratio keeps the shape
			// north-up. 1e-9 guards against zero extent. For a 50 by 100 lot in a 400 by 240
			// control, the ratios are 7.2 and 2, so the lot fills the height.
			double scale = Math.Min((Width - 40) / Math.Max(east.Max() - east.Min(), 1e-9), (Height - 40) / Math.Max(north.Max() - north.Min(), 1e-9));
			double midEast = (east.Max() + east.Min()) / 2;
			double midNorth = (north.Max() + north.Min()) / 2;
			PointF[] points = new PointF[east.Length];
			for (int i = 0; i < east.Length; i++)
			{
				// Screen y grows downward, so north is subtracted.
				points[i] = new PointF((float)(Width / 2 + (east[i] - midEast) * scale), (float)(Height / 2 - (north[i] - midNorth) * scale));
			}
			return points;
		}

		// the line within 5 pixels of pt, or -1
		public int LineAt(Point pt)
		{
			PointF[] points = ScreenPoints();
			for (int i = 0; i + 1 < points.Length; i++)
			{
				double dx = points[i + 1].X - points[i].X;
				double dy = points[i + 1].Y - points[i].Y;
				// t projects the click onto the segment, clamped to its ends. The test is a
				// 5-pixel square around the nearest point, and the first line that matches wins.
				double t = Math.Max(0, Math.Min(1, ((pt.X - points[i].X) * dx + (pt.Y - points[i].Y) * dy) / Math.Max(dx * dx + dy * dy, 1e-9)));
				if (Math.Abs(pt.X - points[i].X - t * dx) < 5 && Math.Abs(pt.Y - points[i].Y - t * dy) < 5)
				{
					return i;
				}
			}
			return -1;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.DrawString(Text, Font, Brushes.Black, 5, 5);
			// One line already gives two points, which DrawLines needs.
			if (bearList.Count > 0)
			{
				e.Graphics.DrawLines(Pens.Black, ScreenPoints());
			}
		}
	}
}
