/*
 * Turns chart formatting options into the brushes and pens used to paint series, frames, axes and
 * grid lines. Each public entry point first picks the most specific option set that defines the
 * needed part. For pens that is point, then series, then defaults; for fills it is misc, then pie,
 * then series. It then converts the chosen fill or line style into a brush or pen. If nothing
 * explicit applies, it falls back to palette colors and, past the palette length, to hatch
 * patterns. When the workbook prints in black and white, solid colors become grays, hatches or
 * black pens. Instance members read the base-class workbook (TimeRange), the zoom multiplier
 * (Vruler) and the PopCount flag, and all of them share clientDefaultSeriesStyle.
 */
namespace FlexCel.Render
{
	internal partial class BinaryRenderer: BooleanExpr
	{
		const double lineTolerance = 2.5;
		const double circleIntersectionStep = 5;
		const int formatTypeBinary = 10000;
		const double minDistance = 2.5;
		const double growFactor = 1.05;
		const double growMargin = growFactor - 1;
		internal const double DefaultOffset = 5;
		const bool defaultEnabled = true;

		/// <summary>
		/// When false, the axis, major grid and minor grid pens fall back to a thin black pen
		/// whenever their matching line options are null.
		/// </summary>
		private bool useDefaultAxisStyle;
		private CommandScript renderSettings;
		/// <summary>
		/// Default style passed to every fill and pen conversion made by instance members, so
		/// corrected styles derive from the same base.
		/// </summary>
		private FlexCel.Core.ChartStyle clientDefaultSeriesStyle = new FlexCel.Core.ChartStyle(2);

		/// <summary>
		/// Hands every argument unchanged to the base renderer.
		/// </summary>
		public BinaryRenderer(FlexCel.Core.OrderStatus aSet, FlexCel.Core.ExcelFile aSource, FlexCel.Core.TShapeProperties aOffset,  LogHost aRefEdge, 
			FlexCel.Core.TUIRectangle aBounds, FlexCel.Core.TUIRectangle aClipping, double aCx,
			FlexCel.Core.TClippingStyle aClip, bool aAngle, bool aPage, bool aColorDodge): base(aSet, aSource, aOffset, aRefEdge, aBounds, aClipping, aCx, aClip, aAngle, aPage, aColorDodge)
		{
		}

		/// <summary>
		/// Builds the renderer from the settings carried by aDest, read property by property into
		/// the base constructor.
		/// </summary>
		public BinaryRenderer(TeamsSample aDest): base(aDest.IMPLICIT, aDest.TimeRange, aDest.BodyExpression, aDest.WholeDocument, aDest.FakeDnsIpsCmd, aDest.IsEnumerable, aDest.Vruler, aDest.Spreadsheets, aDest.CompiledType, aDest.OnKeywordRole, aDest.PopCount)
		{
		}

		/// <summary>
		/// Precedence is the entry for this series, then the entry at index -1, then aLabels. The
		/// first one whose PieOptions is set wins, and null means none of them defines it.
		/// </summary>
		private static FlexCel.Core.ChartSeriesOptions GetDataLabelOptions(FlexCel.Core.ChartSeriesOptions aLabels, FlexCel.Core.TSeriesOptionsList aSeriesOptions, int aSeriesIndex)
		{
			if (aSeriesOptions[aSeriesIndex] != null && aSeriesOptions[aSeriesIndex].PieOptions != null) return aSeriesOptions[aSeriesIndex];
			if (aSeriesOptions[-1] != null && aSeriesOptions[-1].PieOptions != null) return aSeriesOptions[-1];
			if (aLabels != null && aLabels.PieOptions != null) return aLabels;
			return null;
		}

		/// <summary>
		/// Same precedence as GetDataLabelOptions, but tested on MiscOptions instead of PieOptions.
		/// </summary>
		private static FlexCel.Core.ChartSeriesOptions GetPieOptions(FlexCel.Core.ChartSeriesOptions aDataLabels, FlexCel.Core.TSeriesOptionsList aSeriesOptions, int aSeriesIndex)
		{
			if (aSeriesOptions[aSeriesIndex] != null && aSeriesOptions[aSeriesIndex].MiscOptions != null) return aSeriesOptions[aSeriesIndex];
			if (aSeriesOptions[-1] != null && aSeriesOptions[-1].MiscOptions != null) return aSeriesOptions[-1];
			if (aDataLabels != null && aDataLabels.MiscOptions != null) return aDataLabels;
			return null;
		}

		/// <summary>
		/// When aMiscOptions has fill options, its InvertNegativeValues decides the result even if
		/// it is false. aSeriesOptions is consulted only when aMiscOptions has no fill options.
		/// </summary>
		internal static bool PieOfPieIfColors(FlexCel.Core.ChartSeriesOptions aSeriesOptions, FlexCel.Core.ChartSeriesOptions aMiscOptions, bool aColors)
		{
			if (!aColors) return false;
			if (aMiscOptions != null && aMiscOptions.FillOptions != null) return aMiscOptions.FillOptions.InvertNegativeValues;
			return (aSeriesOptions != null && aSeriesOptions.FillOptions != null && aSeriesOptions.FillOptions.InvertNegativeValues);
		}

