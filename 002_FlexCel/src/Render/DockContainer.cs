/*
 * Draws one conditional-format icon into a rectangle. NotifyHit picks a routine by icon set. That
 * routine builds a pen and brush from the stage index, and a shape helper turns the rectangle into
 * point arrays or rectangles that it hands to the LeafCmplx128 held in pen. Stage 0 is the first
 * icon of a set. Most selectors map stage 0 to red and higher stages to yellow and then green, and
 * any stage past the listed cases falls to the last colour. Pens and brushes made here are
 * disposed as each routine returns, and the fixed integer point tables are scaled to the rectangle
 * by the Point Helpers.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Draws the icons used by conditional format icon sets.
	/// </summary>
	internal class DockContainer
	{
		/// <summary>
		/// The drawing target for every shape in this class; it is set once by the constructor and
		/// never replaced.
		/// </summary>
		private LeafCmplx128 pen;
		
		#region Public Methods
		public DockContainer(LeafCmplx128 pen) 
		{
			this.pen = pen;
		}

		/// <summary>
		/// Dispatches on the icon set; an icon value with no case draws nothing. The stage is
		/// passed unchanged, so each Draw routine decides how it maps stage numbers to colours and
		/// shapes.
		/// </summary>
		public void NotifyHit(TUIRectangle r, TCondFmtIconSet icon, int stage)
		{
		switch (icon)
		{
			case TCondFmtIconSet.Set3Arrows:
				Draw3Arrows(r, stage);
				break;

			case TCondFmtIconSet.Set3ArrowsGray:
				Draw3ArrowsGray(r, stage);
				break;
	
			case TCondFmtIconSet.Set3Flags:
				Draw3Flags(r, stage);
				break;

			case TCondFmtIconSet.Set3TrafficLights1:
				Draw3TrafficLights1(r, stage);
				break;

			case TCondFmtIconSet.Set3TrafficLights2:
				Draw3TrafficLights2(r, stage);
				break;

			case TCondFmtIconSet.Set3Signs:
				Draw3Signs(r, stage);
				break;

			case TCondFmtIconSet.Set3Symbols:
				Draw3Symbols(r, stage);
				break;

			case TCondFmtIconSet.Set3Symbols2:
				Draw3Symbols2(r, stage);
				break;

			case TCondFmtIconSet.Set4Arrows:
				Draw4Arrows(r, stage);
				break;

			case TCondFmtIconSet.Set4ArrowsGray:
				Draw4ArrowsGray(r, stage);
				break;

			case TCondFmtIconSet.Set4RedToBlack:
				Draw4RedToBlack(r, stage);
				break;
 
			case TCondFmtIconSet.Set4Rating:
				Draw4Rating(r, stage);
				break;

			case TCondFmtIconSet.Set4TrafficLights:
				Draw4TrafficLights(r, stage);
				break;

			case TCondFmtIconSet.Set5Arrows:
				Draw5Arrows(r, stage);
				break;

			case TCondFmtIconSet.Set5ArrowsGray:
				Draw5ArrowsGray(r, stage);
				break;

			case TCondFmtIconSet.Set5Rating:
				Draw5Rating(r, stage);
				break;

			case TCondFmtIconSet.Set5Quarters:
				Draw5Quarters(r, stage);
				break;

			case TCondFmtIconSet.Set3Triangles:
				Draw3Triangles(r, stage);
				break;

			case TCondFmtIconSet.Set3Stars:
				Draw3Stars(r, stage);
				break;

			case TCondFmtIconSet.Set5Boxes:
				Draw5Boxes(r, stage);
				break;
			}
		}
		#endregion
		#region Privates	
		private void Draw3Arrows(TUIRectangle r, int stage)
		{
			// Both objects are disposed when the shape call returns, so they are only valid for
			// that one call.
			using(TUIBrush b = Brush3(r, stage))
			using(TUIPen p = Pen3(stage))
				Draw3ArrowShapes(stage, p, b, r);
		}

		private void Draw3ArrowsGray(TUIRectangle r, int stage)
		{
			// The gray variants share the arrow shapes with the coloured sets; only the stage
			// picks the shape, and the colour is the same for every stage.
			using(TUIBrush b = GrayBrush(r))
			using(TUIPen p = GrayPen())
				Draw3ArrowShapes(stage, p, b, r);
		}

		private void Draw3Flags(TUIRectangle r, int stage)
		{
			using(TUIBrush b = Brush3(r, stage))
			using(TUIPen p = Pen3(stage))
				DrawFlag(p, b, r);
		}

		private void Draw3TrafficLights1(TUIRectangle r, int stage)
		{
			using(TUIBrush b = Brush3(r, stage))
			using(TUIPen p = Pen3(stage))
				DrawEllipse(p, b, r);
		}

		private void Draw3TrafficLights2(TUIRectangle r, int stage)
		{
			// Issued before the ellipse, so the ellipse is drawn after the background using the
			// same rectangle.
			DrawBackground(pen.CursorId, pen.OptionSet, r);

			using(TUIBrush b = Brush3(r, stage))
			using(TUIPen p = Pen3(stage))
				DrawEllipse(p, b, TUIRectangle.Inflate(r, -r.Width/8d, -r.Height/8d));
		}

		private void Draw3Signs(TUIRectangle r, int stage)
		{
			using(TUIBrush b = Brush3(r, stage))
			using(TUIPen p = Pen3(stage))
				DrawSign(stage, p, b, r);
		}

		private void Draw3Symbols(TUIRectangle r, int stage)
		{
			using(TUIBrush b = Brush3(r, stage))
			using(TUIPen p = Pen3(stage))
				DrawCircledSymbol(stage, p, b, r);
		}

		private void Draw3Symbols2(TUIRectangle r, int stage)
		{
			using(TUIBrush b = Brush3(r, stage))
			using(TUIPen p = Pen3(stage))
				DrawSymbol(stage, p, b, r);
		}

		private void Draw4Arrows(TUIRectangle r, int stage)
		{
			using(TUIBrush b = Brush4(r, stage))
			using(TUIPen p = Pen4(stage))
				Draw4ArrowShapes(stage, p, b, r);
		}

		private void Draw4ArrowsGray(TUIRectangle r, int stage)
		{
			using(TUIBrush b = GrayBrush(r))
			using(TUIPen p = GrayPen())
				Draw4ArrowShapes(stage, p, b, r);
		}

		private void Draw4RedToBlack(TUIRectangle r, int stage)
		{
			// The brush is solid, not a gradient, and changes per stage (black, gray, light red,
			// red); see RedToBlackBrush.
			using(TUIBrush b = RedToBlackBrush(stage))
			using(TUIPen p = RedToBlackPen(stage))
				DrawEllipse(p, b, r);
		}
			
		private void Draw4Rating(TUIRectangle r, int stage)
		{
			using(TUIPen p = RatingPen())
			using(TUIPen p2 = EmptyPen())
			using(TUIBrush b = RatingBrush(r))
			using(TUIBrush b2 = EmptyBrush())
				DrawBars(r, stage + 1, p, p2, b, b2);
		}

		private void Draw4TrafficLights(TUIRectangle r, int stage)
		{
			using(TUIBrush b = TrafficLightBrush4(r, stage))
			using(TUIPen p = TrafficLightPen4(stage))
				DrawEllipse(p, b, r);
		}

		private void Draw5Arrows(TUIRectangle r, int stage)
		{
			using(TUIBrush b = Brush5(r, stage))
			using(TUIPen p = Pen5(stage))
				Draw5ArrowShapes(stage, p, b, r);
		}

		private void Draw5ArrowsGray(TUIRectangle r, int stage)
		{
			using(TUIBrush b = GrayBrush(r))
			using(TUIPen p = GrayPen())
				Draw5ArrowShapes(stage, p, b, r);
		}
		
		private void Draw5Rating(TUIRectangle r, int stage)
		{
			using(TUIPen p = RatingPen())
			using(TUIPen p2 = EmptyPen())
			using(TUIBrush b = RatingBrush(r))
			using(TUIBrush b2 = EmptyBrush())
				DrawBars(r, stage, p, p2, b, b2);
		}

		/// <summary>
		/// Uses members of pen directly instead of creating pens and brushes, so nothing here needs
		/// disposing. Stages 1 to 3 draw a base ellipse and then a pie that starts at -π/2. The pie
		/// ends at 0, π/2 or π, so it spans π/2, π or 3π/2. Stage 4 draws a whole ellipse with
		/// OptionSet, and other stages draw nothing.
		/// </summary>
		private void Draw5Quarters(TUIRectangle r, int stage)
		{
			switch(stage)
			{
				case 0:
					DrawEllipse(pen.CursorId, pen.ExtentCount, r);
					break;
				case 1:
					DrawEllipse(pen.CursorId, pen.ExtentCount, r);
					DrawPie(pen.CursorId, pen.OptionSet, r, -Math.PI/2, 0);
					break;
				case 2:
					DrawEllipse(pen.CursorId, pen.ExtentCount, r);
					DrawPie(pen.CursorId, pen.OptionSet, r, -Math.PI/2, Math.PI/2);
					break;
				case 3:
					DrawEllipse(pen.CursorId, pen.ExtentCount, r);
					DrawPie(pen.CursorId, pen.OptionSet, r, -Math.PI/2, Math.PI);
					break;
				case 4:
					DrawEllipse(pen.CursorId, pen.OptionSet, r);
					break;
			}
		}

		private void Draw3Triangles(TUIRectangle r, int stage)
		{
			using(TUIBrush b = Brush3(r, stage))
			using(TUIPen p = Pen3(stage))
				DrawTriangleIcon(stage, p, b, r);
		}

		private void Draw3Stars(TUIRectangle r, int stage)
		{
			// Argument order matters: DrawStar takes the empty pen before the yellow pen, so p2 is
			// passed ahead of p.
			using(TUIBrush b = YellowBrush(r))
			using(TUIPen p = YellowPen())
			using(TUIPen p2 = EmptyPen())
				DrawStar(stage, p2, p, b, r);
		}

		private void Draw5Boxes(TUIRectangle r, int stage)
		{
			using(TUIPen p = RatingPen())
			using(TUIPen p2 = EmptyPen())
			using(TUIBrush b = RatingBrush(r))
			using(TUIBrush b2 = EmptyBrush())
				DrawBoxes(r, stage, p, p2, b, b2);
		}

		#region Color Helpers
		private TUIBrush BlackBrush(TUIRectangle r)
		{
			// Each gradient brush here goes from a lighter to a darker shade at -45 over r. For
			// this one the shades are (85,85,85) to black.
			return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, false);
		}

		private TUIPen BlackPen()
		{
			return CreatePen(TUIColor.FromArgb(0, 0, 0));
		}

		private TUIBrush RatingBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, false);
		}

		private TUIPen RatingPen()
		{
			return CreatePen(TUIColor.FromArgb(0, 46, 95));
		}

		private TUIPen GrayPen()
		{
			return CreatePen(TUIColor.FromArgb(64, 64, 64));
		}

		private TUIBrush GrayBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, false);
		}

		private TUIPen EmptyPen()
		{
			return CreatePen(TUIColor.FromArgb(162, 162, 162));
		}

		private TUIBrush EmptyBrush()
		{
			return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
		}
		#endregion

		#region Brush Helpers
		private TUIPen RedPen()
		{
			return CreatePen(TUIColor.FromArgb(144, 39, 27));
		}

		/// <summary>
		/// Every pen from these helpers is 0.5 wide. DrawCircledSymbol derives a pen a quarter of
		/// that width from it.
		/// </summary>
		private static TUIPen CreatePen(TUIColor color)
		{
			return TUIPen.Create(color, 0.5);
		}

		private TUIBrush RedBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, false);
		}

		private TUIPen GreenPen()
		{
			return CreatePen(TUIColor.FromArgb(35, 95, 30));
		}

		private TUIBrush GreenBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, false);
		}

		private TUIPen YellowPen()
		{
			return CreatePen(TUIColor.FromArgb(200, 175, 80));
		}

		private TUIBrush YellowBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, false);
		}
		#endregion

		#region Brush Selectors
		/// <summary>
		/// Stage 0 gives red, 1 gives yellow, and every other value, including negatives above 0's
		/// case or stages past 2, gives green.
		/// </summary>
		private TUIPen Pen3(int n)
		{
			switch (n)
			{
				case 0:
					return RedPen();
				case 1:
					return YellowPen();
				default:
					return GreenPen();
			}
		}

		private TUIBrush Brush3(TUIRectangle r, int n)
		{
			switch (n)
			{
				case 0:
					return RedBrush(r);
				case 1:
					return YellowBrush(r);
				default:
					return GreenBrush(r);
			}
		}

		/// <summary>
		/// Stages 1 and 2 both give yellow, so a four-stage set has one red, two yellow and one
		/// green.
		/// </summary>
		private TUIPen Pen4(int n)
		{
			switch (n)
			{
				case 0:
					return RedPen();
				case 1:
				case 2:
					return YellowPen();
				default:
					return GreenPen();
			}
		}

		private TUIBrush Brush4(TUIRectangle r, int n)
		{
			switch (n)
			{
				case 0:
					return RedBrush(r);
				case 1:
				case 2:
					return YellowBrush(r);
				default:
					return GreenBrush(r);
			}
		}

		/// <summary>
		/// Unlike Pen4, stage 0 is black here and red moves to stage 1.
		/// </summary>
		private TUIPen TrafficLightPen4(int n)
		{
			switch (n)
			{
				case 0:
					return BlackPen();
				case 1:
					return RedPen();
				case 2:
					return YellowPen();
				default:
					return GreenPen();
			}
		}

		private TUIBrush TrafficLightBrush4(TUIRectangle r, int n)
		{
			switch (n)
			{
				case 0:
					return BlackBrush(r);
				case 1:
					return RedBrush(r);
				case 2:
					return YellowBrush(r);
				default:
					return GreenBrush(r);
			}
		}

		/// <summary>
		/// Stages 1 to 3 share yellow, so only the first and last of five stages get red and green.
		/// </summary>
		private TUIPen Pen5(int n)
		{
			switch (n)
			{
				case 0:
					return RedPen();
				case 1:
				case 2:
				case 3:
					return YellowPen();
				default:
					return GreenPen();
			}
		}

		private TUIBrush Brush5(TUIRectangle r, int n)
		{
			switch (n)
			{
				case 0:
					return RedBrush(r);
				case 1:
				case 2:
				case 3:
					return YellowBrush(r);
				default:
					return GreenBrush(r);
			}
		}

		private TUIBrush RedToBlackBrush(int n)
		{
			switch (n)
			{
				case 0:
					return TUISolidBrush.Create(Colors.Black);
				case 1:
					return TUISolidBrush.Create(TUIColor.FromArgb(191, 191, 191));
				case 2:
					return TUISolidBrush.Create(TUIColor.FromArgb(255, 141, 137));
				default:
					return TUISolidBrush.Create(TUIColor.FromArgb(255, 0, 0));
			}
		}

		private TUIPen RedToBlackPen(int n)
		{
			return null;
		}
		#endregion

		#region Point Helpers
		/// <summary>
		/// Reads the array as x,y pairs on a square grid of size max and scales each pair to r.
		/// Example: with r at Left 10, Top 20, Width 16, Height 16 and max 8, the pair (3,5)
		/// becomes (10 + 3*16/8, 20 + 5*16/8) = (16, 30). An odd trailing value is ignored.
		/// </summary>
		private static TPointF[] ScalePoints(TUIRectangle r, int[] points, double max)
		{
			TPointF[] p = new TPointF[points.Length/2];
			for (int i = 0; i < p.Length; i++)
			{
				double h = r.Left + points[i * 2] * r.Width / max;
				p[i] = new TPointF(h, r.Top + points[i * 2 + 1] * r.Height / max);
			}
			return p;
		}

		/// <summary>
		/// Builds one half of a symmetric outline. The pairs are scaled as in ScalePoints, but when
		/// mirrorHorizontal is set x is measured back from r.Right. Example: width 32, left 0, max
		/// 32 puts x 12 at 12 unmirrored and at 20 mirrored.
		/// </summary>
		private static TPointF[] ScaleHalfPoints(TUIRectangle r, int[] points, double max, bool mirrorHorizontal)
		{
			TPointF[] p = new TPointF[points.Length/2 + 2];
			for (int i = 0; i < p.Length - 2; i++)
			{
				double h = mirrorHorizontal ? 
					r.Right - points[i * 2] * r.Width / max : 
					r.Left + points[i * 2] * r.Width / max;

				p[i] = new TPointF(h, r.Top + points[i * 2 + 1] * r.Height / max);
			}

			// Two extra points are appended: the first point again, then a point straight below it
			// at the vertical middle of r. For StarPoints the first x is 16 of 32, so the half
			// closes along the centre line.
			p[p.Length-2] = p[0];
			p[p.Length-1] = new TPointF(p[0].X, r.Top + r.Height/2);

			return p;
		}			


		/// <summary>
		/// Builds a full outline that is symmetric left-to-right from a half table. The first and
		/// last pairs must lie on the axis because they are not mirrored. With StarPoints (6 pairs)
		/// the result has 10 points: indices 0 to 5 are the scaled pairs, and indices 9 down to 6
		/// are pairs 1 to 4 mirrored. The outline walks down one side and back up the other.
		/// </summary>
		private static TPointF[] ScaleMirroredPoints(TUIRectangle r, int[] points, double max)
		{
			TPointF[] p = new TPointF[points.Length - 2];
			for (int i = 0; i < points.Length / 2; i++)
			{
				double h = r.Left + points[i * 2] * r.Width / max;
				p[i] = new TPointF(h, r.Top + points[i * 2 + 1] * r.Height / max);
			}

			for (int i = 1; i < points.Length / 2 - 1; i++)
			{
				double h = r.Right - points[i * 2] * r.Width / max;
				// Index p.Length - i puts mirrored pair 1 last, so the mirrored side runs in
				// reverse order and closes back near point 0.
				p[p.Length - i] = new TPointF(h, r.Top + points[i * 2 + 1] * r.Height / max);				
			}
			return p;
		}

		#endregion
		#region Arrows
		private void DrawArrowDown(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			pen.TestReset(p1, b1, ArrowDownPoints(r1));
		}

		/// <summary>
		/// Seven points: a shaft half the width wide down to the vertical middle, then a head the
		/// full width with its tip at the bottom centre. Shared with DrawRotatedArrow.
		/// </summary>
		private static TPointF[] ArrowDownPoints(TUIRectangle r1)
		{
			return new TPointF[] { new TPointF(r1.Left + r1.Width/4, r1.Top), 
												new TPointF(r1.Right - r1.Width/4, r1.Top), 
												new TPointF(r1.Right - r1.Width/4, r1.Top + r1.Height/2), 
												new TPointF(r1.Right, r1.Top+r1.Height/2), 
												new TPointF(r1.Left + r1.Width/2, r1.Bottom), 
												new TPointF(r1.Left, r1.Top + r1.Height/2), 
												new TPointF(r1.Left + r1.Width/4, r1.Top + r1.Height/2)};
		}

		private void DrawArrowUp(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			pen.TestReset(p1, b1, new TPointF[] { new TPointF(r1.Left + r1.Width/4, r1.Bottom), 
																		new TPointF(r1.Right - r1.Width/4, r1.Bottom), 
																		new TPointF(r1.Right - r1.Width/4, r1.Top + r1.Height/2), 
																		new TPointF(r1.Right, r1.Top+r1.Height/2), 
																		new TPointF(r1.Left + r1.Width/2, r1.Top), 
																		new TPointF(r1.Left, r1.Top + r1.Height/2), 
																		new TPointF(r1.Left + r1.Width/4, r1.Top + r1.Height/2)});
		}

		private void DrawArrowRight(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			pen.TestReset(p1, b1, new TPointF[] { new TPointF(r1.Left,r1.Top + r1.Height/4),
																		new TPointF(r1.Left, r1.Bottom - r1.Height/4), 
																		new TPointF(r1.Left + r1.Width/2, r1.Bottom - r1.Height/4),
																		new TPointF(r1.Left + r1.Width/2, r1.Bottom),
																		new TPointF(r1.Right, r1.Top + r1.Height/2), 
																		new TPointF(r1.Left + r1.Width/2, r1.Top), 
																		new TPointF(r1.Left + r1.Width/2, r1.Top + r1.Height/4)});
		}

		/// <summary>
		/// Rotates the down arrow about the centre of r by angle degrees with the standard rotation
		/// formula. With Y growing downward, -45 moves the tip (dx 0, dy H/2) to (cx + 0.707·H/2,
		/// cy + 0.707·H/2), which is down-right. -135 moves it to (cx + 0.707·H/2, cy − 0.707·H/2),
		/// which is up-right.
		/// </summary>
		private void DrawRotatedArrow(TUIPen p1, TUIBrush b1, TUIRectangle r1, double angle)
		{
			TPointF[] points = ArrowDownPoints(r1);
			double cos = Math.Cos(angle * Math.PI / 180);
			double sin = Math.Sin(angle * Math.PI / 180);
			double cx = r1.Left + r1.Width/2;
			double cy = r1.Top + r1.Height/2;

			TPointF[] rotated = new TPointF[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				double dx = points[i].X - cx;
				double dy = points[i].Y - cy;
				rotated[i] = new TPointF(cx + dx * cos - dy * sin, cy + dx * sin + dy * cos);
			}

			pen.TestReset(p1, b1, rotated);
		}

		/// <summary>
		/// Stage 0 points down, 1 points right and 2 points up; other stages draw nothing.
		/// </summary>
		private void Draw3ArrowShapes(int stage, TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			switch (stage)
			{
				case 0:
					DrawArrowDown(p1, b1, r1);
					break;

				case 1:
					DrawArrowRight(p1, b1, r1);
					break;
				
				case 2:
					DrawArrowUp(p1, b1, r1);
					break;
			}
		}

		/// <summary>
		/// Four stages: down, then the two diagonals from DrawRotatedArrow (down-right, up-right),
		/// then up.
		/// </summary>
		private void Draw4ArrowShapes(int stage, TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			switch (stage)
			{
				case 0:
					DrawArrowDown(p1, b1, r1);
					break;

				case 1:
					DrawRotatedArrow(p1, b1, r1, -45);
					break;

				case 2:
					DrawRotatedArrow(p1, b1, r1, -135);
					break;

				case 3:
					DrawArrowUp(p1, b1, r1);
					break;
			}
		}

		/// <summary>
		/// Five stages step from down through down-right, right and up-right to up.
		/// </summary>
		private void Draw5ArrowShapes(int stage, TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			switch (stage)
			{
				case 0:
					DrawArrowDown(p1, b1, r1);
					break;

				case 1:
					DrawRotatedArrow(p1, b1, r1, -45);
					break;

				case 2:
					DrawArrowRight(p1, b1, r1);
					break;

				case 3:
					DrawRotatedArrow(p1, b1, r1, -135);
					break;

				case 4:
					DrawArrowUp(p1, b1, r1);
					break;
			}
		}
		#endregion
		#region 2D Shapes
		/// <summary>
		/// Works on an eighth-of-size grid. A gray line from (1w,1h) to (2w, Bottom-h) is issued
		/// first, and then the point array goes to pen.CreateBuilder with the given pen and brush.
		/// </summary>
		private void DrawFlag(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			double w = r1.Width / 8;
			double h = r1.Height / 8;

			using(TUIPen p = GrayPen())
				pen.WrapComment(p, r1.Left + w, r1.Top + h, r1.Left + 2 * w, r1.Bottom - h);

			pen.CreateBuilder(p1, b1, new TPointF[]
			{
				new TPointF(r1.Left + w, r1.Top + h),
				new TPointF(r1.Left + 2 * w, r1.Top + h/2),
				new TPointF(r1.Left + 5 * w, r1.Top + 3 * h/2),
				new TPointF(r1.Right - 2 * w, r1.Top + 2 * h),
				new TPointF(r1.Left + 5 * w, r1.Top + 7 * h/2),
				new TPointF(r1.Left + 2 * w, r1.Top + 5 * h/2),
				new TPointF(r1.Left + 3 * w/2, r1.Top + 9 * h/2),
				new TPointF(r1.Left + 3 * w/2, r1.Top + 9 * h/2),
				new TPointF(r1.Left + 3 * w/2, r1.Top + 9 * h/2),
				new TPointF(r1.Left + w, r1.Top + h)
			});
		}

		private void DrawEllipse(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			double w = r1.Width / 2;
			double h = r1.Height / 2;

			// CharLiteral.DispatchRead receives the centre, the half width and half height, then 0
			// and an angle range of 0 to 2π. DrawPie uses the same call with a partial range.
			TPointF[] p = CharLiteral.DispatchRead(r1.Left + w, r1.Top + h, w, h, 0, 0, 2 * Math.PI);
			pen.CreateBuilder(p1, b1, p);
		}

		private void DrawPie(TUIPen p1, TUIBrush b1, TUIRectangle r1, double angle, double rightAt)
		{
			double w = r1.Width / 2;
			double h = r1.Height / 2;

			TPointF[] p = CharLiteral.DispatchRead(r1.Left + w, r1.Top + h, w, h, 0, angle, rightAt);
			// Three points are appended after the arc: its last point again, then the centre
			// twice. This needs DispatchRead to return at least one point, or p[p.Length - 4] is
			// out of range.
			Array.Resize(ref p, p.Length + 3);
			p[p.Length - 3] = p[p.Length - 4];
			p[p.Length - 2] = new TPointF(r1.Left + w, r1.Top + h);
			p[p.Length - 1] = new TPointF(r1.Left + w, r1.Top + h);

			pen.CreateBuilder(p1, b1, p);
		}

		private void DrawBackground(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			PintaCore.IsType(pen, r1, TClippingStyle.None, 0.2, b1, p1);
		}

		private void DrawTriangleUp(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			// h is the height of an equilateral triangle whose base is r.Width, and t centres it
			// vertically. Example: 16×16 gives h ≈ 13.86 and t ≈ 1.07. When the width exceeds
			// about 1.155 times the height, t goes negative and the points leave r.
			double h = r1.Width * Math.Sqrt(3) / 2;
			double t = (r1.Height - h)/2;
			pen.TestReset(p1, b1, new TPointF[] {new TPointF(r1.Left + r1.Width/2, r1.Top + t),
																		new TPointF(r1.Left, r1.Bottom - t),
																		new TPointF(r1.Right, r1.Bottom - t)});
		}

		private void DrawSmallTriangleUp(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			// The small triangles are half as tall as r is wide. Example: 16×16 gives h = 8 and t
			// = 4, so the triangle covers rows 4 to 12.
			double h = r1.Width / 2;
			double t = (r1.Height - h)/2;
			pen.TestReset(p1, b1, new TPointF[] {new TPointF(r1.Left + r1.Width/2, r1.Top + t),
																		new TPointF(r1.Left, r1.Bottom - t),
																		new TPointF(r1.Right, r1.Bottom - t)});
		}

		private void DrawSmallTriangleDown(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			double h = r1.Width / 2;
			double t = (r1.Height - h)/2;
			pen.TestReset(p1, b1, new TPointF[] {new TPointF(r1.Left + r1.Width/2, r1.Bottom - t),
																		new TPointF(r1.Left, r1.Top + t),
																		new TPointF(r1.Right, r1.Top + t)});
		}

		private void DrawDiamond(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			pen.TestReset(p1, b1, new TPointF[] { new TPointF(r1.Left + r1.Width/2, r1.Top), 
																		new TPointF(r1.Left, r1.Top + r1.Height/2), 
																		new TPointF(r1.Left + r1.Width/2, r1.Bottom), 
																		new TPointF(r1.Right, r1.Top + r1.Height/2)});
		}

		private void DrawCheck(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			pen.TestReset(p1, b1, ScalePoints(r1, CheckPoints, 8));
		}

		private void DrawExclamation(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			// Two pieces in the middle fifth-ish column from 3/8 to 5/8 of the width. A tall piece
			// covers the top 4.5/8 and a short one covers the last 2/8, leaving a gap from 4.5/8
			// to 6/8.
			pen.Repeat1(p1, b1, r1.Left + r1.Width * 3/8, r1.Top, r1.Width * 2/8, r1.Height * 4.5/8);
			pen.Repeat1(p1, b1, r1.Left + r1.Width * 3/8, r1.Top + r1.Height * 6/8, r1.Width * 2/8, r1.Height * 2/8);
		}

		private void DrawCross(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			// CrossPoints is laid out on a 16 grid and CheckPoints on an 8 grid, so the max passed
			// here must match the table used.
			pen.TestReset(p1, b1, ScalePoints(r1, CrossPoints, 16));
		}

		private void DrawSign(int n, TUIPen p1, TUIBrush b1, TUIRectangle ri)
		{
			switch (n)
			{
				case 0:
					DrawDiamond(p1, b1, ri);
					break;

				case 1:
					DrawTriangleUp(p1, b1, ri);
					break;

				case 2:
					DrawEllipse(p1, b1, ri);
					break;
			}
		}

		private void DrawCircledSymbol(int n, TUIPen p1, TUIBrush b1, TUIRectangle ri)
		{
			DrawEllipse(p1, b1, ri);
			// The inner symbol gets a white brush and a pen a quarter of the outer pen's width,
			// which is 0.125 for pens from CreatePen.
			using(TUIBrush b = TUISolidBrush.Create(Colors.White))
			using(TUIPen p = TUIPen.Create(p1.Color, p1.Width / 4))
				switch (n)
				{
					case 0:
						// The cross is inset by a sixth per side while the other symbols use an
						// eighth, so the cross sits slightly smaller inside the circle.
						DrawCross(p, b, TUIRectangle.Inflate(ri, -ri.Width/6, -ri.Height/6));
						break;

					case 1:
						DrawExclamation(p, b, TUIRectangle.Inflate(ri, -ri.Width/8, -ri.Height/8));
						break;

					case 2:
						DrawCheck(p, b, TUIRectangle.Inflate(ri, -ri.Width/8, -ri.Height/8));
						break;
				}
		}

		private void DrawSymbol(int n, TUIPen p1, TUIBrush b1, TUIRectangle ri)
		{
			switch (n)
			{
				case 0:
					// Without the circle, symbols are inset only by a sixteenth per side and drawn
					// with the stage colour directly.
					DrawCross(p1, b1, TUIRectangle.Inflate(ri, -ri.Width/16, -ri.Height/16));
					break;

				case 1:
					DrawExclamation(p1, b1, TUIRectangle.Inflate(ri, -ri.Width/16, -ri.Height/16));
					break;

				case 2:
					DrawCheck(p1, b1, TUIRectangle.Inflate(ri, -ri.Width/16, -ri.Height/16));
					break;
			}
		}

		/// <summary>
		/// Draws four bars of rising height, all sharing one bottom edge. Bar i is (i+1)/4 of the
		/// height and starts at Top + (3-i)/4, and each side has a margin of width/20. Bars with
		/// index below filled get the full pen and brush. For example, filled 2 colours the two
		/// shortest bars.
		/// </summary>
		private void DrawBars(TUIRectangle r, int filled, TUIPen fullPen, TUIPen emptyPen, TUIBrush fullBrush, TUIBrush emptyBrush)
		{
			double w = r.Width / 4;
			double margin = r.Width / 20;
			double h = r.Height / 4;
			for (int i = 0; i < 4; i++)
			{
				TUIBrush b = i < filled ? fullBrush : emptyBrush;
				TUIPen p = i < filled ? fullPen : emptyPen;
				pen.Repeat1(p, b, r.Left + w * i + margin, r.Top + (3 - i) * h, w - 2 * margin, (i + 1) * h);
			}
		}

		/// <summary>
		/// Lays four boxes in a 2×2 grid: column i % 2 and row i / 2 (integer division), so i = 3
		/// is bottom-right. Each cell is inset by a twentieth of r per side. Boxes with index below
		/// filled use the full colours.
		/// </summary>
		private void DrawBoxes(TUIRectangle r, int filled, TUIPen fullPen, TUIPen emptyPen, TUIBrush fullBrush, TUIBrush emptyBrush)
		{
			double w = r.Width / 2;
			double marginW = r.Width / 20;
			double h = r.Height / 2;
			double marginH = r.Height / 20;
			for (int i = 0; i < 4; i++)
			{
				TUIBrush b = i < filled ? fullBrush : emptyBrush;
				TUIPen p = i < filled ? fullPen : emptyPen;
				pen.Repeat1(p, b, r.Left + w * (i % 2) + marginW, r.Top + i / 2 * h + marginH, w - 2 * marginW, h - 2 * marginH);
			}
		}

		private void DrawTriangleIcon(int n, TUIPen p1, TUIBrush b1, TUIRectangle ri)
		{
			switch (n)
			{
				case 0:
					DrawSmallTriangleDown(p1, b1, ri);
					break;

				case 1:
					// The middle stage is a flat bar across the full width, 2/8 tall and starting
					// 3/8 down, so it sits centred vertically.
					pen.Repeat1(p1, b1, ri.Left, ri.Top + ri.Height * 3/8, ri.Width, ri.Height * 2/8);
					break;

				case 2:
					DrawSmallTriangleUp(p1, b1, ri);
					break;
			}
		}
		#endregion
		#region Stars
		/// <summary>
		/// Stage 0 draws the whole star in the empty pen with pen.ExtentCount. Stage 1 draws the
		/// mirrored (right) half empty and the left half in yellow. Any other stage draws the whole
		/// star in yellow.
		/// </summary>
		private void DrawStar(int n, TUIPen emptyPen, TUIPen fullPen, TUIBrush fullBrush, TUIRectangle r1)
		{
			switch (n)
			{
				case 0:
					DrawFullStar(emptyPen, pen.ExtentCount, r1);
					break;

				case 1:
					DrawHalfStar(emptyPen, pen.ExtentCount, r1, true);
					DrawHalfStar(fullPen, fullBrush, r1, false);
					break;

				default:
					DrawFullStar(fullPen, fullBrush, r1);
					break;
			}
		}

		private void DrawHalfStar(TUIPen p1, TUIBrush b1, TUIRectangle r1, bool mirrorHorizontal)
		{
			pen.TestReset(p1, b1, ScaleHalfPoints(r1, StarPoints, 32, mirrorHorizontal));
		}

		private void DrawFullStar(TUIPen p1, TUIBrush b1, TUIRectangle r1)
		{
			pen.TestReset(p1, b1, ScaleMirroredPoints(r1, StarPoints, 32));
		}
		#endregion
		#endregion

		/// <summary>
		/// Each table holds x,y pairs on the integer grid passed as max by its caller: 8 for
		/// CheckPoints, 16 for CrossPoints and 32 for StarPoints.
		/// </summary>
		private static readonly int[] CheckPoints = new int[] {0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8};
		private static readonly int[] CrossPoints = new int[] {0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8};
		/// <summary>
		/// The first and last pairs have x = 16, the centre of the 32 grid, which
		/// ScaleMirroredPoints and ScaleHalfPoints rely on to close the outline on the axis.
		/// </summary>
		private static readonly int[] StarPoints = new int[] {16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24};
	}
}
