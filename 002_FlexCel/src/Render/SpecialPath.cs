/*
 * Picks the brushes, pens, marker shapes and label formats used to draw chart parts. Most lookups
 * walk layered series options (point, then series, then chart default) and stop at the first level
 * that defines the wanted setting; when none does, automatic colors come from the workbook palette
 * in xls mode or from the chart style in xlsx mode. Explicit fills and lines are resolved against
 * a ChartStyle through LeafProc and TShapeFill/TShapeLine before becoming UI objects. Every brush
 * or pen returned is a new or handed-over object that the caller must dispose. Instance methods
 * share ExplicitLayout, HasMap, RenderOptions and the base class's Calltype and EmptyRecords.
 */
using System;
using FlexCel.Core;
using ExcelFont=FlexCel.Core.TFlexCelFont;
namespace FlexCel.Render
{
	internal partial class SpecialPath : Immortal
	{
		private const double SmallScale = 2.5;
		private const double LargeScale = 5d;
		private const int MaxItems = 10000;
		private const double SecondaryScale = 2.5;
		private const double GrowFactor = 1.05;
		private const double GrowDelta = 0.050000000000000044;
		internal const double OnPrepared = 5d;
		private const bool DefaultXlsx = true;

		/// <summary>
		/// When true, a missing axis or gridline entry still goes through Unnormalize and gets a
		/// style-derived default line instead of the fixed thin black pen.
		/// </summary>
		private bool HasMap;
		private TextMap RenderOptions;
		/// <summary>
		/// Chart style that every instance method here passes when it resolves frame fills and line
		/// pens.
		/// </summary>
		private ChartStyle ExplicitLayout = new ChartStyle(2);

		
		#region Constructors
		
		/// <summary>
		/// Passes every argument unchanged to the base constructor.
		/// </summary>
		public SpecialPath(MvxConsoleView aDoc, ExcelFile workbook, TShapeProperties shapeProperties, TimeAuto timeAuto, TUIRectangle clientRect, TUIRectangle rect, double aFontSizeCorrection, TClippingStyle clippingStyle, bool explicitWidth): base(aDoc, workbook, shapeProperties, timeAuto, clientRect, rect, aFontSizeCorrection, clippingStyle, explicitWidth)		
		{}
	
		/// <param name="imm">A default immortal to take the properties from.</param>
		public SpecialPath(Pipelines imm): base(imm.StateEquals, imm.Calltype, imm.Sessionless, imm.RecurSym, imm.InKeywordRole, imm.OrderDate, imm.EmptyRecords, imm.LogsDescr, imm.GradientOutput)
		{}

		/// <summary>
		/// Returns the whole options object of the first level that has PieOptions: the series at
		/// firstSerie, then the entry at index -1, then defaultOptions. Returns null when none has
		/// them.
		/// </summary>
		private static ChartSeriesOptions GetPieOptions(ChartSeriesOptions defaultOptions, TSeriesOptionsList seriesOptions, int firstSerie)
		{
			if (seriesOptions[firstSerie] != null && seriesOptions[firstSerie].PieOptions != null)
				return seriesOptions[firstSerie];

			if (seriesOptions[-1] != null && seriesOptions[-1].PieOptions != null)
				return seriesOptions[-1];

			if (defaultOptions != null && defaultOptions.PieOptions != null)
				return defaultOptions;

			return null;
		}

		/// <summary>
		/// Same lookup order as GetPieOptions, but the test is on MiscOptions.
		/// </summary>
		private static ChartSeriesOptions GetMiscOptions(ChartSeriesOptions defaultOptions, TSeriesOptionsList seriesOptions, int firstSerie)
		{
			if (seriesOptions[firstSerie] != null && seriesOptions[firstSerie].MiscOptions != null)
				return seriesOptions[firstSerie];

			if (seriesOptions[-1] != null && seriesOptions[-1].MiscOptions != null)
				return seriesOptions[-1];

			if (defaultOptions != null && defaultOptions.MiscOptions != null)
				return defaultOptions;

			return null;
		}

		/// <summary>
		/// Applies only to columns. The column's own FillOptions decide as soon as they exist, even
		/// when their InvertNegativeValues is false. defaultOptions are read only when the column
		/// has no FillOptions.
		/// </summary>
		internal static bool RemoveBorder(ChartSeriesOptions defaultOptions, ChartSeriesOptions columnsOptions, bool column)
		{
			if (!column)
				return false;

			if (columnsOptions != null && columnsOptions.FillOptions != null)
				return columnsOptions.FillOptions.InvertNegativeValues;

			return defaultOptions != null && defaultOptions.FillOptions != null && defaultOptions.FillOptions.InvertNegativeValues;
		}

