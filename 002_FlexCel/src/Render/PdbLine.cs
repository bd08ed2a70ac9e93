/*
 * Produces the brushes, pens, colors, marker shapes and axis number formats used to draw a chart.
 * Options are searched from the most specific to the most general: the per-point entry, then the
 * series-wide entry at index -1, then the chart default. If none gives an explicit style, an
 * automatic color is taken from the workbook palette by series or point index. Fills go through
 * RemoveUnary and GetIPEndPoint, with InternalTaskTriggers building the brush for inverted
 * negative values. Lines go through UpperCaseTest and GetFileContent, which merge the user line
 * style with a default style picked by the ProxyGenerator context. The instance fields hold the
 * shared ChartStyle and the flags that change these fallbacks.
 */
namespace FlexCel.Render
{
	using System;
	using System.Drawing;
	
	using FlexCel.Core;

    internal partial class PdbLine : OEM_ID
    {
        /// <summary>
        /// When false, the axis and gridline pen methods return a thin black pen if the matching
        /// line option is null; when true they pass the null to UpperCaseTest, which builds the pen
        /// from the default style.
        /// </summary>
        private bool Changing;
        /// <summary>
        /// Its CommitCount flag is combined with the caller's flag in Progress.
        /// </summary>
        private GsaslProperty ModulesHolders;
        /// <summary>
        /// Passed to the default fill and line lookups for frames, axes, gridlines and automatic
        /// series lines, so all of them resolve against the same style.
        /// </summary>
        private ChartStyle TransactionLogManager = new ChartStyle(2);

        const double pdbDefaultQuad2Bottom = 2.5;
        const double pdbDefaultRated10Ourselves = 5.0;
        const double pdbDefaultQuad2Top = 2.5;
        const double pdbDtmWalkStepThird = 1.05;
        const double pdbHexFactor = 0.050000000000000044;
        internal const double ProvRsaFull = 5.0;
        const int tmWalkStepWhole = 10000;
        const bool vfwLastCheck = true;


        /// <summary>
        /// Passes every argument straight to the base renderer; this class adds no setup of its
        /// own.
        /// </summary>
        public PdbLine(Action2 workbookcontext, ExcelFile workbook, TShapeProperties shapeoriginal, InfoModule infomoduleclient, TUIRectangle strreplace, TUIRectangle rect, double pcnt, TClippingStyle shapestyles, bool guideinit) : base(workbookcontext, workbook, shapeoriginal, infomoduleclient, strreplace, rect, pcnt, shapestyles, guideinit)
        {
        }

        /// <summary>
        /// Builds the renderer from the values already held in a SpritePackage, in the same order
        /// as the main constructor.
        /// </summary>
        public PdbLine(SpritePackage p) : base(p.LockObject, p.IsVirtual, p.ThisBinding, p.InvalidAddress, p.TabControl1, p.ThisSym, p.CheckRed, p.ChainLinks, p.JsClustered)
        {
        }

        /// <summary>
        /// Returns the first options object that has PieOptions: the entry for the given index,
        /// then the series-wide entry at -1, then the supplied fallback. For example, if entry 3
        /// has no pie options but entry -1 does, index 3 resolves to entry -1. Returns null if none
        /// has them.
        /// </summary>
        private static ChartSeriesOptions AddEnumMembers(ChartSeriesOptions nullareafw, TSeriesOptionsList ctadbstatic, int writesubtype)
        {
            if (ctadbstatic[writesubtype] != null && ctadbstatic[writesubtype].PieOptions != null)
                return ctadbstatic[writesubtype];
            if (ctadbstatic[-1] != null && ctadbstatic[-1].PieOptions != null)
                return ctadbstatic[-1];
            if (nullareafw != null && nullareafw.PieOptions != null)
                return nullareafw;
            return null;
        }

        /// <summary>
        /// Uses the same lookup order as AddEnumMembers, but tests for MiscOptions instead of
        /// PieOptions.
        /// </summary>
        private static ChartSeriesOptions GuessHintType(ChartSeriesOptions streamsqueued, TSeriesOptionsList profilewritechars, int handlerattempts)
        {
            if (profilewritechars[handlerattempts] != null && profilewritechars[handlerattempts].MiscOptions != null)
                return profilewritechars[handlerattempts];
            if (profilewritechars[-1] != null && profilewritechars[-1].MiscOptions != null)
                return profilewritechars[-1];
            if (streamsqueued != null && streamsqueued.MiscOptions != null)
                return streamsqueued;
            return null;
        }

        /// <summary>
        /// If the second options object has fill options, its InvertNegativeValues setting wins,
        /// even when that setting is false. The first object is read only when the second lacks
        /// fill options. Inversion is always off when the caller does not ask for it.
        /// </summary>
        internal static bool SetWriteRole(ChartSeriesOptions pairing, ChartSeriesOptions promisejar, bool needshavenew)
        {
            if (!needshavenew)
                return false;
            if (promisejar != null && promisejar.FillOptions != null)
                return promisejar.FillOptions.InvertNegativeValues;
            return pairing != null && pairing.FillOptions != null && pairing.FillOptions.InvertNegativeValues;
		}

