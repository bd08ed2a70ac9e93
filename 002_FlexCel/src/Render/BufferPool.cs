/*
 * Works out the brushes and pens used to draw chart series, frames, axes and gridlines from the
 * workbook's chart formatting. Series options are searched from the most specific level to the
 * least: the entry for one index, then the series-wide entry at -1, then a fallback passed in by
 * the caller. Explicit fills go through SeriesBrushWithFill, GetFillBrush and CreateFillBrush.
 * Explicit lines go through SetFields and SeriesPenWithLine, which turn EMU widths into zoomed
 * widths. When no explicit format exists, FindMaster, DeleteCalendar and GetAutomaticSeriesPen
 * build automatic colours from the palette or from the chart style, and the instance methods pass
 * the shared _style field into that style lookup.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class BufferPool: BrushSorter
	{
		const double DefaultSpacing = 2.5;
		const double DefaultMarkerSize = 5;
		const int MaxPointCount = 10000;
		const double SecondarySpacing = 2.5;
		const double ScaleFactor = 1.05;
		const double ScaleDelta = 0.050000000000000044;

		internal const double VarType = BufferPool.DefaultMarkerSize;

		const bool DefaultFlag = true;

		bool _gridLines;
		SourceWithList _sourceList;
		/// <summary>
		/// Style handed to every instance-level fill and line resolution (ShouldBeOfType,
		/// SetFields, GetAutomaticSeriesPen), so all pens and brushes from one instance resolve
		/// against the same style.
		/// </summary>
		ChartStyle _style = new ChartStyle(2);

		public BufferPool(IFlxGraphics graphics, ExcelFile workbook, TShapeProperties shapeProperties, WackyPerson frame, TUIRectangle inside, TUIRectangle outside, double chartZoom, TClippingStyle clippingStyle, bool offsetText, bool displayingText, bool mini)
			: base(graphics, workbook, shapeProperties, frame, inside, outside, chartZoom, clippingStyle, offsetText, displayingText, mini)
		{
		}

		/// <summary>
		/// Passes the matching properties of an existing HslFunction to the base constructor, in
		/// the same order as the first constructor's parameters.
		/// </summary>
		public BufferPool(HslFunction cg)
			: base(cg.BottomPadding, cg.BaseCommit, cg.FakeControl, cg.NotInheritable, cg.Nickname, cg.BadGateway, cg.FoundIssues, cg.ExcludeNancy, cg.ScanInterval, cg.BreakSession, cg.Customers)
		{
		}

		/// <summary>
		/// Returns the most specific options that carry pie settings: the entry at index, then the
		/// series-wide entry at -1, then first, or null if none has them.
		/// </summary>
		static ChartSeriesOptions GetPieSeriesOptions(ChartSeriesOptions first, TSeriesOptionsList lst, int index)
		{
			ChartSeriesOptions sOptions = lst[index];
			if (sOptions != null && sOptions.PieOptions != null) return sOptions;

			sOptions = lst[-1];
			if (sOptions != null && sOptions.PieOptions != null) return sOptions;

			if (first != null && first.PieOptions != null) return first;

			return null;
		}

		/// <summary>
		/// Uses the same lookup order as GetPieSeriesOptions (index, then -1, then first), but it
		/// tests MiscOptions instead of PieOptions.
		/// </summary>
		public static ChartSeriesOptions EnterRunning(ChartSeriesOptions first, TSeriesOptionsList lst, int index)
		{
			ChartSeriesOptions sOptions = lst[index];
			if (sOptions != null && sOptions.MiscOptions != null) return sOptions;

			sOptions = lst[-1];
			if (sOptions != null && sOptions.MiscOptions != null) return sOptions;

			if (first != null && first.MiscOptions != null) return first;
			return null;
		}

		/// <summary>
		/// Negative-value inversion applies only when allDataHas3d is true. In that case last's
		/// fill options win over first's, and false is returned if neither has any.
		/// </summary>
		internal static bool TokenizeNumber(ChartSeriesOptions first, ChartSeriesOptions last, bool allDataHas3d)
		{
			if (!allDataHas3d) return false;

			if (last != null && last.FillOptions != null) return last.FillOptions.InvertNegativeValues;
			if (first != null && first.FillOptions != null) return first.FillOptions.InvertNegativeValues;

			return false;
		}

		/// <summary>
		/// True only for an explicit, non-automatic fill; a missing series or missing fill options
		/// counts as not explicit.
		/// </summary>
		internal static bool TestPassives(ChartSeriesOptions thisSeries)
		{
			if (thisSeries == null ||  thisSeries.FillOptions == null) return false;

			if (thisSeries.FillOptions.AutomaticColors) return false;
			return true;
		}

		/// <summary>
		/// A sealed source list with specifyChartItem set reports a line even when thisSeries has
		/// no LineOptions.
		/// </summary>
		internal bool ReadNextNoSeek(bool specifyChartItem, ChartSeriesOptions thisSeries)
		{
			if (_sourceList.IsSealed && specifyChartItem) return true;

			return (thisSeries != null && thisSeries.LineOptions != null);
		}

		internal static bool CreateIfNeeded(ChartSeriesOptions thisSeries)
		{
			return (thisSeries != null && thisSeries.MarkerOptions != null);
		}

		/// <summary>
		/// With PrintBlackAndWhite set, solid fills are replaced here and anything else returns
		/// null. Other fill types, and every fill when the flag is off, fall through to
		/// GetFillBrush.
		/// </summary>
		private static TUIBrush SeriesBrushWithFill(IFlxGraphics graphics, ExcelFile workbook, TUIRectangle container, ChartFillOptions fillOptions,RootContext con, ChartStyle style, bool fromlegend)
		{
			if (workbook.PrintBlackAndWhite) 
			{
				if (fillOptions == null || fillOptions.Fill == null || !fillOptions.Fill.HasFill) return null;
				TFillStyle fs = fillOptions.Fill.GetFill(workbook);
				if (fs == null) return null;

				switch (fs.FillStyleType)
				{
					case TFillStyleType.NoFill:
						return null;
					case TFillStyleType.Solid:
						TSolidFill sFill = fs as TSolidFill;
						if (sFill == null) return null;
						 
						TDrawingColor col = sFill.Color;
						if (col.ColorType == TDrawingColorType.Theme)
						{
							// A theme colour goes through GetHypothesis by its numeric theme
							// value; TThemeColor.None means there is no brush.
							if (col.Theme == TThemeColor.None) return null;
							return GetHypothesis((int)col.Theme);
						}
						else if (col.ColorType == TDrawingColorType.RGB)
						{
							TUIColor c = col.ToColor(workbook);
							// Luma-weighted grey using the 0.299/0.587/0.114 weights on channels
							// scaled to 0..1. For example, Rd=1, Gd=0, Bd=0 gives 0.299*255 =
							// 76.245, which rounds to grey 76. The checked cast throws rather than
							// wrapping if the result overflows int.
							int grey = checked((int)(Math.Round(((0.299 * c.Rd() + 0.587 * c.Gd() + 0.114 * c.Bd()) * 255d))));
							return TUISolidBrush.Create(TUIColor.FromArgb(grey, grey, grey));
						}
						// Solid fills whose colour is neither Theme nor RGB leave the switch and
						// fall through to the normal brush path below.
						break;
					default:
						break;
				}
			}

			return GetFillBrush(graphics, workbook, container, fillOptions, con, style, fromlegend);
		}

		/// <summary>
		/// Builds the brush for fillOptions. When fromlegend is set, an InvertedFill on series fill
		/// options takes the place of the normal fill. The cast assumes that in this case
		/// fillOptions is a ChartSeriesFillOptions or null.
		/// </summary>
		static TUIBrush GetFillBrush(IFlxGraphics graphics, ExcelFile workbook, TUIRectangle container, ChartFillOptions fillOptions, RootContext con, ChartStyle style, bool fromlegend)
		{
			bool inverted = false;
			TShapeFill sFill = fillOptions == null? null: fillOptions.Fill;

			if (fromlegend)
			{
				ChartSeriesFillOptions fo = (ChartSeriesFillOptions)fillOptions;
				if (fo != null && fo.InvertedFill != null)
				{
					sFill = fo.InvertedFill;
					inverted = true;
				}
			}

			TFillStyle fs; 
			// When fs is null, CreateFillBrush may still produce an inherited style fill. Only an
			// explicit NoFill or HasFill=false returns null straight away.
			if (fillOptions == null || HasNoFill(con, sFill)) fs = null;
			else if (sFill == null) fs = null;
			else
			{
				if (sFill.FillStyle.FillStyleType == TFillStyleType.NoFill || !sFill.HasFill) return null;
				fs = sFill.GetFill(workbook);
			}
			
			TUIBrush ret = CreateFillBrush(graphics, workbook, fs, container, con, style, 1d, null);
			try
			{
				// Legend brushes built from a non-inverted fill are faded. FadeBrush clears ret
				// when it hands back the same object, so the Dispose on the next line only
				// releases a brush that is being replaced.
				if (fromlegend && !inverted) 
				{
					TUIBrush ret1 = FadeBrush(ref ret);
					if (ret != null) ret.Dispose();
					return ret1;
				}
				return ret;
			}
			catch
			{
				// Releases the brush if fading throws, so a partly built result is not leaked
				// before the exception is rethrown.
				if (ret != null) ret.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Returns the faded form of brush. Solid and hatch brushes give a new brush, and the
		/// caller still owns and disposes the original. Texture and gradient brushes are returned
		/// as the same object, and brush is set to null to pass ownership. Gradients also have
		/// their blend inverted in place. Any other brush type gives null.
		/// </summary>
		private static TUIBrush FadeBrush(ref TUIBrush brush)
		{
			if (brush == null) return null;

			TUISolidBrush solidBrush;
			if (FlxUtils.IsType<TUISolidBrush>(brush, out solidBrush))
			{
				// Only the alpha of the solid colour is kept, so the legend swatch becomes white
				// with the original transparency.
				return AlphaWhiteBrush(solidBrush.Color.A);
			}

			if (brush is TUITextureBrush)
			{
				TUIBrush result = brush;
				brush = null;
				return result;
			}

			TUIHatchBrush hatchBrush;
			if (FlxUtils.IsType<TUIHatchBrush>(brush, out hatchBrush))
			{
				return TUIHatchBrush.Create(hatchBrush.HatchStyle, hatchBrush.BackgroundColor, hatchBrush.ForegroundColor);
			}

			TUILinearGradientBrush linearBrush;
			if (FlxUtils.IsType<TUILinearGradientBrush>(brush, out linearBrush))
			{
				TUIBrush result = brush;
				brush = null;
				linearBrush.InvertBlend();
				return result;
			}

			TUIPathGradientBrush pathBrush = brush as TUIPathGradientBrush;
			if (pathBrush != null)
			{
				TUIBrush result = brush;
				brush = null;
				pathBrush.InvertBlend();
				return result;
			}

			return null;
		}

		/// <summary>
		/// Only in the NFileSizeHigh context is a missing fill read as "no fill"; in other contexts
		/// a null fill may still pick up an inherited style fill.
		/// </summary>
		private static bool HasNoFill(RootContext con, TShapeFill fill)
		{
			return fill == null && con == RootContext.NFileSizeHigh;
		}

		/// <summary>
		/// Pie charts use colour slot 0 for every point unless ChangeColorsOnEachSeries is set;
		/// other chart types use the caller's index.
		/// </summary>
		private static TUIBrush GetAutomaticBrush(ExcelFile workbook, TChartOptions options, int index, bool isAutomatic, ChartStyle style, int chartFormat)
		{
			if (options.ChangeColorsOnEachSeries || options.ChartType != TChartType.Pie)
			{
				return FindMaster(workbook, index, isAutomatic, style, chartFormat);
			}
			else
			{
				return FindMaster(workbook, 0, isAutomatic, style, chartFormat);
			}
		}

		internal static TUIBrush NewDocument(IFlxGraphics graphics, ExcelFile workbook, TUIRectangle container, TChartOptions options, ChartSeriesOptions first, ChartSeriesOptions last, ChartSeriesOptions pieLine, int index, ChartStyle style, int chartFormat)
		{
			return CredDelete(graphics, workbook, container, options, first, last, pieLine, index, style, chartFormat, false);
		}

		/// <summary>
		/// Resolves a series fill with pieLine taking priority over last, and last over first; the
		/// first one that has FillOptions decides. When blacktxt is set, every automatic case gives
		/// an opaque white brush, and explicit fills are sent down the legend (fromlegend) path.
		/// </summary>
		internal static TUIBrush CredDelete(IFlxGraphics graphics, ExcelFile workbook, TUIRectangle container, TChartOptions options, ChartSeriesOptions first, ChartSeriesOptions last, ChartSeriesOptions pieLine, int index, ChartStyle style, int chartFormat, bool blacktxt)
		{
			if (pieLine != null && pieLine.FillOptions != null)
			{
				if (pieLine.FillOptions.AutomaticColors)
				{
					if (blacktxt) return AlphaWhiteBrush(255);
					return GetAutomaticBrush(workbook, options, index, pieLine.XlsxMode, style, chartFormat);
				}
				else
				{
					return SeriesBrushWithFill(graphics, workbook, container, pieLine.FillOptions, RootContext.TypeMembers, style, blacktxt);
				}
			}

			if (last!= null && last.FillOptions != null)
			{
				if (last.FillOptions.AutomaticColors)
				{
					if (blacktxt) return AlphaWhiteBrush(255);
					return GetAutomaticBrush(workbook, options, index, last.XlsxMode, style, chartFormat);
				}
				else
				{
					return SeriesBrushWithFill(graphics, workbook, container, last.FillOptions, RootContext.TypeMembers, style, blacktxt);
				}
			}

			if (first != null && first.FillOptions != null)
			{
				if (first.FillOptions.AutomaticColors)
				{
					if (blacktxt) return AlphaWhiteBrush(255);
					return GetAutomaticBrush(workbook, options, index, first.XlsxMode, style, chartFormat);
				}
				else
				{
					return SeriesBrushWithFill(graphics, workbook, container, first.FillOptions, RootContext.TypeMembers, style, blacktxt);
				}
			}

			if (blacktxt) return AlphaWhiteBrush(255);
			// With no fill options at any level, the automatic brush still needs a mode. It is
			// taken from the most specific options object that exists.
			bool chart3dHas2003Options = Chart3dHas2003Options(first, last, pieLine);
			return GetAutomaticBrush(workbook, options, index, chart3dHas2003Options, style, chartFormat);
		}

		private static TUIBrush AlphaWhiteBrush(byte alpha)
		{
			return TUISolidBrush.Create(TUIColor.FromArgb(alpha, 255, 255, 255));
		}

		/// <summary>
		/// The assignments run from least to most specific, so pieLine overrides last and last
		/// overrides first. When all three are null the result is true.
		/// </summary>
		private static bool Chart3dHas2003Options(ChartSeriesOptions first, ChartSeriesOptions last, ChartSeriesOptions pieLine)
		{
			bool ret = true;

			if (first != null) ret = first.XlsxMode;
			if (last != null) ret = last.XlsxMode;
			if (pieLine != null) ret = pieLine.XlsxMode;

			return ret;
		}

		/// <summary>
		/// Returns true as soon as any series-wide entry (index -1) or plot-area series options is
		/// in XlsxMode. It also returns true when none of them exists at all. It returns false only
		/// when at least one exists and none is in XlsxMode.
		/// </summary>
		private static bool WantsToLoopOutDisplay(TChartOptions[] plotAreaOptions, ChartSeries[] series)
		{
			bool hasReallyPresetSeries = false;

			for (int i = 0; i < series.Length; i++)
			{
				ChartSeriesOptions s = series[i].Options[-1];
				if (s != null) 
				{
					if (s.XlsxMode) return true;
					hasReallyPresetSeries = true;
				}
			}

			for (int i = 0; i < plotAreaOptions.Length; i++)
			{
				ChartSeriesOptions s = plotAreaOptions[i].SeriesOptions;
				if (s != null) 
				{
					if (s.XlsxMode) return true;
					hasReallyPresetSeries = true;
				}
			}

			if (!hasReallyPresetSeries) return true;
			return false;
		}

		/// <summary>
		/// Builds a frame fill from explicit fill options, or from XlsxMode options even when they
		/// have no fill. Otherwise it uses a solid brush of the inherited colour, unless that
		/// colour is empty or Customers is set.
		/// </summary>
		internal override TUIBrush ShouldBeOfType(IFlxGraphics graphics, ExcelFile workbook, TUIRectangle zone, TChartFrameOptions providedOptions, TUIColor inheritedColor, RootContext context)
		{
			if (providedOptions != null && (providedOptions.FillOptions != null || providedOptions.XlsxMode))
				return GetFillBrush(graphics, workbook, zone, providedOptions.FillOptions, context, _style, false);
			if (inheritedColor == TUIColor.Empty || Customers) return null;
			return TUISolidBrush.Create(inheritedColor);
		}

		/// <summary>
		/// With noAutomatic false, a missing line means no pen. With noAutomatic true,
		/// SeriesPenWithLine may still resolve an automatic line from the style.
		/// </summary>
		internal override TUIPen SetFields(ChartLineOptions options, RootContext context, bool noAutomatic)
		{
			if (options == null || options.Line == null)
			{
				if (!noAutomatic) return null;
			}

			return SeriesPenWithLine(BaseCommit, options, context, _style, noAutomatic, FoundIssues);

		}

		private static TUIBrush CreateFillBrush(IFlxGraphics graphics, ExcelFile workbook, TFillStyle fs, TUIRectangle container, RootContext context, ChartStyle style, double zoom, TShapeProperties shapeProperties)
		{
			bool fillIsInherited;
			// Merges the explicit fill with the style's default for this context; a null result
			// means nothing should be painted.
			TFillStyle fillFS = TShapeFill.NoSecret(workbook, PropertyBase.IsMultiContent(context, style), fs, out fillIsInherited);
			
			if (fillFS == null) return null;
			return HslFunction.SetColorBgra(container, graphics, workbook, fillFS, zoom, shapeProperties);
		}

		/// <summary>
		/// An explicit line with HasLine false always means no pen, even when noAutomatic is set. A
		/// missing line gives a pen only when noAutomatic allows the style default.
		/// </summary>
		private static TUIPen SeriesPenWithLine(ExcelFile workbook, ChartLineOptions thisSeries, RootContext context, ChartStyle style, bool noAutomatic, double zoom)
		{
			TLineStyle noAutoLine = null;

			if (thisSeries != null && thisSeries.Line != null)
			{
				if (!thisSeries.Line.HasLine) return null;
				noAutoLine = thisSeries.Line.LineStyle;
			}

			if (noAutoLine == null && !noAutomatic) return null;

			bool lineIsInherited;
			TLineStyle plainLine = TShapeLine.DoMiter(workbook, PropertyBase.StatusOnLeave(context, style), noAutoLine, noAutomatic, out lineIsInherited);

			// A line is drawn only if its resolved style has a real fill and a width; either
			// missing gives null.
			if (plainLine == null || plainLine.Fill == null || plainLine.Fill is TNoFill) return null;
			if (!plainLine.Width.HasValue) return null;

			// Widths are stored in EMU, at 12700 per point. For example, a width of 12700 at zoom
			// 2 gives a pen 2 wide. Black-and-white printing forces a black pen whatever the fill
			// colour.
			TUIPen ret = TUIPen.Create(
				workbook.PrintBlackAndWhite? Colors.Black: GetColorFromFill(plainLine.Fill, workbook, context, lineIsInherited), 
				(plainLine.Width.Value / 12700d) * zoom);
			if (ret == null) return null;

			if (plainLine.Dashing.HasValue) ret.DashStyle = HslFunction.GetMaxSize(plainLine.Dashing.Value);

			{
				// In the contexts ChartHasPresetLineColor marks, cap and join are taken only from
				// the explicit line and default to a round cap. Elsewhere they come from the
				// merged style line and the cap defaults to flat. The join defaults to round in
				// both cases.
				TLineStyle basicLine = ChartHasPresetLineColor(context)? noAutoLine: plainLine;
				if (basicLine != null && basicLine.LineCap != null) ret.LineCap = basicLine.LineCap.Value;
				else
				{
					if (ChartHasPresetLineColor(context)) ret.LineCap = TLineCap.Round;
					else ret.LineCap = TLineCap.Flat;
				}

				if (basicLine != null && basicLine.Join != null) ret.LineJoin = basicLine.Join.Value;
				else ret.LineJoin = TLineJoin.Round;
			}

			if (plainLine.MiterLim != null) ret.MiterLimit = plainLine.MiterLim.Value;

			ret.Zoom100 = zoom;

			if (plainLine.HeadArrow != null) ret.HeadArrow = plainLine.HeadArrow.Value;
			if (plainLine.TailArrow != null) ret.TailArrow = plainLine.TailArrow.Value;

			return ret;
			
		}

		/// <summary>
		/// Groups the RootContext values; the listed four return true and all others, whether
		/// listed or not, return false.
		/// </summary>
		static bool ChartHasPresetLineColor(RootContext con)
		{
			switch (con)
			{
				case RootContext.GreaterEqual:
				case RootContext.NiCompiler:
				case RootContext.Bindings:
				case RootContext.ActualPos:
					return false;
					
				case RootContext.IsDropped:
				case RootContext.FaultBlock:
				case RootContext.PortCount:
				case RootContext.TypeMembers:
					return true;
				
				default:
					return false;
			}

		}

		/// <summary>
		/// A fill matches at most one of the type checks below. A gradient uses its first stop's
		/// colour, and any other fill leaves the colour empty.
		/// </summary>
		private static TUIColor GetColorFromFill(TFillStyle fill, IFlexCelPalette pal, RootContext context, bool inverted)
		{
			TUIColor ret = TUIColor.Empty;

			TSolidFill solidOption = fill as TSolidFill;
			if (solidOption != null) ret = solidOption.Color.ToColor(pal);

			TPatternFill patternFill = fill as TPatternFill;
			if (patternFill != null) ret = patternFill.FgColor.ToColor(pal);

			TGradientFill gradFill = fill as TGradientFill;
			if (gradFill != null && gradFill.GradientStops != null && gradFill.GradientStops.Length > 0) ret = gradFill.GradientStops[0].Color.ToColor(pal);

			// Only inherited line colours in these contexts are remapped: NFileSizeHigh,
			// ImageIdField and LocalIndex go through Clarify, and YieldBreak goes through Cypher.
			if (ret != TUIColor.Empty)
			{
				switch (context)
				{
					case RootContext.NFileSizeHigh:
					case RootContext.ImageIdField:
					case RootContext.LocalIndex:
						if (inverted) ret = Clarify(ret);
						break;
					case RootContext.YieldBreak:
						if (inverted) ret = Cypher(ret);
						break;
				}
			}
			
			return ret;
		}

		private static TUIColor Clarify(TUIColor c)
		{
			return ApplyOpacity(c, 0.3929, 0.0831, 0.5325);
			
		}

		private static TUIColor Cypher(TUIColor c)
		{
			return ApplyOpacity(c, 0.2657, 0.0052, 0.74);
		}

		/// <summary>
		/// Keeps hue and saturation and maps luminance x to a*x²+b*x+cFix, clamped to 0..1. For
		/// example, with Clarify's coefficients, x=0.5 gives 0.098225+0.04155+0.5325 = 0.672275.
		/// With Cypher's, x=0.5 gives 0.809025. With Clarify, x=1 gives 1.0085, which is clamped to
		/// 1.
		/// </summary>
		private static TUIColor ApplyOpacity(TUIColor c0, double a, double b, double cFix)
		{
			THSLColor c = (THSLColor)c0;
			
			double x = c.Lum;
			double y = a * x * x + b * x + cFix;
			if (y < 0.0) y = 0.0;
			if (y > 1.0) y = 1.0;

			return (TUIColor)new THSLColor(c.Hue, c.Sat, y);
		}

		private TUIPen GetAutomaticSeriesPen(TChartOptions chartOptions, int index, bool setCustomLineBorder, ChartSeriesOptions pOption, int cFormat, bool? xlsxMode)
		{
			// Custom line borders ignore the palette and style and use a black pen one unit wide,
			// scaled by FoundIssues.
			if (setCustomLineBorder) return TUIPen.Create(Colors.Black, 1.0 * FoundIssues);

			// When no options level reported a mode, xlsx is assumed. The width then comes from
			// the style's default series line, converted from EMU.
			bool isXlsx = xlsxMode.HasValue ? xlsxMode.Value : true;
			double lineZoom = 1.0;
			if (isXlsx)
			{
				bool tmp;
				if (pOption != null && pOption.LineOptions != null && pOption.LineOptions.Line != null)
				{
					lineZoom = TShapeLine.DoMiter(BaseCommit, PropertyBase.StatusOnLeave(RootContext.TypeMembers, _style), pOption.LineOptions.Line.LineStyle, true, out tmp).Width.Value / 12700d;
				}
				else
				{
					lineZoom = TShapeLine.DoMiter(BaseCommit, PropertyBase.StatusOnLeave(RootContext.TypeMembers, _style), null, true, out tmp).Width.Value / 12700d;
				}
			}

			// Uses the same pie rule as GetAutomaticBrush: slot 0 for all points unless colours
			// change on each series.
			if (chartOptions.ChangeColorsOnEachSeries || chartOptions.ChartType != TChartType.Pie)
			{
				return SafeGetTypes(BaseCommit, index, isXlsx, lineZoom * FoundIssues, _style, cFormat);
			}
			return SafeGetTypes(BaseCommit, 0, isXlsx, lineZoom * FoundIssues, _style, cFormat);
		}

		/// <summary>
		/// Searches chart item, then multi-series, then plot-area options for a line. The plot-area
		/// level is used only when it is not in XlsxMode. The mode passed on is taken from the
		/// first of these that exists, even if the line is finally resolved at a later level.
		/// </summary>
		internal override TUIPen AssertOutput(TChartOptions chartOptions, ChartSeriesOptions plotAreaOptions, ChartSeriesOptions multiSeriesOptions, ChartSeriesOptions chartItemOptions, int index, bool setCustomLineBorder, int cFormat)
		{
			if (Customers) return TUIPen.Create(Colors.Black, 1.0);

			bool? xlsxMode = null;
			// The context decides the style defaults that SetFields will merge in; custom borders
			// use IsDropped and normal series lines use TypeMembers.
			RootContext srcType = setCustomLineBorder? RootContext.IsDropped: RootContext.TypeMembers;

			if (chartItemOptions != null)
			{
				if (!xlsxMode.HasValue) xlsxMode = chartItemOptions.XlsxMode;
				if (chartItemOptions.LineOptions != null)
				{
					if (WantsToSearchChartItem(chartItemOptions, setCustomLineBorder))
					{
						int penIndex = GetPenIndex(chartItemOptions, index);
						return GetAutomaticSeriesPen(chartOptions, penIndex, setCustomLineBorder, chartItemOptions, cFormat, xlsxMode);
					}
					// An explicit series line is resolved directly. Automatic resolution is
					// allowed only when this is not a custom border.
					return SetFields(chartItemOptions.LineOptions, srcType, !setCustomLineBorder);
				}
			}

			if (multiSeriesOptions != null)
			{
				if (!xlsxMode.HasValue) xlsxMode = multiSeriesOptions.XlsxMode;
				if (multiSeriesOptions.LineOptions == null)
				{
					// An xlsx-mode multi-series entry with no line options means no custom border
					// at all, instead of falling back to the lower levels.
					if (multiSeriesOptions.XlsxMode && setCustomLineBorder) return null;
				}
				else
				{
					if (WantsToSearchChartItem(multiSeriesOptions, setCustomLineBorder))
					{
						int penIndex = GetPenIndex(multiSeriesOptions, index);
						return GetAutomaticSeriesPen(chartOptions, penIndex, setCustomLineBorder, multiSeriesOptions, cFormat, xlsxMode);
					}
					return SetFields(multiSeriesOptions.LineOptions, srcType, !setCustomLineBorder);
				}
			}

			if (plotAreaOptions != null && !plotAreaOptions.XlsxMode)
			{
				if (!xlsxMode.HasValue) xlsxMode = plotAreaOptions.XlsxMode;
				if (plotAreaOptions.LineOptions == null)
				{
					if (plotAreaOptions.XlsxMode && setCustomLineBorder) return null;
				}
				else
				{
					if (WantsToSearchChartItem(plotAreaOptions, setCustomLineBorder))
					{
						int penIndex = GetPenIndex(plotAreaOptions, index);
						return GetAutomaticSeriesPen(chartOptions, penIndex, setCustomLineBorder, plotAreaOptions, cFormat, xlsxMode);
					}
					return SetFields(plotAreaOptions.LineOptions, srcType, !setCustomLineBorder);
				}
			}

			return GetAutomaticSeriesPen(chartOptions, index, setCustomLineBorder, null, cFormat, xlsxMode);
		}

		/// <summary>
		/// Automatic or incomplete lines keep the caller's index so that each series gets its own
		/// colour; a line with an explicit fill uses slot 0.
		/// </summary>
		private static int GetPenIndex(ChartSeriesOptions thisSerieOptions, int index)
		{
			if (thisSerieOptions.LineOptions == null || thisSerieOptions.LineOptions.AutomaticColors || thisSerieOptions.LineOptions.Line == null || thisSerieOptions.LineOptions.Line.LineStyle == null || thisSerieOptions.LineOptions.Line.LineStyle.Fill == null)
			{
				return index;
			}
			return 0;
		}

		/// <summary>
		/// Custom borders never take the automatic pen path. Otherwise it uses the same "automatic
		/// or incomplete line" test as GetPenIndex.
		/// </summary>
		private static bool WantsToSearchChartItem(ChartSeriesOptions thisSerieOptions, bool setCustomLineBorder)
		{
			if (setCustomLineBorder) return false;
			return (thisSerieOptions.LineOptions == null || thisSerieOptions.LineOptions.AutomaticColors || thisSerieOptions.LineOptions.Line == null || thisSerieOptions.LineOptions.Line.LineStyle == null || thisSerieOptions.LineOptions.Line.LineStyle.Fill == null);
		}

		/// <summary>
		/// Frame options always go through SetFields with automatic lines allowed, even when their
		/// LineOptions is null. Without frame options, the pen is the inherited colour (black when
		/// Customers is set), unless that colour is empty.
		/// </summary>
		internal override TUIPen TestDistinctDZ(TChartFrameOptions frameoptions, TUIColor inheritedColor, RootContext context)
		{
			if (frameoptions != null)
			{
				return SetFields(frameoptions.LineOptions, context, true);
			}
			if (inheritedColor == TUIColor.Empty) return null;
			return TUIPen.Create(Customers?Colors.Black:inheritedColor, FoundIssues);
		}

		internal TUIPen DefineMethods(TAxisLineOptions options)
		{
			// && binds tighter than ||, so this is options == null || (MainAxis == null &&
			// !_gridLines). When _gridLines is set and MainAxis is missing, SetFields is called
			// with null and noAutomatic true, which gives the style's automatic axis line.
			if (options == null || options.MainAxis == null && !_gridLines)
			{
				return TUIPen.Create(Colors.Black, 0.25 * FoundIssues);
			}

			return SetFields(options.MainAxis, RootContext.ImageIdField, true);
		}

		/// <summary>
		/// Major gridlines follow the same rule as DefineMethods, using the LocalIndex context.
		/// </summary>
		internal TUIPen GetLastLine(TAxisLineOptions options)
		{
			if (options == null || options.MajorGridLines == null && !_gridLines)
			{
				return TUIPen.Create(Colors.Black, 0.25 * FoundIssues);
			}

			return SetFields(options.MajorGridLines, RootContext.LocalIndex, true);
		}


		/// <summary>
		/// Minor gridlines follow the same rule using the YieldBreak context. Together with the
		/// other two, it gives a black hairline 0.25 wide, scaled by FoundIssues, when there is
		/// nothing to resolve.
		/// </summary>
		internal TUIPen Cancel1(TAxisLineOptions options)
		{
			if (options == null || options.MinorGridLines == null && !_gridLines)
			{
				return TUIPen.Create(Colors.Black, 0.25 * FoundIssues);
			}

			return SetFields(options.MinorGridLines, RootContext.YieldBreak, true);
		}

		/// <summary>
		/// Automatic colours come from the chart style. Otherwise the index is offset by 16 plus
		/// chart3dIndex, wrapped to the palette and made 1-based. For example, with 56 colours,
		/// index 0 gives 16 % 56 + 1 = 17, and index 40 gives 56 % 56 + 1 = 1.
		/// </summary>
		internal static TUIColor DeleteCalendar(ExcelFile workbook, int index, int chart3dIndex, bool isAutomatic, ChartStyle style, int chartFormat)
		{
			if (isAutomatic)
			{
				return PropertyBase.RuleForEach(index, style, chartFormat).ToColor((IFlexCelPalette)workbook);
			}
			else
			{
				index = checked((index + 16 + chart3dIndex) % workbook.ColorPaletteCount + 1);
				return workbook.GetColorPalette(index, Colors.White);
			}
		}

		/// <summary>
		/// For non-automatic colours, each full pass through the palette adds a hatch pattern so
		/// that series stay apart once colours repeat. For example, with 56 colours, index 60 gets
		/// Percent50 and index 120 gets DarkDownwardDiagonal. The colour itself wraps through
		/// DeleteCalendar's modulo.
		/// </summary>
		internal static TUIBrush FindMaster(ExcelFile workbook, int index, bool isAutomatic, ChartStyle style, int chartFormat)
		{
			if (!isAutomatic)
			{
				TUIColor color = workbook.PrintBlackAndWhite ? Colors.Black : DeleteCalendar(workbook, index, 0, isAutomatic, style, chartFormat);
				if (index >= checked(workbook.ColorPaletteCount * 5))
				{
					return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, Colors.White, color);
				}
				if (index >= checked(workbook.ColorPaletteCount * 4))
				{
					return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, Colors.White, color);
				}
				if (index >= checked(workbook.ColorPaletteCount * 3))
				{
					return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, Colors.White, color);
				}
				if (index >= checked(workbook.ColorPaletteCount * 2))
				{
					return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, Colors.White, color);
				}
				if (index >= workbook.ColorPaletteCount)
				{
					return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.White, color);
				}
			}

			// Indexes below the palette size, and all automatic ones, give a solid brush.
			// Black-and-white printing instead uses GetHypothesis on the raw index.
			return workbook.PrintBlackAndWhite ?
				GetHypothesis(index) :
				TUISolidBrush.Create(DeleteCalendar(workbook, index, 0, isAutomatic, style, chartFormat));

		}
	}
}
