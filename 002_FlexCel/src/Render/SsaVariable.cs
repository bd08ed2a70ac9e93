/*
 * Resolves the brushes and pens used to draw chart series, chart frames, axis lines and gridlines
 * from up to three layers of series options, using the first layer that defines what is needed.
 * Fills go through ToTimeStamp: an explicit fill becomes a brush through AddedOverload and
 * ScriptEngine, while an automatic one becomes a palette or style color through ReadyForText and
 * IsInsert, with hatch patterns when the series index passes the palette size. Lines go through
 * AddToArchive, which picks either an automatic pen (MergeGenerated) or an explicit one
 * (UpdateSearch, then Test2Keys). Instance pens and frame fills share the Attempt1 style and the
 * inherited CharSetUnicode file, JsType scale and LoopCondition flag, which forces black or
 * missing output.
 */
using System;

namespace FlexCel.Render
{
	/// <summary>
	/// This class stores the state needed to render a chart.
	/// </summary>
	internal partial class SsaVariable : ImageState
	{
        private const double SharedKeyLite = 2.5;
        private const double Epsilon = 5d;
        private const int GroupWatermark = 10000;
        private const double Broken = 2.5;
        private const double ReaderType = 1.05;
        private const double MessageLength = 0.050000000000000044;
        internal const double AnsiClass = 5d;
        private const bool VaryByType = true;

        /// <summary>
        /// Read only by the axis and gridline pen methods: when false, a missing axis or gridline
        /// line gives a thin black pen, and when true the style's default line is used instead.
        /// </summary>
        private bool RootNode;
        /// <summary>
        /// Read only by GetWorkItem, where its FnDo15 flag lets the IsArray argument alone make the
        /// result true.
        /// </summary>
        private MethodImpl SEALED;

        #region Methods
		#region Public 
        /// <summary>
        /// Passes every argument unchanged to the base state; no extra setup is done here.
        /// </summary>
        public SsaVariable(FlexCel.Core.IFlxGraphics Graph, FlexCel.Core.ExcelFile FormulaFile, FlexCel.Core.TShapeProperties CellErrors, AXmlAttribute ItemArrayAlt, FlexCel.Core.TUIRectangle Code, FlexCel.Core.TUIRectangle Seoname, double MinHeight, FlexCel.Core.TClippingStyle ItemClass, bool DefineRowValue, bool Protections, bool InfoFlags)
            :base(Graph, FormulaFile, CellErrors, ItemArrayAlt, Code, Seoname, MinHeight, ItemClass, DefineRowValue, Protections, InfoFlags)
		{
        }

        /// <summary>
        /// Builds the same base state from a context object, handing its fields to the base
        /// constructor in parameter order.
        /// </summary>
        public SsaVariable(SharpenData Ctx) : base(Ctx.StateClient,Ctx.CharSetUnicode,Ctx.ViewBindings,Ctx.GridFSSettings,Ctx.InferredTypes,Ctx.StringField,Ctx.JsType,Ctx.IntentPrefix,Ctx.UpdateSubject,Ctx.Obsolete,Ctx.LoopCondition)
        {
        }

        /// <summary>
        /// Finds the first options object with pie settings, looking at series i, then at the
        /// list's -1 entry, then at the given fallback. For example, if So[i] has no PieOptions but
        /// So[-1] does, So[-1] is returned. Returns null when none of the three has them.
        /// </summary>
        static private FlexCel.Core.ChartSeriesOptions AddBookmark(FlexCel.Core.ChartSeriesOptions PrimaryXlsFileName, FlexCel.Core.TSeriesOptionsList So, int i)
        {
            FlexCel.Core.ChartSeriesOptions o1 = So[i];
            if (o1 != null && o1.PieOptions != null) return o1;

            FlexCel.Core.ChartSeriesOptions o2 = So[-1];
            if (o2 != null && o2.PieOptions != null) return o2;
            if (PrimaryXlsFileName != null && PrimaryXlsFileName.PieOptions != null) return PrimaryXlsFileName;
            return null;
        }

        /// <summary>
        /// Gets the options that contain miscellaneous options for the series. If the series options don't have them, the default
        /// series options are used, and then the given options. If none of them has miscellaneous options, null is returned. 
        /// </summary>
        static public FlexCel.Core.ChartSeriesOptions SwitchOut(FlexCel.Core.ChartSeriesOptions PrimaryXlsExt, FlexCel.Core.TSeriesOptionsList So, int i)
		{
			// The whole options object is returned, so callers read MiscOptions from it and may
			// read its other settings from the same layer.
			FlexCel.Core.ChartSeriesOptions o1 = So[i];
			if (o1 != null && o1.MiscOptions != null) return o1;

			FlexCel.Core.ChartSeriesOptions o2 = So[-1];
            if (o2 != null && o2.MiscOptions != null) return o2;
            if (PrimaryXlsExt != null && PrimaryXlsExt.MiscOptions != null) return PrimaryXlsExt;
			return null;
		}

        /// <summary>
        /// Returns if negative values should be drawn with an inverted fill.
        /// </summary>
        internal static bool ItemQuestion1(FlexCel.Core.ChartSeriesOptions So, FlexCel.Core.ChartSeriesOptions Mo, bool UpperAlpha)
        {
            // Mo is checked before So, so if Mo has fill options its InvertNegativeValues decides
            // alone, even when it is false and So would say true.
            if (!UpperAlpha) return false;
            if (Mo != null && Mo.FillOptions != null) return Mo.FillOptions.InvertNegativeValues;
            if (So != null && So.FillOptions != null) return So.FillOptions.InvertNegativeValues;
            return false;
        }