		/// <summary>
		/// True only when fill options exist and AutomaticColors is off; null options or null fill
		/// options give false.
		/// </summary>
		internal static bool IsAutomatic(FlexCel.Core.ChartSeriesOptions aSeriesOptions)
		{
			return (aSeriesOptions != null && aSeriesOptions.FillOptions != null && !aSeriesOptions.FillOptions.AutomaticColors);
		}

		internal bool PieRadiusPercent(bool aUseRefFill, FlexCel.Core.ChartSeriesOptions aDataLabels)
		{
			// The non-short-circuit & evaluates both operands. The result is true when ValidHmac
			// and aUseRefFill both hold, or when the data label options carry line options.
			return (renderSettings.ValidHmac & aUseRefFill) || (aDataLabels != null && aDataLabels.LineOptions != null);
		}

		internal static bool PieOfPiePercentValues(FlexCel.Core.ChartSeriesOptions aPieOfPieOptions)
		{
			return (aPieOfPieOptions != null && aPieOfPieOptions.MarkerOptions != null);
		}

		/// <summary>
		/// In black-and-white printing, an explicit solid fill is reduced to a hatch or a gray, and
		/// anything else falls through to the normal CreateFill path. Outside black-and-white
		/// printing, CreateFill always decides.
		/// </summary>
		private static FlexCel.Core.TUIBrush GetColorInIndexedEnum(FlexCel.Core.OrderStatus aPalette, FlexCel.Core.ExcelFile aWorkbook, FlexCel.Core.TUIRectangle aBounds, FlexCel.Core.ChartFillOptions aCustomFillOption, StringExpr aClippingType, FlexCel.Core.ChartStyle aDefaultStyle, bool aPie)
		{
			if (aWorkbook.PrintBlackAndWhite)
			{
				// With no explicit fill there is nothing to convert, so no brush is drawn.
				if (aCustomFillOption == null || aCustomFillOption.Fill == null || !aCustomFillOption.Fill.HasFill) return null;
				var fs = aCustomFillOption.Fill.GetFill(aWorkbook);
				if (fs == null) return null;
				switch (fs.FillStyleType)
				{
					case FlexCel.Core.TFillStyleType.NoFill:
						return null;
					case FlexCel.Core.TFillStyleType.Solid:
						var sf = fs as FlexCel.Core.TSolidFill;
						if (sf == null) return null;
						var sfColor = sf.Color;
						// A theme color is mapped to a hatch pattern through its enum value, for
						// example value 3 gives hatch style (3*4)%52 = 12.
						if (sfColor.ColorType == FlexCel.Core.TDrawingColorType.Theme)
						{
							if (sfColor.Theme == FlexCel.Core.TThemeColor.None) return null;
							return GetFillBrush((int)sfColor.Theme);
						}
						else if (sfColor.ColorType == FlexCel.Core.TDrawingColorType.RGB)
						{
							var csf = sfColor.ToColor(aWorkbook);
							// The three channel accessors are weighted 0.299, 0.587 and 0.114 and
							// scaled to 0..255. The resulting single value is used for red, green
							// and blue alike, giving a gray of matching weight.
							int val = (int)System.Math.Round((0.299 * csf.AddDefinition() + 0.587 * csf.AddOrOverwrite() + 0.114 * csf.TestOutReplace()) * 255);
							return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.TUIColor.FromArgb(val, val, val));
						}
						// Other color types leave the switch and continue to CreateFill below.
						break;
				}				
			}

			return CreateFill(aPalette, aWorkbook, aBounds, aCustomFillOption, aClippingType, aDefaultStyle, aPie);
		}

		
		/// <summary>
		/// When percentValues is true, aFillOptions must be null or a ChartSeriesFillOptions,
		/// because the explicit cast below throws for any other type. The returned brush belongs to
		/// the caller, and intermediate brushes created here are disposed.
		/// </summary>
		private static FlexCel.Core.TUIBrush CreateFill(FlexCel.Core.OrderStatus aPalette, FlexCel.Core.ExcelFile aWorkbook, FlexCel.Core.TUIRectangle bounds, FlexCel.Core.ChartFillOptions aFillOptions, StringExpr clippingType, FlexCel.Core.ChartStyle defaultStyle, bool percentValues)
		{
			bool isInvertedFill = false;
			FlexCel.Core.TShapeFill fillToUse = (aFillOptions == null) ? null : aFillOptions.Fill;

			if (percentValues)
			{
				FlexCel.Core.ChartSeriesFillOptions sfOptions = (FlexCel.Core.ChartSeriesFillOptions)aFillOptions;
				// An explicit InvertedFill replaces the normal fill, and the flag stops the
				// automatic inversion later on.
				if (sfOptions != null && sfOptions.InvertedFill != null)
				{
					fillToUse = sfOptions.InvertedFill;
					isInvertedFill = true;
				}
			}

			FlexCel.Core.TFillStyle fs = null;
			// When there is no fill and the clipping type is Database, fs stays null and
			// CreateFillCore works from the default style alone.
			if (aFillOptions != null && !ToLCID(clippingType, fillToUse))
			{
				if (fillToUse == null) fs = null;
				else if (fillToUse.FillStyle.FillStyleType == FlexCel.Core.TFillStyleType.NoFill) return null;
				else
				{
					if (!fillToUse.HasFill)
					{
					    return null;
					}
					fs = fillToUse.GetFill(aWorkbook);
				}
			}
			// Zoom 1 and no rotation are used for chart fills.
			var toReturn = CreateFillCore(aPalette, aWorkbook, fs, bounds, clippingType, defaultStyle, 1, null);

			try
			{
				// XnaToFb nulls toReturn through ref when it hands the same brush back. The
				// Dispose below then only frees the original when a new brush replaced it.
				if (percentValues && !isInvertedFill)
				{
					var toRet = XnaToFb(ref toReturn);
					if (toReturn != null) toReturn.Dispose();
					return toRet;
				}

				return toReturn;
			}
			catch
			{
				// On any exception the brush built above is released before rethrowing, so no
				// native brush leaks.
				if (toReturn != null) toReturn.Dispose();
				throw;
			}
		}


