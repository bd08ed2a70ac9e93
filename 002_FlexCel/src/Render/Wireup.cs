/*
 * Turns chart fill and line options into the brushes and pens used to paint series, plot-area
 * backgrounds, frames, axes and gridlines. Option objects are searched from most to least
 * specific, usually point, then series-wide, then chart-level, and the first one that sets a value
 * decides. When none does, automatic colors come from the workbook palette or a theme color chosen
 * by series index. Line widths are scaled by the inherited Senders factor, and the inherited
 * GetPointer supplies the workbook. The file also picks default marker shapes and a data-label
 * number format.
 */
using FlexCel.Core;
using FlexCel.Chart;
using System.IO;
using System.IO.Compression;

namespace FlexCel.Render
{
	internal partial class Wireup: SecureModule
	{
		private const double ProfilePhoto = 2.5;
		private const double InnerPal = 5;
		/// <summary>
		/// Chart style passed, together with an EditTextBox value, to MainClass when default fills
		/// and lines are resolved.
		/// </summary>
		private readonly ChartStyle LineStyle = new ChartStyle(2);
		/// <summary>
		/// When false, an axis or gridline that is missing from its options gets a thin black pen;
		/// when true, it gets the merged default line style instead.
		/// </summary>
		private bool IdProperties;
		/// <summary>
		/// Only InputModelOnly is read here, in SendRunnerPage.
		/// </summary>
		private KubernetesSpec BaseSlashUri;
		private const int First = 10000;
		private const double TokenCookieKey = 2.5;
		private const double LpRebootMsg = 1.05;
		/// <summary>
		/// Evaluates to 0.05, since LpRebootMsg is 1.05.
		/// </summary>
		private const double Value2 = LpRebootMsg - 1;
		internal const double AsKeywordRole = 5;
		private const bool Quantity = true;

		public Wireup(DbiDbgHdr debugHeader, ExcelFile xls, TShapeProperties shape, StartOption options, TUIRectangle bounds, TUIRectangle worksheetBounds, double scale, TClippingStyle clipping, bool hiddenRows): base(debugHeader, xls, shape, options, bounds, worksheetBounds, scale, clipping, hiddenRows)
		{
		}

		/// <summary>
		/// Builds the renderer from the settings held by an existing NoOpJob, passed in the same
		/// order as the other constructor's arguments.
		/// </summary>
		public Wireup(NoOpJob baseScript): base(baseScript.FireMethod, baseScript.GetPointer, baseScript.Edges, baseScript.IsEndOfStream, baseScript.OrdinaryUser, baseScript.TheArguments, baseScript.Senders, baseScript.ModeSwitch, baseScript.EnclosingClass)
		{
		}
	
		/// <summary>
		/// Returns the first options object that has PieOptions: the entry at si, then the
		/// series-wide entry at index -1, then opt; returns null if none has them.
		/// </summary>
		private static ChartSeriesOptions ToHexString(ChartSeriesOptions opt, TSeriesOptionsList seriesOptions, int si)
		{
			if (seriesOptions[si] != null && seriesOptions[si].PieOptions != null) return seriesOptions[si];
			if (seriesOptions[-1] != null && seriesOptions[-1].PieOptions != null) return seriesOptions[-1];
			if (opt != null && opt.PieOptions != null) return opt;
			return null;
		}	
	
		/// <summary>
		/// Same precedence as ToHexString, but the test is for MiscOptions.
		/// </summary>
		private static ChartSeriesOptions UpdateFolders(ChartSeriesOptions opt, TSeriesOptionsList seriesOptions, int si)
		{
			if (seriesOptions[si] != null && seriesOptions[si].MiscOptions != null) return seriesOptions[si];
			if (seriesOptions[-1] != null && seriesOptions[-1].MiscOptions != null) return seriesOptions[-1];
			if (opt != null && opt.MiscOptions != null) return opt;
			return null;
		}	

