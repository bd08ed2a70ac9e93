/*
 * Lays out and draws a chart legend. The constructor stores the legend settings, the series and
 * KeyElementEnd. AssertMotion or ConfigureHttp then builds the entry list (one entry per series,
 * or one per data point of the first series when KeyElementEnd.CommitCount is set). Each entry is
 * measured as its text width plus a symbol width, and LegendRect is placed from the legend
 * placement; CalcColumnCount then decides how many entries share a row. ConfigureHttp draws the
 * frame with Uncollapse, and GetTime wraps each entry's text into a row/column grid, shrinks or
 * clips rows that overflow LegendRect, and draws each symbol beside its text. Entries,
 * ColumnCount, SymbolSize and HasLineSymbols are shared between these steps, so layout must run
 * before drawing.
 */
using System;
using FlexCel.Core;
using System.Text;
using System.Globalization;


#pragma warning disable 1591

namespace FlexCel.Render
{
	#region Obfuscated

    /// <summary>
    /// The base constructor receives ChartBounds in two of its rectangle slots; the legend geometry
    /// below is computed against BtnDown and MainWindow spacing values from the base.
    /// </summary>
    internal class Validate : FlexCel.Render.RuntimeDispose
    {
        /// <summary>
        /// Null means the chart has no legend; AssertMotion, GetPixel, CalcLegendRect and
        /// ConfigureHttp test this before touching anything else.
        /// </summary>
        private readonly FlexCel.Core.TChartLegend Legend; 

        /// <summary>
        /// Rebuilt on every CalcLegendRect call and null until the first one; GetLineLength and
        /// GetTime check for null, while ConfigureHttp expects it already built.
        /// </summary>
        private FlexCel.Render.TypeDefTable Entries;

        private readonly FlexCel.Core.ChartSeries[] Series; 

        /// <summary>
        /// Result of the last layout, returned by TestServer; a zero-size rectangle means no space
        /// is reserved for the legend.
        /// </summary>
        private FlexCel.Core.TUIRectangle LegendRect; 
        /// <summary>
        /// Set by BuildEntries when any non-deleted line, scatter or bubble entry has a pen; it
        /// widens the symbol area and shifts text and markers.
        /// </summary>
        private bool HasLineSymbols;
        /// <summary>
        /// Entries per row, final only after CalcColumnCount has run against the finished
        /// LegendRect.
        /// </summary>
        private int ColumnCount;
        /// <summary>
        /// Size of a sample "a" in the legend font; its width is the side of each legend symbol.
        /// </summary>
        private FlexCel.Core.TUISize SymbolSize;
        /// <summary>
        /// Both lengths are multiplied by GroupCommon when drawn; the dashed one (25.2) is longer,
        /// so a dash pattern has room to show.
        /// </summary>
        private const double NormalLineLength = 19.2;
        private const double DashedLineLength = 1.05 * 24;
        private const double SymbolWidthFactor = 2.5;

        private readonly bool AutoLayout;
        /// <summary>
        /// Supplies per-series and per-point style through AssertError, and its CommitCount flag
        /// switches the legend to one entry per data point.
        /// </summary>
        [FlexCel.Core.Borrower] private FlexCel.Render.GsaslProperty KeyElementEnd;


        /// <summary>
        /// Only stores references; no measuring happens until AssertMotion or ConfigureHttp.
        /// </summary>
        internal Validate(OEM_ID Mode, FlexCel.Core.ExcelFile Workbook, FlexCel.Core.Action2 Canvas, FlexCel.Core.ExcelChart Chart, FlexCel.Core.TUIRectangle ChartBounds, FlexCel.Core.TUIRectangle PlotBounds, FlexCel.Core.ChartSeries[] SeriesList, FlexCel.Core.MainPage FontCache, double Zoom, FlexCel.Core.TChartOptions[] Options, bool UseAutoLayout, bool FirstOption, bool SecondOption, FlexCel.Render.GsaslProperty SeriesStyles)
            : base(Mode, Workbook, Canvas, Chart, ChartBounds, PlotBounds, ChartBounds, FontCache, Zoom, Options, FirstOption, SecondOption)
        {
            Legend = Algorithm.GetChartLegend();
            Series = SeriesList;
            AutoLayout = UseAutoLayout;
            KeyElementEnd = SeriesStyles;
        }

        internal FlexCel.Core.TUIRectangle TestServer()
        {
            return LegendRect;
        }

        /// <summary>
        /// Computes LegendRect before drawing, so callers can read the reserved area through
        /// TestServer.
        /// </summary>
        internal void AssertMotion(double TitleHeight)
        {
            if (Legend == null)
            {
                LegendRect = new FlexCel.Core.TUIRectangle(0, 0, 0, 0);
                return;
            }

            // An auto-laid-out legend that may overlap the chart reserves no space here;
            // ConfigureHttp still computes its real rectangle when it draws.
            if (AutoLayout && Legend.CanOverlapWithChart)
            {
                LegendRect = new FlexCel.Core.TUIRectangle(0, 0, 0, 0);
                return;
            }

            CalcLegendRect(TitleHeight, Legend.Placement);
        }

        /// <summary>
        /// Collapses to the legend's own placement, with NotDocked when there is no legend.
        /// </summary>
        internal FlexCel.Core.TChartLegendPos GetPixel()
        {
            if (Legend == null) return FlexCel.Core.TChartLegendPos.NotDocked;
            if (Legend.Placement != FlexCel.Core.TChartLegendPos.NotDocked) return Legend.Placement;
            return FlexCel.Core.TChartLegendPos.NotDocked;
        }

