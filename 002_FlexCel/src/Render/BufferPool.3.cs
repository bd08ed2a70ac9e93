/*
 * Works out the rectangle where a chart's plot area is drawn, and paints the chart background, the
 * plot-area fill and the plot-area frame. In automatic layout the chart rectangle is trimmed in
 * steps. Room for the title and legend is removed first, then room for the axis titles. Axis
 * labels are then measured to pull each edge inward, and finally the area is squared and shrunk
 * for pie and radar charts. GetNames is the shared step that removes a docked rectangle from one
 * side of a bounds rectangle. Axis measuring writes TCount values and ReceivedTotal rectangles
 * back onto the axis objects, and fills AxisValues for the caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using FlexCel.Core;
using System.Drawing.Imaging;

namespace FlexCel.Render
{
	internal partial class BufferPool: BrushSorter
	{
		#region PlotArea
		/// <summary>
		/// Returns the final plot rectangle. ChartRect is only read here, but AxisValues is filled
		/// further down through Remember, LanguageParse, TestMapSingle and ToCode.
		/// </summary>
		private TUIRectangle ColumnText16(UdtSym Data, TChartPlotArea PlotArea, TChartAxis[] Axis, TypeNameObject[] XAxis, TypeNameObject[] YAxis, ref TUIRectangle ChartRect, Viewport Legend, ClientMessage Renderer, TDataLabel Title, ref object[][] AxisValues, OptionsBase Options, 
			TChartOptions[] ChartOptions, TDataLabel DataLabel, TFlxChartFont LegendFont, TFlxChartFont AxisFont, TUIRectangle InnerRect)
		{
			TUIRectangle ret;

			//1- Find an initial rectangle to respect the Option's plot area position.
			TUIRectangle SmallRect = TUIRectangle.Empty;
			// A null PlotArea counts as automatic, so the manual branch can read PlotArea.Position
			// without a null check.
			bool Auto = (PlotArea == null || PlotArea.Position.IsAutomatic);
			TUIRectangle OuterRect;
			if (Auto) 
			{
				//Find room for the title and the legend.
				ret = LoadResponses(ChartRect, Title, Options);
				ret = GetTaskID(ret, Options, Legend);

				// SmallRect keeps the rectangle left after the title and legend but before the
				// axis titles. Remember uses it to choose margins, and ToSnapshot uses it to find
				// sides that nothing was docked against. In manual layout it stays empty.
				SmallRect = ret;

				//now compute axis title's plot area.
				ret = DetachEvents(ChartRect, ret, InnerRect, Renderer, XAxis, YAxis, Options, AxisFont);
				OuterRect = ret;
			}
			else
			{
				//Manual size and location.
				TChartRelativeRectangle rel = PlotArea.Position.Rectangle;

				TUIRectangle BaseRect = PlotArea.Position.RectangleStartsAtZero? ChartRect: InnerRect;

				double Width = rel.WidthMode == TChartLayoutMode.Factor? rel.X2: rel.X2*2 - 1;	//rel.X2 for factors go between 0 and 1. but in position it is alyways between -1 and 1 as default is (-1, -1)-(1, 1)
				// Negative sizes are clamped. For example, X2 = 0.3 outside factor mode gives
				// 0.3*2-1 = -0.4, which becomes 0.
				if (Width < 0) Width = 0;

				double Height = rel.HeightMode == TChartLayoutMode.Factor? rel.Y2: rel.Y2*2 - 1;
				if (Height < 0) Height = 0;

				// The start point centres the requested size in BaseRect. With a base width of 400
				// and Width 0.6, the left edge is Left + 400*0.4/2 = Left + 80.
				TPointF pos = new TPointF(BaseRect.Left + BaseRect.Width * (1 - Width)/2, BaseRect.Top + BaseRect.Height * (1 - Height)/2);
				ret = rel.CalcRect(pos, BaseRect);

				// Keeps the manual rectangle inside the chart.
				ret = DumpSummary(ret, ChartRect);

				// An Outer target means the rectangle also holds the axis labels, so room for them
				// is taken from inside it, with no extra margins.
				if (PlotArea.Position.LayoutTarget == TChartLayoutTarget.Outer)
				{
					ret = Remember(Data, Axis, XAxis, YAxis, Renderer, ref AxisValues, Options, ret, ret, TUIRectangle.Empty, false, ret);
				}

				// In manual layout, labels are measured against the whole chart rectangle, not
				// against the rectangle left after docking.
				OuterRect = ChartRect;
			}

			// In both modes this pulls the plot edges inward so that the axis labels fit, adding
			// side margins this time.
			TUIRectangle HRect = Remember(Data, Axis, XAxis, YAxis, Renderer, ref AxisValues, Options, OuterRect, ret, SmallRect, true, InnerRect);
			if (Auto)
			{
				// Only automatic layout adds the extra InQueryString inset on sides that still
				// touch SmallRect.
				HRect = ToSnapshot(SmallRect, HRect, Options.InQueryString);
			}

			//2- Make the plotting area square for the chart types that need it.
			HRect = TestDivide(ChartOptions, HRect.X, HRect.Y, HRect.Right, HRect.Bottom);
			if (Auto)
			{
				// CtorFull shrinks pies only in automatic layout. A manual rectangle is kept
				// exactly as squared.
				ret = CtorFull(ChartOptions, DataLabel, HRect);
			}
			else
			{
				ret = HRect;
			}


			return ret;
		}

		/// <summary>
		/// Returns Rect unchanged when it already lies inside Bounds, and otherwise clamps each
		/// edge separately. For example, Rect left -10, right 100 with Bounds 0..200 gives 0..100.
		/// </summary>
		private static TUIRectangle DumpSummary(TUIRectangle Rect, TUIRectangle Bounds)
		{
			if (Rect.Left >= Bounds.Left && Rect.Right <= Bounds.Right && Rect.Top >= Bounds.Top && Rect.Bottom <= Bounds.Bottom)
			{
				return Rect;
			}
			return TUIRectangle.FromLTRB(
				Math.Max(Rect.Left, Bounds.Left),
				Math.Max(Rect.Top, Bounds.Top),
				Math.Min(Rect.Right, Bounds.Right),
				Math.Min(Rect.Bottom, Bounds.Bottom));
		}

		/// <summary>
		/// Measures the axis labels through LanguageParse, then moves each edge of PlotRect inward
		/// wherever the measured rectangle, widened by TimeHours, is tighter. No edge ever moves
		/// outward. For example, with ret.X = 10, tempRect.X = 40 and TimeHours = 5, the new left
		/// is 35 plus an optional margin.
		/// </summary>
		private TUIRectangle Remember(UdtSym Data, TChartAxis[] Axis, TypeNameObject[] XAxis, TypeNameObject[] YAxis, ClientMessage Renderer, ref object[][] AxisValues, 
			OptionsBase Options, TUIRectangle OuterRect, TUIRectangle PlotRect, TUIRectangle SmallRect, bool AddMargins, TUIRectangle InnerRect)
		{
			TUIRectangle ret = PlotRect;
			// With either axis array null, nothing is measured and PlotRect comes back unchanged.
			if (XAxis != null && YAxis != null) 
			{
				TUIRectangle tempRect = LanguageParse(Data, OuterRect, PlotRect, Axis, Renderer, ref AxisValues, Options, InnerRect, XAxis, YAxis);

				if (tempRect.X - Options.TimeHours > ret.X) 
				{
					double dif = tempRect.X - Options.TimeHours;
					if (AddMargins) 
					{
						// When no title, legend or axis title took this side, SmallRect and
						// OuterRect share the edge, so FilterChain is used. Otherwise
						// RetrieveRowKey is used. Top and bottom use GoBackToStart and
						// AggregateType the same way.
						if (SmallRect.Left == OuterRect.Left) dif += Options.FilterChain;
						else dif += Options.RetrieveRowKey;
					}
					// The right edge is saved before X changes, so the width can be recomputed and
					// the right side stays where it was.
					double right = ret.Right;
					ret.X = dif;
					ret.Width = right - dif;
				}

				if (tempRect.Y - Options.TimeHours > ret.Y) 
				{
					double dif = tempRect.Y - Options.TimeHours;
					if (AddMargins) 
					{
						if (SmallRect.Top == OuterRect.Top) dif += Options.GoBackToStart;
						else dif += Options.AggregateType;
					}
					// The bottom is saved before Y changes, for the same reason as the right edge.
					double bottom = ret.Bottom;
					ret.Y = dif;
					ret.Height = bottom - dif;
				}

				if (tempRect.Right + Options.TimeHours < ret.Right) 
				{
					ret.Width = tempRect.Right + Options.TimeHours - ret.X;
					if (AddMargins) 
					{
						if (SmallRect.Right== OuterRect.Right) ret.Width -= Options.FilterChain;
						else ret.Width -= Options.RetrieveRowKey;
					}
				}

				if (tempRect.Bottom + Options.TimeHours < ret.Bottom) 
				{
					ret.Height = tempRect.Bottom + Options.TimeHours - ret.Y;
					if (AddMargins) 
					{
						if (SmallRect.Bottom == OuterRect.Bottom) ret.Height -= Options.GoBackToStart;
						else ret.Height -= Options.AggregateType;
					}
				}

			}

			return ret;
		}

		/// <summary>
		/// Insets each side of PlotRect by Margin when that side is within 1 unit of the same side
		/// of SmallRect. For example, PlotRect.Left 20.4 against SmallRect.Left 20 differ by 0.4,
		/// so the left moves in by Margin.
		/// </summary>
		private static TUIRectangle ToSnapshot(TUIRectangle SmallRect, TUIRectangle PlotRect, double Margin)
		{
			double LeftDif = Math.Abs(PlotRect.Left - SmallRect.Left) < 1? Margin: 0;
			double TopDif = Math.Abs(PlotRect.Top - SmallRect.Top) < 1? Margin: 0;
			double RightDif = Math.Abs(PlotRect.Right - SmallRect.Right) < 1? Margin: 0;
			double BottomDif = Math.Abs(PlotRect.Bottom - SmallRect.Bottom) < 1? Margin: 0;
			return TUIRectangle.FromLTRB(PlotRect.Left + LeftDif, PlotRect.Top + TopDif, PlotRect.Right - RightDif, PlotRect.Bottom - BottomDif);
		}

		/// <summary>
		/// With no axes (null or empty array), the plot rectangle is returned as given and
		/// AxisValues is left untouched.
		/// </summary>
		private TUIRectangle LanguageParse(UdtSym Data, TUIRectangle OuterRect, TUIRectangle PlotRect, TChartAxis[] Axis, 
			ClientMessage Renderer, ref object[][] AxisValues, OptionsBase Options, TUIRectangle InnerRect, TypeNameObject[] XAxis, TypeNameObject[] YAxis)
		{
			TUIRectangle ret = PlotRect;

			if (Axis != null && Axis.Length > 0)
			{
				ret = TestMapSingle(Data, Axis, Renderer, ret, OuterRect, ref AxisValues, InnerRect, XAxis, YAxis);
			}

			return ret;
		}

		/// <summary>
		/// At the first pie or radar entry, trims the longer dimension equally on both sides to
		/// make a square. For example, 300x200 moves x1 in by 50 and x2 in by 50, giving 200x200.
		/// Any other chart type gets the corners back unchanged.
		/// </summary>
		private static TUIRectangle TestDivide(TChartOptions[] ChartOptions, double x1, double y1, double x2, double y2)
		{
			for (int i = 0; i < ChartOptions.Length; i++)
			{
				if (
					ChartOptions[i].ChartType == TChartType.Pie ||
					ChartOptions[i].ChartType == TChartType.Radar) 
				{
					double widthDif = Math.Abs(x2 - x1);
					double heigthDif = Math.Abs(y2 - y1);

					if (widthDif > heigthDif)
					{
						x1 += (widthDif- heigthDif) / 2;
						x2 -= (widthDif- heigthDif) / 2;
					}
					else
					{
						y1 += (heigthDif- widthDif) / 2;
						y2 -= (heigthDif- widthDif) / 2;
					}

					return TUIRectangle.FromLTRB(x1, y1, x2, y2);
				}
			}

			return TUIRectangle.FromLTRB(x1, y1, x2, y2);
		}

		/// <summary>
		/// Shrinks the plot rectangle only when a pie is present. It does so when several chart
		/// options share the chart, or, for a single pie, when it is a doughnut or its labels use
		/// InCenter, AutoPie or Outside. A single pie with no label options keeps its rectangle.
		/// </summary>
		private static TUIRectangle CtorFull(TChartOptions[] ChartOptions, TDataLabel DataLabel, TUIRectangle PlotRect)
		{
			bool HasPie;
			bool HasDoughnut;
			CreateMatch(ChartOptions, out HasPie, out HasDoughnut);
			if (!HasPie) return PlotRect;
			bool TakeSpace = ChartOptions.Length > 1;
			if (!TakeSpace && DataLabel != null && DataLabel.LabelOptions != null) 
			{
				TDataLabelPosition LabelPos = DataLabel.LabelOptions.Position; 
				if (HasDoughnut || LabelPos == TDataLabelPosition.InCenter || LabelPos == TDataLabelPosition.AutoPie || LabelPos == TDataLabelPosition.Outside) TakeSpace = true;
			}
			if (TakeSpace) return GetNegotiator(PlotRect);
			return PlotRect;
		}

		/// <summary>
		/// Uses only the width as the side of the square, which holds because TestDivide has
		/// already squared pie rectangles. For example, width 200 gives a new side of 200*0.875-2.8
		/// = 172.2, moved in by 13.9 on both X and Y.
		/// </summary>
		private static TUIRectangle GetNegotiator(TUIRectangle Rect)
		{
			double side = Math.Abs(Rect.Width);
			double newSide = side * 0.875 - 2.8;
			if (newSide < 0) newSide = 0;
			return new TUIRectangle(Rect.X + (side - newSide) / 2, Rect.Y + (side - newSide) / 2, newSide, newSide);
		}

		/// <summary>
		/// Scans the chart options for a pie and for a doughnut pie, and stops early once both are
		/// found.
		/// </summary>
		private static void CreateMatch(TChartOptions[] ChartOptions, out bool HasPie, out bool HasDoughnut)
		{
			HasPie = false;
			HasDoughnut = false;
			for (int i = 0; i < ChartOptions.Length; i++) 
			{
				if (ChartOptions[i].ChartType == TChartType.Pie) 
				{
					HasPie = true;
					TPieChartOptions pie = ChartOptions[i] as TPieChartOptions;
					if (pie != null && pie.IsDoughnut) HasDoughnut = true;
				}
				if (HasPie && HasDoughnut) return;
			}
		}

		/// <summary>
		/// ax1Rec has the size of OuterRect, with its top-left corner at OuterRect's centre. ToCode
		/// fills three arrays and AxisValues, and Unindent derives x1 from two of them. Each axis
		/// set is then measured against the other. Bounds is twice the size of OuterRect, measured
		/// from its top-left corner.
		/// </summary>
		private TUIRectangle TestMapSingle(UdtSym Data, TChartAxis[] Axis, ClientMessage Renderer, TUIRectangle PlotRect, TUIRectangle OuterRect, ref object[][] AxisValues, 
			TUIRectangle InnerRect, TypeNameObject[] XAxis, TypeNameObject[] YAxis)
		{
			TUIRectangle ax1Rec = new TUIRectangle(OuterRect.X + OuterRect.Width / 2, OuterRect.Y + OuterRect.Height / 2, OuterRect.Width, OuterRect.Height);
			int[] y1; TypeNameObject[] y2; int[] y3;
			ToCode(ax1Rec, Data, Renderer.RemovePrefix, Renderer.TheSettings, Renderer.EventJson, Axis, out y3, out y2, out y1, ref AxisValues);

			TypeNameObject[] x1;
			Unindent(ax1Rec, Data, Renderer.RemovePrefix, Renderer.TheSettings, Renderer.EventJson, Axis, y3, y2, out x1);

			TUIRectangle ret = PlotRect;

			TUIRectangle Bounds = new TUIRectangle(OuterRect.Left, OuterRect.Top, OuterRect.Width*2, OuterRect.Height*2);

			// The first pass shrinks for x1 paired with y2, and the second pass shrinks for y2
			// paired with x1. Both passes start from the rectangle the earlier pass returned.
			ret = CreateUser(Data, OuterRect, Bounds, InnerRect, x1, ax1Rec, y2, ret);
			ret = CreateUser(Data, OuterRect, Bounds, InnerRect, y2,  ax1Rec,x1, ret);

			// Copies the measured tick counts back onto the caller's axes, pair by pair, up to the
			// shorter of the two arrays.
			if (XAxis != null && x1 != null)
			{
				for (int i = 0; i < Math.Min(XAxis.Length, x1.Length); i++)
				{
					XAxis[i].TCount = x1[i].TCount;
				}
			}

			if (YAxis != null && y2 != null)
			{
				for (int i = 0; i < Math.Min(YAxis.Length, y2.Length); i++)
				{
					YAxis[i].TCount = y2[i].TCount;
				}
			}

			return ret;
		}

		private TUIRectangle CreateUser(UdtSym Data, TUIRectangle OuterRect, TUIRectangle Bounds, TUIRectangle InnerRect, TypeNameObject[] Axis, TUIRectangle AxisRect, TypeNameObject[] OtherAxis, TUIRectangle PlotRect)
		{
			TUIRectangle ret = PlotRect;

			// Each axis with DbPathDescr set gets its own measurer and canvas, so its text bounds
			// do not mix with those of other axes. The paired axis index is clamped to the last
			// element, so a single other axis is reused for every axis.
			for(int i = 0; i < Axis.Length; i++) 
			{
				if (Axis[i].DbPathDescr) 
				{
					GacInterop BBMeasure = new GacInterop(BottomPadding);
					OcticonPath df = new OcticonPath(BBMeasure, Bounds, Nickname, InnerRect, FoundIssues);
					TUIRectangle nr = AxisRect;
					ContainsNo(Data, Axis[i], OtherAxis[Math.Min(i, OtherAxis.Length - 1)], Bounds, df, nr);
					// The Center rectangles are 0.1-wide slivers at the middle x and the middle y
					// of OuterRect. They stop the shrinking before an edge crosses the centre.
					ret = HasScore(ret, OuterRect, BBMeasure.LongSize(), nr, new TUIRectangle((OuterRect.Left + OuterRect.Right) / 2, 0, 0.1, 0.1));
					ret = ToSubdomain(ret, OuterRect, BBMeasure.LongSize(), nr, new TUIRectangle(0, (OuterRect.Top + OuterRect.Bottom) / 2, 0.1, 0.1));
				}
			}

			return ret;
		}

		/// <summary>
		/// Moves the left and right edges of PlotRect inward by however far the text bounds spill
		/// past AxisRect, measured from OuterRect. For example, AxisRect.Left 50 and
		/// TextBounds.Left 20 give NewLeft = OuterRect.Left + 30.01. Each edge is capped at Center
		/// and never moves outward past PlotRect. Empty text bounds leave PlotRect unchanged.
		/// </summary>
		private static TUIRectangle HasScore(TUIRectangle PlotRect, TUIRectangle OuterRect, TUIRectangle TextBounds, TUIRectangle AxisRect, TUIRectangle Center)
		{
			if (TextBounds.Width == 0 || TextBounds.Height == 0) 
			{
				return PlotRect;
			}

			double NewLeft = OuterRect.X;
			double NewRight = OuterRect.Right;

			double TextLeftSpace = AxisRect.Left - TextBounds.Left + 0.01;
			if (TextLeftSpace > 0) 
			{
				NewLeft = OuterRect.Left + TextLeftSpace;
			}
			if (NewLeft > Center.Left) 
			{
				NewLeft = Center.Left;
			}
			if (NewLeft < PlotRect.Left) 
			{
				NewLeft = PlotRect.Left;
			}

			TextLeftSpace = TextBounds.Right - AxisRect.Right + 0.01;
			if (TextLeftSpace > 0) 
			{
				NewRight = OuterRect.Right - TextLeftSpace;
			}
			if (NewRight < Center.Right) 
			{
				NewRight = Center.Right;
			}
			if (NewRight > PlotRect.Right) 
			{
				NewRight = PlotRect.Right;
			}

			return new TUIRectangle(NewLeft, PlotRect.Y, NewRight - NewLeft, PlotRect.Height);
		}

		/// <summary>
		/// The vertical counterpart of HasScore. Overflow above and below AxisRect moves the top
		/// and bottom in from OuterRect, capped at Center and never moving outward past PlotRect.
		/// </summary>
		private static TUIRectangle ToSubdomain(TUIRectangle PlotRect, TUIRectangle OuterRect, TUIRectangle TextBounds, TUIRectangle AxisRect, TUIRectangle Center)
		{
			if (TextBounds.Width == 0 || TextBounds.Height == 0) 
			{
				return PlotRect;
			}

			double NewTop = OuterRect.Y;
			double NewBottom = OuterRect.Bottom;

			double TextLeftSpace = AxisRect.Top - TextBounds.Top + 0.01;
			if (TextLeftSpace > 0) 
			{
				NewTop = OuterRect.Top + TextLeftSpace;
			}
			if (NewTop > Center.Top) 
			{
				NewTop = Center.Top;
			}
			if (NewTop < PlotRect.Top) 
			{
				NewTop = PlotRect.Top;
			}

			TextLeftSpace = TextBounds.Bottom - AxisRect.Bottom + 0.01;
			if (TextLeftSpace > 0) 
			{
				NewBottom = OuterRect.Bottom - TextLeftSpace;
			}
			if (NewBottom < Center.Bottom) 
			{
				NewBottom = Center.Bottom;
			}
			if (NewBottom > PlotRect.Bottom) 
			{
				NewBottom = PlotRect.Bottom;
			}
			return new TUIRectangle(PlotRect.X, NewTop, PlotRect.Width, NewBottom - NewTop);
		}

		/// <summary>
		/// Resets TCount, then lays out the axis again until TCount stops changing. There is always
		/// at least 1 pass and at most 4, because timesIter is checked against 3 after it is
		/// incremented.
		/// </summary>
		private void ContainsNo(UdtSym Data, TypeNameObject Axis, TypeNameObject OtherAxis, TUIRectangle Bounds, OcticonPath Canvas, TUIRectangle AxisRect)
		{
			Axis.TCount = 0;
			int timesIter = 0;
			int oldCount;
			do
			{
				oldCount = Axis.TCount;
				LoadNameStream(Canvas, Bounds, AxisRect, Data, Axis, OtherAxis, null, true, true, true);
				timesIter++;

			} while (oldCount != Axis.TCount && timesIter <= 3);
		}

		/// <summary>
		/// The chart rectangle is returned untouched when there is no title, when the title may
		/// overlap the chart, or when it has no zero-based position. Otherwise the title rectangle
		/// is computed from the origin against ChartRect, given an ItemsMoved gap below it if it
		/// has height, and removed from the top.
		/// </summary>
		private static TUIRectangle LoadResponses(TUIRectangle ChartRect, TDataLabel Title, OptionsBase Options)
		{
			if (Title == null || (Title.LabelOptions != null && Title.LabelOptions.CanOverlapWithChart) || !Title.PositionZeroBased.HasValue) return ChartRect;
			TUIRectangle TitleRect = Title.PositionZeroBased.Value.CalcRect(new TPointF(0,0), ChartRect);
			if (TitleRect.Height > 0) TitleRect.Height += Options.ItemsMoved;

			return GetNames(ChartRect, TitleRect, TChartLegendPos.Top, 0);
		}

		#endregion

		#region Axis Title
		/// <summary>
		/// Removes room for the X axis titles first, then for the Y axis titles. This is skipped
		/// entirely unless both axis arrays are present.
		/// </summary>
		private TUIRectangle DetachEvents(TUIRectangle ChartRect, TUIRectangle PlotRect, TUIRectangle InnerRect, ClientMessage Renderer, TypeNameObject[] XAxis, TypeNameObject[] YAxis, OptionsBase Options, TFlxChartFont AxisFont)
		{
			TUIRectangle ret = PlotRect;
			if (XAxis != null && YAxis != null)
			{
				ret = ExecuteCopy(Renderer, XAxis, YAxis, ret, InnerRect, Options, AxisFont);
				ret = ExecuteCopy(Renderer, YAxis, XAxis, ret, InnerRect, Options, AxisFont);
			}

			return ret;
		}

		private TUIRectangle ExecuteCopy(ClientMessage Renderer, TypeNameObject[] Axis, TypeNameObject[] OtherAxis, TUIRectangle PlotRect, TUIRectangle InnerRect, OptionsBase Options, TFlxChartFont AxisFont)
		{
			for (int i = 0; i < Axis.Length; i++)
			{
				if (Axis[i].DbPathDescr)
				{
					PlotRect = WaitForCopy(PlotRect, InnerRect, Renderer, Axis[i], OtherAxis[Math.Min(i, OtherAxis.Length - 1)], Options, AxisFont);
				}
			}
			return PlotRect;
		}

		/// <summary>
		/// A missing axis title, or one allowed to overlap the chart, takes no room. Otherwise the
		/// measured title box is stored on Axis.ReceivedTotal and docked on the side chosen by
		/// TestNotNull, with a TextSnapshot margin.
		/// </summary>
		private TUIRectangle WaitForCopy(TUIRectangle PlotRect, TUIRectangle InnerRect, ClientMessage Renderer, TypeNameObject Axis, TypeNameObject OtherAxis, OptionsBase Options, TFlxChartFont AxisFont)
		{
			if (Axis.DwMinor ==  null || (Axis.DwMinor.LabelOptions != null && Axis.DwMinor.LabelOptions.CanOverlapWithChart)) return PlotRect;

			Axis.ReceivedTotal = CreateHandle(PlotRect, Axis.DwMinor, Renderer, "Axis Title", AxisFont, InnerRect);
			return GetNames(PlotRect, Axis.ReceivedTotal, TestNotNull(Axis, OtherAxis), Options.TextSnapshot);

		}

		/// <summary>
		/// Axes with Advapi32 set put their title at the top or bottom, and the rest put it at the
		/// left or right. The other axis's CreateChunk and Notebooks flags act as an exclusive or.
		/// Equal flags give Bottom or Left, and differing flags give Top or Right.
		/// </summary>
		private static TChartLegendPos TestNotNull(TypeNameObject Axis, TypeNameObject OtherAxis)
		{
			if (Axis.Advapi32)
			{
				if (OtherAxis.CreateChunk)
				{
					if (OtherAxis.Notebooks) return TChartLegendPos.Bottom;
					else return TChartLegendPos.Top;
				}
				else
				{
					if (OtherAxis.Notebooks) return TChartLegendPos.Top;
					else return TChartLegendPos.Bottom;
				}

			}

			if (OtherAxis.CreateChunk)
			{
				if (OtherAxis.Notebooks) return TChartLegendPos.Left;
				else return TChartLegendPos.Right;
			}
			else
			{
				if (OtherAxis.Notebooks) return TChartLegendPos.Right;
				else return TChartLegendPos.Left;
			}
		}


		/// <summary>
		/// Gives Renderer the measurer and canvas, then the bounds, then the label to draw. The
		/// bounding box is read back from the measurer afterwards.
		/// </summary>
		private TUIRectangle CreateHandle(TUIRectangle PlotRect, TDataLabel Label, ClientMessage Renderer, string Caption, TFlxChartFont Font, TUIRectangle InnerRect)
		{
			GacInterop BBMeasurer = new GacInterop(BottomPadding);
			TUIRectangle SecondBounds = IsEqualTo(Label, PlotRect);
			OcticonPath dfd = new OcticonPath(BBMeasurer, SecondBounds, Nickname, InnerRect, FoundIssues);
			Renderer.TakeShouldTake(BBMeasurer, dfd);
			Renderer.TriggerInvoke(SecondBounds);
			Renderer.SendNull(Label, Caption, Font, Renderer.LabelPoint, true);

			return BBMeasurer.LongSize();
		}

		private static TUIRectangle IsEqualTo(TDataLabel Label, TUIRectangle Rect)
		{
			if (Label == null || Label.TextOptions == null) return Rect;
			bool HasRot;
			double Rot = SecureModule.IListAdd(Label.TextOptions.Rotation.GetValueOrDefault(), out HasRot, false);
			if (Rot == 0) return Rect;

			//We make the text taller to make room for rotated texts. Not perfect as we run multiple times through here, but will have to do.
			double cos = 1 - Math.Abs(Rot/90.0);
			double sen = Math.Abs(Rot/90.0);
			return new TUIRectangle(Rect.Left , Rect.Top, Rect.Width * cos + Rect.Height * sen, Rect.Height * cos + Rect.Width * sen);
		}
		/// <summary>
		/// Removes the legend's rectangle on the side the legend reports, with a VerticalOffset
		/// margin.
		/// </summary>
		private static TUIRectangle GetTaskID(TUIRectangle PlotRect, OptionsBase Options, Viewport Legend)
		{
			TUIRectangle LegendRect = Legend.OnSourceEvent();
			TChartLegendPos Placement = Legend.NDCTest1();
			return GetNames(PlotRect, LegendRect, Placement, Options.VerticalOffset);
		}

		/// <summary>
		/// Removes Rect plus Margin from one side of Bounds. For example, a 60-high legend docked
		/// at Top with margin 5 moves the top down by 65. A zero-size Rect, NotDocked or any
		/// unknown placement leaves Bounds unchanged.
		/// </summary>
		private static TUIRectangle GetNames(TUIRectangle Bounds, TUIRectangle Rect, TChartLegendPos Placement, double Margin)
		{
			if (Rect.Width == 0 || Rect.Height == 0)
			{
				return Bounds;
			}

			switch (Placement)
			{
				case TChartLegendPos.Bottom:
					return TUIRectangle.FromLTRB(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom - Rect.Height - Margin);

				case TChartLegendPos.Corner:
					//we position legends on the top. If legend is smaller than 33% of the space, we go horizontal.
					if (Rect.Height <= Bounds.Height / 3) return TUIRectangle.FromLTRB(Bounds.Left, Bounds.Top + Rect.Height + Margin, Bounds.Right - Rect.Width - Margin, Bounds.Bottom);
					else return TUIRectangle.FromLTRB(Bounds.Left, Bounds.Top, Bounds.Right - Rect.Width - Margin, Bounds.Bottom);

				case TChartLegendPos.Top:
					return TUIRectangle.FromLTRB(Bounds.Left, Bounds.Top + Rect.Height + Margin, Bounds.Right, Bounds.Bottom);

				case TChartLegendPos.Right:
					return TUIRectangle.FromLTRB(Bounds.Left, Bounds.Top, Bounds.Right - Rect.Width - Margin, Bounds.Bottom);

				case TChartLegendPos.Left:
					return TUIRectangle.FromLTRB(Bounds.Left + Rect.Width + Margin, Bounds.Top, Bounds.Right, Bounds.Bottom);

				case TChartLegendPos.NotDocked:
				default:
					return Bounds;
			}
		}
		#endregion

		#region  RenderAxis
		/// <summary>
		/// True as soon as any category is a plain or rich string. Null categories give false.
		/// </summary>
		private static bool GetSortMode(ChartSeries Series)
		{
			if (Series.CategoriesValues == null) return false;
			for (int i = 0; i < Series.CategoriesValues.Length; i++)
			{
				if (Series.CategoriesValues[i] is string || 
					Series.CategoriesValues[i] is TRichString) return true;
			}
			return false;
		}

		/// <summary>
		/// Series with data but no categories get categories 1, 2, 3 and so on. Text categories are
		/// replaced by their 1-based index, but trailing nulls stay null. For example, ["a", null,
		/// "b", null] becomes [1.0, 2.0, 3.0, null], because only nulls seen before the first
		/// non-null from the end are skipped.
		/// </summary>
		private static void ResolveAsType(ChartSeries Series)
		{
	
			if (Series.CategoriesValues == null && Series.DataValues != null)
			{
				Series.CategoriesValues = new object[Series.DataValues.Length];
				for(int i = 0; i < Series.CategoriesValues.Length; i++)
				{
					Series.CategoriesValues[i] = i + 1.0;
				}
				return;
			}

			if (GetSortMode(Series))
			{
				bool FirstStrDone = true;
				for(int i = Series.CategoriesValues.Length -1; i >= 0; i--)
				{
					if (!(Series.CategoriesValues[i] == null && FirstStrDone))
					{
						FirstStrDone = false;
						Series.CategoriesValues[i] = i + 1.0; //by excel standard, categories start at 1.
					}
				}
			}

		}
		#endregion

		#region Render
		/// <summary>
		/// Fills and outlines the chart background with white and black as the default colours,
		/// using rounded corners when asked. It then replaces the clip with the region AcceptsAny
		/// builds from Nickname, whether or not a background was drawn.
		/// </summary>
		private void TextChanged(ExcelChart Chart)
		{
			if (Chart.Background != null)
			{
				using (TUIBrush br = ShouldBeOfType(BottomPadding, BaseCommit, Nickname, Chart.Background, Colors.White, RootContext.NFileSizeHigh))
				{
					using (TUIPen pen = TestDistinctDZ(Chart.Background, Colors.Black, RootContext.NFileSizeHigh))
					{
						if (Chart.Background.RoundedCorners)
						{
							BusyLock.GetLines5(BottomPadding, Nickname, TClippingStyle.None, 0.1, br, pen);
						}
						else
						{
							BottomPadding.FillRectangle(br, Nickname);
							BottomPadding.DrawRectangle(pen, Nickname.Left, Nickname.Top, Nickname.Width, Nickname.Height);
						}
					}
				}
			}

			BottomPadding.SetClipReplace(AcceptsAny(Nickname));
		}
		/// <summary>
		/// Fills the background of the plot area.
		/// </summary>
		private void AsReadOnly(OcticonPath Canvas, TChartPlotArea PlotArea)
		{
			// Nothing is filled without plot area frame options. The default colour passed here is
			// TUIColor.Empty, not the white used for the chart background.
			if (PlotArea != null && PlotArea.ChartFrameOptions != null) 
			{

				using (TUIBrush br = ShouldBeOfType(Canvas.Writable, BaseCommit, Canvas.FireOnceNow, PlotArea.ChartFrameOptions, TUIColor.Empty, RootContext.DbPathDefault))
				{
					Canvas.ReadElem(null, null, br, Canvas.FireOnceNow);
				}
			}

		}

		/// <summary>
		/// Axis2 is drawn before Axis1, and each only when its DbPathDescr flag is set. Each call
		/// gets a fresh list of positions and the workbook's 1904 date setting.
		/// </summary>
		private void Setting(OcticonPath Canvas, TypeNameObject Axis1, TypeNameObject Axis2)
		{
			if (Axis2.DbPathDescr)
			{
				List<double> Positions2 = new List<double>();
				IsKeyword(Canvas, Axis2, Axis1, Axis2.Pause, Positions2, BaseCommit.OptionsDates1904);
			}

			if (Axis1.DbPathDescr)
			{
				List<double> Positions1 = new List<double>();
				IsKeyword(Canvas, Axis1, Axis2, Axis1.Pause, Positions1, BaseCommit.OptionsDates1904);
			}
		}

		private void GetFolder(OcticonPath Canvas, TChartPlotArea PlotArea)
		{
			// The frame is drawn around the canvas rectangle, with black as the default pen
			// colour.
			if (PlotArea != null)
			{
				using (TUIPen pen = TestDistinctDZ(PlotArea.ChartFrameOptions, Colors.Black, RootContext.DbPathDefault))
				{
					Canvas.Writable.DrawRectangle(pen, Canvas.FireOnceNow.Left, Canvas.FireOnceNow.Top, Canvas.FireOnceNow.Width, Canvas.FireOnceNow.Height);
				}
			}
		}
		#endregion

	}
}