        /// <summary>
        /// Returns if the options specify a fill that is not automatic.
        /// </summary>
        internal static bool Projected(FlexCel.Core.ChartSeriesOptions Re)
        {
            // Null options or missing fill options count as automatic, so the result is false.
            return Re != null && Re.FillOptions != null && !Re.FillOptions.AutomaticColors;
        }

		/// <summary>
		/// Returns if the series has line options, or if the flag is set and the state allows it.
		/// </summary>
		internal bool GetWorkItem(bool IsArray, FlexCel.Core.ChartSeriesOptions CellName)
		{
            // The IsArray flag only counts while SEALED.FnDo15 is set; otherwise only present line
            // options give true.
            if (SEALED.FnDo15 && IsArray)
            {
                return true;
            }

            return CellName != null && CellName.LineOptions != null;
		}

        /// <summary>
        /// True only when the options exist and carry marker options.
        /// </summary>
        internal static bool TestSecond (FlexCel.Core.ChartSeriesOptions JsExpressions)
        {
            return JsExpressions != null && JsExpressions.MarkerOptions != null;
        }

        /// <summary>
        /// Turns explicit fill options into a brush, with a grayscale path for black-and-white
        /// printing. A missing or empty fill gives null, so nothing is painted. Solid theme colors
        /// become a hatch, solid RGB colors become a gray solid brush, and every other case falls
        /// through to ScriptEngine.
        /// </summary>
        private static FlexCel.Core.TUIBrush AddedOverload(FlexCel.Core.IFlxGraphics Ae, FlexCel.Core.ExcelFile DataType, FlexCel.Core.TUIRectangle True, FlexCel.Core.ChartFillOptions Basic, Ordering Native, FlexCel.Core.ChartStyle Style, bool RowData)
        {
            if (DataType.PrintBlackAndWhite)
            {
                if (Basic == null || Basic.Fill == null || !Basic.Fill.HasFill) return null;
                FlexCel.Core.TFillStyle fs = Basic.Fill.GetFill(DataType);
                if (fs == null) return null;
                switch (fs.FillStyleType)
                {
                    case FlexCel.Core.TFillStyleType.NoFill:
                        return null;

                    case FlexCel.Core.TFillStyleType.Solid:
                        FlexCel.Core.TSolidFill sf = fs as FlexCel.Core.TSolidFill;
                        if (sf == null) return null;
                        FlexCel.Core.TDrawingColor dc = sf.Color;
                        // In black-and-white mode a theme color is shown as a hatch pattern chosen
                        // from the theme number, not as a gray.
                        if (dc.ColorType == FlexCel.Core.TDrawingColorType.Theme)
                        {
                            if (dc.Theme == FlexCel.Core.TThemeColor.None) return null;
                            return RuleTypeFor((int)dc.Theme);
                        }

                        if (dc.ColorType == FlexCel.Core.TDrawingColorType.RGB)
                        {
                            FlexCel.Core.TUIColor c = dc.ToColor(DataType);
                            // Weights 0.299, 0.587 and 0.114 give perceived brightness, and the
                            // ×255 takes the channel values on a 0–1 scale. For example, pure red
                            // (1, 0, 0) gives round(76.245) = 76, so the brush is gray (76, 76,
                            // 76).
                            int gray = (int)Math.Round((0.299 * c.Rd() + 0.587 * c.Gd() + 0.114 * c.Bd()) * 255);
                            return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.TUIColor.FromArgb(gray, gray, gray));
                        }
                        // Solid colors that are neither theme nor RGB leave the switch and get the
                        // normal color brush below.
                        break;
                }
            }

            return ScriptEngine(Ae, DataType, True, Basic, Native, Style, RowData);
        }
        
