/*
 * Builds the text of a data label. ReadXmlString dispatches on the label's data type. Manual
 * labels join their stored values, expanding field placeholders in drawing text; series-info
 * labels join series name, category, value and percent with a separator. A part helper returns
 * false when FormatValue returns null, and ReadXmlString then returns null so the label is not
 * drawn. FormatValue handles empty cells and errors by PlotEmptyCells and chart type.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Text;

namespace FlexCel.Render
{
    internal partial class MongoIdentity: MasterWithList
    {
		/// <summary>
		/// Returns the text of a label
		/// </summary>
		/// <param name="label"></param>
		/// <param name="seriesLabel">May be null</param>
		/// <param name="series"></param>
		/// <param name="chartOptionsIndex"></param>
		/// <param name="point"></param>
		/// <param name="percentValue"></param>
		/// <param name="labelColor"></param>
		/// <returns>null if the label is not to be displayed.
		/// returns an empty string instead of null if the label is to be displayed, but is empty in Excel. </returns>
		internal TRichString ReadXmlString(TDataLabel label, TDataLabel seriesLabel, int series, int chartOptionsIndex, int point, double percentValue, out TUIColor labelColor)
		{
			// Stays empty unless value formatting, or a VALUE field in manual text, supplies a
			// colour.
			labelColor = TUIColor.Empty;

			// Bar is used when options are missing or the index is past the end; FormatValue
			// treats Bar specially for #N/A.
			TChartType chartType = TChartType.Bar;
			if (SystemLogger != null && chartOptionsIndex < SystemLogger.Length)
				chartType = SystemLogger[chartOptionsIndex].ChartType;

			TLabelDataValue dataType = label.LabelOptions.DataType;
			switch (dataType)
			{
				case TLabelDataValue.Manual:
				{
					object[] values = label.LabelValues;
					return GetManualText(values, label.NumberFormat, chartType, series, label, point, seriesLabel, percentValue, out labelColor);
				}
				case TLabelDataValue.SeriesInfo:
				{
					// A title link formats the series title with an empty format. A bad series or
					// a null title reaches the break and returns null.
					if (label.LinkedTo == TLinkOption.ChartTitle)
					{
						object value = null;
						if (series >= 0 && series < Resource3.Length) value = Resource3[series].TitleValue;
						if (value != null)
						{
							string format = string.Empty;
							return FormatValue(value, format, chartType);
						}
					}
					else
					{
						TRichString separator = new TRichString("; ");
						if (label.LabelOptions.Separator != null)
							separator = new TRichString(label.LabelOptions.Separator);

						TRichString result = null;
						// The first part creates the result and each later part is preceded by the
						// separator. A failing part makes the whole label null.
						if (label.LabelOptions.ShowSeriesName)
						{
							if (result == null)
								result = new TRichString();
							else
								result += separator;

							TRichString seriesName;
							if (!GetSeriesNameText(series, chartType, out seriesName))
								return null;

							if (seriesName != null)
								result += seriesName;
						}

						if (label.LabelOptions.ShowCategories)
						{
							if (result == null)
								result = new TRichString();
							else
								result += separator;

							TRichString category;
							if (!GetCategoryText(label, series, point, chartType, out category))
								return null;

							if (category != null)
								result += category;
						}

						bool showValues = label.LabelOptions.ShowValues;
						// The value helper also runs when only percents show and the percent is 0.
						// A value FormatValue rejects then hides the label; with showValues false
						// it only yields empty text, which is not appended.
						if (showValues || (label.LabelOptions.ShowPercents && percentValue == 0))
						{
							if (showValues)
							{
								if (result == null)
									result = new TRichString();
								else
									result += separator;
							}
							TRichString valueText;
							if (!GetValueText(label, seriesLabel, series, point, chartType, showValues, out valueText, out labelColor))
								return null;

							if (showValues && valueText != null)
								result += valueText;
						}

						if (label.LabelOptions.ShowPercents)
						{
							if (result == null)
								result = new TRichString();
							else
							{
								// Categories with percents but no values use a line break, for
								// example "East" then "25%".
								if (label.LabelOptions.ShowCategories && !label.LabelOptions.ShowValues)
									result += new TRichString("\n");
								else
									result += separator;
							}

							TRichString percentText;
							if (!GetPercentText(label, percentValue, chartType, out percentText))
								return null;

							if (percentText != null)
								result += percentText;
						}

						return result;
					}


					break;
				}
			}

			// Data types other than Manual and SeriesInfo give no label.
			return null;
 		}

		private bool GetPercentText(TDataLabel label, double percentValue, TChartType chartType, out TRichString result)
		{
			result = null;
            // An empty label format becomes "0%", so 0.25 reads "25%".
            string format = MyClass.GetIdentifier(label.NumberFormat, null, null, _formatOption);
			if (format == null || format.Length == 0)
				format = "0%";

			result = FormatValue(percentValue, format, chartType);
			if (result == null)
				return false;

			return true;
		}

		/// <summary>
		/// An out-of-range series or point returns true with null text, so nothing is added and the
		/// label is kept. The format is the label's own, else the series label's, with the point's
		/// data format passed as a fallback. Showing percents leaves the format null.
		/// </summary>
		private bool GetValueText(TDataLabel label, TDataLabel seriesLabel, int series, int point, TChartType chartType, bool showValues, out TRichString result, out TUIColor color)
		{
			color = TUIColor.Empty;
			result = null;
			if (series >= 0 && series < Resource3.Length)
			{
				object[] values = _dataValues != null? _dataValues[series] : Resource3[series].DataValues;
				if (values != null && point >= 0 && point < values.Length)
				{
					string dataFormat = null;
					string[] dataFormats = Resource3[series].DataFormats;
					if (dataFormats != null && point >= 0 && point < dataFormats.Length)
						dataFormat = dataFormats[point];

					string formatId = seriesLabel == null ? "" : seriesLabel.NumberFormat;
					string numberFormat = String.IsNullOrEmpty(label.NumberFormat) ? formatId : label.NumberFormat;
					string format = null;
					if (!label.LabelOptions.ShowPercents)
						format = MyClass.GetIdentifier(numberFormat, dataFormat, null, _formatOption);

					result = FormatValue(values[point], format, chartType, out color);
					if (result == null)
						return false;

					if (!showValues)
						result = (TRichString)"";
				}
			}
            return true;
		}

		/// <summary>
		/// With a categories array, a point outside its rows gives no text but still succeeds.
		/// Without an array, LineStart.DoCallback supplies a default category from the point index.
		/// </summary>
		private bool GetCategoryText(TDataLabel label, int series, int point, TChartType chartType, out TRichString result)
		{
			result = null;
			if (series >= 0 && series < Resource3.Length)
			{
				object[,] categories = Resource3[series].CategoriesValuesArray;
                object category = null;

				if (categories != null)
				{
					if (point >= 0 && point < categories.GetLength(0))
						category = GetMultiLevelCategory(categories, Resource3[series].CategoriesFormatsArray, point); 
				}
				else
				{
					string defaultCategory;
					TUIColor color = TUIColor.Empty;
					LineStart.DoCallback(null, point, -1, " ", 1, out color, out defaultCategory);
					category = defaultCategory;
				}

				if (category != null)
				{
					string categoryFormat = null;
					string[] categoryFormats = Resource3[series].CategoriesFormats;
					if (categoryFormats != null && point >= 0 && point < categoryFormats.Length)
						categoryFormat = categoryFormats[point];

					string format = null;
					if (!label.LabelOptions.ShowPercents)
						format = MyClass.GetIdentifier(label.NumberFormat, categoryFormat, null, _formatOption);

					result = FormatValue(category, format, chartType);
					if (result == null)
						return false;
				}
			}
            return true;
		}

		/// <summary>
		/// Levels are read in column order and joined by single spaces, so "East" and "North" give
		/// "East North". A level without a format uses "".
		/// </summary>
		private string GetMultiLevelCategory(object[,] categories, string[,] formats, int point)
		{
			StringBuilder result = new StringBuilder();
			for (int level = 0; level < categories.GetLength(1); level++) 
			{
				if (result.Length > 0)
					result.Append(' ');

				var color = TUIColor.Empty;
				string format = "";
				if (formats != null && point < formats.GetLength(0) && level < formats.GetLength(1))
					format = formats[point, level];

				result.Append(Native32.LastSearch2(TFlxNumberFormat.FormatValue(categories[point, level], format, ref color, ListenPrefixes, false)));
			}

			return result.ToString();
		}
		
		private bool GetSeriesNameText(int series, TChartType chartType, out TRichString result)
		{
			result = null;
			object seriesName = null;
			// The name comes from MockDataReader.GetFieldSetter using the series title and number.
			if (series >= 0 && series < Resource3.Length) seriesName = MockDataReader.GetFieldSetter(Resource3[series].TitleValue, Resource3[series].SeriesNumber);
			if (seriesName != null)
			{
				string format = MyClass.GetIdentifier(string.Empty, null, null, _formatOption);
				result = FormatValue(seriesName, format, chartType);

				if (result == null)
					return false;
			}
            return true;
        }

		/// <summary>
		/// Returns false when the table is missing, an index is out of range, or the entry is null
		/// or empty; the field callback then substitutes "".
		/// </summary>
		private bool GetCellRangeText(int series, int point, out TRichString result)
		{
			if (_cellRangeLabels == null)
			{
				result = null;
				return false;
			}


			if (series < 0 || series >= _cellRangeLabels.Length || _cellRangeLabels[series] == null || point < 0 || point >= _cellRangeLabels[series].Length)
			{
				result = null;
				return false;
			}

			result = _cellRangeLabels[series][point];

			return result != null && !result.IsEmpty;
		}

		/// <summary>
		/// Joins the non-empty values with single spaces. Rich text is used as is, drawing text has
		/// its fields expanded, and anything else is formatted with numberFormat. A null or empty
		/// array returns null, so the label is hidden.
		/// </summary>
		private TRichString GetManualText(object[] values, string numberFormat, TChartType chartType, int series, TDataLabel label, int point, TDataLabel seriesLabel, double percentValue, out TUIColor labelColor)
		{
			TUIColor fontColor = TUIColor.Empty;
			// Holds the result offsets where drawing text without any fill begins, so those runs
			// can later take the VALUE colour.
			HashSet<int> pointWithNoColor = new HashSet<int>();

			if (values == null || values.Length == 0)
			{
				labelColor = fontColor;
				return null;
			}

			TRichString result = (TRichString)"";
			for (int i = 0; i < values.Length; i++)
			{
				TRichString richValue = values[i] as TRichString;
				if (richValue != null)
				{
					if (richValue.IsEmpty) 
						continue;
					if (result.Length > 0)
						result += (TRichString)" ";

					result += richValue;
				}
				else
				{
					TDrawingRichString drawingValue = values[i] as TDrawingRichString;
					if (drawingValue != null)
					{
						if (drawingValue.IsEmpty) 
							continue;
						if (result.Length > 0)
							result += (TRichString)" ";

						TShapeFont shapeFont = null;
						TFlxFont baseFont = label.TextOptions.Font == null ? SnException.DefaultLabelFont.Font : label.TextOptions.Font.Font;

						if (drawingValue.ParagraphCount > 0)
							if (drawingValue.Paragraph(0).Properties.DefaultTextRunProperties.Fill == null)
								if (drawingValue.Paragraph(0).TextRunCount == 0 || drawingValue.Paragraph(0).TextRun(0).TextProperties.Fill == null)
									pointWithNoColor.Add(result.Length);

						result += drawingValue.ToRichString(ListenPrefixes, shapeFont, baseFont, delegate(string field)
						{
							// An unknown field, or a lookup returning false, becomes empty text.
							switch (field)
							{
								case "CELLRANGE":
									TRichString cellRange;
									if (GetCellRangeText(series, point, out cellRange))
										return cellRange;
									break;
								case "SERIESNAME":
									TRichString seriesName;
									if (GetSeriesNameText(series, chartType, out seriesName))
										return seriesName;
									break;
								case "CATEGORYNAME":
									TRichString categoryName;
									if (GetCategoryText(label, series, point, chartType, out categoryName))
										return categoryName;
									break;
								case "VALUE":
									TRichString valueText;
									bool showValues = label.LabelOptions.ShowValues;
									// This writes the captured fontColor, so a VALUE field's
									// number format colour reaches the label.
									if (GetValueText(label, seriesLabel, series, point, chartType, showValues, out valueText, out fontColor))
										return valueText;
									break;
								case "PERCENTAGE":
									TRichString percentText;
									if (GetPercentText(label, percentValue, chartType, out percentText))
										return percentText;
									break;
							}

							return (TRichString)"";
						});
					}
					else
					{
						// Null values, and values FormatValue rejects, are skipped without hiding
						// the label.
						if (values[i] != null)
						{
							TRichString formatted = FormatValue(values[i], numberFormat, chartType);
							if (formatted != null)
							{
								if (formatted.IsEmpty)
									continue;

								if (result.Length > 0)
									result += (TRichString)" ";

								result += formatted;
							}
						}
					}
				}
			}

			if (!fontColor.IsEmpty)
			{
				// Only runs that start at a recorded offset are recoloured; each gets a copy of
				// its font with the new colour added to the workbook.
				for (int run = 0; run < result.RTFRunCount; run++)
				{
					if (pointWithNoColor.Contains(result.RTFRun(run).FirstChar))
					{
                        TFlxFont runFont = ListenPrefixes.GetFont(result.RTFRun(run).FontIndex);
						runFont.Color = fontColor;
						result.SetRTFRun(ListenPrefixes, run, new TRTFRun(result.RTFRun(run).FirstChar, ListenPrefixes.AddFont(runFont)));
					}
				}
			}

			labelColor = fontColor;
            return result;
		}

		private TRichString FormatValue(object value, string format, TChartType chartType)
		{
			TUIColor color;
			return FormatValue(value, format, chartType, out color);
		}

		/// <summary>
		/// A null value is hidden under NotPlotted and shown as 0 under Zero; other settings format
		/// the null itself. #N/A is hidden except in Bar charts, where it is formatted as is; other
		/// errors show as 0. The colour comes from the number format.
		/// </summary>
		private TRichString FormatValue(object value, string format, TChartType chartType, out TUIColor color)
		{
			color = TUIColor.Empty;

            bool isBar = chartType == TChartType.Bar;

			if (value == null)
			{
				switch (SnException.PlotEmptyCells)
				{
					case TPlotEmptyCells.NotPlotted:
						return null;
					case TPlotEmptyCells.Zero:
						return TFlxNumberFormat.FormatValue(0, format, ref color, ListenPrefixes, false);
				}
			}

			if (value is TFlxFormulaErrorValue)
			{
				if ((TFlxFormulaErrorValue)value == TFlxFormulaErrorValue.ErrNA)
				{
					if (!isBar)
						return null;
				}
				else
					return TFlxNumberFormat.FormatValue(0, format, ref color, ListenPrefixes, false);
			}

			return TFlxNumberFormat.FormatValue(value, format, ref color, ListenPrefixes, false);
		}
	}
}
