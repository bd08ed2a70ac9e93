/*
 * Lays out and draws a chart legend. NullAccessor pairs an entry's text with an index, which
 * points either into the first series' data points or into the Series array. LocalMinima.Prepare
 * must run before Render. It places the legend rectangle, builds the entry list and sets IsList
 * and HasLines, then picks a column count that every entry's text fits. Render fills the frame,
 * then DrawEntries measures the wrapped text of each cell in row-major order. If the rows are too
 * tall it shrinks them, then draws a line or box marker and the text for each cell.
 */
using System;
using System.Text;
using System.Drawing;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Render
{
	// * Base classes *

	#region LegendEntry

	//Used to draw a single value in labels and legends.
	internal class NullAccessor
	{
		internal string Text;
		/// <summary>
		/// In list mode this is a data-point index into series 0; otherwise it is the position in
		/// the Series array.
		/// </summary>
		internal int Index;
		internal NullAccessor(string text, int index)
		{
			Text = text;
			Index = index;
		}
	}

	#endregion


	// * Charts *

	#region Legend

	// Legend of a chart.
	internal class LocalMinima: SpritedCss
	{
		#region Consts
		/// <summary>
		/// Width of the marker area before the text, in widths of the letter "a". Line markers need
		/// more room because the line spans 0.5 to 3.5 letter widths.
		/// </summary>
		private const double LineMarkerFactor = 4.5;
		private const double BoxMarkerFactor = 2.5;
		#endregion
		#region Variables
		private TChartLegend Legend;
		private ChartSeries[] Series;

		//No null values here.
		private SubVector Entries;

		private TUIRectangle LegendRect;

		/// <summary>
		/// True when the legend shows one entry per data point of the first series instead of one
		/// per series.
		/// </summary>
		private bool IsList;
		private int Columns;
		private TUISize LetterSize;
		/// <summary>
		/// Set when any visible line or scatter series has a pen. It widens the marker area and box
		/// markers so they line up with line markers.
		/// </summary>
		private bool HasLines;
		#endregion

		#region Constructors
		internal LocalMinima(AttachCommand re, ExcelFile w, SourceWithList srclist, ExcelChart c, TUIRectangle the_rect, ChartSeries[] s, Bundles debugPoint, double scale, TChartOptions[] o)
			: base(re, w, srclist, c, the_rect, debugPoint, scale, o)
		{
			this.Legend = SingleLine.GetChartLegend();
			this.Series = s;
		}
		#endregion
		#region Properties

		internal TUIRectangle _Rect
		{
			get {return LegendRect;}
		}

		#endregion

		#region Methods

		internal TChartLegendPos Position()
		{
			if (this.Legend == null) return TChartLegendPos.NotDocked;

			if (Legend.Placement != TChartLegendPos.NotDocked) return Legend.Placement;

			return TChartLegendPos.NotDocked;
		}

		internal void Prepare()
		{
			if (Legend == null) return;

			// Legend X and Y are in 1/4000ths of the chart rectangle, so X = 1000 on a chart 400
			// wide at Left 0 gives x = 100. The size is computed in unscaled points and then
			// scaled back by HistoryPointer.
			LegendRect = new TUIRectangle(Violet.Left + Violet.Width * Legend.X / 4000.0,
				Violet.Top + Violet.Height * Legend.Y / 4000.0,
				Legend.WidthInPoints(Violet.Width / HistoryPointer) * HistoryPointer, Legend.HeightInPoints(Violet.Height / HistoryPointer) * HistoryPointer);


			Entries = WhatSeriesToDisplay(UndoStack);

			CalcColumns();
		}

		/// <summary>
		/// A seriesNumber of -1 checks the legend entry of the series itself; any other value
		/// checks the entry of that data point. Out-of-range series and series without data count
		/// as hidden.
		/// </summary>
		private bool IsHidden(int s, int seriesNumber)
		{
			if (s < 0 || s >= Series.Length || Series[s].DataValues == null) return true;

			return Series[s].LegendOptions[seriesNumber] != null && Series[s].LegendOptions[seriesNumber].EntryDeleted;

		}

		private static bool IsLineChart(TChartType type)
		{
			return type == TChartType.Line || type == TChartType.Scatter;
		}

		private bool HasLinePen(TChartOptions opts, int i)
		{
			using (TUIPen pen = GetLineColor(i, opts, false))
			{
				return pen != null;
			}
		}

		/// <summary>
		/// List mode is kept only when every series uses chart options 0 and ShowsSeries is false
		/// for them, that is for a pie, or for per-point colors with a single options set. HasLines
		/// is computed in the same pass.
		/// </summary>
		private SubVector WhatSeriesToDisplay(TChartOptions[] opts)
		{
			IsList = true;
			HasLines = false;

			int j;
			int chartIndex;
			for (j = 0; j < Series.Length; j++)
			{
				chartIndex = Series[j].ChartOptionsIndex;
				if (ShowsSeries(opts, chartIndex))
					IsList = false;

				if (chartIndex > 0)
					IsList = false;

				if (IsLineChart(opts[chartIndex].ChartType) && !IsHidden(j, -1) && HasLinePen(opts[chartIndex], j))
					HasLines = true;
			}

			SubVector ret;
			int i;

			if (IsList)
			{
				ret = new SubVector();
				if (Series.Length > 0 && Series[0].DataValues != null)
				{
					for (i = 0; i < Series[0].DataValues.Length; i++)
					{
						if (!IsHidden(0, i))
						{
							// Without categories, entries are numbered from 1. With categories,
							// data points beyond the end of the category array get no entry.
							if (Series[0].CategoriesValues == null)
							{
								ret.Add(new NullAccessor((i + 1).ToString(CultureInfo.CurrentCulture), i)); 
							}
							else if (i < Series[0].CategoriesValues.Length)
							{
								ret.Add(new NullAccessor(CV_special.EnumeratorTest(Series[0].CategoriesValues[i]), i));
							}
						}
					}
				}

				return ret;
			}

			// Non-list mode adds one entry per visible series, keeping its position in Series as
			// the index.
			ret = new SubVector();

			int s;
			for (i = 0; i < Series.Length; i++)
			{
				s = i;
				if (!IsHidden(s, -1)) 
					ret.Add(new NullAccessor(GetDefaultSerietitle(Series[s].TitleValue, Series[s].SeriesNumber), i));
			}

			return ret;
		}

		private static bool ShowsSeries(TChartOptions[] opts, int i)
		{
			if (opts[i].ChartType == TChartType.Pie) return false;
			if (opts[i].ChangeColorsOnEachSeries && opts.Length == 1) return false;

			return true;
		}

		internal static string GetDefaultSerietitle(object serieTitle, int i)
		{
			// An untitled series gets the localized series text followed by its 1-based number, so
			// series number 2 is labeled with the text plus "3".
			if (serieTitle == null) return FlxMessages.GetString(FlxMessage.TxtSeries) + (i + 1).ToString(CultureInfo.CurrentCulture);
			return CV_special.EnumeratorTest(serieTitle);

		}

		/// <summary>
		/// Starts from one column per entry and lowers the count to the number of cells of each
		/// entry's width that fit. For example, a legend 300 wide with a text width of 40 and a
		/// marker area of 20 gives 5 columns. The loop stops once a single column is reached.
		/// </summary>
		private void CalcColumns()
		{
			Columns = Entries.Count;

			TUIFont ft = GetChartFont();
			LetterSize = IsoDateFormat.NumberTest("a", ft); //Letter a

			double borderScale;
			if (HasLines) borderScale = LetterSize.Width * LineMarkerFactor;
			else borderScale = LetterSize.Width * BoxMarkerFactor;

			for (int i = 0; i < Entries.Count; i++)
			{
				TUISize size = IsoDateFormat.WithOverrides(Entries[i].Text, ft);

				// Guards the division below against a zero width.
				if (size.Width + borderScale > 0)
				{
					int n = (int)(LegendRect.Width / (size.Width + borderScale));
					if (n < 1) n = 1;

					if (n  < Columns)
						Columns = n;
				}

				if (Columns <= 1) return;
			}
		}

		internal void Render()
		{
			if (Legend == null) return;
			DrawFill();
			// An empty legend still gets its frame and fill drawn.
			if (Entries.Count <= 0) 
				return;

			DrawEntries(MockModule2);
		}

		internal void DrawFill()
		{
			// The frame border defaults to black and the fill to white.
			using (TUIPen pn = CachedChunk.GenUnboxArg(Legend.Frame, Colors.Black))
			using (TUIBrush br = Service2.TestJournal(IsoDateFormat, NewLineChars, LegendRect, Legend.Frame, Colors.White))
			{
				IsoDateFormat.IDString(pn, br, LegendRect.X, LegendRect.Y, LegendRect.Width, LegendRect.Height);
			}
		}

		internal void DrawEntries(Bundles r)
		{
			if (Entries ==null) return;
			if (Columns < 1 || Entries.Count <= 0) return;

			TUIFont ft = GetChartFont();
			TUIColor textColor = Colors.Black;
			if (Legend.TextOptions != null && Legend.TextOptions.TextColor != null) textColor = Legend.TextOptions.TextColor.FgColor;

			// There is one column width per cell, and the row count is rounded up. For example, 7
			// entries in 3 columns give h = 3.
			double w = LegendRect.Width/Columns;
			int h = (Entries.Count -1)/Columns + 1;



			double gx;

			if (HasLines) gx = LetterSize.Width * LineMarkerFactor;
			else gx = LetterSize.Width * BoxMarkerFactor;

			// A column no wider than the marker area leaves no room for text.
			if (w <= gx) return;

			double[] maxh = new double[h];

			double[,] widths = new double[h, Columns];
			BsonChunkPool[,] amb = new BsonChunkPool[h, Columns];

			MeasureEntries(r, ft, w, gx, maxh, widths, amb);
			
			double totH = 0;
			int k;
			for (k = 0; k < maxh.Length; k++)
			{
				totH += maxh[k];
			}

			if (totH <= 0) return;
            
			// Every row up to the one that overflows is scaled by 0.7, including its line heights.
			// h is then cut to the rows that fit after scaling. If the scaled rows all fit, h
			// stays unchanged.
			if (totH > LegendRect.Height)
			{
				//shrink a bit:
				totH = 0;
				int kmax;
                
				for (k = 0; k < maxh.Length; k++)
				{
					maxh[k] *= 0.7;
					for (int sc = 0; sc < Columns; sc++)
					{
						widths[k,sc] *= 0.7;

						if (amb[k,sc] != null)
						{
							for (int legIndex = 0; legIndex < amb[k,sc].Count; legIndex++)
							{
								amb[k,sc][legIndex].ConfigLoaded *= 0.7;
							}
						}
					}

					if (totH + maxh[k] > LegendRect.Height)
					{
						kmax = k;
						h = kmax;
						break; //shrinked enough.
					}
					totH += maxh[k];
				}

				if (totH <= 0 || h <= 0) return;

			}

			// Leftover height is split evenly into a gap per row. ty starts at half a gap, which
			// centers the block of rows vertically.
			double kd = (LegendRect.Height - totH)/h;

			int dataIndex = -1;
			double ty = kd/2;
			for (int k1 = 0; k1 < h; k1++)
			{
				for (int sc = 0; sc < Columns; sc++)
				{
					// dataIndex counts every cell in row-major order, as MeasureEntries fills
					// them, so cells left empty still use up an index.
					++dataIndex;
					BsonChunkPool ambArray = amb[k1,sc];
					if (ambArray != null && ambArray.Count > 0)
					{
						// The marker is centered vertically on the first text line of the cell.
						DrawMarker(LegendRect.X + LetterSize.Width/2 + w*sc, LegendRect.Y + ty + (ambArray[0].ConfigLoaded - LetterSize.Width)/2, LetterSize.Width, Entries[dataIndex].Index);
						TLegendEntryOptions leo = null;
						if (IsList)
						{
							leo = Series[0].LegendOptions[Entries[dataIndex].Index];
						}
						else
						{
							leo =  Series[Entries[dataIndex].Index].LegendOptions[-1]; //-1 because this IS the series.
						}

						using (TUIBrush brush = CreateTextBrush(textColor, leo))
						{
							TUIFont dftFont = GetEntryFont(ft, leo);
							
							double offy = 0;
							for (int i = 0; i < ambArray.Count; i++)
							{
								offy += ambArray[i].ConfigLoaded;
								// When the accumulated line heights pass the row height, the cell
								// is clipped and this line is drawn as the last one.
								if (offy > maxh[k1]) 
								{
									IsoDateFormat.TestReIndex();
									IsoDateFormat.MakeVisible(new TUIRectangle(LegendRect.X + sc*w, LegendRect.Y + ty, 
										LegendRect.X + (sc+1)*w, LegendRect.Y + ty + maxh[k1]));
								}
								
								IsoDateFormat.TryMasterJoin(CV_special.EnumeratorTest(ambArray[i].OriginalDest), dftFont, brush, 
									LegendRect.X + gx + w*sc, LegendRect.Y + ty + (maxh[k1] - widths[k1,sc])/2 + offy,  TFlxReadingOrder.Context);

								if (offy > maxh[k1]) 
								{
									IsoDateFormat.ToTextRun();
									break;
								}
							}
						}
					}
				}
				ty += maxh[k1] + kd;
			}
		}

		/// <summary>
		/// Wraps each entry's text to the column width minus the marker area. It stores the lines,
		/// the text height for centering, and the tallest height of each row. Cells are filled left
		/// to right, then down.
		/// </summary>
		private void MeasureEntries(Bundles r, TUIFont f, double w, double gx, double[] maxh, double[,] widths, BsonChunkPool[,] amb)
		{
			int sc = 0;
			int k = 0;
			for (int i = 0; i < Entries.Count; i++)
			{
				if (Entries[i].Text != null) 
				{
					BsonChunkPool ambArray = new BsonChunkPool();
					DtoObject bufferless = new DtoObject(); //not used.
					TUISize textSize;
					MessageBus.ReadAllTags(IsoDateFormat, r, HistoryPointer, new TRichString(Entries[i].Text), f, w - gx, 
						ambArray, out textSize, false, bufferless, null);

					if (maxh[k] < textSize.Height) maxh[k] = textSize.Height;
					widths[k,sc] = textSize.Height;

					amb[k,sc] = ambArray;
				}
				sc++;
				if (sc >= Columns)
				{
					sc = 0;
					k++;
				}
			}
		}

		/// <summary>
		/// Uses the legend's own font if it has one, otherwise the chart's default font, scaled by
		/// HistoryPointer.
		/// </summary>
		private TUIFont GetChartFont()
		{
			TUIFont ft;

			if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
				ft = MockModule2.ShouldExecute(Legend.TextOptions.Font.Font, HistoryPointer); 
			else
				ft = MockModule2.ShouldExecute(SingleLine.DefaultFont.Font, HistoryPointer);
			return ft;
		}

		/// <summary>
		/// In list mode every marker comes from series 0; otherwise the index selects the series.
		/// Line and scatter charts get a line marker, and all other chart types get a box.
		/// </summary>
		private void DrawMarker(double x, double y, double width, int index)
		{
			int SeriesIndex = IsList ? 0 : index;
			int chartIndex = Series[SeriesIndex].ChartOptionsIndex;
			if (IsLineChart(UndoStack[chartIndex].ChartType))
				DrawLineMarker(x, y, width, index, UndoStack[chartIndex]);
			else
				DrawBoxMarker(x, y, width, index, UndoStack[chartIndex]);
		}

		/// <summary>
		/// In list mode this uses series 0 with the per-point options of point i. Otherwise it uses
		/// series i with its own SeriesNumber. The caller disposes the pen.
		/// </summary>
		private TUIPen GetLineColor(int i, TChartOptions opt, bool IsPolymorphic)
		{
			int index = i;
			ChartSeriesOptions seriesOpt = null;
			int seriesNumber = i;

			if (IsList)
			{
				index = 0;
				seriesOpt = Series[0].Options[i];
			}
			else
			{
				seriesNumber = Series[index].SeriesNumber;
			}
			
			return CachedChunk.SendNull(opt, opt.SeriesOptions, Series[index].Options[-1], seriesOpt, seriesNumber, IsPolymorphic);
		}

		private TUIBrush GetMarkerFill(int i, TChartOptions opt, TUIRectangle markerRect)
		{
			int index = i;
			ChartSeriesOptions seriesOpt = null;
			int seriesNumber = i;

			if (IsList)
			{
				index = 0;
				seriesOpt = Series[0].Options[i];
			}
			else
			{
				seriesNumber = Series[index].SeriesNumber;
			}

			return Service2.VisitAnyNode(IsoDateFormat, NewLineChars, markerRect, opt, opt.SeriesOptions, Series[index].Options[-1], seriesOpt, seriesNumber);
		}

		private static TUIBrush CreateTextBrush(TUIColor defaultColor, TLegendEntryOptions leo)
		{
			// Without entry-specific text settings the legend's default color is used.
			if (leo == null || leo.TextFormat == null || leo.TextFormat.TextColor == null) return TUISolidBrush.Create(defaultColor);

			// A null brush is returned here. The caller's using block accepts it.
			if (leo.TextFormat.TextColor.Pattern == TFlxPattern.Automatic) return null; //no font color specified.

			return TUISolidBrush.Create(leo.TextFormat.TextColor.FgColor);
		}

		/// <summary>
		/// Falls back to the legend font when the entry has no font of its own.
		/// </summary>
		private TUIFont GetEntryFont(TUIFont defaultFont, TLegendEntryOptions leo)
		{
			if (leo == null || leo.TextFormat == null || leo.TextFormat.Font == null) return defaultFont;

			TFlxChartFont cf = leo.TextFormat.Font;
			return MockModule2.ShouldExecute(cf.Font, HistoryPointer);
		}

		private void DrawLineMarker(double x, double y, double size, int index, TChartOptions opt)
		{
			using (TUIPen pn = GetLineColor(index, opt, false))
			{
				// Draws a line three letter widths long, from 0.5 to 3.5 sizes, at the marker's
				// vertical center.
				IsoDateFormat.AddUsageVector(pn, x + size * .5, y + size/2, x + size * 3.5, y + size/2);

				if (!IsList) //Don't draw legend markers in lists.
				{
					TUIPen markerBorder = null;
					TUIBrush markerFill = null;
					double markerSize;
					TChartMarkerType markerType;
					// When lines are present, the marker sits at 2 sizes, the middle of the 0.5 to
					// 3.5 line.
					double lineMult = HasLines ? 2 : 1;

					try
					{
						TUISize preferredSize;
						CachedChunk.GetJobKeys(Series[index], opt.SeriesOptions, out markerBorder, out markerFill, out markerSize, out markerType, out preferredSize);
						// The series' preferred size is replaced by the letter width so every
						// marker is the same size.
						preferredSize.Width = size;
						preferredSize.Height = size;

						Service2.ParseInternal(new TypeIconCache(IsoDateFormat, TUIRectangle.Empty, Violet), new TPointF(x + size * lineMult, y + size/2), 
							size * 20, markerType, preferredSize, markerBorder, markerFill, null, null, HistoryPointer);
					}
					finally
					{
						// The out parameters are owned here, so they are disposed even when
						// drawing throws.
						if (markerBorder != null) markerBorder.Dispose();
						if (markerFill != null) markerFill.Dispose();
					}
				}
			}
		}

		private void DrawBoxMarker(double x, double y, double size, int index, TChartOptions opt)
		{
			using (TUIPen pn = GetLineColor(index, opt, true))
			{
				// When lines are present, boxes are three letter widths wide to match the line
				// markers.
				double width = HasLines ? size* 3 : size;

				TUIRectangle markerRect = new TUIRectangle(x + size*.5, y, width, size);
				using (TUIBrush br = GetMarkerFill(index, opt, markerRect))
				{
					IsoDateFormat.IDString(pn, br, markerRect.X, markerRect.Y, markerRect.Width, markerRect.Height); 
				}

			}

		}
		#endregion
	}
	#endregion
}
