/*
 * Renders a rectangular block of cells from an `ExcelFile` into an image, measures the size of a
 * range or a printed page, and runs a two-pass layout over every range a workbook yields. It also
 * holds the text helpers those passes use to wrap, measure and draw rich strings. Each static
 * entry point builds a fresh `SecureModule` and calls `Replace7` before the work. It runs the work
 * inside try and calls `OnClose` in finally, so setup and teardown stay paired even on failure.
 * Instance fields such as `Overview`, `SegmentMatch` and `VersionField` are set before the helper
 * calls that read them. `ColorJob` splits text into lines using `PongMessage` to measure rich-text
 * pieces, and `Int32Enum` draws such pieces at a computed baseline.
 */
#region use

using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;
using System.Collections;

#endregion

namespace FlexCel.Render
{
    internal partial class SecureModule: SetHandler
    {
        /// <summary>
        /// Draws rows HttpBadGateway..ServiceCtor and columns IsConfigurable..ServiceClient into a
        /// new image and returns it. Cells are laid out left to right, then top to bottom, with a
        /// running rectangle, and an optional second pass draws over the finished cells.
        /// </summary>
        private TUIImage TestValidate(ExcelFile StartYear, int HttpBadGateway, int IsConfigurable, int ServiceCtor, int ServiceClient, bool IsByteArray, 
            double TextWrapping, TUISmoothingMode Declaration, TUIInterpolationMode ColorReference, bool ResolvedLinkTo, bool IsRetargetable, bool INCREASING, FormatChunk ImportsClauses)
        {
            // The workbook is stored on the instance because the helper calls below, including the
            // `GridLinesColor` conversion, read `Overview`.
            Overview = StartYear;

            TXlsCellRange Sheet = new TXlsCellRange(HttpBadGateway, IsConfigurable, ServiceCtor, ServiceClient);
            // The range is prepared as index 0 of a set of 1, the same index/count pattern that
            // `TryGetArity` uses for each of its ranges.
            ReadBytes(Sheet, 0, 1);
            OnCollapsing(Sheet, 0);

            // Print and display options are copied into instance fields before any drawing starts,
            // so every cell sees the same settings.
            DwFlags = StartYear.PrintGridLines;
            TestModel = ItemIndex.PrintBlackAndWhite;
            TheArguments = ItemIndex.SheetIsRightToLeft;
            GoodbyeMessage = StartYear.ShowFormulaText;
            CompilePathVar = StartYear.GridLinesColor.ToColor(Overview, Colors.LightGray);

            // The size is the sum of column widths and row heights over the range. The end
            // arguments are last+1, which makes them exclusive bounds; for example, columns 2..4
            // pass 2 and 5.
            TUIRectangle ResourceId = checked(new TUIRectangle(0, 0, GetSourceRange(IsConfigurable, ServiceClient + 1), ToUInt16(HttpBadGateway, ServiceCtor + 1)));

            // Converts the logical size to pixels by scaling with TextWrapping / PixDock. A width
            // of 720 with TextWrapping equal to PixDock gives 720 pixels, and twice PixDock gives
            // 1440. `checked` turns an overflow into an exception.
            int ClaimType1 = checked((int)Math.Round(ResourceId.Width * TextWrapping / PixDock));
            int MarshalType = checked((int)Math.Round(ResourceId.Height * TextWrapping / PixDock));

            // A white background is used only when IsByteArray is set and IsRetargetable is not;
            // otherwise the colour is empty.
            TUIColor ByteSequence = IsByteArray && !IsRetargetable ? Colors.White : TUIColor.Empty;

            // The creator is disposed when the using block ends, which happens after `UnlockImage`
            // has produced the returned image.
            using (TUIGraphicsCreator BaseDate = TUIGraphicsCreator.Create(TextWrapping, Declaration, ResolvedLinkTo, 
                ColorReference, ByteSequence, ClaimType1, MarshalType))
            {
                EntryGoto = BaseDate.GetCanvas();
                // `CreateSFormat` is paired with `DestroySFormat` in the outer finally, so the
                // canvas format is released even if drawing throws.
                EntryGoto.CreateSFormat();
                try
                {
                    // One unit larger than the content size in each direction, so the far edge at
                    // Width/Height still falls inside the area passed to `LineString`.
                    TUIRectangle Category = new TUIRectangle(0, 0, ResourceId.Width + 1, ResourceId.Height + 1);
                    // `TestValue` is balanced by `Test3x1` in the inner finally.
                    MacroRecorder.TestValue(Sheet);
                    try
                    {
                        TUIRectangle ControlWidth = new TUIRectangle(0, 0, 0, 0);
                        if (IsByteArray)
                        {
                            // Smoothing is switched off only while `LineString` draws. The finally
                            // restores the caller's mode even if drawing fails, so later cell
                            // drawing uses it.
                            BaseDate.SmoothingMode = TUISmoothingMode.None;
                            try
                            {
                                LineString(Sheet, Category);
                            }
                            finally
                            {
                                BaseDate.SmoothingMode = Declaration;
                            }
                        }

                        SetRemove Configure = new SetRemove();

                        // Y advances by each drawn row's height, and X resets to 0 at the start of
                        // each row.
                        for (int FileCount = HttpBadGateway; FileCount <= ServiceCtor; FileCount = checked(FileCount + 1))
                        {
                            // Zero-height rows are skipped before Y moves, so they take no space
                            // in the image.
                            if (ItemIndex.GetRowHeight(FileCount, true) == 0) continue;
                            ControlWidth.Height = GetFieldsImpl(FileCount);

                            for (int IsVisibleColumn = IsConfigurable; IsVisibleColumn <= ServiceClient; IsVisibleColumn = checked(IsVisibleColumn + 1))
                            {
                                ControlWidth.Width = ForceAbort(IsVisibleColumn);
                                // A cell is drawn unless `MoveToRVA` returns true for it, but X
                                // still advances by the column width either way, so following
                                // cells keep their positions.
                                if (!MoveToRVA(FileCount, IsVisibleColumn))
                                    AssertMany(IsVisibleColumn, FileCount, IsVisibleColumn, FileCount, ControlWidth, ResourceId, Configure, true, false, OAuthPrincipal.Emit2Data, ImportsClauses);
                                ControlWidth.X += ControlWidth.Width;
                            }
                            ControlWidth.X = 0;
                            ControlWidth.Y += ControlWidth.Height;
                        }

                        // The optional pass runs only after all cells are drawn. The clip is reset
                        // first so this pass is not limited to the last clip set. `FakeContacts`
                        // is then called with false and then true, which fixes their drawing
                        // order.
                        if (INCREASING)
                        {
                            EntryGoto.ResetClip();
                            double PosStart, HeaderFooterHeight;
                            TestSQLite10(Sheet, ResourceId, Configure, out PosStart, out HeaderFooterHeight, false);

                            IntParser Meta = new IntParser(ItemIndex, EntryGoto, MinDateTime, SegmentMatch, THidePrintObjects.None, WebRootUrl, TheInt2, this, ResourceId, TrimToByte);
                            FakeContacts(Sheet, ResourceId, Meta, false);
                            FakeContacts(Sheet, ResourceId, Meta, true);
                        }
                    }
                    finally
                    {
                        MacroRecorder.Test3x1();
                    }
                }
                finally
                {
                    EntryGoto.DestroySFormat();
                }

                // The image is taken out while the creator is still alive; the using block
                // disposes the creator afterwards.
                return BaseDate.UnlockImage();
            }
        }

