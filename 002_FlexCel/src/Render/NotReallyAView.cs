/*
 * Renders the icons of conditional-format icon sets into a given rectangle by turning each icon
 * into a pen, a brush and geometry that are passed to the ScaleFactor held in Instance.
 * EmitPredefined picks a per-set method from the icon set. That method builds its colour objects
 * from the state index, disposes them through using blocks once the call returns, and hands them
 * with the bounds to a shape routine. Shape routines build points from fractions of the bounds,
 * from small integer coordinate tables scaled by ScalePoints and its two variants, or by rotating
 * the down-arrow outline. For the coloured 3-state sets, index 0 gets red and index 2 or above
 * gets green; an index outside a shape switch's cases draws nothing.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Draws the predefined icons used by conditional format icon sets.
    /// </summary>
    internal class NotReallyAView
    {
        /// <summary>
        /// Receives every drawing call made by this class; set once by the constructor and never
        /// replaced.
        /// </summary>
        private readonly ScaleFactor Instance;

        public NotReallyAView(ScaleFactor cell)
        {
            Instance = cell;
        }

		#region Cond Fmt

		/// <summary>
		/// outerClip is the rectangle the icon fills and iconset is the state index within the
		/// chosen set; an icon set with no case falls to default and nothing is drawn.
		/// </summary>
		public void EmitPredefined(TUIRectangle outerClip, TCondFmtIconSet iconSet, int iconset)
		{
			switch (iconSet)
			{
				case TCondFmtIconSet.Set3Arrows:
					DrawArrows(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set3ArrowsGray:
					DrawArrowsG(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set3Flags:
					DrawFlags(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set3TrafficLights1:
					DrawTLights1(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set3TrafficLights2:
					DrawTLights2(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set3Signs:
					DrawSigns(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set3Symbols:
					DrawSymbols1(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set3Symbols2:
					DrawSymbols2(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set4Arrows:
					DrawArrows4(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set4ArrowsGray:
					DrawArrowsG4(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set4RedToBlack:
					DrawRB4(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set4Rating:
					DrawRating4(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set4TrafficLights:
					DrawTLights4(outerClip, iconset);
					break;
				
				case TCondFmtIconSet.Set5Arrows:
					DrawArrows5(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set5ArrowsGray:
					DrawArrowsG5(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set5Rating:
					DrawRating5(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set5Quarters:
					DrawQuarters(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set3Triangles:
					DrawTriangle(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set3Stars:
					DrawStar(outerClip, iconset);
					break;

				case TCondFmtIconSet.Set5Boxes:
					DrawBoxes(outerClip, iconset);
					break;

				default:
					break;
			}
		}
	  
		#region draw predefined

		#region 3 states

		/// <summary>
		/// The same index picks both colour and direction: 0 gives a red down arrow, 1 a yellow
		/// right arrow and 2 a green up arrow; 3 or more still builds green objects, but DrawArrow3
		/// then draws no shape.
		/// </summary>
		private void DrawArrows(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetGreenYellowRedBrush(bounds, type))
			using (TUIPen pen = GetGreenYellowRedPen(type))
				DrawArrow3(type, pen, brush, bounds);
		}

		/// <summary>
		/// Same shapes as DrawArrows, but one gray colour for every state, so only the direction
		/// tells states apart.
		/// </summary>
		private void DrawArrowsG(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetGrayBrush(bounds))
			using (TUIPen pen = GetGrayPen())
				DrawArrow3(type, pen, brush, bounds);
		}

		/// <summary>
		/// The flag outline is the same for every state; only the colour objects change with type.
		/// </summary>
		private void DrawFlags(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetGreenYellowRedBrush(bounds, type))
			using (TUIPen pen = GetGreenYellowRedPen(type))
				DrawFlag(pen, brush, bounds);
		}

		private void DrawTLights1(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetGreenYellowRedBrush(bounds, type))
			using (TUIPen pen = GetGreenYellowRedPen(type))
				DrawEllipse(pen, brush, bounds);
		}

		/// <summary>
		/// The rounded background is drawn first and the light is inset by an eighth on each axis,
		/// so the background shows as a frame around the ellipse.
		/// </summary>
		private void DrawTLights2(TUIRectangle bounds, int type)
		{
			DrawRoundedBackground(Instance.SelectLambda, Instance.SelectionLayer, bounds);
			using (TUIBrush brush = GetGreenYellowRedBrush(bounds, type))
			using (TUIPen pen = GetGreenYellowRedPen(type))
				DrawEllipse(pen, brush, TUIRectangle.Inflate(bounds, -bounds.Width / 8.0, -bounds.Height / 8.0));
		}

		/// <summary>
		/// 0 gives a red diamond, 1 a yellow triangle and 2 a green ellipse; other indexes get the
		/// green objects but no shape.
		/// </summary>
		private void DrawSigns(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetGreenYellowRedBrush(bounds, type))
			using (TUIPen pen = GetGreenYellowRedPen(type))
				DrawSign3(type, pen, brush, bounds);
		}

		/// <summary>
		/// The coloured objects fill the circle, and DrawCircledSymbol3 puts a white symbol on top.
		/// </summary>
		private void DrawSymbols1(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetGreenYellowRedBrush(bounds, type))
			using (TUIPen pen = GetGreenYellowRedPen(type))
				DrawCircledSymbol3(type, pen, brush, bounds);
		}

		/// <summary>
		/// Unlike DrawSymbols1, there is no circle: the symbol itself takes the state colour.
		/// </summary>
		private void DrawSymbols2(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetGreenYellowRedBrush(bounds, type))
			using (TUIPen pen = GetGreenYellowRedPen(type))
				DrawSymbol3(type, pen, brush, bounds);
		}

		/// <summary>
		/// 0 gives a red downward triangle, 1 a yellow horizontal bar and 2 a green upward
		/// triangle.
		/// </summary>
		private void DrawTriangle(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetGreenYellowRedBrush(bounds, type))
			using (TUIPen pen = GetGreenYellowRedPen(type))
				DrawTriangle3(type, pen, brush, bounds);
		}

		/// <summary>
		/// The yellow pen and brush paint the filled part; the light gray pen outlines the empty
		/// part, whose fill comes from Instance.Quantity inside DrawStar3.
		/// </summary>
		private void DrawStar(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetYellowBrush(bounds))
			using (TUIPen pen = GetYellowPen())
			using (TUIPen emptyPen = GetLightGrayPen())
				DrawStar3(type, emptyPen, pen, brush, bounds);
		}

		#endregion

		#region 4 states

		/// <summary>
		/// 0 gives a red down arrow, 1 and 2 yellow diagonal arrows, and 3 a green up arrow.
		/// </summary>
		private void DrawArrows4(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetRedYellowGreenBrush4(bounds, type))
			using (TUIPen pen = GetRedYellowGreenPen4(type))
				DrawArrow4(type, pen, brush, bounds);
		}

		private void DrawArrowsG4(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetGrayBrush(bounds))
			using (TUIPen pen = GetGrayPen())
				DrawArrow4(type, pen, brush, bounds);
		}

		/// <summary>
		/// The brush is solid, so no bounds are needed to build it; the pen comes from
		/// GetRedToBlackPen.
		/// </summary>
		private void DrawRB4(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetRedToBlackBrush(type))
			using (TUIPen pen = GetRedToBlackPen(type))
				DrawEllipse(pen, brush, bounds);
		}

		/// <summary>
		/// Passes type + 1 as the bar count, so state 0 lights one bar and state 3 lights all four.
		/// </summary>
		private void DrawRating4(TUIRectangle bounds, int type)
		{
			using (TUIPen bluePen = GetBluePen())
			using (TUIPen lightPen = GetLightGrayPen())
			using (TUIBrush blueBrush = GetBlueBrush(bounds))
			using (TUIBrush lightBrush = GetLightGrayBrush())
				DrawRatingBars(bounds, type + 1, bluePen, lightPen, blueBrush, lightBrush);
		}

		/// <summary>
		/// Colours run black, red, yellow and green for states 0 to 3; the shape is always a full
		/// ellipse.
		/// </summary>
		private void DrawTLights4(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetTrafficLightsBrush4(bounds, type))
			using (TUIPen pen = GetTrafficLightsPen4(type))
				DrawEllipse(pen, brush, bounds);
		}

		#endregion

		#region 5 states

		/// <summary>
		/// 0 gives a red down arrow, 1 to 3 yellow arrows turning from the lower right through
		/// right to the upper right, and 4 a green up arrow.
		/// </summary>
		private void DrawArrows5(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetRedYellowGreenBrush5(bounds, type))
			using (TUIPen pen = GetRedYellowGreenPen5(type))
				DrawArrow5(type, pen, brush, bounds);
		}

		private void DrawArrowsG5(TUIRectangle bounds, int type)
		{
			using (TUIBrush brush = GetGrayBrush(bounds))
			using (TUIPen pen = GetGrayPen())
				DrawArrow5(type, pen, brush, bounds);
		}

		/// <summary>
		/// Passes type unchanged, so state 0 lights no bars and state 4 lights all four.
		/// </summary>
		private void DrawRating5(TUIRectangle bounds, int type)
		{
			using (TUIPen bluePen = GetBluePen())
			using (TUIPen lightPen = GetLightGrayPen())
			using (TUIBrush blueBrush = GetBlueBrush(bounds))
			using (TUIBrush lightBrush = GetLightGrayBrush())
				DrawRatingBars(bounds, type, bluePen, lightPen, blueBrush, lightBrush);
		}

		/// <summary>
		/// Each case starts from an ellipse. Cases 1 to 3 overlay a pie that starts at -π/2, with
		/// 0, π/2 and π as its last argument; case 4 fills the whole ellipse with SelectionLayer
		/// instead of Quantity.
		/// </summary>
		private void DrawQuarters(TUIRectangle bounds, int type)
		{
			switch (type)
			{
				case 0:
					DrawEllipse(Instance.SelectLambda, Instance.Quantity, bounds);
					break;

				case 1:
					DrawEllipse(Instance.SelectLambda, Instance.Quantity, bounds);
					DrawPie(Instance.SelectLambda, Instance.SelectionLayer, bounds, -Math.PI / 2, 0);
					break;

				case 2:
					DrawEllipse(Instance.SelectLambda, Instance.Quantity, bounds);
					DrawPie(Instance.SelectLambda, Instance.SelectionLayer, bounds, -Math.PI / 2, Math.PI / 2);
					break;

				case 3:
					DrawEllipse(Instance.SelectLambda, Instance.Quantity, bounds);
					DrawPie(Instance.SelectLambda, Instance.SelectionLayer, bounds, -Math.PI / 2, Math.PI);
					break;

				case 4:
					DrawEllipse(Instance.SelectLambda, Instance.SelectionLayer, bounds);
					break;
			}
		}

		/// <summary>
		/// The first type boxes are blue and the rest light gray, so 0 lights none and 4 lights
		/// all.
		/// </summary>
		private void DrawBoxes(TUIRectangle bounds, int type)
		{
			using (TUIPen bluePen = GetBluePen())
			using (TUIPen lightPen = GetLightGrayPen())
			using (TUIBrush blueBrush = GetBlueBrush(bounds))
			using (TUIBrush lightBrush = GetLightGrayBrush())
				DrawBoxBars(bounds, type, bluePen, lightPen, blueBrush, lightBrush);
		}

		#endregion

		#region Brushes

		/// <summary>
		/// Each gradient brush runs from a lighter to a darker shade across bounds at -45 degrees,
		/// so it must be rebuilt for every rectangle. The caller owns the returned object and
		/// disposes it.
		/// </summary>
		private TUIBrush GetBlackBrush(TUIRectangle bounds)
		{
			return TUILinearGradientBrush.Create(bounds,
				TUIColor.FromArgb(0x55, 0x55, 0x55), TUIColor.FromArgb(0x00, 0x00, 0x00), -45.0f, false);
		}

		private TUIPen GetBlackPen()
		{
			return GetPen(TUIColor.FromArgb(0x00, 0x00, 0x00));
		}

		private TUIBrush GetBlueBrush(TUIRectangle bounds)
		{
			return TUILinearGradientBrush.Create(bounds,
					TUIColor.FromArgb(0x7a, 0x98, 0xb7), TUIColor.FromArgb(0x30, 0x5e, 0x8e), -45.0f, false);
		}

		private TUIPen GetBluePen()
		{
			return GetPen(TUIColor.FromArgb(0x00, 0x2e, 0x5f));
		}

		private TUIPen GetGrayPen()
		{
			return GetPen(TUIColor.FromArgb(0x40, 0x40, 0x40));
		}

		private TUIBrush GetGrayBrush(TUIRectangle bounds)
		{
			return TUILinearGradientBrush.Create(bounds,
				TUIColor.FromArgb(0xbe, 0xbe, 0xbe), TUIColor.FromArgb(0x96, 0x96, 0x96), -45.0f, false);
		}

		private TUIPen GetLightGrayPen()
		{
			return GetPen(TUIColor.FromArgb(0xa2, 0xa2, 0xa2));
		}

		/// <summary>
		/// Solid, so unlike the gradient brushes it needs no bounds.
		/// </summary>
		private TUIBrush GetLightGrayBrush()
		{
			return TUISolidBrush.Create(TUIColor.FromArgb(0xd5, 0xd5, 0xd5));
		}

		private TUIPen GetRedPen()
		{
			return GetPen(TUIColor.FromArgb(0x90, 0x27, 0x1b));
		}

		/// <summary>
		/// Every coloured pen built here is 0.5 wide; DrawCircledSymbol3 derives a quarter of that
		/// width for its symbol outlines.
		/// </summary>
		private static TUIPen GetPen(TUIColor color)
		{
			return TUIPen.Create(color, 0.5f);
		}

		private TUIBrush GetRedBrush(TUIRectangle bounds)
		{
			return TUILinearGradientBrush.Create(bounds,
				TUIColor.FromArgb(0xfa, 0xaa, 0xaa), TUIColor.FromArgb(0xf0, 0x64, 0x64), -45.0f, false);
		}

		private TUIPen GetGreenPen()
		{
			return GetPen(TUIColor.FromArgb(0x23, 0x5f, 0x1e));
		}

		private TUIBrush GetGreenBrush(TUIRectangle bounds)
		{
			return TUILinearGradientBrush.Create(bounds,
				TUIColor.FromArgb(0x78, 0xc8, 0x8c), TUIColor.FromArgb(0x46, 0xb4, 0x64), -45.0f, false);
		}

		private TUIPen GetYellowPen()
		{
			return GetPen(TUIColor.FromArgb(0xc8, 0xaf, 0x50));
		}

		private TUIBrush GetYellowBrush(TUIRectangle bounds)
		{
			return TUILinearGradientBrush.Create(bounds,
				TUIColor.FromArgb(0xff, 0xeb, 0xb4), TUIColor.FromArgb(0xff, 0xd7, 0x4b), -45.0f, false);
		}
		#endregion // Brushes

		#region GetBrush and Pen

		/// <summary>
		/// default covers 2 and every other value, including negatives, so any unexpected index
		/// comes out green.
		/// </summary>
		private TUIPen GetGreenYellowRedPen(int type)
		{
			switch (type)
			{
				case 0:
					return GetRedPen();
				case 1:
					return GetYellowPen();
				default:
					return GetGreenPen();
			}
		}

		/// <summary>
		/// Uses the same index mapping as GetGreenYellowRedPen, so outline and fill always match in
		/// colour.
		/// </summary>
		private TUIBrush GetGreenYellowRedBrush(TUIRectangle bounds, int type)
		{
			switch (type)
			{
				case 0:
					return GetRedBrush(bounds);
				case 1:
					return GetYellowBrush(bounds);
				default:
					return GetGreenBrush(bounds);
			}
		}

		/// <summary>
		/// The two middle states share yellow; only 0 is red and 3 or above is green.
		/// </summary>
		private TUIPen GetRedYellowGreenPen4(int type)
		{
			switch (type)
			{
				case 0:
					return GetRedPen();
				case 1:
				case 2:
					return GetYellowPen();
				default:
					return GetGreenPen();
			}
		}

		private TUIBrush GetRedYellowGreenBrush4(TUIRectangle bounds, int type)
		{
			switch (type)
			{
				case 0:
					return GetRedBrush(bounds);
				case 1:
				case 2:
					return GetYellowBrush(bounds);
				default:
					return GetGreenBrush(bounds);
			}
		}

		/// <summary>
		/// Unlike the other 4-state mapping, state 0 is black and red moves to state 1.
		/// </summary>
		private TUIPen GetTrafficLightsPen4(int type)
		{
			switch (type)
			{
				case 0:
					return GetBlackPen();
				case 1:
					return GetRedPen();
				case 2:
					return GetYellowPen();
				default:
					return GetGreenPen();
			}
		}

		private TUIBrush GetTrafficLightsBrush4(TUIRectangle bounds, int type)
		{
			switch (type)
			{
				case 0:
					return GetBlackBrush(bounds);
				case 1:
					return GetRedBrush(bounds);
				case 2:
					return GetYellowBrush(bounds);
				default:
					return GetGreenBrush(bounds);
			}
		}

		/// <summary>
		/// The three middle states, 1 to 3, all share yellow.
		/// </summary>
		private TUIPen GetRedYellowGreenPen5(int type)
		{
			switch (type)
			{
				case 0:
					return GetRedPen();
				case 1:
				case 2:
				case 3:
					return GetYellowPen();
				default:
					return GetGreenPen();
			}
		}

		private TUIBrush GetRedYellowGreenBrush5(TUIRectangle bounds, int type)
		{
			switch (type)
			{
				case 0:
					return GetRedBrush(bounds);
				case 1:
				case 2:
				case 3:
					return GetYellowBrush(bounds);
				default:
					return GetGreenBrush(bounds);
			}
		}
		
		/// <summary>
		/// Solid brushes with fixed colours: 0 black, 1 gray, 2 light red, and 3 or above full red.
		/// </summary>
		private TUIBrush GetRedToBlackBrush(int type)
		{
			switch (type)
			{
				case 0:
					return TUISolidBrush.Create(Colors.Black);
				case 1:
					return TUISolidBrush.Create(TUIColor.FromArgb(0xbf, 0xbf, 0xbf));
				case 2:
					return TUISolidBrush.Create(TUIColor.FromArgb(0xFF, 0x8d, 0x89));
				default:
					return TUISolidBrush.Create(TUIColor.FromArgb(0xFF, 0x00, 0x00));
			}
		}

		/// <summary>
		/// Returns null for every type, so DrawRB4 passes a null pen to DrawEllipse and its using
		/// block has nothing to dispose.
		/// </summary>
		private TUIPen GetRedToBlackPen(int type)
		{
			return null;
		}
		#endregion

		#endregion // draw predefined

		/// <summary>
		/// Maps (x, y) integer pairs on a d by d grid into scheme; for example, Left 10, Width 16
		/// and d 8 turn x 4 into 10 + 4 * 16 / 8 = 18. An odd trailing value is ignored.
		/// </summary>
		private static TPointF[] ScalePoints(TUIRectangle scheme, int[] coords, double d)
		{
			TPointF[] result = new TPointF[coords.Length / 2];

			for (int i = 0; i < result.Length; i++)
			{
				double x = scheme.Left + coords[i * 2] * scheme.Width / d;
				result[i] = new TPointF(x, scheme.Top + coords[i * 2 + 1] * scheme.Height / d);
			}

			return result;
		}

		/// <summary>
		/// Builds half of a symmetric outline. The table's pairs are placed on the left, or
		/// reflected from Right when mirrored. Two extra points follow: back to the first point,
		/// then straight down to mid-height, so the half is closed along the vertical line through
		/// the first point.
		/// </summary>
		private static TPointF[] ScaleHalfPoints(TUIRectangle ut, int[] coords, double d, bool mirrored)
		{
			TPointF[] result = new TPointF[coords.Length / 2 + 2];

			for (int i = 0; i < result.Length - 2; i++)
			{
				double x = mirrored ? ut.Right - coords[i * 2] * ut.Width / d : ut.Left + coords[i * 2] * ut.Width / d;
				result[i] = new TPointF(x, ut.Top + coords[i * 2 + 1] * ut.Height / d);
			}

			result[result.Length - 2] = result[0];
			// With StarPoints and d = 32, the first point has x 16, so this closing segment runs
			// down the centre line of ut.
			result[result.Length - 1] = new TPointF(result[0].X, ut.Top + ut.Height / 2);

			return result;
		}

		/// <summary>
		/// Builds a full symmetric outline from its left half. The table's points come first, then
		/// the inner points reflected from Right in reverse order. The first and last pairs are
		/// expected to lie on the centre line and are not repeated; six StarPoints pairs therefore
		/// give ten points.
		/// </summary>
		private static TPointF[] ScaleMirroredPoints(TUIRectangle scheme, int[] coords, double d)
		{
			TPointF[] result = new TPointF[coords.Length - 2];

			for (int i = 0; i < coords.Length / 2; i++)
			{
				double x = scheme.Left + coords[i * 2] * scheme.Width / d;
				result[i] = new TPointF(x, scheme.Top + coords[i * 2 + 1] * scheme.Height / d);
			}

			// result[result.Length - i] fills the array from the end, so the reflected points run
			// back up toward the first point and the outline closes without crossing itself.
			for (int i = 1; i < coords.Length / 2 - 1; i++)
			{
				double x = scheme.Right - coords[i * 2] * scheme.Width / d;
				result[result.Length - i] = new TPointF(x, scheme.Top + coords[i * 2 + 1] * scheme.Height / d);
			}

			return result;
		}

		#region Shorthands
		private void DrawArrowDown(TUIPen pen, TUIBrush brush, TUIRectangle bounds)
		{
			Instance.StreamCopyTo(pen, brush, GetArrowDownPoints(bounds));
		}

		/// <summary>
		/// Seven points: a shaft a half-width wide over the upper half and a head across the full
		/// width ending at the bottom centre. For bounds (0, 0, 16, 16) they are (4,0), (12,0),
		/// (12,8), (16,8), (8,16), (0,8), (4,8).
		/// </summary>
		private static TPointF[] GetArrowDownPoints(TUIRectangle paperBounds)
		{
			return new TPointF[]
        {new TPointF(paperBounds.Left + paperBounds.Width / 4, paperBounds.Top), 
            new TPointF(paperBounds.Right - paperBounds.Width / 4, paperBounds.Top),
            new TPointF(paperBounds.Right - paperBounds.Width / 4, paperBounds.Top + paperBounds.Height / 2), 
            new TPointF(paperBounds.Right, paperBounds.Top + paperBounds.Height / 2), 
            new TPointF(paperBounds.Left + paperBounds.Width / 2, paperBounds.Bottom),
            new TPointF(paperBounds.Left, paperBounds.Top + paperBounds.Height / 2), 
            new TPointF(paperBounds.Left + paperBounds.Width / 4, paperBounds.Top + paperBounds.Height / 2)
        };
		}

        /// <summary>
        /// The same seven-point outline as GetArrowDownPoints, mirrored top to bottom so the tip
        /// sits at Top.
        /// </summary>
        private void DrawArrowUp(TUIPen controlPen, TUIBrush brushPen, TUIRectangle min2)
		{
			Instance.StreamCopyTo(controlPen, brushPen,
				new TPointF[]
        {new TPointF(min2.Left + min2.Width / 4, min2.Bottom), 
            new TPointF(min2.Right - min2.Width / 4, min2.Bottom),
            new TPointF(min2.Right - min2.Width / 4, min2.Top + min2.Height / 2), 
            new TPointF(min2.Right, min2.Top + min2.Height / 2), 
            new TPointF(min2.Left + min2.Width / 2, min2.Top),
            new TPointF(min2.Left, min2.Top + min2.Height / 2), 
            new TPointF(min2.Left + min2.Width / 4, min2.Top + min2.Height / 2)});
		}

        /// <summary>
        /// The down-arrow outline with the axes swapped: the shaft starts at Left and the tip sits
        /// at the middle of Right.
        /// </summary>
        private void DrawArrowRight(TUIPen fontGraphics, TUIBrush controlBrush, TUIRectangle context)
		{
			Instance.StreamCopyTo(fontGraphics, controlBrush,
				new TPointF[]
        {new TPointF(context.Left, context.Top + context.Height / 4), 
            new TPointF(context.Left, context.Bottom - context.Height / 4),
            new TPointF(context.Left + context.Width / 2, context.Bottom - context.Height / 4), 
            new TPointF(context.Left + context.Width / 2, context.Bottom), 
            new TPointF(context.Right, context.Top + context.Height / 2),
            new TPointF(context.Left + context.Width / 2, context.Top), 
            new TPointF(context.Left + context.Width / 2, context.Top + context.Height / 4)});
		}

		/// <summary>
		/// Rotates the down-arrow points about the centre of bounds. The tip offset (0, H/2)
		/// becomes (0.71·H/2, 0.71·H/2) at -45, toward Right and Bottom, and (0.71·H/2, -0.71·H/2)
		/// at -135, toward Right and Top. The rotation is rigid, so in a non-square rectangle the
		/// points may leave bounds.
		/// </summary>
		private void DrawRotatedArrow(TUIPen penGraphics, TUIBrush brush, TUIRectangle bounds, double angle)
		{
			TPointF[] dd = GetArrowDownPoints(bounds);

			// angle is in degrees and is converted to radians for Math.Cos and Math.Sin.
			double cosTheta = Math.Cos(angle * Math.PI / 180);
			double sinTheta = Math.Sin(angle * Math.PI / 180);

			double cx = bounds.Left + bounds.Width / 2;
			double cy = bounds.Top + bounds.Height / 2;

			TPointF[] ret = new TPointF[dd.Length];

			for (int i = 0; i < dd.Length; i++)
			{
				double x = dd[i].X;
				double y = dd[i].Y;
				// Points are moved so the centre is the origin, rotated there, and moved back at
				// the end; otherwise the shape would turn about the rectangle's corner.
				double tempX = x - cx;
				double tempY = y - cy;

				// rotate point
				double rotatedX = tempX * cosTheta - tempY * sinTheta;
				double rotatedY = tempX * sinTheta + tempY * cosTheta;

				ret[i] = new TPointF(cx + rotatedX, cy + rotatedY);
			}

			Instance.StreamCopyTo(penGraphics, brush, ret);
		}
		#endregion

		#region predefined

        /// <summary>
        /// 0 down, 1 right and 2 up; any other value draws nothing.
        /// </summary>
        private void DrawArrow3(int type, TUIPen pen, TUIBrush brush, TUIRectangle bounds)
		{
			switch (type)
			{
				case 0:
                    DrawArrowDown(pen, brush, bounds);
					break;
				
                case 1:
                    DrawArrowRight(pen, brush, bounds);
					break;
				
                case 2:
                    DrawArrowUp(pen, brush, bounds);
					break;
			}
		}

		/// <summary>
		/// Case 1 points toward Right and Bottom and case 2 toward Right and Top, so states 0 to 3
		/// turn the arrow steadily upward.
		/// </summary>
		private void DrawArrow4(int type, TUIPen pen, TUIBrush brush, TUIRectangle bounds)
		{
			switch (type)
			{
				case 0:
                    DrawArrowDown(pen, brush, bounds);
					break;
				
                case 1:
                    DrawRotatedArrow(pen, brush, bounds, -45);
					break;
				
                case 2:
                    DrawRotatedArrow(pen, brush, bounds, -135);
					break;

				case 3:
                    DrawArrowUp(pen, brush, bounds);
					break;
			}
		}

		/// <summary>
		/// Same order as DrawArrow4, with the horizontal arrow added as the middle state.
		/// </summary>
		private void DrawArrow5(int type, TUIPen pen, TUIBrush brush, TUIRectangle bounds)
		{
			switch (type)
			{
				case 0:
                    DrawArrowDown(pen, brush, bounds);
					break;
				
                case 1:
                    DrawRotatedArrow(pen, brush, bounds, -45);
					break;
				
                case 2:
                    DrawArrowRight(pen, brush, bounds);
					break;

				case 3:
                    DrawRotatedArrow(pen, brush, bounds, -135);
					break;
				
                case 4:
                    DrawArrowUp(pen, brush, bounds);
					break;
			}
		}

		/// <summary>
		/// Works on a grid of eighths of bounds; for a 16 by 16 rectangle, w = h = 2 and the pole
		/// runs from (Left+2, Top+2) to (Left+4, Bottom-2).
		/// </summary>
		private void DrawFlag(TUIPen pen, TUIBrush brush, TUIRectangle bounds)
		{
			double w = bounds.Width / 8;
			double h = bounds.Height / 8;

			using (TUIPen polePen = GetGrayPen())
			{
				// The pole always uses its own gray pen, which is disposed right after, whatever
				// colour the flag gets.
				Instance.AnalyzeMethod(polePen, bounds.Left + w, bounds.Top + h, bounds.Left + 2 * w, bounds.Bottom - h);
			}

			// The flag outline starts and ends at the top of the pole, so the path closes; it is
			// passed to ReadContents, as the ellipse points are.
			Instance.ReadContents(pen, brush, new TPointF[] {
            new TPointF(bounds.Left + w, bounds.Top + h),
            new TPointF(bounds.Left + 2 * w, bounds.Top + h / 2),
            new TPointF(bounds.Left + 5 * w, bounds.Top + 3 * h / 2),
            new TPointF(bounds.Right - 2 * w, bounds.Top + 2 * h),
            new TPointF(bounds.Left + 5 * w, bounds.Top + 7 * h / 2),
            new TPointF(bounds.Left + 2 * w, bounds.Top + 5 * h / 2),
            new TPointF(bounds.Left + 3 * w / 2, bounds.Top + 9 * h / 2),
            new TPointF(bounds.Left + 3 * w / 2, bounds.Top + 9 * h / 2),
            new TPointF(bounds.Left + 3 * w / 2, bounds.Top + 9 * h / 2),
            new TPointF(bounds.Left + w, bounds.Top + h)});
		}

		/// <summary>
		/// Centre and radii come from halving bounds. GetLastLine1 gets 0 and 2π in the places
		/// where DrawPie passes its start and sweep, so the points cover a full turn.
		/// </summary>
		private void DrawEllipse(TUIPen pen, TUIBrush brush, TUIRectangle bounds)
		{
			double rx = bounds.Width / 2;
			double ry = bounds.Height / 2;
			TPointF[] points = TheGetMethod.GetLastLine1(bounds.Left + rx, bounds.Top + ry, rx, ry, 0, 0, 2 * Math.PI);
			Instance.ReadContents(pen, brush, points);
		}

		/// <summary>
		/// The arc points are extended so the outline returns to the centre, which gives the wedge
		/// its two straight sides.
		/// </summary>
		private void DrawPie(TUIPen pen, TUIBrush brush, TUIRectangle bounds, double start, double sweep)
		{
			double rx = bounds.Width / 2;
			double ry = bounds.Height / 2;
			TPointF[] points = TheGetMethod.GetLastLine1(bounds.Left + rx, bounds.Top + ry, rx, ry, 0, start, sweep);
			// Adds three slots: a copy of the last arc point, then the centre twice.
			Array.Resize(ref points, points.Length + 3);
			points[points.Length - 3] = points[points.Length - 4];
			points[points.Length - 2] = new TPointF(bounds.Left + rx, bounds.Top + ry);
			points[points.Length - 1] = new TPointF(bounds.Left + rx, bounds.Top + ry);
			Instance.ReadContents(pen, brush, points);
		}

		/// <summary>
		/// Draws a rounded background over bounds through SeatAssignment.TestAddRange, passing .2
		/// and no clipping; DrawTLights2 calls it before the light itself.
		/// </summary>
		private void DrawRoundedBackground(TUIPen backPen, TUIBrush backBrush, TUIRectangle bounds)
		{
			SeatAssignment.TestAddRange(Instance, bounds, TClippingStyle.None, .2, backBrush, backPen);
		}

		private void DrawTriangleSign(TUIPen stepoffPen, TUIBrush stepoffBrush, TUIRectangle bounds)
		{
			// An equilateral triangle of side Width is Width·√3/2 tall and is centred vertically;
			// for 16 by 16 that is 13.86 tall with h1 ≈ 1.07. If Height is smaller than that, h1
			// is negative and the triangle extends past bounds.
			double height1 = bounds.Width * Math.Sqrt(3) / 2;
			double h1 = (bounds.Height - height1) / 2;

			Instance.StreamCopyTo(stepoffPen, stepoffBrush, new TPointF[] {
            new TPointF(bounds.Left + bounds.Width / 2, bounds.Top + h1), 
            new TPointF(bounds.Left, bounds.Bottom - h1),
            new TPointF(bounds.Right, bounds.Bottom - h1)});
		}

		private void DrawTriangleUp(TUIPen addPen, TUIBrush addBrush, TUIRectangle bounds)
		{
			// A flatter triangle, half as tall as it is wide; for 16 by 16 h1 = 4, so it spans
			// Top+4 to Bottom-4.
			double height1 = bounds.Width / 2;
			double h1 = (bounds.Height - height1) / 2;

			Instance.StreamCopyTo(addPen, addBrush, new TPointF[] {
            new TPointF(bounds.Left + bounds.Width / 2, bounds.Top + h1), 
            new TPointF(bounds.Left, bounds.Bottom - h1),
            new TPointF(bounds.Right, bounds.Bottom - h1)});
		}

		/// <summary>
		/// Same proportions as DrawTriangleUp, with the apex at the bottom.
		/// </summary>
		private void DrawTriangleDown(TUIPen pen, TUIBrush brush, TUIRectangle bounds)
		{
			double height1 = bounds.Width / 2;
			double h1 = (bounds.Height - height1) / 2;

			Instance.StreamCopyTo(pen, brush, new TPointF[] {
            new TPointF(bounds.Left + bounds.Width / 2, bounds.Bottom - h1), 
            new TPointF(bounds.Left, bounds.Top + h1),
            new TPointF(bounds.Right, bounds.Top + h1)});
		}

		/// <summary>
		/// The four corners touch the middle of each side of bounds.
		/// </summary>
		private void DrawDiamond(TUIPen pen, TUIBrush brush, TUIRectangle bounds)
		{
			Instance.StreamCopyTo(pen, brush, new TPointF[] {
            new TPointF(bounds.Left + bounds.Width / 2, bounds.Top), 
            new TPointF(bounds.Left, bounds.Top + bounds.Height / 2), 
            new TPointF(bounds.Left + bounds.Width / 2, bounds.Bottom),
            new TPointF(bounds.Right, bounds.Top + bounds.Height / 2) });
		}

		/// <summary>
		/// CheckMarkPoints are laid out on an 8 by 8 grid.
		/// </summary>
		private void DrawCheckMark(TUIPen pen, TUIBrush brush, TUIRectangle bounds)
		{
			Instance.StreamCopyTo(pen, brush, ScalePoints(bounds, CheckMarkPoints, 8));
		}

		/// <summary>
		/// Two calls with a left, top, width and height taken from eighths of the element: a bar in
		/// the middle quarter of the width over the top 4.5/8 of the height, then a dot over the
		/// bottom quarter.
		/// </summary>
		private void DrawExclamation(TUIPen pen, TUIBrush brush, TUIRectangle element)
		{
			Instance.AddEntry(pen, brush, element.Left + element.Width * 3 / 8, element.Top, element.Width * 2 / 8, element.Height * 4.5 / 8);
			Instance.AddEntry(pen, brush, element.Left + element.Width * 3 / 8, element.Top + element.Height * 6 / 8, element.Width * 2 / 8, element.Height * 2 / 8);
		}

		/// <summary>
		/// CrossPoints are laid out on a 16 by 16 grid, so the divisor here is 16 rather than 8.
		/// </summary>
		private void DrawCross(TUIPen pen, TUIBrush brush, TUIRectangle bounds)
		{
			Instance.StreamCopyTo(pen, brush, ScalePoints(bounds, CrossPoints, 16));
		}

		#region predefined adds

		private void DrawSign3(int type, TUIPen pen, TUIBrush brush, TUIRectangle bounds)
		{
            switch (type)
            {
                case 0:
                    DrawDiamond(pen, brush, bounds);
                    break;
                
                case 1:
                    DrawTriangleSign(pen, brush, bounds);
                    break;
                
                case 2:
                    DrawEllipse(pen, brush, bounds);
                    break;
            }
		}

		/// <summary>
		/// The coloured ellipse is drawn first and the white symbol after it, inset by a sixth for
		/// the cross and an eighth for the others so it stays inside the circle.
		/// </summary>
		private void DrawCircledSymbol3(int type, TUIPen pen, TUIBrush brush, TUIRectangle elementBounds)
		{
			DrawEllipse(pen, brush, elementBounds);

            using (TUIBrush fore = TUISolidBrush.Create(Colors.White))
            using (TUIPen pen1 = TUIPen.Create(pen.Color, pen.Width / 4))
            {
                switch (type)
                {
                    case 0:
                        DrawCross(pen1, fore, TUIRectangle.Inflate(elementBounds, -elementBounds.Width / 6, -elementBounds.Height / 6));
                        break;
                    
                    case 1:
                        DrawExclamation(pen1, fore, TUIRectangle.Inflate(elementBounds, -elementBounds.Width / 8, -elementBounds.Height / 8));
                        break;
                    
                    case 2:
                        DrawCheckMark(pen1, fore, TUIRectangle.Inflate(elementBounds, -elementBounds.Width / 8, -elementBounds.Height / 8));
                        break;
                }
            }
		}

        /// <summary>
        /// All three symbols are inset by a sixteenth on each axis and take the state pen and brush
        /// directly.
        /// </summary>
        private void DrawSymbol3(int type, TUIPen pen, TUIBrush brush, TUIRectangle elementBounds)
        {
            switch (type)
            {
                case 0:
                    DrawCross(pen, brush, TUIRectangle.Inflate(elementBounds, -elementBounds.Width / 16, -elementBounds.Height / 16));
                    break;
                
                case 1:
                    DrawExclamation(pen, brush, TUIRectangle.Inflate(elementBounds, -elementBounds.Width / 16, -elementBounds.Height / 16));
                    break;
                
                case 2:
                    DrawCheckMark(pen, brush, TUIRectangle.Inflate(elementBounds, -elementBounds.Width / 16, -elementBounds.Height / 16));
                    break;
            }
        }
		#endregion

		/// <summary>
		/// Four bars of rising height share a common bottom edge; bar i is (i + 1) quarters tall
		/// and starts (3 - i) quarters down. Bars with an index below type get the blue objects and
		/// the rest get gray.
		/// </summary>
		private void DrawRatingBars(TUIRectangle bounds, int type, TUIPen bpen, TUIPen gpen, TUIBrush bbrush, TUIBrush gbrush)
		{
			double w = bounds.Width/4;
			double drag = bounds.Width/20;
			double h = bounds.Height/4;

			for (int i = 0; i < 4; i++)
			{
				TUIBrush seriesBrush = (i < type) ? bbrush : gbrush;
				TUIPen seriesPen = (i < type) ? bpen : gpen;

				// For bounds 20 wide and 16 high: w = 5, drag = 1 and h = 4, so bar 0 is at x
				// Left+1, 3 wide, from Top+12 and 4 tall, while bar 3 is at Left+16 and spans the
				// full 16.
				Instance.AddEntry(seriesPen, seriesBrush, bounds.Left + w * i + drag, bounds.Top + (3 - i) * h, w - 2*drag, (i+1) * h);
			}
		}

		/// <summary>
		/// Four boxes in a 2 by 2 grid, filled left to right and then top to bottom, each inset by
		/// a twentieth of the size on every side.
		/// </summary>
		private void DrawBoxBars(TUIRectangle bounds, int type, TUIPen bpen, TUIPen gpen, TUIBrush bbrush, TUIBrush gbrush)
		{
			double w = bounds.Width/2;
			double drag = bounds.Width/20;
			double h = bounds.Height/2;
			double dragH = bounds.Height/20;

			for (int i = 0; i < 4; i++)
			{
				TUIBrush seriesBrush = (i < type) ? bbrush : gbrush;
				TUIPen seriesPen = (i < type) ? bpen : gpen;

				// i % 2 picks the column and i / 2 the row, so i = 2 is the lower-left box at Top
				// + h + dragH.
				Instance.AddEntry(seriesPen, seriesBrush, bounds.Left + w * (i % 2) + drag, bounds.Top + (i / 2) * h + dragH, w - 2 * drag, h - 2 * dragH);
			}
		}

		private void DrawTriangle3(int type, TUIPen pen, TUIBrush brush, TUIRectangle bounds)
		{
			switch (type)
			{
				case 0:
					DrawTriangleDown(pen, brush, bounds);
					break;

				case 1:
					// The middle state is a full-width bar covering the central quarter of the
					// height, from 3/8 to 5/8.
					Instance.AddEntry(pen, brush, bounds.Left, bounds.Top + bounds.Height * 3 / 8, bounds.Width, bounds.Height * 2 / 8);
					break;

				case 2:
					DrawTriangleUp(pen, brush, bounds);
					break;
			}
		}

		/// <summary>
		/// 0 draws an empty outline, 1 a left half filled next to an empty right half, and any
		/// other value a full star.
		/// </summary>
		private void DrawStar3(int type, TUIPen emptyPen, TUIPen fullPen, TUIBrush fullBrush, TUIRectangle bounds)
		{
			switch (type)
			{
				case 0:
					DrawFullStar(emptyPen, Instance.Quantity, bounds);
					break;

				case 1:
					// The empty right half is drawn first and the filled left half second; both
					// halves share the centre-line edge.
					DrawHalfStar(emptyPen, Instance.Quantity, bounds, true);
					DrawHalfStar(fullPen, fullBrush, bounds, false);
					break;

				default:
					DrawFullStar(fullPen, fullBrush, bounds);
					break;
			}
		}

		private void DrawHalfStar(TUIPen pen, TUIBrush brush, TUIRectangle bounds, bool mirrored)
		{
			Instance.StreamCopyTo(pen, brush, ScaleHalfPoints(bounds, StarPoints, 32, mirrored));
		}

		private void DrawFullStar(TUIPen pen, TUIBrush brush, TUIRectangle bounds)
		{
			Instance.StreamCopyTo(pen, brush, ScaleMirroredPoints(bounds, StarPoints, 32));
		}

		#endregion

		/// <summary>
		/// Each table holds (x, y) pairs in grid units; the divisor used when scaling must match
		/// the grid each table was laid out on.
		/// </summary>
		static readonly int[] CheckMarkPoints = new int[] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
		static readonly int[] CrossPoints = new int[] {0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8};
		/// <summary>
		/// Left half of the star on a 32 grid. The first and last pairs have x 16, the centre line
		/// that ScaleMirroredPoints and ScaleHalfPoints rely on.
		/// </summary>
		static readonly int[] StarPoints = new int[] {16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24};

		#endregion
	}
}
