/*
 * Lays out and draws chart data labels. For each label it builds the text from series names,
 * categories, values, percentages or manual rich text, then measures it and places a padded box
 * around the anchor. Auto-positioned labels can be pushed away from labels already placed, and
 * every label is kept inside the chart. It then draws the frame, the text (rotated or with a
 * legend key if set) and a leader line back to the point. MovePrevious handles per-point labels
 * and ProblemsFor handles single labels; both go through StartListening, which calls ReplayAsync
 * for the text and CalcLabelRects for the geometry. Drawing reads the graphics and 3D transform
 * set by ThrowIfFrozen and the plot area set by PushNewItem, so those are set before labels are
 * drawn.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Reads the shared drawing context from BoundedCache members such as WinExe, AllocStatus,
	/// TokenString, SecurePrompt, Separators, ErrorResult, IsEnumerated and Connecting; this class
	/// only adds the label data handed to its constructor.
	/// </summary>
	internal class BsonToken : BoundedCache
	{
		#region Locals
		/// <summary>
		/// Per-series data indexed by series number. Its Length bounds every series lookup here,
		/// and MovePrevious walks one entry per series, reading ChartOptionsIndex from each.
		/// </summary>
		internal ChartSeries[] EntryPoint;
		/// <summary>
		/// When not null, supplies the values used for value text in place of each series'
		/// DataValues, indexed by the same series number as EntryPoint.
		/// </summary>
		private readonly object[][] OverrideValues;
		/// <summary>
		/// Jagged table indexed [series][point] that feeds the CELLRANGE field of manual labels; a
		/// null table, null row or empty entry makes that field render as empty text.
		/// </summary>
		private readonly TRichString[][] CellRangeTexts;
		internal const double NotEditing = 5;
		/// <summary>
		/// Passed unchanged as the last argument of every SsaVariable.CompileImpl call, so all
		/// value, category, percent and series-name formats are compiled with the same flag.
		/// </summary>
		private readonly bool NumberFormatFlag;
		/// <summary>
		/// When not null, labels with ShowLegendKey get a legend key drawn to the left of their
		/// text, and the text is shifted right to make room for it.
		/// </summary>
		private readonly VBLanguage LegendKeys;

		/// <summary>
		/// Used for 3D placement of label rectangles and for drawing leader lines; ThrowIfFrozen
		/// replaces it together with the graphics.
		/// </summary>
		[Borrower]
		private TransformToSsa Transform3D;
		#endregion

		#region Constructors
		/// <summary>
		/// Passes the drawing context to the base class and keeps the arrays by reference, so later
		/// changes to them by the caller are seen when labels are drawn.
		/// </summary>
		internal BsonToken(ImageState mode, ExcelFile workbook, IFlxGraphics graphics, ExcelChart chart, TUIRectangle rotatableRect, TUIRectangle pictureRect, TUIRectangle selectionRect, ArraySeq pointMapping,
		    double zoomFactor, TChartOptions[] chartOptions, ChartSeries[] series, object[][] overrideValues, TransformToSsa transform3D, bool isTest, bool searchTools, bool formatFlag, TRichString[][] cellRangeTexts, VBLanguage legendKeys):
			base(mode, workbook, graphics, chart, rotatableRect, pictureRect, selectionRect, pointMapping, zoomFactor, chartOptions, isTest, searchTools)
		{
			this.EntryPoint = series;
			this.OverrideValues = overrideValues;
			this.CellRangeTexts = cellRangeTexts;
			this.Transform3D = transform3D;
			this.NumberFormatFlag = formatFlag;
			this.LegendKeys = legendKeys;
		} 
		#endregion

		#region Text Layout
		/// <summary>
		/// Draws the optional chart-wide label first, then each series' point labels in two passes.
		/// The forward pass draws points from index 0 until it meets the first point whose anchor X
		/// lies left of its RegularExit.RunningTime. The backward pass draws from the last index
		/// down to that point. Example: Lightness 4 with a break at i=2 draws 0,1 forward, then
		/// 4,3,2 backward. One InputModel1 per series collects the placed rectangles, so overlap
		/// avoidance depends on this drawing order.
		/// </summary>
		internal void MovePrevious(TDataLabel globalLabelOptions, VectorParent points, TUIRectangle[][] markerSizes)
		{
			if (globalLabelOptions != null)
				ProblemsFor(globalLabelOptions, null, AllocStatus.DefaultTitleFont, TUIRectangle.Empty, false);

			for (int si = 0; si < EntryPoint.Length; si++)
			{
				// A null result means the series has no points to label, so it is skipped
				// entirely.
				BasicTagger sPoints = points.Success(si, EntryPoint[si].ChartOptionsIndex);
				if (sPoints != null)
				{
					InputModel1 dTA = new InputModel1();
					// Starts one past the last index, so when no break occurs the backward loop
					// below runs zero times and ForValue is not called.
					int firstL = sPoints.Lightness + 1;
					// Index -1 is read once and its label is passed as the parent label of every
					// point in the series, supplying fallback alignment, rotation and frame.
					AbsFixture prevP = sPoints[-1];

					for (int i = 0; i <= sPoints.Lightness; i++)
					{
						AbsFixture mp = sPoints[i];
						if (mp != null && mp.RegularExit != null && mp.PeekToken.X < mp.RegularExit.RunningTime)
						{
							firstL = i;
							break;
						}

						// The forward pass passes drawDown true and the backward pass passes
						// false; the flag reaches overlaps.RunAction and chooses the direction
						// labels are pushed when they collide.
						DrawPointLabel(si, mp, prevP, dTA, i, true, GetMarkerSize(markerSizes, mp, i));
					}

					//when left to right, overlaps need to be calculated in the correct order.
					if (firstL <= sPoints.Lightness)
						dTA.ForValue();

					// Draws from the end backwards down to the break point, so points right of the
					// break are placed before the ones nearer to it.
					for (int i = sPoints.Lightness; i >= firstL; i--)
					{
						AbsFixture mp = sPoints[i];
						DrawPointLabel(si, mp, prevP, dTA, i, false, GetMarkerSize(markerSizes, mp, i));
					}
				}
			}
		}

		/// <summary>
		/// Returns TUIRectangle.Empty for a null point or when point.ReqParms or pointIndex falls
		/// outside the jagged array, so a missing marker entry never throws.
		/// </summary>
		private static TUIRectangle GetMarkerSize(TUIRectangle[][] markerSizes, AbsFixture point, int pointIndex)
		{
			if (point == null || point.ReqParms < 0 || point.ReqParms >= markerSizes.Length)
				return TUIRectangle.Empty;

			if (pointIndex < 0 || pointIndex >= markerSizes[point.ReqParms].Length)
				return TUIRectangle.Empty;

			return markerSizes[point.ReqParms][pointIndex];
		}
		/// <summary>
		/// Skips null points, deleted labels and labels whose SeriesIndex is not below
		/// EntryPoint.Length. A negative SeriesIndex falls back to the loop's series si. Chart
		/// options always come from EntryPoint[si], whatever the label's own series index is.
		/// </summary>
		private void DrawPointLabel(int si, AbsFixture point, AbsFixture prevP, InputModel1 dTA, int pi, bool drawDown, TUIRectangle myMarkerSizes)
		{
			if (point != null && !point.Cached.LabelOptions.Deleted && point.Cached.SeriesIndex < EntryPoint.Length)
			{
				TFlxChartFont labelFont = AllocStatus.DefaultLabelFont;
				int serPointIndex = point.Cached.SeriesIndex;
				if (serPointIndex < 0) serPointIndex = si;
				TDataLabel oldLabel = prevP == null ? null : prevP.Cached;
				// Passes an empty default text, so a point whose label text comes out empty draws
				// nothing. The marker rectangle travels as clipRect, which the leader-line origin
				// adjustment compares against.
				StartListening(point.Cached, oldLabel, serPointIndex, EntryPoint[si].ChartOptionsIndex, point.TheUrl, pi, point.CbParams, point.AnswerProperty, point.ColumnExtract, point.PrevInSEL, point.LastReadCount, point, point.Forced, point.Stencil, labelFont, dTA, drawDown, "", false, myMarkerSizes);
			}
		}

		/// <summary>
		/// Returns the label text, or null when nothing should be drawn or any part fails to
		/// format. testType falls back to Bar when chart options are missing; that matters because
		/// #N/A values are formatted only for bar charts. fontColor stays empty unless a value
		/// format produced a color.
		/// </summary>
		internal TRichString ReplayAsync(TDataLabel labelOptions, TDataLabel globalLabelOptions, int seriesIndex, int chartOptionsIndex, int pointIndex, double percent, out TUIColor fontColor)
		{
			fontColor = TUIColor.Empty;
			TChartType testType = TChartType.Bar;
			if (WinExe != null && chartOptionsIndex < WinExe.Length)
				testType = WinExe[chartOptionsIndex].ChartType;

			// Only Manual and SeriesInfo data types produce text; any other type yields null and
			// the label is skipped unless a default text is given.
			switch (labelOptions.LabelOptions.DataType)
			{
				case TLabelDataValue.Manual:
					object[] labelValues = labelOptions.LabelValues;
                    // The label's raw NumberFormat is used here and is not compiled; it formats
                    // only the plain values of a manual label.
                    TRichString result = GetManualLabelText(labelValues, labelOptions.NumberFormat, testType, seriesIndex, labelOptions, pointIndex, globalLabelOptions, percent, out fontColor);
					return result;
				case TLabelDataValue.SeriesInfo:
					// A label linked to the chart title shows only the series title, formatted
					// with an empty format. It yields null when the series index is out of range
					// or the title is null.
					if (labelOptions.LinkedTo == TLinkOption.ChartTitle)
					{
						object titleValue = null;
						if (seriesIndex >= 0 && seriesIndex < EntryPoint.Length) titleValue = EntryPoint[seriesIndex].TitleValue;
						if (titleValue != null)
						{
							string numberFormatTITLE = String.Empty;
							TRichString t = FormatValue(titleValue, numberFormatTITLE, testType);
							return t;
						}
						else return null;
					}
					
					// The separator defaults to "; " unless the label defines its own, and it is
					// placed only between parts that are actually shown.
					TRichString sep = new TRichString("; ");
					if (labelOptions.LabelOptions.Separator != null)
						sep = new TRichString(labelOptions.LabelOptions.Separator);

					// Stays null until the first shown part, so each part adds the separator only
					// when something already precedes it. Example: name and value shown with the
					// default separator give "North; 12".
					TRichString strLabel = null;
					// Series name
					if (labelOptions.LabelOptions.ShowSeriesName)
					{
						if (strLabel == null) strLabel = new TRichString();
						else strLabel += sep;

						TRichString res;
						// A false return means formatting produced null, for example an empty
						// title when empty cells are not plotted. The whole label is then dropped,
						// not just this part.
						if (!GetSeriesNameText(seriesIndex, testType, out res)) return null;
						if (res != null) strLabel += res;
					}
				
					// Categories
					if (labelOptions.LabelOptions.ShowCategories)
					{
						if (strLabel == null) strLabel = new TRichString();
						else strLabel += sep;

						TRichString res;
						if (!GetCategoryText(labelOptions, seriesIndex, pointIndex, testType, out res)) return null;
						if (res != (TRichString)null) strLabel += res;
					}

					// Value
					bool calcValue = labelOptions.LabelOptions.ShowValues;
					// The value is also formatted when percentages are shown and percent is
					// exactly 0, even with ShowValues off. calcValue is then false, so nothing is
					// appended. The value's format color still reaches fontColor, and a value that
					// cannot be formatted still drops the label.
					if (calcValue || (labelOptions.LabelOptions.ShowPercents && percent == 0))
					{
						if (calcValue)
						{
							if (strLabel == null) strLabel = new TRichString();
							else strLabel += sep;
						}

						TRichString res;
						if (!GetValueText(labelOptions, globalLabelOptions, seriesIndex, pointIndex, testType, calcValue, out res, out fontColor))
							return null;

						if (calcValue && res != (TRichString)null) strLabel += res;
					}

					// Percentages follow a line break instead of the separator when categories are
					// shown without values. Example: category "East" and 25% give "East" and "25%"
					// on two lines.
					if (labelOptions.LabelOptions.ShowPercents)
					{
						if (strLabel == null) strLabel = new TRichString();
						else if (labelOptions.LabelOptions.ShowCategories && !labelOptions.LabelOptions.ShowValues)
							strLabel += new TRichString("\n");
						else strLabel += sep;

						TRichString res;
						if (!GetPercentText(labelOptions, percent, testType, out res)) return null;
						if (res != (TRichString)null) strLabel += res;
					}

					return strLabel;
				default:
					return null;
			}
		}
		/// <summary>
		/// Compiles the label's own format for the percentage and uses "0%" when that is empty.
		/// Example: percent 0.25 becomes "25%". It returns false only when FormatValue returns
		/// null.
		/// </summary>
		private bool GetPercentText(TDataLabel what, double percent, TChartType chartType, out TRichString percentText)
		{
			percentText = null;
			string numberFormatPercent = SsaVariable.CompileImpl(what.NumberFormat, null, null, NumberFormatFlag);
			if (numberFormatPercent == null || numberFormatPercent.Length == 0) numberFormatPercent = "0%";

			percentText = FormatValue(percent, numberFormatPercent, chartType);
			if (percentText == (TRichString)null) return false;

			return true;
		}

		/// <summary>
		/// Formats one data point's value. An out-of-range series or point returns true with a null
		/// value, so missing data does not drop the label. A non-empty label format wins over the
		/// global label format, and the per-point data format is used as the fallback during
		/// compilation. It returns false when formatting gives null, for example an empty cell that
		/// is not plotted, or #N/A on a non-bar chart.
		/// </summary>
		private bool GetValueText(TDataLabel what, TDataLabel globalLabelOptions, int serPoint, int valPoint, TChartType chartType, bool calcValue, out TRichString value, out TUIColor fontColor)
		{
			fontColor = TUIColor.Empty;
			value = null;
			if (serPoint >= 0 && serPoint < EntryPoint.Length)
			{
				// OverrideValues, when present, is indexed by the same series number; otherwise
				// the series' own DataValues are used.
				object[] dataVals = OverrideValues != null ? OverrideValues[serPoint] : EntryPoint[serPoint].DataValues;
				if (dataVals != null && valPoint >= 0 && valPoint < dataVals.Length)
				{
					string dataFormat = null;
					string[] dataFormats = EntryPoint[serPoint].DataFormats;
					if (dataFormats != null && valPoint >= 0 && valPoint < dataFormats.Length)
						dataFormat = dataFormats[valPoint];


					string globalNumberFormatDef = globalLabelOptions == null ? "" : globalLabelOptions.NumberFormat;
					string numberFormat = String.IsNullOrEmpty(what.NumberFormat) ? globalNumberFormatDef : what.NumberFormat;

					string numberFormatValue = null;
					// When percentages are shown, the value is formatted with a null format
					// instead of the label format, because the label format then belongs to the
					// percentage.
					if (!what.LabelOptions.ShowPercents)
						numberFormatValue = SsaVariable.CompileImpl(numberFormat, dataFormat, null, NumberFormatFlag);
					
					value = FormatValueWithColor(dataVals[valPoint], numberFormatValue, chartType, out fontColor);

					if (value == (TRichString)null)
						return false;

					// Runs after formatting, so the color and the null check still come from the
					// real value even when the value text itself is suppressed.
					if (!calcValue) value = (TRichString)"";
				}
			}
			return true;
		}
		/// <summary>
		/// Builds the category text for one point. With a category array present, a point inside
		/// its first dimension gets all category levels joined. Without an array, the string that
		/// SampleCount.ResolveView writes to its last out parameter becomes the category. An
		/// out-of-range series returns true with no text.
		/// </summary>
		private bool GetCategoryText(TDataLabel what, int serPoint, int valPoint, TChartType chartType, out TRichString category)
		{
			category = null;
			if (serPoint >= 0 && serPoint < EntryPoint.Length)
			{
				object[,] categoriesVals = EntryPoint[serPoint].CategoriesValuesArray;
				object result = null;

				if (categoriesVals != null)
				{
					if (valPoint >= 0 && valPoint < categoriesVals.GetLength(0))
						result = JoinCategoryLevels(categoriesVals, EntryPoint[serPoint].CategoriesFormatsArray, valPoint);
				}
				else
				{
					string numberFormat;
					TUIColor fontColor = TUIColor.Empty;
					SampleCount.ResolveView(null, valPoint, -1, " ", 1, out fontColor, out numberFormat);
					result = numberFormat;
				}


				if (result != null)
				{
					string dataformat = null;
					string[] dataFormats = EntryPoint[serPoint].CategoriesFormats;
					if (dataFormats != null && valPoint >= 0 && valPoint < dataFormats.Length)
					{
						dataformat = dataFormats[valPoint];
					}

					string numberFormatCategory = null;
					// Only the label's own format and the per-point category format are compiled
					// here; the global label format is not consulted. When percentages are shown,
					// the format is left null.
					if (!what.LabelOptions.ShowPercents) numberFormatCategory = SsaVariable.CompileImpl(what.NumberFormat, dataformat/*do not use whatFormat*/, null, NumberFormatFlag);

					category = FormatValue(result, numberFormatCategory, chartType);
					if (category == (TRichString)null) return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Formats each category level of one point with its own format from formats[pointIndex,
		/// level] when that exists, and joins them with single spaces. A space is added only after
		/// non-empty text, so an empty first level adds no leading space. Example: levels "North"
		/// and "Q1" give "North Q1".
		/// </summary>
		private string JoinCategoryLevels(object[,] values, string[,] formats, int pointIndex)
		{
			StringBuilder onEntryCode = new StringBuilder();
			for (int i = 0; i < values.GetLength(1); i++)
			{
				if (onEntryCode.Length > 0) onEntryCode.Append(' ');
				TUIColor color = TUIColor.Empty;
				string colFormat = string.Empty;

				if (formats != null && pointIndex < formats.GetLength(0) && i < formats.GetLength(1))
					colFormat = formats[pointIndex, i];

				onEntryCode.Append(PartitionKind.FileHandler(TFlxNumberFormat.AliasedType(values[pointIndex, i], colFormat, ref color, TokenString, false, "")));
			}

			return onEntryCode.ToString();
		}
		/// <summary>
		/// Gets the series name from VBLanguage.GetSalt using the series title and series number. A
		/// null result returns true with no text, so the label goes on without a name. False means
		/// formatting returned null.
		/// </summary>
		private bool GetSeriesNameText(int serPoint, TChartType chartType, out TRichString forChart)
		{
			forChart = null;
			object seriesDescription = null;
			if (serPoint >= 0 && serPoint < EntryPoint.Length) seriesDescription = VBLanguage.GetSalt(EntryPoint[serPoint].TitleValue, EntryPoint[serPoint].SeriesNumber);
            if (seriesDescription != null)
			{
				string numberFormatSERIES = SsaVariable.CompileImpl(String.Empty, null, null, NumberFormatFlag);
				forChart = FormatValue(seriesDescription, numberFormatSERIES, chartType);
				if (forChart == (TRichString)null) return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true only for a non-null, non-empty entry inside the table bounds; every other
		/// case gives a null text and false.
		/// </summary>
		private bool GetCellRangeText(int serPoint, int valPoint, out TRichString cellRange)
		{
			if (CellRangeTexts == null) { cellRange = null; return false; }
			if (serPoint < 0 || serPoint >= CellRangeTexts.Length || CellRangeTexts[serPoint] == null || valPoint < 0 || valPoint >= CellRangeTexts[serPoint].Length) {cellRange = null; return false;}
			cellRange = CellRangeTexts[serPoint][valPoint];
			return cellRange != (TRichString)null && !cellRange.IsEmpty;
		}

		/// <summary>
		/// Joins the manual label items with single spaces and skips empty ones. Rich strings are
		/// used as they are, drawing rich strings are converted with their field codes resolved,
		/// and other values are formatted with numberFormatValue. A null or empty array returns
		/// null, so the caller falls back to its default text. A color produced by a VALUE field is
		/// applied to the drawing text that has no fill of its own, and is returned.
		/// </summary>
		private TRichString GetManualLabelText(object[] whatVals, string numberFormatValue, TChartType chartType, int serPoint, TDataLabel what, int valPoint, TDataLabel globalWhat, double percent, out TUIColor myFontColor)
		{
			TUIColor valueColor = TUIColor.Empty;
			// Holds the character offsets in result where drawing text with no explicit fill
			// begins; only runs starting at these offsets are recolored at the end.
			HashSet<int> drawingNewLinePositions = new HashSet<int>();

			if (whatVals == null || whatVals.Length == 0)
			{
				myFontColor = valueColor;
				return null;
			}

			// Starts as an empty rich string rather than null, so the Length checks that decide
			// whether to add a space work from the first item.
			TRichString result = (TRichString)"";
			for (int i = 0; i < whatVals.Length; i++)
			{
				TRichString rich = whatVals[i] as TRichString;
				if (rich != (TRichString)null)
				{
					if (!rich.IsEmpty)
					{
						if (result.Length > 0) result += (TRichString)" ";
						result += rich;
					}
				}
				else
				{
					TDrawingRichString dRich = whatVals[i] as TDrawingRichString;
					if (dRich != (TDrawingRichString)null)
					{
						if (!dRich.IsEmpty)
						{
							if (result.Length > 0) result += (TRichString)" ";
							TShapeFont defaultShapeFont = null;
							// Drawing text without its own font uses the label's font, or the
							// default label font when the label has none.
							TFlxFont defaultLabelFont = (what.TextOptions.Font == null ? AllocStatus.DefaultLabelFont.Font : what.TextOptions.Font.Font);

							if (dRich.ParagraphCount > 0)
							{
								// The start offset is recorded only when the first paragraph's
								// default run properties and its first run both have no fill, or
								// when it has no runs.
								if (dRich.Paragraph(0).Properties.DefaultTextRunProperties.Fill == null &&
									(dRich.Paragraph(0).TextRunCount == 0 || dRich.Paragraph(0).TextRun(0).TextProperties.Fill == null))
									drawingNewLinePositions.Add(result.Length);
							}

							// Resolves field codes through the callback below. A field whose
							// helper returns false, or an unknown code, becomes empty text. The
							// VALUE case writes the captured valueColor, which later drives the
							// recoloring and the returned color.
							result += dRich.ToRichString(TokenString, defaultShapeFont, defaultLabelFont,
								(string code) =>
								{
									switch (code)
									{
										case "CELLRANGE":
										{
											TRichString cellRange;
											if (GetCellRangeText(serPoint, valPoint, out cellRange))
												return cellRange;
											break;
										}
										case "SERIESNAME":
										{
											TRichString seriesName;
											if (GetSeriesNameText(serPoint, chartType, out seriesName))
												return seriesName;
											break;
										}
										case "CATEGORYNAME":
										{
											TRichString categoryName;
											if (GetCategoryText(what, serPoint, valPoint, chartType, out categoryName))
												return categoryName;
											break;
										}
										case "VALUE":
										{
											TRichString value;
											bool calcValue = what.LabelOptions.ShowValues;
											if (GetValueText(what, globalWhat, serPoint, valPoint, chartType, calcValue, out value, out valueColor))
												return value;
											break;
										}
										case "PERCENTAGE":
										{
											TRichString percentage;
											if (GetPercentText(what, percent, chartType, out percentage))
												return percentage;
											break;
										}
									}

									return (TRichString)"";
								}, true);
						}
					}
					else
					{
						if (whatVals[i] != null)
						{
							// Non-rich items are formatted with the raw format passed in, and
							// items that format to null or empty text are skipped.
							TRichString obj = FormatValue(whatVals[i], numberFormatValue, chartType);
							if (obj != (TRichString)null && !obj.IsEmpty)
							{
								if (result.Length > 0) result += (TRichString)" ";
								result += obj;
							}
						}
					}
				}
			}


			//By default all drawingML is black, just like the series colors. If a color is not specified, we should take the series colors, 
			//which is the default behavior of excel when using normal strings.
			if (!valueColor.IsEmpty)
			{
				// Points each run that starts at a recorded offset to a font with valueColor added
				// to the font table. This runs only when a VALUE field produced a color.
				for (int i = 0; i < result.RTFRunCount; i++)
				{
					if (drawingNewLinePositions.Contains(result.RTFRun(i).FirstChar))
					{
						TFlxFont fontToSet = TokenString.GetFont(result.RTFRun(i).FontIndex);
						fontToSet.Color = valueColor;
						result.SetRTFRun(TokenString, i, new TRTFRun(result.RTFRun(i).FirstChar, TokenString.AddFont(fontToSet)));
					}
				}
			}

			// The color goes back to ReplayAsync and StartListening, where it becomes the text
			// color unless the chart is a pie.
			myFontColor = valueColor;
			return result;
		}

		/// <summary>
		/// Same formatting rules as FormatValueWithColor; the produced color is thrown away.
		/// </summary>
		private TRichString FormatValue(object extraValue, string extraNumberFormat, TChartType chartType)
		{
			TUIColor myFontColor;
			return FormatValueWithColor(extraValue, extraNumberFormat, chartType, out myFontColor);
		}

		/// <summary>
		/// Formatting rules for empty and error values. With null, NotPlotted returns null so the
		/// label is dropped, Zero formats 0, and other modes format the null itself. #N/A returns
		/// null except on bar charts, where it is formatted normally. Any other error formats as 0,
		/// for example "0.0" with format "0.0".
		/// </summary>
		private TRichString FormatValueWithColor(object what, string numberFormat, TChartType chartType, out TUIColor fontColor)
		{
			fontColor = TUIColor.Empty;
			bool isBarChart = chartType == TChartType.Bar;
			if (what == null)
			{
				switch (AllocStatus.PlotEmptyCells)
				{
					case TPlotEmptyCells.NotPlotted:
						return null;
					case TPlotEmptyCells.Zero:
						return TFlxNumberFormat.NewLines1(0, numberFormat, ref fontColor, TokenString, default(Disable), false, false);
				}
			}

			TFlxFormulaErrorValue err;
			if (FlxUtils.IsValType<TFlxFormulaErrorValue>(what, out err))
			{
				if (err == TFlxFormulaErrorValue.ErrNA)
				{
					if (!isBarChart) return null;
				}
				else
				{
					return TFlxNumberFormat.NewLines1(0, numberFormat, ref fontColor, TokenString, default(Disable), false, false);
				}
			}

			return TFlxNumberFormat.AliasedType(what, numberFormat, ref fontColor, TokenString, false, "");
		}

		/// <summary>
		/// Default label width is one fifth of the rectangle's width; for example, a 500-wide plot
		/// area gives 100.
		/// </summary>
		internal static double RemoveUser(TUIRectangle rect)
		{
			return rect.Width / 5;
		}
		/// <summary>
		/// Gives a label's anchor rectangle. A manual layout position is resolved against the plot
		/// area, with auto width as one fifth of the plot width and auto height as the full plot
		/// height; the two flags report whether X and Y are in Edge mode. Without one, the legacy
		/// position supplies the corner and the series rectangle supplies the default size.
		/// </summary>
		internal static DecimalLiteral ExecuteCount(TUIRectangle plotRect, TUIRectangle seriesRect, TUIRectangle chartRect, TPointF chartOrigin, TDataLabel label,
			double xFactor, double yFactor, bool swapAxes
			)
		{
			if (label.PositionZeroBased.HasValue)
			{
				TChartRelativeRectangle sRect = label.PositionZeroBased.Value;
				TPointF org = new TPointF(chartOrigin.X, chartOrigin.Y);
				TUIRectangle relRect = sRect.CalcRect(org, plotRect, xFactor, yFactor);

				double width = sRect.WidthMode == FlxChartLayoutPositionMode.Auto ? RemoveUser(plotRect) : relRect.Width;
				double height = sRect.HeightMode == FlxChartLayoutPositionMode.Auto ? plotRect.Height : relRect.Height;
				return new DecimalLiteral(new TUIRectangle(relRect.X, relRect.Y, width, height), sRect.XMode == TChartLayoutMode.Edge, sRect.YMode == TChartLayoutMode.Edge);
			}

			TPointF xls = GetXlsLabelPosition(label.PositionXls, plotRect, seriesRect, chartRect, chartOrigin, xFactor, yFactor, swapAxes);
			return new DecimalLiteral(new TUIRectangle(xls.X, xls.Y, RemoveUser(seriesRect), seriesRect.Height));
		}

		/// <summary>
		/// Handles two coordinate systems. Points marked 0-to-4000 are fractions of the series
		/// rectangle; for example, X 2000 on a 400-wide rectangle at left 10 gives 210. Other
		/// points are thousandths of the chart area from chartMargin, scaled by the factors, with
		/// axes exchanged and negated when swapAxes is set. The result is clamped into plotBounds.
		/// </summary>
		private static TPointF GetXlsLabelPosition(TXlsChartLabelPosition fromXls, TUIRectangle plotBounds, TUIRectangle seriesRect, TUIRectangle chartAreaRect, TPointF chartMargin, double xFactor, double yFactor, bool swapAxes)
		{
			if (fromXls.PointIs0to4000)
				return new TPointF(seriesRect.Left + seriesRect.Width * fromXls.Point.X / 4000,
					seriesRect.Top + seriesRect.Height * fromXls.Point.Y / 4000);

			double xmin = swapAxes ? -xFactor : xFactor;
			double ymin = swapAxes ? -yFactor : yFactor;
			
			double xPos = swapAxes ? fromXls.Point.Y : fromXls.Point.X;
			double yPos = swapAxes ? fromXls.Point.X : fromXls.Point.Y;

			double x = chartMargin.X + xmin*chartAreaRect.Width*xPos/1000;
			if (x < plotBounds.X) x = plotBounds.X;
			if (x > plotBounds.Right) x = plotBounds.Right;
			
			double y = chartMargin.Y + ymin * chartAreaRect.Height * yPos / 1000;
			if (y < plotBounds.Y) y = plotBounds.Y;
			if (y > plotBounds.Bottom) y = plotBounds.Bottom;
			return new TPointF(x, y);
		}

		/// <summary>
		/// Draws one label outside the per-point path, with its own fresh InputModel1 so it avoids
		/// no other label. Null, deleted or text-less labels are ignored. With includeTextRect, the
		/// given rect is the anchor and only the frame is drawn while EnclosingRect is updated.
		/// Otherwise the stored EnclosingRect is the anchor and the text is drawn too.
		/// </summary>
		internal void ProblemsFor(TDataLabel label, string pointNumberFormat, TFlxChartFont point, TUIRectangle rect, bool includeTextRect)
		{
			if (label == null) return;
			if (label.LabelOptions == null || label.LabelOptions.Deleted) return;
			if (label.TextOptions == null) return;

			TUIRectangle labelSize;
			if (includeTextRect)
				labelSize = rect;
			else
				labelSize = label.EnclosingRect;
			InputModel1 dta = new InputModel1();
			StartListening(label, null, label.SeriesIndex, 0, new DecimalLiteral(labelSize), 0, 0, StatController.LiteralDecimal, MessageOpcode.Messenger, 0, 0, null, null, null, point, dta, true, pointNumberFormat, includeTextRect, TUIRectangle.Empty);
		}
		/// <summary>
		/// Lays out and draws one label in phases: alignment, text, geometry, placement, then
		/// drawing. It returns early for a null label, for empty text with no default, and when
		/// measuring gives no text lines. It updates label.EnclosingRect and adds the final text
		/// rectangle to overlaps. It also depends on IsEnumerated, Connecting, SecurePrompt and
		/// Transform3D being set.
		/// </summary>
		internal void StartListening(TDataLabel label, TDataLabel parentLabel, int seriesIndex, int chartOptionsIndex, DecimalLiteral labelPos, int pointIndex, double percent, StatController hPlacement,
			MessageOpcode vPlacement, double hFactor, double vFactor, AbsFixture point, CompilerAssign transform1, CompilerAssign transform2, TFlxChartFont pointFont, InputModel1 overlaps, bool drawDown, string defaultText, bool includeTextRect, TUIRectangle clipRect
			)
		{
			#region Alignment

			if (label == null)
				return;

			int rotation = 0;
			// When a placement differs from its default value, the anchor width becomes one fifth
			// of the plot area width and the height becomes the plot area height.
			if (hPlacement != default(StatController))
				labelPos.CronEx.Width = RemoveUser(IsEnumerated);
			if (vPlacement != default(MessageOpcode))
				labelPos.CronEx.Height = IsEnumerated.Height;
			
			THFlxAlignment hAlign = THFlxAlignment.center;
			TVFlxAlignment vAlign = TVFlxAlignment.center;


			// The parent label sets the base alignment and rotation, and the label's own text
			// options override them; with neither, text is centered and unrotated.
			if (parentLabel != null && parentLabel.TextOptions != null)
			{
				hAlign = parentLabel.TextOptions.HAlign;
				vAlign = parentLabel.TextOptions.VAlign;
				if (parentLabel.TextOptions.Rotation.HasValue)
					rotation = parentLabel.TextOptions.Rotation.Value;
			}

			if (label.TextOptions != null)
			{
				hAlign = label.TextOptions.HAlign;
				vAlign = label.TextOptions.VAlign;
				if (label.TextOptions.Rotation.HasValue)
					rotation = label.TextOptions.Rotation.Value;
			}

			#endregion Alignment

			#region Calculate RichString
			bool mergeCells;
			TUIFont font;
			TUITextDecoration fontDecoration;
			TUIColor fontColor;
			TRichString strLabel;

			// The label's own font wins, then the point font, then the default label font; each is
			// scaled by its own Scale times ErrorResult.
			if (label.TextOptions != null && label.TextOptions.Font != null)
			{
				font = Separators.CtorNullStore(label.TextOptions.Font.Font, label.TextOptions.Font.Scale * ErrorResult);
				fontDecoration = ExcelFont.ConvertTextDecoration(label.TextOptions.Font.Font);
			}
			else
			{
				TFlxChartFont labelFont = AllocStatus.DefaultLabelFont;
				if (pointFont != null)
					labelFont = pointFont;
				
				// The point or default font is scaled by its Scale as well as by ErrorResult.
				font = Separators.CtorNullStore(labelFont.Font, labelFont.Scale*ErrorResult);
				fontDecoration = ExcelFont.ConvertTextDecoration(labelFont.Font);
			}

			strLabel = ReplayAsync(label, parentLabel, seriesIndex, chartOptionsIndex, pointIndex, percent, out fontColor);
			// A null or empty label text falls back to defaultText; with no default text the label
			// is not drawn at all.
			if (strLabel == null || string.IsNullOrEmpty(strLabel.Value))
			{
				if (string.IsNullOrEmpty(defaultText)) return;
				strLabel = (TRichString) defaultText;
			}

			TTextAndUnicodeInfo tInfo = new TTextAndUnicodeInfo(strLabel, TFlxReadingOrder.Context);
			if (tInfo.Text == (TRichString)null) return;
			#endregion RichString

			#region RectCalc
			bool plotTextRight;

			// sinR and cosR use the negated angle and are used only to compute the rotated
			// bounding box of the padded text in CalcLabelRects.
			double textRotationDegs = TypeInfoSpecs.AddFileHandler(rotation , out plotTextRight, false); 
			double sin = Math.Sin(textRotationDegs*Math.PI/180);
			double cos = Math.Cos(textRotationDegs*Math.PI/180);
			double sinR = Math.Sin(-textRotationDegs*Math.PI/180);
			
			double cosR = Math.Cos(-textRotationDegs*Math.PI/180);

			// The layout angle is fixed at 0 (sin 0, cos 1), so text is measured and laid out
			// unrotated; any rotation is applied later by rotating the canvas around the text
			// center.
			double shadowRotationDegs = 0;
			double shadowSin = Math.Sin(shadowRotationDegs*Math.PI/180);
			double shadowCos = Math.Cos(shadowRotationDegs*Math.PI/180);

			GetGateCount layoutMode = GetGateCount.Coral;
			IndexInfo p = IndexInfo.TypeofGenList;

			TypeInfoSpecs.CheckTimeout(hAlign, ref p, out mergeCells);

			TypeInfoSpecs.VisitElement(vAlign, shadowRotationDegs, ref layoutMode);

			TUISize textSize;
			AppBase textLines;
			ProxyBehavior pftGraphPath;


			// Measures the text inside the anchor width; textLines decides whether there is
			// anything to draw.
			ToolEventArgs.TestOut(SecurePrompt, Separators, ErrorResult, labelPos.CronEx, 0.5, true, shadowRotationDegs, plotTextRight, tInfo, font, null, out textSize, out textLines, out pftGraphPath);

			if (textLines.Count <= 0)
				return;

			double[] TextPositions;
			double[] pftTextYGraphPath;
			TUIRectangle txtRect;
			TUIRectangle shapeRect;
			double sDeltaX;
			double sDeltaY;
			// Positions the box from the requested placement and returns the shift needed.
			// OnCodeChanging applies that shift to the text positions and rectangles, and the
			// deltas are then reset so the next block starts with no pending shift.
			CalcLabelRects(ref labelPos.CronEx, hPlacement, vPlacement, hFactor, vFactor, vAlign , mergeCells, tInfo , plotTextRight, sinR ,cosR, 
				textSize, textLines, ref p , layoutMode , out TextPositions , out pftTextYGraphPath , out txtRect , out shapeRect , out sDeltaX, out sDeltaY);

			ToolEventArgs.OnCodeChanging(ref txtRect, TextPositions, pftTextYGraphPath, sDeltaX, sDeltaY);
			ToolEventArgs.OnCodeChanging(ref shapeRect, null, null, sDeltaX, sDeltaY);
			sDeltaX = 0;
			sDeltaY = 0;
			
			bool movedToAuto = false;
			// An auto-positioned label moves to the alternative anchor and placement carried in
			// point.RegularExit when its box does not lie wholly inside the angular range
			// DeleteList checks around RegularExit's origin. The anchor size defaults are applied
			// again to the new rectangle.
			if (IsAutoPosition(label.LabelOptions.Position) && point != null && point.RegularExit != null && !DeleteList(txtRect, point.RegularExit.RunningTime, point.RegularExit.YyTable, point.RegularExit.MasterColumn , point.RegularExit.Hash1 , point.RegularExit.NestedScope))
			{
				labelPos.CronEx = point.RegularExit.OutVar;
				if (hPlacement != default(StatController))
					labelPos.CronEx.Width = RemoveUser(IsEnumerated);
				if (vPlacement != default(MessageOpcode))
					labelPos.CronEx.Height = IsEnumerated.Height;

				CalcLabelRects(ref labelPos.CronEx, point.RegularExit.RightRole, point.RegularExit.MappingSource, point.RegularExit.UsedTypes, point.RegularExit.ElementType, vAlign , mergeCells, tInfo,
					plotTextRight,
					sinR ,
					cosR, textSize, textLines, ref p , layoutMode , out TextPositions , out pftTextYGraphPath , out txtRect , out shapeRect , out sDeltaX, out sDeltaY);
				

				ToolEventArgs.OnCodeChanging(ref txtRect, TextPositions, pftTextYGraphPath, sDeltaX, sDeltaY);
				ToolEventArgs.OnCodeChanging(ref shapeRect, null, null, sDeltaX, sDeltaY);
				sDeltaX = 0;
				sDeltaY = 0;
				movedToAuto = true;
			}

			bool labelMoved = false;
			// Overlap avoidance applies only to auto-positioned labels that were moved above, when
			// overlaps reports a hit. The shift is clamped to the plot area; for example, text at
			// X 5 with plot X 10 and a shift of -8 becomes a shift of 5.
			if (IsAutoPosition(label.LabelOptions.Position) && overlaps.Expire() && movedToAuto && overlaps.GetMatch(txtRect))
			{
				overlaps.RunAction(point.RegularExit.RunningTime, point.RegularExit.YyTable, txtRect, out sDeltaX, out sDeltaY, drawDown);

				if (txtRect.X + sDeltaX < IsEnumerated.X) sDeltaX = IsEnumerated.X - txtRect.X;
				if (txtRect.Y + sDeltaY < IsEnumerated.Y) sDeltaY = IsEnumerated.Y - txtRect.Y;
				if (txtRect.Right + sDeltaX > IsEnumerated.Right) sDeltaX = IsEnumerated.Right - txtRect.Right;
				if (txtRect.Bottom + sDeltaY > IsEnumerated.Bottom) sDeltaY = IsEnumerated.Bottom - txtRect.Bottom;

				labelPos.CronEx.X += sDeltaX;
				labelPos.CronEx.Y += sDeltaY;
				labelMoved = true;

				ToolEventArgs.OnCodeChanging(ref txtRect, TextPositions, pftTextYGraphPath, sDeltaX, sDeltaY);
				ToolEventArgs.OnCodeChanging(ref shapeRect, null, null, sDeltaX, sDeltaY);
				sDeltaX = 0;
				sDeltaY = 0;
			}

			// Every label's final text rectangle is recorded, so labels drawn later with the same
			// InputModel1 try to avoid it.
			overlaps.ShouldHandle(txtRect);


			// The 3D transform applies only when a transform reports NestedTypes and neither
			// anchor flag is set; it moves the anchor, text rectangle and text positions, and maps
			// the frame rectangle separately.
			if (transform1 != null && transform1.NestedTypes || transform2 != null && transform2.NestedTypes)
			{
				if (!labelPos.DoDeleteTask && !labelPos.CacheName)
				{
					Transform3D.TestJoin(transform1, transform2, ref labelPos.CronEx);
					Transform3D.StopUsingMock(transform1, transform2, ref txtRect, ref TextPositions, ref pftTextYGraphPath, textLines, shadowSin, shadowCos);

					double[] textXPos = null;
					double[] textYPos = null;
					Transform3D.StopUsingMock(transform1, transform2, ref shapeRect, ref textXPos, ref textYPos, textLines, shadowSin, shadowCos);
				}
			}

			

			#endregion RectCalc

			#region Draw

			// The enclosing rectangle is stored before the move into chart bounds; ProblemsFor
			// without includeTextRect later uses it as the anchor.
			label.EnclosingRect = shapeRect;
			label.EnclosingRectRotation = textRotationDegs;
			bool isRotated = textRotationDegs != 0;
			if (!includeTextRect)
			{
				TUIRectangle tBoundsRect = txtRect;
				// A label entirely outside Connecting is not drawn; one partly outside is shifted
				// back inside.
				if (tBoundsRect.FullyOutside(Connecting)) return;
				MoveInsideChart(tBoundsRect, ref txtRect, ref shapeRect, ref labelPos.CronEx, ref TextPositions, ref pftTextYGraphPath, ref labelMoved);
			}

			// A label without its own frame borrows the parent label's frame when there is a
			// parent.
			TDataLabel frameLabel = label.Frame == null && parentLabel != null ? parentLabel : label;
			TUIRectangle actualLabelRect = labelPos.CronEx;

			TPointF center = new TPointF(txtRect.Left + txtRect.Width / 2, txtRect.Top + txtRect.Height / 2);
			// Rotation is done by turning the canvas around the text center; the saved state is
			// restored after the frame and text are drawn.
			if (isRotated)
			{
				SecurePrompt.SaveState();
				
				SecurePrompt.Rotate(center.X, center.Y, textRotationDegs);
			}

			// Moves the text, frame and anchor right by xOffset: 19.2 plus the key width when
			// VBLanguage.NotNull accepts the chart options, and twice the key width otherwise. The
			// key is centered on the first line and then drawn at the text's new left edge minus
			// xOffset.
			if (LegendKeys != null && label.LabelOptions.ShowLegendKey)
			{
				TUISize pointLegend = LegendKeys.IntValueConst(font);

				double yOffset = textLines == null || textLines.Count == 0 ? txtRect.Top : txtRect.Top + (textLines[0].SetValue - pointLegend.Width) / 2 + 5*ErrorResult/4;
				double xOffset = VBLanguage.NotNull(WinExe[chartOptionsIndex]) ? 19.2 + pointLegend.Width : pointLegend.Width + pointLegend.Width;
				txtRect.Offset(xOffset, 0);
				shapeRect.Offset(xOffset, 0);
				actualLabelRect = new TUIRectangle(actualLabelRect.Left + xOffset, actualLabelRect.Top, actualLabelRect.Width, actualLabelRect.Height);
				for (int i = 0; i < TextPositions.Length; i++)
				{
					TextPositions[i] += xOffset;
				}
				TUIRectangle sRect2 = txtRect;
				MoveInsideChart(sRect2, ref txtRect, ref shapeRect, ref actualLabelRect, ref TextPositions, ref pftTextYGraphPath, ref labelMoved);
				LegendKeys.EqualsNullSafe(txtRect.Left - xOffset, yOffset, pointLegend.Width, new UIConstants(seriesIndex, pointIndex), 19.2);
			}

			DrawLabelFrame(shapeRect, frameLabel, shadowRotationDegs);
			
			if (!includeTextRect)
			{
				// Pie labels drop the value-format color, so DrawLabelText falls back to the theme
				// or label text color.
				if (WinExe[chartOptionsIndex].ChartType == TChartType.Pie)
					fontColor = TUIColor.Empty;

				// For rotated text, the layout area is the bounding box of the plot area rotated
				// about the text center by the text angle.
				TUIRectangle layoutRect = isRotated ? ResolveSizeOf(center, IsEnumerated, sin, cos) : IsEnumerated;
				DrawLabelText(label, shapeRect, shapeRect, layoutRect, hAlign, vAlign,  shadowRotationDegs, textSize , textLines, font, fontDecoration, pftGraphPath, TextPositions, pftTextYGraphPath, fontColor);
			}


			if (isRotated)
				SecurePrompt.RestoreState();


			#endregion Draw
			// A leader line is drawn only for points that request one, and only for labels at a
			// fixed position or auto labels moved to the alternative anchor. The final rectangle
			// goes through the same 3D mapping as the text first.
			if (point != null && point.Alignment3)
			{
				TUIRectangle finalRect = txtRect;
				if (!IsAutoPosition(label.LabelOptions.Position) || movedToAuto)
				{
					if (transform1 != null && transform1.NestedTypes || transform2 != null && transform2.NestedTypes)
					{
						if (!labelPos.DoDeleteTask && !labelPos.CacheName)
							Transform3D.StopUsingMock(transform1, transform2, ref finalRect, ref TextPositions, ref pftTextYGraphPath, textLines, shadowSin, shadowCos);
					}

					DrawLeaderLine(transform1, transform2, point, finalRect, labelMoved, overlaps, clipRect);
				}
			}
		}

		#region Auxiliary methods
		/// <summary>
		/// Returns the axis-aligned bounding box of a rectangle rotated about its own center.
		/// </summary>
		public static TUIRectangle GetTags(TUIRectangle NonceContext, double DateOfBirth, double TraceLog)
		{
			return ResolveSizeOf(new TPointF(NonceContext.Left+NonceContext.Width/2, NonceContext.Top+NonceContext.Height/2), NonceContext, DateOfBirth, TraceLog);
		}
	
		/// <summary>
		/// Rotates all four corners about the given center and returns their min/max box. Example:
		/// sin 1 and cos 0 turn a 4-by-2 rectangle centered at the origin into a 2-by-4 box.
		/// </summary>
		public static TUIRectangle ResolveSizeOf(TPointF SearchTerm, TUIRectangle SmtpPassword, double CanInvoke, double TotalSize)
		{
			TPointF pTL = RotatePoint(CanInvoke, TotalSize, SmtpPassword.Location, SearchTerm);
			TPointF pBR = RotatePoint(CanInvoke, TotalSize, SmtpPassword.BottomRight, SearchTerm);
			TPointF pBL = RotatePoint(CanInvoke, TotalSize, new TPointF(SmtpPassword.Left, SmtpPassword.Bottom), SearchTerm);
			TPointF pTR = RotatePoint(CanInvoke, TotalSize, new TPointF(SmtpPassword.Right, SmtpPassword.Top), SearchTerm);

			return TUIRectangle.FromLTRB(Math.Min(Math.Min(Math.Min(pTL.X, pBR.X), pBL.X), pTR.X), Math.Min(Math.Min(Math.Min(pTL.Y, pBR.Y), pBL.Y), pTR.Y),
				Math.Max(Math.Max(Math.Max(pTL.X, pBR.X), pBL.X), pTR.X), Math.Max(Math.Max(Math.Max(pTL.Y, pBR.Y), pBL.Y), pTR.Y));
		}
		
		/// <summary>
		/// The parameters are sin then cos. The point is turned back by the angle the canvas turns.
		/// </summary>
		private static TPointF RotatePoint(double sin, double cos, TPointF p, TPointF center)
		{
			double dx = p.X - center.X;
			double dy = p.Y - center.Y;
			// With sin 0 and cos 1 the point comes back unchanged; the center itself never moves.
			return new TPointF(center.X + dx * cos - dy * sin, center.Y + dx * sin + dy * cos);
		}

		/// <summary>
		/// An empty color falls back to the theme's Dark1 color, replaced by the label's text color
		/// only when that is a solid fill. The canvas state is saved and restored around the call
		/// that draws the text.
		/// </summary>
		private void DrawLabelText(TDataLabel label, TUIRectangle textRect, TUIRectangle shapeRect, TUIRectangle layoutRect, THFlxAlignment hAlign,
			TVFlxAlignment vAlign, double rotation, TUISize textSize, AppBase textLines, TUIFont font, TUITextDecoration decoration, ProxyBehavior graphPath,
			double[] textX, double[] textY, TUIColor fontColor)
		{
			if (fontColor.IsEmpty)
			{
				fontColor = TokenString.GetColorTheme(TThemeColor.Dark1).ToColor(TokenString);
				if (label.TextOptions != null && label.TextOptions.TextColor != null)
				{
					TSolidFill solid = label.TextOptions.TextColor.Fill.GetFill(TokenString) as TSolidFill;
					if (solid != null)
						fontColor = solid.Color.ToColor(TokenString);
				}
			}
			SecurePrompt.SaveState();
			ToolEventArgs.Compile(TokenString, SecurePrompt, Separators, ErrorResult, InstanceVar, textRect, layoutRect, textRect, shapeRect, 0, hAlign, vAlign, rotation, fontColor, new Protects(TFlxFontStyles.None), textSize, textLines, font, decoration, graphPath, textX, textY, 1);
			SecurePrompt.RestoreState();
		}
		/// <summary>
		/// Shifts the label, text and frame rectangles and the text positions by however far bounds
		/// overflows Connecting. All four checks use the original bounds, so a box wider than
		/// Connecting gets both shifts. Example: bounds 0..120 in 10..100 moves +10 then -20, a net
		/// shift of -10. moved is set whenever any shift happens.
		/// </summary>
		private void MoveInsideChart(TUIRectangle bounds, ref TUIRectangle textRect, ref TUIRectangle shapeRect, ref TUIRectangle labelRect, ref double[] textX, ref double[] textY, ref bool moved)
		{
			if (bounds.X < Connecting.X)
			{
				double dx = Connecting.X - bounds.X;
				labelRect.X += dx;

				OffsetAll(textX, dx);

                textRect.X += dx;
				shapeRect.X += dx;
				moved = true;
			}
			if (bounds.Y < Connecting.Y)
			{
				double dy = Connecting.Y - bounds.Y;
				labelRect.Y += dy;

				OffsetAll(textY, dy);

				textRect.Y += dy;
				shapeRect.Y += dy;
				moved = true;
			}
			if (bounds.Right > Connecting.Right)
			{
				double dx = bounds.Right - Connecting.Right;
				labelRect.X -= dx;
				textRect.X -= dx;
				shapeRect.X -= dx;

				OffsetAll(textX, -dx);

				moved = true;
			}
			if (bounds.Bottom > Connecting.Bottom)
			{
				double dy = bounds.Bottom - Connecting.Bottom;
				labelRect.Y -= dy;
				textRect.Y -= dy;
				shapeRect.Y -= dy;

				OffsetAll(textY, -dy);

				moved = true;
			}
		}

		/// <summary>
		/// Requires a non-null array, since its Length is read directly.
		/// </summary>
		private static void OffsetAll(double[] values, double delta)
		{
			for (int i = 0; i < values.Length; i++)
			{
				values[i] += delta;
			}
		}

		/// <summary>
		/// Only AutoPie and Automatic count as automatic; every other position is treated as fixed.
		/// </summary>
		private static bool IsAutoPosition(TDataLabelPosition position)
		{
			return position == TDataLabelPosition.AutoPie || position == TDataLabelPosition.Automatic;
		}

		/// <summary>
		/// Lays the text out in labelRect and pads the result by 5*ErrorResult/2 horizontally and
		/// 5*ErrorResult/4 vertically. It rotates that box, then moves labelRect back by the full,
		/// half, or hFactor share of the rotated width, and the same for height. The deltas are how
		/// far the rotated box must move to line up. Example: left 100, rotated left 100, width 40,
		/// half placement gives deltaX -20 and X 80.
		/// </summary>
		private void CalcLabelRects(ref TUIRectangle labelRect, StatController hPlacement, MessageOpcode vPlacement, double hFactor, double vFactor, TVFlxAlignment vAlign, bool mergeCells,
			TTextAndUnicodeInfo textInfo, bool plotTextRight, double sinR, double cosR, TUISize textSize, AppBase textLines, ref IndexInfo indexInfo, GetGateCount layoutMode,
			out double[] textX, out double[] textY, out TUIRectangle rotatedRect, out TUIRectangle innerRect, out double deltaX, out double deltaY)
		{
			innerRect = ToolEventArgs.AppendResults(out textX, out textY, textInfo, layoutMode, ref indexInfo, 0, 0, labelRect, 0, textSize, mergeCells, plotTextRight, 0, 0, textLines, TokenString.Linespacing, vAlign, false);
			innerRect.Inflate(5*ErrorResult/2, 5*ErrorResult/4);
			rotatedRect = GetTags(innerRect, sinR, cosR);
		
			deltaX = 0;
			switch (hPlacement)
			{
				case StatController.Initobj:
					deltaX = labelRect.Left - rotatedRect.Left - rotatedRect.Width;
					labelRect.X -= rotatedRect.Width;
					break;
				case StatController.NextItems:
					deltaX = labelRect.Left - rotatedRect.Left - rotatedRect.Width / 2;
					labelRect.X -= rotatedRect.Width / 2;
					break;
				default:
					deltaX = labelRect.Left - rotatedRect.Left - rotatedRect.Width * hFactor;
					labelRect.X -= rotatedRect.Width*hFactor;
					break;
			}

			deltaY = 0;
			switch (vPlacement)
			{
				case MessageOpcode.SourceId :
					deltaY = labelRect.Top - rotatedRect.Top - rotatedRect.Height; 
					labelRect.Y -= rotatedRect.Height;
					break;
				case MessageOpcode.Package :
					deltaY = labelRect.Top - rotatedRect.Top - rotatedRect.Height / 2;
					labelRect.Y -= rotatedRect.Height / 2;
					break;
				default :
					deltaY = labelRect.Top - rotatedRect.Top - rotatedRect.Height * vFactor;
					labelRect.Y -= rotatedRect.Height*vFactor;
					break;
			}
		}

		/// <summary>
		/// True only when all four corners lie strictly inside the angle range
		/// ShowSelection..MainRuleSet as seen from (CorThread, IsFixedSize); one failing corner
		/// ends the test early.
		/// </summary>
		public static bool DeleteList(TUIRectangle BodyExpression, double CorThread, double IsFixedSize, double ServiceUris, double ShowSelection, double MainRuleSet)
		{
			if (!IsAngleInRange(CorThread, IsFixedSize, BodyExpression.Left, BodyExpression.Top, ShowSelection, MainRuleSet)) return false;
			if (!IsAngleInRange(CorThread, IsFixedSize, BodyExpression.Right, BodyExpression.Top, ShowSelection, MainRuleSet)) return false;
			if (!IsAngleInRange(CorThread, IsFixedSize, BodyExpression.Left, BodyExpression.Bottom, ShowSelection, MainRuleSet)) return false;
			if (!IsAngleInRange(CorThread, IsFixedSize, BodyExpression.Right, BodyExpression.Bottom, ShowSelection, MainRuleSet)) return false;
			return true;
		}

		/// <summary>
		/// A corner exactly on the origin has no angle and counts as outside. Otherwise the Atan2
		/// angle is shifted by full turns into the window and compared with strict bounds.
		/// </summary>
		private static bool IsAngleInRange(double x0, double y0, double x, double y, double minAngle, double maxAngle)
		{
			if (x0 == x && y0 == y)
				return false;

			double angle = Math.Atan2(y - y0, x - x0);
			double yOrg = NormalizeAngle(angle, minAngle, maxAngle);
			return yOrg > minAngle && yOrg < maxAngle;
		}

		/// <summary>
		/// Adds full turns until the angle is at least min, then removes them while it exceeds max.
		/// An angle with no turn inside the window ends below min and fails the range test.
		/// Example: -3 in 0..1 ends at -3.
		/// </summary>
		private static double NormalizeAngle(double angle, double min, double max)
		{
			double result = angle;
			while (result < min) result += 2 * Math.PI;
			while (result > max) result -= 2 * Math.PI;
			return result;
		}

		/// <summary>
		/// The brush and pen come from the label's frame settings and are disposed right after the
		/// rectangle is drawn.
		/// </summary>
		private void DrawLabelFrame(TUIRectangle rect, TDataLabel label , double rotation)
		{
			using (TUIBrush brush = SampleCount.GetTagByName(SecurePrompt, TokenString, rect, label.Frame, TUIColor.Empty, Ordering.NgProperty))
			using (TUIPen pen = SampleCount.ReturnPort(label.Frame, TUIColor.Empty, Ordering.NgProperty))
			{
				SecurePrompt.DrawAndFillRectangle(pen, brush, rect.X, rect.Y, rect.Width, rect.Height);
			}
		}

		/// <summary>
		/// Squared distance is used because only comparisons are needed, so no square root is
		/// taken.
		/// </summary>
		private static double SquaredDistance(TPointF p1, TPointF p2)
		{
			return (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y);
		}
		/// <summary>
		/// Picks a side edge and a top/bottom edge of the label facing the point, each with a
		/// 5-unit stub clamped so it never passes the point. With neither edge, the point lies
		/// within the label's spans and nothing is drawn. With both, overlaps.FromComponents
		/// decides, and squared distance breaks ties. A three-point line is used when the point is
		/// farther from the stub end than the stub length.
		/// </summary>
		private void DrawLeaderLine(CompilerAssign transform1, CompilerAssign transform2, AbsFixture point, TUIRectangle labelRect, bool labelMoved, InputModel1 overlaps, TUIRectangle clipRect)
		{
			TPointF labelEdge = TPointF.Empty;
			TPointF endLineOption = TPointF.Empty;

			TPointF chartEdge = TPointF.Empty;
			TPointF endLineOptionChart = TPointF.Empty;

			// May move point.PeekToken to a side of point.Hierarchy before the edges are chosen,
			// so the line starts from there.
			AdjustLeaderOrigin(point, labelRect, clipRect);

			if (labelRect.Left > point.PeekToken.X)
			{
				labelEdge = new TPointF(labelRect.Left, (labelRect.Top + labelRect.Bottom) / 2);
				endLineOption = new TPointF(labelEdge.X - 5, labelEdge.Y);
				// Example: point X 102, edge X 104, stub end 99 clamps to 102.
				endLineOption.X = ClampBetween(point.PeekToken.X, labelEdge.X, endLineOption.X);
			}
			if (labelRect.Right < point.PeekToken.X)
			{
				labelEdge = new TPointF(labelRect.Right, (labelRect.Top + labelRect.Bottom) / 2);
				endLineOption = new TPointF(labelEdge.X + 5, labelEdge.Y);
				endLineOption.X = ClampBetween(point.PeekToken.X, labelEdge.X, endLineOption.X);
			}

			if (labelRect.Top > point.PeekToken.Y)
			{
				chartEdge = new TPointF((labelRect.Right + labelRect.Left) / 2, labelRect.Top);
				endLineOptionChart = new TPointF(chartEdge.X, chartEdge.Y - 5);
				endLineOptionChart.Y = ClampBetween(point.PeekToken.Y, chartEdge.Y, endLineOptionChart.Y);
			}

			if (labelRect.Bottom < point.PeekToken.Y)
			{
				chartEdge = new TPointF((labelRect.Right + labelRect.Left) / 2, labelRect.Bottom);
				endLineOptionChart = new TPointF(chartEdge.X, chartEdge.Y + 5);
				endLineOptionChart.Y = ClampBetween(point.PeekToken.Y, chartEdge.Y, endLineOptionChart.Y);
			}

			TPointF lineEdge;
			TPointF lineEndOption;
			bool isThreeLines;

			if (labelEdge == TPointF.Empty)
			{
				if (chartEdge == TPointF.Empty) return; //inside the bar/pie.
				lineEdge = chartEdge;
				lineEndOption = endLineOptionChart;
			}
			else if (chartEdge != TPointF.Empty)
			{
				int distance = overlaps.FromComponents(labelEdge, point.PeekToken);
				int distanceChart = overlaps.FromComponents(chartEdge, point.PeekToken);

				if (distance < distanceChart)
				{
					lineEdge = labelEdge;
					lineEndOption = endLineOption;
				}
				else
				{
					if (distance > distanceChart)
					{
						lineEdge = chartEdge;
						lineEndOption = endLineOptionChart;
					}
					else
					{
						if (SquaredDistance(labelEdge, point.PeekToken) < SquaredDistance(chartEdge, point.PeekToken))
						{
							lineEdge = labelEdge;
							lineEndOption = endLineOption;
						}
						else
						{
							lineEdge = chartEdge;
							lineEndOption = endLineOptionChart;
						}
					}
				}
			}
			else
			{
				lineEdge = labelEdge;
				lineEndOption = endLineOption;
			}

			isThreeLines = SquaredDistance(point.PeekToken, lineEndOption) > SquaredDistance(lineEndOption, lineEdge);

			// Unless the label was moved, a line shorter than 14*ErrorResult is skipped.
			if (!labelMoved && SquaredDistance(lineEdge, point.PeekToken) < 14*14 * ErrorResult *ErrorResult) return; //too near

			// No line is drawn when the chosen edge lies inside the point's own shape.
			if (point.Hierarchy.Contains(lineEdge, 0)) return;

			using (TUIPen dataPen = SampleCount.UpdateSearch(point.PromptNow, Ordering.WButton, true))
			{
				TPointF[] Lines = new TPointF[isThreeLines ? 3 : 2];
				Lines[0] = point.PeekToken;

				if (isThreeLines)
				{
					Lines[1] = lineEndOption;
					Lines[2] = lineEdge;
				}
				else
				{
					Lines[1] = lineEdge;
				}
				Transform3D.AsOctal(transform1, transform2, dataPen, Lines);
			}
		}

		/// <summary>
		/// Runs only when point.Hierarchy is non-empty and PendingCalls is set. It moves the line
		/// origin to the middle of the side of point.Hierarchy that faces the label center, but
		/// only where that side's coordinate matches the corresponding clipRect value. Sides the
		/// label is fully beyond are tried first, then sides matched by half of the shape; the
		/// first match wins.
		/// </summary>
		private static void AdjustLeaderOrigin(AbsFixture point, TUIRectangle labelRect, TUIRectangle clipRect)
		{
			if (point.Hierarchy == TUIRectangle.Empty || !point.PendingCalls) return;
			TPointF myPoint = new TPointF((labelRect.Left + labelRect.Right) / 2, (labelRect.Top + labelRect.Bottom) / 2);

			if (myPoint.Y <= point.Hierarchy.Top && point.Hierarchy.Top == clipRect.Y)
				point.PeekToken = new TPointF((point.Hierarchy.Left + point.Hierarchy.Right) / 2, point.Hierarchy.Top);
			else if (myPoint.Y >= point.Hierarchy.Bottom && point.Hierarchy.Bottom == clipRect.Height)
				point.PeekToken = new TPointF((point.Hierarchy.Left + point.Hierarchy.Right) / 2, point.Hierarchy.Bottom);
			else if (myPoint.X <= point.Hierarchy.Left && point.Hierarchy.Left == clipRect.X)
				point.PeekToken = new TPointF(point.Hierarchy.Left, (point.Hierarchy.Top + point.Hierarchy.Bottom) / 2);
			else if (myPoint.X >= point.Hierarchy.Right && point.Hierarchy.Right == clipRect.Width)
				point.PeekToken = new TPointF(point.Hierarchy.Right, (point.Hierarchy.Top + point.Hierarchy.Bottom) / 2);
			else if (myPoint.Y <= (point.Hierarchy.Top + point.Hierarchy.Bottom) / 2 && point.Hierarchy.Top == clipRect.Y)
				point.PeekToken = new TPointF((point.Hierarchy.Left + point.Hierarchy.Right) / 2, point.Hierarchy.Top);
			else if (myPoint.Y >= (point.Hierarchy.Top + point.Hierarchy.Bottom) / 2 && point.Hierarchy.Bottom == clipRect.Height)
				point.PeekToken = new TPointF((point.Hierarchy.Left + point.Hierarchy.Right) / 2, point.Hierarchy.Bottom);
			else if (myPoint.X <= (point.Hierarchy.Left + point.Hierarchy.Right) / 2 && point.Hierarchy.Left == clipRect.X)
				point.PeekToken = new TPointF(point.Hierarchy.Left, (point.Hierarchy.Top + point.Hierarchy.Bottom) / 2);
			else if (myPoint.X >= (point.Hierarchy.Left + point.Hierarchy.Right) / 2 && point.Hierarchy.Right == clipRect.Width)
				point.PeekToken = new TPointF(point.Hierarchy.Right, (point.Hierarchy.Top + point.Hierarchy.Bottom) / 2);
		}

		/// <summary>
		/// Keeps a value between two limits.
		/// </summary>
		/// <param name="limit1"></param>
		/// <param name="limit2"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		private static double ClampBetween(double limit1, double limit2, double value)
		{
			// The limits may come in either order. Example: limits 10 and 4 with value 12 give 10,
			// and value 2 gives 4.
			if (limit1 < limit2)
			{
				if (value > limit2) value = limit2;
				else if (value < limit1) value = limit1;
			}
			else
			{
				if (value > limit1) value = limit1;
				else if (value < limit2) value = limit2;
			}
			return value;
		}
		#endregion
		#endregion Text Layout

		/// <summary>
		/// Replaces both the canvas and the 3D transform; labels drawn afterwards use the new pair.
		/// </summary>
		internal void ThrowIfFrozen(IFlxGraphics graphics, TransformToSsa transform)
		{
			SecurePrompt = graphics;
			Transform3D = transform;
		}

		/// <summary>
		/// The plot area stored here sets default label widths and heights, clamps overlap shifts
		/// and acts as the layout area for rotated text.
		/// </summary>
		internal void PushNewItem(TUIRectangle plotArea)
		{
			IsEnumerated = plotArea;
		}
    }
}
