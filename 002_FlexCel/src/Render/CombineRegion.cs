/*
 * Lays out and draws a chart legend, plus a few small helper types used by chart rendering.
 * GetStream must run first: it places the legend rectangle inside FirstEventId, builds the entry
 * list and works out how many entries fit on one row (nlines). PrintByteArray then draws the frame
 * and walks the entries in a grid, drawing a marker and wrapped text for each. Entries come from
 * the chart's points when there is a single pie series on the first options group, and from the
 * series otherwise. The helper classes are a disposable marker holder, a dictionary that tracks
 * its largest key, a list wrapper and an index/value pair ordered by value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;

using FlexCel.Core;
using FlexCel.Render;
using System.Drawing.Text;

namespace FlexCel.Render
{
	#region InternalClasses
	/// <summary>
	/// Draws the chart legend.
	/// </summary>
	internal class PopOperation : ChromedEnpoint
	{
		/// <summary>
		/// Marker area width, in multiples of the width of "a", reserved before the text when any
		/// line-style entry shows a marker.
		/// </summary>
		private const double SpinButton=4.5;
		/// <summary>
		/// Marker area width, in multiples of the width of "a", used when no line-style entry shows
		/// a marker.
		/// </summary>
		private const double StartOffset=2.5;

		private TChartLegend legend;
		private ChartSeries[] series1;
		private LogManager legendItems;
		private TUIRectangle legendRect;
		private bool useMarkers;
		private int nlines;
		private TUISize realLegendItemSize;
		private bool oneSeriesPerPoint;

		#region Overrides
		internal PopOperation(TimeOutState printer, ExcelFile xls, CommandRunner g, ExcelChart chart, TUIRectangle renderBounds, TUIRectangle drawBounds, ChartSeries[] series, PostalCode stash, double xPos, TChartOptions[] allOptions) 
			:base(printer, xls, g, chart, renderBounds, drawBounds, stash, xPos, allOptions)
		{
			legend = DbPathJson.GetChartLegend();
			series1 = series;
		}

		/// <summary>
		/// Gets the drawn bounds.
		/// </summary>
		internal TUIRectangle GetStream()
		{
			if (legend == null) return InputType;
			// Legend coordinates are in 1/4000ths of FirstEventId. For example, X=1000 on a
			// 400-wide area gives a left offset of 100.
			legendRect = new TUIRectangle(FirstEventId.Left + FirstEventId.Width * legend.X / 4000d,
				FirstEventId.Top + FirstEventId.Height * legend.Y / 4000d,
				FirstEventId.Width * legend.Width / 4000d, 
				FirstEventId.Height * legend.Height / 4000d);

			// Entries and row width are computed here so that PrintByteArray can rely on
			// legendItems, nlines and realLegendItemSize being set.
			legendItems = GetLegendItems(Rectangular);
			TChartLegendPos pl = legend.Placement;
			GetRealSize();
			return InputType;
		}

		private bool IsEntryDeleted(int i, int j)
		{
			// An index outside the series array, or a series with no data, counts as deleted.
			// Index -1 reads the series' own legend options, and a point index reads that point's
			// options.
			if (i < 0 || i >= series1.Length || series1[i].DataValues == null) return true;
			return series1[i].LegendOptions[j] != null && series1[i].LegendOptions[j].EntryDeleted;
		}

		private static bool IsLineChart(TChartType ct)
		{
			return ct == TChartType.Line || ct == TChartType.Scatter; 
		}

		private bool HasPen(TChartOptions co, int pt)
		{
			using (TUIPen p = GetPenForPoint(pt, co, false))
			{
				return p != null;
			}
		}

		private LogManager GetLegendItems(TChartOptions[] options)
		{
			// Starts true and is cleared by any series that is not a pie or that uses an options
			// group other than the first. With no series at all it stays true and yields an empty
			// list.
			oneSeriesPerPoint = true;
			useMarkers = false;

			for (int i = 0; i < series1.Length; i++)
			{
				int j = series1[i].ChartOptionsIndex;
				if(options[j].ChartType != TChartType.Pie) oneSeriesPerPoint = false;
				if(j > 0) oneSeriesPerPoint = false;

				// A single line or scatter series with a visible entry and a pen makes every entry
				// reserve the wider marker area.
				if(IsLineChart(options[j].ChartType) && !IsEntryDeleted(i, -1) && HasPen(options[j], i)) useMarkers =  true;
			}

			if (oneSeriesPerPoint)
			{
				LogManager ret = new LogManager();

				if (series1.Length > 0 && series1[0].DataValues != null)
				{
					for (int i = 0; i < series1[0].DataValues.Length; i++)
					{
						if (!IsEntryDeleted(0, i))
						{
                            // Without category values, points are labelled 1, 2, 3 and so on.
                            // Points beyond the end of the category array get no entry at all.
                            if (series1[0].CategoriesValues == null) ret.Add(new LogRecordType((i + 1).ToString(System.Globalization.CultureInfo.CurrentCulture), i));
							else if (i < series1[0].CategoriesValues.Length)
								ret.Add(new LogRecordType(SspiPackage.CompileFormat(series1[0].CategoriesValues[i]), i));
						}
					}
				}

				return ret;
			}
			else
			{
				LogManager ret = new LogManager();
				for (int i = 0; i < series1.Length; i++)
				{
					// The stored index is the series position in series1, which ConvertTypeIs and
					// PrintMarker use to find the series again.
					int j = i;
					if (!IsEntryDeleted(j, -1))
						ret.Add(new LogRecordType(FindWord3(series1[j].TitleValue, series1[j].SeriesNumber), i));
				}

				return ret;
			}
		}

		internal static string FindWord3(object titleValue, int seriesNumber)
		{
			// An untitled series is named with the localized series text plus its 1-based number.
			// For example, SeriesNumber 2 gives "...3".
			if (titleValue == null) return FlxMessages.GetString(FlxMessage.TxtSeries) + (seriesNumber + 1).ToString(System.Globalization.CultureInfo.CurrentCulture);
			else return SspiPackage.CompileFormat(titleValue);
		}

		private void GetRealSize()
		{
			nlines = legendItems.Count;
			TUIFont font = GetFont();
			realLegendItemSize = DocA2.CreateChildEnv("a", font);
			double realOuterSize;
			if (useMarkers) realOuterSize = realLegendItemSize.Width * SpinButton;
			else realOuterSize = realLegendItemSize.Width * StartOffset;

			for (int i = 0; i < legendItems.Count; i++)
			{
				TUISize maxLegendItemSize = DocA2.WarningEnable(legendItems[i].TypeOperand, font);
				if (maxLegendItemSize.Width + realOuterSize > 0.0)
				{
                    // Counts how many cells of this entry's width fit in the legend. For example,
                    // "a" is 6 wide, there are no markers (outer 15), the text is 45 wide and the
                    // legend is 200 wide: 200/60 gives 3. The smallest count over all entries
                    // wins, with a floor of 1.
                    int nlinestmp = (int)(legendRect.Width / (maxLegendItemSize.Width + realOuterSize));
					if (nlinestmp < 1) nlinestmp = 1;
					if (nlinestmp < nlines) nlines = nlinestmp;
				}

				// Once only one entry fits per row, no later entry can lower the count, so the
				// loop stops early.
				if (nlines <= 1) return;
			}
		}

		internal void PrintByteArray()
		{
			if (legend == null) return;
			GetCachePath();
			if (legendItems.Count > 0)
			{
				ConvertTypeIs(OpenFoldings);
			}
		}

		internal void GetCachePath()
		{
			using (TUIPen p = HTBOTTOM.PushBack(legend.Frame, Colors.Black))
				using (TUIBrush b = TimeOutState.ConvertToArray(DocA2, SeqRange1, legendRect, legend.Frame, Colors.White))
					DocA2.IocConstruct(p, b, legendRect.X, legendRect.Y, legendRect.Width, legendRect.Height);

		}

		internal void ConvertTypeIs(PostalCode workingPath)
		{
			if (legendItems == null) return;
			if (nlines < 1 || legendItems.Count <= 0) return;

			TUIFont font = GetFont();
			TUIColor fontColor = Colors.Black;
			if (legend.TextOptions != null && legend.TextOptions.TextColor != null) fontColor = legend.TextOptions.TextColor.FgColor;

			double realLegendDrawWidth = legendRect.Width / nlines;

			// Row count, rounded up. For example, 7 entries with 3 per row give 6/3+1 = 3 rows.
			int actualNlines = (legendItems.Count - 1)/nlines + 1;
			double realLegendDrawHeight = legendRect.Height / actualNlines;

			int xphoriz = 0;
			int ypvert = 0;
			double realOuterSize;
			if (useMarkers) realOuterSize = realLegendItemSize.Width * SpinButton;
			else realOuterSize = realLegendItemSize.Width * StartOffset;

			// If a cell cannot hold the marker area, nothing is drawn.
			if (realLegendDrawWidth <= realOuterSize) return;

			for (int i = 0; i < legendItems.Count; i++)
			{
				if (legendItems[i].TypeOperand != null)
				{
					SampleEnum richStrEnum = new SampleEnum();
					TextView tmptxt = new TextView();
					TUISize maxLegendTextSize;
					// Wraps the text into lines that fit the cell width left after the marker
					// area. The lines and their total size come back through richStrEnum and
					// maxLegendTextSize.
					ImportExpr.TestRelative(DocA2, workingPath, Correct, new TRichString(legendItems[i].TypeOperand), font, realLegendDrawWidth - realOuterSize, richStrEnum, out maxLegendTextSize, false, tmptxt, null);

					if (richStrEnum.Count > 0)
					{
						// Centers the wrapped text vertically in its cell, clamped to zero so that
						// tall text starts at the cell top.
						double maxVAlignOffset = (legendRect.Height / actualNlines - maxLegendTextSize.Height) / 2.0;
						if (maxVAlignOffset < 0.0) maxVAlignOffset = 0.0;
						// The marker is aligned with the first text line, centered on that line's
						// height.
						PrintMarker(legendRect.X + realLegendItemSize.Width / 2.0 + realLegendDrawWidth * xphoriz, legendRect.Y + maxVAlignOffset + realLegendDrawHeight * ypvert + (richStrEnum[0].HexFloatUpper - realLegendItemSize.Width) / 2, realLegendItemSize.Width, legendItems[i].Readonly);

						TLegendEntryOptions lo = null;
						if (oneSeriesPerPoint) lo = series1[0].LegendOptions[legendItems[i].Readonly];
						else lo = series1[legendItems[i].Readonly].LegendOptions[-1];

						using (TUIBrush sb = GetTextBrush(fontColor, lo))
						{
							TUIFont realLegendFont = GetEntryFont(font, lo);
							double fty = 0;
							for (int j = 0; j < richStrEnum.Count; j++)
							{
								fty += richStrEnum[j].HexFloatUpper;
								// The first line that overflows the cell is drawn clipped to the
								// cell, and the loop then stops, so no further lines are drawn.
								if (fty > realLegendDrawHeight)
								{
									DocA2.HandleWhere();
									DocA2.UpdateNotebook(new TUIRectangle(legendRect.X + xphoriz * realLegendDrawWidth, legendRect.Y + ypvert * realLegendDrawHeight, realLegendDrawWidth, realLegendDrawHeight));
								}
								DocA2.ToEntry(SspiPackage.CompileFormat(richStrEnum[j].TheFiles), realLegendFont, sb, legendRect.X + realOuterSize + realLegendDrawWidth * xphoriz, legendRect.Y + maxVAlignOffset + fty + realLegendDrawHeight * ypvert, TFlxReadingOrder.Context);

								if (fty > realLegendDrawHeight)
								{
									DocA2.RenderInner();
									break;
								}
							}
						}
					}
				}

				// The grid position advances even for entries with null text, so later entries
				// keep their cells.
				xphoriz++;
				if (xphoriz >= nlines)
				{
					xphoriz = 0;
					ypvert++;
				}
			}
		}

		private TUIFont GetFont()
		{
			TUIFont font;
			if (legend.TextOptions != null && legend.TextOptions.Font != null) font = OpenFoldings.CountedWrap(legend.TextOptions.Font.Font, Correct);
			else font = OpenFoldings.CountedWrap(DbPathJson.DefaultFont.Font, Correct);
			return font;
		}

		private void PrintMarker(double x, double y, double size, int index)
		{
			// In per-point mode every entry belongs to the first series, and index selects the
			// point.
			int idxser = oneSeriesPerPoint ? 0 : index;
			int serOpts = series1[idxser].ChartOptionsIndex;

			// Line and scatter entries get a line sample; every other chart type gets a filled
			// box.
			if (IsLineChart(Rectangular[serOpts].ChartType))
			{
				PrintMarkerAndLine(x, y, size, index, Rectangular[serOpts]);
				return;
			}

			PrintFillMarker(x, y, size, index, Rectangular[serOpts]);
		}

		private TUIPen GetPenForPoint(int i, TChartOptions co, bool isFillMarker)
		{
			int ser = i;
			ChartSeriesOptions pointSeries = null;
			int seriesNumber = i;
			// Per-point mode reads the point's own options from the first series, and the series
			// number passed on is the point index.
			if (oneSeriesPerPoint)
			{
				ser = 0;
				pointSeries = series1[0].Options[i];
			}
			else
			{
				seriesNumber = series1[ser].SeriesNumber;
			}

			return HTBOTTOM.BogusOneInput(co, co.SeriesOptions, series1[ser].Options[-1], pointSeries, seriesNumber, isFillMarker);
		}

		private TUIBrush GetBrush(int i, TChartOptions co, TUIRectangle fillArea)
		{
			int ser = i;
			ChartSeriesOptions pointSeries = null;
			int seriesNumber = i;
			if (oneSeriesPerPoint)
			{
				ser = 0;
				pointSeries = series1[0].Options[i];
			}
			else
			{
				seriesNumber = series1[ser].SeriesNumber;
			}

			return TimeOutState.CheckPassword(DocA2, SeqRange1, fillArea, co, co.SeriesOptions, series1[ser].Options[-1], pointSeries, seriesNumber);
		}
		
		private static TUIBrush GetTextBrush(TUIColor defaultFontColor, TLegendEntryOptions lo)
		{
			// Returns null when the entry's text fill has no pattern, and a solid brush of the
			// default or entry color otherwise.
			if (lo == null || lo.TextFormat == null || lo.TextFormat.TextColor == null) return TUISolidBrush.Create(defaultFontColor);

			if (lo.TextFormat.TextColor.Pattern == TFillPattern.None) return null;

			return TUISolidBrush.Create(lo.TextFormat.TextColor.FgColor);
		}

		private TUIFont GetEntryFont(TUIFont font, TLegendEntryOptions lo)
		{
			// Uses the legend font unless the entry has its own font.
			if (lo == null || lo.TextFormat == null || lo.TextFormat.Font == null) return font;
			TFlxChartFont plfont = lo.TextFormat.Font;
			return OpenFoldings.CountedWrap(plfont.Font, Correct);
		}
		#endregion

		#region MarkerDrawing
		private void PrintMarkerAndLine(double x, double y, double size, int index, TChartOptions co)
		{
			using (TUIPen p = GetPenForPoint(index, co, false))
			{
				// The line runs from 0.5 to 3.5 marker widths at mid-height, which stays inside
				// the 4.5-width marker area.
				DocA2.MediaBubbling6(p, x + size * 0.5, y + size / 2, x + size * 3.5, y + size / 2);

				// Only per-series entries get a marker symbol on top of the line.
				if (!oneSeriesPerPoint)
				{
					TUIPen mp = null;
					TUIBrush mb = null;
					TypeConvertKey kt = null;
					double kts;
					TChartMarkerType mType;
					// With markers the symbol sits at 2.0 widths, the middle of the line.
					// Otherwise it sits at 1.0.
					double halfLineLength = useMarkers ? 2.0 : 1.0;

					try
					{
						HTBOTTOM.ProcessEntry(series1[index], co.SeriesOptions, out mp, out mb, out kts, out mType, out kt);

						if (kt != null)
						{
							// The marker image is sized to the legend marker size, whatever the
							// series uses.
							kt.LocalVariable = size;
							kt.Oauth2ScopeBox = size;
						}
						TimeOutState.StopListening(new TypeExpr(DocA2, TUIRectangle.Empty, FirstEventId), new TPointF(x + size * halfLineLength, y + size / 2), size * 20.0, kt, mType, mp, mb, null, null);

					}
					finally
					{
						// The pen, brush and marker holder come from ProcessEntry and are released
						// here, even if drawing throws.
						if (mp != null) mp.Dispose();
						if (mb != null) mb.Dispose();
						if (kt != null) kt.Dispose();
					}
				}
			}
		}

		private void PrintFillMarker(double x, double y, double size, int index, TChartOptions co)
		{
			using (TUIPen p = GetPenForPoint(index, co, true))
			{
				// With markers the box is three widths wide, as long as the line samples, so all
				// samples line up. Otherwise it is square.
				double plv = useMarkers ? size * 3: size;
				TUIRectangle pl = new TUIRectangle(x + size * 0.5, y, plv , size);
				using (TUIBrush b = GetBrush(index, co, pl))
					DocA2.IocConstruct(p, b, pl.X, pl.Y, pl.Width, pl.Height);
			}
		}

		#endregion
	}



	internal class TypeConvertKey : IDisposable
	{
		internal TUIImage MaxDataSize;
		internal double Oauth2ScopeBox;

		internal double LocalVariable;

		/// <summary>
		/// Releases the image. The two sizes need no cleanup.
		/// </summary>
		public void Dispose()
		{
			if (MaxDataSize != null) MaxDataSize.Dispose();
			GC.SuppressFinalize(this);
		}
	}


	internal class LabelsRange : Dictionary<int, Profile>
	{
		internal int AssetElement;

		/// <summary>
		/// Hides the base indexer: a missing key returns null instead of throwing.
		/// </summary>
		internal Profile this[int key]
		{
			get
			{
				Profile ret;
				if (!TryGetValue(key, out ret)) return null;
				return ret;
			}
		}

		internal void CreateTest(int key, Profile value)
		{
			// AssetElement holds the largest key added so far. Because it starts at 0, negative
			// keys never lower it.
			if (key > AssetElement) AssetElement = key;
			// Dictionary.Add throws on a duplicate key, so each key can be added only once.
			this.Add(key, value);
		}

	}

	/// <summary>
	/// A list of values.
	/// </summary>
	internal class NullTarget
	{
		List<ComHelper> items;

		internal NullTarget()
		{
			items = new List<ComHelper>();

		}

		public void MatchReference(ComHelper value)
		{
			items.Add(value);
		}

		public ComHelper this[int index]
		{
			get
			{
				return items[index];
			}
		}

		public int Sublocation
		{
			get
			{
				return items.Count;
			}
		}
	}

	/// <summary>
	/// An index with a value, compared by the value.
	/// </summary>
	internal struct NullableValues: IComparable
	{
		internal int ClassToken;
		internal double Containers;

		internal NullableValues(int index, double value)
		{
			ClassToken = index;
			Containers = value;
		}

		public int CompareTo(object obj)
		{

			// Orders by value only. An argument that is not a NullableValues makes the cast throw.
			return Containers.CompareTo(((NullableValues)(obj)).Containers);
		}
	}
	
	#endregion
}