		/// <summary>
		/// When o has fill options, its InvertNegativeValues wins even if false; so is checked only
		/// when o has none.
		/// </summary>
		internal static bool GetDockTarget(ChartSeriesOptions so, ChartSeriesOptions o, bool inv)
		{
			if (!inv) return false;
			if (o != null && o.FillOptions != null) return o.FillOptions.InvertNegativeValues;
			return (so != null && so.FillOptions != null && so.FillOptions.InvertNegativeValues);
		}
	
		internal static bool EndGetResponse(ChartSeriesOptions o)
		{
			return (o != null && o.FillOptions != null && !o.FillOptions.AutomaticColors);
		}

		/// <summary>
		/// Automatic filling forces true when InputModelOnly is set; otherwise the result depends
		/// only on o having line options.
		/// </summary>
		internal bool SendRunnerPage(bool autoFill, ChartSeriesOptions o)
		{
			if (BaseSlashUri.InputModelOnly & autoFill) return true;
			return o != null && o.LineOptions != null;
		}
		internal static bool SourceFor(ChartSeriesOptions o)
		{
			return o != null && o.MarkerOptions != null;
		}

		/// <summary>
		/// Returns null for a transparent area. When moveCanvasOrigin is true, fo must be a
		/// ChartSeriesFillOptions or null, because the direct cast throws for any other type.
		/// </summary>
		private static TUIBrush MakeTreeNode(DbiDbgHdr log, ExcelFile xls, TUIRectangle bounds, ChartFillOptions fo, EditTextBox script, ChartStyle localVariables, bool moveCanvasOrigin)
		{
			TFillStyle fill1;
			bool inverted = false;
			TShapeFill fillShapes = fo == null ? null : fo.Fill;

			// An explicit inverted fill replaces the normal fill, and the brush built from it is
			// later used as is.
			if (moveCanvasOrigin)
			{
				ChartSeriesFillOptions sfo = (ChartSeriesFillOptions)fo;
				if (sfo != null)
				{
					if (sfo.InvertedFill != null)
					{
						fillShapes = sfo.InvertedFill;
						inverted = true;
					}
				}
			}

			if (fo != null && !AddSubscriber(script, fillShapes)) 
			{
				if (fillShapes == null)
				{
					fill1 = null;
				}
				else
				{					
					// A fill of type None, or one without HasFill, means nothing is painted, so no
					// default is substituted.
					if ((fillShapes.FillStyle.FillStyleType != TFillStyleType.None) && fillShapes.HasFill)
					{
						fill1 = fillShapes.GetFill(xls);
					}	
					else 
					{
						return null;
					}
				}
			}
			else 
			{
				// A null fill tells TestAlias to use the style's default fill.
				fill1 = null;
			}

			TUIBrush ret =TestAlias(log, xls, fill1, bounds,script, localVariables, 1, null);
			try
			{
				// With no explicit inverted fill, the inverted brush is derived from the normal
				// one. GetTestFlow clears ret when it hands back that same object, so only a brush
				// it did not reuse is disposed.
				if (moveCanvasOrigin && !inverted)
				{
					TUIBrush inv = GetTestFlow(ref ret);
					if (ret != null) ret.Dispose();
					return inv;
				}
				return ret;
			}
			catch
			{
				// The catch disposes the brush so it does not leak if the inversion throws.
				if (ret != null) ret.Dispose();
				throw;
			}

		}

		/// <summary>
		/// Inverts a brush and takes ownership through ref. Texture and gradient brushes are
		/// returned themselves with ret set to null, and gradients have their blend reversed in
		/// place. A solid brush becomes plain white, and a hatch gets a new copy, so the caller
		/// still owns and disposes the original. Any other brush yields null.
		/// </summary>
		private static TUIBrush GetTestFlow(ref TUIBrush ret)
		{
			if (ret == null) return null;
			if (ret is TUISolidBrush) return Test2x0();
			if (ret is TUITextureBrush)
			{
				TUIBrush r = ret;
				ret = null;
				return r;
			}
			
			TUIHatchBrush hb = ret as TUIHatchBrush;
			if (hb != null) return TUIHatchBrush.Create(hb.HatchStyle, hb.BackgroundColor, hb.ForegroundColor);

			TUILinearGradientBrush lb = ret as TUILinearGradientBrush;
			if (lb != null)
			{
				TUIBrush r = ret;
				ret = null;
				lb.InvertBlend();
				return r;
			}
			TUIPathGradientBrush pb = ret as TUIPathGradientBrush;
			if (pb != null)
			{
				TUIBrush r = ret;
				ret = null;
				pb.InvertBlend();
				return r;
			}
			return null;
		}

