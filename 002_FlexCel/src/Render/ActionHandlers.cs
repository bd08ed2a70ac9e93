/*
 * Draws the small icons of conditional-format icon sets into one cell rectangle on an IFlxGraphics
 * surface. DrawIconSet is the only public method: it picks a pen and brush from the colour helpers
 * by icon set and icon number, then hands them to a shape routine. The shape routines turn the
 * cell rectangle into polygons, Bezier outlines or rectangles, and the shapes held in the integer
 * tables at the end are scaled into the cell by the CreateScaled helpers. The graphics surface and
 * the pen width given to the constructor are the only shared state, and every pen and brush
 * created here is disposed before the call that made it returns.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// This class draws the icons used by conditional format icon sets.
	/// </summary>
	internal class ActionHandlers
	{
		/// <summary>
		/// Surface that every shape is drawn on; its stock white and black brushes are used as they
		/// are and never disposed here.
		/// </summary>
		private readonly IFlxGraphics FGr;
		/// <summary>
		/// Base line width: pens from DefaultPen get half of it, while the traffic-light box and
		/// the quarter-circle icons use it whole.
		/// </summary>
		private readonly double FinishThumbnailWidth;

		public ActionHandlers(IFlxGraphics AFGr, double AFinishThumbnailWidth)
		{
			FGr = AFGr;
			FinishThumbnailWidth = AFinishThumbnailWidth;
		}

		/// <summary>
		/// Icon numbers count from 0, and in the sets with a colour scale a higher number picks a
		/// greener colour. A number outside a set's range matches no case in most shape helpers, so
		/// nothing is drawn; the stars set is the exception, since its default case draws a full
		/// star. Each case creates its pens and brushes in using blocks so they are disposed right
		/// after the shape is drawn. Gradient brushes are built from this cell, so the gradient
		/// spans the icon. Icon sets with no case fall out of the switch and draw nothing.
		/// </summary>
		public void DrawIconSet(TUIRectangle PlotAreaCell, TCondFmtIconSet AIconSet, int AIconNo)
		{
			switch(AIconSet)
			{
				case TCondFmtIconSet.Set3Arrows:
				{
					using (TUIBrush FBrush = RedToGreenBrush3(PlotAreaCell, AIconNo)) using (TUIPen FPen = RedToGreenPen3(AIconNo))
						DrawArrow3(AIconNo, FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set3ArrowsGray:
				{
					using (TUIBrush FBrush = GrayBrush(PlotAreaCell)) using (TUIPen FPen = GrayPen())
						DrawArrow3(AIconNo, FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set3Flags:
				{
					using (TUIBrush FBrush = RedToGreenBrush3(PlotAreaCell, AIconNo)) using (TUIPen FPen = RedToGreenPen3(AIconNo))
						DrawFlag(FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set3TrafficLights1:
				{
					using (TUIBrush FBrush = RedToGreenBrush3(PlotAreaCell, AIconNo)) using (TUIPen FPen = RedToGreenPen3(AIconNo))
						DrawCircle(FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set3TrafficLights2:
				{
					// The black box is drawn first so that the coloured light, inset by an eighth
					// of the cell on each side, is painted on top of it.
					using (TUIPen FAPen = TUIPen.Create(Colors.Black, FinishThumbnailWidth)) DrawTrafficLightBox(FAPen, FGr.BrushesBlack, PlotAreaCell);
					using (TUIBrush FBrush = RedToGreenBrush3(PlotAreaCell, AIconNo)) using (TUIPen FPen = RedToGreenPen3(AIconNo))
						DrawCircle(FPen, FBrush, TUIRectangle.Inflate(PlotAreaCell, -PlotAreaCell.Width/8, -PlotAreaCell.Height/8));
					return;
				}
				case TCondFmtIconSet.Set3Signs:
				{
					using (TUIBrush FBrush = RedToGreenBrush3(PlotAreaCell, AIconNo)) using (TUIPen FPen = RedToGreenPen3(AIconNo))
						DrawSign3(AIconNo, FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set3Symbols:
				{
					using (TUIBrush FBrush = RedToGreenBrush3(PlotAreaCell, AIconNo)) using (TUIPen FPen = RedToGreenPen3(AIconNo))
						DrawCircledSymbol3(AIconNo, FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set3Symbols2:
				{
					using (TUIBrush FBrush = RedToGreenBrush3(PlotAreaCell, AIconNo)) using (TUIPen FPen = RedToGreenPen3(AIconNo))
						DrawSymbol3(AIconNo, FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set4Arrows:
				{
					using (TUIBrush FBrush = RedToGreenBrush4(PlotAreaCell, AIconNo)) using (TUIPen FPen = RedToGreenPen4(AIconNo))
						DrawArrow4(AIconNo, FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set4ArrowsGray:
				{
					using (TUIBrush FBrush = GrayBrush(PlotAreaCell)) using (TUIPen FPen = GrayPen())
						DrawArrow4(AIconNo, FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set4RedToBlack:
				{
					using (TUIBrush FBrush = RedToBlackBrush(AIconNo)) using (TUIPen FPen = RedToBlackPen(AIconNo))
						DrawCircle(FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set4Rating:
				{
					// Four icons over four bars: AIconNo+1 turns icons 0 to 3 into 1 to 4 lit
					// bars, so even the lowest icon shows one blue bar.
					using (TUIPen FActivePen = BluePen())
					using (TUIPen FInactivePen = LightGrayPen())
					using (TUIBrush FActiveBrush = BlueBrush(PlotAreaCell))
					using (TUIBrush FInactiveBrush = LightGrayBrush())
						DrawRatingBars(PlotAreaCell, AIconNo+1, FActivePen, FInactivePen, FActiveBrush, FInactiveBrush);
					return;
				}
				case TCondFmtIconSet.Set4TrafficLights:
				{
					using (TUIBrush FBrush = BlackToGreenBrush(PlotAreaCell, AIconNo)) using (TUIPen FPen = BlackToGreenPen(AIconNo))
						DrawCircle(FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set5Arrows:
				{
					using (TUIBrush FBrush = RedToGreenBrush5(PlotAreaCell, AIconNo)) using (TUIPen FPen = RedToGreenPen5(AIconNo))
						DrawArrow5(AIconNo, FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set5ArrowsGray:
				{
					using (TUIBrush FBrush = GrayBrush(PlotAreaCell)) using (TUIPen FPen = GrayPen())
						DrawArrow5(AIconNo, FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set5Rating:
				{
					// Five icons over four bars: AIconNo is passed unchanged, so icon 0 lights no
					// bars and icon 4 lights all four.
					using (TUIPen FActivePen = BluePen())
					using (TUIPen FInactivePen = LightGrayPen())
					using (TUIBrush FActiveBrush = BlueBrush(PlotAreaCell))
					using (TUIBrush FInactiveBrush = LightGrayBrush())
						DrawRatingBars(PlotAreaCell, AIconNo, FActivePen, FInactivePen, FActiveBrush, FInactiveBrush);
					return;
				}
				case TCondFmtIconSet.Set5Quarters:
				{
					using (TUIPen FPen = TUIPen.Create(Colors.Black, FinishThumbnailWidth))
					{
						// Each icon is a white circle with a black wedge that starts at -π/2 and
						// sweeps 0, π/2 and π for icons 1 to 3, while icon 4 is a fully black
						// circle. The wedge is passed no pen, and the circle under it is drawn
						// first with the black outline pen.
						switch(AIconNo)
						{
							case 0:
								DrawCircle(FPen, FGr.BrushesWhite, PlotAreaCell);
								break;

							case 1:
								DrawCircle(FPen, FGr.BrushesWhite, PlotAreaCell);
								DrawPie(null, FGr.BrushesBlack, PlotAreaCell, -Math.PI/2, 0);
								break;

							case 2:
								DrawCircle(FPen, FGr.BrushesWhite, PlotAreaCell);
								DrawPie(null, FGr.BrushesBlack, PlotAreaCell, -Math.PI/2, Math.PI/2);
								break;

							case 3:
								DrawCircle(FPen, FGr.BrushesWhite, PlotAreaCell);
								DrawPie(null, FGr.BrushesBlack, PlotAreaCell, -Math.PI/2, Math.PI);
								break;

							case 4:
								DrawCircle(FPen, FGr.BrushesBlack, PlotAreaCell);
								break;

						}
					}
					return;
				}

				case TCondFmtIconSet.Set3Triangles:
				{
					using (TUIBrush FBrush = RedToGreenBrush3(PlotAreaCell, AIconNo)) using (TUIPen FPen = RedToGreenPen3(AIconNo))
						DrawTriangle3(AIconNo, FPen, FBrush, PlotAreaCell);
					return;
				}
				case TCondFmtIconSet.Set3Stars:
				{
					// The gold pen and brush fill the lit part of a star, and the light gray pen
					// outlines the unlit, white-filled part.
					using (TUIBrush FBrush = GoldBrush(PlotAreaCell))
					using (TUIPen FPen = GoldPen())
					using (TUIPen FOutlinePen = LightGrayPen())
						DrawStar3(AIconNo, FOutlinePen, FPen, FBrush, PlotAreaCell);
					return;
				}

				case TCondFmtIconSet.Set5Boxes:
				{
					// Four boxes in a two-by-two grid; AIconNo is the count of lit boxes, so 0
					// lights none and 4 lights all of them.
					using (TUIPen FActivePen = BluePen())
					using (TUIPen FInactivePen = LightGrayPen())
					using (TUIBrush FActiveBrush = BlueBrush(PlotAreaCell))
					using (TUIBrush FInactiveBrush = LightGrayBrush())
						DrawBoxes(PlotAreaCell, AIconNo, FActivePen, FInactivePen, FActiveBrush, FInactiveBrush);
					return;
				}
			}
		}

		#region Colors
		/// <summary>
		/// Every brush helper that takes the cell builds a linear gradient over it, from a lighter
		/// to a darker shade of its colour. The caller owns the result and must dispose it.
		/// </summary>
		private TUIBrush BlackBrush(TUIRectangle APlotAreaCell)
		{
			return TUILinearGradientBrush.Create(APlotAreaCell, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, true);
		}

		private TUIPen BlackPen()
		{
			return DefaultPen(TUIColor.FromArgb(0, 0, 0));
		}

		private TUIBrush BlueBrush(TUIRectangle APlotAreaCell)
		{
			return TUILinearGradientBrush.Create(APlotAreaCell, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, true);
		}

		private TUIPen BluePen()
		{
			return DefaultPen(TUIColor.FromArgb(0, 46, 95));
		}

		private TUIPen GrayPen()
		{
			return DefaultPen(TUIColor.FromArgb(64, 64, 64));
		}

		private TUIBrush GrayBrush(TUIRectangle APlotAreaCell)
		{
			return TUILinearGradientBrush.Create(APlotAreaCell, TUIColor.FromArgb(190, 190, 190),
				TUIColor.FromArgb(150, 150, 150), -45, true);
		}

		private TUIPen LightGrayPen()
		{
			return DefaultPen(TUIColor.FromArgb(162, 162, 162));
		}

		/// <summary>
		/// Solid rather than a gradient, so it needs no rectangle; it fills the unlit rating bars
		/// and boxes.
		/// </summary>
		private TUIBrush LightGrayBrush()
		{
			return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
		}

		private TUIPen RedPen()
		{
			return DefaultPen(TUIColor.FromArgb(144, 39, 27));
		}

		/// <summary>
		/// Every named pen is created through here, so changing the 0.5 factor changes all icon
		/// outlines except the traffic-light box and the quarter circles, which build their pen
		/// from FinishThumbnailWidth directly.
		/// </summary>
		private TUIPen DefaultPen(TUIColor AColor)
		{
			return TUIPen.Create(AColor, 0.5 * FinishThumbnailWidth);
		}

		private TUIBrush RedBrush(TUIRectangle APlotAreaCell)
		{
			return TUILinearGradientBrush.Create(APlotAreaCell, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, true);
		}

		private TUIPen GreenPen()
		{
			return DefaultPen(TUIColor.FromArgb(35, 95, 30));
		}

		private TUIBrush GreenBrush(TUIRectangle APlotAreaCell)
		{
			return TUILinearGradientBrush.Create(APlotAreaCell, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, true);
		}

		private TUIPen GoldPen()
		{
			return DefaultPen(TUIColor.FromArgb(200, 175, 80));
		}

		private TUIBrush GoldBrush(TUIRectangle APlotAreaCell)
		{
			return TUILinearGradientBrush.Create(APlotAreaCell, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, true);
		}

		/// <summary>
		/// Three-step scale: 0 is red, 1 is gold, and 2 or any other value, negative ones included,
		/// is green. RedToGreenBrush3 uses the same mapping, so outline and fill match.
		/// </summary>
		private TUIPen RedToGreenPen3(int AIndex)
		{
			switch(AIndex)
			{
				case 0: return RedPen();
				case 1: return GoldPen();
				default: return GreenPen();
			}
		}

		private TUIBrush RedToGreenBrush3(TUIRectangle APlotAreaCell, int AIndex)
		{
			switch(AIndex)
			{
				case 0: return RedBrush(APlotAreaCell);
				case 1: return GoldBrush(APlotAreaCell);
				default: return GreenBrush(APlotAreaCell);
			}
		}

		/// <summary>
		/// Four-step scale with two gold middle steps: 0 is red, 1 and 2 are gold, and 3 or above
		/// is green. The brush version below must keep the same mapping so that pen and fill agree.
		/// </summary>
		private TUIPen RedToGreenPen4(int AIndex)
		{
			switch(AIndex)
			{
				case 0: return RedPen();
				case 1:
				case 2: return GoldPen();
				default: return GreenPen();
			}
		}

		private TUIBrush RedToGreenBrush4(TUIRectangle APlotAreaCell, int AIndex)
		{
			switch(AIndex)
			{
				case 0: return RedBrush(APlotAreaCell);
				case 1:
				case 2: return GoldBrush(APlotAreaCell);
				default: return GreenBrush(APlotAreaCell);
			}
		}

		/// <summary>
		/// 0 is black, 1 red, 2 gold and anything else green, in step with BlackToGreenBrush.
		/// </summary>
		private TUIPen BlackToGreenPen(int AIndex)
		{
			switch(AIndex)
			{
				case 0: return BlackPen();
				case 1: return RedPen();
				case 2: return GoldPen();
				default: return GreenPen();
			}
		}

		private TUIBrush BlackToGreenBrush(TUIRectangle APlotAreaCell, int AIndex)
		{
			switch(AIndex)
			{
				case 0: return BlackBrush(APlotAreaCell);
				case 1: return RedBrush(APlotAreaCell);
				case 2: return GoldBrush(APlotAreaCell);
				default: return GreenBrush(APlotAreaCell);
			}
		}

		/// <summary>
		/// Five-step scale: 0 is red, 1 to 3 are gold, and 4 or above is green.
		/// </summary>
		private TUIPen RedToGreenPen5(int AIndex)
		{
			switch(AIndex)
			{
				case 0: return RedPen();
				case 1:
				case 2:
				case 3: return GoldPen();
				default: return GreenPen();
			}
		}

		private TUIBrush RedToGreenBrush5(TUIRectangle APlotAreaCell, int AIndex)
		{
			switch(AIndex)
			{
				case 0: return RedBrush(APlotAreaCell);
				case 1:
				case 2:
				case 3: return GoldBrush(APlotAreaCell);
				default: return GreenBrush(APlotAreaCell);
			}
		}

		/// <summary>
		/// Solid colours with no gradient: 0 is black, 1 gray, 2 light red, and 3 or above pure
		/// red.
		/// </summary>
		private TUIBrush RedToBlackBrush(int AIndex)
		{
			switch(AIndex)
			{
				case 0: return TUISolidBrush.Create(Colors.Black);
				case 1: return TUISolidBrush.Create(TUIColor.FromArgb(191, 191, 191));
				case 2: return TUISolidBrush.Create(TUIColor.FromArgb(255, 141, 137));
				default: return TUISolidBrush.Create(TUIColor.FromArgb(255, 0, 0));
			}
		}

		/// <summary>
		/// Returns null whatever the index, so the Set4RedToBlack circle is passed no pen. A using
		/// statement skips Dispose on a null resource, so the caller's using block still works.
		/// </summary>
		private TUIPen RedToBlackPen(int AIndex)
		{
			return null;
		}

		#endregion

		#region Points And Converions
		/// <summary>
		/// Reads AData as x,y pairs on a grid AFactor units wide and maps each pair into the cell,
		/// scaling x by the width and y by the height separately. For a cell at Left 10 and Top 0
		/// that is 16 wide and 16 high, with AFactor 8, the pair (4, 2) becomes (18, 4). An odd
		/// trailing value is dropped by the integer halving.
		/// </summary>
		private static TPointF[] CreateScaled(TUIRectangle APlotAreaCell, int[] AData, double AFactor)
		{
			TPointF[] FData = new TPointF[AData.Length/2];

			for (int i = 0; i<FData.Length; i++)
			{
				double FX = APlotAreaCell.Left + AData[i*2] * APlotAreaCell.Width/AFactor;
				FData[i] = new TPointF(FX, APlotAreaCell.Top + AData[i*2+1] * APlotAreaCell.Height/AFactor);
			}

			return FData;
		}

		/// <summary>
		/// Works like CreateScaled, but with AMirrored each x is measured leftward from Right,
		/// which reflects the shape across the cell's vertical centre. Two points are appended: a
		/// copy of the first point, and a point in the same column at the cell's middle height. A
		/// table of 6 pairs therefore gives 8 points.
		/// </summary>
		private static TPointF[] CreateScaledHalf(TUIRectangle APlotAreaCell, int[] AData, double AFactor, bool AMirrored)
		{
			TPointF[] FData = new TPointF[AData.Length/2 + 2];

			for (int i = 0; i < FData.Length - 2; i++)
			{
				double FX = AMirrored
					? APlotAreaCell.Right - AData[i*2] * APlotAreaCell.Width/AFactor
					: APlotAreaCell.Left + AData[i*2] * APlotAreaCell.Width/AFactor;
				FData[i] = new TPointF(FX, APlotAreaCell.Top + AData[i*2+1] * APlotAreaCell.Height/AFactor);
			}

			FData[FData.Length - 2] = FData[0];
			FData[FData.Length - 1] = new TPointF(FData[0].X, APlotAreaCell.Top + APlotAreaCell.Height/2);
			return FData;
		}

		/// <summary>
		/// Builds a full symmetric outline from half of one. The first loop places every pair as
		/// given; the second reflects each pair except the first and last across the vertical
		/// centre and stores them in reverse order at the array's end. A table of n pairs gives
		/// 2n-2 points: for 6 pairs, indexes 0 to 5 are direct and indexes 6 to 9 hold pairs 4, 3,
		/// 2 and 1 reflected, so the outline continues around the mirrored side back toward its
		/// start.
		/// </summary>
		private static TPointF[] CreateScaledMirrored(TUIRectangle APlotAreaCell, int[] AData, double AFactor)
		{
			TPointF[] FData = new TPointF[AData.Length - 2];

			for (int i = 0; i < AData.Length/2; i++)
			{
				double FX = APlotAreaCell.Left + AData[i*2] * APlotAreaCell.Width/AFactor;
				FData[i] = new TPointF(FX, APlotAreaCell.Top + AData[i*2+1] * APlotAreaCell.Height/AFactor);
			}

			for (int i = 1; i < AData.Length/2 - 1; i++)
			{
				double FX = APlotAreaCell.Right - AData[i*2] * APlotAreaCell.Width/AFactor;
				FData[FData.Length - i] = new TPointF(FX, APlotAreaCell.Top + AData[i*2+1] * APlotAreaCell.Height/AFactor);
			}

			return FData;
		}
		#endregion

		#region Arrows
		private void DrawArrowDown(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			FGr.DrawAndFillPolygon(APen, ABrush, ArrowDownPoints(APlotAreaCell));
		}

		/// <summary>
		/// Down arrow with a shaft half the cell wide over the top half and a head over the bottom
		/// half, its tip at the bottom centre. It returns a new array so that DrawArrowRotated can
		/// transform the points.
		/// </summary>
		private static TPointF[] ArrowDownPoints(TUIRectangle APlotAreaCell)
		{
			return new[]
			{
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/4, APlotAreaCell.Top),
				new TPointF(APlotAreaCell.Right - APlotAreaCell.Width/4, APlotAreaCell.Top),
				new TPointF(APlotAreaCell.Right - APlotAreaCell.Width/4, APlotAreaCell.Top + APlotAreaCell.Height/2),
				new TPointF(APlotAreaCell.Right, APlotAreaCell.Top + APlotAreaCell.Height/2),
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/2, APlotAreaCell.Bottom),
				new TPointF(APlotAreaCell.Left, APlotAreaCell.Top + APlotAreaCell.Height/2),
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/4, APlotAreaCell.Top + APlotAreaCell.Height/2),
			};
		}

		/// <summary>
		/// The same seven points as ArrowDownPoints flipped vertically, so the tip sits at the top
		/// centre.
		/// </summary>
		private void DrawArrowUp(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			FGr.DrawAndFillPolygon(APen, ABrush, new[]
			{
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/4, APlotAreaCell.Bottom),
				new TPointF(APlotAreaCell.Right - APlotAreaCell.Width/4, APlotAreaCell.Bottom),
				new TPointF(APlotAreaCell.Right - APlotAreaCell.Width/4, APlotAreaCell.Top + APlotAreaCell.Height/2),
				new TPointF(APlotAreaCell.Right, APlotAreaCell.Top + APlotAreaCell.Height/2),
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/2, APlotAreaCell.Top),
				new TPointF(APlotAreaCell.Left, APlotAreaCell.Top + APlotAreaCell.Height/2),
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/4, APlotAreaCell.Top + APlotAreaCell.Height/2),
			});
		}

		/// <summary>
		/// The down arrow turned a quarter turn: the shaft runs across the left half and the tip
		/// sits at the right middle.
		/// </summary>
		private void DrawArrowRight(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			FGr.DrawAndFillPolygon(APen, ABrush, new[]
			{
				new TPointF(APlotAreaCell.Left, APlotAreaCell.Top + APlotAreaCell.Height/4),
				new TPointF(APlotAreaCell.Left, APlotAreaCell.Bottom - APlotAreaCell.Height/4),
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/2 , APlotAreaCell.Bottom - APlotAreaCell.Height/4),
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/2, APlotAreaCell.Bottom),
				new TPointF(APlotAreaCell.Right, APlotAreaCell.Top + APlotAreaCell.Height/2),
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/2, APlotAreaCell.Top),
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/2, APlotAreaCell.Top + APlotAreaCell.Height/4),
			});
		}

		/// <summary>
		/// Rotates the down arrow by AAngle degrees around the cell centre with the standard 2D
		/// rotation; because y grows downward, a negative angle swings the tip toward the right. In
		/// a 16 by 16 cell the tip sits 8 below the centre. At -45 it moves to about 5.66 right and
		/// 5.66 below the centre, giving a down-right arrow; at -135 it lands about 5.66 right and
		/// 5.66 above, giving an up-right arrow.
		/// </summary>
		private void DrawArrowRotated(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell, double AAngle)
		{
			TPointF[] FPoints = ArrowDownPoints(APlotAreaCell);
			double FCos = Math.Cos(AAngle * Math.PI / 180);
			double FSin = Math.Sin(AAngle * Math.PI / 180);
			double FCenterX = APlotAreaCell.Left + APlotAreaCell.Width/2;
			double FCenterY = APlotAreaCell.Top + APlotAreaCell.Height/2;

			TPointF[] FRotated = new TPointF[FPoints.Length];
			for (int i = 0; i < FPoints.Length; i++)
			{
				double FDX = FPoints[i].X - FCenterX;
				double FDY = FPoints[i].Y - FCenterY;
				FRotated[i] = new TPointF(FCenterX + FDX * FCos - FDY * FSin, FCenterY + FDX * FSin + FDY * FCos);
			}

			FGr.DrawAndFillPolygon(APen, ABrush, FRotated);
		}

		/// <summary>
		/// Icons 0 to 2 point down, right and up; any other value draws nothing.
		/// </summary>
		private void DrawArrow3(int AValue, TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			switch(AValue)
			{
				case 0:
					DrawArrowDown(APen, ABrush, APlotAreaCell);
					return;
				case 1:
					DrawArrowRight(APen, ABrush, APlotAreaCell);
					return;
				case 2:
					DrawArrowUp(APen, ABrush, APlotAreaCell);
					return;
			}
		}

		/// <summary>
		/// Icons 0 to 3 point down, down-right, up-right and up, with the middle two made by
		/// rotating the down arrow.
		/// </summary>
		private void DrawArrow4(int AValue, TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			switch(AValue)
			{
				case 0:
					DrawArrowDown(APen, ABrush, APlotAreaCell);
					return;

				case 1:
					DrawArrowRotated(APen, ABrush, APlotAreaCell, -45);
					return;

				case 2:
					DrawArrowRotated(APen, ABrush, APlotAreaCell, -135);
					return;

				case 3:
					DrawArrowUp(APen, ABrush, APlotAreaCell);
					return;
			}
		}

		/// <summary>
		/// Like DrawArrow4 with a straight right arrow added in the middle, giving down,
		/// down-right, right, up-right and up.
		/// </summary>
		private void DrawArrow5(int AValue, TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			switch(AValue)
			{
				case 0:
					DrawArrowDown(APen, ABrush, APlotAreaCell);
					return;

				case 1:
					DrawArrowRotated(APen, ABrush, APlotAreaCell, -45);
					return;

				case 2:
					DrawArrowRight(APen, ABrush, APlotAreaCell);
					return;

				case 3:
					DrawArrowRotated(APen, ABrush, APlotAreaCell, -135);
					return;

				case 4:
					DrawArrowUp(APen, ABrush, APlotAreaCell);
					return;
			}
		}
		#endregion

		#region Shapes
		/// <summary>
		/// The cell is measured in eighths through FDX and FDY. The pole always uses its own gray
		/// pen, created and disposed here, whatever colour the icon has, and it is drawn first so
		/// the cloth is painted over its top.
		/// </summary>
		private void DrawFlag(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			double FDX = APlotAreaCell.Width/8;
			double FDY = APlotAreaCell.Height/8;

			using (TUIPen FPen = GrayPen())
				FGr.DrawLine(FPen, APlotAreaCell.Left + FDX, APlotAreaCell.Top + FDY, APlotAreaCell.Left + 2 * FDX, APlotAreaCell.Bottom - FDY);

			// Ten points: a start point followed by three cubic segments of three points each. The
			// last segment's control points sit on its own start, so it runs straight back to the
			// first point at the top of the pole.
			FGr.DrawAndFillBeziers(APen, ABrush, new TPointF[]
			{
				new TPointF(APlotAreaCell.Left + FDX, APlotAreaCell.Top + FDY),
				new TPointF(APlotAreaCell.Left + 2 * FDX, APlotAreaCell.Top + FDY/2),
				new TPointF(APlotAreaCell.Left + 5 * FDX, APlotAreaCell.Top + (3*FDY)/2),
				new TPointF(APlotAreaCell.Right - 2 * FDX, APlotAreaCell.Top + 2 * FDY),
				new TPointF(APlotAreaCell.Left + 5 * FDX, APlotAreaCell.Top + (7*FDY)/2),
				new TPointF(APlotAreaCell.Left + 2 * FDX, APlotAreaCell.Top + (5*FDY)/2),
				new TPointF(APlotAreaCell.Left + (3*FDX)/2, APlotAreaCell.Top + (9*FDY)/2),
				new TPointF(APlotAreaCell.Left + (3*FDX)/2, APlotAreaCell.Top + (9*FDY)/2),
				new TPointF(APlotAreaCell.Left + (3*FDX)/2, APlotAreaCell.Top + (9*FDY)/2),
				new TPointF(APlotAreaCell.Left + FDX, APlotAreaCell.Top + FDY)
			}, true);
		}

		/// <summary>
		/// The ellipse is fitted to the cell by a full 2π Bezier arc around the cell centre, so a
		/// cell that is not square gives an oval.
		/// </summary>
		private void DrawCircle(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			double FRadiusX = APlotAreaCell.Width/2;
			double FRadiusY = APlotAreaCell.Height/2;

			TPointF[] Fpts = PointData.BezierArc(APlotAreaCell.Left + FRadiusX, APlotAreaCell.Top + FRadiusY, FRadiusX, FRadiusY, 0, 0, 2*Math.PI);
			FGr.DrawAndFillBeziers(APen, ABrush, Fpts, true);
		}

		/// <summary>
		/// StartArc and SweepArc are in radians, on the same ellipse that DrawCircle uses. Three
		/// points are then appended: a repeat of the arc's last point and the centre twice. That
		/// gives one more piece whose control points lie on its ends, so it runs straight from the
		/// end of the arc to the centre.
		/// </summary>
		private void DrawPie(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell, double StartArc, double SweepArc)
		{
			double FRadiusX = APlotAreaCell.Width/2;
			double FRadiusY = APlotAreaCell.Height/2;

			TPointF[] Fpts = PointData.BezierArc(APlotAreaCell.Left + FRadiusX, APlotAreaCell.Top + FRadiusY, FRadiusX, FRadiusY, 0, StartArc, SweepArc);

			// After the resize, index Fpts.Length - 4 holds the arc's own last point.
			Array.Resize(ref Fpts, Fpts.Length+3);
			Fpts[Fpts.Length - 3] = Fpts[Fpts.Length - 4];
			Fpts[Fpts.Length - 2] = new TPointF(APlotAreaCell.Left + FRadiusX, APlotAreaCell.Top + FRadiusY);
			Fpts[Fpts.Length - 1] = new TPointF(APlotAreaCell.Left + FRadiusX, APlotAreaCell.Top + FRadiusY);
			
			FGr.DrawAndFillBeziers(APen, ABrush, Fpts, true);
		}

		private void DrawTrafficLightBox(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			StubActivator.TestOfTypeB(FGr, APlotAreaCell, TClippingStyle.None, 0.2, ABrush, APen);
		}

		/// <summary>
		/// An equilateral triangle whose side is the cell width: its height is width·√3/2, and FY2
		/// splits the leftover height equally above and below. In a 16 by 16 cell the height is
		/// about 13.86 and FY2 about 1.07. If the cell is wider than about 1.15 times its height,
		/// FY2 goes negative and the points fall outside the cell.
		/// </summary>
		private void DrawTriangle(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			double FY1 = APlotAreaCell.Width * Math.Sqrt(3) / 2;
			double FY2 = (APlotAreaCell.Height - FY1)/2; //we will draw it in the middle of the cell.

			FGr.DrawAndFillPolygon(APen, ABrush, new[]
			{
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/2, APlotAreaCell.Top + FY2),
				new TPointF(APlotAreaCell.Left, APlotAreaCell.Bottom - FY2),
				new TPointF(APlotAreaCell.Right, APlotAreaCell.Bottom - FY2),
			});
		}

		/// <summary>
		/// Uses half the width as the triangle's height, which gives a flatter shape than
		/// DrawTriangle. In a 16 by 16 cell FY1 is 8 and FY2 is 4, so the apex is 4 below Top and
		/// the base is 4 above Bottom.
		/// </summary>
		private void DrawUpTriangle(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			double FY1 = APlotAreaCell.Width/2;
			double FY2 = (APlotAreaCell.Height - FY1)/2; //we will draw it in the middle of the cell.

			FGr.DrawAndFillPolygon(APen, ABrush, new[]
			{
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/2, APlotAreaCell.Top + FY2),
				new TPointF(APlotAreaCell.Left, APlotAreaCell.Bottom - FY2),
				new TPointF(APlotAreaCell.Right, APlotAreaCell.Bottom - FY2),
			});
		}

		/// <summary>
		/// The same flat triangle as DrawUpTriangle turned over, with its point at the bottom.
		/// </summary>
		private void DrawDownTriangle(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			double FY1 = APlotAreaCell.Width/2;
			double FY2 = (APlotAreaCell.Height - FY1)/2; //we will draw it in the middle of the cell.

			FGr.DrawAndFillPolygon(APen, ABrush, new[]
			{
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/2, APlotAreaCell.Bottom - FY2),
				new TPointF(APlotAreaCell.Left, APlotAreaCell.Top + FY2),
				new TPointF(APlotAreaCell.Right, APlotAreaCell.Top + FY2),
			});
		}

		/// <summary>
		/// Each corner touches the midpoint of one edge of the cell.
		/// </summary>
		private void DrawDiamond(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			FGr.DrawAndFillPolygon(APen, ABrush, new[]
			{
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/2, APlotAreaCell.Top),
				new TPointF(APlotAreaCell.Left, APlotAreaCell.Top + APlotAreaCell.Height/2),
				new TPointF(APlotAreaCell.Left + APlotAreaCell.Width/2, APlotAreaCell.Bottom),
				new TPointF(APlotAreaCell.Right, APlotAreaCell.Top + APlotAreaCell.Height/2)
			});
		}

		/// <summary>
		/// CheckPoints is laid out on a grid 8 units wide.
		/// </summary>
		private void DrawCheck(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			FGr.DrawAndFillPolygon(APen, ABrush, CreateScaled(APlotAreaCell, CheckPoints, 8));
		}

		/// <summary>
		/// Both bars span the middle quarter of the width, from 3/8 to 5/8. The stem covers the top
		/// 4.5/8 of the height and the dot covers the last 2/8, leaving a gap from 4.5/8 to 6/8.
		/// </summary>
		private void DrawExclamation(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			FGr.DrawAndFillRectangle(APen, ABrush, APlotAreaCell.Left + APlotAreaCell.Width * 3/8, APlotAreaCell.Top, APlotAreaCell.Width * 2/8, APlotAreaCell.Height * 4.5/8);
			FGr.DrawAndFillRectangle(APen, ABrush, APlotAreaCell.Left + APlotAreaCell.Width * 3/8, APlotAreaCell.Top + APlotAreaCell.Height * 6/8, APlotAreaCell.Width * 2/8, APlotAreaCell.Height * 2/8);
		}

		/// <summary>
		/// CrossPoints is laid out on a grid 16 units wide.
		/// </summary>
		private void DrawCross(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			FGr.DrawAndFillPolygon(APen, ABrush, CreateScaled(APlotAreaCell, CrossPoints, 16));
		}

		/// <summary>
		/// Icons 0 to 2 are a diamond, a triangle and a circle; any other value draws nothing.
		/// </summary>
		private void DrawSign3(int AValue, TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			switch(AValue)
			{
				case 0:
					DrawDiamond(APen, ABrush, APlotAreaCell);
					return;
				case 1:
					DrawTriangle(APen, ABrush, APlotAreaCell);
					return;
				case 2:
					DrawCircle(APen, ABrush, APlotAreaCell);
					return;
			}
		}

		/// <summary>
		/// Reads Color and Width from APen, so it needs a real pen; its only caller passes one from
		/// RedToGreenPen3. The coloured circle is drawn first, then a white symbol in an inner
		/// rectangle: the cross is inset by a sixth of the cell and the other symbols by an eighth.
		/// The symbol's outline is a quarter of the circle pen's width.
		/// </summary>
		private void DrawCircledSymbol3(int AValue, TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			DrawCircle(APen, ABrush, APlotAreaCell);
			using (TUIBrush FWhiteBrush = TUISolidBrush.Create(Colors.White))
			using (TUIPen FSymbolPen = TUIPen.Create(APen.Color, APen.Width / 4))
			{
				switch(AValue)
				{
					case 0:
						DrawCross(FSymbolPen, FWhiteBrush, TUIRectangle.Inflate(APlotAreaCell, -APlotAreaCell.Width/6, -APlotAreaCell.Height/6));
						return;
					case 1:
						DrawExclamation(FSymbolPen, FWhiteBrush, TUIRectangle.Inflate(APlotAreaCell, -APlotAreaCell.Width/8, -APlotAreaCell.Height/8));
						return;
					case 2:
						DrawCheck(FSymbolPen, FWhiteBrush, TUIRectangle.Inflate(APlotAreaCell, -APlotAreaCell.Width/8, -APlotAreaCell.Height/8));
						return;
				}
			}
		}

		/// <summary>
		/// The same symbols without the circle, drawn in the icon colour and inset by only a
		/// sixteenth of the cell on each side.
		/// </summary>
		private void DrawSymbol3(int AValue, TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			switch(AValue)
			{
				case 0:
					DrawCross(APen, ABrush, TUIRectangle.Inflate(APlotAreaCell, -APlotAreaCell.Width/16, -APlotAreaCell.Height/16));
					return;
				case 1:
					DrawExclamation(APen, ABrush, TUIRectangle.Inflate(APlotAreaCell, -APlotAreaCell.Width/16, -APlotAreaCell.Height/16));
					return;
				case 2:
					DrawCheck(APen, ABrush, TUIRectangle.Inflate(APlotAreaCell, -APlotAreaCell.Width/16, -APlotAreaCell.Height/16));
					return;
			}
		}

		/// <summary>
		/// Four bars of rising height, aligned at the bottom: bar i starts (3-i) quarters below Top
		/// and is i+1 quarters tall, so every bar ends at Bottom. Bars with an index below AValue
		/// take the active pen and brush. In a cell 20 wide each slot is 5 and the indent is 1, so
		/// the bars are 3 wide and start at Left+1, 6, 11 and 16.
		/// </summary>
		private void DrawRatingBars(TUIRectangle APlotAreaCell, int AValue, TUIPen AActivePen, TUIPen AInactivePen, TUIBrush AActiveBrush, TUIBrush AInactiveBrush)
		{
			double FWidth = APlotAreaCell.Width / 4;
			double FIndent = APlotAreaCell.Width / 20;  //1/20 indentation for every rectangle.
			double FHeight = APlotAreaCell.Height/4;

			for (int i = 0; i < 4; i++)
			{
				TUIBrush FBrush = i < AValue ? AActiveBrush : AInactiveBrush;
				TUIPen   FPen = i < AValue ? AActivePen : AInactivePen;

				FGr.DrawAndFillRectangle(FPen, FBrush, APlotAreaCell.Left + FWidth * i + FIndent, APlotAreaCell.Top + (3 - i) * FHeight, FWidth - 2 * FIndent, (i+1) * FHeight);
			}
		}

		/// <summary>
		/// Four boxes on a two-by-two grid: i % 2 picks the column and the integer division i/2
		/// picks the row, so boxes 0 and 1 form the top row. Each box is inset by a twentieth of
		/// the cell on every side, and the first AValue boxes are active.
		/// </summary>
		private void DrawBoxes(TUIRectangle APlotAreaCell, int AValue, TUIPen AActivePen, TUIPen AInactivePen, TUIBrush AActiveBrush, TUIBrush AInactiveBrush)
		{
			double FWidth = APlotAreaCell.Width / 2;
			double FIndent = APlotAreaCell.Width / 20;
			double FHeight = APlotAreaCell.Height/2;
			double FVIndent = APlotAreaCell.Height/20;

			for (int i = 0; i < 4; i++)
			{
				TUIBrush FBrush = i < AValue ? AActiveBrush : AInactiveBrush;
				TUIPen   FPen = i < AValue ? AActivePen : AInactivePen;

				FGr.DrawAndFillRectangle(FPen, FBrush, APlotAreaCell.Left + FWidth * (i % 2) + FIndent, APlotAreaCell.Top + i/2 *FHeight + FVIndent, FWidth - 2*FIndent, FHeight - 2*FVIndent);
			}
		}

		/// <summary>
		/// 0 is a down triangle, 1 is a full-width bar over the middle quarter of the height (from
		/// 3/8 to 5/8), and 2 is an up triangle; any other value draws nothing.
		/// </summary>
		private void DrawTriangle3(int AValue, TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			switch(AValue)
			{
				case 0:
					DrawDownTriangle(APen, ABrush, APlotAreaCell);
					return;
				case 1:
					FGr.DrawAndFillRectangle(APen, ABrush, APlotAreaCell.Left, APlotAreaCell.Top + APlotAreaCell.Height*3/8, APlotAreaCell.Width, APlotAreaCell.Height*2/8);
					return;
				case 2:
					DrawUpTriangle(APen, ABrush, APlotAreaCell);
					return;
			}
		}

		/// <summary>
		/// 0 is an empty white star, 1 is half white and half gold, and any other value is a full
		/// gold star. For the half star, the white half is drawn first with its gray outline, then
		/// the gold half goes on top in its own pen.
		/// </summary>
		private void DrawStar3(int AValue, TUIPen AOutlinePen, TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			switch(AValue)
			{
				case 0:
					DrawStar(AOutlinePen, FGr.BrushesWhite, APlotAreaCell);
					return;
				case 1:
					DrawHalfStar(AOutlinePen, FGr.BrushesWhite, APlotAreaCell, true);
					DrawHalfStar(APen, ABrush, APlotAreaCell, false);
					return;
				default:
					DrawStar(APen, ABrush, APlotAreaCell);
					return;
			}
		}

		/// <summary>
		/// Both halves come from one table; AMirrored measures x from the right, so the second call
		/// draws the other side of the star.
		/// </summary>
		private void DrawHalfStar(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell, bool AMirrored)
		{
			FGr.DrawAndFillPolygon(APen, ABrush, CreateScaledHalf(APlotAreaCell, HalfStarPoints, 32, AMirrored));
		}

		/// <summary>
		/// Uses the same half table as DrawHalfStar, reflected to complete the outline, so the
		/// whole and half stars line up.
		/// </summary>
		private void DrawStar(TUIPen APen, TUIBrush ABrush, TUIRectangle APlotAreaCell)
		{
			FGr.DrawAndFillPolygon(APen, ABrush, CreateScaledMirrored(APlotAreaCell, HalfStarPoints, 32));
		}
		#endregion

		/// <summary>
		/// Coordinate tables read as x,y pairs: CheckPoints on an 8-unit grid and CrossPoints on a
		/// 16-unit grid, both scaled into the cell by CreateScaled.
		/// </summary>
		private static readonly int[] CheckPoints = new[] {0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8};
		private static readonly int[] CrossPoints = new[] {0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8};
		/// <summary>
		/// Half a star on a 32-unit grid; CreateScaledMirrored reflects it into a whole star, and
		/// CreateScaledHalf closes it as a single half.
		/// </summary>
		private static readonly int[] HalfStarPoints = new[] {16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24};
	}

}
