/*
 * Draws one icon of a conditional-format icon set into a rectangle, choosing shape and colors from
 * the set and the icon's zero-based index. AssertMany dispatches on the set to a per-set method.
 * That method creates the pen and brush for the index in using blocks and passes them to a shape
 * builder. Shape builders either compute point lists scaled to the rectangle (arrows, triangles,
 * stars, crosses, check marks) or compute rectangle bounds (bars, boxes), and hand them to the
 * Canvas field. The created pens and brushes are disposed when each per-set method returns, so
 * none outlives a single icon.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// The only instance state is the canvas, so one instance can draw any number of icons one
	/// after another.
	/// </summary>
	class FakeBehavior
	{
		/// <summary>
		/// Target of every drawing call. It also supplies the members UserStackFrame, Operands and
		/// AssignToken, which FiveQuarters, ThreeTrafficLights2 and Stars3 pass as pen or brush
		/// instead of creating their own, so those are not disposed here.
		/// </summary>
		private readonly SC_ACTION_TYPE Canvas;
		public FakeBehavior(SC_ACTION_TYPE aCanvas)
		{ Canvas = aCanvas; }

		/// <summary>
		/// Index 0 selects the first icon of a set; e.g. Set3Arrows with index 0 gives a red down
		/// arrow and index 2 a green up arrow. A set missing from this switch draws nothing. An
		/// out-of-range index mostly draws nothing, since most shape switches have no default, but
		/// the color pickers and Stars3 fall to their default branch.
		/// </summary>
		public void AssertMany(TUIRectangle r, TCondFmtIconSet iconSet, int iconIndex)
		{
			switch (iconSet)
			{
				case TCondFmtIconSet.Set3Arrows:
					ThreeArrows(r, iconIndex);
					break;

				case TCondFmtIconSet.Set3ArrowsGray:
					ThreeArrowsGray(r, iconIndex);
					break;

				case TCondFmtIconSet.Set3Flags:
					ThreeFlags(r, iconIndex);
					break;

				case TCondFmtIconSet.Set3TrafficLights1:
					ThreeTrafficLights1(r, iconIndex);
					break;

				case TCondFmtIconSet.Set3TrafficLights2:
					ThreeTrafficLights2(r, iconIndex);
					break;

				case TCondFmtIconSet.Set3Signs:
					ThreeSigns(r, iconIndex);
					break;

				case TCondFmtIconSet.Set3Symbols:
					ThreeSymbols(r, iconIndex);
					break;

				case TCondFmtIconSet.Set3Symbols2:
					ThreeSymbols2(r, iconIndex);
					break;

				case TCondFmtIconSet.Set4Arrows:
					FourArrows(r, iconIndex);
					break;

				case TCondFmtIconSet.Set4ArrowsGray:
					FourArrowsGray(r, iconIndex);
					break;

				case TCondFmtIconSet.Set4RedToBlack:
					FourRedToBlack(r, iconIndex);
					break;

				case TCondFmtIconSet.Set4Rating:
					FourRating(r, iconIndex);
					break;

				case TCondFmtIconSet.Set4TrafficLights:
					FourTrafficLights(r, iconIndex);
					break;

				case TCondFmtIconSet.Set5Arrows:
					FiveArrows(r, iconIndex);
					break;

				case TCondFmtIconSet.Set5ArrowsGray:
					FiveArrowsGray(r, iconIndex);
					break;

				case TCondFmtIconSet.Set5Rating:
					FiveRating(r, iconIndex);
					break;

				case TCondFmtIconSet.Set5Quarters:
					FiveQuarters(r, iconIndex);
					break;

				case TCondFmtIconSet.Set3Triangles:
					ThreeTriangles(r, iconIndex);
					break;

				case TCondFmtIconSet.Set3Stars:
					ThreeStars(r, iconIndex);
					break;

				case TCondFmtIconSet.Set5Boxes:
					FiveBoxes(r, iconIndex);
					break;
			}
		}


		/// <summary>
		/// Pen, brush and shape all follow the same index, so 0 pairs red with the down arrow, 1
		/// yellow with the right arrow and 2 green with the up arrow.
		/// </summary>
		private void ThreeArrows(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush br = Brush3(r, iconIndex))
			using (TUIPen pen = Pen3(iconIndex))
				Arrows3(iconIndex, pen, br, r);
		}

		/// <summary>
		/// Same shapes as ThreeArrows, but every index gets the one gray gradient and dark gray
		/// pen, so only the arrow direction tells the icons apart.
		/// </summary>
		private void ThreeArrowsGray(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush gray = GrayBrush(r))
			using (TUIPen grayPen = GrayPen())
				Arrows3(iconIndex, grayPen, gray, r);
		}

		/// <summary>
		/// The flag outline does not depend on the index; only its red, yellow or green coloring
		/// does.
		/// </summary>
		private void ThreeFlags(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush br = Brush3(r, iconIndex))
			using (TUIPen pen = Pen3(iconIndex))
				Flag(pen, br, r);
		}

		private void ThreeTrafficLights1(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush br = Brush3(r, iconIndex))
			using (TUIPen pen = Pen3(iconIndex))
				Circle(pen, br, r);
		}

		/// <summary>
		/// A rounded rectangle is drawn first with the canvas's own UserStackFrame and Operands
		/// members. The colored circle comes after it, shrunk by an eighth of r's width and height
		/// through Inflate.
		/// </summary>
		private void ThreeTrafficLights2(TUIRectangle r, int iconIndex)
		{
			RoundedRect(Canvas.UserStackFrame, Canvas.Operands, r);
			using (TUIBrush br = Brush3(r, iconIndex))
			using (TUIPen pen = Pen3(iconIndex))
				Circle(pen, br, TUIRectangle.Inflate(r, -r.Width/8, -r.Height/8));
		}

		/// <summary>
		/// Index 0 is a red diamond, 1 a yellow triangle and 2 a green circle.
		/// </summary>
		private void ThreeSigns(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush br = Brush3(r, iconIndex))
			using (TUIPen pen = Pen3(iconIndex))
				Signs3(iconIndex, pen, br, r);
		}

		private void ThreeSymbols(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush br = Brush3(r, iconIndex))
			using (TUIPen pen = Pen3(iconIndex))
				Symbols3(iconIndex, pen, br, r);
		}

		/// <summary>
		/// Same marks as ThreeSymbols without the circle, so the mark itself carries the red,
		/// yellow or green fill.
		/// </summary>
		private void ThreeSymbols2(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush br = Brush3(r, iconIndex))
			using (TUIPen pen = Pen3(iconIndex))
				Symbols3NoCircle(iconIndex, pen, br, r);
		}

		/// <summary>
		/// Pen4Arrows and Brush4Arrows color both middle arrows yellow: 0 is red down, 1 and 2 are
		/// yellow diagonals, 3 is green up.
		/// </summary>
		private void FourArrows(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush br = Brush4Arrows(r, iconIndex))
			using (TUIPen pen = Pen4Arrows(iconIndex))
				Arrows4(iconIndex, pen, br, r);
		}

		private void FourArrowsGray(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush gray = GrayBrush(r))
			using (TUIPen grayPen = GrayPen())
				Arrows4(iconIndex, grayPen, gray, r);
		}

		/// <summary>
		/// Solid fills from RedToBlackBrush are black, (191,191,191), (255,141,137) and (255,0,0)
		/// for indexes 0 to 3 and above.
		/// </summary>
		private void FourRedToBlack(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush br = RedToBlackBrush(iconIndex))
			using (TUIPen pen = RedToBlackPen(iconIndex))
				Circle(pen, br, r);
		}

		/// <summary>
		/// Passes iconIndex + 1 as the bar count, so index 0 already fills one of the four bars and
		/// index 3 fills all four. FiveRating passes the index unchanged, so there index 0 fills
		/// none.
		/// </summary>
		private void FourRating(TUIRectangle r, int iconIndex)
		{
			using (TUIPen bluePen = BluePen())
			using (TUIPen lightGrayPen = LightGrayPen())
			using (TUIBrush blueBrush = BlueBrush(r))
			using (TUIBrush lightGrayBrush = LightGrayBrush())
				RatingBars(r, iconIndex + 1, bluePen, lightGrayPen, blueBrush, lightGrayBrush);
		}

		/// <summary>
		/// Per Pen4 and Brush4: index 0 is black, 1 red, 2 yellow, and 3 or more green.
		/// </summary>
		private void FourTrafficLights(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush br = Brush4(r, iconIndex))
			using (TUIPen pen = Pen4(iconIndex))
				Circle(pen, br, r);
		}

		/// <summary>
		/// Pen5 and Brush5 give red for 0, yellow for 1 to 3, and green for 4 and above.
		/// </summary>
		private void FiveArrows(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush br = Brush5(r, iconIndex))
			using (TUIPen pen = Pen5(iconIndex))
				Arrows5(iconIndex, pen, br, r);
		}

		private void FiveArrowsGray(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush gray = GrayBrush(r))
			using (TUIPen grayPen = GrayPen())
				Arrows5(iconIndex, grayPen, gray, r);
		}

		/// <summary>
		/// The count equals iconIndex, so index 4 fills all four bars.
		/// </summary>
		private void FiveRating(TUIRectangle r, int iconIndex)
		{
			using (TUIPen bluePen = BluePen())
			using (TUIPen lightGrayPen = LightGrayPen())
			using (TUIBrush blueBrush = BlueBrush(r))
			using (TUIBrush lightGrayBrush = LightGrayBrush())
				RatingBars(r, iconIndex, bluePen, lightGrayPen, blueBrush, lightGrayBrush);
		}

		/// <summary>
		/// Indexes 0 to 3 draw a full circle with Canvas.AssignToken as brush. Indexes 1 to 3 then
		/// draw a pie over it with Canvas.Operands, starting at -π/2 and sweeping a quarter, half
		/// or three quarters of a turn (ending at 0, π/2 and π). Index 4 draws the whole circle
		/// with Operands. Any other index draws nothing.
		/// </summary>
		private void FiveQuarters(TUIRectangle r, int iconIndex)
		{
			switch (iconIndex)
			{
				case 0:
					Circle(Canvas.UserStackFrame, Canvas.AssignToken, r);
					break;

				case 1:
					Circle(Canvas.UserStackFrame, Canvas.AssignToken, r);
					Pie(Canvas.UserStackFrame, Canvas.Operands, r, -Math.PI/2, 0);
					break;

				case 2:
					Circle(Canvas.UserStackFrame, Canvas.AssignToken, r);
					Pie(Canvas.UserStackFrame, Canvas.Operands, r, -Math.PI/2, Math.PI/2);
					break;

				case 3:
					Circle(Canvas.UserStackFrame, Canvas.AssignToken, r);
					Pie(Canvas.UserStackFrame, Canvas.Operands, r, -Math.PI/2, Math.PI);
					break;

				case 4:
					Circle(Canvas.UserStackFrame, Canvas.Operands, r);
					break;
			}
		}

		/// <summary>
		/// Index 0 is a red downward triangle, 1 a yellow horizontal bar and 2 a green upward
		/// triangle.
		/// </summary>
		private void ThreeTriangles(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush br = Brush3(r, iconIndex))
			using (TUIPen pen = Pen3(iconIndex))
				Triangles3(iconIndex, pen, br, r);
		}

		/// <summary>
		/// Stars have their own palette: lightGrayPen goes with Canvas.AssignToken, and yellowPen
		/// goes with the yellow gradient; Stars3 decides which parts get each.
		/// </summary>
		private void ThreeStars(TUIRectangle r, int iconIndex)
		{
			using (TUIBrush yellow = YellowBrush(r))
			using (TUIPen yellowPen = YellowPen())
			using (TUIPen lightGrayPen = LightGrayPen())
				Stars3(iconIndex, lightGrayPen, yellowPen, yellow, r);
		}

		/// <summary>
		/// The index is the number of blue boxes out of four, so index 0 gives four gray boxes and
		/// index 4 four blue ones.
		/// </summary>
		private void FiveBoxes(TUIRectangle r, int iconIndex)
		{
			using (TUIPen bluePen = BluePen())
			using (TUIPen lightGrayPen = LightGrayPen())
			using (TUIBrush blueBrush = BlueBrush(r))
			using (TUIBrush lightGrayBrush = LightGrayBrush())
				Boxes(r, iconIndex, bluePen, lightGrayPen, blueBrush, lightGrayBrush);
		}


		/// <summary>
		/// Every gradient brush here runs at -45 degrees across r from a lighter to a darker shade,
		/// so it needs the icon's rectangle and is rebuilt for each icon.
		/// </summary>
		private TUIBrush BlackBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r,
				TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, false);
		}

		private TUIPen BlackPen()
		{
			return CreatePen(TUIColor.FromArgb(0, 0, 0));
		}

		private TUIBrush BlueBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r,
				TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, false);
		}

		private TUIPen BluePen()
		{
			return CreatePen(TUIColor.FromArgb(0, 46, 95));
		}

		private TUIPen GrayPen()
		{
			return CreatePen(TUIColor.FromArgb(64, 64, 64));
		}

		private TUIBrush GrayBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r,
				TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, false);
		}

		private TUIPen LightGrayPen()
		{
			return CreatePen(TUIColor.FromArgb(162, 162, 162));
		}

		/// <summary>
		/// A solid brush, so unlike the gradient brushes it needs no rectangle.
		/// </summary>
		private TUIBrush LightGrayBrush()
		{
			return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
		}

		private TUIPen RedPen()
		{
			return CreatePen(TUIColor.FromArgb(144, 39, 27));
		}

		/// <summary>
		/// All named pens in this class come through here with width 0.5. Symbols3 derives a
		/// narrower pen from one of them at a quarter of that width.
		/// </summary>
		private static TUIPen CreatePen(TUIColor c)
		{
			return TUIPen.Create(c, 0.5);
		}

		private TUIBrush RedBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r,
				TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, false);
		}

		private TUIPen GreenPen()
		{
			return CreatePen(TUIColor.FromArgb(35, 95, 30));
		}

		private TUIBrush GreenBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r,
				TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, false);
		}

		private TUIPen YellowPen()
		{
			return CreatePen(TUIColor.FromArgb(200, 175, 80));
		}

		private TUIBrush YellowBrush(TUIRectangle r)
		{
			return TUILinearGradientBrush.Create(r,
				TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, false);
		}

		/// <summary>
		/// Index 0 is red, 1 yellow, and anything else, including negative or large values, green.
		/// Brush3 keeps the same mapping so outline and fill agree.
		/// </summary>
		private TUIPen Pen3(int iconIndex)
		{
			switch (iconIndex)
			{
				case 0:
					return RedPen();

				case 1:
					return YellowPen();

				default:
					return GreenPen();
			}
		}

		private TUIBrush Brush3(TUIRectangle r, int iconIndex)
		{
			switch (iconIndex)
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
		/// Unlike Pen4, there is no black here, and both middle indexes share yellow.
		/// </summary>
		private TUIPen Pen4Arrows(int iconIndex)
		{
			if (iconIndex == 0)
				return RedPen();

			if (iconIndex == 1 || iconIndex == 2)
				return YellowPen();

			return GreenPen();
		}

		private TUIBrush Brush4Arrows(TUIRectangle r, int iconIndex)
		{
			if (iconIndex == 0)
				return RedBrush(r);

			if (iconIndex == 1 || iconIndex == 2)
				return YellowBrush(r);

			return GreenBrush(r);
		}

		private TUIPen Pen4(int iconIndex)
		{
			switch (iconIndex)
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

		private TUIBrush Brush4(TUIRectangle r, int iconIndex)
		{
			switch (iconIndex)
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
		/// Yellow covers the three middle indexes, 1 to 3, so five-arrow sets show only three
		/// colors.
		/// </summary>
		private TUIPen Pen5(int iconIndex)
		{
			if (iconIndex == 0)
				return RedPen();

			if (iconIndex >= 1 && iconIndex <= 3)
				return YellowPen();

			return GreenPen();
		}

		private TUIBrush Brush5(TUIRectangle r, int iconIndex)
		{
			if (iconIndex == 0)
				return RedBrush(r);

			if (iconIndex >= 1 && iconIndex <= 3)
				return YellowBrush(r);

			return GreenBrush(r);
		}

		/// <summary>
		/// Solid brushes, so unlike Brush4 no rectangle is needed; index 3 and above fall to pure
		/// red.
		/// </summary>
		private TUIBrush RedToBlackBrush(int iconIndex)
		{
			switch (iconIndex)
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

		private TUIPen RedToBlackPen(int iconIndex)
		{
			return null;
		}


		/// <summary>
		/// Reads vals as x,y pairs on a grid of divider units per side and maps each pair into r.
		/// E.g. with divider 8 and r at (0,0) sized 16x16, the pair (3,5) becomes (6,10). An
		/// odd-length vals drops its last value through the integer division.
		/// </summary>
		private static TPointF[] ScalePoints(TUIRectangle r, int[] vals, double divider)
		{
			TPointF[] p = new TPointF[vals.Length/2];
			for (int i = 0; i < p.Length; i++)
			{
				double x = r.Left + vals[i*2] * r.Width / divider;
				p[i] = new TPointF(x, r.Top + vals[i*2 + 1] * r.Height / divider);
			}

			return p;
		}

		/// <summary>
		/// Maps the pairs like ScalePoints, but when invert is set x is measured leftward from
		/// r.Right, mirroring the outline. Two points are then appended: the first point again, and
		/// a point below it at r's vertical middle. StarCoords begins and ends on x = 16 of 32, the
		/// center column, so each half star is closed along the vertical center line.
		/// </summary>
		private static TPointF[] HalfStarPoints(TUIRectangle r, int[] vals, double divider, bool invert)
		{
			TPointF[] p = new TPointF[vals.Length/2 + 2];
			for (int i = 0; i < p.Length - 2; i++)
			{
				double x = invert ? r.Right - vals[i*2] * r.Width / divider : r.Left + vals[i*2] * r.Width / divider;
				p[i] = new TPointF(x, r.Top + vals[i*2 + 1] * r.Height / divider);
			}

			p[p.Length - 2] = p[0];
			p[p.Length - 1] = new TPointF(p[0].X, r.Top + r.Height/2);

			return p;
		}

		/// <summary>
		/// Lays out all n = vals.Length/2 pairs in order. It then mirrors the inner pairs 1 to n-2
		/// from r.Right and writes them from the end of the array backwards, so the outline
		/// continues round the other side. The first and last pairs sit on the center column and
		/// are not repeated, which is why the array holds vals.Length - 2 points. For StarCoords
		/// that is 6 + 4 = 10 points.
		/// </summary>
		private static TPointF[] StarPoints(TUIRectangle r, int[] vals, double divider)
		{
			TPointF[] p = new TPointF[vals.Length - 2];
			for (int i = 0; i < vals.Length/2; i++)
			{
				double x = r.Left + vals[i*2] * r.Width / divider;
				p[i] = new TPointF(x, r.Top + vals[i*2 + 1] * r.Height / divider);
			}

			for (int i = 1; i < vals.Length/2 - 1; i++)
			{
				double x = r.Right - vals[i*2] * r.Width / divider;
				p[p.Length - i] = new TPointF(x, r.Top + vals[i*2 + 1] * r.Height / divider);
			}
			return p;
		}

		private void ArrowDown(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Canvas.CreateEndNode(pen, br, ArrowDownPoints(r));
		}

		/// <summary>
		/// Seven-point outline. A shaft spans the middle half of the width from the top down to the
		/// vertical middle, and a full-width head ends at the bottom center. RotatedArrow turns
		/// these same points.
		/// </summary>
		private static TPointF[] ArrowDownPoints(TUIRectangle r)
		{
			return new TPointF[]
			{
				new TPointF(r.Left+r.Width/4 , r.Top),
				new TPointF(r.Right-r.Width/4, r.Top),
				new TPointF(r.Right-r.Width/4, r.Top+r.Height/2),
				new TPointF(r.Right, r.Top+r.Height/2),
				new TPointF(r.Left + r.Width/2, r.Bottom),
				new TPointF(r.Left, r.Top+r.Height/2),
				new TPointF(r.Left+r.Width/4, r.Top+r.Height/2),
			};
		}

		/// <summary>
		/// ArrowDownPoints flipped about the horizontal middle: the shaft starts at the bottom and
		/// the tip is at the top center.
		/// </summary>
		private void ArrowUp(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Canvas.CreateEndNode(pen, br, new TPointF[]
			{
				new TPointF(r.Left+r.Width/4 , r.Bottom),
				new TPointF(r.Right-r.Width/4, r.Bottom),
				new TPointF(r.Right-r.Width/4, r.Top+r.Height/2),
				new TPointF(r.Right, r.Top+r.Height/2),
				new TPointF(r.Left + r.Width/2, r.Top),
				new TPointF(r.Left, r.Top+r.Height/2),
				new TPointF(r.Left+r.Width/4, r.Top+r.Height/2),
			});
		}


		/// <summary>
		/// The same arrow laid sideways: the shaft spans the middle half of the height from the
		/// left edge to the horizontal middle, and the tip is at the right middle.
		/// </summary>
		private void ArrowRight(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Canvas.CreateEndNode(pen, br, new TPointF[]
			{
				new TPointF(r.Left , r.Top+r.Height/4),
				new TPointF(r.Left , r.Bottom - r.Height/4),
				new TPointF(r.Left + r.Width/2, r.Bottom-r.Height/4),
				new TPointF(r.Left + r.Width/2, r.Bottom),
				new TPointF(r.Right, r.Top + r.Height/2),
				new TPointF(r.Left + r.Width/2, r.Top),
				new TPointF(r.Left + r.Width/2 , r.Top+r.Height/4),
			});
		}

		/// <summary>
		/// Rotates each down-arrow point about r's center using x' = cx + x·cos − y·sin and y' = cy
		/// + x·sin + y·cos on offsets from the center. E.g. at -45 degrees the tip, offset (0, h/2)
		/// with h = r.Height, moves to about (+0.354h, +0.354h). At -135 degrees it moves to
		/// (+0.354h, −0.354h).
		/// </summary>
		private void RotatedArrow(TUIPen pen, TUIBrush br, TUIRectangle r, double rotDegrees)
		{
			TPointF[] p1 = ArrowDownPoints(r);

			double cos = Math.Cos(rotDegrees * Math.PI / 180);
			double sin = Math.Sin(rotDegrees * Math.PI / 180);

			double cx = r.Left + r.Width/2;
			double cy = r.Top + r.Height/2;

			TPointF[] p2 = new TPointF[p1.Length];

			for (int i = 0; i < p1.Length; i++)
			{
				double p1x = p1[i].X;
				double p1y = p1[i].Y;
				double x = p1x - cx;
				double y = p1y - cy;

				p2[i] = new TPointF(cx + x * cos - y * sin, cy + x * sin + y * cos);
			}

			Canvas.CreateEndNode(pen, br, p2);
		}

		/// <summary>
		/// The order is down, right, up; any other index draws nothing.
		/// </summary>
		private void Arrows3(int iconIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			switch (iconIndex)
			{
				case 0:
					ArrowDown(pen, br, r);
					break;

				case 1:
					ArrowRight(pen, br, r);
					break;

				case 2:
					ArrowUp(pen, br, r);
					break;
			}
		}

		/// <summary>
		/// Indexes 1 and 2 reuse the down arrow turned by -45 and -135 degrees; see RotatedArrow
		/// for where the tip lands.
		/// </summary>
		private void Arrows4(int iconIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			switch (iconIndex)
			{
				case 0:
					ArrowDown(pen, br, r);
					break;

				case 1:
					RotatedArrow(pen, br, r, -45);
					break;

				case 2:
					RotatedArrow(pen, br, r, -135);
					break;

				case 3:
					ArrowUp(pen, br, r);
					break;
			}
		}

		/// <summary>
		/// The Arrows4 sequence with the right arrow inserted at index 2.
		/// </summary>
		private void Arrows5(int iconIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			switch (iconIndex)
			{
				case 0:
					ArrowDown(pen, br, r);
					break;

				case 1:
					RotatedArrow(pen, br, r, -45);
					break;

				case 2:
					ArrowRight(pen, br, r);
					break;

				case 3:
					RotatedArrow(pen, br, r, -135);
					break;

				case 4:
					ArrowUp(pen, br, r);
					break;
			}
		}

		/// <summary>
		/// With xm and ym an eighth of r's width and height, a gray stroke goes through CharLeft
		/// from (Left+xm, Top+ym) to (Left+2xm, Bottom-ym). The outline in the given colors then
		/// goes to CreateTables. E.g. for r at (0,0) sized 16x16, xm = ym = 2, and the outline
		/// reaches x = Right − 4 = 12 at y = 4.
		/// </summary>
		private void Flag(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			double xmargin = r.Width/8;
			double ymargin = r.Height/8;

			using (TUIPen stroke = GrayPen())
			{
				Canvas.CharLeft(stroke, r.Left + xmargin, r.Top + ymargin, r.Left + 2*xmargin, r.Bottom - ymargin);
			}


			Canvas.CreateTables(pen, br, new TPointF[]
			{
				new TPointF(r.Left+xmargin, r.Top+ymargin),
				new TPointF(r.Left+2*xmargin, r.Top+ymargin/2),
				new TPointF(r.Left+ 5*xmargin, r.Top+ 3*ymargin/2),
				new TPointF(r.Right-2*xmargin, r.Top+ 2*ymargin),
				new TPointF(r.Left+ 5*xmargin, r.Top+ 7*ymargin/2),
				new TPointF(r.Left+ 2*xmargin, r.Top + 5*ymargin/2),
				new TPointF(r.Left + 3*xmargin/2, r.Top + 9*ymargin/2),
				new TPointF(r.Left + 3*xmargin/2, r.Top + 9*ymargin/2),
				new TPointF(r.Left + 3*xmargin/2, r.Top + 9*ymargin/2),
				new TPointF(r.Left+xmargin, r.Top+ymargin)
			});
		}

		/// <summary>
		/// Gets points from ClassD.StatusMessage5 around r's center, with r.Width/2 and r.Height/2
		/// as radii over the full 0 to 2π range, and passes them to CreateTables.
		/// </summary>
		private void Circle(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			double HRadius = r.Width/2;
			double VRadius = r.Height/2;

			TPointF[] p = ClassD.StatusMessage5(r.Left + HRadius, r.Top + VRadius, HRadius, VRadius, 0, 0, 2 * Math.PI);

			Canvas.CreateTables(pen, br, p);
		}

		/// <summary>
		/// Same points as Circle but over startAngle to endAngle. After resizing, p.Length - 4 is
		/// the last arc point, so an empty arc would throw.
		/// </summary>
		private void Pie(TUIPen pen, TUIBrush br, TUIRectangle r, double startAngle, double endAngle)
		{
			double HRadius = r.Width/2;
			double VRadius = r.Height/2;

			TPointF[] p = ClassD.StatusMessage5(r.Left + HRadius, r.Top + VRadius, HRadius, VRadius, 0, startAngle, endAngle);

			Array.Resize(ref p, p.Length+3);
			p[p.Length - 3] = p[p.Length - 4]; //repeat the last point to prevent oval drawing.
			p[p.Length - 2] = new TPointF(r.Left + HRadius, r.Top + VRadius); //move to center.
			p[p.Length - 1] = new TPointF(r.Left + HRadius, r.Top + VRadius); // line to center.

			Canvas.CreateTables(pen, br, p);
		}

		/// <summary>
		/// Passes no clipping and 0.2 to OptionsDialog.GenericMethod; there the brush comes before
		/// the pen.
		/// </summary>
		private void RoundedRect(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			OptionsDialog.GenericMethod(Canvas, r, TClippingStyle.None, 0.2, br, pen);
		}

		/// <summary>
		/// Height is width·√3/2, and d centers the triangle vertically. E.g. a 16x16 r gives h ≈
		/// 13.86 and d ≈ 1.07. If r is shorter than h, d turns negative and the points fall outside
		/// r.
		/// </summary>
		private void TriangleUp(TUIPen pen, TUIBrush br, TUIRectangle pathRect)
		{
			double h = pathRect.Width * Math.Sqrt(3) / 2;
			double d = (pathRect.Height - h) / 2.0;
			Canvas.CreateEndNode(pen, br, new TPointF[]
				{
					new TPointF(pathRect.Left + pathRect.Width / 2, pathRect.Top + d),
					new TPointF(pathRect.Left, pathRect.Bottom - d),
					new TPointF(pathRect.Right, pathRect.Bottom - d),
				});
		}

		/// <summary>
		/// Height is fixed at half the width, flatter than TriangleUp; a 16x16 r gives h = 8 and d
		/// = 4, spanning Top+4 to Bottom-4.
		/// </summary>
		private void SmallTriangleUp(TUIPen pen, TUIBrush br, TUIRectangle pathRect)
		{
			double h = pathRect.Width / 2.0;
			double d = (pathRect.Height - h) / 2.0;
			Canvas.CreateEndNode(pen, br, new TPointF[]
				{
					new TPointF(pathRect.Left + pathRect.Width / 2, pathRect.Top + d),
					new TPointF(pathRect.Left, pathRect.Bottom - d),
					new TPointF(pathRect.Right, pathRect.Bottom - d),
				});
		}

		/// <summary>
		/// SmallTriangleUp flipped: the apex is at the bottom center and the base at Top + d.
		/// </summary>
		private void SmallTriangleDown(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			double h = r.Width/2.0;
			double d = (r.Height - h)/2;
			Canvas.CreateEndNode(pen, br, new TPointF[]
				{
					new TPointF(r.Left + r.Width / 2, r.Bottom-d),
					new TPointF(r.Left, r.Top+d),
					new TPointF(r.Right, r.Top+d)
				});
		}

		/// <summary>
		/// Each vertex is the midpoint of one side of r.
		/// </summary>
		private void Diamond(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Canvas.CreateEndNode(pen, br, new TPointF[]
				{
					new TPointF(r.Left + r.Width/2, r.Top),
					new TPointF(r.Left, r.Top+ r.Height/2),
					new TPointF(r.Left+ r.Width/2, r.Bottom),
					new TPointF(r.Right, r.Top + r.Height/2)
				});
		}

		/// <summary>
		/// CheckMarkCoords use an 8-unit grid. Both callers shrink r first so the mark sits inside
		/// the circle or margin.
		/// </summary>
		private void CheckMark(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Canvas.CreateEndNode(pen, br, ScalePoints(r, CheckMarkCoords, 8));
		}

		/// <summary>
		/// Two ProcessObject calls over the middle quarter of the width (3/8 to 5/8), given as
		/// left, top, width and height like RatingBars and Boxes. A bar runs from the top down
		/// 4.5/8 of the height, and a dot runs from 6/8 to the bottom, leaving a 1.5/8 gap.
		/// </summary>
		private void Exclamation(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Canvas.ProcessObject(pen, br, r.Left + r.Width*3.0/8, r.Top, r.Width*2.0/8, r.Height*4.5/8);
			Canvas.ProcessObject(pen, br, r.Left + r.Width*3.0/8, r.Top+r.Height*6.0/8, r.Width*2.0/8, r.Height*2.0/8);
		}

		/// <summary>
		/// CrossCoords are twelve points on a 16-unit grid, hence divider 16 here instead of 8.
		/// </summary>
		private void Cross(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Canvas.CreateEndNode(pen, br, ScalePoints(r, CrossCoords, 16));
		}

		private void Signs3(int iconIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			switch (iconIndex)
			{
				case 0:
					Diamond(pen, br, r);
					break;

				case 1:
					TriangleUp(pen, br, r);
					break;

				case 2:
					Circle(pen, br, r);
					break;
			}
		}

		/// <summary>
		/// The circle takes the set color. The white mark on top uses a pen a quarter as wide as
		/// the given one and is inset through Inflate by r/6 for the cross or r/8 for the
		/// exclamation and check mark. The circle is drawn before the using block so the mark comes
		/// after it.
		/// </summary>
		private void Symbols3(int iconIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Circle(pen, br, r);

			using (TUIBrush whitebr = TUISolidBrush.Create(Colors.White))
			using (TUIPen narrowOutlinePen = TUIPen.Create(pen.Color, pen.Width/4))
			{
				switch (iconIndex)
				{
					case 0:
						Cross(narrowOutlinePen, whitebr, TUIRectangle.Inflate(r, -r.Width/6, -r.Height/6));
						break;

					case 1:
						Exclamation(narrowOutlinePen, whitebr, TUIRectangle.Inflate(r, -r.Width/8, -r.Height/8));
						break;

					case 2:
						CheckMark(narrowOutlinePen, whitebr, TUIRectangle.Inflate(r, -r.Width/8, -r.Height/8));
						break;
				}
			}
		}

		/// <summary>
		/// Shrinks r by a sixteenth through Inflate; reassigning the parameter affects only this
		/// method.
		/// </summary>
		private void Symbols3NoCircle(int iconIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			r = TUIRectangle.Inflate(r, -r.Width/16, -r.Height/16);
			switch (iconIndex)
			{
				case 0:
					Cross(pen, br, r);
					break;

				case 1:
					Exclamation(pen, br, r);
					break;

				case 2:
					CheckMark(pen, br, r);
					break;
			}
		}

		/// <summary>
		/// Four bottom-aligned bars of rising height. Each is w = r.Width/4 wide less a gap dw on
		/// both sides, and bar i is (i+1)·dh tall with its top at (3-i)·dh. Bars with i &lt; count
		/// get the first pen and brush. E.g. for a 20x20 r, bar 2 sits at (Left+11, Top+5) and is 3
		/// wide and 15 high. A count of 0 draws all four in the second style.
		/// </summary>
		private void RatingBars(TUIRectangle r, int count, TUIPen firstPen, TUIPen secondPen,
			TUIBrush firstBrush, TUIBrush secondBrush)
		{
			double w = r.Width / 4;
			double dw = r.Width/20;
			double dh = r.Height/4;

			for (int i = 0; i < 4; i++)
			{
				TUIBrush b = i < count ? firstBrush : secondBrush;
				TUIPen p = i < count ? firstPen : secondPen;
				Canvas.ProcessObject(p, b, r.Left + w * i + dw, r.Top + (3 - i) * dh, w - 2 * dw, (i + 1) * dh);
			}
		}

		/// <summary>
		/// A 2x2 grid: i%2 picks the column and i/2 the row, so boxes fill left to right, then top
		/// to bottom. Each box is half of r less one twentieth per side. E.g. for a 20x20 r, box 3
		/// is at (Left+11, Top+11) and is 8x8. Boxes with i &lt; count take the first style.
		/// </summary>
		private void Boxes(TUIRectangle r, int count, TUIPen firstPen, TUIPen secondPen,
			TUIBrush firstBrush, TUIBrush secondBrush)
		{
			double w = r.Width / 2;
			double dw = r.Width / 20;
			double h = r.Height / 2;
			double dh = r.Height/20;

			for (int i = 0; i < 4; i++)
			{
				TUIBrush b = i < count ? firstBrush : secondBrush;
				TUIPen p = i < count ? firstPen : secondPen;
				Canvas.ProcessObject(p, b, r.Left + w * (i%2) + dw, r.Top + (i/2)*h + dh , w - 2 * dw, h - 2*dh);
			}
		}

		/// <summary>
		/// Index 1 is a full-width bar over the middle quarter of the height (3/8 to 5/8); indexes
		/// 0 and 2 are the small triangles.
		/// </summary>
		private void Triangles3(int iconIndex, TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			switch (iconIndex)
			{
				case 0:
					SmallTriangleDown(pen, br, r);
					break;

				case 1:
					Canvas.ProcessObject(pen, br, r.Left, r.Top + r.Height * 3.0 / 8, r.Width, r.Height * 2.0 / 8);
					break;

				case 2:
					SmallTriangleUp(pen, br, r);
					break;
			}
		}

		/// <summary>
		/// Index 0 draws the whole star with pen1 and Canvas.AssignToken. Index 1 draws the
		/// mirrored half with those and the other half with pen2 and br. Index 2, and any other
		/// value including negatives, draws the whole star with pen2 and br.
		/// </summary>
		private void Stars3(int iconIndex, TUIPen pen1, TUIPen pen2, TUIBrush br, TUIRectangle r)
		{
			switch (iconIndex)
			{
				case 0:
					Star(pen1, Canvas.AssignToken, r);
					break;

				case 1:
					HalfStar(pen1, Canvas.AssignToken, r, true);
					HalfStar(pen2, br, r, false);
					break;

				default:
					Star(pen2, br, r);
					break;
			}
		}

		private void HalfStar(TUIPen pen, TUIBrush br, TUIRectangle r, bool invert)
		{
			Canvas.CreateEndNode(pen, br, HalfStarPoints(r, StarCoords, 32, invert));
		}

		private void Star(TUIPen pen, TUIBrush br, TUIRectangle r)
		{
			Canvas.CreateEndNode(pen, br, StarPoints(r, StarCoords, 32));
		}

		/// <summary>
		/// Six x,y points on an 8-unit grid, read by ScalePoints with divider 8.
		/// </summary>
		private static readonly int[] CheckMarkCoords = { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
		/// <summary>
		/// Twelve points on a 16-unit grid, symmetric about 8 on both axes.
		/// </summary>
		private static readonly int[] CrossCoords = { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
		/// <summary>
		/// Half a star on a 32-unit grid. The first and last pairs have x = 16, the center column,
		/// and every other x is below 16, so StarPoints and HalfStarPoints mirror them to form the
		/// other half.
		/// </summary>
		private static readonly int[] StarCoords = { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };
	}
}