        /// <summary>
        /// BuildEntries must run first, because it sets HasLineSymbols and the list that
        /// GetLineLength and MeasureEntries read.
        /// </summary>
        private void CalcLegendRect(double TitleHeight, FlexCel.Core.TChartLegendPos Placement)
        {
            if (Legend == null)
            {
                LegendRect = new FlexCel.Core.TUIRectangle(0, 0, 0, 0);
                return;
            }
            Entries = BuildEntries(AuthProvider);
            MeasureEntries(GetLineLength());

            switch (Placement)
            {
                case FlexCel.Core.TChartLegendPos.Bottom:
                    CalcHorizontalLegend(false, TitleHeight);
                    break;
                case FlexCel.Core.TChartLegendPos.Corner:
                    // The Corner, Right and Left cases pass Legend.Placement, not the Placement
                    // parameter.
                    CalcSideLegend(Legend.Placement, TitleHeight);
                    break;
                case FlexCel.Core.TChartLegendPos.Top:
                    CalcHorizontalLegend(true, TitleHeight);
                    break;
                case FlexCel.Core.TChartLegendPos.Right:
                    CalcSideLegend(Legend.Placement, TitleHeight);
                    break;
                case FlexCel.Core.TChartLegendPos.Left:
                    CalcSideLegend(Legend.Placement, TitleHeight);
                    break;
                case FlexCel.Core.TChartLegendPos.NotDocked:
                default://manual layout.
                    // Manual layout first computes a right-docked rectangle only to get a default
                    // top-left corner, then lets the legend's position layout place the final
                    // rectangle from that point. It uses the zero-based position when one exists,
                    // otherwise the position measured against BuildEngine.
                    CalcSideLegend(Legend.Placement == FlexCel.Core.TChartLegendPos.NotDocked ? FlexCel.Core.TChartLegendPos.Right : Legend.Placement, TitleHeight);
                    FlexCel.Core.TPointF ManualXY = new FlexCel.Core.TPointF(LegendRect.Left, LegendRect.Top);
                    if (Legend.PositionZeroBased.HasValue)
                        LegendRect = Legend.PositionZeroBased.Value.CalcRect(ManualXY, BtnDown);
                    else
                        LegendRect = Legend.Position.CalcRect(ManualXY, BuildEngine);
                    break;
            }

            // Must follow every branch above, because the column count is derived from the final
            // LegendRect.Width.
            CalcColumnCount();
        }

        /// <summary>
        /// Docks a one-column legend at the right, left or corner of BtnDown, with width capped to
        /// a third of BtnDown and height capped to the space left below the title.
        /// </summary>
        private void CalcSideLegend(FlexCel.Core.TChartLegendPos Placement, double TitleHeight)
        {
            double MaxWidth, MaxHeight;
            GetMaxEntrySize(out MaxWidth, out MaxHeight);
            // MaxWidth is zero only when there are no entries or all measured widths are zero; the
            // legend then collapses to a point on the docking edge.
            if (MaxWidth == 0) //empty legend.
            {
                LegendRect = new FlexCel.Core.TUIRectangle(Placement == FlexCel.Core.TChartLegendPos.Right || Placement == FlexCel.Core.TChartLegendPos.Corner ? BtnDown.Right : BtnDown.Left, BtnDown.Top, 0, 0);
                return;
            }

            double LegendHeight;
            // Example: with BtnDown.Width 600 and a widest entry of 250, the width is cut to 200
            // and the height comes from wrapping every entry's text at 200.
            if (MaxWidth > BtnDown.Width / 3) //Legend is more than 1/3 of the chart width.
            {
                MaxWidth = BtnDown.Width / 3;
                LegendHeight = CalcWrappedHeight(MaxWidth);
            }
            else
            {
                // Unwrapped height is one row per entry, each as tall as the tallest entry plus
                // the MainWindow.IsInDesignTool gap; the Ceiling of an integer count leaves it
                // unchanged.
                LegendHeight = Math.Ceiling(Entries.Count * 1d) * (MaxHeight + MainWindow.IsInDesignTool);
            }

            if (LegendHeight > BtnDown.Height - MainWindow.KeepRule * 2 - TitleHeight)
                LegendHeight = BtnDown.Height - MainWindow.KeepRule * 2 - TitleHeight;

            double LegendWidth = MaxWidth;
            switch (Placement)
            {
                case FlexCel.Core.TChartLegendPos.Corner:
                    // A legend taller than a third of BtnDown is pushed down by one extra
                    // KeepRule.
                    double Off = 0;
                    if (LegendHeight > BtnDown.Height / 3)
                        Off += MainWindow.KeepRule;
                    LegendRect = new FlexCel.Core.TUIRectangle(BtnDown.Right - LegendWidth - MainWindow.KeepRule - MainWindow.UsedNamespaces, BtnDown.Top + MainWindow.KeepRule + TitleHeight + Off, LegendWidth + MainWindow.UsedNamespaces, LegendHeight); break;
                case FlexCel.Core.TChartLegendPos.Right:
                    // Centres the legend vertically in the space below the title: with Top 0,
                    // TitleHeight 20, Bottom 400 and height 100, top is (0+20+400-100)/2 = 160.
                    LegendRect = new FlexCel.Core.TUIRectangle(BtnDown.Right - LegendWidth - MainWindow.KeepRule - MainWindow.UsedNamespaces, (BtnDown.Top + TitleHeight + BtnDown.Bottom - LegendHeight) / 2, LegendWidth + MainWindow.UsedNamespaces, LegendHeight); break;
                case FlexCel.Core.TChartLegendPos.Left:
                    LegendRect = new FlexCel.Core.TUIRectangle(BtnDown.Left + MainWindow.KeepRule, (BtnDown.Top + TitleHeight + BtnDown.Bottom - LegendHeight) / 2, LegendWidth + MainWindow.UsedNamespaces, LegendHeight); break;
            }
        }

        /// <summary>
        /// Sums the wrapped height of each entry's text when split at MaxWidth, adding the
        /// MainWindow.IsInDesignTool gap per entry; entries with null text add nothing.
        /// </summary>
        private double CalcWrappedHeight(double MaxWidth)
        {
            FlexCel.Core.TUIFont FOld = GetLegendFont();

            double TotalHeight = 0;
            for (int i = 0; i < Entries.Count; i++)
            {
                if (Entries[i].IpString != null)
                {
                    FlexCel.Render.GuidController Lines = new FlexCel.Render.GuidController();
                    FlexCel.Render.AbstractMargin Indents = new FlexCel.Render.AbstractMargin();

                    FlexCel.Core.TUISize TSB;
                    double Width = MaxWidth;
                    // CFormatString.TestFalse splits the text into Lines at Width and returns the
                    // total block size in TSB; only TSB is used here.
                    CFormatString.TestFalse(ConfirmEmail, LastRecordType, GroupCommon, new FlexCel.Core.StubConnection(new FlexCel.Core.TRichString((string)Entries[i].IpString), FlexCel.Core.TFlxReadingOrder.Context), FOld, Width, Lines, out TSB, false, Indents, null);
                    TotalHeight += TSB.Height + MainWindow.IsInDesignTool;
                }
            }
            return TotalHeight;
        }