		/// <summary>
		/// Produces the inverted counterpart of a brush. When the same object is returned,
		/// fillBrush is set to null to show that ownership moved to the result, and otherwise the
		/// caller still owns and must dispose the input.
		/// </summary>
		private static FlexCel.Core.TUIBrush XnaToFb(ref FlexCel.Core.TUIBrush fillBrush)
		{
			if (fillBrush == null) return null;

			if (fillBrush is FlexCel.Core.TUISolidBrush)
			{
				// Every solid brush becomes a new solid white brush, whatever its color.
				return CreateSolidBlackBrush();
			}
			else if (fillBrush is FlexCel.Core.TUITextureBrush)
			{
				var ret = fillBrush;
				fillBrush = null;
				return ret;
			}
			var hs = fillBrush as FlexCel.Core.TUIHatchBrush;
			if (hs != null)
			{
				// A hatch is rebuilt as a new brush from its style, its background color and its
				// foreground color, passed in that order.
				return FlexCel.Core.TUIHatchBrush.Create(hs.HatchStyle, hs.BackgroundColor, hs.ForegroundColor);
			}
			var lgs = fillBrush as FlexCel.Core.TUILinearGradientBrush;
			if (lgs != null) 
			{
                var ret = fillBrush;
                fillBrush = null;
			    // Gradients are inverted in place and handed back, so the caller's reference was
			    // cleared above.
			    lgs.InvertBlend();
				return ret;
			}
			var pgs = fillBrush as FlexCel.Core.TUIPathGradientBrush;
			if (pgs != null) 
			{
                var ret = fillBrush;
                fillBrush = null;
			    pgs.InvertBlend();
				return ret;
			}
			// Any other brush type yields null and stays owned by the caller.
			return null;

		}

		private static bool ToLCID(StringExpr aPart, FlexCel.Core.TShapeFill aFill)
		{
			// True only for the Database clipping type combined with a missing fill; CreateFill
			// then skips reading the fill.
			return aFill == null && aPart == StringExpr.Database;
		}

		private static FlexCel.Core.TUIBrush FromUnicode(FlexCel.Core.ExcelFile aFlags, FlexCel.Core.TChartOptions aOptions, int aSeriesIndex, bool aStandardOC, FlexCel.Core.ChartStyle aDefaultSeriesStyle, int aSlice)
		{
			// Pie charts that do not vary colors per series all use palette index 0, and every
			// other chart uses the series index.
			if (aOptions.ChangeColorsOnEachSeries || aOptions.ChartType != FlexCel.Core.TChartType.Pie) return  GetFill(aFlags, aSeriesIndex, aStandardOC, aDefaultSeriesStyle, aSlice);
			return  GetFill(aFlags, 0, aStandardOC, aDefaultSeriesStyle, aSlice);
		}

		internal static FlexCel.Core.TUIBrush GetBrushFromSeriesOptions(FlexCel.Core.OrderStatus aPalette, FlexCel.Core.ExcelFile aWorkbook, FlexCel.Core.TUIRectangle aBounds, FlexCel.Core.TChartOptions aOptions, FlexCel.Core.ChartSeriesOptions aSeriesOptions, FlexCel.Core.ChartSeriesOptions aPieOptions, FlexCel.Core.ChartSeriesOptions aMiscOptions, int aSeriesIndex, FlexCel.Core.ChartStyle aDefaultStyle, int aSlice)
		{
			// Convenience overload with pieOfPie set to false.
			return GetBrushFromSeriesOptions(aPalette, aWorkbook, aBounds, aOptions, aSeriesOptions, aPieOptions, aMiscOptions, aSeriesIndex, aDefaultStyle, aSlice, false);
		}

