/*
 * Builds the shapes for conditional-format icons. OnPreviewKeyUp takes a target rectangle, a
 * TCondFmtIconSet value and an icon index, and routes them to one Draw method per icon set. Each
 * of those methods picks the pens and brushes for the index, passes them to a shape builder, and
 * disposes them through using blocks once the builder returns. The shape builders turn fractions
 * of the rectangle, or fixed coordinate grids, into point arrays or position and size values, and
 * hand them to methods of the shared sq object. Pen widths scale from lw, which is set at
 * construction.
 */
using System;
using FlexCel.Core;
using System.Drawing;

namespace FlexCel.Render
{
internal class TcpFlags
{
	readonly SeatQuantity sq;
	/// <summary>
	/// Base width unit for pens. Outline pens use it directly, and GetDefinedPen uses half of it.
	/// </summary>
	readonly double lw;
    public TcpFlags(SeatQuantity sq, double distanceUnitFactor) {
		this.sq = sq;
		this.lw = distanceUnitFactor;
	}

	/// <summary>
	/// The index i picks the icon within the set, counting from 0. An icon set value that has no
	/// case here draws nothing.
	/// </summary>
	public void OnPreviewKeyUp(TUIRectangle r, TCondFmtIconSet icon, int i)
	{
		switch(icon)
		{
			case TCondFmtIconSet.Set3Arrows:
				Draw3Arrows(r, i);
				break;
			case TCondFmtIconSet.Set3ArrowsGray:
				Draw3ArrowsGray(r, i);
				break;
			case TCondFmtIconSet.Set3Flags:
				Draw3Flags(r, i);
				break;
			case TCondFmtIconSet.Set3TrafficLights1:
				Draw3TrafficLights1(r, i);
				break;
			case TCondFmtIconSet.Set3TrafficLights2:
				Draw3TrafficLights2(r, i);
				break;
			case TCondFmtIconSet.Set3Signs:
				Draw3Signs(r, i);
				break;
			case TCondFmtIconSet.Set3Symbols:
				Draw3Symbols1(r, i);
				break;
			case TCondFmtIconSet.Set3Symbols2:
				Draw3Symbols2(r, i);
				break;
			case TCondFmtIconSet.Set4Arrows:
				Draw4Arrows(r, i);
				break;
			case TCondFmtIconSet.Set4ArrowsGray:
				Draw4ArrowsGray(r, i);
				break;
			case TCondFmtIconSet.Set4RedToBlack:
				Draw4RedToBlack(r, i);
				break;
			case TCondFmtIconSet.Set4Rating:
				Draw4Rating(r, i);
				break;
			case TCondFmtIconSet.Set4TrafficLights:
				Draw4TrafficLights(r, i);
				break;
			case TCondFmtIconSet.Set5Arrows:
				Draw5Arrows(r, i);
				break;
			case TCondFmtIconSet.Set5ArrowsGray:
				Draw5ArrowsGray(r, i);
				break;
			case TCondFmtIconSet.Set5Rating:
				Draw5Rating(r, i);
				break;
			case TCondFmtIconSet.Set5Quarters:
				Draw5Quarters(r, i);
				break;
			case TCondFmtIconSet.Set3Triangles:
				Draw3Triangles(r, i);
				break;
			case TCondFmtIconSet.Set3Stars:
				Draw3Stars(r, i);
				break;
			case TCondFmtIconSet.Set5Boxes:
				Draw5Boxes(r, i);
				break;
		}
	}

	private void Draw3Arrows(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = GetRedBrush(ind, rect))
		using (TUIPen pen = GetRedPen(ind))
		{
			Draw3ArrowShapes(ind, pen, brush, rect);
		}
	}