        /// <summary>
        /// Reads the sizes MeasureEntries stored in KeyboardId, so it returns zeros before
        /// measuring or when there are no entries.
        /// </summary>
        private void GetMaxEntrySize(out double MaxWidth, out double MaxHeight)
        {
            MaxWidth = 0;
            MaxHeight = 0;
            for (int i = 0; i < Entries.Count; i++)
            {
                double W = Entries[i].KeyboardId.Width;
                if (W > MaxWidth) MaxWidth = W;

                double H = Entries[i].KeyboardId.Height;
                if (H > MaxHeight) MaxHeight = H;

            }
        }

        /// <summary>
        /// Lays the legend out as one row if possible, otherwise as a grid, then centres it
        /// horizontally and widens it by UsedNamespaces on each side.
        /// </summary>
        private void CalcHorizontalLegend(bool AtTop, double TitleHeight)
        {
            double Width, Height;
            if (!FitsInOneRow(out Width, out Height))
                CalcGridSize(out Width, out Height);

            // A top legend sits just below the title; a bottom legend is lifted above
            // BtnDown.Bottom by its height, the IsInDesignTool gap and KeepRule.
            double Top = AtTop ? BtnDown.Top + TitleHeight + MainWindow.KeepRule : BtnDown.Bottom - Height - MainWindow.IsInDesignTool - MainWindow.KeepRule;

            LegendRect = new FlexCel.Core.TUIRectangle((BtnDown.Left + BtnDown.Right - Width) / 2 - MainWindow.UsedNamespaces, Top, Width + 2 * MainWindow.UsedNamespaces, Height + MainWindow.IsInDesignTool);
        }

        /// <summary>
        /// Returns true only when all entries fit side by side within 91% of BtnDown.Width. The
        /// loop runs once past the last entry so the final row is flushed. Example: limit 455 and
        /// widths 200, 200, 100: at the third entry 400+100 exceeds 455, so it returns false with
        /// Width 400.
        /// </summary>
        private bool FitsInOneRow(out double Width, out double Height)
        {
            Width = 0;
            double CurW = 0;
            Height = 0;
            double CurH = 0;
            for (int i = 0; i <= Entries.Count; i++)
            {
                double W1 = 0;
                if (i < Entries.Count)
                {
                    // The height is taken before the width test, so the entry that overflows still
                    // counts toward CurH.
                    if (Entries[i].KeyboardId.Height > CurH) CurH = Entries[i].KeyboardId.Height;
                    W1 = Entries[i].KeyboardId.Width;
                }

                if (CurW + W1 > BtnDown.Width * 0.91 || i == Entries.Count)
                {
                    if (CurW > Width)
                        Width = Math.Min(CurW, BtnDown.Width * 0.91);
                    Height += CurH;
                    return i == Entries.Count; //if out of range, it means that every item is placed in one column and this is ok.
                }

                CurW += W1;
            }
            return true;
        }

        /// <summary>
        /// Builds a uniform grid whose cells are as large as the largest entry. Example: 0.91 × 500
        /// = 455 and a widest entry of 120 give floor(3.79) = 3 columns, and 7 entries need
        /// ceil(7/3) = 3 rows of Hmax.
        /// </summary>
        private void CalcGridSize(out double Width, out double Height)
        {
            double Fmax, Hmax;
            GetMaxEntrySize(out Fmax, out Hmax);
            if (Fmax == 0) { Width = 0; Height = 0; return; }

            // Cols is kept as a double so that Entries.Count / Cols below is not integer division.
            double Cols = (int)Math.Floor(BtnDown.Width * 0.91 / Fmax);
            if (Cols < 1) Cols = 1;

            Width = Cols * Fmax;
            Height = Math.Ceiling(Entries.Count / Cols) * Hmax;
        }

        /// <summary>
        /// Treats an out-of-range series or one without data values as deleted; PointIndex -1 is
        /// the value used for whole-series entries.
        /// </summary>
        private bool IsEntryDeleted(int SeriesIndex, int PointIndex)
        {
            if (SeriesIndex < 0 || SeriesIndex >= Series.Length) return true;

            if (Series[SeriesIndex].DataValues == null) return true;

            return Series[SeriesIndex].LegendOptions[PointIndex] != null && Series[SeriesIndex].LegendOptions[PointIndex].EntryDeleted;
        }

        /// <summary>
        /// Only these three types draw a line sample in the legend; every other type gets a box.
        /// </summary>
        private static bool IsLineChart(FlexCel.Core.TChartType ChartType)
        {
            switch (ChartType)
            {
                case FlexCel.Core.TChartType.Line:
                case FlexCel.Core.TChartType.Scatter:
                case FlexCel.Core.TChartType.Bubble: return true;
                default: return false;
            }
        }

        /// <summary>
        /// Only whether a pen exists matters, so it is disposed immediately.
        /// </summary>
        private bool HasLinePen(FlexCel.Core.TChartOptions Options, FlexCel.Render.LeafUOct EntryId)
        {
            using (FlexCel.Core.TUIPen p = GetSeriesPen(EntryId, Options, false))
            {
                return p != null;
            }
        }

