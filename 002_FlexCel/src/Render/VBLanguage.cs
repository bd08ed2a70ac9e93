/*
 * Lays out and draws a chart legend. GetRight builds the legend entries, measures them and picks
 * the legend rectangle for the legend's placement. Unmap2 hands that rectangle back to the caller.
 * WriteInt64 optionally repeats the layout, then draws the frame and the entries. All of these
 * methods share mutable state: the entry list TheFlashObject, the rectangle ActiveLambdas, the
 * column count IsEnabled and the size of one "a" in UpdateInterval. Each step reads what the
 * previous step wrote, so the order of calls matters. Each entry gets a bullet, which is either a
 * marker with a sample line or a filled box, followed by its wrapped text.
 */
using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;
using System.Drawing;
#nullable disable


namespace FlexCel.Render
{
    /// <summary>
    /// Holds the legend layout for one chart. The chart rectangle IsEnumerated, the graphics
    /// SecurePrompt, the chart options WinExe and the multiplier ErrorResult come from the base
    /// class.
    /// </summary>
    internal class VBLanguage:BoundedCache 
	{
        /// <summary>
        /// Returned by IListAdd when no entry pen is dashed. BindAll and DrawFoldLines then compute
        /// the bullet area as (value + 2) * ErrorResult beyond one "a" width.
        /// </summary>
        public const double GossipTimeout = 19.2;
        /// <summary>
        /// Returned by IListAdd instead of GossipTimeout when any entry pen has a non-solid dash
        /// style, which makes the bullet area longer.
        /// </summary>
        const double Weight = 25.2;
        /// <summary>
        /// Bullet area width, in widths of "a", used when no entry draws a sample line.
        /// </summary>
        const double UsernameLength = 2.5;
        /// <summary>
        /// The chart's legend. When it is null, every layout method yields an empty rectangle and
        /// WriteInt64 draws nothing.
        /// </summary>
        private readonly TChartLegend TypeConverters;
        private readonly ChartSeries[] StateCollapsed;
        /// <summary>
        /// Bubble series. GetPath reads the bubble size of a legend entry from here.
        /// </summary>
        private readonly ChartBubbleSeries[] BadUserName;

        /// <summary>
        /// Legend entries, rebuilt by GetNameByType on every layout. The later steps fill in each
        /// entry's measured size (Fullname).
        /// </summary>
        MyCoolResolver TheFlashObject;

        /// <summary>
        /// Legend rectangle. GetSpanStack, ToRgbColor or the manual-position branch sets it, and
        /// drawing reads it.
        /// </summary>
        TUIRectangle ActiveLambdas;

        /// <summary>
        /// True when at least one visible, non-bubble series of a marker-type chart has a pen. In
        /// that case bullets include a line sample and are wider.
        /// </summary>
        public bool EmailTypeUri;

        /// <summary>
        /// Entries per row. It starts as the entry count and GetVisualLine lowers it when entries
        /// do not fit on one line.
        /// </summary>
        int IsEnabled;
        /// <summary>
        /// Measured size of one "a" in the legend font. BindAll sets it, and bullet sizes and
        /// widths are based on it.
        /// </summary>
        TUISize UpdateInterval;        
        /// <summary>
        /// When set, GetRight gives an empty rectangle for legends that may overlap the chart, and
        /// WriteInt64 redoes the layout before drawing.
        /// </summary>
        readonly bool Filter1;

        /// <summary>
        /// When its FnDo15 is true, the legend lists the data points of the first series instead of
        /// one entry per series.
        /// </summary>
        [Borrower] readonly MethodImpl LogicalChild;
        internal VBLanguage(
            ImageState IsInValidState, 
            ExcelFile OriginalXri, IFlxGraphics LogUsername, ExcelChart ViewName, 
            TUIRectangle FirstInWins, TUIRectangle RandomGuid, 
            ChartSeries[] ValuePlusTwo, ChartBubbleSeries[] JobHasFired, ArraySeq MaximumItems,
            double IsNotId, TChartOptions[] SomeProp,
            bool GetSnapshot, bool ContainerName, bool Deletejob, MethodImpl IsToken)
            : base(IsInValidState, OriginalXri, LogUsername, ViewName, FirstInWins, RandomGuid, FirstInWins, MaximumItems, IsNotId, SomeProp, ContainerName, Deletejob)
        {
            // Only the legend comes from AllocStatus. The series arrays are kept as passed, not
            // copied.
            TypeConverters = AllocStatus.GetChartLegend();
            StateCollapsed = ValuePlusTwo;
            BadUserName = JobHasFired;
            Filter1 = GetSnapshot;
           
            LogicalChild = IsToken;
        }
        
       
        /// <summary>
        /// Returns the rectangle computed by the last GetRight or WriteInt64 layout. Before any
        /// layout it is the default value.
        /// </summary>
        internal TUIRectangle Unmap2()
        {
            return ActiveLambdas;
        }

        /// <summary>
        /// RouteIterator is an extra top offset. It is passed down and added below the chart top
        /// when placing Top, Right, Left and Corner legends.
        /// </summary>
        internal void GetRight(double RouteIterator)
        {
            if (TypeConverters == null)
            {
                ActiveLambdas = new TUIRectangle(0, 0, 0, 0);
                return;
            }

            if (Filter1 && TypeConverters.CanOverlapWithChart)
            {
                ActiveLambdas = new TUIRectangle(0, 0, 0, 0);
                return;
            }

            GetNameByType(RouteIterator, TypeConverters.Placement);
        }

        /// <summary>
        /// Returns the legend's placement, or NotDocked when there is no legend. Both non-null
        /// branches end up returning Placement.
        /// </summary>
        internal TChartLegendPos LogUnformatted()
        {
            if (TypeConverters == null) return TChartLegendPos.NotDocked;

            if (TypeConverters.Placement != TChartLegendPos.NotDocked) return TypeConverters.Placement;


            return TChartLegendPos.NotDocked;
        }