	private void Draw3ArrowsGray(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = GetGrayBrush(rect))
		using (TUIPen pen = GetDarkPen())
		{
			Draw3ArrowShapes(ind, pen, brush, rect);
		}
	}

	private void Draw3Flags(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = GetRedBrush(ind, rect))
		using (TUIPen pen = GetRedPen(ind))
		{
			DrawFlag(pen, brush, rect);
		}
	}

	private void Draw3TrafficLights1(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = GetRedBrush(ind, rect))
		using (TUIPen pen = GetRedPen(ind))
		{
			DrawCircle(pen, brush, rect);
		}
	}

	/// <summary>
	/// Draws the rounded frame first, then a circle inset by an eighth of the width and height (via
	/// TUIRectangle.Inflate with negative amounts), so the circle sits inside the frame.
	/// </summary>
	private void Draw3TrafficLights2(TUIRectangle rect, int ind)
	{
		using (TUIPen pen = TUIPen.Create(FlexCel.Core.Colors.Black, lw))
		{
			DrawRoundedRectangle(pen, sq.UsageTypes, rect);
		}

		using (TUIBrush brush = GetRedBrush(ind, rect))
		using (TUIPen pen = GetRedPen(ind))
		{
			DrawCircle(pen, brush, TUIRectangle.Inflate(rect, -rect.Width/8, -rect.Height/8));
		}
	}

	private void Draw3Signs(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = GetRedBrush(ind, rect))
		using (TUIPen pen = GetRedPen(ind))
		{
			DrawSign(ind, pen, brush, rect);
		}
	}

	private void Draw3Symbols1(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = GetRedBrush(ind, rect))
		using (TUIPen pen = GetRedPen(ind))
		{
			DrawCircledSymbol(ind, pen, brush, rect);
		}
	}

	private void Draw3Symbols2(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = GetRedBrush(ind, rect))
		using (TUIPen pen = GetRedPen(ind))
		{
			DrawSymbol(ind, pen, brush, rect);
		}
	}

	private void Draw4Arrows(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = Get4ArrowsBrush(ind, rect))
		using (TUIPen pen = Get4ArrowsPen(ind))
		{
			Draw4ArrowShapes(ind, pen, brush, rect);
		}
	}

	private void Draw4ArrowsGray(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = GetGrayBrush(rect))
		using (TUIPen pen = GetDarkPen())
		{
			Draw4ArrowShapes(ind, pen, brush, rect);
		}
	}

	private void Draw4RedToBlack(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = GetBlackBrush(ind))
		using (TUIPen pen = GetBlackPen(ind))
		{
			DrawCircle(pen, brush, rect);
		}
	}

	/// <summary>
	/// Passing ind+1 makes index 0 fill one of the four bars and index 3 fill all four.
	/// </summary>
	private void Draw4Rating(TUIRectangle rect, int ind)
	{
		using (TUIPen pen = GetBluePen())
		using (TUIPen pen2 = GetGrayPen())
		using (TUIBrush brush = GetBlueBrush(rect))
		using (TUIBrush brush2 = GetLightBrush())
		{
			DrawBars(rect, ind+1, pen, pen2, brush, brush2);
		}
	}

	private void Draw4TrafficLights(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = Get4TrafficLightsBrush(ind, rect))
		using (TUIPen pen = Get4TrafficLightsPen(ind))
		{
			DrawCircle(pen, brush, rect);
		}
	}

	private void Draw5Arrows(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = Get5ArrowsBrush(ind, rect))
		using (TUIPen pen = Get5ArrowsPen(ind))
		{
			Draw5ArrowShapes(ind, pen, brush, rect);
		}
	}

	private void Draw5ArrowsGray(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = GetGrayBrush(rect))
		using (TUIPen pen = GetDarkPen())
		{
			Draw5ArrowShapes(ind, pen, brush, rect);
		}
	}

	/// <summary>
	/// Unlike Draw4Rating, the index goes through unchanged, so index 0 fills no bar and index 4
	/// fills all four of DrawBars' bars.
	/// </summary>
	private void Draw5Rating(TUIRectangle rect, int ind)
	{
		using (TUIPen pen = GetBluePen())
		using (TUIPen pen2 = GetGrayPen())
		using (TUIBrush brush = GetBlueBrush(rect))
		using (TUIBrush brush2 = GetLightBrush())
		{
			DrawBars(rect, ind, pen, pen2, brush, brush2);
		}
	}

	/// <summary>
	/// The index sets how much of the circle gets the sq.UsageTypes fill. Index 0 gets only the
	/// sq.Fulltrack circle. Indexes 1, 2 and 3 add a pie starting at -π/2 that spans π/2, π and
	/// 3π/2. Index 4 fills the whole circle with sq.UsageTypes.
	/// </summary>
	private void Draw5Quarters(TUIRectangle rect, int ind)
	{
		using (TUIPen pen = TUIPen.Create(FlexCel.Core.Colors.Black, lw))
		{
			switch(ind)
			{
				case 0:
					DrawCircle(pen, sq.Fulltrack, rect);
					break;
				case 1:
					DrawCircle(pen, sq.Fulltrack, rect);
					// The pie is passed a null pen, so only the circle drawn before it uses the
					// black outline pen.
					DrawPie(null, sq.UsageTypes, rect, -Math.PI/2, 0);
					break;
				case 2:
					DrawCircle(pen, sq.Fulltrack, rect);
					DrawPie(null, sq.UsageTypes, rect, -Math.PI/2, Math.PI/2);
					break;				
				case 3:
					DrawCircle(pen, sq.Fulltrack, rect);
					DrawPie(null, sq.UsageTypes, rect, -Math.PI/2, Math.PI);
					break;				
				case 4:
					DrawCircle(pen, sq.UsageTypes, rect);
					break;				
			}
        }
	}

	private void Draw3Triangles(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = GetRedBrush(ind, rect))
		using (TUIPen pen = GetRedPen(ind))
		{
			DrawTriangleShape(ind, pen, brush, rect);
		}
	}

	/// <summary>
	/// The gray pen goes to DrawStars as the pen for the unfilled star and the unfilled half-star.
	/// </summary>
	private void Draw3Stars(TUIRectangle rect, int ind)
	{
		using (TUIBrush brush = GetYellowBrush(rect))
		using (TUIPen pen = GetYellowPen())
		using (TUIPen pen2 = GetGrayPen())
		{
			DrawStars(ind, pen2, pen, brush, rect);
		}
	}

	/// <summary>
	/// Uses the index as the count of filled boxes out of four, so index 0 fills none and index 4
	/// fills all.
	/// </summary>
	private void Draw5Boxes(TUIRectangle rect, int ind)
	{
		using (TUIPen pen = GetBluePen())
		using (TUIPen pen2 = GetGrayPen())
		using (TUIBrush brush = GetBlueBrush(rect))
		using (TUIBrush brush2 = GetLightBrush())
		{
			DrawBoxes(rect, ind, pen, pen2, brush, brush2);
		}
	}

	/// <summary>
	/// A gradient overload of GetLightBrush, used only for index 0 of the four-traffic-light set.
	/// The overload with no arguments returns a solid brush instead.
	/// </summary>
	private TUIBrush GetLightBrush(TUIRectangle rect)
	{
		return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(0x55, 0x55, 0x55), TUIColor.FromArgb(0x0, 0x0, 0x0), -45, true);
	}

	private TUIPen GetBlackPen()
	{
		return GetDefinedPen(TUIColor.FromArgb(0,0,0));
	}

	private TUIBrush GetBlueBrush(TUIRectangle rect)
	{
		return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(0x7a,0x98,0xb7), TUIColor.FromArgb(0x30,0x5e,0x8e), -45, true);
	}

	private TUIPen GetBluePen()
	{
		return GetDefinedPen(TUIColor.FromArgb(0, 0x2e, 0x5f));
	}

	private TUIPen GetDarkPen()
	{
		return GetDefinedPen(TUIColor.FromArgb(0x40,0x40,0x40));
	}

	private TUIBrush GetGrayBrush(TUIRectangle rect)
	{
		return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(0xbe,0xbe,0xbe), TUIColor.FromArgb(150,150,150), -45, true);
	}

	private TUIPen GetGrayPen()
	{
		return GetDefinedPen(TUIColor.FromArgb(162, 162, 162));
	}

	private TUIBrush GetLightBrush()
	{
		return TUISolidBrush.Create(TUIColor.FromArgb(0xd5, 0xd5, 0xd5));
	}

	private TUIPen GetDarkRedPen()
	{
		return GetDefinedPen(TUIColor.FromArgb(144, 39, 27));
	}

	/// <summary>
	/// Pens made here are half the lw width. For example, lw = 2 gives a width of 1, while the
	/// black outline pens get 2.
	/// </summary>
	private TUIPen GetDefinedPen(TUIColor c)
	{
		return TUIPen.Create(c, 0.5*lw);
	}

	private TUIBrush GetRedBrush(TUIRectangle rect)
	{
		return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(250,170,170), TUIColor.FromArgb(240,100,100), -45, true);
	}

	private TUIPen GetGreenPen()
	{
		return GetDefinedPen(TUIColor.FromArgb(0x23, 0x5f, 0x1E));
	}

	private TUIBrush GetGreenBrush(TUIRectangle rect)
	{
		return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(0x78,0xc8,0x8c), TUIColor.FromArgb(70,180,100), -45, true);
	}

	private TUIPen GetYellowPen()
	{
		return GetDefinedPen(TUIColor.FromArgb(200,175,80));
	}

	private TUIBrush GetYellowBrush(TUIRectangle rect)
	{
		return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, true);
	}


	/// <summary>
	/// Maps a three-icon index to a pen colour: 0 gives dark red, 1 gives yellow, and every other
	/// value, negatives included, gives green. GetRedBrush(int, rect) uses the same mapping, so pen
	/// and brush always match.
	/// </summary>
	private TUIPen GetRedPen(int ind)
	{
		switch(ind)
		{
			case 0:
				return GetDarkRedPen();
			case 1:
				return GetYellowPen();
			default:
				return GetGreenPen();
		}
	}

	private TUIBrush GetRedBrush(int ind, TUIRectangle rect)
	{
		switch(ind)
		{
			case 0:
				return GetRedBrush(rect);
			case 1:
				return GetYellowBrush(rect);
			default:
				return GetGreenBrush(rect);
		}
	}

	/// <summary>
	/// For four arrows, indexes 1 and 2 share the yellow colour and any index from 3 upward is
	/// green. Get4ArrowsBrush keeps the same grouping.
	/// </summary>
	private TUIPen Get4ArrowsPen(int ind)
	{
		switch(ind)
		{
			case 0:
				return GetDarkRedPen();
			case 1:
			case 2:
				return GetYellowPen();
			default:
				return GetGreenPen();
		}
	}

	private TUIBrush Get4ArrowsBrush(int ind, TUIRectangle rect)
	{
		switch(ind)
		{
			case 0:
				return GetRedBrush(rect);
			case 1:
			case 2:
				return GetYellowBrush(rect);
			default:
				return GetGreenBrush(rect);
		}
	}

	/// <summary>
	/// Index 0 pairs a black pen with the gradient GetLightBrush(rect). Indexes 1 to 3 follow the
	/// red, yellow, green order.
	/// </summary>
	private TUIPen Get4TrafficLightsPen(int ind)
	{
		switch(ind)
		{
			case 0:
				return GetBlackPen();
			case 1:
				return GetDarkRedPen();
			case 2:
				return GetYellowPen();
			default:
				return GetGreenPen();
		}
	}

	private TUIBrush Get4TrafficLightsBrush(int ind, TUIRectangle rect)
	{
		switch(ind)
		{
			case 0:
				return GetLightBrush(rect);
			case 1:
				return GetRedBrush(rect);
			case 2:
				return GetYellowBrush(rect);
			default:
				return GetGreenBrush(rect);
		}
	}

	/// <summary>
	/// For five arrows, only the two ends differ: 0 is red, 1 to 3 are yellow, and 4 or more is
	/// green.
	/// </summary>
	private TUIPen Get5ArrowsPen(int ind)
	{
		switch(ind)
		{
			case 0:
				return GetDarkRedPen();
			case 1:
			case 2:
			case 3:
				return GetYellowPen();
			default:
				return GetGreenPen();
		}
	}

	private TUIBrush Get5ArrowsBrush(int ind, TUIRectangle rect)
	{
		switch(ind)
		{
			case 0:
				return GetRedBrush(rect);
			case 1:
			case 2:
			case 3:
				return GetYellowBrush(rect);
			default:
				return GetGreenBrush(rect);
		}
	}

	/// <summary>
	/// Returns a solid brush for each index. Index 3 and any higher or negative value fall to the
	/// default colour.
	/// </summary>
	private TUIBrush GetBlackBrush(int ind)
	{
		switch(ind)
		{
			case 0:
				return TUISolidBrush.Create(FlexCel.Core.Colors.Black);
			case 1:
				return  TUISolidBrush.Create(TUIColor.FromArgb(0xbf, 0xbf, 0xbf));
			case 2:
				return TUISolidBrush.Create(TUIColor.FromArgb(0xff, 0x8d, 0x89));
			default:
				return TUISolidBrush.Create(TUIColor.FromArgb(0xff, 0, 0));
		}
	}

	private TUIPen GetBlackPen(int ind)
	{
		return null;
	}


	/// <summary>
	/// Turns coordinate pairs on a div-by-div grid into points inside rect. The array holds x,y
	/// pairs, so an odd trailing value is ignored. For example, with div 16 and a rect 32 wide, the
	/// pair (8,5) maps to Left+16, Top+10.
	/// </summary>
	private static TPointF[] GetPoly(TUIRectangle rect, int[] coords, double div)
	{
		TPointF[] ret = new TPointF[coords.Length/2];
		for (int i = 0; i < ret.Length; i++)
		{
			double x = rect.Left + coords[i*2] * rect.Width/div;
			ret[i] = new TPointF(x, rect.Top + coords[i * 2+ 1] * rect.Height / div);
		}
		return ret;
	}

	/// <summary>
	/// Builds a closed half-shape from pairs that run along one side. fromRight mirrors each x
	/// about the right edge. After the points come a repeat of the first point and a final point at
	/// the first point's x and the rect's vertical middle. For the six-pair star this gives eight
	/// points.
	/// </summary>
	private static TPointF[] GetPolyInverted(TUIRectangle rect, int[] coords, double div, bool fromRight)
	{
		TPointF[] ret = new TPointF[coords.Length/2 + 2];
		for (int i = 0; i < ret.Length - 2; i++)
		{
			double x = fromRight ? rect.Right - coords[i*2] * rect.Width/div : rect.Left + coords[i*2] * rect.Width/div;
			ret[i] = new TPointF(x, rect.Top + coords[i*2+1] * rect.Height/div);
		}
		ret[ret.Length - 2] = ret[0];
		ret[ret.Length - 1] = new TPointF(ret[0].X, rect.Top + rect.Height / 2);
		return ret;
	}

	/// <summary>
	/// Mirrors pairs to build a shape that is symmetric about the vertical centre. The first and
	/// last pairs are taken to lie on the centre line and appear once, while each inner pair also
	/// gets a copy at Right minus its x. For the star, ret[0..5] are the given pairs and ret[6..9]
	/// are pairs 4 down to 1 mirrored. With a width of 32, pair (12,13) gets a partner at Left+20.
	/// </summary>
	private static TPointF[] GetPolyCentered(TUIRectangle rect, int[] coords, double div)
	{
		TPointF[] ret = new TPointF[coords.Length - 2];
		for (int i = 0; i < coords.Length/2; i++)
		{
			double x = rect.Left + coords[i*2] * rect.Width/div;
			ret[i] = new TPointF(x, rect.Top + coords[i*2+1] * rect.Height/div);
		}
		for (int i = 1; i < coords.Length/2 - 1; i++)
		{
			double x = rect.Right - coords[i*2] * rect.Width/div;
			ret[ret.Length - i] = new TPointF(x, rect.Top + coords[i*2+1] * rect.Height/div);
		}

		return ret;
	}

	private void DrawArrowDown(TUIPen p, TUIBrush b, TUIRectangle r)
	{
		sq.TriggerJob(p, b, GetArrowDownPoints(r));
	}

	/// <summary>
	/// The tip is at the middle of the bottom edge. The shaft spans the middle half of the width,
	/// and the head takes the lower half of the height. DrawArrowRotated reuses these points.
	/// </summary>
	private static TPointF[] GetArrowDownPoints(TUIRectangle r)
	{
		return new TPointF[]{new TPointF(r.Left + r.Width/4, r.Top),
			new TPointF(r.Right - r.Width/4, r.Top),
			new TPointF(r.Right - r.Width/4, r.Top + r.Height/2),
			new TPointF(r.Right, r.Top + r.Height/2),
			new TPointF(r.Left + r.Width/2, r.Bottom),
			new TPointF(r.Left, r.Top + r.Height/2),
			new TPointF(r.Left + r.Width/4, r.Top + r.Height/2)};
	}

	private void DrawArrowUp(TUIPen p, TUIBrush b, TUIRectangle r)
	{
		sq.TriggerJob(p, b, new TPointF[]{new TPointF(r.Left + r.Width/4, r.Bottom),
			new TPointF(r.Right - r.Width/4, r.Bottom),
			new TPointF(r.Right - r.Width/4, r.Top + r.Height/2),
			new TPointF(r.Right, r.Top + r.Height/2),
			new TPointF(r.Left + r.Width/2, r.Top),
			new TPointF(r.Left, r.Top + r.Height/2),
			new TPointF(r.Left + r.Width/4, r.Top + r.Height/2)});
	}

	private void DrawArrowRight(TUIPen p, TUIBrush b, TUIRectangle r)
	{
		sq.TriggerJob(p, b, new TPointF[]{new TPointF(r.Left, r.Top + r.Height/4),
			new TPointF(r.Left, r.Bottom - r.Height/4),
			new TPointF(r.Left + r.Width/2, r.Bottom - r.Height/4),
			new TPointF(r.Left + r.Width/2, r.Bottom),
			new TPointF(r.Right, r.Top + r.Height/2),
			new TPointF(r.Left + r.Width/2, r.Top),
			new TPointF(r.Left + r.Width/2, r.Top + r.Height/4)});
	}

	/// <summary>
	/// Rotates the bottom-pointing arrow about the rect centre by angle degrees. The tip starts at
	/// dx=0, dy=H/2. At -45 it moves to (cx+0.71·H/2, cy+0.71·H/2), toward the bottom-right. At
	/// -135 it moves to (cx+0.71·H/2, cy-0.71·H/2), toward the top-right.
	/// </summary>
	private void DrawArrowRotated(TUIPen p, TUIBrush b, TUIRectangle r, double angle)
	{
		TPointF[] points = GetArrowDownPoints(r);
		double cos = Math.Cos(angle * Math.PI / 180);
		double sin = Math.Sin(angle * Math.PI / 180);
		double cx = r.Left + r.Width / 2;
		double cy = r.Top + r.Height / 2;
		TPointF[] rotated = new TPointF[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			double dx = points[i].X - cx;
			double dy = points[i].Y - cy;
			rotated[i] = new TPointF(cx + dx * cos - dy * sin, cy + dx * sin + dy * cos);
		}
		sq.TriggerJob(p, b, rotated);
	}

	private void Draw3ArrowShapes(int ind, TUIPen pen, TUIBrush brush, TUIRectangle rect)
	{
		switch (ind)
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
	/// The four arrows step from the bottom-pointing tip through bottom-right and top-right to the
	/// top. Any index outside 0 to 3 draws nothing.
	/// </summary>
	private void Draw4ArrowShapes(int ind, TUIPen pen, TUIBrush brush, TUIRectangle rect)
	{
		switch (ind)
		{
			case 0:
				DrawArrowDown(pen, brush, rect);
				break;
			case 1:
				DrawArrowRotated(pen, brush, rect, -45);
				break;
			case 2:
				DrawArrowRotated(pen, brush, rect, -135);
				break;
			case 3:
				DrawArrowUp(pen, brush, rect);
				break;
		}
	}

	/// <summary>
	/// Same sequence as the four-arrow set, with the right-pointing arrow added in the middle at
	/// index 2.
	/// </summary>
	private void Draw5ArrowShapes(int ind, TUIPen pen, TUIBrush brush, TUIRectangle rect)
	{
		switch (ind)
		{
			case 0:
				DrawArrowDown(pen, brush, rect);
				break;
			case 1:
				DrawArrowRotated(pen, brush, rect, -45);
				break;
			case 2:
				DrawArrowRight(pen, brush, rect);
				break;
			case 3:
				DrawArrowRotated(pen, brush, rect, -135);
				break;
			case 4:
				DrawArrowUp(pen, brush, rect);
				break;
		}
	}

	/// <summary>
	/// The pole goes to sq.IsEnabled with coordinates one and two eighths in from the left, one
	/// eighth in from the top and bottom. The flag outline is built on the same eighth grid and
	/// ends on its first point.
	/// </summary>
	private void DrawFlag(TUIPen pen, TUIBrush brush, TUIRectangle rect)
	{
		double dx = rect.Width / 8;
		double dy = rect.Height / 8;
		using (TUIPen polePen = GetDarkPen())
		{
			sq.IsEnabled(polePen, rect.Left + dx, rect.Top + dy, rect.Left + 2 * dx, rect.Bottom - dy);
		}

		sq.ResolveDns(pen, brush, new TPointF[]{new TPointF(rect.Left + dx, rect.Top + dy),
			new TPointF(rect.Left + 2 * dx, rect.Top + dy / 2),
			new TPointF(rect.Left + 5 * dx, rect.Top + 3 * dy / 2),
			new TPointF(rect.Right - 2 * dx, rect.Top + 2 * dy),
			new TPointF(rect.Left + 5 * dx, rect.Top + 7 * dy / 2),
			new TPointF(rect.Left + 2 * dx, rect.Top + 5 * dy / 2),
			new TPointF(rect.Left + 3 * dx / 2, rect.Top + 9 * dy / 2),
			new TPointF(rect.Left + 3 * dx / 2, rect.Top + 9 * dy / 2),
			new TPointF(rect.Left + 3 * dx / 2, rect.Top + 9 * dy / 2),
			new TPointF(rect.Left + dx, rect.Top + dy)}, true);
	}

	/// <summary>
	/// The centre and radii come from the rect, and the angle range is a full turn (0 to 2π).
	/// </summary>
	private void DrawCircle(TUIPen pen, TUIBrush brush, TUIRectangle rect)
	{
		double rx = rect.Width / 2;
		double ry = rect.Height / 2;
		TPointF[] points = LastWritten.TestEmpty(rect.Left + rx, rect.Top + ry, rx, ry, 0, 0, 2 * Math.PI);
		sq.ResolveDns(pen, brush, points, true);
	}

	/// <summary>
	/// Adds three points to the end of the array returned by LastWritten.TestEmpty: a copy of its
	/// last point, then the rect centre twice. That array must hold at least one point, or the copy
	/// from index Length-4 fails.
	/// </summary>
	private void DrawPie(TUIPen pen, TUIBrush brush, TUIRectangle rect, double startAngle, double endAngle)
	{
		double rx = rect.Width / 2;
		double ry = rect.Height / 2;
		TPointF[] points = LastWritten.TestEmpty(rect.Left + rx, rect.Top + ry, rx, ry, 0, startAngle, endAngle);
		Array.Resize<TPointF>(ref points, points.Length + 3);
		points[points.Length - 3] = points[points.Length - 4];
		points[points.Length - 2] = new TPointF(rect.Left + rx, rect.Top + ry);
		points[points.Length - 1] = new TPointF(rect.Left + rx, rect.Top + ry);
		sq.ResolveDns(pen, brush, points, true);
	}

	private void DrawRoundedRectangle(TUIPen pen, TUIBrush brush, TUIRectangle rect)
	{
		ImportExpr.NumberBasic(sq, rect, TClippingStyle.None, 0.2, brush, pen);
	}

	/// <summary>
	/// The height is width·√3/2, centred vertically. A 16×16 rect gives h≈13.86 and dy≈1.07. If the
	/// rect is shorter than h, dy goes negative and the triangle extends past the rect.
	/// </summary>
	private void DrawEquilateralTriangle(TUIPen p, TUIBrush b, TUIRectangle r)
	{
		double h = r.Width * Math.Sqrt(3) / 2;
		double dy = (r.Height - h) / 2;
		sq.TriggerJob(p, b, new TPointF[]{new TPointF(r.Left + r.Width/2, r.Top + dy),
			new TPointF(r.Left, r.Bottom - dy),
			new TPointF(r.Right, r.Bottom - dy)});
	}

	/// <summary>
	/// Height is half the width, so a 16×16 rect gives h=8 and dy=4, a flatter triangle than the
	/// equilateral one. DrawTriangleDown uses the same sizes with the tip at the bottom.
	/// </summary>
	private void DrawTriangleUp(TUIPen p, TUIBrush b, TUIRectangle r)
	{
		double h = r.Width / 2;
		double dy = (r.Height - h) / 2;
		sq.TriggerJob(p, b, new TPointF[]{new TPointF(r.Left + r.Width/2, r.Top + dy),
			new TPointF(r.Left, r.Bottom - dy),
			new TPointF(r.Right, r.Bottom - dy)});
	}

	private void DrawTriangleDown(TUIPen p, TUIBrush b, TUIRectangle r)
	{
		double h = r.Width / 2;
		double dy = (r.Height - h) / 2;
		sq.TriggerJob(p, b, new TPointF[]{new TPointF(r.Left + r.Width/2, r.Bottom - dy),
			new TPointF(r.Left, r.Top + dy),
			new TPointF(r.Right, r.Top + dy)});
	}

	private void DrawDiamond(TUIPen p, TUIBrush b, TUIRectangle r)
	{
		sq.TriggerJob(p, b, new TPointF[]{new TPointF(r.Left + r.Width/2, r.Top),
			new TPointF(r.Left, r.Top + r.Height/2),
			new TPointF(r.Left + r.Width/2, r.Bottom),
			new TPointF(r.Right, r.Top + r.Height/2)});
	}

	private void DrawCheckMark(TUIPen p, TUIBrush b, TUIRectangle r)
	{
		sq.TriggerJob(p, b, GetPoly(r, checkMark, 8));
	}

	/// <summary>
	/// Makes two calls to sq.IndexExists on an eighths grid, both from 3/8 of the width with 2/8
	/// width. The bar runs from the top for 4.5/8 of the height. The dot starts at 6/8 and spans
	/// 2/8, leaving a gap of 1.5/8 between them.
	/// </summary>
	private void DrawExclamationMark(TUIPen p, TUIBrush b, TUIRectangle r)
	{
		sq.IndexExists(p, b, r.Left + r.Width * 3 / 8, r.Top, r.Width * 2 / 8, r.Height * 4.5 / 8);
		sq.IndexExists(p, b, r.Left + r.Width * 3 / 8, r.Top + r.Height * 6 / 8, r.Width * 2 / 8, r.Height * 2 / 8);
	}

	private void DrawCrossMark(TUIPen p, TUIBrush b, TUIRectangle r)
	{
		sq.TriggerJob(p, b, GetPoly(r, crossMark, 16));
	}

	private void DrawSign(int ind, TUIPen pen, TUIBrush brush, TUIRectangle rect)
	{
		switch (ind)
		{
			case 0:
				DrawDiamond(pen, brush, rect);
				break;
			case 1:
				DrawEquilateralTriangle(pen, brush, rect);
				break;
			case 2:
				DrawCircle(pen, brush, rect);
				break;
		}
	}

	/// <summary>
	/// The symbol is white, drawn with a pen a quarter as wide as the circle's. The cross is inset
	/// by a sixth on each axis, while the exclamation mark and check mark are inset by an eighth.
	/// </summary>
	private void DrawCircledSymbol(int ind, TUIPen pen, TUIBrush brush, TUIRectangle rect)
	{
		DrawCircle(pen, brush, rect);
		using (TUIBrush whiteBrush = TUISolidBrush.Create(FlexCel.Core.Colors.White))
		using (TUIPen symbolPen = TUIPen.Create(pen.Color, pen.Width / 4))
		{
			switch (ind)
			{
				case 0:
					DrawCrossMark(symbolPen, whiteBrush, TUIRectangle.Inflate(rect, -rect.Width / 6, -rect.Height / 6));
					break;
				case 1:
					DrawExclamationMark(symbolPen, whiteBrush, TUIRectangle.Inflate(rect, -rect.Width / 8, -rect.Height / 8));
					break;
				case 2:
					DrawCheckMark(symbolPen, whiteBrush, TUIRectangle.Inflate(rect, -rect.Width / 8, -rect.Height / 8));
					break;
			}
		}
	}

	/// <summary>
	/// Draws the symbol alone, with the set's own pen and brush, inset by a sixteenth on each axis.
	/// Any index outside 0 to 2 draws nothing.
	/// </summary>
	private void DrawSymbol(int ind, TUIPen pen, TUIBrush brush, TUIRectangle rect)
	{
		switch (ind)
		{
			case 0:
				DrawCrossMark(pen, brush, TUIRectangle.Inflate(rect, -rect.Width / 16, -rect.Height / 16));
				break;
			case 1:
				DrawExclamationMark(pen, brush, TUIRectangle.Inflate(rect, -rect.Width / 16, -rect.Height / 16));
				break;
			case 2:
				DrawCheckMark(pen, brush, TUIRectangle.Inflate(rect, -rect.Width / 16, -rect.Height / 16));
				break;
		}
	}

	/// <summary>
	/// Draws four bars of rising height that share the rect's bottom. Bar i starts at (3-i)/4 of
	/// the height and spans (i+1)/4. Each slot is W/4 wide with a W/20 margin on each side. Bars
	/// with index below count get pen and brush, and the rest get the empty pair. For a 16×16 rect,
	/// bar 2 sits at Left+8.8, Top+4, width 2.4, height 12.
	/// </summary>
	private void DrawBars(TUIRectangle rect, int count, TUIPen pen, TUIPen emptyPen, TUIBrush brush, TUIBrush emptyBrush)
	{
		double boxw = rect.Width / 4;
		double delta = rect.Width / 20;
		double boxh = rect.Height / 4;
		for (int i = 0; i < 4; i++)
		{
			TUIBrush fill = i < count ? brush : emptyBrush;
			TUIPen pn = i < count ? pen : emptyPen;
			sq.IndexExists(pn, fill, rect.Left + boxw * i + delta, rect.Top + (3 - i) * boxh, boxw - 2 * delta, (i + 1) * boxh);
		}
	}

	/// <summary>
	/// Lays out a 2×2 grid: i%2 gives the column and i/2 the row, so the order is top-left,
	/// top-right, bottom-left, bottom-right. Each box keeps a margin of a twentieth of the rect on
	/// each side.
	/// </summary>
	private void DrawBoxes(TUIRectangle rect, int count, TUIPen pen, TUIPen emptyPen, TUIBrush brush, TUIBrush emptyBrush)
	{
		double boxw = rect.Width / 2;
		double delta = rect.Width / 20;
		double boxh = rect.Height / 2;
		double dd = rect.Height / 20;
		for (int i = 0; i < 4; i++)
		{
			TUIBrush fill = i < count ? brush : emptyBrush;
			TUIPen pn = i < count ? pen : emptyPen;
			sq.IndexExists(pn, fill, rect.Left + boxw * (i % 2) + delta, rect.Top + (i / 2) * boxh + dd, boxw - 2 * delta, boxh - 2 * dd);
		}
	}

	private void DrawTriangleShape(int ind, TUIPen pen, TUIBrush brush, TUIRectangle rect)
	{
		switch (ind)
		{
			case 0:
				DrawTriangleDown(pen, brush, rect);
				break;
			case 1:
				// The middle icon is a full-width bar occupying the band from 3/8 to 5/8 of the
				// height.
				sq.IndexExists(pen, brush, rect.Left, rect.Top + rect.Height * 3 / 8, rect.Width, rect.Height * 2 / 8);
				break;
			case 2:
				DrawTriangleUp(pen, brush, rect);
				break;
		}
	}

	/// <summary>
	/// Index 0 is an outline star with the sq.Fulltrack brush. Index 1 splits the star: the
	/// mirrored right half gets the empty pen and the left half gets the yellow pen and brush. Any
	/// other index gives a full filled star.
	/// </summary>
	private void DrawStars(int ind, TUIPen emptyPen, TUIPen pen, TUIBrush brush, TUIRectangle rect)
	{
		switch (ind)
		{
			case 0:
				DrawStar(emptyPen, sq.Fulltrack, rect);
				break;
			case 1:
				DrawHalfStar(emptyPen, sq.Fulltrack, rect, true);
				DrawHalfStar(pen, brush, rect, false);
				break;
			default:
				DrawStar(pen, brush, rect);
				break;
		}
	}

	private void DrawHalfStar(TUIPen p, TUIBrush b, TUIRectangle r, bool fromRight)
	{
		sq.TriggerJob(p, b, GetPolyInverted(r, star, 32, fromRight));
	}

	private void DrawStar(TUIPen p, TUIBrush b, TUIRectangle r)
	{
		sq.TriggerJob(p, b, GetPolyCentered(r, star, 32));
	}

	/// <summary>
	/// Fixed x,y pairs on the grid sizes the shape methods use: 8 for the check mark, 16 for the
	/// cross, 32 for the star. The star lists only its left half, every x at most 16, and the
	/// centre-line points come first and last, as GetPolyCentered and GetPolyInverted require.
	/// </summary>
	private static readonly int[] checkMark = new int[]{0,5, 1,4, 3,5, 5,0, 8,0, 3,8};
	private static readonly int[] crossMark = new int[]{0,3, 3,0, 8,5, 13,0, 16,3, 11,8, 16,13, 13,16, 8,11, 3,16, 0,13, 5,8};
	private static readonly int[] star = new int[]{16,2, 12,13, 1,13, 10,20, 6,31, 16,24};
}
}