        /// <summary>
        /// Returns the entries in drawing order. Each entry stores its label together with its
        /// series index and point index (-1 for a series entry). The first part only decides
        /// HasLineSymbols; in per-point mode it checks just the first series with AllOptions[0].
        /// </summary>
        private FlexCel.Render.TypeDefTable BuildEntries(FlexCel.Core.TChartOptions[] AllOptions)
        {
            HasLineSymbols = false;
            if (KeyElementEnd.CommitCount)
            {
                if (IsLineChart(AllOptions[0].ChartType) && !IsEntryDeleted(0, -1))
                {
                    if (HasLinePen(AllOptions[0], new FlexCel.Render.LeafUOct(0, -1)))
                        HasLineSymbols = true;
                }
            }
            else
            {
                for (int i = 0; i < Series.Length; i++)
                {
                    int co = Series[i].ChartOptionsIndex;
                    if (IsLineChart(AllOptions[co].ChartType) && !IsEntryDeleted(i, -1))
                    {
                        if (HasLinePen(AllOptions[co], new FlexCel.Render.LeafUOct(i, -1)))
                            HasLineSymbols = true;
                    }
                }
            }

            // Per-point mode lists each non-deleted point of the first series. The label is the
            // 1-based point number when there are no categories, otherwise the formatted category;
            // points beyond the category array are skipped.
            if (KeyElementEnd.CommitCount)
            {
                TypeDefTable tl = new TypeDefTable();
                if (Series.Length != 0 && Series[0].DataValues != null)
                {
                    for (int j = 0; j < Series[0].DataValues.Length; j++)
                    {
                        if (IsEntryDeleted(0, j)) continue;

                        if (Series[0].CategoriesValues == null)
                        {
                            // Example: the third point (j = 2) is labelled "3" in the current
                            // culture.
                            tl.Add(new SubSubSubDest((j + 1).ToString(System.Globalization.CultureInfo.CurrentCulture), 0, j));
                        }
                        else if (j < Series[0].CategoriesValues.Length)
                        {
                            object o = Series[0].CategoriesValues[j];
                            // When CategoriesFormats is present, it must have an item for each
                            // category index used here.
                            string Format = Series[0].CategoriesFormats == null ? null : Series[0].CategoriesFormats[j];
                            string Text = FlexCel.Core.TFlxNumberFormat.FormatValue(o, Format, IsEndOfFile);

                            tl.Add(new SubSubSubDest(Text, 0, j));
                        }
                    }
                }

                return tl;
            }

            // Per-series mode adds one entry per non-deleted series, labelled by InitEdge.
            TypeDefTable Result = new TypeDefTable();
            for (int i = 0; i < Series.Length; i++)
            {
                if (IsEntryDeleted(i, -1)) continue;

                Result.Add(new SubSubSubDest(InitEdge(Series[i].TitleValue, Series[i].SeriesNumber), i, -1));
            }

            return Result;
        }

        /// <summary>
        /// A null title becomes the localized TxtSeries text followed by the 1-based number, so
        /// SeriesNumber 0 gives that text plus "1"; any other title goes through
        /// SearchPane.AddScope.
        /// </summary>
        internal static string InitEdge(object Title, int SeriesNumber)
        {
            if (Title == null) return FlexCel.Core.FlxMessages.GetString(FlexCel.Core.FlxMessage.TxtSeries) + (SeriesNumber + 1).ToString(System.Globalization.CultureInfo.CurrentCulture);
            return FlexCel.Core.SearchPane.AddScope(Title);
        }

        /// <summary>
        /// Stores each entry's size as text width plus symbol width, by text height. The
        /// symbol-width formula is repeated in GetTime, so the two must stay in step.
        /// </summary>
        private void MeasureEntries(double LineLength)
        {
            // Provisional value only; CalcColumnCount overwrites it once LegendRect is known.
            ColumnCount = Entries.Count;
            FlexCel.Core.TUIFont FOld = GetLegendFont();
            FlexCel.Core.StubConnection SampleText = new FlexCel.Core.StubConnection((FlexCel.Core.TRichString)"a", FlexCel.Core.TFlxReadingOrder.LeftToRight);

            SymbolSize = ConfirmEmail.Support(SampleText, FOld, null);

            double SymbolWidth;
            if (HasLineSymbols)
                SymbolWidth = SymbolSize.Width + (LineLength + 2) * GroupCommon;
            else
                SymbolWidth = SymbolSize.Width * 2.5;

            for (int i = 0; i < Entries.Count; i++)
            {
                FlexCel.Core.TUISize TextSize;
                FlexCel.Core.StubConnection EntryText = new FlexCel.Core.StubConnection((FlexCel.Core.TRichString)Entries[i].IpString, FlexCel.Core.TFlxReadingOrder.Context);
                TextSize = ConfirmEmail.HandleRenamed(EntryText, FOld, null);

                Entries[i].KeyboardId = new FlexCel.Core.TUISize(TextSize.Width + SymbolWidth, TextSize.Height);
            }
        }

        /// <summary>
        /// Starts from one row holding all entries and lowers ColumnCount to how many copies of
        /// each entry fit across LegendRect, at least one. Example: with LegendRect.Width 250 and
        /// three entries 100 wide, each gives 250/100 = 2, so ColumnCount is 2 unless their 300
        /// total fits the available width.
        /// </summary>
        private void CalcColumnCount()
        {
            ColumnCount = Entries.Count;

            double TotalWidth = 0;
            for (int Index = 0; Index < Entries.Count; Index++)
            {
                FlexCel.Core.TUISize EntrySize = Entries[Index].KeyboardId;
                if (EntrySize.Width <= 0) continue;

                double AvailableWidth = LegendRect.Width - 2 * MainWindow.UsedNamespaces + 2;
                // Width is only added while the running total is below the available width, so the
                // total overshoots by at most one entry.
                if (TotalWidth < AvailableWidth) TotalWidth += EntrySize.Width;

                int Cols = (int)(LegendRect.Width / EntrySize.Width);
                if (Cols < 1) Cols = 1;
                if (Cols < ColumnCount)
                    ColumnCount = Cols;

                // Stops scanning once a single column is forced and the entries already overflow
                // one row.
                if (ColumnCount > 1 || TotalWidth <= AvailableWidth) continue;
                break;
            }
            // If the summed widths fit inside LegendRect, less the frame padding, every entry goes
            // on one row regardless of the per-entry limit above.
            if (TotalWidth <= LegendRect.Width - 2 * MainWindow.UsedNamespaces + 2)
                ColumnCount = Entries.Count;       //if all legends fit in a row.
        }

