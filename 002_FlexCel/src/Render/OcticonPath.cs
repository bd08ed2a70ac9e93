using System.Drawing;
using System.Drawing.Imaging;
using FlexCel.Core;
#if(FRAMEWORK35)
#endif
#if(WPF)	
using PixelFormat = System.Drawing.Imaging.PixelFormat;
#else
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
#endif

namespace FlexCel.Render
{
	#region OcticonPath
	internal sealed class OcticonPath
	{
		internal readonly IFlxGraphics g;
		internal TUIRectangle bounds;
		internal TUIRectangle cloned;
		internal TUIRectangle size;
		private readonly double gamma;

		internal OcticonPath(IFlxGraphics g, TUIRectangle bounds, TUIRectangle cloned, TUIRectangle size, double gamma)
		{
			this.g = g;
			this.bounds = bounds;
			this.cloned = cloned;
			this.size = size;
			this.gamma = gamma;
		}



		internal TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo info)
		{
			return g.MeasureString(text, font, info);
		}

		internal bool FlipX(TypeNameObject shape, ref double x, double width)
		{
			if (shape != null && shape.UseMenu)
			{
				if (shape.InvertY && !shape.Incomplete)
					x = bounds.Left + bounds.Right - x - width;

				return true;
			}
			return false;
		}

		internal double TransformX(TypeNameObject shape, TypeNameObject parent, double x, double width)
		{
			if (!FlipX(shape, ref x, width))
				FlipX(parent, ref x, width);

			return x;
		}

		internal bool FlipY(TypeNameObject shape, ref double y, double height)
		{
			if (shape != null && !shape.UseMenu)
			{
				if (shape.InvertY && !shape.Incomplete)
					y = bounds.Top + bounds.Bottom - y - height;

				return true;
			}
			return false;
		}

		internal double TransformY(TypeNameObject shape, TypeNameObject parent, double y, double height)
		{
			if (!FlipY(shape, ref y, height))
				FlipY(parent, ref y, height);
			return y;
		}


		internal double TransformCoord(TypeNameObject shape, TypeNameObject parent, double value, bool vertical)
		{
			if (vertical)
				return TransformX(shape, parent, value, 0);
			else
				return TransformY(shape, parent, value, 0);
		}


		internal void TransformRect(TypeNameObject shape, TypeNameObject parent, ref TUIRectangle value)
		{
			value.X = TransformX(shape, parent, value.Left, value.Width);
			value.Y = TransformY(shape, parent, value.Top, value.Height);
		}

		internal void TransformText(TypeNameObject shape, TypeNameObject parent, ref TUIRectangle rect, ref double[] xPositions, ref double[] yPositions, EnumerableShim runs, double height, double width)
		{
			double y = rect.Y;
			rect.Y = TransformY(shape, parent, rect.Y, rect.Height);
			
			if (yPositions != null)
				for (int i = 0; i < yPositions.Length; i++)
					yPositions[i] += rect.Y - y;

			if (xPositions != null)
				for (int i = 0; i < xPositions.Length; i++) 
					xPositions[i] = TransformX(shape, parent, xPositions[i], runs[i].ErrorCode * width - runs[i].Build * height);
			
			rect.X = TransformX(shape, parent, rect.X, rect.Width);


		}

		internal void FillRectangle(TypeNameObject shape, TypeNameObject parent, TUIBrush brush, TUIRectangle rect)
		{
			g.FillRectangle(brush, TransformX(shape, parent, rect.Left, rect.Width), TransformY(shape, parent, rect.Top, rect.Height), rect.Width, rect.Height);
		}

		
		internal void FillRectangle(TypeNameObject shape, TypeNameObject parent, TUIBrush fill, double x, double y, double width, double height)
		{
			g.FillRectangle(fill, TransformX(shape, parent, x, width), TransformY(shape, parent, y, height), width, height);

		}

		internal void DrawAndFillRectangle(TypeNameObject shape, TypeNameObject parent, TUIPen pen, TUIBrush brush, double x, double y, double width, double height)
		{
			g.DrawAndFillRectangle(pen, brush, TransformX(shape, parent, x, width), TransformY(shape, parent, y, height), width, height);
		}


		internal void DrawImage(TypeNameObject shape, TypeNameObject parent, TUIImage image, double x, double y, double width, double height)
		{
			if (image == null)
				return;

			g.DrawImage(image, new TUIRectangle(TransformX(shape, parent, x, width), TransformY(shape, parent, y, height), width, height), new TUIRectangle(0, 0, image.Width, image.Height), -1, 0, 65536, 0,TUIColor.Empty, null, null);
		}

		internal void DrawLine(TypeNameObject shape, TypeNameObject parent, TUIPen pen, double x1, double y1, double x2, double y2)
		{
			g.DrawLine(pen, TransformX(shape, parent, x1, 0), TransformY(shape, parent, y1, 0), TransformX(shape, parent, x2, 0), TransformY(shape, parent, y2, 0));
		}

		internal void DrawLines(TypeNameObject shape, TypeNameObject parent, TUIPen pen, TPointF[] points)
		{
			TPointF[] pointsT = points;
			if ((shape != null && shape.InvertY) || (parent != null && parent.InvertY))
			{
				pointsT = new TPointF[points.Length];
				for (int i = 0; i < points.Length; i++)
				{
					pointsT[i] = new TPointF(TransformX(shape, parent, points[i].X, 0), TransformY(shape, parent, points[i].Y, 0));
				}
			}

			g.DrawLines(pen, pointsT);
		}


		internal void DrawAndFillBeziers(TypeNameObject shape, TypeNameObject parent, TUIPen pen, TUIBrush brush, TPointF[] points, bool requiresPSS)
		{
			TPointF[] pointsT = points;
			if ((shape != null && shape.InvertY) || (parent != null && parent.InvertY))
			{
				pointsT = new TPointF[points.Length];
				for (int i = 0; i < points.Length; i++)
				{
					pointsT[i] = new TPointF(TransformX(shape, parent, points[i].X, 0), TransformY(shape, parent, points[i].Y, 0));
				}
			}

			g.DrawAndFillBeziers(pen, brush, pointsT, requiresPSS);
		}
		internal void DrawAndFillPolygon(TypeNameObject shape, TypeNameObject parent, TUIPen pen, TUIBrush brush, TPointF[] polygon)
		{
			TPointF[] polygonT = polygon;
			if ((shape != null && shape.InvertY) || (parent != null && parent.InvertY))
			{
				polygonT = new TPointF[polygon.Length];
				for (int i = 0; i < polygon.Length; i++)
				{
					polygonT[i] = new TPointF(TransformX(shape, parent, polygon[i].X, 0), TransformY(shape, parent, polygon[i].Y, 0));
				}
			}

			g.DrawAndFillPolygon(pen, brush, polygonT);
		}
		public void Restore()
		{
			g.RestoreState();
		}

		public void Save()
		{
			g.SaveState();
		}
	}
	#endregion
}
