/*
 * Draws the icons of conditional-format icon sets as vector shapes on an IFlxGraphics canvas.
 * IgnoreProperty uses the TCondFmtIconSet value to pick a per-set method. That method creates the
 * pen and brush for the icon index, passes them with the target rectangle to a shape routine, and
 * disposes them afterwards. Shape routines build point arrays in the rectangle's coordinates,
 * either directly, by scaling the static grid tables, or by rotating the down-arrow outline. They
 * then hand those points to the canvas polygon, rectangle, line or Bezier calls. The canvas and
 * zoom given to the constructor are shared by every call, and zoom only affects pen widths.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds no per-icon state, so one instance can draw any number of icons on the same canvas at
	/// the same zoom.
	/// </summary>
	internal class CaseStatement
	{
		/// <summary>
		/// Flat list of x,y pairs on an 8-unit grid, turned into a polygon by ScalePoints for
		/// DrawCheckMark.
		/// </summary>
		static readonly int[] CheckMarkPoints = new int[] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
		/// <summary>
		/// Flat list of x,y pairs on a 16-unit grid, scaled by ScalePoints for DrawCross.
		/// </summary>
		static readonly int[] CrossPoints = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
		/// <summary>
		/// Flat list of x,y pairs on a 32-unit grid. It is used as one half of the star outline:
		/// GetStarPoints mirrors it to complete the shape, and GetHalfStarPoints closes it on its
		/// own.
		/// </summary>
		static readonly int[] StarPoints = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };

		/// <summary>
		/// Every shape is drawn on this canvas; its BrushesWhite and BrushesBlack are used directly
		/// and are never disposed here.
		/// </summary>
		IFlxGraphics Canvas;
		/// <summary>
		/// Multiplies pen widths only, so outlines keep their on-screen thickness; geometry comes
		/// solely from the rectangle passed in.
		/// </summary>
		double Zoom;
		
		public CaseStatement(IFlxGraphics aCanvas, double aZoom)
		{
			Canvas = aCanvas;
			Zoom = aZoom;
		}

		/// <summary>
		/// Entry point for drawing one icon into rect, where iconIndex is the icon's 0-based
		/// position within the set. Indexes outside a shape's switch draw nothing, but the color
		/// pickers still return a color for them.
		/// </summary>
		public void IgnoreProperty(TUIRectangle rect, TCondFmtIconSet iconSet, int iconIndex)
		{
			switch (iconSet)
			{
				case TCondFmtIconSet.Set3Arrows:
					DrawArrows3(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set3ArrowsGray:
					DrawArrows3Gray(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set3Flags:
					DrawFlags3(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set3TrafficLights1:
					DrawTrafficLights3(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set3TrafficLights2:
					DrawTrafficLights3Rimmed(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set3Signs:
					DrawSigns3(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set3Symbols:
					DrawSymbols3(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set3Symbols2:
					DrawSymbols3Uncircled(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set4Arrows:
					DrawArrows4(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set4ArrowsGray:
					DrawArrows4Gray(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set4RedToBlack:
					DrawRedToBlack4(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set4Rating:
					DrawRating4(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set4TrafficLights:
					DrawTrafficLights4(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set5Arrows:
					DrawArrows5(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set5ArrowsGray:
					DrawArrows5Gray(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set5Rating:
					DrawRating5(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set5Quarters:
					DrawQuarters5(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set3Triangles:
					DrawTriangles3(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set3Stars:
					DrawStars3(rect, iconIndex);
					break;

				case TCondFmtIconSet.Set5Boxes:
					DrawBoxes5(rect, iconIndex);
					break;

				// An unknown set trips the assertion in debug builds and draws nothing otherwise.
				default:
					System.Diagnostics.Debug.Assert(false);
					break;

			}

		}

		#region Methods
		/// <summary>
		/// Uses red, yellow and green for indexes 0, 1 and 2; DrawArrow3 maps the same indexes to
		/// down, right and up arrows.
		/// </summary>
		private void DrawArrows3(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GetBrush3(rect, index))
			using (TUIPen pen = GetPen3(index))
			{
				DrawArrow3(index, pen, bgBr, rect);
			}
		}

		/// <summary>
		/// Same shapes as DrawArrows3, but every index gets the one gray pen and brush.
		/// </summary>
		private void DrawArrows3Gray(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GrayBrush(rect))
			using (TUIPen pen = GrayPen())
			{
				DrawArrow3(index, pen, bgBr, rect);
			}
		}

		private void DrawFlags3(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GetBrush3(rect, index))
			using (TUIPen pen = GetPen3(index))
			{
				DrawFlag(pen, bgBr, rect);
			}
		}

		private void DrawTrafficLights3(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GetBrush3(rect, index))
			using (TUIPen pen = GetPen3(index))
			{
				DrawCircle(pen, bgBr, rect);
			}
		}
		
		/// <summary>
		/// Paints the black rim first and then the colored light on top, because the reverse order
		/// would hide the light.
		/// </summary>
		private void DrawTrafficLights3Rimmed(TUIRectangle rect, int index)
		{
			using (TUIPen pen = TUIPen.Create(Colors.Black, 1 * Zoom))
				DrawRimmedBackground(pen, Canvas.BrushesBlack, rect);

			using (TUIBrush bgBr = GetBrush3(rect, index))
			using (TUIPen pen = GetPen3(index))
			{
				// Negative inflate amounts shrink the rect by an eighth of its size on each side.
				// A 16x16 rect becomes 12x12, centered inside the rim.
				DrawCircle(pen, bgBr, TUIRectangle.Inflate(rect, -rect.Width / 8, -rect.Height / 8));
			}
		}
		
		private void DrawSigns3(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GetBrush3(rect, index))
			using (TUIPen pen = GetPen3(index))
			{
				DrawSign3(index, pen, bgBr, rect);
			}
		}

		private void DrawSymbols3(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GetBrush3(rect, index))
			using (TUIPen pen = GetPen3(index))
			{
				DrawCircledSymbol3(index, pen, bgBr, rect);
			}
		}

		private void DrawSymbols3Uncircled(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GetBrush3(rect, index))
			using (TUIPen pen = GetPen3(index))
			{
				DrawSymbol3(index, pen, bgBr, rect);
			}
		}

		private void DrawArrows4(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GetBrush4(rect, index))
			using (TUIPen pen = GetPen4(index))
			{
				DrawArrow4(index, pen, bgBr, rect);
			}
		}

		private void DrawArrows4Gray(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GrayBrush(rect))
			using (TUIPen pen = GrayPen())
			{
				DrawArrow4(index, pen, bgBr, rect);
			}
		}

		private void DrawRedToBlack4(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GetRedToBlackBrush(index))
			using (TUIPen pen = GetRedToBlackPen(index))
			{
				DrawCircle(pen, bgBr, rect);
			}
		}

		/// <summary>
		/// Passes index + 1, so index 0 already fills one of the four bars and index 3 fills all of
		/// them.
		/// </summary>
		private void DrawRating4(TUIRectangle rect, int index)
		{
			using (TUIPen penb = BluePen())
			using (TUIPen penw = LightGrayPen())
			using (TUIBrush brb = BlueBrush(rect))
			using (TUIBrush brw = LightGrayBrush())
			{
				DrawBars(rect, index + 1, penb, penw, brb, brw);
			}
		}

		private void DrawTrafficLights4(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GetTrafficBrush4(rect, index))
			using (TUIPen pen = GetTrafficPen4(index))
			{
				DrawCircle(pen, bgBr, rect);
			}
		}

		private void DrawArrows5(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GetBrush5(rect, index))
			using (TUIPen pen = GetPen5(index))
			{
				DrawArrow5(index, pen, bgBr, rect);
			}
		}

		private void DrawArrows5Gray(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GrayBrush(rect))
			using (TUIPen pen = GrayPen())
			{
				DrawArrow5(index, pen, bgBr, rect);
			}
		}

		/// <summary>
		/// Passes index unchanged, so index 0 shows four empty bars and index 4 fills all four.
		/// </summary>
		private void DrawRating5(TUIRectangle rect, int index)
		{
			using (TUIPen penb = BluePen())
			using (TUIPen penw = LightGrayPen())
			using (TUIBrush brb = BlueBrush(rect))
			using (TUIBrush brw = LightGrayBrush())
			{
				DrawBars(rect, index, penb, penw, brb, brw);
			}
		}

		/// <summary>
		/// Index 0 is an empty white circle and index 4 is a solid black one. Indexes 1 to 3 add a
		/// black pie a quarter, a half and three quarters of a turn wide, all starting at -π/2.
		/// </summary>
		private void DrawQuarters5(TUIRectangle rect, int index)
		{
			using (TUIPen pen = TUIPen.Create(Colors.Black, 1 * Zoom))
			{
				switch (index)
				{
					case 0:
						DrawCircle(pen, Canvas.BrushesWhite, rect);
						break;

					case 1:
						DrawCircle(pen, Canvas.BrushesWhite, rect);
						// The pie has no outline pen, so only the circle's 1*Zoom black outline is
						// visible.
						DrawPie(null, Canvas.BrushesBlack, rect, -Math.PI / 2, 0);
						break;

					case 2:
						DrawCircle(pen, Canvas.BrushesWhite, rect);
						DrawPie(null, Canvas.BrushesBlack, rect, -Math.PI / 2, Math.PI / 2);
						break;

					case 3:
						DrawCircle(pen, Canvas.BrushesWhite, rect);
						DrawPie(null, Canvas.BrushesBlack, rect, -Math.PI / 2, Math.PI);
						break;

					case 4:
						DrawCircle(pen, Canvas.BrushesBlack, rect);
						break;

				}
			}
		}

		private void DrawTriangles3(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = GetBrush3(rect, index))
			using (TUIPen pen = GetPen3(index))
			{
				DrawTriangle3(index, pen, bgBr, rect);
			}
		}

		/// <summary>
		/// The empty pen is light gray and the filled pen is yellow; both are handed to DrawStar3,
		/// which chooses per index.
		/// </summary>
		private void DrawStars3(TUIRectangle rect, int index)
		{
			using (TUIBrush bgBr = YellowBrush(rect))
			using (TUIPen penb = YellowPen())
			using (TUIPen penw = LightGrayPen())
			{
				DrawStar3(index, penw, penb, bgBr, rect);
			}
		}

		/// <summary>
		/// Index counts the filled boxes of a 2x2 grid, from 0 (none) to 4 (all).
		/// </summary>
		private void DrawBoxes5(TUIRectangle rect, int index)
		{
			using (TUIPen penb = BluePen())
			using (TUIPen penw = LightGrayPen())
			using (TUIBrush brb = BlueBrush(rect))
			using (TUIBrush brw = LightGrayBrush())
			{
				DrawBoxes(rect, index, penb, penw, brb, brw);
			}
		}

		private TUIBrush BlackBrush(TUIRectangle rect)
		{
			// Each gradient brush is built for the given rect, so a brush made for one icon should
			// not be reused for a different rectangle.
			return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, true);
		}

		private TUIPen BlackPen()
		{
			return CreatePen(TUIColor.FromArgb(0, 0, 0));
		}

		private TUIBrush BlueBrush(TUIRectangle rect)
		{
			return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, true);
		}

		private TUIPen BluePen()
		{
			return CreatePen(TUIColor.FromArgb(0, 46, 95));
		}

		private TUIPen GrayPen()
		{
			return CreatePen(TUIColor.FromArgb(64, 64, 64));
		}

		private TUIBrush GrayBrush(TUIRectangle rect)
		{
			return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, true);
		}

		private TUIPen LightGrayPen()
		{
			return CreatePen(TUIColor.FromArgb(162, 162, 162));
		}

		private TUIBrush LightGrayBrush()
		{
			return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
		}

		private TUIPen RedPen()
		{
			return CreatePen(TUIColor.FromArgb(144, 39, 27));
		}

		/// <summary>
		/// All colored outline pens share a width of half a unit scaled by Zoom; only the rim and
		/// quarter pens use a full unit.
		/// </summary>
		private TUIPen CreatePen(TUIColor color)
		{
			return TUIPen.Create(color, 0.5 * Zoom);
		}

		private TUIBrush RedBrush(TUIRectangle rect)
		{
			return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, true);
		}

		private TUIPen GreenPen()
		{
			return CreatePen(TUIColor.FromArgb(35, 95, 30));
		}

		private TUIBrush GreenBrush(TUIRectangle rect)
		{
			return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, true);
		}

		private TUIPen YellowPen()
		{
			return CreatePen(TUIColor.FromArgb(200, 175, 80));
		}

		private TUIBrush YellowBrush(TUIRectangle rect)
		{
			return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, true);
		}

		/// <summary>
		/// Index 0 is red and 1 is yellow; anything else, including negative or too-large indexes,
		/// falls to green.
		/// </summary>
		private TUIPen GetPen3(int index)
		{
			switch (index)
			{
				case 0:
					return RedPen();

				case 1:
					return YellowPen();

				default:
					return GreenPen();
			}
		}

		private TUIBrush GetBrush3(TUIRectangle rect, int index)
		{
			switch (index)
			{
				case 0:
					return RedBrush(rect);

				case 1:
					return YellowBrush(rect);

				default:
					return GreenBrush(rect);
			}
		}

		/// <summary>
		/// For four-icon sets, indexes 1 and 2 share yellow and only 3 or above is green.
		/// </summary>
		private TUIPen GetPen4(int index)
		{
			switch (index)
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

		private TUIBrush GetBrush4(TUIRectangle rect, int index)
		{
			switch (index)
			{
				case 0:
					return RedBrush(rect);

				case 1:
				case 2:
					return YellowBrush(rect);

				default:
					return GreenBrush(rect);
			}
		}

		/// <summary>
		/// Unlike GetPen4, this maps each of the four indexes to its own color: black, red, yellow,
		/// then green.
		/// </summary>
		private TUIPen GetTrafficPen4(int index)
		{
			switch (index)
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

		private TUIBrush GetTrafficBrush4(TUIRectangle rect, int index)
		{
			switch (index)
			{
				case 0:
					return BlackBrush(rect);

				case 1:
					return RedBrush(rect);

				case 2:
					return YellowBrush(rect);

				default:
					return GreenBrush(rect);
			}
		}

		/// <summary>
		/// For five-icon sets, only index 0 is red and only 4 or above is green; the three middle
		/// indexes are all yellow.
		/// </summary>
		private TUIPen GetPen5(int index)
		{
			switch (index)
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

		private TUIBrush GetBrush5(TUIRectangle rect, int index)
		{
			switch (index)
			{
				case 0:
					return RedBrush(rect);

				case 1:
				case 2:
				case 3:
					return YellowBrush(rect);

				default:
					return GreenBrush(rect);
			}
		}

		/// <summary>
		/// Solid colors without gradients, running from black at index 0 through gray and light red
		/// to full red for index 3 and beyond.
		/// </summary>
		private TUIBrush GetRedToBlackBrush(int index)
		{
			switch (index)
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

		private TUIPen GetRedToBlackPen(int index)
		{
			return null;
		}

		/// <summary>
		/// Converts grid units to rect coordinates. For example, with rect.Left 10, Width 16 and
		/// gridSize 8, an x of 8 becomes 10 + 8*16/8 = 26. A trailing unpaired value in coords
		/// would be ignored.
		/// </summary>
		private static TPointF[] ScalePoints(TUIRectangle rect, int[] coords, double gridSize)
		{
			TPointF[] pts = new TPointF[coords.Length / 2];
			for (int i = 0; i < pts.Length; i++)
			{
				double x = rect.Left + coords[i * 2] * rect.Width / gridSize;
				pts[i] = new TPointF(x, rect.Top + coords[i * 2 + 1] * rect.Height / gridSize);
			}
			return pts;
		}

		/// <summary>
		/// Builds one half of the star. The outline is followed by a repeat of its first point and
		/// then a point straight below or above it at the vertical middle, which closes the half
		/// along that x. With mirrored set, x is measured from the right edge.
		/// </summary>
		private static TPointF[] GetHalfStarPoints(TUIRectangle rect, int[] coords, double gridSize, bool mirrored)
		{
			// Two extra slots hold the closing points, so StarPoints' 6 pairs give 8 points.
			TPointF[] pts = new TPointF[coords.Length / 2 + 2];
			for (int i = 0; i < pts.Length - 2; i++)
			{
				double x = mirrored ? rect.Right - coords[i * 2] * rect.Width / gridSize : rect.Left + coords[i * 2] * rect.Width / gridSize;
				pts[i] = new TPointF(x, rect.Top + coords[i * 2 + 1] * rect.Height / gridSize);
			}

			pts[pts.Length - 2] = pts[0];
			pts[pts.Length - 1] = new TPointF(pts[0].X, rect.Top + rect.Height / 2);

			return pts;
		}

		/// <summary>
		/// Builds a full outline from one half. The first loop places every pair from the left
		/// edge, and the second loop adds the mirrored copies in reverse order at the end of the
		/// array. This makes the path go down one side and back up the other.
		/// </summary>
		private static TPointF[] GetStarPoints(TUIRectangle rect, int[] coords, double gridSize)
		{
			// With n pairs this holds 2n - 2 points: all n pairs plus n - 2 mirrored ones. The
			// first and last pairs get no mirror copy.
			TPointF[] pts = new TPointF[coords.Length - 2];
			for (int i = 0; i < coords.Length / 2; i++)
			{
				double x = rect.Left + coords[i * 2] * rect.Width / gridSize;
				pts[i] = new TPointF(x, rect.Top + coords[i * 2 + 1] * rect.Height / gridSize);
			}

			// Example with 6 pairs: i = 1..4 writes pts[9]..pts[6], so the mirror of pair 1 sits
			// last and the mirror of pair 4 follows pair 5.
			for (int i = 1; i < coords.Length / 2 - 1; i++)
			{
				double x = rect.Right - coords[i * 2] * rect.Width / gridSize;
				pts[pts.Length - i] = new TPointF(x, rect.Top + coords[i * 2 + 1] * rect.Height / gridSize);
			}

			return pts;
		}

		private void DrawArrowDown(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			Canvas.DrawAndFillPolygon(pen, brush, GetArrowDownPoints(rect));

		}

		/// <summary>
		/// Seven-point down arrow: a shaft over the middle half of the width from the top to
		/// mid-height, then a head spanning the full width down to the bottom center.
		/// DrawRotatedArrow reuses these points.
		/// </summary>
		private static TPointF[] GetArrowDownPoints(TUIRectangle rect)
		{
			return new TPointF[] 
			{
				new TPointF(rect.Left + rect.Width/4, rect.Top),
				new TPointF(rect.Right - rect.Width/4, rect.Top),
				new TPointF(rect.Right - rect.Width/4, rect.Top + rect.Height/2),
				new TPointF(rect.Right, rect.Top + rect.Height/2),
				new TPointF(rect.Left + rect.Width/2, rect.Bottom),
				new TPointF(rect.Left, rect.Top + rect.Height/2),
				new TPointF(rect.Left + rect.Width/4, rect.Top + rect.Height/2),
			};
		}

		private void DrawArrowUp(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			Canvas.DrawAndFillPolygon(pen, brush, 
				new TPointF[] 
				{
					new TPointF(rect.Left + rect.Width/4, rect.Bottom),
					new TPointF(rect.Right - rect.Width/4, rect.Bottom),
					new TPointF(rect.Right - rect.Width/4, rect.Top + rect.Height/2),
					new TPointF(rect.Right, rect.Top + rect.Height/2),
					new TPointF(rect.Left + rect.Width/2, rect.Top),
					new TPointF(rect.Left, rect.Top + rect.Height/2),
					new TPointF(rect.Left + rect.Width/4, rect.Top + rect.Height/2),
				});
		}

		private void DrawArrowRight(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			Canvas.DrawAndFillPolygon(pen, brush,
				new TPointF[] 
				{
					new TPointF(rect.Left, rect.Top + rect.Height/4),
					new TPointF(rect.Left, rect.Bottom - rect.Height/4),
					new TPointF(rect.Left + rect.Width/2, rect.Bottom - rect.Height/4),
					new TPointF(rect.Left + rect.Width/2, rect.Bottom),
					new TPointF(rect.Right, rect.Top + rect.Height/2),
					new TPointF(rect.Left + rect.Width/2, rect.Top),
					new TPointF(rect.Left + rect.Width/2, rect.Top + rect.Height/4),
				});
		}

		/// <summary>
		/// Rotates the down-arrow outline by angle degrees around the rect center with the standard
		/// rotation formula. Because y grows downwards, -45 turns the tip from straight down to
		/// down-right, and -135 turns it to up-right.
		/// </summary>
		private void DrawRotatedArrow(TUIPen pen, TUIBrush brush, TUIRectangle rect, double angle)
		{

			var pts = GetArrowDownPoints(rect);
			double ta = Math.Cos(angle * Math.PI / 180);
			double ti = Math.Sin(angle * Math.PI / 180);
			double cx = rect.Left + rect.Width / 2;
			double cy = rect.Top + rect.Height / 2;
			TPointF[] pts2 = new TPointF[pts.Length];

			for (int i = 0; i < pts.Length; i++)
			{
				double x = pts[i].X; double y = pts[i].Y;
				x -= cx; y -= cy;
				// Example: the tip is at (0, h/2) from the center; with angle -45 it moves to
				// (0.707*h/2, 0.707*h/2), that is, down and right.
				pts2[i] = new TPointF(cx + x * ta - y * ti, cy + x * ti + y * ta);
			}

			Canvas.DrawAndFillPolygon(pen, brush, pts2);
		}

		private void DrawArrow3(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					DrawArrowDown(pen, brush, rect);
					break;

				case 1:
					DrawArrowRight(pen, brush, rect);
					break;

				case 2:
					DrawArrowUp(pen, brush, rect);
					break;

			}

		}

		/// <summary>
		/// Orders four arrows from pointing down, through diagonal down-right and diagonal
		/// up-right, to pointing up.
		/// </summary>
		private void DrawArrow4(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					DrawArrowDown(pen, brush, rect);
					break;

				case 1:
					DrawRotatedArrow(pen, brush, rect, -45);
					break;

				case 2:
					DrawRotatedArrow(pen, brush, rect, -135);
					break;

				case 3:
					DrawArrowUp(pen, brush, rect);
					break;

			}

		}

		/// <summary>
		/// Same order as DrawArrow4, with the right arrow inserted as the middle index 2.
		/// </summary>
		private void DrawArrow5(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					DrawArrowDown(pen, brush, rect);
					break;

				case 1:
					DrawRotatedArrow(pen, brush, rect, -45);
					break;

				case 2:
					DrawArrowRight(pen, brush, rect);
					break;

				case 3:
					DrawRotatedArrow(pen, brush, rect, -135);
					break;

				case 4:
					DrawArrowUp(pen, brush, rect);
					break;

			}

		}

		/// <summary>
		/// Works on an 8x8 grid of the rect: dx and dy are one cell each.
		/// </summary>
		private void DrawFlag(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			double dx = rect.Width / 8;
			double dy = rect.Height / 8;

			// The slanted gray pole goes first so the flag cloth drawn next covers its top.
			using (var rp = GrayPen())
				Canvas.DrawLine(rp, rect.Left + dx, rect.Top + dy,
													rect.Left + 2 * dx, rect.Bottom - dy);

			// Ten points make one start point and three cubic segments. In the last segment both
			// control points equal the previous end point, so it is a straight line back to the
			// pole top.
			Canvas.DrawAndFillBeziers(pen, brush,
				new TPointF[] 
				{
				new TPointF(rect.Left + dx, rect.Top + dy),
				new TPointF(rect.Left + 2 * dx, rect.Top + dy/2),
				new TPointF(rect.Left + 5 * dx, rect.Top + 3 * dy/2),
				new TPointF(rect.Right - 2 * dx, rect.Top + 2 * dy),
				new TPointF(rect.Left + 5 * dx, rect.Top + 7 * dy/2),
				new TPointF(rect.Left + 2 * dx, rect.Top + 5 * dy/2),
				new TPointF(rect.Left + 3 * dx/2, rect.Top + 9 * dy/2),
				new TPointF(rect.Left + 3 * dx/2, rect.Top + 9 * dy/2),
				new TPointF(rect.Left + 3 * dx/2, rect.Top + 9 * dy/2),
				new TPointF(rect.Left + dx, rect.Top + dy)
				}, true);

		}

		/// <summary>
		/// Passes the center, both radii and a full 0 to 2π sweep to PerfUtils.StartNewNode, then
		/// draws the returned points as closed Beziers; a non-square rect yields an ellipse.
		/// </summary>
		private void DrawCircle(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			double rx = rect.Width / 2;
			double ry = rect.Height / 2;

			TPointF[] pts = PerfUtils.StartNewNode(rect.Left + rx, rect.Top + ry, rx, ry, 0, 0, 2 * Math.PI);
			Canvas.DrawAndFillBeziers(pen, brush, pts, true);
		}

		private void DrawPie(TUIPen pen, TUIBrush brush, TUIRectangle rect, double startAngle, double endAngle)
		{

			double rx = rect.Width / 2;
			double ry = rect.Height / 2;

			TPointF[] pts = PerfUtils.StartNewNode(rect.Left + rx, rect.Top + ry, rx, ry, 0, startAngle, endAngle);

			// Adds one more three-point segment after the arc. Its first control point equals the
			// arc end and the other two are the center, so it is a straight edge to the center;
			// closing the path then draws the second radius.
			Array.Resize<TPointF>(ref pts, pts.Length + 3);
			pts[pts.Length - 3] = pts[pts.Length - 4];
			pts[pts.Length - 2] = new TPointF(rect.Left + rx, rect.Top + ry);
			pts[pts.Length - 1] = new TPointF(rect.Left + rx, rect.Top + ry);
			Canvas.DrawAndFillBeziers(pen, brush, pts, true);

		}

		/// <summary>
		/// The 0.2 argument and the clipping style are passed through to BusyLock.GetLines5
		/// unchanged.
		/// </summary>
		private void DrawRimmedBackground(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			BusyLock.GetLines5(Canvas, rect, TClippingStyle.None, 0.2, brush, pen);
		}

		/// <summary>
		/// Equilateral triangle: its height is width*√3/2, centered vertically. For a 16x16 rect,
		/// ly ≈ 13.86 and diff ≈ 1.07. A rect shorter than ly gives a negative diff, and the
		/// triangle then extends above and below it.
		/// </summary>
		private void DrawTriangleUp(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			double ly = rect.Width * Math.Sqrt(3) / 2;
			double diff = (rect.Height - ly) / 2;

			Canvas.DrawAndFillPolygon(pen, brush,
				new TPointF[] 
				{
					new TPointF(rect.Left + rect.Width / 2, rect.Top + diff),
					new TPointF(rect.Left, rect.Bottom - diff),
					new TPointF(rect.Right, rect.Bottom - diff),
				});
		}

		/// <summary>
		/// Flatter triangle whose height is half the width. For a 16x16 rect, diff is 4, so it
		/// spans from Top+4 to Bottom-4.
		/// </summary>
		private void DrawSmallTriangleUp(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			double ly = rect.Width / 2;
			double diff = (rect.Height - ly) / 2;

			Canvas.DrawAndFillPolygon(pen, brush,
				new TPointF[] 
				{
					new TPointF(rect.Left + rect.Width / 2, rect.Top + diff),
					new TPointF(rect.Left, rect.Bottom - diff),
					new TPointF(rect.Right, rect.Bottom - diff),
				});
		}


		private void DrawSmallTriangleDown(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			double ly = rect.Width / 2;
			double diff = (rect.Height - ly) / 2;

			Canvas.DrawAndFillPolygon(pen, brush,
				new TPointF[] 
				{
					new TPointF(rect.Left + rect.Width / 2, rect.Bottom - diff),
					new TPointF(rect.Left, rect.Top + diff),
					new TPointF(rect.Right, rect.Top + diff),
				});
		}

		/// <summary>
		/// Corners touch the midpoints of the four rect edges.
		/// </summary>
		private void DrawDiamond(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			Canvas.DrawAndFillPolygon(pen, brush,
				new TPointF[] 
				{
					new TPointF(rect.Left + rect.Width / 2, rect.Top),
					new TPointF(rect.Left , rect.Top + rect.Height / 2),
					new TPointF(rect.Left + rect.Width / 2, rect.Bottom),
					new TPointF(rect.Right , rect.Top + rect.Height / 2),
				});
		}

		private void DrawCheckMark(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			Canvas.DrawAndFillPolygon(pen, brush, ScalePoints(rect, CheckMarkPoints, 8));
		}

		/// <summary>
		/// Splits the height into eighths: a bar 2/8 wide and 4.5/8 tall at the top, then a
		/// square-ish dot in the bottom 2/8, leaving a gap from 4.5/8 to 6/8.
		/// </summary>
		private void DrawExclamation(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			Canvas.DrawAndFillRectangle(pen, brush,
					rect.Left + rect.Width * 3 / 8, rect.Top,
					rect.Width * 2 / 8, rect.Height * 4.5 / 8);

			Canvas.DrawAndFillRectangle(pen, brush,
					rect.Left + rect.Width * 3 / 8, rect.Top +rect.Height * 6 / 8,
					rect.Width * 2 / 8, rect.Height * 2 / 8);
		}

		private void DrawCross(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			Canvas.DrawAndFillPolygon(pen, brush, ScalePoints(rect, CrossPoints, 16));
		}

		private void DrawSign3(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					DrawDiamond(pen, brush, rect);
					break;

				case 1:
					DrawTriangleUp(pen, brush, rect);
					break;

				case 2:
					DrawCircle(pen, brush, rect);
					break;

			}

		}

		/// <summary>
		/// The colored circle is drawn first, then a white symbol on top. The symbol is outlined in
		/// the circle's color at a quarter of the pen width.
		/// </summary>
		private void DrawCircledSymbol3(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			DrawCircle(pen, brush, rect);

			using (TUIBrush backBr = TUISolidBrush.Create(Colors.White))
			using (TUIPen backPen = TUIPen.Create(pen.Color, pen.Width / 4))
			{
				switch (index)
				{
					case 0:
						// The cross is inset by a sixth on each side, more than the eighth used
						// for the other symbols.
						DrawCross(backPen, backBr, TUIRectangle.Inflate(rect, -rect.Width / 6, -rect.Height / 6));
						break;

					case 1:
						DrawExclamation(backPen, backBr, TUIRectangle.Inflate(rect, -rect.Width / 8, -rect.Height / 8));
						break;

					case 2:
						DrawCheckMark(backPen, backBr, TUIRectangle.Inflate(rect, -rect.Width / 8, -rect.Height / 8));
						break;

				}
			}
		}

		/// <summary>
		/// Draws the bare symbol in the set color with only a sixteenth inset, so it fills nearly
		/// the whole rect.
		/// </summary>
		private void DrawSymbol3(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					DrawCross(pen, brush, TUIRectangle.Inflate(rect, -rect.Width / 16, -rect.Height / 16));
					break;

				case 1:
					DrawExclamation(pen, brush, TUIRectangle.Inflate(rect, -rect.Width / 16, -rect.Height / 16));
					break;

				case 2:
					DrawCheckMark(pen, brush, TUIRectangle.Inflate(rect, -rect.Width / 16, -rect.Height / 16));
					break;

			}

		}

		/// <summary>
		/// Four bars of rising height, all resting on the bottom edge. Bars with position below
		/// filledCount use the on pen and brush. Example for 20x16: each slot is 5 wide with a
		/// 1-unit gap on each side, and bar 0 sits at Top+12 with height 4.
		/// </summary>
		private void DrawBars(TUIRectangle rect, int filledCount, TUIPen onPen, TUIPen offPen, TUIBrush onBrush, TUIBrush offBrush)
		{

			const int BarCount = 4;
			double dw = rect.Width / BarCount;
			double dln = rect.Width / 20;
			double dlh = rect.Height / (BarCount);
			for (int i = 0; i < BarCount; i++)
			{
				TUIBrush brush = i < filledCount ? onBrush : offBrush;
				TUIPen pen = i < filledCount ? onPen : offPen;

				Canvas.DrawAndFillRectangle(pen, brush, rect.Left + dw * i + dln, rect.Top + ((BarCount - 1) - i) * dlh, dw - 2 * dln, (i + 1) * dlh);

			}
		}

		/// <summary>
		/// Four boxes in a 2x2 grid: i % 2 picks the column and i / 2 picks the row. They fill in
		/// the order top-left, top-right, bottom-left, bottom-right. Each box is inset by a
		/// twentieth of the rect width and height on every side.
		/// </summary>
		private void DrawBoxes(TUIRectangle rect, int filledCount, TUIPen onPen, TUIPen offPen, TUIBrush onBrush, TUIBrush offBrush)
		{
			const int BarCount = 4;

			double dw = rect.Width / 2;
			double dln = rect.Width / 20;
			double dlh = rect.Height / 2;
			double dlv = rect.Height / 20;
			for (int i = 0; i < BarCount; i++)
			{
				TUIBrush brush = i < filledCount ? onBrush : offBrush;
				TUIPen pen = i < filledCount ? onPen : offPen;
				Canvas.DrawAndFillRectangle(pen, brush, rect.Left + dw * (i % 2) + dln, rect.Top + i / 2 * dlh + dlv, dw - 2 * dln, dlh - 2 * dlv);
			}
		}

		/// <summary>
		/// Index 1 is a horizontal bar over the full width between 3/8 and 5/8 of the height,
		/// between the down and up triangles.
		/// </summary>
		private void DrawTriangle3(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					DrawSmallTriangleDown(pen, brush, rect);
					break;

				case 1:
					Canvas.DrawAndFillRectangle(pen, brush,
						rect.Left, rect.Top + rect.Height * 3 / 8,
						rect.Width, rect.Height * 2 / 8);
					break;

				case 2:
					DrawSmallTriangleUp(pen, brush, rect);
					break;

			}

		}

		/// <summary>
		/// Index 0 is an empty white star, and anything above 1 (or negative) is a full filled
		/// star.
		/// </summary>
		private void DrawStar3(int index, TUIPen emptyPen, TUIPen filledPen, TUIBrush filledBrush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					DrawStar(emptyPen, Canvas.BrushesWhite, rect);
					break;

				case 1:
					// The empty mirrored half is drawn before the filled left half, so the filled
					// half's outline ends up on top along the shared middle line.
					DrawHalfStar(emptyPen, Canvas.BrushesWhite, rect, true);
					DrawHalfStar(filledPen, filledBrush, rect, false);
					break;

				default:
					DrawStar(filledPen, filledBrush, rect);
					break;

			}

		}

		/// <summary>
		/// Half star only; the vertical closing edge comes from GetHalfStarPoints.
		/// </summary>
		private void DrawHalfStar(TUIPen pen, TUIBrush brush, TUIRectangle rect, bool mirrored)
		{

			Canvas.DrawAndFillPolygon(pen, brush, GetHalfStarPoints(rect, StarPoints, 32, mirrored));
		}

		private void DrawStar(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			Canvas.DrawAndFillPolygon(pen, brush, GetStarPoints(rect, StarPoints, 32));
		}
		#endregion

	}
}