        /// <summary>
        /// Draws the legend. With AutoLayout it first recomputes the rectangle: a position that is
        /// not edge-based on both axes and has no auto size is laid out manually as NotDocked,
        /// otherwise by the docked placement. Without AutoLayout it relies on an earlier
        /// AssertMotion having filled Entries and LegendRect.
        /// </summary>
        internal void ConfigureHttp(double TitleHeight)
        {
            if (Legend == null) return;
            if (AutoLayout)
            {
                if (Legend.Position.XMode != FlexCel.Core.TChartLayoutModeX.Edge || Legend.Position.YMode != FlexCel.Core.TChartLayoutModeY.Edge)
                {
                    if (!HasAutoSize()) CalcLegendRect(TitleHeight,               FlexCel.Core.TChartLegendPos.NotDocked);
                    else CalcLegendRect(TitleHeight, GetPixel());
                }
                else CalcLegendRect(TitleHeight,                                  GetPixel());
            }

            // The frame is drawn even for an empty legend; entries are drawn only when there are
            // some.
            Uncollapse();
            if (Entries.Count > 0)
                GetTime(GetLineLength());
        }

        /// <summary>
        /// Uses the longer dashed length as soon as any entry's pen is not solid, so every sample
        /// line in the legend gets the same length.
        /// </summary>
        private double GetLineLength()
        {
            if (Entries == null) return NormalLineLength;
            for (int i = 0; i < Entries.Count; i++)
            {
                FlexCel.Render.LeafUOct EntryId = Entries[i].SYNCHRONIZE;
                int SeriesIndex = EntryId.NsKey;
                int OptionsIndex = Series[SeriesIndex].ChartOptionsIndex;

                using (FlexCel.Core.TUIPen p = GetSeriesPen(EntryId, AuthProvider[OptionsIndex], false))
                {
                    if (p != null && p.DashStyle != FlexCel.Core.TUIDashStyle.Solid)
                        return DashedLineLength;
                }
            }
            return NormalLineLength;
        }

        /// <summary>
        /// True only when a zero-based position exists and its width or height mode is Auto.
        /// </summary>
        private bool HasAutoSize()
        {
            if (Legend.PositionZeroBased == null) return false;
            return (Legend.PositionZeroBased.Value.HeightMode == FlexCel.Core.TChartLayoutMode.Auto || Legend.PositionZeroBased.Value.WidthMode == FlexCel.Core.TChartLayoutMode.Auto);
        }

        /// <summary>
        /// Draws the legend box with the frame's pen and fill, defaulting to a black border and
        /// white fill; Legend must be non-null here.
        /// </summary>
        internal void Uncollapse()
        {
            using (FlexCel.Core.TUIPen FramePen = FrontModel.SpawnMethod(Legend.Frame, FlexCel.Core.Colors.Black, ProxyGenerator.CurrentTotal))
            using (FlexCel.Core.TUIBrush FrameBrush = FrontModel.ValidIfTrue(ConfirmEmail, IsEndOfFile, LegendRect, Legend.Frame, FlexCel.Core.Colors.White, ProxyGenerator.CurrentTotal))
                ConfirmEmail.AcceptJson(FramePen, FrameBrush, LegendRect.X, LegendRect.Y, LegendRect.Width, LegendRect.Height);
        }