        /// <summary>
        /// Public wrapper for `TestValidate`. PropertyA goes to `SegmentMatch` before `Replace7`.
        /// The remaining arguments map in order: LastChangeDate to IsByteArray, LuisActionType to
        /// the pixel scale, IpAddress/IsCool to smoothing and interpolation, MinLength to
        /// ResolvedLinkTo, SelectedText to IsRetargetable and DaysFormat to INCREASING.
        /// </summary>
        public static TUIImage ToInputAsync(ExcelFile TimeDelta, int NameKey, int DefaultModel, int BreakAfter, int LoginLabel, bool LastChangeDate, double LuisActionType, TUISmoothingMode IpAddress, TUIInterpolationMode IsCool, bool MinLength, double PropertyA, bool SelectedText, bool DaysFormat)
        {
            SecureModule SecureWrapper = new SecureModule();
            SecureWrapper.SegmentMatch = PropertyA;
            SecureWrapper.Replace7();
            try
            {
                return SecureWrapper.TestValidate(TimeDelta, NameKey, DefaultModel, BreakAfter, LoginLabel, LastChangeDate, LuisActionType, IpAddress, IsCool, MinLength, SelectedText, DaysFormat, FormatChunk.BoxedFalse);
            }
            finally
            {
                SecureWrapper.OnClose();
            }
        }