		/// <summary>
		/// True only for an explicit fill, meaning FillOptions exist and AutomaticColors is off.
		/// </summary>
		internal static bool TestMapInt32(ChartSeriesOptions shapeFemaleOptions)
		{
			return shapeFemaleOptions != null && shapeFemaleOptions.FillOptions != null && !shapeFemaleOptions.FillOptions.AutomaticColors;
		}

		/// <summary>
		/// True when the RenderOptions flag and reverscaleColors are both set, or when explicit
		/// line options exist.
		/// </summary>
		internal bool SizeRequest(bool reverscaleColors, ChartSeriesOptions lineOptions)
		{
			return (RenderOptions.NotSerialized && reverscaleColors) || (lineOptions != null && lineOptions.LineOptions != null);
		}

		internal static bool SimpleEdit3(ChartSeriesOptions markerOptions)
		{
			return markerOptions != null && markerOptions.MarkerOptions != null;
		}


		/// <summary>
		/// Builds the brush for an explicit fill. With getInverted, the series' InvertedFill is
		/// used if it has one. Otherwise the normal brush is built and then turned into an inverted
		/// one by Copy. The caller owns the result.
		/// </summary>
		private static TUIBrush MakeFill(MvxConsoleView aDoc, ExcelFile wb, TUIRectangle rect, ChartFillOptions fill, TableType direction, ChartStyle shapeProperties, bool getInverted)
		{
			TFillStyle fillStyle;

			bool usesInvertedColor = false;
			TShapeFill shapeFill = fill == null? null :fill.Fill;
			if (getInverted)
			{
				// This is a cast, not an 'as' test, so getInverted needs fill to be null or a
				// ChartSeriesFillOptions.
				ChartSeriesFillOptions sf = (ChartSeriesFillOptions)fill;
				if (sf != null && sf.InvertedFill != null)
				{
					shapeFill = sf.InvertedFill;
					usesInvertedColor = true;
				}
			}

			// A null fillStyle does not mean no brush: GetFillBrush still runs and FiltersTest may
			// supply a fill from the style. An explicit NoFill, or a fill without HasFill, returns
			// null at once and skips that step.
			if (fill == null || SkipFill(direction, shapeFill)) fillStyle  = null;
			else if (shapeFill == null) fillStyle = null;
			else
			{
				if (shapeFill.FillStyle.FillStyleType == TFillStyleType.NoFill || !shapeFill.HasFill) return null; //no fill needed.

				fillStyle = shapeFill.GetFill(wb);
			}


			TUIBrush ret = GetFillBrush(aDoc, wb, fillStyle, rect, direction, shapeProperties, 1.0, null);
			try
			{
				// Copy may hand back the same object and set ret to null, so the Dispose below
				// frees the original only when Copy made a new brush or returned null.
				if (getInverted && !usesInvertedColor)
				{
					TUIBrush ret2 = Copy(ref ret);
					if (ret != null) ret.Dispose();  //can be already null. It was nullified when it was changed to the returned brush.
					return ret2;
				}

				return ret;
			}
			catch
			{
				// Frees the brush if building or copying throws, so it does not leak before the
				// exception goes up.
				if (ret != null) ret.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Makes the inverted form of a brush and transfers ownership through the ref. Solid
		/// brushes become a new white brush. Hatches are recreated. Texture and gradient brushes
		/// are handed over as they are, gradients with their blend reversed in place, and brush is
		/// set to null so the caller does not dispose them. Any other type gives null.
		/// </summary>
		private static TUIBrush Copy(ref TUIBrush brush)
		{
			if (brush == null) return null;

			if (brush is TUISolidBrush) return EmptyBrush();
			if (brush is TUITextureBrush)
			{
				TUIBrush ret = brush;
				brush = null;
				return ret;
			}

			TUIHatchBrush hatch = brush as TUIHatchBrush;
			if (hatch != null) return TUIHatchBrush.Create(hatch.HatchStyle, hatch.BackgroundColor, hatch.ForegroundColor);

			TUILinearGradientBrush lin = brush as TUILinearGradientBrush;
			if (lin != null)
			{
				TUIBrush ret = brush;
				brush = null;
				lin.InvertBlend();
				return ret;
			}

			TUIPathGradientBrush grad = brush as TUIPathGradientBrush;
			if (grad != null)
			{
				TUIBrush ret = brush;
				brush = null;
				grad.InvertBlend();	
				return ret;		
			}


			return null;
		}
		
		/// <summary>
		/// True only when there is no shape fill and the part is PositiveTab. MakeFill then builds
		/// from a null fill style.
		/// </summary>
		private static bool SkipFill(TableType direction, TShapeFill shapeFill)
		{
			return shapeFill == null && direction == TableType.PositiveTab;
		}

		/// <summary>
		/// A pie whose colors do not change for each series always uses palette index 0, so all its
		/// series get the same automatic color. In every other case rn picks the color.
		/// </summary>
		private static TUIBrush GetAutomaticBrush(ExcelFile wb, TChartOptions chartOptions, int rn, bool xlsx, ChartStyle shapeProperties, int rn2)
		{
			if (chartOptions.ChangeColorsOnEachSeries || chartOptions.ChartType != TChartType.Pie) return ReadRegex(wb, rn, xlsx, shapeProperties, rn2);
			return ReadRegex(wb, 0, xlsx, shapeProperties, rn2);
		}

		/// <summary>
		/// Foreground form of InfoMessage: automatic colors give palette brushes, not white ones.
		/// </summary>
		internal static TUIBrush EventPublished(MvxConsoleView aDoc, ExcelFile wb, TUIRectangle rect, TChartOptions chartOptions, ChartSeriesOptions defaultOptions, ChartSeriesOptions seriesOptions, ChartSeriesOptions pointOptions, int rn, ChartStyle shapeProperties, int rn2)
		{
			return InfoMessage(aDoc, wb, rect, chartOptions, defaultOptions, seriesOptions, pointOptions, rn, shapeProperties, rn2, false);
		}

		/// <summary>
		/// The first level with FillOptions (point, then series, then default) decides, even when a
		/// later level also has them. Automatic colors give a palette brush, or white when
		/// forBackground is set. Explicit fills go to MakeFill, with forBackground selecting the
		/// inverted fill. If no level has fill options, an automatic brush is returned, in the mode
		/// from GetXlsxMode.
		/// </summary>
		internal static TUIBrush InfoMessage(MvxConsoleView aDoc, ExcelFile wb, TUIRectangle rect, TChartOptions chartOptions, ChartSeriesOptions defaultOptions, ChartSeriesOptions seriesOptions, ChartSeriesOptions pointOptions, int rn, ChartStyle shapeProperties, int rn2, bool forBackground)
		{
			if (pointOptions != null && pointOptions.FillOptions != null)
			{
				if (pointOptions.FillOptions.AutomaticColors)
				{
					if (forBackground) return EmptyBrush ();

					return GetAutomaticBrush(wb, chartOptions, rn, pointOptions.XlsxMode, shapeProperties, rn2);
				}
				return MakeFill(aDoc, wb, rect, pointOptions.FillOptions, TableType.DefaultStatus, shapeProperties, forBackground);
			}

			if (seriesOptions != null && seriesOptions.FillOptions != null)
			{
				if (seriesOptions.FillOptions.AutomaticColors)
				{
					if (forBackground) return EmptyBrush ();

					return GetAutomaticBrush(wb, chartOptions, rn, seriesOptions.XlsxMode, shapeProperties, rn2);
				}
				return MakeFill(aDoc, wb, rect, seriesOptions.FillOptions, TableType.DefaultStatus, shapeProperties, forBackground);
			}

			if (defaultOptions != null && defaultOptions.FillOptions != null)
			{
				if (defaultOptions.FillOptions.AutomaticColors)
				{
					if (forBackground) return EmptyBrush ();

					return GetAutomaticBrush(wb, chartOptions, rn, defaultOptions.XlsxMode, shapeProperties, rn2);
				}
				return MakeFill(aDoc, wb, rect, defaultOptions.FillOptions, TableType.DefaultStatus, shapeProperties, forBackground);

			}

			if (forBackground) return EmptyBrush();
            return GetAutomaticBrush(wb, chartOptions, rn, GetXlsxMode(defaultOptions, seriesOptions, pointOptions), shapeProperties, rn2);
		}

		/// <summary>Returns an empty brush. Used when BackgroundFill is the inverted fill.</summary>
		/// <returns>A white solid brush. Whenever this method returns an instance, the instance SHOULD BE DISPOSED.</returns>
		private static TUIBrush EmptyBrush()
		{
				return TUISolidBrush.Create(Colors.White);
		}

		/// <summary>
		/// The most specific non-null options win, and xlsx is the default when all three are null.
		/// For example, default xlsx and point xls, with no series options, give false.
		/// </summary>
		private static bool GetXlsxMode(ChartSeriesOptions defaultOptions, ChartSeriesOptions seriesOptions, ChartSeriesOptions pointOptions)
		{
			bool xlsx = true;
			if (defaultOptions != null) xlsx = defaultOptions.XlsxMode;
			if (seriesOptions != null) xlsx = seriesOptions.XlsxMode;
            if (pointOptions != null) xlsx = pointOptions.XlsxMode;
			return xlsx;
		}


		/// <summary>
		/// Returns wether we are in Xlsx mode, false if we are in xls.
		/// </summary>
		/// <param name="catAxisOptions">Array of TChartOptions, one for each chart group.</param>
		/// <param name="seriesArray">Array of all series in the chart.</param>
		/// <returns>true if Xlsx. False otherwise</returns>
		private static bool IsXlsxMode(TChartOptions[] catAxisOptions, ChartSeries[] seriesArray)
		{
			// Any series whose index -1 entry is in xlsx mode, or any chart group with xlsx series
			// options, makes the result true. A chart with no such options at all also counts as
			// xlsx; only options that exist and are all xls give false.
			bool hasOptions = false;
			for (int i = 0; i < seriesArray.Length; i++)
			{
				if (seriesArray[i].Options[-1] != null)
				{
					if (seriesArray[i].Options[-1].XlsxMode) return true;
					hasOptions = true;
				}
			}

			for (int i = 0; i < catAxisOptions.Length; i++)
			{
				if (catAxisOptions[i].SeriesOptions != null)
				{
					if (catAxisOptions[i].SeriesOptions.XlsxMode) return true;
					hasOptions = true;
				}
			}

			if (!hasOptions) return true;
			return false;
		}

		#endregion

		/// <summary>
		/// Frame options that have fill options, or that are in xlsx mode, always go to MakeFill.
		/// In the xlsx case with no fill options, the style-derived default may still produce a
		/// brush. Otherwise areaColor becomes a solid brush, or null when it is empty.
		/// </summary>
		internal override TUIBrush FindEnumValue(MvxConsoleView aDoc, ExcelFile workbook, TUIRectangle rect, TChartFrameOptions frameOptions, TUIColor areaColor, TableType direction)
		{
			if (frameOptions != null && (frameOptions.FillOptions != null || frameOptions.XlsxMode))
			{
				return MakeFill(aDoc, workbook, rect, frameOptions.FillOptions, direction, ExplicitLayout, false);
			}


			if (areaColor == TUIColor.Empty) return null;
			return TUISolidBrush.Create(areaColor);
		}

		internal override TUIPen Unnormalize(ChartLineOptions lineOptions, TableType direction, bool basedOnSeriesVal)
		{
			if (lineOptions == null || lineOptions.Line == null)
			{
				if (!basedOnSeriesVal) return null; //lines will be handled by the gridlines.
			}

			// basedOnSeriesVal doubles as anyWidth, so a missing line still yields a default pen
			// from the style. The base class's Calltype and EmptyRecords supply the workbook and
			// the scale.
			return BuildShape(Calltype, lineOptions, direction, ExplicitLayout, basedOnSeriesVal, EmptyRecords);
		}

		private static TUIBrush GetFillBrush(MvxConsoleView aDoc, ExcelFile wb, TFillStyle fillStyle, TUIRectangle rect, TableType direction, ChartStyle shapeProperties, double mulPos, TShapeProperties shape)
		{
			bool isColor;
			// Resolves the fill, which may be null, against the style service for this part; the
			// isColor result is not used here.
			fillStyle = TShapeFill.FiltersTest(wb, LeafProc.GetService(direction, shapeProperties), fillStyle, out isColor);
			if (fillStyle == null) return null;

			return Pipelines.MakeNewVersion(rect, aDoc, wb, fillStyle, mulPos, shape);
		}

		/// <summary>
		/// Turns line options into a pen. A line with HasLine off gives null. A missing style gives
		/// null unless anyWidth asks for a style default. A resolved line with no fill, a TNoFill,
		/// or no width also gives null.
		/// </summary>
		private static TUIPen BuildShape(ExcelFile wb, ChartLineOptions lineOptions, TableType direction, ChartStyle shapeProperties, bool anyWidth, double mulPos)
		{
			TLineStyle lineStyle = null;
			if (lineOptions != null && lineOptions.Line != null)
			{
 				if (!lineOptions.Line.HasLine) return null;
				lineStyle = lineOptions.Line.LineStyle;
			}

			if (lineStyle == null && !anyWidth) return null;

			bool isEmpty;
			var line = TShapeLine.IsLowSurrogate(wb, LeafProc.SetParamProps(direction, shapeProperties), lineStyle, anyWidth, out isEmpty);
			if (line == null || line.Fill == null || line.Fill is TNoFill) return null;
			if (!line.Width.HasValue) return null;

			// The width is divided by 12700 and then scaled by mulPos, so 25400 with mulPos 1.0
			// gives 2.0.
			TUIPen ret = TUIPen.Create(GetLineColor(line.Fill, wb, direction, isEmpty), line.Width.Value / 12700d * mulPos);
			if (ret == null) return null;

			if (line.Dashing.HasValue) ret.DashStyle = Pipelines.GetTotal(line.Dashing.Value);
			// Schedulers, ImplMap and DefaultStatus take cap and join only from the explicit style
			// and default to a round cap. Other parts read the resolved line and default to a flat
			// cap. Joins default to round in both cases.
			TLineStyle referenceStyle = UsesExplicitLineStyle(direction) ? lineStyle: line;

			if (referenceStyle != null && referenceStyle.LineCap.HasValue)
				ret.LineCap = referenceStyle.LineCap.Value;
			else if (UsesExplicitLineStyle(direction))
				ret.LineCap = TLineCap.Round;
			else
				ret.LineCap = TLineCap.Flat;
			
			if (referenceStyle != null && referenceStyle.Join.HasValue) ret.LineJoin = referenceStyle.Join.Value;
			else ret.LineJoin = TLineJoin.Round;
			
			if (line.MiterLim.HasValue) ret.MiterLimit = line.MiterLim.Value;

			ret.Zoom100 = mulPos;

			if (line.HeadArrow.HasValue) ret.HeadArrow = line.HeadArrow.Value;
			if (line.TailArrow.HasValue) ret.TailArrow = line.TailArrow.Value;

			return ret;
		}


		/// <summary>
		/// These three parts are the ones that read cap and join from the explicit line style in
		/// BuildShape.
		/// </summary>
		private static bool UsesExplicitLineStyle(TableType direction)
		{
			switch (direction)
			{
				case TableType.Schedulers:
				case TableType.ImplMap:
				case TableType.DefaultStatus:
					return true;
				default:
					return false;
			}
		}

		//Gets the color from the fill style.
		private static TUIColor GetLineColor(TFillStyle fillStyle, IFlexCelPalette workbook, TableType direction, bool wantMixedColor)
		{
			// Takes the solid color, the pattern's foreground, or the first gradient stop. Any
			// other fill, or a gradient without stops, leaves the color empty, and an empty color
			// skips the mixing below.
			TUIColor color = TUIColor.Empty;
			TSolidFill solid = fillStyle as TSolidFill;
			if (solid != null)
				color = solid.Color.ToColor(workbook);
			else
			{
				TPatternFill pattern = fillStyle as TPatternFill;
				if (pattern != null)
					color = pattern.FgColor.ToColor(workbook);
				else
				{
					TGradientFill grad = fillStyle as TGradientFill;
					if (grad != null && grad.GradientStops != null && grad.GradientStops.Length > 0)
						color = grad.GradientStops[0].Color.ToColor(workbook);
				}
			}

			if (color != TUIColor.Empty)
			{
				// Only axis and gridline parts change their color, and only when the line resolver
				// flagged the line with isEmpty. Minor gridlines use the black-background
				// coefficients; the other listed parts use the white-background ones.
				switch(direction)
				{
					case TableType.PositiveTab:
					case TableType.VresizeCursor: //axis
					case TableType.Terminate: //major gridlines
						if (wantMixedColor) color = GetMixedColorWithWhiteBackground(color);
						break;
					case TableType.LazyTables: //minor gridlines
						if (wantMixedColor) color = GetMixedColorWithBlackBackground(color);
						break;
					default:
						break;
				}
			}

			return color;
		}

		private static TUIColor GetMixedColorWithWhiteBackground(TUIColor color)
		{
			return GetMixedColor(color, 0.3929, 0.0831, 0.5325);
		}

		private static TUIColor GetMixedColorWithBlackBackground (TUIColor color)
		{
			return GetMixedColor(color, 0.2657, 0.0052, 0.74);
		}

		/// <summary>
		/// Keeps hue and saturation and maps luminance through a quadratic, clamped to 0..1. With
		/// the white-background coefficients, l = 0.5 gives 0.3929*0.25 + 0.0831*0.5 + 0.5325 ≈
		/// 0.672. With the black-background coefficients it gives ≈ 0.809.
		/// </summary>
		private static TUIColor GetMixedColor(TUIColor color, double a, double b, double c)
		{
			THSLColor c2 = (THSLColor) color;

			double l = c2.Lum;
			double l2 = a * l * l + b * l + c;
			if (l2 < 0) l2 = 0;
			if (l2 > 1) l2 = 1;

			return (TUIColor)new THSLColor(c2.Hue, c2.Sat, l2);
		}

		#region Backwards Compatibility

		/// <summary>
		/// Automatic pen for a series. When direction is set, the pen is always black and
		/// EmptyRecords wide. Otherwise, in xlsx mode (also the default when no mode is known), the
		/// width comes from the series line style or from the style default, divided by 12700. In
		/// xls mode it stays 1. Pies without changing colors use index 0, as in GetAutomaticBrush.
		/// </summary>
		private TUIPen GetPen(TChartOptions chartOptions, int rn, bool direction, ChartSeriesOptions seriesOptions, int rn2, bool? xlsxOptions)
		{
			if (direction)
				return TUIPen.Create(Colors.Black, 1 * EmptyRecords);

			bool xlsx = xlsxOptions.HasValue? xlsxOptions.Value: true;
			double lineWidth = 1;
			if (xlsx)
			{
				bool isEmpty;
				if (seriesOptions != null && seriesOptions.LineOptions != null && seriesOptions.LineOptions.Line != null)
					lineWidth = TShapeLine.IsLowSurrogate(Calltype, LeafProc.SetParamProps(TableType.DefaultStatus, ExplicitLayout), seriesOptions.LineOptions.Line.LineStyle, true, out isEmpty).Width.Value/12700.0;
				else
					lineWidth = TShapeLine.IsLowSurrogate(Calltype, LeafProc.SetParamProps(TableType.DefaultStatus, ExplicitLayout), null, true, out isEmpty).Width.Value/12700.0;
			}


			if (chartOptions.ChangeColorsOnEachSeries || chartOptions.ChartType != TChartType.Pie)
				return FindOne(Calltype, rn, xlsx, lineWidth * EmptyRecords, ExplicitLayout, rn2);

			return FindOne(Calltype, 0, xlsx, lineWidth * EmptyRecords, ExplicitLayout, rn2);
		}

		internal override TUIPen GetOccurrences(TChartOptions ourOptions, ChartSeriesOptions defaultOptions, ChartSeriesOptions groupOptions, ChartSeriesOptions seriesOptions, int rn, bool direction, int rn2)
		{
			bool? xlsx = null;
			// Every pen resolved here is tagged ImplMap when direction is set and Schedulers
			// otherwise, so both get explicit cap and join in BuildShape.
			TableType tableType = direction ? TableType.ImplMap : TableType.Schedulers;

			// Series, then group, then default options decide, in that order. The xlsx mode is
			// fixed by the first non-null level. A level with line options returns at once: an
			// automatic pen when UsesAutomaticLine holds, otherwise an explicit one.
			if (seriesOptions != null)
			{
				if (xlsx == null) xlsx = seriesOptions.XlsxMode;
				if (seriesOptions.LineOptions != null)
				{
					if (UsesAutomaticLine(seriesOptions, direction))
					{
						int rn3 = GetColorIndex(seriesOptions, rn);
						return GetPen(ourOptions, rn3, direction, seriesOptions, rn2, xlsx);
					}

					return Unnormalize(seriesOptions.LineOptions, tableType, !direction);
				}
			}

			if (groupOptions != null)
			{
				if (xlsx == null) xlsx = groupOptions.XlsxMode;
				if (groupOptions.LineOptions == null)
				{
					// An xlsx group without line options means no pen for the direction case,
					// instead of falling back to the default options.
					if (groupOptions.XlsxMode && direction)
						return null;
				}
				else
				{
					if (UsesAutomaticLine(groupOptions, direction))
					{
						int rn3 = GetColorIndex(groupOptions, rn);
						return GetPen(ourOptions, rn3, direction, groupOptions, rn2, xlsx);
					}

					return Unnormalize(groupOptions.LineOptions, tableType, !direction);
				}
			}


			// Default options are used only in xls mode. In xlsx mode the final automatic pen is
			// used instead.
			if (defaultOptions != null)
			{
				if (!defaultOptions.XlsxMode)
				{
					if (xlsx == null) xlsx = defaultOptions.XlsxMode;
					if (defaultOptions.LineOptions == null)
					{
						if (defaultOptions.XlsxMode && direction)
							return null;
					}
					else
					{
						if (UsesAutomaticLine(defaultOptions, direction))
						{
							int rn3 = GetColorIndex(defaultOptions, rn);
							return GetPen(ourOptions, rn3, direction, defaultOptions, rn2, xlsx);
						}

						return Unnormalize(defaultOptions.LineOptions, tableType, !direction);
					}
				}
			}

			// The fallback pen uses the original rn, not an index from GetColorIndex.
			return GetPen(ourOptions, rn, direction, null, rn2, xlsx);
		}

		private int GetColorIndex(ChartSeriesOptions options, int rn)
		{
			// Explicit (non-automatic) line colors that UsesAutomaticLine still treats as
			// automatic, because the line, style or fill is missing, all fall back to palette
			// index 0.
			if (options.LineOptions != null && !options.LineOptions.AutomaticColors) return 0;
			return rn;
		}

		/// <summary>
		/// direction never uses an automatic line. Otherwise any missing link in LineOptions → Line
		/// → LineStyle → Fill, or AutomaticColors being set, means automatic.
		/// </summary>
		private static bool UsesAutomaticLine(ChartSeriesOptions seriesOptions, bool direction)
		{
			if (direction) return false;

			return seriesOptions.LineOptions == null || seriesOptions.LineOptions.AutomaticColors || seriesOptions.LineOptions.Line == null || seriesOptions.LineOptions.Line.LineStyle == null || seriesOptions.LineOptions.Line.LineStyle.Fill == null;
		}
		#endregion

        internal override TUIPen OnNextAsync(TChartFrameOptions frameLineOptions, TUIColor lineColor, TableType direction)
		{
			// Frame options always go through Unnormalize with basedOnSeriesVal set, so null
			// LineOptions still give the style's default frame line.
			if (frameLineOptions != null)
				return Unnormalize(frameLineOptions.LineOptions, direction, true);

			if (lineColor == TUIColor.Empty) return null;	
			return TUIPen.Create(lineColor, EmptyRecords);
		}

		internal TUIPen LogInternal(TAxisLineOptions axisLineOptions)
		{
			// && binds tighter than ||, so the fixed 0.25-wide black pen is used when there are no
			// options, or when MainAxis is missing and HasMap is false. The VresizeCursor type
			// lets GetLineColor mix the axis color.
			if (axisLineOptions == null || axisLineOptions.MainAxis == null && !HasMap)
			{
				return TUIPen.Create(Colors.Black, 0.25d * EmptyRecords);
			}

			return Unnormalize(axisLineOptions.MainAxis, TableType.VresizeCursor, true);
		}

		internal TUIPen GetBlogDate(TAxisLineOptions axisLineOptions)
		{
			// Same fallback rule as LogInternal, for major gridlines, tagged Terminate.
			if (axisLineOptions == null || axisLineOptions.MajorGridLines == null && !HasMap)
			{
				return TUIPen.Create(Colors.Black, 0.25d * EmptyRecords);
			}

			return Unnormalize(axisLineOptions.MajorGridLines, TableType.Terminate, true);
		}

		internal TUIPen FlushCallback(TAxisLineOptions axisLineOptions)
		{
			// Same fallback rule, for minor gridlines. LazyTables makes GetLineColor use the
			// black-background mix.
			if (axisLineOptions == null || axisLineOptions.MinorGridLines == null && !HasMap)
			{
				return TUIPen.Create(Colors.Black, 0.25d * EmptyRecords);
			}

			return Unnormalize(axisLineOptions.MinorGridLines, TableType.LazyTables, true);
		}

		/// <summary>Returns an automatic color for a series. In xlsx mode it is computed from the chart style,
		/// otherwise it is taken from the workbook palette, and colors repeat when colorPalette is bigger than the palette.</summary>
		/// <param name="wb">FlexCel ExcelFile to get the color palette from.</param>
		/// <param name="colorPalette">Index of the color to use.</param>
		/// <param name="colorOffset">Offset added to the palette index.</param>
		/// <param name="xlsx">True to use the xlsx colors.</param>
		/// <param name="shapeProperties">Chart style used in xlsx mode.</param>
		/// <param name="rn2">Second index used in xlsx mode.</param>
		/// <returns>A color to use for rendering.</returns>
		internal static TUIColor Manage(ExcelFile wb, int colorPalette, int colorOffset, bool xlsx, ChartStyle shapeProperties, int rn2)
		{
			if (xlsx)
                return LeafProc.IsInvocable(colorPalette, shapeProperties, rn2).ToColor(wb);

			// The index is shifted by 16 plus the offset, wrapped by the palette size and made
			// 1-based. With 56 entries and offset 0, index 0 gives 17 and index 40 gives 56 % 56 +
			// 1 = 1, so colors repeat.
			colorPalette = (colorPalette + 16 + colorOffset)%wb.ColorPaletteCount + 1;
			return wb.GetColorPalette(colorPalette, Colors.White);
		}

		/// <summary>
		/// Returns an automatic brush for a series. In xls mode, when colorPalette goes over the palette size,
		/// hatched brushes are used so consecutive series can be told apart.
		/// </summary>
		/// <param name="wb">FlexCel ExcelFile to get the color palette from.</param>
		/// <param name="colorPalette">Index of the color to use.</param>
		/// <param name="xlsx">True to use the xlsx colors.</param>
		/// <param name="shapeProperties">Chart style used in xlsx mode.</param>
		/// <param name="rn2">Second index used in xlsx mode.</param>
		/// <returns>A TUIBrush that should be disposed after using it.</returns>
		internal static TUIBrush ReadRegex(ExcelFile wb, int colorPalette, bool xlsx, ChartStyle shapeProperties, int rn2)
		{
			// In xls mode each full pass over the palette moves to a different hatch over white.
			// With 56 entries, index 60 gets Percent50 and index 120 gets DarkDownwardDiagonal,
			// while Manage wraps the color. In xlsx mode the brush is always solid.
			if (!xlsx)
			{
				if (colorPalette >= wb.ColorPaletteCount * 5)
					return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, Colors.White, Manage(wb, colorPalette, 0, xlsx, shapeProperties, rn2));

				if (colorPalette >= wb.ColorPaletteCount * 4)
					return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, Colors.White, Manage(wb, colorPalette, 0, xlsx, shapeProperties, rn2));

				if (colorPalette >= wb.ColorPaletteCount * 3)
					return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, Colors.White, Manage(wb, colorPalette, 0, xlsx, shapeProperties, rn2));

				if (colorPalette >= wb.ColorPaletteCount * 2)
					return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, Colors.White, Manage(wb, colorPalette, 0, xlsx, shapeProperties, rn2));

