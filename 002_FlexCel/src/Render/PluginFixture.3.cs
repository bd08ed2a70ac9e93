using System;
using System.Linq;

#if (WPF)
using PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode;
#else
using FlexCel.XlsAdapter;
#endif

using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 1591 // missing comments

namespace FlexCel.Render 
{
    internal partial class PluginFixture: Conference
    {
        double ReadTypeLayout(TFlxBorderStyle FrameIndex)
        {
            switch (FrameIndex)
            {
                case TFlxBorderStyle.None:
                case TFlxBorderStyle.Hair:
                    return 1.0 / 6.0 * FlagSynthetic;

                case TFlxBorderStyle.Medium:
                case TFlxBorderStyle.Medium_dashed:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot:
                case TFlxBorderStyle.Slanted_dash_dot:
                    return 2.0 * FlagSynthetic;

                case TFlxBorderStyle.Thick:
                    return 3.0 * FlagSynthetic;

                default:
                    return 1.0 * FlagSynthetic;
            }
        }

        void EnumeratorTest(TUIPen PreviousLevel, TUIColor IsCount, TFlxBorderStyle IsExpando)
        {
            if (!OuterJoined && PreviousLevel.Color != IsCount)
            {
                PreviousLevel.Color = IsCount;
            }
            var style = UpdateState(IsExpando);
            if (PreviousLevel.DashStyle != style)
            {
                PreviousLevel.DashStyle = style;
            }
            double wantValid = ReadTypeLayout(IsExpando);
            PreviousLevel.Width = wantValid * ChunkRecs / 100;
        }

        void NotJson1(int TimeAcquiring, int OAuthVersion, int TileWidth, int ControlWorkQ, TXlsCellRange LastWriteTime, TabTextElement QuoteName, TabTextElement RetryText,
            TFlxBorderStyle LastSendTime, bool BaseAdress, out TFlxBorders IsBsonDocument, out double RawValues, out TFlxBorders ResultString, out double BaseTypes, out double Version2)
        {
            IsBsonDocument = MDCTest(TimeAcquiring, OAuthVersion, LastWriteTime);
            RawValues = TryGetMember(IsBsonDocument, QuoteName);

            ResultString = null;
            if (TimeAcquiring + TileWidth >= 1 && TimeAcquiring + TileWidth <= FlxConsts.Max_Rows + 1 && OAuthVersion + ControlWorkQ >= 1 && OAuthVersion + ControlWorkQ <= FlxConsts.Max_Columns + 1)
            {
                ResultString = MDCTest(TimeAcquiring + TileWidth, OAuthVersion + ControlWorkQ, LastWriteTime);
            }
            BaseTypes = RawValues;
            if (ResultString != null) BaseTypes = TryGetMember(ResultString, QuoteName);

            Version2 = Math.Max(BaseTypes, RawValues);

            if (BaseAdress)
            {
                Version2 = -Version2 - 0.36 * FlagSynthetic;
                BaseTypes = -BaseTypes - 0.36 * FlagSynthetic;
                RawValues = -RawValues - 0.36 * FlagSynthetic;
            }
            else
            {
                bool LinkTag = OnEndWrite(IsBsonDocument, QuoteName).Style == TFlxBorderStyle.Double;
                bool IsDateTime = ResultString != null && OnEndWrite(ResultString, QuoteName).Style == TFlxBorderStyle.Double;
                bool DataOptimizewrites = false;
                if (LastSendTime != TFlxBorderStyle.Double && (LinkTag ^ IsDateTime))
                {
                    DataOptimizewrites = GetTime(TimeAcquiring, OAuthVersion, LastWriteTime, QuoteName, RetryText);
                }
                if (LinkTag && IsDateTime ||
                    LinkTag && DataOptimizewrites ||
                    IsDateTime && DataOptimizewrites)
                {
                    double add = 2 * StringProperty;
                    Version2 -= add;
                    BaseTypes -= add;
                    RawValues -= add;
                }
            }
        }