		/// <summary>
		/// True only for a missing fill under the CreateHandler script.
		/// </summary>
		private static bool AddSubscriber(EditTextBox script, TShapeFill fill)
		{
			return fill == null && script == EditTextBox.CreateHandler;
		}

		/// <summary>
		/// Creates the brush to paint the plot area. It returns null if the area is to be transparent.
		/// </summary>
		private static TUIBrush TestAlias(DbiDbgHdr brushBounds, ExcelFile xls, TFillStyle fill, TUIRectangle uiShapeBounds, EditTextBox invertShape, ChartStyle paintSeriesLegendKey, double paintBlotBackground, TShapeProperties shapePr)
		{
			bool b;
			// Merges the given fill with the defaults for this script and style; a null result
			// means the area is transparent.
			TFillStyle ret = TShapeFill.AddAzureAd(xls, MainClass.IsSaneTest(invertShape,paintSeriesLegendKey), fill,  out b);
			if (ret ==null) return null;
			return NoOpJob.MoveViewUp(uiShapeBounds, brushBounds, xls, ret, paintBlotBackground, shapePr);
		}

		/// <summary>
		/// seriesIndex chooses the palette slot, and invertNegative is passed as CreateChannel's
		/// theme-versus-palette switch.
		/// </summary>
		private static TUIBrush ContainsItem(ExcelFile xls, TChartOptions opt, int seriesIndex, bool invertNegative, ChartStyle localVariables, int options)
		{
			if (opt.ChangeColorsOnEachSeries || opt.ChartType != TChartType.Pie) return CreateChannel(xls, seriesIndex, invertNegative, localVariables, options);
			//All points in the same series for pies have the exact same colors settings, no matter what is specified in the point fill options.
			return CreateChannel(xls, 0, invertNegative, localVariables, options);
		}


		internal static TUIBrush TwoPartial(DbiDbgHdr plotBrush, ExcelFile xls, TUIRectangle uiPlotBounds, TChartOptions topts, ChartSeriesOptions so, ChartSeriesOptions sto, ChartSeriesOptions o3, int seriesIndex, ChartStyle localVariables, int options)
		{
			return GetMappers(plotBrush, xls, uiPlotBounds, topts, so, sto, o3, seriesIndex, localVariables, options, false);
		}
		
