/*
 * Lays out and draws chart data labels. SortBundles walks every series and its chart group in two
 * passes and sends each point through ErrorsEnvelope to AddServer, the central routine;
 * AddDistinct sends a standalone label down the same path. AddServer builds the text with
 * PerformSearch and measures and anchors it with PageLeft. For automatic positions it may
 * re-anchor the label and move it away from labels already placed, which a per-group NameVariables
 * tracks. It then keeps the label inside the drawing area, draws the frame and the text (rotated
 * if needed), and may draw a leader line back to the point with ThrowProtocol. CheckPoint and
 * ColumnName16 replace the canvas, the marker helper and the bounding rectangle that these later
 * calls read.
 */
using System;
using System.Drawing;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render
{
    /// <summary>
    /// Label renderer built on PathIsSlash; it reads the inherited canvas InactiveCode, the bounds
    /// FailedCount, the clip area WriterField, the theme JoinInfo and the scale Compgenx.
    /// </summary>
    internal class ChunkFooter : PathIsSlash
    {
        #region Variables
        /// <summary>
        /// Series indexed by series number; they supply the ChartOptionsIndex for each series and
        /// the title, category and data values and formats used for label text.
        /// </summary>
        internal ChartSeries[] ModifierNone;
        /// <summary>
        /// When not null, replaces each series' own DataValues in PerformSearch, indexed by series
        /// number and then by point.
        /// </summary>
        private readonly object[][] NameProperty;
        /// <summary>
        /// Passed as the last argument to every SpecialPath.CreateLabel call when a label number
        /// format is built.
        /// </summary>
        private bool SymbolReader;
        /// <summary>
        /// Helper that adjusts label rectangles for markers and draws leader lines; CheckPoint can
        /// replace it after construction.
        /// </summary>
        [Borrower]
        private WarningRegions AskForFoodType;
        #endregion
        #region Properties
        /// <summary>
        /// Divisor in PutValue, so a width of 100 gives 20, and also the length of the short stub
        /// that ThrowProtocol draws from a label toward its point.
        /// </summary>
        internal const double HeaderProperty = 5;

        #endregion
        #region Constructor
        /// <summary>
        /// All arguments except the series, the value override, the marker helper and the last flag
        /// go straight to the base renderer.
        /// </summary>
        internal ChunkFooter(Immortal SensorType, ExcelFile IsPrimaryBlob, MvxConsoleView PrivateBinPath, ExcelChart MaxSideLength, TUIRectangle MessageCount, TUIRectangle RootPath, TUIRectangle Coolness, SetOperation ForeachToken, double DelegateToken, TChartOptions[] MatchCase, ChartSeries[] DnsSafeHost, object[][] OrderId, WarningRegions IsSslRequired, bool IsSized, bool OnKeyword, bool Methods)
            : base(SensorType, IsPrimaryBlob, PrivateBinPath, MaxSideLength, MessageCount, RootPath, Coolness, ForeachToken, DelegateToken, MatchCase, IsSized, OnKeyword)
        {
            this.ModifierNone = DnsSafeHost;
            this.NameProperty = OrderId;
            this.AskForFoodType = IsSslRequired;
            this.SymbolReader = Methods;
        }
        #endregion

        /// <summary>
        /// Draws the optional title label first, then the data labels of every series, so that each
        /// chart group's labels are placed in a fixed order.
        /// </summary>
        internal void SortBundles(TDataLabel OpenConnection, SecondEnum ImageName, TUIRectangle[][] SecondaryColor)
        {
            if (OpenConnection != null)
            {
                // The title has no fallback text, uses the session's default title font and is
                // drawn at its own EnclosingRect, because the error flag is false.
                AddDistinct(OpenConnection, null, Session.DefaultTitleFont, TUIRectangle.Empty, false);
            }

            // The series index i also selects the chart group, through the series'
            // ChartOptionsIndex.
            for (int i = 0; i < ModifierNone.Length; i++)
            {
                // A null group means this series has no points to label, and it is skipped.
                SassServices chartGroup = ImageName.Tailoff(i, ModifierNone[i].ChartOptionsIndex);
                if (chartGroup != null)
                {
                    // Each group gets a fresh tracker, so the automatic placement in AddServer
                    // only weighs labels of this group against each other.
                    NameVariables modifiers = new NameVariables();
                    // Starts one past the last index; it stays there if no point meets the split
                    // test, and then the right-to-left pass below does nothing.
                    int j = chartGroup.InputHint + 1;
                    // Index -1 is read once and handed to every point as the fallback label whose
                    // frame is used when a point's own label has none.
                    OrderTotal last = chartGroup[-1];
                    for (int n = 0; n <= chartGroup.InputHint; n++)
                    {
                        OrderTotal LabelDirective = chartGroup[n];

                        // The first point whose RealMemberName.X lies left of its
                        // KeepCommit.SourceBundle ends the forward pass. For example, with
                        // InputHint 4 and point 2 matching, points 0 and 1 go left to right and
                        // points 4, 3 and 2 go right to left.
                        if (LabelDirective != null && LabelDirective.KeepCommit != null && LabelDirective.RealMemberName.X < LabelDirective.KeepCommit.SourceBundle)
                        {
                            j = n;
                            break;
                        }

                        // true marks the left-to-right pass; AddServer hands it on to the
                        // tracker's GetFiles when it moves a label.
                        ErrorsEnvelope(i, LabelDirective, last, modifiers, n, true, SendToAsync(SecondaryColor, LabelDirective, n));
                    } //Chart group (left to right)..

                    // ReplaceMode1 runs only when a split point was found, between the two passes.
                    if (j <= chartGroup.InputHint)
                    {
                        modifiers.ReplaceMode1();
                    }
                    
                    // Runs from the last point down to the split point, so both passes move toward
                    // the split.
                    for (int n = chartGroup.InputHint; n >= j; n--)
                    {
                        OrderTotal LabelDirective = chartGroup[n];

                        ErrorsEnvelope(i, LabelDirective, last, modifiers, n, false, SendToAsync(SecondaryColor, LabelDirective, n));
                    } //Chart group (right to left)..
                }
            } //Series..
        }

        /// <summary>
        /// Bounds-checked lookup of the per-point rectangle, by the point's Application as the row
        /// and n as the column. A null point or either index out of range gives TUIRectangle.Empty
        /// instead of throwing.
        /// </summary>
        private static TUIRectangle SendToAsync(TUIRectangle[][] GetIsSpecified, OrderTotal LazyLoading, int ReplyEmails)
        {
            if (LazyLoading == null || LazyLoading.Application< 0 || LazyLoading.Application >= GetIsSpecified.Length) return TUIRectangle.Empty;
            if (ReplyEmails < 0 || ReplyEmails >= GetIsSpecified[LazyLoading.Application].Length) return TUIRectangle.Empty;

            return GetIsSpecified[LazyLoading.Application][ReplyEmails];
        }

        /// <summary>
        /// Adapts one chart-group point to AddServer, passing its placement data and the point
        /// itself so a leader line can be drawn.
        /// </summary>
        private void ErrorsEnvelope(int IsExpando, OrderTotal Conference, OrderTotal Cronexpression, NameVariables LineEnding, int Headers, bool MemberContext, TUIRectangle ShadowSize)
        {
            // A missing point, a deleted label or a series index beyond the series array draws
            // nothing.
            if (Conference == null || Conference.LastRead.LabelOptions.Deleted || Conference.LastRead.SeriesIndex >= ModifierNone.Length) return;
            TFlxChartFont LabelFont = Session.DefaultLabelFont;
            // A negative SeriesIndex on the label falls back to the loop's series index.
            int si = Conference.LastRead.SeriesIndex < 0 ? IsExpando : Conference.LastRead.SeriesIndex;
            // The fallback label (group index -1) may be null; AddServer then uses only the
            // point's own frame.
            TDataLabel LabelUnited = Cronexpression == null ? null : Cronexpression.LastRead;
            // No fallback text and no error mode, so a label whose text builds to nothing is not
            // drawn.
            AddServer(Conference.LastRead, LabelUnited, si, ModifierNone[IsExpando].ChartOptionsIndex, Conference.HourOfDay, Headers, Conference.StreamRevision, Conference.InternalField, Conference.OuterTryCount, Conference.ShowPins, Conference.MarshalAs, Conference, Conference.DocA2, Conference.Bottom, LabelFont, LineEnding, MemberContext, null, false, ShadowSize);

        }

        /// <summary>
        /// Builds the rich text of one label, or returns null when nothing should be shown. Manual
        /// labels join their stored values; SeriesInfo labels join series name, category, value and
        /// percent with a separator; any other data type returns null.
        /// </summary>
        internal TRichString PerformSearch(MongoMessage MessageBuilder, TDataLabel LuisServices, int CANCELLED, int DerivedPerson, int TheCookie, double ShowEmails)
        {
            // Bar is assumed unless DefaultRadius2 holds options for this index; the chart type
            // decides in EnumAddition whether #N/A still prints.
            TChartType chartType = TChartType.Bar;
            if (DefaultRadius2 != null && DerivedPerson < DefaultRadius2.Length)
                chartType = DefaultRadius2[DerivedPerson].ChartType;

            // LabelOptions is read without a null check, so callers must pass a label that has
            // options.
            switch (LuisServices.LabelOptions.DataType)
            {
                case TLabelDataValue.Manual:
                    object[] LabelValues = LuisServices.LabelValues;
                    
                    // Manual labels use the label's own NumberFormat for every stored value.
                    return IsNumber(LabelValues, LuisServices.NumberFormat, chartType);
                        
                case TLabelDataValue.SeriesInfo:
                    // A label linked to the chart title shows only the series title and ignores
                    // every Show flag.
                    if (LuisServices.LinkedTo == TLinkOption.ChartTitle)
                    {
                        object Title = null;
                        if (CANCELLED >= 0 && CANCELLED < ModifierNone.Length) Title = ModifierNone[CANCELLED].TitleValue;
                        if (Title != null) 
                        {                                                      
                            string NumberFormat = string.Empty;
                            
                            //We are not going to use the link number format for the title.
                            return EnumAddition(Title, NumberFormat, chartType);
                        }
                        else
                            return null;                                  
                    }

                    //SeriesInfo ----------
                    TRichString LabelSeparator = new TRichString("; ");
                    // Separator defaults to "; " unless the label carries its own.
                    if (LuisServices.LabelOptions.Separator != null)
                        LabelSeparator = new TRichString(LuisServices.LabelOptions.Separator);
                    
                    // Stays null until the first part is added, so a separator is only inserted
                    // between parts; if no Show flag is set the method returns null.
                    TRichString CurrentLocale = null;

                    if (LuisServices.LabelOptions.ShowSeriesName)
                    {
                        if (CurrentLocale == null)
                            CurrentLocale = new TRichString();
                        else
                            CurrentLocale += LabelSeparator;

                        object Title = null;
                        // The series title is passed through PopType.CurriedLambda together with
                        // the series number before formatting.
                        if (CANCELLED >= 0 && CANCELLED < ModifierNone.Length) Title = PopType.CurriedLambda(ModifierNone[CANCELLED].TitleValue, ModifierNone[CANCELLED].SeriesNumber);
                        if (Title != null)
                        {
                            string NumberFormat = SpecialPath.CreateLabel(string.Empty, null, MessageBuilder, SymbolReader);
                            TRichString LabelString = EnumAddition(Title, NumberFormat, chartType); ;
                            // Any part that formats to null, for example an empty cell that is not
                            // plotted, makes the whole label null rather than a partial label.
                            if (LabelString == null) return null;
                            CurrentLocale += LabelString;
                        }
                        
                    }

                    if (LuisServices.LabelOptions.ShowCategories)
                    {
                        if (CurrentLocale == null)
                            CurrentLocale = new TRichString();
                        else
                            CurrentLocale += LabelSeparator;

                        if (CANCELLED >= 0 && CANCELLED < ModifierNone.Length)
                        {
                            object[] CategoriesValues = ModifierNone[CANCELLED].CategoriesValues;
                            object CategoryName = null;

                            // Category names come from the series when it has them; otherwise they
                            // are read from the data source at index TheCookie.
                            if (CategoriesValues != null)
                            {
                                if (TheCookie >= 0 && TheCookie < CategoriesValues.Length)
                                {
                                    CategoryName = CategoriesValues[TheCookie];
                                }
                            }
                            else
                            {
                                //Take the category names from the data source.
                                string LabelWording;
                                TUIColor pCol = TUIColor.Empty;
                                ExtraHigh.AllowAccess(MessageBuilder, TheCookie, 1, out pCol, out LabelWording);
                                CategoryName = LabelWording;
                            }

                            if (CategoryName != null)
                            {
                                string NumberFormat = null;

                                //No category has a number format, but just in case one is given, we will write it.
                                string[] CategoriesFormats = ModifierNone[CANCELLED].CategoriesFormats; 
                                if (CategoriesFormats != null && TheCookie >= 0 && TheCookie < CategoriesFormats.Length)
                                {
                                    NumberFormat = CategoriesFormats[TheCookie];                                    
                                }

                                string CustomNumberFormat = null;
                                // With percents shown, categories and values get no number format;
                                // otherwise the label format and the source format are combined by
                                // CreateLabel.
                                if (!LuisServices.LabelOptions.ShowPercents)
                                {
                                    CustomNumberFormat = SpecialPath.CreateLabel(LuisServices.NumberFormat, NumberFormat, MessageBuilder, SymbolReader);
                                }
                                    
                                TRichString LabelString = EnumAddition(CategoryName, CustomNumberFormat, chartType);
                                if (LabelString == null) return null;
                                CurrentLocale += LabelString;
                            }
                        }
                    }

                    bool ShowActions = LuisServices.LabelOptions.ShowValues;
                    // With values hidden but percents shown and a percent of 0, the value is still
                    // formatted but not appended, so that a value which formats to null suppresses
                    // the whole label.
                    if (ShowActions || (LuisServices.LabelOptions.ShowPercents && ShowEmails == 0)) 
                    {
                        if (ShowActions)
                        {
                            if (CurrentLocale == null)
                                CurrentLocale = new TRichString();
                            else
                                CurrentLocale += LabelSeparator;
                        }

                        if (CANCELLED >= 0 && CANCELLED < ModifierNone.Length)
                        {
                            // The value override is indexed by series first, then the value by
                            // point index; a missing series or point adds nothing.
                            object[] DataValues = NameProperty == null ? ModifierNone[CANCELLED].DataValues : NameProperty[CANCELLED];
                            if (DataValues != null && TheCookie >= 0 && TheCookie < DataValues.Length)
                            {
                                string NumberFormat = null;
                                string[] DataFormats = ModifierNone[CANCELLED].DataFormats; 
                                if (DataFormats != null && TheCookie >= 0 && TheCookie < DataFormats.Length)
                                {                      
                                    NumberFormat = DataFormats[TheCookie];
                                }

                                string CustomNumberFormat = null;
                                if (!LuisServices.LabelOptions.ShowPercents)
                                {
                                    CustomNumberFormat = SpecialPath.CreateLabel(LuisServices.NumberFormat, NumberFormat, MessageBuilder, SymbolReader);
                                }
                                    
                                TRichString LabelString = EnumAddition(DataValues[TheCookie], CustomNumberFormat, chartType);
                                if (LabelString == null) return null;
                                if (ShowActions)
                                    CurrentLocale += LabelString;

                            }
                        }
                    }
 
                    if (LuisServices.LabelOptions.ShowPercents)
                    {
                        // When categories are shown without values, the percent goes on a new line
                        // instead of after the separator.
                        if (CurrentLocale == null)
                            CurrentLocale = new TRichString();
                        else if (LuisServices.LabelOptions.ShowCategories && !LuisServices.LabelOptions.ShowValues) 
                            CurrentLocale += new TRichString("\n");
                        else
                            CurrentLocale += LabelSeparator;

                        string Formatted = SpecialPath.CreateLabel(LuisServices.NumberFormat, null, MessageBuilder, SymbolReader);
                        // The percent is formatted with the label's format, falling back to "0%"
                        // when that yields nothing, so 0.25 reads as 25%.
                        if (Formatted == null || Formatted.Length == 0) Formatted = "0%";
                        TRichString LabelString = EnumAddition(ShowEmails, Formatted, chartType);
                        if (LabelString == null) return null;
                        CurrentLocale += LabelString;

                    }

                    return CurrentLocale;

                default:
                    return null; // -> Auto
            }
        }

        /// <summary>
        /// Joins the values with single spaces. Rich strings are used as they are, null entries are
        /// skipped, and other values go through EnumAddition with the given format. A null or empty
        /// array gives null, while an array whose parts are all empty gives an empty string.
        /// </summary>
        private TRichString IsNumber(object[] Dynamic, string UserStackFrame, TChartType IsBackground)
        {
            if (Dynamic == null || Dynamic.Length == 0) return null;
            TRichString RetVal = "";
            for (int i = 0; i < Dynamic.Length; i++)
            {
                TRichString OldReferencedType = Dynamic[i] as TRichString;
                if (OldReferencedType != null)
                {
                    if (!OldReferencedType.IsEmpty)
                    {
                        if (RetVal.Length > 0) RetVal += " ";
                        RetVal += OldReferencedType;
                    }
                }
                else if (Dynamic[i] != null)
                {
                    TRichString FixPremium = EnumAddition(Dynamic[i], UserStackFrame, IsBackground);
                    if (FixPremium != null && !FixPremium.IsEmpty)
                    {
                        if (RetVal.Length > 0) RetVal += " ";
                        RetVal += FixPremium;
                    }
                }
            }
            return RetVal;
        }

        /// <summary>
        /// Formats one label value, following the workbook's empty-cell rule and mapping formula
        /// errors. A null return means the value produces no label.
        /// </summary>
        private TRichString EnumAddition(object NotRequired, string Dropped, TChartType Nullreal)
        {
            TUIColor pCol = TUIColor.Empty;
            bool IsBar = Nullreal == TChartType.Bar;
            if (NotRequired == null)
            {
                // A null value is hidden when empty cells are not plotted and shown as 0 when they
                // plot as zero; any other setting formats the null itself.
                switch (Session.PlotEmptyCells)
                {
                    case TPlotEmptyCells.NotPlotted:
                        return null;
                    case TPlotEmptyCells.Zero:
                        return TFlxNumberFormat.FormatValue(0, Dropped, ref pCol, JoinInfo, false);
                    default:
                        break;
                }
            }

            if (NotRequired is TFlxFormulaErrorValue)
            {
                // #N/A hides the label on every chart type except bar, where the error value
                // itself is formatted.
                if ((TFlxFormulaErrorValue)NotRequired == TFlxFormulaErrorValue.ErrNA)
                {
                    if (!IsBar) return null;
                }
                else
                {
                    // Every other error value is shown as 0 in the given format.
                    return TFlxNumberFormat.FormatValue(0, Dropped, ref pCol, JoinInfo, false);
                }
            }
            return TFlxNumberFormat.FormatValue(NotRequired, Dropped, ref pCol, JoinInfo, false);
        }

        /// <summary>
        /// A fifth of the rectangle's width; used as the default label width, e.g. 400 gives 80.
        /// </summary>
        internal static double PutValue(TUIRectangle NumberOfHits)
        {
            return NumberOfHits.Width / HeaderProperty;
        }
        /// <summary>
        /// Returns the rectangle in which a label will be placed. A manual layout is resolved
        /// against the reference point, with flags telling whether X and Y are edge-based;
        /// otherwise the label's stored position is converted by GetStackFrame.
        /// </summary>
        internal static FlushTimeMeter ToMont(TUIRectangle UpdateDelay, TUIRectangle DbAccessor, TUIRectangle LastExtentSize, TPointF Fingerprint, TDataLabel ArgumentCount, double TimeAcquiring, double SqlFilter, bool MetaObject)
        {
            if (ArgumentCount.PositionZeroBased != null)
            {
                TChartRelativeRectangle LayoutZero = ArgumentCount.PositionZeroBased.Value;

                TPointF ref0 = new TPointF(Fingerprint.X, Fingerprint.Y);
                TUIRectangle Line0 = LayoutZero.CalcRect(ref0, UpdateDelay, TimeAcquiring, SqlFilter);

                // In Stuck mode the width is a fifth of the first rectangle's width and the height
                // its full height, instead of the computed size.
                double AlignChart = LayoutZero.WidthMode == TChartLayoutMode.Stuck ? PutValue(UpdateDelay) : Line0.Width;
                double AlignVertical = LayoutZero.HeightMode == TChartLayoutMode.Stuck ? UpdateDelay.Height : Line0.Height;


                return new FlushTimeMeter(
                    new TUIRectangle(Line0.X, Line0.Y, AlignChart, AlignVertical),
                    LayoutZero.XMode == TChartLayoutMode.Edge, LayoutZero.YMode == TChartLayoutMode.Edge);
            }
            else
            {
                // Without a manual layout the size is always a fifth of the second rectangle's
                // width and its full height.
                TPointF ErrFile = GetStackFrame(ArgumentCount.PositionXls, UpdateDelay, DbAccessor, LastExtentSize, Fingerprint, TimeAcquiring, SqlFilter, MetaObject);
                return new FlushTimeMeter(new TUIRectangle(ErrFile.X, ErrFile.Y, PutValue(DbAccessor), DbAccessor.Height));
            }
        }

        /// <summary>
        /// Converts a stored label position to a point. Positions in 0..4000 units scale into
        /// ShowMinimized; other positions are offsets from KnownTypeCode in thousandths of
        /// FullUrl's size, clamped into LockOwners.
        /// </summary>
        private static TPointF GetStackFrame(TXlsChartLabelPosition IsBuiltIn, TUIRectangle LockOwners, TUIRectangle ShowMinimized, TUIRectangle FullUrl, TPointF KnownTypeCode, double Durable, double ErrorOutput, bool RouteType)
        {
            // For example, a left of 100, a width of 400 and Point.X 2000 give 100 + 400 * 2000 /
            // 4000 = 300.
            if (IsBuiltIn.PointIs0to4000)
            {
                return new TPointF(
                    ShowMinimized.Left + ShowMinimized.Width * IsBuiltIn.Point.X / 4000,
                    ShowMinimized.Top + ShowMinimized.Height * IsBuiltIn.Point.Y / 4000
                    );
            }
            else
            {
                // When RouteType is set the two factors change sign and the point's X and Y swap
                // roles.
                double MaxZoomOut = RouteType ? -Durable : Durable;
                double AlwaysShowName = RouteType ? -ErrorOutput : ErrorOutput;
                double ParsingDate = RouteType ? IsBuiltIn.Point.Y : IsBuiltIn.Point.X;
                double ControllerActions = RouteType ? IsBuiltIn.Point.X : IsBuiltIn.Point.Y;

                // For example, KnownTypeCode.X 50, factor 1, width 200 and an X of 500 give 50 +
                // 200 * 500 / 1000 = 150, then clamped to LockOwners' left and right edges.
                double BrowserLocale = KnownTypeCode.X + MaxZoomOut * FullUrl.Width * ParsingDate / 1000;
                if (BrowserLocale < LockOwners.X) BrowserLocale = LockOwners.X;
                if (BrowserLocale > LockOwners.Right) BrowserLocale = LockOwners.Right;

                double DeleteFormat = KnownTypeCode.Y + AlwaysShowName * FullUrl.Height * ControllerActions / 1000;
                if (DeleteFormat < LockOwners.Y) DeleteFormat = LockOwners.Y;
                if (DeleteFormat > LockOwners.Bottom) DeleteFormat = LockOwners.Bottom;

                return new TPointF(BrowserLocale, DeleteFormat);
            }
        }

        /// <summary>
        /// Draws a label that does not belong to a point. Configurates is the fallback text,
        /// ResponseFlags the font used when the label has none, and IsError selects FinalValue as
        /// the place instead of the stored EnclosingRect.
        /// </summary>
        internal void AddDistinct(TDataLabel WarningsCount, string Configurates, TFlxChartFont ResponseFlags, TUIRectangle FinalValue, bool IsError)
        {
            if (WarningsCount == null) return;
            // Deleted labels and labels without text options are never drawn.
            if (WarningsCount.LabelOptions == null || WarningsCount.LabelOptions.Deleted) return;
            if (WarningsCount.TextOptions == null) return;
            
            TUIRectangle LabelRect;
            // In error mode AddServer also skips clipping and text drawing, so only the frame is
            // drawn, at FinalValue.
            if (IsError) LabelRect = FinalValue;
            else LabelRect = WarningsCount.EnclosingRect;


            NameVariables LineEnding = new NameVariables();
            // Width and height come from the bounds, since both anchor modes are non-zero, and no
            // point, markers or leader line take part.
            AddServer(WarningsCount, null, WarningsCount.SeriesIndex, 0, new FlushTimeMeter(LabelRect), 0, 0, LeafOct.Projection, BaseDomain.FlagSynthetic, 0, 0, null, null, null, ResponseFlags, LineEnding, true, Configurates, IsError, TUIRectangle.Empty);
        }

        /// <summary>
        /// Lays out and draws one label. The text is built and measured, anchored inside
        /// AsToken.SaveProperty and, for automatic positions, re-anchored or moved past other
        /// labels. The result is stored in DocType.EnclosingRect, kept inside the drawing area and
        /// drawn with its frame; a leader line may follow.
        /// </summary>
        internal void AddServer(TDataLabel DocType, TDataLabel Verifier, int ImageAlign, int Closes, FlushTimeMeter AsToken, int INCREASING, double CommandText, LeafOct Object2, BaseDomain WholeWords, double OptionOne, double OffLabel, OrderTotal ExecutablePath, MongoMessage IsUnique, MongoMessage IsRecording, TFlxChartFont AsBsonMinKey, NameVariables NavigatePage, bool Street2, string InnerText, bool RequestTracing, TUIRectangle HoistedThis)
        {
            if (DocType == null) return;

            int TextRot = 0;

            
            // A non-zero anchor mode replaces the width with a fifth of the bounds' width and the
            // height with the bounds' full height, before anchoring shifts the rectangle.
            if (Object2 != 0) AsToken.SaveProperty.Width = PutValue(FailedCount);
            if (WholeWords != 0) AsToken.SaveProperty.Height = FailedCount.Height;


            THFlxAlignment HAlignment = THFlxAlignment.center;
            TVFlxAlignment VAlignment = TVFlxAlignment.center;
            if (DocType.TextOptions != null)
            {
                HAlignment = DocType.TextOptions.HAlign;
                VAlignment = DocType.TextOptions.VAlign;
                TextRot = DocType.TextOptions.Rotation;
            }

            TUIFont AppFont;
            TUITextDecoration AppDeco;
            // The label's own font is scaled by its Scale times Compgenx; without one, the
            // caller's font or else the session default is used at the same scaling.
            if (DocType.TextOptions != null && DocType.TextOptions.Font != null)
            {
                AppFont = AbnormalExit.IsEolChar(DocType.TextOptions.Font.Font, DocType.TextOptions.Font.Scale * Compgenx);
                AppDeco = ExcelFont.ConvertTextDecoration(DocType.TextOptions.Font.Font);
            }
            else
            {
                TFlxChartFont TestFont2 = Session.DefaultLabelFont;
                if (AsBsonMinKey != null) TestFont2 = AsBsonMinKey;
                AppFont = AbnormalExit.IsEolChar(TestFont2.Font, TestFont2.Scale * Compgenx);
                AppDeco = ExcelFont.ConvertTextDecoration(TestFont2.Font);
            }

            // The text is built without a data-source message, so category names that must come
            // from the data source are read with a null message.
            TRichString LabelValue = PerformSearch(null, DocType, ImageAlign, Closes, INCREASING, CommandText);
            // Empty built text falls back to InnerText, and with no fallback the label is dropped
            // before anything is stored or drawn.
            if (LabelValue == null || string.IsNullOrEmpty(LabelValue.Value))
            {
                if (string.IsNullOrEmpty(InnerText)) return;
                LabelValue = InnerText;
            }

            FlexCel.Core.CecilLoader formula = new FlexCel.Core.CecilLoader(LabelValue, TFlxReadingOrder.Context);
            // Text that yields no Configurators is not laid out.
            if (formula.Configurators == null) return;

            bool ImageCanDispose;
            // The real angle is kept for drawing; layout always uses angle 0 (sine 0, cosine 1),
            // and rotation is applied to the canvas around the label's center further down.
            double DisplayAngle = ImportAction.TryConvert(TextRot, out ImageCanDispose, false);
            double EvtNode = 0;
            double LabelSin = Math.Sin(EvtNode * Math.PI / 180);
            double LabelCos = Math.Cos(EvtNode * Math.PI / 180);

            UnassignSeat Horizontal = UnassignSeat.ReadForStage;
            ByteSerializer BillingCode = ByteSerializer.ConferenceCode;
            bool NetAuthService;
            ImportAction.EntityProperty(HAlignment, ref Horizontal, out NetAuthService);
            ImportAction.ReplaceNode(VAlignment, EvtNode, ref BillingCode);

            TUISize LabelSize;
            FactoryHelper NonTab;
            ViewModel5 StrItems;
            JobFile.BuildRequest(InactiveCode, AbnormalExit, Compgenx, AsToken.SaveProperty, 0, true, EvtNode, ImageCanDispose, formula, AppFont, null, out LabelSize, out NonTab, out StrItems);
            // Text that measures to no lines is not drawn and its rectangle is not stored.
            if (NonTab.Count <= 0) return;

            double[] IsCrashReport, PreferDirection;
            TUIRectangle AnchorPage;
            double RequestLayout, LimitedTo;
            // PageLeft gives the padded text box and its offsets, and ScanGetter moves the box and
            // the per-line arrays by those offsets.
            PageLeft(ref AsToken.SaveProperty, Object2, WholeWords, OptionOne, OffLabel, VAlignment, NetAuthService, formula, ImageCanDispose, EvtNode, LabelSin, LabelCos, LabelSize, NonTab, ref Horizontal, BillingCode, out IsCrashReport, out PreferDirection, out AnchorPage, out RequestLayout, out LimitedTo);
            JobFile.ScanGetter(ref AnchorPage, IsCrashReport, PreferDirection, RequestLayout, LimitedTo);

            // The offsets are cleared after each ScanGetter so they are not applied twice.
            RequestLayout = 0; LimitedTo = 0;
            bool PlayBound = false;
            // An automatic label whose box does not lie within the angle range of its point's
            // KeepCommit is re-anchored with KeepCommit's own rectangle and anchor settings, and
            // PlayBound records that this happened.
            if (GetInterface(DocType.LabelOptions.Position) && ExecutablePath != null && ExecutablePath.KeepCommit != null && !LoadViewModel(AnchorPage, ExecutablePath.KeepCommit.SourceBundle, ExecutablePath.KeepCommit.Hashcode, ExecutablePath.KeepCommit.FNoName, ExecutablePath.KeepCommit.RemoteName, ExecutablePath.KeepCommit.AutoGenerated))
            {
                AsToken.SaveProperty = ExecutablePath.KeepCommit.UsedVariables;

                if (Object2 != 0) AsToken.SaveProperty.Width = PutValue(FailedCount);
                if (WholeWords != 0) AsToken.SaveProperty.Height = FailedCount.Height;

                PageLeft(ref AsToken.SaveProperty, ExecutablePath.KeepCommit.CanonicalXri, ExecutablePath.KeepCommit.OpAssociations, ExecutablePath.KeepCommit.TypeConverters, ExecutablePath.KeepCommit.Canonicalizer, VAlignment, NetAuthService, formula, ImageCanDispose, EvtNode, LabelSin, LabelCos, LabelSize, NonTab, ref Horizontal, BillingCode, out IsCrashReport, out PreferDirection, out AnchorPage, out RequestLayout, out LimitedTo);
                JobFile.ScanGetter(ref AnchorPage, IsCrashReport, PreferDirection, RequestLayout, LimitedTo);
                RequestLayout = 0; LimitedTo = 0;
                PlayBound = true;
            }
            bool SendMic = false;
            // Only re-anchored automatic labels are checked against labels already placed; &
            // evaluates both sides but PlayBound still gates the move.
            if ((GetInterface(DocType.LabelOptions.Position) && NavigatePage.GetResults()) & PlayBound)
            {
                if (NavigatePage.TestMonthShift(AnchorPage))
                {
                    // The tracker proposes a shift in the pass direction; each axis is then
                    // limited so the box stays inside the bounds. For example, a box with X 10 and
                    // a bounds X of 20 asked to move by -30 moves by +10 instead.
                    NavigatePage.GetFiles(ExecutablePath.KeepCommit.SourceBundle, ExecutablePath.KeepCommit.Hashcode, AnchorPage, out RequestLayout, out LimitedTo, Street2);
                    if (AnchorPage.X + RequestLayout < FailedCount.X) RequestLayout = FailedCount.X - AnchorPage.X;
                    if (AnchorPage.Y + LimitedTo < FailedCount.Y) LimitedTo = FailedCount.Y - AnchorPage.Y;
                    if (AnchorPage.Right + RequestLayout > FailedCount.Right) RequestLayout = FailedCount.Right - AnchorPage.Right;
                    if (AnchorPage.Bottom + LimitedTo > FailedCount.Bottom) LimitedTo = FailedCount.Bottom - AnchorPage.Bottom;
                    AsToken.SaveProperty.X += RequestLayout;
                    AsToken.SaveProperty.Y += LimitedTo;
                    
                    // A label moved this way draws its leader line even when it lies close to its
                    // point.
                    SendMic = true;
                    
                    JobFile.ScanGetter(ref AnchorPage, IsCrashReport, PreferDirection, RequestLayout, LimitedTo);
                    RequestLayout = 0; LimitedTo = 0;
                }
            }

            // The final box, before clipping, is registered with the tracker so that later labels
            // in the group avoid it.
            NavigatePage.AdjustUrlPath(AnchorPage);

            // Marker adjustments run only when a marker set has SystemCore and the placement has
            // neither edge flag set.
            if (IsUnique != null && IsUnique.SystemCore || IsRecording != null && IsRecording.SystemCore)
            {
                if (!AsToken.NormalBlendOp && !AsToken.Margin)
                {
                    AskForFoodType.TestRed(IsUnique, IsRecording, ref AsToken.SaveProperty);

                    AskForFoodType.EmitYieldBreak(IsUnique, IsRecording, ref AnchorPage, ref IsCrashReport, ref PreferDirection, NonTab, LabelSin, LabelCos);                    
                }
            }

            // The stored rectangle is the unclipped one that AddDistinct later reuses.
            DocType.EnclosingRect = AnchorPage;
            bool RotText = DisplayAngle != 0;
            if (!RequestTracing)
            {
                // The rotated box's axis-aligned bounds decide visibility; a label wholly outside
                // the drawing area is skipped but keeps the rectangle stored above.
                TUIRectangle ReversedArea = ReverseKitchen(AnchorPage, DisplayAngle);
                if (ReversedArea.FullyOutside(WriterField)) return;


                // Moves the label and its line positions back inside the drawing area and may set
                // SendMic, which forces the leader line.
                Replay(ReversedArea, ref AnchorPage, ref AsToken.SaveProperty, ref IsCrashReport, ref PreferDirection, ref SendMic);
            }


            // A label without a frame of its own borrows the fallback label's frame when there is
            // one.
            TDataLabel PatternAndFormat = DocType.Frame == null && Verifier != null ? Verifier : DocType;
            TUIRectangle ult3 = AsToken.SaveProperty;
            // The canvas is rotated around the label's center; the EndOperation here is paired
            // with the DockTarget after the text is drawn.
            if (RotText)
            {
                InactiveCode.EndOperation();
                InactiveCode.StringCompare(AnchorPage.Left + AnchorPage.Width / 2, AnchorPage.Top + AnchorPage.Height / 2, DisplayAngle);
            }
            ToArraySegment(AnchorPage, PatternAndFormat, EvtNode);
            // In error mode only the frame is drawn.
            if (!RequestTracing)
            {
                BuildAnyQuery(DocType, ult3, AnchorPage, HAlignment, VAlignment, EvtNode, LabelSize, NonTab, AppFont, AppDeco, StrItems, IsCrashReport, PreferDirection);                
            }
            if (RotText) InactiveCode.DockTarget();

            if (ExecutablePath != null && ExecutablePath.Ptrmode)
            {
                TUIRectangle dil = AnchorPage;
                // Leader lines are drawn for fixed positions, or for automatic labels that were
                // re-anchored; they use the box as placed, adjusted again for markers.
                if (!GetInterface(DocType.LabelOptions.Position) || PlayBound)
                {
                    if (IsUnique != null && IsUnique.SystemCore || IsRecording != null && IsRecording.SystemCore)
                    {
                        if (!AsToken.NormalBlendOp && !AsToken.Margin)
                        {
                            AskForFoodType.EmitYieldBreak(IsUnique, IsRecording, ref dil, ref IsCrashReport, ref PreferDirection, NonTab, LabelSin, LabelCos);
                        }
                    }
                    ThrowProtocol(IsUnique, IsRecording, ExecutablePath, dil, SendMic, NavigatePage, HoistedThis);
                }
            }
        }

        /// <summary>
        /// Bounding box of the rectangle rotated by the given degrees around its center. For
        /// example, a 40 by 10 box rotated by 90 degrees gives a 10 by 40 box with the same center.
        /// </summary>
        private TUIRectangle ReverseKitchen(TUIRectangle IsZeroInteger, double SubProperty2)
        {
            double PropertyFolder = Math.Sin(SubProperty2 * Math.PI / 180);
            double ProcessType = Math.Cos(SubProperty2 * Math.PI / 180);
            TPointF center = new TPointF(IsZeroInteger.Left + IsZeroInteger.Width / 2, IsZeroInteger.Top + IsZeroInteger.Height / 2);

            TPointF r1 = ListItems(PropertyFolder, ProcessType, IsZeroInteger.Location, center);
            TPointF r2 = ListItems(PropertyFolder, ProcessType, IsZeroInteger.BottomRight, center);
            TPointF r3 = ListItems(PropertyFolder, ProcessType, new TPointF(IsZeroInteger.Left, IsZeroInteger.Bottom), center);
            TPointF r4 = ListItems(PropertyFolder, ProcessType, new TPointF(IsZeroInteger.Right, IsZeroInteger.Top), center);

            return TUIRectangle.FromLTRB(Math.Min(Math.Min(Math.Min(r1.X, r2.X), r3.X), r4.X), Math.Min(Math.Min(Math.Min(r1.Y, r2.Y), r3.Y), r4.Y), Math.Max(Math.Max(Math.Max(r1.X, r2.X), r3.X), r4.X), Math.Max(Math.Max(Math.Max(r1.Y, r2.Y), r3.Y), r4.Y));
        }

        /// <summary>
        /// For example, sine 1 and cosine 0 (90 degrees) take the point (10, 0) about the origin to
        /// (0, 10).
        /// </summary>
        private TPointF ListItems(double WriteLineImpl, double TraceOutput, TPointF AddNewLines, TPointF LocalType)
        {
            double SavedCsa1 = AddNewLines.X - LocalType.X;
            double SavedCsa2 = AddNewLines.Y - LocalType.Y;

            // Rotates the point about the center by the angle whose sine and cosine are given.
            return new TPointF(LocalType.X + SavedCsa1 * TraceOutput - SavedCsa2 * WriteLineImpl, LocalType.Y + SavedCsa1 * WriteLineImpl + SavedCsa2 * TraceOutput);
        }

        /// <summary>
        /// Draws the measured text lines at the label's place. The text color is the theme's Dark1
        /// unless the label sets a solid text fill; other fill kinds keep the default.
        /// </summary>
        private void BuildAnyQuery(TDataLabel AverageColor, TUIRectangle Assemblies, TUIRectangle IdentityInsert, THFlxAlignment Tomorrow, TVFlxAlignment IsSpecialName, double RequestGender, TUISize PoolCount, FactoryHelper NestedSource, TUIFont Weights, TUITextDecoration Layouts, ViewModel5 Hasher, double[] AccessTokenUrl, double[] BirthYear)
        {
            TUIColor BrowserType = JoinInfo.GetColorTheme(TThemeColor.Dark1).ToColor(JoinInfo);
            if (AverageColor.TextOptions != null)
            {
                if (AverageColor.TextOptions.TextColor != null)
                {
                    TSolidFill Fill = AverageColor.TextOptions.TextColor.Fill.GetFill(JoinInfo) as TSolidFill;
                    if (Fill != null) BrowserType = Fill.Color.ToColor(JoinInfo);
                }
            }


            InactiveCode.EndOperation();
            // Assemblies is the position captured after clipping and IdentityInsert the final box;
            // the per-line arrays give each line's offsets.
            JobFile.InfoFormat(JoinInfo, InactiveCode, AbnormalExit, Compgenx, FieldPtr, Assemblies, FailedCount, 
                Assemblies, IdentityInsert, 0, Tomorrow, IsSpecialName, RequestGender, BrowserType, new SensorInfo(TFlxFontStyles.None), PoolCount, NestedSource, Weights, Layouts, Hasher, AccessTokenUrl, BirthYear, 1);

            InactiveCode.DockTarget();
        }

        /// <summary>
        /// Text may extend over the drawing area. This routine scrolls it to inside of the drawing area.
        /// </summary>
        private void Replay(TUIRectangle DesiredValue, ref TUIRectangle SourceFooValue, ref TUIRectangle RecordCount, ref double[] HasWidget, ref double[] Typename, ref bool LayoutProperty)
        {
            // Each check uses the unmoved DesiredValue, so a box that overflows both sides gets
            // both shifts; in an area from 0 to 100, a box from -10 to 120 moves +10 then -20, for
            // -10 overall. Any shift sets LayoutProperty.
            if (DesiredValue.X < WriterField.X)
            {
                double Diff = WriterField.X - DesiredValue.X;
                RecordCount.X += Diff;
                GenericMethod(HasWidget, Diff);
                SourceFooValue.X += Diff;
                LayoutProperty = true;
            }

            if (DesiredValue.Y < WriterField.Y)
            {
                double Diff = WriterField.Y - DesiredValue.Y;
                RecordCount.Y += Diff;
                GenericMethod(Typename, Diff);
                SourceFooValue.Y += Diff;
                LayoutProperty = true;
            }

            if (DesiredValue.Right > WriterField.Right)
            {
                double Diff = DesiredValue.Right - WriterField.Right;
                RecordCount.X -= Diff;
                SourceFooValue.X -= Diff;
                GenericMethod(HasWidget, -Diff);
                LayoutProperty = true;
            }

            if (DesiredValue.Bottom > WriterField.Bottom)
            {
                double Diff = DesiredValue.Bottom - WriterField.Bottom;
                RecordCount.Y -= Diff;
                SourceFooValue.Y -= Diff;
                GenericMethod(Typename, -Diff);
                LayoutProperty = true;
            }
        }

        /// <summary>
        /// Adds the offset to every element in place; the array must not be null.
        /// </summary>
        private void GenericMethod(double[] Cusine, double OwnerEmail)
        {
            for (int i = 0; i < Cusine.Length; i++)
            {
                Cusine[i] += OwnerEmail;
            }
        }

        /// <summary>
        /// True for the two automatic positions, the only ones that take part in re-anchoring and
        /// collision moves.
        /// </summary>
        private bool GetInterface(TDataLabelPosition Dockerfile )
        {
            return Dockerfile == TDataLabelPosition.AutoPie || Dockerfile == TDataLabelPosition.Automatic;
        }

        /// <summary>
        /// Measures the formatted text into a padded box and shifts the cursor by the anchor mode.
        /// The offsets returned move the measured box onto the cursor's new top-left corner.
        /// </summary>
        private void PageLeft(ref TUIRectangle DefaultCursor, LeafOct Validator, BaseDomain Endtime, double LogDate, double LayoutNames, TVFlxAlignment IsInternal, bool SendEmail, FlexCel.Core.CecilLoader ClassType, bool IndentXml, double ArchiveEvery, double Interfaces, double FriendlyDate, TUISize TotalHeight, FactoryHelper RandomGuid, ref UnassignSeat DocumentHeight, ByteSerializer ZipCodePrompt,
            out double[] OmitRootObject, out double[] OnDeserialized, out TUIRectangle BodyString, out double FindAppData, out double RequestEmail)
        {
            BodyString = JobFile.StringifyHtml(out OmitRootObject, out OnDeserialized, ClassType, ZipCodePrompt, ref DocumentHeight, 0, ArchiveEvery, DefaultCursor, 0, TotalHeight, SendEmail, IndentXml, Interfaces, FriendlyDate, RandomGuid, JoinInfo.Linespacing, IsInternal, false);
            // Padding is larger across the text than along it, swapped for angles near ±90;
            // AddServer always passes 0, so it gets 5 * Compgenx / 2 horizontally and 5 * Compgenx
            // / 4 vertically.
            if (ArchiveEvery > 45 && ArchiveEvery < 135 || ArchiveEvery < -45 && ArchiveEvery > -135)
                BodyString.Inflate(5 * Compgenx / 4, 5 * Compgenx / 2);
            else
                BodyString.Inflate(5 * Compgenx / 2, 5 * Compgenx / 4);

            FindAppData = 0;
            // Version1MD5 ends the text at the cursor, InvalidMd5 centers it on the cursor, and
            // other modes use LogDate as the fraction. For example, cursor X 100, box left 0 and
            // width 40 with Version1MD5 give an offset of 60 and a cursor X of 60.
            switch (Validator)
            {
                case LeafOct.Version1MD5:
                    FindAppData = DefaultCursor.Left - BodyString.Left - BodyString.Width;
                    DefaultCursor.X -= BodyString.Width;
                    break;
                
                case LeafOct.InvalidMd5:
                    FindAppData = DefaultCursor.Left - BodyString.Left - BodyString.Width / 2;
                    DefaultCursor.X -= BodyString.Width / 2;
                    break;

                default:
                    FindAppData = DefaultCursor.Left - BodyString.Left - BodyString.Width * LogDate;
                    DefaultCursor.X -= BodyString.Width * LogDate;
                    break;
            }

            RequestEmail = 0;
            // Same rule vertically: a full-height shift, a half-height shift, or the LayoutNames
            // fraction of the height.
            switch (Endtime)
            {
                case BaseDomain.AssemblyFlags:
                    RequestEmail = DefaultCursor.Top - BodyString.Top - BodyString.Height;
                    DefaultCursor.Y -= BodyString.Height;
                    break;

                case BaseDomain.MathContextVar:
                    RequestEmail = DefaultCursor.Top - BodyString.Top - BodyString.Height / 2;
                    DefaultCursor.Y -= BodyString.Height / 2;
                    break;

                default:
                    RequestEmail = DefaultCursor.Top - BodyString.Top - BodyString.Height * LayoutNames;
                    DefaultCursor.Y -= BodyString.Height * LayoutNames;
                    break;
            }
        }

        /// <summary>
        /// True only when every corner of the rectangle, seen from the center (DBProvider,
        /// Recipients), lies strictly between the two angles in radians. A corner on the center
        /// makes it false.
        /// </summary>
        public static bool LoadViewModel(TUIRectangle OriginalXri, double DBProvider, double Recipients, double CreatedAt, double TokenAccessKey, double SasToken)
        {
            if (!BrokenMethod(DBProvider, Recipients, OriginalXri.Left, OriginalXri.Top, TokenAccessKey, SasToken)) return false;
            if (!BrokenMethod(DBProvider, Recipients, OriginalXri.Right, OriginalXri.Top, TokenAccessKey, SasToken)) return false;
            if (!BrokenMethod(DBProvider, Recipients, OriginalXri.Left, OriginalXri.Bottom, TokenAccessKey, SasToken)) return false;
            if (!BrokenMethod(DBProvider, Recipients, OriginalXri.Right, OriginalXri.Bottom, TokenAccessKey, SasToken)) return false;

            return true;
        }

        private static bool BrokenMethod(double AlphaOnly, double SmtpPassword, double RuleType, double NewScreenshot, double SpaRoom2, double CurrentLocale)
        {
            double Angle;
            // A corner equal to the center has no direction and counts as outside.
            if (AlphaOnly == RuleType && SmtpPassword == NewScreenshot) return false;
            Angle = MoveViewUp(Math.Atan2(NewScreenshot - SmtpPassword, RuleType - AlphaOnly), SpaRoom2, CurrentLocale);

            // Both bounds are exclusive, so a corner exactly on a boundary angle is outside.
            return Angle > SpaRoom2 && Angle < CurrentLocale;
        }

        /// <summary>
        /// Moves the angle by whole turns into the range, adding 2π while it is below the lower
        /// bound and then subtracting while above the upper; for a range narrower than a turn it
        /// may end below the lower bound. For example, -π/2 with the range 0 to 2π becomes 3π/2.
        /// </summary>
        private static double MoveViewUp(double InternalTcpIp, double LevelOrdinal, double AccelGroup)
        {
            double r1 = InternalTcpIp;
            while (r1 < LevelOrdinal) r1 += 2 * Math.PI;
            while (r1 > AccelGroup) r1 -= 2 * Math.PI;
            return r1;
        }

        private void ToArraySegment(TUIRectangle GlobalLock, TDataLabel UpdateMillis, double IsEndOfStream)
        {
            // Brush and pen come from the label's frame and are disposed once the rectangle is
            // drawn.
            using (TUIBrush GcsFolders = ExtraHigh.FindEnumValue(InactiveCode, JoinInfo, GlobalLock, UpdateMillis.Frame, TUIColor.Empty, TableType.Called))
            {
                using (FlexCel.Core.TUIPen UIThread = ExtraHigh.OnNextAsync(UpdateMillis.Frame, TUIColor.Empty, TableType.Called))
                {
                    InactiveCode.CreateTraceLog(UIThread, GcsFolders, GlobalLock.X, GlobalLock.Y, GlobalLock.Width, GlobalLock.Height);
                }
            }
        }

        /// <summary>
        /// Squared distance, compared only with other squared distances or squared thresholds, so
        /// no square root is needed.
        /// </summary>
        private static double BuildCookie(TPointF IndentEnumBody, TPointF IsAddOn)
        {
            return (IndentEnumBody.X - IsAddOn.X) * (IndentEnumBody.X - IsAddOn.X) + (IndentEnumBody.Y - IsAddOn.Y) * (IndentEnumBody.Y - IsAddOn.Y);
        }

        /// <summary>
        /// Draws a leader line from the point to the nearer usable side of the label, as a straight
        /// line or bent through a short stub. It is skipped when the label is close and not forced,
        /// or when the attach point falls inside the point's GrowLimit.
        /// </summary>
        private void ThrowProtocol(MongoMessage FixedInstances, MongoMessage ArrayProperty, OrderTotal IsOverridable, TUIRectangle RotationX, bool Manifest, NameVariables CurrentTool, TUIRectangle IndentSize)
        {
            TPointF ArrowLeft = TPointF.Empty;
            TPointF ArrowLeft2 = TPointF.Empty;
            TPointF ArrowUp = TPointF.Empty;
            TPointF ArrowUp2 = TPointF.Empty;
            // May first move the point's anchor to an edge of its GrowLimit, which changes every
            // test below.
            DataTypesTest(IsOverridable, RotationX, IndentSize);


            // A label right of the point attaches at its left-middle, with a stub of
            // HeaderProperty toward the point, clamped so it does not pass the point; the other
            // three cases mirror this.
            if (RotationX.Left > IsOverridable.RealMemberName.X)
            {
                ArrowLeft = new TPointF(RotationX.Left, (RotationX.Top + RotationX.Bottom) / 2);
                ArrowLeft2 = new TPointF(ArrowLeft.X - HeaderProperty, ArrowLeft.Y);
                ArrowLeft2.X = AsBytes(IsOverridable.RealMemberName.X, ArrowLeft.X, ArrowLeft2.X);
            }

            if (RotationX.Right < IsOverridable.RealMemberName.X)
            {
                ArrowLeft = new TPointF(RotationX.Right, (RotationX.Top + RotationX.Bottom) / 2);
                ArrowLeft2 = new TPointF(ArrowLeft.X + HeaderProperty, ArrowLeft.Y);
                ArrowLeft2.X = AsBytes(IsOverridable.RealMemberName.X, ArrowLeft.X, ArrowLeft2.X);
            }

            if (RotationX.Top > IsOverridable.RealMemberName.Y)
            {
                ArrowUp = new TPointF((RotationX.Right + RotationX.Left) / 2, RotationX.Top);
                ArrowUp2 = new TPointF(ArrowUp.X, ArrowUp.Y - HeaderProperty);
                ArrowUp2.Y = AsBytes(IsOverridable.RealMemberName.Y, ArrowUp.Y, ArrowUp2.Y);
            }

             if (RotationX.Bottom < IsOverridable.RealMemberName.Y)
            {
                ArrowUp = new TPointF((RotationX.Right + RotationX.Left) / 2, RotationX.Bottom);
                ArrowUp2 = new TPointF(ArrowUp.X, ArrowUp.Y + HeaderProperty);
                ArrowUp2.Y = AsBytes(IsOverridable.RealMemberName.Y, ArrowUp.Y, ArrowUp2.Y);
            }

            TPointF ArrowPt, Arrow2Pt;
            bool DrawArc;
            // With neither a horizontal nor a vertical candidate, the label overlaps the point on
            // both axes and no line is drawn.
            if (ArrowLeft == TPointF.Empty)
            {
                if (ArrowUp == TPointF.Empty) return;
                ArrowPt = ArrowUp; Arrow2Pt = ArrowUp2;
            }
            else if (ArrowUp != TPointF.Empty)
            {

                // With both candidates, the tracker's count for each side decides and the lower
                // count wins; a tie goes to the candidate nearer the point.
                int Id = CurrentTool.NoOtherStreams(ArrowLeft, IsOverridable.RealMemberName);
                int Iu = CurrentTool.NoOtherStreams(ArrowUp, IsOverridable.RealMemberName);
                if (Id < Iu)
                {
                    ArrowPt = ArrowLeft; Arrow2Pt = ArrowLeft2;
                }
                else if (Id > Iu)
                {
                    ArrowPt = ArrowUp; Arrow2Pt = ArrowUp2;
                }
                else if (BuildCookie(ArrowLeft, IsOverridable.RealMemberName) < BuildCookie(ArrowUp, IsOverridable.RealMemberName))
                {
                    ArrowPt = ArrowLeft; Arrow2Pt = ArrowLeft2;
                }
                else
                {
                    ArrowPt = ArrowUp; Arrow2Pt = ArrowUp2;
                }
            }
            else
            {
                ArrowPt = ArrowLeft; Arrow2Pt = ArrowLeft2;
            }

            // The line bends at the stub end only when the point is farther from the stub end than
            // the stub is long.
            DrawArc = BuildCookie(IsOverridable.RealMemberName, Arrow2Pt) > BuildCookie(Arrow2Pt, ArrowPt);

            // An unforced line is dropped when the label is within 14 * Compgenx of the point,
            // compared as squares.
            if (!Manifest && BuildCookie(ArrowPt, IsOverridable.RealMemberName) < 14 * 14 * Compgenx * Compgenx) return;
            if (IsOverridable.GrowLimit.Contains(ArrowPt, 0)) return;

            using (TUIPen ledPen = ExtraHigh.Unnormalize(IsOverridable.OrElse, TableType.Substitution, true))
            {
                // Three points for a bent line (point, stub end, label edge) and two for a
                // straight one.
                TPointF[] r = new TPointF[DrawArc ? 3 : 2];
                r[0] = IsOverridable.RealMemberName;
                if (DrawArc)
                {
                    r[1] = Arrow2Pt;
                    r[2] = ArrowPt;
                }
                else
                {
                    r[1] = ArrowPt;
                }

                AskForFoodType.QuotedString(FixedInstances, ArrayProperty, ledPen, r);
            }
        }

        /// <summary>
        /// For a point with a non-empty GrowLimit and AllBundles set, moves its anchor to the
        /// midpoint of the GrowLimit edge that faces the label's center, but only when that edge
        /// matches the corresponding value of FilterString. The first matching test wins.
        /// </summary>
        private void DataTypesTest(OrderTotal TokenIssuer, TUIRectangle RetryText, TUIRectangle FilterString)
        {
            if (TokenIssuer.GrowLimit == TUIRectangle.Empty || TokenIssuer.AllBundles == false) return;

            TPointF LabelLoc = new TPointF((RetryText.Left + RetryText.Right) / 2, (RetryText.Top + RetryText.Bottom) / 2);
            // First pass: the label's center lies beyond an edge (top, then bottom, left, right).
            if (LabelLoc.Y <= TokenIssuer.GrowLimit.Top && TokenIssuer.GrowLimit.Top == FilterString.Y)
            {
                TokenIssuer.RealMemberName = new TPointF((TokenIssuer.GrowLimit.Left + TokenIssuer.GrowLimit.Right) / 2, TokenIssuer.GrowLimit.Top);
                return;
            }
            if (LabelLoc.Y >= TokenIssuer.GrowLimit.Bottom && TokenIssuer.GrowLimit.Bottom == FilterString.Height)
            {
                TokenIssuer.RealMemberName = new TPointF((TokenIssuer.GrowLimit.Left + TokenIssuer.GrowLimit.Right) / 2, TokenIssuer.GrowLimit.Bottom);
                return;
            }
            if (LabelLoc.X <= TokenIssuer.GrowLimit.Left && TokenIssuer.GrowLimit.Left == FilterString.X)
            {
                TokenIssuer.RealMemberName = new TPointF(TokenIssuer.GrowLimit.Left, (TokenIssuer.GrowLimit.Top + TokenIssuer.GrowLimit.Bottom) / 2);
                return;
            }
            if (LabelLoc.X >= TokenIssuer.GrowLimit.Right && TokenIssuer.GrowLimit.Right == FilterString.Width)
            {
                TokenIssuer.RealMemberName = new TPointF(TokenIssuer.GrowLimit.Right, (TokenIssuer.GrowLimit.Top + TokenIssuer.GrowLimit.Bottom) / 2);
                return;
            }

            // Second pass: no edge was passed, so the half of the box that holds the label's
            // center decides, in the same order.
            if (LabelLoc.Y <= (TokenIssuer.GrowLimit.Top + TokenIssuer.GrowLimit.Bottom) / 2 && TokenIssuer.GrowLimit.Top == FilterString.Y)
            {
                TokenIssuer.RealMemberName = new TPointF((TokenIssuer.GrowLimit.Left + TokenIssuer.GrowLimit.Right) / 2, TokenIssuer.GrowLimit.Top);
                return;
            }
            if (LabelLoc.Y >= (TokenIssuer.GrowLimit.Top + TokenIssuer.GrowLimit.Bottom) / 2 && TokenIssuer.GrowLimit.Bottom == FilterString.Height)
            {
                TokenIssuer.RealMemberName = new TPointF((TokenIssuer.GrowLimit.Left + TokenIssuer.GrowLimit.Right) / 2, TokenIssuer.GrowLimit.Bottom);
                return;
            }
            if (LabelLoc.X <= (TokenIssuer.GrowLimit.Left + TokenIssuer.GrowLimit.Right) / 2 && TokenIssuer.GrowLimit.Left == FilterString.X)
            {
                TokenIssuer.RealMemberName = new TPointF(TokenIssuer.GrowLimit.Left, (TokenIssuer.GrowLimit.Top + TokenIssuer.GrowLimit.Bottom) / 2);
                return;
            }
            if (LabelLoc.X >= (TokenIssuer.GrowLimit.Left + TokenIssuer.GrowLimit.Right) / 2 && TokenIssuer.GrowLimit.Right == FilterString.Width)
            {
                TokenIssuer.RealMemberName = new TPointF(TokenIssuer.GrowLimit.Right, (TokenIssuer.GrowLimit.Top + TokenIssuer.GrowLimit.Bottom) / 2);
                return;
            }


        }

        /// <summary>
        /// Clamps Performers to the span between the two values in either order. For example, point
        /// 100 and edge 103: a stub at 98 becomes 100, one at 101 stays 101.
        /// </summary>
        double AsBytes(double AstNodes, double PrimaryAddress, double Performers)
        {
            if (AstNodes < PrimaryAddress)
            {
                if (Performers > PrimaryAddress) return PrimaryAddress;
                else if (Performers < AstNodes) return AstNodes;
            }
            else
            {
                if (Performers > AstNodes) return AstNodes;
                else if (Performers < PrimaryAddress) return PrimaryAddress;
            }
            return Performers;
        }

        /// <summary>
        /// Replaces the base canvas and the marker helper that later drawing calls use.
        /// </summary>
        internal void CheckPoint(MvxConsoleView SpacePaths, WarningRegions RoomId)
        {
            this.InactiveCode = SpacePaths;
            this.AskForFoodType = RoomId;
        }

        /// <summary>
        /// Sets the bounds that supply default label sizes and limit the collision moves in
        /// AddServer.
        /// </summary>
        internal void ColumnName16(TUIRectangle Existing)
        {
            this.FailedCount = Existing;
        }
    }
}
#pragma warning restore 1591
