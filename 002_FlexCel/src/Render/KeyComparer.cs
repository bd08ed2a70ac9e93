using System;
using System.Drawing;
using FlexCel.Core;
using System.IO;
#if (WPF)
using System.Windows;
using System.Windows.Media;
#endif
namespace FlexCel.Render
{
    /// <summary>
    /// This class handles the rendering of iconsets.
    /// </summary>
    class KeyComparer
    {
        GoodSource RowComparer;
        public KeyComparer(GoodSource NumberUpdated)
        {
            RowComparer = NumberUpdated;
        }

        public void WhenAnyDynamic(TUIRectangle ShowRoot, TCondFmtIconSet IsEventBus, int RootDirectory)
        {
            TCondFmtIconSet ctype = IsEventBus;

            switch (ctype)
            {
                case TCondFmtIconSet.Set3Flags:
                    DoCreate(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set3TrafficLights1:
                    TestOneAddress(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set3TrafficLights2:
                    DoCallback(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set4TrafficLights:
                    WithIndex(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set3Symbols:
                    SimpleRuleTest(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set3Symbols2:
                    SetCaretPos(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set3Signs:
                    VariadicArgs3a(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set4RedToBlack:
                    ExplicitType(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set4Rating:
                    CreateToolBar(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set5Rating:
                    ForEachFormat(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set5Quarters:
                    DoMiter(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set3Arrows:
                    NotQuery(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set4Arrows:
                    MaybeInit(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set5Arrows:
                    RunAnimateShow(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set3ArrowsGray:
                    AppendRow(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set4ArrowsGray:
                    BindCommand(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set5ArrowsGray:
                    DrawSet5ArrowsGray(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set3Triangles:
                    CreateNewType(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set3Stars:
                    EmailAddress(ShowRoot, RootDirectory);
                    break;

                case TCondFmtIconSet.Set5Boxes:
                    MakeJoinText(ShowRoot, RootDirectory);
                    break;
            }
        }

        private void NotQuery(TUIRectangle CurrentContext, int IsValid)
        {
            using (TUIBrush gutter = NameStartsWith(CurrentContext, IsValid))
            using (TUIPen brLight = WriteInternal(IsValid))
                SetTags(IsValid, brLight, gutter, CurrentContext);
        }

        private void AppendRow(TUIRectangle FooterView, int Contexts)
        {
            using (TUIBrush gutter = TestBAsA(FooterView))
            using (TUIPen brLight = Test2Completed())
                SetTags(Contexts, brLight, gutter, FooterView);
        }

        #region Three

        private void DoCreate(TUIRectangle EraseSelection, int ErrorReason)
        {
            using (TUIBrush gutter = NameStartsWith(EraseSelection, ErrorReason))
            using (TUIPen brLight = WriteInternal(ErrorReason))
            {
                IsRunningOnMac(brLight, gutter, EraseSelection);
            }
        }

        private void TestOneAddress(TUIRectangle SqlFilter, int PostField)
        {
            using (TUIBrush gutter = NameStartsWith(SqlFilter, PostField))
            using (TUIPen brLight = WriteInternal(PostField))
            {
                GetBody(brLight, gutter, SqlFilter);
            }
        }

        private void DoCallback(TUIRectangle AggregateType, int Language)
        {
            GetAsync(RowComparer.RecurMismatch, RowComparer.IfRange, AggregateType);

            using (TUIBrush gutter = NameStartsWith(AggregateType, Language))
            using (TUIPen brLight = WriteInternal(Language))
                GetBody(brLight, gutter, FlexCel.Core.TUIRectangle.Inflate(AggregateType, -AggregateType.Width / 8, -AggregateType.Height / 8));
        }

        private void VariadicArgs3a(TUIRectangle LiteralValue, int CommitStampEnd)
        {
            using (TUIBrush gutter = NameStartsWith(LiteralValue, CommitStampEnd))
            using (TUIPen brLight = WriteInternal(CommitStampEnd))
                GetUnvisited(CommitStampEnd, brLight, gutter, LiteralValue);
        }

        private void SimpleRuleTest(TUIRectangle Principal, int DefaultKey)
        {
            using (TUIBrush gutter = NameStartsWith(Principal, DefaultKey))
            using (TUIPen brLight = WriteInternal(DefaultKey))
                Teardown(DefaultKey, brLight, gutter, Principal);
        }

        private void SetCaretPos(TUIRectangle Author, int AccountKey)
        {
            using (TUIBrush gutter = NameStartsWith(Author, AccountKey))
            using (TUIPen brLight = WriteInternal(AccountKey))
                FillRegion(AccountKey, brLight, gutter, Author);
        }
        #endregion

        #region Four
        private void MaybeInit(TUIRectangle TotalLength, int SelectedFont)
        {
            using (TUIBrush gutter = ThisCall(TotalLength, SelectedFont))
            using (TUIPen brLight = TestMinKey(SelectedFont))
                TestNoArgs(SelectedFont, brLight, gutter, TotalLength);
        }

        private void BindCommand(TUIRectangle ImplAttributes, int ContextKey)
        {
            using (TUIBrush gutter = TestBAsA(ImplAttributes))
            using (TUIPen brLight = Test2Completed())
                TestNoArgs(ContextKey, brLight, gutter, ImplAttributes);
        }

        private void ExplicitType(TUIRectangle HasBody, int StartTags)
        {
            using (TUIBrush gutter = OnReset(StartTags))
            using (TUIPen brLight = CreateImpl(StartTags))
                GetBody(brLight, gutter, HasBody);
        }

        private void CreateToolBar(TUIRectangle DaysOfWeek, int BuiltinType)
        {
            using (TUIPen pLt1 = EvaluateImage())
            using (TUIPen pLt2 = EnableReadAll())
            using (TUIBrush gt1 = FireIn(DaysOfWeek))
            using (TUIBrush gt2 = ReadListRange())
                HandleSee(DaysOfWeek, BuiltinType + 1, pLt1, pLt2, gt1, gt2);
        }

        private void WithIndex(TUIRectangle PersistIfNull, int Asserts)
        {
            using (TUIBrush gutter = GetShadedAreas(PersistIfNull, Asserts))
            using (TUIPen brLight = KeepTemp(Asserts))
                GetBody(brLight, gutter, PersistIfNull);
        }

        private void RunAnimateShow(TUIRectangle LastIndexSize, int RegisterText)
        {
            using (TUIBrush gutter = ValidateXml(LastIndexSize, RegisterText))
            using (TUIPen brLight = UnFrameData(RegisterText))
                SortProperties(RegisterText, brLight, gutter, LastIndexSize);
        }
        private void DrawSet5ArrowsGray(TUIRectangle IsForwarder, int MagicDate)
        {
            using (TUIBrush gutter = TestBAsA(IsForwarder))
            using (TUIPen brLight = Test2Completed())
                SortProperties(MagicDate, brLight, gutter, IsForwarder);
        }
        #endregion

        #region Five
        private void ForEachFormat(TUIRectangle Params, int IsAssembly)
        {
            using (TUIPen pLt1 = EvaluateImage())
            using (TUIPen pLt2 = EnableReadAll())
            using (TUIBrush gt1 = FireIn(Params))
            using (TUIBrush gt2 = ReadListRange())
                HandleSee(Params, IsAssembly, pLt1, pLt2, gt1, gt2);
        }

        private void DoMiter(TUIRectangle IsReadonly, int EventEntryHTML)
        {
            switch (EventEntryHTML)
            {
                case 0:
                    GetBody(RowComparer.RecurMismatch, RowComparer.ThreadId, IsReadonly);
                    break;
                case 1:
                    GetBody(RowComparer.RecurMismatch, RowComparer.ThreadId, IsReadonly);
                    SingleProperty(RowComparer.RecurMismatch, RowComparer.IfRange, IsReadonly, -Math.PI / 2, 0);
                    break;
                case 2:
                    GetBody(RowComparer.RecurMismatch, RowComparer.ThreadId, IsReadonly);
                    SingleProperty(RowComparer.RecurMismatch, RowComparer.IfRange, IsReadonly, -Math.PI / 2, Math.PI / 2);
                    break;
                case 3:
                    GetBody(RowComparer.RecurMismatch, RowComparer.ThreadId, IsReadonly);
                    SingleProperty(RowComparer.RecurMismatch, RowComparer.IfRange, IsReadonly, -Math.PI / 2, Math.PI);
                    break;
                case 4:
                    GetBody(RowComparer.RecurMismatch, RowComparer.IfRange, IsReadonly);
                    break;
            }
        }
        #endregion

        #region Shape
        private void CreateNewType(TUIRectangle ParsedName, int BoundType)
        {
            using (TUIBrush gutter = NameStartsWith(ParsedName, BoundType))
            using (TUIPen brLight = WriteInternal(BoundType))
                ParseStub(BoundType, brLight, gutter, ParsedName);
        }

        private void EmailAddress(TUIRectangle CatchToken, int Unique)
        {
            using (TUIBrush gutter = ReplaceChar2(CatchToken))
            using (TUIPen brMid = AddAfterStart())
            using (TUIPen brDark = EnableReadAll())
                Important(Unique, brDark, brMid, gutter, CatchToken);
        }

        private void MakeJoinText(TUIRectangle DocumentLine, int OwnerEmail)
        {
            using (TUIPen pLt1 = EvaluateImage())
            using (TUIPen pLt2 = EnableReadAll())
            using (TUIBrush gt1 = FireIn(DocumentLine))
            using (TUIBrush gt2 = ReadListRange())
                EmitEmbedded(DocumentLine, OwnerEmail, pLt1, pLt2, gt1, gt2); 
        }
        #endregion
        #region Colors
        TUIBrush MakeReference(TUIRectangle IsShuttingDown)
        {
            return TUILinearGradientBrush.Create(IsShuttingDown, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, false);
        }

        TUIPen SetSnapshot()
        {
            return TUIPen.Create(TUIColor.FromArgb(0, 0, 0));
        }

        TUIBrush FireIn(TUIRectangle IsCompiling)
        {
            return TUILinearGradientBrush.Create(IsCompiling, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, false);
        }

        TUIPen EvaluateImage()
        {
            return TUIPen.Create(TUIColor.FromArgb(0, 46, 95));
        }

        TUIPen Test2Completed()
        {
            return TUIPen.Create(TUIColor.FromArgb(64, 64, 64));
        }

        TUIBrush TestBAsA(TUIRectangle Server)
        {
            return TUILinearGradientBrush.Create(Server, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, false);
        }

        TUIPen EnableReadAll()
        {
            return TUIPen.Create(TUIColor.FromArgb(162, 162, 162));
        }

        TUIBrush ReadListRange()
        {
            return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
        }

        TUIPen GenerateName()
        {
            return TUIPen.Create(TUIColor.FromArgb(144, 39, 27));
        }

        TUIBrush InitializeTest(TUIRectangle NamespaceID)
        {
            return TUILinearGradientBrush.Create(NamespaceID, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, false);
        }

        TUIPen BitwiseAndTest()
        {
            return TUIPen.Create(TUIColor.FromArgb(35, 95, 30));
        }

        TUIBrush PerformPaste(TUIRectangle IsRunning)
        {
            return TUILinearGradientBrush.Create(IsRunning, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, false);
        }

        TUIPen AddAfterStart()
        {
            return TUIPen.Create(TUIColor.FromArgb(216, 115, 3));
        }

        TUIBrush ReplaceChar2(TUIRectangle LowerDashes)
        {
            return TUILinearGradientBrush.Create(LowerDashes, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, false);
        }

        private TUIPen WriteInternal(int ValueIUser)
        {
            switch (ValueIUser)
            {
                case 0:
                    return GenerateName();
                case 1:
                    return AddAfterStart();

                default:
                    return BitwiseAndTest();
            }
        }

        private TUIBrush NameStartsWith(TUIRectangle NotRequired, int DigitsValue)
        {
            switch (DigitsValue)
            {
                case 0:
                    return InitializeTest(NotRequired);
                case 1:
                    return ReplaceChar2(NotRequired);

                default:
                    return PerformPaste(NotRequired);
            }
        }

        private TUIPen TestMinKey(int RemovePrefix)
        {
            switch (RemovePrefix)
            {
                case 0:
                    return GenerateName();

                case 1:
                case 2:
                    return AddAfterStart();

                default:
                    return BitwiseAndTest();
            }
        }

        private TUIBrush ThisCall(TUIRectangle IsSized, int IsValidCss)
        {
            switch (IsValidCss)
            {
                case 0:
                    return InitializeTest(IsSized);

                case 1:
                case 2:
                    return ReplaceChar2(IsSized);


                default:
                    return PerformPaste(IsSized);
            }
        }

        private TUIPen KeepTemp(int IsNegative)
        {
            switch (IsNegative)
            {
                case 0:
                    return SetSnapshot();
                case 1:
                    return GenerateName();

                case 2:
                    return AddAfterStart();

                default:
                    return BitwiseAndTest();
            }
        }

        private TUIBrush GetShadedAreas(TUIRectangle StatusBarText, int ShippingCode)
        {
            switch (ShippingCode)
            {
                case 0:
                    return MakeReference(StatusBarText);

                case 1:
                    return InitializeTest(StatusBarText);

                case 2:
                    return ReplaceChar2(StatusBarText);

                default:
                    return PerformPaste(StatusBarText);
            }
        }

        private TUIPen UnFrameData(int JobRunTime)
        {
            switch (JobRunTime)
            {
                case 0:
                    return GenerateName();

                case 1:
                case 2:
                case 3:
                    return AddAfterStart();

                default:
                    return BitwiseAndTest();
            }
        }

        private TUIBrush ValidateXml(TUIRectangle Column1, int IsNative)
        {
            switch (IsNative)
            {
                case 0:
                    return InitializeTest(Column1);

                case 1:
                case 2:
                case 3:
                    return ReplaceChar2(Column1);


                default:
                    return PerformPaste(Column1);
            }
        }

        private TUIBrush OnReset(int TextBox)
        {
            switch (TextBox)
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

        private TUIPen CreateImpl(int CallCount)
        {
            return null;
        }
        #endregion
        #region Points
        static readonly int[] YyCheck = new int[] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
        static readonly int[] MinPosition = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
        static readonly int[] OrderViewModel = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };

        private static TPointF[] Deactivate(TUIRectangle NavigateBack, int[] MinSize, double AcceptChanges)
        {
            TPointF[] pts = new FlexCel.Core.TPointF[MinSize.Length / 2];
            for (int i = 0; i < pts.Length; i++)
            {
                double x = NavigateBack.Left + MinSize[i * 2] * NavigateBack.Width / AcceptChanges;
                pts[i] = new TPointF(x,
                    NavigateBack.Top + MinSize[i * 2 + 1] * NavigateBack.Height / AcceptChanges);
            }
            return pts;
        }

        /// <summary>
        /// Gets the polygon for half a star, mirrored horizontally when RotatorParent is true.
        /// </summary>
        private static TPointF[] BeforeTestRun(TUIRectangle PrimitiveValue, int[] RouteInvoker, double Notifications, bool RotatorParent)
        {
            TPointF[] pts = new FlexCel.Core.TPointF[RouteInvoker.Length / 2 + 2];
            for (int i = 0; i < pts.Length - 2; i++)
            {
                double x = RotatorParent ? PrimitiveValue.Right - RouteInvoker[i * 2] * PrimitiveValue.Width / Notifications
                    : PrimitiveValue.Left + RouteInvoker[i * 2] * PrimitiveValue.Width / Notifications;

                pts[i] = new TPointF(x,
                    PrimitiveValue.Top + RouteInvoker[i * 2 + 1] * PrimitiveValue.Height / Notifications);
            }
            pts[pts.Length - 2] = pts[0];
            pts[pts.Length - 1] = new TPointF(pts[0].X, PrimitiveValue.Top + PrimitiveValue.Height / 2);

            return pts;
        }

        private static TPointF[] GetReadLock(TUIRectangle TypeParsers, int[] Durable, double CloseCount)
        {
            TPointF[] pts = new FlexCel.Core.TPointF[Durable.Length - 2];
            for (int i = 0; i < Durable.Length / 2; i++)
            {
                double x = TypeParsers.Left + Durable[i * 2] * TypeParsers.Width / CloseCount;

                pts[i] = new TPointF(x,
                   TypeParsers.Top + Durable[i * 2 + 1] * TypeParsers.Height / CloseCount);
            }

            for (int i = 1; i < Durable.Length / 2 - 1; i++)
            {
                double x = TypeParsers.Right - Durable[i * 2] * TypeParsers.Width / CloseCount;

                pts[pts.Length - i] = new TPointF(x,
                   TypeParsers.Top + Durable[i * 2 + 1] * TypeParsers.Height / CloseCount);
            }

            return pts;
        }

        private void AssertConstant(TUIPen NoMatch, TUIBrush GetSnapshot, TUIRectangle IsResolved)
        {
            RowComparer.Extract(NoMatch, GetSnapshot, AtomHat5(IsResolved));
        }

        private static TPointF[] AtomHat5(TUIRectangle Acknowledged)
        {
            return new TPointF[] 
                {
                    new TPointF(Acknowledged.Left + Acknowledged.Width / 4, Acknowledged.Top),
                    new TPointF(Acknowledged.Right - Acknowledged.Width / 4, Acknowledged.Top),
                    new TPointF(Acknowledged.Right - Acknowledged.Width / 4, Acknowledged.Top + Acknowledged.Height / 2),
                    new TPointF(Acknowledged.Right, Acknowledged.Top + Acknowledged.Height / 2),
                    new TPointF(Acknowledged.Left + Acknowledged.Width / 2, Acknowledged.Bottom),
                    new TPointF(Acknowledged.Left, Acknowledged.Top + Acknowledged.Height / 2),
                    new TPointF(Acknowledged.Left + Acknowledged.Width / 4, Acknowledged.Top + Acknowledged.Height / 2),
                };
        }

        private void HasAssignment(TUIPen Usings, TUIBrush TrimWhiteSpace, TUIRectangle ChunkNumber)
        {
            RowComparer.Extract(Usings, TrimWhiteSpace,
                new TPointF[] 
            {
                new TPointF(ChunkNumber.Left + ChunkNumber.Width / 4, ChunkNumber.Bottom),
                new TPointF(ChunkNumber.Right - ChunkNumber.Width / 4, ChunkNumber.Bottom),
                new TPointF(ChunkNumber.Right - ChunkNumber.Width / 4, ChunkNumber.Top + ChunkNumber.Height / 2),
                new TPointF(ChunkNumber.Right, ChunkNumber.Top + ChunkNumber.Height / 2),
                new TPointF(ChunkNumber.Left + ChunkNumber.Width / 2, ChunkNumber.Top),
                new TPointF(ChunkNumber.Left, ChunkNumber.Top + ChunkNumber.Height / 2),
                new TPointF(ChunkNumber.Left + ChunkNumber.Width / 4, ChunkNumber.Top + ChunkNumber.Height / 2),
            });
        }

        private void ThisParameter(TUIPen OnMono, TUIBrush CreditCard, TUIRectangle ZipCode)
        {
            RowComparer.Extract(OnMono, CreditCard,
                new TPointF[] 
            {
                new TPointF(ZipCode.Left, ZipCode.Top + ZipCode.Height / 4),
                new TPointF(ZipCode.Left, ZipCode.Bottom - ZipCode.Height / 4),
                new TPointF(ZipCode.Left + ZipCode.Width / 2, ZipCode.Bottom - ZipCode.Height / 4),
                new TPointF(ZipCode.Left + ZipCode.Width / 2, ZipCode.Bottom),
                new TPointF(ZipCode.Right, ZipCode.Top + ZipCode.Height / 2),
                new TPointF(ZipCode.Left + ZipCode.Width / 2, ZipCode.Top),
                new TPointF(ZipCode.Left + ZipCode.Width / 2, ZipCode.Top + ZipCode.Height / 4),
            });
        }

        private void CreateProperty(TUIPen ShowTitleBar, TUIBrush PoolCount, TUIRectangle IsCapped, double SequentialId)
        {
            TPointF[] pps = AtomHat5(IsCapped);

            double cosa = Math.Cos(SequentialId * Math.PI / 180);
            double sina = Math.Sin(SequentialId * Math.PI / 180);

            double x0 = IsCapped.Left + IsCapped.Width / 2;
            double y0 = IsCapped.Top + IsCapped.Height / 2;

            TPointF[] rp = new TPointF[pps.Length];

            for (int i = 0; i < pps.Length; i++)
            {
                double x = pps[i].X;
                double y = pps[i].Y;

                double dx = x - x0;
                double dy = y - y0;

                rp[i] = new TPointF(x0 + dx * cosa - dy * sina,
                                  y0 + dx * sina + dy * cosa);
            }

            RowComparer.Extract(ShowTitleBar, PoolCount, rp);
        }

        private void SetTags(int EventSourcing, TUIPen EscapedValue, TUIBrush PreviousLine, TUIRectangle ProfileFields)
        {
            switch (EventSourcing)
            {
                case 0:
                    AssertConstant(EscapedValue, PreviousLine, ProfileFields);
                    break;
                case 1:
                    ThisParameter(EscapedValue, PreviousLine, ProfileFields);
                    break;

                case 2:
                    HasAssignment(EscapedValue, PreviousLine, ProfileFields);
                    break;
            }
        }

        private void TestNoArgs(int Derived, TUIPen PressAnyKey, TUIBrush Scheme, TUIRectangle Modulo)
        {
            switch (Derived)
            {
                case 0:
                    AssertConstant(PressAnyKey, Scheme, Modulo);
                    break;

                case 1:
                    CreateProperty(PressAnyKey, Scheme, Modulo, -45);
                    break;

                case 2:
                    CreateProperty(PressAnyKey, Scheme, Modulo, -135);
                    break;

                case 3:
                    HasAssignment(PressAnyKey, Scheme, Modulo);
                    break;

            }
        }

        private void SortProperties(int SwitchSections, TUIPen ScriptArgs, TUIBrush ColumnName, TUIRectangle FieldType)
        {
            switch (SwitchSections)
            {
                case 0:
                    AssertConstant(ScriptArgs, ColumnName, FieldType);
                    break;

                case 1:
                    CreateProperty(ScriptArgs, ColumnName, FieldType, -45);
                    break;

                case 2:
                    ThisParameter(ScriptArgs, ColumnName, FieldType);
                    break;

                case 3:
                    CreateProperty(ScriptArgs, ColumnName, FieldType, -135);
                    break;

                case 4:
                    HasAssignment(ScriptArgs, ColumnName, FieldType);
                    break;

            }
        }
        private void IsRunningOnMac(TUIPen CustomerId, TUIBrush CurrentVersion, TUIRectangle ConditionType)
        {
            double x = ConditionType.Width / 8;
            double y = ConditionType.Height / 8;

            using (TUIPen lt = Test2Completed())
                RowComparer.FailConversion(lt, ConditionType.Left + x, ConditionType.Top + y, ConditionType.Left + 2 * x, ConditionType.Bottom - y);

            RowComparer.InitCollection(CustomerId, CurrentVersion,
                new TPointF[]
			{
					new TPointF(ConditionType.Left + x, ConditionType.Top + y),
					new TPointF(ConditionType.Left + 2 * x, ConditionType.Top + y / 2),
					new TPointF(ConditionType.Left + 5 * x, ConditionType.Top + 3 * y / 2),
					new TPointF(ConditionType.Right - 2 * x, ConditionType.Top + 2 * y),
					new TPointF(ConditionType.Left + 5 * x, ConditionType.Top + 7 * y / 2),
					new TPointF(ConditionType.Left + 2 * x, ConditionType.Top + 5 * y / 2),
					new TPointF(ConditionType.Left + 3 * x / 2, ConditionType.Top + 9 * y / 2),
			});
        }

        private void GetBody(TUIPen PropertyFunc, TUIBrush Binding, TUIRectangle UseInlinePath)
        {
            double width2 = UseInlinePath.Width / 2;
            double height2 = UseInlinePath.Height / 2;

            TPointF[] gem = ActionHandlers.IsNullOrBlank(UseInlinePath.Left + width2, UseInlinePath.Top + height2, width2, height2, 0, 0, 2 * Math.PI);
            RowComparer.InitCollection(PropertyFunc, Binding, gem);
        }

        private void SingleProperty(TUIPen OtherValue, TUIBrush IsInitOnly, TUIRectangle Resize, double OnSerializing, double ValuePlusTwo)
        {
            double width2 = Resize.Width / 2;
            double height2 = Resize.Height / 2;

            TPointF[] gem = ActionHandlers.IsNullOrBlank(Resize.Left + width2, Resize.Top + height2, width2, height2, 0,
                    OnSerializing, ValuePlusTwo);
            Array.Resize<TPointF>(ref gem, gem.Length + 3);
            gem[gem.Length - 3] = gem[gem.Length - 4];
            gem[gem.Length - 2] = new TPointF(Resize.Left + width2, Resize.Top + height2);
            gem[gem.Length - 1] = new TPointF(Resize.Left + width2, Resize.Top + height2);

            RowComparer.InitCollection(OtherValue, IsInitOnly, gem);
        }

        private void GetAsync(TUIPen ItemsSource, TUIBrush IntProperty, TUIRectangle LoadedTriggers)
        {
            ByteArrayClass.GetFieldValue(RowComparer, LoadedTriggers, TClippingStyle.None, 0.8 / 4, IntProperty, ItemsSource);

        }

        private void GetAssemblies(TUIPen CheckpointTag, TUIBrush SalePrice, TUIRectangle EndpointOrder)
        {
            double dy = EndpointOrder.Width * Math.Sqrt(3) / 2;
            double h34 = (EndpointOrder.Height - dy) / 2;

            RowComparer.Extract(CheckpointTag, SalePrice,
                new TPointF[] 
            {
                new TPointF(EndpointOrder.Left + EndpointOrder.Width / 2, EndpointOrder.Top + h34),
                new TPointF(EndpointOrder.Left, EndpointOrder.Bottom - h34),
                new TPointF(EndpointOrder.Right, EndpointOrder.Bottom - h34),
            });
        }

        private void TryStart(TUIPen AfterRequest, TUIBrush TraceOutput, TUIRectangle Ancestors)
        {
            double dy = Ancestors.Width / 2;
            double h34 = (Ancestors.Height - dy) / 2;

            RowComparer.Extract(AfterRequest, TraceOutput,
                new TPointF[] 
                {
                    new TPointF(Ancestors.Left + Ancestors.Width / 2, Ancestors.Top + h34),
                    new TPointF(Ancestors.Left, Ancestors.Bottom - h34),
                    new TPointF(Ancestors.Right, Ancestors.Bottom - h34),
                });
        }

        private void LineRight(TUIPen CorType, TUIBrush TrueStatement, TUIRectangle IsCData)
        {
            double dy = IsCData.Width / 2;
            double h34 = (IsCData.Height - dy) / 2;

            RowComparer.Extract(CorType, TrueStatement,
                new TPointF[] 
                {
                    new TPointF(IsCData.Left + IsCData.Width / 2, IsCData.Bottom - h34),
                    new TPointF(IsCData.Left, IsCData.Top + h34),
                    new TPointF(IsCData.Right, IsCData.Top + h34),
                });
        }

        private void Successful(TUIPen PaidDate, TUIBrush PublicAccess, TUIRectangle InXmlMode)
        {
            RowComparer.Extract(PaidDate, PublicAccess,
                new TPointF[] 
                {
                    new TPointF(InXmlMode.Left + InXmlMode.Width / 2, InXmlMode.Top),
                    new TPointF(InXmlMode.Left, InXmlMode.Top + InXmlMode.Height / 2),
                    new TPointF(InXmlMode.Left + InXmlMode.Width / 2, InXmlMode.Bottom),
                    new TPointF(InXmlMode.Right, InXmlMode.Top + InXmlMode.Height / 2),
                });
        }

        private void AddConstraints(TUIPen PurgingStore, TUIBrush IsProtected, TUIRectangle InfoLink)
        {
            RowComparer.Extract(PurgingStore, IsProtected, Deactivate(InfoLink, YyCheck, 8));
        }

        private void GetColorPoints(TUIPen CryptoKey, TUIBrush TablePrefix, TUIRectangle ExpiresColumn)
        {
            RowComparer.ToTitleCase(CryptoKey, TablePrefix,
                    ExpiresColumn.Left + ExpiresColumn.Width * 3 / 8, ExpiresColumn.Top,
                    ExpiresColumn.Width * 2 / 8, ExpiresColumn.Height * 4.5 / 8);

            RowComparer.ToTitleCase(CryptoKey, TablePrefix,
                    ExpiresColumn.Left + ExpiresColumn.Width * 3 / 8, ExpiresColumn.Top + ExpiresColumn.Height * 6 / 8,
                    ExpiresColumn.Width * 2 / 8, ExpiresColumn.Height * 2 / 8);
        }

        private void CheckContext(TUIPen MessageBuilder, TUIBrush NavigatePage, TUIRectangle SearchFor)
        {
            RowComparer.Extract(MessageBuilder, NavigatePage, Deactivate(SearchFor, MinPosition, 16));
        }

        private void GetUnvisited(int Property3, TUIPen AllowOverflow, TUIBrush NewScreenshot, TUIRectangle Unacknowledged)
        {
            switch (Property3)
            {
                case 0:
                    Successful(AllowOverflow, NewScreenshot, Unacknowledged);
                    break;
                case 1:
                    GetAssemblies(AllowOverflow, NewScreenshot, Unacknowledged);
                    break;

                case 2:
                    GetBody(AllowOverflow, NewScreenshot, Unacknowledged);
                    break;
            }
        }

        private void Teardown(int ConfigLock, TUIPen RequestToken, TUIBrush SubProperty2, TUIRectangle OldReference)
        {
            GetBody(RequestToken, SubProperty2, OldReference);

            using (TUIBrush white = TUISolidBrush.Create(Colors.White))
            using (TUIPen br = TUIPen.Create(RequestToken.Color, RequestToken.Width / 4))
            {
                switch (ConfigLock)
                {
                    case 0:
                        CheckContext(br, white, TUIRectangle.Inflate(OldReference, -OldReference.Width / 6, -OldReference.Height / 6));
                        break;

                    case 1:
                        GetColorPoints(br, white, TUIRectangle.Inflate(OldReference, -OldReference.Width / 8, -OldReference.Height / 8));
                        break;

                    case 2:
                        AddConstraints(br, white, TUIRectangle.Inflate(OldReference, -OldReference.Width / 8, -OldReference.Height / 8));
                        break;

                }
            }
        }

        private void FillRegion(int QuotedName, TUIPen AfterMap, TUIBrush MimeType, TUIRectangle CursorID)
        {
            switch (QuotedName)
            {
                case 0:
                    CheckContext(AfterMap, MimeType, TUIRectangle.Inflate(CursorID, -CursorID.Width / 16, -CursorID.Height / 16));
                    break;

                case 1:
                    GetColorPoints(AfterMap, MimeType, TUIRectangle.Inflate(CursorID, -CursorID.Width / 16, -CursorID.Height / 16));
                    break;

                case 2:
                    AddConstraints(AfterMap, MimeType, TUIRectangle.Inflate(CursorID, -CursorID.Width / 16, -CursorID.Height / 16));
                    break;

            }
        }

        private void HandleSee(TUIRectangle SeatType, int AsBytes, TUIPen AllValues, TUIPen StrictMode, TUIBrush ColumnTemplate, TUIBrush Extent)
        {
            double width2 = SeatType.Width / 4;
            double dx = SeatType.Width / 20;
            double dy = SeatType.Height / 4;

            for (int i = 0; i < 4; i++)
            {
                TUIBrush gutter = i < AsBytes ? ColumnTemplate : Extent;
                TUIPen brLight = i < AsBytes ? AllValues : StrictMode;

                RowComparer.ToTitleCase(brLight, gutter, SeatType.Left + width2 * i + dx, SeatType.Top + (3 - i) * dy, width2 - 2 * dx, (i + 1) * dy);
            }
        }

        private void EmitEmbedded(TUIRectangle InvalidDSig, int Interfaces, TUIPen TypeNames, TUIPen OnKeyword, TUIBrush VirtualMember, TUIBrush ReportedError)
        {
            double width2 = InvalidDSig.Width / 2;
            double dx = InvalidDSig.Width / 20;

            double height2 = InvalidDSig.Height / 2;
            double dy = InvalidDSig.Height / 20;

            for (int i = 0; i < 4; i++)
            {
                TUIBrush gutter = i < Interfaces ? VirtualMember : ReportedError;
                TUIPen brLight = i < Interfaces ? TypeNames : OnKeyword;

                RowComparer.ToTitleCase(brLight, gutter, InvalidDSig.Left + width2 * (i % 2) + dx, InvalidDSig.Bottom - (i / 2 + 1) * height2 + dy,
                    width2 - 2 * dx, height2 - 2 * dy);
            }
        }

        private void ParseStub(int CacheEnabled, TUIPen MemberNames, TUIBrush ModelResult, TUIRectangle CommitId)
        {
            switch (CacheEnabled)
            {
                case 0:
                    LineRight(MemberNames, ModelResult, CommitId);
                    break;

                case 1:
                    RowComparer.ToTitleCase(MemberNames, ModelResult,
                        CommitId.Left, CommitId.Top + CommitId.Height * 3 / 8, CommitId.Width, CommitId.Height * 2 / 8);
                    break;

                case 2:
                    TryStart(MemberNames, ModelResult, CommitId);
                    break;

            }
        }

        private void Important(int DefaultRadius2, TUIPen DefaultLabel, TUIPen HasParams, TUIBrush CalculatedSize, TUIRectangle OpenTime)
        {
            switch (DefaultRadius2)
            {
                case 0:
                    GetProxyType(DefaultLabel, RowComparer.ThreadId, OpenTime);
                    break;

                case 1:
                    TestReadString(DefaultLabel, RowComparer.ThreadId, OpenTime, true);
                    TestReadString(HasParams, CalculatedSize, OpenTime, false);
                    break;

                default:
                    GetProxyType(HasParams, CalculatedSize, OpenTime);
                    break;
            }
        }

        private void TestReadString(TUIPen ReplaceWith, TUIBrush ByKeyword, TUIRectangle WrappedTarget, bool ActivityType)
        {
            RowComparer.Extract(ReplaceWith, ByKeyword, BeforeTestRun(WrappedTarget, OrderViewModel, 32, ActivityType));
        }

        private void GetProxyType(TUIPen BaseAdress, TUIBrush OriginalBar, TUIRectangle WriteWindow)
        {
            RowComparer.Extract(BaseAdress, OriginalBar, GetReadLock(WriteWindow, OrderViewModel, 32));
        }
        #endregion

    }
}