        /// <summary>
        /// Order matters here. The entries must exist before IListAdd inspects their pens. BindAll
        /// must size them before a placement method reads their sizes. GetVisualLine needs the
        /// final rectangle.
        /// </summary>
        private void GetNameByType(double Serializer, TChartLegendPos Layout)
        {
            if (TypeConverters == null)
            {
                ActiveLambdas = new TUIRectangle(0, 0, 0, 0);
                return;
            }

            // Replaces any entries from an earlier layout, so sizes are never mixed between
            // layouts.
            TheFlashObject = GetDocumentId(WinExe);

            BindAll(IListAdd());
            // Top and Bottom lay entries out side by side. Corner, Right and Left stack them
            // vertically.
            switch (Layout)
            {
                case TChartLegendPos.Bottom:
                    ToRgbColor(false, Serializer);
                    break;

                case TChartLegendPos.Corner:
                    GetSpanStack(TypeConverters.Placement, Serializer);
                    break;

                case TChartLegendPos.Top:
                    ToRgbColor(true , Serializer);
                    break;

                case TChartLegendPos.Right:
                    GetSpanStack(TypeConverters.Placement, Serializer);
                    break;

                case TChartLegendPos.Left:
                    GetSpanStack(TypeConverters.Placement, Serializer);
                    break;

				// A manual position first gets a Right-style (or the placement's) layout. The
				// layout's top-left corner then serves as the anchor for CalcRect.
				// PositionZeroBased takes precedence over Position and is resolved against
				// IsEnumerated instead of ProxyModule.
				case TChartLegendPos.NotDocked:
                default:
					GetSpanStack(TypeConverters.Placement == TChartLegendPos.NotDocked ? TChartLegendPos.Right : TypeConverters.Placement, Serializer);
					TPointF Upperleft = new TPointF(ActiveLambdas.Left, ActiveLambdas.Top);
					if (TypeConverters.PositionZeroBased != null)
					{
						ActiveLambdas = TypeConverters.PositionZeroBased.Value.CalcRect(Upperleft, IsEnumerated);
					}
					else
					{
						ActiveLambdas = TypeConverters.Position.CalcRect(Upperleft, ProxyModule);
					}
					break;
            }

            GetVisualLine();
        }


        /// <summary>
        /// Sizes a vertical legend. Width is the widest entry, capped at a third of the chart
        /// width. The height is limited to the chart height minus two IsProcessed margins and the
        /// top offset ServerHi.
        /// </summary>
        private void GetSpanStack(TChartLegendPos Annotations, double ServerHi)
        {
            double Longest, AverageLine;
            LoadPublicKey(out Longest, out AverageLine);
            // With no entries, or only zero-width ones, the legend takes no area, at its own
            // edge.
            if (Longest == 0)
            {
                ActiveLambdas = new TUIRectangle(Annotations == TChartLegendPos.Left ? IsEnumerated.Left : IsEnumerated.Right, IsEnumerated.Top, 0, 0);
                return;
            }

            double Height;
            // Once the width is capped, entries wrap. MultiplyTest then measures the wrapped
            // height instead of assuming one line per entry.
            if (Longest > IsEnumerated.Width / 3)
            {
                Longest = IsEnumerated.Width / 3;
                Height = MultiplyTest(Longest);
            }
            else
            {
				// Without wrapping, each entry counts as the tallest entry plus LoggerOrdinal. For
				// example, 4 entries of height 12 with a spacing of 3 give 60.
				Height = (Math.Ceiling(TheFlashObject.Count * 1.0)) * (AverageLine + StructLayout.LoggerOrdinal);
            }

			if (Height > IsEnumerated.Height - StructLayout.IsProcessed * 2 - ServerHi) Height = IsEnumerated.Height - StructLayout.IsProcessed * 2 - ServerHi;

            double Width = Longest;

            switch (Annotations)
            {
                case TChartLegendPos.Corner:
                    double ExtraVerticalMargin = 0;
                    // A Corner legend taller than a third of the chart gets an extra IsProcessed
                    // gap from the top.
                    if (Height > IsEnumerated.Height / 3) ExtraVerticalMargin += StructLayout.IsProcessed;
					ActiveLambdas = new TUIRectangle(IsEnumerated.Right - Width - StructLayout.IsProcessed - StructLayout.CurrentHeader, IsEnumerated.Top + StructLayout.IsProcessed + ServerHi + ExtraVerticalMargin, Width + StructLayout.CurrentHeader, Height);
                    break;


                case TChartLegendPos.Right:
					// Centers the box vertically between Top + ServerHi and Bottom. With Top 0,
					// ServerHi 20, Bottom 300 and Height 100, Y is (0+20+300-100)/2 = 110, so the
					// box spans 110–210 and its center is 160, the middle of 20..300.
					ActiveLambdas = new TUIRectangle(IsEnumerated.Right - Width - StructLayout.IsProcessed - StructLayout.CurrentHeader, (IsEnumerated.Top + ServerHi + IsEnumerated.Bottom - Height) / 2, Width + StructLayout.CurrentHeader, Height);
                    break;

                case TChartLegendPos.Left:
					ActiveLambdas = new TUIRectangle(IsEnumerated.Left + StructLayout.IsProcessed, (IsEnumerated.Top + ServerHi + IsEnumerated.Bottom - Height) / 2, Width + StructLayout.CurrentHeader, Height);
                    break;
            }
        }

        /// <summary>
        /// Wraps each entry's text to DefaultObject width and adds each wrapped height plus
        /// LoggerOrdinal. Entries with null text contribute nothing.
        /// </summary>
        private double MultiplyTest(double DefaultObject)
        {
            TUIFont font = TestSaveC();
            double Height = 0;
            for (int i = 0; i < TheFlashObject.Count; i++)
            {
                if (TheFlashObject[i].Win32IconFile != null)
                {
                    AppBase PointList = new AppBase();
                    ProxyBehavior ChartArr = new ProxyBehavior();

                    TUISize size;
                    double Width = DefaultObject;
                    DateTimeParser.ParsePart(SecurePrompt, Separators, ErrorResult, new TTextAndUnicodeInfo(new TRichString(TheFlashObject[i].Win32IconFile), TFlxReadingOrder.Context), font, Width,  PointList, out size, false, ChartArr, null);
                    Height += size.Height + StructLayout.LoggerOrdinal;
                }
            }
            return Height;
        }

        /// <summary>
        /// Gives the widest and the tallest measured entry size. Both are 0 when there are no
        /// entries.
        /// </summary>
        private void LoadPublicKey(out double ReplaceWith, out double TheGuid2)
        {
            ReplaceWith = 0;
            TheGuid2 = 0;
            for (int i = 0; i < TheFlashObject.Count; i++)
            {
                double Width = TheFlashObject[i].Fullname.Width;
                if (Width > ReplaceWith) ReplaceWith = Width;

                double Height = TheFlashObject[i].Fullname.Height;
                if (Height > TheGuid2) TheGuid2 = Height;
            }
        }