		/// <summary>
		/// The first of o3, sto and so that has fill options decides. With automatic colors, the
		/// moveCanvasOrigin variant is plain white and the normal one comes from the automatic
		/// palette. An explicit fill goes through MakeTreeNode.
		/// </summary>
		internal static TUIBrush GetMappers(DbiDbgHdr plotBrush, ExcelFile xls, TUIRectangle uiPlotBounds, TChartOptions topts, ChartSeriesOptions so, ChartSeriesOptions sto, ChartSeriesOptions o3, int seriesIndex, ChartStyle localVariables, int options, bool moveCanvasOrigin)
		{
			if (o3 != null && o3.FillOptions != null)
			{	
				if (o3.FillOptions.AutomaticColors) 
				{
					if (moveCanvasOrigin) return Test2x0();
					return ContainsItem(xls, topts, seriesIndex, o3.XlsxMode, localVariables, options);
				}
				return MakeTreeNode(plotBrush, xls, uiPlotBounds, o3.FillOptions, EditTextBox.Intensity, localVariables, moveCanvasOrigin);
			}
			else if (sto != null && sto.FillOptions != null)
			{
				if (sto.FillOptions.AutomaticColors)
				{
					if (moveCanvasOrigin) return Test2x0();
					return ContainsItem(xls, topts, seriesIndex, sto.XlsxMode, localVariables, options);
				}
				return MakeTreeNode(plotBrush, xls, uiPlotBounds, sto.FillOptions, EditTextBox.Intensity, localVariables, moveCanvasOrigin);
			}
			else if (so != null && so.FillOptions != null)
			{
				if (so.FillOptions.AutomaticColors)
				{
					if (moveCanvasOrigin) return Test2x0();
					return ContainsItem(xls, topts, seriesIndex, so.XlsxMode, localVariables, options);
				}
				return MakeTreeNode(plotBrush, xls, uiPlotBounds, so.FillOptions, EditTextBox.Intensity, localVariables, moveCanvasOrigin);
			}
			else 
			{
				if (moveCanvasOrigin) return Test2x0();

				// No level has fill options, so the automatic brush uses the XlsxMode picked by
				// ProcessObject.
				bool invert = ProcessObject(so, sto, o3);
				return ContainsItem(xls, topts, seriesIndex, invert, localVariables, options);
			}
		}
		private static TUIBrush Test2x0()
		{
			return TUISolidBrush.Create(Colors.White);
		}
		/// <summary>
		/// Later assignments override earlier ones, so the precedence is o3, then sto, then so;
		/// true when all three are null.
		/// </summary>
		private static bool ProcessObject(ChartSeriesOptions so, ChartSeriesOptions sto, ChartSeriesOptions o3)
		{
			bool invert = true;
			if (so != null) invert = so.XlsxMode;
			if (sto != null) invert = sto.XlsxMode;
			if (o3 != null) invert = o3.XlsxMode;
			return invert;
		}
		/// <summary>
		/// Returns true as soon as any series-wide or chart-level series option has XlsxMode. It
		/// returns false if such options exist but none has the flag, and true if there are none at
		/// all.
		/// </summary>
		private static bool AddPrefix(TChartOptions[] opts, ChartSeries[] series)
		{
			bool optOk = false;
			for (int i = 0; i < series.Length; i++)
			{
				if (series[i].Options[-1] != null)
				{
					if (series[i].Options[-1].XlsxMode) return true;
					optOk = true;
				}
			}
			for (int i = 0; i < opts.Length; i++)
			{
				if (opts[i].SeriesOptions != null)
				{
					if (opts[i].SeriesOptions.XlsxMode) return true;
					optOk = true;
				}
			}
			return !optOk;
		}
		internal override TUIBrush TestMySql51(DbiDbgHdr plotArea, ExcelFile xls, TUIRectangle uiBackgroundBounds, TChartFrameOptions framePr, TUIColor defaultColor, EditTextBox script)
		{
			// Frame options with a fill, or in XlsxMode, go through MakeTreeNode. A null fill
			// there is resolved from the defaults.
			if (framePr != null && (framePr.FillOptions != null || framePr.XlsxMode)) return MakeTreeNode(plotArea, xls, uiBackgroundBounds, framePr.FillOptions, script, LineStyle, false);
			// An empty default color means no background brush, so the area stays transparent.
			if (defaultColor == TUIColor.Empty) return null;
			return TUISolidBrush.Create(defaultColor);
		}