        /// <summary>
        /// Builds the brush for a fill, and for inverted negative values (RowData) either uses the
        /// series' own inverted fill or inverts the normal brush. When RowData is true, Basic must
        /// be null or a ChartSeriesFillOptions, because it is cast to that type.
        /// </summary>
        private static FlexCel.Core.TUIBrush ScriptEngine(FlexCel.Core.IFlxGraphics Ae, FlexCel.Core.ExcelFile DataType, FlexCel.Core.TUIRectangle True, FlexCel.Core.ChartFillOptions Basic, Ordering Native, FlexCel.Core.ChartStyle Style, bool RowData)
        {
            // Set when an explicit inverted fill is found, so the computed brush is not inverted a
            // second time.
            bool inverted = false;
            FlexCel.Core.TShapeFill ss = Basic == null ? null : Basic.Fill;
            if (RowData)
            {
                FlexCel.Core.ChartSeriesFillOptions scfo = (FlexCel.Core.ChartSeriesFillOptions)Basic;
                if (scfo != null && scfo.InvertedFill != null)
                {
                    ss = scfo.InvertedFill;
                    inverted = true;
                }
            }

            FlexCel.Core.TFillStyle fs;
            // Without a fill on the options, fs stays null and GetSpans5 takes the fill from the
            // ordering and style alone.
            if (Basic == null || OutputTypes(Native, ss)) fs = null;
            else if (ss == null) fs = null;
            else
            {
                // An explicit no-fill returns null at once, without asking the style for a
                // default.
                if (ss.FillStyle.FillStyleType == FlexCel.Core.TFillStyleType.NoFill || !ss.HasFill) return null;
                fs = ss.GetFill(DataType);
            }

            // Uses scale 1 and no shape properties; GetSpans5 returns null when no fill can be
            // found.
            FlexCel.Core.TUIBrush ret = GetSpans5(Ae, DataType, fs, True, Native, Style, 1, null);

            // The try makes sure the brush built above is disposed if inverting it throws.
            try
            {
                if (RowData && !inverted) 
                {
                    // ToSnakeCase sets ret to null when it keeps the original brush, so this
                    // Dispose only frees brushes it replaced with a new one.
                    FlexCel.Core.TUIBrush b = ToSnakeCase(ref ret);
                    if (ret != null) ret.Dispose();
                    return b;
                }

                return ret;
            }
            catch
            {
                // Frees the partly used brush before passing the exception on to the caller.
                if (ret != null) ret.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Makes the brush for negative values from a normal series brush. Solid brushes become
        /// white with the same alpha, hatches are rebuilt with their background color passed first,
        /// and texture or gradient brushes are kept (gradients have their blend inverted). When the
        /// original is kept, V is set to null so the caller won't dispose it. Other brush types
        /// give null.
        /// </summary>
        private static FlexCel.Core.TUIBrush ToSnakeCase(ref FlexCel.Core.TUIBrush V)
        {
            if (V == null) return null;

            FlexCel.Core.TUISolidBrush sol;
            if (FlexCel.Core.FlxUtils.IsType<FlexCel.Core.TUISolidBrush>(V, out sol))
            {
                return NullableCasts(sol.Color.A);
            }

            // Moving ownership to the return value and clearing V stops ScriptEngine from
            // disposing the brush it hands back.
            if (V is FlexCel.Core.TUITextureBrush) { FlexCel.Core.TUIBrush ret = V; V = null; return ret; }
            FlexCel.Core.TUIHatchBrush hat;
            if (FlexCel.Core.FlxUtils.IsType<FlexCel.Core.TUIHatchBrush>(V, out hat))
            {
                // A new brush is created, so V stays set and the caller disposes the original.
                return FlexCel.Core.TUIHatchBrush.Create(hat.HatchStyle, hat.BackgroundColor, hat.ForegroundColor);
            }

            FlexCel.Core.TUILinearGradientBrush lgb;
            if (FlexCel.Core.FlxUtils.IsType<FlexCel.Core.TUILinearGradientBrush>(V, out lgb))
            {
                FlexCel.Core.TUIBrush ret = V; V = null; lgb.InvertBlend(); return ret;
            }

            FlexCel.Core.TUIPathGradientBrush pgb = V as FlexCel.Core.TUIPathGradientBrush;
            if (pgb != null) { FlexCel.Core.TUIBrush ret = V; V = null; pgb.InvertBlend(); return ret; }

            // Unknown brush types give no negative-value brush; the caller still disposes the
            // original.
            return null;
        }

        

        /// <summary>
        /// True only when no fill is given and the ordering is FieldOffset.
        /// </summary>
        static private bool OutputTypes(Ordering Je, FlexCel.Core.TShapeFill bf)
		{
            return bf == null && Je == Ordering.FieldOffset;
        }


		/// <summary>
		/// Returns the automatic brush for a series. Pie charts that don't change colors on each series use the first color.
		/// </summary>
		static private FlexCel.Core.TUIBrush ReadyForText(FlexCel.Core.ExcelFile Ef, FlexCel.Core.TChartOptions AddType, int IsReferenced, bool Antialias, FlexCel.Core.ChartStyle FormatList, int RuleType)
		{
			// For example, series 3 of a pie chart with ChangeColorsOnEachSeries off is drawn with
			// color index 0. Every other case uses IsReferenced unchanged.
			if (AddType.ChangeColorsOnEachSeries || AddType.ChartType != FlexCel.Core.TChartType.Pie)
			{
    			return IsInsert(Ef, IsReferenced, Antialias, FormatList, RuleType);
			}
			return IsInsert(Ef, 0, Antialias, FormatList, RuleType);
		}

		
		/// <summary>
		/// Same as ToTimeStamp with ExpectedScheme false, so no negative-value brush is made.
		/// </summary>
		static internal FlexCel.Core.TUIBrush GetParameters(FlexCel.Core.IFlxGraphics Graph, FlexCel.Core.ExcelFile FormulaFile, FlexCel.Core.TUIRectangle RecordFile, FlexCel.Core.TChartOptions FlexCelCtx, FlexCel.Core.ChartSeriesOptions FormatList, FlexCel.Core.ChartSeriesOptions Sic, FlexCel.Core.ChartSeriesOptions FieldProps, int  FileSizes, FlexCel.Core.ChartStyle SourceFiles, int CharValue)
		{
			return ToTimeStamp(Graph, FormulaFile, RecordFile, FlexCelCtx, FormatList, Sic, FieldProps, FileSizes, SourceFiles, CharValue, false);
		}
		/// <summary>
		/// Returns the color for the series. The specified series is needed in order to get the automatic colors right.
		/// </summary>
		static internal FlexCel.Core.TUIBrush ToTimeStamp(FlexCel.Core.IFlxGraphics Pc, FlexCel.Core.ExcelFile Ef, FlexCel.Core.TUIRectangle IsReferenced, FlexCel.Core.TChartOptions TimeZoneOffsetLabel, FlexCel.Core.ChartSeriesOptions SubProperty1, FlexCel.Core.ChartSeriesOptions Locality, FlexCel.Core.ChartSeriesOptions MainAxis, int NeedsMore, FlexCel.Core.ChartStyle StringPool, int Antialias, bool ExpectedScheme)
		{
			// MainAxis is the most specific layer, then Locality, then SubProperty1. The first
			// layer that has fill options decides alone, even when its colors are automatic.
			if (MainAxis != null && MainAxis.FillOptions != null)
			{
				if (MainAxis.FillOptions.AutomaticColors)
				{
					// When the inverted brush is requested, automatic colors give opaque white
					// rather than a palette color.
					if (ExpectedScheme) return NullableCasts(255);
					// The layer's XlsxMode becomes IsInsert's flag, which turns the
					// palette-overflow hatch bands off when true.
					return ReadyForText(Ef, TimeZoneOffsetLabel, NeedsMore, MainAxis.XlsxMode, StringPool, Antialias);
				}
				return AddedOverload(Pc, Ef, IsReferenced, MainAxis.FillOptions, Ordering.NameContainer, StringPool, ExpectedScheme);
			}

			
			if (Locality != null && Locality.FillOptions != null)
			{
				if (Locality.FillOptions.AutomaticColors)
				{
					if (ExpectedScheme) return NullableCasts(255);
					return ReadyForText(Ef, TimeZoneOffsetLabel, NeedsMore, Locality.XlsxMode, StringPool, Antialias);
				}
				return AddedOverload(Pc, Ef, IsReferenced, Locality.FillOptions, Ordering.NameContainer, StringPool, ExpectedScheme);
			}
			
			if (SubProperty1 != null && SubProperty1.FillOptions != null)
			{
				if (SubProperty1.FillOptions.AutomaticColors)
				{
					if (ExpectedScheme) return NullableCasts(255);
					return ReadyForText(Ef, TimeZoneOffsetLabel, NeedsMore, SubProperty1.XlsxMode, StringPool, Antialias);
				}
				return AddedOverload(Pc, Ef, IsReferenced, SubProperty1.FillOptions, Ordering.NameContainer, StringPool, ExpectedScheme);
			}

			
			// No layer has fill options, so an automatic color is used.
			if (ExpectedScheme) return NullableCasts(255);
			// The flag comes from the most specific non-null layer; with no layers at all it is
			// true.
			bool antialias = TestAllTypes(SubProperty1, Locality, MainAxis);
			return ReadyForText(Ef, TimeZoneOffsetLabel, NeedsMore, antialias, StringPool, Antialias);
		}

		/// <summary>
		/// Solid white brush; Ao is only the alpha, so 255 is opaque white.
		/// </summary>
		static private FlexCel.Core.TUIBrush NullableCasts(byte Ao)
		{
			return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.TUIColor.FromArgb(Ao, 255,255,255));
		}

		/// <summary>
		/// Later arguments override earlier ones: if So.XlsxMode is false and DataType3.XlsxMode is
		/// true, the result is true. All null gives true.
		/// </summary>
		static	 private bool TestAllTypes(FlexCel.Core.ChartSeriesOptions So, FlexCel.Core.ChartSeriesOptions Mo, FlexCel.Core.ChartSeriesOptions DataType3)
		{
			bool well = true;
			if (So != null) well = So.XlsxMode;
			if (Mo != null) well = Mo.XlsxMode;
			if (DataType3 != null) well = DataType3.XlsxMode;
			return well;
		}

		/// <summary>
		/// True if any default series options (the -1 entry of each series) or any chart-level
		/// series options has XlsxMode set. It is also true when neither array holds any options,
		/// and false only when some exist and all have XlsxMode false. Each series in HasNull must
		/// be non-null because its Options are read directly.
		/// </summary>
		static private bool IntersectWith(FlexCel.Core.TChartOptions[] ResultData, FlexCel.Core.ChartSeries[] HasNull)
		{
			bool atLeastOne = false;
			for (int i = 0; i < HasNull.Length; i ++)
			{
				FlexCel.Core.ChartSeriesOptions so = HasNull[i].Options[-1];
				if (so != null)
                {
                    if (so.XlsxMode) return true;
                    atLeastOne = true;
                }
			}

			for (int i = 0; i < ResultData.Length; i ++)
			{
				FlexCel.Core.ChartSeriesOptions so = ResultData[i].SeriesOptions;
                if (so != null)
                {
                    if (so.XlsxMode) return true;
                    atLeastOne = true;
                }
			}

			if (!atLeastOne) return true;
			return false;
        }

		/// <summary>
		/// A frame with fill options or XlsxMode set is filled through ScriptEngine with this
		/// instance's style and no inversion. Its FillOptions may be null there, in which case the
		/// style gives the fill.
		/// </summary>
		internal override FlexCel.Core.TUIBrush GetTagByName(FlexCel.Core.IFlxGraphics Pc, FlexCel.Core.ExcelFile GenerateAlert, FlexCel.Core.TUIRectangle KeyResult, FlexCel.Core.TChartFrameOptions YPosOffset, FlexCel.Core.TUIColor BackupFileName, Ordering MainAxis)
		{
            if (YPosOffset != null && (YPosOffset.FillOptions != null || YPosOffset.XlsxMode))
            {
                return ScriptEngine(Pc, GenerateAlert, KeyResult, YPosOffset.FillOptions, MainAxis, Attempt1, false);
			}

			// Without frame options, the background color is used only when it is set and
			// LoopCondition is off.
			if (BackupFileName == FlexCel.Core.TUIColor.Empty || LoopCondition) return null;
            return FlexCel.Core.TUISolidBrush.Create(BackupFileName);
        }


        /// <summary>
        /// With no line given, a pen is built only when a default is allowed (DatasetItem). The
        /// shared file, Attempt1 style and JsType scale are used for every pen built here.
        /// </summary>
        internal override FlexCel.Core.TUIPen UpdateSearch(FlexCel.Core.ChartLineOptions Tr, Ordering NewLink, bool DatasetItem)
        {
            if (Tr == null || Tr.Line == null)
            {
                if (!DatasetItem) return null;
			}
			return Test2Keys(CharSetUnicode, Tr, NewLink, Attempt1, DatasetItem, JsType);
		}


		/// <summary>
		/// Chooses the fill by merging MinRange with the style default for this ordering and style,
		/// then lets SharpenData build the brush for the rectangle at the given scale. No fill
		/// gives a null brush.
		/// </summary>
		static private FlexCel.Core.TUIBrush GetSpans5(FlexCel.Core.IFlxGraphics BaseGraphics, FlexCel.Core.ExcelFile FlexCelPro, FlexCel.Core.TFillStyle MinRange, FlexCel.Core.TUIRectangle HasInput, Ordering NullByteArray, FlexCel.Core.ChartStyle SourceValues, double GenerateMappingStep, FlexCel.Core.TShapeProperties SecondaryKey)
		{
			bool IsGreater;
			FlexCel.Core.TFillStyle fill = FlexCel.Core.TShapeFill.SelectMedia(FlexCelPro, PullOperation.ColumnBytes(NullByteArray, SourceValues), MinRange, out IsGreater);
			if (fill == null) return null;

            return SharpenData.AtomHat3(HasInput, BaseGraphics, FlexCelPro, fill,
                GenerateMappingStep, SecondaryKey);
		}


		#endregion
        #region Private
        /// <summary>
        /// Builds a pen by merging the explicit line style with the style default for this
        /// ordering. An explicit line with HasLine false means no pen. A missing style gives no pen
        /// unless SceneName allows the default.
        /// </summary>
        static private FlexCel.Core.TUIPen Test2Keys(FlexCel.Core.ExcelFile Tf, FlexCel.Core.ChartLineOptions Ybar, Ordering PrimaryColor, FlexCel.Core.ChartStyle InputCustomStyle, bool SceneName, double CondOutput)
		{
			FlexCel.Core.TLineStyle ls = null;
			if (Ybar != null && Ybar.Line != null) 
			{
                if (!Ybar.Line.HasLine) return null;
				ls = Ybar.Line.LineStyle;
			}
			if (ls == null && !SceneName) return null;

			bool Greater;
            // Greater is passed to PathIsRoot, where it turns on the lightening for some
            // orderings.
            FlexCel.Core.TLineStyle lso = FlexCel.Core.TShapeLine.IsInReplace2(Tf, PullOperation.IsValueClass(PrimaryColor, InputCustomStyle), ls, SceneName, out Greater);
			
			// A pen needs both a visible fill and a width; either one missing gives no pen.
			if (lso == null || lso.Fill == null || lso.Fill is FlexCel.Core.TNoFill) return null;
			if (!lso.Width.HasValue) return null;

            // Line widths are in EMUs, and 12700 EMUs make one point. For example, a width of 9525
            // gives 0.75 pt, which becomes 1.5 at a CondOutput of 2. Black-and-white output always
            // draws in black.
            FlexCel.Core.TUIPen p = FlexCel.Core.TUIPen.Create(Tf.PrintBlackAndWhite? FlexCel.Core.Colors.Black: PathIsRoot(lso.Fill, Tf, PrimaryColor, Greater), ((double)lso.Width.Value) / 12700 * CondOutput);

			if (p == null) return null;
			if (lso.Dashing.HasValue) p.DashStyle = SharpenData.GetDbProvider(lso.Dashing.Value);

            // For orderings where ObjectConstant is true, cap and join come only from the explicit
            // style, so style defaults don't override them.
            FlexCel.Core.TLineStyle lss = ObjectConstant(PrimaryColor) ? ls : lso; 
			if (lss != null)
			{
				if (lss.LineCap.HasValue) p.LineCap = lss.LineCap.Value;
				else
				{
				    // Without a cap setting these orderings get round caps and the rest get flat
				    // caps; a missing join is always round.
				    if (ObjectConstant(PrimaryColor)) p.LineCap = FlexCel.Core.TLineCap.Round;
                    else p.LineCap = FlexCel.Core.TLineCap.Flat;
				}
				if (lss.Join.HasValue) p.LineJoin = lss.Join.Value;
                else p.LineJoin = FlexCel.Core.TLineJoin.Round;
            }
            else
            {
                if (ObjectConstant(PrimaryColor)) p.LineCap = FlexCel.Core.TLineCap.Round;
                else p.LineCap = FlexCel.Core.TLineCap.Flat;

                p.LineJoin = FlexCel.Core.TLineJoin.Round;
            }

            if (lso.MiterLim.HasValue) p.MiterLimit = lso.MiterLim.Value;
            // The pen keeps the same scale that was applied to its width.
            p.Zoom100 = CondOutput;
            if (lso.HeadArrow.HasValue) p.HeadArrow = lso.HeadArrow.Value;
            if (lso.TailArrow.HasValue) p.TailArrow = lso.TailArrow.Value;

			return p;
		}

		/// <summary>
		/// Only these four orderings return true; all cases listed below fall through to the
		/// default and return false.
		/// </summary>
		static private bool ObjectConstant(Ordering PropID)
		{
			switch (PropID)
			{
                case Ordering.ChunkRecs:
				case Ordering.ReceivingLock:
				case Ordering.Argument:
				case Ordering.NameContainer:
                    return true;

                case Ordering.TypeOf:
                case Ordering.TweetConduit:
                case Ordering.LeftJustify:
				case Ordering.WButton:
				case Ordering.Attached:
				case Ordering.FieldOffset:
				case Ordering.TemplateFiles:
				case Ordering.QueryLastText:
				case Ordering.Resource:
				case Ordering.Factor:
				case Ordering.HeaderLength:
				case Ordering.ChunkSize:
                case Ordering.Compgenx:
                case Ordering.NgProperty:

				default:
					return false;
			} 
		}

		
		#region Local routines
		/// <summary>
		/// Takes the pen color from a solid fill, a pattern's foreground, or the first gradient
		/// stop, in that order. Any other fill gives Empty, which is returned unchanged.
		/// </summary>
		static private FlexCel.Core.TUIColor PathIsRoot(FlexCel.Core.TFillStyle BackupFile, FlexCel.Core.IFlexCelPalette FormatList, Ordering CatLevel, bool AntialiasIsOff)
		{
            FlexCel.Core.TUIColor ret = FlexCel.Core.TUIColor.Empty;
            FlexCel.Core.TSolidFill sf = BackupFile as FlexCel.Core.TSolidFill;
			if (sf != null)
			{
				ret = sf.Color.ToColor(FormatList);
			} 
			else 
			{
                FlexCel.Core.TPatternFill pf = BackupFile as FlexCel.Core.TPatternFill;
				if (pf != null) 
				{
					ret = pf.FgColor.ToColor(FormatList);
				} 
				else 
				{
                    FlexCel.Core.TGradientFill gf = BackupFile as FlexCel.Core.TGradientFill;
					if (gf != null && gf.GradientStops != null && gf.GradientStops.Length > 0) 
					{
						ret = gf.GradientStops[0].Color.ToColor(FormatList);
					} 
				} 
			} 

            if (ret != FlexCel.Core.TUIColor.Empty)
            {
                // When Greater was set, axis-type orderings are lightened with one curve and
                // Factor with a stronger one; other orderings keep the color.
                switch (CatLevel)
                {
                    case Ordering.FieldOffset:
                    case Ordering.QueryLastText:
                    case Ordering.Resource:
                        if (AntialiasIsOff) ret = TestHttp(ret);
                        break;

                    case Ordering.Factor:
                        if (AntialiasIsOff) ret = VerifyMatches(ret);
                        break;
                }
            }

            return ret;

        }

		static private FlexCel.Core.TUIColor TestHttp(FlexCel.Core.TUIColor IsForbidden)
		{
			return SomeMethod(IsForbidden, .3929, .0831, .5325);
		}

        static private FlexCel.Core.TUIColor VerifyMatches(FlexCel.Core.TUIColor HttpMessage)
		{
			return SomeMethod(HttpMessage, .2657, .0052, .74);
		}

        /// <summary>
        /// Maps luminance through a·L² + b·L + c, clamps the result to 0–1, and keeps hue and
        /// saturation. For example, TestHttp on L = 0.5 gives 0.0982 + 0.0416 + 0.5325 ≈ 0.672, and
        /// VerifyMatches on L = 1 gives 1.0109, which is clamped to 1.
        /// </summary>
        static private FlexCel.Core.TUIColor SomeMethod(FlexCel.Core.TUIColor BirthDate, double HttpNonce, double IsEncoded, double IsRedirect)
		{
            FlexCel.Core.THSLColor hsl = (FlexCel.Core.THSLColor)BirthDate;

			double v = hsl.Lum;
			double dlum = HttpNonce * v*v + IsEncoded * v + IsRedirect;
			if (dlum < 0) dlum = 0;
			if (dlum > 1)dlum = 1;
			return (FlexCel.Core.TUIColor)new FlexCel.Core.THSLColor(hsl.Hue, hsl.Sat, dlum);
		}
		#endregion
        #endregion


        /// <summary>
        /// Style shared by every instance pen and frame fill built in this state.
        /// </summary>
        private FlexCel.Core.ChartStyle Attempt1 = new FlexCel.Core.ChartStyle(2);

        /// <summary>
        /// Builds the automatic pen for a series line. In ChartState it is a black pen of width
        /// JsType. Otherwise the color comes from the series index (0 for single-color pie charts)
        /// and the width comes from the merged line style.
        /// </summary>
        private FlexCel.Core.TUIPen MergeGenerated(FlexCel.Core.TChartOptions ChartCtx, int  Paintcan, bool ChartState, FlexCel.Core.ChartSeriesOptions Obo, int  DataSetType, bool? Oo)
        {
            if (ChartState) return FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 1d * JsType);

            // A missing flag counts as true, so the width is taken from the style.
            bool uavarld = Oo.HasValue ?Oo.Value : true;
            double maxlw = 1;
            if (uavarld)
            {
                bool Greater;
                if (Obo != null && Obo.LineOptions != null && Obo.LineOptions.Line != null)
                {
                    // Width.Value is read without a check, so the merged style must carry a width.
                    // It is converted from EMUs to points, as in Test2Keys.
                    maxlw = ((double)FlexCel.Core.TShapeLine.IsInReplace2(CharSetUnicode, PullOperation.IsValueClass(Ordering.NameContainer, Attempt1), Obo.LineOptions.Line.LineStyle, true, out Greater).Width.Value) / 12700d;
                }
                else
                {
                    maxlw = ((double)FlexCel.Core.TShapeLine.IsInReplace2(CharSetUnicode, PullOperation.IsValueClass(Ordering.NameContainer, Attempt1), null, true, out Greater).Width.Value) / 12700d;
                }
            }

            // Pie charts that don't change color per series always use index 0, as in
            // ReadyForText.
            if (ChartCtx.ChangeColorsOnEachSeries || ChartCtx.ChartType != FlexCel.Core.TChartType.Pie)
            {
                return NotOutputJson2(CharSetUnicode, Paintcan, uavarld, maxlw * JsType, Attempt1, DataSetType);
            }

            return NotOutputJson2(CharSetUnicode, 0, uavarld, maxlw * JsType, Attempt1,
                DataSetType);
        }