        /// <summary>
        /// Lays out a horizontal legend. It first tries one line (DeleteDatabase) and falls back to
        /// a grid (AddResult). The box is centered horizontally with CurrentHeader padding on both
        /// sides. Top places it below the top margin and offset, otherwise it sits above the bottom
        /// margin.
        /// </summary>
        private void ToRgbColor(bool InMainThread, double IsCSSHack)
        {
            double Linew, LineHeight;
            if (!DeleteDatabase(out Linew, out LineHeight)) AddResult(out Linew, out LineHeight);

			double Y = InMainThread ? IsEnumerated.Top + IsCSSHack + StructLayout.IsProcessed : IsEnumerated.Bottom - LineHeight - StructLayout.LoggerOrdinal - StructLayout.IsProcessed;
			ActiveLambdas = new TUIRectangle((IsEnumerated.Left + IsEnumerated.Right - Linew) / 2 - StructLayout.CurrentHeader, Y, Linew + 2 * StructLayout.CurrentHeader, LineHeight + StructLayout.LoggerOrdinal);
        }

        /// <summary>
        /// Tests whether all entries fit on one line within 91% of the chart width. The index that
        /// equals Count acts as the end of the list. For example, with a width of 1000 the limit is
        /// 910. Widths 300, 300, 300 reach the end with 900 and return true. Widths 400, 400, 400
        /// fail at the third entry (800 + 400 &gt; 910) and return false.
        /// </summary>
        private bool DeleteDatabase(out double CreateStream, out double CommandSuffix)
        {
            CreateStream = 0;
            double AccWid = 0;
            CommandSuffix = 0;
            double AccHeight = 0;

            for (int i = 0; i <= TheFlashObject.Count; i++)
            {
                double LargeWid = 0;
                if (i < TheFlashObject.Count)
                {
					if (TheFlashObject[i].Fullname.Height > AccHeight) AccHeight = TheFlashObject[i].Fullname.Height;
                    LargeWid = TheFlashObject[i].Fullname.Width;
                }
               
                if (AccWid + LargeWid > IsEnumerated.Width * 0.91 || i == TheFlashObject.Count)
                {
                    // Stores the line width, limited to the 91% bound. With no entries the width
                    // stays 0.
                    if (AccWid > CreateStream) CreateStream = Math.Min(AccWid, IsEnumerated.Width * 0.91);
                    CommandSuffix += AccHeight;
                    return i == TheFlashObject.Count;
                }
                AccWid += LargeWid;

            }
            return true;
        }

        /// <summary>
        /// Grid fallback. Every cell is as wide as the widest entry. For example, with a width of
        /// 1000 and a widest entry of 250, floor(910/250) gives 3 per row, and 7 entries need
        /// ceil(7/3) = 3 rows of the tallest entry height.
        /// </summary>
        private void AddResult(out double SelectedFolder, out double Value2fff)
        {
            double Longest, AverageLine;
            LoadPublicKey(out Longest, out AverageLine);
            if (Longest == 0)
            {
                SelectedFolder = 0;
                Value2fff = 0;
                return;
            }

            double Items = Math.Floor(IsEnumerated.Width * 0.91 / Longest);
			// At least one entry per row, even when a single entry is wider than 91% of the chart.
			if (Items < 1) Items = 1;

            SelectedFolder = Items * Longest;
			Value2fff = (Math.Ceiling(TheFlashObject.Count / Items)) * AverageLine;
        }


        /// <summary>
        /// True when the series or point gets a pen, meaning its bullet draws a line. The pen is
        /// disposed right after the check.
        /// </summary>
        private bool ValidateFloat(TChartOptions OutStream, UIConstants CodeEditor)
        {
            using (TUIPen pen = Symmetric(CodeEditor, OutStream, false))
            {
                return pen != null;
            }
        }

        /// <summary>
        /// First sets EmailTypeUri by checking for line pens: only the first series when listing
        /// points, or every linked series otherwise. Then it builds the entry list. Entries for
        /// point-listing mode carry (0, point index). Series entries carry (series index, -1).
        /// </summary>
        private MyCoolResolver GetDocumentId(TChartOptions[] Customers)
        {
            EmailTypeUri = false;
            if (LogicalChild.FnDo15)
            {
                if (NotNull(Customers[0]) && !WithDefault(0, -1) && Customers[0].ChartType != TChartType.Bubble)
                {
                    if (ValidateFloat(Customers[0], new UIConstants(0, -1))) EmailTypeUri = true;
                }
            }
            else
            {
                for (int a = 0; a < StateCollapsed.Length; a++)
                {
                    int Linked = StateCollapsed[a].ChartOptionsIndex;
                    if (NotNull(Customers[Linked]) && !WithDefault(a, -1) && Customers[Linked].ChartType != TChartType.Bubble)
                    {
                        if (ValidateFloat(Customers[Linked], new UIConstants(a, -1))) EmailTypeUri = true;
                    }
                }
            }

            if (LogicalChild.FnDo15)
            {
                MyCoolResolver Custs = new MyCoolResolver();
                if (StateCollapsed.Length != 0 && StateCollapsed[0].DataValues != null)
                {
                    for (int i = 0; i < StateCollapsed[0].DataValues.Length; i++)
                    {
                        if (!WithDefault(0, i))
                        {
                            // Without categories, each point is labeled with its 1-based position,
                            // for example "3" for index 2.
                            if (StateCollapsed[0].CategoriesValues == null) Custs.Add(new LoggingLevel((i + 1).ToString(CultureInfo.CurrentCulture), 0, i));
                            else
                            {
                                // Points past the end of the category array get no entry at all.
                                if (i < StateCollapsed[0].CategoriesValues.Length)
                                {
                                    object Value = StateCollapsed[0].CategoriesValues[i];
                                    string Format = StateCollapsed[0].CategoriesFormats == null ? null : StateCollapsed[0].CategoriesFormats[i];
                                    TUIColor ForeColor = TUIColor.Empty;
                                    // The category value is formatted with its cell format. The
                                    // color that comes back is ignored.
                                    string FormattedString = (string)TFlxNumberFormat.AliasedType(Value, Format, ref ForeColor, TokenString, TokenString != null && TokenString.HideZeroValues, "#######");
                                    Custs.Add(new LoggingLevel(FormattedString, 0, i));
                                }
                            }
                        }
                    }
                }
                return Custs;
            }
            else
            {
                MyCoolResolver Custs = new MyCoolResolver();
                for (int i = 0; i < StateCollapsed.Length; i++)
                {
                    int Series = i;
                    if (!WithDefault(Series, -1)) Custs.Add(new LoggingLevel(GetSalt(StateCollapsed[Series].TitleValue, StateCollapsed[Series].SeriesNumber), i, -1));
                }

                return Custs;
            }

        }

