/*
 * Lays out and draws a chart legend: the constructor takes the legend and series values,
 * OnCaretEvent works out the legend rectangle, the list of entries and how many columns fit, and
 * TryReadNull then draws the frame and every entry row by row. OnCaretEvent has to run before
 * TryReadNull or StartUndoGroup, because LegendRect, Entries, Columns, MarkSize, HasLines and
 * ByCategory are all set there. Entries are either one per category of the first series or one per
 * series. Each entry's stored index later selects its legend options, pen and brush.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// List of legend entries; each PasteAction carries the entry text (read back as XmlOpenEndTag)
	/// and an index (HiddenForm) that is a point index when ByCategory and a series index
	/// otherwise.
	/// </summary>
	class DateTimeUtils: List<PasteAction> 
	{

		// ---- Constructors -----

		public DateTimeUtils()
			:base()
		{
		} 

	} 

	class SQLiteDelegate:CommandA
	{
		/// <summary>
		/// Text offset from the column start, in multiples of MarkSize.Width: a line mark ends 4
		/// widths in (x is half a width in, and the line runs from 0.5 to 3.5 widths past x), so
		/// text starts at 4.5.
		/// </summary>
		const double MarkSpaceWithLines = 4.5;
		/// <summary>
		/// A bar mark ends 2 widths in (0.5 + 0.5 + 1), so text starts at 2.5.
		/// </summary>
		const double MarkSpaceNoLines = 2.5;

		TChartLegend Legend;
		ChartSeries[] SeriesValues;
		DateTimeUtils Entries;
		TUIRectangle LegendRect;
		bool HasLines;
		int Columns;
		/// <summary>
		/// Measured size of the letter "a" in the legend font; its width is used as the side of
		/// every mark.
		/// </summary>
		TUISize MarkSize;
		/// <summary>
		/// True when entries are the categories of series 0 rather than the series themselves; set
		/// by GetLegendEntries.
		/// </summary>
		bool ByCategory;

		//Constructor
		internal SQLiteDelegate(Indent aDocument, ExcelFile aXls, GroupBy aStars, ExcelChart aChart, TUIRectangle aLayout, ChartSeries[] aSeriesValues, EventTable aVisualTransform, 
			double aScalingFactor, TChartOptions[] aChartOptionsList)
			: base(aDocument, aXls, aStars, aChart, aLayout, aVisualTransform, aScalingFactor, aChartOptionsList)
		{
			// May be null; every public entry point returns early in that case.
			Legend = Arrays.GetChartLegend();
			SeriesValues = aSeriesValues;
		}

		/// <summary>
		/// Returns the rectangle computed by OnCaretEvent; before that call it is still the default
		/// value.
		/// </summary>
		internal  TUIRectangle AbortSession()
		{
			return LegendRect;
		}


		internal TChartLegendPos TestBAsA()
		{
			if (Legend == null)
				return TChartLegendPos.NotDocked;

			if (Legend.Placement != TChartLegendPos.NotDocked)
				return Legend.Placement;

			return TChartLegendPos.NotDocked;
		}


		internal void OnCaretEvent()
		{
			if (Legend == null)
				return;

			// Legend.X and Legend.Y are in 1/4000 of EsConnection, so with Width 400 and X 1000
			// the legend starts 100 points right of EsConnection.Left.
			LegendRect = new TUIRectangle(
					EsConnection.Left + (EsConnection.Width * Legend.X / 4000.0),
					EsConnection.Top + (EsConnection.Height * Legend.Y / 4000.0),
					Legend.WidthInPoints(EsConnection.Width / IsLeaf) * IsLeaf,
					Legend.HeightInPoints(EsConnection.Height / IsLeaf) * IsLeaf);


			// Entries must exist before CalcColumns, which also relies on HasLines set during
			// GetLegendEntries.
			Entries = GetLegendEntries(IsInUse);
			CalcColumns();
		}
		

		/// <summary>
		/// A point of -1 means the series-level options; a series that is out of range or has no
		/// data counts as deleted, so it gets no entry.
		/// </summary>
		private bool IsEntryDeleted(int aSerie, int aPoint)
		{
			if (aSerie < 0 || aSerie >= SeriesValues.Length || SeriesValues[aSerie].DataValues == null)
                return true;

			return (SeriesValues[aSerie].LegendOptions[aPoint] != null && SeriesValues[aSerie].LegendOptions[aPoint].EntryDeleted);
		}

		private static bool IsLineChart(TChartType aChartType)
		{
			return (aChartType == TChartType.Line || aChartType == TChartType.Scatter);
		}

		/// <summary>
		/// Only whether a pen exists matters, so the pen is disposed straight away.
		/// </summary>
		private bool HasPen(TChartOptions aChartOptions, int i)
		{
			using (TUIPen pn = GetSeriesPen(i, aChartOptions, false))
			{
				return (pn != null);
			}
		}
	
		private DateTimeUtils GetLegendEntries(TChartOptions[] aChartOptionsList)
		{
			// ByCategory stays true only if every series uses chart options 0 and LegendBySeries
			// is false for it; GetSeriesPen reads ByCategory inside this loop, so it sees the
			// value reached so far.
			ByCategory = true;
			HasLines = false;
			for (int i = 0; i < SeriesValues.Length; i++)
			{
				int CurrentChartIdx = SeriesValues[i].ChartOptionsIndex;
				if (LegendBySeries(aChartOptionsList, CurrentChartIdx))
					ByCategory = false;
				
				if (CurrentChartIdx > 0)
					ByCategory = false;

				// HasLines becomes true if any non-deleted line or scatter series has a pen, which
				// widens the space reserved for every mark.
				if (IsLineChart(aChartOptionsList[CurrentChartIdx].ChartType) && !IsEntryDeleted(i, -1) && HasPen(aChartOptionsList[CurrentChartIdx], i))
					HasLines = true;
			}

			if (ByCategory)
			{
				DateTimeUtils Result = new DateTimeUtils();
				if (SeriesValues.Length != 0 && SeriesValues[0].DataValues != null)
				{
					for (int i = 0; i < SeriesValues[0].DataValues.Length; i++)
					{
						if (IsEntryDeleted(0, i))
							continue;
						// Without category values the labels are 1-based point numbers, so point 0
						// shows "1"; with category values, points past the end of that array get
						// no entry.
						if (SeriesValues[0].CategoriesValues == null)
							Result.Add(new PasteAction((i + 1).ToString(CultureInfo.CurrentCulture), i));
						else
						{
							if (i < SeriesValues[0].CategoriesValues.Length)
								Result.Add(new PasteAction(Snippet.Randomize(SeriesValues[0].CategoriesValues[i]), i));
						}
					}
				}
				return Result;
				
			}
			else
			{
				DateTimeUtils Result = new DateTimeUtils();
				for (int i = 0; i < SeriesValues.Length; i++)
				{
					int CurrentSerie = i;
				
					if (IsEntryDeleted(CurrentSerie, -1))
						continue;
					// The stored index is the series position i, which DrawMark and the options
					// lookups use directly.
					Result.Add(new PasteAction(MatchMembers(SeriesValues[CurrentSerie].TitleValue, SeriesValues[CurrentSerie].SeriesNumber), i));
				}
				return Result;
			}
		}

		/// <summary>
		/// A pie never lists series, nor does a single chart that varies colors by point; every
		/// other case lists series.
		/// </summary>
		private static bool LegendBySeries(TChartOptions[] aChartOptionsList, int CurrentChartIdx)
		{
			if (aChartOptionsList[CurrentChartIdx].ChartType == TChartType.Pie)
				return false;

			if (aChartOptionsList[CurrentChartIdx].ChangeColorsOnEachSeries && aChartOptionsList.Length == 1)
				return false;

			return true;
		}

		/// <summary>
		/// A null title becomes the localized series text plus a 1-based number, so SeriesNumber 2
		/// gives the text followed by "3".
		/// </summary>
		internal static string MatchMembers(object Title, int SeriesNumber)
		{
			if (Title == null)
				return FlxMessages.GetString(FlxMessage.TxtSeries) + (SeriesNumber + 1).ToString(CultureInfo.CurrentCulture);

			return Snippet.Randomize(Title);
		}

		/// <summary>
		/// Starts with every entry in one row and lowers Columns to the most that fit the widest
		/// title; for example a width of 200 with a 30-point title and a 20-point MarkSpace allows
		/// 4 columns. At least one column is always kept, and the loop stops once it reaches one.
		/// </summary>
		private void CalcColumns()
		{
			Columns = Entries.Count;

			TUIFont CategoriesFont = GetLegendFont();
			UrlStatus aRichText = new UrlStatus("a", TFlxReadingOrder.LeftToRight);
			MarkSize = Ambience.TestCtor(aRichText, CategoriesFont, null);
			double MarkSpace;
			if (HasLines)
				MarkSpace = MarkSize.Width * MarkSpaceWithLines;
			else
				MarkSpace = MarkSize.Width * MarkSpaceNoLines;

			for (int i = 0; i < Entries.Count; i++)
			{
				UrlStatus aRText = new UrlStatus(Entries[i].XmlOpenEndTag, TFlxReadingOrder.Context);
				TUISize TitleSize = Ambience.TryGetResult(aRText, CategoriesFont, null);
				// Skips the division when the measured width plus mark space is not positive.
				if (TitleSize.Width + MarkSpace > 0)
				{
					int CurrMax = (int)(LegendRect.Width / (TitleSize.Width + MarkSpace));
					if (CurrMax < 1)
						CurrMax = 1;
					if (CurrMax < Columns)
						Columns = CurrMax;
				}

				if (Columns <= 1)
					break;
			}
		}

		internal void TryReadNull()
		{
			if (Legend == null)
				return;

			// The frame and background are drawn even when there are no entries.
			DoesNotMatch();
			if (Entries.Count <= 0)
				return;
			StartUndoGroup(StateUnfocused);
		}

		internal void DoesNotMatch()
		{
			// Pen and brush are built from Legend.Frame and disposed after the rectangle over
			// LegendRect is drawn.
			using (TUIPen pn = BoundRemotely.GetNewEnum(Legend.Frame, Colors.Black))
			using (TUIBrush br = MongoHash.StopWatching(Ambience, Pdbver, LegendRect, Legend.Frame, Colors.White))
			{
				Ambience.TransformUri(pn, br, LegendRect.X, LegendRect.Y, LegendRect.Width, LegendRect.Height); 
			}
        }

		internal void StartUndoGroup(EventTable aWorkbook)
		{
			if (Entries == null)
				return;

			if (Columns < 1 || Entries.Count <= 0)
				return;

			TUIFont CategoriesFont = GetLegendFont();
			TUITextDecoration Decorations = GetLegendDecorations();

			TUIColor AColor = Colors.Black;          
			if (Legend.TextOptions != null && Legend.TextOptions.TextColor != null)
				AColor = Legend.TextOptions.TextColor.FgColor;

			double ColumnWidth = LegendRect.Width / Columns;
			// Ceiling division: 7 entries in 3 columns give (6 / 3) + 1 = 3 rows.
			int Rows = (Entries.Count - 1) / Columns + 1;

			double MarkSpace;
			if (HasLines)
				MarkSpace = MarkSize.Width * MarkSpaceWithLines;
			else
				MarkSpace = MarkSize.Width * MarkSpaceNoLines;

			// When a column cannot hold its mark, nothing is drawn.
			if (ColumnWidth <= MarkSpace)
				return; //nowhere to put the marks.

			double[] RowHeights = new double[Rows];
			double[,] TitleHeights = new double[Rows, Columns];
			MessageBase[,] TitleInfos = new MessageBase[Rows, Columns];
			// Fills per-cell wrapped lines and heights, and the tallest cell of each row, in the
			// same row-major order used for drawing below.
			CalcTitleSizes(aWorkbook, CategoriesFont, ColumnWidth, MarkSpace, RowHeights, TitleHeights, TitleInfos);

			double SumHeights = 0;

			for (int i = 0; i< RowHeights.Length; i++)
			{
				SumHeights += RowHeights[i];
			}

			if (SumHeights <= 0)
				return;

			// On overflow every row, cell and line height is scaled once by 0.7 and only the
			// leading rows that fit are kept: heights 20, 20, 20 in a height of 30 become 14 each,
			// 14 and 28 fit, 42 does not, so Rows becomes 2 and SumHeights 28.
			if (SumHeights > LegendRect.Height)
			{
				SumHeights = 0;
				for (int r = 0; r < RowHeights.Length; r++)
				{
					RowHeights[r] *= 0.7;
					for (int c = 0; c < Columns; c++)
					{
						TitleHeights[r, c] *= 0.7;
						if (TitleInfos[r, c] != null)
						{
							for (int i = 0; i < TitleInfos[r,c].Count; i++)
							{
								TitleInfos[r, c][i].MvxBindTag *= 0.7;
							}
						}
					}
					if (SumHeights + RowHeights[r] > LegendRect.Height)
					{
						Rows = r;
						break;
					}
					SumHeights += RowHeights[r];
				}
				if (SumHeights <= 0 || Rows <= 0)
					return;
			}

			// Spare height is shared evenly between rows, with half a share above the first; in
			// the example above IncY is 1 and top starts at 0.5.
			double IncY = (LegendRect.Height - SumHeights) / Rows;

			int CurrentCat = -1;
			double top = IncY / 2.0;;
			for (int r = 0; r < Rows; r++)
			{
				for (int c = 0; c < Columns; c++)
				{
					// Counts every cell in row-major order, empty ones included, so it stays in
					// step with the layout from CalcTitleSizes.
					CurrentCat++;
					MessageBase aTextSplitter = TitleInfos[r, c];
					if (aTextSplitter == null || aTextSplitter.Count <= 0)
						continue;

					// The mark is centered vertically on the first text line of the cell.
					DrawMark(LegendRect.X + MarkSize.Width / 2.0 + (ColumnWidth * c), LegendRect.Y + top + (aTextSplitter[0].MvxBindTag - MarkSize.Width) / 2.0, 
						MarkSize.Width, Entries[CurrentCat].HiddenForm);

					TLegendEntryOptions aLegendEntryOptions = null;
					// By category the options come from series 0 at the point index; otherwise
					// from the entry's series at index -1.
					if (ByCategory)
						aLegendEntryOptions = SeriesValues[0].LegendOptions[Entries[CurrentCat].HiddenForm];
					else
						aLegendEntryOptions = SeriesValues[Entries[CurrentCat].HiddenForm].LegendOptions[-1];

					// GetTextBrush may return null, which using accepts.
					using (TUIBrush aLegendShadow = GetTextBrush(AColor, aLegendEntryOptions))
					{
						TUIFont aTextFont = GetEntryFont(CategoriesFont, aLegendEntryOptions);
						TUITextDecoration aDecorations = GetEntryDecorations(Decorations, aLegendEntryOptions);
						double accum = 0.0;
						for (int i = 0; i < aTextSplitter.Count; i++)
						{
							accum += aTextSplitter[i].MvxBindTag;
							// The line that crosses the row's bottom is drawn between
							// TestInt64Shell and IsClosureType, with CreateRouteUrl given this
							// cell's bounds, and no later lines of the cell are drawn.
							if (accum > RowHeights[r])
							{
								Ambience.TestInt64Shell();
								Ambience.CreateRouteUrl(new TUIRectangle(LegendRect.X + (c * ColumnWidth), LegendRect.Y + top, LegendRect.X + ((c + 1) * ColumnWidth), LegendRect.Y + top + RowHeights[r]));
							}

							// Cleft is passed by ref, so it is rebuilt for each line to start
							// every line at the same left edge.
							double Cleft = LegendRect.X + MarkSpace + (ColumnWidth * c);
							Ambience.SetUnchecked(aTextSplitter[i].LastTicks, aTextFont, aDecorations, aLegendShadow, ref Cleft, 
								LegendRect.Y + top + (RowHeights[r] - (double)TitleHeights[r, c])/2 + accum, false, 
								aTextSplitter[i].InlineType, null);

							if (accum > RowHeights[r])
							{
								Ambience.IsClosureType();
								break;
							}
						}
					}
				}
				top += RowHeights[r] + IncY;
			}
		}

		/// <summary>
		/// Entries fill cells left to right and wrap to the next row after Columns cells; an entry
		/// with null text keeps its cell, which stays null and is skipped when drawing. Text is
		/// wrapped to the column width minus the mark space.
		/// </summary>
		private void CalcTitleSizes(EventTable aWorkbook, TUIFont CategoriesFont, double ColumnWidth, double MarkSpace, double[] RowHeights, double[,] TitleHeights, MessageBase[,] TitleInfos)
		{
			int c = 0;
			int r = 0;
			for (int i = 0; i < Entries.Count; i++)
			{
				if (Entries[i].XmlOpenEndTag != null)
				{
					MessageBase aTextSplitter = new MessageBase();
					TypeParameter aElements = new TypeParameter();

					TUISize aTitleSize;
					Source2.MatchStFld(Ambience, aWorkbook, IsLeaf, new UrlStatus(new TRichString(Entries[i].XmlOpenEndTag), TFlxReadingOrder.Context), CategoriesFont, ColumnWidth - MarkSpace, aTextSplitter, out aTitleSize, false, aElements, null);

					if (RowHeights[r] < aTitleSize.Height)
						RowHeights[r] = aTitleSize.Height;

					TitleHeights[r, c] = aTitleSize.Height;
					TitleInfos[r, c] = aTextSplitter;
				}

				c++;
				if (c >= Columns)
				{
					c = 0;
					r++;
				}
			}
		}


		/// <summary>
		/// Uses the legend's own font when set, otherwise Arrays.DefaultFont, converted through
		/// StateUnfocused with IsLeaf.
		/// </summary>
		private TUIFont GetLegendFont()
		{
			TUIFont Result;
			if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
				Result = StateUnfocused.RoundtripAsync(Legend.TextOptions.Font.Font, IsLeaf);
			else
				Result = StateUnfocused.RoundtripAsync(Arrays.DefaultFont.Font, IsLeaf);

			return Result;
		}

		private TUITextDecoration GetLegendDecorations()
		{
			if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
				return ExcelFont.ConvertTextDecoration(Legend.TextOptions.Font.Font);

			return ExcelFont.ConvertTextDecoration(Arrays.DefaultFont.Font);
		}

		private void DrawMark(double x, double y, double size, int serieIndex)
		{
			// By category every mark uses series 0's chart options; otherwise the entry's own
			// series decides between a line mark and a bar mark.
			int ChartIndex = ByCategory? 0 : serieIndex;
			int chartNumber = SeriesValues[ChartIndex].ChartOptionsIndex;
			if (IsLineChart(IsInUse[chartNumber].ChartType))
			{
				DrawLineMark(x, y, size, serieIndex, IsInUse[chartNumber]);
				return;
			}

			DrawBarMark(x, y, size, serieIndex, IsInUse[chartNumber]);
		}

		private TUIPen GetSeriesPen(int serieIndex, TChartOptions aChartOptions, bool Preferred)
		{
			// By category the per-point options at serieIndex are passed and the point index
			// stands for the series number; by series only series-level options and that series'
			// SeriesNumber are used.
			int CurrentSerie = serieIndex;		
			ChartSeriesOptions Options = null;
			int SerieNumber = serieIndex;

			if (ByCategory)
			{
				CurrentSerie = 0;
				Options = SeriesValues[0].Options[serieIndex];
			}
			else
				SerieNumber = SeriesValues[CurrentSerie].SeriesNumber;

			return BoundRemotely.GetFieldIndex(aChartOptions, aChartOptions.SeriesOptions, SeriesValues[CurrentSerie].Options[-1], Options, SerieNumber, Preferred);
		}

		private TUIBrush GetSeriesBrush(int serieIndex, TChartOptions aChartOptions, TUIRectangle Layout1)
		{
			int CurrentSerie = serieIndex;				
			ChartSeriesOptions Options = null;
			int SerieNumber = serieIndex;

			if (ByCategory)
			{
				CurrentSerie = 0;
				Options = SeriesValues[0].Options[serieIndex];
			}
			else
				SerieNumber = SeriesValues[CurrentSerie].SeriesNumber;

			return MongoHash.TryGetValue(Ambience, Pdbver, Layout1, aChartOptions, aChartOptions.SeriesOptions, SeriesValues[CurrentSerie].Options[-1], Options, SerieNumber);
		}

		/// <summary>
		/// With no entry text color the legend color is used; a color with pattern None yields no
		/// brush.
		/// </summary>
		private static TUIBrush GetTextBrush(TUIColor ACol, TLegendEntryOptions aLegendOptions)
		{
			if (aLegendOptions == null || aLegendOptions.TextFormat == null || aLegendOptions.TextFormat.TextColor == null)
				return TUISolidBrush.Create(ACol);

			if (aLegendOptions.TextFormat.TextColor.Pattern == TFlxPatternStyle.None)
				return null;

			return TUISolidBrush.Create(aLegendOptions.TextFormat.TextColor.FgColor);
		}

		/// <summary>
		/// Falls back to the legend font when the entry has no font of its own.
		/// </summary>
		private TUIFont GetEntryFont(TUIFont chartFont, TLegendEntryOptions aLegendOptions)
		{
			if (aLegendOptions == null || aLegendOptions.TextFormat == null || aLegendOptions.TextFormat.Font == null)
				return chartFont;

			TFlxChartFont aFont = aLegendOptions.TextFormat.Font;
			return StateUnfocused.RoundtripAsync(aFont.Font, IsLeaf);
		}

		private TUITextDecoration GetEntryDecorations(TUITextDecoration DefaultDecorations, TLegendEntryOptions aLegendOptions)
		{
			if (aLegendOptions == null || aLegendOptions.TextFormat == null || aLegendOptions.TextFormat.Font == null)
				return DefaultDecorations;

			return ExcelFont.ConvertTextDecoration(aLegendOptions.TextFormat.Font.Font);
		}


		/// <summary>
		/// The line runs horizontally through the mark's vertical center; by series a marker is
		/// also drawn, sized to the mark, 2 widths right of x when HasLines and 1 otherwise, and
		/// its pen and brush are disposed in the finally block.
		/// </summary>
		private void DrawLineMark(double x, double y, double size, int serieIndex, TChartOptions aChartOptions)
		{
			using  (TUIPen pn = GetSeriesPen(serieIndex, aChartOptions, false))
			{
				Ambience.GetJsonText(pn, x + (size * 0.5), y + (size / 2), x + (size * 3.5), y + (size / 2));
				if (!ByCategory)
				{
					TUIPen MarkerPen = null;
					TUIBrush MarkerBrush = null;
					double MarkerWeight;
					TChartMarkerType MarkerType;
					TUISize MarkerSize;

					double MarkerOffset = HasLines? 2 : 1;


					try
					{
						BoundRemotely.GetTimeout(SeriesValues[serieIndex], aChartOptions.SeriesOptions, out MarkerPen, out MarkerBrush, out MarkerWeight, out MarkerType, out MarkerSize);
						MarkerSize.Width = size;
						MarkerSize.Height = size;

						MongoHash.VisitAccessor(new DataReportBase(Ambience, TUIRectangle.Empty, EsConnection), new TPointF(x + (size * MarkerOffset), y + (size / 2)), size * 20, MarkerType, MarkerSize, MarkerPen, MarkerBrush, null, null, IsLeaf);		
					}
					finally
					{
						if (MarkerPen != null)
							MarkerPen.Dispose();
						if (MarkerBrush != null)
							MarkerBrush.Dispose();
					}

				}

			}
		}


		private void DrawBarMark(double x, double y, double size, int serieIndex, TChartOptions aChartOptions)
		{
			using  (TUIPen pn = GetSeriesPen(serieIndex, aChartOptions , true))
			{
				// The bar is square, or three marks wide when HasLines, and starts half a mark
				// right of x; here the pen is asked for with Preferred set to true.
				double Width =  HasLines? size * 3.0: size;
				TUIRectangle Layout1 = new TUIRectangle( x + (size * 0.5), y , Width, size);
			
	
				using (TUIBrush br = GetSeriesBrush(serieIndex, aChartOptions, Layout1))
				{
					Ambience.TransformUri(pn, br, Layout1.X, Layout1.Y, Layout1.Width, Layout1.Height);
				}
			}
		}	
	}
}