        /// <summary>
        /// Returns the size of the first range that `IntroCard` derives from the given cells,
        /// optionally including page margins. It follows the same preparation steps as the paging
        /// code but does no drawing.
        /// </summary>
        public static TUIRectangle TestVerbose(ExcelFile BoolNull, int TypeResolver, int InstanceCache, int FormattedPhone, int IsRequired, bool AutoSort)
        {
            SecureModule SecureWrapper = new SecureModule();
            using (InsightWindow InSightWindow = new InsightWindow())
            {
                // `IfPost` receives a path owned by the `InsightWindow`, which stays valid only
                // inside this using block.
                SecureWrapper.IfPost(InSightWindow.LocalPath);
                SecureWrapper.Overview = BoolNull;
                SecureWrapper.Replace7();
                try
                {
                    TXlsCellRange Errors = new TXlsCellRange(TypeResolver, InstanceCache, FormattedPhone, IsRequired);

                    // Only the first range returned is measured; any others are ignored.
                    TXlsCellRange Sheet = SecureWrapper.IntroCard(Errors)[0];
                    SecureWrapper.ReadBytes(Sheet, 0, 1);
                    SecureWrapper.OnCollapsing(Sheet, 0);
                    PageRange Back = SecureWrapper.SetWithBuffer(Sheet);

                    // Paper size, swapped for landscape, is the page area used by `HasValidClaims`
                    // and `TestUtf8`.
                    TUIRectangle SourceClip = GetFileContent(BoolNull);        
                    TUIRectangle First = SecureWrapper.HasValidClaims(SourceClip);
                    SecureWrapper.TestUtf8(Sheet, SourceClip, First, Back);

                    double PageWidth = 0;
                    double PageHeight = 0;
                    if (AutoSort)
                    {
                        TXlsMargins Margins = BoolNull.GetPrintMargins();
                        // With AutoSort set, left+right and top+bottom margins are converted with
                        // PixDock and added to the width and height. Otherwise the extra stays 0.
                        PageWidth = (Margins.Left + Margins.Right) * PixDock;
                        PageHeight = (Margins.Top + Margins.Bottom) * PixDock;
                    };

                    // Width is margins plus column widths Left..Right, and height is margins plus
                    // row heights Top..Bottom. Both end arguments are last+1.
                    return checked(new TUIRectangle(0, 0, PageWidth + SecureWrapper.GetSourceRange(Sheet.Left, Sheet.Right + 1), PageHeight + SecureWrapper.ToUInt16(Sheet.Top, Sheet.Bottom + 1)));
                }
                finally
                {
                    SecureWrapper.OnClose();
                }
            }
        }

        /// <summary>
        /// Lays out every range `IntroCard` returns in two passes. The first pass prepares each
        /// range and finds the smallest `SegmentMatch` among them. The second pass calls `GetBlob`
        /// for each range with that single shared value.
        /// </summary>
        internal static void TryGetArity(ExcelFile AutoScroll, int SharedSet, TUIRectangle DataSubtype, TUIRectangle FormId, int TildeToken)
        {
            SecureModule SecureWrapper = new SecureModule();
            using (InsightWindow InSightWindow = new InsightWindow())
            {
                SecureWrapper.IfPost(InSightWindow.LocalPath);
                SecureWrapper.Overview = AutoScroll;
                SecureWrapper.Replace7();
                try
                {
                    // A range of all -1 values is passed in, and every range that comes back is
                    // processed.
                    TXlsCellRange[] SheetRange = SecureWrapper.IntroCard(new TXlsCellRange(-1, -1, -1, -1));

                    // An empty or negative page rectangle falls back to the workbook's paper size.
                    // An empty FormId then falls back to that page rectangle.
                    if (DataSubtype.Width <= 0 || DataSubtype.Height <= 0)
                        DataSubtype = GetFileContent(AutoScroll);

                    if (FormId.Width <= 0 || FormId.Height <= 0)
                        FormId = DataSubtype;

                    int FileIndex = 0;
                    // -1 means "no value yet". The first range always replaces it, and later
                    // ranges replace it only with a smaller `SegmentMatch`.
                    double ImageFile = -1;
                    foreach (TXlsCellRange Sheet in SheetRange)
                    {
                        PageRange Back = SecureWrapper.SetWithBuffer(Sheet);
                        // `VersionField` is set for each range before `ReadBytes` and
                        // `OnCollapsing`, which run with the range's index and the total count.
                        SecureWrapper.VersionField = FormId;
                        SecureWrapper.ReadBytes(Sheet, FileIndex, SheetRange.Length);

                        SecureWrapper.OnCollapsing(Sheet, FileIndex);
                        TUIRectangle First = SecureWrapper.HasValidClaims(DataSubtype);
                        SecureWrapper.SetHeight();
                        SecureWrapper.TestUtf8(Sheet, DataSubtype, First, Back);
                        if (ImageFile < 0 || SecureWrapper.SegmentMatch < ImageFile)
                            ImageFile = SecureWrapper.SegmentMatch;

                        FileIndex = checked(FileIndex + 1);
                    }
                    // Still negative here if no ranges came back or every `SegmentMatch` was
                    // negative, and the layout stops with an internal error.
                    if (ImageFile < 0)
                        FlxMessages.ThrowException(FlxErr.ErrInternal); // something went really wrong.

                    // The index restarts so the second pass gives each range the same index/count
                    // it had in the first pass.
                    FileIndex = 0;
                    foreach (TXlsCellRange Sheet in SheetRange)
                    {
                        SecureWrapper.GetBlob(SharedSet, DataSubtype, FormId, TildeToken, Sheet, FileIndex, SheetRange.Length, ImageFile);
                        FileIndex = checked(FileIndex + 1);
                    }
                    return;
                }
                finally
                {
                    SecureWrapper.OnClose();
                }
            }
        }