        /// <summary>
        /// True when an entry must be skipped. That is the case when the series index is out of
        /// range, the series has no data values, or the legend options at CustomErrors (a point, or
        /// -1 for the series) have the entry deleted.
        /// </summary>
        private bool WithDefault(int Anonymous, int CustomErrors)
        {
            if (Anonymous < 0 || Anonymous >= StateCollapsed.Length || StateCollapsed[Anonymous].DataValues == null) return true;
            return (StateCollapsed[Anonymous].LegendOptions[CustomErrors] != null && StateCollapsed[Anonymous].LegendOptions[CustomErrors].EntryDeleted);
        }

        internal static string GetSalt(object ObjectsLoaded, int TestStreamName)
        {
            // An untitled series gets the localized series text plus its 1-based number, so
            // SeriesNumber 0 ends in "1".
            if (ObjectsLoaded == null) return FlxMessages.GetString(FlxMessage.TxtSeries) + (TestStreamName + 1).ToString(CultureInfo.CurrentCulture);
            return PartitionKind.FileHandler(ObjectsLoaded);
        }

        /// <summary>
        /// True for chart types whose bullet is a marker with a line (GetPath). Line, Scatter and
        /// Bubble qualify, and Radar only in its Stacked or Marker styles. All other types get a
        /// filled box (AssertInstance).
        /// </summary>
        public static bool NotNull(TChartOptions IsDelegate)
        {
            switch (IsDelegate.ChartType)
            {
                case TChartType.Line:
                case TChartType.Scatter:
                case TChartType.Bubble:
                    return true;
                case TChartType.Radar:
                    TRadarChartOptions a = (TRadarChartOptions)IsDelegate;
                    return a.RadarStyle == TChartRadarStyle.Stacked || a.RadarStyle == TChartRadarStyle.Marker;
                default:
                    return false;
            }
        }
    

        /// <summary>
        /// Measures every entry and resets the column count to all entries. Each entry's text is
        /// split on '\n'. The width is the widest line and the height is the sum of the line
        /// heights. The bullet area width is added to the width.
        /// </summary>
        private void BindAll(double JoinExpression)
        {
            IsEnabled = TheFlashObject.Count;

            TUIFont font = TestSaveC();
            UpdateInterval = IntValueConst(font);
            double ColumnWid;

            // For example, with an "a" width of 6, ErrorResult 1 and JoinExpression 19.2, the
            // bullet area is 6 + 21.2 = 27.2. Without line samples it is 6 * 2.5 = 15.
            if (EmailTypeUri) ColumnWid = UpdateInterval.Width + (JoinExpression + 2) * ErrorResult;
            else ColumnWid = UpdateInterval.Width * UsernameLength;

            for (int i = 0; i < TheFlashObject.Count; i++)
            {
                string[] SplitLines = TheFlashObject[i].Win32IconFile.Split('\n');
                double Width = 0;
                double Height = 0;

                foreach (string s in SplitLines)
                {
                    TTextAndUnicodeInfo Line = new TTextAndUnicodeInfo(new TRichString(s), TFlxReadingOrder.Context);
                    TUISize Size = SecurePrompt.MeasureStringEmptyHasHeight(Line, font, null);
					if (Size.Width > Width) Width = Size.Width;
					Height += Size.Height;
                }

                TheFlashObject[i].Fullname = new TUISize(Width + ColumnWid, Height);
            }
        }

        /// <summary>
        /// Picks the entries per row. It is the smallest count of entry widths that fit in the box,
        /// with at least one. If the total width fits the padded box width, all entries share one
        /// row. For example, with a box width of 300 and entries of 100, 120 and 90, the total is
        /// 310 &gt; 292, the minimum of 3, 2 and 3 gives 2 columns.
        /// </summary>
        private void GetVisualLine()
        {
            IsEnabled = TheFlashObject.Count;

            double TotalWidth = 0;
			double AvailWidth = ActiveLambdas.Width - 2 * StructLayout.CurrentHeader + 2;//+2 To prevent a new line eating next line last pixel.

            for (int i = 0; i < TheFlashObject.Count; i++)
            {
                TUISize ExtentHack = TheFlashObject[i].Fullname;
                if (ExtentHack.Width > 0)
                {
                    if (TotalWidth < AvailWidth) TotalWidth += ExtentHack.Width;

                    int Items = (int)(ActiveLambdas.Width / ExtentHack.Width);
                    if (Items < 1) Items = 1;
                    if (Items < IsEnabled) IsEnabled = Items;
                }
                // Stops early once only one column is possible and the line already overflows,
                // since nothing can change the result.
                if (IsEnabled <= 1 && TotalWidth > AvailWidth) break;
            }

            if (TotalWidth <= AvailWidth) IsEnabled = TheFlashObject.Count;//If all legend entries could fit in a single line, then put all of them in a single line.
        }

        public TUISize IntValueConst(TUIFont Sensors)
        {
            TTextAndUnicodeInfo Line = new TTextAndUnicodeInfo(new TRichString("a"), TFlxReadingOrder.LeftToRight);
            return SecurePrompt.MeasureString(Line, Sensors, null);
        }

        /// <summary>
        /// Entry point for drawing. When Filter1 is false, the layout from an earlier GetRight is
        /// reused, so that call must have run first.
        /// </summary>
        internal void WriteInt64(double InterestedIn)
        {
            if (TypeConverters == null) return;

            if (Filter1)
            {
                // A manual position that is not in Factor mode on both axes, and that AddSeats
                // does not accept, is laid out as NotDocked.
                if ((TypeConverters.Position.XMode != TChartLayoutMode.Factor || TypeConverters.Position.YMode != TChartLayoutMode.Factor) && !AddSeats())
                {
                    GetNameByType(InterestedIn, TChartLegendPos.NotDocked);
                }
                else
                {
                    GetNameByType(InterestedIn, LogUnformatted());
                }
            }

            GetSourceRange();
            // The frame is drawn even for an empty legend. Only the entry text is skipped.
            if (TheFlashObject.Count <= 0) return;
            DrawFoldLines(IListAdd());
        }

