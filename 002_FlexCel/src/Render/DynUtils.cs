/*
 * Turns a shape's geometry into drawn outlines. GetComplete evaluates every path of the shape's
 * XmlSerializer, TestSkip turns one path into point lists through IsLoadLine and draws them, and
 * IsLoadLine interprets the path commands in order. All evaluations in one call share the same
 * scaled rectangle and Guid. The returned rectangle is the input bounds unless ReloadTimer is set,
 * in which case its four guides give the edges.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    class DynUtils : MvxSingleton
    {
        public DynUtils(AfterPipeline KeysAsRegexs, ExcelFile CommandRunner, TShapeProperties IsCompound, ContainsASrc TimeAcquiring, TUIRectangle PrevTokenKind, double CompletionData, TClippingStyle Optimisation)
            : base(KeysAsRegexs, CommandRunner, IsCompound, TimeAcquiring, PrevTokenKind, CompletionData, Optimisation)
        {
        }

        /// <summary>
        /// Draws every path first, then picks the result. Without ReloadTimer, the unchanged
        /// ParseError is returned and UpdateFolders is not called.
        /// </summary>
        internal TUIRectangle GetComplete()
        {
            XmlSerializer SelectorString = WriteAs.TrueExpr;
            // Each edge of ParseError is multiplied by 12700 before any guide or path coordinate
            // is evaluated against it.
            TDrawingRelativeRect Param3 = new TDrawingRelativeRect(ParseError.Left * 12700, ParseError.Top * 12700, ParseError.Right * 12700, ParseError.Bottom * 12700);
            // One fresh Guid per call is passed to every evaluation, here and in the paths, so
            // they all receive the same value.
            Guid ProgramData = Guid.NewGuid();

            foreach (MyBinaryReader TSrc in SelectorString.Credential)
            {
                TestSkip(SelectorString, TSrc, Param3, ProgramData);
            }

            if (SelectorString.ReloadTimer == null) return ParseError;

            // Left and right come from CompileModule, and top and bottom from HasActions.
            // IsLoadLine uses the same split for point X and Y.
            TUIRectangle Result = TUIRectangle.FromLTRB(SelectorString.ReloadTimer.SampleCount.CompileModule(Param3, ProgramData, 0), SelectorString.ReloadTimer.SharedKeyLite.HasActions(Param3, ProgramData, 0),
                SelectorString.ReloadTimer.OldProxy.CompileModule(Param3, ProgramData, 0), SelectorString.ReloadTimer.Mechanism.HasActions(Param3, ProgramData, 0));

            UpdateFolders(ref Result, ParseError, WriteAs);
            return Result;
        }

        /// <summary>
        /// Chooses fill and border per path. There is no border pen unless Responding is set, and
        /// no fill brush when FdPrivateScope equals CompileHogan.ReorderEvents.
        /// </summary>
        void TestSkip(XmlSerializer BaseIdentifier, MyBinaryReader ModifierType, TDrawingRelativeRect Entries, Guid FillColor)
        {
            List<List<TPointF>> Q0Tags = new List<List<TPointF>>();

            bool HasLineNo = IsLoadLine(ModifierType, Q0Tags, Entries, FillColor);

            using (TUIBrush FillBrush = SetResult(false, ModifierType.FdPrivateScope))
            using (TUIPen FillPen = SetColumns())
            {
                TUIPen BorderPen = (ModifierType.Responding ? FillPen : null);
                TUIBrush FillBr = (ModifierType.FdPrivateScope != CompileHogan.ReorderEvents ? FillBrush : null);

                foreach (List<TPointF> Q0Tag in Q0Tags)
                {
                    TPointF[] KeyValue = Q0Tag.ToArray();
                    // TypeSupported takes the array by ref, so whatever array it leaves there is
                    // the one drawn.
                    TypeSupported(ref KeyValue, ParseError, WriteAs);

                    DatabasePath.NancyEngine(BorderPen, FillBr, KeyValue, EndOfInput);
                    // The extra LanguageParse pass runs only for paths that have a border and that
                    // IsLoadLine did not report as closed.
                    if (BorderPen != null && !HasLineNo) GotoOrigin.LanguageParse(DatabasePath, FillPen, WriteAs, KeyValue, EndOfInput);
                }
            }
        }

        /// <summary>
        /// Fills Bundle with one point list per sub-path and returns true if it saw a close
        /// command. After each start point, segments add points in groups of three, as a cubic
        /// Bézier point list does. A straight segment is stored as last point, end point, then end
        /// point again. Every case except the start extends the current list, so a path must begin
        /// with a start command.
        /// </summary>
        static bool IsLoadLine(MyBinaryReader IsGranted, List<List<TPointF>> Bundle, TDrawingRelativeRect AppDomainID, Guid FollowUpDays)
        {
            bool DimmedTime = false;
            List<TPointF> SpecType = null;

            foreach (AdoOptions EvalValue in IsGranted.LoopEnd)
            {
                switch (EvalValue.MissingValue)
                {
                    // Close adds a straight segment back to the first point: the list (0,0),(10,0)
                    // gains (10,0),(0,0),(0,0).
                    case PrimitiveType.PendingWaits:
                        CreateHash(SpecType);
                        SpecType.Add(SpecType[0]);
                        CreateHash(SpecType);
                        DimmedTime = true;
                        break;
                    // Start opens a new sub-list with one evaluated point. X takes LastStatsCount
                    // and Y takes FieldList as the extra argument, as in every case below.
                    case PrimitiveType.AngleValue:
                        Bundle.Add(new List<TPointF>());
                        SpecType = Bundle[Bundle.Count - 1];

                        Base64Helpers Start2 = (Base64Helpers)EvalValue;
                        SpecType.Add(new TPointF(Start2.Values.SetterBinder.CompileModule(AppDomainID, FollowUpDays, IsGranted.LastStatsCount), Start2.Values.Proxy.HasActions(AppDomainID, FollowUpDays, IsGranted.FieldList)));
                        break;
                    case PrimitiveType.TokenLength:
                        PausedReason Col0 = (PausedReason)EvalValue;
                        CreateHash(SpecType);
                        SpecType.Add(new TPointF(Col0.RemoveBraces.SetterBinder.CompileModule(AppDomainID, FollowUpDays, IsGranted.LastStatsCount), Col0.RemoveBraces.Proxy.HasActions(AppDomainID, FollowUpDays, IsGranted.FieldList)));
                        CreateHash(SpecType);
                        break;
                    // Arc from the current point: TypeExpr and Param1 are the horizontal and
                    // vertical radii, EndNode the start angle and PreviousData the swing, both in
                    // radians.
                    case PrimitiveType.RootUsingScope:

                        IdMap2 Bp0 = (IdMap2)EvalValue;

                        TPointF MixedVars = SpecType[SpecType.Count - 1];

                        double TypeExpr = Bp0.InnerFactory.DefineValue(AppDomainID, FollowUpDays, IsGranted.LastStatsCount, AppDomainID.Width);
                        double Param1 = Bp0.AccountId.DefineValue(AppDomainID, FollowUpDays, IsGranted.FieldList, AppDomainID.Height);

                        double EndNode = TestKeepTemp(Bp0.EncLog.OnPostHalt(0, AppDomainID, FollowUpDays));
                        double PreviousData = TestKeepTemp(Bp0.ValidData.OnPostHalt(0, AppDomainID, FollowUpDays));
                        double EventOptions = EndNode + PreviousData;

                        // For a negative swing, the angles go in increasing order, from start plus
                        // swing up to start. The points are reversed afterwards, so the arc still
                        // begins at the start angle.
                        bool PropertyValidators = PreviousData < 0;
                        double LineSize = !PropertyValidators ? EndNode : EventOptions;
                        double CommandLine = !PropertyValidators ? EventOptions : EndNode;
                        // This is the polar radius of an ellipse with those radii at the start
                        // angle, r = ab / sqrt(b²cos²θ + a²sin²θ). With a = b = 10 it is 10 at any
                        // angle, and zero radii give r = 0.
                        double Annotations = Math.Sqrt(Param1 * Param1 * Math.Cos(EndNode) * Math.Cos(EndNode) + TypeExpr * TypeExpr * Math.Sin(EndNode) * Math.Sin(EndNode));
                        double ExceptAttributes = Annotations > 0 ? TypeExpr * Param1 / Annotations : 0;
                        // The centre sits back from the current point by r along the start angle,
                        // so that angle on the ellipse lands on the current point. The first
                        // returned point is skipped and the rest are appended.
                        TPointF[] CacheImages = SearchCommands.IfUrlContains(MixedVars.X - ExceptAttributes * Math.Cos(EndNode), MixedVars.Y - ExceptAttributes * Math.Sin(EndNode), TypeExpr, Param1, 0, LineSize, CommandLine);
                        if (PropertyValidators) Array.Reverse(CacheImages);

                        for (int i = 1; i < CacheImages.Length; i++)
                        {
                            SpecType.Add(CacheImages[i]);
                        }
                        break;
                    // Appends every evaluated point of the command in order, with no padding.
                    case PrimitiveType.Postion:
                        ASomethingDoer TypeException = (ASomethingDoer)EvalValue;
                        foreach (Driver TokenLine in TypeException.HtmlFeedCodec)
                        {
                            SpecType.Add(new TPointF(TokenLine.SetterBinder.CompileModule(AppDomainID, FollowUpDays, IsGranted.LastStatsCount), TokenLine.Proxy.HasActions(AppDomainID, FollowUpDays, IsGranted.FieldList)));
                        }
                        break;
                    // Quadratic segment with current point P0, control point P1 and end point P2.
                    // It adds P0/3 + 2P1/3 and P2/3 + 2P1/3, the control points of the equal cubic
                    // Bézier, then P2. For example, (0,0), (3,3), (6,0) give (2,2), (4,2), (6,0).
                    case PrimitiveType.ReadAsDecimal:
                        ChangePassword XClosed = (ChangePassword)EvalValue;
                        TPointF[] JmpTarget = new TPointF[3];
                        JmpTarget[0] = SpecType[SpecType.Count - 1];

                        for (int i = 0; i < 2; i++)
                        {
                            JmpTarget[i + 1] = new TPointF(XClosed.HtmlFeedCodec[i].SetterBinder.CompileModule(AppDomainID, FollowUpDays, IsGranted.LastStatsCount), XClosed.HtmlFeedCodec[i].Proxy.HasActions(AppDomainID, FollowUpDays, IsGranted.FieldList));
                        }

                        SpecType.Add(FindAllValues(TestMaxLocal(JmpTarget[0], 1.0 / 3), TestMaxLocal(JmpTarget[1], 2.0 / 3)));
                        SpecType.Add(FindAllValues(TestMaxLocal(JmpTarget[2], 1.0 / 3), TestMaxLocal(JmpTarget[1], 2.0 / 3)));
                        SpecType.Add(JmpTarget[2]);
                        break;
                    default:
                        //Nothing to do.
                        break;

                }
            }

            return DimmedTime;
        }

        /// <summary>
        /// Converts 60000ths of a degree to radians: 5400000 becomes 90 degrees, which is π/2.
        /// </summary>
        static double TestKeepTemp(double CorAppDomain2)
        {
            return CorAppDomain2 / 60000.0 * Math.PI / 180.0;
        }

        /// <summary>
        /// Adds two points component by component. TestMaxLocal below scales one point by a factor.
        /// </summary>
        static TPointF FindAllValues(TPointF CurrentContent, TPointF StartKey)
        {
            return new TPointF(CurrentContent.X + StartKey.X, CurrentContent.Y + StartKey.Y);
        }

        static TPointF TestMaxLocal(TPointF MemberFinder, double ItemsRemoved)
        {
            return new TPointF(MemberFinder.X * ItemsRemoved, MemberFinder.Y * ItemsRemoved);
        }

        /// <summary>
        /// Repeats the last point. This throws on an empty list.
        /// </summary>
        static void CreateHash(List<TPointF> FillShape)
        {
            FillShape.Add(FillShape[FillShape.Count - 1]);
        }
    }
}
