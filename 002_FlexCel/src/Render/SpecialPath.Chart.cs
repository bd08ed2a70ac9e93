/*
 * Works out how much of a chart's area is left for the plot once axes, axis titles, data labels
 * and legends have taken their space, squares and shrinks that area for pie charts, and draws the
 * chart background, plot-area frame and gridlines. UpdateEvent goes through SetByStream and
 * BuildQuery to CloseTarget, which narrows the area sideways with GetIDList and up and down with
 * MakeOptions for each enabled MongoMessage entry. FormsAuth, OnDrop and WriteRsrc each reserve
 * one placed rectangle through Decorated, which cuts it off one side of the area. Authenticated
 * draws gridlines in three passes that share one sorted list of positions, and UnclosedTest steps
 * through tick positions with HideWidget. Many methods read and draw through the same instance
 * members (StateEquals, InKeywordRole, EmptyRecords, Calltype, Field1, BoolObj).
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class SpecialPath:Immortal
    {
        #region Static functions
        /// <summary>
        /// Returns FriendlyName as it is when Corlib or RawValues is null; these two arrays are
        /// only checked for null here. Otherwise SetByStream measures the area the axes leave free
        /// (UserId), and each side of the result is moved inward to that area widened by
        /// ProxyType.StartsLine. A side only ever moves inward, never outward. When DeleteRole is
        /// set, an extra inset is added, which depends on whether Service shares that edge with
        /// FormId.
        /// </summary>
        private TUIRectangle  UpdateEvent(SetOperation SomeField1, TChartAxis[] IsRendering, MongoMessage [] Corlib, MongoMessage[] RawValues, ChunkFooter Street, ref object[][]MaxLevel, DataApi  ProxyType, TUIRectangle  FormId, TUIRectangle FriendlyName, TUIRectangle Service, bool DeleteRole, TUIRectangle  ValueIndex)
        {
            #region Validations
            // IsUseKey is the rectangle that is built up and returned; each block below changes at
            // most one of its edges.
            TUIRectangle IsUseKey = FriendlyName;

            if (Corlib == null || RawValues == null) return IsUseKey;
            #endregion

            // SetByStream gives back FriendlyName itself when IsRendering is null or empty, and
            // then no edge below can move unless StartsLine is negative.
            TUIRectangle UserId = SetByStream(SomeField1, FormId, FriendlyName, IsRendering, Street, ref MaxLevel, ProxyType, ValueIndex);

            #region Fix the Rectangle using the margins
            //Left
            if (UserId.X - ProxyType.StartsLine > IsUseKey.X)
            {
                // Example: UserId.X = 50, StartsLine = 5 and IsUseKey.X = 30 give Left = 45, so
                // the left edge moves in by 15 while the right edge stays where it was.
                double Left = UserId.X - ProxyType.StartsLine;

                if (DeleteRole)
                {
                    // Left and right use Ignored when Service and FormId share that edge and
                    // PhotoId when they don't; top and bottom use IsStartTag and GoToFileReturn in
                    // the same way.
                    if (Service.Left == FormId.Left)
                        Left += ProxyType.Ignored;
                    else
                        Left += ProxyType.PhotoId;
                }

                // Right is read before X changes so that the right edge stays put; setting X on
                // its own and keeping Width would shift the whole rectangle.
                double Right = IsUseKey.Right;
                IsUseKey.X = Left;
                IsUseKey.Width = Right - Left;
            }

            //Top
            if (UserId.Y - ProxyType.StartsLine > IsUseKey.Y)
            {
                // Same as the left side, but on the vertical axis; Bottom is saved first so that
                // only the top edge moves.
                double Top = UserId.Y - ProxyType.StartsLine;
                if (DeleteRole)
                {
                    if (Service.Top == FormId.Top)
                        Top += ProxyType.IsStartTag;
                    else
                        Top += ProxyType.GoToFileReturn;
                }

                double Bottom = IsUseKey.Bottom;
                IsUseKey.Y = Top;
                IsUseKey.Height = Bottom - Top;
            }

            //Right
            if (UserId.Right + ProxyType.StartsLine < IsUseKey.Right)
            {
                // Width is measured from IsUseKey.X, which the left block may already have moved,
                // so the left side has to be handled before the right side.
                IsUseKey.Width = UserId.Right + ProxyType.StartsLine - IsUseKey.X;

                if (DeleteRole)
                {
                    if (Service.Right == FormId.Right)
                        IsUseKey.Width -= ProxyType.Ignored;
                    else
                        IsUseKey.Width -= ProxyType.PhotoId;
                }
            }

            //Bottom
            if (UserId.Bottom + ProxyType.StartsLine < IsUseKey.Bottom)
            {
                // The height is measured from the Y that the top block may have moved, for the
                // same reason as the width above.
                IsUseKey.Height = UserId.Bottom + ProxyType.StartsLine - IsUseKey.Y;

                if (DeleteRole)
                {
                    if (Service.Bottom == FormId.Bottom)
                        IsUseKey.Height -= ProxyType.IsStartTag;
                    else
                        IsUseKey.Height -= ProxyType.GoToFileReturn;
                }
            }
            #endregion
            return IsUseKey;
        }

        /// <summary>
        /// Insets each side of AllowNullItems by Arguments, but only where that side is within 1
        /// unit of the same side of RemotePath. Example: RemotePath.Left = 0, AllowNullItems.Left =
        /// 0.5 and Arguments = 3 give a new left of 3.5; with AllowNullItems.Left = 10 the left
        /// edge would stay unchanged.
        /// </summary>
        private TUIRectangle  ToScalarArray(TUIRectangle  RemotePath, TUIRectangle  AllowNullItems, double Arguments)
        {
            double SeparatorPos = Math.Abs(AllowNullItems.Left - RemotePath.Left) < 1 ? Arguments : 0;
            double SeqRead = Math.Abs(AllowNullItems.Top - RemotePath.Top) < 1 ? Arguments : 0;
            double LhsStart = Math.Abs(AllowNullItems.Right - RemotePath.Right) < 1 ? Arguments : 0;
            double InnerException = Math.Abs(AllowNullItems.Bottom - RemotePath.Bottom) < 1 ? Arguments : 0;

            // Right and bottom are subtracted and left and top are added, so every inset moves its
            // edge toward the inside.
            return TUIRectangle.FromLTRB(AllowNullItems.Left + SeparatorPos, AllowNullItems.Top + SeqRead, AllowNullItems.Right - LhsStart, AllowNullItems.Bottom - InnerException);
        }

        

        #endregion

        /// <summary>
        /// Returns Expect unchanged when there are no axes; otherwise BuildQuery works out the area
        /// that the axes leave free.
        /// </summary>
        private TUIRectangle  SetByStream(SetOperation Command1, TUIRectangle  Descendants, TUIRectangle  Expect, TChartAxis[] DoFlowAnalysis, ChunkFooter ContainerPath, ref object[][] OrderOfLoading, DataApi IsByteArray, TUIRectangle  AdjustContent)
        {
            TUIRectangle  UsersState = Expect;
            if (DoFlowAnalysis != null && DoFlowAnalysis.Length > 0)
            {
                UsersState = BuildQuery(Command1, DoFlowAnalysis, ContainerPath, UsersState, Descendants, ref OrderOfLoading, AdjustContent);
            }
            return UsersState;
        }

        //Pie charts need a square plot area, so center a square inside the available one.
        private TUIRectangle  GetNoneIntent(TChartOptions[] CanvasSize, double ConsumerId, double ShowLines, double InterestedIn, double Destination)
        {
            // Only the first pie entry in CanvasSize matters, because the method returns at once
            // from inside the loop. With no pie entry the four coordinates are returned as they
            // were passed. Example: a 200×100 area moves ConsumerId in by 50 and InterestedIn in
            // by 50, which leaves a 100×100 square centered in the area.
            for (int i = 0; i < CanvasSize.Length; i++)
            {
                if (CanvasSize[i].ChartType == TChartType.Pie)
                {
                    double PlotAreaWidth = Math.Abs(InterestedIn - ConsumerId);
                    double PlotAreaHeight = Math.Abs(Destination - ShowLines);

                    if (PlotAreaWidth > PlotAreaHeight)
                    {
                        ConsumerId += (PlotAreaWidth - PlotAreaHeight) / 2;
                        InterestedIn -= (PlotAreaWidth - PlotAreaHeight) / 2;
                    }
                    else
                    {
                        ShowLines += (PlotAreaHeight - PlotAreaWidth) / 2;
                        Destination -= (PlotAreaHeight - PlotAreaWidth) / 2;
                    }
                    return TUIRectangle.FromLTRB(ConsumerId, ShowLines, InterestedIn, Destination);
                }
            }

            // No pie chart was found, so the area keeps its shape.
            return TUIRectangle.FromLTRB(ConsumerId, ShowLines, InterestedIn, Destination);

        }

        /// <summary>
        /// Returns FaultedMessage unchanged unless at least one entry is a pie. The square is
        /// shrunk by ValidateArray when there is more than one chart option. With a single option
        /// it is also shrunk when that pie is a doughnut or when JobName's label position is Auto,
        /// AutoPie or Outside.
        /// </summary>
        private static TUIRectangle TestFindAll(TChartOptions[] RotateCCW, TDataLabel JobName, TUIRectangle  FaultedMessage)
        {
            bool GetRelationship;bool IISDefaultPasswordWebResource;

            InsertLayer(RotateCCW, out GetRelationship, out IISDefaultPasswordWebResource);
            
            if (!GetRelationship) return FaultedMessage;

            // With more than one option, the doughnut flag and the label checks are skipped,
            // because Resize is already true.
            bool Resize = RotateCCW.Length > 1;
            if (!Resize && JobName !=null && JobName.LabelOptions != null)
            {
                TDataLabelPosition Position = JobName.LabelOptions.Position;
                if (IISDefaultPasswordWebResource || Position == TDataLabelPosition.Auto || Position == TDataLabelPosition.AutoPie || Position == TDataLabelPosition.Outside) Resize = true;
            }
            if (Resize) return ValidateArray(FaultedMessage);
            return FaultedMessage;
        }

        /// <summary>
        /// Only Confidence.Width is used, both as the diameter and to center vertically, so the
        /// height of the input is ignored and the result is always a square.
        /// </summary>
        private static TUIRectangle ValidateArray(TUIRectangle Confidence)
        {
            double Diameter = Math.Abs(Confidence.Width);

            // Example: a width of 100 gives 100 × 0.875 − 2.8 = 84.7, and the square is moved
            // right and down by (100 − 84.7) / 2 = 7.65 so that it stays centered. Widths below
            // 3.2 would give a negative size, which is clamped to 0.
            double BodyMargin = Diameter * 0.875 - 2.8;
            //Since we are resizing, we need to center it again.
            if (BodyMargin < 0) BodyMargin = 0;

            return new TUIRectangle(Confidence.X + (Diameter - BodyMargin) / 2, Confidence.Y + (Diameter - BodyMargin) / 2, BodyMargin, BodyMargin);

        }

        /// <summary>
        /// Sets LastEvent if any option is a pie chart. Sets Bodychassis if any pie option is a
        /// TPieChartOptions with IsDoughnut set. The loop stops early once both are true, because
        /// nothing more can change.
        /// </summary>
        private static void InsertLayer(TChartOptions[] NumberToReturn, out bool LastEvent, out bool Bodychassis)
        {
            LastEvent = false;
            Bodychassis = false;

            for (int i = 0; i < NumberToReturn.Length; i++)
            {
                if (NumberToReturn[i].ChartType == TChartType.Pie)
                {
                    LastEvent = true; 
                    // A pie entry that isn't a TPieChartOptions still counts as a pie, but never
                    // as a doughnut.
                    TPieChartOptions P = NumberToReturn[i] as TPieChartOptions;
                    if (P != null && P.IsDoughnut)
                    {
                        Bodychassis = true;
                    }
                }
                if (LastEvent && Bodychassis) return; //we don't need to recalc everything.
            }
        }




        /// <summary>
        /// ZeroCenteredRect keeps the size of NewStartDate but stores its center point in X and Y.
        /// Example: (10, 20, 100, 50) becomes (60, 45, 100, 50). GetBlendOps and Forward1 fill the
        /// two MongoMessage arrays (and may update Writers). Then CloseTarget runs twice with the
        /// two arrays swapped, so each array is laid out against the other as its partner, and the
        /// second run starts from the result of the first.
        /// </summary>
        private TUIRectangle  BuildQuery(SetOperation DependencyType, TChartAxis[] Humidity, ChunkFooter DummyProp, TUIRectangle  DocumentLine ,TUIRectangle  NewStartDate, ref object[][]Writers, TUIRectangle  TrimTo)
        {
            TUIRectangle  ZeroCenteredRect = new TUIRectangle(NewStartDate.X + NewStartDate.Width / 2, NewStartDate.Y + NewStartDate.Height / 2, NewStartDate.Width, NewStartDate.Height);
            int[] TestPxToGLL; MongoMessage[] TestPxToGLR; int TestPxToGLReturn;
            GetBlendOps(ZeroCenteredRect, DependencyType, DummyProp.Session, DummyProp.ModifierNone, DummyProp.DefaultRadius2, Humidity, out TestPxToGLL, out TestPxToGLR, out TestPxToGLReturn, ref Writers);
            MongoMessage[] TestPxToGLLScales; Forward1(ZeroCenteredRect, DependencyType, DummyProp.Session, DummyProp.ModifierNone, DummyProp.DefaultRadius2,  Humidity, TestPxToGLL, TestPxToGLR, out TestPxToGLLScales);
            
            TUIRectangle  ConsumerId = DocumentLine;

            // NotNestedData keeps the top-left corner of NewStartDate and doubles its size, and it
            // is passed to CloseTarget as the bounds that each entry's WarningRegions uses.
            TUIRectangle NotNestedData = new TUIRectangle(NewStartDate.Left, NewStartDate.Top, NewStartDate.Width * 2, NewStartDate.Height * 2);
            ConsumerId = CloseTarget(DependencyType, NewStartDate, NotNestedData, TrimTo, TestPxToGLLScales, ZeroCenteredRect, TestPxToGLR, ConsumerId);
            ConsumerId = CloseTarget(DependencyType, NewStartDate, NotNestedData, TrimTo, TestPxToGLR, ZeroCenteredRect, TestPxToGLLScales, ConsumerId);
            return ConsumerId;
            
        }

        /// <summary>
        /// For each entry whose NonceLength is true, lays it out into a fresh BsonException over
        /// StateEquals through SearchMulti. It then uses the bounds that entry recorded to narrow
        /// ResultingBindingType sideways with GetIDList and up and down with MakeOptions. Entries
        /// with NonceLength false are skipped and take up no space.
        /// </summary>
        private TUIRectangle  CloseTarget(SetOperation NullableDouble, TUIRectangle  IsReadonly, TUIRectangle  IsDeclared, TUIRectangle  Wanted, MongoMessage [] PipelineItems, TUIRectangle  CaseLabels, MongoMessage [] ActivityType, TUIRectangle  ConceptId)
        {
            TUIRectangle  ResultingBindingType = ConceptId;

            for (int ScaleIndex = 0; ScaleIndex < PipelineItems.Length; ScaleIndex++)
            {
                if (PipelineItems[ScaleIndex].NonceLength == false) continue;

                BsonException BitXor = new BsonException(StateEquals);
                WarningRegions AssemblyFixture = new WarningRegions(BitXor, IsDeclared, InKeywordRole, Wanted, EmptyRecords);

                TUIRectangle  ARet = CaseLabels;
                // The partner index is clamped, so when ActivityType is shorter than
                // PipelineItems, its last element is used for all the remaining entries.
                SearchMulti(NullableDouble, PipelineItems[ScaleIndex], ActivityType[Math.Min(ScaleIndex, ActivityType.Length - 1)], IsDeclared, AssemblyFixture, ARet);

                // The 0.1-wide probe at the horizontal center of IsReadonly stops GetIDList from
                // moving the left edge past that center or the right edge before it; MakeOptions
                // uses the vertical center in the same way.
                ResultingBindingType = GetIDList(ResultingBindingType, IsReadonly, BitXor.DecryptMessage(), ARet, new TUIRectangle ((IsReadonly.Left + IsReadonly.Right) / 2, 0, 0.1, 0.1));
                ResultingBindingType = MakeOptions(ResultingBindingType, IsReadonly, BitXor.DecryptMessage(), ARet, new TUIRectangle (0, (IsReadonly.Top + IsReadonly.Bottom) / 2, 0.1, 0.1));
            }

            return ResultingBindingType;
        }

        /// <summary>
        /// Returns EndCharacters unchanged when the recorded bounds ForToken are empty. Otherwise
        /// the left and right edges are moved inward by as much as ForToken sticks out past
        /// IsCancelled, plus a 0.01 margin. Each edge is then clamped so that it neither crosses
        /// OperationState nor goes outside EndCharacters. The top and height always come from
        /// EndCharacters.
        /// </summary>
        private static TUIRectangle  GetIDList(TUIRectangle  EndCharacters, TUIRectangle  TraceEventType, TUIRectangle  ForToken, TUIRectangle  IsCancelled, TUIRectangle  OperationState)
        {
            if (ForToken.Width == 0 || ForToken.Height == 0) return EndCharacters;


            double LeftP = TraceEventType.X;
            double RightP = TraceEventType.Right;


            // Example: IsCancelled.Left = 60 and ForToken.Left = 40 give an overhang of 20.01;
            // with TraceEventType.Left = 10, LeftP becomes 30.01, and then it is limited to at
            // most OperationState.Left and at least EndCharacters.Left.
            double PLeftAdjust = IsCancelled.Left - ForToken.Left + 0.01;
            if (PLeftAdjust > 0) LeftP = TraceEventType.Left + PLeftAdjust;

            if (LeftP > OperationState.Left) LeftP = OperationState.Left;

            if (LeftP < EndCharacters.Left) LeftP = EndCharacters.Left;


            // A positive value means the recorded bounds go past the right edge of IsCancelled;
            // the right edge then moves left by that amount.
            double PRightAdjust = ForToken.Right - IsCancelled.Right + 0.01;
            if (PRightAdjust > 0) RightP = TraceEventType.Right - PRightAdjust;

            if (RightP < OperationState.Right) RightP = OperationState.Right;

            if (RightP > EndCharacters.Right) RightP = EndCharacters.Right;

            return new TUIRectangle (LeftP, EndCharacters.Y, RightP - LeftP, EndCharacters.Height);
        }

        /// <summary>
        /// Works like GetIDList on the vertical axis: the top and bottom move inward by how far
        /// IntProperty2 sticks out past ToolToolBar, plus 0.01. They are clamped around CanTimeout
        /// and kept within EmailValidator, while the X and Width of EmailValidator are kept.
        /// </summary>
        private static TUIRectangle  MakeOptions(TUIRectangle  EmailValidator, TUIRectangle  HadErrors, TUIRectangle  IntProperty2, TUIRectangle  ToolToolBar, TUIRectangle  CanTimeout)
        {
            if (IntProperty2.Width == 0 || IntProperty2.Height == 0) return EmailValidator;

            double TopP = HadErrors.Y;
            double BottomP = HadErrors.Bottom;

            // Example: ToolToolBar.Top = 50 and IntProperty2.Top = 30 give 20.01, so TopP =
            // HadErrors.Top + 20.01 before the clamping.
            double PTopAdjust = ToolToolBar.Top - IntProperty2.Top + 0.01;
            if (PTopAdjust > 0) TopP = HadErrors.Top + PTopAdjust;

            if (TopP > CanTimeout.Top) TopP = CanTimeout.Top;

            if (TopP < EmailValidator.Top) TopP = EmailValidator.Top;


            double PBottomAdjust = IntProperty2.Bottom - ToolToolBar.Bottom + 0.01;
            if (PBottomAdjust > 0) BottomP = HadErrors.Bottom - PBottomAdjust;

            if (BottomP < CanTimeout.Bottom) BottomP = CanTimeout.Bottom;

            if (BottomP > EmailValidator.Bottom) BottomP = EmailValidator.Bottom;

            return new TUIRectangle (EmailValidator.X, TopP, EmailValidator.Width, BottomP - TopP);
        }

        /// <summary>
        /// Lays out one entry into UseRegex, with Mapping as its partner and OAuthChannel as the
        /// reference rectangle, by calling TemplateId with a null argument and both flags set to
        /// true.
        /// </summary>
        private void SearchMulti(SetOperation BuildNumber, MongoMessage RetentionDays, MongoMessage Mapping, TUIRectangle Iterators, WarningRegions UseRegex, TUIRectangle  OAuthChannel)
        {
            TemplateId(UseRegex, Iterators,OAuthChannel, BuildNumber, RetentionDays, Mapping, null, true, true);
        }


        /// <summary>
        /// Reserves space at the top for a data label. The area is returned unchanged when the
        /// label is null, is allowed to overlap the chart, or has no PositionZeroBased.
        /// </summary>
        private TUIRectangle  OnDrop(TUIRectangle  SelectedText, TDataLabel PurgeStorage, DataApi RawBytes)
        {
            if (PurgeStorage == null || ((PurgeStorage.LabelOptions != null && PurgeStorage.LabelOptions.CanOverlapWithChart) || !PurgeStorage.PositionZeroBased.HasValue)) return SelectedText;

            // The label rectangle is worked out from the origin (0, 0) inside SelectedText.
            TUIRectangle  Available = PurgeStorage.PositionZeroBased.Value.CalcRect(new TPointF(0, 0), SelectedText);

            // The extra height from RawBytes.IsCount is only added to a label that has height, so
            // an empty label still takes no space in Decorated.
            if (Available.Height > 0) Available.Height += RawBytes.IsCount;

            // The gap is 0 because the extra space has already been added to the label's height.
            return Decorated(SelectedText, Available, TChartLegendPos.Top, 0);
        }

        /// <summary>
        /// When both lists are present, the titles of each list are reserved in turn: first
        /// EllipseOffset against KeyToken, then the same with the two swapped. The second pass
        /// starts from the area the first pass left. If either list is null, SpaDuration is
        /// returned unchanged.
        /// </summary>
        private TUIRectangle  BitXor(TUIRectangle  RemoteUrl, TUIRectangle  SpaDuration, TUIRectangle  NamespaceToken, ChunkFooter TheGuid1, MongoMessage[] EllipseOffset, MongoMessage[] KeyToken, DataApi ClientSample, TFlxChartFont PrimitiveType)
        {
            TUIRectangle  ActiveRectangle = SpaDuration;
            if (EllipseOffset != null && KeyToken != null)
            {
                ActiveRectangle = TraceWriteTest(TheGuid1, EllipseOffset, KeyToken, ActiveRectangle, NamespaceToken, ClientSample, PrimitiveType);
                ActiveRectangle = TraceWriteTest(TheGuid1, KeyToken, EllipseOffset, ActiveRectangle, NamespaceToken, ClientSample, PrimitiveType);
            }
            return ActiveRectangle;
        }

        /// <summary>
        /// Folds FormsAuth over the enabled entries, so each axis title shrinks the area left by
        /// the previous one. The partner index is clamped to the last element of MouseSelection.
        /// </summary>
        private TUIRectangle  TraceWriteTest(ChunkFooter CanBeSet, MongoMessage[] TypeElements, MongoMessage[] MouseSelection, TUIRectangle  TimeDelta, TUIRectangle  LoggingRules, DataApi Reverse, TFlxChartFont PackageVersion)
        {
            for (int ScaleIndex = 0; ScaleIndex < TypeElements.Length; ScaleIndex++)
            {
                if (TypeElements[ScaleIndex].NonceLength == false) continue;

                TimeDelta = FormsAuth(TimeDelta, LoggingRules, CanBeSet, TypeElements[ScaleIndex], MouseSelection[Math.Min(ScaleIndex, MouseSelection.Length - 1)], Reverse,  PackageVersion);
            }

            return TimeDelta;
        }

        /// <summary>
        /// Skips entries without an OriginalSize label and labels that may overlap the chart.
        /// Otherwise the title is measured and the measured rectangle is stored on
        /// Tenant.EventMessage. That rectangle is then cut off the side that ForwardChar4 picks,
        /// with OtherIds.CommandSuffix as the gap.
        /// </summary>
        private TUIRectangle  FormsAuth(TUIRectangle  IsConstructor, TUIRectangle  NumberTwo, ChunkFooter UrlPrefix, MongoMessage Tenant, MongoMessage CurrentObject, DataApi OtherIds, TFlxChartFont StartYear)
        {
            if (Tenant.OriginalSize == null || (Tenant.OriginalSize.LabelOptions != null && Tenant.OriginalSize.LabelOptions.CanOverlapWithChart))
                return IsConstructor;

            Tenant.EventMessage = StartAccepting(IsConstructor, Tenant.OriginalSize, UrlPrefix, "Axis Title",  StartYear, NumberTwo);

            return Decorated(IsConstructor, Tenant.EventMessage, ForwardChar4(Tenant, CurrentObject), OtherIds.CommandSuffix);
        }

        /// <summary>
        /// Picks the side for a title. When IsActive.TpType is set, the result is Bottom if
        /// AutoShowDelay.Temporary equals AutoShowDelay.SystemCore, and Top otherwise. When TpType
        /// is not set, the result is Left if they are equal and Right otherwise.
        /// </summary>
        private TChartLegendPos  ForwardChar4(MongoMessage IsActive, MongoMessage AutoShowDelay)
        {
            if (IsActive.TpType)
            {
                if (AutoShowDelay.Temporary)
                {
                    if (AutoShowDelay.SystemCore) return TChartLegendPos.Bottom;
                    else return TChartLegendPos.Top;
                }
                else
                {
                    if (AutoShowDelay.SystemCore) return TChartLegendPos.Top;
                    else return TChartLegendPos.Bottom;
                }
            }
            else
            {
                if (AutoShowDelay.Temporary)
                {
                    if (AutoShowDelay.SystemCore) return TChartLegendPos.Left;
                    else return TChartLegendPos.Right;
                }
                else
                {
                    if (AutoShowDelay.SystemCore) return TChartLegendPos.Right;
                    else return TChartLegendPos.Left;
                }
            }
        }

        /// <summary>
        /// Measures a label with placeholder text: the space is first enlarged for rotation by
        /// Dirname. The WarningRegions is limited by Explain, and the label goes through
        /// CheckPoint, ColumnName16 and then AddDistinct on MainWindow. The result is the rectangle
        /// read from SemErr after those three calls.
        /// </summary>
        private TUIRectangle  StartAccepting(TUIRectangle  MobilePhone, TDataLabel IsImported, ChunkFooter MainWindow, string PrevTokenKind, TFlxChartFont Component2, TUIRectangle  Explain)
        {
            BsonException SemErr = new BsonException(StateEquals);
            TUIRectangle  SpaceNeed = Dirname(IsImported, MobilePhone);
            WarningRegions Regions = new WarningRegions(SemErr, SpaceNeed, InKeywordRole, Explain, EmptyRecords);
            MainWindow.CheckPoint(SemErr, Regions);
            MainWindow.ColumnName16(SpaceNeed);
            MainWindow.AddDistinct(IsImported, PrevTokenKind, Component2, MainWindow.FailedCount, true);
            return SemErr.DecryptMessage();
        }

        /// <summary>
        /// Returns TryEnd unchanged when there are no text options or the rotation comes out as 0.
        /// </summary>
        private TUIRectangle  Dirname(TDataLabel Authenticator, TUIRectangle  TryEnd)
        {
            if (Authenticator == null || Authenticator.TextOptions == null) return TryEnd;
            bool ValidNumber;
            double Angle = ImportAction.TryConvert(Authenticator.TextOptions.Rotation, out ValidNumber, false);

            if (Angle == 0) return TryEnd;
            //We are not calculating the exact bounds in a axis title's rotated rectangle, just an upper bound. 
            //There is no need to calculate the exact bounds, since we would also need the text size, and we don't know it
            //at this point. Besides, this being a reserved space, the upper bound works fine.
            double Rsin = 1 - Math.Abs(Angle / 90);
            // Rsin and Rcos change linearly with the angle instead of trigonometrically. Example:
            // a 100×20 box at 45° gives 0.5 for each, so the result is 60×60; at 90° the width and
            // height simply swap to 20×100.
            double Rcos = Math.Abs(Angle / 90);

            return new TUIRectangle (TryEnd.Left, TryEnd.Top, TryEnd.Width * Rsin + TryEnd.Height * Rcos, TryEnd.Height * Rsin + TryEnd.Width * Rcos);
        }

        /// <summary>
        /// Reserves space for a legend: ExceptionText gives both the placed rectangle and the side,
        /// and VersionMajor.FromFormat is the gap.
        /// </summary>
        private TUIRectangle  WriteRsrc(TUIRectangle  MenuCategory, DataApi VersionMajor, PopType ExceptionText)
        {
            TUIRectangle  Placed = ExceptionText.BalanceLeft();
            TChartLegendPos LegendPlacement = ExceptionText.TestGroupJoin();
            return Decorated(MenuCategory, Placed, LegendPlacement, VersionMajor.FromFormat);
        }


        /// <summary>
        /// Cuts the rectangle IsArbiterOnly, plus the gap DefaultLayout, off one side of TestName
        /// and returns the area that is left. NotDocked and any side it doesn't know keep the full
        /// area.
        /// </summary>
        private static TUIRectangle  Decorated(TUIRectangle  TestName, TUIRectangle  IsArbiterOnly, TChartLegendPos OAuthTokens, double DefaultLayout)
        {
            if (IsArbiterOnly.Width == 0 || IsArbiterOnly.Height == 0) return TestName; //An empty rectangle takes no space.

            switch (OAuthTokens)
            {
                case TChartLegendPos.Bottom:
                    return TUIRectangle.FromLTRB(TestName.Left, TestName.Top, TestName.Right, TestName.Bottom - IsArbiterOnly.Height - DefaultLayout);

                case TChartLegendPos.Corner:
                    // A Corner item also takes space from the top only when it is no taller than a
                    // third of the area. Example: an area 300 high and an item 80 high lose both
                    // top and right strips, while an item 120 high only takes from the right.
                    if (IsArbiterOnly.Height <= TestName.Height / 3)
                        return TUIRectangle.FromLTRB(TestName.Left, TestName.Top + IsArbiterOnly.Height + DefaultLayout, TestName.Right - IsArbiterOnly.Width - DefaultLayout, TestName.Bottom);
                    else
                        return TUIRectangle.FromLTRB(TestName.Left, TestName.Top, TestName.Right - IsArbiterOnly.Width - DefaultLayout, TestName.Bottom);

                case TChartLegendPos.Top:
                    return TUIRectangle.FromLTRB(TestName.Left, TestName.Top + IsArbiterOnly.Height + DefaultLayout, TestName.Right, TestName.Bottom);

                case TChartLegendPos.Right:
                    return TUIRectangle.FromLTRB(TestName.Left, TestName.Top, TestName.Right - IsArbiterOnly.Width - DefaultLayout, TestName.Bottom);

                case TChartLegendPos.Left:
                    return TUIRectangle.FromLTRB(TestName.Left + IsArbiterOnly.Width + DefaultLayout, TestName.Top, TestName.Right, TestName.Bottom);

                case TChartLegendPos.NotDocked:
                default:
                    return TestName;
            }
        }


        /// <summary>
        /// Returns true as soon as one category value is a string or a TRichString; null categories
        /// give false.
        /// </summary>
        private bool ComputeSum(FlexCel.Core.ChartSeries AllPlans)
        {
            if (AllPlans.CategoriesValues == null)
                return false;

            for (int i = 0; i < AllPlans.CategoriesValues.Length; i++)
            {
                if (AllPlans.CategoriesValues[i] is string || AllPlans.CategoriesValues[i] is FlexCel.Core.TRichString)
                {
                    return true;
                }
            }

            return false;

        }


        /// <summary>
        /// Changes the series in place so that its category values become positions. When there are
        /// no categories but there is data, they become 1..n; for example, three data values give
        /// 1, 2, 3. When any category is text, every entry is replaced by its 1-based index.
        /// </summary>
        private void OnFileActivity(FlexCel.Core.ChartSeries QualifiedName)
        {
            if (QualifiedName.CategoriesValues == null && QualifiedName.DataValues != null)
            {
                QualifiedName.CategoriesValues = new object[QualifiedName.DataValues.Length];
                for (int i = 0; i < QualifiedName.CategoriesValues.Length; i++)
                {
                    QualifiedName.CategoriesValues[i] = (double)i + 1;
                }

                return;
            }

            if (ComputeSum(QualifiedName))
            {
                bool First = true;
                //replace entries with their positions, leaving trailing empty entries alone
                for (int i = QualifiedName.CategoriesValues.Length - 1; i >= 0; i--)
                {
                    // The walk runs from the end, so null entries at the tail are kept as null and
                    // nulls before the last non-null entry get an index. Example: ["a", null, "b",
                    // null] becomes [1, 2, 3, null].
                    if (QualifiedName.CategoriesValues[i] == null && First) continue;
                    First = false;
                    QualifiedName.CategoriesValues[i] = (double)i + 1;
                }
            }
        }

        private void GetIdGenerator(ExcelChart Member1)
        {
            // The if covers only the two using blocks, so the background is drawn only when it
            // exists, while Test3x1 below always runs. The brush falls back to white and the pen
            // to black, and both are disposed when the block ends.
            if (Member1.Background != null)
            using (TUIBrush TheBrush = FindEnumValue(StateEquals, Calltype, InKeywordRole, Member1.Background, FlexCel.Core.Colors.White, TableType.PositiveTab))
            using (TUIPen ThePen = OnNextAsync(Member1.Background, FlexCel.Core.Colors.Black, TableType.PositiveTab))
            {
                // Rounded backgrounds are drawn in one call with a 0.1 value; square ones are
                // filled and then outlined over InKeywordRole.
                if (Member1.Background.RoundedCorners)
                    MessageOpcode.IsActive(StateEquals, InKeywordRole, FlexCel.Core.TClippingStyle.None, 0.1, TheBrush, ThePen);
                else
                {
                    StateEquals.AssignHash(TheBrush, InKeywordRole);
                    StateEquals.ConvertToSByte(ThePen, InKeywordRole.Left, InKeywordRole.Top, InKeywordRole.Width, InKeywordRole.Height);
                }
            }

            StateEquals.Test3x1(MixedUnits(InKeywordRole));
        }

        /// <summary>
        /// Fills the plot-area frame with a brush whose fallback color is empty; nothing is drawn
        /// when the plot area or its frame options are null.
        /// </summary>
        private void ForAll(WarningRegions IsParameter, FlexCel.Core.TChartPlotArea HandleColumn)
        {
            if (HandleColumn != null && HandleColumn .ChartFrameOptions != null)
            using (TUIBrush ABrush = FindEnumValue(IsParameter.CbSyms, Calltype, IsParameter.ResponseCodec, HandleColumn.ChartFrameOptions, TUIColor.Empty, TableType.OnMethod))
            {
                IsParameter.SemErr(null, null, ABrush, IsParameter.ResponseCodec);
            }
        }

        /// <summary>
        /// Draws the gridlines of each enabled entry against the other one. Each entry gets its own
        /// position list, so positions recorded for one entry never hide lines of the other.
        /// </summary>
        private void ReadReference(WarningRegions LuisAction, MongoMessage IsRemoveOn, MongoMessage DebugMessages)
        {
            if (DebugMessages.NonceLength)
            {
                List<double> SmoothPositions = new List<double>();
                Authenticated(LuisAction, DebugMessages, IsRemoveOn, DebugMessages.SubType, SmoothPositions, Calltype.OptionsDates1904);
            }

            if (IsRemoveOn.NonceLength)
            {
                List<double> SmoothPositions = new List<double>();
                Authenticated(LuisAction, IsRemoveOn, DebugMessages, IsRemoveOn.SubType, SmoothPositions, Calltype.OptionsDates1904);
            }
        }

        /// <summary>
        /// Outlines the plot area with a pen whose fallback color is black, over ResponseCodec of
        /// Quoting.
        /// </summary>
        private void GetUriString(WarningRegions Quoting, FlexCel.Core.TChartPlotArea  Keyword)
        {
            if (Keyword != null)
             using (TUIPen APen = OnNextAsync(Keyword.ChartFrameOptions, FlexCel.Core.Colors.Black, TableType.OnMethod))
                 Quoting.CbSyms.ConvertToSByte(APen, Quoting.ResponseCodec.Left, Quoting.ResponseCodec.Top, Quoting.ResponseCodec.Width, Quoting.ResponseCodec.Height);
        }

        /// <summary>
        /// Draws gridlines in three passes that share CleanShutdown, a sorted list of positions.
        /// The first major pass passes false for drawing and only records the major positions. The
        /// minor pass then draws only at positions not yet in the list, unless the entry's MaxYear
        /// is set, so minor lines skip places where a major line goes. The list is then cleared,
        /// and the major lines are drawn last on top.
        /// </summary>
        private void Authenticated(WarningRegions LocationImage, MongoMessage SecurePassword, MongoMessage Oridinal, double TaskIndexes, List<double> CleanShutdown, bool LastContact)
        {
            #region Validations
            if (SecurePassword.NonceLength == false)
                return;

            #endregion

            #region Major grid lines
            if (SecurePassword.ThreadRandom != null && SecurePassword.ThreadRandom.MajorGridLines != null)
            {
                using (TUIPen ThePen = GetBlogDate(SecurePassword.ThreadRandom))
                {
                    if (ThePen != null)
                    {
                        UnclosedTest(LocationImage, ThePen, LocationImage.ResponseCodec, SecurePassword, Oridinal, SecurePassword.PromptTags, TaskIndexes, CleanShutdown, LastContact, SecurePassword.LoopBegin, false, false);
                    }
                }
            }
            #endregion

            #region Minor gridlines
            if (SecurePassword.ThreadRandom != null && SecurePassword.ThreadRandom.MinorGridLines != null)
            {
                using (TUIPen ThePen = FlushCallback(SecurePassword.ThreadRandom))
                {
                    if (ThePen != null)
                    {

                        UnclosedTest(LocationImage, ThePen, LocationImage.ResponseCodec, SecurePassword, Oridinal, SecurePassword.PngContentType, TaskIndexes, CleanShutdown, LastContact, SecurePassword.SourceSpan, true,true);

                    }
                }
            }
            #endregion

            #region Major grid lines again... Some of the minor gridlines may have been overwriten by the major ones.
            if (SecurePassword.ThreadRandom != null && SecurePassword.ThreadRandom.MajorGridLines != null)
            {
                using (TUIPen ThePen = GetBlogDate(SecurePassword.ThreadRandom))
                {
                    if (ThePen != null)
                    {
                        // The list is cleared so that the last major pass finds every one of its
                        // positions new again and draws them.
                        CleanShutdown.Clear();
                        UnclosedTest(LocationImage, ThePen, LocationImage.ResponseCodec, SecurePassword, Oridinal, SecurePassword.PromptTags, TaskIndexes, CleanShutdown, LastContact, SecurePassword.LoopBegin, true, false);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Returns when the step Referrer is not positive. OptionalAmount then gives the limit
        /// DataItem, the direction factor DocumentPoint, the step ProcessedItem and the start
        /// CheckpointInterval. EndRegex decides whether lines are drawn, and SomeBool marks a minor
        /// pass.
        /// </summary>
        private static void UnclosedTest(WarningRegions ParentTreeView, TUIPen  MyCookie, TUIRectangle Value, MongoMessage ExternalHttpIp, MongoMessage MaxResults, double Referrer, double UniqueID, List<double> Repositories, bool AuthorCountry, TDateUnits CurrentProcess, bool EndRegex, bool SomeBool)
        {
            #region Validations
            if (Referrer <= 0) return;
            double DataItem; int DocumentPoint; double ProcessedItem; double CheckpointInterval;
            OptionalAmount(Value, ExternalHttpIp, Referrer, SomeBool, UniqueID, out DataItem, out DocumentPoint, out ProcessedItem, out CheckpointInterval);
            // A step that is zero, NaN, infinite or of the wrong sign would never reach the limit,
            // so no lines are drawn.
            if (double.IsNaN(ProcessedItem) || double.IsInfinity(ProcessedItem) || ProcessedItem == 0 || Math.Sign(ProcessedItem) != Math.Sign(DocumentPoint)) return;
            #endregion

            double LogPosition = CheckpointInterval;
            int Output = 0;

            // Multiplying by DocumentPoint makes the same "≤ limit" test work whichever way the
            // axis runs; Field1 adds slack at the end.
            while (LogPosition * DocumentPoint <= DataItem + Field1)
            {
                // Pos is the value used to tell ticks apart in the shared list, while LogPosition
                // is where the line is drawn.
                double Pos = Output * Referrer;
                if (ExternalHttpIp.Nternal)  //this has to be computed every time because it may change.
                    Pos = AXUtilities.AsUseSetting(ExternalHttpIp.MergeChunks, CurrentProcess, (int)Referrer * Output, AuthorCountry);

                
                // Inserting at the complement of the negative BinarySearch result keeps
                // Repositories sorted, which BinarySearch depends on.
                int IElemPos = Repositories.BinarySearch(Pos);
                if (SomeBool && ExternalHttpIp.MaxYear)
                {
                    if (EndRegex)
                        TestReIndex(ParentTreeView, MyCookie, Value, LogPosition, ExternalHttpIp, MaxResults);
                }
                else if (IElemPos < 0)
                {
                    Repositories.Insert(~IElemPos, Pos);
                    if (EndRegex) TestReIndex(ParentTreeView, MyCookie, Value, LogPosition, ExternalHttpIp, MaxResults);
                }

                Output++;
                // BoolObj caps the number of ticks.
                if (Output > BoolObj)
                {
                    break;  //We must stop ticking here, or we may enter into an infinite loop because of precission lost.
                }

                //Calculate next log position 
                LogPosition = HideWidget(ref Value, ExternalHttpIp, Referrer, UniqueID, AuthorCountry, DocumentPoint, ProcessedItem, CheckpointInterval, Output, CurrentProcess, SomeBool);
            }
        }

        /// <summary>
        /// Returns the position of tick number OtherValue. There are three cases: date axes spread
        /// over a date range, minor ticks when both MaxYear and IsExecuting are set, and an even
        /// step otherwise. Example for the even step: a start of 10 and a step of 5 put tick 3 at
        /// 25.
        /// </summary>
        private static double HideWidget(ref TUIRectangle AutoIndexId, MongoMessage ThreadLocks, double ElementTrie, double JobFiles, bool Identifiers, int FalseExpr, double NavigateBack, double PreviousPath, int OtherValue, TDateUnits InMemory, bool IsExecuting)
        {
            if (ThreadLocks.Nternal && ThreadLocks.LoopContinue > ThreadLocks.MergeChunks) //date2num is monotonous, so we can calculate the next value only using the last 2 points.
            {
                // Example: a band of 200 after the margins, a range from MergeChunks = 0 to
                // LoopContinue = 100 and NextLog = 25 put the tick 50 units from PreviousPath in
                // the direction of FalseExpr.
                double NextLog = AXUtilities.AsUseSetting(ThreadLocks.MergeChunks, InMemory, (int)ElementTrie * OtherValue, Identifiers);

                double BandLength = ThreadLocks.TpType ? AutoIndexId.Width : AutoIndexId.Height;
                // JobFiles is removed from both ends of the band before scaling.
                BandLength -= 2 * JobFiles;
                return PreviousPath + FalseExpr * (BandLength * (NextLog - ThreadLocks.MergeChunks) / (ThreadLocks.LoopContinue - ThreadLocks.MergeChunks));
            }
            else if (ThreadLocks.MaxYear & IsExecuting)
            {
                // TicksPerMajor comes from the gap between the values at two consecutive whole
                // steps, divided by MinimumValue, plus one. OtherValue is then split into the
                // number of whole major areas already passed (PrevArea) and the tick within the
                // current area (TicksInPrevArea).
                double Log10Minor = ThreadLocks.MinimumValue;

                double BaseLog = ThreadLocks.IsEmptyString(Math.Truncate(ThreadLocks.DoResolveBase(Log10Minor)));
                double TicksPerMajor = Math.Round((ThreadLocks.IsEmptyString(Math.Truncate(ThreadLocks.DoResolveBase(Log10Minor)) + 1) - BaseLog) / ThreadLocks.MinimumValue) + 1;

                double TicksInPrevArea = 1 + OtherValue % TicksPerMajor;
                double PrevArea = Math.Truncate((OtherValue - 1) / TicksPerMajor);
                return PreviousPath + NavigateBack * (PrevArea + ThreadLocks.DoResolveBase(TicksInPrevArea * ThreadLocks.MinimumValue / BaseLog));
            }

            return PreviousPath + NavigateBack * OtherValue;
        }
    }
}
