/*
 * Draws the icon for one conditional-format icon set and icon index into a given rectangle by
 * choosing pens and brushes and building point lists that are handed to the OrderStatus held in
 * OffsetComparer. FlushTests switches on the icon set to a per-set method. That method creates a
 * pen and brush for the index, or takes the Resolved and DefaultKey brushes from OffsetComparer,
 * then calls a shape routine that picks the figure by the same index and turns fractions of the
 * rectangle into TPointF coordinates. Pens and brushes created here live only inside using blocks
 * around the drawing call. The Resolved and DefaultKey brushes are never disposed here.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class TokenElement
    {
        /// <summary>
        /// Receives every drawing call and supplies the Resolved and DefaultKey brushes; set once
        /// in the constructor and never replaced.
        /// </summary>
        private readonly OrderStatus OffsetComparer;
        /// <summary>
        /// Base stroke width: black pens use it as given, and every pen made by AddAfter uses half
        /// of it. Example: with 2.0, coloured outlines are 1.0 wide and the black pens in
        /// WriteChars and GetPlugins are 2.0 wide.
        /// </summary>
        private readonly double IsEnumeration;
        public TokenElement(OrderStatus TargetForm, double RatingSignals)
        {
            OffsetComparer = TargetForm; IsEnumeration = RatingSignals;
        }
        /// <summary>
        /// ScopeVariables is the target box and FilterString the icon index, passed on unchanged to
        /// the per-set method (only VerifyMembers shifts it). Icon set values with no case here
        /// draw nothing. For an index they have no case for, the switch-based shape routines draw
        /// nothing, while the pen and brush selectors fall back to their default colour.
        /// </summary>
        public void FlushTests(TUIRectangle ScopeVariables, TCondFmtIconSet Release, int FilterString)
        {
            switch (Release)
            {
                case TCondFmtIconSet.Set3Arrows: FindFieldNode(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set3ArrowsGray: Activated(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set3Flags: GetSize(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set3TrafficLights1: IsClosureType(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set3TrafficLights2: WriteChars(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set3Signs: LoadFrom(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set3Symbols: HomeIs(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set3Symbols2: SendDelete(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set4Arrows: TryCreateJoin(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set4ArrowsGray: ReachBarrier(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set4RedToBlack: AppendTypeName(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set4Rating: VerifyMembers(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set4TrafficLights: ProcessEvent(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set5Arrows: FindPackage(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set5ArrowsGray: CanBeEqual(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set5Rating: ResolveCref(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set5Quarters: GetPlugins(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set3Triangles: CreateText(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set3Stars: SendHelpPage(ScopeVariables, FilterString); break;
                case TCondFmtIconSet.Set5Boxes: AddBeforeSelf(ScopeVariables, FilterString); break;
            }
        }
        /// <summary>
        /// Three arrows: the pen and brush colours come from the index (0, 1, any other), and
        /// DoResolveName picks the arrow direction from the same index.
        /// </summary>
        private void FindFieldNode(TUIRectangle DateEntered, int KeyUpdates)
        {
            using (TUIBrush IsNested66 = IsOddWorks(DateEntered, KeyUpdates))
            using (TUIPen VisitName6 = TestGetMore(KeyUpdates))
            { DoResolveName(KeyUpdates, VisitName6, IsNested66, DateEntered); }
        }
        /// <summary>
        /// Grey variant of the three arrows: the brush and pen are fixed, so only the direction
        /// depends on the index.
        /// </summary>
        private void Activated(TUIRectangle VimHost, int Expanded)
        {
            using (TUIBrush IsNested15 = Route4(VimHost))
            using (TUIPen IsNested62 = Reshow())
            { DoResolveName(Expanded, IsNested62, IsNested15, VimHost); }
        }
        /// <summary>
        /// SetOffsets draws the same figure for every index, so here the index changes only the
        /// colours.
        /// </summary>
        private void GetSize(TUIRectangle ConnectionPool, int IsBsonMinKey)
        {
            using (TUIBrush IsNested11 = IsOddWorks(ConnectionPool, IsBsonMinKey))
            using (TUIPen VisitName23 = TestGetMore(IsBsonMinKey))
            { SetOffsets(VisitName23, IsNested11, ConnectionPool); }
        }
        /// <summary>
        /// A single circle whose pen and brush colours follow the index.
        /// </summary>
        private void IsClosureType(TUIRectangle IsNestedPublic, int RequestedBy)
        {
            using (TUIBrush IsNested44 = IsOddWorks(IsNestedPublic, RequestedBy))
            using (TUIPen VisitName36 = TestGetMore(RequestedBy))
            { TestHourShift(VisitName36, IsNested44, IsNestedPublic); }
        }
        /// <summary>
        /// First an outline with the black full-width pen and the DefaultKey brush over the whole
        /// box, then the coloured circle in a box inflated by minus an eighth of each side.
        /// Example: a 16 by 16 box is inflated by -2 and -2. The black pen is disposed before the
        /// coloured pen and brush are created.
        /// </summary>
        private void WriteChars(TUIRectangle IndexCount, int ParentProperty)
        {
            using (TUIPen IsNested13 = TUIPen.Create(Colors.Black, IsEnumeration))
            { OrderAndJoint(IsNested13, OffsetComparer.DefaultKey, IndexCount); }

            using (TUIBrush IsNested66 = IsOddWorks(IndexCount, ParentProperty))
            using (TUIPen VisitName6 = TestGetMore(ParentProperty))
            { TestHourShift(VisitName6, IsNested66, TUIRectangle.Inflate(IndexCount, -IndexCount.Width / 8, -IndexCount.Height / 8)); }
        }
        /// <summary>
        /// Index 0 gives a diamond, 1 an equilateral triangle and 2 a circle, each in the index
        /// colour.
        /// </summary>
        private void LoadFrom(TUIRectangle TimeType, int IsReachable)
        {
            using (TUIBrush IsNested40 = IsOddWorks(TimeType, IsReachable))
            using (TUIPen VisitName29 = TestGetMore(IsReachable))
            { OnCrashOnly(IsReachable, VisitName29, IsNested40, TimeType); }
        }
        /// <summary>
        /// A coloured circle with a white figure and a thinner pen of the same colour inside it;
        /// see GetTable.
        /// </summary>
        private void HomeIs(TUIRectangle TagCacheData, int TestDatabase)
        {
            using (TUIBrush IsNested38 = IsOddWorks(TagCacheData, TestDatabase))
            using (TUIPen VisitName28 = TestGetMore(TestDatabase))
            { GetTable(TestDatabase, VisitName28, IsNested38, TagCacheData); }
        }
        /// <summary>
        /// Same inner figures as HomeIs, but drawn directly in the index colours with no circle
        /// behind them and with a smaller inset of a sixteenth.
        /// </summary>
        private void SendDelete(TUIRectangle PagePos, int Expiry)
        {
            using (TUIBrush IsNested44 = IsOddWorks(PagePos, Expiry))
            using (TUIPen VisitName36 = TestGetMore(Expiry))
            { EnumTypeDefs(Expiry, VisitName36, IsNested44, PagePos); }
        }
        /// <summary>
        /// Four arrows: these selectors map indexes 1 and 2 to the same middle colour, and
        /// TestSparse turns indexes 0 to 3 into down, down-right, up-right and up.
        /// </summary>
        private void TryCreateJoin(TUIRectangle NumberOfFiles, int Artist)
        {
            using (TUIBrush IsNested14 = ExecuteHook(NumberOfFiles, Artist))
            using (TUIPen VisitName19 = AsInt64Test(Artist))
            { TestSparse(Artist, VisitName19, IsNested14, NumberOfFiles); }
        }
        /// <summary>
        /// Grey four-arrow variant: fixed colours, direction from the index only.
        /// </summary>
        private void ReachBarrier(TUIRectangle JoinKeyword, int ErrorOutput)
        {
            using (TUIBrush IsNested44 = Route4(JoinKeyword))
            using (TUIPen VisitName36 = Reshow())
            { TestSparse(ErrorOutput, VisitName36, IsNested44, JoinKeyword); }
        }

        /// <summary>
        /// AddBody picks one solid brush per index (0, 1, 2, anything else). WriteAsync returns
        /// null for every index, and a using statement on a null reference disposes nothing.
        /// </summary>
        private void AppendTypeName(TUIRectangle RogueProperty, int IsTableEntity)
        {
            using (TUIBrush IsNested47 = AddBody(IsTableEntity))
            using (TUIPen VisitName35 = WriteAsync(IsTableEntity))
            { TestHourShift(VisitName35, IsNested47, RogueProperty); }
        }
        /// <summary>
        /// Four bars where index n lights n + 1 bars, so index 0 lights one bar and index 3 lights
        /// all four. Lit bars take the PeekMode pen and the GetRuntimeMain gradient; unlit bars
        /// take the EndOfWord6 pen and the IntOptional solid brush.
        /// </summary>
        private void VerifyMembers(TUIRectangle IsComImport, int PackageVersion)
        {
            using (TUIPen IsNested58 = PeekMode())
            using (TUIPen IsNested61 = EndOfWord6())
            using (TUIBrush IsNested63 = GetRuntimeMain(IsComImport))
            using (TUIBrush IsNested64 = IntOptional())
            { ReadToEnd(IsComImport, PackageVersion + 1, IsNested58, IsNested61, IsNested63, IsNested64); }
        }
        /// <summary>
        /// Four-state circles: index 0 gets an extra pair (Test1x3 pen, LoadLibrary brush), and
        /// indexes 1 and 2 use the colours that the three-state sets use for 0 and 1.
        /// </summary>
        private void ProcessEvent(TUIRectangle VisualElement, int IsMain)
        {
            using (TUIBrush IsNested2 = ChunkMessage(VisualElement, IsMain))
            using (TUIPen VisitName = SendIdle(IsMain))
            { TestHourShift(VisitName, IsNested2, VisualElement); }
        }
        /// <summary>
        /// Five arrows: index 0 and any index from 4 up get end colours, and 1 to 3 share the
        /// middle colour. MakeSafe gives down, down-right, right, up-right and up.
        /// </summary>
        private void FindPackage(TUIRectangle ReplaceMode, int Unlucky)
        {
            using (TUIBrush IsNested37 = EmptyIndexer(ReplaceMode, Unlucky))
            using (TUIPen VisitName27 = AddCssAsset(Unlucky))
            { MakeSafe(Unlucky, VisitName27, IsNested37, ReplaceMode); }
        }
        /// <summary>
        /// Grey five-arrow variant: the colours are fixed and MakeSafe still chooses the direction
        /// by index.
        /// </summary>
        private void CanBeEqual(TUIRectangle CorObjectValue, int ContextInfo)
        {
            using (TUIBrush IsNested17 = Route4(CorObjectValue))
            using (TUIPen VisitName22 = Reshow())
            { MakeSafe(ContextInfo, VisitName22, IsNested17, CorObjectValue); }
        }
        /// <summary>
        /// Unlike VerifyMembers, the index is not shifted here: index 0 lights no bar and index 4
        /// lights all four, because ReadToEnd draws only four bars.
        /// </summary>
        private void ResolveCref(TUIRectangle CheckpointData, int Immortal)
        {
            using (TUIPen IsNested10 = PeekMode())
            using (TUIPen IsNested54 = EndOfWord6())
            using (TUIBrush IsNested59 = GetRuntimeMain(CheckpointData))
            using (TUIBrush IsNested60 = IntOptional())
            { ReadToEnd(CheckpointData, Immortal, IsNested10, IsNested54, IsNested59, IsNested60); }
        }
        /// <summary>
        /// The black full-width pen is created for every index. Index 0 draws the full figure in
        /// Resolved and 4 draws it in DefaultKey. Indexes 1 to 3 draw it in Resolved, then a
        /// DefaultKey wedge with no pen from -π/2 to 0, π/2 or π, which is a span of a quarter, a
        /// half or three quarters of a turn.
        /// </summary>
        private void GetPlugins(TUIRectangle Abstract, int FailureReason)
        {
            using (TUIPen IsNested13 = TUIPen.Create(Colors.Black, IsEnumeration))
                switch (FailureReason)
                {
                    case 0: TestHourShift(IsNested13, OffsetComparer.Resolved, Abstract); break;
                    case 1: TestHourShift(IsNested13, OffsetComparer.Resolved, Abstract); VisitAnyNode(null, OffsetComparer.DefaultKey, Abstract, -Math.PI / 2, 0); break;
                    case 2: TestHourShift(IsNested13, OffsetComparer.Resolved, Abstract); VisitAnyNode(null, OffsetComparer.DefaultKey, Abstract, -Math.PI / 2, Math.PI / 2); break;
                    case 3: TestHourShift(IsNested13, OffsetComparer.Resolved, Abstract); VisitAnyNode(null, OffsetComparer.DefaultKey, Abstract, -Math.PI / 2, Math.PI); break;
                    case 4: TestHourShift(IsNested13, OffsetComparer.DefaultKey, Abstract); break;
                }
        }
        /// <summary>
        /// Index 0 gives a downward triangle, 1 a full-width bar over the middle quarter of the
        /// height, and 2 an upward triangle.
        /// </summary>
        private void CreateText(TUIRectangle NotAString, int WholeSalePrice)
        {
            using (TUIBrush IsNested46 = IsOddWorks(NotAString, WholeSalePrice))
            using (TUIPen VisitName33 = TestGetMore(WholeSalePrice))
            { FindMin(WholeSalePrice, VisitName33, IsNested46, NotAString); }
        }
        /// <summary>
        /// FetchHostKey takes the EndOfWord6 pen as its first pen, the AddValues pen as its second
        /// and the StatusMessage6 gradient as its brush.
        /// </summary>
        private void SendHelpPage(TUIRectangle UtcInstance, int ZipCodePrompt)
        {
            using (TUIBrush IsNested15 = StatusMessage6(UtcInstance))
            using (TUIPen IsNested62 = AddValues())
            using (TUIPen IsNested67 = EndOfWord6())
            { FetchHostKey(ZipCodePrompt, IsNested67, IsNested62, IsNested15, UtcInstance); }
        }
        /// <summary>
        /// A 2 by 2 grid where index n fills the first n cells, so index 0 leaves all four unlit
        /// and 4 lights them all.
        /// </summary>
        private void AddBeforeSelf(TUIRectangle TypeRequested, int Thumbsdown)
        {
            using (TUIPen IsNested58 = PeekMode())
            using (TUIPen IsNested61 = EndOfWord6())
            using (TUIBrush IsNested63 = GetRuntimeMain(TypeRequested))
            using (TUIBrush IsNested64 = IntOptional())
            { SetCursor(TypeRequested, Thumbsdown, IsNested58, IsNested61, IsNested63, IsNested64); }
        }
        /// <summary>
        /// Each gradient brush in this file is created over the same box the icon is drawn in, so
        /// the gradient spans exactly that box, always with angle -45 and the flag true. This one
        /// is used only for index 0 of ChunkMessage.
        /// </summary>
        private TUIBrush LoadLibrary(TUIRectangle RootClass)
        {
            return TUILinearGradientBrush.Create(RootClass, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, true);
        }
        /// <summary>
        /// Paired with LoadLibrary for index 0 of the four-state circles.
        /// </summary>
        private TUIPen Test1x3()
        {
            return AddAfter(TUIColor.FromArgb(0, 0, 0));
        }
        /// <summary>
        /// Gradient for lit bars and boxes, paired with the PeekMode pen.
        /// </summary>
        private TUIBrush GetRuntimeMain(TUIRectangle Locality)
        {
            return TUILinearGradientBrush.Create(Locality, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, true);
        }
        private TUIPen PeekMode()
        {
            return AddAfter(TUIColor.FromArgb(0, 46, 95));
        }
        /// <summary>
        /// Grey pen used by every fixed-colour arrow set and for the extra stroke in SetOffsets.
        /// </summary>
        private TUIPen Reshow()
        {
            return AddAfter(TUIColor.FromArgb(64, 64, 64));
        }
        private TUIBrush Route4(TUIRectangle ListDatabases)
        {
            return TUILinearGradientBrush.Create(ListDatabases, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, true);
        }
        private TUIPen EndOfWord6()
        {
            return AddAfter(TUIColor.FromArgb(162, 162, 162));
        }
        /// <summary>
        /// Solid brush for unlit bars and boxes, paired with the EndOfWord6 pen.
        /// </summary>
        private TUIBrush IntOptional()
        {
            return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
        }
        private TUIPen IsPredicate()
        {
            return AddAfter(TUIColor.FromArgb(144, 39, 27));
        }
        /// <summary>
        /// Every coloured pen comes through here, so the 0.5 factor sets the width of every outline
        /// except the black pens built straight from IsEnumeration.
        /// </summary>
        private TUIPen AddAfter(TUIColor AffectedEntity)
        {
            return TUIPen.Create(AffectedEntity, 0.5 * IsEnumeration);
        }
        private TUIBrush HandleDrop(TUIRectangle UseV1MD5)
        {
            return TUILinearGradientBrush.Create(UseV1MD5, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, true);
        }
        private TUIPen WordBoundary3()
        {
            return AddAfter(TUIColor.FromArgb(35, 95, 30));
        }
        private TUIBrush DoVisiting(TUIRectangle Optimization)
        {
            return TUILinearGradientBrush.Create(Optimization, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, true);
        }
        private TUIPen AddValues()
        {
            return AddAfter(TUIColor.FromArgb(200, 175, 80));
        }
        private TUIBrush StatusMessage6(TUIRectangle RequestResults)
        {
            return TUILinearGradientBrush.Create(RequestResults, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, true);
        }
        /// <summary>
        /// Three-state pen: 0, 1, and any other value (negatives included) go to the default. The
        /// mapping matches IsOddWorks, so the outline and fill always share an index.
        /// </summary>
        private TUIPen TestGetMore(int InKeyword)
        {
            switch (InKeyword)
            {
                case 0: return IsPredicate();
                case 1: return AddValues();
                default: return WordBoundary3();
            }
        }
        /// <summary>
        /// Three-state brush, keyed the same way as TestGetMore.
        /// </summary>
        private TUIBrush IsOddWorks(TUIRectangle GetIsSpecified, int IsCLSCompliant)
        {
            switch (IsCLSCompliant)
            {
                case 0: return HandleDrop(GetIsSpecified);
                case 1: return StatusMessage6(GetIsSpecified);
                default: return DoVisiting(GetIsSpecified);
            }
        }
        /// <summary>
        /// Four-state pen: indexes 1 and 2 share the middle colour, and anything outside 0 to 2
        /// falls through to WordBoundary3.
        /// </summary>
        private TUIPen AsInt64Test(int FileChunks)
        {
            switch (FileChunks)
            {
                case 0: return IsPredicate();
                case 1:
                case 2: return AddValues();
            }
            return WordBoundary3();
        }
        /// <summary>
        /// Four-state brush matching AsInt64Test case for case.
        /// </summary>
        private TUIBrush ExecuteHook(TUIRectangle IsNestedFamily, int BreakBefore)
        {
            switch (BreakBefore)
            {
                case 0: return HandleDrop(IsNestedFamily);
                case 1:
                case 2: return StatusMessage6(IsNestedFamily);
            }
            return DoVisiting(IsNestedFamily);
        }
        /// <summary>
        /// Four-state pen where index 0 has its own pen and 1 to 3 shift onto the three-state
        /// colours.
        /// </summary>
        private TUIPen SendIdle(int DirectionToken)
        {
            switch (DirectionToken)
            {
                case 0: return Test1x3();
                case 1: return IsPredicate();
                case 2: return AddValues();
                default: return WordBoundary3();
            }
        }
        /// <summary>
        /// Brush counterpart of SendIdle with the same index mapping.
        /// </summary>
        private TUIBrush ChunkMessage(TUIRectangle JobKey, int Tooltip)
        {
            switch (Tooltip)
            {
                case 0: return LoadLibrary(JobKey);
                case 1: return HandleDrop(JobKey);
                case 2: return StatusMessage6(JobKey);
                default: return DoVisiting(JobKey);
            }
        }
        /// <summary>
        /// Five-state pen: 1 to 3 share the middle colour; 0 and anything from 4 up get the end
        /// colours.
        /// </summary>
        private TUIPen AddCssAsset(int Predicate)
        {
            switch (Predicate)
            {
                case 0: return IsPredicate();
                case 1:
                case 2:
                case 3: return AddValues();
            }
            return WordBoundary3();
        }
        /// <summary>
        /// Brush counterpart of AddCssAsset.
        /// </summary>
        private TUIBrush EmptyIndexer(TUIRectangle Hierarchical, int SpaFacial)
        {
            switch (SpaFacial)
            {
                case 0: return HandleDrop(Hierarchical);
                case 1:
                case 2:
                case 3: return StatusMessage6(Hierarchical);
            }
            return DoVisiting(Hierarchical);
        }
        /// <summary>
        /// Solid brushes for four indexes: 0, 1 and 2 have their own colour, and 3, negatives and
        /// larger values share the last one.
        /// </summary>
        private TUIBrush AddBody(int CurLength)
        {
            switch (CurLength)
            {
                case 0: return TUISolidBrush.Create(Colors.Black);
                case 1: return TUISolidBrush.Create(TUIColor.FromArgb(191, 191, 191));
                case 2: return TUISolidBrush.Create(TUIColor.FromArgb(255, 141, 137));
            }
            return TUISolidBrush.Create(TUIColor.FromArgb(255, 0, 0));
        }
        private TUIPen WriteAsync(int Relatives)
        {
            return null;
        }
        private static TPointF[] TestOneE(TUIRectangle UserState, int[] UncheckedToken, double Copyright)
        {
            TPointF[] result = new TPointF[UncheckedToken.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                double x = UserState.Left + UncheckedToken[i * 2] * UserState.Width / Copyright;
                result[i] = new TPointF(x, UserState.Top + UncheckedToken[i * 2 + 1] * UserState.Height / Copyright);
            }

            return result;
        }
        private static TPointF[] RequireColumns(TUIRectangle NonSerialized, int[] DaysOfWeek, double IsUnrealized, bool Rollovers)
        {
            // Builds half of a symmetric outline: the table points (x measured from Right instead
            // of Left when Rollovers is true), then the first point again, then a point at the
            // first point's x on the box's vertical middle. SizeLimit's 12 values give 6 table
            // points plus 2, for 8 in all.
            TPointF[] result = new TPointF[DaysOfWeek.Length / 2 + 2];
            for (int i = 0; i < result.Length - 2; i++)
            {
                double x = Rollovers ? NonSerialized.Right - DaysOfWeek[i * 2] * NonSerialized.Width / IsUnrealized : NonSerialized.Left + DaysOfWeek[i * 2] * NonSerialized.Width / IsUnrealized;
                result[i] = new TPointF(x, NonSerialized.Top + DaysOfWeek[i * 2 + 1] * NonSerialized.Height / IsUnrealized);
            }

            // Repeats the start point, then drops to the vertical middle, so the half outline ends
            // on the centre line.
            result[result.Length - 2] = result[0];
            result[result.Length - 1] = new TPointF(result[0].X, NonSerialized.Top + NonSerialized.Height / 2);
            return result;
        }
        /// <summary>
        /// Builds the whole symmetric outline in an array of length n - 2. The first loop places
        /// every table pair from the left edge in order. The second adds the mirror image, measured
        /// from the right edge, of every pair except the first and last, written from the end
        /// backwards so the outline returns along the other side.
        /// </summary>
        private static TPointF[] EndOfLine5(TUIRectangle ItemIdPrompt, int[] PluralName, double IsAttribute)
        {
            TPointF[] result = new TPointF[PluralName.Length - 2];
            for (int i = 0; i < PluralName.Length / 2; i++)
            {
                double x = ItemIdPrompt.Left + PluralName[i * 2] * ItemIdPrompt.Width / IsAttribute;
                result[i] = new TPointF(x, ItemIdPrompt.Top + PluralName[i * 2 + 1] * ItemIdPrompt.Height / IsAttribute);
            }

            // Example with SizeLimit (12 values, 6 pairs): the first loop fills indices 0 to 5,
            // then i = 1 to 4 fills indices 9 down to 6.
            for (int i = 1; i < PluralName.Length / 2 - 1; i++)
            {
                double x = ItemIdPrompt.Right - PluralName[i * 2] * ItemIdPrompt.Width / IsAttribute;
                result[result.Length - i] = new TPointF(x, ItemIdPrompt.Top + PluralName[i * 2 + 1] * ItemIdPrompt.Height / IsAttribute);
            }

            return result;
        }
        /// <summary>
        /// Passes the downward arrow from CanTemplate to GetTest with the given pen and brush.
        /// </summary>
        private void BuildMetadata(TUIPen SysInfo, TUIBrush SubTenantName, TUIRectangle Keyword)
        {
            OffsetComparer.GetTest(SysInfo, SubTenantName, CanTemplate(Keyword));
        }
        /// <summary>
        /// Seven-point downward arrow: the shaft runs from a quarter to three quarters of the width
        /// over the top half, and the head spans the full width from the vertical middle to the
        /// bottom centre.
        /// </summary>
        private static TPointF[] CanTemplate(TUIRectangle IsFirstPage)
        {
            return new TPointF[] { new TPointF(IsFirstPage.Left + IsFirstPage.Width / 4, IsFirstPage.Top), new TPointF(IsFirstPage.Right - IsFirstPage.Width / 4, IsFirstPage.Top), new TPointF(IsFirstPage.Right - IsFirstPage.Width / 4, IsFirstPage.Top + IsFirstPage.Height / 2), new TPointF(IsFirstPage.Right, IsFirstPage.Top + IsFirstPage.Height / 2), new TPointF(IsFirstPage.Left + IsFirstPage.Width / 2, IsFirstPage.Bottom), new TPointF(IsFirstPage.Left, IsFirstPage.Top + IsFirstPage.Height / 2), new TPointF(IsFirstPage.Left + IsFirstPage.Width / 4, IsFirstPage.Top + IsFirstPage.Height / 2) };
        }
        /// <summary>
        /// The same seven points as CanTemplate flipped top to bottom, so the arrow points up.
        /// </summary>
        private void GetSessions(TUIPen LineNumbers, TUIBrush ParentControl, TUIRectangle WordWrap)
        {
            OffsetComparer.GetTest(LineNumbers, ParentControl, new[] { new TPointF(WordWrap.Left + WordWrap.Width / 4, WordWrap.Bottom), new TPointF(WordWrap.Right - WordWrap.Width / 4, WordWrap.Bottom), new TPointF(WordWrap.Right - WordWrap.Width / 4, WordWrap.Top + WordWrap.Height / 2), new TPointF(WordWrap.Right, WordWrap.Top + WordWrap.Height / 2), new TPointF(WordWrap.Left + WordWrap.Width / 2, WordWrap.Top), new TPointF(WordWrap.Left, WordWrap.Top + WordWrap.Height / 2), new TPointF(WordWrap.Left + WordWrap.Width / 4, WordWrap.Top + WordWrap.Height / 2) });
        }
        /// <summary>
        /// Rightward arrow: the shaft spans from a quarter to three quarters of the height in the
        /// left half, and the head runs from the middle x to the centre of the right edge.
        /// </summary>
        private void AddAzureAd(TUIPen OptionalList, TUIBrush MessageLog, TUIRectangle PreviousNodes)
        {
            OffsetComparer.GetTest(OptionalList, MessageLog, new[] { new TPointF(PreviousNodes.Left, PreviousNodes.Top + PreviousNodes.Height / 4), new TPointF(PreviousNodes.Left, PreviousNodes.Bottom - PreviousNodes.Height / 4), new TPointF(PreviousNodes.Left + PreviousNodes.Width / 2, PreviousNodes.Bottom - PreviousNodes.Height / 4), new TPointF(PreviousNodes.Left + PreviousNodes.Width / 2, PreviousNodes.Bottom), new TPointF(PreviousNodes.Right, PreviousNodes.Top + PreviousNodes.Height / 2), new TPointF(PreviousNodes.Left + PreviousNodes.Width / 2, PreviousNodes.Top), new TPointF(PreviousNodes.Left + PreviousNodes.Width / 2, PreviousNodes.Top + PreviousNodes.Height / 4) });
        }
        /// <summary>
        /// Rotates the downward arrow by IdMemberMap degrees about the box centre with the standard
        /// rotation formula. With Top above Bottom, -45 maps the tip offset (0, 1) to about (0.707,
        /// 0.707), which is down-right, and -135 maps it to about (0.707, -0.707), which is
        /// up-right.
        /// </summary>
        private void GetScheduler(TUIPen BindingContext, TUIBrush HandlerStart, TUIRectangle Reputation, double IdMemberMap)
        {
            TPointF[] points = CanTemplate(Reputation);
            double cos = Math.Cos(IdMemberMap * Math.PI / 180);
            double sin = Math.Sin(IdMemberMap * Math.PI / 180);
            double xc = Reputation.Left + Reputation.Width / 2;
            double yc = Reputation.Top + Reputation.Height / 2;
            TPointF[] res = new TPointF[points.Length];

            for (int i = 0; i < points.Length; i++)
            {
                double x = points[i].X;
                double y = points[i].Y;
                double x1 = x - xc;
                double y1 = y - yc;
                res[i] = new TPointF(xc + x1 * cos - y1 * sin, yc + x1 * sin + y1 * cos);
            }

            OffsetComparer.GetTest(BindingContext, HandlerStart, res);
        }
        /// <summary>
        /// Index 0 gives down, 1 right and 2 up; other indexes draw nothing.
        /// </summary>
        private void DoResolveName(int Column1, TUIPen AskForDetail, TUIBrush IsInNativeCode, TUIRectangle HttpPort)
        {
            switch (Column1)
            {
                case 0: BuildMetadata(AskForDetail, IsInNativeCode, HttpPort); break;
                case 1: AddAzureAd(AskForDetail, IsInNativeCode, HttpPort); break;
                case 2: GetSessions(AskForDetail, IsInNativeCode, HttpPort); break;
            }
        }
        /// <summary>
        /// Index 0 gives down, 1 down-right, 2 up-right and 3 up, with the diagonals made by
        /// rotating the downward arrow.
        /// </summary>
        private void TestSparse(int MemoSaveFail, TUIPen Visibility, TUIBrush DateOfBirth, TUIRectangle Temperature)
        {
            switch (MemoSaveFail)
            {
                case 0: BuildMetadata(Visibility, DateOfBirth, Temperature); break;
                case 1: GetScheduler(Visibility, DateOfBirth, Temperature, -45); break;
                case 2: GetScheduler(Visibility, DateOfBirth, Temperature, -135); break;
                case 3: GetSessions(Visibility, DateOfBirth, Temperature); break;
            }
        }
        /// <summary>
        /// Index 0 gives down, 1 down-right, 2 right, 3 up-right and 4 up.
        /// </summary>
        private void MakeSafe(int InitLocals, TUIPen ReturnToUrl, TUIBrush CurrentTokens, TUIRectangle JobStore)
        {
            switch (InitLocals)
            {
                case 0: BuildMetadata(ReturnToUrl, CurrentTokens, JobStore); break;
                case 1: GetScheduler(ReturnToUrl, CurrentTokens, JobStore, -45); break;
                case 2: AddAzureAd(ReturnToUrl, CurrentTokens, JobStore); break;
                case 3: GetScheduler(ReturnToUrl, CurrentTokens, JobStore, -135); break;
                case 4: GetSessions(ReturnToUrl, CurrentTokens, JobStore); break;
            }
        }
        /// <summary>
        /// Tables of x,y grid pairs: LazyCollection is read on an 8 grid by PostParameter, IsRemote
        /// on a 16 grid by AddColumns, and SizeLimit on a 32 grid by JValueToString and
        /// AliasedType.
        /// </summary>
        private static readonly int[] LazyCollection = { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
        private static readonly int[] IsRemote = { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
        private static readonly int[] SizeLimit = { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };
        /// <summary>
        /// Works in eighths of the box. The coordinates (Left + W/8, Top + H/8) and (Left + 2W/8,
        /// Bottom - H/8) go to IsClsCompliant with the Reshow pen, which is disposed before the ten
        /// points go to GetILCode with the index pen and brush. Example, 16 by 16 box: xDiff is 2,
        /// so the coordinates are (L+2, T+2) and (L+4, T+14).
        /// </summary>
        private void SetOffsets(TUIPen HeaderTemplate, TUIBrush DomainWildcard, TUIRectangle RenderResult)
        {
            double xDiff = RenderResult.Width / 8;
            double yDiff = RenderResult.Height / 8;
            using (TUIPen VisitName33 = Reshow())
            { OffsetComparer.IsClsCompliant(VisitName33, RenderResult.Left + xDiff, RenderResult.Top + yDiff, RenderResult.Left + 2 * xDiff, RenderResult.Bottom - yDiff); }

            OffsetComparer.GetILCode(HeaderTemplate, DomainWildcard, new TPointF[]
            {
                new TPointF(RenderResult.Left + xDiff, RenderResult.Top + yDiff),
                new TPointF(RenderResult.Left + 2 * xDiff, RenderResult.Top + yDiff / 2),
                new TPointF(RenderResult.Left + 5 * xDiff, RenderResult.Top + 3 * yDiff / 2),
                new TPointF(RenderResult.Right - 2 * xDiff, RenderResult.Top + 2 * yDiff),
                new TPointF(RenderResult.Left + 5 * xDiff, RenderResult.Top + 7 * yDiff / 2),
                new TPointF(RenderResult.Left + 2 * xDiff, RenderResult.Top + 5 * yDiff / 2),
                new TPointF(RenderResult.Left + 3 * xDiff / 2, RenderResult.Top + 9 * yDiff / 2),
                new TPointF(RenderResult.Left + 3 * xDiff / 2, RenderResult.Top + 9 * yDiff / 2),
                new TPointF(RenderResult.Left + 3 * xDiff / 2, RenderResult.Top + 9 * yDiff / 2),
                new TPointF(RenderResult.Left + xDiff, RenderResult.Top + yDiff),
            }, true);
        }
        /// <summary>
        /// Passes the box centre, the half width and half height, and a full turn from 0 to 2π to
        /// NanoContainer.AddParent, then sends the result to GetILCode. Example: for Left 10, Top
        /// 20, width 30, height 10, the centre is (25, 25) and the half sizes are 15 and 5.
        /// </summary>
        private void TestHourShift(TUIPen CredentialData, TUIBrush SpaRoom15, TUIRectangle LeftExpression)
        {
            double width = LeftExpression.Width / 2;
            double height = LeftExpression.Height / 2;
            TPointF[] points = NanoContainer.AddParent(LeftExpression.Left + width, LeftExpression.Top + height, width, height, 0, 0, 2 * Math.PI);
            OffsetComparer.GetILCode(CredentialData, SpaRoom15, points, true);
        }
        /// <summary>
        /// Same call as TestHourShift but over the angles AllowedMethods to ReferenceCount. Three
        /// points are then appended: a copy of the last returned point and the centre twice, so the
        /// figure ends at the centre. If AddParent returned no points, index points.Length - 4
        /// would be -1 and the copy would throw IndexOutOfRangeException.
        /// </summary>
        private void VisitAnyNode(TUIPen Valufffff, TUIBrush RequestDate, TUIRectangle DisplayName, double AllowedMethods, double ReferenceCount)
        {
            double width = DisplayName.Width / 2;
            double height = DisplayName.Height / 2;
            TPointF[] points = NanoContainer.AddParent(DisplayName.Left + width, DisplayName.Top + height, width, height, 0, AllowedMethods, ReferenceCount);
            Array.Resize(ref points, points.Length + 3);
            points[points.Length - 3] = points[points.Length - 4];
            points[points.Length - 2] = new TPointF(DisplayName.Left + width, DisplayName.Top + height);
            points[points.Length - 1] = new TPointF(DisplayName.Left + width, DisplayName.Top + height);
            OffsetComparer.GetILCode(Valufffff, RequestDate, points, true);
        }
        /// <summary>
        /// Hands OffsetComparer, the box, TClippingStyle.None, 0.2 and the brush and pen to
        /// SuperClassA.ReadResolution.
        /// </summary>
        private void OrderAndJoint(TUIPen Signum, TUIBrush IsConfirmed, TUIRectangle IssueDate)
        {
            SuperClassA.ReadResolution(OffsetComparer, IssueDate, TClippingStyle.None, 0.2, IsConfirmed, Signum);
        }
        /// <summary>
        /// Upward triangle with all sides equal to the box width, centred vertically. Example: in a
        /// 20 by 20 box the height is about 17.32 and yDiff about 1.34. When the box is less tall
        /// than W * √3 / 2, yDiff is negative and the points lie outside the box.
        /// </summary>
        private void InsertAt(TUIPen Fronttrack, TUIBrush IsIdentity, TUIRectangle IsOnProvider)
        {
            double triangleHeight = IsOnProvider.Width * Math.Sqrt(3) / 2;
            double yDiff = (IsOnProvider.Height - triangleHeight) / 2;
            OffsetComparer.GetTest(Fronttrack, IsIdentity, new[] { new TPointF(IsOnProvider.Left + IsOnProvider.Width / 2, IsOnProvider.Top + yDiff), new TPointF(IsOnProvider.Left, IsOnProvider.Bottom - yDiff), new TPointF(IsOnProvider.Right, IsOnProvider.Bottom - yDiff) });
        }
        /// <summary>
        /// Flatter upward triangle whose height is half the width, centred vertically. A 20 by 20
        /// box gives a yDiff of 5.
        /// </summary>
        private void ReadAndResolve(TUIPen NetType, TUIBrush IsSecure, TUIRectangle IsNumeric)
        {
            double triangleHeight = IsNumeric.Width / 2;
            double yDiff = (IsNumeric.Height - triangleHeight) / 2;
            OffsetComparer.GetTest(NetType, IsSecure, new[] { new TPointF(IsNumeric.Left + IsNumeric.Width / 2, IsNumeric.Top + yDiff), new TPointF(IsNumeric.Left, IsNumeric.Bottom - yDiff), new TPointF(IsNumeric.Right, IsNumeric.Bottom - yDiff) });
        }
        /// <summary>
        /// Same flat triangle as ReadAndResolve but pointing down: the apex is at the lower edge
        /// and the base at the upper one.
        /// </summary>
        private void DeleteBlob(TUIPen Cursor, TUIBrush Option, TUIRectangle Lastname)
        {
            double triangleHeight = Lastname.Width / 2;
            double yDiff = (Lastname.Height - triangleHeight) / 2;
            OffsetComparer.GetTest(Cursor, Option, new[] { new TPointF(Lastname.Left + Lastname.Width / 2, Lastname.Bottom - yDiff), new TPointF(Lastname.Left, Lastname.Top + yDiff), new TPointF(Lastname.Right, Lastname.Top + yDiff) });
        }
        /// <summary>
        /// Diamond through the midpoints of the four sides, starting at the top centre and going
        /// counter-clockwise.
        /// </summary>
        private void GeoIntersects(TUIPen DeviceId, TUIBrush Centimeters, TUIRectangle SpaPackage2)
        {
            OffsetComparer.GetTest(DeviceId, Centimeters, new[] { new TPointF(SpaPackage2.Left + SpaPackage2.Width / 2, SpaPackage2.Top), new TPointF(SpaPackage2.Left, SpaPackage2.Top + SpaPackage2.Height / 2), new TPointF(SpaPackage2.Left + SpaPackage2.Width / 2, SpaPackage2.Bottom), new TPointF(SpaPackage2.Right, SpaPackage2.Top + SpaPackage2.Height / 2) });
        }
        /// <summary>
        /// Points from the 8-grid table LazyCollection, scaled into the box.
        /// </summary>
        private void PostParameter(TUIPen TypeName, TUIBrush FoundRoutes, TUIRectangle TargetElement)
        {
            OffsetComparer.GetTest(TypeName, FoundRoutes, TestOneE(TargetElement, LazyCollection, 8));
        }
        /// <summary>
        /// Two boxes in the middle column, with x from 3/8 to 5/8 of the width. The upper one runs
        /// from the top to 4.5/8 of the height and the lower one from 6/8 to the bottom, leaving a
        /// gap between. Example, 16 by 16: x = L+6, width 4; the first is 9 high, and the second
        /// starts at T+12 and is 4 high.
        /// </summary>
        private void TestDistinctY(TUIPen TabSize, TUIBrush RequestLimit, TUIRectangle PreviewLink)
        {
            OffsetComparer.AssertPoint(TabSize, RequestLimit, PreviewLink.Left + PreviewLink.Width * 3 / 8, PreviewLink.Top, PreviewLink.Width * 2 / 8, PreviewLink.Height * 4.5 / 8);
            OffsetComparer.AssertPoint(TabSize, RequestLimit, PreviewLink.Left + PreviewLink.Width * 3 / 8, PreviewLink.Top + PreviewLink.Height * 6 / 8, PreviewLink.Width * 2 / 8, PreviewLink.Height * 2 / 8);
        }
        private void AddColumns(TUIPen Grocery, TUIBrush Intent, TUIRectangle Tracking)
        {
            // Points from the 16-grid table IsRemote, scaled into the box.
            OffsetComparer.GetTest(Grocery, Intent, TestOneE(Tracking, IsRemote, 16));
        }
        /// <summary>
        /// Index 0 gives a diamond, 1 a triangle and 2 a circle; other indexes draw nothing.
        /// </summary>
        private void OnCrashOnly(int VisualTop, TUIPen ServerUrl, TUIBrush ReadRole, TUIRectangle ExceptionText)
        {
            switch (VisualTop)
            {
                case 0: GeoIntersects(ServerUrl, ReadRole, ExceptionText); break;
                case 1: InsertAt(ServerUrl, ReadRole, ExceptionText); break;
                case 2: TestHourShift(ServerUrl, ReadRole, ExceptionText); break;
            }
        }
        /// <summary>
        /// The circle in the index colours is sent first, then the inner figure with a white brush
        /// and a pen of the same colour at a quarter of its width. This reads Incoming.Color, so
        /// Incoming must not be null, which TestGetMore guarantees. Index 0 is inflated by minus a
        /// sixth of each side, and 1 and 2 by minus an eighth.
        /// </summary>
        private void GetTable(int DBDatabase, TUIPen Incoming, TUIBrush IsShuttingDown, TUIRectangle LastLineNumber)
        {
            TestHourShift(Incoming, IsShuttingDown, LastLineNumber);
            using (TUIBrush IsNested7 = TUISolidBrush.Create(Colors.White))
            using (TUIPen VisitName14 = TUIPen.Create(Incoming.Color, Incoming.Width / 4))
                switch (DBDatabase)
                {
                    case 0: AddColumns(VisitName14, IsNested7, TUIRectangle.Inflate(LastLineNumber, -LastLineNumber.Width / 6, -LastLineNumber.Height / 6)); break;
                    case 1: TestDistinctY(VisitName14, IsNested7, TUIRectangle.Inflate(LastLineNumber, -LastLineNumber.Width / 8, -LastLineNumber.Height / 8)); break;
                    case 2: PostParameter(VisitName14, IsNested7, TUIRectangle.Inflate(LastLineNumber, -LastLineNumber.Width / 8, -LastLineNumber.Height / 8)); break;
                }
        }
        /// <summary>
        /// Same three figures as GetTable, without the circle behind them and with an inset of a
        /// sixteenth. Example: a 16 by 16 box is inflated by -1 and -1.
        /// </summary>
        private void EnumTypeDefs(int Pencil, TUIPen OptionName, TUIBrush HasOperators, TUIRectangle AppSecret)
        {
            switch (Pencil)
            {
                case 0: AddColumns(OptionName, HasOperators, TUIRectangle.Inflate(AppSecret, -AppSecret.Width / 16, -AppSecret.Height / 16)); break;
                case 1: TestDistinctY(OptionName, HasOperators, TUIRectangle.Inflate(AppSecret, -AppSecret.Width / 16, -AppSecret.Height / 16)); break;
                case 2: PostParameter(OptionName, HasOperators, TUIRectangle.Inflate(AppSecret, -AppSecret.Width / 16, -AppSecret.Height / 16)); break;
            }
        }
        /// <summary>
        /// Four bars rising left to right with a shared bottom. Example, 40 by 40 box: barWidth 10,
        /// barInter 2, barHeight 10. Bar 0 is at (L+2, T+30), 6 wide and 10 high; bar 3 is at
        /// (L+32, T), 6 wide and 40 high.
        /// </summary>
        private void ReadToEnd(TUIRectangle VisitorPlugins, int ObjectCount, TUIPen AllowNullItems, TUIPen IsInCallback, TUIBrush IconSize, TUIBrush TimeSeconds)
        {
            double barWidth = VisitorPlugins.Width / 4;
            double barInter = VisitorPlugins.Width / 20;
            double barHeight = (VisitorPlugins.Height / 4);
            for (int i = 0; i < 4; i++)
            {
                // Bars with position below ObjectCount take the lit pen and brush, and the rest
                // the unlit pair.
                TUIBrush brush = i < ObjectCount ? IconSize : TimeSeconds;
                TUIPen pen = i < ObjectCount ? AllowNullItems : IsInCallback;

                OffsetComparer.AssertPoint(pen, brush, VisitorPlugins.Left + (barWidth * i) + barInter, VisitorPlugins.Top + ((3 - i) * barHeight), barWidth - 2 * barInter, (i + 1) * barHeight);
            }
        }
        /// <summary>
        /// Cells in a 2 by 2 grid: i % 2 picks the column and i / 2 the row, filled row by row.
        /// Example, 40 by 40 box: each cell is 20 by 20 with a margin of 2, so cell 3 is at (L+22,
        /// T+22), 16 by 16.
        /// </summary>
        private void SetCursor(TUIRectangle OnLabel, int SyncingFolder, TUIPen ImExplicit, TUIPen BlobEndpoint, TUIBrush AcceptLanguage, TUIBrush Param1)
        {
            double barWidth = OnLabel.Width / 2;
            double barInter = (OnLabel.Width / 20);
            double barHeight = (OnLabel.Height / 2);
            double barVInter = (OnLabel.Height / 20);
            for (int i = 0; i < 4; i++)
            {
                TUIBrush brush = i < SyncingFolder ? AcceptLanguage : Param1;
                TUIPen pen = i < SyncingFolder ? ImExplicit : BlobEndpoint;

                OffsetComparer.AssertPoint(pen, brush, OnLabel.Left + (barWidth * (i % 2)) + barInter, OnLabel.Top + (i / 2) * barHeight + barVInter, barWidth - 2 * barInter, barHeight - 2 * barVInter);
            }
        }
        /// <summary>
        /// Index 0 gives a downward triangle, 1 a full-width bar from 3/8 to 5/8 of the height, and
        /// 2 an upward triangle.
        /// </summary>
        private void FindMin(int HttpResponse, TUIPen Wanted, TUIBrush IsIterator, TUIRectangle ImportPaths)
        {
            switch (HttpResponse)
            {
                case 0: DeleteBlob(Wanted, IsIterator, ImportPaths); break;
                case 1: OffsetComparer.AssertPoint(Wanted, IsIterator, ImportPaths.Left, ImportPaths.Top + ImportPaths.Height * 3 / 8, ImportPaths.Width, ImportPaths.Height * 2 / 8); break;
                case 2: ReadAndResolve(Wanted, IsIterator, ImportPaths); break;
            }
        }
        /// <summary>
        /// Index 0 draws the full outline with the Resolved brush. Index 1 draws the half measured
        /// from the right edge in Resolved and the half from the left in the gradient, each with
        /// its own pen. Any other index draws the full outline in the gradient.
        /// </summary>
        private void FetchHostKey(int Negotiate, TUIPen Signatures, TUIPen AutoCreate, TUIBrush CustomType, TUIRectangle InnerRoot)
        {
            switch (Negotiate)
            {
                case 0: AliasedType(Signatures, OffsetComparer.Resolved, InnerRoot); break;
                case 1: JValueToString(Signatures, OffsetComparer.Resolved, InnerRoot, true); JValueToString(AutoCreate, CustomType, InnerRoot, false); break;
                default: AliasedType(AutoCreate, CustomType, InnerRoot); break;
            }
        }
        /// <summary>
        /// Half outline from the 32-grid table SizeLimit; Editing true measures x from the right
        /// edge.
        /// </summary>
        private void JValueToString(TUIPen FidOrder, TUIBrush RoomId, TUIRectangle RawDocuments, bool Editing)
        {
            OffsetComparer.GetTest(FidOrder, RoomId, RequireColumns(RawDocuments, SizeLimit, 32, Editing));
        }
        /// <summary>
        /// Full mirrored outline from the 32-grid table SizeLimit, built by EndOfLine5.
        /// </summary>
        private void AliasedType(TUIPen SecurePassword, TUIBrush GreaterThan, TUIRectangle TestProperty1)
        {
            OffsetComparer.GetTest(SecurePassword, GreaterThan, EndOfLine5(TestProperty1, SizeLimit, 32));
        }
    }
}
