/*
 * Turns chart formatting options into the brushes and pens the chart renderer draws with. Fill and
 * line settings are looked up in a fixed order of precedence: usually the per-series entry, then
 * the entry at index -1 or a chart-group default, then the first-series options. Each explicit
 * setting is merged with a default from TChartStyleTables, picked by a TChartStyleEntry for that
 * chart part. Brushes go through AsDelete, which swaps in grays for black-and-white printing, and
 * then through onMemberChange and AppendTo. Pens go through ToBytes into getList, while automatic
 * colors come from the series index by way of the palette helpers.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Render 
{
	internal partial class RatioOps : ParentType
	{
        private const double LabelSpacing = 2.5;
        private const double TickSize = 5d;
        private const int MaxSteps = 10000;
        private const double TitleSpacing = 2.5;
        private const double ExpandFactor = 1.05;
        /// <summary>
        /// Holds only the fractional part of the expansion factor: 1.05 - 1 = 0.05.
        /// </summary>
        private const double ExpandMargin = ExpandFactor - 1;
        internal const double DefaultGap = 5d;
        private const bool DefaultEnabled = true;

        /// <summary>
        /// When true, the axis pen methods resolve a missing axis line through the style tables
        /// instead of falling back to a thin black pen.
        /// </summary>
        private bool drawValueLabel;
        private ErrorNode layoutNode;
        /// <summary>
        /// The style passed to TChartStyleTables by every instance pen and frame-brush lookup in
        /// this class.
        /// </summary>
        private ChartStyle nativePlotStyle = new ChartStyle(2);

        #region Static methods

        /// <summary>
        /// Finds the first options that carry PieOptions. It checks the entry at index, then the
        /// entry at -1, then seriesOptions0, and returns null when none of them has any.
        /// </summary>
        private static ChartSeriesOptions IsVoid(ChartSeriesOptions seriesOptions0, TSeriesOptionsList seriesOptionsList, int index)
        {
            ChartSeriesOptions opt = seriesOptionsList[index];
            if (opt != null && opt.PieOptions != null) return opt;

            ChartSeriesOptions defseriesOptions0 = seriesOptionsList[-1];
            if (defseriesOptions0 != null && defseriesOptions0.PieOptions != null) return defseriesOptions0;

            if (seriesOptions0 != null && seriesOptions0.PieOptions != null) return seriesOptions0;
   
            return null;
        }

        /// <summary>
        /// Searches in the same order as IsVoid (index, then -1, then seriesOptions0), but accepts
        /// the first entry whose MiscOptions is set.
        /// </summary>
        public static ChartSeriesOptions AsQueryable(ChartSeriesOptions seriesOptions0, TSeriesOptionsList seriesOptionsList, int index)
        {
            ChartSeriesOptions opt = seriesOptionsList[index];
            if (opt != null && opt.MiscOptions != null) return opt;

            ChartSeriesOptions defseriesOptions0 = seriesOptionsList[-1];
            if (defseriesOptions0 != null && defseriesOptions0.MiscOptions != null) return defseriesOptions0;

            if (seriesOptions0 != null && seriesOptions0.MiscOptions != null) return seriesOptions0;

            return null;
        }

        /// <summary>
        /// Tells whether negative values get an inverted fill. This is always false unless
        /// IsUpperOverFillSeries is set. If opt has FillOptions, its flag wins even when false, and
        /// the default options are consulted only when opt has none.
        /// </summary>
        internal static bool CompileLayout(ChartSeriesOptions defseriesOptions, ChartSeriesOptions opt, bool IsUpperOverFillSeries)
        {
            if (!IsUpperOverFillSeries) return false;

            if (opt != null && opt.FillOptions != null)
                return opt.FillOptions.InvertNegativeValues;

            return (defseriesOptions != null && defseriesOptions.FillOptions != null && defseriesOptions.FillOptions.InvertNegativeValues);
        }

        /// <summary>
        /// True only when explicit fill options exist and do not ask for automatic colors.
        /// </summary>
        internal static bool ProcessType(ChartSeriesOptions newOptions) 
        {
            return (newOptions != null && newOptions.FillOptions != null && !newOptions.FillOptions.AutomaticColors);
        }

        #endregion

        #region Ctor
        public RatioOps(IFlxGraphics universalGraphics, ExcelFile workbook, TShapeProperties shapeProperties, SparkleLogger tryTwoDigitYearAsync, TUIRectangle displayRectangle, TUIRectangle graphBoundingRect, double adjust, TClippingStyle clip, bool measureThinLines, bool isDoseResponse, bool roundPies)

            : base(universalGraphics, workbook, shapeProperties, tryTwoDigitYearAsync, displayRectangle, graphBoundingRect, adjust, clip, measureThinLines, isDoseResponse, roundPies)
        {
        }

        /// <summary>
        /// Builds an instance that reuses every rendering setting of an existing UserError, passed
        /// to the base in the same order as the other constructor.
        /// </summary>
        public RatioOps(UserError source)

            : base(source.Archive, source.SeqNoComparer, source.NullLogger, source.RunUpgrade, source.DbLock, source.AddressOfRole, source.NavPage3, source.Modulo, source.BreakTargets, source.HTRIGHT, source.GlobalMembers)
        {
        }

        #endregion

        /// <summary>
        /// Line formatting applies either when the layout node's FindStore flag and datumAxis0 are
        /// both set, or when the series has its own LineOptions.
        /// </summary>
        internal bool IsSaneTest(bool datumAxis0, ChartSeriesOptions seriesOptions1)
        {
            if (layoutNode.FindStore && datumAxis0) return true;

            return (seriesOptions1 != null && seriesOptions1.LineOptions != null);
        }

        /// <summary>
        /// True when the series carries marker options of its own.
        /// </summary>
        internal static bool OnCreating(ChartSeriesOptions options) 
        {
            return (options != null && options.MarkerOptions != null);
        }
    
        #region Brushes
		/// <summary>
		/// Only black-and-white printing of a solid fill is handled here. A theme color is mapped
		/// through NodeEnd by its theme index, and an RGB color becomes a gray with standard luma
		/// weights 0.299, 0.587 and 0.114. Every other fill type or color type falls through to the
		/// normal color path.
		/// </summary>
		private static TUIBrush AsDelete(IFlxGraphics graphics, ExcelFile xls, TUIRectangle rect, ChartFillOptions ChartFillOptions, TChartStyleEntry bringIt, ChartStyle ChartStyle, bool IsUpperOverFillSeries)
		{
			if (xls.PrintBlackAndWhite) 
			{	
				// With no fill, or a fill switched off, nothing is painted, so a null brush is
				// returned.
				if (ChartFillOptions == null || ChartFillOptions.Fill == null || !ChartFillOptions.Fill.HasFill) return null;

				TFillStyle FillStyle = ChartFillOptions.Fill.GetFill(xls);

        		if (FillStyle == null) return null;

        		switch(FillStyle.FillStyleType)
        		{
					case TFillStyleType.NoFill:
						return null;

					case TFillStyleType.Solid:
						TSolidFill FillSolid = FillStyle as TSolidFill;
						if (FillSolid == null) return null;

						TDrawingColor color = FillSolid.Color;
				        if (color.ColorType == TDrawingColorType.Theme)
				        {
				            if (color.Theme == TThemeColor.None) return null;
				            return NodeEnd((int)color.Theme);
				        }
				        else if (color.ColorType == TDrawingColorType.RGB)
				        {
				            TUIColor rgbColor = color.ToColor(xls);
							// The weighted channel sum is scaled by 255 and rounded, and the same
							// level is used for red, green and blue.
							int l = (int)Math.Round((0.299 * rgbColor.Rd() + 0.587 * rgbColor.Gd() + 0.114 * rgbColor.Bd())*255);
				            return TUISolidBrush.Create(TUIColor.FromArgb(l, l, l));
				        }
						else break;
				}
			}

            return onMemberChange(graphics, xls, rect, ChartFillOptions, bringIt, ChartStyle, IsUpperOverFillSeries);
		}

        /// <summary>
        /// Builds the brush for a fill and, when IsUpperOverFillSeries asks for it, returns the
        /// fill used for negative values instead. An explicit InvertedFill is used as is, and
        /// DoNotDispose records that no inversion is needed. Without one, the normal brush is built
        /// and then inverted by getBrush.
        /// </summary>
        private static TUIBrush onMemberChange(IFlxGraphics graphics, ExcelFile xls, TUIRectangle rect, ChartFillOptions ChartFillOptions, TChartStyleEntry bringIt, ChartStyle ChartStyle, bool IsUpperOverFillSeries)
        {
            TFillStyle FillStyle;
            bool DoNotDispose = false;
            TShapeFill shapeFill = ChartFillOptions == null? null : ChartFillOptions.Fill;

            if (IsUpperOverFillSeries)
            {
                ChartSeriesFillOptions SeriesFillOptions = ChartFillOptions as ChartSeriesFillOptions;
                if (SeriesFillOptions != null && SeriesFillOptions.InvertedFill != null)
                {
                    shapeFill = SeriesFillOptions.InvertedFill;
                    DoNotDispose = true;
                }
            }

            // When there is no explicit fill and the style entry is SkillMode, FillStyle stays
            // null so that AppendTo uses only the style-table default.
            if (ChartFillOptions == null || TestSerialize1(bringIt, shapeFill)) FillStyle = null;
            else if (shapeFill == null) FillStyle = null;
            else
            {
                // An explicit fill that is NoFill or has no fill returns null at once, without any
                // default being applied.
                if (shapeFill.FillStyle.FillStyleType == TFillStyleType.NoFill || !shapeFill.HasFill)
                    return null;

                FillStyle = shapeFill.GetFill(xls);
            }

            TUIBrush bruch = AppendTo(graphics, xls, FillStyle, rect, bringIt, ChartStyle, 1.0, null);
            try
            {
                // The inverted brush may be a new object or the original one. getBrush nulls bruch
                // when it hands the original back, so the Dispose call here frees only a brush
                // that is no longer returned.
                if (IsUpperOverFillSeries && !DoNotDispose)
                {
                    TUIBrush inverted = getBrush(ref bruch);
                    if (bruch != null) bruch.Dispose();
                    return inverted;
                }
                return bruch;
            }
            catch
            {
                // On any failure the brush built here is disposed before the exception is
                // rethrown, so it does not leak.
                if (bruch != null) bruch.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Derives a negative-value brush from an existing one. A solid brush becomes white with
        /// the same alpha, and a hatch swaps its foreground and background into a new brush.
        /// Texture and gradient brushes are handed back themselves, with gradients getting an
        /// inverted blend, and bruch is set to null so the caller will not dispose them. Any other
        /// brush type gives null.
        /// </summary>
        private static TUIBrush getBrush(ref TUIBrush bruch)
        {
            if (bruch == null) return null;
            TUISolidBrush sol;
            if (FlxUtils.IsType<TUISolidBrush>(bruch, out sol)) 
            {
                return SpreadSregToAX(sol.Color.A);
            }

            if (bruch is TUITextureBrush) 
            {
                var ret = bruch;
                bruch = null;
                return ret;
            }

            TUIHatchBrush hat;

            if (FlxUtils.IsType<TUIHatchBrush>(bruch, out hat))
            {
                return TUIHatchBrush.Create(hat.HatchStyle, hat.BackgroundColor, hat.ForegroundColor);
            }

            TUILinearGradientBrush linGradBru;

            if (FlxUtils.IsType<TUILinearGradientBrush>(bruch, out linGradBru))
            {
                var ret = bruch;
                bruch = null;
                linGradBru.InvertBlend();
                return ret;
            }

            TUIPathGradientBrush pathGradBru = bruch as TUIPathGradientBrush;
            if (pathGradBru != null)
            {
                var ret = bruch;
                bruch = null;
                pathGradBru.InvertBlend();
                return ret;
            }

            return null;
        }

        private static bool TestSerialize1(TChartStyleEntry NotifyChange, TShapeFill Rating)
        {
            // True only when no explicit fill exists and the entry is SkillMode.
            return Rating == null && NotifyChange == TChartStyleEntry.SkillMode;
        }

        /// <summary>
        /// A pie chart that does not vary colors per point always uses color index 0, so every
        /// slice gets the same automatic color. Otherwise pieValue picks the color.
        /// </summary>
        private static TUIBrush AsByteArray(ExcelFile xls, TChartOptions opts, int pieValue, bool ChangeColorsOnEachSeries, ChartStyle base3DStyle, int index)
		{
			if (!opts.ChangeColorsOnEachSeries && opts.ChartType == TChartType.Pie)
			{
                return EmitSideEffect(xls, 0, ChangeColorsOnEachSeries, base3DStyle, index);
			}
			else
			{
                return EmitSideEffect(xls, pieValue, ChangeColorsOnEachSeries, base3DStyle, index);
			}
		}

        #endregion

        /// <summary>
        /// Fill lookup with no inversion: GetModuleList with doAllLegends false.
        /// </summary>
        internal static TUIBrush IsReferencedBy(IFlxGraphics graphics, ExcelFile xls, TUIRectangle rect, TChartOptions opts, ChartSeriesOptions seriesOptions0, ChartSeriesOptions defseriesOptions0, ChartSeriesOptions seriesOptions, int pieValue, ChartStyle base3DStyle, int index)
        {
            return GetModuleList(graphics, xls, rect, opts, seriesOptions0, defseriesOptions0, seriesOptions, pieValue, base3DStyle, index, false);
        }

        /// <summary>
        /// Precedence is seriesOptions, then defseriesOptions0, then seriesOptions0, and the first
        /// one that has FillOptions decides. Automatic colors go to the palette path and explicit
        /// fills go to AsDelete. When doAllLegends is true, automatic fills become opaque white and
        /// explicit fills are built inverted, because the flag is passed on as
        /// IsUpperOverFillSeries.
        /// </summary>
        internal static TUIBrush GetModuleList(IFlxGraphics graphics, ExcelFile xls, TUIRectangle rect, TChartOptions opts, ChartSeriesOptions seriesOptions0, ChartSeriesOptions defseriesOptions0, ChartSeriesOptions seriesOptions, int pieValue, ChartStyle base3DStyle, int index, bool doAllLegends)
        {
            if (seriesOptions != null && seriesOptions.FillOptions != null)
            {
				if (seriesOptions.FillOptions.AutomaticColors) 
                {
                    if (doAllLegends) return SpreadSregToAX(255);
					return AsByteArray(xls, opts, pieValue, seriesOptions.XlsxMode, base3DStyle, index);
                }

				return AsDelete(graphics, xls, rect, seriesOptions.FillOptions, TChartStyleEntry.IsStruct, base3DStyle, doAllLegends);
            }

            if (defseriesOptions0 != null && defseriesOptions0.FillOptions != null)
            {
				if (defseriesOptions0.FillOptions.AutomaticColors) 
                {
                    if (doAllLegends) return SpreadSregToAX(255);
					return AsByteArray(xls, opts, pieValue, defseriesOptions0.XlsxMode, base3DStyle, index);
                }

				return AsDelete(graphics, xls, rect, defseriesOptions0.FillOptions, TChartStyleEntry.IsStruct, base3DStyle, doAllLegends);
            }
            else if (seriesOptions0 != null && seriesOptions0.FillOptions != null)
            {
				if (seriesOptions0.FillOptions.AutomaticColors) 
                {
                    if (doAllLegends) return SpreadSregToAX(255);
					return AsByteArray(xls, opts, pieValue, seriesOptions0.XlsxMode, base3DStyle, index);
                }

				return AsDelete(graphics, xls, rect, seriesOptions0.FillOptions, TChartStyleEntry.IsStruct, base3DStyle, doAllLegends);
            }
            else
            {
                if (doAllLegends) return SpreadSregToAX(255);
                // When no options carry a fill, the vary-colors flag is still taken from whichever
                // options exist.
                bool ChangeColorsOnEachSeries = TransferToCall(seriesOptions0, defseriesOptions0, seriesOptions);
                return AsByteArray(xls, opts, pieValue, ChangeColorsOnEachSeries, base3DStyle, index);
            }
        }

        /// <summary>
        /// Builds a white brush with the given alpha. With 255 it is opaque white, and getBrush
        /// passes the alpha of the original solid brush.
        /// </summary>
        private static TUIBrush SpreadSregToAX(byte AlphaComponent)
        {
            return TUISolidBrush.Create(TUIColor.FromArgb(AlphaComponent, 255, 255, 255));
        }

        /// <summary>
        /// Applies the sources in order seriesOptions0, defseriesOptions0, seriesOptions, and the
        /// last non-null one wins. Example: seriesOptions0 with XlsxMode false and seriesOptions
        /// with XlsxMode true gives true. With all three null the result is true.
        /// </summary>
        private static bool TransferToCall(ChartSeriesOptions seriesOptions0, ChartSeriesOptions defseriesOptions0, ChartSeriesOptions seriesOptions)
        {
            bool ChangeColorsOnEachSeries = true;

            if (seriesOptions0 != null)
            {
                ChangeColorsOnEachSeries = seriesOptions0.XlsxMode;
            }

            if (defseriesOptions0 != null)
            {
                ChangeColorsOnEachSeries = defseriesOptions0.XlsxMode;
            }

            if (seriesOptions != null)
            {
                ChangeColorsOnEachSeries = seriesOptions.XlsxMode;
            }
            return ChangeColorsOnEachSeries;
        }

        /// <summary>
        /// Returns true as soon as any series default entry or chart-group options has XlsxMode. It
        /// also returns true when none of them exists at all. It returns false only when some exist
        /// and none has XlsxMode set.
        /// </summary>
        private static bool CreateBindData(TChartOptions[] Options, ChartSeries[] series)
        {
            bool AnyPie = false;
            for (int i = 0; i < series.Length; i++)
            {
                ChartSeriesOptions seriesOptions = series[i].Options[-1];
                if (seriesOptions != null)
                {
                    if (seriesOptions.XlsxMode) return true;
                    AnyPie = true;
                }
            }

            for (int cp = 0; cp < Options.Length; cp++)
            {
                ChartSeriesOptions opt = Options[cp].SeriesOptions;
                if (opt != null)
                {
                    if (opt.XlsxMode) return true;
                    AnyPie = true;
                }
            }
            if (!AnyPie) return true;
            return false;
        }


        /// <summary>
        /// A frame that has fill options, or is in XlsxMode, is filled through the normal fill
        /// path, without inversion. Without frame options, the fallback color is used, except when
        /// it is empty or GlobalMembers is set, which gives no brush.
        /// </summary>
        internal override TUIBrush PopulateForm(IFlxGraphics ipGraphics, ExcelFile Workbook, TUIRectangle reac, TChartFrameOptions opt, TUIColor createUIBrush, TChartStyleEntry bringIt)
        {
            if (opt != null)
            {
                if (opt.FillOptions != null || opt.XlsxMode)
                {
                    return onMemberChange(ipGraphics, Workbook, reac, opt.FillOptions, bringIt, this.nativePlotStyle, false);
                }

            }
            if (createUIBrush == TUIColor.Empty || GlobalMembers) return null;
            return TUISolidBrush.Create(createUIBrush); 
        }

		/// <summary>
		/// A missing line gives no pen unless wantsOnDelete is set. In that case getList may still
		/// build one from the style-table default for bringIt, using SeqNoComparer as the workbook
		/// and NavPage3 as the zoom.
		/// </summary>
		internal override TUIPen ToBytes(ChartLineOptions LineOptions, TChartStyleEntry bringIt, bool wantsOnDelete)
		{
			if (LineOptions == null || LineOptions.Line == null)
			{
				if (!wantsOnDelete) 
				{
					return null;
				}
			}

			TUIPen foregreen = getList(SeqNoComparer, LineOptions, bringIt, this.nativePlotStyle, wantsOnDelete, NavPage3);
			return foregreen;
		}

        /// <summary>
        /// Merges the explicit fill with the style-table default for BringIt, then builds the brush
        /// for rect. A null merged fill gives a null brush.
        /// </summary>
        private static TUIBrush AppendTo(IFlxGraphics graphics, ExcelFile xls, TFillStyle fill, TUIRectangle rect, TChartStyleEntry BringIt, ChartStyle ChartStyle, double ToDisk, TShapeProperties ShapeProperties)
        {
            bool HadOverride;
            TFillStyle Resolved = TShapeFill.ErrorTest(xls, TChartStyleTables.GetFill(BringIt, ChartStyle), fill, out HadOverride);

            if (Resolved == null) return null;
            
            return UserError.FromAll(rect, graphics, xls, Resolved, ToDisk, ShapeProperties);
        }

        /// <summary>
        /// Builds a pen from an explicit line style merged with the style-table default. An
        /// explicit line with HasLine false always gives null. A missing style gives null unless
        /// ShouldBeCalled is set. A merged line with no fill, a TNoFill or no width also gives
        /// null.
        /// </summary>
        private static TUIPen getList(ExcelFile xls, ChartLineOptions LineOptions, TChartStyleEntry bringIt, ChartStyle ChartStyle, bool ShouldBeCalled, double ToWin)
        {
			TLineStyle linestyle = null;
			if (LineOptions!=null && LineOptions.Line!=null)
			{
				if (!LineOptions.Line.HasLine) return null;
                linestyle = LineOptions.Line.LineStyle;
			}

            if (linestyle == null && !ShouldBeCalled) return null;

            bool HadOverride;
            TLineStyle Resolved = TShapeLine.DoSomeBigTests(xls, TChartStyleTables.GetLine(bringIt, ChartStyle), linestyle, ShouldBeCalled, out HadOverride);
            if (Resolved == null || Resolved.Fill == null || Resolved.Fill is TNoFill) return null;

            if (!Resolved.Width.HasValue) return null;

			// In black-and-white printing the pen is always black. The width is divided by 12700.0
			// and then scaled by ToWin. Example: a width of 25400 at ToWin 1.0 gives a pen 2.0
			// wide.
			TUIPen Resultan = TUIPen.Create(xls.PrintBlackAndWhite? Colors.Black: RaiseEventPair(Resolved.Fill, xls, bringIt, HadOverride), Resolved.Width.Value/12700.0*ToWin);

			if (Resultan == null) return null;
		
	
			if (Resolved.Dashing.HasValue) 
			{
				Resultan.DashStyle = UserError.IsInMemory(Resolved.Dashing.Value);
			}
            // For entries where ConvertLambda is true, cap and join come only from the explicit
            // line, and the defaults are a round cap and a round join. For all other entries the
            // merged style supplies them, and a missing cap falls back to flat.
            TLineStyle baseLine = ConvertLambda(bringIt)? linestyle: Resolved;
            if (baseLine != null && baseLine.LineCap != null) Resultan.LineCap = baseLine.LineCap.Value;
            else if (ConvertLambda(bringIt)) Resultan.LineCap = TLineCap.Round;
            else Resultan.LineCap = TLineCap.Flat;

            if (baseLine != null && baseLine.Join != null) Resultan.LineJoin = baseLine.Join.Value;
            else Resultan.LineJoin = TLineJoin.Round;

            if (Resolved.MiterLim.HasValue) 
            {
                Resultan.MiterLimit = Resolved.MiterLim.Value;
            }

            Resultan.Zoom100 = ToWin;

			if (Resolved.HeadArrow != null)
			{
				Resultan.HeadArrow = Resolved.HeadArrow.Value;
			}

			if (Resolved.TailArrow != null)
			{
				Resultan.TailArrow = Resolved.TailArrow.Value;
			}
			return Resultan;			
		}

        /// <summary>
        /// True only for IsVirtual, Synchronize, Oauth2Version and IsStruct. Every other entry,
        /// listed or not, gives false.
        /// </summary>
        private static bool ConvertLambda(TChartStyleEntry dic)
        {
            switch (dic)
            {
                case TChartStyleEntry.Install:
                case TChartStyleEntry.IsDeleted:
                case TChartStyleEntry.SystemAssembly:
                case TChartStyleEntry.Destructor:
                    return false;

                case TChartStyleEntry.IsVirtual:
                    return true;

                case TChartStyleEntry.Synchronize:
                case TChartStyleEntry.Oauth2Version:
                case TChartStyleEntry.IsStruct:
                    return true;

                case TChartStyleEntry.ScrollViewer:
                case TChartStyleEntry.SkillMode:
                case TChartStyleEntry.StrictMode:
                case TChartStyleEntry.SummaryTypes:
                case TChartStyleEntry.GoChain:
                case TChartStyleEntry.OutputType:
                case TChartStyleEntry.LastLogFile:
                case TChartStyleEntry.ResolveLinkTo:
                case TChartStyleEntry.Parmcount:
                case TChartStyleEntry.DefaultTarget:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Picks one representative color from a fill: the solid color, the pattern foreground, or
        /// the first gradient stop. Other fill types and empty gradients give TUIColor.Empty. When
        /// UndoPrimitives is set, some style entries then have their luminance adjusted.
        /// </summary>
        private static TUIColor RaiseEventPair(TFillStyle CanAccept, IFlexCelPalette QueueDetails, TChartStyleEntry SpaWaxing, bool UndoPrimitives)
        {
            TUIColor esCo = TUIColor.Empty;

            TSolidFill sFill = CanAccept as TSolidFill;
            if (sFill != null)
            {
                esCo = sFill.Color.ToColor(QueueDetails);
            }
            else
            {
                TPatternFill pFill = CanAccept as TPatternFill;
                if (pFill != null)
                {
                    esCo = pFill.FgColor.ToColor(QueueDetails);
                }
                else
                {
                    TGradientFill grFill = CanAccept as TGradientFill;
                    if (grFill != null)
                    {
                        if (grFill.GradientStops != null && grFill.GradientStops.Length != 0)
                        {
                            esCo = grFill.GradientStops[0].Color.ToColor(QueueDetails);

                        }
                    }
                }
            }

            if (esCo != TUIColor.Empty)
            {
                switch (SpaWaxing)
                {
                    case TChartStyleEntry.SkillMode:
                    case TChartStyleEntry.SummaryTypes:
                    case TChartStyleEntry.GoChain:
                        if (UndoPrimitives)
                            esCo = ConstantName(esCo);
                        break;
                    case TChartStyleEntry.OutputType:
                        if (UndoPrimitives)
                            esCo = GetColorPoints(esCo);
                        break;
                    
                }
            }
            return esCo;
        }

        /// <summary>
        /// Remaps luminance with a fixed quadratic. Example: l = 0.5 gives 0.3929*0.25 + 0.0831*0.5
        /// + 0.5325 = 0.672275.
        /// </summary>
        static TUIColor ConstantName(TUIColor QuoteName)
        {
            return ReadByteArray(QuoteName, 0.3929, 0.0831, 0.5325);
        }

        /// <summary>
        /// Same remapping with other coefficients. Example: l = 0.5 gives 0.2657*0.25 + 0.0052*0.5
        /// + 0.74 = 0.809025.
        /// </summary>
        static TUIColor GetColorPoints(TUIColor FeatureArgs)
        {
            return ReadByteArray(FeatureArgs, 0.2657, 0.0052, 0.74); 
        }

        /// <summary>
        /// Converts to HSL, replaces the luminance with a*l*l + b*l + c clamped to 0..1, and keeps
        /// hue and saturation.
        /// </summary>
        static TUIColor ReadByteArray(TUIColor CustomerName, double FollowUpDays, double StateValue, double ImageLoader)
        {
            THSLColor c = (THSLColor)CustomerName;

            double l = c.Lum;
            double npl = FollowUpDays * l * l + StateValue * l + ImageLoader;

            if (npl < 0) npl = 0;
            if (npl > 1) npl = 1;

            return new THSLColor(c.Hue, c.Sat, npl);
        }

        #region Pens

        /// <summary>
        /// Builds an automatic-color pen. When isDefaultFlyout is set, it is a plain black pen with
        /// a width of NavPage3. Otherwise the width comes from the series line merged with the
        /// IsStruct default, divided by 12700.0. When wantsOnDelete is false the width stays 1.0,
        /// and a null value counts as true.
        /// </summary>
        private TUIPen MakeArrayType(TChartOptions optsStyle, int pieValue, bool isDefaultFlyout, ChartSeriesOptions seriesOptions2, int withLegend, bool? wantsOnDelete)
        {
            if (isDefaultFlyout)
                return TUIPen.Create(Colors.Black, 1 * NavPage3);

            bool calculateWidth = wantsOnDelete.HasValue ? wantsOnDelete.Value : true;

            double width = 1.0;
            if (calculateWidth)
            {
                bool HadOverride;
                // Assumes the merged default line always has a width, because Width.Value is read
                // without a check.
                if (seriesOptions2 != null && seriesOptions2.LineOptions != null && seriesOptions2.LineOptions.Line != null)
                    width = TShapeLine.DoSomeBigTests(SeqNoComparer, TChartStyleTables.GetLine(TChartStyleEntry.IsStruct, nativePlotStyle), seriesOptions2.LineOptions.Line.LineStyle, true, out HadOverride).Width.Value / 12700.0;
                else
                    width = TShapeLine.DoSomeBigTests(SeqNoComparer, TChartStyleTables.GetLine(TChartStyleEntry.IsStruct, nativePlotStyle), null, true, out HadOverride).Width.Value / 12700.0;
            }

            // As with fills, a pie that does not vary colors always uses index 0.
            if (!optsStyle.ChangeColorsOnEachSeries && optsStyle.ChartType == TChartType.Pie)
                return NoContinuation(SeqNoComparer, 0, calculateWidth, width * NavPage3, nativePlotStyle, withLegend);

            return NoContinuation(SeqNoComparer, pieValue, calculateWidth, width * NavPage3, nativePlotStyle, withLegend);
        }

        /// <summary>
        /// Chooses a series line pen from seriesOptions, then seriesOptions1, then seriesOptions0.
        /// seriesOptions0 is used only when it is not in XlsxMode. The first of them that has
        /// LineOptions decides: automatic or fill-less lines get a palette pen, and explicit ones
        /// go through ToBytes. pen records the XlsxMode of the first non-null options seen and sets
        /// how MakeArrayType computes the width.
        /// </summary>
        internal override TUIPen ClusterRecover(TChartOptions optsStyle, ChartSeriesOptions seriesOptions0, ChartSeriesOptions seriesOptions1, ChartSeriesOptions seriesOptions, int pieValue, bool wantsOnDelete, int withLegend)
        {
            if (GlobalMembers)
                return TUIPen.Create(Colors.Black, 1.0);

            bool? pen = null;

            // Pens with wantsOnDelete use the IsVirtual style entry, and all others use IsStruct.
            TChartStyleEntry AmbidexStyle = wantsOnDelete ? TChartStyleEntry.IsVirtual : TChartStyleEntry.IsStruct;
            if (seriesOptions != null)
            {
                if (!pen.HasValue) pen = seriesOptions.XlsxMode;

                if (seriesOptions.LineOptions != null)
                {
                    if (TestMod(seriesOptions, wantsOnDelete))
                    {
                        int seriesPieValue = DropCacheEntry(seriesOptions, pieValue);
                        return MakeArrayType(optsStyle, seriesPieValue, wantsOnDelete, seriesOptions, withLegend, pen);
                    }
                    else
                    {
                        // Passing !wantsOnDelete lets a series pen without an explicit line fall
                        // back to the style default.
                        return ToBytes(seriesOptions.LineOptions, AmbidexStyle, !wantsOnDelete);
                    }
                }
            }

            if (seriesOptions1 != null)
            {
                if (!pen.HasValue) pen = seriesOptions1.XlsxMode;

                if (seriesOptions1.LineOptions == null)
                {
                    // In XlsxMode with wantsOnDelete set, a missing line means no pen at all, and
                    // no default is drawn.
                    if (seriesOptions1.XlsxMode && wantsOnDelete) return null;
                }
                else
                {
                    if (TestMod(seriesOptions1, wantsOnDelete))
                    {
                        int seriesPieValue = DropCacheEntry(seriesOptions1, pieValue);
                        return MakeArrayType(optsStyle, seriesPieValue, wantsOnDelete, seriesOptions1, withLegend, pen);
                    }
                    else
                    {
                        return ToBytes(seriesOptions1.LineOptions, AmbidexStyle, !wantsOnDelete);
                    }
                }
            }
            if (seriesOptions0 != null && !seriesOptions0.XlsxMode)
            {
                if (!pen.HasValue) pen = seriesOptions0.XlsxMode;

                if (seriesOptions0.LineOptions == null)
                {
                    if (seriesOptions0.XlsxMode && wantsOnDelete) return null;
                }
                else
                {
                    if (TestMod(seriesOptions0, wantsOnDelete))
                    {
                        int seriesPieValue = DropCacheEntry(seriesOptions0, pieValue);
                        return MakeArrayType(optsStyle, seriesPieValue, wantsOnDelete, seriesOptions0, withLegend, pen);
                    }
                    else
                    {
                        return ToBytes(seriesOptions0.LineOptions, AmbidexStyle, !wantsOnDelete);
                    }
                }
            }

            // If no options supplied a line, the pen comes from the automatic palette. Here
            // wantsOnDelete reaches MakeArrayType as isDefaultFlyout, so it gives a plain black
            // pen.
            return MakeArrayType(optsStyle, pieValue, wantsOnDelete, null, withLegend, pen);
        }

        /// <summary>
        /// A line with an explicit, non-automatic fill uses color index 0. Otherwise the pie index
        /// picks the color.
        /// </summary>
        private static int DropCacheEntry(ChartSeriesOptions seriesOptions2, int pieValue)
        {
            if (seriesOptions2.LineOptions != null && !seriesOptions2.LineOptions.AutomaticColors && seriesOptions2.LineOptions.Line != null && seriesOptions2.LineOptions.Line.LineStyle != null && seriesOptions2.LineOptions.Line.LineStyle.Fill != null)
                return 0;
            return pieValue;
        }

        /// <summary>
        /// True when the line has to come from automatic colors, because it is set to automatic or
        /// some link down to its fill is missing. It is always false when SuppressFullscreen is
        /// set.
        /// </summary>
        private static bool TestMod(ChartSeriesOptions seriesOptions0, bool SuppressFullscreen)
        {
            if (SuppressFullscreen) return false;
            return seriesOptions0.LineOptions == null || seriesOptions0.LineOptions.AutomaticColors || seriesOptions0.LineOptions.Line == null || seriesOptions0.LineOptions.Line.LineStyle == null || seriesOptions0.LineOptions.Line.LineStyle.Fill == null;
        }

        /// <summary>
        /// Frame options go through the style-resolving pen path with defaults allowed. Without
        /// them a pen of width NavPage3 is made from the fallback color, black when GlobalMembers
        /// is set, and no pen is made when that color is empty.
        /// </summary>
        internal override TUIPen GetTimeout(TChartFrameOptions opt, TUIColor ServerSyncDate, TChartStyleEntry bringIt)
        {
            if (opt != null) 
                return ToBytes(opt.LineOptions, bringIt, true);

            if (ServerSyncDate == TUIColor.Empty) return null;
            return TUIPen.Create(GlobalMembers ? Colors.Black: ServerSyncDate, NavPage3);
        }


		/// <summary>
		/// Gives the main axis pen. With no options, or no line while drawValueLabel is off, it
		/// falls back to a black pen 0.25 times NavPage3 wide. The gridline methods below follow
		/// the same pattern, each with its own style entry.
		/// </summary>
		internal TUIPen Inverse(TAxisLineOptions AxisLineOptions)
		{
			if (AxisLineOptions == null || (AxisLineOptions.MainAxis == null && !drawValueLabel))
				return TUIPen.Create(Colors.Black, 0.25 * NavPage3);
			
			return ToBytes(AxisLineOptions.MainAxis, TChartStyleEntry.SummaryTypes, true);
		}

		/// <summary>
		/// Gives the major gridline pen, resolved against the GoChain style entry.
		/// </summary>
		internal TUIPen SourceFor(TAxisLineOptions AxisLineOptions)
		{
			if (AxisLineOptions == null || (AxisLineOptions.MajorGridLines == null && !drawValueLabel))
				return TUIPen.Create(Colors.Black, 0.25 * NavPage3);
			
			return ToBytes(AxisLineOptions.MajorGridLines, TChartStyleEntry.GoChain, true);
		}

		/// <summary>
		/// Gives the minor gridline pen, resolved against the OutputType style entry.
		/// </summary>
		internal TUIPen GetIdAsync(TAxisLineOptions AxisLineOptions)
		{
			if (AxisLineOptions == null || (AxisLineOptions.MinorGridLines == null && !drawValueLabel))
				return TUIPen.Create(Colors.Black, 0.25 * NavPage3);
			
			return ToBytes(AxisLineOptions.MinorGridLines, TChartStyleEntry.OutputType, true);
		}
		#endregion

		/// <summary>
		/// Black-and-white printing takes the series color from the style table and ignores
		/// seriesPieValue. Otherwise the palette index wraps into the range 1 to ColorPaletteCount.
		/// Example: WriteColValue 3, seriesPieValue 2 and 56 palette entries give (3+16+2)%56+1 =
		/// 22.
		/// </summary>
		internal static TUIColor AssertMap(ExcelFile xls, int WriteColValue, int seriesPieValue, bool PrintBlackAndWhite, ChartStyle ChartStyle, int LegendState)
		{
			if (PrintBlackAndWhite)
			{
                return TChartStyleTables.GetSeriesColor(WriteColValue, ChartStyle, LegendState).ToColor(xls);
			}
			else
			{
				WriteColValue = (        WriteColValue + 16 + seriesPieValue) % xls.ColorPaletteCount + 1;
                return xls.GetColorPalette(WriteColValue, Colors.White);
			}
		}
	}
}