        /// <summary>
        /// Draws all entries in row-major order: each row is as tall as its tallest wrapped entry,
        /// and rows are spaced evenly down LegendRect.
        /// </summary>
        internal void GetTime(double LineLength)
        {
            if (Entries == null) return;
            if (ColumnCount < 1 || Entries.Count <= 0) return;
            FlexCel.Core.TUIFont FOld = GetLegendFont();

            FlexCel.Core.TUITextDecoration TO = GetLegendDecoration();

            FlexCel.Core.TFillStyle FG = null;
            if (Legend.TextOptions != null && Legend.TextOptions.TextColor != null && Legend.
                TextOptions.TextColor.Fill != null) FG = Legend.TextOptions.TextColor.Fill.GetFill(IsEndOfFile);

            double ColumnWidth = LegendRect.Width / ColumnCount;
            // Ceiling division: 7 entries in 3 columns give (6/3)+1 = 3 rows.
            int RowCount = ((Entries.Count - 1) / ColumnCount) + 1;

            double SymbolWidth;
            if (HasLineSymbols)
                SymbolWidth = SymbolSize.Width + (LineLength + 2) * GroupCommon;
            else
                SymbolWidth = SymbolSize.Width * 2.5;

            // A column no wider than the symbol leaves no room for text, so nothing is drawn.
            if (ColumnWidth <= SymbolWidth) return;

            double[] RowHeights = new double[RowCount];
            double[,] EntryHeights = new double[RowCount, ColumnCount];
            FlexCel.Render.GuidController[,] EntryLines = new FlexCel.Render.GuidController[RowCount, ColumnCount];
            double[,] EntryIndents = new double[RowCount, ColumnCount];
            SplitEntryLines(LastRecordType, FOld, ColumnWidth, SymbolWidth, RowHeights, EntryHeights, EntryLines, EntryIndents);

            //Compute the total height.
            double TotalHeight = 0;
            for (int i = 0; i < RowHeights.Length; i++)
                TotalHeight += RowHeights[i];

            if (TotalHeight <= 0) return;

            // When the rows overflow, all row, entry and line heights shrink to 70%, and rows are
            // kept only while they fit; the first row is always kept. Example: height 50 and rows
            // of 30 become 21 each, and the third would reach 63, so RowCount becomes 2.
            if (TotalHeight > LegendRect.Height)
            {
                TotalHeight = 0;
                for (int i = 0; i < RowHeights.Length; i++)
                {
                    RowHeights[i] *= 0.7;
                    for (int j = 0; j < ColumnCount; j++)
                    {
                        EntryHeights[i, j] *= 0.7;
                        if (EntryLines[i, j] != null)
                        {
                            for (int k = 0; k < EntryLines[i, j].Count; k++)
                            {
                                EntryLines[i, j][k].SelectPerson *= 0.7;
                            }
                        }
                    }

                    if (TotalHeight + RowHeights[i] > LegendRect.Height && i > 0)
                    {
                        RowCount = i;
                        break;
                    }
                    TotalHeight += RowHeights[i];
                }
                if (TotalHeight <= 0 || RowCount <= 0) return;
            }

            //cut line if a single line is higher than allocated space.
            bool ClipAll = TotalHeight > LegendRect.Height;
            if (ClipAll)
            {
                double HalfLine = EntryLines[0, 0].Count == 0 ? 0 : EntryLines[0, 0][0].SelectPerson / 2;
                TotalHeight = LegendRect.Height - HalfLine;
            }

            // Leftover height is split equally per row; half a gap goes above the first row.
            double RowGap = (LegendRect.Height - TotalHeight) / RowCount;

            double Spacing = CalcExtraSpacing();

            int EntryIndex = -1;
            double CurY = RowGap / 2;

            // The first row starts no higher than the first entry's largest indent.
            if (CurY < EntryIndents[0, 0])
                CurY = EntryIndents[0, 0];

            for (int nr = 0; nr < RowCount; nr++)
            {
                double CurX = Spacing;
                for (int nc = 0; nc < ColumnCount; nc++)
                {
                    // EntryIndex advances in the same row-major order SplitEntryLines used to fill
                    // the grids, so grid cell [nr, nc] matches Entries[EntryIndex].
                    EntryIndex++;
                    if (EntryIndex >= Entries.Count) return;

                    FlexCel.Render.GuidController LaCol = EntryLines[nr, nc];
                    // Centres the symbol on the first text line of the entry.
                    double CurYAdj = LaCol == null || LaCol.Count == 0 ? 0 : (LaCol[0].SelectPerson - SymbolSize.Width) / 2;

                    DrawSymbol(LegendRect.X + SymbolSize.Width / 2 + CurX, LegendRect.Y + CurY + CurYAdj, SymbolSize.Width, Entries[EntryIndex].SYNCHRONIZE, LineLength);

                    if (LaCol != null && LaCol.Count > 0)
                    {
                        double ColWidth = Entries[EntryIndex].KeyboardId.Width + Spacing;

                        FlexCel.Render.LeafUOct EntryId = Entries[EntryIndex].SYNCHRONIZE;
                        FlexCel.Core.TLegendEntryOptions EntryOptions = Series[EntryId.NsKey].LegendOptions[EntryId.Public];

                        using (FlexCel.Core.TUIBrush BCol = GetEntryBrush(FG, EntryOptions))
                        {
                            FlexCel.Core.TUIFont FCol = GetEntryFont(FOld, EntryOptions);
                            FlexCel.Core.TUITextDecoration TCol = GetEntryDecoration(TO, EntryOptions);
                            double CurYSum = 0; //Just to not write CurY(i) + CurYSum(j) after each write. I think it is easier to read this this way.
                            for (int i = 0; i < LaCol.Count; i++)
                            {
                                CurYSum += LaCol[i].SelectPerson;

                                // A line that runs past its row is clipped to its own cell; under
                                // ClipAll the clip is the whole legend. Each clip is bracketed by
                                // ConfirmEmail.CheckNotNull before and MultipleItems after the
                                // write.
                                if (CurYSum > RowHeights[nr] | ClipAll)
                                {
                                    ConfirmEmail.CheckNotNull();
                                    if (CurYSum > RowHeights[nr])
                                        ConfirmEmail.TestTrueFalse(new FlexCel.Core.TUIRectangle(LegendRect.X + CurX, LegendRect.Y + CurY, ColWidth, RowHeights[nr]));
                                    else ConfirmEmail.TestTrueFalse(LegendRect);
                                }

                                // Text starts after the symbol area, one more scaled unit to the
                                // right when line symbols are present.
                                double X = LegendRect.X + SymbolWidth + CurX;
                                if (HasLineSymbols) X += 1 * GroupCommon;

                                // Centres the entry block vertically in its row; CurYSum already
                                // includes the current line, so Y moves down by one line height
                                // per line.
                                double Y = LegendRect.Y + CurY + (RowHeights[nr] - EntryHeights[nr, nc]) / 2 + CurYSum - 0.5 * GroupCommon;

                                FlexCel.Core.StubConnection LineText = LaCol[i].Aliases;
                                LineText = TwilioCallList.SetField(LineText, PixAutoHide, IsEndOfFile, FCol, TCol,
                                    (FlexCel.Core.TUIColor)(BCol is FlexCel.Core.TUISolidBrush ? ((FlexCel.Core.TUISolidBrush)BCol).Color : FlexCel.Core.Colors.Black),
                                    GroupCommon);

                                TwilioCallList.WriteInt64(IsEndOfFile, ConfirmEmail, LastRecordType, GroupCommon, FCol, TCol,
                                    (FlexCel.Core.TUIColor)(BCol is FlexCel.Core.TUISolidBrush ? ((FlexCel.Core.TUISolidBrush)BCol).Color : FlexCel.Core.Colors.Black),
                                    X, LaCol[i].CbProlog, Y, 0, LineText, 0, EntryIndents[nr, nc], LaCol[i].Start, 1);

                                if (CurYSum > RowHeights[nr])
                                {
                                    ConfirmEmail.MultipleItems();
                                    // Lines past the row height are dropped after the clipped one.
                                    break; //long entry will write next in next column.
                                }
                                if (ClipAll) ConfirmEmail.MultipleItems();
                            }
                        }

                        // In single-row mode entries follow each other at their measured width
                        // plus the extra spacing.
                        CurX += ColWidth;
                    }
                    // In grid mode the next entry snaps to its column start, for example column 2
                    // of width 100 starts at 200, so short or empty entries leave gaps.
                    if (ColumnCount != Entries.Count) CurX = ColumnWidth * (nc + 1); //allows for blanks if a column is not filled.
                }
                CurY += RowHeights[nr] + RowGap;
            }
        }

        /// <summary>
        /// Only a single row of two or more entries gets spacing: the free width is split into
        /// Count+1 equal gaps. Example: 400 of usable width and three entries of 100 give
        /// (400-300)/4 = 25 before, between and after them; it never goes below 0.
        /// </summary>
        private double CalcExtraSpacing()
        {
            if (ColumnCount != Entries.Count || Entries.Count <= 1) return 0; //single line charts, only posibility. Separate y lines could be an option as well.

            double UsedWidth = 0;
            for (int i = 0; i < Entries.Count; i++)
                UsedWidth += Entries[i].KeyboardId.Width;

            return Math.Max(0, (LegendRect.Width - MainWindow.UsedNamespaces - UsedWidth) / (Entries.Count + 1));
        }

        /// <summary>
        /// Widest line width among Lines, 0 for an empty list.
        /// </summary>
        private double MaxLineWidth(FlexCel.Render.GuidController Lines)
        {
            double Max = 0;
            for (int i = 0; i < Lines.Count; i++)
            {
                double W1 = Lines[i].CbProlog;
                if (W1 > Max) Max = W1;
            }
            return Max;
        }