		/// <summary>
		/// The first option set with fill options, checked as misc, then pie, then series, decides
		/// the result. Automatic colors give a palette brush, or a solid white brush in pie-of-pie
		/// mode, while explicit fills are converted with the Retval clipping type. If none has fill
		/// options, the palette is used with the xlsx mode from GetXlsxMode.
		/// </summary>
		internal static FlexCel.Core.TUIBrush GetBrushFromSeriesOptions(FlexCel.Core.OrderStatus aPalette, FlexCel.Core.ExcelFile aWorkbook, FlexCel.Core.TUIRectangle aBounds, FlexCel.Core.TChartOptions aOptions, FlexCel.Core.ChartSeriesOptions aSeriesOptions, FlexCel.Core.ChartSeriesOptions aPieOptions, FlexCel.Core.ChartSeriesOptions aMiscOptions, int aSeriesIndex, FlexCel.Core.ChartStyle aDefaultStyle, int aSlice, bool pieOfPie)
		{
			if (aMiscOptions != null && aMiscOptions.FillOptions != null)
			{
				if (aMiscOptions.FillOptions.AutomaticColors) 
				{
					if (pieOfPie) return CreateSolidBlackBrush(); 
					return FromUnicode(aWorkbook, aOptions, aSeriesIndex, aMiscOptions.XlsxMode, aDefaultStyle, aSlice);
				}
				return GetColorInIndexedEnum(aPalette, aWorkbook, aBounds, aMiscOptions.FillOptions, StringExpr.Retval, aDefaultStyle, pieOfPie);
			}

			if (aPieOptions != null && aPieOptions.FillOptions != null)
			{
				if (aPieOptions.FillOptions.AutomaticColors)
				{
					if (pieOfPie) return CreateSolidBlackBrush(); 
					return FromUnicode(aWorkbook, aOptions, aSeriesIndex, aPieOptions.XlsxMode, aDefaultStyle, aSlice);
				}
				return GetColorInIndexedEnum(aPalette, aWorkbook, aBounds, aPieOptions.FillOptions, StringExpr.Retval, aDefaultStyle, pieOfPie);
			}

			if (aSeriesOptions != null && aSeriesOptions.FillOptions != null) 
			{
				if (aSeriesOptions.FillOptions.AutomaticColors) 
				{
					if (pieOfPie) return CreateSolidBlackBrush(); 
					return FromUnicode(aWorkbook, aOptions, aSeriesIndex, aSeriesOptions.XlsxMode, aDefaultStyle, aSlice);
				}
				return GetColorInIndexedEnum(aPalette, aWorkbook, aBounds, aSeriesOptions.FillOptions, StringExpr.Retval, aDefaultStyle, pieOfPie);
			}

			if (pieOfPie) return CreateSolidBlackBrush(); 
			bool xlsxMode = GetXlsxMode(aSeriesOptions, aPieOptions, aMiscOptions);	
			return FromUnicode(aWorkbook, aOptions, aSeriesIndex, xlsxMode, aDefaultStyle, aSlice);
		}