        /// <summary>
        /// Returns the paper as a rectangle at the origin. In landscape, width and height are
        /// swapped, so 8.5 by 11 becomes 11 by 8.5.
        /// </summary>
        internal static TUIRectangle GetFileContent(ExcelFile Forename)
        {
            TPaperDimensions PaperSize = Forename.PrintPaperDimensions;
            if (Forename.PrintLandscape)
            {
                double t = PaperSize.Width;
                PaperSize.Width = PaperSize.Height;
                PaperSize.Height = t;
            }

            return new TUIRectangle(0, 0, PaperSize.Width, PaperSize.Height);
        }

        /// <summary>
        /// `MemberwiseClone` makes a shallow copy: value fields are duplicated, but reference-typed
        /// fields point to the same objects as the original.
        /// </summary>
        internal SecureModule CompareNew()
        {
            return (SecureModule)MemberwiseClone();
        }
    }

    /// <summary>
    /// Holds two start bounds (`FleurCursor`, `TargetSize`) and two end bounds (`Lambda`,
    /// `SystemClass`). From these it computes how many items of a range fall before a limit.
    /// </summary>
    internal class PageRange
    {
        internal int FleurCursor;
        internal int Lambda;
        internal int TargetSize;
        internal int SystemClass;

        internal PageRange(int SomeInt, int AsInt32, int DefaultCursor, int ClientUsername)
        {
            FleurCursor = SomeInt;
            Lambda = AsInt32;
            TargetSize = DefaultCursor;
            SystemClass = ClientUsername;
        }

        /// <summary>
        /// Last usable index below the limit: the smaller of `Lambda` and limit-1.
        /// </summary>
        internal int IncludeModule(int InputDateTime)
        {
            return Math.Min(Lambda, checked(InputDateTime - 1));
        }

        internal int AddEvents(int ImageFormats)
        {
            return Math.Min(SystemClass, checked(ImageFormats - 1));
        }

        /// <summary>
        /// Inclusive count from `FleurCursor` up to `IncludeModule`'s result, or 0 when that result
        /// is below the start. With `FleurCursor`=3, `Lambda`=10 and argument 6: t=5, so it returns
        /// 3.
        /// </summary>
        internal int GetAliasOrName(int IsFromFile)
        {
            int t = IncludeModule(IsFromFile);
            if (t < FleurCursor) return 0;
            return checked(t - FleurCursor + 1);
        }

        /// <summary>
        /// Same counting as `GetAliasOrName`, but over `TargetSize`..`SystemClass`.
        /// </summary>
        internal int CreateHost(int FieldType)
        {
            int t = AddEvents(FieldType);
            if (t < TargetSize) return 0;
            return checked(t - TargetSize + 1);
        }
    }

    /// <summary>
    /// Orders cell ranges. When built with true, it sorts by Left and then Top; otherwise by Top
    /// and then Left.
    /// </summary>
    internal class ExtendedJob : IComparer<TXlsCellRange>
    {
        readonly bool ForwardRef;

        public ExtendedJob(bool ListTypeIds)
        {
            ForwardRef = ListTypeIds;
        }

        #region IComparer<TXlsCellRange> Members

        /// <summary>
        /// A null sorts before any range, and two nulls compare equal.
        /// </summary>
        public int Compare(TXlsCellRange ADateTime, TXlsCellRange IsGuid)
        {
            if (ADateTime == null)
            {
                if (IsGuid == null) return 0;
                return -1;
            }
            if (IsGuid == null) return 1;

            int t;
            if (ForwardRef)
            {
                t = ADateTime.Left.CompareTo(IsGuid.Left);
                if (t != 0) return t;
            }
            t = ADateTime.Top.CompareTo(IsGuid.Top);
            if (t != 0) return t;

            // In the Top-first order this breaks ties on Left. In the Left-first order Left is
            // already equal here, so it returns 0.
            return ADateTime.Left.CompareTo(IsGuid.Left);
        }

        #endregion
    }

    /// <summary>
    /// Pairs a cell range with a rectangle.
    /// </summary>
    internal class SubDest2
    {
        internal TUIRectangle CUShort;
        internal TXlsCellRange Compact;

        public SubDest2(TXlsCellRange CurrentResult, TUIRectangle RecreateState)
        {
            CUShort = RecreateState;
            Compact = CurrentResult;
        }
    }

    /// <summary>
    /// Accumulates the size of a rich string as pieces are reported through `TypeForward3`. Widths
    /// are summed, the tallest height is kept, and the largest descent is tracked.
    /// </summary>
    internal class PongMessage : Exceptions
    {
        readonly TTextAndUnicodeInfo HeapList;
        readonly IFlxGraphics ErrorCodeQuery;
        readonly TUIFont Owner;
        readonly UdtSym SpinInHigh;

        /// <summary>
        /// Running totals. `ClassToken` and `AnchorTree` come from the constructor; the others
        /// start at 0. So `NoAttendees` never drops below 0 and `FieldMap` never rises above 0.
        /// </summary>
        private double ClassToken;
        private double AnchorTree;
        private double SharedKeyLite;
        private double MarkerBrush;
        private double NoAttendees;
        private double FieldMap;