		internal override TUIPen TestQueryNin(ChartLineOptions cl, EditTextBox script, bool moveCanvasOrigin)
		{
			// A missing line gives no pen unless moveCanvasOrigin asks for the default line style.
			if (cl == null || cl.Line == null) if (!moveCanvasOrigin) return null;
			return BoxArg(this.GetPointer, cl, script, LineStyle, moveCanvasOrigin, Senders);
		}
		
		
		/// <summary>
		/// Returns null when the line is hidden, has no fill or has no width. The pen width is
		/// Width / 12700 * nowAt; for example, a width of 25400 with nowAt 1 gives 2.
		/// </summary>
		private static TUIPen BoxArg(ExcelFile xls,  ChartLineOptions cl, EditTextBox script, ChartStyle localVariables, bool moveCanvasOrigin, double nowAt)
		{
			TLineStyle style = null;
			if (cl != null && cl.Line != null) 
			{
				// An explicit line with HasLine false means no line, even when defaults are
				// requested.
				if (!cl.Line.HasLine) return null; 
				style = cl.Line.LineStyle;
			}
			if (style == null && !moveCanvasOrigin) return null;

			bool ignored;
			// The out flag stored in ignored is later passed to IsPluginLoaded as its
			// luminance-adjustment switch.
			TLineStyle def = TShapeLine.SetSave(xls, MainClass.Complete1(script,localVariables), style, moveCanvasOrigin, out ignored);

			if (def == null || def.Fill == null || (def.Fill is TNoFill)) return null;
			if (!def.Width.HasValue) return null;

			TUIPen pen = TUIPen.Create(IsPluginLoaded(def.Fill, xls, script, ignored), def.Width.Value/12700.0*nowAt);
			if (pen == null) return null;
		
			if (def.Dashing != null) pen.DashStyle = NoOpJob.DetectAXFormat(def.Dashing.Value);

			// For the scripts GetWebRoot accepts, cap and join come only from the explicit style,
			// with a round cap by default. For others, they come from the merged style, with a
			// flat cap by default.
			TLineStyle cpStyle = GetWebRoot(script)? style: def;
		
			if (cpStyle != null && cpStyle.LineCap.HasValue) pen.LineCap = cpStyle.LineCap.Value;
			else pen.LineCap = GetWebRoot(script)? TLineCap.Round: TLineCap.Flat;

			if (cpStyle != null && cpStyle.Join.HasValue) pen.LineJoin = cpStyle.Join.Value;
			else pen.LineJoin = TLineJoin.Round;

			if (def.MiterLim.HasValue) pen.MiterLimit = def.MiterLim.Value;

			// Keeps the scale factor on the pen alongside the already scaled width.
			pen.Zoom100 = nowAt;

			if (def.HeadArrow.HasValue) pen.HeadArrow = def.HeadArrow.Value;
			if (def.TailArrow.HasValue) pen.TailArrow = def.TailArrow.Value;
			return pen;
		}

		/// <summary>
		/// True for the WriteRoles, PftNegative and Intensity scripts.
		/// </summary>
		private static bool GetWebRoot(EditTextBox function)
		{
			switch (function)
			{
				case EditTextBox.WriteRoles:
				case EditTextBox.PftNegative:
				case EditTextBox.Intensity:
					return true;
			
				default:
					return false;
			}
		}


		/// <summary>
		/// Gets the corrected color for the line. Returns empty if no line was found.
		/// </summary>
		private static TUIColor IsPluginLoaded(TFillStyle returnName, IFlexCelPalette xls, EditTextBox function, bool moveCanvasOrigin)
		{
			// The color is the solid color, the pattern foreground or the first gradient stop; any
			// other fill leaves it empty.
			TUIColor inner = TUIColor.Empty;
			TSolidFill sf = returnName as TSolidFill;
			if (sf != null) inner = sf.Color.ToColor(xls);
			else 
			{
				TPatternFill pf = returnName as TPatternFill;
				if (pf != null)	inner = pf.FgColor.ToColor(xls);
				else 
				{
					TGradientFill gf = returnName as TGradientFill;
					if (gf != null && gf.GradientStops != null && gf.GradientStops.Length > 0) inner = gf.GradientStops[0].Color.ToColor(xls);
				}
			}

			if (inner != TUIColor.Empty)
			{
				// The main axis (Separators), major gridlines (WriteObjectID) and CreateHandler
				// share one luminance curve, and minor gridlines (Notice) use another. Both apply
				// only when the flag is set.
				switch (function)
				{
					case EditTextBox.CreateHandler:
					case EditTextBox.Separators:
					case EditTextBox.WriteObjectID:
						if (moveCanvasOrigin)
						{
							inner = SetCondition(inner);
						}

						break;
				
					case EditTextBox.Notice:
						if (moveCanvasOrigin)
						{
							inner = NumberTest(inner);
						}
						break;
				}
			}

			return inner;
		}

