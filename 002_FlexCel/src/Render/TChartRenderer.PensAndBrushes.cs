using System.IO;


using FlexCel.Core;
using FlexCel.Report;
#if CLR2
using System.Xml.Linq;
#endif


namespace FlexCel.Render
{
        internal partial class TChartRenderer: TBaseChartRenderer
        {
   		 private static bool Route2(TChartStyleElement kind)
{switch (kind)
{case TChartStyleElement.NameSymbolPat:
case TChartStyleElement.LogicalChild:
case TChartStyleElement.LeftMargin:
case TChartStyleElement.Handler1Mock:
return false;case TChartStyleElement.ImportSym:
return true;case TChartStyleElement.CalgMD5:
case TChartStyleElement.Wrapped:
case TChartStyleElement.LinkTo:
return true;default:
return false;}}
		private static TUIColor TestUnsetArray(TFillStyle fill, IFlexCelPalette palette, TChartStyleElement kind, bool adjustLum)
{TUIColor color = TUIColor.Empty;
var solidFill = fill as FlexCel.Core.TSolidFill; if (solidFill != null)
{color = solidFill.Color.ToColor(palette);
}
else
{var patternFill = fill as FlexCel.Core.TPatternFill; if (patternFill != null)
{color = patternFill.FgColor.ToColor(palette);
}
else
{var gradientFill = fill as FlexCel.Core.TGradientFill; if (gradientFill != null && gradientFill.GradientStops != null && gradientFill.GradientStops.Length > 0)
{color = gradientFill.GradientStops[0].Color.ToColor(palette);
}
}
}if (color != TUIColor.Empty)
{switch (kind)
{case TChartStyleElement.PERCENT:
case TChartStyleElement.ValueField:
case TChartStyleElement.FdStatic:
if (adjustLum)
{color = GetHandle(color);
}
		break;
case TChartStyleElement.CenterThumb:
		if (adjustLum)
{color = ReadSection(color);
}
		break;
}
}return color;
}		private static TUIColor GetHandle(TUIColor color)
{return AdjustLuminance(color, 0.3929, 0.0831, 0.5325);
}
		private static TUIColor ReadSection(TUIColor color)
{return AdjustLuminance(color, 0.2657, 0.0052, 0.7400);
}
		private static TUIColor AdjustLuminance(TUIColor color, double quadratic, double linear, double constant)
{THSLColor hsl = (THSLColor)color; double lum = hsl.Lum;
double newLum = quadratic * lum * lum + linear * lum + constant; if (newLum < 0) newLum = 0; if (newLum > 1) newLum = 1;
return (TUIColor)new THSLColor(hsl.Hue, hsl.Sat, newLum);
}
		internal override TUIPen TestFalseFalse(TChartOptions chartOptions, ChartSeriesOptions defaultOptions, ChartSeriesOptions seriesOptions, ChartSeriesOptions pointOptions, int colorIndex, bool isOutline, int styleIndex)
{if (BlackAndWhite) return TUIPen.Create(FlexCel.Core.Colors.Black, 1);
TChartStyleElement lineKind;
bool? xlsxMode;
xlsxMode = default;
lineKind = isOutline ? TChartStyleElement.MetaPath : TChartStyleElement.Handler;
if (pointOptions != null)
{if (!xlsxMode.HasValue) xlsxMode = pointOptions.XlsxMode;
if (pointOptions.LineOptions != null)
{if (EndOfWord3(pointOptions, isOutline))
{int pointColor = ClearBit(pointOptions, colorIndex);
 return FalseReturnsF(chartOptions, pointColor, isOutline, pointOptions, styleIndex, xlsxMode);
 }
return UnwrapPackage(pointOptions.LineOptions, lineKind, !isOutline);
}
}
if (seriesOptions != null)
{if (!xlsxMode.HasValue) xlsxMode = seriesOptions.XlsxMode;
if (seriesOptions.LineOptions == null)
{if (seriesOptions.XlsxMode & isOutline) return null;
}
else
{if (EndOfWord3(seriesOptions, isOutline))
{int seriesColor = ClearBit(seriesOptions, colorIndex);
 return FalseReturnsF(chartOptions, seriesColor, isOutline, seriesOptions, styleIndex, xlsxMode);
 }
return UnwrapPackage(seriesOptions.LineOptions, lineKind, !isOutline);
}
}
if (defaultOptions != null && !defaultOptions.XlsxMode)
{if (!xlsxMode.HasValue) xlsxMode = defaultOptions.XlsxMode;
if (defaultOptions.LineOptions == null)
{if (defaultOptions.XlsxMode & isOutline) return null;
}
else
{if (EndOfWord3(defaultOptions, isOutline))
{int defaultColor = ClearBit(defaultOptions, colorIndex);
 return FalseReturnsF(chartOptions, defaultColor, isOutline, defaultOptions, styleIndex, xlsxMode);
 }
return UnwrapPackage(defaultOptions.LineOptions, lineKind, !isOutline);
}
}
return FalseReturnsF(chartOptions, colorIndex, isOutline, null, styleIndex, xlsxMode);
}
		private TUIPen FalseReturnsF(TChartOptions chartOptions, int colorIndex, bool isOutline, ChartSeriesOptions seriesOptions, int styleIndex, bool? xlsxMode)
{if (isOutline) return TUIPen.Create(FlexCel.Core.Colors.Black, 1 * Zoom);
bool useXlsxMode = xlsxMode ?? true;
double width = 1; if (useXlsxMode)
{bool unused;
if (seriesOptions != null && seriesOptions.LineOptions != null && seriesOptions.LineOptions.Line != null)
{width = TShapeLine.WrapException(Workbook, TChartStyleDefaults.DefaultLine(TChartStyleElement.LinkTo, PngOptimizer), seriesOptions.LineOptions.Line.LineStyle, true, out unused).Width.Value / 12700;
}
else
{width = TShapeLine.WrapException(Workbook, TChartStyleDefaults.DefaultLine(TChartStyleElement.LinkTo, PngOptimizer), null, true, out unused).Width.Value / 12700;
}
}
if (chartOptions.ChangeColorsOnEachSeries || chartOptions.ChartType != FlexCel.Core.TChartType.Pie)
{return TestSafe(Workbook, colorIndex, useXlsxMode, width * Zoom, PngOptimizer, styleIndex);
}else
{return TestSafe(Workbook, 0, useXlsxMode, width * Zoom, PngOptimizer, styleIndex);
}
}
		private static int ClearBit(FlexCel.Core.ChartSeriesOptions series, int colorIndex)
{if (series.LineOptions == null || series.LineOptions.AutomaticColors
	|| series.LineOptions.Line == null || series.LineOptions.Line.LineStyle == null
	|| series.LineOptions.Line.LineStyle.Fill == null)
return colorIndex;
return 0;
}
		private static bool EndOfWord3(FlexCel.Core.ChartSeriesOptions series, bool isOutline)
{if (isOutline) return false;
return series.LineOptions == null || series.LineOptions.AutomaticColors || series.LineOptions.Line == null
	|| series.LineOptions.Line.LineStyle == null || series.LineOptions.Line.LineStyle.Fill == null;
}
		internal override TUIPen TestUndefined(TChartFrameOptions frameOptions, TUIColor defaultColor, TChartStyleElement kind)
{if (frameOptions != null)
{return UnwrapPackage(frameOptions.LineOptions, kind, true);
}else if (defaultColor != TUIColor.Empty)
{return TUIPen.Create(BlackAndWhite ? FlexCel.Core.Colors.Black : defaultColor, Zoom);
}
return null;
}
        internal TUIPen GetAxisLinePen(FlexCel.Core.TAxisLineOptions axisOptions)
        {if (axisOptions == null || (axisOptions.MainAxis == null && !IsExpandedForm))
                {return TUIPen.Create(FlexCel.Core.Colors.Black, 0.25D * Zoom);}
            return UnwrapPackage(axisOptions.MainAxis, TChartStyleElement.ValueField, true);
        }
        internal TUIPen GetMajorGridLinePen(FlexCel.Core.TAxisLineOptions axisOptions)
        {if (axisOptions == null || (axisOptions.MajorGridLines == null && !IsExpandedForm))
                {return TUIPen.Create(FlexCel.Core.Colors.Black, 0.25D * Zoom);}
            return UnwrapPackage(axisOptions.MajorGridLines, TChartStyleElement.FdStatic, true);
        }
        internal TUIPen GetMinorGridLinePen(FlexCel.Core.TAxisLineOptions axisOptions)
        	{if (axisOptions == null || (axisOptions.MinorGridLines == null && !IsExpandedForm))
                        {return TUIPen.Create(FlexCel.Core.Colors.Black, 0.25D * Zoom);}
            		return UnwrapPackage(axisOptions.MinorGridLines, TChartStyleElement.CenterThumb, true);
                }
                internal static TUIColor ColumnCount(ExcelFile workbook, int colorIndex, int offset, bool useXlsxMode, ChartStyle chartStyle, int styleIndex)
                {if (useXlsxMode)
                    {return TChartStyleDefaults.SeriesColor(colorIndex, chartStyle, styleIndex).ToColor(workbook);}
                checked { colorIndex = (colorIndex + 16 + offset) % workbook.ColorPaletteCount + 1; }
                    return workbook.GetColorPalette(colorIndex, FlexCel.Core.Colors.White);
                }
                internal static TUIBrush AddDefinition(ExcelFile workbook, int colorIndex, bool useXlsxMode, ChartStyle chartStyle, int styleIndex)
{if (!useXlsxMode)
{TUIColor color = workbook.PrintBlackAndWhite ? FlexCel.Core.Colors.Black : ColumnCount(workbook, colorIndex, 0, useXlsxMode, chartStyle, styleIndex);
if (colorIndex >= checked(workbook.ColorPaletteCount * 5))
{return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, FlexCel.Core.Colors.White, color);}
if (colorIndex >= checked(workbook.ColorPaletteCount * 4))
{return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, FlexCel.Core.Colors.White, color);}
if (colorIndex >= checked(workbook.ColorPaletteCount * 3))
{return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, FlexCel.Core.Colors.White, color);}
if (colorIndex >= checked(workbook.ColorPaletteCount * 2))
{return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, FlexCel.Core.Colors.White, color);}
if (colorIndex >= workbook.ColorPaletteCount)
{return TUIHatchBrush.Create(TUIHatchStyle.Percent50, FlexCel.Core.Colors.White, color);}
}
return workbook.PrintBlackAndWhite ? GetBlackAndWhiteBrush(colorIndex) : TUISolidBrush.Create(ColumnCount(workbook, colorIndex, 0, useXlsxMode, chartStyle, styleIndex));
}
		private static TUIBrush GetBlackAndWhiteBrush(int index)
{return TUIHatchBrush.Create((FlexCel.Core.TUIHatchStyle)(checked(index * 4) % 52),FlexCel.Core.Colors.Black,FlexCel.Core.Colors.White);
    }
        internal static TUIPen TestSafe(FlexCel.Core.ExcelFile workbook, int colorIndex, bool useXlsxMode, double width, FlexCel.Core.ChartStyle chartStyle, int styleIndex)
{TUIPen pen = TUIPen.Create(workbook.PrintBlackAndWhite ? FlexCel.Core.Colors.Black : ColumnCount(workbook, colorIndex, 8, useXlsxMode, chartStyle, styleIndex), width);
if (pen != null)
{pen.LineCap = TLineCap.Round;pen.LineJoin = TLineJoin.Round;
}return pen;
}
		internal static TChartMarkerType GetAutomaticMarkerType(int index)
{switch (index % 9)
{case 0:
return TChartMarkerType.Diamond;
case 1:return TChartMarkerType.Square;
case 2:return TChartMarkerType.Triangle;
case 3:return TChartMarkerType.X;
case 4: return TChartMarkerType.Star;
case 5: return TChartMarkerType.Circle;
case 6:return TChartMarkerType.Plus;
case 7:return TChartMarkerType.DowJones;
default: return TChartMarkerType.StandardDeviation;
}
}
		internal static bool EmitMethods(FlexCel.Core.TChartMarkerType markerType)
{
            if (markerType == FlexCel.Core.TChartMarkerType.X || markerType == FlexCel.Core.TChartMarkerType.Star || markerType == FlexCel.Core.TChartMarkerType.Plus)
{
return false;
}
return true;
}
		internal static string AppDotNLogTest(string format, string defaultFormat, TAxisInfo axisInfo, bool isDateAxis)
{var result = format;
bool isAuto = axisInfo != null && (axisInfo.FirstEvent || axisInfo.TypeIconCache);
if ((result == null))
{
if (axisInfo == null || !isAuto)
{
result = defaultFormat;
}

}

bool skipDate = axisInfo != null && !axisInfo.RightPadding && isDateAxis;
if ((axisInfo != null && isAuto) && !skipDate && string.IsNullOrEmpty(result))
{
switch (axisInfo.Barrier)
{
		case FlexCel.Core.TDateUnits.Months:
			return "mmm-yy";
				case FlexCel.Core.TDateUnits.Years:
			return "yyyy";
default:
 return FlexCel.Core.TFlxNumberFormat.RegionalDateString;
}
}
return result;
}
    }
}