        /// <summary>
        /// Chooses the bullet line length factor. If any entry's pen is non-solid, it returns
        /// Weight, otherwise GossipTimeout. It also returns GossipTimeout when the entry list does
        /// not exist yet.
        /// </summary>
        private double IListAdd()
        {
            if (TheFlashObject == null) return GossipTimeout;

            for (int i = 0; i < TheFlashObject.Count; i++)
            {
                UIConstants Entry = TheFlashObject[i].UsernameTarget;
                int Linked = StateCollapsed[Entry.HttpContext].ChartOptionsIndex;
                using (TUIPen pen = Symmetric(Entry, WinExe[Linked], false))
                {
                    if (pen != null && pen.DashStyle != TUIDashStyle.Solid) return Weight;
                }
            }

            return GossipTimeout;
        }

        /// <summary>
        /// True when a zero-based manual position exists and either its height is in Factor mode or
        /// its width is in Auto mode.
        /// </summary>
        private bool AddSeats()
        {
            if (!TypeConverters.PositionZeroBased.HasValue) return false;

            if (TypeConverters.PositionZeroBased.Value.HeightMode != TChartLayoutMode.Factor) return TypeConverters.PositionZeroBased.Value.WidthMode == TChartLayoutMode.Auto;
            return true;
        }

        /// <summary>
        /// Draws the legend box. The frame's border and fill are used, with black and white as the
        /// defaults.
        /// </summary>
        internal void GetSourceRange()
        {
            using (TUIPen pen = SampleCount.ReturnPort(TypeConverters.Frame, Colors.Black, Ordering.Compgenx))
            {
                using (TUIBrush brush = SampleCount.GetTagByName(SecurePrompt, TokenString, ActiveLambdas, TypeConverters.Frame, Colors.White, Ordering.Compgenx))
                {
                    SecurePrompt.DrawAndFillRectangle(pen, brush, ActiveLambdas.X, ActiveLambdas.Y, ActiveLambdas.Width, ActiveLambdas.Height);
                }
            }
        }

        /// <summary>
        /// Lays the entries out in a grid of RowNum rows by IsEnabled columns. Text wraps inside
        /// each cell. If the rows are too tall, everything shrinks once to 70% and rows that still
        /// do not fit are dropped. Each cell then gets its bullet and its text lines.
        /// </summary>
        internal void DrawFoldLines(double CorArrayValue)
        {
            if (TheFlashObject == null) return;

            if (IsEnabled < 1 || TheFlashObject.Count <= 0) return;
            TUIFont font = TestSaveC();
            TUITextDecoration textDecoration = GetCollection();

            TFillStyle TextFormat = null;
            if (TypeConverters.TextOptions != null && TypeConverters.TextOptions.TextColor != null && TypeConverters.TextOptions.TextColor.Fill != null) TextFormat = TypeConverters.TextOptions.TextColor.Fill.GetFill(TokenString);

            // This is the width of one column, not a height. For example, a box width of 300 with
            // 2 columns gives 150 per cell.
            double ColHeight = ActiveLambdas.Width / IsEnabled;
            // Ceiling division. 7 entries with 3 per row give (6/3) + 1 = 3 rows.
            int RowNum = (TheFlashObject.Count - 1) / IsEnabled + 1;

            double Width;
            if (EmailTypeUri) Width = UpdateInterval.Width + (CorArrayValue + 2) * ErrorResult;
            else Width = UpdateInterval.Width * UsernameLength;


            // Nothing is drawn when a cell cannot hold more than the bullet area.
            if (ColHeight <= Width) return;
            
            double[] HeaderView = new double[RowNum];
            double[,] Guilty = new double[RowNum, IsEnabled];
            AppBase[,] Headers = new AppBase[RowNum, IsEnabled];

            double[,] CaretOpacity = new double[RowNum, IsEnabled];
            AllDynamic(Separators, font, ColHeight, Width, HeaderView, Guilty, Headers, CaretOpacity);

            double TotalHeight = 0;

            for (int i = 0; i < HeaderView.Length; i++) TotalHeight += HeaderView[i];
            if (TotalHeight <= 0) return;
            
            // The 70% shrink is applied once to row heights, cell heights and line heights. The
            // first row that no longer fits truncates RowNum. The first row is always kept, even
            // if it overflows.
            if (TotalHeight > ActiveLambdas.Height)
            {
                TotalHeight = 0;
                for (int Curr = 0; Curr < HeaderView.Length; Curr++)
                {//Size to fit
                    HeaderView[Curr] *= 0.7;
                    for (int j = 0; j < IsEnabled; j++)
                    {
                        Guilty[Curr, j] *= 0.7;
                        if (Headers[Curr, j] != null)
                        {
                            for(int k = 0; k < Headers[Curr, j].Count; k ++) Headers[Curr, j][k].SetValue *= 0.7;
                        }
                    }

                    if (TotalHeight + HeaderView[Curr] > ActiveLambdas.Height && Curr > 0)
                    {
                        RowNum = Curr;
                        break;
                    }
                    TotalHeight += HeaderView[Curr];

                }
                if (TotalHeight <= 0 || RowNum <= 0) return;
            } 

            // Still too tall means only the first row remains and it overflows. Half of its first
            // line is then allowed to sit above the box, and drawing is clipped.
            bool Displaced = TotalHeight > ActiveLambdas.Height;
            if (Displaced)
            {
                double TopHeight = Headers[0, 0].Count == 0 ? 0 : Headers[0, 0][0].SetValue / 2;
                TotalHeight = ActiveLambdas.Height - TopHeight;//since we have set the height, top of the first pixel will be outside of the legend box (above).
            }

            // Spreads the remaining vertical space as a gap per row. The first row starts half a
            // gap down, but not less than the first cell's largest ChartArr value.
            double TopY = (ActiveLambdas.Height - TotalHeight) / RowNum;
            double Bunch = AddFirst();
            int CurrSerie = -1;
            double ActualTopY = TopY / 2;
            if (ActualTopY < CaretOpacity[0, 0]) ActualTopY = CaretOpacity[0, 0];

            for (int Curr = 0; Curr < RowNum; Curr++)
            {
                double CurrLeft = Bunch;
                for (int j = 0; j < IsEnabled; j++)
                {
                    CurrSerie++;
                    if (CurrSerie >= TheFlashObject.Count) return;

                    AppBase Line = Headers[Curr, j];
                    // The bullet is centered on the cell's first text line. Empty cells borrow the
                    // offset of the row's first non-empty cell.
                    double BulletMargin = (Line == null || Line.Count == 0) ? TestBackground(Headers, Curr) : (Line[0].SetValue - UpdateInterval.Width) / 2; /*Line offset within its line*/
                    EqualsNullSafe(ActiveLambdas.X + UpdateInterval.Width / 2 + CurrLeft, ActiveLambdas.Y + ActualTopY + BulletMargin, UpdateInterval.Width, TheFlashObject[CurrSerie].UsernameTarget, CorArrayValue);

                    if (Line != null)
                    {
                        double Width2 = TheFlashObject[CurrSerie].Fullname.Width + Bunch;

                        TLegendEntryOptions Entry = StateCollapsed[TheFlashObject[CurrSerie].UsernameTarget.HttpContext].LegendOptions[TheFlashObject[CurrSerie].UsernameTarget.CancelMessages];
                        using (TUIBrush Brush = UnquoteToken(TextFormat, Entry))
                        {
                            TUIFont EventMask = CheckFloat(font, Entry);
                            TUITextDecoration CnfValue = TestColumns(textDecoration, Entry);
                            double Elm = 0;
                            for (int k = 0; k < Line.Count; k++)
                            {
                                Elm += Line[k].SetValue;

                                // Once a line's bottom passes the row height, that line is clipped
                                // to its cell and the remaining lines of the entry are skipped. In
                                // the displaced case every line is clipped to the legend box
                                // instead.
                                if (Elm > HeaderView[Curr] | Displaced)
                                {
                                    SecurePrompt.SaveState();
                                    if (Elm > HeaderView[Curr]) SecurePrompt.SetClipIntersect(new TUIRectangle(ActiveLambdas.X + CurrLeft, ActiveLambdas.Y + ActualTopY, Width2, HeaderView[Curr]));
                                    else SecurePrompt.SetClipIntersect(ActiveLambdas);
                                }

                                double Conn = ActiveLambdas.X + Width + CurrLeft;
                                if (EmailTypeUri) Conn += 1 * ErrorResult;
                                // Text is drawn with Y at the bottom of the accumulated lines,
                                // minus half an ErrorResult.
                                double Connection = ActiveLambdas.Y + ActualTopY + Elm - 0.5 * ErrorResult;

                                TTextAndUnicodeInfo MyQueryValue = Line[k].AllCredentials;
                                TUIColor CpsDate = Colors.Black;
                                if (Brush is TUISolidBrush z)
                                {
                                    CpsDate = z.Color;
                                }

                                TTextAndUnicodeInfo Matcher = ToolEventArgs.ScrollToHome(MyQueryValue, InstanceVar, TokenString, EventMask, CnfValue, CpsDate, ErrorResult);
                                ToolEventArgs.OnDragOver(TokenString, SecurePrompt, Separators, ErrorResult, EventMask, CnfValue, CpsDate, Conn, Line[k].Updates, Connection, 0, Matcher, 0, CaretOpacity[Curr, j], Line[k].Handled, 1.0);

                                if (Elm > HeaderView[Curr])
                                {
                                    SecurePrompt.RestoreState();
                                    break;

                                }
                                else if (Displaced) SecurePrompt.RestoreState();

                            }
                        }
                        CurrLeft += Width2;
                    }
                    // In a multi-row grid each cell starts exactly on its column boundary. In the
                    // single-row layout the entries follow each other with the AddFirst gap.
                    if (IsEnabled != TheFlashObject.Count) CurrLeft = ColHeight * (j + 1); //level-off each row (to left) or there is something 1 pixel bellow right of the bullets.
                }
                // Moves down by the row height plus one gap.
                ActualTopY += HeaderView[Curr] + TopY;
            }
        }

