/*
 * Lays out and draws a chart legend. CancelAll places the legend rectangle inside StateFocused,
 * builds the list of entries to show and works out how many entries fit on one row; PutContentType
 * then draws the frame and the entries in a grid. Entries are one per data point of the first
 * series when every series is a pie using options index 0, and one per series otherwise. CancelAll
 * must run before PutContentType, because drawing reads the rectangle, entry list, row count, unit
 * size and the splitByPoints and hasLineItems flags that it stores.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
#region ExpandNodes
	/// <summary>
	/// One legend entry: label k and index ix, which is a point index in the first series when
	/// splitting by points and a series position otherwise.
	/// </summary>
	internal class ReturnOrigin
	{
		internal string k;
		internal int ix;
		internal ReturnOrigin(string k, int ix)
		{
			this.k = k;
			this.ix = ix;
		}
	}

	/// <summary>
	/// Legend entries in the order they are drawn, left to right and then row by row.
	/// </summary>
	internal class PersonForJson: List<ReturnOrigin>{}
#endregion

	internal class PaymentItem : IconCache
	{
		#region ExpandNodes

		/// <summary>
		/// Marker space as a multiple of the width of "a": 4.5 when any line item exists, since
		/// line markers span 0.5 to 3.5 units; 2.5 for plain swatches.
		/// </summary>
		const double RatioTextExtents = 4.5;
		const double RatioLabelSize = 2.5;
		TChartLegend fLegend;
		ChartSeries[] fSeries;
		PersonForJson legendItemsToPaint;
		TUIRectangle legendRectangle;
		bool hasLineItems;
		int itemsPerLine;
		TUISize hintButtonSize;
		bool splitByPoints;
		#endregion

		internal PaymentItem(WackyPerson ownerPage, ExcelFile xls, TypedArraySeq recalcList, ExcelChart chart, TUIRectangle chartArea, TUIRectangle clipBounds
			, ChartSeries[] series, ParseMode parseMode, double screenDpi, TChartOptions[] chartOptions)
			: base(ownerPage, xls, recalcList, chart, chartArea, clipBounds, parseMode, screenDpi, chartOptions)
		{
			this.fLegend = DateOnly.GetChartLegend();
			this.fSeries = series;
		}

		/// <summary>
		/// Sets up inputs for the element
		/// </summary>
		internal TUIRectangle CancelAll()
		{
			if (fLegend == null)
			{
				return HttpService;
			}

			// Legend coordinates are in 1/4000 of StateFocused; for example X = 2000 on a width of
			// 400 puts the left edge 200 units in.
			legendRectangle = new TUIRectangle(StateFocused.Left + StateFocused.Width * fLegend.X / 4000d, StateFocused.Top + StateFocused.Height * fLegend.Y / 4000d, StateFocused.Width * fLegend.Width / 4000d, StateFocused.Height * fLegend.Height / 4000d);
			legendItemsToPaint = GetLegendItemsToPaint(SqlDbType);
			CalcItemsPerLine();
			return HttpService;
		}

		bool IsLegendItemDeleted(int series, int point)
		{
			// A series that is out of range or has no data values counts as deleted, so it gets no
			// entry.
			if (series < 0 || series >= fSeries.Length || fSeries[series].DataValues == null) return true;
			// Point -1 selects the series-level legend options rather than those of a single
			// point.
			return fSeries[series].LegendOptions[point] != null && fSeries[series].LegendOptions[point].EntryDeleted;
		}

		static bool IsDataPointChart(TChartType chartType)
		{
			return chartType == TChartType.Line || chartType == TChartType.Scatter;
		}

		bool HasVaryColors(TChartOptions aChartOptions, int series)
		{
			using (TUIPen pen = GetSeriesPen(series, aChartOptions, false))
			{
				return pen != null;
			}
		}

		PersonForJson GetLegendItemsToPaint(TChartOptions[] chartOptions)
		{
			// Starts true and is cleared by any series that is not a pie or uses an options index
			// above 0; with no series it stays true and the list comes out empty.
			splitByPoints = true;
			hasLineItems = false;

			for (int i = 0; i < fSeries.Length; i++)
			{
				int ct = fSeries[i].ChartOptionsIndex;

				if (chartOptions[ct].ChartType != TChartType.Pie)
					splitByPoints = false;

				if (ct > 0)
					splitByPoints = false;

				// Line items exist only if some non-deleted line or scatter series yields a series
				// pen; this widens every marker.
				if (IsDataPointChart(chartOptions[ct].ChartType) && !IsLegendItemDeleted(i, -1))
					if (HasVaryColors(chartOptions[ct], i))
						hasLineItems = true;
			}

			PersonForJson result;
			if (splitByPoints)
			{
				result = new PersonForJson();
				if (fSeries.Length > 0 && fSeries[0].DataValues != null)
				{
					for (int p = 0; p < fSeries[0].DataValues.Length; p++)
					{
						if (IsLegendItemDeleted(0, p)) continue;
						// Without categories the labels are 1, 2, 3 and so on; points past the end
						// of the categories array get no entry.
						if (fSeries[0].CategoriesValues == null)
							result.Add(new ReturnOrigin((p + 1).ToString(CultureInfo.CurrentCulture), p));
						else if (p < fSeries[0].CategoriesValues.Length)
							result.Add(new ReturnOrigin(MockSocket.WithTypeName(fSeries[0].CategoriesValues[p]), p));
					}
				}
				return result;
			}



			result = new PersonForJson();
			for (int i = 0; i < fSeries.Length; i++)
			{
				int ii = i;
				if (IsLegendItemDeleted(ii, -1)) continue;
				// The stored index is the series position, which DrawMarker and the legend-options
				// lookup use directly.
				result.Add(new ReturnOrigin(AppendHeaders(fSeries[ii].TitleValue, fSeries[ii].SeriesNumber), i));
			}

			return result;
		}

		internal static string AppendHeaders(object seriesText, int seriesNumber)
		{
			// A null title gives the localized series text followed by seriesNumber + 1, so series
			// number 2 reads as series 3.
			if (seriesText == null) return FlxMessages.GetString(FlxMessage.TxtSeries) + (seriesNumber + 1).ToString(CultureInfo.CurrentCulture);
			return MockSocket.WithTypeName(seriesText);
		}

		private void CalcItemsPerLine()
		{
			// The result is the smallest per-item fit, floor(width / (text + marker)), capped at
			// the entry count and never below 1; width 300, text 50 and marker 25 give 4.
			itemsPerLine = legendItemsToPaint.Count;
			TUIFont legendFont = GetLegendFont();
			// The size of "a" in the legend font is the unit for marker size and marker spacing.
			hintButtonSize = Users.VisitDocument("a", legendFont);
			double markerWidth;
			if (hasLineItems)
				markerWidth = hintButtonSize.Width * RatioTextExtents;
			else
				markerWidth = hintButtonSize.Width * RatioLabelSize;

			for (int i = 0; i < legendItemsToPaint.Count; i++)
			{
				TUISize textSize = Users.CheckFloat(legendItemsToPaint[i].k, legendFont);
				if (textSize.Width + markerWidth > 0)
				{
					int fitting = (int)(legendRectangle.Width / (textSize.Width + markerWidth));
					if (fitting < 1) fitting = 1;
					if (fitting < itemsPerLine) itemsPerLine = fitting;
				}
				// Once one per row is reached no item can lower it further, so the scan ends.
				if (itemsPerLine <= 1) return;
			}
		}

		private TUIFont GetLegendFont()
		{
			TUIFont result;
			if (fLegend.TextOptions != null && fLegend.TextOptions.Font != null)
				result = CurrentToken.GetFullName(fLegend.TextOptions.Font.Font, ExternAliases);
			else
				result = CurrentToken.GetFullName(DateOnly.DefaultFont.Font, ExternAliases);

			return result;
		}

		/// <summary>
		/// Draws the legend box and its items.
		/// </summary>
		internal void PutContentType()
		{
			if (fLegend == null) return;
			FlipVertical();
			// The frame is drawn even when there are no entries.
			if (legendItemsToPaint.Count <= 0) return;
			GetConvention(CurrentToken);
		}

		/// <summary>
		/// Draws the legend box.
		/// </summary>
		internal void FlipVertical()
		{
			using (TUIPen boxPen = SomeValue.MemberFullName(fLegend.Frame, Colors.Black))
			using (TUIBrush boxBrush = WackyPerson.SendHelpPage(Users, BrushSize, legendRectangle, fLegend.Frame, Colors.White))
			{
				Users.FixupElement(boxPen, boxBrush, legendRectangle.X, legendRectangle.Y, legendRectangle.Width, legendRectangle.Height);
			}
		}

		/// <summary>
		/// Draws the Items in the legend.
		/// </summary>
		internal void GetConvention(ParseMode parseMode)
		{
			if (legendItemsToPaint == null) return;
			// Guards the divisions by itemsPerLine below.
			if (itemsPerLine < 1) return;
			if (legendItemsToPaint.Count <= 0) return;

			TUIFont commonFont = GetLegendFont();
			TUIColor commonTextColor = Colors.Black;
			if (fLegend.TextOptions != null && fLegend.TextOptions.TextColor != null) commonTextColor = fLegend.TextOptions.TextColor.FgColor;

			double itemWidth = legendRectangle.Width / itemsPerLine;

			// Rows by ceiling division; 7 items at 3 per row give (7 - 1) / 3 + 1 = 3 rows.
			int vertItems = (legendItemsToPaint.Count - 1) / itemsPerLine + 1;
			double itemHeight = legendRectangle.Height / vertItems;

			int row = 0;
			int h = 0;
			double markerWidth = this.hasLineItems ? hintButtonSize.Width * RatioTextExtents : hintButtonSize.Width * RatioLabelSize;

			// If the marker fills the whole cell there is no room left for text, so no entry is
			// drawn.
			if (itemWidth <= markerWidth) return;

			for (int i = 0; i < legendItemsToPaint.Count; i++)
			{
				if (legendItemsToPaint[i].k != null)
				{
					EventNumber wi = new EventNumber();
					MockBuilder textBuilder = new MockBuilder();
					TUISize textExtent;
					// Wraps the label to the cell width minus the marker and fills wi with the
					// resulting lines and their heights.
					ExplainRequest.GetBlobStorage(Users, parseMode, ExternAliases, new TRichString(legendItemsToPaint[i].k), commonFont, itemWidth - markerWidth, wi, out textExtent, false, textBuilder, null);
				
					if (wi.Count > 0)
					{

						// Centers the text block vertically within its cell, clamped at 0 when the
						// text is taller than the cell.
						double v = (legendRectangle.Height / vertItems - textExtent.Height) / 2;
						if (v < 0) v = 0;
						// The marker starts half a unit into the cell and is aligned vertically
						// with the first text line.
						DrawMarker(legendRectangle.X + hintButtonSize.Width / 2f + itemWidth * h, legendRectangle.Y + v + itemHeight * row + (wi[0].OriginalBounds - hintButtonSize.Width) / 2, hintButtonSize.Width, legendItemsToPaint[i].ix);

						TLegendEntryOptions opt = null;
						// Point entries read options by point index in the first series; series
						// entries read the series-level options at -1.
						if (splitByPoints)
							opt = fSeries[0].LegendOptions[legendItemsToPaint[i].ix];
						else
							opt = fSeries[legendItemsToPaint[i].ix].LegendOptions[-1];

						using (TUIBrush textBrush = CreateTextBrush(commonTextColor, opt))
						{
							TUIFont textFont = CalculateLegendFont(commonFont, opt);
							double yCoord = 0;
							for (int w = 0; w < wi.Count; w++)
							{
								yCoord += wi[w].OriginalBounds;
								// When the accumulated height passes the cell height, this line is
								// drawn clipped to the cell, the clip is undone and wrapping
								// stops.
								if (yCoord > itemHeight)
								{
									Users.AssertMapCore();
									Users.YahooFinance(new TUIRectangle(legendRectangle.X + h * itemWidth, legendRectangle.Y + row * itemHeight, itemWidth,
											itemHeight));
								}

								Users.AppendCSS(MockSocket.WithTypeName(wi[w].CSharpLegacy), textFont, textBrush, legendRectangle.X + markerWidth + itemWidth * h, legendRectangle.Y + v + yCoord + itemHeight * row,
									TFlxReadingOrder.Context);

								if (yCoord > itemHeight)
								{
									Users.TypeChar();
									break;
								}
							}
						}
					}
				}
				// The grid position advances even for null labels, so later entries keep their
				// place.
				h++;
				if (h >= itemsPerLine)
				{
					h = 0;
					row++;
				}
			}
		}

		private TUIFont CalculateLegendFont(TUIFont legendFont, TLegendEntryOptions legendEntryOptions)
		{
			if (legendEntryOptions ==null || legendEntryOptions.TextFormat == null || legendEntryOptions.TextFormat.Font == null) return legendFont;

			TFlxChartFont entryFont = legendEntryOptions.TextFormat.Font;
			return CurrentToken.GetFullName(entryFont.Font, ExternAliases);

		}

		private void DrawMarker(double x, double y, double size, int i)
		{
			// When splitting by points every marker uses the chart type of the first series.
			int serieIx = splitByPoints ? 0 : i;
			int chartIndex = fSeries[serieIx].ChartOptionsIndex;
			if (IsDataPointChart(SqlDbType[chartIndex].ChartType))
				DrawDataPoint(x, y, size, i, SqlDbType[chartIndex]);
			else
				DrawPattern(x, y, size, i, SqlDbType[chartIndex]);
		}

		private void DrawDataPoint(double x, double y, double size, int i, TChartOptions aChartOptions)
		{
			using (TUIPen pen = GetSeriesPen(i, aChartOptions, false))
			{
				// A horizontal line through the marker center, from 0.5 to 3.5 units across.
				Users.ShouldBeFalse(pen, x + size * 0.5, y + size / 2, x + size * 3.5, y + size / 2);
				if (!splitByPoints)
				{
					TUIPen myPen = null;
					TUIBrush myBrush = null;
					double serLine;
					TChartMarkerType serMarkType;
					// The marker symbol is centered at 2 units when line items exist, in the
					// middle of the line; otherwise it is at 1 unit.
					double markerOffset = hasLineItems ? 2 : 1;

					try
					{
						TUISize serMarkSize;
						SomeValue.SetMetadata(fSeries[i], aChartOptions.SeriesOptions, out myPen, out myBrush, out serLine, out serMarkType, out serMarkSize);

						serMarkSize.Width = size; //show all markers with the same size
						serMarkSize.Height = size;

						WackyPerson.VerifyMatches(new ActionCall(Users, TUIRectangle.Empty, StateFocused), new TPointF(x + size * markerOffset, y + size / 2), size * 20, serMarkType, serMarkSize, myPen, myBrush, null, null, ExternAliases);
					}
					finally
					{
						if (myPen != null) myPen.Dispose();
						if (myBrush != null) myBrush.Dispose();
					}
				}
			}
		}

		private TUIPen GetSeriesPen(int i, TChartOptions aChartOptions, bool isBorder)
		{
			int serIndex = i;
			ChartSeriesOptions sOpt = null;
			int serNum = i;

			// Point entries take that point's options from the first series and pass the point
			// index as the series number.
			if (splitByPoints)
			{
				serIndex = 0;
				sOpt = fSeries[0].Options[i];
			}
			else
				serNum = fSeries[serIndex].SeriesNumber;


			return SomeValue.FileEscape(aChartOptions, aChartOptions.SeriesOptions, fSeries[serIndex].Options[-1], sOpt, serNum, isBorder);
		}

		private TUIBrush GetSeriesBrush(int i, TChartOptions aChartOptions, TUIRectangle serMarkRect)
		{
			int serIndex = i;
			ChartSeriesOptions sOpt = null;
			int serNum = i;

			if (splitByPoints)
			{
				serIndex = 0;
				sOpt = fSeries[0].Options[i];
			}
			else
				serNum = fSeries[serIndex].SeriesNumber;

			return WackyPerson.ShowMember(Users, BrushSize, serMarkRect, aChartOptions, aChartOptions.SeriesOptions, fSeries[serIndex].Options[-1], sOpt, serNum);
		}


		static TUIBrush CreateTextBrush(TUIColor commonTextColor, TLegendEntryOptions commonTextFormat)
		{
			if (commonTextFormat == null || commonTextFormat.TextFormat == null || commonTextFormat.TextFormat.TextColor == null)
				return TUISolidBrush.Create(commonTextColor);

			// A text color with pattern None yields no brush.
			if (commonTextFormat.TextFormat.TextColor.Pattern == TChartPatternStyle.None) return null;

			return TUISolidBrush.Create(commonTextFormat.TextFormat.TextColor.FgColor);
		}

		private void DrawPattern(double x, double y, double size, int i, TChartOptions aChartOptions)
		{
			using (TUIPen pen = GetSeriesPen(i, aChartOptions, true))
			{
				// Swatches stretch to 3 units when line items exist, matching the width of the
				// line markers.
				double patternWidth = hasLineItems ? size * 3 : size;
				TUIRectangle patternRect = new TUIRectangle(x + size * 0.5, y, patternWidth, size);
				using (TUIBrush brush = GetSeriesBrush(i, aChartOptions, patternRect))
				{
					Users.FixupElement(pen, brush, patternRect.X, patternRect.Y, patternRect.Width, patternRect.Height);
				}
			}
		}
	}
}