        bool GetTime(int AllModifiers, int CommitStampEnd, TXlsCellRange LastDocument, TabTextElement DefaultTag, TabTextElement IsMetaData)
        {
            int rowdx = 0;
            int coldx = 0;
            switch (DefaultTag)
            {
                case TabTextElement.Percent:
                    coldx = -1;
                    break;
                case TabTextElement.Epochs:
                    coldx = 1;
                    break;

                case TabTextElement.AzureSettings:
                    rowdx = -1;
                    break;
                case TabTextElement.Parsers:
                    rowdx = 1;
                    break;
            }

            if (AllModifiers + rowdx >= 1 && AllModifiers + rowdx <= FlxConsts.Max_Rows + 1 && CommitStampEnd + coldx >= 1 && CommitStampEnd + coldx <= FlxConsts.Max_Columns + 1)
            {
                var borders = MDCTest(AllModifiers + rowdx, CommitStampEnd + coldx, LastDocument);
                return (OnEndWrite(borders, IsMetaData).Style == TFlxBorderStyle.Double);
            }

            return false;
        }

        void OneWayToSource(TFlxBorders TcpSecEndPoint, TFlxBorders DefaultTitle, TabTextElement FlushTimeout, ref double CopyFrom,
            ref double TokensList)
        {
            bool LinkTag = OnEndWrite(TcpSecEndPoint, FlushTimeout).Style == TFlxBorderStyle.Double;
            bool IsDateTime = DefaultTitle != null && OnEndWrite(DefaultTitle, FlushTimeout).Style == TFlxBorderStyle.Double;
            if (LinkTag && !IsDateTime)
            {
                double add = 2 * StringProperty;
                TokensList = CopyFrom;
                CopyFrom -= add;
            }
            else if (IsDateTime && !LinkTag)
            {
                double add = 2 * StringProperty;
                CopyFrom = TokensList;
                TokensList -= add;
            }
        }

        void SpecAbsTests(int IsApproved, int SetType, TFlxBorders Assert, TFlxDiagonalBorder UseConfigLocal, TabTextElement OldNode, TabTextElement ValueString, ref double ModuleCompiled)
        {
            if (Assert == null) return;

            if ((Assert.DiagonalStyle == TFlxDiagonalBorder.Both || Assert.DiagonalStyle == UseConfigLocal)
                 && Assert.Diagonal.Style == TFlxBorderStyle.Double)
            {
                TXlsCellRange used = null;
                bool crossToMerg = false;
                if (IsApproved <= FlxConsts.Max_Rows + 1 && SetType <= FlxConsts.Max_Columns + 1)
                {
                    used = KeyDown3(IsApproved, SetType, out crossToMerg);
                }

                if (used != null && crossToMerg)
                {
                    switch (ValueString)
                    {
                        case TabTextElement.Percent:
                            if (SetType != used.Left) return;
                            break;
                        case TabTextElement.Epochs:
                            if (SetType != used.Right) return;
                            break;
                        default:
                            FlxMessages.ThrowException(FlxErr.ErrInternal);
                            break;
                    }

                    switch (OldNode)
                    {
                        case TabTextElement.AzureSettings:
                            if (IsApproved != used.Top) return;
                            break;

                        case TabTextElement.Parsers:
                            if (IsApproved != used.Bottom) return;
                            break;
                        default:
                            FlxMessages.ThrowException(FlxErr.ErrInternal);
                            break;
                    }
                }
                ModuleCompiled -= DesiredHeight;
            }
        }

