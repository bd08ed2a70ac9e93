/*
 * Draws the icons of the TCondFmtIconSet icon sets into a rectangle, with Secondary, the StopHost
 * given to the constructor, receiving every shape. TestSpriting picks a per-set method from the
 * icon set. That method builds a pen and brush for the icon index and passes them to a shape
 * dispatcher. The dispatcher maps the same index to an arrow, flag, circle, symbol, triangle,
 * star, bar chart or box grid. Each shape is a point list or rectangle scaled from the target
 * rectangle. Pens and brushes created here are disposed by using blocks after each icon, while
 * those read from Secondary are never disposed here.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Its only state is the host it draws through, so one instance can draw any number of icons
    /// one after another, each through TestSpriting.
    /// </summary>
    internal class ClusterExample
    {
        /// <summary>
        /// Every drawing call in this class goes through this host. It also supplies the shared
        /// pens and brushes EventStreamId, ParentElement and SourceTypeID, which are used here but
        /// never disposed.
        /// </summary>
        private StopHost Secondary;
        /// <summary>
        /// Takes the host that receives every shape drawn by this instance.
        /// </summary>
        public ClusterExample(StopHost BooleanValue)
        {
            Secondary = BooleanValue;
        }
        /// <summary>
        /// BaseTimeUtc is the rectangle the icon fills and TimeMillis is the icon's index within
        /// the set, counted from 0. An icon set without a case here draws nothing. So does an index
        /// that the chosen shape dispatcher has no case for. For example, Set3Arrows with index 2
        /// reaches BodyAsXml, where CompareFloat and InitMembers pick the green brush and pen and
        /// TestLogicalNot calls ResetBatch, drawing a green up arrow.
        /// </summary>
        public void TestSpriting(TUIRectangle BaseTimeUtc, TCondFmtIconSet AllNodes, int TimeMillis)
        {
            switch (AllNodes)
            {
                case TCondFmtIconSet.Set3Arrows:
                    BodyAsXml(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set3ArrowsGray:
                    GeoNear(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set3Flags:
                    ReadOperator(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set3TrafficLights1:
                    AsPost(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set3TrafficLights2:
                    TestCode(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set3Signs:
                    EmitForDispose(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set3Symbols:
                    ClearServers(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set3Symbols2:
                    Property(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set4Arrows:
                    GetObject(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set4ArrowsGray:
                    TestTrue(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set4RedToBlack:
                    OpenStream(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set4Rating:
                    AssignSeats(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set4TrafficLights:
                    DeleteJob(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set5Arrows:
                    WhenPaused(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set5ArrowsGray:
                    TestDistinctY(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set5Rating:
                    FindTypeMapFor(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set5Quarters:
                    PrepareJsonp(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set3Triangles:
                    TestPushTwice(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set3Stars:
                    VerifyToken(BaseTimeUtc, TimeMillis);
                    break;
                case TCondFmtIconSet.Set5Boxes:
                    HasKeys(BaseTimeUtc, TimeMillis);
                    break;
            }
        }
        /// <summary>
        /// Three colored arrows: index 0 is a red down arrow, 1 a yellow right arrow and 2 a green
        /// up arrow. CompareFloat, InitMembers and TestLogicalNot all switch on the same index.
        /// </summary>
        private void BodyAsXml(TUIRectangle PairwiseUnique, int OriginalXri)
        {
            // The using blocks dispose the brush and pen as soon as the arrow call returns, so
            // they are valid only during that call.
            using (TUIBrush IsDisplayName = CompareFloat(PairwiseUnique, OriginalXri))
            using (TUIPen PropertySetter = InitMembers(OriginalXri))
                TestLogicalNot(OriginalXri, PropertySetter, IsDisplayName, PairwiseUnique);
        }
        /// <summary>
        /// Gray variant of the three arrows: the gray brush and pen ignore the index, and only the
        /// arrow direction depends on it.
        /// </summary>
        private void GeoNear(TUIRectangle ResponseFlags, int OAuthTokens)
        {
            using (TUIBrush TupleProperties = SetMetadata(ResponseFlags))
            using (TUIPen Offset = MapIdProperty())
                TestLogicalNot(OAuthTokens, Offset, TupleProperties, ResponseFlags);
        }
        /// <summary>
        /// Three flags colored red, yellow or green by index; the flag shape itself never changes.
        /// </summary>
        private void ReadOperator(TUIRectangle IsPassive, int EndTag)
        {
            using (TUIBrush Arity = CompareFloat(IsPassive, EndTag))
            using (TUIPen NameSpace = InitMembers(EndTag))
                FormatMessage(NameSpace, Arity, IsPassive);
        }
        /// <summary>
        /// Three plain circles colored red, yellow or green by index.
        /// </summary>
        private void AsPost(TUIRectangle IsHideBySig, int PersistNull)
        {
            using (TUIBrush BgColor = CompareFloat(IsHideBySig, PersistNull))
            using (TUIPen TextLast = InitMembers(PersistNull))
                ForMessage(TextLast, BgColor, IsHideBySig);
        }
        /// <summary>
        /// Traffic lights with a housing. TestAlpha first paints the background with the host's
        /// shared pen and brush. The colored light is then drawn after it, on a rectangle inset by
        /// an eighth of the width and height, so the background stays visible around the light.
        /// </summary>
        private void TestCode(TUIRectangle ViewName, int Groups)
        {
            TestAlpha(Secondary.EventStreamId, Secondary.ParentElement, ViewName);
            using (TUIBrush Dms = CompareFloat(ViewName, Groups))
            using (TUIPen RawData = InitMembers(Groups))
                ForMessage(RawData, Dms, TUIRectangle.Inflate(ViewName, -ViewName.Width / 8.0, -ViewName.Height / 8.0));
        }
        /// <summary>
        /// Three signs by index: a red diamond, a yellow equilateral triangle or a green circle.
        /// </summary>
        private void EmitForDispose(TUIRectangle Images, int AddressLine1)
        {
            using (TUIBrush ExposedTypes = CompareFloat(Images, AddressLine1))
            using (TUIPen SocketRef = InitMembers(AddressLine1))
                TemplateFor(AddressLine1, SocketRef, ExposedTypes, Images);
        }
        /// <summary>
        /// Three symbols inside circles: red with a cross, yellow with an exclamation mark, or
        /// green with a check mark.
        /// </summary>
        private void ClearServers(TUIRectangle IsDocumentType, int Services)
        {
            using (TUIBrush EndValues = CompareFloat(IsDocumentType, Services))
            using (TUIPen TName = InitMembers(Services))
                UpdateCurrent(Services, TName, EndValues, IsDocumentType);
        }
        /// <summary>
        /// The same three symbols as ClearServers, drawn directly in the colored pen and brush with
        /// no circle behind them.
        /// </summary>
        private void Property(TUIRectangle IsUnrealized, int ChildRules)
        {
            using (TUIBrush AttributeContext = CompareFloat(IsUnrealized, ChildRules))
            using (TUIPen NoBrush = InitMembers(ChildRules))
                TestQuery(ChildRules, NoBrush, AttributeContext, IsUnrealized);
        }
        /// <summary>
        /// Four arrows: red down, yellow down-right, yellow up-right and green up. GetLines3 and
        /// GetSalt map both index 1 and index 2 to yellow.
        /// </summary>
        private void GetObject(TUIRectangle RequiredText, int RetrieveRowKey)
        {
            using (TUIBrush FlexCellVersion = GetLines3(RequiredText, RetrieveRowKey))
            using (TUIPen Margins = GetSalt(RetrieveRowKey))
                IsInputKey(RetrieveRowKey, Margins, FlexCellVersion, RequiredText);
        }
        /// <summary>
        /// Gray variant of the four arrows: only the direction follows the index.
        /// </summary>
        private void TestTrue(TUIRectangle Dependencies, int DeleteRole)
        {
            using (TUIBrush LegendPos = SetMetadata(Dependencies))
            using (TUIPen Pos = MapIdProperty())
                IsInputKey(DeleteRole, Pos, LegendPos, Dependencies);
        }
        /// <summary>
        /// Four circles going from black through gray and light red to full red. DrawHistogram
        /// returns null, so the pen here is null; a using statement accepts a null resource and
        /// simply has nothing to dispose.
        /// </summary>
        private void OpenStream(TUIRectangle SomeMethod, int BucketColumn)
        {
            using (TUIBrush NormalColor = GetSet(BucketColumn))
            using (TUIPen TlsCatch = DrawHistogram(BucketColumn))
                ForMessage(TlsCatch, NormalColor, SomeMethod);
        }
        /// <summary>
        /// Four rating bars. The index is raised by one before MakeJsonPost, so index 0 fills one
        /// bar and index 3 fills all four. The pens and brushes are passed in the order filled pen,
        /// empty pen, filled brush, empty brush.
        /// </summary>
        private void AssignSeats(TUIRectangle IntProperty, int SyncingFolder)
        {
            using (TUIPen FilterName = IsSimpleEvent())
            using (TUIPen EventReaderEof = LineUp2())
            using (TUIBrush EndOfBlock = GetOperator(IntProperty))
            using (TUIBrush Misc = DecompileType())
                MakeJsonPost(IntProperty, SyncingFolder + 1, FilterName, EventReaderEof, EndOfBlock, Misc);
        }
        /// <summary>
        /// Four traffic lights: black for index 0, red for 1, yellow for 2, and green for 3 and
        /// above.
        /// </summary>
        private void DeleteJob(TUIRectangle IsUnique, int UserErrorIcon)
        {
            using (TUIBrush NewName = MaybeBox(IsUnique, UserErrorIcon))
            using (TUIPen DamageDieRoll = CompareBinary(UserErrorIcon))
                ForMessage(DamageDieRoll, NewName, IsUnique);
        }
        /// <summary>
        /// Five arrows: down, down-right, right, up-right and up. They are red for index 0, yellow
        /// for 1 to 3, and green for 4 and above.
        /// </summary>
        private void WhenPaused(TUIRectangle CopyState, int Stylizer)
        {
            using (TUIBrush FReal = CoalesceTest(CopyState, Stylizer))
            using (TUIPen Direction = AddVariables(Stylizer))
                PrintMagnitude(Stylizer, Direction, FReal, CopyState);
        }
        /// <summary>
        /// Gray variant of the five arrows: only the direction follows the index.
        /// </summary>
        private void TestDistinctY(TUIRectangle Direction, int TestMember)
        {
            using (TUIBrush Brushes = SetMetadata(Direction))
            using (TUIPen NombrePrenom = MapIdProperty())
                PrintMagnitude(TestMember, NombrePrenom, Brushes, Direction);
        }
        /// <summary>
        /// Five rating levels on four bars. The index is passed unchanged, so index 0 leaves every
        /// bar empty and index 4 fills all four; compare AssignSeats, which adds one.
        /// </summary>
        private void FindTypeMapFor(TUIRectangle SomeSource, int IsInt32)
        {
            using (TUIPen InjectTrustedCall = IsSimpleEvent())
            using (TUIPen GetHttpChannels = LineUp2())
            using (TUIBrush EmitBlobMaker = GetOperator(SomeSource))
            using (TUIBrush Status = DecompileType())
                MakeJsonPost(SomeSource, IsInt32, InjectTrustedCall, GetHttpChannels, EmitBlobMaker, Status);
        }
        /// <summary>
        /// Quarters. Cases 0 to 3 paint a full circle with the host's EventStreamId pen and
        /// SourceTypeID brush. Cases 1 to 3 then add a VisitListInit wedge in ParentElement,
        /// starting at -π/2 with 0, π/2 or π as the last angle argument. Case 4 paints the whole
        /// circle with ParentElement instead. Any index outside 0 to 4 draws nothing.
        /// </summary>
        private void PrepareJsonp(TUIRectangle IsRecurContext, int UseExplict)
        {
            switch (UseExplict)
            {
                case 0:
                    ForMessage(Secondary.EventStreamId, Secondary.SourceTypeID, IsRecurContext);
                    break;
                case 1:
                    ForMessage(Secondary.EventStreamId, Secondary.SourceTypeID, IsRecurContext);
                    VisitListInit(Secondary.EventStreamId, Secondary.ParentElement, IsRecurContext, -Math.PI / 2, 0);
                    break;
                case 2:
                    ForMessage(Secondary.EventStreamId, Secondary.SourceTypeID, IsRecurContext);
                    VisitListInit(Secondary.EventStreamId, Secondary.ParentElement, IsRecurContext, -Math.PI / 2, Math.PI / 2);
                    break;
                case 3:
                    ForMessage(Secondary.EventStreamId, Secondary.SourceTypeID, IsRecurContext);
                    VisitListInit(Secondary.EventStreamId, Secondary.ParentElement, IsRecurContext, -Math.PI / 2, Math.PI);
                    break;
                case 4:
                    ForMessage(Secondary.EventStreamId, Secondary.ParentElement, IsRecurContext);
                    break;
            }
        }
        /// <summary>
        /// Three triangles: index 0 a red down triangle, 1 a yellow dash, 2 a green flat up
        /// triangle.
        /// </summary>
        private void TestPushTwice(TUIRectangle IsAssembly, int MaximumValue)
        {
            using (TUIBrush IsJavaScript = CompareFloat(IsAssembly, MaximumValue))
            using (TUIPen ApplicationId = InitMembers(MaximumValue))
                CreateAnchor(MaximumValue, ApplicationId, IsJavaScript, IsAssembly);
        }
        /// <summary>
        /// Three stars. The yellow pen and brush fill the whole star for index 2 and above, and
        /// half of it for index 1. The empty parts are drawn with the gray LineUp2 pen and the
        /// host's SourceTypeID brush.
        /// </summary>
        private void VerifyToken(TUIRectangle UseInlinePath, int ImageLinks)
        {
            using (TUIBrush VisibleValue = ObjectEvents(UseInlinePath))
            using (TUIPen FBooleanPair = HasNoValue())
            using (TUIPen FsyncTrue = LineUp2())
                PutBlobImpl(ImageLinks, FsyncTrue, FBooleanPair, VisibleValue, UseInlinePath);
        }
        /// <summary>
        /// Five boxes: the index is how many of the four boxes in the 2 by 2 grid get the blue
        /// gradient. Index 0 leaves all four light gray and index 4 fills every box.
        /// </summary>
        private void HasKeys(TUIRectangle ChannelType, int Escaped)
        {
            using (TUIPen Globals = IsSimpleEvent())
            using (TUIPen Weights = LineUp2())
            using (TUIBrush Versioned = GetOperator(ChannelType))
            using (TUIBrush ErrorHandler = DecompileType())
                InsertCalendar(ChannelType, Escaped, Globals, Weights, Versioned, ErrorHandler);
        }
        /// <summary>
        /// Each factory here creates a new pen or brush that its caller must dispose. The gradient
        /// brushes are built over the given rectangle, so the -45 degree gradient spans the icon's
        /// bounds. This dark gradient is the black light of four traffic lights.
        /// </summary>
        private TUIBrush GetMeanColor(TUIRectangle RemoveMethod) { return TUILinearGradientBrush.Create(RemoveMethod, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, false); }
        /// <summary>
        /// Black outline paired with GetMeanColor for index 0 of the four traffic lights.
        /// </summary>
        private TUIPen HandleKey() { return GetNextBatch(TUIColor.FromArgb(0, 0, 0)); }
        /// <summary>
        /// This blue gradient and the dark-blue pen on the next line mark filled rating bars and
        /// boxes.
        /// </summary>
        private TUIBrush GetOperator(TUIRectangle GitCommitId) { return TUILinearGradientBrush.Create(GitCommitId, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, false); }
        private TUIPen IsSimpleEvent() { return GetNextBatch(TUIColor.FromArgb(0, 46, 95)); }
        /// <summary>
        /// Gray outline shared by all gray icon sets and by the flag pole in FormatMessage.
        /// </summary>
        private TUIPen MapIdProperty() { return GetNextBatch(TUIColor.FromArgb(64, 64, 64)); }
        //Gray brush for the gray icon sets.
        private TUIBrush SetMetadata(TUIRectangle Deleted) { return TUILinearGradientBrush.Create(Deleted, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, false); }
        /// <summary>
        /// This light gray pen and the solid brush on the next line mark empty bars and boxes; the
        /// pen also outlines empty star parts.
        /// </summary>
        private TUIPen LineUp2() { return GetNextBatch(TUIColor.FromArgb(162, 162, 162)); }
        private TUIBrush DecompileType() { return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213)); }
        //Red pen for 3 Item CellIndicators
        private TUIPen AddProperties() { return GetNextBatch(TUIColor.FromArgb(144, 39, 27)); }

        /// <summary>
        /// Every outline pen in this class is built here, so all of them share the width 0.5.
        /// UpdateCurrent derives a quarter of that width for its inner symbols.
        /// </summary>
        private static TUIPen GetNextBatch(TUIColor SomeList)
        {
            return TUIPen.Create(SomeList, 0.5);
        }

        //Red brush for 3 Item CellIndicators
        private TUIBrush ReadBlobIndex(TUIRectangle ShortValue) { return TUILinearGradientBrush.Create(ShortValue, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, false); }
        //Green pen for 3 Item CellIndicators
        private TUIPen AddNamedItem() { return GetNextBatch(TUIColor.FromArgb(35, 95, 30)); }
        //Green brush for 3 Item CellIndicators
        private TUIBrush Test1747Case2(TUIRectangle SimpleValue) { return TUILinearGradientBrush.Create(SimpleValue, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, false); }
        //Yellow pen for 3 Item CellIndicators
        private TUIPen HasNoValue() { return GetNextBatch(TUIColor.FromArgb(200, 175, 80)); }
        //Yellow brush for 3 Item CellIndicators
        private TUIBrush ObjectEvents(TUIRectangle MovementType) { return TUILinearGradientBrush.Create(MovementType, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, false); }

        /// <summary>
        /// Pen for three-icon sets: 0 red, 1 yellow, and any other value, negative ones included,
        /// green.
        /// </summary>
        private TUIPen InitMembers(int ListItemValue)
        {
            switch (ListItemValue)
            {
                case 0:
                    return AddProperties();
                case 1:
                    return HasNoValue();
                default:
                    return AddNamedItem();
            }
        }

        /// <summary>
        /// Brush counterpart of InitMembers with the same index mapping, so a pen and brush chosen
        /// by one index always match in color.
        /// </summary>
        private TUIBrush CompareFloat(TUIRectangle Counter9, int Listeners)
        {
            switch (Listeners)
            {
                case 0:
                    return ReadBlobIndex(Counter9);
                case 1:
                    return ObjectEvents(Counter9);
                default:
                    return Test1747Case2(Counter9);
            }
        }

        /// <summary>
        /// Pen for four-icon sets: 0 red, 1 and 2 yellow, anything else green.
        /// </summary>
        private TUIPen GetSalt(int FromAssetPath)
        {
            switch (FromAssetPath)
            {
                case 0:
                    return AddProperties();
                case 1:
                case 2:
                    return HasNoValue();
                default:
                    return AddNamedItem();
            }
        }

        /// <summary>
        /// Brush counterpart of GetSalt with the same mapping: 0 red, 1 and 2 yellow, else green.
        /// </summary>
        private TUIBrush GetLines3(TUIRectangle ShowHelp, int EffectiveName)
        {
            switch (EffectiveName)
            {
                case 0:
                    return ReadBlobIndex(ShowHelp);
                case 1:
                case 2:
                    return ObjectEvents(ShowHelp);
                default:
                    return Test1747Case2(ShowHelp);
            }
        }

        /// <summary>
        /// Pen for four traffic lights: 0 black, 1 red, 2 yellow, anything else green.
        /// </summary>
        private TUIPen CompareBinary(int FieldCount)
        {
            switch (FieldCount)
            {
                case 0:
                    return HandleKey();
                case 1:
                    return AddProperties();
                case 2:
                    return HasNoValue();
                default:
                    return AddNamedItem();
            }
        }

        /// <summary>
        /// Brush counterpart of CompareBinary: 0 the dark gradient, 1 red, 2 yellow, anything else
        /// green.
        /// </summary>
        private TUIBrush MaybeBox(TUIRectangle SchedulerName, int UseDBLocks)
        {
            switch (UseDBLocks)
            {
                case 0:
                    return GetMeanColor(SchedulerName);
                case 1:
                    return ReadBlobIndex(SchedulerName);
                case 2:
                    return ObjectEvents(SchedulerName);
                default:
                    return Test1747Case2(SchedulerName);
            }
        }


        /// <summary>
        /// Pen for five-icon sets: 0 red, 1 to 3 yellow, anything else green.
        /// </summary>
        private TUIPen AddVariables(int TryToken)
        {
            switch (TryToken)
            {
                case 0:
                    return AddProperties();
                case 1:
                case 2:
                case 3:
                    return HasNoValue();
                default:
                    return AddNamedItem();
            }
        }

        /// <summary>
        /// Brush counterpart of AddVariables with the same five-icon mapping.
        /// </summary>
        private TUIBrush CoalesceTest(TUIRectangle IsOneInteger, int IsObsolete)
        {
            switch (IsObsolete)
            {
                case 0:
                    return ReadBlobIndex(IsOneInteger);
                case 1:
                case 2:
                case 3:
                    return ObjectEvents(IsOneInteger);
                default:
                    return Test1747Case2(IsOneInteger);
            }
        }


        /// <summary>
        /// Solid fills for the four red-to-black circles: 0 black, 1 gray, 2 light red, anything
        /// else full red.
        /// </summary>
        private TUIBrush GetSet(int ModifierToken)
        {
            switch (ModifierToken)
            {
                case 0:
                    return TUISolidBrush.Create(Colors.Black);
                case 1:
                    return TUISolidBrush.Create(TUIColor.FromArgb(191, 191, 191));
                case 2:
                    return TUISolidBrush.Create(TUIColor.FromArgb(255, 141, 137));
                default:
                    return TUISolidBrush.Create(TUIColor.FromArgb(255, 0, 0));
            }
        }

        /// <summary>
        /// Pen for the red-to-black circles; it returns null for every index.
        /// </summary>
        private TUIPen DrawHistogram(int RememberMeText) { return null; }

        /// <summary>
        /// These tables hold x,y pairs scaled onto the icon rectangle. FindRoot reads this one on
        /// an 8-unit grid, and VaryBy reads Macros on a 16-unit grid.
        /// </summary>
        private static readonly int[] ConditionFalse = new int[] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };

        private static readonly int[] Macros = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };


        /// <summary>
        /// Read on a 32-unit grid as the left half of a star outline. TestValues mirrors it into a
        /// full star, and HtmlDecode builds a half star from it.
        /// </summary>
        private static readonly int[] CurrentStatus = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };


        /// <summary>
        /// Maps each x,y pair of StateReason onto the rectangle, treating the table as a grid of
        /// AllAfter units: x = Left + value·Width/AllAfter, and y likewise from Top and Height. For
        /// example, the pair (4, 8) with AllAfter 8 on a 16 by 16 rectangle at (10, 0) gives the
        /// point (18, 16). A trailing unpaired value is dropped by the integer division.
        /// </summary>
        private static TPointF[] RaiseEvents(TUIRectangle KeepFileOpen, int[] StateReason, double AllAfter)
        {
            TPointF[] Points = new TPointF[StateReason.Length / 2];
            for (int i = 0; i < Points.Length; i++)
            {
                double w = KeepFileOpen.Left + ((StateReason[i * 2]) * KeepFileOpen.Width) / AllAfter;
                Points[i] = new TPointF(w, KeepFileOpen.Top + ((StateReason[i * 2 + 1]) * KeepFileOpen.Height) / AllAfter);
            }
            return Points;
        }

        /// <summary>
        /// Builds a half star. The pairs are mapped as in RaiseEvents, except that x is measured
        /// leftward from Right when ColorReference is true, which gives the mirrored half. Two
        /// points are then appended: a copy of the first point, and a point at the first point's x
        /// on the rectangle's vertical center. The 12-value CurrentStatus table thus yields 6
        /// mapped points plus 2, or 8 in all.
        /// </summary>
        private static TPointF[] HtmlDecode(TUIRectangle Constructor, int[] Repeatcount, double Directories, bool ColorReference)
        {
            TPointF[] Points = new TPointF[Repeatcount.Length / 2 + 2];
            for (int i = 0; i < Points.Length - 2; i++)
            {
                double w = (ColorReference) ? Constructor.Right - (Repeatcount[i * 2]) * Constructor.Width / Directories : Constructor.Left + ((Repeatcount[i * 2]) * Constructor.Width) / Directories;
                Points[i] = new TPointF(w, Constructor.Top + ((Repeatcount[i * 2 + 1]) * Constructor.Height) / Directories);
            }
            Points[Points.Length - 2] = Points[0];
            Points[Points.Length - 1] = new TPointF(Points[0].X, Constructor.Top + Constructor.Height / 2);
            return Points;
        }

        /// <summary>
        /// Builds a full star outline from a half-outline table. The first loop maps every pair
        /// from Left. The second loop mirrors only the inner pairs, 1 through n-2, measuring from
        /// Right, and writes them from the end of the array backwards, so the outline goes down one
        /// side and back up the other. Because the first and last pairs are not mirrored, the array
        /// holds Length - 2 points: 6 mapped plus 4 mirrored, 10 in all, for the 12-value table.
        /// </summary>
        private static TPointF[] TestValues(TUIRectangle SalePrice, int[] ThisParam, double GotoToken)
        {
            TPointF[] Points = new TPointF[ThisParam.Length - 2];
            for (int i = 0; i < ThisParam.Length / 2; i++)
            {
                double w = SalePrice.Left + ((ThisParam[i * 2]) * SalePrice.Width) / GotoToken;
                Points[i] = new TPointF(w, SalePrice.Top + ((ThisParam[i * 2 + 1]) * SalePrice.Height) / GotoToken);
            }
            for (int i = 1; i < ThisParam.Length / 2 - 1; i++)
            {
                double w = SalePrice.Right - ((ThisParam[i * 2]) * SalePrice.Width) / GotoToken;
                // Points.Length - i fills slots from the end, so in a 10-point array mirrored pair
                // 1 lands at index 9 and pair 4 at index 6.
                Points[Points.Length - i] = new TPointF(w, SalePrice.Top + ((ThisParam[i * 2 + 1]) * SalePrice.Height) / GotoToken);
            }
            return Points;
        }
        //Draws the down arrow with a specific pen and brush.
        private void GetConsumer(TUIPen MaximumAge, TUIBrush Variable, TUIRectangle NotOrdered) { Secondary.GetStateAsync(MaximumAge, Variable, RemoveAccent(NotOrdered)); }

        //Gives the points for a down arrow
        private static TPointF[] RemoveAccent(TUIRectangle UrlPrefix)
        {
            // Seven-point outline. The shaft is half the width wide and runs from Top to
            // mid-height; the head spans the full width and narrows to its tip at the bottom
            // center.
            return new TPointF[]
            {
                new TPointF(UrlPrefix.Left + UrlPrefix.Width/4.0,UrlPrefix.Top),
                new TPointF(UrlPrefix.Right - UrlPrefix.Width/4.0,UrlPrefix.Top),
                new TPointF(UrlPrefix.Right - UrlPrefix.Width/4.0,UrlPrefix.Top+UrlPrefix.Height/2.0),
                new TPointF(UrlPrefix.Right,UrlPrefix.Top+UrlPrefix.Height/2.0),
                new TPointF(UrlPrefix.Left + UrlPrefix.Width/2.0,UrlPrefix.Bottom),
                new TPointF(UrlPrefix.Left,UrlPrefix.Top+UrlPrefix.Height/2.0),
                new TPointF(UrlPrefix.Left + UrlPrefix.Width/4.0,UrlPrefix.Top+UrlPrefix.Height/2.0)
            };
        }

        //Draws a up arrow with a specific pen and brush.
        private void ResetBatch(TUIPen Endtime, TUIBrush DbType, TUIRectangle Descrption)
        {
            // RemoveAccent's outline flipped top to bottom: the shaft starts at Bottom and the tip
            // sits at the top center.
            Secondary.GetStateAsync(Endtime, DbType, new TPointF[]
            {
                new TPointF(Descrption.Left + Descrption.Width/4.0,Descrption.Bottom),
                new TPointF(Descrption.Right - Descrption.Width/4.0,Descrption.Bottom),
                new TPointF(Descrption.Right - Descrption.Width/4.0,Descrption.Top+Descrption.Height/2.0),
                new TPointF(Descrption.Right,Descrption.Top+Descrption.Height/2.0),
                new TPointF(Descrption.Left + Descrption.Width/2.0,Descrption.Top),
                new TPointF(Descrption.Left,Descrption.Top+Descrption.Height/2.0),
                new TPointF(Descrption.Left + Descrption.Width/4.0,Descrption.Top+Descrption.Height/2.0)
            });
        }

        //Draws a right arrow with a specific pen and brush.
        private void SchedulePurge(TUIPen DeltaSinceLast, TUIBrush NoEncryption, TUIRectangle HasSet)
        {
            // The same arrow turned to point right. The shaft is half the height tall and runs
            // from Left to the horizontal center; the tip is at the middle of the right edge.
            Secondary.GetStateAsync(DeltaSinceLast, NoEncryption, new TPointF[]
            {
                new TPointF(HasSet.Left,HasSet.Top+HasSet.Height/4.0),
                new TPointF(HasSet.Left,HasSet.Bottom-HasSet.Height/4.0),
                new TPointF(HasSet.Left + HasSet.Width/2.0,HasSet.Bottom-HasSet.Height/4.0),
                new TPointF(HasSet.Left + HasSet.Width/2.0,HasSet.Bottom),
                new TPointF(HasSet.Right,HasSet.Top+HasSet.Height/2.0),
                new TPointF(HasSet.Left + HasSet.Width/2.0,HasSet.Top),
                new TPointF(HasSet.Left + HasSet.Width/2.0,HasSet.Top+HasSet.Height/4.0)
            });
        }

        //Draws a down arrow rotated by the given angle in degrees.
        private void BuildBsonTrie(TUIPen CreationTime, TUIBrush ShowAsPopup, TUIRectangle Optimisation, double ByteValue)
        {
            // Rotates the down-arrow outline about the rectangle's center by an angle given in
            // degrees. Since y grows toward Bottom, the downward tip direction (0, 1) becomes
            // (0.71, 0.71), down-right, at -45 degrees. At -135 degrees it becomes (0.71, -0.71),
            // up-right. These are the only two angles the arrow dispatchers pass.
            TPointF[] Points = RemoveAccent(Optimisation);

            double AngleRad = ByteValue * Math.PI / 180;
            double sinus = Math.Sin(AngleRad);
            double cosinus = Math.Cos(AngleRad);

            double cx = Optimisation.Left + Optimisation.Width / 2;
            double cy = Optimisation.Top + Optimisation.Height / 2;

            TPointF[] NewPoints = new TPointF[Points.Length];
            for (int i = 0; i < Points.Length; i++)
            {
                double Px = Points[i].X;
                double Py = Points[i].Y;
                double X = Px - cx;
                double Y = Py - cy;

                // Rotates the offset (X, Y) from the center with the standard 2D rotation, then
                // shifts it back by (cx, cy) into rectangle coordinates.
                NewPoints[i] = new TPointF(cx + X * cosinus - Y * sinus, cy + (X * sinus + Y * cosinus));
            }
            Secondary.GetStateAsync(CreationTime, ShowAsPopup, NewPoints);
        }

        /// <summary>
        /// Three-direction arrow dispatcher: 0 down, 1 right, 2 up; any other index draws nothing.
        /// </summary>
        private void TestLogicalNot(int IsExtension, TUIPen TabIndex, TUIBrush RBracketToken, TUIRectangle FixedLength)
        {
            switch (IsExtension)
            {
                case 0:
                    GetConsumer(TabIndex, RBracketToken, FixedLength);
                    break;
                case 1:
                    SchedulePurge(TabIndex, RBracketToken, FixedLength);
                    break;
                case 2:
                    ResetBatch(TabIndex, RBracketToken, FixedLength);
                    break;
            }
        }

        /// <summary>
        /// Four-direction dispatcher: 0 down, 1 down-right, 2 up-right, 3 up; any other index draws
        /// nothing.
        /// </summary>
        private void IsInputKey(int UniqueKey, TUIPen ShadowSize, TUIBrush SecretLength, TUIRectangle Venues)
        {
            switch (UniqueKey)
            {
                case 0:
                    GetConsumer(ShadowSize, SecretLength, Venues);
                    break;
                case 1:
                    BuildBsonTrie(ShadowSize, SecretLength, Venues, -45);
                    break;
                case 2:
                    BuildBsonTrie(ShadowSize, SecretLength, Venues, -135);
                    break;
                case 3:
                    ResetBatch(ShadowSize, SecretLength, Venues);
                    break;
            }
        }

        /// <summary>
        /// Five-direction dispatcher: 0 down, 1 down-right, 2 right, 3 up-right, 4 up; any other
        /// index draws nothing.
        /// </summary>
        private void PrintMagnitude(int FormattingMode, TUIPen NumberToReturn, TUIBrush AttributeCount, TUIRectangle IsPaused)
        {
            switch (FormattingMode)
            {
                case 0:
                    GetConsumer(NumberToReturn, AttributeCount, IsPaused);
                    break;
                case 1:
                    BuildBsonTrie(NumberToReturn, AttributeCount, IsPaused, -45);
                    break;
                case 2:
                    SchedulePurge(NumberToReturn, AttributeCount, IsPaused);
                    break;
                case 3:
                    BuildBsonTrie(NumberToReturn, AttributeCount, IsPaused, -135);
                    break;
                case 4:
                    ResetBatch(NumberToReturn, AttributeCount, IsPaused);
                    break;
            }
        }


        //Draws a flag with a specific pen and brush.
        private void FormatMessage(TUIPen ColumnTemplate, TUIBrush ZOrder, TUIRectangle PrefixString)
        {
            // The flag is laid out on an 8 by 8 grid of the rectangle. The pole is drawn first, as
            // a line through Secondary.TestMoveTo from one eighth in at the top to two eighths in
            // at the bottom eighth. The cloth polygon is then sent to Secondary.CreateBehavior
            // with the caller's pen and brush.
            double Width = PrefixString.Width / 8;
            double Height = PrefixString.Height / 8;
            // The pole pen is created and disposed here, apart from the caller's pen, so the pole
            // is gray for every flag color.
            using (TUIPen GraphPen = MapIdProperty())
                Secondary.TestMoveTo(GraphPen, PrefixString.Left + Width, PrefixString.Top + Height, PrefixString.Left + 2 * Width, PrefixString.Bottom - Height);
            Secondary.CreateBehavior(ColumnTemplate, ZOrder, new TPointF[]
                {
                    new TPointF(PrefixString.Left + Width,PrefixString.Top+Height),
                    new TPointF(PrefixString.Left + 2*Width,PrefixString.Top+Height/2.0),
                    new TPointF(PrefixString.Left + 5*Width,PrefixString.Top+3 * Height/2.0),
                    new TPointF(PrefixString.Right - 2*Width,PrefixString.Top+2*Height),
                    new TPointF(PrefixString.Left + 5*Width,PrefixString.Top+7*Height/2.0),
                    new TPointF(PrefixString.Left + 2*Width,PrefixString.Top+5*Height/2.0),
                    new TPointF(PrefixString.Left + 3*Width/2.0,PrefixString.Top + 9*Height/2.0),
                    new TPointF(PrefixString.Left + 3*Width/2.0,PrefixString.Top + 9*Height/2.0),
                    new TPointF(PrefixString.Left + 3*Width/2.0,PrefixString.Top + 9*Height/2.0),
                    new TPointF(PrefixString.Left + Width,PrefixString.Top+Height)
                });
        }

        //Draws a circle with a specific pen and brush.
        private void ForMessage(TUIPen LowerDashes, TUIBrush NotFor, TUIRectangle IsPartial)
        {
            // The center and radii passed to PropertyChain.TryHandleUndo are the rectangle's
            // center and its half width and half height. StarSides holds 2π and is the last angle
            // argument, after 0.0 and 0.0.
            double Rw = IsPartial.Width / 2;
            double Rh = IsPartial.Height / 2;
            double StarSides = 6.2831853071795862;
            TPointF[] TabPoints = PropertyChain.TryHandleUndo(IsPartial.Left + Rw, IsPartial.Top + Rh, Rw, Rh, 0.0, 0.0, StarSides);
            Secondary.CreateBehavior(LowerDashes, NotFor, TabPoints);
        }

        /// <summary>
        /// Builds a wedge. The arc points come from PropertyChain.TryHandleUndo with NonceStrength
        /// and Accuracy as the last two arguments. Three points are then appended: a repeat of the
        /// last arc point, then the center twice, so the outline ends back at the center.
        /// </summary>
        private void VisitListInit(TUIPen PersistCommit, TUIBrush IsInterface, TUIRectangle DocumentType, double NonceStrength, double Accuracy)
        {
            double Rw = DocumentType.Width / 2;
            double Rh = DocumentType.Height / 2;
            TPointF[] Points = PropertyChain.TryHandleUndo(DocumentType.Left + Rw, DocumentType.Top + Rh, Rw, Rh, 0.0, NonceStrength, Accuracy);
            // Array.Resize keeps the existing points and adds three default entries, which the
            // next lines overwrite; after the resize, index Length - 4 holds the last arc point.
            Array.Resize<TPointF>(ref Points, Points.Length + 3);

            Points[Points.Length - 3] = Points[Points.Length - 4];
            Points[Points.Length - 2] = new TPointF(DocumentType.Left + Rw, DocumentType.Top + Rh);
            Points[Points.Length - 1] = new TPointF(DocumentType.Left + Rw, DocumentType.Top + Rh);
            Secondary.CreateBehavior(PersistCommit, IsInterface, Points);
        }

        /// <summary>
        /// Background for the traffic lights. It passes the host, the rectangle, no clipping and
        /// 0.2 to EventReaderEof.FindAllUsers, followed by the brush and then the pen.
        /// </summary>
        private void TestAlpha(TUIPen TotalSize, TUIBrush ProxyType, TUIRectangle JoinConditions) { EventReaderEof.FindAllUsers(Secondary, JoinConditions, TClippingStyle.None, 0.2, ProxyType, TotalSize); }

        //Draws a up pointing triangle
        private void BetterFunction(TUIPen IsCSSHack, TUIBrush MapPath, TUIRectangle VirtualMember)
        {
            // An equilateral triangle as wide as the rectangle is Width·√3/2 tall. TriangleBorder
            // splits the leftover height evenly above and below it. For a 20 by 20 rectangle the
            // triangle is about 17.32 tall with a border of about 1.34. When Height is smaller
            // than that triangle height, the border is negative and the triangle reaches past Top
            // and Bottom.
            double TriangleHeight = VirtualMember.Width * Math.Sqrt(3) / 2;
            double TriangleBorder = (VirtualMember.Height - TriangleHeight) / 2;
            Secondary.GetStateAsync(IsCSSHack, MapPath, new TPointF[] {
                new TPointF(VirtualMember.Left + VirtualMember.Width/2, VirtualMember.Top+TriangleBorder),
                new TPointF(VirtualMember.Left,VirtualMember.Bottom - TriangleBorder),
                new TPointF(VirtualMember.Right,VirtualMember.Bottom - TriangleBorder)
                });
        }

        //Draws a flat up pointing triangle
        private void StreamCopyTo(TUIPen BuiltinTypes, TUIBrush Centimeters, TUIRectangle String1)
        {
            // The height is half the width, so a 20 by 20 rectangle gets a 10-high triangle with a
            // 5-unit border above and below.
            double TriangleHeight = String1.Width / 2;
            double TriangleBorder = (String1.Height - TriangleHeight) / 2;
            Secondary.GetStateAsync(BuiltinTypes, Centimeters, new TPointF[] {
                new TPointF(String1.Left + String1.Width/2, String1.Top+TriangleBorder),
                new TPointF(String1.Left,String1.Bottom - TriangleBorder),
                new TPointF(String1.Right,String1.Bottom - TriangleBorder)
                });
        }

        //Draws a down pointing triangle
        private void ValidateDate(TUIPen PathInfo, TUIBrush BindableWidth, TUIRectangle HookFormSubmit)
        {
            // Same proportions as StreamCopyTo, flipped so the apex sits on the lower border line.
            double TriangleHeight = HookFormSubmit.Width / 2;
            double TriangleBorder = (HookFormSubmit.Height - TriangleHeight) / 2;
            Secondary.GetStateAsync(PathInfo, BindableWidth, new TPointF[] {
                new TPointF(HookFormSubmit.Left + HookFormSubmit.Width/2, HookFormSubmit.Bottom - TriangleBorder),
                new TPointF(HookFormSubmit.Left,HookFormSubmit.Top+TriangleBorder),
                new TPointF(HookFormSubmit.Right,HookFormSubmit.Top+TriangleBorder)
                });
        }

        //Draws a diamond
        private void IsAccessor(TUIPen InfoMessages, TUIBrush MyCookie, TUIRectangle UsingToken)
        {
            // The four points are the midpoints of the rectangle's edges, in the order top, left,
            // bottom, right.
            Secondary.GetStateAsync(InfoMessages, MyCookie, new TPointF[] {
                new TPointF(UsingToken.Left + UsingToken.Width/2, UsingToken.Top),
                new TPointF(UsingToken.Left,UsingToken.Top + UsingToken.Height/2),
                new TPointF(UsingToken.Left + UsingToken.Width/2,UsingToken.Bottom),
                new TPointF(UsingToken.Right,UsingToken.Top + UsingToken.Height/2)
                });
        }

        //Draws a check mark with a specific pen and brush.
        private void FindRoot(TUIPen LastExtent, TUIBrush NonceLength, TUIRectangle TokenLength) { Secondary.GetStateAsync(LastExtent, NonceLength, RaiseEvents(TokenLength, ConditionFalse, 8)); }

        //Draws an exclamation mark
        private void EntityProperty(TUIPen FSyncTrue, TUIBrush CanToggle, TUIRectangle TitleCaps)
        {
            // Both parts are rectangles given as left, top, width, height, each two eighths wide
            // and placed three eighths from the left so they are centered. The bar fills the top
            // 4.5 eighths. The dot runs from six eighths to the bottom, leaving a gap of 1.5
            // eighths between the two.
            Secondary.CompileQuery(FSyncTrue, CanToggle, TitleCaps.Left + TitleCaps.Width * 3.0 / 8, TitleCaps.Top, TitleCaps.Width * 2.0 / 8, TitleCaps.Height * 4.5 / 8);
            Secondary.CompileQuery(FSyncTrue, CanToggle, TitleCaps.Left + TitleCaps.Width * 3.0 / 8, TitleCaps.Top + TitleCaps.Height * 6.0 / 8, TitleCaps.Width * 2.0 / 8, TitleCaps.Height * 2.0 / 8);
        }

        //Draws a cross.
        private void VaryBy(TUIPen ShowBaseTypes, TUIBrush SimpleVersion, TUIRectangle ThreadLocks) { Secondary.GetStateAsync(ShowBaseTypes, SimpleVersion, RaiseEvents(ThreadLocks, Macros, 16)); }

        /// <summary>
        /// Sign dispatcher: 0 diamond, 1 equilateral up triangle, 2 circle; other indexes draw
        /// nothing.
        /// </summary>
        private void TemplateFor(int LiteralValue, TUIPen Projects, TUIBrush IsToken, TUIRectangle PropertyValue)
        {
            switch (LiteralValue)
            {
                case 0:
                    IsAccessor(Projects, IsToken, PropertyValue);
                    break;
                case 1:
                    BetterFunction(Projects, IsToken, PropertyValue);
                    break;
                case 2:
                    ForMessage(Projects, IsToken, PropertyValue);
                    break;
            }
        }

        /// <summary>
        /// Draws the colored circle first and then the white symbol on top of it. The inner pen
        /// keeps the outer pen's color at a quarter of its width, 0.125 for the 0.5 pens from
        /// GetNextBatch. The cross is inset by a sixth of the size, and the exclamation and check
        /// marks by an eighth.
        /// </summary>
        private void UpdateCurrent(int TheString2, TUIPen PoolSize, TUIBrush AnotherId, TUIRectangle WasProcessed)
        {
            ForMessage(PoolSize, AnotherId, WasProcessed);
            // Bkg and InnerIcon are created on every call and disposed after the switch. This
            // happens even for an index outside 0 to 2, where only the circle is drawn.
            using (TUIBrush Bkg = TUISolidBrush.Create(Colors.White))
            using (TUIPen InnerIcon = TUIPen.Create(PoolSize.Color, PoolSize.Width / 4))
            {
                switch (TheString2)
                {
                    case 0:
                        VaryBy(InnerIcon, Bkg, TUIRectangle.Inflate(WasProcessed, -WasProcessed.Width / 6, -WasProcessed.Height / 6));
                        break;
                    case 1:
                        EntityProperty(InnerIcon, Bkg, TUIRectangle.Inflate(WasProcessed, -WasProcessed.Width / 8, -WasProcessed.Height / 8));
                        break;
                    case 2:
                        FindRoot(InnerIcon, Bkg, TUIRectangle.Inflate(WasProcessed, -WasProcessed.Width / 8, -WasProcessed.Height / 8));
                        break;
                }
            }
        }
        /// <summary>
        /// Uncircled symbols: the caller's colored pen and brush draw the cross, exclamation mark
        /// or check mark directly, inset by a sixteenth of the size.
        /// </summary>
        private void TestQuery(int EventParsing, TUIPen PeopleCustom, TUIBrush CommandNames, TUIRectangle ToolbarOrder)
        {
            switch (EventParsing)
            {
                case 0:
                    VaryBy(PeopleCustom, CommandNames, TUIRectangle.Inflate(ToolbarOrder, -ToolbarOrder.Width / 16, -ToolbarOrder.Height / 16));
                    break;
                case 1:
                    EntityProperty(PeopleCustom, CommandNames, TUIRectangle.Inflate(ToolbarOrder, -ToolbarOrder.Width / 16, -ToolbarOrder.Height / 16));
                    break;
                case 2:
                    FindRoot(PeopleCustom, CommandNames, TUIRectangle.Inflate(ToolbarOrder, -ToolbarOrder.Width / 16, -ToolbarOrder.Height / 16));
                    break;
            }
        }

        //Draws four rating bars of growing height
        private void MakeJsonPost(TUIRectangle Account, int HandlerType, TUIPen HandlerName, TUIPen ImageUrl, TUIBrush Responses, TUIBrush MaxMessageSize)
        {
            // The width is split into four columns of width w, with a gap d on each side of a bar,
            // and the height into four steps of h. Bar r is (r+1)·h tall with its top at (3−r)·h,
            // so every bar ends at Bottom. For a 40 by 40 rectangle, w = 10, d = 2 and h = 10, so
            // bar 0 starts at Left+2, Top+30 and is 6 wide and 10 tall.
            double w = Account.Width / 4;
            double d = Account.Width / 20;
            double h = Account.Height / 4;

            for (int r = 0; r < 4; r++)
            {
                // Bars with r below HandlerType get the filled pen and brush and the rest get the
                // empty ones. HandlerType 0 therefore fills no bar, and 4 or more fills all of
                // them.
                TUIBrush curBrush = r < HandlerType ? Responses : MaxMessageSize;
                TUIPen curPen = r < HandlerType ? HandlerName : ImageUrl;
                Secondary.CompileQuery(curPen, curBrush, Account.Left + w * r + d, Account.Top + (3 - r) * h, w - 2 * d, (r + 1) * h);
            }
        }

        //Draws 4 boxes
        private void InsertCalendar(TUIRectangle HasSymbols, int RawValues, TUIPen WebSiteName, TUIPen ExceptionRef, TUIBrush Venues, TUIBrush IntValue)
        {
            // Two columns and two rows: r % 2 picks the column and r / 2 the row, so boxes fill
            // left to right and then top to bottom. Each box is inset by a twentieth of the size
            // on every side. A 40 by 40 rectangle gives 16 by 16 boxes, the first starting at
            // Left+2, Top+2.
            double w = HasSymbols.Width / 2;

            double dx = HasSymbols.Width / 20;
            double h = HasSymbols.Height / 2;
            double dy = HasSymbols.Height / 20;

            for (int r = 0; r < 4; r++)
            {
                // Boxes with r below RawValues are filled, so RawValues 0 fills none and 4 or more
                // fills all four.
                TUIBrush curBrush = r < RawValues ? Venues : IntValue;
                TUIPen curPen = r < RawValues ? WebSiteName : ExceptionRef;
                Secondary.CompileQuery(curPen, curBrush, HasSymbols.Left + w * (r % 2) + dx, HasSymbols.Top + (r / 2) * h + dy, w - 2 * dx, h - 2 * dy);
            }
        }

        //Draws a triangle or a dash
        private void CreateAnchor(int FilteredItems, TUIPen SigningHost, TUIBrush CreationDate, TUIRectangle IsLiteral)
        {
            // Triangle dispatcher: 0 a down triangle, 2 a flat up triangle, and 1 a full-width
            // dash running from three to five eighths of the height, centered vertically.
            switch (FilteredItems)
            {
                case 0:
                    ValidateDate(SigningHost, CreationDate, IsLiteral);
                    break;
                case 1:
                    Secondary.CompileQuery(SigningHost, CreationDate, IsLiteral.Left, IsLiteral.Top + IsLiteral.Height * 3.0 / 8, IsLiteral.Width, IsLiteral.Height * 2.0 / 8);
                    break;
                case 2:
                    StreamCopyTo(SigningHost, CreationDate, IsLiteral);
                    break;
            }
        }

        //Draws an empty, half filled or full star
        private void PutBlobImpl(int PreviewLink, TUIPen EndColor, TUIPen IsSerializable, TUIBrush IsReturnValue, TUIRectangle Commands)
        {
            // Index 0 draws the whole star in the empty style. Index 1 draws the half measured
            // from Right in the empty style, then the half measured from Left in yellow. Any other
            // index, negative ones included, draws the full yellow star.
            switch (PreviewLink)
            {
                case 0:
                    CanAdd(EndColor, Secondary.SourceTypeID, Commands);
                    break;
                case 1:
                    GetPoints5(EndColor, Secondary.SourceTypeID, Commands, true);
                    GetPoints5(IsSerializable, IsReturnValue, Commands, false);
                    break;
                default:
                    CanAdd(IsSerializable, IsReturnValue, Commands);
                    break;
            }
        }

        /// <summary>
        /// Half star: FidOrder true measures x from the right edge, and false measures it from the
        /// left edge.
        /// </summary>
        private void GetPoints5(TUIPen FillShape, TUIBrush ReturnToUrl, TUIRectangle RelyingParty, bool FidOrder)
        {
            Secondary.GetStateAsync(FillShape, ReturnToUrl, HtmlDecode(RelyingParty, CurrentStatus, 32, FidOrder));
        }

        /// <summary>
        /// Full star: TestValues maps the 12-value half table and mirrors it on the 32-unit grid.
        /// </summary>
        private void CanAdd(TUIPen IsVector, TUIBrush TraceEventType, TUIRectangle SmtpServer)
        {
            Secondary.GetStateAsync(IsVector, TraceEventType, TestValues(SmtpServer, CurrentStatus, 32));
        }
    }
}
