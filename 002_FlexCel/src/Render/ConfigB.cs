/*
 * Builds, lays out and draws chart data labels and single label sections such as titles.
 * FixAllTypes is the entry point for data labels. For each series it sends every point label
 * through RenderDataLabel into ApplyBindings, and all labels of that series share one
 * XmlDocRenderer that tracks overlaps. ApplyBindings gets the text from DateHeader, measures and
 * places it with CalcLabelRects, moves it away from overlaps and back inside the bounds, then
 * draws the frame, the text and an optional leader line. TestOneInt32 and ReadSemantics replace
 * the canvas, the transform and the bounding rectangle Committed1 that later renders use.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
	internal class ConfigB: Channel
	{
		/// <summary>
		/// Series data, indexed by series index. Each lookup in this class first checks the index
		/// against its Length, and an out-of-range index yields no text rather than an exception.
		/// </summary>
		internal ChartSeries[] AssemblyList;
		/// <summary>
		/// Per-series point values. When this is non-null, TryFormatValue reads values from here
		/// instead of each series' own DataValues.
		/// </summary>
		readonly object[][] SeriesValues;
		/// <summary>
		/// Rich texts indexed by series and then by point. The "CELLRANGE" field of manual labels
		/// resolves to these, and a null array makes that field resolve to empty text.
		/// </summary>
		readonly TRichString[][] CellRangeTexts;
		/// <summary>
		/// Forwarded as the last argument to NLogEvents.ExplicitType whenever a label number format
		/// is resolved.
		/// </summary>
		readonly bool FormatOption;
		/// <summary>
		/// When non-null and a label shows its legend key, this measures and draws the key beside
		/// the label text.
		/// </summary>
		readonly JContainer Legend;

		/// <summary>
		/// Maps label rectangles, text positions and leader-line points whenever a label's xl or
		/// ltu flag is set. TestOneInt32 can replace it after construction.
		/// </summary>
		[Borrower]
		private TraceModule Transform;

		/// <summary>
		/// Padding unit. CalcLabelRects inflates frames by HttpFactory * Pipelines / 2 horizontally
		/// and / 4 vertically, so at Pipelines 1 that is 2.5 and 1.25 on each side. It is also the
		/// unscaled length of the leader-line elbow.
		/// </summary>
		internal const double HttpFactory = 5;

		/// <summary>
		/// Stores the series data and rendering options. The chartOptionsIndex argument is a
		/// TraceModule and becomes Transform.
		/// </summary>
		internal ConfigB(PortableServer ExcelApplication, ExcelFile xls, MailTarget printDocument, ExcelChart cht, TUIRectangle plotRect, TUIRectangle innerRect, TUIRectangle outerRect, JsonException ai, double printZoom, TChartOptions[] chartOptions, ChartSeries[] assemblyList, object[][] dataValues,  TraceModule chartOptionsIndex, bool preserveBorders, bool plotVisibleOnly, bool formatOption, TRichString[][] cellRangeTexts, JContainer jLegend)
			: base(ExcelApplication, xls, printDocument, cht, plotRect, innerRect, outerRect, ai, printZoom, chartOptions, preserveBorders, plotVisibleOnly)
		{
			AssemblyList = assemblyList;
			SeriesValues = dataValues;
			CellRangeTexts = cellRangeTexts;
			Transform = chartOptionsIndex;
			FormatOption = formatOption;
			Legend = jLegend;
		}

		
		/// <summary>
		/// Draws the optional label section first, then all point labels series by series. Labels
		/// are split at the first point that lies left of its HandleSize.RemoveAccessor, the value
		/// CreateRuns later treats as the sector center X. Points before it are drawn in order.
		/// Points from it to the end are drawn last to first, with overlaps.TestHour called in
		/// between, so both halves stack their overlap avoidance from the outside inward.
		/// </summary>
		internal void FixAllTypes(TDataLabel dataLabel, JsonPosition labelPositions, TUIRectangle[][] labelRects)
		{
			// The section gets an empty rectangle and calcSize false, so RenderSection lays it out
			// from its stored EnclosingRect.
			if (dataLabel != null)
			{
				RenderSection(dataLabel, null, CurrentAwaiter.DefaultTitleFont, TUIRectangle.Empty, false);
			}

			for (int i = 0; i < AssemblyList.Length; i++)
			{			
				// Null means this series has no label positions and is skipped.
				LiHSimulation seriesLabels = labelPositions.GetByLocalName(i, AssemblyList[i].ChartOptionsIndex);
				if (seriesLabels != null) 
				{
					XmlDocRenderer overlaps = new XmlDocRenderer();
					// Starts one past the last index, so the reverse loop below runs zero times
					// when no point triggers the split.
					int lastDataLabelToRender = seriesLabels.Expiration + 1;
					// The entry at index -1 is passed to every point as the series-wide label, and
					// its TextOptions supply default alignment and rotation.
					ReadProcessor seriesDataLabel = seriesLabels[-1];
					for (int j = 0; j <= seriesLabels.Expiration ; j++)
					{
						ReadProcessor dataLabeli = seriesLabels[j];
						// The split point itself is not drawn here; the reverse loop draws it
						// last.
						if (dataLabeli != null && dataLabeli.HandleSize != null && dataLabeli.FakeDnsIpsJson.X < dataLabeli.HandleSize.RemoveAccessor)
						{
							lastDataLabelToRender = j; 
							break;
						}
						RenderDataLabel(i, dataLabeli, seriesDataLabel, overlaps, j, true, GetLabelRect(labelRects, dataLabeli, j));
					}

					// TestHour runs only when the split happened, that is when the reverse pass
					// has work to do.
					if (lastDataLabelToRender <= seriesLabels.Expiration)
					{
						overlaps.TestHour(); 
					}

					// Runs from the last index down to the split index, inclusive.
					for (int j = seriesLabels.Expiration; j >= lastDataLabelToRender; j--)
					{
						ReadProcessor dataLabeli = seriesLabels[j];
						RenderDataLabel(i, dataLabeli, seriesDataLabel, overlaps, j, false, GetLabelRect(labelRects, dataLabeli, j));
					}
				}
			}   
		}

		/// <summary>
		/// Returns the clip rectangle for one point, chosen by the label's LabelInputHist row and
		/// the point index. A null label or any out-of-range index gives TUIRectangle.Empty, which
		/// AdjustLeaderOrigin then compares against.
		/// </summary>
		private static TUIRectangle GetLabelRect(TUIRectangle[][] rects, ReadProcessor label, int pointIndex)
		{
			if (label == null || label.LabelInputHist < 0 || label.LabelInputHist >= rects.Length) return TUIRectangle.Empty;
			if (pointIndex < 0 || pointIndex >= rects[label.LabelInputHist].Length) return TUIRectangle.Empty;            

			return rects[label.LabelInputHist][pointIndex];
		}

		/// <summary>
		/// Skips null labels, deleted labels and labels whose series index is past the series list.
		/// The bool argument reaches ApplyBindings as isManualTitle, which only affects
		/// overlaps.RemoveParent, and calcSize is always false here, so the text is drawn.
		/// </summary>
		private void RenderDataLabel(int i, ReadProcessor label, ReadProcessor seriesDataLabel, XmlDocRenderer overlaps, int j, bool calcSize, TUIRectangle clipRect)
		{           
			if (label != null && !label.VirtualMethod.LabelOptions.Deleted && label.VirtualMethod.SeriesIndex < AssemblyList.Length)
			{
				TFlxChartFont flxFont = CurrentAwaiter.DefaultLabelFont;
				int seriesIndex = label.VirtualMethod.SeriesIndex;
				// A negative series index falls back to the loop's series i. Chart options still
				// come from series i either way.
				if (seriesIndex < 0) seriesIndex = i;

				{
					TDataLabel sdl = seriesDataLabel == null? null  : seriesDataLabel.VirtualMethod;
					// Unpacks the ReadProcessor into ApplyBindings' positional arguments: anchor,
					// percent value, horizontal and vertical anchor modes and fractions, the xl
					// and ltu transform flags, and the label itself as newDataLabel for leader
					// lines and auto repositioning.
					ApplyBindings(label.VirtualMethod, sdl, seriesIndex, AssemblyList[i].ChartOptionsIndex, label.UnsafeScope,
						j, label.OriginName, label.EndColumnKey, label.Lifetime, label.KeyName, label.FixedYear, label, label.StaticField,
						label.Remove, flxFont, overlaps, calcSize, null, false, clipRect);
				}
			}
		}

		/// <summary>
		/// Produces the label text, or null when nothing should be shown. The chart type falls back
		/// to Bar when no chart options apply, and it decides whether #N/A values are printed. Any
		/// failed part aborts the whole text, so a label never shows partial content.
		/// </summary>
		internal TRichString DateHeader(TDataLabel label, TDataLabel originalLabel, int seriesIndex, int chartOptionsIndex, int pointIndex, double sumValues, out TUIColor fontColor)
		{
			fontColor = TUIColor.Empty;

			TChartType ct = TChartType.Bar;
			if (MethodImpl != null && chartOptionsIndex < MethodImpl.Length)
			{ct = MethodImpl[chartOptionsIndex].ChartType;}

			TLabelDataValue labelType = label.LabelOptions.DataType;
			switch (labelType)
			{
				// Manual labels are built only from their stored values and fields.
				case TLabelDataValue.Manual:
					object[] manualValues = label.LabelValues;
                    return GetManualText(manualValues, label.NumberFormat, ct, seriesIndex, label, pointIndex, originalLabel, sumValues, out fontColor);
				case TLabelDataValue.SeriesInfo:
					// A label linked to the chart title shows just the series title with no number
					// format, or nothing when the series has no title.
					if (label.LinkedTo == TLinkOption.ChartTitle)
					{
						object title = null;
						if (seriesIndex >= 0 && seriesIndex < AssemblyList.Length) title = AssemblyList[seriesIndex].TitleValue;
						if (title != null)
						{
							string numfmt = string.Empty;
							return ProcessValue(title, numfmt, ct);
						}
						else
						{
							return null;
						}
					}

					// Parts are joined in a fixed order: series name, category, value, percent.
					// For example, name and value with no custom separator give "Sales; 120".
					TRichString separator = new TRichString("; ");
					if (label.LabelOptions.Separator != null) separator = new TRichString(label.LabelOptions.Separator);
					TRichString ret = null;

					// The first part creates the string, and each later part prepends the
					// separator.
					if (label.LabelOptions.ShowSeriesName)
					{
						if (ret == null) ret = new TRichString();
						else ret += separator;

						TRichString sn;
						// A failed series name aborts the whole label. A successful lookup with no
						// name adds only the separator.
						if (!TryGetSeriesName(seriesIndex, ct, out sn)) return null;
						if (sn != null) ret += sn;				
					}

					// Category text is bounds-checked against the series' category arrays inside
					// TryGetCategory.
					if (label.LabelOptions.ShowCategories)
					{
						if (ret == null) ret = new TRichString();
						else ret += separator;

						TRichString ctg;
						if (!TryGetCategory(label, seriesIndex, pointIndex, ct, out ctg)) return null;
						if (ctg != null) ret += ctg;				
					}

					bool showValues = label.LabelOptions.ShowValues;
					// The value step also runs when only percents are shown and the sum is zero,
					// but neither a separator nor the value text is added then.
					if (showValues || (label.LabelOptions.ShowPercents && sumValues == 0))
					{
						if (showValues) 
						{
							if (ret == null) ret = new TRichString();
							else ret += separator;
						}

						TRichString value;
						// With showValues false, TryFormatValue returns empty text, so this call
						// only captures the number-format font color and detects values that
						// cannot be plotted, which suppresses the label.
						if (!TryFormatValue(label, originalLabel, seriesIndex, pointIndex, ct, showValues, out value, out fontColor)) return null;
						if (showValues && value != null) ret += value;
					}


					if (label.LabelOptions.ShowPercents)
					{
                        // Categories plus percent without values puts the percent on its own line,
                        // for example "Q1" then "25%", instead of "Q1; 25%".
                        if (ret == null) ret = new TRichString();
						else if (label.LabelOptions.ShowCategories && !label.LabelOptions.ShowValues) ret += new TRichString("\n");
						else ret += separator;

                        TRichString percent;
						if (!TryGetPercent(label, sumValues, ct, out percent)) return null;
						if (percent != null) ret += percent;					
					}
					return ret;

				default:
					return null;
			}			
		}

		/// <summary>
		/// Formats sumValues itself as the percent text, so the caller passes the fraction. With
		/// the default format, 0.25 becomes "25%".
		/// </summary>
		private bool TryGetPercent(TDataLabel label, double sumValues, TChartType ct, out TRichString result)
		{
			result = null;
			// The label's own format wins, and an empty result falls back to "0%".
			string numfmt = NLogEvents.ExplicitType(label.NumberFormat, null, null, FormatOption);
			if (numfmt == null || numfmt.Length == 0)
			{
				numfmt = "0%";
			}

			// False only when formatting yields null, which aborts the caller's text.
			result = ProcessValue(sumValues, numfmt, ct);
			if (result == null) {return false;}
			return true;
		}

		/// <summary>
		/// Formats one point value. Returns true with null output when the series or point index is
		/// out of range, so nothing is appended. Returns false only when FormatValue refuses the
		/// value. When addPrefix is false the output is replaced by empty text, while fontColor
		/// still reports the format's color.
		/// </summary>
		private bool TryFormatValue(TDataLabel label, TDataLabel originalDataLabel, int seriesIndex, int pointIndex, 
            TChartType ct, bool addPrefix, out TRichString result, out TUIColor fontColor)
		{
			fontColor = TUIColor.Empty;
			result = null;

			// A negative or too-large series index skips formatting but still reports success.
			if (seriesIndex < AssemblyList.Length && seriesIndex >= 0)
			{
				// The override table is indexed directly by series index, and the series' own
				// values are used only when no table was supplied.
				object[] values = SeriesValues != null? SeriesValues[seriesIndex] : AssemblyList[seriesIndex].DataValues;
				if (values != null && pointIndex < values.Length && pointIndex >= 0)
				{
					string dataFormat = null;
					string[] dataFormats = AssemblyList[seriesIndex].DataFormats;

					if (dataFormats != null && pointIndex < dataFormats.Length && pointIndex >= 0)
					{
						dataFormat = dataFormats[pointIndex];						
					}

					// The point label's format takes precedence, with the series-wide label's
					// format as fallback. ExplicitType then combines it with the point's data
					// format.
					string ofmt = originalDataLabel == null ? "" : originalDataLabel.NumberFormat;					
					string df = string.IsNullOrEmpty(label.NumberFormat) ? ofmt : label.NumberFormat;
					string numfmt = null;
					// When percents are shown, the value is formatted with a null format.
					if (!label.LabelOptions.ShowPercents) numfmt = NLogEvents.ExplicitType(df, dataFormat, null, FormatOption);

					result = FormatValue(values[pointIndex], numfmt, ct, out fontColor);
					if (result == null) {return false;}

					// Emptied only after the null check, so refused values still abort the label.
					if (!addPrefix) result = (TRichString)"";
				}
			}

			return true;
		}

        /// <summary>
        /// Builds the category text for one point. It returns true with null output for
        /// out-of-range indexes and false only when formatting fails.
        /// </summary>
        private bool TryGetCategory(TDataLabel label, int seriesIndex, int pointIndex, TChartType ct, out TRichString result)
		{
			result = null;
			if (seriesIndex < AssemblyList.Length && seriesIndex >= 0)
			{
				// A 2-D category array means multi-level categories joined into one string.
				// Without it, the text comes from DeleteLine.NormalizeUri called with the point
				// index.
				object[,] categories = AssemblyList[seriesIndex].CategoriesValuesArray;
				object categoryName = null;
				if (categories != null)
				{
					// The check uses the row count of the 2-D array, which is what
					// GetMultiLevelCategory indexes.
					if (pointIndex < categories.GetLength(0) && pointIndex >= 0) 
					{
						categoryName = GetMultiLevelCategory(categories, AssemblyList[seriesIndex].CategoriesFormatsArray, pointIndex);
					}
				}
				else
				{
					string catFormat;
					TUIColor color = TUIColor.Empty;
					// Only the output string is used; the color output is discarded.
					DeleteLine.NormalizeUri(null, pointIndex, -1, " ", 1, out color, out catFormat);
					categoryName = catFormat;
				}

				// Per-point category formats apply only when the point index is inside that array.
				// Percent labels again use no format.
				if (categoryName != null)
				{
					string dataFormat = null;

					string[] dataFormats = AssemblyList[seriesIndex].CategoriesFormats;
					if (dataFormats != null && pointIndex < dataFormats.Length && pointIndex >= 0)
					{
						dataFormat = dataFormats[pointIndex];						
					}

					string numfmt = null;
					// Combined with the label's own number format before formatting the category.
					if (!label.LabelOptions.ShowPercents) numfmt = NLogEvents.ExplicitType(label.NumberFormat, dataFormat, null, FormatOption);


					result = ProcessValue(categoryName, numfmt, ct);
					if (result == null) {return false;}
				}
			}

			return true;
		}

		/// <summary>
		/// Joins every level of category row j with single spaces, formatting each cell with its
		/// own format when one exists at [j, i]. For example, {"East", "Q1"} gives "East Q1". An
		/// empty first level adds no leading space because the builder is still empty.
		/// </summary>
		private string GetMultiLevelCategory(object[,] categories, string[,] dataFormats, int j)
		{
			StringBuilder sb = new StringBuilder();
			// Iterates the second dimension, which holds the levels of a category row.
			for (int i = 0; i < categories.GetLength(1); i++)
			{
				// Spaces go between levels only after some text exists, so {"East", ""} yields
				// "East " with a trailing space.
				if (sb.Length > 0) sb.Append(' ');
				
				TUIColor fc = TUIColor.Empty;
				string df = "";
				// A format table smaller than the category table leaves the extra cells with the
				// empty format.
				if (dataFormats != null && j < dataFormats.GetLength(0) && i < dataFormats.GetLength(1)) df = dataFormats[j, i];
				sb.Append(FileTable.FindVariable(TFlxNumberFormat.FormatValue(categories[j, i], df, ref fc, Logger, false)));
			}
		
			return sb.ToString();
		}


		/// <summary>
		/// Gets the series name from JContainer.MainTeardown using the title and the series number.
		/// Like the other helpers, an out-of-range index or a null name gives success with null
		/// output.
		/// </summary>
		private bool TryGetSeriesName(int seriesIndex, TChartType ct, out TRichString result)
		{
			result = null;
			object val = null;
			// The series number is passed along with the title, so a series without a title value
			// can still yield a name.
			if (seriesIndex >= 0 && seriesIndex < AssemblyList.Length) val = JContainer.MainTeardown(AssemblyList[seriesIndex].TitleValue, AssemblyList[seriesIndex].SeriesNumber);

			if (val != null) 
			{
				string numfmt = NLogEvents.ExplicitType(string.Empty, null, null, FormatOption);
				result = ProcessValue(val, numfmt, ct);
				if (result == null) {return false;}
			}
			return true;
		}
            
		/// <summary>
		/// Reports false for a missing table, any out-of-range index, or a null or empty entry. The
		/// manual-text callback then substitutes empty text.
		/// </summary>
		private bool TryGetCellRange(int seriesIndex, int pointIndex, out TRichString result)
		{
			// A null table makes every CELLRANGE field empty.
			if (CellRangeTexts == null) {result = null; return false;}

			if (seriesIndex < 0 || seriesIndex >= CellRangeTexts.Length || CellRangeTexts[seriesIndex] == null || pointIndex < 0 || pointIndex >= CellRangeTexts[seriesIndex].Length) {result = null; return false;}

			result = CellRangeTexts[seriesIndex][pointIndex];
			return result != null && !result.IsEmpty;
		}

        /// <summary>
        /// Joins the manual parts with single spaces between non-empty parts, for example "Total"
        /// plus 5 gives "Total 5". Drawing rich strings have their fields resolved through the
        /// callback. If the VALUE field supplied a number-format color, that color is applied
        /// afterward to the runs that start the drawing parts with no explicit fill of their own.
        /// </summary>
        private TRichString GetManualText(object[] manualValues, string numberFormat, TChartType ct, int seriesIndex, TDataLabel label, int pointIndex, TDataLabel originalDataLabel, double sumValues, out TUIColor fontColor)
        {
            TUIColor Local_MyFontColor = TUIColor.Empty;
            // Offsets into ret where drawing parts with no explicit fill begin. Only runs starting
            // exactly there are recolored.
            HashSet<int> replacedParts = new HashSet<int>();

			// No manual values means no label, and ApplyBindings may then fall back to the cell
			// value.
			if (manualValues == null || manualValues.Length == 0) { fontColor = Local_MyFontColor; return null; }
			TRichString ret = (TRichString)"";

			for (int i = 0; i < manualValues.Length; i++)
			{
				var richText = manualValues[i] as TRichString;
				if (richText != null)
				{
					if (!richText.IsEmpty)
					{
						// The separator goes in before anything else, so the offset recorded below
						// points at the part's own first character.
						if (ret.Length > 0) ret += (TRichString)" ";
						ret += richText;
					}
					continue;
				}
				
				// A TDrawingRichString is handled here. Any other non-null object is formatted
				// with the label's number format in the final branch.
				var rs = manualValues[i] as TDrawingRichString;
				if (rs != null)
				{					
					if (!rs.IsEmpty)
					{
						if (ret.Length > 0) ret += (TRichString)" ";

						TShapeFont baseFont = null;						
						// The label's own font, else the default label font, is the base for
						// converting the drawing text.
						TFlxFont font = label.TextOptions.Font == null? CurrentAwaiter.DefaultLabelFont.Font : label.TextOptions.Font.Font;

						
						// Records the part only when paragraph 0 has no default fill and its first
						// run, if any, has no fill. For example, with ret "Sales " of length 6,
						// the part is recorded at offset 6.
						if (rs.ParagraphCount > 0)
							if (rs.Paragraph(0).Properties.DefaultTextRunProperties.Fill == null)
								if (rs.Paragraph(0).TextRunCount == 0 || rs.Paragraph(0).TextRun(0).TextProperties.Fill == null)
									replacedParts.Add(ret.Length);
						
						// Each field code is resolved at conversion time. Unknown codes and failed
						// lookups become empty text.
						ret += rs.ToRichString(Logger, baseFont, font,
							delegate(string field)
							{
								// The VALUE case writes its color into the captured
								// Local_MyFontColor, which the recoloring step after the loop
								// reads. PERCENTAGE formats sumValues as in DateHeader.
								switch (field)
								{
									case "CELLRANGE":
										TRichString range;
										if (TryGetCellRange(seriesIndex, pointIndex, out range)) return range;
										break;
									case "SERIESNAME":
										TRichString serie;
										if (TryGetSeriesName(seriesIndex, ct, out serie)) return serie;
										break;
									case "CATEGORYNAME":
										TRichString category;
										if (TryGetCategory(label, seriesIndex, pointIndex, ct, out category)) return category;
										break;
									case "VALUE":
										TRichString value;
										bool ShowValues = label.LabelOptions.ShowValues;
										if (TryFormatValue(label, originalDataLabel, seriesIndex, pointIndex, ct, ShowValues, out value, out Local_MyFontColor)) return value;
										break;
									case "PERCENTAGE":
										TRichString percent;
										if (TryGetPercent(label, sumValues, ct, out percent)) return percent;
										break;
								}	
								// Also reached when a case's lookup fails, so a field never aborts
								// the whole text.
								return (TRichString)"";
							});
					}
				}
				else if (manualValues[i] != null)
				{
					// Values that format to null or empty text are left out entirely, so they add
					// no separator.
					TRichString val = ProcessValue(manualValues[i], numberFormat, ct);
					if (val != null && !val.IsEmpty)
					{
						if (ret.Length > 0) ret += (TRichString)" ";
						ret += val;
					}
				}
			}

			// Runs only when the VALUE field produced a color.
			if (!Local_MyFontColor.IsEmpty)
			{
				for (int i = 0; i < ret.RTFRunCount; i++)
				{
					// Only a run starting at a recorded offset is recolored. Later runs within the
					// same part keep their own colors.
					if (replacedParts.Contains(ret.RTFRun(i).FirstChar))
					{
						// Copies the run's font, changes the color, registers the copy with
						// AddFont, and points the run at the new index.
						TFlxFont ft = Logger.GetFont(ret.RTFRun(i).FontIndex);
						ft.Color = (TExcelColor)Local_MyFontColor;
						ret.SetRTFRun(Logger, i, new TRTFRun(ret.RTFRun(i).FirstChar, Logger.AddFont(ft)));
					}
				}
			}

            fontColor = Local_MyFontColor;
			return ret;
		}

        /// <summary>
        /// Formats a value and drops the number format's color.
        /// </summary>
        private TRichString ProcessValue(object value, string numberFormat, TChartType ct)
        {
            TUIColor Local_MyFontColor;
            return FormatValue(value, numberFormat, ct, out Local_MyFontColor);
        }

        /// <summary>
        /// Formats one value, following the empty-cell and error rules. Null output means the label
        /// should not appear, and the Try helpers turn it into a failure.
        /// </summary>
        private TRichString FormatValue(object value, string numberFormat, TChartType ct, out TUIColor fontColor)
        {
		    fontColor = TUIColor.Empty;

		    // #N/A is printed only for Bar charts, which is also DateHeader's fallback chart type.
		    bool showNA = ct == TChartType.Bar;

		    if (value == null)
		    {
			    // Empty cells: NotPlotted suppresses the label and Zero prints 0 in the given
			    // format. Any other setting falls through and formats the null itself.
			    switch (CurrentAwaiter.PlotEmptyCells)
			    {
				    case TPlotEmptyCells.NotPlotted: 
					    return null;
				    // Uses the same number format as real values, so a format like "0.0" gives
				    // "0.0".
				    case TPlotEmptyCells.Zero:
					    return TFlxNumberFormat.FormatValue(0, numberFormat, ref fontColor, Logger, false);
			    }
		    }

            // #N/A on non-bar charts is suppressed. On bar charts it falls through to the general
            // formatter.
            if (value is TFlxFormulaErrorValue)
            {				
				if ((TFlxFormulaErrorValue)value == TFlxFormulaErrorValue.ErrNA)
				{
					if (!showNA) return null;
				}
				else 
				{
                    // Every error other than #N/A is shown as zero in the label's format.
                    return TFlxNumberFormat.FormatValue(0, numberFormat, ref fontColor, Logger, false);
				}
            }

            return TFlxNumberFormat.FormatValue(value, numberFormat, ref fontColor, Logger, false);
        }

        /// <summary>
        /// The label width budget is one fifth of the rectangle's width; a 400-wide plot gives 80.
        /// </summary>
        internal static double ListAreas(TUIRectangle rect)
		{
            return rect.Width / 5;
		}

		/// <summary>
		/// Computes the anchor box for a label. A relative layout position wins over the legacy
		/// point position. Factor-mode width uses one fifth of the plot width and factor-mode
		/// height uses the full plot height. The two flags report whether X and Y are
		/// edge-anchored.
		/// </summary>
		internal static CodeAction SetAnchor(TUIRectangle plotRect, TUIRectangle labelSize, TUIRectangle area, TPointF pt, TDataLabel dataLabel, double dx, double dy, bool transpose)
		{
			// Only explicit layouts go through CalcRect. Without one, the legacy position below is
			// used with a width of one fifth of labelSize.
			if (dataLabel.PositionZeroBased != null)
			{
				TChartRelativeRectangle RelativeRect = dataLabel.PositionZeroBased.Value;
				TPointF pt1 = new TPointF(pt.X, pt.Y);
				TUIRectangle calcRect = RelativeRect.CalcRect(pt1, plotRect, dx, dy);
				// Non-factor sizes come from the rectangle CalcRect returned.
				double w = RelativeRect.WidthMode == TChartLayoutMode.Factor ? ListAreas(plotRect) : calcRect.Width;
				double h = RelativeRect.HeightMode == TChartLayoutMode.Factor ? plotRect.Height : calcRect.Height;
				return new CodeAction(new TUIRectangle(calcRect.X, calcRect.Y, w, h), RelativeRect.XMode == TChartLayoutMode.Edge, RelativeRect.YMode == TChartLayoutMode.Edge);
			}

			// The legacy path clamps its point into the plot rectangle.
			TPointF loc = GetXlsLabelPosition(dataLabel.PositionXls, plotRect, labelSize, area, pt, dx, dy, transpose);
			return new CodeAction(new TUIRectangle(loc.X, loc.Y, ListAreas(labelSize), labelSize.Height));
		}

		/// <summary>
		/// Resolves a legacy label position. It is either an absolute point in 1/4000 units of the
		/// area, or an offset from the data point in 1/1000 units of the area size scaled by dx and
		/// dy. The offset result is clamped to the plot rectangle.
		/// </summary>
		static TPointF GetXlsLabelPosition(TXlsChartLabelPosition point, TUIRectangle plotRect, TUIRectangle labelSize, TUIRectangle va, TPointF pt, double dx, double dy, bool transpose)
		{
			// Example: area Left 10, Width 400, Point.X 2000 gives 10 + 400 * 2000 / 4000 = 210.
			if (point.PointIs0to4000)
				return new TPointF(va.Left + va.Width * point.Point.X / 4000, va.Top + va.Height * point.Point.Y / 4000);
	
			// Transposed charts swap the point's axes and negate both scales.
			double xx = transpose? -dx : dx;
			double yy = transpose? -dy : dy;
		
			double xf = transpose? point.Point.Y : point.Point.X;
			double yf = transpose? point.Point.X : point.Point.Y;

			// Example: pt.X 100, dx 1, width 400, xf 250 gives 100 + 400 * 250 / 1000 = 200, then
			// it is clamped to the plot.
			double x = pt.X + xx * va.Width * xf / 1000;
			if (x < plotRect.X) x = plotRect.X;
			if (x > plotRect.Right) x = plotRect.Right;

			double y = pt.Y + yy * va.Height * yf / 1000;
			if (y < plotRect.Y) y = plotRect.Y;
			if (y > plotRect.Bottom) y = plotRect.Bottom;

			return new TPointF(x, y);
		}

		/// <summary>
		/// Draws a single label section outside the per-series loop. It skips null or deleted
		/// sections and sections without text options. The section gets its own overlap tracker and
		/// no ReadProcessor, so it neither avoids data labels nor gets a leader line or auto
		/// repositioning.
		/// </summary>
		internal void RenderSection(TDataLabel sect, string cellValue, TFlxChartFont flxFont, TUIRectangle newLabelRect, bool calcSize)
		{
			if (sect == null) return;
			if (sect.LabelOptions == null || sect.LabelOptions.Deleted) return;
			if (sect.TextOptions == null) return;           

			TUIRectangle ar;
			// When sizing, the caller's rectangle is the anchor. Otherwise the rectangle stored by
			// an earlier ApplyBindings run is reused.
			if (calcSize) ar = newLabelRect; 
			else ar = sect.EnclosingRect;

			// Passes zero fractions and a zero percent. CalcLabelRects then anchors by zero width
			// and height, unless LastLineStart or InvalidMarker match one of its special cases.
			XmlDocRenderer overlaps = new XmlDocRenderer();
			ApplyBindings(sect, null, sect.SeriesIndex, 0, new CodeAction(ar), 0, 0, Customer.LastLineStart, UpdateHelper.InvalidMarker, 0, 0,
				null, null, null, flxFont, overlaps, true, cellValue, calcSize, TUIRectangle.Empty);
		}

		/// <summary>
		/// Full pipeline for one label. It resolves alignment, rotation and font, builds the text,
		/// measures it, and positions it against the anchor box in def. It can reposition auto
		/// labels into their sector, move away from overlaps, apply the transform, keep the label
		/// inside bounds, and store the frame. It then draws the frame, the text and the leader
		/// line. It returns early, drawing nothing, when there is no text or no laid-out line.
		/// </summary>
		internal void ApplyBindings(TDataLabel oDataLabel, TDataLabel dataLabel, int seriesIndex, int chartOptionsIndex, CodeAction def, int pointIndex, double sumValues, Customer fmt,
			UpdateHelper vfmt, double maxValue, double value, ReadProcessor newDataLabel, UserCast xl, UserCast ltu, TFlxChartFont custFlxFont, XmlDocRenderer overlaps,
			bool isManualTitle, string cellValue, bool calcSize, TUIRectangle clipRect)
		{
			if (oDataLabel == null) return;
            int rot = 0;
			// Sets the wrapping box CalcLabelRects lays text into: one fifth of Committed1's width
			// and its full height, unless the anchor modes are FirstLine or Index.
			if(fmt != Customer.FirstLine) def.SummaryTypes.Width = ListAreas(Committed1);
			if (vfmt != UpdateHelper.Index) def.SummaryTypes.Height = Committed1.Height;

			THFlxAlignment hAlign = THFlxAlignment.center;
			TVFlxAlignment vAlign = TVFlxAlignment.center;

			// Series-wide alignment and rotation apply first, and the point's own text options
			// override them when present.
			if (dataLabel != null && dataLabel.TextOptions != null)       
			{
				hAlign = dataLabel.TextOptions.HAlign;
				vAlign = dataLabel.TextOptions.VAlign;
				if (dataLabel.TextOptions.Rotation != null) 
					rot = dataLabel.TextOptions.Rotation.Value;
			}

			// Point text options fully override alignment, and rotation too when set.
			if (oDataLabel.TextOptions != null)       
			{
				hAlign = oDataLabel.TextOptions.HAlign;
				vAlign = oDataLabel.TextOptions.VAlign;
				if (oDataLabel.TextOptions.Rotation != null) 
					rot = oDataLabel.TextOptions.Rotation.Value;
			}

			TUIFont uifnt;
            TUITextDecoration textDecoration;
			// The font is scaled by Pipelines. It falls back to custFlxFont and then to the
			// default label font.
			if (oDataLabel.TextOptions != null && oDataLabel.TextOptions.Font != null)
			{
				uifnt = Paused.IsSendBlocked(oDataLabel.TextOptions.Font.Font, oDataLabel.TextOptions.Font.Scale * Pipelines);
				textDecoration = ExcelFont.ConvertTextDecoration(oDataLabel.TextOptions.Font.Font);
			}
			else
			{
				TFlxChartFont defFont = CurrentAwaiter.DefaultLabelFont;
				if (custFlxFont != null) defFont = custFlxFont;

				uifnt = Paused.IsSendBlocked(defFont.Font, defFont.Scale * Pipelines);
				textDecoration = ExcelFont.ConvertTextDecoration(defFont.Font);
			}

			// Empty generated text falls back to cellValue. If that is empty too, nothing is drawn
			// and EnclosingRect keeps its old value.
			TRichString txt = DateHeader(oDataLabel, dataLabel, seriesIndex, chartOptionsIndex, pointIndex, sumValues, out TUIColor fontColor);
			if (txt == null || string.IsNullOrEmpty(txt.Value))
			{
				// Returning here also skips the overlap bookkeeping, so later labels do not avoid
				// this one.
				if (string.IsNullOrEmpty(cellValue)) {return;}
				else
				{
				 	txt = (TRichString)cellValue;
				}
			}

			// No drawable text from HomeView means no label.
			HomeView sf = new HomeView(txt, TFlxReadingOrder.Context);
			if (sf.SEMICOLON == null) {return;}

			// Layout is done unrotated, with finalRotation fixed at 0. The real rotation is
			// applied by rotating the canvas around the text center before drawing. The
			// negative-angle sine and cosine size the rotated box in CalcLabelRects.
			double rotation = GetMoreMessage.GetReason(rot, out bool idnt, false);
			double sinRotate = Math.Sin(rotation * Math.PI / 180);
			double cosRotate = Math.Cos(rotation * Math.PI / 180);
			double sinRotateNeg = Math.Sin(-rotation * Math.PI / 180);
			double cosRotateNeg = Math.Cos(-rotation * Math.PI / 180);

			// With a zero angle this cosine is 1 and this sine is 0, so the Transform calls below
			// map positions without turning them.
			double finalRotation = 0;
			double finalRotateCos = Math.Cos(finalRotation * Math.PI / 180);
			double finalRotateSin = Math.Sin(finalRotation * Math.PI / 180);

			bool rb = false;
			MessageHeader hf = MessageHeader.Splorg;
			PosterizePixel vf = PosterizePixel.StartedDialog;
			GetMoreMessage.SerializeNull(hAlign, ref hf, out rb);
			GetMoreMessage.CreateBranch(vAlign, finalRotation, ref vf);

			// Measures and breaks the text into lines inside the wrapping box. Zero lines means
			// nothing is drawn.
			SourceObject.UsesFormatter(RootDirectory, Paused, Pipelines, def.SummaryTypes, 0.5, true, finalRotation, idnt, sf, uifnt, null, out TUISize actualTextSize, out OffOnConverter mLines, out Preferences mWordSpacings);
			if (mLines.Count <= 0) {return;}
			// Computes the frame and the rotated text box, then the anchor offsets. Each
			// StripNamespace call receives the pending offsets, which are then reset to zero so
			// that no later step applies them twice.
			CalcLabelRects(ref def.SummaryTypes, fmt, vfmt, maxValue, value, vAlign, rb, sf, idnt, sinRotateNeg, cosRotateNeg, actualTextSize, mLines, ref hf, vf,  out double[] xPositions, out double[] yPositions, out TUIRectangle textRect, out TUIRectangle frameRect, out double dxLeft, out double dyTop);
			SourceObject.StripNamespace(ref textRect, xPositions, yPositions, dxLeft, dyTop);
			SourceObject.StripNamespace(ref frameRect, null, null, dxLeft, dyTop);
			// Later steps start from zero offsets.
			dxLeft = 0;
			dyTop = 0;
			

            bool needsFix = false;
			// An auto-positioned label whose text box is not fully inside the sector described by
			// HandleSize is laid out again from HandleSize's own anchor and alignment values.
			// needsFix records that it moved.
			if (IsAutoPosition(oDataLabel.LabelOptions.Position) && newDataLabel != null && newDataLabel.HandleSize != null && !CreateRuns(textRect, newDataLabel.HandleSize.RemoveAccessor, newDataLabel.HandleSize.TheInput, newDataLabel.HandleSize.PngOptimizer, newDataLabel.HandleSize.PrOnVar, newDataLabel.HandleSize.LinkHtml))
			{
			    def.SummaryTypes = newDataLabel.HandleSize.FdAssembly;
				if (fmt != Customer.FirstLine) def.SummaryTypes.Width = ListAreas(Committed1);
				if (vfmt != UpdateHelper.Index) def.SummaryTypes.Height = Committed1.Height;
                CalcLabelRects(ref def.SummaryTypes, newDataLabel.HandleSize.CcRecipient, newDataLabel.HandleSize.NewBsonString, newDataLabel.HandleSize.HttpOnlyToken, newDataLabel.HandleSize.NicknameRow, vAlign, rb, sf, idnt, sinRotateNeg, cosRotateNeg, actualTextSize, mLines, ref hf, vf,  out xPositions, out yPositions, out  textRect, out frameRect, out dxLeft, out dyTop);
				SourceObject.StripNamespace(ref textRect, xPositions, yPositions, dxLeft, dyTop);
				SourceObject.StripNamespace(ref frameRect, null, null, dxLeft, dyTop);
				dxLeft = 0;
				dyTop = 0;
				needsFix = true;
			}

			bool clipped = false;
			// Overlap avoidance applies only to auto labels that were moved into their sector, and
			// only when the tracker reports a collision.
			if ((IsAutoPosition(oDataLabel.LabelOptions.Position) && overlaps.AddKeyToIndex()) && needsFix && overlaps.AbortCopyImpl(textRect) )
			{
				overlaps.RemoveParent(newDataLabel.HandleSize.RemoveAccessor, newDataLabel.HandleSize.TheInput, textRect, out dxLeft, out dyTop, isManualTitle);
				// The shift from RemoveParent is clamped so the text stays within Committed1. For
				// example, X 5 with Committed1.X 10 and a shift of -8 becomes a shift of +5.
				if (textRect.X + dxLeft < Committed1.X) dxLeft = Committed1.X - textRect.X;
				if (textRect.Y + dyTop < Committed1.Y) dyTop = Committed1.Y - textRect.Y;
				if (textRect.Right + dxLeft > Committed1.Right) dxLeft = Committed1.Right - textRect.Right; 
				if (textRect.Bottom + dyTop > Committed1.Bottom) dyTop = Committed1.Bottom - textRect.Bottom;
				def.SummaryTypes.X += dxLeft;
				def.SummaryTypes.Y += dyTop;

				clipped = true;

				SourceObject.StripNamespace(ref textRect, xPositions, yPositions, dxLeft, dyTop);
				SourceObject.StripNamespace(ref frameRect, null, null, dxLeft, dyTop);
				dxLeft = 0;
				dyTop = 0;
			}

			// Records the final text box, so labels drawn later avoid it.
			overlaps.ShowArticles(textRect);

			// Text and frame are mapped separately, and only for anchors that are not flagged
			// Mkrefany or CurrentOffset.
			if ((xl != null && xl.SdkVersion)|| (ltu != null && ltu.SdkVersion))
			{
                if (!def.Mkrefany && !def.CurrentOffset)
                {
                	Transform.IsTask(xl, ltu, ref def.SummaryTypes);
                	Transform.GetInnermost(xl, ltu, ref textRect, ref xPositions, ref yPositions, mLines, finalRotateSin, finalRotateCos);
				}
			}

            double[]  frameXPositions = null;
            double[]  frameYPositions = null;
			// The frame is mapped with fresh null position arrays, so the text positions are not
			// changed a second time.
			if ((xl != null && xl.SdkVersion)|| (ltu != null && ltu.SdkVersion))
			{
                if (!def.Mkrefany && !def.CurrentOffset)
                {
                	Transform.GetInnermost(xl, ltu, ref frameRect, ref frameXPositions, ref frameYPositions, mLines, finalRotateSin, finalRotateCos);
                }
			}

			// Stored so that a later RenderSection with calcSize false can reuse this frame and
			// rotation.
			oDataLabel.EnclosingRect = frameRect;
			
			
			// Saves the rotation with the frame, so later callers can see the frame was drawn
			// rotated.
			oDataLabel.EnclosingRectRotation = rotation;
			
			bool drawRotation = !(rotation== 0);

			if (!calcSize)
			{
				// Labels entirely outside NoMatches are dropped. Partly outside ones are shifted
				// back in, and clipped is set.
				TUIRectangle outerRect = textRect;
				if (outerRect.FullyOutside(NoMatches)) return;
				MoveInside(outerRect, ref textRect, ref frameRect, ref def.SummaryTypes, ref xPositions, ref yPositions, ref clipped);
			}

			// A point label without its own frame uses the series-wide label's frame style.
			TDataLabel titleLabel = oDataLabel.Frame == null && dataLabel != null? dataLabel : oDataLabel;

			TUIRectangle oldLabelRect = def.SummaryTypes;
			TPointF center = new TPointF(textRect.Left + textRect.Width / 2, textRect.Top + textRect.Height / 2);

			// RootDirectory.IsDeleted and PutContentType bracket the canvas rotation that
			// AllTaskGroups sets about the text center.
			if (drawRotation)
			{
				RootDirectory.IsDeleted();
				RootDirectory.AllTaskGroups(center.X, center.Y, rotation);
			}

			// Makes room for a legend key left of the text and draws the key there.
			if (Legend != null && oDataLabel.LabelOptions.ShowLegendKey)
			{
				TUISize keySize = Legend.RecoverJobs(uifnt);

			    // Centers the key on the first line and adds a quarter of the padding unit.
			    double lgT = (mLines == null || mLines.Count == 0) ? textRect.Top : textRect.Top + (mLines[0].SelectNone - keySize.Width) / 2 + HttpFactory * Pipelines / 4;
				// The shift is 19.2 plus the key width for chart types where HasLayout is true,
				// and otherwise twice the key width. For example, a key width of 8 gives 16.
				double dLegendX = JContainer.HasLayout(MethodImpl[chartOptionsIndex].ChartType) ? 19.2 + keySize.Width : keySize.Width + keySize.Width ;

				// Text, frame, anchor and every X position move together, then the label is kept
				// inside bounds again.
				textRect.Offset(dLegendX, 0);
				frameRect.Offset(dLegendX, 0);
				oldLabelRect = new TUIRectangle(oldLabelRect.Left + dLegendX, oldLabelRect.Top, oldLabelRect.Width, oldLabelRect.Height);
				for (int i = 0; i < xPositions.Length; i++) {xPositions[i] += dLegendX;}
				TUIRectangle OldR = textRect;
				MoveInside(OldR, ref textRect,  ref frameRect, ref oldLabelRect, ref xPositions, ref yPositions, ref clipped);

				// The key goes just left of the shifted text, tagged with the series and point so
				// it can be matched later.
				Legend.MaxLinesTest(textRect.Left - dLegendX, lgT, keySize.Width, new ComposedCast(seriesIndex, pointIndex), 19.2);
			}

			// The frame is drawn even when only sizing.
			DrawFrame(frameRect, titleLabel, finalRotation);

			if (!calcSize)
			{
				// Pie labels ignore number-format colors.
				if (MethodImpl[chartOptionsIndex].ChartType == TChartType.Pie) fontColor = TUIColor.Empty;

				// Text clipping uses Committed1, or its bounding box after rotation when the label
				// is rotated.
				TUIRectangle labelRect = drawRotation ? ConstantType(center, Committed1, sinRotate, cosRotate) : Committed1;
				DrawLabelText(oDataLabel, frameRect, frameRect, labelRect, hAlign, vAlign, finalRotation, actualTextSize, mLines, uifnt, textDecoration, mWordSpacings, xPositions, yPositions, fontColor);
			}

			if (drawRotation)
			{
				RootDirectory.PutContentType();
			}
			
			// Leader lines are drawn only when the label asks for one, and only for fixed
			// positions or auto labels that were moved.
			if (newDataLabel != null &&  newDataLabel.PtMinTrackSize)
			{
				TUIRectangle dr = textRect;
				// Uses the text box as it stood before the legend shift, mapped through Transform
				// again when needed.
				if (!IsAutoPosition(oDataLabel.LabelOptions.Position) || needsFix)
				{
					if ((xl != null && xl.SdkVersion)|| (ltu != null && ltu.SdkVersion))
					{
                        if (!def.Mkrefany && !def.CurrentOffset)
                        {
                            Transform.GetInnermost(xl, ltu, ref dr, ref xPositions, ref yPositions, mLines, finalRotateSin, finalRotateCos);
                        }
					}
					DrawLeaderLine(xl, ltu, newDataLabel, dr, clipped, overlaps, clipRect);
				}
			}
		}

		/// <summary>
		/// Bounding box of r after rotating it around its own center.
		/// </summary>
		public static TUIRectangle AnchorPoint2(TUIRectangle r, double sinRotate, double cosRotate)
		{
			return ConstantType(new TPointF(r.Left + r.Width / 2, r.Top + r.Height / 2), r, sinRotate, cosRotate);
		}

		/// <summary>
		/// Rotates all four corners about center and returns their bounding box. For example,
		/// rotating a 40x10 box at 0,0 by 90 degrees about (20,5) gives X 15 to 25 and Y -15 to 25.
		/// </summary>
		public static TUIRectangle ConstantType(TPointF center, TUIRectangle r, double sinRotate, double cosRotate)
		{
			var p0 = RotatePoint(sinRotate, cosRotate, r.Location, center);
			var p1 = RotatePoint(sinRotate, cosRotate, r.BottomRight, center);
			var p2 = RotatePoint(sinRotate, cosRotate, new TPointF(r.Left, r.Bottom), center);
			var p3 = RotatePoint(sinRotate, cosRotate, new TPointF(r.Right, r.Top), center);

			return TUIRectangle.FromLTRB(Math.Min(Math.Min(Math.Min(p0.X, p1.X), p2.X), p3.X), Math.Min(Math.Min(Math.Min(p0.Y, p1.Y), p2.Y), p3.Y), 
				Math.Max(Math.Max(Math.Max(p0.X, p1.X), p2.X), p3.X), Math.Max(Math.Max(Math.Max(p0.Y, p1.Y), p2.Y), p3.Y));
		}

		/// <summary>
		/// Standard 2-D rotation of d about c, using precomputed sine and cosine.
		/// </summary>
		private static TPointF RotatePoint(double sinRotate, double cosRotate, TPointF d, TPointF c) 
		{
			double diffX = d.X - c.X;
			double diffY = d.Y - c.Y;

			return new TPointF(c.X + diffX * cosRotate - diffY * sinRotate, c.Y + diffX * sinRotate + diffY * cosRotate);
		}
		
		/// <summary>
		/// Draws the measured lines inside the label frame, with the canvas state saved and
		/// restored around the call.
		/// </summary>
		private void DrawLabelText(TDataLabel eLabel, TUIRectangle LabelRect, TUIRectangle frameRect, TUIRectangle plotRect, THFlxAlignment hAlign, TVFlxAlignment vAlign, double rotation, TUISize actualTextSize, OffOnConverter mLines, TUIFont uifnt, TUITextDecoration textDecoration, Preferences mWordSpacings, double[] xPositions, double[] yPositions, TUIColor fontColor)
		{		
			// A color from the number format wins. Otherwise the theme's Dark1 color applies,
			// overridden by a solid text fill when the label has one.
			if (fontColor.IsEmpty)
			{
				fontColor = Logger.GetColorTheme(TThemeColor.Dark1).ToColor(Logger);
				if (eLabel.TextOptions != null && eLabel.TextOptions.TextColor != null)
				{
					if (eLabel.TextOptions.TextColor.Fill.GetFill(Logger) is TSolidFill sf) fontColor = sf.Color.ToColor(Logger);
				}

			}
			// Saves the canvas state, which PutContentType restores after the text is drawn.
			RootDirectory.IsDeleted();
			SourceObject.GetConnection(Logger, RootDirectory, Paused, Pipelines, PingReturnByte, LabelRect, plotRect, LabelRect, frameRect, 0, hAlign, vAlign, rotation, fontColor, new GetQuery(TFlxFontStyles.None), actualTextSize, mLines, uifnt, textDecoration, mWordSpacings, xPositions, yPositions, 1);
			RootDirectory.PutContentType();
		}


		/// <summary>
		/// Shifts the label, text, frame and positions back inside NoMatches by however far maxRect
		/// overruns each side, and sets moved. maxRect itself is not updated, so a rectangle wider
		/// than the bounds gets both horizontal shifts. For example, -10..110 inside 0..100 moves
		/// by +10 and then -10.
		/// </summary>
		private void MoveInside(TUIRectangle maxRect, ref TUIRectangle textRect, ref TUIRectangle frameRect, ref TUIRectangle labelRect, ref double[] xPositions, ref double[] yPositions, ref bool moved)
		{
			// The left and top overruns shift positively.
			if (maxRect.X < NoMatches.X)
			{
				double d = NoMatches.X - maxRect.X;
				labelRect.X += d;
				OffsetAll(xPositions, d);
				textRect.X += d;
				frameRect.X += d;
				moved = true;
			}

			if (maxRect.Y < NoMatches.Y)
			{
				double d = NoMatches.Y - maxRect.Y;
				labelRect.Y += d; 
				OffsetAll(yPositions, d);
				textRect.Y += d;
				frameRect.Y += d;
				moved = true;
			}

			// The right and bottom overruns shift negatively.
			if (maxRect.Right > NoMatches.Right)
			{
				double d = maxRect.Right - NoMatches.Right;
				labelRect.X -= d;
				textRect.X -= d;
				frameRect.X -= d;
				OffsetAll(xPositions, -d);
				moved = true;
			}

			if (maxRect.Bottom > NoMatches.Bottom)
			{
				double d = maxRect.Bottom - NoMatches.Bottom;
				labelRect.Y -= d;
				textRect.Y -= d;
				frameRect.Y -= d;
				OffsetAll(yPositions, -d);
				moved = true;
			}
		}

		/// <summary>
		/// Adds the same offset to every entry in place.
		/// </summary>
		private void OffsetAll(double[] values,  double offset)
		{
			for (int i = 0; i < values.Length; i++)
			{
				values[i] += offset ;
			}
		}

		/// <summary>
		/// Both pie and general automatic positions count as auto, which enables sector checks and
		/// overlap avoidance.
		/// </summary>
		private bool IsAutoPosition(TDataLabelPosition position)
		{
			return position == TDataLabelPosition.AutoPie || position == TDataLabelPosition.Automatic;
		}

		/// <summary>
		/// Lays out the text frame inside labelRect and derives the rotated text box. It then
		/// shifts labelRect so the box sits at the anchor according to the horizontal and vertical
		/// modes. dxLeft and dyTop return how far the text box must move to match.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Performance")]
		private void CalcLabelRects(ref TUIRectangle labelRect, Customer fmt, UpdateHelper vfmt, double maxValue, double value, 
            TVFlxAlignment vAlign, bool rb, HomeView sf, bool idnt, double sinRotate, double cosRotate, TUISize actualTextSize, 
            OffOnConverter mLines, ref MessageHeader hf, PosterizePixel vf, out double[] xPositions, out double[] yPositions, out TUIRectangle textRect, out TUIRectangle frameRect, out double dxLeft, out double dyTop)
		{
            // Positions each line using the workbook line spacing and fills the X and Y position
            // arrays.
            frameRect = SourceObject.GroupContains(out xPositions, out yPositions, sf, vf, ref hf, 0, 0, labelRect, 0, actualTextSize, rb, idnt, 0, 0, mLines, Logger.Linespacing, vAlign, false);
			// Adds padding around the text.
			frameRect.Inflate(HttpFactory * Pipelines / 2, HttpFactory * Pipelines / 4);

			// The rotated bounding box is what positioning, overlap checks and clipping use.
			textRect = AnchorPoint2(frameRect, sinRotate, cosRotate);
			dxLeft = 0;
			// AttributeUsage ends the label at the anchor and Persist centers it on the anchor.
			// Other modes place the fraction maxValue of the width left of the anchor.
			switch (fmt)
			{
				case Customer.AttributeUsage: 
					dxLeft = labelRect.Left - textRect.Left - textRect.Width; 
					labelRect.X -= textRect.Width; 
					break;
				case Customer.Persist: 
					// Example: anchor and text both at X 100 with width 40 give dxLeft -20 and a
					// label X of 80.
					dxLeft = labelRect.Left - textRect.Left - textRect.Width / 2;
					labelRect.X -= textRect.Width / 2; 
					break;
				default: 
					// A maxValue of 0 keeps the left edge at the anchor.
					dxLeft = labelRect.Left - textRect.Left - textRect.Width * maxValue; 
					labelRect.X -=  textRect.Width * maxValue; 
					break;
			}

            dyTop = 0;
			// Vertical equivalents: CommitCountCmd puts the label above the anchor and Isinst
			// centers it. Other modes use the fraction value of the height.
			switch (vfmt)
			{
				case UpdateHelper.CommitCountCmd: 
					dyTop = labelRect.Top - textRect.Top - textRect.Height;
					labelRect.Y -= textRect.Height;
					break;
				case UpdateHelper.Isinst: 
					dyTop = labelRect.Top - textRect.Top - textRect.Height / 2;
					labelRect.Y -= textRect.Height / 2;
					break;
				default: 
					dyTop = labelRect.Top - textRect.Top - textRect.Height * value;
					labelRect.Y -= textRect.Height * value;
					break;
			}
		}

		/// <summary>
		/// True only when all four corners lie strictly inside the angular range seen from the
		/// center point. Edges are not tested.
		/// </summary>
		public static bool CreateRuns(TUIRectangle rect, double centerX, double centerY, double size, double startAngle, double endAngle)
		{
			if (!IsInsideAngle(centerX, centerY, rect.Left, rect.Top, startAngle, endAngle)) return false;
			if (!IsInsideAngle(centerX, centerY, rect.Right, rect.Top, startAngle, endAngle)) return false;

			if (!IsInsideAngle(centerX, centerY, rect.Left, rect.Bottom, startAngle, endAngle)) return false;
			if (!IsInsideAngle(centerX, centerY, rect.Right, rect.Bottom, startAngle, endAngle)) return false;
			return true;
		}

		/// <summary>
		/// Takes the corner's angle around the center in radians, normalizes it, and requires it to
		/// lie strictly between p1 and p2.
		/// </summary>
		private static bool IsInsideAngle(double h1, double h2, double x, double y, double p1, double p2)
		{
			// A corner on the center has no angle and counts as outside.
			if (h1 == x && h2 == y) return false;
			double a = NormalizeAngle(Math.Atan2(y - h2, x - h1), p1, p2);
			return a > p1 && a < p2;
		}

		/// <summary>
		/// Moves the angle up by full turns until it reaches pBase, then down while it exceeds
		/// pRange. An out-of-range angle can end below pBase. For example, -π/2 with range 0..π
		/// becomes 3π/2 and then -π/2 again, which IsInsideAngle rejects.
		/// </summary>
		private static double NormalizeAngle(double angle, double pBase, double pRange)
		{
			double pResult = angle;

			while (pResult < pBase) pResult += Math.PI * 2;
			while (pResult > pRange) pResult -= Math.PI * 2;

			return pResult;
		}

        /// <summary>
        /// Fills and outlines the frame rectangle with the label's frame style, and disposes the
        /// brush and pen afterward.
        /// </summary>
        private void DrawFrame(TUIRectangle rclip, TDataLabel frame, double rotation)
		{
			using (TUIBrush backBrush = DeleteLine.CanBuildFrom(RootDirectory, Logger, rclip, frame.Frame, TUIColor.Empty, InsideBehavior.Quality)) 
			{
				using (TUIPen framePen = DeleteLine.TryAction(frame.Frame, TUIColor.Empty, InsideBehavior.Quality))
				{
					RootDirectory.CheckFindArgs(framePen, backBrush, rclip.X, rclip.Y, rclip.Width, rclip.Height);
				}
			}
		}

		/// <summary>
		/// Squared distance, compared only against other squared values and thresholds.
		/// </summary>
		static private double SquaredDistance(TPointF s, TPointF t)
		{
			return (s.X - t.X) * (s.X - t.X) + (s.Y - t.Y) * (s.Y - t.Y);
		}

		/// <summary>
		/// Draws a leader line from the data point to the nearest side of the label. The line ends
		/// at the middle of that side, with an optional elbow HttpFactory units out from it. When
		/// the label lies both to one side of and above or below the point, the side crossing fewer
		/// tracked labels wins, with ties going to the shorter distance. No line is drawn when the
		/// label straddles the point on both axes.
		/// </summary>
		private void DrawLeaderLine(UserCast xl, UserCast ltu, ReadProcessor label, TUIRectangle labelRect, bool merged, XmlDocRenderer overlaps, TUIRectangle clipRect)
		{
			TPointF eLabelPos = TPointF.Empty;
			TPointF pos = TPointF.Empty;

			TPointF pLabelPos = TPointF.Empty;
			TPointF pPos = TPointF.Empty;

			// May first move the line origin onto an edge of DockBarLeft.
			AdjustLeaderOrigin(label, labelRect, clipRect);
			
			//Courteous point (horizontal):
			if (labelRect.Left > label.FakeDnsIpsJson.X)
			{
				// The elbow sits 5 units out from the label edge but never past the point. For
				// example, an edge at 120 with the point at 118 puts the elbow at 118.
				eLabelPos = new TPointF(labelRect.Left, (labelRect.Top + labelRect.Bottom) / 2);
				pos = new TPointF(eLabelPos.X - HttpFactory, eLabelPos.Y);
				// ClampBetween keeps the elbow between the point and the edge.
				pos.X = ClampBetween(label.FakeDnsIpsJson.X, eLabelPos.X, pos.X);
			}

			if (labelRect.Right < label.FakeDnsIpsJson.X)
			{
				eLabelPos = new TPointF(labelRect.Right, (labelRect.Top + labelRect.Bottom) / 2);
				pos = new TPointF(eLabelPos.X + HttpFactory, eLabelPos.Y);
				pos.X = ClampBetween(label.FakeDnsIpsJson.X, eLabelPos.X, pos.X);
			}

			//Courteous point (vertical):
			if (labelRect.Top > label.FakeDnsIpsJson.Y)
			{
				pLabelPos = new TPointF((labelRect.Right + labelRect.Left) / 2, labelRect.Top);
				pPos = new TPointF(pLabelPos.X, pLabelPos.Y - HttpFactory);
				pPos.Y = ClampBetween(label.FakeDnsIpsJson.Y, pLabelPos.Y, pPos.Y);
			}

			if (labelRect.Bottom < label.FakeDnsIpsJson.Y)
			{
				pLabelPos = new TPointF((labelRect.Right + labelRect.Left) / 2, labelRect.Bottom);
				pPos = new TPointF(pLabelPos.X, pLabelPos.Y + HttpFactory);
				pPos.Y = ClampBetween(label.FakeDnsIpsJson.Y, pLabelPos.Y, pPos.Y);
			}

			TPointF labelPoint;
			TPointF middlePoint;

			// A horizontal candidate stays Empty when the label spans the point horizontally. The
			// same holds vertically.
			if (eLabelPos == TPointF.Empty)
			{
				if (pLabelPos == TPointF.Empty) return;
				labelPoint =  pLabelPos;
				middlePoint= pPos;
			}
			else if (pLabelPos != TPointF.Empty)
			{
				// Counts tracked labels each route would cross.
				int v1 = overlaps.GetDefaultWeb(eLabelPos, label.FakeDnsIpsJson); 
				int v2 = overlaps.GetDefaultWeb(pLabelPos, label.FakeDnsIpsJson); 

				if (v1 < v2)
				{
					labelPoint = eLabelPos;
					middlePoint = pos;
				}
				else if (v1 > v2)
				{
					labelPoint = pLabelPos;
					middlePoint = pPos;
				}
				else
				{
					// Ties go to the attach point nearer the data point.
					if (SquaredDistance(eLabelPos, label.FakeDnsIpsJson) < SquaredDistance(pLabelPos, label.FakeDnsIpsJson))
					{
						labelPoint = eLabelPos;
						middlePoint = pos;
					}
					else
					{
						labelPoint = pLabelPos;
						middlePoint = pPos;
					}
				}
			}
			else
			{
				labelPoint = eLabelPos;
				middlePoint = pos;
			}

			// The elbow is kept only when the point is farther from it than the elbow is from the
			// label, so short hops become a single segment.
			bool hasThreePoints = SquaredDistance(label.FakeDnsIpsJson, middlePoint) > SquaredDistance(middlePoint, labelPoint);
			// Labels that were not moved get no line when the attach point is within 14 *
			// Pipelines of the data point.
			if (!merged && SquaredDistance(labelPoint, label.FakeDnsIpsJson) < 14*14*Pipelines*Pipelines) return;
			// No line when the attach point falls inside DockBarLeft.
			if (label.DockBarLeft.Contains(labelPoint, 0 )) return;

			// The pen comes from the label's line style and is disposed after drawing.
			using (TUIPen LinePen = DeleteLine.OutlineParams(label.InternalIpJson, InsideBehavior.StepIn, true))
			{
				// Points run from the data point, through the optional elbow, to the label.
				TPointF[] p = new TPointF[hasThreePoints ? 3 : 2];
				p[0] = label.FakeDnsIpsJson;
				if (hasThreePoints)
				{
					p[1] = middlePoint;
					p[2] =  labelPoint;
				}
				else
				{
					p[1] = labelPoint;
				}
                Transform.EqualsAny(xl, ltu, LinePen, p);
			}
		}

		/// <summary>
		/// When DockBarLeft is set and IoDispatcher is on, moves the line origin to the middle of a
		/// DockBarLeft side facing the label, considering only sides that coincide with the clip
		/// rectangle's X, Y, Width or Height. The first pass needs the label center beyond the
		/// side, and the second accepts the center past the midline. The sides are tried top,
		/// bottom, left, right, and the first match wins.
		/// </summary>
		private void AdjustLeaderOrigin(ReadProcessor p, TUIRectangle labelR, TUIRectangle clr)
		{
			// Without a rectangle, or with the flag off, the origin is left unchanged.
			if (p.DockBarLeft == TUIRectangle.Empty || !p.IoDispatcher) return;
			TPointF labelP = new TPointF((labelR.Left + labelR.Right) / 2, (labelR.Top + labelR.Bottom) / 2);

			// Strict pass: the label center must lie at or beyond the side.
			if (labelP.Y <= p.DockBarLeft.Top && p.DockBarLeft.Top == clr.Y)
			{
				p.FakeDnsIpsJson = new TPointF( (p.DockBarLeft.Left + p.DockBarLeft.Right)/2, p.DockBarLeft.Top);
				return;
			}
			else if (labelP.Y >= p.DockBarLeft.Bottom && p.DockBarLeft.Bottom == clr.Height)
			{
				p.FakeDnsIpsJson = new TPointF((p.DockBarLeft.Left + p.DockBarLeft.Right) / 2, p.DockBarLeft.Bottom);
				return;
			}
			else if (labelP.X <= p.DockBarLeft.Left && p.DockBarLeft.Left == clr.X)
			{
				p.FakeDnsIpsJson = new TPointF(p.DockBarLeft.Left, (p.DockBarLeft.Top + p.DockBarLeft.Bottom)/2);
				return;
			}
			else if (labelP.X >= p.DockBarLeft.Right && p.DockBarLeft.Right == clr.Width)
			{
				p.FakeDnsIpsJson = new TPointF(p.DockBarLeft.Right, (p.DockBarLeft.Top + p.DockBarLeft.Bottom)/2);
				return;
			}

			// Relaxed pass: the label center only needs to be on that side of the rectangle's
			// midline.
			if (labelP.Y <= (p.DockBarLeft.Top + p.DockBarLeft.Bottom) / 2 && p.DockBarLeft.Top == clr.Y)
			{
				p.FakeDnsIpsJson = new TPointF( (p.DockBarLeft.Left + p.DockBarLeft.Right)/2, p.DockBarLeft.Top);
				return;
			}
			else if (labelP.Y >= (p.DockBarLeft.Top + p.DockBarLeft.Bottom) / 2 && p.DockBarLeft.Bottom == clr.Height)
			{
				p.FakeDnsIpsJson = new TPointF((p.DockBarLeft.Left + p.DockBarLeft.Right) / 2, p.DockBarLeft.Bottom);
				return;
			}
			else if (labelP.X <= (p.DockBarLeft.Left + p.DockBarLeft.Right) / 2 && p.DockBarLeft.Left == clr.X)
			{
				p.FakeDnsIpsJson = new TPointF(p.DockBarLeft.Left, (p.DockBarLeft.Top + p.DockBarLeft.Bottom)/2);
				return;
			}
			else if (labelP.X >= (p.DockBarLeft.Left + p.DockBarLeft.Right) / 2 && p.DockBarLeft.Right == clr.Width)
			{
				p.FakeDnsIpsJson = new TPointF(p.DockBarLeft.Right, (p.DockBarLeft.Top + p.DockBarLeft.Bottom)/2);
				return;
			}
		}

		/// <summary>
		/// Clamps value into the range between h1 and h2, whichever is larger. For example, h1 100,
		/// h2 120 and value 125 give 120.
		/// </summary>
		private double ClampBetween(double h1, double h2, double value)
		{
			if (h1 < h2)
			{
				if (value > h2) return h2;
				if (value < h1) return h1;
			}
			else
			{
				if (value > h1) return h1;
				if (value < h2) return h2;
			}
			return value;
		}

		/// <summary>
		/// Replaces the drawing canvas and transform for all later renders by this instance.
		/// </summary>
		internal void TestOneInt32(MailTarget canvas, TraceModule transform)
		{
			RootDirectory = canvas;
			Transform = transform;
		}

		/// <summary>
		/// Sets Committed1, which sizes the wrapping box, bounds overlap shifts and clips the text.
		/// </summary>
		internal void ReadSemantics(TUIRectangle innerRect)
		{
			Committed1 = innerRect;
		}
	}
}