        void DeleteAll(
            int TypeInstance, int NeedDuration,
            int Upsert, int IsAggregate, int IsCancelled,
            TXlsCellRange HasSymbols,
            TabTextElement HttpWebRequest, TUIPen StaticName,
            TUIColor Repeatinterval, TFlxBorderStyle BaseMarkTask, double UpdatedTime, double TimeMillis,
            double Important, double SmtpPort, bool TextLines, bool SyncingFolder, bool Values6,
            double CssClass)
        {
            EnumeratorTest(StaticName, Repeatinterval, BaseMarkTask);
            if (TextLines)
            {
                NotJson1(Upsert, IsAggregate, IsCancelled, 0, HasSymbols, TabTextElement.Epochs, HttpWebRequest, BaseMarkTask, Values6, out TFlxBorders rightBorders, out double rightWidth, out TFlxBorders rightNextBorders, out double rightNextWidth, out double rightMaxWidth);
                NotJson1(TypeInstance, NeedDuration, IsCancelled, 0, HasSymbols, TabTextElement.Percent, HttpWebRequest, BaseMarkTask, SyncingFolder, out TFlxBorders leftBorders, out double leftWidth, out TFlxBorders leftNextBorders, out double leftNextWidth, out double leftMaxWidth);

                if (BaseMarkTask == TFlxBorderStyle.Double)
                {
                    //Divide height from top and bottom
                    OneWayToSource(leftBorders, leftNextBorders, TabTextElement.Percent, ref leftWidth, ref leftNextWidth);
                    OneWayToSource(rightBorders, rightNextBorders, TabTextElement.Epochs, ref rightWidth, ref rightNextWidth);

                    SpecAbsTests(Upsert, NeedDuration, leftBorders, TFlxDiagonalBorder.DiagDown, TabTextElement.AzureSettings, TabTextElement.Percent, ref leftWidth);
                    SpecAbsTests(Upsert, IsAggregate, rightBorders, TFlxDiagonalBorder.DiagUp, TabTextElement.AzureSettings, TabTextElement.Epochs, ref rightWidth);
                    SpecAbsTests(Upsert - 1, NeedDuration, leftNextBorders, TFlxDiagonalBorder.DiagUp, TabTextElement.Parsers, TabTextElement.Percent, ref leftNextWidth);
                    SpecAbsTests(Upsert - 1, IsAggregate, rightNextBorders, TFlxDiagonalBorder.DiagDown, TabTextElement.Parsers, TabTextElement.Epochs, ref rightNextWidth);

                    NeverVerify.DrawLine(StaticName, TestSafeMode(UpdatedTime - leftNextWidth, CssClass), TimeMillis + IsCancelled * StringProperty, TestSafeMode(Important + rightNextWidth, CssClass), SmtpPort + IsCancelled * StringProperty);
                    NeverVerify.DrawLine(StaticName, TestSafeMode(UpdatedTime - leftWidth, CssClass), TimeMillis - IsCancelled * StringProperty, TestSafeMode(Important + rightWidth, CssClass), SmtpPort - IsCancelled * StringProperty);
                }
                else
                {
                    NeverVerify.DrawLine(StaticName, TestSafeMode(UpdatedTime - leftMaxWidth, CssClass), TimeMillis, TestSafeMode(Important + rightMaxWidth, CssClass), SmtpPort);
                }
                return;
            }



            NotJson1(Upsert, IsAggregate, 0, IsCancelled, HasSymbols, TabTextElement.Parsers, HttpWebRequest, BaseMarkTask, Values6, out TFlxBorders bottomBorders, out double bottomWidth, out TFlxBorders bottomNextBorders, out double bottomNextWidth, out double bottomMaxWidth);
            NotJson1(TypeInstance, NeedDuration, 0, IsCancelled, HasSymbols, TabTextElement.AzureSettings, HttpWebRequest, BaseMarkTask, SyncingFolder, out TFlxBorders topBorders, out double topWidth, out TFlxBorders topNextBorders, out double topNextWidth, out double topMaxWidth);

            if (BaseMarkTask == TFlxBorderStyle.Double)
            {
                //Divide width from left and right
                OneWayToSource(topBorders, topNextBorders, TabTextElement.AzureSettings, ref topWidth, ref topNextWidth);
                OneWayToSource(bottomBorders, bottomNextBorders, TabTextElement.Parsers, ref bottomWidth, ref bottomNextWidth);

                SpecAbsTests(TypeInstance, IsAggregate, topBorders, TFlxDiagonalBorder.DiagDown, TabTextElement.AzureSettings, TabTextElement.Percent, ref topWidth);
                SpecAbsTests(Upsert, IsAggregate, bottomBorders, TFlxDiagonalBorder.DiagUp, TabTextElement.Parsers, TabTextElement.Percent, ref bottomWidth);
                SpecAbsTests(TypeInstance, IsAggregate - 1, topNextBorders, TFlxDiagonalBorder.DiagUp, TabTextElement.AzureSettings, TabTextElement.Epochs, ref topNextWidth);
                SpecAbsTests(Upsert, IsAggregate - 1, bottomNextBorders, TFlxDiagonalBorder.DiagDown, TabTextElement.Parsers, TabTextElement.Epochs, ref bottomNextWidth);

                NeverVerify.DrawLine(StaticName, TestSafeMode(UpdatedTime - IsCancelled * StringProperty, CssClass), TimeMillis - topWidth, TestSafeMode(Important - IsCancelled * StringProperty, CssClass), SmtpPort + bottomWidth);
                NeverVerify.DrawLine(StaticName,TestSafeMode(UpdatedTime + IsCancelled * StringProperty, CssClass), TimeMillis - topNextWidth, TestSafeMode(Important + IsCancelled * StringProperty, CssClass), SmtpPort + bottomNextWidth);
            }
            else
            {
                NeverVerify.DrawLine(StaticName, TestSafeMode(UpdatedTime, CssClass), TimeMillis - topMaxWidth, TestSafeMode(Important, CssClass), SmtpPort + bottomMaxWidth);
            }
        }

