/*
 * Lays out and paints a chart legend, and provides value-ranking and date-bucketing helpers plus
 * small data holders for chart rendering. PROCESSENTRY32 works in two phases that share state in
 * its fields. Orientation places the legend rectangle, builds the entry list and picks a column
 * count. GetElementKey then paints the frame and each entry's sample and wrapped label, so
 * Orientation must run first. LineEndingMode sorts a series' numeric values into rank order and
 * rounds or steps values by day, month or year, honoring the workbook's 1904 date setting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
#pragma warning disable 1591       // Missing XML Comment
#pragma warning disable 1573       // Missing param
#pragma warning disable 1570       // xml comment error
#pragma warning disable 1572       // xml comment error

namespace FlexCel.Render
{

	#region Classes

	#region Sealed Classes

    #region Parse

    /// <summary>
    /// Plain holder of axis and label settings; the constructor fills only four numbers and three
    /// flags, and every other field keeps its default.
    /// </summary>
    internal class Protocol
    {

        internal double TextName;
        internal double InlineString;
        internal double QuoteChar;
        internal double Emit2StreamId;
        internal bool BatchSize;
        internal bool ReExecuteJob;
        internal bool AfterStop;
        internal double Label6;
        internal double StateHandler;
        internal bool TextBrush;
        internal FlexCel.Core.TFlxChartFont Log4netLogger;
        internal string BarDocPosition;

        internal string IsSystemObject;

        internal FlexCel.Core.TAxisLineOptions BlockWriter;

        internal FlexCel.Core.TAxisTickOptions LineDown;

        internal FlexCel.Core.TAxisRangeOptions LineComment;

        internal bool CopyIdHeader;
        internal bool IsComplete;
        internal bool ExtraLow;
        internal bool TheOutput;

        internal JsonSchemaType CreatedBundle;
        internal JsonSchemaType EqualsArray;
        internal JsonSchemaType IsConfirmed;
        internal bool BloggerTab;


        internal object[] Thissym;


        internal FlexCel.Core.TDataLabel DivisionRole;

        /// <summary>
        /// The flags are not assigned in declaration order: CallZone goes to BatchSize, AutoSelect
        /// to AfterStop and AddressType to ReExecuteJob.
        /// </summary>
        internal Protocol(double ViewData, double ResizePalette, double IsComment, double DefaultCursor, bool CallZone, bool AutoSelect, bool AddressType)
        {
            TextName = ViewData;
            InlineString = ResizePalette;
            QuoteChar = IsComment;
            Emit2StreamId = DefaultCursor;

            BatchSize = CallZone;
            AfterStop = AutoSelect;
            ReExecuteJob = AddressType;
        }
    }

    #endregion

    #region Load

    /// <summary>
    /// Legend renderer for one chart: entries come from the series, are laid out in a grid of equal
    /// cells, and each cell gets a sample (line, marker or box) followed by the wrapped label.
    /// </summary>
    internal class PROCESSENTRY32 : WValue
    {
        /// <summary>
        /// Legend of the chart; null means there is no legend, and then Orientation and
        /// GetElementKey do nothing.
        /// </summary>
        private TChartLegend Style;
        private ChartSeries[] AdditionalStyleNames;
        /// <summary>
        /// Entries to show, built by ToFloat64; in pie mode ReplicaSet is a data point index,
        /// otherwise a series index.
        /// </summary>
        private TypeRefTable Interfaces;
        private TUIRectangle CellRenderer;
        /// <summary>
        /// True when a visible line or scatter series has a line pen, which widens the sample area
        /// from 2.5 to 4.5 "a" widths.
        /// </summary>
        private bool Stopped;

        /// <summary>
        /// Legend column count chosen by Test1744; rows follow from it.
        /// </summary>
        private int ThenExpr;
        /// <summary>
        /// Size of the letter "a" in the legend font, used as the unit for sample sizes.
        /// </summary>
        private TUISize Import;
        /// <summary>
        /// Pie mode: every series is a pie using the first chart options group, so entries are data
        /// points of series 0 instead of series.
        /// </summary>
        private bool AdditionRole;

        internal PROCESSENTRY32(MvxTypeCache Options, ExcelFile Validation, AttrManyRegSym ValueStatus, ExcelChart Importer, TUIRectangle FieldName, TUIRectangle MethodNames, ChartSeries[] SchemaId, IntParser Ext, double MethodDoc, TChartOptions[] InvokeMod)
            :
            base(Options, Validation, ValueStatus, Importer, FieldName, MethodNames, Ext, MethodDoc, InvokeMod)
        {
            Style = Importer.GetChartLegend();
            AdditionalStyleNames = SchemaId;
        }

        internal TUIRectangle Orientation()
        {
            if (Style == null) return LayoutTurkishF;

            // Legend position and size are in 1/4000ths of the HeaderNames area; for example X =
            // 2000 on an area 400 wide starting at 10 puts the legend's left edge at 210.
            CellRenderer = new TUIRectangle(HeaderNames.Left + HeaderNames.Width * Style.X / 4000.0, HeaderNames.Top + HeaderNames.Height * Style.Y / 4000.0, HeaderNames.Width * Style.Width / 4000.0, HeaderNames.Height * Style.Height / 4000.0);
            // Entries must be built before Test1744, which measures them and reads Stopped set
            // during the build.
            Interfaces = ToFloat64(Messenger);

            TChartLegendPos LegendPos = Style.Placement;
            Test1744();

            return LayoutTurkishF;
        }



        /// <summary>
        /// Returns true when an entry must be hidden: the series index is out of range, the series
        /// has no data, or its legend options at IsSealed (-1 for the series itself, otherwise a
        /// point) are marked deleted.
        /// </summary>
        private bool CreateSeed(int Cursor, int IsSealed)
        {
            if (Cursor < 0 || Cursor >= AdditionalStyleNames.Length || AdditionalStyleNames[Cursor].DataValues == null) return true;
            return AdditionalStyleNames[Cursor].LegendOptions[IsSealed] != null && AdditionalStyleNames[Cursor].LegendOptions[IsSealed].EntryDeleted;
        }

        private static bool ReadElements(TChartType PhotoId)
        {
            // Only these chart types get a line sample in the legend; all others get a filled box.
            return PhotoId == TChartType.Line || PhotoId == TChartType.Scatter;
        }

        private bool AssertEquality(TChartOptions IsAssembly, int Creates)
        {
            // The pen is only tested for existence and disposed at once.
            using (TUIPen LegFrameColor = SetLastResort(Creates, IsAssembly, false))
            {
                return LegFrameColor != null;
            }
        }

        private TypeRefTable ToFloat64(TChartOptions[] TypeParsers)
        {


            AdditionRole = true;
            Stopped = false;
            for (int i = 0; i < AdditionalStyleNames.Length; i++)
            {
                int Chart = AdditionalStyleNames[i].ChartOptionsIndex;
                // Any non-pie series, or any series beyond the first options group, turns pie mode
                // off.
                if (TypeParsers[Chart].ChartType != TChartType.Pie) AdditionRole = false;
                if (Chart > 0) AdditionRole = false;
                // Visible line or scatter series that really draw a line set Stopped, so all
                // samples get room for a line plus marker.
                if (ReadElements(TypeParsers[Chart].ChartType) && !CreateSeed(i, -1))
                {
                    if (AssertEquality(TypeParsers[Chart], i)) Stopped = true;
                }
            }

            if (AdditionRole)
            {
                TypeRefTable Result = new TypeRefTable();
                // With no series or no data in series 0, pie mode returns an empty list and the
                // legend shows only its frame.
                if (AdditionalStyleNames.Length > 0 && AdditionalStyleNames[0].DataValues != null)
                {
                    for (int Ptr = 0; Ptr < AdditionalStyleNames[0].DataValues.Length; Ptr++)
                    {
                        if (!CreateSeed(0, Ptr))
                        {
                            if (AdditionalStyleNames[0].CategoriesValues == null)
                            {
                                // Without category labels, points are named by 1-based position,
                                // so point 0 shows "1".
                                Result.Add(new CanAssignArray((Ptr + 1).ToString(System.Globalization.CultureInfo.CurrentCulture), Ptr));
                            }
                            else
                            {
                                // Points past the end of the category array get no entry.
                                if (Ptr < AdditionalStyleNames[0].CategoriesValues.Length) Result.Add(new CanAssignArray((string)AdditionalStyleNames[0].CategoriesValues[Ptr], Ptr));
                            }
                        }
                    }
                }
                return Result;
            }
            else
            {
                TypeRefTable Result = new TypeRefTable();
                for (int Series = 0; Series < AdditionalStyleNames.Length; Series++)
                {
                    int i=Series;
                    // Series-mode entries keep the series index so options and colors can be
                    // looked up later.
                    if (!CreateSeed(i, -1)) Result.Add(new CanAssignArray(SetOnInsert(AdditionalStyleNames[i].TitleValue, AdditionalStyleNames[i].SeriesNumber), Series));
                }

                return Result;
            }
        }

        internal static string SetOnInsert(object LastAccessDate, int ChannelName)
        {
            // Untitled series use the localized series text followed by the 1-based number;
            // ChannelName 2 gives that text plus "3".
            if (LastAccessDate == null) return FlexCel.Core.FlxMessages.GetString(FlexCel.Core.FlxMessage.TxtSeries) + (ChannelName + 1).ToString(System.Globalization.CultureInfo.CurrentCulture);
            return (string)LastAccessDate;
        }


        private void Test1744()
        {

            #region Test1744
            
		
            // Starts with all entries in one row; an empty list leaves 0 columns, which makes
            // GetColor draw nothing.
            ThenExpr = Interfaces.Count;
            TUIFont f = TestBsonDouble();
            Import = XmlnsNamespace.ShortName("a", f);
            double IstW;
            // Room reserved left of each label for its sample.
            if (Stopped) IstW = Import.Width * 4.5; else IstW = Import.Width * 2.5;

            for (int i = 0; i < Interfaces.Count; i++)
            {
                TUISize s = XmlnsNamespace.EnumAddition(Interfaces[i].LogFilePath, f);

                if (s.Width + IstW > 0)
                {
                    // Columns that fit the widest label: a legend 300 wide, sample area 20 and
                    // label 80 gives 300 / 100 = 3 columns; the smallest count over all labels
                    // wins, never below 1.
                    int maybeNumCol = (int)(CellRenderer.Width / (s.Width + IstW));
                    if (maybeNumCol < 1) maybeNumCol = 1;
                    if (maybeNumCol < ThenExpr) ThenExpr = maybeNumCol;
                    // One column is the minimum, so further measuring cannot change the result.
                    if (ThenExpr <=1) break;
                }
            }
			#endregion
        
        }

        /// <summary>
        /// Paints frame then entries; needs Orientation to have set the rectangle and entries
        /// first.
        /// </summary>
        internal void GetElementKey()
        {
            if (Style == null) return;
            FindLoops();

            if (Interfaces.Count <= 0) return;
            GetColor(BuildContent);
        }

        internal void FindLoops()
        {
            // Frame defaults to a black border and white fill when the legend frame sets none.
            using (TUIPen Pen = Floating.InternalCreate(Style.Frame, FlexCel.Core.Colors.Black))
            using (TUIBrush Brush = MvxTypeCache.SetKeyColumns(XmlnsNamespace, AppNLogOutput, CellRenderer, Style.Frame, FlexCel.Core.Colors.White))
            {
                XmlnsNamespace.GetLookupName(Pen, Brush, CellRenderer.X, CellRenderer.Y, CellRenderer.Width, CellRenderer.Height);
            }
        }



        internal void GetColor(IntParser AsBsonValue)
        {
            if (Interfaces == null) return;
            if (ThenExpr < 1) return;
            if (Interfaces.Count <= 0) return;

            #region Get Font
            TUIFont f = TestBsonDouble();

            #endregion

            TUIColor FontColor = FlexCel.Core.Colors.Black;
            // Legend-wide text color; per-entry text formats can still override it in CreateForIL.
            if (Style.TextOptions != null && Style.TextOptions.TextColor != null) FontColor = Style.TextOptions.TextColor.FgColor;

            double ColW = CellRenderer.Width / ThenExpr;
            // Rows round up: 5 entries in 2 columns give (5 - 1) / 2 + 1 = 3 rows.
            int nRows = (Interfaces.Count - 1) / ThenExpr + 1;
            double RowH = CellRenderer.Height / nRows;


            int Row = 0;
            int Column = 0;


            double IstW;
            if (Stopped) IstW = Import.Width * 4.5; else IstW = Import.Width * 2.5;
            // If a cell has no width left for text after the sample area, nothing is drawn at all.
            if (ColW <= IstW) return;

            for (int i = 0; i < Interfaces.Count; i++)
            {
                if (Interfaces[i].LogFilePath != null)
                {

                    RefValueExpr Lines = new RefValueExpr();
                    LeafRefSym GraphicalObjects = new LeafRefSym();

                    // Wraps the label to the cell width minus the sample area; Lines receives the
                    // lines and LblSize the block size.
                    MyEnum.GetStartLine(XmlnsNamespace, AsBsonValue, CategoryName, new TRichString(Interfaces[i].LogFilePath), f, ColW - IstW, Lines, out TUISize LblSize, false, GraphicalObjects, null);

                    if (Lines.Count > 0)
                    {
                        // Centers the label block vertically in its row, top-aligned when it is
                        // taller than the row.
                        double startY = (CellRenderer.Height / nRows - LblSize.Height) / 2;
                        if (startY < 0) startY = 0;

                        // The sample is drawn half an "a" width into the cell and centered on the
                        // first text line.
                        AddText(CellRenderer.X + Import.Width / 2 + ColW * Column, CellRenderer.Y + startY + RowH * Row + (Lines[0].Milliseconds - Import.Width) / 2, Import.Width, Interfaces[i].ReplicaSet);

                        TLegendEntryOptions SeriesLegendOptions = null;
                        // Pie mode reads options of the data point in series 0; otherwise the
                        // series-level options (-1) of the entry's series.
                        if (AdditionRole)
                        {
                            SeriesLegendOptions = AdditionalStyleNames[0].LegendOptions[Interfaces[i].ReplicaSet];
                        }
                        else
                        {
                            SeriesLegendOptions = AdditionalStyleNames[Interfaces[i].ReplicaSet].LegendOptions[-1];
                        }

                        using (TUIBrush TextBrush = CreateForIL(FontColor, SeriesLegendOptions))
                        {
                            TUIFont TextFont = GetIdString(f, SeriesLegendOptions);

                            double TextH = 0;
                            for (int l = 0; l < Lines.Count; l++)
                            {
                                TextH += Lines[l].Milliseconds;
                                // The line that overflows the row is drawn between QueryWithJoin
                                // and AnimateShow, with the entry's cell rectangle passed to
                                // ExpectInt32, and no later lines of that entry are drawn.
                                if (TextH > RowH)
                                {
                                    XmlnsNamespace.QueryWithJoin();
                                    XmlnsNamespace.ExpectInt32(new TUIRectangle(CellRenderer.X + Column * ColW, CellRenderer.Y + Row * RowH, ColW, RowH));
                                }

                                XmlnsNamespace.TestDistinctId(Lines[l].CommandCaches, TextFont, TextBrush, CellRenderer.X + IstW + ColW * Column, CellRenderer.Y + startY + TextH + RowH * Row);
                                if (TextH > RowH)
                                {
                                    XmlnsNamespace.AnimateShow();
                                    break;
                                }
                            }
                        }
                    }
                }
                // The grid slot advances even for entries that drew nothing, so cell positions
                // always follow entry order.
                Column++;
                if (Column >= ThenExpr)
                {
                    Column = 0;
                    Row++;
                }
            }
        }






        /// <summary>
        /// Legend font when set, else the workbook default font, both passed through ResizeItem
        /// with CategoryName.
        /// </summary>
        private TUIFont TestBsonDouble()
        {
            TUIFont f;
            if (Style.TextOptions != null && Style.TextOptions.Font != null)
            {
                f = BuildContent.ResizeItem(Style.TextOptions.Font.Font, CategoryName);
            }
            else
            {
                f = BuildContent.ResizeItem(Importer.DefaultFont.Font, CategoryName);
            }
            return f;
        }



        private void AddText(double Trigger, double AutoCrop, double InvalidXri, int ValueDouble)
        {
            // In pie mode all entries share series 0's chart options.
            int cNum=AdditionRole? 0:ValueDouble;

            #region Line Marker Line
			
            int cOpNum = AdditionalStyleNames[cNum].ChartOptionsIndex;
            if (ReadElements(Messenger[cOpNum].ChartType))
            {
                IsOpen(Trigger, AutoCrop, InvalidXri, ValueDouble, Messenger[cOpNum]);
                return;
            }

            #endregion

            CreateTagSpans(Trigger, AutoCrop, InvalidXri, ValueDouble, Messenger[cOpNum]);

        }


        private TUIPen SetLastResort(int FileSearch, TChartOptions ConfigManager, bool AnotherId)
        {
            // Pie mode takes series 0 and the point's own options, numbering by point index;
            // otherwise series-level options and the series' SeriesNumber.
            int Series2 = FileSearch;
            ChartSeriesOptions OptionsSeries2 = null;

            int SeriesNum = FileSearch;

            if (AdditionRole)
            {
                Series2 = 0;
                OptionsSeries2 = AdditionalStyleNames[0].Options[FileSearch];
            }
            else
            {
                SeriesNum = AdditionalStyleNames[Series2].SeriesNumber;
            }
            return Floating.StartManually(ConfigManager, ConfigManager.SeriesOptions, AdditionalStyleNames[Series2].Options[-1], OptionsSeries2, SeriesNum, AnotherId);
        }




        /// <summary>
        /// Same series and point selection as SetLastResort, but returns the fill for a box sample
        /// within LastLineNumber.
        /// </summary>
        private TUIBrush BlobTypeHeader(int SecurePassword, TChartOptions CustomKeys, TUIRectangle LastLineNumber)
        {
            int Series2 = SecurePassword;
            ChartSeriesOptions OptionsSeries2 = null;

            int SeriesNum = SecurePassword;

            if (AdditionRole)
            {
                Series2 = 0;
                OptionsSeries2 = AdditionalStyleNames[0].Options[SecurePassword];
            }
            else
            {
                SeriesNum = AdditionalStyleNames[Series2].SeriesNumber;
            }

            return MvxTypeCache.TestMinusOne(XmlnsNamespace, AppNLogOutput, LastLineNumber, CustomKeys, CustomKeys.SeriesOptions, AdditionalStyleNames[Series2].Options[-1], OptionsSeries2, SeriesNum);
        }





        private static TUIBrush CreateForIL(TUIColor CreateDirs, TLegendEntryOptions InnerSelector)
        {
            // No entry text color falls back to the legend color; a color with no pattern gives a
            // null brush.
            if (InnerSelector == null || InnerSelector.TextFormat == null || InnerSelector.TextFormat.TextColor == null) return TUISolidBrush.Create(CreateDirs);
            if (InnerSelector.TextFormat.TextColor.Pattern == TFlxPattern.None) return null;
            return TUISolidBrush.Create(InnerSelector.TextFormat.TextColor.FgColor);
        }

        private TUIFont GetIdString(TUIFont WriteCallCount, TLegendEntryOptions TypeMaps)
        {
            // An entry font replaces the legend font; otherwise the passed font is used unchanged.
            if (TypeMaps == null || TypeMaps.TextFormat == null || TypeMaps.TextFormat.Font == null) return WriteCallCount;

            TFlxChartFont fnt = TypeMaps.TextFormat.Font;
            return BuildContent.ResizeItem(fnt.Font, CategoryName);
        }


        private void IsOpen(double CodeValue2, double RequiresSSL, double Basename, int StartColor, TChartOptions ModulesFolder)
        {
            using (TUIPen Pen = SetLastResort(StartColor, ModulesFolder, false))
            {
                // Horizontal line sample three "a" widths long at half an "a" below the top; with
                // the offset from GetColor it spans 1 to 4 widths into the cell, inside the
                // 4.5-width area.
                XmlnsNamespace.TestUpdateBy(Pen, CodeValue2 + Basename * 0.5, RequiresSSL + Basename / 2, CodeValue2 + Basename * 3.5, RequiresSSL + Basename / 2);
                // Markers are skipped in pie mode.
                if (!AdditionRole)
                {
                    #region Line Marker Line
                    TUIPen MarkerPen = null;
                    TUIBrush MarkerBrush = null;
                    LeafProc GenericValue = null;
                    double MarkerSize;
                    TChartMarkerType MarkerType;
                    // The marker sits at the middle of the line sample, or one width in when there
                    // is no line.
                    double wCount = Stopped ? 2 : 1;
                    try
                    {
                        Floating.AdditionalDots(AdditionalStyleNames[StartColor], ModulesFolder.SeriesOptions, out MarkerPen, out MarkerBrush, out MarkerSize, out MarkerType, out GenericValue);
                        if (GenericValue != null)
                        {
                            GenericValue.SegmentLength = Basename;
                            GenericValue.YyVals = Basename;
                        }
                        MvxTypeCache.IsNextToMargin(new RedBranch(XmlnsNamespace, TUIRectangle.Empty, HeaderNames), new FlexCel.Core.TPointF(CodeValue2 + Basename * wCount, RequiresSSL + Basename / 2), Basename * 20, GenericValue, MarkerType, MarkerPen, MarkerBrush, null, null);
                    }
                    finally
                    {
                        // Marker pen, brush and LeafProc are released even if drawing throws.
                        if (MarkerPen != null) MarkerPen.Dispose();
                        if (MarkerBrush != null) MarkerBrush.Dispose();
                        if (GenericValue != null) GenericValue.Dispose();
                    }
                    #endregion
                }
            }
        }

        private void CreateTagSpans(double IsApproved, double KeyFile, double Phones, int Visitor, TChartOptions ReturnToUrl)
        {
            using (TUIPen Pen = SetLastResort(Visitor, ReturnToUrl, true))
            {
                // Boxes are three widths wide when line samples are present, so all samples line
                // up.
                double CellWidth = Stopped ? Phones * 3 : Phones;
                TUIRectangle Cell = new TUIRectangle(IsApproved + Phones * 0.5, KeyFile, CellWidth, Phones);

                using (TUIBrush Brush = BlobTypeHeader(Visitor, ReturnToUrl, Cell))
                {
                    XmlnsNamespace.GetLookupName(Pen, Brush, Cell.X, Cell.Y, Cell.Width, Cell.Height);
                }
            }

        }


    }

    #endregion

    #region Emit

    /// <summary>
    /// Pairs a value with its original index; ordering compares only the value, and CompareTo needs
    /// another _Default.
    /// </summary>
    internal struct _Default : IComparable
    {
        internal int BulkInsertTask;
        internal double MHWNDSource;

        internal _Default(int StartingFrom, double Jobtype)
        {
            BulkInsertTask = StartingFrom;
            MHWNDSource = Jobtype;
        }

        #region IComparable Members

        public int CompareTo(object SubMissing)
        {
            return MHWNDSource.CompareTo(((_Default)SubMissing).MHWNDSource);
        }

        #endregion
    }

    /// <summary>
    /// Ranks a series' numeric values and converts between original index and sorted rank, tracking
    /// their minimum and maximum after rounding.
    /// </summary>
    internal class LineEndingMode
    {

        /// <summary>
        /// Original index to rank.
        /// </summary>
        private int[] SecureToken;

        /// <summary>
        /// Rank to original index.
        /// </summary>
        private int[] ExampleType;

        /// <summary>
        /// Smallest rounded value seen.
        /// </summary>
        internal double GreenLevels;

        /// <summary>
        /// Largest rounded value seen.
        /// </summary>
        internal double Basename;

        private ExcelFile Stats;

        internal LineEndingMode(ExcelFile Acknowledged)
        {
            Stats = Acknowledged;
        }


        internal bool GetHttpContext(ChartSeries KnownKeys, JsonSchemaType NonceStrength, object[] IsPointer)
        {

            // A null array returns false and leaves earlier rankings and bounds untouched.
            if (IsPointer == null) return false;

            bool Result = true;
            System.Collections.Generic.List<_Default> l = new System.Collections.Generic.List<_Default>(IsPointer.Length);
            bool First = true;
            for (int i = 0; i < IsPointer.Length; i++)
            {
                if (IsPointer[i] != null)
                {
                    // Non-numeric entries make the result false but the scan goes on; null entries
                    // are skipped without effect.
                    if (!(IsPointer[i] is double))
                    {
                        Result = false;
                    }
                    else
                    {

                        double v = (double)IsPointer[i];
                        l.Add(new _Default(i, v));

                        if (First)
                        {
                            // Bounds start from the first number, so with no numbers they keep
                            // earlier values.
                            GreenLevels = GenProto(v, NonceStrength);
                            Basename = GreenLevels;
                            First = false;
                        }
                        else
                        {
                            double newV = GenProto(v, NonceStrength);
                            if (newV < GreenLevels) GreenLevels = newV;
                            if (newV > Basename) Basename = newV;
                        }
                    }
                }
            }

            // Ascending by value; order among equal values is not guaranteed.
            l.Sort();

            // Slots of skipped entries stay 0 in both arrays. For values [5, null, 2]: ExampleType
            // = [2, 0, 0] and SecureToken = [1, 0, 0].
            SecureToken = new int[IsPointer.Length];
            ExampleType = new int[IsPointer.Length];
            for (int i = 0; i < l.Count; i++)
            {
                ExampleType[i] = l[i].BulkInsertTask;
                SecureToken[l[i].BulkInsertTask] = i;
            }

            return Result;
        }

        /// <summary>
        /// Rank to original index; before ranking, or past the end, the input is returned.
        /// </summary>
        internal int GetBase(int PipelineHooks)
        {
            if (ExampleType == null) return PipelineHooks;
            if (PipelineHooks >= ExampleType.Length) return PipelineHooks;
            return ExampleType[PipelineHooks];
        }

        /// <summary>
        /// Original index to rank, with the same fallbacks as GetBase.
        /// </summary>
        internal int ConnectTo(int Padding)
        {
            if (SecureToken == null) return Padding;
            if (Padding >= SecureToken.Length) return Padding;
            return SecureToken[Padding];
        }

        internal double ServerVariable
        {
            // Range of the rounded values.
            get { return Basename - GreenLevels; }
        }

        /// <summary>
        /// Rounds down to the start of the day, month or year for the unit; other units return the
        /// value unchanged, e.g. 45000.75 by day gives 45000.
        /// </summary>
        internal double GenProto(double SitePrecedence, JsonSchemaType CanAdd)
        {
            switch (CanAdd)
            {
                case JsonSchemaType.AwaitingReady:
                    return Math.Floor(SitePrecedence);
                case JsonSchemaType.PhysicalPath:
                    {
                        DateTime d = FlexCel.Core.FlxDateTime.FromOADate(SitePrecedence, Stats.OptionsDates1904);
                        return FlexCel.Core.FlxDateTime.ToOADate(new DateTime(d.Year, d.Month, 1), Stats.OptionsDates1904);
                    }
                case JsonSchemaType.CursorZoomPan:
                    {
                        DateTime d = FlexCel.Core.FlxDateTime.FromOADate(SitePrecedence, Stats.OptionsDates1904);
                        return FlexCel.Core.FlxDateTime.ToOADate(new DateTime(d.Year, 1, 1), Stats.OptionsDates1904);
                    }
                default:
                    return SitePrecedence;
            }
        }

        /// <summary>
        /// Steps a date value by RecordCount days, months or years, honoring the 1904 flag passed
        /// in.
        /// </summary>
        internal static double QueryParts(double RegularExit, JsonSchemaType ShowWarnings, int RecordCount, bool SavePalette)
        {
            switch (ShowWarnings)
            {
                case JsonSchemaType.AwaitingReady:
                    {
                        DateTime d = FlexCel.Core.FlxDateTime.FromOADate(RegularExit, SavePalette);
                        return FlexCel.Core.FlxDateTime.ToOADate(d.AddDays(RecordCount), SavePalette);
                    }
                case JsonSchemaType.PhysicalPath:
                    {
                        DateTime d = FlexCel.Core.FlxDateTime.FromOADate(RegularExit, SavePalette);
                        return FlexCel.Core.FlxDateTime.ToOADate(d.AddMonths(RecordCount), SavePalette);
                    }
                case JsonSchemaType.CursorZoomPan:
                    {
                        DateTime d = FlexCel.Core.FlxDateTime.FromOADate(RegularExit, SavePalette);
                        return FlexCel.Core.FlxDateTime.ToOADate(d.AddYears(RecordCount), SavePalette);
                    }
                default:
                    return RegularExit;
            }
        }

        /// <summary>
        /// Approximate days per unit: 30 for month, 365 for year, 1 otherwise.
        /// </summary>
        internal static int ToFunc(JsonSchemaType CodeColumn)
        {
            switch (CodeColumn)
            {
                case JsonSchemaType.PhysicalPath:
                    return 30;
                case JsonSchemaType.CursorZoomPan:
                    return 365;
                default:
                    return 1;
            }
        }

    }
	#endregion

	#endregion

	#endregion

	#region Structs

    #region Quadruple

    /// <summary>
    /// Three flags plus a point array that starts null.
    /// </summary>
    internal struct CloudQueue
    {
        internal bool GrfMode;
        internal bool GetStoreAction;
        internal bool Modifiers;
        internal FlexCel.Core.TPointF[] UserAction;

        internal CloudQueue(bool RouteLength, bool IsCount, bool WrappedMap)
        {
            GrfMode = RouteLength;
            GetStoreAction = IsCount;
            Modifiers = WrappedMap;
            UserAction = null;
        }

    }
	#endregion

    #endregion

    /// <summary>
    /// Pairs a formatter with an integer.
    /// </summary>
    internal class SparkleSetup
    {
        internal SomeFormatter NormalizedPath;
        internal int SerializeJson;

        internal SparkleSetup(SomeFormatter LastExtentSize, int SecondaryColor)
        {
            NormalizedPath = LastExtentSize;
            SerializeJson = SecondaryColor;
        }
    }

}