				if (colorPalette >= wb.ColorPaletteCount)
					return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.White, Manage(wb, colorPalette, 0, xlsx, shapeProperties, rn2));
			}

			return TUISolidBrush.Create(Manage(wb, colorPalette, 0, xlsx, shapeProperties, rn2));
		}

		/// <summary>
		/// Returns an automatic pen for a series.
		/// </summary>
		/// <param name="wb">FlexCel ExcelFile to get the color palette from.</param>
		/// <param name="colorPalette">Index of the color to use.</param>
		/// <param name="xlsx">True to use the xlsx colors.</param>
		/// <param name="w">Width of the pen.</param>
		/// <param name="shapeProperties">Chart style used in xlsx mode.</param>
		/// <param name="rn2">Second index used in xlsx mode.</param>
		/// <returns>A pen to use for rendering. This pen should be disposed after using it.</returns>
		internal static TUIPen FindOne(ExcelFile wb, int colorPalette, bool xlsx, double w, ChartStyle shapeProperties, int rn2)
		{
			// Offset 8 moves line colors away from fill colors for the same index. With 56
			// entries, index 0 gives palette entry 25 for the pen and 17 for the brush.
			TUIPen pen = TUIPen.Create(Manage(wb, colorPalette, 8, xlsx, shapeProperties, rn2), w);
			pen.LineCap = TLineCap.Round;
			pen.LineJoin = TLineJoin.Round;
			return pen;
		}

		/// <summary>
		/// Returns a marker type to use in line charts based on a number.
		/// </summary>
		/// <param name="number">A number for a marker type. If number is higher than 8 it will return marker types by aliasing.</param>
		/// <returns>A marker type.</returns>
		internal static TChartMarkerType ChangeData(int number)
		{
			// Cycles through nine shapes, so 10 gives Square. A negative number leaves a negative
			// remainder and falls to StandardDeviation.
			switch (number%9)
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


		internal static bool LogOnAsync(TChartMarkerType markerType)
		{
			// False only for X, Star and Plus; every other marker type gives true.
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

        internal static string CreateLabel(string stringFormat, string defaultFormat, MongoMessage mongo, bool mustShowUnknownDatePlaceHolder)
		{
			string f = stringFormat;
			// The date check needs mongo, and Nternal or Repository set on it. When stringFormat
			// is null, such dates keep f null so that the date-unit switch below can pick a
			// format. Everything else falls back to defaultFormat.
			bool hasDateFormat = mongo != null && (mongo.Nternal || mongo.Repository);
			if (f == null)
			{
				if (mongo != null && hasDateFormat) f = null;
				else f = defaultFormat;
			}
			
			bool noDatePlaceholder = mongo != null && !mongo.DefinesEnv && mustShowUnknownDatePlaceHolder;

			// An explicit format, or a date-less or null mongo, is returned as it is. So is the
			// case where DefinesEnv is false and the placeholder flag is set, even if f is still
			// null. Only an empty or null format on a date axis reaches the switch.
			if ((mongo == null || !hasDateFormat) || noDatePlaceholder || !string.IsNullOrEmpty(f)) return f;

			// Picks a format from the axis date units: Months gives "mmm-yy", Years gives "yyyy",
			// and any other unit gives the regional date string.
			switch (mongo.DirectCall)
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