        void MatchIndexer(TXlsCellRange PrimaryMail, int HalfAnHour, int OriginalName, int ToolToolBar, int MoveLayerUp, bool ParentSpaceId, out double LetKeyword, out double AutoReload, out double PaddingTop, out double ChildrenTokens)
        {
            var iniBorders = MDCTest(HalfAnHour, OriginalName, PrimaryMail);
            var endBorders = MDCTest(ToolToolBar, MoveLayerUp, PrimaryMail);

            LetKeyword = 0;
            AutoReload = 0;
            PaddingTop = 0;
            ChildrenTokens = 0;

            if (iniBorders != null)
            {
                if (ParentSpaceId)
                {
                    if (iniBorders.Bottom.Style == TFlxBorderStyle.Double) PaddingTop = StringProperty;
                }
                else
                {
                    if (iniBorders.Top.Style == TFlxBorderStyle.Double) PaddingTop = StringProperty;
                }

                if (iniBorders.Left.Style == TFlxBorderStyle.Double) LetKeyword = StringProperty;
            }

            if (endBorders != null)
            {
                if (ParentSpaceId)
                {
                    if (endBorders.Top.Style == TFlxBorderStyle.Double) ChildrenTokens = StringProperty;
                }
                else
                {
                    if (endBorders.Bottom.Style == TFlxBorderStyle.Double) ChildrenTokens = StringProperty;
                }
                if (endBorders.Right.Style == TFlxBorderStyle.Double) AutoReload = StringProperty;
            }
        }

