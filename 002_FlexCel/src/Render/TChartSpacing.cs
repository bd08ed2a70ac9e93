/*
 * Provides chart layout helpers. TChartSpacing turns one base value into fixed multiples and
 * shrinks rectangles, while TAxisCanvas forwards drawing calls to an IFlxGraphics after mirroring
 * coordinates for reversed axes. Every TAxisCanvas drawing method takes two TAxisInfo values.
 * MirrorX uses the first of them that is horizontal and MirrorY the first that is vertical, and a
 * reversed axis that is not SingleLine reflects the coordinate across BoundRect. Shapes pass their
 * width or height so their far edge lands on the mirrored spot, while points and line ends pass
 * zero.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	#region TChartSpacing
	/// <summary>
	/// Each spacing property scales the stored base by a fixed factor; for example, base 2 gives
	/// Top 10, RightLabel 22, Analyze 8.6 and Left 0.
	/// </summary>
	internal readonly struct TChartSpacing
	{
		/// <summary>
		/// The constructor's angleInDegrees, and the only input of every spacing property.
		/// </summary>
		private readonly double TcpPortCmd;
		private readonly bool StringCache;

		public TChartSpacing(double angleInDegrees, bool radial)
		{
			this.TcpPortCmd = angleInDegrees;
			this.StringCache = radial;
		}

		public bool Radial { get { return StringCache; } }

		public double Top { get { return 5 * TcpPortCmd; } }
		public double RightLabel { get { return 11 * TcpPortCmd; } }
		public double EditModel { get { return 6 * TcpPortCmd; } }
		public double AutoExcludedCommands { get { return 6 * TcpPortCmd; } }
		public double SectionTest { get { return 5 * TcpPortCmd; } }
		public double Analyze { get { return 4.3 * TcpPortCmd; } }
		public double DisplayIgnoredEventsData { get { return 11 * TcpPortCmd; } }
		public double AppWhereSyntax { get { return 6.5 * TcpPortCmd; } }
		public double ShowLoggingTextType { get { return 3 * TcpPortCmd; } }
		public double ViewDeleted { get { return 6.5 * TcpPortCmd; } }
		public double DisplayIgnoredEventsIncludeScripts { get { return 1.5 * TcpPortCmd; } }
		public double Left { get { return 0 * TcpPortCmd; } }

		public static double JB0_STACK
		{
			get { return 0.8; }
		}

		/// <summary>
		/// Scales the width by difference, centers the result within the old width, keeps Y and
		/// halves the height. For example, X 0, width 100, height 40 with difference 0.8 gives X
		/// 10, width 80, height 20. circleRect itself is not changed.
		/// </summary>
		public static TUIRectangle SplitFullName(ref TUIRectangle circleRect, double difference)
		{
			var newWidth = circleRect.Width * difference;

			return new TUIRectangle(circleRect.X + circleRect.Width * (1 - difference) / 2.0, circleRect.Y, newWidth, circleRect.Height / 2.0);
		}
	}
	#endregion TChartSpacing
	#region TAxisCanvas

	[System.Diagnostics.CodeAnalysis.SuppressMessage("Roslynator", "RCS1168:Parameter name differs from base name.", Justification = "<Pending>")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1801:Remove unused parameter", Justification = "<Pending>")]
	internal sealed class TAxisCanvas
	{
		internal readonly IFlxGraphics Canvas;

		/// <summary>
		/// Reflection bounds for every mirror method; these fields are assignable, so changing
		/// BoundRect changes all later mirroring.
		/// </summary>
		internal TUIRectangle BoundRect;
		internal TUIRectangle LocalClipRect;
		internal TUIRectangle ClipRect;
		private readonly double VerticalOffset;

		#region Constructors

		internal TAxisCanvas(IFlxGraphics g, TUIRectangle boundRect, TUIRectangle localClipRectangle, TUIRectangle clipRectangle, double verticalOffset)
		{
			this.Canvas = g;
			this.BoundRect = boundRect;
			this.LocalClipRect = localClipRectangle;
			this.ClipRect = clipRectangle;

			this.VerticalOffset = verticalOffset;
		}
		#endregion

		internal TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo uiInfo)
		{
			return this.Canvas.MeasureString(text, font, uiInfo);
		}

		/// <summary>
		/// Horizontal mirror: reflects left about the center of BoundRect. The width is
		/// subtracted so the shape's far edge lands where its near edge was. For example, bounds
		/// 0..100, left 10, width 20 gives 70. Returns true when vm applies, even if nothing moved,
		/// so MirrorX then skips the second one.
		/// </summary>
		internal bool MirrorLeftByAxis(TAxisInfo vm, ref double left, double widthChange)
		{
			if (vm != null && vm.Horizontal)
			{
				if (vm.Reversed && !vm.SingleLine)
				{
					left = BoundRect.Left + BoundRect.Right - left - widthChange;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The first axis takes priority; the second is tried only when the first is null or not
		/// horizontal. For example, a vertical reversed first and a horizontal reversed second
		/// mirror X by the second.
		/// </summary>
		internal double MirrorX(TAxisInfo first, TAxisInfo second, double left, double widthChange)
		{
			if (!MirrorLeftByAxis(first, ref left, widthChange))
			{
				MirrorLeftByAxis(second, ref left, widthChange);
			}

			return left;
		}

		/// <summary>
		/// Vertical counterpart of MirrorLeftByAxis, taking the TAxisInfo values with Horizontal false.
		/// </summary>
		internal bool MirrorTopByAxis(TAxisInfo vm, ref double top, double heightChange)
		{
			if (vm != null && !vm.Horizontal)
			{
				if (vm.Reversed && !vm.SingleLine)
				{
					top = BoundRect.Top + BoundRect.Bottom - top - heightChange;
				}
				return true;
			}
			return false;
		}

		internal double MirrorY(TAxisInfo first, TAxisInfo second, double top, double heightChange)
		{
			if (!MirrorTopByAxis(first, ref top, heightChange))
			{
				MirrorTopByAxis(second, ref top, heightChange);
			}

			return top;
		}

		/// <summary>
		/// Mirrors a single value with zero size: rtlOnly true goes through MirrorX, false through
		/// MirrorY, even though the parameter is named left.
		/// </summary>
		internal double MirrorCoordinate(TAxisInfo first, TAxisInfo second, double left, bool rtlOnly)
		{
			if (rtlOnly)
			{
				return MirrorX(first, second, left, 0);
			}
			else
			{
				return MirrorY(first, second, left, 0);
			}
		}

		/// <summary>
		/// Only the origin moves; passing width and height keeps the rectangle over the mirrored
		/// area with its size unchanged.
		/// </summary>
		internal void MirrorRect(TAxisInfo first, TAxisInfo second, ref TUIRectangle localClipRect)
		{
			localClipRect.X = MirrorX(first, second, localClipRect.Left, localClipRect.Width);
			localClipRect.Y = MirrorY(first, second, localClipRect.Top, localClipRect.Height);
		}

		/// <summary>
		/// Mirrors the clip top first so the shift for effect is known, then the x positions, then
		/// the clip left.
		/// </summary>
		internal void MirrorText(TAxisInfo first, TAxisInfo second, ref TUIRectangle clipRect, ref double[] xPositions, ref double[] effect, TTextLines lines, double widthFactor, double heightFactor)
		{
			double oldTop = clipRect.Y;
			clipRect.Y = MirrorY(first, second, clipRect.Y, clipRect.Height);

			if (effect != null)
			{
				for (int t = 0; t < effect.Length; t++)
				{
					// Every entry shifts by the same amount the clip top moved, rather than being
					// reflected one by one. For example, a top going from 10 to 50 adds 40 to each
					// entry.
					effect[t] += clipRect.Y - oldTop;
				}
			}

			if (xPositions != null)
			{
				for (int i = 0; i < xPositions.Length; i++)
				{
					// Edited in place; lines must have at least as many entries as xPositions. The
					// size passed to the mirror is line width times heightFactor minus line height
					// times widthFactor.
					xPositions[i] = MirrorX(first, second, xPositions[i], lines[i].Width * heightFactor - lines[i].Height * widthFactor);
				}
			}
			clipRect.X = MirrorX(first, second, clipRect.X, clipRect.Width);
		}

		internal void FillRectangle(TAxisInfo first, TAxisInfo second, TUIBrush brush, TUIRectangle area)
		{
			// The origin is mirrored with the area's size, so a filled block on a reversed axis
			// covers the reflected span.
			Canvas.FillRectangle(brush, MirrorX(first, second, area.Left, area.Width), MirrorY(first, second, area.Top, area.Height), area.Width, area.Height);
		}

		internal void FillRectangle(TAxisInfo first, TAxisInfo second, TUIBrush brush, double left, double top, double width, double height)
		{
			Canvas.FillRectangle(brush, MirrorX(first, second, left, width), MirrorY(first, second, top, height), width, height);
		}

		internal void DrawAndFillRectangle(TAxisInfo first, TAxisInfo second, TUIPen pen, TUIBrush brush, double left, double top, double width, double height)
		{
			Canvas.DrawAndFillRectangle(pen, brush, MirrorX(first, second, left, width), MirrorY(first, second, top, height), width, height);
		}

		internal void DrawImage(TAxisInfo first, TAxisInfo second, TUIImage bmp, double left, double top, double width, double height)
		{
			// A null image draws nothing and raises no error.
			if (bmp == null)
			{
				return;
			}

			// The source rectangle covers the whole bitmap; only the destination origin is
			// mirrored.
			Canvas.DrawImage(bmp, new TUIRectangle(MirrorX(first, second, left, width), MirrorY(first, second, top, height), width, height), new TUIRectangle(0, 0, bmp.Width, bmp.Height), -1L, 0, 65536, 0, TUIColor.Empty, null, null);
		}

		internal void DrawLine(TAxisInfo first, TAxisInfo second, TUIPen pen, double xa, double ya, double xb, double yb)
		{
			// Both ends are mirrored as points with zero size.
			Canvas.DrawLine(pen, MirrorX(first, second, xa, 0), MirrorY(first, second, ya, 0), MirrorX(first, second, xb, 0), MirrorY(first, second, yb, 0));
		}

		internal void DrawLines(TAxisInfo first, TAxisInfo second, TUIPen pen, TPointF[] points)
		{
			TPointF[] newPoints = points;

			// The points are copied only when either axis is reversed, so the caller's array is
			// never altered; MirrorX and MirrorY still apply the Horizontal and SingleLine rules
			// to each point.
			if ((first != null && first.Reversed)
				|| (second != null && second.Reversed))
			{
				newPoints = new TPointF[points.Length];

				for (int t = 0; t < points.Length; t++)
				{
					newPoints[t] = new TPointF(MirrorX(first, second, points[t].X, 0), MirrorY(first, second, points[t].Y, 0));
				}
			}
			Canvas.DrawLines(pen, newPoints);
		}

		internal void DrawAndFillBeziers(TAxisInfo first, TAxisInfo second, TUIPen pen, TUIBrush brush, TPointF[] points, bool extrapolateCurve)
		{
			TPointF[] newPoints = points;

			// Same copy-on-reverse rule as DrawLines.
			if ((first != null && first.Reversed)
				|| (second != null && second.Reversed))
			{
				newPoints = new TPointF[points.Length];

				for (int t = 0; t < points.Length; t++)
				{
					newPoints[t] = new TPointF(MirrorX(first, second, points[t].X, 0), MirrorY(first, second, points[t].Y, 0));
				}
			}
			Canvas.DrawAndFillBeziers(pen, brush, newPoints, extrapolateCurve);
		}

		internal void DrawAndFillPolygon(TAxisInfo first, TAxisInfo second, TUIPen pen, TUIBrush brush, TPointF[] points)
		{
			TPointF[] newPoints = points;

			// Same copy-on-reverse rule as DrawLines.
			if ((first != null && first.Reversed)
				|| (second != null && second.Reversed))
			{
				newPoints = new TPointF[points.Length];

				for (int t = 0; t < points.Length; t++)
				{
					newPoints[t] = new TPointF(MirrorX(first, second, points[t].X, 0), MirrorY(first, second, points[t].Y, 0));
				}
			}
			Canvas.DrawAndFillPolygon(pen, brush, newPoints);
		}

		/// <summary>
		/// Must pair with an earlier SaveState on the same graphics.
		/// </summary>
		public void RestoreState()
		{
			Canvas.RestoreState();
		}

		/// <summary>
		/// Each call should be matched by a later RestoreState on this canvas.
		/// </summary>
		public void SaveState()
		{
			Canvas.SaveState();
		}
	}

	#endregion TAxisCanvas
}
