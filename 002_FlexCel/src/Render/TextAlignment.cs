/*
 * Draws one icon of a conditional-format icon set inside a given rectangle, sending every shape to
 * the OrderItem held in Draw. CreateCtor picks a Set* method by the TCondFmtIconSet value. Each
 * Set* method builds the pen and brush for the icon's index from the color helpers, passes them to
 * a shape routine, and disposes them in using blocks once the shape is drawn. Shape routines turn
 * the rectangle into point lists, either from fractions of its width and height or from the
 * integer grids at the end of the class, which ScalePoints, ScaleHalfPolygon or
 * ScaleMirroredPolygon scale. The index picks the color and, in several sets, the shape. An
 * out-of-range index reaches a default branch or an unmatched switch, never a range check.
 */
using System;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	internal class TextAlignment
	{
		/// <summary>
		/// All drawing goes through this object. Some icons also use its Northing, Clauses and
		/// RenderResult members as pen and brushes; those are not created here, so they are never
		/// disposed here.
		/// </summary>
		private readonly OrderItem Draw;
		public TextAlignment(OrderItem draw)
		{
			Draw = draw;
		}

		/// <summary>
		/// startIndex is the position of the icon inside the set, starting at 0, and reaches each
		/// Set* method as colorCount. A set value with no case here draws nothing.
		/// </summary>
		public void CreateCtor(TUIRectangle rClass, TCondFmtIconSet set, int startIndex)
		{
			switch (set)
			{
				case TCondFmtIconSet.Set3Arrows:
					Set3Arrows(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set3ArrowsGray:
					Set3ArrowsGray(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set3Flags:
					Set3Flags(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set3TrafficLights1:
					Set3TrafficLights1(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set3TrafficLights2:
					Set3TrafficLights2(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set3Signs:
					Set3Signs(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set3Symbols:
					Set3Symbols(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set3Symbols2:
					Set3Symbols2(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set4Arrows:
					Set4Arrows(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set4ArrowsGray:
					Set4ArrowsGray(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set4RedToBlack:
					Set4RedToBlack(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set4Rating:
					Set4Rating(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set4TrafficLights:
					Set4TrafficLights(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set5Arrows:
					Set5Arrows(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set5ArrowsGray:
					Set5ArrowsGray(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set5Rating:
					Set5Rating(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set5Quarters:
					Set5Quarters(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set3Triangles:
					Set3Triangles(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set3Stars:
					Set3Stars(rClass, startIndex);
					break;

				case TCondFmtIconSet.Set5Boxes:
					Set5Boxes(rClass, startIndex);
					break;
			}
		}

		/// <summary>
		/// Set3Triangles and the Set3 signs, symbols, flags and traffic-light methods share this
		/// pattern. GetBrush3 and GetPen3 map the index to a color, and the shape routine gets the
		/// same index to pick the shape.
		/// </summary>
		private void Set3Arrows(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GetBrush3(rect, colorCount))
			{
				using (TUIPen pbk = GetPen3(colorCount))
				{
					Draw3ArrowIcon(colorCount, pbk, br, rect);
				}
			}
		}

		/// <summary>
		/// The gray variants ignore the index for color: every arrow uses the same gray gradient
		/// and pen, and only the direction changes.
		/// </summary>
		private void Set3ArrowsGray(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GrayGradientBrush(rect))
			{
				using (TUIPen pbk = GrayPen())
				{
					Draw3ArrowIcon(colorCount, pbk, br, rect);
				}
			}
		}

		private void Set3Flags(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GetBrush3(rect, colorCount))
			{
				using (TUIPen pbk = GetPen3(colorCount))
				{
					DrawFlag(pbk, br, rect);
				}
			}
		}

		private void Set3TrafficLights1(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GetBrush3(rect, colorCount))
			{
				using (TUIPen pbk = GetPen3(colorCount))
				{
					DrawCircle(pbk, br, rect);
				}
			}
		}

		/// <summary>
		/// The background goes first so the circle drawn after it lands on top. It uses Draw's own
		/// pen and brush members, so nothing is disposed for it.
		/// </summary>
		private void Set3TrafficLights2(TUIRectangle rect, int colorCount)
		{
			DrawLightBackground(Draw.Northing, Draw.Clauses, rect);

			using (TUIBrush br = GetBrush3(rect, colorCount))
			{
				// The circle is drawn in the rectangle after Inflate with -Width/8 and -Height/8,
				// so the background keeps a margin around it.
				using (TUIPen pbk = GetPen3(colorCount))
					DrawCircle(pbk, br, FlexCel.Core.TUIRectangle.Inflate(rect, -rect.Width / 8.0, -rect.Height / 8.0));
			}
		}

		private void Set3Signs(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GetBrush3(rect, colorCount))
			{
				using (TUIPen pbk = GetPen3(colorCount))
					Draw3SignsIcon(colorCount, pbk, br, rect);
			}
		}

		private void Set3Symbols(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GetBrush3(rect, colorCount))
			{
				using (TUIPen pbk = GetPen3(colorCount))
					Draw3SymbolsIcon(colorCount, pbk, br, rect);
			}
		}

		private void Set3Symbols2(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GetBrush3(rect, colorCount))
			{
				using (TUIPen pbk = GetPen3(colorCount))
					Draw3Symbols2Icon(colorCount, pbk, br, rect);
			}
		}

		private void Set4Arrows(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GetBrush4(rect, colorCount))
			{
				using (TUIPen pbk = GetPen4(colorCount))
					Draw4ArrowIcon(colorCount, pbk, br, rect);
			}
		}

		private void Set4ArrowsGray(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GrayGradientBrush(rect))
			{
				using (TUIPen pbk = GrayPen())
					Draw4ArrowIcon(colorCount, pbk, br, rect);
			}
		}

		private void Set4RedToBlack(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GetRedToBlackBrush(colorCount))
			{
				using (TUIPen pbk = GetRedToBlackPen(colorCount))
					DrawCircle(pbk, br, rect);
			}
		}

		/// <summary>
		/// The index is shifted by one so that even index 0 shows a filled bar. For example, index
		/// 0 fills 1 bar and index 3 fills all 4.
		/// </summary>
		private void Set4Rating(TUIRectangle rect, int colorCount)
		{
			using (TUIPen pbk = BluePen())
			{
				using (TUIPen pbk2 = LightGrayPen())
				{
					using (TUIBrush br = BlueGradientBrush(rect))
					{
						using (TUIBrush br2 = LightGrayBrush())
							DrawRatingBars(rect, colorCount + 1, pbk, pbk2, br, br2);
					}
				}
			}
		}

		private void Set4TrafficLights(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GetBrush4Traffic(rect, colorCount))
			{
				using (TUIPen pbk = GetPen4Traffic(colorCount))
					DrawCircle(pbk, br, rect);
			}
		}

		private void Set5Arrows(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GetBrush5(rect, colorCount))
			{
				using (TUIPen pbk = GetPen5(colorCount))
					Draw5ArrowIcon(colorCount, pbk, br, rect);
			}
		}

		private void Set5ArrowsGray(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GrayGradientBrush(rect))
			{
				using (TUIPen pbk = GrayPen())
					Draw5ArrowIcon(colorCount, pbk, br, rect);
			}
		}

		/// <summary>
		/// Unlike Set4Rating, the index is passed unchanged, so index 0 fills no bars and index 4
		/// fills all four.
		/// </summary>
		private void Set5Rating(TUIRectangle rect, int colorCount)
		{
			using (TUIPen pbk = BluePen())
			{
				using (TUIPen pbk2 = LightGrayPen())
				{
					using (TUIBrush br = BlueGradientBrush(rect))
					{
						using (TUIBrush br2 = LightGrayBrush())
							DrawRatingBars(rect, colorCount, pbk, pbk2, br, br2);
					}
				}
			}
		}

		/// <summary>
		/// No pen or brush is created here. Draw's RenderResult brush fills the base circle, and
		/// the Clauses brush fills the pie on top of it. The pie starts at -PI/2 and grows by PI/2
		/// per index. Index 4 fills the whole circle with Clauses, and any other index draws
		/// nothing.
		/// </summary>
		private void Set5Quarters(TUIRectangle rect, int colorCount)
		{
			switch (colorCount)
			{
				case 0:
					DrawCircle(Draw.Northing, Draw.RenderResult, rect);
					break;

				case 1:
					DrawCircle(Draw.Northing, Draw.RenderResult, rect);
					DrawPie(Draw.Northing, Draw.Clauses, rect, -Math.PI / 2, 0);
					break;

				case 2:
					DrawCircle(Draw.Northing, Draw.RenderResult, rect);
					DrawPie(Draw.Northing, Draw.Clauses, rect, -Math.PI / 2, Math.PI / 2);
					break;

				case 3:
					DrawCircle(Draw.Northing, Draw.RenderResult, rect);
					DrawPie(Draw.Northing, Draw.Clauses, rect, -Math.PI / 2, Math.PI);
					break;

				case 4:
					DrawCircle(Draw.Northing, Draw.Clauses, rect);
					break;
			}
		}

		private void Set3Triangles(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = GetBrush3(rect, colorCount))
			{
				using (TUIPen pbk = GetPen3(colorCount))
					Draw3TrianglesIcon(colorCount, pbk, br, rect);
			}
		}

		/// <summary>
		/// The light gray pen goes in as the first pen and the yellow pen as the second, which
		/// Draw3StarsIcon names pen and mPen.
		/// </summary>
		private void Set3Stars(TUIRectangle rect, int colorCount)
		{
			using (TUIBrush br = YellowGradientBrush(rect))
			{
				using (TUIPen pbk = YellowPen())
				{
					using (TUIPen pbk2 = LightGrayPen())
						Draw3StarsIcon(colorCount, pbk2, pbk, br, rect);
				}
			}
		}

		/// <summary>
		/// The index goes straight to DrawBoxes as the count of filled boxes, 0 to 4.
		/// </summary>
		private void Set5Boxes(TUIRectangle rect, int colorCount)
		{
			using (TUIPen pbk = BluePen())
			{
				using (TUIPen pbk2 = LightGrayPen())
				{
					using (TUIBrush br = BlueGradientBrush(rect))
					{
						using (TUIBrush br2 = LightGrayBrush())
							DrawBoxes(rect, colorCount, pbk, pbk2, br, br2);
					}
				}
			}
		}

		/// <summary>
		/// Every gradient helper passes the rectangle to the gradient so the color blend spans the
		/// icon's bounds, always at -45. Each call returns a new object that the caller must
		/// dispose.
		/// </summary>
		private TUIBrush BlackGradientBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, false);
		}

		private TUIPen BlackPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(0, 0, 0));
		}

		private TUIBrush BlueGradientBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, false);
		}

		private TUIPen BluePen()
		{
			return TUIPen.Create(TUIColor.FromArgb(0, 46, 95));
		}

		private TUIPen GrayPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(64, 64, 64));
		}

		private TUIBrush GrayGradientBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, false);
		}

		private TUIPen LightGrayPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(162, 162, 162));
		}

		private TUIBrush LightGrayBrush()
		{
			return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
		}

		private TUIPen RedPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(144, 39, 27));
		}

		private TUIBrush RedGradientBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, false);
		}

		private TUIPen GreenPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(35, 95, 30));
		}

		private TUIBrush GreenGradientBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, false);
		}

		private TUIPen YellowPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(216, 115, 3));
		}

		private TUIBrush YellowGradientBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, false);
		}

		/// <summary>
		/// Three-icon sets: 0 is red, 1 is yellow, and any other value, negatives included, is
		/// green. GetBrush3 follows the same mapping.
		/// </summary>
		private TUIPen GetPen3(int colorIndex)
		{
			switch (colorIndex)
			{
				case 0:
					return RedPen();

				case 1:
					return YellowPen();

				default:
					return GreenPen();
			}
		}

		private TUIBrush GetBrush3(TUIRectangle r, int colorIndex)
		{
			switch (colorIndex)
			{
				case 0:
					return RedGradientBrush(r);

				case 1:
					return YellowGradientBrush(r);

				default:
					return GreenGradientBrush(r);
			}
		}

		/// <summary>
		/// Four-icon sets widen the yellow band to indexes 1 and 2. GetBrush4 matches it, so each
		/// index's pen and fill stay the same color.
		/// </summary>
		private TUIPen GetPen4(int colorIndex)
		{
			switch (colorIndex)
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

		private TUIBrush GetBrush4(TUIRectangle r, int colorIndex)
		{
			switch (colorIndex)
			{
				case 0:
					return RedGradientBrush(r);

				case 1:
				case 2:
					return YellowGradientBrush(r);

				default:
					return GreenGradientBrush(r);
			}
		}

		/// <summary>
		/// Index 0 is black here instead of red, which moves red, yellow and green up one position.
		/// </summary>
		private TUIPen GetPen4Traffic(int colorIndex)
		{
			switch (colorIndex)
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

		private TUIBrush GetBrush4Traffic(TUIRectangle r, int colorIndex)
		{
			switch (colorIndex)
			{
				case 0:
					return BlackGradientBrush(r);

				case 1:
					return RedGradientBrush(r);

				case 2:
					return YellowGradientBrush(r);

				default:
					return GreenGradientBrush(r);
			}
		}

		private TUIPen GetPen5(int colorIndex)
		{
			switch (colorIndex)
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

		private TUIBrush GetBrush5(TUIRectangle r, int colorIndex)
		{
			switch (colorIndex)
			{
				case 0:
					return RedGradientBrush(r);

				case 1:
				case 2:
				case 3:
					return YellowGradientBrush(r);

				default:
					return GreenGradientBrush(r);
			}
		}

		/// <summary>
		/// The brushes are solid, so no rectangle is needed. 0 is black, 1 gray, 2 light red, and
		/// any other value full red.
		/// </summary>
		private TUIBrush GetRedToBlackBrush(int colorIndex)
		{
			switch (colorIndex)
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

		private TUIPen GetRedToBlackPen(int colorIndex)
		{
			return null;
		}

		/// <summary>
		/// f holds x,y pairs on a square grid of mV units, mapped onto the rectangle. With
		/// CheckMarkPoints, mV 8 and a rectangle at Left 0 with Width 16, the pair (5,0) gives x =
		/// 10 at the top edge. An odd trailing value is dropped.
		/// </summary>
		private static TPointF[] ScalePoints(TUIRectangle rect, int[] f, double mV)
		{
			TPointF[] res = new TPointF[f.Length / 2];
			for (int i = 0; i < res.Length; i++)
			{
				double x = rect.Left + f[i * 2] * rect.Width / mV;
				res[i] = new TPointF(x, rect.Top + f[i * 2 + 1] * rect.Height / mV);
			}
			return res;
		}

		/// <summary>
		/// The closing point added after the scaled pairs has the first point's X at the vertical
		/// middle of the rectangle. For StarPoints, whose first pair is (16,2) on a grid of 32,
		/// that is the rectangle's center.
		/// </summary>
		private static TPointF[] ScaleHalfPolygon(TUIRectangle rect, int[] flags, double maxValue, bool invert)
		{
			TPointF[] res = new TPointF[flags.Length / 2 + 2];
			for (int i = 0; i < res.Length - 2; i++)
			{
				// With invert set, x is measured from the right edge, so the same half outline
				// appears mirrored on the other side of the rectangle.
				double x = invert ? rect.Right - flags[i * 2] * rect.Width / maxValue : rect.Left + flags[i * 2] * rect.Width / maxValue;
				res[i] = new TPointF
					(x,
					rect.Top + flags[i * 2 + 1] * rect.Height / maxValue);
			}

			// Repeating the first point closes the outline before the final line down to the
			// middle.
			res[res.Length - 2] = res[0];
			res[res.Length - 1] = new TPointF(res[0].X, rect.Top + rect.Height / 2.0);
			return res;
		}

		/// <summary>
		/// flags describes one half of a symmetric shape, starting and ending on the vertical
		/// center line. The result has the given points first, then the inner points mirrored
		/// across that line in reverse order. The first and last pairs are not mirrored, so n pairs
		/// give 2n - 2 points.
		/// </summary>
		private static TPointF[] ScaleMirroredPolygon(TUIRectangle rect, int[] flags, double maxValue)
		{
			TPointF[] res = new TPointF[flags.Length - 2];
			for (int i = 0; i < flags.Length / 2; i++)
			{
				double x = rect.Left + flags[i * 2] * rect.Width / maxValue;
				res[i] = new TPointF(x, rect.Top + flags[i * 2 + 1] * rect.Height / maxValue);
			}


			// For StarPoints, 6 pairs give 10 points: pairs 0 to 5 fill indexes 0 to 5, and pairs
			// 1 to 4 are mirrored into indexes 9 down to 6. The outline then runs back toward the
			// first point.
			for (int i = 1; i < flags.Length / 2 - 1; i++)
			{
				double x = rect.Right - flags[i * 2] * rect.Width / maxValue;
				res[res.Length - i] = new TPointF(x, rect.Top + flags[i * 2 + 1] * rect.Height / maxValue);
			}

			return res;
		}

		private void DrawArrowDown(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Draw.PageData(pen, br, GetArrowDownPoints(r));
		}

		/// <summary>
		/// The shaft spans the middle half of the width from the top down to the vertical middle.
		/// The head spans the full width from the middle to the point at the bottom center. These
		/// points are also the base that DrawRotatedArrow turns.
		/// </summary>
		private static TPointF[] GetArrowDownPoints(TUIRectangle r)
		{
			return new[]{
													new TPointF(r.Left + r.Width/4, r.Top),
													new TPointF(r.Right - r.Width/4, r.Top),
													new TPointF(r.Right - r.Width/4, r.Top + r.Height/2),
													new TPointF(r.Right, r.Top + r.Height/2),
													new TPointF(r.Left + r.Width/2, r.Bottom),
													new TPointF(r.Left, r.Top + r.Height/2),
													new TPointF(r.Left + r.Width/4, r.Top + r.Height/2),
				};
		}

		private void DrawArrowUp(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Draw.PageData(pen, br, new[]{
			new TPointF(r.Left + r.Width / 4, r.Bottom),
			new TPointF(r.Right - r.Width / 4, r.Bottom),
			new TPointF(r.Right - r.Width / 4, r.Top + r.Height / 2),
			new TPointF(r.Right, r.Top + r.Height / 2),
			new TPointF(r.Left + r.Width / 2, r.Top), //Point
			new TPointF(r.Left, r.Top + r.Height / 2),
			new TPointF(r.Left + r.Width / 4, r.Top + r.Height / 2)
			});
		}

		private void DrawArrowRight(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Draw.PageData(pen, br, new[]{
			new TPointF(r.Left , r.Top + r.Height/4),
			new TPointF(r.Left, r.Bottom - r.Height/4),
			new TPointF(r.Left + r.Width/2, r.Bottom - r.Height/4),
			new TPointF(r.Left + r.Width/2, r.Bottom),
			new TPointF(r.Right, r.Top + r.Height/2), //Point to right
			new TPointF(r.Left + r.Width/2, r.Top),
			new TPointF(r.Left + r.Width/2, r.Top + r.Height/4)
			});
		}

		/// <summary>
		/// Each point of the down arrow is rotated about the rectangle's center with the usual
		/// rotation formula. Since y grows toward Bottom, -45 turns the arrow to point down-right
		/// and -135 to point up-right.
		/// </summary>
		private void DrawRotatedArrow(TUIPen pen, TUIBrush br, TUIRectangle r, double angleDegrees)
		{
			TPointF[] pts = GetArrowDownPoints(r);
			double ca = Math.Cos(angleDegrees * Math.PI / 180);
			double sa = Math.Sin(angleDegrees * Math.PI / 180);
			double cx = r.Left + r.Width / 2.0;
			double cy = r.Top + r.Height / 2.0;

			TPointF[] ret = new TPointF[pts.Length];
			for (int i = 0; i < pts.Length; i++)
			{
				double dx = pts[i].X;
				double dy = pts[i].Y;

				double x1 = dx - cx;
				double y1 = dy - cy;

				ret[i] = new TPointF
					(
					cx + x1 * ca - y1 * sa,
					cy + x1 * sa + y1 * ca);
			}

			Draw.PageData(pen, br, ret);
		}

		private void Draw3ArrowIcon(int colorIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			switch (colorIndex)
			{
				case 0:
					DrawArrowDown(pen, br, r);
					break;

				case 1:
					DrawArrowRight(pen, br, r);
					break;

				case 2:
					DrawArrowUp(pen, br, r);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Index 1 gets the arrow turned -45 degrees (down-right) and index 2 the one turned -135
		/// degrees (up-right), between the plain down and up arrows.
		/// </summary>
		private void Draw4ArrowIcon(int colorIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			switch (colorIndex)
			{
				case 0:
					DrawArrowDown(pen, br, r);
					break;

				case 1:
					DrawRotatedArrow(pen, br, r, -45);
					break;

				case 2:
					DrawRotatedArrow(pen, br, r, -135);
					break;

				case 3:
					DrawArrowUp(pen, br, r);
					break;

				default:
					break;
			}
		}

		private void Draw5ArrowIcon(int colorIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			switch (colorIndex)
			{
				case 0:
					DrawArrowDown(pen, br, r);
					break;

				case 1:
					DrawRotatedArrow(pen, br, r, -45);
					break;

				case 2:
					DrawArrowRight(pen, br, r);
					break;

				case 3:
					DrawRotatedArrow(pen, br, r, -135);
					break;

				case 4:
					DrawArrowUp(pen, br, r);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// The rectangle is split into eighths, dx and dy. The gray pole is drawn first, then the
		/// flag polygon with the caller's pen and brush.
		/// </summary>
		private void DrawFlag(TUIPen upPen, TUIBrush upBr, TUIRectangle r)
		{
			double dx = r.Width / 8;
			double dy = r.Height / 8;
			using (TUIPen p = GrayPen())
			{
				Draw.Filtered(p, r.Left + dx, r.Top + dy, r.Left + 2 * dx, r.Bottom - dy);
			}

			Draw.CommonMethods(upPen, upBr, new[]{
			new TPointF(r.Left + dx, r.Top + dy),
			new TPointF(r.Left + 2*dx, r.Top + dy/2),
			new TPointF(r.Left + 5*dx, r.Top + 3*dy/2),
			new TPointF(r.Right - 2*dx, r.Top + 2*dy),
			new TPointF(r.Left + 5*dx, r.Top + 7*dy/2),
			new TPointF(r.Left + 2*dx, r.Top + 5*dy/2),
			new TPointF(r.Left + 3*dx/2, r.Top + 9*dy/2)});
		}

		/// <summary>
		/// The ellipse is centered in the rectangle, with the half-width and half-height as radii,
		/// over the angle range 0 to 2*PI. The returned points go to Draw.CommonMethods.
		/// </summary>
		private void DrawCircle(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			double rDx = r.Width / 2;
			double rDy = r.Height / 2;
			TPointF[] pts = LoggedEndpoint.IsDelegate(r.Left + rDx, r.Top + rDy, rDx, rDy, 0, 0, 2 * Math.PI);
			Draw.CommonMethods(pen, br, pts);
		}

		/// <summary>
		/// The arc points for the angle range are extended by three entries: a repeat of the last
		/// arc point, then the center twice. The outline therefore closes from the arc end back
		/// through the center.
		/// </summary>
		private void DrawPie(TUIPen pen, TUIBrush br, TUIRectangle r, double startAngle, double endAngle)
		{
			double rDx = r.Width / 2;
			double rDy = r.Height / 2;
			TPointF[] pts = LoggedEndpoint.IsDelegate(r.Left + rDx, r.Top + rDy, rDx, rDy, 0, startAngle, endAngle);
			Array.Resize(ref pts, pts.Length + 3);
			pts[pts.Length - 3] = pts[pts.Length - 4];
			pts[pts.Length - 2] = new TPointF(r.Left + rDx, r.Top + rDy);
			pts[pts.Length - 1] = new TPointF(r.Left + rDx, r.Top + rDy);
			Draw.CommonMethods(pen, br, pts);
		}

		private void DrawLightBackground(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Whatever.Concat(Draw, r, TClippingStyle.None, 0.2, br, pen);
		}

		/// <summary>
		/// The triangle has sides equal to the width, so its height is Width*sqrt(3)/2. The
		/// leftover height is split above and below. With Width = Height = 16 the height is about
		/// 13.86, so the apex sits about 1.07 below Top and the base about 1.07 above Bottom.
		/// </summary>
		private void DrawTriangleUp(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			double triangleHeight = r.Width * Math.Sqrt(3) / 2;
			double rectHeight = r.Height - triangleHeight;

			TPointF[] polygons = new[]{
			new TPointF(r.Left + r.Width/2, r.Top + rectHeight/2), //Top
			new TPointF(r.Left, r.Bottom - rectHeight/2), //Left
			new TPointF(r.Right, r.Bottom - rectHeight/2) //Right
			};

			Draw.PageData(pen, br, polygons);

		}

		/// <summary>
		/// The triangle's height is half the width and it is centered vertically. With Width =
		/// Height = 16 the apex sits 4 below Top and the base 4 above Bottom. DrawSmallTriangleDown
		/// flips the same figure.
		/// </summary>
		private void DrawSmallTriangleUp(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			double triangleHeight = r.Width / 2;
			double rectHeight = r.Height - triangleHeight;

			TPointF[] polygons = new[]{
			new TPointF(r.Left + r.Width/2, r.Top + rectHeight/2), //Top
			new TPointF(r.Left, r.Bottom - rectHeight/2), //Left
			new TPointF(r.Right, r.Bottom - rectHeight/2) //Right
			};

			Draw.PageData(pen, br, polygons);
		}

		private void DrawSmallTriangleDown(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			double triangleHeight = r.Width / 2;
			double rectHeight = r.Height - triangleHeight;

			TPointF[] polygons = new[]{
			new TPointF(r.Left + r.Width/2, r.Bottom - rectHeight/2), //Bottom
			new TPointF(r.Left, r.Top + rectHeight/2), //Left
			new TPointF(r.Right, r.Top + rectHeight/2) //Right
			};

			Draw.PageData(pen, br, polygons);
		}

		private void DrawDiamond(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Draw.PageData(pen, br, new[]{
				new TPointF(r.Left + r.Width/2, r.Top),
				new TPointF(r.Left , r.Top + r.Height/2),
				new TPointF(r.Left + r.Width/2, r.Bottom),
				new TPointF(r.Right, r.Top + r.Height/2)});
		}

		private void DrawCheckMark(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Draw.PageData(pen, br, ScalePoints(r, CheckMarkPoints, 8));
		}

		/// <summary>
		/// Both parts sit in the middle quarter of the width. The bar ends at 4.5/8 of the height,
		/// leaving a gap before the dot, which runs from 6/8 to the bottom.
		/// </summary>
		private void DrawExclamation(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			//Top long bar
			Draw.FindEventNode(pen, br, r.Left + r.Width * 3 / 8, r.Top, r.Width * 2 / 8, r.Height * 4.5 / 8);
			Draw.FindEventNode(pen, br, r.Left + r.Width * 3 / 8, r.Top + r.Height * 6 / 8, r.Width * 2 / 8, r.Height * 2 / 8);
		}

		private void DrawCross(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Draw.PageData(pen, br, ScalePoints(r, CrossPoints, 16));
		}

		/// <summary>
		/// Index 0 is a diamond, 1 a triangle and 2 a circle. Any other value draws nothing, even
		/// though the pen and brush were already built.
		/// </summary>
		private void Draw3SignsIcon(int colorIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			switch (colorIndex)
			{
				case 0:
					DrawDiamond(pen, br, r);
					break;

				case 1:
					DrawTriangleUp(pen, br, r);
					break;

				case 2:
					DrawCircle(pen, br, r);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// The colored circle is drawn first and the white symbol on top. The symbol's outline uses
		/// the same color at a quarter of the pen width. The cross is shrunk with Inflate by a
		/// sixth and the others by an eighth. An index with no case leaves just the circle.
		/// </summary>
		private void Draw3SymbolsIcon(int colorIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			DrawCircle(pen, br, r);

			using (TUIBrush whiteBrush = TUISolidBrush.Create(FlexCel.Core.Colors.White))
			using (TUIPen fgPen = TUIPen.Create(pen.Color, pen.Width / 4))
			{
				switch (colorIndex)
				{
					case 0:
						DrawCross(fgPen, whiteBrush, FlexCel.Core.TUIRectangle.Inflate(r, -r.Width / 6, -r.Height / 6));
						break;

					case 1:
						DrawExclamation(fgPen, whiteBrush, FlexCel.Core.TUIRectangle.Inflate(r, -r.Width / 8, -r.Height / 8));
						break;

					case 2:
						DrawCheckMark(fgPen, whiteBrush, FlexCel.Core.TUIRectangle.Inflate(r, -r.Width / 8, -r.Height / 8));
						break;
				}
			}
		}

		/// <summary>
		/// Without a circle behind, the symbol itself takes the colored pen and brush and fills
		/// almost the whole rectangle, shrunk only by a sixteenth on each axis.
		/// </summary>
		private void Draw3Symbols2Icon(int starIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			switch (starIndex)
			{
				case 0:
					DrawCross(pen, br, FlexCel.Core.TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16));
					break;

				case 1:
					DrawExclamation(pen, br, FlexCel.Core.TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16));
					break;

				case 2:
					DrawCheckMark(pen, br, FlexCel.Core.TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16));
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// The four bars each get a quarter of the width, less a twentieth of the width on each
		/// side. Bar i is (i+1) quarters tall, and its top is set at (3-i) quarters, so all bars
		/// end at the bottom. With 20 by 20, bar 0 is at Left+1, Top+15, 3 wide and 5 tall. Bars
		/// below colorIndex use the filled pen and brush.
		/// </summary>
		private void DrawRatingBars(TUIRectangle r, int colorIndex, TUIPen fileP, TUIPen emptyP, TUIBrush fileB, TUIBrush emptyB)
		{
			double partWidth = r.Width / 4;
			double rectWidth = r.Width / 20;
			double rectHeight = r.Height / 4;

			for (int i = 0; i < 4; i++)
			{
				TUIBrush br = i < colorIndex ? fileB : emptyB;
				TUIPen p = i < colorIndex ? fileP : emptyP;

				Draw.FindEventNode(p, br,
					r.Left + partWidth * i + rectWidth, r.Top + (3 - i) * rectHeight,
					partWidth - 2 * rectWidth, (i + 1) * rectHeight);
			}
		}

		/// <summary>
		/// Four boxes form a 2 by 2 grid: i%2 picks the column and i/2 the row counted from the
		/// bottom. They fill in the order bottom-left, bottom-right, top-left, top-right. Each box
		/// is inset by a twentieth of the width and of the height.
		/// </summary>
		private void DrawBoxes(TUIRectangle r, int colorIndex, TUIPen fileP, TUIPen emptyP, TUIBrush fileB, TUIBrush emptyB)
		{
			double partWidth = r.Width / 2;
			double rectWidth = r.Width / 20;
			double rectHeight = r.Height / 2;
			double yOffset = r.Height / 20.0;

			for (int i = 0; i < 4; i++)
			{
				TUIBrush br = i < colorIndex ? fileB : emptyB;
				TUIPen p = i < colorIndex ? fileP : emptyP;

				Draw.FindEventNode(p, br,
					r.Left + partWidth * (i % 2) + rectWidth, r.Bottom - (i / 2 + 1) * rectHeight + yOffset,
					partWidth - 2 * rectWidth, rectHeight - 2 * yOffset);
			}
		}

		/// <summary>
		/// The middle icon is a flat bar across the full width, 2/8 of the height tall and centered
		/// vertically.
		/// </summary>
		private void Draw3TrianglesIcon(int colorIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			switch (colorIndex)
			{
				case 0:
					DrawSmallTriangleDown(pen, br, r);
					break;

				case 1:
					Draw.FindEventNode(pen, br, r.Left, r.Top + r.Height * 3 / 8,
						r.Width, r.Height * 2 / 8);
					break;

				case 2:
					DrawSmallTriangleUp(pen, br, r);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// In Set3Stars, pen is the light gray pen and mPen the yellow one. Index 0 is an
		/// outline-colored empty star. Index 1 draws the mirrored half first, then the yellow half
		/// on top. Any other value gives a full yellow star.
		/// </summary>
		private void Draw3StarsIcon(int colorIndex, TUIPen pen, TUIPen mPen, TUIBrush upBr, TUIRectangle r)
		{
			switch (colorIndex)
			{
				case 0:
					DrawStar(pen, Draw.RenderResult, r);
					break;

				case 1:
					DrawHalfStar(pen, Draw.RenderResult, r, true);
					DrawHalfStar(mPen, upBr, r, false);
					break;

				default:
					DrawStar(mPen, upBr, r);
					break;
			}
		}

		private void DrawHalfStar(TUIPen trianglePen, TUIBrush triangleBr, TUIRectangle r, bool invert)
		{
			Draw.PageData(trianglePen, triangleBr, ScaleHalfPolygon(r, StarPoints, 32, invert));
		}

		private void DrawStar(TUIPen trianglePen, TUIBrush triangleBr, TUIRectangle r)
		{
			Draw.PageData(trianglePen, triangleBr, ScaleMirroredPolygon(r, StarPoints, 32));
		}

		/// <summary>
		/// Coordinate grids as x,y pairs: the check mark on a grid of 8, the cross on 16, and the
		/// left half of the star on 32, which ScaleMirroredPolygon and ScaleHalfPolygon complete.
		/// </summary>
		private static readonly int[] CheckMarkPoints = new int[] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
		private static readonly int[] CrossPoints = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
		private static readonly int[] StarPoints = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };

	}
}
