/*
 * Lays out a chart's plot area and draws its background and frame. GetParents drives the layout:
 * in automatic mode it reserves space for the title, the legend and the axis titles, fits the
 * axes, pads edges that touch the outer bounds, squares the area for pie and radar charts and
 * shrinks it for some pie setups. In manual mode it starts from the stored relative rectangle
 * instead. The helpers take a rectangle and return a smaller one, and the axis passes also write
 * measured values back onto the SettingsModel objects they receive.
 */
using System;
using System.Linq;

using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Renders a chart object as plot frames and data labels.
	/// </summary>
	internal partial class SnippetElement : CompilerAssign
	{
		/// <summary>
		/// Centres the label on the middle of the box at Position within Bounds, using the rotated
		/// extent that CanExecuteCopy returns for the offset. The returned rectangle keeps the
		/// unrotated LabelRect width and height.
		/// </summary>
		static TUIRectangle SyncBookmarks(TUIRectangle Bounds, TUIRectangle LabelRect, TPointF Position, double Width, double Height, double Rotation)
		{
			//Rotation is in degrees.
			double CenterX = Position.X + Width / 2;
			double CenterY = Position.Y + Height / 2;

			double SinAlpha = Math.Sin(Rotation * Math.PI / 180);
			double CosAlpha = Math.Cos(Rotation * Math.PI / 180);

			TUIRectangle RotBounds = LoggerCacheKey.CanExecuteCopy(LabelRect, SinAlpha, CosAlpha);

			return new TUIRectangle(Bounds.Left + CenterX - RotBounds.Width / 2, Bounds.Top + CenterY - RotBounds.Height / 2, LabelRect.Width, LabelRect.Height);
		}

		/// <summary>
		/// Gives the vertical space a data label claims: its zero-based Y2 scaled by the inner
		/// height, plus one text height when Y2 is not zero. A missing, deleted, overlapping or
		/// unpositioned label claims 0.
		/// </summary>
		static double AssertLess(TDataLabel Lbl, TUIRectangle InnerBounds, TUIRectangle FigArea, LoggerCacheKey TitleRenderer, GuidParser Metrics, TFlxChartFont ChartFont)
		{
			if (Lbl == null) return 0;
			if (Lbl.LabelOptions == null || Lbl.LabelOptions.Deleted) return 0;
			if (Lbl.TextOptions == null) return 0;

			if (Lbl.LabelOptions.CanOverlapWithChart) return 0;
			if (!Lbl.PositionZeroBased.HasValue) return 0;

			double Texth = (Lbl.PositionZeroBased.Value.Y2 == 0) ? 0 : Metrics.AdoUtil;

			return Lbl.PositionZeroBased.Value.Y2 * InnerBounds.Height + Texth;
		}

		/// <summary>
		/// Returns the final plot rectangle. Automatic mode reserves title and legend space first,
		/// then axis-title space, before the axes are fitted. Manual mode maps the stored relative
		/// rectangle onto the chart or plot area and fits the axes inside that rectangle.
		/// </summary>
		private TUIRectangle GetParents(OAuthReporting Chart, TChartPlotArea PlotAreaOptions, TChartAxis[] Axis, SettingsModel[] Axes, SettingsModel[] OtherAxes, ref TUIRectangle ChartRect, ReplayAdal Legend, LoggerCacheKey TitleRenderer, TDataLabel Title, ref object[][] Values, GuidParser Metrics, TChartOptions[] ChartOptions, TDataLabel DataLabel, TFlxChartFont TitleFont, TFlxChartFont AxisFont, TUIRectangle PlotArea)
		{
			TUIRectangle PosRect;
			TUIRectangle OuterBounds = TUIRectangle.Empty;

			// A missing PlotAreaOptions counts as automatic layout.
			bool IsAutomatic = (PlotAreaOptions == null || PlotAreaOptions.Position.IsAutomatic);
			TUIRectangle InnerRect;

			if (IsAutomatic)
			{
				PosRect = FloatToInteger(ChartRect, Title, Metrics);
				PosRect = SetSingle(PosRect, Metrics, Legend);

				// Kept before axis titles are removed, so VisitNewLine can later find which edges
				// still touch the space left after title and legend.
				OuterBounds = PosRect;

				PosRect = StoreResult(ChartRect, PosRect, PlotArea, TitleRenderer, Axes, OtherAxes, Metrics, AxisFont);
				InnerRect = PosRect;
			}
			else
			{
				// Picks the reference rectangle: the whole chart when the stored rectangle starts
				// at zero, otherwise the plot area.
				TUIRectangle RefRect = PlotAreaOptions.Position.RectangleStartsAtZero ? ChartRect : PlotArea;
				TChartRelativeRectangle Rect = PlotAreaOptions.Position.Rectangle;
				// In Factor mode X2 is the width fraction itself. In the other mode it maps to
				// 2*X2-1, so X2 = 0.75 gives 0.5. Negative results clamp to 0.
				double FActWidth = (Rect.WidthMode == TChartLayoutMode.Factor) ? Rect.X2 : 2 * Rect.X2 - 1;
				if (FActWidth < 0) FActWidth = 0;
				double FActHeight = (Rect.HeightMode == TChartLayoutMode.Factor) ? Rect.Y2 : 2 * Rect.Y2 - 1;
				if (FActHeight < 0) FActHeight = 0;

				// Centres the box in the reference rectangle. With a width fraction of 0.5 the
				// left edge sits at RefRect.Left plus a quarter of its width.
				TPointF Pos = new TPointF(RefRect.Left + RefRect.Width * (1 - FActWidth) / 2, RefRect.Top + RefRect.Height * (1 - FActHeight) / 2);

				PosRect = Rect.CalcRect(Pos, RefRect);
				// Clips the manual rectangle to the chart rectangle so it cannot reach outside the
				// chart.
				PosRect = ConvertAlias(PosRect, ChartRect);

				if (PlotAreaOptions.Position.LayoutTarget == TLayoutTarget.Outer)
				{
					// For an outer layout target, the given rectangle includes the axes. This
					// first pass fits the axes inside it, with IsFill false and no fill bounds.
					PosRect = SetItemsSource(Chart, Axis, Axes, OtherAxes, TitleRenderer, ref Values, Metrics, PosRect, PosRect, TUIRectangle.Empty, false, PosRect);
				}

				InnerRect = ChartRect;
			}

			// Runs for both layout modes. In manual mode with an outer layout target this is the
			// second pass: the first pass already fitted the axes inside the given rectangle, and
			// this pass pads the result.
			PosRect = SetItemsSource(Chart, Axis, Axes, OtherAxes, TitleRenderer, ref Values, Metrics, InnerRect, PosRect, OuterBounds, true, PlotArea);

			if (IsAutomatic)
			{
				// Only automatic mode adds the margin, and only on edges that still lie on the
				// bounds left after title and legend.
				PosRect = VisitNewLine(OuterBounds, PosRect, Metrics.Substitution);
			}

			// Squaring for pie and radar happens after axis fitting and padding, so it works on
			// the final size.
			PosRect = ShowNode(ChartOptions, PosRect.X, PosRect.Y, PosRect.Right, PosRect.Bottom);

			if (IsAutomatic)
			{
				PosRect = JoinScopes(ChartOptions, DataLabel, PosRect);
			}

			return PosRect;
		}

		/// <summary>
		/// Clamps DataRect to PlotRect edge by edge. A rectangle already inside is returned as is.
		/// </summary>
		static TUIRectangle ConvertAlias(TUIRectangle DataRect, TUIRectangle PlotRect)
		{
			//Restrict all to PlotRect
			if (DataRect.Left >= PlotRect.Left && DataRect.Right <= PlotRect.Right && DataRect.Top >= PlotRect.Top && DataRect.Bottom <= PlotRect.Bottom)
			{
				return DataRect;
			}

			return TUIRectangle.FromLTRB(
				Math.Max(DataRect.Left, PlotRect.Left),
				Math.Max(DataRect.Top, PlotRect.Top),
				Math.Min(DataRect.Right, PlotRect.Right),
				Math.Min(DataRect.Bottom, PlotRect.Bottom));
		}

		/// <summary>
		/// Moves each edge of ChartRect inward to the fitted axes rectangle, widened by
		/// PublicKeyToken on every side. An edge moves only when that makes the rectangle smaller.
		/// When IsFill is true, a second inset is added: MethodHandle or GenericType where FillRect
		/// shares the edge with InnerRect, MarkerType or RewriteHtml otherwise. Nothing changes
		/// unless both axis arrays are non-null.
		/// </summary>
		private TUIRectangle SetItemsSource(OAuthReporting Chart,
			TChartAxis[] Axis,
			SettingsModel[] Axes,
			SettingsModel[] OtherAxes,
			LoggerCacheKey TitleRenderer,
			ref object[][] Values,
			GuidParser Metrics,
			TUIRectangle InnerRect,
			TUIRectangle ChartRect,
			TUIRectangle FillRect,
			bool IsFill,
			TUIRectangle PlotArea)
		{
			TUIRectangle Filled = ChartRect;
			if (Axes != null && OtherAxes != null)
			{
				TUIRectangle Unautofilled = NewLines2(Chart, InnerRect, ChartRect, Axis, TitleRenderer, ref Values, Metrics, PlotArea, Axes, OtherAxes);

				if (Unautofilled.X - Metrics.PublicKeyToken > Filled.X)
				{
					double NewLeft = Unautofilled.X - Metrics.PublicKeyToken;
					if (IsFill)
					{
						if (FillRect.Left == InnerRect.Left)
						{
							NewLeft += Metrics.MethodHandle;
						}
						else
						{
							NewLeft += Metrics.MarkerType;
						}
					}
					// Right is read before X changes so the right edge stays put while the width
					// is recalculated.
					double NewRight = Filled.Right;
					Filled.X = NewLeft;
					Filled.Width = NewRight - NewLeft;
				}

				if (Unautofilled.Y - Metrics.PublicKeyToken > Filled.Y)
				{
					double NewTop = Unautofilled.Y - Metrics.PublicKeyToken;
					if (IsFill)
					{
						if (FillRect.Top == InnerRect.Top)
						{
							NewTop += Metrics.GenericType;
						}
						else
						{
							NewTop += Metrics.RewriteHtml;
						}
					}
					// Bottom is saved before Y changes for the same reason: the bottom edge stays
					// fixed.
					double NewBottom = Filled.Bottom;
					Filled.Y = NewTop;
					Filled.Height = NewBottom - NewTop;
				}

				if (Unautofilled.Right + Metrics.PublicKeyToken < Filled.Right)
				{
					// The right edge is set from the unchanged X, so it does not matter whether
					// the left edge moved above.
					Filled.Width = (Unautofilled.Right + Metrics.PublicKeyToken) - Filled.X;
					if (IsFill)
					{
						if (FillRect.Right == InnerRect.Right)
						{
							Filled.Width -= Metrics.MethodHandle;
						}
						else
						{
							Filled.Width -= Metrics.MarkerType;
						}
					}
				}

				if (Unautofilled.Bottom + Metrics.PublicKeyToken < Filled.Bottom)
				{
					Filled.Height = (Unautofilled.Bottom + Metrics.PublicKeyToken) - Filled.Y;

					if (IsFill)
					{
						if (FillRect.Bottom == InnerRect.Bottom)
						{
							Filled.Height -= Metrics.GenericType;
						}
						else
						{
							Filled.Height -= Metrics.RewriteHtml;
						}
					}
				}
			}

			return Filled;
		}


		/// <summary>
		/// Insets by Margin each edge of Rect that lies within 1 unit of the same edge of
		/// OuterBounds. A left edge at 10.5 against an outer left of 10 is inset, one at 12 is not.
		/// </summary>
		static TUIRectangle VisitNewLine(TUIRectangle OuterBounds, TUIRectangle Rect, double Margin)
		{
			double L = (Math.Abs(Rect.Left - OuterBounds.Left) < 1) ? Margin : 0;
			double T = (Math.Abs(Rect.Top - OuterBounds.Top) < 1) ? Margin : 0;
			double R = (Math.Abs(Rect.Right - OuterBounds.Right) < 1) ? Margin : 0;
			double B = (Math.Abs(Rect.Bottom - OuterBounds.Bottom) < 1) ? Margin : 0;

			return TUIRectangle.FromLTRB(Rect.Left + L, Rect.Top + T, Rect.Right - R, Rect.Bottom - B);
		}



		/// <summary>
		/// Starts from ChartRect and lets AsMapKeys fit the axes only when at least one axis is
		/// given. Otherwise ChartRect comes back unchanged.
		/// </summary>
		private TUIRectangle NewLines2(
			OAuthReporting Chart,
			TUIRectangle InnerRect,
			TUIRectangle ChartRect,
			TChartAxis[] Axis,
			LoggerCacheKey TitleRenderer,
			ref object[][] Values,
			GuidParser Metrics,
			TUIRectangle PlotArea,
			SettingsModel[] Axes,
			SettingsModel[] OtherAxes
			)
		{
			TUIRectangle AutoFilled = ChartRect;

			if (Axis != null && Axis.Length > 0)
			{
				AutoFilled = AsMapKeys(Chart, Axis, TitleRenderer, AutoFilled, InnerRect, ref Values, PlotArea, Axes, OtherAxes);
			}

			return AutoFilled;
		}

		/// <summary>
		/// The first pie or radar option makes the rectangle a centred square with the shorter
		/// side's length. A 200 by 100 area loses 50 on each side and becomes 100 by 100. With no
		/// pie or radar the box is rebuilt unchanged.
		/// </summary>
		static TUIRectangle ShowNode(TChartOptions[] _o, double Left, double Top, double Right, double Bottom)
		{
			for (int i = 0; i < _o.Length; i++)
			{
				if (_o[i].ChartType == TChartType.Pie || _o[i].ChartType == TChartType.Radar)
				{
					double dw = Math.Abs(Right - Left);
					double dh = Math.Abs(Bottom - Top);

					if (dw > dh)
					{
						Left += (dw - dh) / 2;
						Right -= (dw - dh) / 2;
					}
					else
					{
						Top += (dh - dw) / 2;
						Bottom -= (dh - dw) / 2;
					}
					return TUIRectangle.FromLTRB(Left, Top, Right, Bottom);
				}
			}

			return TUIRectangle.FromLTRB(Left, Top, Right, Bottom);
		}

		/// <summary>
		/// Shrinks a pie's square when it matters: when several chart options share the chart, or
		/// when a single pie is a doughnut or its data labels sit at Center, AutoPie or Outside.
		/// Any other pie, and any chart with no pie, keeps p.
		/// </summary>
		private static TUIRectangle JoinScopes(TChartOptions[] _o, TDataLabel _autoPosition, TUIRectangle p)
		{
			bool HasPie, HasDoughnnut;
			HandleSubCount(_o, out HasPie, out HasDoughnnut);

			if (!HasPie) return p;

			bool IsHandled = _o.Length > 1;

			if (!IsHandled && _autoPosition != null && _autoPosition.LabelOptions != null)
			{
				TDataLabelPosition dlp = _autoPosition.LabelOptions.Position;
				if (HasDoughnnut || dlp == TDataLabelPosition.Center || dlp == TDataLabelPosition.AutoPie || dlp == TDataLabelPosition.Outside)
				{
					IsHandled = true;
				}
			}


			if (IsHandled)
			{
				return FromUInt32(p);
			}

			return p;
		}

		/// <summary>
		/// Builds a centred square with side 0.875 times the width minus 2.8, floored at 0. A width
		/// of 100 gives a side of 84.7, offset by 7.65 from the left and the top. Only the width is
		/// read, so the input is expected to be square already.
		/// </summary>
		private static TUIRectangle FromUInt32(TUIRectangle _allRect)
		{
			double Size = Math.Abs(_allRect.Width);
			double Size2 = Size * 0.875 - 2.8;
			if (Size2 < 0) Size2 = 0;

			return new TUIRectangle(_allRect.X + (Size - Size2) / 2, _allRect.Y + (Size - Size2) / 2, Size2, Size2);
		}

		/// <summary>
		/// Scans the options and stops early once both a pie and a doughnut have been found. A
		/// doughnut counts only if its options are TPieChartOptions with IsDoughnut set.
		/// </summary>
		static void HandleSubCount(TChartOptions[] _o, out bool HasPie, out bool HasDoughnnut)
		{
			HasPie = false;
			HasDoughnnut = false;
			for (int i = 0; i < _o.Length; i++)
			{
				if (_o[i].ChartType == TChartType.Pie)
				{
					HasPie = true;
					TPieChartOptions p = _o[i] as TPieChartOptions;
					if (p != null && p.IsDoughnut) HasDoughnnut = true;
				}

				if (HasPie && HasDoughnnut) return;
			}
		}

		/// <summary>
		/// Works on fresh axis arrays built by CastToString and ClearRules around the centre of
		/// InnerRect, not on the caller's arrays. It fits the rectangle against both directions,
		/// then copies each measured QuickEdit back to the caller's axes at matching indices.
		/// </summary>
		private TUIRectangle AsMapKeys(OAuthReporting Chart,
			TChartAxis[] Axis,
			LoggerCacheKey TitleRenderer,
			TUIRectangle ChartRect,
			TUIRectangle InnerRect,
			ref object[][] Values,
			TUIRectangle PlotArea,
			SettingsModel[] Axes,
			SettingsModel[] OtherAxes)
		{
			SettingsModel[] NewAxes, NewOtherAxes;
			int[] AxisIndexes, OtherAxisIndexes;

			// The X and Y here are the centre point of InnerRect, while the size stays the full
			// inner size.
			TUIRectangle CenterRect = new TUIRectangle(InnerRect.X + InnerRect.Width / 2, InnerRect.Y + InnerRect.Height / 2, InnerRect.Width, InnerRect.Height);
			CastToString(CenterRect, Chart, TitleRenderer.ValidateServer, TitleRenderer.CodeReplacer, TitleRenderer.PostcodeRow, Axis, out AxisIndexes, out NewOtherAxes, out OtherAxisIndexes, ref Values);
			ClearRules(CenterRect, Chart, TitleRenderer.ValidateServer, TitleRenderer.CodeReplacer, TitleRenderer.PostcodeRow, Axis, AxisIndexes, NewOtherAxes, out NewAxes);

			TUIRectangle AutoFilled = ChartRect;
			// Measurement bounds twice the inner size, so axis labels can be measured without
			// being clipped by the current area.
			TUIRectangle AutoFilledBounds = new TUIRectangle(InnerRect.Left, InnerRect.Top, InnerRect.Width * 2, InnerRect.Height * 2);
			AutoFilled = GetListOfTags(Chart, InnerRect, AutoFilledBounds, PlotArea, NewAxes, CenterRect, NewOtherAxes, AutoFilled);
			// The second call swaps the roles, so the other axis group is also fitted against the
			// first.
			AutoFilled = GetListOfTags(Chart, InnerRect, AutoFilledBounds, PlotArea, NewOtherAxes, CenterRect, NewAxes, AutoFilled);

			if (Axes != null && NewAxes != null)
			{
				for (int i = 0; i < Math.Min(Axes.Length, NewAxes.Length); i++)
				{
					Axes[i].QuickEdit = NewAxes[i].QuickEdit;
				}
			}

			if (OtherAxes != null && NewOtherAxes != null)
			{
				for (int i = 0; i < Math.Min(OtherAxes.Length, NewOtherAxes.Length); i++)
				{
					OtherAxes[i].QuickEdit = NewOtherAxes[i].QuickEdit;
				}
			}

			return AutoFilled;
		}

		/// <summary>
		/// For each axis where Inputs is set, measures it in a fresh MockHelper context and narrows
		/// Result horizontally, then vertically, by how far the measured extent spills past
		/// AxisArea. The 0.1-sized rectangles sit at the middle of FillArea1, so an edge can never
		/// be pushed past the centre line. OtherAxes is indexed with a clamp to its last element,
		/// so it may be shorter than Axes.
		/// </summary>
		private TUIRectangle GetListOfTags(OAuthReporting Chart,
			TUIRectangle FillArea1,
			TUIRectangle Bounds,
			TUIRectangle PlotArea,
			SettingsModel[] Axes,
			TUIRectangle CenterRect,
			SettingsModel[] OtherAxes,
			TUIRectangle AutoFilled)
		{
			TUIRectangle Result = AutoFilled;
			for (int i = 0; i < Axes.Length; i++)
			{
				if (Axes[i].Inputs)
				{
					MockHelper MeasurementContext = new MockHelper(StateLocked);
					StateFlags MeasureCO = new StateFlags(MeasurementContext, Bounds, Forwarders, PlotArea, UiDispatcher);
					TUIRectangle AxisArea = CenterRect;
					UrlRequired(Chart, Axes[i], OtherAxes[Math.Min(i, OtherAxes.Length - 1)], Bounds, MeasureCO, AxisArea);
					Result = PostAsync(Result, FillArea1, MeasurementContext.PostOrder(), AxisArea, new TUIRectangle((FillArea1.Left + FillArea1.Right) / 2, 0, 0.1, 0.1));
					Result = IsValidUri(Result, FillArea1, MeasurementContext.PostOrder(), AxisArea, new TUIRectangle(0, (FillArea1.Top + FillArea1.Bottom) / 2, 0.1, 0.1));
				}
			}
			return Result;
		}

		/// <summary>
		/// Returns BoundsTmp narrowed horizontally. The left edge moves right by as much as the
		/// measurement sticks out left of FillArea11, plus 0.01. For example, a fill left of 0, an
		/// axis area left of 50 and a measured left of 30 give 20.01. Each edge is then capped at
		/// the centre marker p8 and never moved outside BoundsTmp. A measurement with zero width or
		/// height changes nothing.
		/// </summary>
		static TUIRectangle PostAsync(TUIRectangle BoundsTmp, TUIRectangle FillArea1, TUIRectangle FirstItemWithBestFit, TUIRectangle FillArea11, TUIRectangle p8)
		{
			if (FirstItemWithBestFit.Width == 0 ||
				FirstItemWithBestFit.Height == 0)
			{
				return BoundsTmp;
			}

			double OuterLeft = FillArea1.X;
			double OuterRight = FillArea1.Right;

			double OverlapLeft = FillArea11.Left - FirstItemWithBestFit.Left + 0.01;

			if (OverlapLeft > 0)
			{
				OuterLeft = FillArea1.Left + OverlapLeft;
			}

			if (OuterLeft > p8.Left)
			{
				OuterLeft = p8.Left;
			}

			if (OuterLeft < BoundsTmp.Left)
			{
				OuterLeft = BoundsTmp.Left;
			}

			OverlapLeft = FirstItemWithBestFit.Right - FillArea11.Right + 0.01;
			if (OverlapLeft > 0) OuterRight = FillArea1.Right - OverlapLeft;

			if (OuterRight < p8.Right)
			{
				OuterRight = p8.Right;
			}

			if (OuterRight > BoundsTmp.Right)
			{
				OuterRight = BoundsTmp.Right;
			}

			return new TUIRectangle(OuterLeft, BoundsTmp.Y, OuterRight - OuterLeft, BoundsTmp.Height);
		}

		/// <summary>
		/// Vertical counterpart of PostAsync: the top and bottom move inward by the measured
		/// overflow plus 0.01, are capped at the centre marker and kept within BoundsTmp, while X
		/// and Width pass through.
		/// </summary>
		static TUIRectangle IsValidUri(TUIRectangle BoundsTmp, TUIRectangle FillArea1, TUIRectangle FirstItemWithBestFit, TUIRectangle FillArea11, TUIRectangle p8)
		{
			if (FirstItemWithBestFit.Width == 0 ||
				FirstItemWithBestFit.Height == 0)
			{
				return BoundsTmp;
			}

			double OuterTop = FillArea1.Y;
			double OuterBottom = FillArea1.Bottom;

			double OverlapTop = FillArea11.Top - FirstItemWithBestFit.Top + 0.01;

			if (OverlapTop > 0)
			{
				OuterTop = FillArea1.Top + OverlapTop;
			}

			if (OuterTop > p8.Top)
			{
				OuterTop = p8.Top;
			}

			if (OuterTop < BoundsTmp.Top)
			{
				OuterTop = BoundsTmp.Top;
			}

			OverlapTop = FirstItemWithBestFit.Bottom - FillArea11.Bottom + 0.01;
			if (OverlapTop > 0) OuterBottom = FillArea1.Bottom - OverlapTop;

			if (OuterBottom < p8.Bottom)
			{
				OuterBottom = p8.Bottom;
			}

			if (OuterBottom > BoundsTmp.Bottom)
			{
				OuterBottom = BoundsTmp.Bottom;
			}

			return new TUIRectangle(BoundsTmp.X, OuterTop, BoundsTmp.Width, OuterBottom - OuterTop);
		}


		/// <summary>
		/// Resets QuickEdit to 0, then repeats RequestDone until a pass leaves QuickEdit unchanged.
		/// If it keeps changing, the loop stops after the fourth call.
		/// </summary>
		private void UrlRequired(OAuthReporting CO, SettingsModel _frame, SettingsModel EditMaskAfter, TUIRectangle Bounds1, StateFlags _fm, TUIRectangle _bounds)
		{
			_frame.QuickEdit = 0;
			int TotalPasses = 0;
			int OldMask;
			do
			{
				OldMask = _frame.QuickEdit;
				RequestDone(_fm, Bounds1, _bounds, CO, _frame, EditMaskAfter, null, true, true, true);
			} while (OldMask != _frame.QuickEdit && ++TotalPasses <= 3);
		}


		/// <summary>
		/// Reserves the title's height at the top of _area, plus one text height when that height
		/// is positive. An absent, overlapping or unpositioned title leaves the area as is.
		/// </summary>
		static TUIRectangle FloatToInteger(TUIRectangle _area, TDataLabel _autoFitValues, GuidParser Metrics)
		{
			if (_autoFitValues == null || _autoFitValues.LabelOptions != null && _autoFitValues.LabelOptions.CanOverlapWithChart || !_autoFitValues.PositionZeroBased.HasValue)
				return _area;

			TUIRectangle Leg = _autoFitValues.PositionZeroBased.Value.CalcRect(new TPointF(0, 0), _area);
			if (Leg.Height > 0) Leg.Height += Metrics.AdoUtil;

			return ZeroInOneOut(_area, Leg, TChartLegendPos.Top, 0);
		}

		/// <summary>
		/// Removes axis-title space in two passes, the second with the axis groups swapped, so
		/// titles of both groups are taken out. Both arrays must be non-null for anything to
		/// happen.
		/// </summary>
		private TUIRectangle StoreResult(TUIRectangle ChartRect, TUIRectangle SaveFillBounds, TUIRectangle PlotArea, LoggerCacheKey TitleRenderer, SettingsModel[] Axes, SettingsModel[] OtherAxes, GuidParser Metrics, TFlxChartFont _fmla)
		{
			TUIRectangle FillBounds = SaveFillBounds;
			if (Axes != null && OtherAxes != null)
			{
				FillBounds = BoxArg(TitleRenderer, Axes, OtherAxes, FillBounds, PlotArea, Metrics, _fmla);
				FillBounds = BoxArg(TitleRenderer, OtherAxes, Axes, FillBounds, PlotArea, Metrics, _fmla);
			}

			return FillBounds;
		}

		private TUIRectangle BoxArg(LoggerCacheKey TitleRenderer,
			SettingsModel[] Axes,
			SettingsModel[] OtherAxes,
			TUIRectangle InnerRect,
			TUIRectangle PlotArea,
			GuidParser Metrics,
			TFlxChartFont _fmla)
		{
			for (int i = 0; i < Axes.Length; i++)
			{
				if (Axes[i].Inputs)
				{
					// OtherAxes is indexed with a clamp to its last element, so the partner array
					// can be shorter.
					InnerRect = HomogenizeEol(InnerRect, PlotArea, TitleRenderer, Axes[i], OtherAxes[Math.Min(i, OtherAxes.Length - 1)], Metrics, _fmla);
				}
			}

			return InnerRect;
		}

		private TUIRectangle HomogenizeEol(
			TUIRectangle InnerRect,
			TUIRectangle PlotArea,
			LoggerCacheKey TitleRenderer,
			SettingsModel Axis,
			SettingsModel OtherAxis,
			GuidParser Metrics,
			TFlxChartFont _fmla)
		{
			// A missing title, or one allowed to overlap the chart, takes no space.
			if (Axis.Event9 == null || Axis.Event9.LabelOptions != null && Axis.Event9.LabelOptions.CanOverlapWithChart)
			{
				return InnerRect;
			}

			// The measured title rectangle is stored on the axis before its space is removed from
			// the side that IsType picks.
			Axis.ScopeList = EscapesQuotes(InnerRect, Axis.Event9, TitleRenderer, "Axis Title", _fmla, PlotArea);
			return ZeroInOneOut(InnerRect, Axis.ScopeList, IsType(Axis, OtherAxis), Metrics.SubMissing);
		}

		/// <summary>
		/// Cuts the legend-sized strip, plus Offset, off the chosen side of Inner. An empty legend,
		/// NotDocked or an unknown place leaves Inner unchanged.
		/// </summary>
		static TUIRectangle ZeroInOneOut(TUIRectangle Inner, TUIRectangle Leg, TChartLegendPos Place, double Offset)
		{
			if (Leg.Width == 0 || Leg.Height == 0) return Inner;

			switch (Place)
			{
				case TChartLegendPos.Left:
					return TUIRectangle.FromLTRB(Inner.Left + Leg.Width + Offset, Inner.Top, Inner.Right, Inner.Bottom);
				case TChartLegendPos.Right:
					return TUIRectangle.FromLTRB(Inner.Left, Inner.Top, Inner.Right - Leg.Width - Offset, Inner.Bottom);
				case TChartLegendPos.Top:
					return TUIRectangle.FromLTRB(Inner.Left, Inner.Top + Leg.Height + Offset, Inner.Right, Inner.Bottom);
				case TChartLegendPos.Corner:
					// A corner legend takes space from both the top and the right only when it is
					// no taller than a third of the area: 80 high in a 300-high area qualifies,
					// 120 does not. Otherwise it takes only the right side.
					if (Leg.Height <= Inner.Height / 3)
						return TUIRectangle.FromLTRB(Inner.Left, Inner.Top + Leg.Height + Offset, Inner.Right - Leg.Width - Offset, Inner.Bottom);
					else
						return TUIRectangle.FromLTRB(Inner.Left, Inner.Top, Inner.Right - Leg.Width - Offset, Inner.Bottom);
				case TChartLegendPos.NotDocked:
				default:
					return Inner;
				case TChartLegendPos.Bottom:
					return TUIRectangle.FromLTRB(Inner.Left, Inner.Top, Inner.Right, Inner.Bottom - Leg.Height - Offset);
			}
		}

		/// <summary>
		/// Chooses the side for an axis title. When PipeBusy is set it picks top or bottom,
		/// otherwise left or right. The choice follows the other axis: TypeToLog alone gives Top or
		/// Right, GlobalMarkC alone gives Top or Right as well, both or neither give Bottom or
		/// Left.
		/// </summary>
		private static TChartLegendPos IsType(SettingsModel Axis, SettingsModel OtherAxis)
		{
			if (Axis.PipeBusy)
			{
				if (OtherAxis.TypeToLog)
				{
					if (OtherAxis.GlobalMarkC) return TChartLegendPos.Bottom;
					return TChartLegendPos.Top;
				}
				else
				{
					if (OtherAxis.GlobalMarkC) return TChartLegendPos.Top;
					return TChartLegendPos.Bottom;
				}
			}
			else
			{
				if (OtherAxis.TypeToLog)
				{
					if (OtherAxis.GlobalMarkC) return TChartLegendPos.Left;
					return TChartLegendPos.Right;
				}
				else
				{
					if (OtherAxis.GlobalMarkC) return TChartLegendPos.Right;
					return TChartLegendPos.Left;
				}
			}
		}

		/// <summary>
		/// Measures a title by running TitleRenderer against a MockHelper context and returning the
		/// rectangle that the context reports. The steps run in order: attach the context, set the
		/// clip area, then render the text.
		/// </summary>
		private TUIRectangle EscapesQuotes(TUIRectangle SecRect, TDataLabel _autoPosition, LoggerCacheKey TitleRenderer, string Text, TFlxChartFont _fmla, TUIRectangle p)
		{
			MockHelper MeasurementContext = new MockHelper(StateLocked);

			TUIRectangle ClipArea2 = CreateDefault(_autoPosition, SecRect);
			StateFlags CO = new StateFlags(MeasurementContext, ClipArea2, Forwarders, p, UiDispatcher);
			TitleRenderer.AtomHat1(MeasurementContext, CO);

			TitleRenderer.CreateCustom(ClipArea2);
			TitleRenderer.SetSave(_autoPosition, Text, _fmla, TitleRenderer.ZeroDate, true);
			return MeasurementContext.PostOrder();
		}

		/// <summary>
		/// Enlarges the measuring area for rotated text by mixing width and height by the rotation
		/// fraction. At 45 degrees each side becomes half the width plus half the height, and at 90
		/// degrees width and height swap. No rotation or no text options return p.
		/// </summary>
		private static TUIRectangle CreateDefault(TDataLabel title, TUIRectangle p)
		{
			if (title == null || title.TextOptions == null) return p;

			double ptRot = PluginFixture.CreateConsumer(title.TextOptions.Rotation ?? 0, out bool _, false);

			if (ptRot == 0) return p;

			double AvgWidth = 1 - Math.Abs(ptRot / 90);
			double AvgHeight = Math.Abs(ptRot / 90);
			return new TUIRectangle(p.Left, p.Top, p.Width * AvgWidth + p.Height * AvgHeight, p.Height * AvgWidth + p.Width * AvgHeight);
		}

		/// <summary>
		/// Removes the legend's rectangle from UnRect on the side the legend reports, with the
		/// IoTHubDeviceId spacing.
		/// </summary>
		static TUIRectangle SetSingle(TUIRectangle UnRect, GuidParser Metrics, ReplayAdal Legend)
		{
			TUIRectangle Leg = Legend.TestSetup();
			TChartLegendPos Place = Legend.BuildTree();

			return ZeroInOneOut(UnRect, Leg, Place, Metrics.IoTHubDeviceId);
		}

		/// <summary>
		/// True when any category value is a string or a TRichString. Null categories give false.
		/// </summary>
		static bool CreditCard(ChartSeries Data2)
		{
			if (Data2.CategoriesValues == null) return false;

			for (int i = 0; i < Data2.CategoriesValues.Length; i++)
			{
				if (Data2.CategoriesValues[i] is string || Data2.CategoriesValues[i] is TRichString)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gives the series numeric categories. Missing categories with data present become 1, 2, 3
		/// and so on, one per data value. Text categories are replaced by their 1-based positions,
		/// except that trailing nulls stay null: ["a", null, "b", null, null] becomes [1, 2, 3,
		/// null, null].
		/// </summary>
		static void BeforeInstall(ChartSeries Series)
		{
			if (Series.CategoriesValues == null && Series.DataValues != null)
			{
				Series.CategoriesValues = new object[Series.DataValues.Length];
				for (int i = 0; i < Series.CategoriesValues.Length; i++)
				{
					Series.CategoriesValues[i] = (double)(i + 1);
				}
				return;
			}

			if (CreditCard(Series))
			{
				bool hasNull = true;
				for (int i = Series.CategoriesValues.Length - 1; i >= 0; i--)
				{
					if (!(Series.CategoriesValues[i] == null && hasNull))
					{
						hasNull = false;
						Series.CategoriesValues[i] = (double)(i + 1);
					}
				}
			}
		}

		/// <summary>
		/// Paints the chart background with a white fill and black outline defaults, using the
		/// rounded-corner painter when asked. It then clips all later drawing to the chart
		/// rectangle, which happens even without a background. The brush and pen are disposed on
		/// leaving the blocks.
		/// </summary>
		private void WriteInternal(ExcelChart Data)
		{
			if (Data.Background != null)
			{
				using (TUIBrush br = Mapping(StateLocked, RegisterMap, Forwarders, Data.Background, Colors.White, AzureADClaims.Serializers))
				{
					using (TUIPen pen = CompareFloat(Data.Background, Colors.Black, AzureADClaims.Serializers))
					{
						if (Data.Background.RoundedCorners)
						{
							AsymmetricJson.Requires(StateLocked, Forwarders, TClippingStyle.None, 0.1, br, pen);
						}
						else
						{
							StateLocked.FillRectangle(br, Forwarders);
							StateLocked.DrawRectangle(pen, Forwarders.Left, Forwarders.Top, Forwarders.Width, Forwarders.Height);
						}
					}
				}
			}

			StateLocked.SetClipReplace(SymbolEqual(Forwarders));
		}

		/// <summary>
		/// Fills the plot-area frame in the given draw context when frame options exist. The brush
		/// is disposed after the call.
		/// </summary>
		private void AsText(StateFlags CO, TChartPlotArea _plotArea)
		{
			if (_plotArea != null && _plotArea.ChartFrameOptions != null)
			{
				using (TUIBrush frameBrush = Mapping(CO.LinkTo, RegisterMap, CO.Coordinates, _plotArea.ChartFrameOptions, TUIColor.Empty, AzureADClaims.PageBlobSize))
				{
					CO.JRawValue(null, null, frameBrush, CO.Coordinates);
				}
			}
		}
	}
}