        /// <summary>
        /// Wraps each entry's text for its grid cell and records the row heights, entry heights,
        /// lines and indents that GetTime uses. Entries with null text leave their cell empty but
        /// still take a slot, so cell positions stay aligned with entry indexes.
        /// </summary>
        private void SplitEntryLines(FlexCel.Core.MainPage Fonts, FlexCel.Core.TUIFont Font, double ColumnWidth, double SymbolWidth, double[] RowHeights, double[,] EntryHeights, FlexCel.Render.GuidController[,] EntryLines, double[,] EntryIndents)
        {
            int nc = 0;
            int nr = 0;
            for (int i = 0; i < Entries.Count; i++)
            {
                if (Entries[i].IpString != null)
                {
                    FlexCel.Render.GuidController Lines = new FlexCel.Render.GuidController();
                    FlexCel.Render.AbstractMargin Indents = new FlexCel.Render.AbstractMargin();

                    FlexCel.Core.TUISize Fsz;
                    // In single-row mode the wrap width is the entry's full measured width, so its
                    // text stays on one line; otherwise the text gets the column width minus the
                    // symbol width.
                    double w = Entries.Count == ColumnCount && ColumnCount > 1 ? Entries[i].KeyboardId.Width : ColumnWidth - SymbolWidth;
                    CFormatString.TestFalse(ConfirmEmail, Fonts, GroupCommon, new FlexCel.Core.StubConnection(new FlexCel.Core.TRichString((string)Entries[i].IpString), FlexCel.Core.TFlxReadingOrder.Context), Font, w, Lines, out Fsz, false, Indents, null);

                    if (RowHeights[nr] < Fsz.Height) RowHeights[nr] = Fsz.Height;
                    EntryHeights[nr, nc] = Fsz.Height;
                    EntryLines[nr, nc] = Lines;
                    EntryIndents[nr, nc] = MaxIndent(Indents);
                }
                nc++;
                if (nc >= ColumnCount)
                {
                    nc = 0;
                    nr++;
                }
            }
        }

        /// <summary>
        /// Largest indent, or 0 when there are no indents, Indents is null, or every indent is
        /// negative.
        /// </summary>
        private double MaxIndent(FlexCel.Render.AbstractMargin Indents)
        {
            if (Indents == null) return 0;
            double Max = 0;
            for (int i = 0; i < Indents.Count; i++)
            {
                double W1 = Indents[i];
                if (W1 > Max) Max = W1;
            }
            return Max;
        }

        /// <summary>
        /// Uses the legend's own font when set, otherwise the chart's default font, passed through
        /// LastRecordType.WithCookie at the GroupCommon scale.
        /// </summary>
        private FlexCel.Core.TUIFont GetLegendFont()
        {
            FlexCel.Core.TUIFont FOld;
            if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
                FOld = LastRecordType.WithCookie(Legend.TextOptions.Font.Font, GroupCommon);
            else
                FOld = LastRecordType.WithCookie(Algorithm.DefaultFont.Font, GroupCommon);

            return FOld;
        }

        /// <summary>
        /// Same fallback as GetLegendFont, so font and decoration always come from the same source.
        /// </summary>
        private FlexCel.Core.TUITextDecoration GetLegendDecoration()
        {
            if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
                return FlexCel.Core.ExcelFont.ConvertTextDecoration(Legend.TextOptions.Font.Font);

            return FlexCel.Core.ExcelFont.ConvertTextDecoration(Algorithm.DefaultFont.Font);
        }

        /// <summary>
        /// The symbol kind follows the chart type of the options assigned to the entry's series,
        /// not the entry's own index.
        /// </summary>
        private void DrawSymbol(double X, double Y, double Size, FlexCel.Render.LeafUOct EntryId, double LineLength)
        {
            int SeriesIndex = EntryId.NsKey;
            int OptionsIndex = Series[SeriesIndex].ChartOptionsIndex;

            if(IsLineChart(AuthProvider[OptionsIndex].ChartType))
                DrawLineSymbol(X, Y, Size, EntryId, AuthProvider[OptionsIndex], LineLength);
            else
                DrawBoxSymbol(X, Y, Size, EntryId, AuthProvider[OptionsIndex], LineLength);
        }

        /// <summary>
        /// Resolves the series or point style through KeyElementEnd and turns it into a pen, which
        /// may be null; callers own the pen and dispose it.
        /// </summary>
        private FlexCel.Core.TUIPen GetSeriesPen(FlexCel.Render.LeafUOct EntryId, FlexCel.Core.TChartOptions Options, bool IsBox)
        {
            FlexCel.Render.LogWriterUtils st = KeyElementEnd.AssertError(Options, EntryId.Public, Series[EntryId.NsKey]);
            return FrontModel.Discover(Options, Options.SeriesOptions, st.Inclock, st.TaggerKey, st.SignOutCalled, IsBox, st.Thens);
        }

        /// <summary>
        /// The fill is built for Bounds, so it is sized to the symbol rectangle; the caller
        /// disposes it.
        /// </summary>
        private FlexCel.Core.TUIBrush GetSeriesBrush(FlexCel.Render.LeafUOct EntryId, FlexCel.Core.TChartOptions Options, FlexCel.Core.TUIRectangle Bounds)
        {
            FlexCel.Render.LogWriterUtils st = KeyElementEnd.AssertError(Options, EntryId.Public, Series[EntryId.NsKey]);
            return PdbLine.GetCurrentChar(ConfirmEmail, IsEndOfFile, Bounds, Options, Options.SeriesOptions, st.Inclock, st.TaggerKey, st.SignOutCalled, Algorithm.Style, st.Thens);
        }

        /// <summary>
        /// A per-entry text colour overrides the legend's colour; solid black is used only when
        /// neither is set. The returned brush is owned by the caller.
        /// </summary>
        private FlexCel.Core.TUIBrush GetEntryBrush(FlexCel.Core.TFillStyle DefaultFill, FlexCel.Core.TLegendEntryOptions EntryOptions)
        {
            FlexCel.Core.TFillStyle FG = DefaultFill;
            if (EntryOptions != null && EntryOptions.TextFormat != null && EntryOptions.TextFormat.TextColor != null &&
                EntryOptions.TextFormat.TextColor.Fill != null)
                FG = EntryOptions.TextFormat.TextColor.Fill.GetFill(IsEndOfFile);
            else if (DefaultFill == null)
                return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.Black);