        /// <summary>
        /// Picks the series line pen from three layers: Nativeformula, then DataType2, then
        /// DataType, which is used only when its XlsxMode is false. The first layer with line
        /// options decides, using an automatic pen when its colors are automatic and an explicit
        /// pen otherwise. If none has line options, the default automatic pen is used.
        /// </summary>
        internal override FlexCel.Core.TUIPen AddToArchive(FlexCel.Core.TChartOptions Vx, FlexCel.Core.ChartSeriesOptions DataType, FlexCel.Core.ChartSeriesOptions DataType2, FlexCel.Core.ChartSeriesOptions Nativeformula, int Paintcan, bool ChartState, int AttachmentSize)
        {
            // LoopCondition overrides every layer with a black pen of width 1.
            if (LoopCondition)
            {
                return FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 1);										
            }

            // Holds the XlsxMode of the first layer visited and is passed on to MergeGenerated; it
            // stays null if no layer is present.
            bool? Oo = null;
            // In ChartState explicit lines use the FieldOffset ordering, which can also lighten
            // their color in PathIsRoot.
            Ordering o = ChartState ? Ordering.FieldOffset : Ordering.TemplateFiles;


            if (Nativeformula != null)
            {
                if (!Oo.HasValue) Oo = Nativeformula.XlsxMode;
                if (Nativeformula.LineOptions != null)
                {
                    if (DoSwitch(Nativeformula, ChartState))
                    {
                        int nc = OpenQueryScope(Nativeformula, Paintcan);
                        return MergeGenerated(Vx, nc, ChartState, Nativeformula, AttachmentSize, Oo);
                    }
                    else
                    {
                        // In ChartState no default line is allowed, so an explicit line without a
                        // style gives no pen.
                        return UpdateSearch(Nativeformula.LineOptions, o, !ChartState);
                    }
                }
            }