        void OrderMembers(TUIPen Abstract, TFlxBorders SizeOfToken, double ReservationId, double OpenIdChannel, double RetentionDays, double LineEnding, TXlsCellRange ActivityType, TXlsCellRange StartYear)
        {
            switch (SizeOfToken.DiagonalStyle)
            {
                case TFlxDiagonalBorder.DiagDown:
                    double dwidthIni = 0;
                    double dwidthEnd = 0;
                    double dheightIni = 0;
                    double dheightEnd = 0;
                    MatchIndexer(ActivityType, StartYear.Top, StartYear.Left, StartYear.Bottom, StartYear.Right, false, out dwidthIni, out dwidthEnd, out dheightIni, out dheightEnd);
                    NeverVerify.DrawLine(Abstract, ReservationId + DesiredHeight + dwidthIni, OpenIdChannel + dheightIni, RetentionDays - dwidthEnd, LineEnding - DesiredHeight - dheightEnd);
                    NeverVerify.DrawLine(Abstract, ReservationId + dwidthIni, OpenIdChannel + DesiredHeight + dheightIni, RetentionDays - DesiredHeight - dwidthEnd, LineEnding - dheightEnd);
                    break;
                case TFlxDiagonalBorder.Both:
                    double ldwidthIni = 0;
                    double ldwidthEnd = 0;
                    double ldheightIni = 0;
                    double ldheightEnd = 0;
                    MatchIndexer(ActivityType, StartYear.Top, StartYear.Left, StartYear.Bottom, StartYear.Right, false, out ldwidthIni, out ldwidthEnd, out ldheightIni, out ldheightEnd);
                    TPointF pTIni = new TPointF(ReservationId + DesiredHeight + ldwidthIni, OpenIdChannel + ldheightIni);
                    TPointF pTEnd = new TPointF(RetentionDays - ldwidthEnd, LineEnding - DesiredHeight - ldheightEnd);
                    TPointF pDIni = new TPointF(ReservationId + ldwidthIni, OpenIdChannel + DesiredHeight + ldheightIni);
                    TPointF pDEnd = new TPointF(RetentionDays - DesiredHeight - ldwidthEnd, LineEnding - ldheightEnd);
                    MatchIndexer(ActivityType, StartYear.Bottom, StartYear.Left, StartYear.Top, StartYear.Right, true, out ldwidthIni, out ldwidthEnd, out ldheightIni, out ldheightEnd);
                    TPointF pViniEd = new TPointF(ReservationId + DesiredHeight + ldwidthIni, LineEnding - ldheightIni);
                    TPointF pVedIni = new TPointF(RetentionDays - ldwidthEnd, OpenIdChannel + DesiredHeight + ldheightEnd);
                    TPointF pViniIe = new TPointF(ReservationId + ldwidthIni, LineEnding - DesiredHeight - ldheightIni);
                    TPointF pVedEe = new TPointF(RetentionDays - DesiredHeight - ldwidthEnd, OpenIdChannel + ldheightEnd);
                    TPointF mid = new TPointF((ReservationId + RetentionDays) / 2, (OpenIdChannel + LineEnding) / 2);
                    double wdif = 0;
                    double hdif = 0;
                    double slope = 0;
                    if (RetentionDays - ReservationId > 0) slope = (LineEnding - OpenIdChannel) / (RetentionDays - ReservationId);
                    if (slope != 0)
                    {
                        wdif = DesiredHeight * (1 + 1 / slope) / 2;
                        hdif = DesiredHeight * (1 + slope) / 2;
                    }

                    NeverVerify.DrawLines(Abstract, new[] { pTIni, new TPointF(mid.X, mid.Y - hdif), pVedEe });
                    NeverVerify.DrawLines(Abstract, new[] { pDIni, new TPointF(mid.X - wdif, mid.Y), pViniIe });
                    NeverVerify.DrawLines(Abstract, new[] { pViniEd, new TPointF(mid.X, mid.Y + hdif), pDEnd });
                    NeverVerify.DrawLines(Abstract, new[] { pTEnd, new TPointF(mid.X + wdif, mid.Y), pVedIni });

                    break;
                case TFlxDiagonalBorder.DiagUp:
                    double vdwidthIni = 0;
                    double vdwidthEnd = 0;
                    double vdheightIni = 0;
                    double vdheightEnd = 0;
                    MatchIndexer(ActivityType, StartYear.Bottom, StartYear.Left, StartYear.Top, StartYear.Right, true, out vdwidthIni, out vdwidthEnd, out vdheightIni, out vdheightEnd);
                    NeverVerify.DrawLine(Abstract, ReservationId + DesiredHeight + vdwidthIni, LineEnding - vdheightIni, RetentionDays - vdwidthEnd, OpenIdChannel + DesiredHeight + vdheightEnd);
                    NeverVerify.DrawLine(Abstract, ReservationId + vdwidthIni, LineEnding - DesiredHeight - vdheightIni, RetentionDays - DesiredHeight - vdwidthEnd, OpenIdChannel + vdheightEnd);
                    break;
            }
        }

        void SetRequest(TUIPen IndexName, TFlxBorders CurrentEntries, double MainMenu, double Behaviors, int CharValue, int Counter7, TXlsCellRange HasBeenFlushed,
          TXlsCellRange CardText)
        {
            if (CurrentEntries == null || CurrentEntries.DiagonalStyle == TFlxDiagonalBorder.None || CurrentEntries.Diagonal.Style == TFlxBorderStyle.None) return;
            if (CharValue != CardText.Top || Counter7 != CardText.Left) return;

            double colTillTheEnd = MainMenu + Append(CardText.Left, CardText.Right + 1);
            double rowTillTheEnd = Behaviors + EnqueueCall(CardText.Top, CardText.Bottom + 1);

            EnumeratorTest(IndexName, InitObj2(CurrentEntries.Diagonal.Color), CurrentEntries.Diagonal.Style);
            if (CurrentEntries.Diagonal.Style != TFlxBorderStyle.Double)
            {
                switch (CurrentEntries.DiagonalStyle)
                {
                    case TFlxDiagonalBorder.DiagDown:
                        NeverVerify.DrawLine(IndexName, MainMenu, Behaviors, colTillTheEnd, rowTillTheEnd);
                        break;
                    case TFlxDiagonalBorder.Both:
                        NeverVerify.DrawLine(IndexName, MainMenu, Behaviors, colTillTheEnd, rowTillTheEnd);
                        NeverVerify.DrawLine(IndexName, MainMenu, rowTillTheEnd, colTillTheEnd, Behaviors);
                        break;
                    case TFlxDiagonalBorder.DiagUp:
                        NeverVerify.DrawLine(IndexName, MainMenu, rowTillTheEnd, colTillTheEnd, Behaviors);
                        break;
                }
                return;
            }
            OrderMembers(IndexName, CurrentEntries, MainMenu, Behaviors, colTillTheEnd, rowTillTheEnd, HasBeenFlushed, CardText);
        }

