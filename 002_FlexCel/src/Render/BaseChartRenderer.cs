/*
 * Lays out and paints a chart legend. GeoNearHit holds the shared drawing context: workbook,
 * canvas, chart, chart rectangle, style provider, font cache, scale and per-group chart options.
 * Launchpad3 builds on that context and must be driven in order. CtorNullSigner builds one entry
 * per category or per series, measures them, places LegendRect by the legend's placement and picks
 * a column count. Input1 then draws the frame and the entries into that rectangle, and
 * ReadSerString shrinks the plot bounds to avoid it. With no legend, each step returns early or
 * yields an empty rectangle.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Globalization;

namespace FlexCel.Render
{
	#region GeoNearHit

	/// <summary>
	/// Keeps the rendering context passed at construction for subclasses to read while sizing and
	/// drawing. EmSize multiplies sizes given in points, as in the not-docked legend bounds and the
	/// font loads.
	/// </summary>
	internal class GeoNearHit
	{
        #region Properties

        protected ExcelFile ColBegin;
		protected EmittedLinkTo HiddenFrame;
		internal ExcelChart CommandCaches;
		protected TUIRectangle MimeTypes;
		protected MvxRequestedBy ConstKey;
        internal TChartOptions[] CombinedFlags;
        protected OtherSource Escape;
        protected double EmSize;
            internal GeoNearHit(MvxRequestedBy styleProvider, ExcelFile workbook, EmittedLinkTo canvas, ExcelChart chart, TUIRectangle chartRect, OtherSource fontCache, double scale, TChartOptions[] chartOptions)
            {
                this.ConstKey = styleProvider;
                this.HiddenFrame = canvas;
                this.CommandCaches = chart;
                this.MimeTypes = chartRect;
                this.ColBegin = workbook;
                this.Escape = fontCache;
                this.EmSize = scale;
                this.CombinedFlags = chartOptions;
            }
            #endregion

    }
		#endregion

	#region MyObject

    /// <summary>
    /// List of legend entries. Each TChartContext is used with ParentContext as its text,
    /// SendSignal as the category or series index it stands for, and OneToMany as its measured
    /// size.
    /// </summary>
    internal class OAuthWorkflow: List<TChartContext>
    {
	}
    #endregion

    #region Launchpad3

    /// <summary>
    /// Legend renderer for one chart. CtorNullSigner writes its layout state: Entries, LegendRect,
    /// ColCount, SymbolSize, ByCategory and HasLineSymbols. The painting and overlap methods read
    /// that state, so they must not run before CtorNullSigner.
    /// </summary>
    internal class Launchpad3: GeoNearHit
    {
        #region Constants

        /// <summary>
        /// Multiples of the width of "a" in the legend font, reserved before each entry's text for
        /// its symbol. The larger factor applies when any entry has a line symbol, so every entry
        /// gets the same room.
        /// </summary>
        private const double LineSymbolWidthFactor = 4.5;
        private const double SymbolWidthFactor = 2.5;
        /// <summary>
        /// Used as a gap of 5 in several places: between stacked side-legend entries, as the extra
        /// push-down of a tall corner legend, and as the upward shift of left and right legends.
        /// </summary>
        internal const double HasPaddingLeft = 5;
        #endregion

        #region Fields

        #region Legend
        /// <summary>
        /// Null when the chart has no legend; every step then returns early or leaves an empty
        /// rectangle.
        /// </summary>
        private TChartLegend Legend;
        private ChartSeries[] LegendSeries;
            #endregion

        /// <summary>
        /// Filled by CreateEntries. The list order is the row-major order in which grid cells are
        /// laid out and painted.
        /// </summary>
        private OAuthWorkflow Entries;
            private TUIRectangle LegendRect;
            /// <summary>
            /// True when the legend lists the points of the first series instead of one entry per
            /// series. It also decides which series and point options the symbols and entry formats
            /// come from.
            /// </summary>
            private bool ByCategory;

        /// <summary>
        /// Number of grid columns used for painting. It equals Entries.Count when every entry fits
        /// on one row, which switches painting to packed, evenly spaced entries.
        /// </summary>
        private int ColCount;

        /// <summary>
        /// Measured size of "a" in the legend font; its width is the symbol size and the base of
        /// the symbol space.
        /// </summary>
        private TUISize SymbolSize;
        /// <summary>
        /// True when at least one non-deleted line or scatter series has a pen. It widens the
        /// symbol space, and box symbols become three symbol widths.
        /// </summary>
        private bool HasLineSymbols;

            #endregion

        #region Creator

        internal Launchpad3(MvxRequestedBy styleProvider, ExcelFile workbook, EmittedLinkTo canvas, ExcelChart chart, TUIRectangle chartRect, ChartSeries[] series, OtherSource fontCache, double scale, TChartOptions[] chartOptions) :
            base(styleProvider, workbook, canvas, chart, chartRect, fontCache, scale, chartOptions)
        {
            // The legend may be null here. The series array supplies entry texts, deletion flags
            // and symbol styles.
            Legend = CommandCaches.GetChartLegend();
            LegendSeries = series;
        }
            #endregion

        #region Properties
        /// <summary>
        /// Meaningful only after CtorNullSigner has set LegendRect.
        /// </summary>
        internal TUIRectangle BrokenMethod()
        {
            return LegendRect;
        }

        /// <summary>
        /// Returns NotDocked without a legend. Otherwise both remaining branches return the
        /// placement unchanged.
        /// </summary>
        internal TChartLegendPos SansInterface()
        {
            if (Legend == null) return TChartLegendPos.NotDocked;

            if (Legend.Placement != TChartLegendPos.NotDocked) return Legend.Placement;

            return TChartLegendPos.NotDocked;
        }

            #endregion

        #region SetBounds & Co.

        /// <summary>
        /// Computes the legend layout; topOffset is space already taken at the top of the chart
        /// area, and each placement accounts for it. Entries must be built and measured first,
        /// because every sizing helper reads their measured sizes. CalcColCount comes last because
        /// it uses the final LegendRect width.
        /// </summary>
        internal void CtorNullSigner(double topOffset)
        {
            if (Legend == null)
            {
                LegendRect = new TUIRectangle(0, 0, 0, 0);
                return;
            }
            Entries = CreateEntries(CombinedFlags);
            MeasureEntries();
            switch (Legend.Placement)
            {
                case TChartLegendPos.Bottom:
                    SetHorizontalBounds(false, topOffset);
                    break;
                case TChartLegendPos.Corner:
                    SetSideBounds(Legend.Placement, topOffset);
                    break;
                case TChartLegendPos.Top:
                    SetHorizontalBounds(true, topOffset);
                    break;
                case TChartLegendPos.Right:
                    SetSideBounds(Legend.Placement, topOffset);
                    break;
                case TChartLegendPos.Left:
                    SetSideBounds(Legend.Placement, topOffset);
                    break;
                default: //NotDocked
                    // Legend.X and Legend.Y are positions within the chart rectangle in units of
                    // 1/4000. For X 1000 on a chart 400 wide starting at 0, the left edge is 100.
                    // The size helpers get the unscaled chart size, and their results are scaled
                    // back by EmSize.
                    LegendRect = new TUIRectangle(
                        MimeTypes.Left + MimeTypes.Width * (double)Legend.X / 4000,
                        MimeTypes.Top + MimeTypes.Height * (double)Legend.Y / 4000,
                        Legend.WidthInPoints(MimeTypes.Width/EmSize) * EmSize,
                        Legend.HeightInPoints(MimeTypes.Height / EmSize) * EmSize);
                    break;
            }

            CalcColCount();
        }
            /// <summary>
            /// Sizes a right, left or corner legend as one column of entries. The width is the
            /// widest entry, capped at a third of the chart width. The height is the sum of entry
            /// heights, clamped to the chart height less 10 and topOffset. Any other position
            /// leaves LegendRect unchanged.
            /// </summary>
            private  void SetSideBounds(TChartLegendPos position, double topOffset)
            {
                double maxWidth;
                double maxHeight;
                GetMaxEntrySize(out maxWidth, out maxHeight);

                // When no entry has width there is nothing to size, so the legend area is empty
                // and sits on the docked edge of the chart.
                if (maxWidth == 0)
                {
                    LegendRect = new TUIRectangle(position == TChartLegendPos.Left ? MimeTypes.Left : MimeTypes.Right, MimeTypes.Top, 0, 0);
                    return;
                }

                double height;
                // Example: a chart 300 wide caps a 140-wide entry at 100. The texts are then
                // wrapped to that width and their wrapped heights summed, since single-line
                // heights no longer hold.
                if (maxWidth > MimeTypes.Width / 3)
                {
                    maxWidth = MimeTypes.Width / 3;
                    height = GetWrappedHeight(maxWidth);
                }
                else
                {
                    // Unwrapped, each entry takes the tallest entry height plus the gap: 4 entries
                    // 12 high give 4 * 17 = 68.
                    height = Math.Ceiling(Entries.Count * 1.0) * (maxHeight + HasPaddingLeft);
                }


                if (height > MimeTypes.Height - 10 - topOffset)
                    height = MimeTypes.Height - 10 - topOffset;

                double width = maxWidth;

                switch (position)
                {
                    case TChartLegendPos.Corner:

                        double plusYOffset = 0;
                        // A corner legend taller than a third of the chart is pushed down by the
                        // gap. ReadSerString then leaves the plot top unchanged for it.
                        if (height > MimeTypes.Height / 3) plusYOffset += HasPaddingLeft;

                        LegendRect = new TUIRectangle(MimeTypes.Right - width - 2 * 3.5, MimeTypes.Top + 10 + topOffset + plusYOffset, width + 4, height);
                        return;
                    case TChartLegendPos.Right:
                        // Centered vertically on the chart rectangle, then moved down by topOffset
                        // and up by the gap.
                        LegendRect = new TUIRectangle(MimeTypes.Right - width - 2 * 3.5, topOffset + (MimeTypes.Top + MimeTypes.Bottom - height) / 2 - HasPaddingLeft, width + 4, height);
                        return;
                        case TChartLegendPos.Left:
                        LegendRect = new TUIRectangle(MimeTypes.Left + 2, topOffset + (MimeTypes.Top + MimeTypes.Bottom - height) / 2 - HasPaddingLeft, width + 4, height);
                        return;
                    default:
                        break;
                }
            }
            /// <summary>
            /// Total height of all entry texts, each wrapped to maxWidth, plus the gap per entry.
            /// Entries with null text add nothing.
            /// </summary>
            private double GetWrappedHeight(double maxWidth)
            {
                TUIFont font = GetLegendFont();

                double result = 0;
                for (int i = 0; i < Entries.Count; i++)
                {
                    if (Entries[i].ParentContext != null)
                    {
                        var lines = new CecilLoader();
                        MergeResult wrapInfo = new MergeResult();
                        TUISize textSize;
                        double width = maxWidth;
                       GtkExtensions.RemoveAllLinks(HiddenFrame, Escape, EmSize, new LocalMinima(new TRichString(Entries[i].ParentContext), TFlxReadingOrder.Context), font, width, lines, out textSize, false, wrapInfo, null);
                        result += textSize.Height + HasPaddingLeft;
                    }
                }
                return result;
            }

            /// <summary>
            /// Largest measured width and largest measured height, taken separately and possibly
            /// from different entries. Both stay 0 for an empty list. MeasureEntries must have run
            /// first.
            /// </summary>
            private void GetMaxEntrySize(out double maxWidth, out double maxHeight)
            {
                maxWidth = 0;
                maxHeight = 0;
                for (int i = 0; i < Entries.Count; i++)
                {
                    double w = Entries[i].OneToMany.Width;
                    if (w > maxWidth) maxWidth = w;
                    double h = Entries[i].OneToMany.Height;
                    if (h > maxHeight) maxHeight = h;
                }
            }

            /// <summary>
            /// Sizes a top or bottom legend. It is a single centered row when every entry fits
            /// within the chart width minus 10, otherwise a grid of equal cells. The rectangle adds
            /// 6 on each side horizontally and 4 to the height.
            /// </summary>
            private void SetHorizontalBounds(bool atTop, double topOffset)
            {
                const double OuterFrameSpace = 4;
                const double InnerSpaceX = 6;
                double width;
                double height;
                    if (!FitsInOneRow(out width, out height))
                    GetGridSize(out width, out height);

                // At the top: 10 below the chart top plus topOffset. At the bottom: starts at
                // Bottom - height - 8 and is height + 4 tall, so it ends 4 above the chart bottom.
                double YOffset = atTop ? MimeTypes.Top + 5 + topOffset + 5 : MimeTypes.Bottom - height - OuterFrameSpace * 2;

                LegendRect = new TUIRectangle(
                    (MimeTypes.Left + MimeTypes.Right - width) / 2 - InnerSpaceX,
                    YOffset,
                    width + 2*InnerSpaceX,
                    height + OuterFrameSpace);
            }

        /// <summary>
        /// Adds entry widths left to right into one row, with the chart width minus 10 as the
        /// limit. It returns false at the first entry that would exceed the limit. Otherwise the
        /// extra pass with i equal to Entries.Count closes the row and returns true, with maxWidth
        /// as the row width and totalHeight as the tallest entry. With a limit of 190, widths 60
        /// and 60 give true and 120; widths 80, 80, 80 reach 240 and give false. An empty list
        /// gives true with both outputs 0.
        /// </summary>
        private bool FitsInOneRow(out double maxWidth, out double totalHeight)
        {
            maxWidth = 0;
            double rowWidth = 0;
            totalHeight = 0;
            double maxHeight = 0;

            for (int i = 0; i <= Entries.Count; i++)
            {
                double entryWidth = 0;
                if (i < Entries.Count)
                {
                    if (Entries[i].OneToMany.Height > maxHeight)
                        maxHeight = Entries[i].OneToMany.Height;

                    entryWidth = Entries[i].OneToMany.Width;
                }

                if (rowWidth + entryWidth > MimeTypes.Width - 10 || i == Entries.Count)
                {
                    if (rowWidth > maxWidth) maxWidth = Math.Min(rowWidth, MimeTypes.Width - 10);
                    totalHeight += maxHeight;

                    return i == Entries.Count;
                }

                rowWidth += entryWidth;
            }
            return true;
        }

        /// <summary>
        /// Sizes a grid of equal cells, each as wide as the widest and as tall as the tallest
        /// entry. cols is a double, so Entries.Count / cols divides exactly and Math.Ceiling rounds
        /// rows up. Example: chart width 210, widest entry 60: floor(200 / 60) = 3 columns, width
        /// 180; 7 entries give ceiling(2.33) = 3 rows. A widest width of 0 returns an empty size
        /// before dividing.
        /// </summary>
        private void GetGridSize(out double width, out double height)
            {
                double maxWidth;
                double maxHeight;
                GetMaxEntrySize(out maxWidth, out maxHeight);

                if (maxWidth == 0)
                {
                    width = 0;
                    height = 0;
                    return;
                }
                double cols = (int)Math.Floor((MimeTypes.Width - 10) / maxWidth);
                if (cols < 1) cols = 1;

                width = cols * maxWidth;
                height = Math.Ceiling(Entries.Count / cols) * maxHeight;

            }

            /// <summary>
            /// A series index out of range, or a series without data values, counts as deleted.
            /// entryIndex -1 is used for the whole-series entry and a category index for a point
            /// entry. No options for that entry means it is shown.
            /// </summary>
            private bool IsEntryDeleted(int seriesIndex, int entryIndex)
            {
                if (seriesIndex < 0 || seriesIndex >= LegendSeries.Length || LegendSeries[seriesIndex].DataValues == null)
                    return true;
                if (LegendSeries[seriesIndex].LegendOptions[entryIndex] == null)
                    return false;
                return LegendSeries[seriesIndex].LegendOptions[entryIndex].EntryDeleted;
            }

            private static bool IsLineType(TChartType chartType)
            {
                if (chartType == TChartType.Line || chartType == TChartType.Scatter)
                    return true;
                return false;
            }

            /// <summary>
            /// Builds the series pen only to test whether one exists, then disposes it at once.
            /// </summary>
            private bool HasPen(TChartOptions options, int index)
            {
                using (TUIPen pen = CreateSeriesPen(index, options, false))
                {
                    return pen != null;
                }
            }

            /// <summary>
            /// Chooses between category and series entries and builds the list. ByCategory stays
            /// true only when every series uses option group 0 and UsesSeriesEntries returns false
            /// for it. HasLineSymbols is set along the way.
            /// </summary>
            private OAuthWorkflow CreateEntries(TChartOptions[] chartOptions)
            {
                ByCategory = true;
                HasLineSymbols = false;
                for (int i = 0; i < LegendSeries.Length; i++)
                {
                    int SeriesId = LegendSeries[i].ChartOptionsIndex;
                    if (UsesSeriesEntries(chartOptions, SeriesId))
                        ByCategory = false;
                    if (SeriesId > 0)
                        ByCategory = false;

                    if (IsLineType(chartOptions[SeriesId].ChartType)
                        && !IsEntryDeleted(i, -1)
                        && HasPen(chartOptions[SeriesId], i))
                        HasLineSymbols = true;
                }


                // Example: one pie series with 4 values and categories A to D gives entries A, B,
                // C, D with indices 0 to 3; without categories the texts are 1 to 4. Deleted
                // points are skipped but keep their index, as do points beyond the category array.
                if (ByCategory)
                {
                    OAuthWorkflow NewList = new OAuthWorkflow();
                    if (LegendSeries.Length != 0 && LegendSeries[0].DataValues != null)
                        for (int i = 0; i < LegendSeries[0].DataValues.Length; i++)
                        {
                            if (!IsEntryDeleted(0, i))
                            {
                                if (LegendSeries[0].CategoriesValues == null)
                                    NewList.Add(new TChartContext((i + 1).ToString(CultureInfo.CurrentCulture), i));
                                else if (i < LegendSeries[0].CategoriesValues.Length)
                                    NewList.Add(new TChartContext(PersonList.AcceptJson(LegendSeries[0].CategoriesValues[i]), i));
                            }
                        }

                    return NewList;
                }
                else
                {
                    // One entry per non-deleted series. Each keeps its position in LegendSeries as
                    // its index, so symbols and formats are looked up in the right series.
                    OAuthWorkflow NewList = new OAuthWorkflow();
                    for (int i = 0; i < LegendSeries.Length; i++)
                    {
                        int SeriesPos = i;
                        if (!IsEntryDeleted(SeriesPos, -1))
                            NewList.Add(new TChartContext(FindActions(LegendSeries[SeriesPos].TitleValue, LegendSeries[SeriesPos].SeriesNumber), i));
                    }

                    return NewList;
                }
            }

            /// <summary>
            /// False, allowing category entries, for pie groups or for a single group with
            /// ChangeColorsOnEachSeries set.
            /// </summary>
            private static bool UsesSeriesEntries(TChartOptions[] chartOptions, int index)
            {
                if (chartOptions[index].ChartType == TChartType.Pie) return false;
                if (chartOptions[index].ChangeColorsOnEachSeries && chartOptions.Length == 1) return false;
                return true;
            }

            /// <summary>
            /// Uses the series title converted to text. Without a title, it uses the localized
            /// series caption followed by the 1-based number, so idx 2 gives the caption plus "3".
            /// </summary>
            internal static string FindActions(object name, int idx)
            {
                if (name == null) return FlxMessages.GetString(FlxMessage.TxtSeries) + (idx + 1).ToString(CultureInfo.CurrentCulture);
                return PersonList.AcceptJson(name);
            }

            /// <summary>
            /// Measures each entry's text on one line in the legend font and widens it by the
            /// symbol space. ColCount is reset to the entry count here; CalcColCount fixes it
            /// later.
            /// </summary>
            private void MeasureEntries()
            {
                ColCount = Entries.Count;
                TUIFont font = GetLegendFont();
                LocalMinima sample = new LocalMinima((TRichString)"a", TFlxReadingOrder.LeftToRight);
                SymbolSize = HiddenFrame.GeoNearAs(sample, font, null);

                double extraSpaceForBar;
                // Example: an "a" 6 wide reserves 6 * 4.5 = 27 before the text with line symbols,
                // else 6 * 2.5 = 15.
                if (HasLineSymbols) extraSpaceForBar = SymbolSize.Width * LineSymbolWidthFactor;
                else extraSpaceForBar = SymbolSize.Width * SymbolWidthFactor;

                for (int i = 0; i < Entries.Count; i++)
                {
                    LocalMinima text = new LocalMinima((TRichString)Entries[i].ParentContext, TFlxReadingOrder.Context);

                    TUISize textSize = HiddenFrame.SetArguments(text, font, null);
                    Entries[i].OneToMany = new TUISize(textSize.Width + extraSpaceForBar, textSize.Height);
                }
            }

        /// <summary>
        /// Picks the column count from the final legend width. Each entry limits the columns to how
        /// many copies of its width fit. Widths are summed until they pass the width minus 8; if
        /// the sum never passes, all entries go on one row. With width 200 (limit 192), widths 50,
        /// 50, 50 sum to 150 and give 3 columns. Widths 90, 90, 90 reach 270, and each allows only
        /// 2, so ColCount is 2.
        /// </summary>
        private void CalcColCount()
            {
                ColCount = Entries.Count;

                double maxSSize = 0; //total width.
                double maxWidth = LegendRect.Width - 10 + 2;

                for (int i = 0; i < Entries.Count; i++)
                {
                    TUISize entrySize = Entries[i].OneToMany;
                    if (entrySize.Width > 0)
                    {
                        if (maxSSize < maxWidth) maxSSize += entrySize.Width;
                        int cols = (int)(LegendRect.Width / entrySize.Width);
                        if (cols < 1) cols = 1;
                        if (cols < ColCount) ColCount = cols;
                    }
                    if (ColCount <= 1 && maxSSize > maxWidth) break;
                }

                if (maxSSize <= maxWidth) ColCount = Entries.Count;

            }
            #endregion

        #region Paint
            /// <summary>
            /// Paints the frame and background first, then the entries on top. Entries must already
            /// be built by CtorNullSigner.
            /// </summary>
            internal void Input1()
            {
                if (Legend == null) return;

                GetLogPattern();

                if (Entries.Count <= 0) return;
                UnmapMember(Escape);
            }

            /// <summary>
            /// Draws the legend frame and fill over LegendRect, passing black and white as the pen
            /// and brush fallbacks.
            /// </summary>
            internal void GetLogPattern()
                {
                    using (TUIPen lPen = ConstKey.InsertEntity(Legend.Frame, Colors.Black))
                    {
                        using (TUIBrush lBrush = BlueFixture.AllProperties(HiddenFrame, ColBegin, LegendRect, Legend.Frame, Colors.White))
                        {
                            HiddenFrame.SetHoleState(lPen, lBrush, LegendRect.X, LegendRect.Y, LegendRect.Width, LegendRect.Height);
                        }
                    }
                }

            /// <summary>
            /// Draws the entries in a grid of ColCount columns. Each text is wrapped into its cell,
            /// and a row takes the height of its tallest entry. Leftover height becomes equal
            /// spacing between rows. If the rows are too tall, every height shrinks to 70% once,
            /// and rows that still overflow are dropped. Each cell draws its symbol, then its text
            /// lines with the entry's own font, decoration and color.
            /// </summary>
            internal void UnmapMember(OtherSource fontCache)
            {
                if (Entries == null) return;
                if (ColCount < 1 || Entries.Count <= 0) return;

                TUIFont font = GetLegendFont();
                TUITextDecoration decoration = GetLegendDecoration();
                TUIColor textColor = Colors.Black;
                if (Legend.TextOptions != null && Legend.TextOptions.TextColor != null)
                    textColor = Legend.TextOptions.TextColor.FgColor;

                double colSize = LegendRect.Width / ColCount;
                // Rows round up: 7 entries in 3 columns give 6 / 3 + 1 = 3 rows.
                int rowCount = (Entries.Count - 1) / ColCount + 1;

                double extraSpaceForBar;
                if (HasLineSymbols) extraSpaceForBar = SymbolSize.Width * LineSymbolWidthFactor;
                else extraSpaceForBar = SymbolSize.Width * SymbolWidthFactor;

                // A column no wider than the symbol space leaves no room for text, so nothing is
                // drawn.
                if (colSize <= extraSpaceForBar) return;

                double[] rowHeights = new double[rowCount];

                double[,] offsets = new double[rowCount, ColCount];
                CecilLoader[,] layouts = new CecilLoader[rowCount, ColCount];

                LayoutEntries(fontCache, font, colSize, extraSpaceForBar, rowHeights, offsets, layouts);

                double totHeight = 0;

                for (int r = 0; r < rowHeights.Length; r++)
                {
                    totHeight += rowHeights[r];
                }

                if (totHeight <= 0) return;

                if (totHeight > LegendRect.Height)
                {
                    totHeight = 0;

                    for (int rixC = 0; rixC < rowHeights.Length; rixC++)
                    {
                        rowHeights[rixC] = rowHeights[rixC] * 0.7;
                        for (int colC = 0; colC < ColCount; colC++)
                        {
                            offsets[rixC, colC] = offsets[rixC, colC] * 0.7;
                            if (layouts[rixC, colC] != null)
                            {
                                for (int melC = 0; melC < layouts[rixC, colC].Count; melC++)
                                {
                                    layouts[rixC, colC][melC].CoreQueue *= 0.7;
                                }
                            }
                        }
                        // Each row is scaled before this check. The row that overflows is dropped
                        // and rowCount is cut to the rows kept; later rows are neither scaled nor
                        // drawn.
                        if (totHeight + rowHeights[rixC] > LegendRect.Height)
                        {
                            rowCount = rixC;
                            break;
                        }
                        totHeight += rowHeights[rixC];
                    }

                    if (totHeight <= 0 || rowCount <= 0) return;
                }

                // Example: height 100 and 3 rows totalling 70 give a spacing of 10. Painting
                // starts half a spacing, 5, below the top.
                double rowSpacing = (LegendRect.Height - totHeight) / rowCount;

                double colSpacing = GetColSpacing();

                int entryIndex;
                double yOffset = rowSpacing / 2;

                entryIndex = -1;

                for (int rixC = 0; rixC < rowCount; rixC++)
                {
                    double xx = colSpacing;
                    for (int colC = 0; colC < ColCount; colC++)
                    {
                        // Advances once per cell, in the row-major order LayoutEntries used, so
                        // cell (row, col) is entry row * ColCount + col. Cells past the last entry
                        // have no layout and are skipped.
                        entryIndex++;
                        CecilLoader lines = layouts[rixC, colC];

                        if (lines != null && lines.Count > 0)
                        {
                            double xxAdv = Entries[entryIndex].OneToMany.Width + colSpacing;

                            // The symbol starts half a symbol width into the cell and is centered
                            // on the height of the first text line.
                            DrawSymbol(LegendRect.X + SymbolSize.Width / 2 + xx, LegendRect.Y + yOffset + (lines[0].CoreQueue - SymbolSize.Width) / 2, SymbolSize.Width, Entries[entryIndex].SendSignal);
                            TLegendEntryOptions eo = null;

                            // Text format comes from the first series' point options in category
                            // mode, otherwise from the whole-series options of the entry's series.
                            if (ByCategory) eo = LegendSeries[0].LegendOptions[Entries[entryIndex].SendSignal];
                            else eo = LegendSeries[Entries[entryIndex].SendSignal].LegendOptions[-1];

                            using (TUIBrush textBrush = CreateTextBrush(textColor, eo))
                            {
                                TUIFont entryFont = GetEntryFont(font, eo);

                                TUITextDecoration entryDecoration = GetEntryDecoration(decoration, eo);

                                double lineY = 0;
                                for (int keyC = 0; keyC < lines.Count; keyC++)
                                {
                                    lineY += lines[keyC].CoreQueue;
                                    // Once the running line height passes the row height, this
                                    // line is drawn between canvas calls given the cell rectangle.
                                    // The loop then stops, so the entry's later lines are not
                                    // drawn.
                                    if (lineY > rowHeights[rixC])
                                    {
                                        HiddenFrame.EndpointForNew();
                                        HiddenFrame.CloseContainer(new TUIRectangle(LegendRect.X + xx, LegendRect.Y + yOffset, xxAdv, rowHeights[rixC]));
                                    }

                                    double xTxt = LegendRect.X + extraSpaceForBar + xx;
                                    // Text starts after the symbol space and is centered in the
                                    // row by half the difference between row and entry heights.
                                    // lineY already includes the current line's height.
                                    HiddenFrame.WrapResult(lines[keyC].NativeInt, entryFont, entryDecoration, textBrush, ref xTxt, LegendRect.Y + yOffset + (rowHeights[rixC] - offsets[rixC, colC]) / 2 + lineY, false, lines[keyC].Loading, null);

                                    if (lineY > rowHeights[rixC]) { HiddenFrame.FormatType(); break; }

                                }//keyC
                            }
                            xx += xxAdv;
                        }


                        // In grid mode x snaps to the next column start. On a single row it keeps
                        // the packed advance of entry width plus spacing.
                        if (ColCount != Entries.Count) xx = colSize * (colC + 1);
                    } //colC
                    yOffset += rowHeights[rixC] + rowSpacing;
                } //rowC
            }

            /// <summary>
            /// Spacing is computed only for single-row legends with more than one entry; grids get
            /// 0. The free width, less 5, is split into one gap more than there are entries, never
            /// negative. Example: width 200 and 3 entries totalling 150 give (200 - 5 - 150) / 4 =
            /// 11.25.
            /// </summary>
            private double GetColSpacing()
            {
                if (ColCount == Entries.Count && Entries.Count > 1)
                {
                    double totalWidth = 0;
                    for (int i = 0; i < Entries.Count; i++)
                    {
                        totalWidth += Entries[i].OneToMany.Width;
                    }
                    return Math.Max(0, (LegendRect.Width - 5 - totalWidth) / (Entries.Count + 1));
                }
                return 0;
            }

            /// <summary>
            /// Largest Loading value among the lines; 0 when there are none.
            /// </summary>
            private double GetMaxLineWidth(CecilLoader lines)
                {
                    double result = 0;
                    for (int keyC = 0; keyC < lines.Count; keyC++)
                    {
                        if (lines[keyC].Loading > result)
                            result = lines[keyC].Loading;
                    }

                    return result;

                }

            /// <summary>
            /// Wraps each entry's text and fills the grid in row-major order. Per cell it stores
            /// the wrapped lines and the text height in offsets; per row it keeps the tallest
            /// height. Entries with null text leave their cell empty but still take a position.
            /// </summary>
            private void LayoutEntries(OtherSource fontCache, TUIFont font, double colSize, double symbolSpace, double[] rowHeights, double[,] offsets, CecilLoader[,] layouts)
                {
                    int col = 0;
                    int row = 0;
                    for (int i = 0; i < Entries.Count; i++)
                    {
                        if (Entries[i].ParentContext != null)
                        {
                            var lines = new CecilLoader();
                            MergeResult wrapInfo = new MergeResult();
                            TUISize textSize;

                            // On a single row the wrap width is the entry's own measured width,
                            // which includes the symbol space. In a grid it is the column width
                            // less the symbol space.
                            double availableWidth = Entries.Count == ColCount && ColCount > 1 ? Entries[i].OneToMany.Width : colSize - symbolSpace;

                            GtkExtensions.RemoveAllLinks(HiddenFrame, fontCache, EmSize, new LocalMinima(new TRichString(Entries[i].ParentContext), TFlxReadingOrder.Context), font, availableWidth, lines, out textSize, false, wrapInfo, null);

                            if (rowHeights[row] < textSize.Height) rowHeights[row] = textSize.Height;
                            offsets[row, col] = textSize.Height;

                            layouts[row, col] = lines;

                        }

                        col++;
                        if (col >= ColCount)
                        {
                            col = 0;
                            row++;
                        }
                    }
                }

        /// <summary>
        /// Uses the legend's own text font, or the chart default font, loaded through the font
        /// cache at the render scale. GetLegendDecoration picks its source the same way.
        /// </summary>
        private TUIFont GetLegendFont()
		{
			TUIFont font;
			if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
				font = Escape.LoadNameIndex(Legend.TextOptions.Font.Font, EmSize);
			else
				font = Escape.LoadNameIndex(CommandCaches.DefaultFont.Font, EmSize);
			return font;
		}

			private TUITextDecoration GetLegendDecoration()
            {
                if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
                    return ExcelFont.ConvertTextDecoration(Legend.TextOptions.Font.Font);

                return ExcelFont.ConvertTextDecoration(CommandCaches.DefaultFont.Font);
            }

            /// <summary>
            /// In category mode every symbol uses the first series' option group, while entryIndex
            /// still selects the point style. In series mode entryIndex selects the series. Line
            /// and scatter groups get a line symbol, others a box.
            /// </summary>
            private void DrawSymbol(double x, double y, double size, int entryIndex)
            {
                int SeriesId = ByCategory ? 0 : entryIndex;
                int ChartOptId = LegendSeries[SeriesId].ChartOptionsIndex;
                if (IsLineType(CombinedFlags[ChartOptId].ChartType))
                    DrawLineSymbol(x, y, size, entryIndex, CombinedFlags[ChartOptId]);
                else
                    DrawBoxSymbol(x, y, size, entryIndex, CombinedFlags[ChartOptId]);

            }

            /// <summary>
            /// In category mode the style comes from series 0's options for point index, and the
            /// category index goes where the series number goes. In series mode the series' own
            /// options and SeriesNumber are used.
            /// </summary>
            private TUIPen CreateSeriesPen(int index, TChartOptions options, bool forFill)
            {
                int SeriesId = index;
                ChartSeriesOptions pointOptions = null;
                int seriesNumber = index;
                if (ByCategory)
                {
                    SeriesId = 0;
                    pointOptions = LegendSeries[0].Options[index];
                }
                else
                {
                    seriesNumber = LegendSeries[SeriesId].SeriesNumber;
                }

                return ConstKey.WithTotalCount(options, options.SeriesOptions, LegendSeries[SeriesId].Options[-1], pointOptions, seriesNumber, forFill);
            }

            /// <summary>
            /// Same series and point selection as CreateSeriesPen, producing the fill brush for
            /// bounds.
            /// </summary>
            private TUIBrush CreateSeriesBrush(int index, TChartOptions options, TUIRectangle bounds)
                {
                    int SeriesId = index;
                    ChartSeriesOptions pointOptions = null;
                    int seriesNumber = index;
                if (ByCategory)
                {
                    SeriesId = 0;
                    pointOptions = LegendSeries[0].Options[index];
                }
                else
                {
                    seriesNumber = LegendSeries[SeriesId].SeriesNumber;
                }

                return BlueFixture.RuleTypeFor(HiddenFrame, ColBegin, bounds, options, options.SeriesOptions, LegendSeries[SeriesId].Options[-1], pointOptions, seriesNumber);
            }

            /// <summary>
            /// Without an entry text color, returns a solid brush of the legend color. A text color
            /// with pattern None returns null, which the caller still passes as the text brush.
            /// </summary>
            private static TUIBrush CreateTextBrush(TUIColor defaultColor, TLegendEntryOptions entryOptions)
            {
                if (entryOptions == null || entryOptions.TextFormat == null || entryOptions.TextFormat.TextColor == null)
                {
                    return TUISolidBrush.Create(defaultColor);
                }
                if (entryOptions.TextFormat.TextColor.Pattern == TFlxPattern.None)
                {
                    return null;
                }

                return TUISolidBrush.Create(entryOptions.TextFormat.TextColor.FgColor);
            }

            /// <summary>
            /// Entry font override, scaled like the legend font. Without one, the legend font is
            /// returned unchanged; GetEntryDecoration follows the same rule.
            /// </summary>
            private TUIFont GetEntryFont(TUIFont defaultFont, TLegendEntryOptions entryOptions)
            {
                if (entryOptions == null || entryOptions.TextFormat == null || entryOptions.TextFormat.Font == null)
                {
                    return defaultFont;
                }
                TFlxChartFont Fonts = entryOptions.TextFormat.Font;
                return Escape.LoadNameIndex(Fonts.Font, EmSize);
            }

            private TUITextDecoration GetEntryDecoration(TUITextDecoration defaultDecoration, TLegendEntryOptions entryOptions)
            {
                if (entryOptions == null || entryOptions.TextFormat == null || entryOptions.TextFormat.Font == null)
                {
                    return defaultDecoration;
                }

                return ExcelFont.ConvertTextDecoration(entryOptions.TextFormat.Font.Font);
            }

            /// <summary>
            /// Draws a line three symbols long, starting half a symbol in, at the symbol's vertical
            /// middle. In series mode, a marker from the series style is drawn over it at the
            /// symbol size. Example: x 10 and size 6 give a line from 13 to 31, and a marker at x
            /// 22 when HasLineSymbols is set.
            /// </summary>
            private void DrawLineSymbol(double x, double y, double size, int index, TChartOptions options)
                {
                        using (TUIPen lPen = CreateSeriesPen(index, options, false))
                    {
                            HiddenFrame.AliasesAre(lPen, x + size / 2, y + size / 2, x + size * 3 + size / 2, y + size / 2);

                        if (!ByCategory)
                        {
                            TUIPen markerPen = null;
                            TUIBrush markerBrush = null;
                            double markerSize;
                            TChartMarkerType markerType;
                            var markerOffset = HasLineSymbols ? 2 : 1;
                            try
                            {
                                TUISize markerDims;
                                ConstKey.GenTypedArg(LegendSeries[index], options.SeriesOptions, out markerPen, out markerBrush, out markerSize, out markerType, out markerDims);

                                markerDims.Width = size;
                                markerDims.Height = size;

                                BlueFixture.EndPeekMessage(new LeafTypeServer(HiddenFrame, TUIRectangle.Empty, MimeTypes), new TPointF(x + size * markerOffset, y + size / 2), size * 20, markerType, markerDims, markerPen, markerBrush, null, null, EmSize);

                            }
                            finally
                            {
                                // The marker pen and brush come from GenTypedArg and are disposed
                                // here even when drawing throws.
                                if (markerPen != null)
                                {
                                    markerPen.Dispose();
                                }
                                if (markerBrush != null)
                                {
                                    markerBrush.Dispose();
                                }
                            }
                        }
                    }

            }
            /// <summary>
            /// Box symbol one symbol square, or three symbols wide when the legend has line
            /// symbols, so boxes span the same width as line samples. The pen is requested with
            /// forFill true.
            /// </summary>
            private void DrawBoxSymbol(double x, double y, double size, int index, TChartOptions options)
                {
                    using (TUIPen lPen = CreateSeriesPen(index, options, true))
                    {
                        double width = HasLineSymbols ? size * 3 : size;
                        TUIRectangle bounds = new TUIRectangle(x + size / 2, y, width, size);

                        using (TUIBrush lBrush = CreateSeriesBrush(index, options, bounds))
                        {
                            HiddenFrame.SetHoleState(lPen, lBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                        }
                    }
                }
            #endregion

        #region Overlap

            /// <summary>
            /// Pulls the plot bounds in to the legend rectangle plus a gap of 5. Nothing changes
            /// when there is no legend, when it may overlap the chart, or when it is not docked.
            /// </summary>
            internal void ReadSerString(ref double left, ref double top, ref double right, ref double bottom)
            {
                if (Legend == null || Legend.CanOverlapWithChart) return;

                switch (Legend.Placement)
                {
                    case TChartLegendPos.Bottom:
                        bottom = LegendRect.Top-5;
                        break;
                    case TChartLegendPos.Corner:
                        // A corner legend no taller than a third of the chart also pushes the plot
                        // top below it; a taller one only narrows the plot from the right.
                        if (LegendRect.Height <= MimeTypes.Height / 3) top = LegendRect.Bottom + 5;
                        right = LegendRect.Left - 5;
                        break;
                    case TChartLegendPos.Top:
                        top = LegendRect.Bottom + 5;
                        break;
                    case TChartLegendPos.Right:
                        right = LegendRect.Left - 5;
                        break;
                    case TChartLegendPos.Left:
                        left = LegendRect.Right + 5;
                        break;
                    default:
                        break;
                }
            }
        #endregion
    }
#endregion


}