        /// <summary>
        /// Bullet offset for a row: half of how much the first line of its first non-empty cell is
        /// taller than "a". It is 0 when the whole row is empty.
        /// </summary>
        double TestBackground(AppBase[,] TotalHeight, int Quoting)
        {
            for (int item = 0; item < TotalHeight.GetLength(1); item++)
            {
                AppBase Response = TotalHeight[Quoting, item];
                if (Response != null && Response.Count > 0) return (Response[0].SetValue - UpdateInterval.Width) / 2;
            }

            return 0;
        }

        /// <summary>
        /// Equal horizontal gap between entries, only when all entries share one row and there are
        /// at least two. For example, with a box width of 400, padding 4 and entry widths totaling
        /// 300 over 3 entries, the gap is (400-4-300)/4 = 24. It is never negative.
        /// </summary>
        private double AddFirst()
        {
            if (IsEnabled != TheFlashObject.Count) return 0; //Add spaces only if not shrink to fit.
            if (TheFlashObject.Count <= 1) return 0;

            double Width = 0;
            for (int i = 0; i < TheFlashObject.Count; i++)
            {
                Width += TheFlashObject[i].Fullname.Width;
            }

			return Math.Max(0, (ActiveLambdas.Width - StructLayout.CurrentHeader - Width) / (TheFlashObject.Count + 1));
        }

        /// <summary>
        /// Wraps each entry's text and fills the per-row and per-cell arrays in row-major order.
        /// The column resets after IsEnabled entries. Null text is treated as empty.
        /// </summary>
        private void AllDynamic(ArraySeq UnsavedValue, TUIFont Briefcase, double ActiveEvals, double NamespaceName, double[] HeaderView, double[,] Guilty, AppBase[,] IsZero, double[,] CaretOpacity)
        {
            int CurrCol = 0;
            int CurrRow = 0;
            for (int i = 0; i < TheFlashObject.Count; i++)
            {
                string Object = TheFlashObject[i].Win32IconFile;
                if (Object == null) Object = string.Empty;
                AppBase PointList = new AppBase();
                ProxyBehavior ChartArr = new ProxyBehavior();
                TUISize size;
                // In a single row with more than one entry, each entry wraps at its own measured
                // width. Otherwise it wraps at the cell width minus the bullet area.
                double Width = TheFlashObject.Count == IsEnabled && IsEnabled > 1 ? TheFlashObject[i].Fullname.Width : ActiveEvals - NamespaceName;
                DateTimeParser.ParsePart(SecurePrompt, UnsavedValue, ErrorResult, new TTextAndUnicodeInfo(new TRichString(Object), TFlxReadingOrder.Context), Briefcase, Width, PointList, out size, false, ChartArr, null);

                if (HeaderView[CurrRow] < size.Height) HeaderView[CurrRow] = size.Height;
                Guilty[CurrRow, CurrCol] = size.Height;
                IsZero[CurrRow, CurrCol] = PointList;
                CaretOpacity[CurrRow, CurrCol] = IsSatisfiedBy(ChartArr);

                CurrCol++;
                if (CurrCol >= IsEnabled)
                {
                    CurrCol = 0;
                    CurrRow++;
                }

            }
        }


