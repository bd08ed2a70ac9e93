/*
 * Renders the small icons of icon-set conditional formats onto an IFlxGraphics surface, with pen
 * widths scaled by a stored factor. TestCtor picks a routine by icon set, and that routine builds
 * the pens and brushes for the icon's index, disposes them through using blocks, and hands them to
 * shape helpers. The helpers compute points either straight from the target rectangle's edges or
 * by scaling fixed integer grids into it, then call FGraphics to outline and fill. Colors come
 * from families of index-to-color switches that pens and brushes must mirror so outline and fill
 * agree. The only state is the two fields set in the constructor, so calls do not depend on each
 * other.
 */
using System;
using System.Drawing;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Draws the icons used by icon set conditional formats.
	/// </summary>
	internal class SignInDialog
	{
		/// <summary>
		/// Target surface for every shape; it also supplies the shared BrushesWhite and
		/// BrushesBlack, which are passed directly and never wrapped in using here, unlike the pens
		/// and brushes this class creates.
		/// </summary>
		private readonly IFlxGraphics FGraphics;
		/// <summary>
		/// Multiplier for pen widths: LinePen uses half of it, while the black outline pens in
		/// DrawLight2 and DrawQuarters use all of it; a factor of 2 gives widths 1 and 2.
		/// </summary>
		private readonly double ScaleFactor;

		/// <summary>
		/// Keeps both values for the object's lifetime; nothing else is assigned afterwards, so one
		/// instance can draw any number of icons in sequence.
		/// </summary>
		public SignInDialog(IFlxGraphics aGraphics, double aScaleFactor)
		{
			FGraphics = aGraphics;
			ScaleFactor = aScaleFactor;
		}

		/// <summary>
		/// aTypeOfImage is the icon's index within the chosen set; in the colored sets index 0 gets
		/// red. An icon set not listed draws nothing, and the index is not range-checked here: each
		/// routine's own switch decides whether an out-of-range index draws nothing or falls to a
		/// default.
		/// </summary>
		public void TestCtor(TUIRectangle aRectangle, TCondFmtIconSet aIconSet, int aTypeOfImage)
		{
			switch (aIconSet)
			{
				case TCondFmtIconSet.Set3Arrows: DrawArrow2(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set3ArrowsGray: DrawArrow2Gray(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set3Flags: DrawFlag(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set3TrafficLights1: DrawLight(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set3TrafficLights2: DrawLight2(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set3Signs: DrawSign(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set3Symbols: DrawSymbol(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set3Symbols2: DrawSymbol2(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set4Arrows: DrawArrow(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set4ArrowsGray: DrawArrowGray(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set4RedToBlack: DrawColors(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set4Rating: DrawRating(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set4TrafficLights: DrawTrafficLight(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set5Arrows: DrawArrow3(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set5ArrowsGray: DrawArrowGray2(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set5Rating: DrawRating2(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set5Quarters: DrawQuarters(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set3Triangles: DrawTriangle(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set3Stars: DrawStar(aRectangle, aTypeOfImage);
					break;
				case TCondFmtIconSet.Set5Boxes: DrawBoxes(aRectangle, aTypeOfImage);
					break;
			}
		}

		/// <summary>
		/// Three colored arrows: index 0 red down, 1 yellow right, 2 green up; the gradient brush
		/// is built over the same rectangle the arrow fills.
		/// </summary>
		private void DrawArrow2(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = ConditionalBrush(aRectangle, aTypeOfImage))
			using (TUIPen ipLinePen = ConditionalPen(aTypeOfImage))
			{
				PolyIcon3(aTypeOfImage, ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		/// <summary>
		/// Same shapes as DrawArrow2, but every index gets the one gray pen and gray gradient.
		/// </summary>
		private void DrawArrow2Gray(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = GrayBrush(aRectangle))
			using (TUIPen ipLinePen = GrayPen())
			{
				PolyIcon3(aTypeOfImage, ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		/// <summary>
		/// Every flag has the same shape; only its color changes with the index.
		/// </summary>
		private void DrawFlag(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = ConditionalBrush(aRectangle, aTypeOfImage))
			using (TUIPen ipLinePen = ConditionalPen(aTypeOfImage))
			{
				_DrawFlag(ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		private void DrawLight(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = ConditionalBrush(aRectangle, aTypeOfImage))
			using (TUIPen ipLinePen = ConditionalPen(aTypeOfImage))
			{
				_DrawCircle(ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		/// <summary>
		/// Order matters: the black background goes down first so the colored circle lands on top
		/// of it. The circle's rectangle is passed through Inflate with negative amounts of an
		/// eighth of each size, e.g. -2 and -2 for a 16x16 icon. The outline pen is disposed before
		/// the circle's pen and brush are created.
		/// </summary>
		private void DrawLight2(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIPen fccOutPen = TUIPen.Create(Colors.Black, ScaleFactor))
				_DrawBackground(fccOutPen, FGraphics.BrushesBlack, aRectangle);
			
			using (TUIBrush fccSolidBrush = ConditionalBrush(aRectangle, aTypeOfImage))
			using (TUIPen ipLinePen = ConditionalPen(aTypeOfImage))
			{
				_DrawCircle(ipLinePen, fccSolidBrush, TUIRectangle.Inflate(aRectangle, -aRectangle.Width / 8, -aRectangle.Height / 8));
			}
		}

		private void DrawSign(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = ConditionalBrush(aRectangle, aTypeOfImage))
			using (TUIPen ipLinePen = ConditionalPen(aTypeOfImage))
			{
				_DrawSign(aTypeOfImage, ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		private void DrawSymbol(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = ConditionalBrush(aRectangle, aTypeOfImage))
			using (TUIPen ipLinePen = ConditionalPen(aTypeOfImage))
			{
				_DrawSymbol(aTypeOfImage, ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		private void DrawSymbol2(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = ConditionalBrush(aRectangle, aTypeOfImage))
			using (TUIPen ipLinePen = ConditionalPen(aTypeOfImage))
			{
				_DrawSymbol2(aTypeOfImage, ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		/// <summary>
		/// Four arrows through ConditionalPen2/Brush2, so indices 1 and 2 (the two diagonals) are
		/// both yellow, 0 is red and 3 or above green.
		/// </summary>
		private void DrawArrow(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = ConditionalBrush2(aRectangle, aTypeOfImage))
			using (TUIPen ipLinePen = ConditionalPen2(aTypeOfImage))
			{
				PolyIcon4(aTypeOfImage, ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		private void DrawArrowGray(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = GrayBrush(aRectangle))
			using (TUIPen ipLinePen = GrayPen())
			{
				PolyIcon4(aTypeOfImage, ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		/// <summary>
		/// Colors come from ConditionalBrush3, which makes solid brushes and needs no rectangle;
		/// ConditionalPen3 yields null, and a using block on a null resource simply skips Dispose.
		/// </summary>
		private void DrawColors(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = ConditionalBrush3(aTypeOfImage))
			using (TUIPen ipLinePen = ConditionalPen3(aTypeOfImage))
			{
				_DrawCircle(ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		/// <summary>
		/// The four-icon rating passes index + 1 as the count of filled bars, so index 0 already
		/// fills one bar and index 3 fills all four; DrawRating2 passes the index unchanged, so its
		/// five icons show 0 to 4 filled bars.
		/// </summary>
		private void DrawRating(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIPen fccfPen = BluePen())
			using (TUIPen fccOutPen = LightGrayPen())
			using (TUIBrush fcbScoreBrush = BlueBrush(aRectangle))
			using (TUIBrush fcbBackBrush = LightGrayBrush())
			{
				DrawRatingBar(aTypeOfImage + 1, fccfPen, fccOutPen, fcbScoreBrush, fcbBackBrush, aRectangle);
			}
		}

		/// <summary>
		/// Four circles: index 0 black gradient, 1 red, 2 yellow, 3 or more green.
		/// </summary>
		private void DrawTrafficLight(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = ConditionalBrush4(aRectangle, aTypeOfImage))
			using (TUIPen ipLinePen = ConditionalPen4(aTypeOfImage))
			{
				_DrawCircle(ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		/// <summary>
		/// Five arrows with red only at index 0, yellow for 1 to 3 and green from 4 on.
		/// </summary>
		private void DrawArrow3(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = ConditionalBrush5(aRectangle, aTypeOfImage))
			using (TUIPen ipLinePen = ConditionalPen5(aTypeOfImage))
			{
				PolyIcon5(aTypeOfImage, ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		private void DrawArrowGray2(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = GrayBrush(aRectangle))
			using (TUIPen ipLinePen = GrayPen())
			{
				PolyIcon5(aTypeOfImage, ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		private void DrawRating2(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIPen fccfPen = BluePen())
			using (TUIPen fccOutPen = LightGrayPen())
			using (TUIBrush fcbScoreBrush = BlueBrush(aRectangle))
			using (TUIBrush fcbBackBrush = LightGrayBrush())
			{
				DrawRatingBar(aTypeOfImage, fccfPen, fccOutPen, fcbScoreBrush, fcbBackBrush, aRectangle);
			}
		}

		/// <summary>
		/// Indices 0 to 3 start from a white circle with a black outline and index 4 is a solid
		/// black circle; indices 1 to 3 then add a black pie given a null pen, so no outline is
		/// stroked over the wedge. An index above 4 draws nothing.
		/// </summary>
		private void DrawQuarters(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIPen fccOutPen = TUIPen.Create(Colors.Black, ScaleFactor))
			{
				switch (aTypeOfImage)
				{
					case 0: _DrawCircle(fccOutPen, FGraphics.BrushesWhite, aRectangle);
						break;
					case 1: _DrawCircle(fccOutPen, FGraphics.BrushesWhite, aRectangle);
						// All three pies start at -π/2; ending at 0, π/2 or π makes the sweep a
						// quarter, a half or three quarters of a full turn.
						_DrawPie(null, FGraphics.BrushesBlack, aRectangle, -Math.PI / 2, 0);
						break;
					case 2: _DrawCircle(fccOutPen, FGraphics.BrushesWhite, aRectangle);
						_DrawPie(null, FGraphics.BrushesBlack, aRectangle, -Math.PI / 2, Math.PI / 2);
						break;
					case 3: _DrawCircle(fccOutPen, FGraphics.BrushesWhite, aRectangle);
						_DrawPie(null, FGraphics.BrushesBlack, aRectangle, -Math.PI / 2, Math.PI);
						break;
					case 4: _DrawCircle(fccOutPen, FGraphics.BrushesBlack, aRectangle);
						break;
				}
			}
		}
		
		/// <summary>
		/// Index 0 red down triangle, 1 yellow horizontal bar, 2 green up triangle; other indices
		/// draw nothing.
		/// </summary>
		private void DrawTriangle(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = ConditionalBrush(aRectangle, aTypeOfImage))
			using (TUIPen ipLinePen = ConditionalPen(aTypeOfImage))
			{
				_DrawTriangle(aTypeOfImage, ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		/// <summary>
		/// The star color ignores the index: filled parts are always yellow, empty parts use the
		/// light gray pen over a white fill.
		/// </summary>
		private void DrawStar(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIBrush fccSolidBrush = YellowBrush(aRectangle))
			using (TUIPen ipLinePen = YellowPen())
			using (TUIPen fccEmptyPen = LightGrayPen())
			{
				_DrawStar(aTypeOfImage, fccEmptyPen, ipLinePen, fccSolidBrush, aRectangle);
			}
		}

		/// <summary>
		/// The index goes straight through as the number of filled boxes in the 2x2 grid, so index
		/// 0 fills none and index 4 fills all four.
		/// </summary>
		private void DrawBoxes(TUIRectangle aRectangle, int aTypeOfImage)
		{
			using (TUIPen fccfPen = BluePen())
			using (TUIPen fccOutPen = LightGrayPen())
			using (TUIBrush fcbScoreBrush = BlueBrush(aRectangle))
			using (TUIBrush fcbBackBrush = LightGrayBrush())
			{
				DrawBarRating(aTypeOfImage, fccfPen, fccOutPen, fcbScoreBrush, fcbBackBrush, aRectangle);
			}
		}

		/// <summary>
		/// Gradient brushes all take the same -45 and true arguments and are built over the
		/// rectangle passed in, so each icon gets a gradient sized to itself.
		/// </summary>
		private TUIBrush BlackGradientBrush(TUIRectangle aRectangle)
		{
			return TUILinearGradientBrush.Create(aRectangle, TUIColor.FromArgb( 85,  85, 85), TUIColor.FromArgb( 0,  0,  0), -45, true);
		}

		private TUIPen BlackPen()
		{
			return LinePen(TUIColor.FromArgb(0, 0, 0));
		}

		private TUIBrush BlueBrush(TUIRectangle aRectangle)
		{
			return TUILinearGradientBrush.Create(aRectangle, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48,  94, 142), -45, true);
		}

		private TUIPen BluePen()
		{
			return LinePen(TUIColor.FromArgb(0, 46, 95));
		}

		private TUIPen GrayPen()
		{
			return LinePen(TUIColor.FromArgb(64, 64, 64));
		}

		private TUIBrush GrayBrush(TUIRectangle aRectangle)
		{
			return TUILinearGradientBrush.Create(aRectangle, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, true);
		}

		private TUIPen LightGrayPen()
		{
			return LinePen(TUIColor.FromArgb(162, 162, 162));
		}

		private TUIBrush LightGrayBrush()
		{
			return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
		}

		private TUIPen RedPen()
		{
			return LinePen(TUIColor.FromArgb(144, 39, 27));
		}

		/// <summary>
		/// Every colored outline pen comes from here and is half ScaleFactor wide.
		/// </summary>
		private TUIPen LinePen(TUIColor aColor)
		{
			return TUIPen.Create(aColor, 0.5 * ScaleFactor);
		}

		private TUIBrush RedBrush(TUIRectangle aRectangle)
		{
			return TUILinearGradientBrush.Create(aRectangle, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, true);
		}

		private TUIPen GreenPen()
		{
			return LinePen(TUIColor.FromArgb(35, 95, 30));
		}

		private TUIBrush GreenBrush(TUIRectangle aRectangle)
		{
			return TUILinearGradientBrush.Create(aRectangle, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, true);
		}

		private TUIPen YellowPen()
		{
			return LinePen(TUIColor.FromArgb(200, 175,  80));
		}

		private TUIBrush YellowBrush(TUIRectangle aRectangle)
		{
			return TUILinearGradientBrush.Create(aRectangle, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215,  75), -45, true);
		}

		/// <summary>
		/// Three-step palette: 0 red, 1 yellow, anything else, negative values included, green.
		/// ConditionalBrush uses the same mapping so outline and fill stay in step.
		/// </summary>
		private TUIPen ConditionalPen(int aColorInHigh)
		{
			switch (aColorInHigh)
			{
				case 0: return RedPen();
				case 1: return YellowPen();
				default: return GreenPen();
			}
		}

		private TUIBrush ConditionalBrush(TUIRectangle aRectangle, int aColorInHigh)
		{
			switch (aColorInHigh)
			{
				case 0: return RedBrush(aRectangle);
				case 1: return YellowBrush(aRectangle);
				default: return GreenBrush(aRectangle);
			}
		}

		/// <summary>
		/// Four-step palette for the four arrows: 1 and 2 both map to yellow.
		/// </summary>
		private TUIPen ConditionalPen2(int aColorInHigh)
		{
			switch (aColorInHigh)
			{
				case 0: return RedPen();
				case 1:
				case 2: return YellowPen();
				default: return GreenPen();
			}
		}

		private TUIBrush ConditionalBrush2(TUIRectangle aRectangle, int aColorInHigh)
		{
			switch (aColorInHigh)
			{
				case 0: return RedBrush(aRectangle);
				case 1:
				case 2: return YellowBrush(aRectangle);
				default: return GreenBrush(aRectangle);
			}
		}

		/// <summary>
		/// Traffic-light palette: black at 0, and red, yellow and green each moved up one index
		/// compared with ConditionalPen.
		/// </summary>
		private TUIPen ConditionalPen4(int aColorInHigh)
		{
			switch (aColorInHigh)
			{
				case 0: return BlackPen();
				case 1: return RedPen();
				case 2: return YellowPen();
				default: return GreenPen();
			}
		}

		private TUIBrush ConditionalBrush4(TUIRectangle aRectangle, int aColorInHigh)
		{
			switch (aColorInHigh)
			{
				case 0: return BlackGradientBrush(aRectangle);
				case 1: return RedBrush(aRectangle);
				case 2: return YellowBrush(aRectangle);
				default: return GreenBrush(aRectangle);
			}
		}

		/// <summary>
		/// Five-step palette: yellow covers indices 1 to 3, green starts at 4.
		/// </summary>
		private TUIPen ConditionalPen5(int aColorInHigh)
		{
			switch (aColorInHigh)
			{
				case 0: return RedPen();
				case 1:
				case 2:
				case 3: return YellowPen();
				default: return GreenPen();
			}
		}

		private TUIBrush ConditionalBrush5(TUIRectangle aRectangle, int aColorInHigh)
		{
			switch (aColorInHigh)
			{
				case 0: return RedBrush(aRectangle);
				case 1:
				case 2:
				case 3: return YellowBrush(aRectangle);
				default: return GreenBrush(aRectangle);
			}
		}

		/// <summary>
		/// Solid fills: 0 black, 1 gray, 2 light red, 3 or more full red.
		/// </summary>
		private TUIBrush ConditionalBrush3(int aColorInHigh)
		{
			switch (aColorInHigh)
			{
				case 0: return TUISolidBrush.Create(Colors.Black);
				case 1: return TUISolidBrush.Create(TUIColor.FromArgb(191, 191, 191));
				case 2: return TUISolidBrush.Create(TUIColor.FromArgb(255, 141, 137));
				default: return TUISolidBrush.Create(TUIColor.FromArgb(255, 0, 0));
			}
		}

		/// <summary>
		/// Returns null for every index; DrawColors is its only caller.
		/// </summary>
		private TUIPen ConditionalPen3(int aColorInHigh)
		{
			return null;
		}

		/// <summary>
		/// Reads aPoints as x,y pairs on a square grid of aGridPoints units and scales each pair
		/// into the rectangle. Example: Left 10, Top 20, 16x16, grid 8: pair (5,0) becomes (10 +
		/// 5*16/8, 20) = (20, 20). An odd-length array loses its last value through the integer
		/// halving.
		/// </summary>
		private static TPointF[] PointsFromRectangle(TUIRectangle aRectangle, int[] aPoints, double aGridPoints)
		{
			TPointF[] ipPoints = new TPointF[aPoints.Length / 2];
			for (int i = 0; i < ipPoints.Length; i++)
			{
				double x = aRectangle.Left + aPoints[i * 2] * aRectangle.Width / aGridPoints;
				ipPoints[i] = new TPointF(x, aRectangle.Top + aPoints[i * 2 + 1] * aRectangle.Height / aGridPoints);
			}
			return (ipPoints);
		}

		/// <summary>
		/// Same scaling, optionally mirrored: with aTakeRaightSide each x is measured leftward from
		/// Right. Two points are appended, a copy of the first point and a point with the same x at
		/// the rectangle's vertical middle. For HalfStarPoints on grid 32 the first x is 16, the
		/// center, so both sides close along the same center line.
		/// </summary>
		private static TPointF[] PointsFromRectangle(TUIRectangle aRectangle, int[] aPoints, double aGridPoints, bool aTakeRaightSide)
		{
			TPointF[] ipPoints = new TPointF[aPoints.Length / 2 + 2];
			for (int i = 0; i < ipPoints.Length - 2; i++)
			{
				double x = aTakeRaightSide? aRectangle.Right - aPoints[i * 2] * aRectangle.Width / aGridPoints:
					aRectangle.Left + aPoints[i * 2] * aRectangle.Width / aGridPoints;
				ipPoints[i] = new TPointF(x, aRectangle.Top + aPoints[i * 2 + 1] * aRectangle.Height / aGridPoints);
			}
			ipPoints[ipPoints.Length - 2] = ipPoints[0];
			ipPoints[ipPoints.Length - 1] =  new TPointF(ipPoints[0].X, aRectangle.Top + aRectangle.Height/2);
			return (ipPoints);
		}

		/// <summary>
		/// Builds a symmetric outline from one half: the first loop places every pair as given, the
		/// second mirrors pairs 1 to n-2 from Right and stores them in reverse at the end. The
		/// first and last pairs are not mirrored, so a symmetric shape needs them on the center
		/// line. The result has 2n-2 points; the 6 pairs of HalfStarPoints give 10, with indices 6
		/// to 9 holding mirrors of pairs 4, 3, 2 and 1.
		/// </summary>
		private static TPointF[] PointsFromRectangle2(TUIRectangle aRectangle, int[] aPoints, double aGridPoints)
		{
			TPointF[] ipPoints = new TPointF[aPoints.Length - 2];
			for (int i = 0; i < aPoints.Length/2; i++)
			{
				double x = aRectangle.Left + aPoints[i * 2] * aRectangle.Width / aGridPoints;
				ipPoints[i] = new TPointF(x, aRectangle.Top + aPoints[i * 2 + 1] * aRectangle.Height / aGridPoints);
			}
			for (int i = 1; i < aPoints.Length/2-1; i++)
			{
				double x = aRectangle.Right - aPoints[i * 2] * aRectangle.Width / aGridPoints;
				ipPoints[ipPoints.Length - i] = new TPointF(x, aRectangle.Top + aPoints[i * 2 + 1] * aRectangle.Height / aGridPoints);
			}
			return (ipPoints);
		}

		private void _DrawDownArrow(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			FGraphics.DrawAndFillPolygon(aPen, aBrush, DownArrowPoints(aRectangle));
		}

		/// <summary>
		/// Seven points: a shaft half the width wide, from a quarter to three quarters across,
		/// running from Top to the vertical middle, then a head as wide as the rectangle whose tip
		/// is the center of Bottom. _DrawRotatedArrow rotates these same points.
		/// </summary>
		private static TPointF[] DownArrowPoints(TUIRectangle aRectangle)
		{
			return new TPointF[]  
			{
				new TPointF(aRectangle.Left + aRectangle.Width/4, aRectangle.Top),
				new TPointF(aRectangle.Right - aRectangle.Width /4, aRectangle.Top), 
				new TPointF(aRectangle.Right - aRectangle.Width /4, aRectangle.Top + aRectangle.Height/2),
				new TPointF(aRectangle.Right, aRectangle.Top + aRectangle.Height/2) ,
				new TPointF(aRectangle.Left + aRectangle.Width /2 , aRectangle.Bottom),
				new TPointF(aRectangle.Left, aRectangle.Top + aRectangle.Height/2), 
				new TPointF(aRectangle.Left + aRectangle.Width /4, aRectangle.Top + aRectangle.Height/2)
			};
		}

		/// <summary>
		/// DownArrowPoints flipped top to bottom: the shaft rises from Bottom to the middle and the
		/// tip is the center of Top.
		/// </summary>
		private void _DrawUpArrow(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			FGraphics.DrawAndFillPolygon(aPen, aBrush, new TPointF[]  
			{
				new TPointF(aRectangle.Left + aRectangle.Width/4, aRectangle.Bottom),
				new TPointF(aRectangle.Right - aRectangle.Width /4, aRectangle.Bottom), 
				new TPointF(aRectangle.Right - aRectangle.Width /4, aRectangle.Top + aRectangle.Height/2),
				new TPointF(aRectangle.Right, aRectangle.Top + aRectangle.Height/2) ,
				new TPointF(aRectangle.Left + aRectangle.Width /2 , aRectangle.Top),
				new TPointF(aRectangle.Left, aRectangle.Top + aRectangle.Height/2), 
				new TPointF(aRectangle.Left + aRectangle.Width /4, aRectangle.Top + aRectangle.Height/2)
			});
		}

		/// <summary>
		/// Same proportions turned sideways: the shaft spans the middle half of the height from
		/// Left to the horizontal middle, and the tip is the midpoint of the right edge.
		/// </summary>
		private void _DrawRightArrow(TUIPen aPen, TUIBrush aBrush, TUIRectangle baseRectangle)
		{
			FGraphics.DrawAndFillPolygon(aPen, aBrush, new TPointF[]  
			{
				new TPointF(baseRectangle.Left, baseRectangle.Top + baseRectangle.Height/4),
				new TPointF(baseRectangle.Left, baseRectangle.Bottom - baseRectangle.Height/4), 
				new TPointF(baseRectangle.Left + baseRectangle.Width /2, baseRectangle.Bottom - baseRectangle.Height/4),
				new TPointF(baseRectangle.Left + baseRectangle.Width /2 , baseRectangle.Bottom) ,
				new TPointF(baseRectangle.Right, baseRectangle.Top + baseRectangle.Height/2),
				new TPointF(baseRectangle.Left + baseRectangle.Width /2 , baseRectangle.Top), 
				new TPointF(baseRectangle.Left + baseRectangle.Width /2, baseRectangle.Top + baseRectangle.Height/4)
			});
		}

		/// <summary>
		/// Rotates the down arrow by aAngle degrees about the rectangle's center: x' = cx + dx·cos
		/// − dy·sin, y' = cy + dx·sin + dy·cos. At -45 the tip offset (0, H/2) becomes (0.354H,
		/// 0.354H), halfway toward the Right/Bottom corner; at -135 it becomes (0.354H, -0.354H),
		/// toward the Right/Top corner.
		/// </summary>
		private void _DrawRotatedArrow(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle, double aAngle)
		{
			TPointF[] pArrow = DownArrowPoints(aRectangle);

			double dCos = Math.Cos(aAngle * Math.PI / 180);
			double dSin = Math.Sin(aAngle * Math.PI / 180);
			double cx = aRectangle.Left + aRectangle.Width / 2;
			double cy = aRectangle.Top + aRectangle.Height / 2;

			TPointF[] ip = new TPointF[pArrow.Length];
			for (int i = 0; i < pArrow.Length; i++)
			{
				double x = pArrow[i].X;
				double y = pArrow[i].Y;
				double dx2 = x - cx;
				double dy2 = y - cy;

				ip[i] = new TPointF(cx + dx2 * dCos - dy2*dSin, 
					cy + dx2 * dSin + dy2*dCos);
			}

			FGraphics.DrawAndFillPolygon(aPen, aBrush, ip);
		}

		/// <summary>
		/// Index 0 down, 1 right, 2 up; other indices draw nothing.
		/// </summary>
		private void PolyIcon3(int aArrow, TUIPen aLinePen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			switch (aArrow)
			{
				case 0: _DrawDownArrow(aLinePen, aBrush, aRectangle);
					break;
				case 1: _DrawRightArrow(aLinePen, aBrush, aRectangle);
					break;
				case 2: _DrawUpArrow(aLinePen, aBrush, aRectangle);
					break;
			}
		}

		/// <summary>
		/// Down, rotated -45 (tip toward the Right/Bottom corner), rotated -135 (toward the
		/// Right/Top corner), up; other indices draw nothing.
		/// </summary>
		private void PolyIcon4(int aArrow, TUIPen aLinePen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			switch (aArrow)
			{
				case 0: _DrawDownArrow(aLinePen, aBrush, aRectangle);
					break;
				case 1: _DrawRotatedArrow(aLinePen, aBrush, aRectangle, -45);
					break;
				case 2: _DrawRotatedArrow(aLinePen, aBrush, aRectangle, -135);
					break;
				case 3: _DrawUpArrow(aLinePen, aBrush, aRectangle);
					break;
			}
		}

		/// <summary>
		/// Puts the straight right arrow between the two diagonals, so indices 0 to 4 turn step by
		/// step from down to up.
		/// </summary>
		private void PolyIcon5(int aArrow, TUIPen aLinePen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			switch (aArrow)
			{
				case 0: _DrawDownArrow(aLinePen, aBrush, aRectangle);
					break;
				case 1: _DrawRotatedArrow(aLinePen, aBrush, aRectangle, -45);
					break;
				case 2: _DrawRightArrow(aLinePen, aBrush, aRectangle);
					break;
				case 3: _DrawRotatedArrow(aLinePen, aBrush, aRectangle, -135);
					break;
				case 4: _DrawUpArrow(aLinePen, aBrush, aRectangle);
					break;
			}
		}

		/// <summary>
		/// Inset is an eighth of the width and spacing an eighth of the height, so the flag scales
		/// with the rectangle. The pole is drawn first with its own gray pen, then the cloth goes
		/// over it with the caller's pen and brush.
		/// </summary>
		private void _DrawFlag(TUIPen aFlagPen, TUIBrush aFlagBrush, TUIRectangle aRectangle)
		{
			double inset = aRectangle.Width / 8;
			double spacing = aRectangle.Height / 8;

			//Flag pole
			using (TUIPen fccSymbolPen = GrayPen())
			{
				FGraphics.DrawLine(fccSymbolPen, aRectangle.Left + inset, aRectangle.Top + spacing, aRectangle.Left + 2 * inset, aRectangle.Bottom - spacing);
			}

			// Ten points that start and end at the top of the pole; the point at one and a half
			// insets across and four and a half spacings down appears three times in a row.
			FGraphics.DrawAndFillBeziers(aFlagPen, aFlagBrush, new TPointF[] 
			{
				new TPointF(aRectangle.Left + inset, aRectangle.Top + spacing),
				new TPointF(aRectangle.Left + 2*inset, aRectangle.Top + spacing/2) , 
				new TPointF(aRectangle.Left + 5*inset, aRectangle.Top + 3*spacing/2) , 
				new TPointF(aRectangle.Right - 2*inset, aRectangle.Top + 2*spacing) , 
				new TPointF(aRectangle.Left + 5*inset, aRectangle.Top + 7*spacing/2) , 
				new TPointF(aRectangle.Left + 2*inset, aRectangle.Top + 5*spacing/2) , 
				new TPointF(aRectangle.Left + 3*inset/2, aRectangle.Top + 9*spacing/2) , 
				new TPointF(aRectangle.Left + 3*inset/2, aRectangle.Top + 9*spacing/2) , 
				new TPointF(aRectangle.Left + 3*inset/2, aRectangle.Top + 9*spacing/2) , 
				new TPointF(aRectangle.Left + inset, aRectangle.Top + spacing)
			}, true);
		}

		/// <summary>
		/// The rectangle's center and half its width and height go to CV_LABEL_TYPE.IsTask together
		/// with 0, 0 and 2π, and the returned points are drawn as closed Beziers. _DrawPie makes
		/// the same call with its own angles in place of 0 and 2π.
		/// </summary>
		private void _DrawCircle(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			double rx = aRectangle.Width / 2;
			double ry = aRectangle.Height / 2;
			TPointF[] ipPoints = CV_LABEL_TYPE.IsTask(aRectangle.Left + rx, aRectangle.Top + ry, rx, ry, 0, 0, 2 * Math.PI);
			FGraphics.DrawAndFillBeziers(aPen, aBrush, ipPoints, true);
		}

		/// <summary>
		/// Grows the returned array by three: a copy of its last point followed by two copies of
		/// the center. The copy reads index Length - 4 after the resize, so IsTask must return at
		/// least one point or an IndexOutOfRangeException is thrown.
		/// </summary>
		private void _DrawPie(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle, double aStartAngle, double aEndAngle)
		{
			double rx = aRectangle.Width / 2;
			double ry = aRectangle.Height / 2;
			TPointF[] ipPoints = CV_LABEL_TYPE.IsTask(aRectangle.Left + rx, aRectangle.Top + ry, rx, ry, 0, aStartAngle, aEndAngle);
			Array.Resize(ref ipPoints, ipPoints.Length + 3);
			ipPoints[ipPoints.Length - 3] = ipPoints[ipPoints.Length - 4];
			ipPoints[ipPoints.Length - 2] = new TPointF(aRectangle.Left + rx, aRectangle.Top + ry);
			ipPoints[ipPoints.Length - 1] = new TPointF(aRectangle.Left + rx, aRectangle.Top + ry);
			FGraphics.DrawAndFillBeziers(aPen, aBrush, ipPoints, true);
		}

		/// <summary>
		/// Called only from DrawLight2, with the shared black brush and a black pen of full
		/// ScaleFactor width.
		/// </summary>
		private void _DrawBackground(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			AutoHideBox.TestPassword(FGraphics, aRectangle, TClippingStyle.None, 0.2, aBrush, aPen);
		}

		/// <summary>
		/// Equilateral: the height is Width·√3/2 and dy centers it vertically. For a 16x16
		/// rectangle h ≈ 13.86 and dy ≈ 1.07, so the apex sits 1.07 below Top and the base 1.07
		/// above Bottom.
		/// </summary>
		private void _DrawWarningTriangle(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			double h = aRectangle.Width * Math.Sqrt(3) / 2;
			double dy = (aRectangle.Height - h) / 2;
			FGraphics.DrawAndFillPolygon(aPen, aBrush, new TPointF[]
			{
				new TPointF(aRectangle.Left + aRectangle.Width / 2, aRectangle.Top + dy),
				new TPointF(aRectangle.Left, aRectangle.Bottom - dy),
				new TPointF(aRectangle.Right, aRectangle.Bottom - dy)
			});
		}

		/// <summary>
		/// Flatter than the warning triangle: its height is half the width. For 16x16, h = 8 and dy
		/// = 4, so the apex is at Top + 4 and the base at Bottom - 4.
		/// </summary>
		private void _DrawUpTriangle(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			double h = aRectangle.Width / 2;
			double dy = (aRectangle.Height - h) / 2;
			FGraphics.DrawAndFillPolygon(aPen, aBrush, new TPointF[]
			{
				new TPointF(aRectangle.Left + aRectangle.Width / 2, aRectangle.Top + dy),
				new TPointF(aRectangle.Left, aRectangle.Bottom - dy),
				new TPointF(aRectangle.Right, aRectangle.Bottom - dy)
			});
		}

		/// <summary>
		/// Same size and centering as _DrawUpTriangle with apex and base swapped.
		/// </summary>
		private void _DrawDownTriangle(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			double h = aRectangle.Width / 2;
			double dy = (aRectangle.Height - h) / 2;
			FGraphics.DrawAndFillPolygon(aPen, aBrush, new TPointF[]
			{
				new TPointF(aRectangle.Left + aRectangle.Width / 2, aRectangle.Bottom - dy),
				new TPointF(aRectangle.Left, aRectangle.Top + dy),
				new TPointF(aRectangle.Right, aRectangle.Top + dy)
			});
		}

		/// <summary>
		/// Joins the midpoints of the four edges.
		/// </summary>
		private void _DrawDiamond(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			FGraphics.DrawAndFillPolygon(aPen, aBrush, new TPointF[]  
			{
				new TPointF(aRectangle.Left + aRectangle.Width/2, aRectangle.Top),
				new TPointF(aRectangle.Left, aRectangle.Top + aRectangle.Height/2), 
				new TPointF(aRectangle.Left + aRectangle.Width/2, aRectangle.Bottom),
				new TPointF(aRectangle.Right, aRectangle.Top + aRectangle.Height/2)
			});
		}

		/// <summary>
		/// Six points from CheckMarkPoints on an 8-unit grid.
		/// </summary>
		private void _DrawCheckMark(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			FGraphics.DrawAndFillPolygon(aPen, aBrush, PointsFromRectangle(aRectangle, CheckMarkPoints, 8));
		}

		/// <summary>
		/// Both rectangles are a quarter of the width wide and start 3/8 across, so they are
		/// centered. The stroke covers the top 4.5/8 of the height and the dot the last 2/8,
		/// leaving a gap of 1.5/8.
		/// </summary>
		private void _DrawExclamation(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			FGraphics.DrawAndFillRectangle(aPen, aBrush, aRectangle.Left + aRectangle.Width*3/8, aRectangle.Top, 
				aRectangle.Width*2/8, aRectangle.Height*4.5/8);

			FGraphics.DrawAndFillRectangle(aPen, aBrush, aRectangle.Left + aRectangle.Width*3/8, aRectangle.Top + aRectangle.Height*6/8,
				aRectangle.Width*2/8, aRectangle.Height*2/8);
		}

		/// <summary>
		/// Twelve points from CrossPoints on a 16-unit grid.
		/// </summary>
		private void _DrawCross(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			FGraphics.DrawAndFillPolygon(aPen, aBrush, PointsFromRectangle(aRectangle, CrossPoints, 16));
		}

		/// <summary>
		/// Index 0 diamond, 1 warning triangle, 2 circle; other indices draw nothing.
		/// </summary>
		private void _DrawSign(int aSign, TUIPen aLinePen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			switch (aSign)
			{
				case 0: _DrawDiamond(aLinePen, aBrush, aRectangle);
					break;
				case 1: _DrawWarningTriangle(aLinePen, aBrush, aRectangle);
					break;
				case 2: _DrawCircle(aLinePen, aBrush, aRectangle);
					break;
			}
		}

		/// <summary>
		/// The colored circle comes first, then the symbol on top in white, outlined in the circle
		/// pen's color at a quarter of its width. The cross's rectangle is inflated by minus a
		/// sixth of each size, the others by minus an eighth. aLinePen must not be null, since its
		/// Color and Width are read.
		/// </summary>
		private void _DrawSymbol(int aSymbol, TUIPen aLinePen, TUIBrush aBrush, TUIRectangle aRectangle) 
		{
			_DrawCircle(aLinePen, aBrush, aRectangle);
			using (TUIBrush fccSolidBrush = TUISolidBrush.Create(Colors.White))
			using (TUIPen fccOutPen = TUIPen.Create(aLinePen.Color, aLinePen.Width / 4))
			{
				switch (aSymbol)
				{
					case 0: _DrawCross(fccOutPen, fccSolidBrush, TUIRectangle.Inflate(aRectangle, -aRectangle.Width / 6, -aRectangle.Height / 6));
						break;
					case 1: _DrawExclamation(fccOutPen, fccSolidBrush, TUIRectangle.Inflate(aRectangle, -aRectangle.Width / 8, -aRectangle.Height / 8));
						break;
					case 2: _DrawCheckMark(fccOutPen, fccSolidBrush, TUIRectangle.Inflate(aRectangle, -aRectangle.Width / 8, -aRectangle.Height / 8));
						break;
				}
			}
		}

		/// <summary>
		/// No circle here: the symbol itself takes the colored pen and brush, its rectangle
		/// inflated by minus only a sixteenth of each size.
		/// </summary>
		private void _DrawSymbol2(int aSymbol, TUIPen aLinePen, TUIBrush aBrush, TUIRectangle aRectangle) 
		{
			switch (aSymbol)
			{
				case 0: _DrawCross(aLinePen, aBrush, TUIRectangle.Inflate(aRectangle, -aRectangle.Width / 16, -aRectangle.Height / 16));
					break;
				case 1: _DrawExclamation(aLinePen, aBrush, TUIRectangle.Inflate(aRectangle, -aRectangle.Width / 16, -aRectangle.Height / 16));
					break;
				case 2: _DrawCheckMark(aLinePen, aBrush, TUIRectangle.Inflate(aRectangle, -aRectangle.Width / 16, -aRectangle.Height / 16));
					break;
			}
		}

		/// <summary>
		/// Four bars left to right, each a quarter of the width minus a twentieth on both sides;
		/// bar i starts (3 - i) quarters down and is i + 1 quarters tall, so every bar ends at
		/// Bottom and they rise like steps. For width 20, each bar is 3 wide at x offsets 1, 6, 11
		/// and 16. The first aBarCode bars get the score pen and brush; a code of 0 or less leaves
		/// all four empty.
		/// </summary>
		private void DrawRatingBar(int aBarCode, TUIPen aScorePen, TUIPen aOutPen,
			TUIBrush aScoreBrush, TUIBrush aBackBrush, TUIRectangle aRectangle)
		{
			for (int i = 0; i < 4; i++)
			{
				TUIBrush fcbBrush = i < aBarCode ? aScoreBrush : aBackBrush;
				TUIPen fccPen =  i < aBarCode ? aScorePen : aOutPen;

				FGraphics.DrawAndFillRectangle(fccPen, fcbBrush, aRectangle.Left + aRectangle.Width / 4 * i + aRectangle.Width / 20,
					aRectangle.Top + (3 - i) * aRectangle.Height / 4, aRectangle.Width / 4 - 2 * aRectangle.Width / 20, (i + 1) * aRectangle.Height / 4);
			}
		}

		/// <summary>
		/// Four equal boxes in a 2x2 grid: i % 2 picks the column and i / 2 the row, so they fill
		/// top-left, top-right, bottom-left, bottom-right. Each box is inset by a twentieth of the
		/// width and height on every side, and the first aBarCode boxes get the score pen and
		/// brush.
		/// </summary>
		private void DrawBarRating(int aBarCode, TUIPen aScorePen, TUIPen aOutPen,
			TUIBrush aScoreBrush, TUIBrush aBackBrush, TUIRectangle aRectangle)
		{
			for (int i = 0; i < 4; i++)
			{
				TUIBrush fcbBrush = i < aBarCode ? aScoreBrush : aBackBrush;
				TUIPen fccPen = i < aBarCode ? aScorePen : aOutPen;

				FGraphics.DrawAndFillRectangle(fccPen, fcbBrush, aRectangle.Left + aRectangle.Width / 2 * (i%2) + aRectangle.Width / 20,
					aRectangle.Top + (i/2) * aRectangle.Height / 2 + aRectangle.Height/20, aRectangle.Width / 2 - 2 * aRectangle.Width / 20, 
					aRectangle.Height / 2 - 2* aRectangle.Height / 20);
			}
		}

		/// <summary>
		/// The middle icon is a bar spanning the full width, from 3/8 to 5/8 of the height.
		/// </summary>
		private void _DrawTriangle(int aTriangle, TUIPen aLinePen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			switch (aTriangle)
			{
				case 0: _DrawDownTriangle(aLinePen, aBrush, aRectangle);
					break;
				case 1: FGraphics.DrawAndFillRectangle(aLinePen, aBrush, aRectangle.Left, aRectangle.Top + aRectangle.Height * 3 / 8,
						aRectangle.Width, aRectangle.Height * 2 / 8);
					break;
				case 2: _DrawUpTriangle(aLinePen, aBrush, aRectangle);
					break;
			}
		}

		/// <summary>
		/// Index 0 is an empty star (gray outline, white fill); 1 draws the right half empty and
		/// then the left half full, the two halves meeting on the shared center line; any other
		/// index draws a full yellow star.
		/// </summary>
		private void _DrawStar(int aStar, TUIPen aEmptyPen, TUIPen aFullPen, TUIBrush aFullBrush, TUIRectangle aRectangle) 
		{
			switch (aStar)
			{
				case 0: _DrawFullStar(aEmptyPen, FGraphics.BrushesWhite, aRectangle);
					break;
				case 1: _DrawHalfStar(aEmptyPen, FGraphics.BrushesWhite, aRectangle, true);
					_DrawHalfStar(aFullPen, aFullBrush, aRectangle, false);
					break;
				default: _DrawFullStar(aFullPen, aFullBrush, aRectangle);
					break;
			}
		}

		/// <summary>
		/// aTakeRightSide picks the side of the center line by mirroring every x from Right.
		/// </summary>
		private void _DrawHalfStar(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle, bool aTakeRightSide)
		{
			FGraphics.DrawAndFillPolygon(aPen, aBrush, PointsFromRectangle(aRectangle, HalfStarPoints, 32, aTakeRightSide));
		}

		/// <summary>
		/// Builds the whole star from HalfStarPoints by mirroring, with the same 32-unit grid as
		/// the half star, so full and half stars line up.
		/// </summary>
		private void _DrawFullStar(TUIPen aPen, TUIBrush aBrush, TUIRectangle aRectangle)
		{
			FGraphics.DrawAndFillPolygon(aPen, aBrush, PointsFromRectangle2(aRectangle, HalfStarPoints, 32));
		}

		/// <summary>
		/// Tables of x,y pairs scaled by PointsFromRectangle; the grid each one assumes (8 here, 16
		/// for the cross, 32 for the star) is passed by its caller, not stored with the table.
		/// </summary>
		private static readonly int[] CheckMarkPoints = { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
		private static readonly int[] CrossPoints = { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
		/// <summary>
		/// The left half of a star on a 32-unit grid. Its first and last pairs sit at x = 16, the
		/// center line, which both the mirroring in PointsFromRectangle2 and the closing points of
		/// the half-star overload depend on.
		/// </summary>
		private static readonly int[] HalfStarPoints = { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };
	}


}