        #region Ctor
        public PongMessage(TTextAndUnicodeInfo AstNodes, IFlxGraphics MaxServerCount, TUIFont BadExtension, UdtSym BreakBefore, double CastTypeToken, double Details)
        {
            HeapList = AstNodes;
            ErrorCodeQuery = MaxServerCount;
            Owner = BadExtension;
            SpinInHigh = BreakBefore;
            ClassToken = CastTypeToken;
            AnchorTree = Details;
        }

        #endregion


        /// <summary>
        /// A piece with no font is measured in the base font. A piece with a font is measured in a
        /// scaled copy, and its height is reduced by `FieldMap` before it competes for the line
        /// height.
        /// </summary>
        public void TypeForward3(string SubtypeId, TFlxFont FontSize)
        {
            TTextAndUnicodeInfo CastNode = new TTextAndUnicodeInfo((TRichString)SubtypeId, HeapList.DefinedReadingOrder());

            if (FontSize == null)
            {
                // A null font adds the width and raises the height only. Descent and the
                // `FieldMap`/`NoAttendees` extremes are left unchanged.
                TUISize PageSizeInfoEmbedded = ErrorCodeQuery.MeasureStringEmptyHasHeight(CastNode, Owner, null);   //Text without length limit.
                SharedKeyLite += PageSizeInfoEmbedded.Width;
                MarkerBrush = Math.Max(MarkerBrush, PageSizeInfoEmbedded.Height);
                return;
            }

            SQLite3 Comparer = new SQLite3(FontSize.Style);
            // The font is rescaled by `AnchorTree` times the style's `RpAssociations` factor, and
            // that scaled font is used for all three measurements below.
            TUIFont Scale = SpinInHigh.GetPageDetails(FontSize, AnchorTree * Comparer.RpAssociations);
            InDevelopment(ErrorCodeQuery, ref NoAttendees, ref FieldMap, ref Comparer, Scale);
            TUISize PageSizeInfoEmbedded1 = ErrorCodeQuery.MeasureStringEmptyHasHeight(CastNode, Scale, null);   //Text without length limit.

            SharedKeyLite += PageSizeInfoEmbedded1.Width;
            MarkerBrush = Math.Max(MarkerBrush, PageSizeInfoEmbedded1.Height - FieldMap);
            // The largest descent-plus-offset seen so far, returned by `CompleteAsync`.
            ClassToken = Math.Max(ClassToken, ErrorCodeQuery.FontDescent(Scale) + Comparer.FindNextTool(ErrorCodeQuery, Scale));
        }

        /// <summary>
        /// Widens the running interval: `EventId` becomes the largest and `NewRangeStart` the
        /// smallest value of `FindNextTool` seen.
        /// </summary>
        private static void InDevelopment(IFlxGraphics CurrentVersion, ref double EventId, ref double NewRangeStart, ref SQLite3 CounterHelp, TUIFont VisualLine)
        {
            double CurrentTool = CounterHelp.FindNextTool(CurrentVersion, VisualLine);
            if (CurrentTool > EventId)
                EventId = CurrentTool;

            if (CurrentTool < NewRangeStart)
                NewRangeStart = CurrentTool;
        }

        /// <summary>
        /// The total width of all pieces, and the tallest piece plus the largest positive offset.
        /// </summary>
        public TUISize IsInline()
        {
            return new TUISize(SharedKeyLite, MarkerBrush + NoAttendees);
        }

        public double CompleteAsync()
        {
            return ClassToken;
        }
    }