		private static TUIColor SetCondition(TUIColor c)
		{
			return HandleWShown(c, 0.3929, 0.0831, 0.5325);
		}

		private static TUIColor NumberTest(TUIColor c)
		{
			return HandleWShown(c, 0.2657, 0.0052, 0.74);
		}

		/// <summary>
		/// Keeps hue and saturation and replaces luminance with a quadratic in the old luminance,
		/// clamped to 0..1. With SetCondition's coefficients, a luminance of 0.5 gives 0.0982 +
		/// 0.0416 + 0.5325 = 0.6723, and a luminance of 1 gives 1.0085, which is clamped to 1.
		/// </summary>
		private static TUIColor HandleWShown(TUIColor c, double ShadowSize, double Reduce, double HardwareId)
		{
			THSLColor f = (THSLColor)c;
			double lum = f.Lum;
			double m = ShadowSize * lum * lum + Reduce * lum + HardwareId;
			if (m < 0) m = 0;
			if (m > 1) m = 1;
			return new THSLColor(f.Hue, f.Sat, m);
		}
		/// <summary>
		/// Builds an automatic series pen; callers pass isNegative as useLnRef. When aliased is
		/// null, hasOwnPen is true, and the width comes from the default line style merged with the
		/// series' own style. Otherwise the width is 1 * Senders.
		/// </summary>
		private TUIPen ProviderTest(TChartOptions opt, int colorIndex, bool useLnRef, ChartSeriesOptions so, int options, bool? aliased)
		{
			// Negative series always get a black pen of width Senders.
			if (useLnRef)
			{
				return TUIPen.Create(Colors.Black, 1 * Senders);
			}

			bool hasOwnPen = aliased.HasValue? aliased.Value: true;

			double pixelScale = 1;
			if (hasOwnPen)
			{
				bool ignored;
				if (so != null && so.LineOptions != null && so.LineOptions.Line != null) pixelScale = TShapeLine.SetSave(this.GetPointer, MainClass.Complete1(EditTextBox.Intensity, LineStyle), so.LineOptions.Line.LineStyle, true, out ignored).Width.Value / 12700.0;
				else pixelScale = TShapeLine.SetSave(this.GetPointer, MainClass.Complete1(EditTextBox.Intensity, LineStyle), null,true, out ignored).Width.Value / 12700.0;
			}
			
			if (opt.ChangeColorsOnEachSeries || opt.ChartType != TChartType.Pie) return Inverse(this.GetPointer, colorIndex, hasOwnPen, pixelScale * Senders, LineStyle, options);
			//All points in the same series for pies have the exact same colors settings, no matter what is specified in the point fill options.
			return Inverse(this.GetPointer, 0, hasOwnPen, pixelScale * Senders, LineStyle, options);
		}


		/// <summary>
		/// The options are checked in the order sto, si, so, and so is skipped in XlsxMode. The
		/// first non-null one fixes aliased from its XlsxMode. Automatic or incomplete lines go to
		/// ProviderTest, and explicit lines go to TestQueryNin.
		/// </summary>
		internal override TUIPen OnClear(TChartOptions opt, ChartSeriesOptions so, ChartSeriesOptions si, ChartSeriesOptions sto, int colorIndex, bool isNegative, int options)
		{
			bool? aliased = null;
			EditTextBox myScript =  isNegative? EditTextBox.PftNegative: EditTextBox.Intensity;


			if (sto != null)
			{				
				if (!aliased.HasValue) aliased = sto.XlsxMode;
				if (sto.LineOptions != null)
				{
					if (GetByInput(sto, isNegative)) return ProviderTest(opt , CreateTest(sto, colorIndex),isNegative, sto, options, aliased);
					// Defaults are requested only for non-negative pens, so a negative series
					// without an explicit line gets no pen.
					return TestQueryNin(sto.LineOptions, myScript, !isNegative);
				}
			}

			if (si != null)
			{
				if (!aliased.HasValue) aliased = si.XlsxMode;
				if (si.LineOptions != null)
				{
					if (GetByInput(si, isNegative)) return ProviderTest(opt , CreateTest(si, colorIndex),isNegative, si, options, aliased);
					return TestQueryNin(si.LineOptions, myScript, !isNegative);
				}
				else if (si.XlsxMode && isNegative) return null;
			}

			if (so != null && !so.XlsxMode)
			{				
				if (!aliased.HasValue) aliased = so.XlsxMode;
				if (so.LineOptions != null)
				{
					if (GetByInput(so, isNegative)) return ProviderTest(opt, CreateTest(so, colorIndex), isNegative, so, options, aliased);
					return TestQueryNin(so.LineOptions, myScript, !isNegative);
				}
				else if (so.XlsxMode && isNegative) return null;
			}

			// No level had line options, so an automatic pen is built from the unchanged color
			// index.
			return ProviderTest(opt, colorIndex, isNegative, null, options, aliased);
		}