        private static bool GetBlendOp(TFlxBorders EncodedName, ref SimpleSource MinimumValue, ref SimpleSource IsPinned, bool SomeSource, ref bool ContinueKind, out bool Allocation)
        {
            Allocation = false;
            bool r = ContinueKind;
            ContinueKind = EncodedName.DiagonalStyle != TFlxDiagonalBorder.None && EncodedName.DiagonalStyle != TFlxDiagonalBorder.DiagDown &&
                              EncodedName.Diagonal.Style == TFlxBorderStyle.Double;
            if (r) return true;

            if (EncodedName.Left.Style == TFlxBorderStyle.Double) return true;
            if (MinimumValue.EndCol == TFlxBorderStyle.Double) return true;

            if (EncodedName.DiagonalStyle != TFlxDiagonalBorder.None && EncodedName.DiagonalStyle != TFlxDiagonalBorder.DiagUp &&
                              EncodedName.Diagonal.Style == TFlxBorderStyle.Double) return true;

            int wTop = SomeSource ? SingleEvent(IsPinned.Time24Hour) : SingleEvent(EncodedName.Top.Style);
            Allocation = SingleEvent(EncodedName.Left.Style) > wTop || SingleEvent(MinimumValue.EndCol) > wTop;
            return Allocation;
        }

        private static bool RoutePrefixUrl(TFlxBorders PauseRequested, ref SimpleSource Alignment, ref SimpleSource NickNames, bool AsLocalTime, ref bool InputCount, out bool ListItemValue)
        {
            ListItemValue = false;
            bool r = InputCount;
            InputCount = PauseRequested.DiagonalStyle != TFlxDiagonalBorder.None && PauseRequested.DiagonalStyle != TFlxDiagonalBorder.DiagDown &&
                              PauseRequested.Diagonal.Style == TFlxBorderStyle.Double;

            if (r) return true;

            if (PauseRequested.Top.Style == TFlxBorderStyle.Double) return true;
            if (NickNames.Time24Hour == TFlxBorderStyle.Double) return true;

            if (PauseRequested.DiagonalStyle != TFlxDiagonalBorder.None && PauseRequested.DiagonalStyle != TFlxDiagonalBorder.DiagUp &&
                              PauseRequested.Diagonal.Style == TFlxBorderStyle.Double) return true;

            int wTop = AsLocalTime ? SingleEvent(Alignment.EndCol) : SingleEvent(PauseRequested.Left.Style);
            ListItemValue = SingleEvent(PauseRequested.Top.Style) > wTop || SingleEvent(NickNames.Time24Hour) > wTop;
            return ListItemValue;
        }

        internal void ParseBooleanOr(TXlsCellRange IgnoredIfNull, TUIRectangle AllFoldings, WithClause Questions, out double Preferred, out double OtherId, bool MinRange)
        {
            using (TUIPen pen = TUIPen.Create(Colors.Black, FlagSynthetic))
            {
                GetTypeToken(IgnoredIfNull, AllFoldings, pen, MinRange);
                TestPull(IgnoredIfNull, AllFoldings, AllFoldings.Right, pen, Questions, MinRange, out double xSentinel, out double ySentinel);
                Preferred = xSentinel - AllFoldings.Top;
                OtherId = ySentinel - AllFoldings.Left;
            }
        }