        /// <summary>
        /// True only for an explicit fill, meaning fill options exist and automatic colors are off.
        /// </summary>
        internal static bool CheckVersion(ChartSeriesOptions klpptmplt)
        {
            return klpptmplt != null && klpptmplt.FillOptions != null && !klpptmplt.FillOptions.AutomaticColors;
        }

		/// <summary>
		/// The single &amp; evaluates both flags without short-circuiting. The result is true when
		/// the shared CommitCount and the caller's flag are both set; otherwise it depends only on
		/// whether line options exist.
		/// </summary>
		internal bool Progress(bool CatchDelegates, ChartSeriesOptions UnCamelCase)
		{
            if (this.ModulesHolders.CommitCount & CatchDelegates)
				return true;
			else 
				return UnCamelCase != null && UnCamelCase.LineOptions != null;
		}

		internal static bool SetBoundary(ChartSeriesOptions ServiceTyped)
		{
			return ServiceTyped != null && ServiceTyped.MarkerOptions != null;
        }

        /// <summary>
        /// Builds a fill brush from fill options. The last flag asks for the brush used on negative
        /// values. A null fill style means "use the default style for this context", while NoFill
        /// returns null, so nothing is painted.
        /// </summary>
        private static TUIBrush RemoveUnary(Action2 headercenterodd, ExcelFile launchdirect, TUIRectangle footerleftpage, ChartFillOptions promisestate, ProxyGenerator inheritanceextpartid, ChartStyle isattached, bool modalscrollleft)
        {
            TFillStyle fillstyle;
            bool InvertedFill = false;
            TShapeFill shapefill = promisestate == null ? null : promisestate.Fill;

            // An explicit inverted fill is used as given. It is recorded in InvertedFill so that
            // the brush is not inverted a second time further down.
            if (modalscrollleft)
            {
                ChartSeriesFillOptions cfo = (ChartSeriesFillOptions)promisestate;
                if ((cfo != null) && (cfo.InvertedFill != null))
                {
                    shapefill = cfo.InvertedFill;
                    InvertedFill = true;
                }
            }

            // With no options, or when FSharpProviders matches, the fill style is left null so
            // GetIPEndPoint falls back to the default fill for the context.
            if ((promisestate == null) || FSharpProviders(inheritanceextpartid, shapefill))
                fillstyle = null;
            else
            {
                if (shapefill == null)
                    fillstyle = null;
                else if (shapefill.FillStyle.FillStyleType == TFillType.NoFill || !shapefill.HasFill)
                    return null;
                else
                    fillstyle = shapefill.GetFill(launchdirect);
            }

            // Scale 1 and no shape properties: chart fills are not scaled here.
            TUIBrush result = GetIPEndPoint(headercenterodd, launchdirect, fillstyle, footerleftpage, inheritanceextpartid, isattached, 1d, null);
            try
            {
                // Inversion is needed but there is no explicit inverted fill, so one is derived
                // from the normal brush. InternalTaskTriggers nulls result when it reuses that
                // brush, so the Dispose below runs only when a separate brush was created.
                if (modalscrollleft && !InvertedFill)
                {
                    TUIBrush invertedResult = InternalTaskTriggers(ref result);
                    if (result != null)
                        result.Dispose();
                    return invertedResult;
                }
                return result;
            }
            catch 
            {
                // Frees the brush before rethrowing, so a failure during inversion does not leak
                // it.
                if (result != null)
                    result.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Derives the negative-value brush and transfers ownership through the ref parameter.
        /// Texture and gradient brushes are reused: the ref is set to null so the caller does not
        /// dispose them. Solid and hatch brushes get a new brush, and the caller must dispose the
        /// original.
        /// </summary>
        private static TUIBrush InternalTaskTriggers(ref TUIBrush timeout)
        {
            if (timeout == null)
                return null;
            
            // A solid fill becomes plain white when inverted.
            if (timeout is TUISolidBrush)
                return ChannelIDSet();
            
            if (timeout is TUITextureBrush)
            {
                TUIBrush TmpResult = timeout;
                timeout = null;
                return TmpResult;
            }
            
            TUIHatchBrush hb = timeout as TUIHatchBrush;
            
            // The hatch pattern is kept with its background and foreground colors swapped.
            if (hb != null)
            {
                return TUIHatchBrush.Create(hb.HatchStyle, hb.BackgroundColor, hb.ForegroundColor);
            }
            
            TUILinearGradientBrush lgb = timeout as TUILinearGradientBrush;
            if (lgb != null)
            {
                TUIBrush TmpResult = timeout;
                timeout = null;
                // The gradient blend is inverted in place on the reused brush.
                lgb.InvertBlend();
                return TmpResult;
            }
            
            TUIPathGradientBrush pgb = timeout as TUIPathGradientBrush;
            if (pgb != null)
            {
                TUIBrush TmpResult = timeout;
                timeout = null;
                pgb.InvertBlend();
                return TmpResult;
            }

            // Any other brush type gives no inverted brush; the caller still disposes the
            // original.
            return null;
        }

        /// <summary>
        /// True only when there is no shape fill and the context is FolderErrors.
        /// </summary>
        private static bool FSharpProviders(ProxyGenerator ArraySchemaStates, TShapeFill pDefaultDisabledPred)
        {
            return pDefaultDisabledPred == null && ArraySchemaStates == ProxyGenerator.FolderErrors;
        }

        /// <summary>
        /// Picks the automatic palette brush. A pie chart with ChangeColorsOnEachSeries off uses
        /// index 0 for every call, so all its slices share one color; all other charts use the
        /// given index.
        /// </summary>
        private static TUIBrush TestAverage(ExcelFile mixedeventsintru, TChartOptions portugueseimitar, int forthdimbrks, bool oneorigint, ChartStyle ufehashedcode, int gisreviewed)
        {
            if (portugueseimitar.ChangeColorsOnEachSeries || portugueseimitar.ChartType != TChartType.Pie)
                return ReloadLoaded(mixedeventsintru, forthdimbrks, oneorigint, ufehashedcode, gisreviewed);
            else
                return ReloadLoaded(mixedeventsintru, 0, oneorigint, ufehashedcode, gisreviewed);
        }

        /// <summary>
        /// Same as ExportKey with inversion for negative values turned off.
        /// </summary>
        internal static TUIBrush GetCurrentChar(Action2 idexceptandanother, ExcelFile mixedeventsintru, TUIRectangle newloggeduser, TChartOptions chartloader, ChartSeriesOptions knockoutctdev, ChartSeriesOptions msbuilderservice, ChartSeriesOptions internaltimelog, int unusedinrule, ChartStyle ufehashedcode, int shortgimpral)
        {
            return ExportKey(idexceptandanother, mixedeventsintru, newloggeduser, chartloader, knockoutctdev, msbuilderservice, internaltimelog, unusedinrule, ufehashedcode, shortgimpral, false);
        }

        /// <summary>
        /// The first options argument checked that has FillOptions decides the fill, in this order:
        /// MinWriteQueue (third), then TimeTypeWrite (second), then MaximumWriteQueue (first). An
        /// automatic fill gives the palette brush, or white when the inverted brush is asked for.
        /// An explicit fill goes through RemoveUnary in the AsyncOneWay context.
        /// </summary>
        internal static TUIBrush ExportKey(Action2 TimeStamp, ExcelFile EmailsActioned, TUIRectangle NullableTyped, TChartOptions BuiltinNamed, ChartSeriesOptions MaximumWriteQueue, ChartSeriesOptions TimeTypeWrite, ChartSeriesOptions MinWriteQueue, int TrackHistory, ChartStyle OriginalPath, int MinHistory, bool FSharpProviders)
        {
            if (MinWriteQueue != null && MinWriteQueue.FillOptions != null)
            {
                if (MinWriteQueue.FillOptions.AutomaticColors)
                    if (FSharpProviders)
                        return ChannelIDSet();
                    else
                        return TestAverage(EmailsActioned, BuiltinNamed, TrackHistory, MinWriteQueue.XlsxMode, OriginalPath, MinHistory);
                else
                    return RemoveUnary(TimeStamp, EmailsActioned, NullableTyped, MinWriteQueue.FillOptions, ProxyGenerator.AsyncOneWay, OriginalPath, FSharpProviders);
            }
            else if (TimeTypeWrite != null && TimeTypeWrite.FillOptions != null)
            {
                if (TimeTypeWrite.FillOptions.AutomaticColors)
                    if (FSharpProviders)
                        return ChannelIDSet();
                    else
                        return TestAverage(EmailsActioned, BuiltinNamed, TrackHistory, TimeTypeWrite.XlsxMode, OriginalPath, MinHistory);
                else
                    return RemoveUnary(TimeStamp, EmailsActioned, NullableTyped, TimeTypeWrite.FillOptions, ProxyGenerator.AsyncOneWay, OriginalPath, FSharpProviders);
            }
            else if (MaximumWriteQueue != null && MaximumWriteQueue.FillOptions != null)
            {
                if (MaximumWriteQueue.FillOptions.AutomaticColors)
                    if (FSharpProviders)
                        return ChannelIDSet();
                    else
                        return TestAverage(EmailsActioned, BuiltinNamed, TrackHistory, MaximumWriteQueue.XlsxMode, OriginalPath, MinHistory);
                else
                    return RemoveUnary(TimeStamp, EmailsActioned, NullableTyped, MaximumWriteQueue.FillOptions, ProxyGenerator.AsyncOneWay, OriginalPath, FSharpProviders);
            }
            else
                if (FSharpProviders)
                    return ChannelIDSet();
                else
                {
                    // None of the options has fill settings, so the automatic brush takes its
                    // XlsxMode from the most specific non-null options.
                    bool xlsxModeOk = GetRSACryptoServiceProvider(MaximumWriteQueue, TimeTypeWrite, MinWriteQueue);
                    return TestAverage(EmailsActioned, BuiltinNamed, TrackHistory, xlsxModeOk, OriginalPath, MinHistory);
                }
        }

        /// <summary>
        /// The brush for an automatic fill that is drawn inverted.
        /// </summary>
        private static TUIBrush ChannelIDSet()
        {
            return TUISolidBrush.Create(Colors.White);
        }

        /// <summary>
        /// Later assignments overwrite earlier ones, so the priority is minwriteq, then evntqueue,
        /// then maxwriteq, the same order as ExportKey. Returns true when all three are null.
        /// </summary>
        private static bool GetRSACryptoServiceProvider(ChartSeriesOptions maxwriteq, ChartSeriesOptions evntqueue, ChartSeriesOptions minwriteq)
        {
            bool result = true;
            if (maxwriteq != null)
                result = maxwriteq.XlsxMode;
            if (evntqueue != null)
                result = evntqueue.XlsxMode;
            if (minwriteq != null)
                result = minwriteq.XlsxMode;
            return result;
        }

        /// <summary>
        /// True as soon as any series-wide entry (-1) or chart SeriesOptions is in XlsxMode. False
        /// when some options exist but none are in that mode.
        /// </summary>
        private static bool GetRevert(TChartOptions[] FSharpProviders, ChartSeries[] ArraySchemaStates)
        {
            bool hasAnySeriesOptions = false;

            for (int i = 0; i < ArraySchemaStates.Length; i++)
            {
                if (ArraySchemaStates[i].Options[-1] != null)
                {
                    if (ArraySchemaStates[i].Options[-1].XlsxMode)
                        return true;
                    hasAnySeriesOptions = true;
                }
            }

            for (int i = 0; i < FSharpProviders.Length; i++)
            {
                if (FSharpProviders[i].SeriesOptions != null)
                {
                    if (FSharpProviders[i].SeriesOptions.XlsxMode)
                        return true;
                    hasAnySeriesOptions = true;
                }
            }

            if (!hasAnySeriesOptions)
                return true; //No options at all, better to render them in the new format.
            
            return false;
        }

        /// <summary>
        /// Frame background. Frame options that have fill options or are in XlsxMode go through
        /// RemoveUnary, even when FillOptions is null; a null FillOptions then yields the default
        /// fill for the context. Without frame options, the plain color is used, and an Empty color
        /// means no background.
        /// </summary>
        internal override TUIBrush ValidIfTrue(Action2 attachevents, ExcelFile tokenvalidate, TUIRectangle maxqueuedempty, TChartFrameOptions dtmptvalidate, TUIColor piecewritesize, ProxyGenerator writequeuhrmin)
        {
            if (dtmptvalidate != null)
            {
                if (dtmptvalidate.FillOptions != null || dtmptvalidate.XlsxMode)
                    return RemoveUnary(attachevents, tokenvalidate, maxqueuedempty, dtmptvalidate.FillOptions, writequeuhrmin, this.TransactionLogManager, false);
            }
            if (piecewritesize == TUIColor.Empty)
                return null;

            return TUISolidBrush.Create(piecewritesize);
        }

        /// <summary>
        /// With no line given and defaults not requested, no pen is made. Otherwise the pen is
        /// built at the renderer's zoom, CheckRed.
        /// </summary>
        internal override TUIPen UpperCaseTest(ChartLineOptions GBitsPerByte, ProxyGenerator SimpleContext, bool MDyearday)
        {
            if (GBitsPerByte == null || GBitsPerByte.Line == null)
            {
                if (!MDyearday)
                    return null;
            }

            return GetFileContent(this.IsVirtual, GBitsPerByte, SimpleContext, this.TransactionLogManager, MDyearday, base.CheckRed);
        }

        /// <summary>
        /// Merges the given fill with the default fill for the context and style. A null result
        /// means there is nothing to paint.
        /// </summary>
        private static TUIBrush GetIPEndPoint(Action2 Description, ExcelFile fileinformationr, TFillStyle defaultfill, TUIRectangle timer, ProxyGenerator retval, ChartStyle MinStringWriter, double scaling2, TShapeProperties ThisTypedefine)
        {
            bool NotASeriesFill;
            TFillStyle fillstyle = TShapeFill.GetHistory(fileinformationr, Friend.BrokenMethod(retval, MinStringWriter), defaultfill, out NotASeriesFill);
            if (fillstyle == null)
                return null;
            return SpritePackage.GetPinvokeMap(timer, Description, fileinformationr, fillstyle, scaling2, ThisTypedefine);
        }

        /// <summary>
        /// Builds a pen from the user line style merged with the default line style for the
        /// context. A line explicitly marked as having no line returns null, even when defaults are
        /// requested.
        /// </summary>
        private static TUIPen GetFileContent(ExcelFile proctid, ChartLineOptions itemradix, ProxyGenerator pointdatetype, ChartStyle minrescritclasstypencard, bool usedefault, double pcnt)
        {
            TLineStyle userlinestyle = null;
            if (itemradix != null && itemradix.Line != null)
            {
                if (!itemradix.Line.HasLine)
                    return null;
                userlinestyle = itemradix.Line.LineStyle;
            }

            if (userlinestyle == null && !usedefault)
                return null;

            bool NotASeriesLine;
            // The out flag is passed to FSharpDocument, which uses it to decide whether to adjust
            // the color's luminance.
            TLineStyle linestyle = TShapeLine.NewObjectId(proctid, Friend.CreateLines(pointdatetype, minrescritclasstypencard), userlinestyle, usedefault, out NotASeriesLine);
            // A pen needs a paintable fill and a width; otherwise nothing is drawn.
            if (linestyle == null || linestyle.Fill == null || linestyle.Fill is TNoFill || !linestyle.Width.HasValue)
                return null;

            // Widths are stored in EMU, at 12700 per point, and are then scaled by zoom. For
            // example, 9525 EMU is 0.75 pt, which becomes 1.5 at pcnt 2.
            TUIPen res = TUIPen.Create(FSharpDocument(linestyle.Fill, proctid, pointdatetype, NotASeriesLine), linestyle.Width.Value / 12700.0 * pcnt);

            if (res == null)
                return null;

            if (linestyle.Dashing.HasValue)
                res.DashStyle = SpritePackage.AppendVDir(linestyle.Dashing.Value);

            // In the contexts where PendingRequests is true, cap and join come only from the user
            // style, so the default style cannot override them. In all other contexts the merged
            // style is used.
            TLineStyle LastNotNullStyle = PendingRequests(pointdatetype) ? userlinestyle : (linestyle);

            if (LastNotNullStyle != null && LastNotNullStyle.LineCap.HasValue)
                res.LineCap = LastNotNullStyle.LineCap.Value;
            else
                if (PendingRequests(pointdatetype))
                    res.LineCap = TLineCap.Round;
                else
                    res.LineCap = TLineCap.Flat;

            if (LastNotNullStyle != null && LastNotNullStyle.Join.HasValue)
                res.LineJoin = LastNotNullStyle.Join.Value;
            else
                res.LineJoin = TLineJoin.Round;
            
            
            if (linestyle.MiterLim.HasValue)
                res.MiterLimit = linestyle.MiterLim.Value;

            res.Zoom100 = pcnt;

            if (linestyle.HeadArrow.HasValue)
                res.HeadArrow = linestyle.HeadArrow.Value;

            if (linestyle.TailArrow.HasValue)
                res.TailArrow = linestyle.TailArrow.Value;

            return res;
        }

        /// <summary>
        /// True for DrawingSurface, CatchHandler and AsyncOneWay, and false for every other
        /// context.
        /// </summary>
        private static bool PendingRequests(ProxyGenerator expectstrategy)
        {
            switch (expectstrategy)
            {
                case ProxyGenerator.Blocked:
                case ProxyGenerator.ReadQuery:
                case ProxyGenerator.LastWriteDate:
                case ProxyGenerator.VS2010Project:
                    return false;

                case ProxyGenerator.DrawingSurface:
                case ProxyGenerator.CatchHandler:
                case ProxyGenerator.AsyncOneWay:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Takes the pen color from the fill: the solid color, the pattern foreground, or the first
        /// gradient stop. Any other fill type, or a gradient with no stops, gives Empty.
        /// </summary>
        private static TUIColor FSharpDocument(TFillStyle fill, IFlexCelPalette pal, ProxyGenerator proxytest, bool NotASeriesFill)
        {
            TUIColor result = TUIColor.Empty;
            TSolidFill sf = fill as TSolidFill;
            if (sf != null) result = sf.Color.ToColor(pal);
            else
            {
                TPatternFill pf = fill as TPatternFill;
                if (pf != null) result = pf.FgColor.ToColor(pal);
                else
                {
                    TGradientFill gf = fill as TGradientFill;
                    if (gf != null && gf.GradientStops != null && gf.GradientStops.Length > 0) result = gf.GradientStops[0].Color.ToColor(pal);
                }
            }

            // Only the axis and gridline contexts, and only when the lookup set NotASeriesFill,
            // get their luminance remapped; an Empty color is left as is.
            if (result != TUIColor.Empty)
            {
                switch (proxytest)
                {
                    case ProxyGenerator.FolderErrors:
                    case ProxyGenerator.ImportCss:
                    case ProxyGenerator.StartOnLoad:
                        if (NotASeriesFill)
                            result = TestObject(result);
                        break;

                    case ProxyGenerator.MinRadix:
                        if (NotASeriesFill)
                            result = Ignore(result);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Remaps luminance with the quadratic in TwoWay. For example, L=0 gives 0.5325 and L=0.5
        /// gives about 0.672. L=1 gives 1.0085, which is clamped to 1.
        /// </summary>
        private static TUIColor TestObject(TUIColor clr)
        {
            return TwoWay(clr, 0.3929, 0.0831, 0.5325);
        }

        /// <summary>
        /// Same remap with other coefficients: L=0 gives 0.74, and L=1 gives 1.0109, which is
        /// clamped to 1.
        /// </summary>
        private static TUIColor Ignore(TUIColor clr)
        {
            return TwoWay(clr, 0.2657, 0.0052, 0.74);
        }

        /// <summary>
        /// New luminance = a*L*L + b*L + c, clamped to the range 0..1. Hue and saturation are kept.
        /// </summary>
        private static TUIColor TwoWay(TUIColor clr, double SetRegC1, double HotKeyLabel, double IsEffectiveControl)
        {
            THSLColor color = (THSLColor)clr;
            double lum = color.Lum;
            double NewLum = SetRegC1 * lum * lum + HotKeyLabel * lum + IsEffectiveControl;
            
            if (NewLum < 0)
                NewLum = 0;
            if (NewLum > 1)
                NewLum = 1;

            return new THSLColor(color.Hue, color.Sat, NewLum);
        }

        /// <summary>
        /// Builds the automatic series line pen. With AllTargets set it is always a black pen 1
        /// unit wide times zoom. test2 defaults to true when unset.
        /// </summary>
        private TUIPen BindTake(TChartOptions GetObjectNames, int buildcol, bool AllTargets, ChartSeriesOptions MaxTable, int firsttabarg, bool? test2)
        {
            if (AllTargets)
                return TUIPen.Create(Colors.Black, 1 * base.CheckRed);
            TUIPen result;
            bool Minmax2;
            double LineWidth = 1;
            bool Minmax1 = test2.HasValue ? test2.Value : true;
            // In this mode the width comes from the default line style for the AsyncOneWay
            // context, merged with the series line style when there is one; otherwise it stays 1.
            if (Minmax1)
            {
                if (MaxTable != null && MaxTable.LineOptions != null && MaxTable.LineOptions.Line != null)
                    LineWidth = TShapeLine.NewObjectId(this.IsVirtual, Friend.CreateLines(ProxyGenerator.AsyncOneWay, this.TransactionLogManager), MaxTable.LineOptions.Line.LineStyle, true, out Minmax2).Width.Value / 12700.0;
                else
                    LineWidth = TShapeLine.NewObjectId(this.IsVirtual, Friend.CreateLines(ProxyGenerator.AsyncOneWay, this.TransactionLogManager), null, true, out Minmax2).Width.Value / 12700.0;
            }

            // Uses the same pie rule as TestAverage: a pie chart with ChangeColorsOnEachSeries off
            // uses index 0 for all points.
            if (GetObjectNames.ChangeColorsOnEachSeries || GetObjectNames.ChartType != TChartType.Pie)
                result = RegisterFile(this.IsVirtual, buildcol, Minmax1, LineWidth * base.CheckRed, this.TransactionLogManager, firsttabarg);
            else
                result = RegisterFile(this.IsVirtual, 0, Minmax1, LineWidth * base.CheckRed, this.TransactionLogManager, firsttabarg);

            return result;
        }

        /// <summary>
        /// Picks the series line pen from the point options (mapcode), then the series options
        /// (MaxWhere), then the chart default (earlierp3). The chart default is used only when it
        /// is not in XlsxMode. test2 takes the XlsxMode of the first non-null options examined.
        /// </summary>
        internal override TUIPen Discover(TChartOptions NameWas, ChartSeriesOptions earlierp3, ChartSeriesOptions MaxWhere, ChartSeriesOptions mapcode, int mapquery, bool keyfollows, int deftabarg)
        {
            bool? test2 = new bool?();
            // keyfollows picks the default-style context for explicit lines. It also makes
            // ProcessFor return false, so automatic handling is reached only through the final
            // fallback.
            ProxyGenerator HotKeyAccel = keyfollows ? ProxyGenerator.LastWriteDate : ProxyGenerator.VS2010Project;
			if (mapcode != null)
			{
				if (!test2.HasValue)
					test2 = mapcode.XlsxMode;
				// Point options without LineOptions do not return here; the search moves on to the
				// series options.
				if (mapcode.LineOptions != null)
				{
					if (ProcessFor(mapcode, keyfollows))
					{
                        int buildcol = this.TestMapString(mapcode, mapquery);
                        return BindTake(NameWas, buildcol, keyfollows, mapcode, deftabarg, test2);
					}
					else
						return this.UpperCaseTest(mapcode.LineOptions, HotKeyAccel, !keyfollows );

				}
			}
			if (MaxWhere != null)
			{
				if (!test2.HasValue)
					test2 = MaxWhere.XlsxMode;
				if (MaxWhere.LineOptions == null)
				{
					// A series in XlsxMode with no line options gets no pen at all when keyfollows
					// is set.
					if (MaxWhere.XlsxMode && keyfollows)
						return null;
				}
				else if (ProcessFor(MaxWhere, keyfollows))
				{
                    int buildcol = this.TestMapString(MaxWhere, mapquery);
                    return BindTake(NameWas, buildcol, keyfollows, MaxWhere, deftabarg, test2);
				}
				else
                    return this.UpperCaseTest(MaxWhere.LineOptions, HotKeyAccel, !keyfollows );
			}

            if (earlierp3 != null && ! earlierp3.XlsxMode) 
			{
				if (!test2.HasValue)
					test2 = earlierp3.XlsxMode;
				if (earlierp3.LineOptions == null)
				{
					if (earlierp3.XlsxMode && keyfollows)
						return null;
				}
				else if (ProcessFor(earlierp3, keyfollows))
				{
                    int buildcol = this.TestMapString(earlierp3, mapquery);
                    return BindTake(NameWas, buildcol, keyfollows, earlierp3, deftabarg, test2);
				}
				else
					return this.UpperCaseTest(earlierp3.LineOptions, HotKeyAccel, !keyfollows );
			}

            // Nothing gave a decision, so an automatic pen is made from the original index.
            return BindTake(NameWas, mapquery, keyfollows, null, deftabarg, test2);
        }

        /// <summary>
        /// An automatic line keeps its palette index. An explicit line whose style is incomplete
        /// uses index 0.
        /// </summary>
        private int TestMapString(ChartSeriesOptions idexceptandlog, int saveto)
        {
            if (idexceptandlog.LineOptions == null || idexceptandlog.LineOptions.AutomaticColors)
                return saveto;
            
            return 0;
        }

        /// <summary>
        /// The line counts as automatic when any link from LineOptions down to the line's fill is
        /// missing, or when AutomaticColors is set. It never counts as automatic when lbracetoken
        /// is true.
        /// </summary>
        private static bool ProcessFor(ChartSeriesOptions winlockdir, bool lbracetoken)
        {
            if (lbracetoken)
                return false;
            return winlockdir.LineOptions == null || winlockdir.LineOptions.AutomaticColors || winlockdir.LineOptions.Line == null || winlockdir.LineOptions.Line.LineStyle == null || winlockdir.LineOptions.Line.LineStyle.Fill == null;
        }

        /// <summary>
        /// Frame border. With options, the pen is built with defaults allowed. Without options, a
        /// plain pen 1 unit wide times zoom is used, or none when the color is Empty.
        /// </summary>
        internal override TUIPen SpawnMethod(TChartFrameOptions keychnagedit, TUIColor msglen, ProxyGenerator nullassureoki)
        {
            if (keychnagedit != null)
                return this.UpperCaseTest(keychnagedit.LineOptions, nullassureoki, true);

            if (msglen == TUIColor.Empty)
                return null;

            return TUIPen.Create(msglen, base.CheckRed);
        }

        /// <summary>
        /// Axis line. The fallback is a black pen 0.25 wide times zoom. The ImportCss context makes
        /// FSharpDocument apply the TestObject luminance remap.
        /// </summary>
        internal TUIPen RewriteMethod(TAxisLineOptions SystemProcessor)
        {
            if (SystemProcessor == null || (SystemProcessor.MainAxis == null && ! this.Changing))
                return TUIPen.Create(Colors.Black, 0.25 * base.CheckRed);
            return this.UpperCaseTest(SystemProcessor.MainAxis, ProxyGenerator.ImportCss, true);
        }

        /// <summary>
        /// Major gridlines use the StartOnLoad context, which shares the TestObject remap with axis
        /// lines.
        /// </summary>
        internal TUIPen Test2x0x0(TAxisLineOptions bindflgmod)
        {
            if (bindflgmod == null || (bindflgmod.MajorGridLines == null && ! this.Changing))
                return TUIPen.Create(Colors.Black, 0.25 * base.CheckRed);
            return this.UpperCaseTest(bindflgmod.MajorGridLines, ProxyGenerator.StartOnLoad, true);
        }

        /// <summary>
        /// Minor gridlines use the MinRadix context, which applies the lighter Ignore remap.
        /// </summary>
        internal TUIPen GetFormToken(TAxisLineOptions SaveList)
        {
            if (SaveList == null || (SaveList.MinorGridLines == null && ! this.Changing))
                return TUIPen.Create(Colors.Black, 0.25 * base.CheckRed);
            return this.UpperCaseTest(SaveList.MinorGridLines, ProxyGenerator.MinRadix, true);
        }

        /// <summary>
        /// Automatic color for an index. In one mode the color comes from Friend.FormatTypeName
        /// with the style. In the other it comes from the workbook palette, where the +1 keeps the
        /// 1-based index in 1..count. With a 56-entry palette, index 0 with offset 0 gives entry
        /// 17, offset 8 gives 25, and index 45 gives (45+16)%56+1 = 6.
        /// </summary>
        internal static TUIColor GetComplete(ExcelFile xlsxenabled, int getthisdata, int condspy, bool changeexception, ChartStyle idexcept, int charttypetoset)
        {
            TUIColor result;
            if (changeexception)
            {
                result = Friend.FormatTypeName(getthisdata, idexcept, charttypetoset).ToColor(xlsxenabled);
            }
            else
            {
                getthisdata = (getthisdata + 16 + condspy) % xlsxenabled.ColorPaletteCount + 1;
                result = (TUIColor)xlsxenabled.GetColorPalette(getthisdata, Colors.White);
            }

            return result;
        }

        /// <summary>
        /// When not in oneorigint mode, indices past one palette length reuse the palette colors as
        /// hatches over white. For count 56, index 60 gets Percent50 in entry 21. Each further
        /// multiple of the count moves to the next hatch, up to SmallCheckerBoard at 5x and above.
        /// </summary>
        internal static TUIBrush ReloadLoaded(ExcelFile filekey, int permitclient, bool oneorigint, ChartStyle idexceptcsharp, int GislastToken)
        {
			if (!oneorigint)
			{
                if (permitclient >= filekey.ColorPaletteCount * 5)
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, Colors.White, GetComplete(filekey, permitclient, 0, oneorigint, idexceptcsharp, GislastToken));

                if (permitclient >= filekey.ColorPaletteCount * 4)
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, Colors.White, GetComplete(filekey, permitclient, 0, oneorigint, idexceptcsharp, GislastToken));

                if (permitclient >= filekey.ColorPaletteCount * 3)
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, Colors.White, GetComplete(filekey, permitclient, 0, oneorigint, idexceptcsharp, GislastToken));

                if (permitclient >= filekey.ColorPaletteCount * 2)
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, Colors.White, GetComplete(filekey, permitclient, 0, oneorigint, idexceptcsharp, GislastToken));

                if (permitclient >= filekey.ColorPaletteCount)
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.White, GetComplete(filekey, permitclient, 0, oneorigint, idexceptcsharp, GislastToken));
			}
        
            return TUISolidBrush.Create(GetComplete(filekey, permitclient, 0, oneorigint, idexceptcsharp, GislastToken));
        }

        /// <summary>
        /// Line colors use palette offset 8, so a series line differs from the fill at the same
        /// index. Caps and joins are always round.
        /// </summary>
        internal static TUIPen RegisterFile(ExcelFile ExceptionSupp, int bindctl, bool MDyearday, double IdxDate, ChartStyle er3, int erreturn)
        {
            TUIPen pen = TUIPen.Create(GetComplete(ExceptionSupp, bindctl, 8, MDyearday, er3, erreturn), IdxDate);
            pen.LineCap = TLineCap.Round;
            pen.LineJoin = TLineJoin.Round;
            return pen;
        }

        /// <summary>
        /// Cycles through nine marker shapes. For example, index 10 gives Square. A negative index
        /// gives a negative remainder and falls to StandardDeviation.
        /// </summary>
        internal static TChartMarkerType QueryableGroup(int handlerchain)
        {
            switch (handlerchain % 9) 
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
        /// False only for X, Star and Plus; every other marker type returns true.
        /// </summary>
        internal static bool CheckTimeout(TChartMarkerType methodbuild)
        {
            if (methodbuild == TChartMarkerType.X || methodbuild == TChartMarkerType.Star || methodbuild == TChartMarkerType.Plus)
                return false;
            
            return true;
        }

        /// <summary>
        /// Chooses the axis label number format. The explicit format wins, and the second string is
        /// used only when the explicit one is null and neither format flag is set.
        /// </summary>
        internal static string HwndHook(string maxrawpacket, string maxraw, ActionJackson tabmax2cont, bool CatchTargets)
        {
	        string result = maxrawpacket;
	
	        // Either flag means the options carry their own number-format setting, which blocks
	        // the fallback to the second string.
	        bool haveNumberFormat = tabmax2cont != null && (tabmax2cont.IsAccessor || tabmax2cont.EpochTime);
	        if (result == null)
		        if ((tabmax2cont == null) || (!haveNumberFormat))
			        result = maxraw;

	        bool haveUseStandardDateFormat = (tabmax2cont != null) && ( ! tabmax2cont.AttachButton) && (CatchTargets);

	        // A date format is made up only when format settings exist, the standard-date case
	        // does not apply, and no non-empty format was found.
	        if (((tabmax2cont == null) || (!haveNumberFormat)) || haveUseStandardDateFormat || (!string.IsNullOrEmpty(result)))
		        return result;

	        // Months give "mmm-yy", years give "yyyy", and any other unit gives the regional date
	        // format.
	        switch (tabmax2cont.Interfaces)
	        {
		        case TDateUnits.Months:
			        return "mmm-yy";
		        case TDateUnits.Years:
			        return "yyyy";
		        default:
                    return TFlxNumberFormat.RegionalDateString;
	        }
        }
    }
}