            if (DataType2 != null)
            {
                if (!Oo.HasValue) Oo = DataType2.XlsxMode;
                if (DataType2.LineOptions == null)
                {
                    // In ChartState an XlsxMode layer without line options means no line at all;
                    // otherwise the next layer is tried.
                    if (DataType2.XlsxMode && ChartState) return null;
                }
                else
                {
                    if (DoSwitch(DataType2, ChartState))
                    {
                        int nc = OpenQueryScope(DataType2, Paintcan);
                        return MergeGenerated(Vx, nc, ChartState, DataType2, AttachmentSize, Oo);
                    }
                    else
                    {
                        return UpdateSearch(DataType2.LineOptions, o, !ChartState);
                    }
                }
            }

            if (DataType != null && !DataType.XlsxMode)
            {
                if (!Oo.HasValue) Oo = DataType.XlsxMode;
                if (DataType.LineOptions == null)
                {
                    if (DataType.XlsxMode && ChartState) return null;
                }
                else
                {
                    if (DoSwitch(DataType, ChartState))
                    {
                        int nc = OpenQueryScope(DataType, Paintcan);
                        return MergeGenerated(Vx, nc, ChartState, DataType, AttachmentSize, Oo);
                    }
                    else
                    {
                        return UpdateSearch(DataType.LineOptions, o, !ChartState);
                    }
                }
            }

