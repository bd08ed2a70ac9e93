/*
 * Builds, measures, places and draws a chart legend. Layout first picks the entries: one per
 * visible series, or one per data point of the first series when the chart shows a single
 * per-point group. It then measures each entry's text plus room for its icon, sizes and places
 * LegendRect from the legend placement, and finds how many entries fit in a row. DrawMiscWhite
 * paints the frame and then the entries, reading the BaseEntries, EmptyCellSize,
 * AlwaysDisplayValues, OnlyOneSeries and MaxStringsInLine state that Layout filled, so Layout must
 * run first. ShiftPositions lets the caller pull the plot edges away from a docked legend.
 */
using System;
using System.Text;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class IconCache: FnReader
	{
		/// <summary>
		/// Multiplier of the width of "a" in the legend font that is added to every entry for its
		/// icon when AlwaysDisplayValues is set; it leaves room for a line with a marker or a box
		/// three units wide.
		/// </summary>
		private const double WideIconSpacing = 4.5;
		internal const double LegendMargin = 5;
		/// <summary>
		/// The same multiplier when icons are one unit wide.
		/// </summary>
		private const double IconSpacing = 2.5;

		private TChartLegend Legend;
		private ChartSeries[] _Series;
		/// <summary>
		/// Entries built by GetEntries: TypeInfos holds the text, PreMaster the series or point
		/// index, and TypeConverters the size that CalculateEntriesMeasure stores.
		/// </summary>
		private DebugFieldInfo BaseEntries;
		private TUIRectangle LegendRect;
		/// <summary>
		/// Set when any visible Line or Scatter series has a line format; it widens every icon and
		/// its reserved spacing.
		/// </summary>
		private bool AlwaysDisplayValues;
		/// <summary>
		/// Entries drawn per row; equal to the entry count when they all share one row.
		/// </summary>
		private int MaxStringsInLine;
		/// <summary>
		/// Measured size of one "a" in the legend font, used as the unit for icon size and spacing.
		/// </summary>
		private TUISize EmptyCellSize;
		/// <summary>
		/// True when entries stand for the data points of series 0 instead of for series.
		/// </summary>
		private bool OnlyOneSeries;
		
		internal IconCache(NestedEnum aOwner, 
			ExcelFile aWorkbook, SC_ACTION_TYPE aDrawOptions, ExcelChart aChart, 
			TUIRectangle aChartRect, 
			ChartSeries[] aSeries, 
			FindByCommand aManager, double aScaleFactor, 
			TChartOptions[] aChartOptions)
			: base(aOwner, aWorkbook, aDrawOptions, aChart, aChartRect, aManager, aScaleFactor, aChartOptions)
		{
			Legend = Normals.GetChartLegend();
			_Series = aSeries;
		}

		internal TUIRectangle GetLegendRectangle()
		{
			return LegendRect;
		}

		/// <summary>
		/// Gives the legend's Placement, or NotDocked when there is no legend.
		/// </summary>
		internal TChartLegendPos GetLegendPosition()
		{
			if (Legend == null)
				return TChartLegendPos.NotDocked;

			if (Legend.Placement != TChartLegendPos.NotDocked)
				return Legend.Placement;

			return TChartLegendPos.NotDocked;
		}


		
		/// <summary>
		/// Creates the legend entries, measures them and calculates the rectangle where the legend will be drawn.
		/// </summary>		
		internal void Layout(double LegendYOrigin)
		{
			// Without a legend the rectangle is zero-sized and ShiftPositions leaves the plot
			// edges alone.
			if (Legend == null)
			{
				LegendRect = new TUIRectangle(0, 0, 0, 0);
				return;
			}

			// GetEntries must run before CalculateEntriesMeasure because it sets
			// AlwaysDisplayValues, which chooses the icon spacing.
			BaseEntries = GetEntries(StagedEvents);
			CalculateEntriesMeasure();

			switch (Legend.Placement)
			{
				case TChartLegendPos.Bottom:
					DockBottomTop(false, LegendYOrigin);
					break;
				case TChartLegendPos.Corner:
					DockSidesVertical(Legend.Placement, LegendYOrigin);
					break;
				case TChartLegendPos.Top:
					DockBottomTop(true, LegendYOrigin);
					break;
				case TChartLegendPos.Right:
					DockSidesVertical(Legend.Placement, LegendYOrigin);
					break;
				case TChartLegendPos.Left:
					DockSidesVertical(Legend.Placement, LegendYOrigin);
					break;
				default:
					// For undocked legends X and Y are fractions of 4000 of HmacLength, so X =
					// 2000 puts the left edge at the middle of its width. The available size is
					// divided by FactoryLock before asking the legend for its size, and the result
					// is multiplied back.
					LegendRect = new TUIRectangle(HmacLength.Left + HmacLength.Width * Legend.X / 4000.0, HmacLength.Top + HmacLength.Height * Legend.Y / 4000.0, Legend.WidthInPoints(HmacLength.Width / FactoryLock) * FactoryLock, Legend.HeightInPoints(HmacLength.Height / FactoryLock) * FactoryLock);
					break;
			}

			// Runs last because the row capacity depends on the final LegendRect.Width.
			FindNumColumns3();
		}

		private void DockSidesVertical(TChartLegendPos Placement, double LegendYOrigin)
		{
			double Width, MaxEntryHeight;
			GetMaxWidthAndHeightForVertical(out Width, out MaxEntryHeight);
			
			// A zero width means no entries, so the legend collapses to a point on the left edge,
			// or on the right edge for Right and Corner.
			if (Width == 0)
			{
				LegendRect = new TUIRectangle(Placement == TChartLegendPos.Left ? HmacLength.Left : HmacLength.Right, HmacLength.Top, 0, 0);
				return; // empty Legend
			}

			double Height;
			// A side legend may take at most a third of HmacLength's width, for example 200 of
			// 600. When clamped, GetHeight wraps each entry's text to that width and sums the
			// results.
			if (Width > HmacLength.Width / 3)
			{
				Width = HmacLength.Width / 3;
				Height = GetHeight(Width);
			}
			else
			{
				// Otherwise every entry gets the tallest entry's height plus 5. Ceiling of Count *
				// 1.0 is just Count, so 4 entries 12 high give 68.
				Height = Math.Ceiling(BaseEntries.Count * 1.0) * (MaxEntryHeight + 5);
			}
			// The height is capped so that 10 units plus the LegendYOrigin offset stay free.
			double maxH = HmacLength.Height - 10 - LegendYOrigin;
			if (Height > maxH)
				Height = maxH;

			double w = Width;
			switch (Placement)
			{
				// Corner sits near the top right and moves 5 further down when taller than a third
				// of HmacLength; ShiftPositions applies the same third-height test.
				case TChartLegendPos.Corner:
					double hic = 0;
					if (Height > HmacLength.Height / 3)
						hic += 5;

					LegendRect = new TUIRectangle(HmacLength.Right - w - 7, HmacLength.Top + 10 + LegendYOrigin + hic, w + 4, Height);
					break;
				case TChartLegendPos.Right:
					// Right and Left are centred vertically on HmacLength, offset by LegendYOrigin
					// and 5 up. The rectangle is 4 wider than the widest entry, leaving 3 units to
					// the right edge for Right placement.
					LegendRect = new TUIRectangle(HmacLength.Right - w - 7, LegendYOrigin + (HmacLength.Top + HmacLength.Bottom - Height) / 2 - 5, w + 4, Height);
					break;
				case TChartLegendPos.Left:
					LegendRect = new TUIRectangle(HmacLength.Left + 2, LegendYOrigin + (HmacLength.Top + HmacLength.Bottom - Height) / 2 - 5, w + 4, Height);
					break;
			}
		}
		
		/// <summary>
		/// Sums the wrapped height of each entry's text at the given width, plus 5 per entry;
		/// entries with null text add nothing.
		/// </summary>
		private double GetHeight(double Width)
		{
			TUIFont font = GetLegendFont();
			double ret = 0;
			for (int i = 0; i < BaseEntries.Count; i++)
			{
				if (BaseEntries[i].TypeInfos == null) continue;

				OPWrapper1 lines = new OPWrapper1();
				Health Hyphenator = new Health();
				TUISize sz;
				TypeOfMember.TestScope(CreateHandler, EnqueuedKeys, FactoryLock, new Create(new TRichString(BaseEntries[i].TypeInfos), TFlxReadingOrder.Context), font, Width, lines, out sz, false, Hyphenator, null);
				ret += sz.Height + 5;						
			}
			return ret;
		}
		
		/// <summary>
		/// Largest measured width and height over all entries, each measured separately; both are 0
		/// when there are no entries.
		/// </summary>
		private void GetMaxWidthAndHeightForVertical(out double Width, out double Height)
		{
			Width = 0;
			Height = 0;
			for (int i = 0; i < BaseEntries.Count; i++)
			{
				double w = BaseEntries[i].TypeConverters.Width;
				if (w > Width)
					Width = w;

				double h = BaseEntries[i].TypeConverters.Height;
				if (h > Height)
					Height = h;
			}
		}

		/// <summary>
		/// Tries a single row first, and uses ReduceWidth's equal columns when the row does not
		/// fit. The rectangle is centred horizontally with 6 units of margin on each side. A top
		/// legend starts 10 plus LegendYOrigin below the top edge; a bottom legend ends 8 above the
		/// bottom edge.
		/// </summary>
		private void DockBottomTop(bool DockInTop, double LegendYOrigin)
		{
			double YMargin = 4;
			double XMargin = 6;
			double TotalW, TotalH;
			if (!GetTotalWidthAndHeight(out TotalW, out TotalH))
				ReduceWidth(out TotalW, out TotalH);									

			double yTop = DockInTop? 
				HmacLength.Top + 5 + LegendYOrigin + 5: 
				HmacLength.Bottom - TotalH - YMargin * 2;

			LegendRect = new TUIRectangle((HmacLength.Left + HmacLength.Right - TotalW) / 2 - XMargin, yTop, TotalW + 2 * XMargin, TotalH + YMargin);
		}

		/// <summary>
		/// Gets Total Width and Height with the current width. Returns false if the Width is too small.
		/// </summary>
		private bool GetTotalWidthAndHeight(out double Width, out double Height)
		{
			Width = 0;
			double currW = 0;
			Height = 0;

			double currMaxH = 0;

			// The loop runs one step past the last entry, adding width 0, so that this final pass
			// closes the row. With 100 units available and widths 40, 50, 30, the sum reaches 90,
			// then 120 passes the limit and the method returns false. With no entries it returns
			// true with both sizes 0.
			for (int i = 0; i <= BaseEntries.Count; i++)
			{
				double w = 0;
				if (i < BaseEntries.Count)
				{
					if (BaseEntries[i].TypeConverters.Height > currMaxH)
						currMaxH = BaseEntries[i].TypeConverters.Height;

					w = BaseEntries[i].TypeConverters.Width;
				}

				if (currW + w > HmacLength.Width - 10 || i == BaseEntries.Count)
				{
					if (currW > Width)
						Width = Math.Min(currW, HmacLength.Width - 10);

					Height += currMaxH;
					return i == BaseEntries.Count;
				}
				
				currW += w;
			}
			
			return true;
		}
		

		/// <summary>
		/// The entries don't fit in one line, so they are arranged in columns of the widest entry.
		/// </summary>
		private void ReduceWidth(out double Width, out double Height)
		{
			double MaxWidth, MaxHeight;
			GetMaxWidthAndHeightForVertical(out MaxWidth, out MaxHeight);
			if (MaxWidth == 0)
			{
				Width = 0;
				Height = 0;
				return; // empty Legend				
			}

			// cols is a double so that the division below is not integer division. For example,
			// 290 available units and a widest entry of 70 give 4 columns and width 280; 10
			// entries then need Ceiling(2.5) = 3 rows of the tallest height.
			double cols = (int)Math.Floor((HmacLength.Width - 10) / MaxWidth);
			if (cols < 1) cols = 1;
			Width = cols * MaxWidth;
			Height = Math.Ceiling(BaseEntries.Count / cols) * MaxHeight;			
		}

        /// <summary>
        /// Determines whether the specified entry is hidden.
        /// </summary>
        /// <param name="SeriesIndex">Index of the series.</param>
        /// <param name="EntryIndex">Index of the entry.</param>
        /// <returns>
        ///     <c>true</c> if the specified entry is hidden; otherwise, <c>false</c>.
        /// </returns>
		private bool EntryIsHidden(int SeriesIndex, int EntryIndex)
		{
			// A series index out of range, or a series without DataValues, counts as hidden.
			// Callers pass -1 to ask about a series' own entry and a point index otherwise.
			if (SeriesIndex < 0 || SeriesIndex >= _Series.Length || _Series[SeriesIndex].DataValues == null) return true;

			return _Series[SeriesIndex].LegendOptions[EntryIndex] != null && _Series[SeriesIndex].LegendOptions[EntryIndex].EntryDeleted;
		}

        /// <summary>
        /// Returns true if the chart type is drawn with lines.
        /// </summary>
		private static bool IsLinear(TChartType t)
		{
			return t == TChartType.Line || t == TChartType.Scatter;
		}

        /// <summary>
        /// Returns true if the series has a line format.
        /// </summary>
		private bool IsDifferent(TChartOptions ChartOptions, int SeriesIndex)
		{
			// The pen is disposed at once; only whether one exists matters.
			using (TUIPen p = GetLineFormat(SeriesIndex, ChartOptions, false))
			{
				return p != null;
			}
		}

        /// <summary>
        /// Gets the legend entries to draw.
        /// </summary>
		private DebugFieldInfo GetEntries(TChartOptions[] ChartOptions)
		{
			// OnlyOneSeries survives only if every series uses options group 0 and that group is
			// per-point by HasEntryPerSeries. With no series at all it stays true and the list is
			// empty.
			OnlyOneSeries = true;
			AlwaysDisplayValues = false;
			for (int i = 0; i < _Series.Length; i++)
			{
				int ci = _Series[i].ChartOptionsIndex;

				if (HasEntryPerSeries(ChartOptions, ci))
					OnlyOneSeries = false;

				if (ci > 0)
					OnlyOneSeries = false;

				if (IsLinear(ChartOptions[ci].ChartType) && !EntryIsHidden(i, -1) && IsDifferent(ChartOptions[ci], i))
					AlwaysDisplayValues = true;
			}

			if (OnlyOneSeries)
			{
				DebugFieldInfo ret = new DebugFieldInfo();
				if (_Series.GetLength(0) != 0 && _Series[0].DataValues != null)
				{
					for (int j = 0; j < _Series[0].DataValues.Length; j++)
					{
						if (!EntryIsHidden(0, j))
						{
							// Without categories, points are numbered from 1, so the third point
							// reads "3". With categories, points beyond the category array get no
							// entry.
							if (_Series[0].CategoriesValues == null)
							{
								ret.Add(new MemberSpec((j + 1).ToString(CultureInfo.CurrentCulture), j));
							}
							else if (j < _Series[0].CategoriesValues.Length)
							{
								ret.Add(new MemberSpec(OrMatcher.BindSelect(_Series[0].CategoriesValues[j]), j));
							}
							
						}
					}
				}
				return ret;
			}
			else
			{
				// Each visible series gets one entry, tagged with its index in _Series.
				DebugFieldInfo ret = new DebugFieldInfo();
				for (int j = 0; j < _Series.Length; j++)
				{
					int i = j;
					if (!EntryIsHidden(i, -1))
					{
						ret.Add(new MemberSpec(SeriesName(_Series[i].TitleValue, _Series[i].SeriesNumber), j));
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// Returns false when the chart shows one legend entry for each point instead of one for each series.
		/// </summary>
		private static bool HasEntryPerSeries(TChartOptions[] ChartOptions, int Index)
		{
			if (ChartOptions[Index].ChartType == TChartType.Pie)
				return false;

			if (ChartOptions[Index].ChangeColorsOnEachSeries && ChartOptions.Length == 1)
				return false;

			return true;
		}

		/// <summary>
		/// Name of a series.
		/// </summary>		
		internal static string SeriesName(object Title, int SeriesNumber)
		{
			// A series without a title gets the TxtSeries message followed by SeriesNumber + 1, so
			// series 0 is numbered 1.
			if (Title == null) return FlexCel.Core.FlxMessages.GetString(FlexCel.Core.FlxMessage.TxtSeries) + (SeriesNumber + 1).ToString(CultureInfo.CurrentCulture);
			return OrMatcher.BindSelect(Title);
		}


		/// <summary>
		/// Gets all entries widths and heights
		/// </summary>
		private void CalculateEntriesMeasure()
		{
			// This value is provisional; FindNumColumns3 recomputes it once LegendRect is known.
			MaxStringsInLine = BaseEntries.Count;

			TUIFont font = GetLegendFont();

			Create emptyCell = new Create((TRichString)"a", TFlxReadingOrder.LeftToRight);

			EmptyCellSize = CreateHandler.GetEventRecord(emptyCell, font, null);
			double spaces;
			// With "a" measuring 6 wide, each entry gains 27 units with wide icons and 15
			// otherwise.
			if (AlwaysDisplayValues)
				spaces = EmptyCellSize.Width * WideIconSpacing;
			else
				spaces = EmptyCellSize.Width * IconSpacing;

			for (int i = 0; i < BaseEntries.Count; i++)
			{
				Create cell = new Create((TRichString)BaseEntries[i].TypeInfos, TFlxReadingOrder.Context);
				TUISize Tsz = CreateHandler.GetObjectData(cell, font, null);
				TUISize csz = new TUISize(Tsz.Width + spaces, Tsz.Height);

				BaseEntries[i].TypeConverters = csz;
			}
		}


		private void FindNumColumns3()
		{
			MaxStringsInLine = BaseEntries.Count;
			double w = 0;
			// The sum of entry widths is compared against the legend width minus 8.
			double totalWidth = LegendRect.Width - 10 + 2;
			for (int i = 0; i < BaseEntries.Count; i++)
			{
				TUISize sz = BaseEntries[i].TypeConverters;
				if (sz.Width > 0)
				{
					if (w < totalWidth)
						w += sz.Width;

					// Per-row capacity is the smallest LegendRect.Width / entry width over all
					// entries, at least 1. Entries of 90, 90, 90 in a 208-wide legend sum to 270,
					// over 200, so 2 fit per row.
					int line = (int)(LegendRect.Width / sz.Width);
					if (line < 1) line = 1;
					if (line < MaxStringsInLine)
						MaxStringsInLine = line;
				}
				// Scanning stops early once the capacity is already 1 and the widths have
				// overflowed.
				if (MaxStringsInLine <= 1 && w > totalWidth) break;
			}

			if (w <= totalWidth)
				MaxStringsInLine = BaseEntries.Count; //It fits on the cell, no need to reduce rows.
		}

		internal void DrawMiscWhite()
		{
			if (Legend == null) return;
			DrawMisc();
			// The frame is drawn even when there are no entries.
			if (BaseEntries.Count <= 0) return;
			DrawEntries(EnqueuedKeys);
		}

		internal void DrawMisc()
		{
			// Black and White are passed as the default colours to the frame pen and brush
			// helpers.
			using (TUIPen p = EofHandler.HandleCreated(Legend.Frame, Colors.Black))
			{
				using (TUIBrush b = AttrRegSym.SwitchMode7(CreateHandler, Joins, LegendRect, Legend.Frame, Colors.White))
				{
					CreateHandler.ProcessObject(p, b, LegendRect.X, LegendRect.Y, LegendRect.Width, LegendRect.Height);
				}
			}
		}

		/// <summary>
		/// Draws the legend entries.
		/// </summary>		
		internal void DrawEntries(FindByCommand aManager)
		{
			if (BaseEntries == null) return;
			if (MaxStringsInLine < 1 || BaseEntries.Count <= 0) return;
			
			TUIFont font = GetLegendFont();
			TUITextDecoration FontStyle = GetTextDecoration();
			TUIColor textColor = Colors.Black;
			if (Legend.TextOptions != null && Legend.TextOptions.TextColor != null)
				textColor = Legend.TextOptions.TextColor.FgColor;

			// Width of one column, not a height: the legend width divided by entries per row. With
			// 7 entries and 3 per row, rows is 6 / 3 + 1 = 3.
			double rheight = LegendRect.Width / MaxStringsInLine;
			int rows = (BaseEntries.Count - 1) / MaxStringsInLine + 1;
			double cIconWidth = AlwaysDisplayValues ? 
				EmptyCellSize.Width * WideIconSpacing: 
				EmptyCellSize.Width * IconSpacing;
			// Nothing is drawn when a column is no wider than the icon.
			if (rheight <= cIconWidth) return;

			double[] MaxCellHeight = new double[rows];
			double[,] cTotalheights = new double[rows, MaxStringsInLine];
			OPWrapper1[,] Library = new OPWrapper1[rows, MaxStringsInLine];
			CalculatesHeight(aManager, font, rheight, cIconWidth, MaxCellHeight, cTotalheights, Library);

			double RectH = 0;
			for (int i = 0; i < MaxCellHeight.Length; i++)
			{
				RectH += MaxCellHeight[i];
			}


			if (RectH <= 0) return;
			// When rows are too tall, every height, including each wrapped line's Comment value
			// used as its height below, shrinks to 70%. Rows from the first one that still
			// overflows are dropped: rows of 30 and 30 in a 50-high legend become 21 and 21, and
			// both fit.
			if (RectH > LegendRect.Height)
			{
				RectH = 0;
				for (int i = 0; i < MaxCellHeight.Length; i++)
				{
					MaxCellHeight[i] *= 0.7;
					for (int j = 0; j < MaxStringsInLine; j++)
					{
						cTotalheights[i, j] = cTotalheights[i, j] * 0.7;
						if (Library[i, j] != null)
						{
                            for (int k = 0; k < Library[i, j].Count; k++)
							{
								Library[i, j][k].Comment *= 0.7;
							}
						}
					}
					if (RectH + MaxCellHeight[i] > LegendRect.Height)
					{
						rows = i;
						break;
					}
					RectH += MaxCellHeight[i];
				}
				if (RectH <= 0 || rows <= 0) return;
			}

			// Leftover height is shared equally between rows, and half of one share goes above the
			// first row.
			double lastrowLegendSpacing = (LegendRect.Height - RectH) / rows;
			double vlrsp = GetWordDistance();
			int Ord = -1;
			double Y = lastrowLegendSpacing / 2;
			#region Rows
			for (int r = 0; r < rows; r++)
			{
				double X = vlrsp;
				for (int c = 0; c < MaxStringsInLine; c++)
				{
					// Ord advances for every cell, empty or not, so it always equals r *
					// MaxStringsInLine + c, the index into BaseEntries.
					Ord++;
					OPWrapper1 mi = Library[r, c];
					if (mi != null && mi.Count > 0)
					{
						double width = BaseEntries[Ord].TypeConverters.Width + vlrsp;
						// The icon is a square one unit wide, half a unit in from X, centred on
						// the first wrapped line.
						DrawIcon(LegendRect.X + EmptyCellSize.Width / 2 + X, LegendRect.Y + Y + ((mi[0].Comment - EmptyCellSize.Width) / 2), EmptyCellSize.Width, BaseEntries[Ord].PreMaster);


						TLegendEntryOptions q = null;
						// Per-entry text options come from series 0's point options in per-point
						// mode, or from the series' own entry (-1).
						if (OnlyOneSeries)
							q = _Series[0].LegendOptions[BaseEntries[Ord].PreMaster];
						else
							q = _Series[BaseEntries[Ord].PreMaster].LegendOptions[-1];

						//Text color
						using (TUIBrush b = GetTextBrush(textColor, q))
						{
							//Font
							TUIFont sfont = GetDefault(font, q);

							//FontStyle
							TUITextDecoration sFontStyle = GetEntryTextDecoration(FontStyle, q);

							double h = 0;
							for (int ci = 0; ci < mi.Count; ci++) //draw cell
							{
								h += mi[ci].Comment;
								// Once the summed line height passes the row height, the
								// overflowing line is drawn between the two CreateHandler calls
								// placed around it, and the remaining lines of that entry are
								// skipped.
								if (h > MaxCellHeight[r])
								{
									CreateHandler.GetMemberMap();
									CreateHandler.SquarePositive(new TUIRectangle(LegendRect.X + X, LegendRect.Y + Y, width, MaxCellHeight[r]));
								}

								// Text starts after the reserved icon width.
								double cellwidth = LegendRect.X + cIconWidth + X;

								CreateHandler.OnMouseDown(mi[ci].TokenParameter, sfont, sFontStyle, b, ref cellwidth, LegendRect.Y + Y + ((MaxCellHeight[r] - cTotalheights[r, c]) / 2) + h, false, mi[ci].ReadBytes, null);
								if (h > MaxCellHeight[r])
								{
									CreateHandler.BlockAndBail();
									break;
								}
							}
						}
						X += width;
					}
					// In multi-row layouts each cell starts at a multiple of the column width,
					// whatever the entry widths.
					if (MaxStringsInLine != BaseEntries.Count)
						X = rheight * (c + 1);
				}
				Y += MaxCellHeight[r] + lastrowLegendSpacing;
			}
			#endregion
		}

		private double GetWordDistance()
		{
			if (MaxStringsInLine != BaseEntries.Count || BaseEntries.Count <= 1) return 0;

			double s = 0;
			for (int i = 0; i < BaseEntries.Count; i++)
			{
				s += BaseEntries[i].TypeConverters.Width;
			}

			// Spreads the free width evenly around single-row entries: a 305-wide legend with
			// entries of 100 and 100 gives (300 − 200) / 3 ≈ 33.3.
			return Math.Max(0, (LegendRect.Width - 5 - s) / (BaseEntries.Count + 1));
		}

		private void CalculatesHeight(FindByCommand aManager, TUIFont font, double Width, double cIconWidth, double[] MaxCellHeights, double[,] cTotalheights, OPWrapper1[,] Library)
		{
            int col = 0;
            int row = 0;
            for (int i = 0; i < BaseEntries.Count; i++)
            {
                if (BaseEntries[i].TypeInfos != null)
                {
                    OPWrapper1 ls = new OPWrapper1();
                    Health Hyphenator = new Health();
                    TUISize sz;
                    // A single row with several entries wraps each text at its own measured width;
                    // otherwise it wraps at the column width minus the icon. Entries with null
                    // text keep their cell but leave it empty.
                    double rw = BaseEntries.Count == MaxStringsInLine && MaxStringsInLine > 1 ? BaseEntries[i].TypeConverters.Width : Width - cIconWidth;
                    TypeOfMember.TestScope(CreateHandler, aManager, FactoryLock, new Create(new TRichString(BaseEntries[i].TypeInfos), TFlxReadingOrder.Context), font, rw, ls, out sz, false, Hyphenator, null);
                    if (MaxCellHeights[row] < sz.Height) MaxCellHeights[row] = sz.Height;
                    cTotalheights[row, col] = sz.Height;
                    Library[row, col] = ls;
                }
                col++;
                if (col >= MaxStringsInLine)
                {
                    col = 0;
                    row++;
                }
            }
		}


		private TUIFont GetLegendFont()
		{
			TUIFont font;
			// Uses the legend's own text font when set, otherwise the font from
			// Normals.DefaultFont.
			if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
				font = EnqueuedKeys.FindTypeMapFor(Legend.TextOptions.Font.Font, FactoryLock);
			else
				font = EnqueuedKeys.FindTypeMapFor(Normals.DefaultFont.Font, FactoryLock);

			return font;
		}

		private TUITextDecoration GetTextDecoration()
		{
			if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
				return ExcelFont.ConvertTextDecoration(Legend.TextOptions.Font.Font);
			else
				return ExcelFont.ConvertTextDecoration(Normals.DefaultFont.Font);
		}

		private void DrawIcon(double x, double y, double s, int i)
		{
			int j;
			// In per-point mode every icon uses series 0's options group, while i still selects
			// the point.
			if (OnlyOneSeries)
				j = 0;
			else
				j = i;
			int k = _Series[j].ChartOptionsIndex;
			if (IsLinear(StagedEvents[k].ChartType))
				DrawLinearIcon(x, y, s, i, StagedEvents[k]);
			else
				DrawColumnIcon(x, y, s, i, StagedEvents[k]);
		}

		private TUIPen GetLineFormat(int SeriesIndex, TChartOptions x, bool IsColumn)
		{
			int si = SeriesIndex;
			ChartSeriesOptions SOpt = null;
			int tsi = SeriesIndex;
			// In per-point mode the point's own options from series 0 are passed, with the point
			// index in place of the series number; otherwise the series' own options and
			// SeriesNumber are used.
			if (OnlyOneSeries)
			{
				si = 0;
				SOpt = _Series[0].Options[SeriesIndex];
			}
			else
				tsi = _Series[si].SeriesNumber;

			return EofHandler.ColumnType(x, x.SeriesOptions, _Series[si].Options[-1], SOpt, tsi, IsColumn);
		}

		private TUIBrush GetFillFormat(int i, TChartOptions x, TUIRectangle r)
		{
			int si = i;
			ChartSeriesOptions SOpt = null;
			int tsi = i;
			if (OnlyOneSeries)
			{
				si = 0;
				SOpt = _Series[0].Options[i];
			}
			else
				tsi = _Series[si].SeriesNumber;

			return AttrRegSym.ScanChildren(CreateHandler, Joins, r, x, x.SeriesOptions, _Series[si].Options[-1], SOpt, tsi);
		}

		private static TUIBrush GetTextBrush(TUIColor bgcolor, TLegendEntryOptions cleo)
		{
			if (cleo == null || cleo.TextFormat == null || cleo.TextFormat.TextColor == null)
				return TUISolidBrush.Create(bgcolor);

			// A text colour whose pattern is None gives a null brush.
			if (cleo.TextFormat.TextColor.Pattern == SSM.None) return null;


			return TUISolidBrush.Create(cleo.TextFormat.TextColor.FgColor);
		}

		private TUIFont GetDefault(TUIFont DefaultFont, TLegendEntryOptions cleo)
		{
			// An entry's own font overrides the legend font.
			if (cleo == null || cleo.TextFormat == null || cleo.TextFormat.Font == null)
				return DefaultFont;

			TFlxChartFont clf = cleo.TextFormat.Font;
			return EnqueuedKeys.FindTypeMapFor(clf.Font, FactoryLock);
		}

		private TUITextDecoration GetEntryTextDecoration(TUITextDecoration ddTextDecoration, TLegendEntryOptions cleo)
		{
			if (cleo == null || cleo.TextFormat == null || cleo.TextFormat.Font == null) return ddTextDecoration;
			return ExcelFont.ConvertTextDecoration(cleo.TextFormat.Font.Font);
		}

		private void DrawLinearIcon(double cx, double y, double s, int i, TChartOptions x)
		{
			using (TUIPen p = GetLineFormat(i, x, false))
			{
				// The line runs from 0.5 to 3.5 icon units at mid height. A marker is added only
				// for series entries, at 2 units with wide icons and at 1 otherwise.
				CreateHandler.CharLeft(p, cx + s * 0.5, y + s / 2, cx + s * 3.5, y + s / 2);
				if (OnlyOneSeries == false)
				{
					TUIPen DataPointMarkerPen = null;
					TUIBrush DataPointMarkerFill = null;
					double DataPointMarkerSize;
					TChartMarkerType dataPointMarkerType;
					double MarkerPos = AlwaysDisplayValues ? 2 : 1;
					try
					{
						TUISize VZSize;
						EofHandler.AppendFormat(_Series[i], x.SeriesOptions, out DataPointMarkerPen, out DataPointMarkerFill, out DataPointMarkerSize, out dataPointMarkerType, out VZSize);
						VZSize.Width = s; VZSize.Height = s;
						AttrRegSym.SetHtml(new BookSearchItem(CreateHandler, TUIRectangle.Empty, HmacLength), new TPointF(cx + s * MarkerPos, y + s / 2), s * 20, dataPointMarkerType, VZSize, DataPointMarkerPen, DataPointMarkerFill, null, null, FactoryLock);
					}
					finally
					{
						// The pen and fill from AppendFormat are disposed even if drawing throws.
						if (DataPointMarkerPen != null)
							DataPointMarkerPen.Dispose();
						if (DataPointMarkerFill != null)
							DataPointMarkerFill.Dispose();
					}
				}
			}
		}

		private void DrawColumnIcon(double cx, double y, double s, int i, TChartOptions x)
		{
			using (TUIPen p = GetLineFormat(i, x, true))
			{
				// The box is 3 units wide when AlwaysDisplayValues is set, otherwise square.
				double cxSize = AlwaysDisplayValues? s * 3: s;
				TUIRectangle LgRect = new TUIRectangle(cx + s * 0.5, y, cxSize, s);
				using (TUIBrush f = GetFillFormat(i, x, LgRect))
				{
					CreateHandler.ProcessObject(p, f, LgRect.X, LgRect.Y, LgRect.Width, LgRect.Height);
				}
			}
		}

		internal void ShiftPositions(ref double Left, ref double Top, ref double Right, ref double Bottom)
		{
			// Moves the facing edge to 5 units from the legend. A Corner legend lowers Top only
			// when it is at most a third of HmacLength's height, and undocked legends change
			// nothing.
			if (Legend == null || Legend.CanOverlapWithChart) return;
			switch (Legend.Placement)
			{
				case TChartLegendPos.Bottom:
					Bottom = LegendRect.Top - 5;
					return;
				case TChartLegendPos.Corner:
					if (LegendRect.Height <= HmacLength.Height / 3) Top = LegendRect.Bottom + 5;
					Right = LegendRect.Left - 5;
					return;
				case TChartLegendPos.Top:
					Top = LegendRect.Bottom + 5;
					return;
				case TChartLegendPos.Right:
					Right = LegendRect.Left - 5;
					return;
				case TChartLegendPos.Left:
					Left = LegendRect.Right + 5;
					return;
			}
		}
	}
}
