/*
 * Turns a conditional-format icon set and an icon index into pen, brush and geometry calls on the
 * LocalBinding held in SnapshotData. BlobSizeHeader switches on the icon set and passes the
 * rectangle and index to one per-set method. That method picks a pen and brush, usually from
 * selectors keyed by the index, then calls a shape router that switches on the index again and
 * computes points, ellipses or bars from the rectangle. Pens and brushes created here are disposed
 * by using blocks once the shape calls return, while those read from SnapshotData members are only
 * borrowed. The integer tables at the end give outlines as coordinate pairs on a fixed grid that
 * is scaled to the rectangle.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Provides support for condition formats icon sets drawing.
    /// This is an internal class, you should not use it directly.
    /// </summary>
    internal class CV_special2
    {
        #region Fields
        /// <summary>
        /// Receives every shape call and supplies the shared pens and brushes (MessageLog,
        /// DotToken, PaddingFactor). The constructor sets it and nothing replaces it, so an
        /// instance always works against the same binding.
        /// </summary>
        private FlexCel.Core.LocalBinding SnapshotData;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new CV_special2 instance that will be used to draw icon sets.
        /// </summary>
        public CV_special2(FlexCel.Core.LocalBinding FixedInstances)
        {
            // No null check is made here; a null binding only surfaces when the first shape call
            // dereferences it.
            SnapshotData = FixedInstances;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Use this method to draw an icon set in a given position.
        /// </summary>
        public void BlobSizeHeader(FlexCel.Core.TUIRectangle Position, FlexCel.Core.TCondFmtIconSet HttpEndPoint, int Editing)
        {
            // Editing is the icon index inside the set and is passed through unchanged; each
            // branch only chooses which per-set method builds the pen, brush and shape. An icon
            // set value with no case falls through the switch and nothing is drawn.
            switch (HttpEndPoint)
            {
                case FlexCel.Core.TCondFmtIconSet.Set3Arrows:
                    // Index 0, index 1 and any other value select the first, second and third
                    // colour pair through LineLeft and Repeat, and InNamespace picks the shape
                    // from the same index.
                    TestMinLocal(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set3ArrowsGray:
                    // Same shapes as the coloured variant, but GetIndent and FindPath ignore the
                    // index, so every icon of this set shares one grey gradient and one pen.
                    YahooFinance(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set3Flags:
                    NavigatorDone(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set3TrafficLights1:
                    AreEquivalent(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set3TrafficLights2:
                    GetCriteria(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set3Signs:
                    ListContinuous(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set3Symbols:
                    AssertRunning(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set3Symbols2:
                    PrintMethods(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set4Arrows:
                    PersistCommit(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set4ArrowsGray:
                    HandleInclude(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set4RedToBlack:
                    LoadDefault(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set4Rating:
                    WhileTrue(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set4TrafficLights:
                    ToMessage(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set5Arrows:
                    ToList(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set5ArrowsGray:
                    DeleteLayout(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set5Rating:
                    DeleteLayer(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set5Quarters:
                    Extends(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set3Triangles:
                    GetByte(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set3Stars:
                    ContainsValue(Position, Editing);
                    break;

                case FlexCel.Core.TCondFmtIconSet.Set5Boxes:
                    ReadPosMap(Position, Editing);
                    break;
            }
        }

        /// <summary>
        /// The brush is created before the pen, and both are disposed in reverse order when
        /// InNamespace returns. InNamespace only draws for indexes 0 to 2, so any other index still
        /// creates and disposes the pair without drawing anything.
        /// </summary>
        private void TestMinLocal(FlexCel.Core.TUIRectangle LongCaption, int MoreBlarg)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = LineLeft(LongCaption, MoreBlarg))
            using (FlexCel.Core.TUIPen Quick_Handler = Repeat(MoreBlarg))
            {
                InNamespace(MoreBlarg, Quick_Handler, Tempo3, LongCaption);
            }
        }
        private void YahooFinance(FlexCel.Core.TUIRectangle EncodedMacKey, int FormName)
        {
            using (FlexCel.Core.TUIBrush A = GetIndent(EncodedMacKey))
            using (FlexCel.Core.TUIPen TryMyPen = FindPath())
            {
                InNamespace(FormName, TryMyPen, A, EncodedMacKey);
            }
        }
        /// <summary>
        /// Colours follow the index as in the coloured three-icon sets, but SetCaret builds the
        /// same outline for every index, so only the colour tells icons apart.
        /// </summary>
        private void NavigatorDone(FlexCel.Core.TUIRectangle TopMessage, int Request)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = LineLeft(TopMessage, Request))
            using (FlexCel.Core.TUIPen Quick_Handler = Repeat(Request))
            { 
                SetCaret(Quick_Handler, Tempo3, TopMessage);
            }
        }
        /// <summary>
        /// The index only selects colours; the shape is always the full ellipse from TestTrue
        /// spanning the whole rectangle.
        /// </summary>
        private void AreEquivalent(FlexCel.Core.TUIRectangle PolicyUrl, int LastDocument)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = LineLeft(PolicyUrl, LastDocument))
            using (FlexCel.Core.TUIPen Quick_Handler = Repeat(LastDocument))
            {
                TestTrue(Quick_Handler, Tempo3, PolicyUrl);
            }
        }
        /// <summary>
        /// LoadDefinition is called first with the shared MessageLog pen and PaddingFactor brush
        /// over the whole rectangle, and only then is the coloured ellipse passed on, on a
        /// rectangle reduced through Inflate by an eighth of width and height. For a 40 by 24
        /// rectangle, Inflate receives -5 and -3.
        /// </summary>
        private void GetCriteria(FlexCel.Core.TUIRectangle ExcludePaths, int GridFS)
        {
            LoadDefinition(SnapshotData.MessageLog, SnapshotData.PaddingFactor, ExcludePaths);
            using (FlexCel.Core.TUIBrush Tempo3 = LineLeft(ExcludePaths, GridFS))
            using (FlexCel.Core.TUIPen Quick_Handler = Repeat(GridFS))
            {
                TestTrue(Quick_Handler, Tempo3, FlexCel.Core.TUIRectangle.Inflate(ExcludePaths, -ExcludePaths.Width / 8, -ExcludePaths.Height / 8));
            }
        }
        /// <summary>
        /// Same colour selection as the other three-icon sets; RunDecodeTest maps indexes 0, 1 and
        /// 2 to a four-point diamond, a triangle and an ellipse.
        /// </summary>
        private void ListContinuous(FlexCel.Core.TUIRectangle HasFiles, int InnerText)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = LineLeft(HasFiles, InnerText))
            using (FlexCel.Core.TUIPen Quick_Handler = Repeat(InnerText))
            {
                RunDecodeTest(InnerText, Quick_Handler, Tempo3, HasFiles);
            }
        }
        /// <summary>
        /// CreateLocation first draws the coloured ellipse and then an inner symbol over it with a
        /// white brush, so the index picks both the colour and the symbol.
        /// </summary>
        private void AssertRunning(FlexCel.Core.TUIRectangle Venues, int GeneratedCss)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = LineLeft(Venues, GeneratedCss))
            using (FlexCel.Core.TUIPen Quick_Handler = Repeat(GeneratedCss))
            {
                CreateLocation(GeneratedCss, Quick_Handler, Tempo3, Venues);
            }
        }
        /// <summary>
        /// Unlike AssertRunning, no ellipse is drawn; the coloured pen and brush draw the symbol
        /// itself on a rectangle reduced by a sixteenth.
        /// </summary>
        private void PrintMethods(FlexCel.Core.TUIRectangle CryptoKeyStore, int ConsumerSecret)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = LineLeft(CryptoKeyStore, ConsumerSecret))
            using (FlexCel.Core.TUIPen Quick_Handler = Repeat(ConsumerSecret))
            {
                CtorNullMember(ConsumerSecret, Quick_Handler, Tempo3, CryptoKeyStore);
            }
        }
        /// <summary>
        /// The four-icon colour selectors TestDistinctDZ and TestUsername give indexes 1 and 2 the
        /// same middle colour pair, while ProcessAccept still gives each of the four indexes its
        /// own direction.
        /// </summary>
        private void PersistCommit(FlexCel.Core.TUIRectangle MethodTable, int Existing)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = TestDistinctDZ(MethodTable, Existing))
            using (FlexCel.Core.TUIPen Quick_Handler = TestUsername(Existing))
            {
                ProcessAccept(Existing, Quick_Handler, Tempo3, MethodTable);
            }
        }
        /// <summary>
        /// Grey variant of the four-direction set: GetIndent and FindPath ignore the index, and
        /// only the direction changes.
        /// </summary>
        private void HandleInclude(FlexCel.Core.TUIRectangle AcceptUrl, int FillSelection)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = GetIndent(AcceptUrl))
            using (FlexCel.Core.TUIPen Quick_Handler = FindPath())
            {
                ProcessAccept(FillSelection, Quick_Handler, Tempo3, AcceptUrl);
            }
        }
        /// <summary>
        /// The brush is a solid colour chosen by index in InterfaceNames. The pen comes from
        /// AddIfNotNull, which returns null, and a C# using statement accepts a null resource and
        /// simply skips disposing it.
        /// </summary>
        private void LoadDefault(FlexCel.Core.TUIRectangle CodeString, int ResponseStatus)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = InterfaceNames(ResponseStatus))
            using (FlexCel.Core.TUIPen Quick_Handler = AddIfNotNull(ResponseStatus))
            {
                TestTrue(Quick_Handler, Tempo3, CodeString);
            }
        }

        private void WhileTrue(FlexCel.Core.TUIRectangle CellEditor, int TextBrush)
        {
            using (FlexCel.Core.TUIPen Quick_Handler = ConvertToArray())
            using (FlexCel.Core.TUIPen _Quick_Handler2 = ReadAndResolve())
            using (FlexCel.Core.TUIBrush Tempo3 = IsSatisfied(CellEditor))
            using (FlexCel.Core.TUIBrush _Tempo3_2 = DecompileAsync())
                SmartParse(CellEditor, TextBrush + 1, Quick_Handler, _Quick_Handler2, Tempo3, _Tempo3_2);
        }
        /// <summary>
        /// AddButton and TestFreeze add their own pair at index 0 (GetOnUnix and Cancel2), so
        /// indexes 1, 2 and 3 or more reuse the three colour pairs that the three-icon sets give to
        /// 0, 1 and 2 or more.
        /// </summary>
        private void ToMessage(FlexCel.Core.TUIRectangle NotifyChange, int HasBeenStopped)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = AddButton(NotifyChange, HasBeenStopped))
            using (FlexCel.Core.TUIPen Quick_Handler = TestFreeze(HasBeenStopped))
            {
                TestTrue(Quick_Handler, Tempo3, NotifyChange);
            }
        }
        /// <summary>
        /// PageDown and DeleteById give indexes 1 to 3 the same middle colour pair, while
        /// AddBundles gives each of the five indexes its own direction.
        /// </summary>
        private void ToList(FlexCel.Core.TUIRectangle Contact, int NumberMoved)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = PageDown(Contact, NumberMoved))
            using (FlexCel.Core.TUIPen Quick_Handler = DeleteById(NumberMoved))
            {
                AddBundles(NumberMoved, Quick_Handler, Tempo3, Contact);
            }
        }
        private void DeleteLayout(FlexCel.Core.TUIRectangle Mapped, int Successors)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = GetIndent(Mapped))
            using (FlexCel.Core.TUIPen Quick_Handler = FindPath())
            {
                AddBundles(Successors, Quick_Handler, Tempo3, Mapped);
            }
        }
        /// <summary>
        /// Unlike WhileTrue, the index is passed as it is, so index 0 leaves all four bars unfilled
        /// and index 4 fills every bar.
        /// </summary>
        private void DeleteLayer(FlexCel.Core.TUIRectangle IsPartialOnly, int HasScopes)
        {
            using (FlexCel.Core.TUIPen Quick_Handler = ConvertToArray())
            using (FlexCel.Core.TUIPen _Quick_Handler2 = ReadAndResolve())
            using (FlexCel.Core.TUIBrush Tempo3 = IsSatisfied(IsPartialOnly))
            using (FlexCel.Core.TUIBrush _Tempo3_2 = DecompileAsync())
                SmartParse(IsPartialOnly, HasScopes, Quick_Handler, _Quick_Handler2, Tempo3, _Tempo3_2);
        }
        /// <summary>
        /// Only the shared SnapshotData pen and brushes are used, so nothing is created or disposed
        /// here. Indexes 0 and 4 draw one full ellipse with the DotToken or the PaddingFactor
        /// brush. Indexes 1 to 3 draw the DotToken ellipse and then call AfterRollback with -π/2
        /// and a last angle argument of 0, π/2 or π. Other indexes draw nothing.
        /// </summary>
        private void Extends(FlexCel.Core.TUIRectangle IsUnknownBang, int ViewModelType)
        {
            switch (ViewModelType)
            {
                case 0:
                    TestTrue(SnapshotData.MessageLog, SnapshotData.DotToken, IsUnknownBang);
                    break;

                case 1:
                    TestTrue(SnapshotData.MessageLog, SnapshotData.DotToken, IsUnknownBang);
                    AfterRollback(SnapshotData.MessageLog, SnapshotData.PaddingFactor, IsUnknownBang, -System.Math.PI / 2, 0);
                    break;

                case 2:
                    TestTrue(SnapshotData.MessageLog, SnapshotData.DotToken, IsUnknownBang);
                    AfterRollback(SnapshotData.MessageLog, SnapshotData.PaddingFactor, IsUnknownBang, -System.Math.PI / 2, System.Math.PI / 2);
                    break;

                case 3:
                    TestTrue(SnapshotData.MessageLog, SnapshotData.DotToken, IsUnknownBang);
                    AfterRollback(SnapshotData.MessageLog, SnapshotData.PaddingFactor, IsUnknownBang, -System.Math.PI / 2, System.Math.PI);
                    break;

                case 4:
                    TestTrue(SnapshotData.MessageLog, SnapshotData.PaddingFactor, IsUnknownBang);
                    break;
            }
        }
        /// <summary>
        /// MediaDirective maps index 0 to a triangle with its apex down, 1 to a horizontal bar
        /// across the middle and 2 to a triangle with its apex up.
        /// </summary>
        private void GetByte(FlexCel.Core.TUIRectangle IsTraceEnabled, int UpdateMD5)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = LineLeft(IsTraceEnabled, UpdateMD5))
            using (FlexCel.Core.TUIPen Quick_Handler = Repeat(UpdateMD5))
            {
                MediaDirective(UpdateMD5, Quick_Handler, Tempo3, IsTraceEnabled);
            }
        }
        /// <summary>
        /// Three resources are owned here: the DrawLine brush and SetUpProvider pen for the
        /// coloured part and the ReadAndResolve pen for the plain part. Note that SetIsRequired
        /// receives the ReadAndResolve pen before the SetUpProvider pen.
        /// </summary>
        private void ContainsValue(FlexCel.Core.TUIRectangle PaintBrushes, int CurrentContext)
        {
            using (FlexCel.Core.TUIBrush Tempo3 = DrawLine(PaintBrushes))
            using (FlexCel.Core.TUIPen Quick_Handler = SetUpProvider())
            using (FlexCel.Core.TUIPen _Quick_Handler2 = ReadAndResolve())
            {
                SetIsRequired(CurrentContext, _Quick_Handler2, Quick_Handler, Tempo3, PaintBrushes);
            }
        }
        /// <summary>
        /// Uses the same four pens and brushes as the rating sets, but AsHandled lays the cells out
        /// two by two; the index is the number of filled cells.
        /// </summary>
        private void ReadPosMap(FlexCel.Core.TUIRectangle TextSnapshot, int IsReadOnly)
        {
            using (FlexCel.Core.TUIPen Quick_Handler = ConvertToArray())
            using (FlexCel.Core.TUIPen _Quick_Handler2 = ReadAndResolve())
            using (FlexCel.Core.TUIBrush Tempo3 = IsSatisfied(TextSnapshot))
            using (FlexCel.Core.TUIBrush _Tempo3_2 = DecompileAsync())
                AsHandled(TextSnapshot, IsReadOnly, Quick_Handler, _Quick_Handler2, Tempo3, _Tempo3_2);
        }

        /// <summary>
        /// Like every gradient here, it is bounded by the whole icon rectangle at angle -45. Only
        /// ToMessage's index 0 reaches this brush, paired with Cancel2.
        /// </summary>
        private FlexCel.Core.TUIBrush GetOnUnix(FlexCel.Core.TUIRectangle LeaseId)
        {
            return FlexCel.Core.TUILinearGradientBrush.Create(LeaseId, FlexCel.Core.TUIColor.FromArgb(85, 85, 85), FlexCel.Core.TUIColor.FromArgb(0, 0, 0), -45, false);
        }

        private FlexCel.Core.TUIPen Cancel2()
        {
            return OnReceive(FlexCel.Core.TUIColor.FromArgb(0, 0, 0));
        }

        /// <summary>
        /// Fill for the filled bars and cells. The gradient is sized to the whole icon rectangle,
        /// not to each bar, so each bar shows its own slice of one gradient.
        /// </summary>
        private FlexCel.Core.TUIBrush IsSatisfied(FlexCel.Core.TUIRectangle ChildNodes)
        {
            return FlexCel.Core.TUILinearGradientBrush.Create(ChildNodes, FlexCel.Core.TUIColor.FromArgb(122, 152, 183), FlexCel.Core.TUIColor.FromArgb(48, 94, 142), -45, false);
        }
        /// <summary>
        /// Outline pen for filled bars and cells; ReadAndResolve is its counterpart for unfilled
        /// ones.
        /// </summary>
        private FlexCel.Core.TUIPen ConvertToArray()
        {
            return OnReceive(FlexCel.Core.TUIColor.FromArgb(0, 46, 95));
        }

        /// <summary>
        /// Used by the grey arrow sets and for SetCaret's separate line.
        /// </summary>
        private FlexCel.Core.TUIPen FindPath()
        {
            return OnReceive(FlexCel.Core.TUIColor.FromArgb(64, 64, 64));
        }

        /// <summary>
        /// Brush for the grey arrow sets, the same for every index.
        /// </summary>
        private FlexCel.Core.TUIBrush GetIndent(FlexCel.Core.TUIRectangle TooltipText)
        {
            return FlexCel.Core.TUILinearGradientBrush.Create(TooltipText, FlexCel.Core.TUIColor.FromArgb(190, 190, 190), FlexCel.Core.TUIColor.FromArgb(150, 150, 150), -45, false);
        }

        private FlexCel.Core.TUIPen ReadAndResolve()
        {
            return OnReceive(FlexCel.Core.TUIColor.FromArgb(162, 162, 162));
        }

        /// <summary>
        /// Solid brush for unfilled bars and cells; unlike the gradients, it needs no rectangle.
        /// </summary>
        private FlexCel.Core.TUIBrush DecompileAsync()
        {
            return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.TUIColor.FromArgb(213, 213, 213));
        }

        private FlexCel.Core.TUIPen VisualMode3()
        {
            return OnReceive(FlexCel.Core.TUIColor.FromArgb(144, 39, 27));
        }

        /// <summary>
        /// Every pen made by the selectors in this class goes through here and gets width 0.5.
        /// CreateLocation then derives a thinner pen from one of them.
        /// </summary>
        private static FlexCel.Core.TUIPen OnReceive(FlexCel.Core.TUIColor BadExtension)
        {
            return FlexCel.Core.TUIPen.Create(BadExtension, 0.5);
        }

        private FlexCel.Core.TUIBrush IsEndToken(FlexCel.Core.TUIRectangle Value2fff)
        {
            return FlexCel.Core.TUILinearGradientBrush.Create(Value2fff, FlexCel.Core.TUIColor.FromArgb(250, 170, 170), FlexCel.Core.TUIColor.FromArgb(240, 100, 100), -45, false);
        }

        private FlexCel.Core.TUIPen Test247()
        {
            return OnReceive(FlexCel.Core.TUIColor.FromArgb(35, 95, 30));
        }

        private FlexCel.Core.TUIBrush CloseBrace(FlexCel.Core.TUIRectangle LastUsedAt)
        {
            return FlexCel.Core.TUILinearGradientBrush.Create(LastUsedAt, FlexCel.Core.TUIColor.FromArgb(120, 200, 140), FlexCel.Core.TUIColor.FromArgb(70, 180, 100), -45, false);
        }

        private FlexCel.Core.TUIPen SetUpProvider()
        {
            return OnReceive(FlexCel.Core.TUIColor.FromArgb(200, 175, 80));
        }

        private FlexCel.Core.TUIBrush DrawLine(FlexCel.Core.TUIRectangle TypeProperty)
        {
            return FlexCel.Core.TUILinearGradientBrush.Create(TypeProperty, FlexCel.Core.TUIColor.FromArgb(255, 235, 180), FlexCel.Core.TUIColor.FromArgb(255, 215, 75), -45, false);
        }

        /// <summary>
        /// Index-to-pen selector shared by the three-icon sets: 0 gives VisualMode3, 1 gives
        /// SetUpProvider, and any other value, negatives included, gives Test247. LineLeft is its
        /// brush twin and must keep the same case split so the pen and brush of an icon match.
        /// </summary>
        private FlexCel.Core.TUIPen Repeat(int TypeIsArray)
        {
            switch (TypeIsArray)
            {
                case 0: return VisualMode3();
                case 1: return SetUpProvider();
                default: return Test247();
            }
        }

        /// <summary>
        /// Brush twin of Repeat with the same split: 0 gives IsEndToken, 1 gives DrawLine, anything
        /// else gives CloseBrace.
        /// </summary>
        private FlexCel.Core.TUIBrush LineLeft(FlexCel.Core.TUIRectangle Metrics, int KeyValue)
        {
            switch (KeyValue)
            {
                case 0: return IsEndToken(Metrics);
                case 1: return DrawLine(Metrics);
                default: return CloseBrace(Metrics);
            }
        }
        /// <summary>
        /// Four-icon variant where indexes 1 and 2 share the middle pen. For example, index 2 gives
        /// SetUpProvider and index 3 gives Test247.
        /// </summary>
        private FlexCel.Core.TUIPen TestUsername(int CommandResult)
        {
            switch (CommandResult)
            {
                case 0:
                    return VisualMode3();
                case 1:
                case 2:
                    return SetUpProvider();
                default:
                    return Test247();
            }
        }
        /// <summary>
        /// Brush twin of TestUsername, with the same case split so each icon's pen and brush match.
        /// </summary>
        private FlexCel.Core.TUIBrush TestDistinctDZ(FlexCel.Core.TUIRectangle RetryText, int TypeUnderTest)
        {
            switch (TypeUnderTest)
            {
                case 0:
                    return IsEndToken(RetryText);
                case 1:
                case 2:
                    return DrawLine(RetryText);
                default:
                    return CloseBrace(RetryText);
            }
        }
        /// <summary>
        /// Adds Cancel2 at index 0 and shifts the three-colour mapping up by one: index 1 gives
        /// VisualMode3, 2 gives SetUpProvider, and 3 or more gives Test247.
        /// </summary>
        private FlexCel.Core.TUIPen TestFreeze(int CallMethod)
        {
            switch (CallMethod)
            {
                case 0:
                    return Cancel2();
                case 1:
                    return VisualMode3();
                case 2:
                    return SetUpProvider();

                default:
                    return Test247();
            }
        }
        /// <summary>
        /// Brush twin of TestFreeze: GetOnUnix at 0, then IsEndToken, DrawLine and CloseBrace.
        /// </summary>
        private FlexCel.Core.TUIBrush AddButton(FlexCel.Core.TUIRectangle OffsetLayer, int OrderItem)
        {
            switch (OrderItem)
            {
                case 0:
                    return GetOnUnix(OffsetLayer);
                case 1:
                    return IsEndToken(OffsetLayer);
                case 2:
                    return DrawLine(OffsetLayer);
                default:
                    return CloseBrace(OffsetLayer);
            }
        }
        /// <summary>
        /// Five-icon variant: index 0 alone, indexes 1 to 3 share the middle pen, and 4 or more
        /// gets Test247.
        /// </summary>
        private FlexCel.Core.TUIPen DeleteById(int MinSize)
        {
            switch (MinSize)
            {
                case 0:
                    return VisualMode3();
                case 1:
                case 2:
                case 3:
                    return SetUpProvider();
                default:
                    return Test247();
            }
        }
        /// <summary>
        /// Brush twin of DeleteById, with the same split over 0, 1 to 3, and 4 or more.
        /// </summary>
        private FlexCel.Core.TUIBrush PageDown(FlexCel.Core.TUIRectangle IsDeleted, int MaxJsonLength)
        {
            switch (MaxJsonLength)
            {
                case 0:
                    return IsEndToken(IsDeleted);
                case 1:
                case 2:
                case 3:
                    return DrawLine(IsDeleted);
                default:
                    return CloseBrace(IsDeleted);
            }
        }
        /// <summary>
        /// Solid fills, one for each of indexes 0 to 2 and a shared one for 3 or more. Being solid,
        /// they take no rectangle.
        /// </summary>
        private FlexCel.Core.TUIBrush InterfaceNames(int Highlight)
        {
            switch (Highlight)
            {
                case 0: return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.Black);
                case 1: return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.TUIColor.FromArgb(191, 191, 191));
                case 2: return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.TUIColor.FromArgb(255, 141, 137));
                default: return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.TUIColor.FromArgb(255, 0, 0));
            }
        }
        /// <summary>
        /// The argument is ignored and the result is always null, so LoadDefault passes a null pen
        /// to TestTrue.
        /// </summary>
        private FlexCel.Core.TUIPen AddIfNotNull(int CommentUri)
        {
            return null;
        }
        #endregion

        #region Private Static Methods
        /// <summary>
        /// Scales grid coordinates to the rectangle. The array holds x,y pairs, and point i gets x
        /// = Left + x·Width/grid and y = Top + y·Height/grid. An odd-length array drops its last
        /// value through integer division. Example: grid 8, Left 10, Width 40, Height 16, pair (4,
        /// 2) gives (30, Top + 4).
        /// </summary>
        private static FlexCel.Core.TPointF[] ToDocument(FlexCel.Core.TUIRectangle IsInMemberBody, int[] Selectors, double TokenValue)
        {
            FlexCel.Core.TPointF[] Arr = new FlexCel.Core.TPointF[Selectors.Length / 2];
            for (int i = 0; i < Arr.Length; i++)
            {
                double Xpt = IsInMemberBody.Left + Selectors[2 * i] * IsInMemberBody.Width / TokenValue;
                Arr[i] = new FlexCel.Core.TPointF(Xpt, IsInMemberBody.Top + Selectors[2 * i + 1] * IsInMemberBody.Height / TokenValue);
            }

            return Arr;
        }
        /// <summary>
        /// Builds half an outline from x,y pairs and appends two points. With VolumeInfo true, x is
        /// measured leftward from Right, which mirrors the half; y is always measured from Top.
        /// After the pairs, the first point is repeated, and a last point goes at the first point's
        /// x and the rectangle's vertical middle. Example: 12 values give 6 scaled points plus 2,
        /// for 8 in all.
        /// </summary>
        private static FlexCel.Core.TPointF[] CreateFile(FlexCel.Core.TUIRectangle Advanced, int[] BuiltinType, double UniqueColumns, bool VolumeInfo)
        {
            FlexCel.Core.TPointF[] Arr = new FlexCel.Core.TPointF[BuiltinType.Length / 2 + 2];
            for (int i = 0; i < Arr.Length - 2; i++)
            {
                double Xpt = VolumeInfo ? Advanced.Right - BuiltinType[2 * i] * Advanced.Width / UniqueColumns : Advanced.Left + BuiltinType[2 * i] * Advanced.Width / UniqueColumns;
                Arr[i] = new FlexCel.Core.TPointF(Xpt, Advanced.Top + BuiltinType[2 * i + 1] * Advanced.Height / UniqueColumns);
            }

            Arr[Arr.Length - 2] = Arr[0];
            Arr[Arr.Length - 1] = new FlexCel.Core.TPointF(Arr[0].X, Advanced.Top + Advanced.Height / 2);
            return Arr;
        }
        /// <summary>
        /// Builds a symmetric outline from half of it. The n = length/2 pairs are first placed
        /// measured from Left. Then pairs 1 to n-2 are placed again measured from Right and stored
        /// from the array end backward, so the outline comes back along the mirrored side. The
        /// first and last pairs are not mirrored, giving 2n-2 points. Example with 12 values: n = 6
        /// and Arr holds 10 points.
        /// </summary>
        private static FlexCel.Core.TPointF[] InflateTypes(FlexCel.Core.TUIRectangle TaggerFactory, int[] ServiceUris, double Repeatinterval)
        {
            FlexCel.Core.TPointF[] Arr = new FlexCel.Core.TPointF[ServiceUris.Length - 2];
            for (int i = 0; i < ServiceUris.Length / 2; i++)
            {
                double Xpt = TaggerFactory.Left + ServiceUris[2 * i] * TaggerFactory.Width / Repeatinterval;
                Arr[i] = new FlexCel.Core.TPointF(Xpt, TaggerFactory.Top + ServiceUris[2 * i + 1] * TaggerFactory.Height / Repeatinterval);
            }

            for (int i = 1; i < ServiceUris.Length / 2 - 1; i++)
            {
                double Xpt = TaggerFactory.Right - ServiceUris[2 * i] * TaggerFactory.Width / Repeatinterval;
                // Arr.Length - i walks backward from the last slot. With n = 6, mirrored pairs 1
                // to 4 land in slots 9, 8, 7 and 6, so mirrored pair 1 ends up last, next to point
                // 0.
                Arr[Arr.Length - i] = new FlexCel.Core.TPointF(Xpt, TaggerFactory.Top + ServiceUris[2 * i + 1] * TaggerFactory.Height / Repeatinterval);
            }

            return Arr;
        }

        /// <summary>
        /// Draws the direction with its tip at the bottom: the seven points from PushOptional go
        /// straight to EmitCleanup.
        /// </summary>
        private void ErrorMessage4(FlexCel.Core.TUIPen EndpointFilter, FlexCel.Core.TUIBrush WatermarkColor, FlexCel.Core.TUIRectangle Minimize)
        {
            SnapshotData.EmitCleanup(EndpointFilter, WatermarkColor, PushOptional(Minimize));
        }

        /// <summary>
        /// Seven-point outline: a shaft between the quarter-width lines runs from Top down to
        /// mid-height, shoulders reach out to both side edges at mid-height, and the tip sits at
        /// bottom centre. SetRowCells rotates these same points to get the diagonal directions.
        /// </summary>
        private static FlexCel.Core.TPointF[] PushOptional(FlexCel.Core.TUIRectangle SegmentsCount)
        {
            return new FlexCel.Core.TPointF[] 
            {
                new FlexCel.Core.TPointF(SegmentsCount.Left + SegmentsCount.Width / 4, SegmentsCount.Top),
                new FlexCel.Core.TPointF(SegmentsCount.Right - SegmentsCount.Width / 4, SegmentsCount.Top),
                new FlexCel.Core.TPointF(SegmentsCount.Right - SegmentsCount.Width / 4, SegmentsCount.Top + SegmentsCount.Height / 2),
                new FlexCel.Core.TPointF(SegmentsCount.Right, SegmentsCount.Top + SegmentsCount.Height / 2),
                new FlexCel.Core.TPointF(SegmentsCount.Left + SegmentsCount.Width / 2, SegmentsCount.Bottom),
                new FlexCel.Core.TPointF(SegmentsCount.Left, SegmentsCount.Top + SegmentsCount.Height / 2),
                new FlexCel.Core.TPointF(SegmentsCount.Left + SegmentsCount.Width / 4, SegmentsCount.Top + SegmentsCount.Height / 2)
            };
        }
        /// <summary>
        /// Vertical mirror of PushOptional: Top and Bottom swap roles, so the shaft rises from
        /// Bottom and the tip sits at top centre.
        /// </summary>
        private void GetChunk(FlexCel.Core.TUIPen ServiceTypes, FlexCel.Core.TUIBrush LongPrimitive, FlexCel.Core.TUIRectangle SourceColumn)
        {
            SnapshotData.EmitCleanup(ServiceTypes, LongPrimitive, new FlexCel.Core.TPointF[] 
            {
                new FlexCel.Core.TPointF(SourceColumn.Left + SourceColumn.Width / 4, SourceColumn.Bottom),
                new FlexCel.Core.TPointF(SourceColumn.Right - SourceColumn.Width / 4, SourceColumn.Bottom),
                new FlexCel.Core.TPointF(SourceColumn.Right - SourceColumn.Width / 4, SourceColumn.Top + SourceColumn.Height / 2),
                new FlexCel.Core.TPointF(SourceColumn.Right, SourceColumn.Top + SourceColumn.Height / 2),
                new FlexCel.Core.TPointF(SourceColumn.Left + SourceColumn.Width / 2, SourceColumn.Top),
                new FlexCel.Core.TPointF(SourceColumn.Left, SourceColumn.Top + SourceColumn.Height / 2),
                new FlexCel.Core.TPointF(SourceColumn.Left + SourceColumn.Width / 4, SourceColumn.Top + SourceColumn.Height / 2)
            });
        }
        /// <summary>
        /// Horizontal variant: the shaft lies between the quarter-height lines from Left to
        /// mid-width, and the tip is at the middle of the right edge. The trailing comma in the
        /// initializer is legal C# and adds no element.
        /// </summary>
        private void OnInvertCase(FlexCel.Core.TUIPen AString, FlexCel.Core.TUIBrush ValuePlusTwo, FlexCel.Core.TUIRectangle Negotiate)
        {
            SnapshotData.EmitCleanup(AString, ValuePlusTwo, new FlexCel.Core.TPointF[] 
            {
                new FlexCel.Core.TPointF(Negotiate.Left, Negotiate.Top + Negotiate.Height / 4),
                new FlexCel.Core.TPointF(Negotiate.Left, Negotiate.Bottom - Negotiate.Height / 4) ,
                new FlexCel.Core.TPointF(Negotiate.Left + Negotiate.Width / 2, Negotiate.Bottom - Negotiate.Height / 4) ,
                new FlexCel.Core.TPointF(Negotiate.Left + Negotiate.Width / 2, Negotiate.Bottom)    ,
                new FlexCel.Core.TPointF(Negotiate.Right, Negotiate.Top + Negotiate.Height / 2) ,
                new FlexCel.Core.TPointF(Negotiate.Left + Negotiate.Width / 2, Negotiate.Top)   ,
                new FlexCel.Core.TPointF(Negotiate.Left + Negotiate.Width / 2, Negotiate.Top + Negotiate.Height / 4) ,
            });
        }
        /// <summary>
        /// Rotates PushOptional's points about the rectangle centre by SlaveOk degrees, using the
        /// standard rotation matrix. Because y grows downward, a negative angle turns the shape
        /// anticlockwise on screen. Example: the tip 10 below the centre (nx 0, ny 10) at -45
        /// degrees gives nx ≈ 7.07 and ny ≈ 7.07, toward the bottom right. At -135 it gives nx ≈
        /// 7.07 and ny ≈ -7.07, toward the top right.
        /// </summary>
        private void SetRowCells(FlexCel.Core.TUIPen InLock, FlexCel.Core.TUIBrush ArrayRank, FlexCel.Core.TUIRectangle Statements, double SlaveOk)
        {
            FlexCel.Core.TPointF[] Points = PushOptional(Statements);

            double cos = System.Math.Cos(SlaveOk * System.Math.PI / 180);
            double sin = System.Math.Sin(SlaveOk * System.Math.PI / 180);
            // The rotation does not clamp points: for a square rectangle, the shaft's far corners
            // are more than half the width from the centre, so after a 45 degree turn they can
            // extend past the rectangle's edges.
            double cx = Statements.Left + Statements.Width / 2.0;
            double cy = Statements.Top + Statements.Height / 2.0;

            FlexCel.Core.TPointF[] Points2 = new FlexCel.Core.TPointF[Points.Length];
            for (int i = 0; i < Points.Length; i++)
            {
                double x = Points[i].X;
                double y = Points[i].Y;

                double nx = x - cx;
                double ny = y - cy;

                Points2[i] = new FlexCel.Core.TPointF(cx + (nx * cos - ny * sin), cy + (nx * sin + ny * cos));
            }
            SnapshotData.EmitCleanup(InLock, ArrayRank, Points2);
        }
        /// <summary>
        /// Three-direction router: 0 puts the tip down, 1 puts it right and 2 puts it up; other
        /// values draw nothing.
        /// </summary>
        private void InNamespace(int CurrentLayer, FlexCel.Core.TUIPen IndentChar, FlexCel.Core.TUIBrush HasText, FlexCel.Core.TUIRectangle Rollovers)
        {
            switch (CurrentLayer)
            {
                case 0:
                    ErrorMessage4(IndentChar, HasText, Rollovers);
                    break;
                case 1:
                    OnInvertCase(IndentChar, HasText, Rollovers);
                    break;
                case 2:
                    GetChunk(IndentChar, HasText, Rollovers);
                    break;
            }
        }
        /// <summary>
        /// Four directions turning from down to up: 0 points down, 1 is rotated -45 (bottom right),
        /// 2 is rotated -135 (top right) and 3 points up. Other values draw nothing.
        /// </summary>
        private void ProcessAccept(int ExtraParsers, FlexCel.Core.TUIPen DbAccessor, FlexCel.Core.TUIBrush Conferences, FlexCel.Core.TUIRectangle IsDisplayClass)
        {
            switch (ExtraParsers)
            {
                case 0:
                    ErrorMessage4(DbAccessor, Conferences, IsDisplayClass);
                    break;
                case 1:
                    SetRowCells(DbAccessor, Conferences, IsDisplayClass, -45);
                    break;
                case 2:
                    SetRowCells(DbAccessor, Conferences, IsDisplayClass, -135);
                    break;
                case 3:
                    GetChunk(DbAccessor, Conferences, IsDisplayClass);
                    break;
            }
        }
        /// <summary>
        /// Five directions: 0 points down, 1 bottom right, 2 right, 3 top right and 4 up; other
        /// values draw nothing.
        /// </summary>
        private void AddBundles(int ContainerPath, FlexCel.Core.TUIPen EndDate, FlexCel.Core.TUIBrush IsBsonDocument, FlexCel.Core.TUIRectangle Issued)
        {
            switch (ContainerPath)
            {
                case 0:
                    ErrorMessage4(EndDate, IsBsonDocument, Issued);
                    break;

                case 1:
                    SetRowCells(EndDate, IsBsonDocument, Issued, -45);
                    break;

                case 2:
                    OnInvertCase(EndDate, IsBsonDocument, Issued);
                    break;
                case 3:
                    SetRowCells(EndDate, IsBsonDocument, Issued, -135);
                    break;
                case 4:
                    GetChunk(EndDate, IsBsonDocument, Issued);
                    break;
            }
        }
        /// <summary>
        /// wc and hr are eighths of the width and height, and every coordinate is built from them.
        /// A FindPath pen is created, passed to CreateToolBar with the line's end coordinates, and
        /// disposed before AddBehavior receives the caller's pen, brush and ten points. The seventh
        /// to ninth points coincide, and the last point equals the first.
        /// </summary>
        private void SetCaret(FlexCel.Core.TUIPen SpanColor, FlexCel.Core.TUIBrush RememberMeText, FlexCel.Core.TUIRectangle MyString)
        {
            double wc = MyString.Width / 8;
            double hr = MyString.Height / 8;

            // Example: a 40 by 32 rectangle at the origin gives wc 5 and hr 4, so the coordinates
            // passed are 5, 4, 10 and 28.
            using (FlexCel.Core.TUIPen Quick_Handler = FindPath())
                SnapshotData.CreateToolBar(Quick_Handler, MyString.Left + wc, MyString.Top + hr, MyString.Left + 2 * wc, MyString.Bottom - hr);

            SnapshotData.AddBehavior(SpanColor, RememberMeText, new FlexCel.Core.TPointF[] 
            {
                new FlexCel.Core.TPointF(MyString.Left + wc, MyString.Top + hr),
                new FlexCel.Core.TPointF(MyString.Left + 2 * wc, MyString.Top + hr / 2),
                new FlexCel.Core.TPointF(MyString.Left + 5 * wc, MyString.Top + 3 * hr / 2),
                new FlexCel.Core.TPointF(MyString.Right - 2 * wc, MyString.Top + 2 * hr),
                new FlexCel.Core.TPointF(MyString.Left + 5 * wc, MyString.Top + 7 * hr / 2),
                new FlexCel.Core.TPointF(MyString.Left + 2 * wc, MyString.Top + 5 * hr / 2),
                new FlexCel.Core.TPointF(MyString.Left + 3 * wc / 2, MyString.Top + 9 * hr / 2),
                new FlexCel.Core.TPointF(MyString.Left + 3 * wc / 2, MyString.Top + 9 * hr / 2),
                new FlexCel.Core.TPointF(MyString.Left + 3 * wc / 2, MyString.Top + 9 * hr / 2),
                new FlexCel.Core.TPointF(MyString.Left + wc, MyString.Top + hr),
            });
        }
        /// <summary>
        /// Passes the centre and half-extents with 0 and 2π as the last two arguments, then hands
        /// the returned points to AddBehavior with the pen and brush. Example: a 20 by 10 rectangle
        /// at the origin gives centre (10, 5) and radii 10 and 5.
        /// </summary>
        private void TestTrue(FlexCel.Core.TUIPen Nonces, FlexCel.Core.TUIBrush SymMethod, FlexCel.Core.TUIRectangle JobType)
        {
            double wc = JobType.Width / 2;
            double hr = JobType.Height / 2;

            FlexCel.Core.TPointF[] Points = TableQuery.CompleteChunk(JobType.Left + wc, JobType.Top + hr, wc, hr, 0.0, 0.0, 2 * System.Math.PI);
            SnapshotData.AddBehavior(Nonces, SymMethod, Points);
        }
        /// <summary>
        /// Gets points for the same centre and half-extents as TestTrue, but with the caller's two
        /// angle arguments. It then grows the array by three so that the point list ends at the
        /// centre.
        /// </summary>
        private void AfterRollback(FlexCel.Core.TUIPen FormKey, FlexCel.Core.TUIBrush AttributeCount, FlexCel.Core.TUIRectangle ExceptionInfo, double UrlReferrer, double IsWriteable)
        {
            double wc = ExceptionInfo.Width / 2;
            double hr = ExceptionInfo.Height / 2;

            FlexCel.Core.TPointF[] Points = TableQuery.CompleteChunk(ExceptionInfo.Left + wc, ExceptionInfo.Top + hr, wc, hr, 0.0, UrlReferrer, IsWriteable);

            // Resize keeps the existing points. After growing, the old last point sits at Length -
            // 4 and is copied into the first new slot; the centre fills the other two.
            System.Array.Resize(ref Points, Points.Length + 3);
            Points[Points.Length - 3] = Points[Points.Length - 4];
            Points[Points.Length - 2] = new FlexCel.Core.TPointF(ExceptionInfo.Left + wc, ExceptionInfo.Top + hr);
            Points[Points.Length - 1] = new FlexCel.Core.TPointF(ExceptionInfo.Left + wc, ExceptionInfo.Top + hr);

            SnapshotData.AddBehavior(FormKey, AttributeCount, Points);
        }
        /// <summary>
        /// Forwards the rectangle to ConsoleRunner.OnTimerTick with the binding, clipping style
        /// None, the value 0.2, and the brush before the pen. GetCriteria is the only caller.
        /// </summary>
        private void LoadDefinition(FlexCel.Core.TUIPen Readable, FlexCel.Core.TUIBrush NavigatePage, FlexCel.Core.TUIRectangle CompareToValue)
        {
            ConsoleRunner.OnTimerTick(SnapshotData, CompareToValue, FlexCel.Core.TClippingStyle.None, 0.2, NavigatePage, Readable);
        }
        /// <summary>
        /// Triangle whose base spans the full width and whose height is Width·√3/2, centred
        /// vertically, with the apex at top centre. Example: a 20 by 20 rectangle gives a height of
        /// about 17.32 and a margin h of about 1.34 above and below. When the width is large
        /// relative to the height, h turns negative and the points fall outside the rectangle.
        /// </summary>
        private void ReadOpCode(FlexCel.Core.TUIPen CanSet, FlexCel.Core.TUIBrush TryToken, FlexCel.Core.TUIRectangle Scheduler)
        {
            double line = Scheduler.Width * System.Math.Sqrt(3) / 2;
            double h = (Scheduler.Height - line) / 2;

            SnapshotData.EmitCleanup(CanSet, TryToken, new FlexCel.Core.TPointF[] 
            {
                new FlexCel.Core.TPointF(Scheduler.Left + Scheduler.Width / 2, Scheduler.Top + h),
                new FlexCel.Core.TPointF(Scheduler.Left, Scheduler.Bottom - h),
                new FlexCel.Core.TPointF(Scheduler.Right, Scheduler.Bottom - h)
            });
        }
        /// <summary>
        /// Flatter triangle with apex up, whose height is half the width; a 20 by 20 rectangle
        /// gives h = 5.
        /// </summary>
        private void IsTypeNullable(FlexCel.Core.TUIPen Normal, FlexCel.Core.TUIBrush WebsiteUrl, FlexCel.Core.TUIRectangle OnKeyword)
        {
            double line = OnKeyword.Width / 2;
            double h = (OnKeyword.Height - line) / 2;
            SnapshotData.EmitCleanup(Normal, WebsiteUrl, new FlexCel.Core.TPointF[] 
            {
                new FlexCel.Core.TPointF(OnKeyword.Left + OnKeyword.Width / 2, OnKeyword.Top + h),
                new FlexCel.Core.TPointF(OnKeyword.Left, OnKeyword.Bottom - h),
                new FlexCel.Core.TPointF(OnKeyword.Right, OnKeyword.Bottom - h)
            });
        }
        /// <summary>
        /// The flat triangle of IsTypeNullable turned over: apex at bottom centre, base at Top + h.
        /// </summary>
        private void CreateSpecs(FlexCel.Core.TUIPen HasFields, FlexCel.Core.TUIBrush RuntimeVersion, FlexCel.Core.TUIRectangle FavoriteCheese)
        {
            double line = FavoriteCheese.Width / 2;
            double h = (FavoriteCheese.Height - line) / 2;
            SnapshotData.EmitCleanup(HasFields, RuntimeVersion, new FlexCel.Core.TPointF[] 
            {
                new FlexCel.Core.TPointF(FavoriteCheese.Left + FavoriteCheese.Width / 2, FavoriteCheese.Bottom - h),
                new FlexCel.Core.TPointF(FavoriteCheese.Left, FavoriteCheese.Top + h),
                new FlexCel.Core.TPointF(FavoriteCheese.Right, FavoriteCheese.Top + h)
            });
        }
        /// <summary>
        /// The four edge midpoints in the order top, left, bottom, right, giving a diamond that
        /// touches every side.
        /// </summary>
        private void TestDateOnly(FlexCel.Core.TUIPen ToplevelTypes, FlexCel.Core.TUIBrush WriteWindow, FlexCel.Core.TUIRectangle EolMarker)
        {
            SnapshotData.EmitCleanup(ToplevelTypes, WriteWindow, new FlexCel.Core.TPointF[] 
            {
                new FlexCel.Core.TPointF(EolMarker.Left + EolMarker.Width / 2, EolMarker.Top),
                new FlexCel.Core.TPointF(EolMarker.Left, EolMarker.Top + EolMarker.Height / 2),
                new FlexCel.Core.TPointF(EolMarker.Left + EolMarker.Width / 2, EolMarker.Bottom),
                new FlexCel.Core.TPointF(EolMarker.Right, EolMarker.Top + EolMarker.Height / 2)
            });
        }
        /// <summary>
        /// Points come from the OauthVersion table on a grid of 8.
        /// </summary>
        private void GetFormat(FlexCel.Core.TUIPen IsAmbiguous, FlexCel.Core.TUIBrush Opacity, FlexCel.Core.TUIRectangle Millisecond)
        {
            SnapshotData.EmitCleanup(IsAmbiguous, Opacity, ToDocument(Millisecond, OauthVersion, 8));
        }
        /// <summary>
        /// Two boxes in the middle quarter of the width (x from 3/8 to 5/8): one from Top down
        /// 4.5/8 of the height, and one from 6/8 to the bottom. Example: a 16 by 16 rectangle gives
        /// boxes at x 6 with width 4, heights 9 at y 0 and 4 at y 12.
        /// </summary>
        private void WriteKeyword(FlexCel.Core.TUIPen ArrowVisible, FlexCel.Core.TUIBrush Runner, FlexCel.Core.TUIRectangle HttpBadGateway)
        {
            SnapshotData.CreateCache(ArrowVisible, Runner, HttpBadGateway.Left + HttpBadGateway.Width * 3 / 8, HttpBadGateway.Top, HttpBadGateway.Width * 2 / 8, HttpBadGateway.Height * 4.5 / 8);
            SnapshotData.CreateCache(ArrowVisible, Runner, HttpBadGateway.Left + HttpBadGateway.Width * 3 / 8, HttpBadGateway.Top + HttpBadGateway.Height * 6 / 8, HttpBadGateway.Width * 2 / 8, HttpBadGateway.Height * 2 / 8);
        }
        /// <summary>
        /// Points come from the ConcatString table on a grid of 16.
        /// </summary>
        private void UnexpectedEnd(FlexCel.Core.TUIPen MetaReadRole, FlexCel.Core.TUIBrush KeepDragging, FlexCel.Core.TUIRectangle AreSame)
        {
            SnapshotData.EmitCleanup(MetaReadRole, KeepDragging, ToDocument(AreSame, ConcatString, 16));
        }
        /// <summary>
        /// Index 0 gives the diamond, 1 the tall triangle and 2 the ellipse; other values draw
        /// nothing while the caller's pen and brush are still disposed.
        /// </summary>
        private void RunDecodeTest(int IncludeLength, FlexCel.Core.TUIPen IsLcid, FlexCel.Core.TUIBrush CreatingStream, FlexCel.Core.TUIRectangle IsSentinel)
        {
            switch (IncludeLength)
            {
                case 0:
                    TestDateOnly(IsLcid, CreatingStream, IsSentinel);
                    break;
                case 1:
                    ReadOpCode(IsLcid, CreatingStream, IsSentinel);
                    break;
                case 2:
                    TestTrue(IsLcid, CreatingStream, IsSentinel);
                    break;
            }
        }
        /// <summary>
        /// The coloured ellipse is drawn before the white brush and the thin pen exist; the thin
        /// pen takes the outer pen's colour and a quarter of its width. The two using statements
        /// scope the switch without braces, so both are disposed after whichever symbol is drawn.
        /// Index 0 is reduced by a sixth, and indexes 1 and 2 by an eighth.
        /// </summary>
        private void CreateLocation(int FooValue, FlexCel.Core.TUIPen IsCData, FlexCel.Core.TUIBrush MaxPageSize, FlexCel.Core.TUIRectangle IsUnsafe)
        {
            TestTrue(IsCData, MaxPageSize, IsUnsafe);
            using (FlexCel.Core.TUIBrush Quick_Handler = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.White))
            using (FlexCel.Core.TUIPen _Quick_Handler2 = FlexCel.Core.TUIPen.Create(IsCData.Color, IsCData.Width / 4))
            switch (FooValue)
            {
                case 0:
                    UnexpectedEnd(_Quick_Handler2, Quick_Handler, FlexCel.Core.TUIRectangle.Inflate(IsUnsafe, -IsUnsafe.Width / 6, -IsUnsafe.Height / 6));
                    break;
                case 1:
                    WriteKeyword(_Quick_Handler2, Quick_Handler, FlexCel.Core.TUIRectangle.Inflate(IsUnsafe, -IsUnsafe.Width / 8, -IsUnsafe.Height / 8));
                    break;
                case 2:
                    GetFormat(_Quick_Handler2, Quick_Handler, FlexCel.Core.TUIRectangle.Inflate(IsUnsafe, -IsUnsafe.Width / 8, -IsUnsafe.Height / 8));
                    break;
            }
        }
        /// <summary>
        /// Same symbols as CreateLocation but without the ellipse, all reduced by a sixteenth and
        /// drawn with the caller's pen and brush. Other indexes draw nothing.
        /// </summary>
        private void CtorNullMember(int SelectedItem, FlexCel.Core.TUIPen CodeValue1, FlexCel.Core.TUIBrush SourceTypes, FlexCel.Core.TUIRectangle PipelineItems)
        {
            switch (SelectedItem)
            {
                case 0:
                    UnexpectedEnd(CodeValue1, SourceTypes, FlexCel.Core.TUIRectangle.Inflate(PipelineItems, -PipelineItems.Width / 16, -PipelineItems.Height / 16));
                    break;
                case 1:
                    WriteKeyword(CodeValue1, SourceTypes, FlexCel.Core.TUIRectangle.Inflate(PipelineItems, -PipelineItems.Width / 16, -PipelineItems.Height / 16));
                    break;
                case 2:
                    GetFormat(CodeValue1, SourceTypes, FlexCel.Core.TUIRectangle.Inflate(PipelineItems, -PipelineItems.Width / 16, -PipelineItems.Height / 16));
                    break;
            }
        }
        /// <summary>
        /// Draws four bars left to right. Each is a quarter of the width less a gap of Width/20 on
        /// both sides, and they grow by a quarter of the height while sharing one bottom line: the
        /// top is (3 - i)·H/4 below Top and the height is (i + 1)·H/4. Bars with i below Ascending
        /// use the first pen and brush. Example: a 40 by 40 rectangle gives bar 2 at Left + 22,
        /// width 6, top Top + 10, height 30.
        /// </summary>
        private void SmartParse(FlexCel.Core.TUIRectangle GivenName, int Ascending, FlexCel.Core.TUIPen EffectData, FlexCel.Core.TUIPen UpdateDelay, FlexCel.Core.TUIBrush NewRangeStop, FlexCel.Core.TUIBrush IsParams) 
        {
            double wc = GivenName.Width / 4;
            double h = GivenName.Width / 20;
            double hr = GivenName.Height / 4;

            for (int i = 0; i < 4; i++)
            {
                FlexCel.Core.TUIBrush Quick_Handler = i < Ascending ? NewRangeStop : IsParams;
                FlexCel.Core.TUIPen _Quick_Handler2 = i < Ascending ? EffectData : UpdateDelay;
                SnapshotData.CreateCache(_Quick_Handler2, Quick_Handler, GivenName.Left + wc * i + h, GivenName.Top + (3 - i) * hr, wc - 2 * h, (i + 1) * hr);
            }
        }
        /// <summary>
        /// Four cells in a two-by-two grid, filled in the order top-left, top-right, bottom-left,
        /// bottom-right: column i % 2 and row i / 2 by integer division. Each cell has a gap of
        /// Width/20 left and right and Height/20 above and below. The first FSNormalize cells take
        /// the first pen and brush, so index 2 fills the top row.
        /// </summary>
        private void AsHandled(FlexCel.Core.TUIRectangle NewPassword, int FSNormalize, FlexCel.Core.TUIPen PublicKeyToken, FlexCel.Core.TUIPen ExplicitWidth, FlexCel.Core.TUIBrush ShortValue, FlexCel.Core.TUIBrush LastModified)
        {
            double wc = NewPassword.Width / 2;
            double hc = NewPassword.Width / 20;
            double hr = NewPassword.Height / 2;
            double wr = NewPassword.Height / 20;

            for (int i = 0; i < 4; i++)
            {
                FlexCel.Core.TUIBrush Quick_Handler = i < FSNormalize ? ShortValue : LastModified;
                FlexCel.Core.TUIPen _Quick_Handler2 = i < FSNormalize ? PublicKeyToken : ExplicitWidth;
                SnapshotData.CreateCache(_Quick_Handler2, Quick_Handler, NewPassword.Left + wc * (i % 2) + hc, NewPassword.Top + i / 2 * hr + wr, wc - 2 * hc, hr - 2 * wr);
            }
        }
        /// <summary>
        /// Index 1 passes the coordinates for a full-width box from 3/8 of the height with a height
        /// of 2/8; indexes 0 and 2 are the apex-down and apex-up flat triangles. Other values draw
        /// nothing.
        /// </summary>
        private void MediaDirective(int IsGuid, FlexCel.Core.TUIPen DaysOfWeek, FlexCel.Core.TUIBrush IsoDateUtc, FlexCel.Core.TUIRectangle Param2)
        {
            switch (IsGuid)
            {
                case 0:
                    CreateSpecs(DaysOfWeek, IsoDateUtc, Param2);
                    break;
                case 1:
                    SnapshotData.CreateCache(DaysOfWeek, IsoDateUtc, Param2.Left, Param2.Top + Param2.Height * 3 / 8, Param2.Width, Param2.Height * 2 / 8);
                    break;
                case 2:
                    IsTypeNullable(DaysOfWeek, IsoDateUtc, Param2);
                    break;
            }
        }
        /// <summary>
        /// Index 0 draws the whole outline with the ReadAndResolve pen and the shared DotToken
        /// brush. Index 1 draws the half measured from Right with those, then the half measured
        /// from Left with the SetUpProvider pen and the coloured brush. Index 2 and any other
        /// value, negatives included, draw the whole outline in colour.
        /// </summary>
        private void SetIsRequired(int SqlFilter, FlexCel.Core.TUIPen IsLoaded, FlexCel.Core.TUIPen Component2, FlexCel.Core.TUIBrush Scalar, FlexCel.Core.TUIRectangle HandlerName)
        {
            switch (SqlFilter)
            {
                case 0:
                    SetNewModifier(IsLoaded, SnapshotData.DotToken, HandlerName);
                    break;
                case 1:
                    UpdateCaret(IsLoaded, SnapshotData.DotToken, HandlerName, true);
                    UpdateCaret(Component2, Scalar, HandlerName, false);
                    break;
                default:
                    SetNewModifier(Component2, Scalar, HandlerName);
                    break;
            }
        }
        /// <summary>
        /// Builds one half from the SecurityType table on a grid of 32 through CreateFile; AreaName
        /// chooses whether x is measured from Right or from Left.
        /// </summary>
        private void UpdateCaret(FlexCel.Core.TUIPen MsDateUtc, FlexCel.Core.TUIBrush InstanceType, FlexCel.Core.TUIRectangle ShouldReset, bool AreaName)
        {
            SnapshotData.EmitCleanup(MsDateUtc, InstanceType, CreateFile(ShouldReset, SecurityType, 32, AreaName));
        }
        /// <summary>
        /// Whole outline from the same SecurityType table and grid, mirrored by InflateTypes.
        /// </summary>
        private void SetNewModifier(FlexCel.Core.TUIPen MappedType, FlexCel.Core.TUIBrush IsExecuting, FlexCel.Core.TUIRectangle RenewalDate)
        {
            SnapshotData.EmitCleanup(MappedType, IsExecuting, InflateTypes(RenewalDate, SecurityType, 32));
        }
        #endregion

        /// <summary>
        /// Each table is flat x,y pairs read two at a time. The grid size used to scale them is
        /// given where each is used: 8, 16 and 32.
        /// </summary>
        static readonly int[] OauthVersion = new int[12] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
        static readonly int[] ConcatString = new int[24] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
        static readonly int[] SecurityType = new int[12] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };
    }

}