		/// <summary>
		/// Explicit non-automatic line colors pin the color index to 0; otherwise the given index
		/// is kept.
		/// </summary>
		private int CreateTest(ChartSeriesOptions o, int optionFlags)
		{
			if (o.LineOptions != null && !o.LineOptions.AutomaticColors) return 0;
			return optionFlags;
		}

		/// <summary>
		/// True when an automatic pen is needed: no line options, automatic colors, or a missing
		/// line, style or fill. Always false for negative pens.
		/// </summary>
		private static bool GetByInput(ChartSeriesOptions o, bool itemIdReprompt)
		{
			if (itemIdReprompt) return false;
			return o.LineOptions == null || o.LineOptions.AutomaticColors || o.LineOptions.Line == null || o.LineOptions.Line.LineStyle == null || o.LineOptions.Line.LineStyle.Fill == null;
		}

		internal override TUIPen ToLines(TChartFrameOptions framePr, TUIColor defaultColor, EditTextBox script)
		{
			// With frame options, a missing line still gets the default frame pen because defaults
			// are requested.
			if (framePr != null) return TestQueryNin(framePr.LineOptions, script, true);
			if (defaultColor == TUIColor.Empty) return null;

			return TUIPen.Create(defaultColor, Senders);
		}
		

		internal TUIPen EqualsNullSafe(TAxisLineOptions lineOptions)
		{
			// Missing options, or a missing main-axis line while IdProperties is false, give a
			// black pen of 0.25 * Senders.
			if (lineOptions == null || (lineOptions.MainAxis == null && !IdProperties)) return TUIPen.Create(Colors.Black, 0.25 * Senders);
			return TestQueryNin(lineOptions.MainAxis, EditTextBox.Separators, true);
		}


		internal TUIPen FindKey(TAxisLineOptions lineOptions)
		{
			if (lineOptions == null || (lineOptions.MajorGridLines == null && !IdProperties)) return TUIPen.Create(Colors.Black, 0.25 * Senders);
			return TestQueryNin(lineOptions.MajorGridLines, EditTextBox.WriteObjectID, true);
		}

		internal TUIPen OnPostVisiting(TAxisLineOptions lineOptions)
		{
			if (lineOptions == null || (lineOptions.MinorGridLines == null && !IdProperties)) return TUIPen.Create(Colors.Black, 0.25 * Senders);
			return TestQueryNin(lineOptions.MinorGridLines, EditTextBox.Notice, true);
		}

		/// <summary>
		/// Theme colors ignore offset. Palette slots wrap and are 1-based: with 56 colors, index 0
		/// and offset 0 give slot 17, offset 8 gives slot 25, and index 40 gives slot 1.
		/// </summary>
		internal static TUIColor AddServer(ExcelFile xls, int index, int offset, bool useLnRef, ChartStyle localVariables, int options)
		{
			if (useLnRef) return MainClass.InvocableRule2(index, localVariables, options).ToColor(xls);
			
			index = (index + 16 + offset) % xls.ColorPaletteCount + 1;
			return  xls.GetColorPalette(index, Colors.White);
		}