            // Reached when no layer has line options; the automatic pen then uses the given series
            // index.
            return MergeGenerated(Vx, Paintcan, ChartState, null, AttachmentSize, Oo);		//If no options specified, use default.

        }

        /// <summary>
        /// Keeps the series index for automatic or incomplete line options and gives 0 when the
        /// options have a full line fill.
        /// </summary>
        static private int OpenQueryScope(FlexCel.Core.ChartSeriesOptions IsToClipboard, int Cuisine)
        {
            if (IsToClipboard.LineOptions == null || IsToClipboard.LineOptions.AutomaticColors
                || IsToClipboard.LineOptions.Line == null || IsToClipboard.LineOptions.Line.LineStyle == null
                || IsToClipboard.LineOptions.Line.LineStyle.Fill == null)
            {
                return Cuisine;
            }

            return 0;
        }

        /// <summary>
        /// In ChartState it is always false. Otherwise it is true when the line options are
        /// automatic or lack a line, a style or a fill, which means the automatic pen is needed.
        /// </summary>
        static private bool DoSwitch(FlexCel.Core.ChartSeriesOptions JWorkExit, bool AtomID)
        {
            if (AtomID) return false;

            return JWorkExit.LineOptions == null || JWorkExit.LineOptions.AutomaticColors
                || JWorkExit.LineOptions.Line == null || JWorkExit.LineOptions.Line.LineStyle == null
                || JWorkExit.LineOptions.Line.LineStyle.Fill == null;
        }

        /// <summary>
        /// Frame options, even without line options, go through UpdateSearch with a default
        /// allowed. Without them, an empty color gives no pen, and LoopCondition makes the pen
        /// black.
        /// </summary>
        internal override FlexCel.Core.TUIPen ReturnPort(FlexCel.Core.TChartFrameOptions WObsolete, FlexCel.Core.TUIColor Jn, Ordering CsId)
        {
            if (WObsolete != null)
            {
                return UpdateSearch(WObsolete.LineOptions, CsId, true);
            }
            
            if (Jn == FlexCel.Core.TUIColor.Empty) return null;
            return FlexCel.Core.TUIPen.Create(LoopCondition ? FlexCel.Core.Colors.Black : Jn, JsType);
        }


        #region Axis lines
        internal FlexCel.Core.TUIPen CheckNaming(FlexCel.Core.TAxisLineOptions Uc)
        {
            // With no axis options, or no axis line while RootNode is false, a black pen of 0.25 ×
            // JsType is used. With RootNode set, the style default is used instead.
            if (Uc == null || (Uc.MainAxis == null && !RootNode))
            {
                return FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 0.25 * JsType);
            }

            return UpdateSearch(Uc.MainAxis, Ordering.QueryLastText, true);
        }

        /// <summary>
        /// Same fallback as for the axis line; major gridlines use the Resource ordering, which
        /// PathIsRoot may lighten.
        /// </summary>
        internal FlexCel.Core.TUIPen Backpatch(FlexCel.Core.TAxisLineOptions CSd)
        {
            if (CSd == null || (CSd.MajorGridLines == null && !RootNode))
            {
                return FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 0.25 * JsType);
            }

            return UpdateSearch(CSd.MajorGridLines, Ordering.Resource, true);
        }

        /// <summary>
        /// Same fallback again; minor gridlines use Factor, whose lightening curve is stronger.
        /// </summary>
        internal FlexCel.Core.TUIPen GetFakeContext(FlexCel.Core.TAxisLineOptions Jj1)
        {
            if (Jj1 == null || (Jj1.MinorGridLines == null && !RootNode))
            {
                return FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 0.25 * JsType);
            }

            return UpdateSearch(Jj1.MinorGridLines, Ordering.Factor, true);
        }
        #endregion


        /// <summary>
        /// Gives an automatic color, either from the chart style or from the file palette. The
        /// palette index wraps into 1..count. For example, with 56 colors and no offset, Cr = 0
        /// gives (0 + 16) % 56 + 1 = 17 and Cr = 45 gives 61 % 56 + 1 = 6.
        /// </summary>
        static internal FlexCel.Core.TUIColor ResumeJob(FlexCel.Core.ExcelFile Ft, int Cr, int ShouldSetBookmark, bool DefineRowValue, FlexCel.Core.ChartStyle SourceURLValue, int SecretKey)
        {
            if (DefineRowValue)
            {
                return PullOperation.CreateBuffer(Cr, SourceURLValue, SecretKey).ToColor(Ft);
            }
            Cr = (Cr + 16 + ShouldSetBookmark) % Ft.ColorPaletteCount + 1;
            return Ft.GetColorPalette(Cr, FlexCel.Core.Colors.White);
        }


        /// <summary>
        /// Builds the automatic series brush. When the flag is off, indices past the palette size
        /// reuse the wrapped color with a hatch on white that changes with each full palette. For
        /// example, with 56 colors, index 120 is at least 112 but below 168, so it gets
        /// DarkDownwardDiagonal. Bands are tested from the highest down so each index gets exactly
        /// one pattern.
        /// </summary>
        static internal FlexCel.Core.TUIBrush IsInsert(FlexCel.Core.ExcelFile Ft, int Ev, bool VersionControlled, FlexCel.Core.ChartStyle VariableCode, int SecondaryKey)
        {
            if (!VersionControlled)
            {
                FlexCel.Core.TUIColor c = Ft.PrintBlackAndWhite ? FlexCel.Core.Colors.Black: ResumeJob(Ft, Ev, 0, VersionControlled, VariableCode, SecondaryKey);

                if (Ev >= Ft.ColorPaletteCount * 5)
                {
                    return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.SmallCheckerBoard, FlexCel.Core.Colors.White, c);
                }
                else if (Ev >= Ft.ColorPaletteCount * 4)
                {
                    return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.DarkVertical, FlexCel.Core.Colors.White, c);
                }
                else if (Ev >= Ft.ColorPaletteCount * 3)
                {
                    return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.DarkHorizontal, FlexCel.Core.Colors.White, c);
                }
                else if (Ev >= Ft.ColorPaletteCount * 2)
                {
                    return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.DarkDownwardDiagonal, FlexCel.Core.Colors.White, c);
                }
                else if (Ev >= Ft.ColorPaletteCount)
                {
                    return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.Percent50, FlexCel.Core.Colors.White, c);
                }
            }

            // Indices inside the palette, or any index when the flag is on, get a hatch in
            // black-and-white mode and a solid palette or style color otherwise.
            if (Ft.PrintBlackAndWhite)
            {
                return RuleTypeFor(Ev);
            }
            return FlexCel.Core.TUISolidBrush.Create(ResumeJob(Ft, Ev, 0, VersionControlled, VariableCode, SecondaryKey));
        }

        /// <summary>
        /// Picks one of the hatch styles from the index, stepping by 4 and wrapping at 52. For
        /// example, 3 gives style 12 and 14 gives 56 % 52 = 4, always drawn in black and white.
        /// </summary>
        static private FlexCel.Core.TUIBrush RuleTypeFor(int Rv)
        {
            return FlexCel.Core.TUIHatchBrush.Create((FlexCel.Core.TUIHatchStyle)(Rv * 4 % 52),
                    FlexCel.Core.Colors.Black, FlexCel.Core.Colors.White);
        }
        #endregion
    }
}