    /// <summary>
    /// Text wrapping helpers. They find how many characters fit a width, split text into lines at
    /// spaces, hyphens and newlines, and measure each line.
    /// </summary>
    internal static class ColorJob
    {
        /// <summary>
        /// Adjusts AutoPostBack, the character count starting at Combiner, so the measured text
        /// fits RankCode. If the text already fits, the count is left unchanged.
        /// </summary>
        internal static void GetSecretKey(IFlxGraphics PrimaryKeySql, UdtSym RangeStart, double FileSummaries, TTextAndUnicodeInfo BlendMode, 
            TUIFont IsWrapper, double RankCode, int Combiner, ref int AutoPostBack)
        {
            double CurrentTool;
            TUISize LocalPath = IsCandidate(PrimaryKeySql, RangeStart, FileSummaries, IsWrapper, BlendMode.Substring(Combiner, AutoPostBack), out CurrentTool);
            if (LocalPath.Width > RankCode)
            {
                // First guess is proportional to the overflow, and it is never below 1. If 40
                // characters measure 200 and the limit is 100, the guess is round(40*100/200) =
                // 20.
                AutoPostBack = Math.Max(checked((int)Math.Round(AutoPostBack * RankCode / LocalPath.Width)), 1);
                InsertedNode.ToRgbColor(BlendMode.Text.Value, Combiner, ref AutoPostBack);

                LocalPath = IsCandidate(PrimaryKeySql, RangeStart, FileSummaries, IsWrapper, BlendMode.Substring(Combiner, AutoPostBack), out CurrentTool);
                if (LocalPath.Width > RankCode)
                {
                    // If the guess is still too wide, it shrinks one character at a time, stopping
                    // at 1 even if that single character does not fit.
                    while (AutoPostBack > 1 && LocalPath.Width > RankCode)
                    {
                        AutoPostBack = checked(AutoPostBack - 1);
                        InsertedNode.PeekTriggers(BlendMode.Text.Value, Combiner, ref AutoPostBack);

                        LocalPath = IsCandidate(PrimaryKeySql, RangeStart, FileSummaries, IsWrapper, BlendMode.Substring(Combiner, AutoPostBack), out CurrentTool);
                    }
                }
                else
                {
                    // If the guess fits, it grows one character at a time and keeps only counts
                    // that still measure narrower than RankCode.
                    while (LocalPath.Width < RankCode)
                    {
                        int e = checked(AutoPostBack + 1);
                        InsertedNode.ToRgbColor(BlendMode.Text.Value, Combiner, ref e);

                        LocalPath = IsCandidate(PrimaryKeySql, RangeStart, FileSummaries, IsWrapper, BlendMode.Substring(Combiner, e), out CurrentTool);
                        if (LocalPath.Width < RankCode)
                            AutoPostBack = e;
                        else
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Breaks Sender into lines no wider than LoginValidator. It fills Cuisine with one entry
        /// per line and UseXmlEncoding with each line's descent value. HasChanged becomes the
        /// widest line by the sum of line heights.
        /// </summary>
        internal static void IsFromAssembly(IFlxGraphics HasWidget, UdtSym TaskQueue, double TestDatabase, TTextAndUnicodeInfo Sender, 
            TUIFont Phones, double LoginValidator,
            EnumerableShim Cuisine, out TUISize HasChanged, bool SeatInfoId, Publicize UseXmlEncoding, TAdaptativeFormats ByteArray)
        {
            Cuisine.Clear();
            UseXmlEncoding.Clear();
            int ImageSizeX = 0;
            int CharStart = 0;
            string Z = Sender.Text.Value;

            HasChanged = new TUISize(0, 0);
            // A width of zero or less, or empty text, leaves both lists empty and the size at 0 by
            // 0.
            if (LoginValidator <= 0 || Z.Length == 0) return;

            while (CharStart < Z.Length)
            {
                // ImageName is the length of the current segment, up to the next '\n' or the end
                // of the text.
                int NewLinePos = Z.IndexOf('\n', CharStart);
                int ImageName = checked(Z.Length - CharStart);
                if (NewLinePos >= 0)
                    ImageName = checked(NewLinePos - CharStart);

                // With SeatInfoId set, each line holds a single character, as adjusted by
                // `ToRgbColor`, regardless of width.
                if (SeatInfoId)
                {
                    ImageSizeX = 1;
                    InsertedNode.ToRgbColor(Z, CharStart, ref ImageSizeX);
                }
                else
                {
                    ImageSizeX = ImageName;

                    // The fitted count is forced to at least one character so the loop always
                    // advances, even when nothing fits.
                    GetSecretKey(HasWidget, TaskQueue, TestDatabase, Sender, Phones, LoginValidator, CharStart, ref ImageSizeX);

                    if (ImageSizeX <= 0)
                        ImageSizeX = 1; //at least 1 char;
                    InsertedNode.ToRgbColor(Z, CharStart, ref ImageSizeX);
                    int ImageSizeDown = ImageSizeX;

                    // cs is the length of one character as adjusted by `ToRgbColor`, and it is the
                    // lower limit when searching back for a break.
                    int cs = 1;
                    InsertedNode.ToRgbColor(Z, CharStart, ref cs);

                    // When the fit stops inside the segment on a non-space, it searches back for a
                    // space or hyphen and breaks there. If none is found, it keeps the hard cut.
                    // It then takes break characters forward, but not past the fitted count.
                    if (ImageSizeX < ImageName && ImageSizeX > 0) //try to break at a WordChar;
                    {
                        int i = ImageSizeX;
                        if (!IsFromClaims(Z[checked(CharStart + i)]))
                        {
                            while (i >= cs)
                            {
                                i = checked(i - 1);
                                if (IsConfigurable(Z[checked(CharStart + i)]))
                                {
                                    ImageSizeX = i;
                                    break;
                                }
                            }
                        }

                        while (ImageSizeX < ImageSizeDown && IsConfigurable(Z[checked(CharStart + ImageSizeX)]))
                        {
                            ImageSizeX = checked(ImageSizeX + 1);
                        }
                    }

                    // Trailing whitespace is always pulled onto the current line, even beyond the
                    // width, so the next line does not start with spaces.
                    while (ImageSizeX < ImageName && IsFromClaims(Z[checked(CharStart + ImageSizeX)]))
                    {
                        ImageSizeX = checked(ImageSizeX + 1);
                    }
                }

                // Len never runs past the segment, so the newline itself is not part of the line
                // text.
                int Len = Math.Min(ImageName, ImageSizeX);
                Cuisine.Add(new UsingNamespace(Sender.Substring(CharStart, Len), true, 0, 0, TAdaptativeFormats.CreateFolding(ByteArray, CharStart, Len)));
                // Raised when a line ends on a non-whitespace character and more text follows that
                // is not a newline, meaning a word or hyphenated run was split.
                if (checked(CharStart + Len - 1 >= 0 && CharStart + Len < Sender.Length && !IsFromClaims(Z[CharStart + Len - 1]) && (Z[CharStart + Len] != '\n'))) //Hyphenate
                    Cuisine.Alignment3 = true;
                // A line ended by '\n' is marked false, and so is the last line of the text. The
                // newline is stepped over here unless it is the final character or the line starts
                // with '\n'.
                if (checked(CharStart + ImageSizeX < Z.Length && Z[CharStart + ImageSizeX] == '\n'))
                {
                    Cuisine[checked(Cuisine.Count - 1)].FINALLY = false;
                    // An empty segment (CharStart on '\n') is not skipped here. Its forced count
                    // of 1 consumes the '\n' and it produces an empty line. A newline as the final
                    // character likewise yields a trailing empty line.
                    if (checked(CharStart + ImageSizeX < Z.Length - 1 && Z[CharStart] != '\n'))
                        CharStart = checked(CharStart + 1); //skip the \n
                }

                if (checked(ImageSizeX + CharStart) >= Z.Length)
                    Cuisine[checked(Cuisine.Count - 1)].FINALLY = false;

                CharStart = checked(CharStart + ImageSizeX);
                
                double EmptyWidth = 0;
                TTextAndUnicodeInfo IeRange = Cuisine[checked(Cuisine.Count - 1)].AlphaBlending;
                // Measures the line just added; EmptyWidth receives its descent value.
                TUISize iSize = IsCandidate(HasWidget, TaskQueue, TestDatabase, Phones, IeRange, out EmptyWidth);
                
                // An empty line measures zero height, so the height of `TTextAndUnicodeInfo.M` is
                // used instead, and blank lines still take vertical space.
                if (iSize.Height == 0)
                {
                    double MapBean;
                    iSize.Height = IsCandidate(HasWidget, TaskQueue, TestDatabase, Phones, TTextAndUnicodeInfo.M, out MapBean).Height;
                }
                
                TUISize mSize = iSize;
                // A line ending in a space stores the width of its right-trimmed text, while its
                // height and the overall width use the untrimmed measurement.
                if (IeRange != null && IeRange.Length > 0 && IeRange.ToString()[checked(IeRange.Length - 1)] == ' ')
                {
                    double RnCode;
                    mSize = IsCandidate(HasWidget, TaskQueue, TestDatabase, Phones, IeRange.RightTrim(), out RnCode);
                }

                Cuisine[checked(Cuisine.Count - 1)].TabPage2 = mSize.Width;

                Cuisine[checked(Cuisine.Count - 1)].Instance = iSize.Height;

                UseXmlEncoding.Add(EmptyWidth);
                if (HasChanged.Width < iSize.Width)
                    HasChanged.Width = iSize.Width;
                HasChanged.Height += iSize.Height;
            }
        }


        /// <summary>
        /// True for a tab, space, hyphen or one of the listed Unicode space and zero-width
        /// characters: the places where a line may be broken.
        /// </summary>
        static private bool IsConfigurable(char Pathname)
        {
            switch (Pathname)
            {
                case '\u2000':
                case '\u2001':
                case '\u2002':
                case '\u2003':
                case '\u2004':
                case '\u2005':
                case '\u2006':
                case '\u2008':
                case '\u2009':
                case '\u200A':
                case '\u200B':
                case '\u200C':
                case '\u200D':
                case '\u1680':
                case '\u205F':
                case '\u3000':
                case '\u180E':
                case '\t':
                case '-':
                case ' ':
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The same set as `IsConfigurable` without the hyphen. It is used to decide what counts as
        /// whitespace to skip or carry at a line end.
        /// </summary>
        static private bool IsFromClaims(char ReadOutEvents)
        {
            switch (ReadOutEvents)
            {
                case '\u2000':
                case '\u2001':
                case '\u2002':
                case '\u2003':
                case '\u2004':
                case '\u2005':
                case '\u2006':
                case '\u2008':
                case '\u2009':
                case '\u200A':
                case '\u200B':
                case '\u200C':
                case '\u200D':
                case '\u1680':
                case '\u205F':
                case '\u3000':
                case '\u180E':
                case '\t':
                case ' ':
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Measures a rich string by feeding it to a `PongMessage`. CurrentTool receives the
        /// largest descent-plus-offset.
        /// </summary>
        internal static TUISize IsCandidate(IFlxGraphics CacheDiscovery, UdtSym AsLocalTime, double JobGroup, TUIFont KbAnswer, 
            TTextAndUnicodeInfo Nested, out double CurrentTool)
        {
            double FirstBase = CacheDiscovery.FontDescent(KbAnswer);
            // Text with no formatting runs is measured in one call in the base font, and the base
            // font's descent is returned.
            if (Nested.Text.RTFRunCount == 0)
            {
                CurrentTool = FirstBase;
                return CacheDiscovery.MeasureStringEmptyHasHeight(Nested, KbAnswer, null);
            }
            // When the first run starts at character 0, no text is drawn in the base font, so its
            // descent does not count.
            if (Nested.Text.RTFRun(0).FirstChar == 0) FirstBase = 0;

            PongMessage CharCodeQuery = new PongMessage(Nested, CacheDiscovery, KbAnswer, AsLocalTime, FirstBase, JobGroup);
            Nested.UnicodeBreak(true, CharCodeQuery);


            CurrentTool = CharCodeQuery.CompleteAsync();
            return CharCodeQuery.IsInline();
        }

    }

    /// <summary>
    /// Draws pieces of a rich string handed to `TypeForward3`. Pieces share one position field and
    /// a baseline computed from fixed offsets and the font's descent.
    /// </summary>
    internal class Int32Enum : Exceptions
    {
        readonly ExcelFile NoRequest;
        readonly IFlxGraphics FdPinvokeImpl;
        readonly UdtSym ServerProxy;
        private double TransPixel200;
        readonly TUITextDecoration BundlePath;
        private double OtherEntries;
        readonly double Nearest;
        readonly double QuoteArray;
        private double Rotate180;
        readonly TTextAndUnicodeInfo ButtonAuto;
        readonly double ColonSeparator;
        private double CallFilters;
        readonly TUIFont ClientJoin;
        readonly TUIBrush EagerMapTypes;
        readonly Func<TExcelColor, TUIColor> CloseInput;

        public Int32Enum(ExcelFile ResponseCodec, IFlxGraphics CallLocation, UdtSym OpCounters, double IsConstructor, 
            TUITextDecoration QuitMenuItem, double Mention, double BuildLogger, double ExtentHeight, 
            double OtherValue, TTextAndUnicodeInfo FontWeight, double AnyChar, double FireInstanceId, 
            TUIFont IsDelegate, TUIBrush XrdsUrl, 
            Func<TExcelColor, TUIColor> TextForeground)
        {
            NoRequest = ResponseCodec;
            FdPinvokeImpl = CallLocation;
            ServerProxy = OpCounters;
            TransPixel200 = IsConstructor;
            BundlePath = QuitMenuItem;
            OtherEntries = Mention;
            Nearest = BuildLogger;
            QuoteArray = ExtentHeight;
            Rotate180 = OtherValue;
            ButtonAuto = FontWeight;
            ColonSeparator = AnyChar;
            CallFilters = FireInstanceId;
            ClientJoin = IsDelegate;
            EagerMapTypes = XrdsUrl;
            CloseInput = TextForeground;
        }

        /// <summary>
        /// A null font draws with the base font, decoration and brush. Any other font draws with
        /// its own scaled font, decoration and colour.
        /// </summary>
        public void TypeForward3(string ImageLoader, TFlxFont Metrics)
        {
            TTextAndUnicodeInfo piece = new TTextAndUnicodeInfo((TRichString)ImageLoader, ButtonAuto.DefinedReadingOrder());

            if (Metrics == null)
            {
                // `OtherEntries` is passed by reference, so whatever value it holds after this
                // call carries into the next piece.
                FdPinvokeImpl.DrawString(piece, ClientJoin, BundlePath, EagerMapTypes, 
                    ref OtherEntries, 
                    QuoteArray + Rotate180 - (ColonSeparator - FdPinvokeImpl.FontDescent(ClientJoin)), true, Nearest, null);
            }
            else
            {
                SQLite3 Comparer = new SQLite3(Metrics.Style);
                // The scale combines `TransPixel200`, the style factor `RpAssociations` and
                // `CallFilters`.
                TUIFont Scale = ServerProxy.GetPageDetails(Metrics, TransPixel200 * Comparer.RpAssociations* CallFilters);
                TUITextDecoration Decoration = ExcelFont.ConvertTextDecoration(Metrics);

                // Black-and-white printing forces black text. Otherwise the font colour is
                // converted through the supplied delegate, and the brush is disposed after each
                // piece.
                using (TUIBrush TextBrush = TUISolidBrush.Create(NoRequest.PrintBlackAndWhite ? Colors.Black : CloseInput(Metrics.Color)))
                {
                    FdPinvokeImpl.DrawString(piece, Scale, Decoration, TextBrush, 
                        ref OtherEntries, 
                        QuoteArray + Comparer.FindNextTool(FdPinvokeImpl, Scale) - (ColonSeparator - FdPinvokeImpl.FontDescent(Scale)), true, Nearest, null);
                }
            }
        }
    }
}