            return SpritePackage.GetPinvokeMap(BtnDown, ConfirmEmail, IsEndOfFile, FG, GroupCommon, null);
        }

        /// <summary>
        /// A per-entry font overrides the legend font; otherwise the already resolved default is
        /// reused.
        /// </summary>
        private FlexCel.Core.TUIFont GetEntryFont(FlexCel.Core.TUIFont DefaultFont, FlexCel.Core.TLegendEntryOptions EntryOptions)
        {
            if (EntryOptions == null || EntryOptions.TextFormat == null ||
                EntryOptions.TextFormat.Font == null) return DefaultFont;

            FlexCel.Core.TFlxChartFont FCol = EntryOptions.TextFormat.Font;
            return LastRecordType.WithCookie(FCol.Font, GroupCommon);
        }

        private FlexCel.Core.TUITextDecoration GetEntryDecoration(FlexCel.Core.TUITextDecoration DefaultDecoration, FlexCel.Core.TLegendEntryOptions EntryOptions)
        {
            if (EntryOptions == null || EntryOptions.TextFormat == null ||
                EntryOptions.TextFormat.Font == null) return DefaultDecoration;

            return FlexCel.Core.ExcelFont.ConvertTextDecoration(EntryOptions.TextFormat.Font.Font);
        }


        /// <summary>
        /// Draws a horizontal sample line at mid-height, starting half a symbol in and LineLength ×
        /// GroupCommon long, and then the series marker. The marker is centred on the line when
        /// HasLineSymbols is set, otherwise one symbol width in, and its size is forced to a Size
        /// square. The shadow pen and marker brush come from GivenCommands and are disposed in the
        /// finally block.
        /// </summary>
        private void DrawLineSymbol(double X, double Y, double Size, FlexCel.Render.LeafUOct EntryId, FlexCel.Core.TChartOptions Options, double LineLength)
        {
            using (FlexCel.Core.TUIPen UPen = GetSeriesPen(EntryId, Options, false))
            {
                FlexCel.Core.TUIPen ShadowPen = null;
                FlexCel.Core.TUIBrush MarkerBrush = null;
                double MarkerSize;
                FlexCel.Core.TChartMarkerType MarkerType;
                double off1 = HasLineSymbols ? 0.5 : 1;
                double off2 = HasLineSymbols ? LineLength / 2 : 0;

                try
                {
                    FlexCel.Core.TUISize HL;
                    FlexCel.Render.LogWriterUtils st = KeyElementEnd.AssertError(Options, EntryId.Public, Series[EntryId.NsKey]);
                    FlexCel.Core.TPointF P = new FlexCel.Core.TPointF(X + Size * off1 + off2 * GroupCommon, Y + Size / 2);
                    FlexCel.Render.LeafUOct St1 = new FlexCel.Render.LeafUOct(Series[EntryId.NsKey].SeriesNumber, EntryId.Public);
                    FrontModel.GivenCommands(st, Options.SeriesOptions, Series[EntryId.NsKey], St1, AutoLayout, P, Size, Options.ChangeColorsOnEachSeries, out ShadowPen, out MarkerBrush, out MarkerSize, out MarkerType, out HL);
                    HL.Width = Size;
                    HL.Height = Size;

                    LimitPenWidth(UPen, ShadowPen != null || MarkerBrush != null);
                    ConfirmEmail.TestPushAll(UPen, X + Size * 0.5, Y + Size / 2, X + Size * 0.5 + LineLength * GroupCommon, Y + Size / 2);
                    PdbLine.AddKeyToIndex(new FlexCel.Render.PatternHelper(ConfirmEmail, FlexCel.Core.TUIRectangle.Empty, BtnDown, BuildEngine, GroupCommon), P, Size * 20, MarkerType, HL, ShadowPen, MarkerBrush, null, null, GroupCommon);
                }
                finally
                {
                    if (ShadowPen != null) ShadowPen.Dispose();
                    if (MarkerBrush != null) MarkerBrush.Dispose();
                }
            }
        }

        /// <summary>
        /// Caps pens at 5 scaled units, and at 3.5 when a marker or arrow heads are drawn; example:
        /// with GroupCommon 1, an 8-wide pen with a marker becomes 3.5.
        /// </summary>
        private void LimitPenWidth(FlexCel.Core.TUIPen Pen, bool HasMarker)//adjusts the border down until to make it invisible with small scales.
        {
            if (Pen != null)
            {
                if (Pen.Width > 5 * GroupCommon) Pen.Width = 5 * GroupCommon;
                double Cs = 3.5 * GroupCommon;
                if (HasMarker || Pen.HeadArrow.Style != FlexCel.Core.TFlxArrowStyle.None || Pen.TailArrow.Style != FlexCel.Core.TFlxArrowStyle.None)
                {
                    if (Pen.Width > Cs) Pen.Width = Cs;
                }
            }
        }

        /// <summary>
        /// Box symbols start where line samples start, and become LineLength × GroupCommon wide
        /// when line symbols are present, so boxes and lines line up; otherwise they are Size-wide
        /// squares. The border pen is capped at width 3.
        /// </summary>
        private void DrawBoxSymbol(double X, double Y, double Size, FlexCel.Render.LeafUOct EntryId, FlexCel.Core.TChartOptions Options, double LineLength)
        {
            using (FlexCel.Core.TUIPen UPen = GetSeriesPen(EntryId, Options, true))
            {
                if (UPen != null && UPen.Width > 3) UPen.Width = 3;
                double Len = HasLineSymbols ? LineLength * GroupCommon : Size;

                FlexCel.Core.TUIRectangle Rec = new FlexCel.Core.TUIRectangle(X + Size * 0.5, Y, Len, Size);
                using (FlexCel.Core.TUIBrush Fill = GetSeriesBrush(EntryId, Options, Rec))
                {
                    ConfirmEmail.AcceptJson(UPen, Fill, Rec.X, Rec.Y, Rec.Width, Rec.Height);
                }
            }
        }
    }
	#endregion //Obfuscated
}