		internal static TUIBrush CreateChannel(ExcelFile xls, int index, bool invertNegative, ChartStyle localVariables, int options)
		{
			// On the palette path, indexes past each full palette cycle get a white-backed hatch
			// in the palette color. With 56 colors, index 60 gets Percent50 and index 280 or more
			// gets SmallCheckerBoard.
			if (!invertNegative)
			{
				if (index >= xls.ColorPaletteCount * 5) return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, Colors.White, AddServer(xls, index, 0, invertNegative, localVariables, options));
				if (index >= xls.ColorPaletteCount * 4) return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, Colors.White, AddServer(xls, index, 0, invertNegative, localVariables, options));
				if (index >= xls.ColorPaletteCount * 3) return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, Colors.White, AddServer(xls, index, 0, invertNegative, localVariables, options));
				if (index >= xls.ColorPaletteCount* 2) return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, Colors.White, AddServer(xls, index, 0, invertNegative, localVariables, options));
				if (index >= xls.ColorPaletteCount) return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.White, AddServer(xls, index, 0, invertNegative, localVariables, options));
			}
			return TUISolidBrush.Create(AddServer(xls, index, 0, invertNegative, localVariables, options));
		}

		internal static TUIPen Inverse(ExcelFile xls, int index, bool useLnRef, double lineWidth, ChartStyle localVariables, int options)
		{
			// Offset 8 keeps a series line from sharing the palette slot of the fill with the same
			// index.
			TUIPen pen = TUIPen.Create(AddServer(xls, index, 8, useLnRef, localVariables, options), lineWidth);
			pen.LineCap = TLineCap.Round;
			pen.LineJoin = TLineJoin.Round;

			return pen;
		}

		/// <summary>
		/// Cycles through nine marker shapes by index, so 10 gives Square. Negative indexes give a
		/// negative remainder in C# and fall to StandardDeviation.
		/// </summary>
		internal static TChartMarkerType ParseTypeName(int encrypted)
		{
			switch(encrypted % 9)
			{
				case 0:
					return TChartMarkerType.Diamond;
				case 1:
					return TChartMarkerType.Square;
				case 2:
					return TChartMarkerType.Triangle;
				case 3:
					return TChartMarkerType.X;
				case 4:
					return TChartMarkerType.Star;
				case 5:
					return TChartMarkerType.Circle;
				case 6:
					return TChartMarkerType.Plus;
				case 7:
					return TChartMarkerType.DowJones;
				default:
					return TChartMarkerType.StandardDeviation;
			}
		}
		/// <summary>
		/// False only for X, Star and Plus.
		/// </summary>
		internal static bool IsActive(TChartMarkerType markerType)
		{
			switch(markerType)
			{					
				case TChartMarkerType.X:
				case TChartMarkerType.Star:
				case TChartMarkerType.Plus:
					return false;

				default:
					return true;
			}
		}

		internal static string UsesVariable(string str, string numberFormatPreset, StubAdapter standardFormats, bool isDatetimeFormat)
		{
			string numFormatStr = str;

			// When this flag is set, the preset is not substituted for a missing format.
			// standardFormats is known to be non-null whenever the switch below runs.
			bool isPercentage = standardFormats != null && (standardFormats.DelegateRemove || standardFormats.Resource2);
			if (numFormatStr == null && !isPercentage) numFormatStr = numberFormatPreset;

			bool isDatetime = (standardFormats != null && !standardFormats.IListOfT && isDatetimeFormat);
			// A date format is chosen only when the flag is set, the datetime condition is false
			// and no format string is available.
			if (!isPercentage || isDatetime || !string.IsNullOrEmpty(numFormatStr)) return numFormatStr;

			switch (standardFormats.StandardValues)
			{
				case TDateUnits.Months:
					return "mmm-yy";
				case TDateUnits.Years:
					return "yyyy";
				default:
					return TFlxNumberFormat.RegionalDateString;
			}
		}

	}//class
}