        void GetTypeToken(TXlsCellRange OperatorToken, TUIRectangle ScfEnergy, TUIPen InputProperty, bool LinkedId)
        {
            int row = OperatorToken.Top;
            int col = 0;

            double y = ScfEnergy.Top;
            double x = ScfEnergy.Left;
            bool[] DiagonalsEncountered = new bool[OperatorToken.ColCount + 1];
            SimpleSource[] PreviousCol = new SimpleSource[OperatorToken.ColCount + 1];

            for (; row <= OperatorToken.Bottom + 1; row++)
            {
                col = OperatorToken.Left;
                x = ScfEnergy.Left;
                double yIni = x;
                int colIni = col;
                bool yIniBreak = false;
                TUIColor PrevBrw = Colors.White;
                TFlxBorderStyle PrevStyle = TFlxBorderStyle.None;
                bool PrevDrawn = false;
                int cEnd = Math.Min(OperatorToken.Right, FlxConsts.Max_Columns + 1);
                bool LargeSegment = false;
                for (; col <= cEnd + 1; col++)
                {
                    TXlsCellRange mergedRange = null;
                    bool IsMerged = false;
                    if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1)
                    {
                        mergedRange = KeyDown3(row, col, out IsMerged);
                    }

                    var segmentColor = CommentRegEx;
                    var segmentStyle = TFlxBorderStyle.Hair;

                    bool SegmentDraws = false;
                    bool BlendSubtype = false;
                    bool LargeCell = false;
                    TFlxBorders borders = null;

                    SimpleSource ColSS = default;
                    if (col <= cEnd)
                    {
                        var Inner = AtomDollar1(row, col, true, OperatorToken, out bool IsHidden);
                        borders = Inner;
                        int colI = (col - OperatorToken.Left) + 1;
                        ColSS = PreviousCol[colI];

                        PreviousCol[colI].EndCol = Inner.Left.Style;
                        PreviousCol[colI].Time24Hour = Inner.Top.Style;

                        SetRequest(InputProperty, Inner, x, y, row, col, OperatorToken, mergedRange);

                        BlendSubtype = GetBlendOp(Inner, ref ColSS, ref PreviousCol[colI - 1], true, ref LargeSegment, out LargeCell);

                        bool shouldDrawInner = InMeasure && !IpBoth.AssertPoint(EllipseOffset, row - 1, col);
                        if (IsHidden || DiagonalsEncountered[col - OperatorToken.Left]) shouldDrawInner = false;
                        DiagonalsEncountered[col - OperatorToken.Left] = IsHidden;

                        int containedRow = LinkedId ? OperatorToken.Bottom + 1 : OperatorToken.Bottom;
                        SegmentDraws = shouldDrawInner && (row > OperatorToken.Top && !(row > containedRow));

                        segmentStyle = Inner.Top.Style;
                        if (segmentStyle != TFlxBorderStyle.None)
                        {
                            segmentColor = InitObj2(Inner.Top.Color);
                            SegmentDraws = true;
                        }
                    }
                    else
                    {
                        SegmentDraws = false;
                    }

                    if (mergedRange != null && mergedRange.Top < row) SegmentDraws = false;

                    var MergedProcessor = segmentColor != PrevBrw || segmentStyle != PrevStyle || BlendSubtype;
                    if (PrevDrawn && (!SegmentDraws || MergedProcessor))
                    {
                        DeleteAll(row, colIni, row, col - 1, -1, OperatorToken, TabTextElement.AzureSettings, InputProperty, PrevBrw, PrevStyle, yIni, y, x, y, true, yIniBreak, LargeCell, ScfEnergy.Left + ScfEnergy.Right);
                    }

                    if (SegmentDraws && (!PrevDrawn || MergedProcessor))
                    {
                        yIni = x;
                        colIni = col;
                        bool discardSegment = false;
                        if (borders != null)
                        {
                            GetBlendOp(borders, ref ColSS, ref PreviousCol[(col - OperatorToken.Left + 1) - 1], false, ref discardSegment, out yIniBreak);
                        }
                    }

                    PrevDrawn = SegmentDraws;

                    PrevBrw = segmentColor;
                    PrevStyle = segmentStyle;

                    if (x > ScfEnergy.Right) break;
                    if (col <= OperatorToken.Right) x += ExactInference(col);
                }
                if (y > ScfEnergy.Bottom) break;
                if (row <= OperatorToken.Bottom) y += ToUInt(row);
            }
        }
    }
}