        /// <summary>
        /// Largest value in the list. It is 0 when the list is null or empty.
        /// </summary>
        private static double IsSatisfiedBy(ProxyBehavior KeyUpdates)
        {
            if (KeyUpdates == null) return 0;

            double Height = 0;
            for (int i = 0; i < KeyUpdates.Count; i++)
            {
                if (KeyUpdates[i] > Height) Height = KeyUpdates[i];
            }

            return Height;
        }

        #region GetParameters
        /// <summary>
        /// Uses the legend's font when it has one, otherwise the chart's default font. Either way
        /// the font is converted with ErrorResult.
        /// </summary>
        private TUIFont TestSaveC()
        {
            TUIFont font;
            if (TypeConverters.TextOptions != null && TypeConverters.TextOptions.Font != null) font = Separators.CtorNullStore(TypeConverters.TextOptions.Font.Font, ErrorResult);
            else font = Separators.CtorNullStore(AllocStatus.DefaultFont.Font, ErrorResult);

            return font;
        }

        private TUITextDecoration GetCollection()
        {
            if (TypeConverters.TextOptions != null && TypeConverters.TextOptions.Font != null) return ExcelFont.ConvertTextDecoration(TypeConverters.TextOptions.Font.Font);
            else return ExcelFont.ConvertTextDecoration(AllocStatus.DefaultFont.Font);
        }

        /// <summary>
        /// Draws one bullet at (ExprClassName, Defines) with size Issued. Marker-type charts go to
        /// GetPath, all others to AssertInstance.
        /// </summary>
        public void EqualsNullSafe(double ExprClassName, double Defines, double Issued, UIConstants MetaData, double YesterdayLower )
        {
            int Linked = StateCollapsed[MetaData.HttpContext].ChartOptionsIndex;
            if (NotNull(WinExe[Linked])) GetPath(ExprClassName, Defines, Issued, MetaData, WinExe[Linked], YesterdayLower);
            else AssertInstance(ExprClassName, Defines, Issued, MetaData, WinExe[Linked], YesterdayLower);
        }

        /// <summary>
        /// Builds the pen for one series or point from the style that LogicalChild resolves.
        /// HttpContext picks the series and CancelMessages the point. A null result means the entry
        /// has no line.
        /// </summary>
        private TUIPen Symmetric(UIConstants TargetKeyword, TChartOptions FoundAsset, bool MaxLevel)
        {
            EventBuffer OnDelete = LogicalChild.GetUsingScope(FoundAsset, TargetKeyword.CancelMessages, StateCollapsed[TargetKeyword.HttpContext]);
            return SampleCount.AddToArchive(FoundAsset, FoundAsset.SeriesOptions, OnDelete.ScrollOwner, OnDelete.ArrayTarget, OnDelete.SignedVersion, MaxLevel, OnDelete.LogimelnoTrale);
        }


        private TUIBrush WriteAcl(UIConstants ViewEngines, TChartOptions IsRecurContext, TUIRectangle BlobEndpoint)
        {
            EventBuffer OnCreate = LogicalChild.GetUsingScope(IsRecurContext, ViewEngines.CancelMessages, StateCollapsed[ViewEngines.HttpContext]);
            return SsaVariable.GetParameters(SecurePrompt, TokenString, BlobEndpoint, IsRecurContext, IsRecurContext.SeriesOptions, OnCreate.ScrollOwner, OnCreate.ArrayTarget, OnCreate.SignedVersion, AllocStatus.Style,OnCreate.LogimelnoTrale);
        }

        /// <summary>
        /// The entry's own text color overrides the legend-wide fill. When neither is set, the text
        /// is solid black.
        /// </summary>
        private TUIBrush UnquoteToken(TFillStyle MacKey, TLegendEntryOptions MetaObject)
        {
            TFillStyle Format = MacKey;
            if (MetaObject == null || MetaObject.TextFormat == null || MetaObject.TextFormat.TextColor == null || MetaObject.TextFormat.TextColor.Fill == null)
            {
                if (MacKey == null) return TUISolidBrush.Create(Colors.Black);
            }
            else Format = MetaObject.TextFormat.TextColor.Fill.GetFill(TokenString);

            return SharpenData.AtomHat3(IsEnumerated, SecurePrompt, TokenString, Format, ErrorResult);
        }

        /// <summary>
        /// A per-entry font replaces the legend font only when the entry defines one.
        /// </summary>
        private TUIFont CheckFloat(TUIFont IntProperty3, TLegendEntryOptions CryptoKey)
        {
            if (CryptoKey == null || CryptoKey.TextFormat == null || CryptoKey.TextFormat.Font == null) return IntProperty3;
            TFlxChartFont Font = CryptoKey.TextFormat.Font;
            return Separators.CtorNullStore(Font.Font, ErrorResult);
        }

        private static TUITextDecoration TestColumns(TUITextDecoration DbBinaryType, TLegendEntryOptions IsAcquired)
        {
            if (IsAcquired == null || IsAcquired.TextFormat == null || IsAcquired.TextFormat.Font == null) return DbBinaryType;
            return ExcelFont.ConvertTextDecoration(IsAcquired.TextFormat.Font.Font);
        }

        #endregion