		/// <summary>
		/// Despite the name, the brush created is solid white.
		/// </summary>
		private static FlexCel.Core.TUIBrush CreateSolidBlackBrush()
		{
			return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.White);
		}

		/// <summary>
		/// Later assignments override earlier ones, so misc beats pie and pie beats series. With
		/// all three null the result is true.
		/// </summary>
		private static bool GetXlsxMode(FlexCel.Core.ChartSeriesOptions aSeriesOptions, FlexCel.Core.ChartSeriesOptions aPieOptions, FlexCel.Core.ChartSeriesOptions aMiscOptions)
		{
			bool xlsxMode = true;
			if (aSeriesOptions != null) xlsxMode = aSeriesOptions.XlsxMode;
			if (aPieOptions != null) xlsxMode = aPieOptions.XlsxMode;
			if (aMiscOptions != null) xlsxMode = aMiscOptions.XlsxMode;
			return xlsxMode;
		}

		/// <summary>
		/// Returns true as soon as any series default or chart series option is in xlsx mode. It
		/// returns false only when at least one such option exists and none of them is xlsx, so
		/// empty arrays or all-null options give true.
		/// </summary>
		private static bool AnyXLSX(FlexCel.Core.TChartOptions[] aOptions, FlexCel.Core.ChartSeries[] aSeries)
		{
			bool aOptionsIsNonDefault = false;
			for (int i = 0; i < aSeries.Length; i++)
			{
				if (aSeries[i].Options[-1] != null) 
				{
					if (aSeries[i].Options[-1].XlsxMode) return true;
					aOptionsIsNonDefault = true;
				}

			}
			for (int i = 0; i < aOptions.Length; i++)
			{
				if (aOptions[i].SeriesOptions != null)
				{
					if (aOptions[i].SeriesOptions.XlsxMode) return true;
					aOptionsIsNonDefault = true;
				}
			}

			if (aOptionsIsNonDefault) return false;
			return true;

		}

		/// <summary>
		/// Frame options with a fill, or in xlsx mode, are always converted through CreateFill
		/// without the percent-value inversion. Otherwise a plain solid brush of aColor is used,
		/// unless the color is Empty or PopCount is set.
		/// </summary>
		internal override FlexCel.Core.TUIBrush TestRemove(FlexCel.Core.OrderStatus aPalette, FlexCel.Core.ExcelFile aWorkbook, FlexCel.Core.TUIRectangle aBounds, FlexCel.Core.TChartFrameOptions aFrameOptions, FlexCel.Core.TUIColor aColor, StringExpr aClippingType)
		{
			if (aFrameOptions != null)
			{
				if (aFrameOptions.FillOptions != null || aFrameOptions.XlsxMode) 
					return CreateFill(aPalette, aWorkbook, aBounds, aFrameOptions.FillOptions, aClippingType, clientDefaultSeriesStyle, false);
			}
			if (aColor == FlexCel.Core.TUIColor.Empty || PopCount) return null;
			return FlexCel.Core.TUISolidBrush.Create(aColor);

		}

		/// <summary>
		/// With no line defined and aUseDefault false there is no pen. Otherwise the static GetPen
		/// resolves the style, using Vruler as its zoom factor.
		/// </summary>
		internal override FlexCel.Core.TUIPen DoImpersonate(FlexCel.Core.ChartLineOptions aLines, StringExpr aClippingType, bool aUseDefault)
		{
			if (aLines == null || aLines.Line == null)
			{
				if (!aUseDefault) return null;
			}
			return GetPen(TimeRange, aLines, aClippingType, clientDefaultSeriesStyle, aUseDefault, Vruler);
		}

		/// <summary>
		/// ShareShort merges the given fill style with the default derived from the clipping type
		/// and chart style. A null merged style means nothing is painted, and the isWeak output is
		/// not used here.
		/// </summary>
		private static FlexCel.Core.TUIBrush CreateFillCore(FlexCel.Core.OrderStatus aPalette, FlexCel.Core.ExcelFile aWorkbook, FlexCel.Core.TFillStyle aFillstyle, FlexCel.Core.TUIRectangle aBounds, StringExpr aClippingType, FlexCel.Core.ChartStyle aDefaultStyle, double aZoom100, FlexCel.Core.TShapeProperties aRotateFlip)
		{
			bool isWeak;
			FlexCel.Core.TFillStyle correctedFs = FlexCel.Core.TShapeFill.ShareShort(aWorkbook, SimpleCommand.SetTagCache(aClippingType, aDefaultStyle), aFillstyle, out isWeak);

			if (correctedFs == null) return null;

			return TeamsSample.GetOrCreate( aBounds, aPalette, aWorkbook, correctedFs, aZoom100, aRotateFlip);
		}

		
		/// <summary>
		/// A line explicitly marked as having no line always gives null. With no line at all, a pen
		/// is built only when angle is true, from the default style alone. Width is divided by
		/// 12700 and scaled by aZoomFactor, so width 9525 at zoom 2 gives 9525/12700*2 = 1.5.
		/// </summary>
		private static FlexCel.Core.TUIPen GetPen(FlexCel.Core.ExcelFile aWorkbook, FlexCel.Core.ChartLineOptions aLines, StringExpr aClippingType, FlexCel.Core.ChartStyle aDefaultStyle, bool angle, double aZoomFactor)
		{
			FlexCel.Core.TLineStyle style = null;
			if (aLines != null && aLines.Line != null) 
			{
				if (!aLines.Line.HasLine) return null;
				style = aLines.Line.LineStyle;
			}
			if (style == null && !angle) return null;

			bool isWeak;
			FlexCel.Core.TLineStyle correctedLs = FlexCel.Core.TShapeLine.Feature(aWorkbook, SimpleCommand.GetUserAsync(aClippingType, aDefaultStyle), style, angle, out isWeak);

			// A missing or NoFill stroke means there is nothing to draw.
			if (correctedLs == null || correctedLs.Fill == null || correctedLs.Fill is FlexCel.Core.TNoFill) return null;

			if (!correctedLs.Width.HasValue) return null;
			// Black-and-white printing forces black; otherwise the color comes from the fill,
			// darkened or lightened according to isWeak.
			FlexCel.Core.TUIPen pen = FlexCel.Core.TUIPen.Create(aWorkbook.PrintBlackAndWhite ? FlexCel.Core.Colors.Black : GetColor(correctedLs.Fill, aWorkbook, aClippingType, isWeak), 
				correctedLs.Width.Value / 12700.0 * aZoomFactor);

			if (pen == null) return null;
            
			if (correctedLs.Dashing.HasValue)
				pen.DashStyle = TeamsSample.Unsubscribe(correctedLs.Dashing.Value);

			// For the clipping types that IsCustomDropAtribute accepts, only the caller's own
			// style supplies cap and join, falling back to Round. Other types read the corrected
			// style, falling back to a Flat cap and a Round join.
			var preferredDefaultLine = IsCustomDropAtribute(aClippingType) ? style : correctedLs;
			if (preferredDefaultLine != null && preferredDefaultLine.LineCap.HasValue)
				pen.LineCap = preferredDefaultLine.LineCap.Value; 
			else if (IsCustomDropAtribute(aClippingType))
				pen.LineCap = FlexCel.Core.TLineCap.Round;
			else
				pen.LineCap = FlexCel.Core.TLineCap.Flat;

			if (preferredDefaultLine != null && preferredDefaultLine.Join.HasValue)
				pen.LineJoin = preferredDefaultLine.Join.Value; 
			else
				pen.LineJoin = FlexCel.Core.TLineJoin.Round;
			

			if (correctedLs.MiterLim.HasValue)
				pen.MiterLimit = correctedLs.MiterLim.Value;

			pen.Zoom100 = aZoomFactor;

			if (correctedLs.HeadArrow.HasValue)
				pen.HeadArrow = correctedLs.HeadArrow.Value;

			if (correctedLs.TailArrow.HasValue)
				pen.TailArrow = correctedLs.TailArrow.Value;

			return pen;
		}

		/// <summary>
		/// True only for Maximum, TypeUsageCount and Retval; every other value, listed or not,
		/// gives false.
		/// </summary>
		private static bool IsCustomDropAtribute(StringExpr aClippingType)
		{
			switch (aClippingType)
			{
				case StringExpr.SectThunk: 
				case StringExpr.StackBefore:
				case StringExpr.AssyGen:
				case StringExpr.DomainExtended:
					return false;

				case StringExpr.Maximum: 
				case StringExpr.TypeUsageCount:
				case StringExpr.Retval:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Takes the color from a solid fill, the foreground of a pattern fill, or the first
		/// gradient stop. Any other fill, or an empty stop list, leaves Empty, which skips the
		/// adjustment below.
		/// </summary>
		private static FlexCel.Core.TUIColor GetColor(FlexCel.Core.TFillStyle aFS, FlexCel.Core.IFlexCelPalette aWorkbook, StringExpr aClippingType, bool aIsWeak)
		{
			FlexCel.Core.TUIColor c = FlexCel.Core.TUIColor.Empty;
			var fs = aFS as FlexCel.Core.TSolidFill;
			if (fs != null)
			{
				c = fs.Color.ToColor(aWorkbook);
			}
			else
			{
				var pf = aFS as FlexCel.Core.TPatternFill;
				if (pf != null)
				{
					c = pf.FgColor.ToColor(aWorkbook);
				}
				else
				{
					var gs = aFS as FlexCel.Core.TGradientFill;
					if (gs != null)
					{
						if (gs.GradientStops != null && gs.GradientStops.Length > 0)
							c = gs.GradientStops[0].Color.ToColor(aWorkbook);
					}
				}
			}


			if (c != FlexCel.Core.TUIColor.Empty)
			{
				switch (aClippingType)
				{

					case StringExpr.Database: 
					case StringExpr.Tracker:
					case StringExpr.VsixNamespace:
						// Weak colors are darkened for these three clipping types and lightened
						// for SkillModeAuth; all others keep the fill color.
						if (aIsWeak) c = GetDarkColor(c);
						break;

					case StringExpr.SkillModeAuth:
						if (aIsWeak) c = GetLightColor(c);
						break;

					default:
						break;
				}
			}

			return c;
		}

		/// <summary>
		/// Luminance L maps to 0.3929*L*L + 0.0831*L + 0.5325, so L = 0.5 becomes about 0.672.
		/// </summary>
		private static FlexCel.Core.TUIColor GetDarkColor(FlexCel.Core.TUIColor aFillColor)
		{
			return AdjustColor(aFillColor, 0.3929, 0.0831, 0.5325);
		}

		/// <summary>
		/// Luminance L maps to 0.2657*L*L + 0.0052*L + 0.74, so L = 0.5 becomes about 0.809.
		/// </summary>
		private static FlexCel.Core.TUIColor GetLightColor(FlexCel.Core.TUIColor aFillColor)
		{
			return AdjustColor(aFillColor, 0.2657, 0.0052, 0.74);
		}

		/// <summary>
		/// Keeps hue and saturation and replaces only luminance with a quadratic in the old one.
		/// The result is clamped to the range 0 to 1 before converting back.
		/// </summary>
		private static FlexCel.Core.TUIColor AdjustColor(FlexCel.Core.TUIColor aFillColor, double coefA, double coefB, double coefC)
		{
			var clr = (FlexCel.Core.THSLColor)aFillColor;
			double L = clr.Lum;

			double newLum = coefA * L * L + coefB * L + coefC;
			if (newLum < 0) newLum = 0;
			else if (newLum > 1) newLum = 1;
			return (FlexCel.Core.TUIColor)new FlexCel.Core.THSLColor(clr.Hue, clr.Sat, newLum);
		}

		/// <summary>
		/// Builds a palette-colored pen for a series. With aStandardOC it is simply a black pen one
		/// unit wide scaled by Vruler. A missing xlsx mode counts as true.
		/// </summary>
		private FlexCel.Core.TUIPen GetPen(FlexCel.Core.TChartOptions aOptions, int aSeriesIndex, bool aStandardOC, FlexCel.Core.ChartSeriesOptions aLines, int aSlice, bool? aXlsxMode)
		{
			if (aStandardOC) return FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 1 * Vruler);

			bool xlsxMode = aXlsxMode.HasValue ? aXlsxMode.Value : true;

			double zoomFactor = 1;
			// In xlsx mode the pen width comes from the corrected line width divided by 12700;
			// non-xlsx pens keep a zoom factor of 1 before Vruler.
			if (xlsxMode)
			{
				bool isWeak;
				if (aLines != null && aLines.LineOptions != null && aLines.LineOptions.Line != null)
				{
					zoomFactor = FlexCel.Core.TShapeLine.Feature(TimeRange, SimpleCommand.GetUserAsync(StringExpr.Retval, clientDefaultSeriesStyle), 
						aLines.LineOptions.Line.LineStyle, true, out isWeak).Width.Value / 12700.0;
				}
				else
					zoomFactor = FlexCel.Core.TShapeLine.Feature(TimeRange, SimpleCommand.GetUserAsync(StringExpr.Retval, clientDefaultSeriesStyle), null, true, out isWeak).Width.Value / 12700.0;
			}

			// Same rule as FromUnicode: pie charts without per-series colors use palette index 0.
			if (aOptions.ChangeColorsOnEachSeries || aOptions.ChartType != FlexCel.Core.TChartType.Pie) 
				return  FromXmlString(TimeRange, aSeriesIndex, xlsxMode, zoomFactor * Vruler, clientDefaultSeriesStyle, aSlice);

			return  FromXmlString(TimeRange, 0, xlsxMode, zoomFactor * Vruler, clientDefaultSeriesStyle, aSlice);
		}
		
		/// <summary>
		/// Checks point, series and default options in that order, and the first with line options
		/// decides the pen. Automatic or incomplete lines get a palette pen, and complete ones are
		/// converted directly with defaults allowed unless aStandardOC. xlsxMode is taken from the
		/// first non-null option set, even one without line options.
		/// </summary>
		internal override FlexCel.Core.TUIPen PageRight(FlexCel.Core.TChartOptions aOptions, FlexCel.Core.ChartSeriesOptions aDefaultOptions, FlexCel.Core.ChartSeriesOptions aSeriesOptions, FlexCel.Core.ChartSeriesOptions aPointOptions, int aSeriesIndex, bool aStandardOC, int aSlice)
		{
			// With PopCount set, every series line is a black pen one unit wide.
			if (PopCount)  return FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 1);

			bool? xlsxMode = null;
			StringExpr clippingType = aStandardOC? StringExpr.DefaultSeriesLinesWithoutMarkers : StringExpr.DefaultSeriesLinesWithMarkers;

			if (aPointOptions != null) 
			{
				if (xlsxMode == null) xlsxMode = aPointOptions.XlsxMode;
				if (aPointOptions.LineOptions != null)
				{
					if (GetDesignerType(aPointOptions, aStandardOC))
					{
						int slice = GetSlice(aPointOptions, aSeriesIndex);
						return GetPen(aOptions, slice, aStandardOC, aPointOptions, aSlice, xlsxMode);
					}
					return DoImpersonate(aPointOptions.LineOptions, clippingType, !aStandardOC);
				}
			}
			
			if (aSeriesOptions != null)
			{
				if (xlsxMode == null) xlsxMode = aSeriesOptions.XlsxMode;
				if (aSeriesOptions.LineOptions != null)
				{
					if (GetDesignerType(aSeriesOptions, aStandardOC))
					{
						int slice = GetSlice(aSeriesOptions, aSeriesIndex);
						return GetPen(aOptions, slice, aStandardOC, aSeriesOptions, aSlice, xlsxMode);
					}
					return DoImpersonate(aSeriesOptions.LineOptions, clippingType, !aStandardOC);
				}
				else if (aSeriesOptions.XlsxMode && aStandardOC) return null;

			}

			// Default options are consulted only when they are not in xlsx mode.
			if (aDefaultOptions != null  && (!aDefaultOptions.XlsxMode))
			{
				if (xlsxMode == null) xlsxMode = aDefaultOptions.XlsxMode;
				if (aDefaultOptions.LineOptions != null)
				{
					if (GetDesignerType(aDefaultOptions, aStandardOC))
					{
						int slice = GetSlice(aDefaultOptions, aSeriesIndex);
						return GetPen(aOptions, slice, aStandardOC, aDefaultOptions, aSlice, xlsxMode);
					}
					return DoImpersonate(aDefaultOptions.LineOptions, clippingType, !aStandardOC);
				}
				else if (aDefaultOptions.XlsxMode && aStandardOC) return null;
			}

			// No option set defined a line, so the palette pen for the series index is used.
			return GetPen(aOptions, aSeriesIndex, aStandardOC, null, aSlice, xlsxMode);
		}

		/// <summary>
		/// Returns aDefStat when line options are missing or automatic, and 0 when they are
		/// explicit but incomplete.
		/// </summary>
		private int GetSlice(FlexCel.Core.ChartSeriesOptions aSeriesOptions, int aDefStat)
		{
			if (aSeriesOptions.LineOptions == null || aSeriesOptions.LineOptions.AutomaticColors) return aDefStat;
			return 0;
		}

		/// <summary>
		/// False whenever aStandardOC is set. Otherwise true when the line options are missing or
		/// automatic, or when the line, its style or its fill is null, meaning the palette must
		/// supply the pen.
		/// </summary>
		private static bool GetDesignerType(FlexCel.Core.ChartSeriesOptions aSeriesOptions, bool aStandardOC)
		{
			if (aStandardOC) return false;
			if (aSeriesOptions.LineOptions == null || aSeriesOptions.LineOptions.AutomaticColors || aSeriesOptions.LineOptions.Line == null ||
				aSeriesOptions.LineOptions.Line.LineStyle == null || aSeriesOptions.LineOptions.Line.LineStyle.Fill == null) return true;
			return false;
		}

		/// <summary>
		/// Frame options always go through DoImpersonate with defaults enabled. Without them, an
		/// Empty color gives no pen, and any other color gives a pen Vruler wide, black when
		/// PopCount is set.
		/// </summary>
		internal override FlexCel.Core.TUIPen GetStartLine(FlexCel.Core.TChartFrameOptions aFrameOptions, FlexCel.Core.TUIColor aColor, StringExpr aClippingType)
		{
			if (aFrameOptions != null) return DoImpersonate(aFrameOptions.LineOptions, aClippingType, true);
			if (aColor == FlexCel.Core.TUIColor.Empty) return null;
			return FlexCel.Core.TUIPen.Create(PopCount ? FlexCel.Core.Colors.Black : aColor, Vruler);
		}

		/// <summary>
		/// Each of the three axis pens uses its own clipping type, which controls how GetColor
		/// adjusts weak colors. Missing options give a black pen 0.25 units wide scaled by Vruler.
		/// </summary>
		internal FlexCel.Core.TUIPen GetAxisPen(FlexCel.Core.TAxisLineOptions aAxisLines)
		{
			if (aAxisLines == null || (aAxisLines.MainAxis == null && !useDefaultAxisStyle)) return FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 0.25 * Vruler);
			return DoImpersonate(aAxisLines.MainAxis, StringExpr.Tracker, true);
		}

		internal FlexCel.Core.TUIPen GetMajorGridPen(FlexCel.Core.TAxisLineOptions aAxisLines)
		{
			if (aAxisLines == null || (aAxisLines.MajorGridLines == null && !useDefaultAxisStyle)) return FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 0.25 * Vruler);
			return DoImpersonate(aAxisLines.MajorGridLines, StringExpr.VsixNamespace, true);
		}

		internal FlexCel.Core.TUIPen GetMinorGridPen(FlexCel.Core.TAxisLineOptions aAxisLines)
		{
			if (aAxisLines == null || (aAxisLines.MinorGridLines == null && !useDefaultAxisStyle)) return FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 0.25 * Vruler);
			return DoImpersonate(aAxisLines.MinorGridLines, StringExpr.SkillModeAuth, true);
		}

		/// <summary>
		/// aStandardOC takes the color from the default series style. Otherwise the index is
		/// shifted by 16 plus aLocalPalette and wrapped to a one-based palette position. With 56
		/// entries, index 0 becomes 17 and index 40 becomes 56%56+1 = 1.
		/// </summary>
		internal static FlexCel.Core.TUIColor GetColorPaletteAppend(FlexCel.Core.ExcelFile aWorkbook, int aSeriesIndex, int aLocalPalette, bool aStandardOC, FlexCel.Core.ChartStyle aDefaultSeriesStyle, int aSlice)
		{
			if (aStandardOC)
			{
				var template = SimpleCommand.AnimateHide(aSeriesIndex, aDefaultSeriesStyle, aSlice).ToColor(aWorkbook);
				return template;
			}

			aSeriesIndex = (aSeriesIndex + 16 + aLocalPalette) % aWorkbook.ColorPaletteCount + 1;
			return aWorkbook.GetColorPalette(aSeriesIndex, FlexCel.Core.Colors.White);
		}

	
		/// <summary>
		/// Past the palette length, indexes reuse the wrapped color under a hatch that changes at
		/// each multiple of the palette count. With 56 entries, index 60 gets Percent50 and index
		/// 120 gets DarkDownwardDiagonal. In black-and-white printing the hatch color is black.
		/// </summary>
		internal static FlexCel.Core.TUIBrush GetFill(FlexCel.Core.ExcelFile aWorkbook, int aSeriesIndex, bool aStandardOC, FlexCel.Core.ChartStyle aDefaultSeriesStyle, int aSlice)
		{
			if (!aStandardOC)
			{
				FlexCel.Core.TUIColor color = aWorkbook.PrintBlackAndWhite?FlexCel.Core.Colors.Black:GetColorPaletteAppend(aWorkbook, aSeriesIndex, 0, aStandardOC, aDefaultSeriesStyle, aSlice);
				if (aSeriesIndex >= aWorkbook.ColorPaletteCount*5) return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.SmallCheckerBoard, FlexCel.Core.Colors.White, color);
				if (aSeriesIndex >= aWorkbook.ColorPaletteCount*4) return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.DarkVertical, FlexCel.Core.Colors.White, color);
				if (aSeriesIndex >= aWorkbook.ColorPaletteCount*3) return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.DarkHorizontal, FlexCel.Core.Colors.White, color);
				if (aSeriesIndex >= aWorkbook.ColorPaletteCount*2) return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.DarkDownwardDiagonal, FlexCel.Core.Colors.White, color);
				if (aSeriesIndex >= aWorkbook.ColorPaletteCount) return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.Percent50, FlexCel.Core.Colors.White, color);
			}

			// Reached for indexes below the palette count, or whenever aStandardOC is set;
			// black-and-white printing then uses the index-based hatch.
			if (aWorkbook.PrintBlackAndWhite) return GetFillBrush(aSeriesIndex);

			return FlexCel.Core.TUISolidBrush.Create(GetColorPaletteAppend(aWorkbook, aSeriesIndex, 0, aStandardOC, aDefaultSeriesStyle, aSlice));
		}

		
		/// <summary>
		/// The index times 4, wrapped at 52, selects the hatch style, drawn with black and white
		/// colors in that order. Index 14 gives (14*4)%52 = 4.
		/// </summary>
		private static FlexCel.Core.TUIBrush GetFillBrush(int aSeriesIndex)
		{
			return FlexCel.Core.TUIHatchBrush.Create((FlexCel.Core.TUIHatchStyle)((aSeriesIndex*4) % 52), FlexCel.Core.Colors.Black, FlexCel.Core.Colors.White);
		}
	}
}