        /// <summary>
        /// Draws a marker bullet. When EmailTypeUri is set, a line sample starts half a bullet in
        /// and the marker sits at its midpoint. Otherwise the marker is centered one bullet width
        /// in. Bubble charts get a circle sized from the point's bubble value, which is 1 when none
        /// is available. Other charts use their own marker.
        /// </summary>
        private void GetPath(double IdentifierType, double CONFUSED, double EndTag, UIConstants SpaRoom12, TChartOptions VisualLength, double Centimeters)
        {
            using (TUIPen EventSearchConfig = Symmetric(SpaRoom12, VisualLength, false))
            {
                TUIPen HighLightLabel = null;
                TUIBrush ActualBrush = null;
                TUIBrush SubList = null;
                double SelScore;
                TChartMarkerType StoreKey;
                double MarkerRadial = EmailTypeUri ? 0.5 : 1; 
                double Offset = EmailTypeUri ? Centimeters / 2 : 0;
                try
                {
                    TUISize Scale2;
                    
                    
                    EventBuffer EraseBackwards = LogicalChild.GetUsingScope(VisualLength, SpaRoom12.CancelMessages, StateCollapsed[SpaRoom12.HttpContext]);
                    TPointF Apex1 = new TPointF(IdentifierType + EndTag * MarkerRadial + Offset * ErrorResult, CONFUSED + EndTag / 2);
                    UIConstants Abbreviation = new UIConstants(StateCollapsed[SpaRoom12.HttpContext].SeriesNumber, SpaRoom12.CancelMessages);
                    if (VisualLength.ChartType == TChartType.Bubble)
                    {
                        StoreKey = TChartMarkerType.Circle;
                        Scale2 = new TUISize(0.0f , 0.0f);
                        TScatterChartOptions Item = (TScatterChartOptions)WinExe[StateCollapsed[SpaRoom12.HttpContext].ChartOptionsIndex];
                        ChartSeriesOptions EmaPropertyd = SsaVariable.SwitchOut(VisualLength.SeriesOptions, StateCollapsed[SpaRoom12.HttpContext].Options, StateCollapsed[SpaRoom12.HttpContext].SeriesNumber);
                        bool EmServicessd = (EmaPropertyd != null && EmaPropertyd.MiscOptions != null && EmaPropertyd.MiscOptions.Bubbles3D);
                        double SNI = 1;
                        // The bubble value is used only when the bubble series exists, the point
                        // index is in range and the value is a double.
                        if (BadUserName != null && BadUserName[SpaRoom12.HttpContext].DataValues != null && SpaRoom12.CancelMessages >= 0 && SpaRoom12.CancelMessages < BadUserName[SpaRoom12.HttpContext].DataValues.Length && BadUserName[SpaRoom12.HttpContext].DataValues[SpaRoom12.CancelMessages] is double) SNI = (double)BadUserName[SpaRoom12.HttpContext].DataValues[SpaRoom12.CancelMessages];

                        SampleCount.GetOwner(EraseBackwards, VisualLength, Apex1, Item, out HighLightLabel, out ActualBrush, out SubList, EndTag, SNI, EmServicessd);
                    }
                    else 
					{
						// The marker size that comes back is replaced by the bullet size, so every
						// non-bubble marker fills the bullet square.
						SampleCount.AsOperator(EraseBackwards, VisualLength.SeriesOptions, StateCollapsed[SpaRoom12.HttpContext], Abbreviation, Filter1, Apex1, EndTag, VisualLength.ChangeColorsOnEachSeries, out HighLightLabel, out ActualBrush, out SelScore, out StoreKey, out Scale2);
						Scale2.Width = EndTag;
						Scale2.Height = EndTag;
					}
                    // Thins the line pen before drawing, more so when there is a marker.
                    InsertNull(EventSearchConfig, HighLightLabel != null || ActualBrush != null);

                    if (VisualLength.ChartType != TChartType.Bubble)
                    {
                        SecurePrompt.DrawLine(EventSearchConfig, IdentifierType + EndTag * 0.5, CONFUSED + EndTag / 2, IdentifierType + EndTag * 0.5 + Centimeters * ErrorResult, CONFUSED + EndTag / 2);
                    }

                    SsaVariable.IListCopyTo(new TransformToSsa(SecurePrompt, TUIRectangle.Empty,IsEnumerated , ProxyModule, ErrorResult), Apex1 , EndTag * 20, StoreKey, Scale2, HighLightLabel, ActualBrush, SubList, null, null, ErrorResult);
                }
                finally
                {
                    if (HighLightLabel != null) HighLightLabel.Dispose();
                    if (ActualBrush != null) ActualBrush.Dispose();
                    if (SubList != null) SubList.Dispose();
                }
            }
        }


        /// <summary>
        /// Caps the pen width at 5 * ErrorResult. It drops further to 3.5 * ErrorResult when a
        /// marker is drawn or the pen has arrows. For example, with ErrorResult 1 a width of 8
        /// becomes 5, then 3.5 with a marker.
        /// </summary>
        private void InsertNull(TUIPen ColumnNumber, bool DayEntryHTML)
        {
            const int MTopX=5;//In pixels
            if (ColumnNumber != null)
			{
                if (ColumnNumber.Width > MTopX * ErrorResult) ColumnNumber.Width = MTopX * ErrorResult;
                double MinWidth = 3.5 * ErrorResult;
                if (DayEntryHTML || (ColumnNumber.HeadArrow.Style != TFlxChartArrowStyle.None || ColumnNumber.TailArrow.Style != TFlxChartArrowStyle.None))
                {
                    if (ColumnNumber.Width > MinWidth) ColumnNumber.Width = MinWidth;
                }
			}
        }
       
        /// <summary>
        /// Draws a filled box bullet with its border pen capped at 3. The box is square at the
        /// bullet size. When line samples are present it is as wide as RatingSignals * ErrorResult,
        /// so it matches the length of the line bullets.
        /// </summary>
        private void AssertInstance(double CustomKeys, double ProxyUrl, double AllowEmpty, UIConstants RouteResolver, TChartOptions WrappedProxy, double RatingSignals)
        {
            using (TUIPen Connection = Symmetric(RouteResolver, WrappedProxy, true))
            {

                if (Connection != null && Connection.Width > 3.0f) Connection.Width = 3.0f;//Since line width does not make lines wider (it is mapped 1:1 onto printer), we will use the printer ppi now.

                double Width = EmailTypeUri ? RatingSignals * ErrorResult: AllowEmpty;
                 TUIRectangle IsLogIn =new TUIRectangle(CustomKeys + AllowEmpty * 0.5 , ProxyUrl, Width, AllowEmpty);
                using (TUIBrush FromRedirect = WriteAcl(RouteResolver, WrappedProxy, IsLogIn))
                {
                    SecurePrompt.DrawAndFillRectangle(Connection , FromRedirect, IsLogIn.X, IsLogIn.Y, IsLogIn.Width, IsLogIn.Height);
                }
            }
        }

    }
}
