/*
 * Draws the bars and point markers of chart series. UpdateAll walks one bar series value by value.
 * It maps each value against a baseline onto the value axis, clips the rectangle to the plot area
 * and draws it. It then positions the point's data label, joins stacked bars with series lines and
 * collects anchors for error bars, which are drawn after the loop. Stacked series read and advance
 * per-category accumulators passed in by the caller, so the order in which series are drawn
 * decides where each one stacks. For markers, RunUndo visits each point and resolves its style
 * through GivenCommands, which layers series, Inclock and TaggerKey marker options; AddKeyToIndex
 * then draws the shape. HasBodyData draws a range of points as a straight or smoothed line.
 */
using System;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class PdbLine : OEM_ID
    {
        #region UpdateAll

        /// <summary>
        /// Draws one bar series and sets up its labels. Values are mapped against a baseline (MinY)
        /// and the IsEditable..IsObsolete range of StreamRevision, scaled by PublicToken. When
        /// StreamRevision.Combobox is set, the value runs along X measured back from the right edge
        /// of IsDefinition and categories step up from its bottom. Otherwise the value runs down
        /// from the top and categories step right from the left. IsCheckable holds stack offsets
        /// for values at or above the baseline and MaxRecursions for those below it.
        /// </summary>
        private void UpdateAll(ExcelChart RoleId, ChartSeries IsUserDefined, int Warning,
            int CurrentResult, PatternHelper ParentSpaceId, TUIRectangle ExpandedIcon, TUIRectangle IsDefinition,
            TBarChartOptions TypeCharacter, ActionJackson DeviceInfo, ActionJackson StreamRevision, int ToStringHelper, double[] IsCheckable, double[] MaxRecursions, QueryOperator HasOutModifier,
            TUIRectangle[] ReadLocalTime, int NoWildcardUri)
        {
            // Nothing is drawn when ToStringHelper is zero or negative, or when the series has no
            // values.
            if (ToStringHelper <= 0) return;
            if (IsUserDefined == null || IsUserDefined.DataValues == null) return;

            int RootElement = ReadInput(DeviceInfo);
            double CreationTime, PublicToken, HexCharacter, NewUsernamePolicy, InClauseNumber;
            // EvenMinuteDate lays out the series. PublicToken scales values, CreationTime is the
            // step between categories, NewUsernamePolicy is the bar width and InClauseNumber is
            // the first bar's offset. A false result stops drawing.
            if (!EvenMinuteDate(IsDefinition, TypeCharacter, StreamRevision.Combobox, ToStringHelper, CurrentResult, RootElement, out PublicToken, out HexCharacter, out CreationTime, out NewUsernamePolicy, out InClauseNumber)) return;

            double Offset = InClauseNumber;

            // Bar position inside the category: series index × bar width × (1 + overlap). For
            // example, with series 2, width 10 and overlap -50, the offset is 2 × 10 × 0.5 = 10.
            double BarSpacing = 1.0f * Warning * NewUsernamePolicy * (1.0 + TypeCharacter.BarOverlap / 100.0);

            // Value end of the previous drawn bar, used to start the next series line; skipped
            // points don't update it.
            TPointF? PreviousPoint = null;

            TPointF[] PointsForErrBars = null;
            int[] ValidPointIndexes = null;
            // Error-bar anchors are collected only when the series has vertical plus values.
            // ValidPointIndexes entries stay -1 for points that are never drawn.
            if (IsUserDefined.VerticalErrorBars != null && IsUserDefined.VerticalErrorBars.ValuesPlus != null)
            {
                PointsForErrBars = new TPointF[IsUserDefined.DataValues.Length];
                ValidPointIndexes = new int[PointsForErrBars.Length];
                for (int i = 0; i < ValidPointIndexes.Length; i++)
                {
                    ValidPointIndexes[i] = -1;
                }
            }

            // All points start as not skipped. A drawn bar of zero length is flagged as a single
            // point after it is drawn.
            bool[] SinglePoint = PointsForErrBars == null ? null : new bool[PointsForErrBars.Length];
            if (SinglePoint != null)
            {
                for (int i = 0; i < SinglePoint.Length; i++)
                {
                    SinglePoint[i] = false;
                }
            }

            // MinY is the baseline bars start from: zero, or BigInt for non-stacked charts when
            // BigInt is set.
            double MinY = 0;

            if (!TypeCharacter.IsStacked() && StreamRevision.BigInt != 0)
                MinY = StreamRevision.BigInt;

            double FormatMinY = MinY;

            // With ReDisplay set, values pass through StopEditing before mapping. The raw baseline
            // FormatMinY is raised to FpSave for non-stacked charts and set to double.Epsilon for
            // stacked ones, keeping it above zero. MinY then holds the converted baseline while
            // FormatMinY keeps the raw one.
            if (StreamRevision.ReDisplay)
            {
                if (!TypeCharacter.IsStacked() && MinY < StreamRevision.FpSave)
                    FormatMinY = StreamRevision.FpSave;

                if (TypeCharacter.IsStacked()) FormatMinY = double.Epsilon;
                MinY = StreamRevision.StopEditing(FormatMinY);
            }

            // A baseline that converts to NaN or infinity leaves no place for bars to start, so
            // the series is not drawn.
            if (double.IsNaN(MinY) || double.IsInfinity(MinY)) return;

            // Offset grows by CreationTime at the end of each pass, so point j sits at
            // InClauseNumber + j × CreationTime along the category direction.
            for (int j = 0; j < IsUserDefined.DataValues.Length; j++)
            {
                // ComparisonValue is the converted value minus MinY, and VariablePath is the raw
                // value. Both default to the baseline, so a value that is neither null nor a
                // double gives a zero-length bar.
                double ComparisonValue = 0;
                double VariablePath = FormatMinY;

                // With PlotEmptyCells Zero, missing values (and values NormalIf2 flags in stacked
                // charts) are drawn as zero. Setting ComparisonValue to -MinY turns IsObsolete -
                // ComparisonValue - MinY into IsObsolete, which is where the value zero lies.
                // Otherwise the point is marked skipped.
                if (IsUserDefined.DataValues[j] == null ||
                    (NormalIf2(IsUserDefined.DataValues[j]) && TypeCharacter.IsStacked()))
                {
                    if (RoleId.PlotEmptyCells == TPlotEmptyCells.Zero)
                    {
                        ComparisonValue = -MinY;
                        VariablePath = 0;
                    }
                    else SinglePoint = LockingTest(IsUserDefined, SinglePoint, j);

                }
                else if (IsUserDefined.DataValues[j] is double)
                {
                    // The value is read with the current culture, and its converted form newY is
                    // checked before use.
                    VariablePath = Convert.ToDouble(IsUserDefined.DataValues[j], CultureInfo.CurrentCulture);
                    double newY = StreamRevision.StopEditing(VariablePath);

                    if (double.IsNaN(newY) || double.IsInfinity(newY))
                    {
                        // A value StopEditing can't turn into a finite number is marked skipped
                        // and falls back to the baseline. LockingTest may allocate SinglePoint, so
                        // its result is assigned back.
                        SinglePoint = LockingTest(IsUserDefined, SinglePoint, j);
                        VariablePath = FormatMinY;
                        newY = MinY;
                    }


                    ComparisonValue = newY - MinY;
                }

                // Values below the raw baseline stack on MaxRecursions and all others on
                // IsCheckable; with no accumulator the stack offset is 0.
                bool BackgroundPublicKeyToken = VariablePath < FormatMinY;

                double[] RequestingUser = BackgroundPublicKeyToken ? MaxRecursions : IsCheckable;
                double BigDistXOnly = RequestingUser == null ? 0 : RequestingUser[j];

                double all, barTop;

                // all is the baseline end and barTop the value end, both as distances from the
                // IsObsolete end of the axis. With ReDisplay the stack offset is in data units and
                // is added before conversion; otherwise it is in drawing units and subtracted
                // after scaling. Linear example: IsObsolete 100, IsEditable 0, PublicToken 200,
                // MinY 0, value 25 and no stack give all = 100 × 200 / 100 = 200 and barTop = 75 ×
                // 2 = 150, a bar 50 long.
                if (StreamRevision.ReDisplay)
                {
                    all = (StreamRevision.IsObsolete - StreamRevision.StopEditing(BigDistXOnly + FormatMinY)) * PublicToken / (StreamRevision.IsObsolete - StreamRevision.IsEditable);
                    barTop = (StreamRevision.IsObsolete - StreamRevision.StopEditing(BigDistXOnly + VariablePath)) * PublicToken / (StreamRevision.IsObsolete - StreamRevision.IsEditable);
                }
                else
                {
                    all = (StreamRevision.IsObsolete - MinY) * PublicToken / (StreamRevision.IsObsolete - StreamRevision.IsEditable) - BigDistXOnly;
                    barTop = (StreamRevision.IsObsolete - ComparisonValue - MinY) * PublicToken / (StreamRevision.IsObsolete - StreamRevision.IsEditable) - BigDistXOnly;
                }

                // Both points are the corners of the bar's value end, computed from barTop before
                // the swap below. Their midpoint anchors the data label, and they are the ends of
                // series lines.
                TPointF ForUpdateJob;
                TPointF LongBudgetLine;
                if (StreamRevision.Combobox)
                {
                    ForUpdateJob = new TPointF(IsDefinition.Right - barTop, IsDefinition.Bottom - (Offset + BarSpacing + NewUsernamePolicy));
                    LongBudgetLine = new TPointF(ForUpdateJob.X, ForUpdateJob.Y + NewUsernamePolicy);
                }
                else
                {
                    ForUpdateJob = new TPointF(IsDefinition.Left + Offset + BarSpacing + NewUsernamePolicy, IsDefinition.Top + barTop);
                    LongBudgetLine = new TPointF(IsDefinition.Left + Offset + BarSpacing, ForUpdateJob.Y);
                }

                // Values below the baseline give barTop > all. Swapping makes all - barTop a
                // non-negative length for the rectangle.
                if (all < barTop)
                {
                    double SwapTemp = all;
                    all = barTop;
                    barTop = SwapTemp;
                }

                // The unclipped rectangle is what gets drawn and what error bars start from. The
                // clipped TryGetInternal feeds labels and stacked bounds.
                TUIRectangle EventCode;
                if (StreamRevision.Combobox)
                    EventCode = new TUIRectangle(IsDefinition.Right - all, IsDefinition.Bottom - (Offset + BarSpacing + NewUsernamePolicy), all - barTop, NewUsernamePolicy);
                else
                    EventCode = new TUIRectangle(IsDefinition.Left + Offset + BarSpacing, IsDefinition.Top + barTop, NewUsernamePolicy, all - barTop);


                // The flag passed is true for values at or above the baseline; ExcludeTypes uses
                // it to pick the edge to clip.
                TUIRectangle TryGetInternal = ExcludeTypes(StreamRevision.Combobox, ref IsDefinition, EventCode, !BackgroundPublicKeyToken);
                if (!TestSort(SinglePoint, j))
                {
                    OnParsed(TypeCharacter, TryGetInternal, ReadLocalTime, j);
                }

                // HasOutModifier[j] is the point's own label and index -1 is the series default. A
                // point's own label is updated in place; otherwise a new FilterInput built from
                // the default's StateData is stored for j through ModifyRoute. Deleted labels and
                // skipped points get nothing.
                if (HasOutModifier != null)
                {
                    FilterInput GroupingString = HasOutModifier[j];
                    bool localizedIDExists = GroupingString != null;
                    if (!localizedIDExists) GroupingString = HasOutModifier[-1];

                    if (GroupingString != null && !GroupingString.StateData.LabelOptions.Deleted && !TestSort(SinglePoint, j))
                    {
                        bool DisplayDouble;
                        ChartLineOptions PrioritizeDate;
                        GetFloatValue(HasOutModifier, GroupingString, out DisplayDouble, out PrioritizeDate);
                        if (localizedIDExists)
                        {
                            TryGetType(GroupingString, TryGetInternal, ParentSpaceId.Outgoing, ExpandedIcon, IsDefinition, StreamRevision.Combobox, TypeCharacter.IsStacked(), BackgroundPublicKeyToken);
                            GroupingString.Scope = DeviceInfo;
                            GroupingString.NetType = StreamRevision;
                            GroupingString.ColorInHigh = DisplayDouble;
                            GroupingString.Opacity = PrioritizeDate;
                            GroupingString.SetMethod = AsFailed(ForUpdateJob, LongBudgetLine);
                            GetParents(TypeCharacter, GroupingString, TryGetInternal, NoWildcardUri);
                        }
                        else
                        {
                            // The new label starts with an empty rectangle and takes its flag and
                            // line options through the constructor rather than by assignment.
                            FilterInput PteValuesClass = new FilterInput(TUIRectangle.Empty, GroupingString.StateData, 0, DisplayDouble, PrioritizeDate);
                            TryGetType(PteValuesClass, TryGetInternal, ParentSpaceId.Outgoing, ExpandedIcon, IsDefinition, StreamRevision.Combobox, TypeCharacter.IsStacked(), BackgroundPublicKeyToken);
                            HasOutModifier.ModifyRoute(j, PteValuesClass);
                            PteValuesClass.Scope = DeviceInfo;
                            PteValuesClass.NetType = StreamRevision;
                            PteValuesClass.SetMethod = AsFailed(ForUpdateJob, LongBudgetLine);
                            GetParents(TypeCharacter, PteValuesClass, TryGetInternal, NoWildcardUri);
                        }
                    }
                }

                // SetWriteRole combines the series default options (-1), this point's options and
                // the below-baseline flag. When it returns true and no pen was made, a bar with no
                // brush, an empty-colour brush or a white solid brush gets a black outline 0.75 ×
                // CheckRed wide.
                bool OrigHeight = SetWriteRole(IsUserDefined.Options[-1], IsUserDefined.Options[j], BackgroundPublicKeyToken);
                LogWriterUtils ResetONL = StartIndex.AssertError(TypeCharacter, j, IsUserDefined);
                using (TUIBrush Backdrop = ExportKey(ParentSpaceId.Eventbox, IsVirtual, EventCode, TypeCharacter, TypeCharacter.SeriesOptions, ResetONL.Inclock, ResetONL.TaggerKey, ResetONL.SignOutCalled, CurveG, ResetONL.Thens, OrigHeight))
                using (TUIPen OldComparison = Discover(TypeCharacter, TypeCharacter.SeriesOptions, ResetONL.Inclock, ResetONL.TaggerKey, ResetONL.SignOutCalled, true, ResetONL.Thens))
                {
                    TUIPen DlogSource = OldComparison;
                    if (OrigHeight && OldComparison == null && ByteAndUShort(Backdrop)) DlogSource = TUIPen.Create(Colors.Black, 0.75f * CheckRed);
                    // Only the outline pen created here is disposed in finally; the pen and brush
                    // from the using statements are released by those statements.
                    try
                    {
                        // A rectangle with any NaN or infinite edge is not drawn and is flagged
                        // like a skipped point.
                        if (CharTest1(EventCode))
                        {
                            if (SinglePoint != null) SinglePoint[j] = true;
                        }
                        else
                        {
                            ParentSpaceId.TestEmpty(StreamRevision, DeviceInfo, DlogSource, Backdrop, EventCode.X, EventCode.Y, EventCode.Width, EventCode.Height);

                            // Error bars start from the middle of the bar's right edge when
                            // Combobox is set and of its top edge otherwise.
                            if (PointsForErrBars != null)
                            {
                                ValidPointIndexes[j] = j;
                                if (StreamRevision.Combobox)
                                {
                                    PointsForErrBars[j] = new TPointF(EventCode.Right, EventCode.Y + EventCode.Height / 2f);
                                }
                                else
                                {
                                    PointsForErrBars[j] = new TPointF(EventCode.X + EventCode.Width / 2f, EventCode.Y);
                                }

                                if (SinglePoint != null) SinglePoint[j] = StreamRevision.Combobox ? EventCode.Width == 0 : EventCode.Height == 0;
                            }

                        }
                    }
                    finally
                    {
                        if (DlogSource != OldComparison && DlogSource != null) DlogSource.Dispose();
                    }

                }

                // Series lines run from the previous bar's ForUpdateJob to this bar's
                // LongBudgetLine. They are drawn only in stacked charts and only when both bars
                // were drawn.
                if (TypeCharacter != null && TypeCharacter.SeriesLines != null && PreviousPoint.HasValue && TypeCharacter.IsStacked() && !TestSort(SinglePoint, j))
                {
                    GetTemplate(ParentSpaceId, PreviousPoint.Value, LongBudgetLine, TypeCharacter.SeriesLines, DeviceInfo, StreamRevision);
                }

                if (!TestSort(SinglePoint, j)) PreviousPoint = ForUpdateJob;

                // The accumulator grows by this bar so the next series stacks beyond it. With
                // ReDisplay it grows by the raw value over the baseline. Otherwise it changes by
                // the drawn length, subtracted for bars below the baseline. Example: a bar drawn
                // 50 long above the baseline moves IsCheckable[j] from 0 to 50.
                if (RequestingUser != null)
                {
                    if (StreamRevision.ReDisplay)
                        RequestingUser[j] += VariablePath - FormatMinY;
                    else
                         if (BackgroundPublicKeyToken)
                            RequestingUser[j] -= all - barTop;
                        else
                            RequestingUser[j] += all - barTop;
                }

                Offset += CreationTime;
            }

            // Error bars are drawn after every bar. For Combobox, the two axes and the horizontal
            // and vertical error-bar sets are passed in swapped order.
            if (PointsForErrBars != null)
            {
                if (StreamRevision.Combobox)
                    ReturnJob(IsDefinition, StreamRevision, DeviceInfo, ParentSpaceId, PointsForErrBars, SinglePoint, IsUserDefined.VerticalErrorBars, IsUserDefined.HorizontalErrorBars, ValidPointIndexes);
                else
                    ReturnJob(IsDefinition, DeviceInfo, StreamRevision, ParentSpaceId, PointsForErrBars, SinglePoint, IsUserDefined.HorizontalErrorBars, IsUserDefined.VerticalErrorBars, ValidPointIndexes);
            }
        }

        /// <summary>
        /// Copies the clipped bar rectangle, the stacked flag and NoWildcardUri onto a label; both
        /// label branches in UpdateAll call it last.
        /// </summary>
        static void GetParents(TBarChartOptions BlockingDate, FilterInput DisambiguationGroup, TUIRectangle BudgetStream, int OrigContentsFontSize)
        {
            DisambiguationGroup.Field100 = BudgetStream;
            DisambiguationGroup.ReadTime = BlockingDate.IsStacked();
            DisambiguationGroup.OffsetComparer = OrigContentsFontSize;
        }

        /// <summary>
        /// For stacked charts, widens the bounds kept for category Types to include CType; indexes
        /// outside the array are ignored. The stored rectangle keeps its right and bottom edges in
        /// the Width and Height fields rather than sizes, so those checks compare edge to edge.
        /// Example: stored (10, 20, 30, 60) and a bar spanning x 5 to 25 give X 5, with Width still
        /// 30.
        /// </summary>
        static void OnParsed(TBarChartOptions TheType, TUIRectangle CType, TUIRectangle[] NumberSign, int Types)
        {
            if (TheType.IsStacked() && Types >= 0 && Types < NumberSign.Length)
            {
                if (NumberSign[Types] == TUIRectangle.Empty)
                {
                    NumberSign[Types] = new TUIRectangle(CType.X, CType.Y, CType.Right, CType.Bottom);
                }
                else
                {
                    if (CType.Left < NumberSign[Types].Left) NumberSign[Types].X = CType.X;
                    if (CType.Right > NumberSign[Types].Width) NumberSign[Types].Width = CType.Right;
                    if (CType.Top < NumberSign[Types].Top) NumberSign[Types].Y = CType.Y;
                    if (CType.Bottom > NumberSign[Types].Height) NumberSign[Types].Height = CType.Bottom;
                }
            }
        }

        /// <summary>
        /// Midpoint of two points, e.g. (10, 40) and (30, 40) give (20, 40).
        /// </summary>
        private TPointF AsFailed(TPointF EmployeeId, TPointF TreeView)
        {
            return new TPointF((EmployeeId.X + TreeView.X) / 2, (EmployeeId.Y + TreeView.Y) / 2);
        }

        /// <summary>
        /// Marks point caseSensitiveNames as skipped, first creating a flags array the size of the
        /// series when none exists. An index past the end is ignored. Callers must keep the
        /// returned array because it may be new.
        /// </summary>
        static bool[] LockingTest(ChartSeries PhoneNumber, bool[] ctx, int caseSensitiveNames)
        {
            if (ctx == null)
            {
                ctx = new bool[PhoneNumber.DataValues.Length];
            }
            if (caseSensitiveNames < ctx.Length) ctx[caseSensitiveNames] = true;
            return ctx;
        }


        /// <summary>
        /// Reads a skip flag; a null array or an index past its end reads as not skipped.
        /// </summary>
        private bool TestSort(bool[] AlertDefinitionaccess, int ColHeaders)
        {
            if (AlertDefinitionaccess == null || ColHeaders >= AlertDefinitionaccess.Length) return false;
            return AlertDefinitionaccess[ColHeaders];
        }

        /// <summary>
        /// True when any edge of the rectangle is NaN or infinite.
        /// </summary>
        private bool CharTest1(TUIRectangle SerializationAuthorizationRequired)
        {
            if (double.IsNaN(SerializationAuthorizationRequired.Top) || double.IsInfinity(SerializationAuthorizationRequired.Top))
                return true;
            if (double.IsNaN(SerializationAuthorizationRequired.Bottom) || double.IsInfinity(SerializationAuthorizationRequired.Bottom))
                return true;
            if (double.IsNaN(SerializationAuthorizationRequired.Left) || double.IsInfinity(SerializationAuthorizationRequired.Left))
                return true;
            if (double.IsNaN(SerializationAuthorizationRequired.Right) || double.IsInfinity(SerializationAuthorizationRequired.Right))
                return true;
            return false;
        }

        /// <summary>
        /// True for no brush, for a solid brush with an empty colour, or for a solid brush whose
        /// red, green and blue are all 0xFF; the mask ignores alpha. Any other brush type gives
        /// false.
        /// </summary>
        private bool ByteAndUShort(TUIBrush ObjectValue)
        {
            if (ObjectValue == null) return true;
            TUISolidBrush SolidBrush = ObjectValue as TUISolidBrush;
            if (SolidBrush == null) return false;
            if (!SolidBrush.Color.IsEmpty) return (SolidBrush.Color.ToArgb() & 0x00FFFFFF) == 0x00FFFFFF;
            return true;
        }

        /// <summary>
        /// Clips SearchWith against one edge of OldFormula, which is only read. Only a rectangle
        /// that crosses that edge changes. With ErrorStream set, a false flag cuts the right end at
        /// OldFormula.Right, and a true flag moves the left end to OldFormula.Left while keeping
        /// the right end. Without it, true cuts the bottom at OldFormula.Bottom and false moves the
        /// top to OldFormula.Top while keeping the bottom. Example: a bar with top 10 and bottom 50
        /// against a plot top of 20 becomes Y 20, height 30.
        /// </summary>
        static TUIRectangle ExcludeTypes(bool ErrorStream, ref TUIRectangle OldFormula, TUIRectangle SearchWith, bool BackgroundPublicKeyToken)
        {
            TUIRectangle result = SearchWith;
            if (ErrorStream)
            {
                if (!BackgroundPublicKeyToken)
                {
                    if (result.Right > OldFormula.Right && result.Left < OldFormula.Right)
                        result.Width = OldFormula.Right - result.Left;
                }
                else
                {
                    if (result.Left < OldFormula.Left && result.Right > OldFormula.Left)
                    {
                        result.Width = SearchWith.Right - OldFormula.Left;
                        result.X = OldFormula.Left;
                    }
                }
            }
            else
            {
                if (BackgroundPublicKeyToken)
                {
                    if (result.Bottom > OldFormula.Bottom && result.Top < OldFormula.Bottom)
                        result.Height = OldFormula.Bottom - result.Top;
                }
                else
                {
                    if (result.Top < OldFormula.Top && result.Bottom > OldFormula.Top)
                    {
                        result.Height = SearchWith.Bottom - OldFormula.Top;
                        result.Y = OldFormula.Top;
                    }
                }
            }
            return result;
        }
        #endregion

        #region AddPointToGraph
        /// <summary>
        /// Draws one marker centred on IsMasterResult with half-size InputDateTime / 40, so the
        /// default size 100 gives 2.5, a 5 × 5 square. Plus, Star and X first pass only the brush
        /// and the bounding square to CreateSession, then draw their strokes with the pen. DowJones
        /// draws one stroke from the centre to the right edge, and StandardDeviation one stroke
        /// across the full width. Types with no case here draw nothing.
        /// </summary>
        internal static void AddKeyToIndex(PatternHelper SyncingFolder, TPointF IsMasterResult, double InputDateTime, TChartMarkerType SignUpLinkText,
            TUISize OldPassword, TUIPen InterfaceName, TUIBrush Surrounding, ActionJackson PreRequestHook, ActionJackson SubtypeId, double ByStreams)
        {
            if (SignUpLinkText == TChartMarkerType.None) return;

            double radius = InputDateTime / 40;
            TPointF[] SinglePoints;
            switch (SignUpLinkText)
            {
                case TChartMarkerType.Circle:
                    {
                        SinglePoints = ToolBarItem.GetFromTo(IsMasterResult.X, IsMasterResult.Y, radius, radius, 0, 0, 2 * Math.PI);
                        SyncingFolder.ObjectEquals(PreRequestHook, SubtypeId, InterfaceName, Surrounding, SinglePoints, true);
                        break;
                    }

                case TChartMarkerType.Diamond:
                    {
                        SinglePoints = new[] {
                        new TPointF(IsMasterResult.X - radius, IsMasterResult.Y),
                        new TPointF(IsMasterResult.X, IsMasterResult.Y + radius),
                        new TPointF(IsMasterResult.X + radius, IsMasterResult.Y),
                        new TPointF(IsMasterResult.X, IsMasterResult.Y - radius)};

                        SyncingFolder.GetRecipients(PreRequestHook, SubtypeId, InterfaceName, Surrounding, SinglePoints);
                        break;
                    }

                case TChartMarkerType.DowJones:
                    {
                        SyncingFolder.ParseInternal(PreRequestHook, SubtypeId, InterfaceName, IsMasterResult.X, IsMasterResult.Y, IsMasterResult.X + radius, IsMasterResult.Y);
                        break;
                    }

                case TChartMarkerType.Plus:
                    {
                        SyncingFolder.CreateSession(PreRequestHook, SubtypeId, Surrounding, IsMasterResult.X - radius, IsMasterResult.Y - radius, 2 * radius, 2 * radius);

                        SyncingFolder.ParseInternal(PreRequestHook, SubtypeId, InterfaceName, IsMasterResult.X, IsMasterResult.Y - radius, IsMasterResult.X, IsMasterResult.Y + radius);
                        SyncingFolder.ParseInternal(PreRequestHook, SubtypeId, InterfaceName, IsMasterResult.X - radius, IsMasterResult.Y, IsMasterResult.X + radius, IsMasterResult.Y);

                        break;
                    }

                case TChartMarkerType.Square:
                    {
                        SyncingFolder.TestEmpty(PreRequestHook, SubtypeId, InterfaceName, Surrounding, IsMasterResult.X - radius, IsMasterResult.Y - radius, 2 * radius, 2 * radius);
                        break;
                    }

                case TChartMarkerType.StandardDeviation:
                    {
                        SyncingFolder.ParseInternal(PreRequestHook, SubtypeId, InterfaceName, IsMasterResult.X - radius, IsMasterResult.Y, IsMasterResult.X + radius, IsMasterResult.Y);
                        break;
                    }

                case TChartMarkerType.Star:
                    {
                        SyncingFolder.CreateSession(PreRequestHook, SubtypeId, Surrounding, IsMasterResult.X - radius, IsMasterResult.Y - radius, 2 * radius, 2 * radius);

                        SyncingFolder.ParseInternal(PreRequestHook, SubtypeId, InterfaceName, IsMasterResult.X, IsMasterResult.Y - radius, IsMasterResult.X, IsMasterResult.Y + radius);
                        SyncingFolder.ParseInternal(PreRequestHook, SubtypeId, InterfaceName, IsMasterResult.X - radius, IsMasterResult.Y - radius, IsMasterResult.X + radius, IsMasterResult.Y + radius);
                        SyncingFolder.ParseInternal(PreRequestHook, SubtypeId, InterfaceName, IsMasterResult.X + radius, IsMasterResult.Y - radius, IsMasterResult.X - radius, IsMasterResult.Y + radius);

                        break;
                    }

                case TChartMarkerType.X:
                    {
                        SyncingFolder.CreateSession(PreRequestHook, SubtypeId, Surrounding, IsMasterResult.X - radius, IsMasterResult.Y - radius, 2 * radius, 2 * radius);

                        SyncingFolder.ParseInternal(PreRequestHook, SubtypeId, InterfaceName, IsMasterResult.X - radius, IsMasterResult.Y - radius, IsMasterResult.X + radius, IsMasterResult.Y + radius);
                        SyncingFolder.ParseInternal(PreRequestHook, SubtypeId, InterfaceName, IsMasterResult.X + radius, IsMasterResult.Y - radius, IsMasterResult.X - radius, IsMasterResult.Y + radius);
                        break;
                    }

                case TChartMarkerType.Triangle:
                    {
                        SinglePoints = new TPointF[3];
                        SinglePoints[0] = new TPointF(IsMasterResult.X - radius, IsMasterResult.Y + radius);
                        SinglePoints[1] = new TPointF(IsMasterResult.X, IsMasterResult.Y - radius);
                        SinglePoints[2] = new TPointF(IsMasterResult.X + radius, IsMasterResult.Y + radius);

                        SyncingFolder.GetRecipients(PreRequestHook, SubtypeId, InterfaceName, Surrounding, SinglePoints);
                        break;
                    }
                // Image markers need a texture brush; otherwise nothing is drawn. A zero width or
                // height in OldPassword falls back to the image's own size in points. The size is
                // then scaled by ByStreams and centred. Example: 10 × 6 scaled by 2 draws 20 × 12
                // starting at (X - 10, Y - 6).
                case TChartMarkerType.Image:

                    TUITextureBrush imgBrush = Surrounding as TUITextureBrush;
                    if (imgBrush != null)
                    {
                        double imgWidth = OldPassword.Width;
                        double imgHeight = OldPassword.Height;

                        if (imgWidth == 0 || imgHeight == 0)
                        {
                            imgWidth = imgBrush.Image.WidthInPoints;
                            imgHeight = imgBrush.Image.HeightInPoints;
                        }

                        imgWidth *= ByStreams;
                        imgHeight *= ByStreams;

                        SyncingFolder.LogOutResponse(PreRequestHook, SubtypeId, imgBrush.Image, IsMasterResult.X - imgWidth / 2, IsMasterResult.Y - imgHeight / 2, imgWidth, imgHeight);
                    }
                    break;

            }
        }

        /// <summary>
        /// Chooses a marker's pen and brush from PathInfo; with null PathInfo both refs keep their
        /// incoming values. The pen is null when the line format has no line. It is automatic when
        /// AutomaticLineColors is set or there is no line format, and built from LineFormat
        /// otherwise. The brush is null when the fill style is None. Automatic fills are made only
        /// for marker types CheckTimeout accepts, and explicit fills use JobKey as their area.
        /// </summary>
        void HexDigit(TUIRectangle JobKey, int ExampleUrl, ChartSeriesMarkerOptions PathInfo,
            TChartMarkerType ExternAliases, bool Counter5, ref TUIPen RouteInvoker, ref TUIBrush Decimal1, int LastFinished)
        {
            if (PathInfo != null)
            {
                if (PathInfo.LineFormat == null || PathInfo.LineFormat.Line == null || PathInfo.LineFormat.Line.HasLine)
                {
                    if (PathInfo.AutomaticLineColors || PathInfo.LineFormat == null)
                    {
                        RouteInvoker = RegisterFile(IsVirtual, ExampleUrl, Counter5, CheckRed, CurveG, LastFinished);
                    }
                    else
                    {
                        RouteInvoker = GetFileContent(IsVirtual, PathInfo.LineFormat, ProxyGenerator.WebBrowser1, CurveG, false, CheckRed);
                    }
                }
                else RouteInvoker = null;

                if (PathInfo.Fill == null || PathInfo.Fill.FillStyleType != TFillStyle.None)
                {
                    if (PathInfo.AutomaticFillColors)
                    {
                        if (CheckTimeout(ExternAliases))
                        {

                            // The index passed is ExampleUrl plus MakeJsonPut(Counter5): 3 becomes
                            // 11 when Counter5 is false and stays 3 when it is true.
                            Decimal1 = ReloadLoaded(IsVirtual, ExampleUrl + MakeJsonPut(Counter5), Counter5, CurveG, LastFinished);
                        }
                        else Decimal1 = null;
                    }
                    else Decimal1 = SpritePackage.GetPinvokeMap(JobKey, LockObject, IsVirtual, PathInfo.Fill, CheckRed, ThisBinding);
                }
                else Decimal1 = null;
            }
        }

        /// <summary>
        /// Returns 0 when the flag is true and 8 otherwise.
        /// </summary>
        private int MakeJsonPut(bool NextLine)
        {
            if (NextLine) return 0;
            return 8;
        }

        /// <summary>
        /// Draws the markers of one series at SpecialsBag. The canvas' CountryRegion is replaced
        /// with the one from JumpLine1 and restored in finally even if drawing throws. Points
        /// flagged in ScopeCompleted are skipped, as are points for which Operands.Contains with
        /// CheckRed returns false. Each remaining point takes its style from the chart options at
        /// ForumId.ChartOptionsIndex.
        /// </summary>
        private void RunUndo(PatternHelper CommandScript, TUIRectangle Operands, TChartOptions[] QualifiedName, ChartSeries ForumId, ChartSeriesOptions LengthLength, TPointF[] SpecialsBag,
            ActionJackson Business, ActionJackson CommandMode, bool[] ScopeCompleted, bool ScheduledAt)
        {
            TUIRectangle GenPath = CommandScript.Eventbox.CountryRegion;
            CommandScript.Eventbox.OnErrorMessage(JumpLine1(CommandScript.Outgoing));
            try
            {
                for (int i = 0; i < SpecialsBag.Length; i++)
                {
                    if (ScopeCompleted == null || !ScopeCompleted[i])
                    {
                        if (Operands.Contains(SpecialsBag[i], 1 * CheckRed))
                        {
                            LeafUOct tempItem = new LeafUOct(ForumId.SeriesNumber, i);
                            TChartOptions EncodingString = QualifiedName[ForumId.ChartOptionsIndex];
                            LogWriterUtils Sites = StartIndex.AssertError(EncodingString, tempItem.Public, ForumId);
                            TUIPen InterfaceName;
                            TUIBrush Surrounding;
                            double PromptCallStack;
                            TChartMarkerType SignUpLinkText;
                            TUISize OldPassword;
                            // TargetPath -1 makes GivenCommands size the bounds from its own
                            // computed size. The pen and brush it returns are disposed right after
                            // drawing, so they belong to this loop.
                            GivenCommands(Sites, LengthLength, ForumId, tempItem, ScheduledAt, SpecialsBag[i], -1, EncodingString.ChangeColorsOnEachSeries, out InterfaceName, out Surrounding, out PromptCallStack, out SignUpLinkText, out OldPassword);
                            try
                            {
                                AddKeyToIndex(CommandScript, SpecialsBag[i], PromptCallStack, SignUpLinkText, OldPassword, InterfaceName, Surrounding, Business, CommandMode, CheckRed);
                            }
                            finally
                            {
                                if (InterfaceName != null) 
                                    InterfaceName.Dispose();
                                if (Surrounding != null) 
                                    Surrounding.Dispose();
                            }
                        }
                    }
                }
            }
            finally
            {
                CommandScript.Eventbox.OnErrorMessage(GenPath);
            }
        }

        /// <summary>
        /// Square bounding a marker of size StaticProperty, with the same half-size StaticProperty
        /// / 40 as AddKeyToIndex: size 100 at (50, 50) gives (47.5, 47.5, 5, 5).
        /// </summary>
        TUIRectangle SetSkip(double StaticProperty, TPointF AppGuid)
        {
            double radius = StaticProperty / 40;
            return new TUIRectangle(
                   AppGuid.X - radius,
                   AppGuid.Y - radius,
                   radius * 2,
                   radius * 2);

        }

        /// <summary>
        /// Resolves a marker's pen, brush, size, type and image size. The defaults are no pen or
        /// brush, size 100, image size 0 × 0, and the type QueryableGroup gives for the chosen
        /// index. With no style levels and no series options, these defaults are returned
        /// unchanged.
        /// </summary>
        internal override void GivenCommands(LogWriterUtils InMainThread, ChartSeriesOptions MessagesSent, ChartSeries Platform, LeafUOct Provenance,
            bool IsEndElement, TPointF Millisecond, double TargetPath, bool Exterior,
            out TUIPen DomainWildcard, out TUIBrush ExprClassName,
            out double Stateless, out TChartMarkerType CamelCaseText, out TUISize Groups)
        {
            DomainWildcard = null;
            ExprClassName = null;
            Stateless = 100;
            Groups = new TUISize(0, 0);

            int ArraySize = StartIndex.CommitCount && Exterior ? Provenance.Public : Provenance.NsKey;
            CamelCaseText = QueryableGroup(ArraySize);
            if (InMainThread.Inclock == null && InMainThread.TaggerKey == null && MessagesSent == null) return;

            // Size comes from the line width as (width × 2 + 3) × 20, so a width of 1 gives 100
            // and 0.75 gives 90. Series options are used only when Inclock is null.
            if (InMainThread.Inclock == null)
            {
                Stateless = (GetLeaseId(IsEndElement, MessagesSent) * 2 + 3) * 20;
            }
            else
            {
                Stateless = (GetLeaseId(IsEndElement, InMainThread.Inclock) * 2 + 3) * 20;
            }

            // Marker options apply in the order series, Inclock, TaggerKey, so later levels
            // override earlier ones and PathInfo ends as the last present. At series level only a
            // resolved type of None is kept. That level starts from Circle, so an automatic shape
            // with type None leaves the type unchanged; its size and image size still apply.
            ChartSeriesMarkerOptions PathInfo = null;
            if (MessagesSent != null && MessagesSent.MarkerOptions != null)
            {
                PathInfo = MessagesSent.MarkerOptions;
                TChartMarkerType IsLiteral = TChartMarkerType.Circle;

                WriteModifiers(PathInfo, ref IsLiteral, ref Stateless, ref Groups);
                if (IsLiteral == TChartMarkerType.None)
                {
                    CamelCaseText = TChartMarkerType.None;
                }
            }

            if (InMainThread.Inclock != null && InMainThread.Inclock.MarkerOptions != null)
            {
                PathInfo = InMainThread.Inclock.MarkerOptions;
                WriteModifiers(PathInfo, ref CamelCaseText, ref Stateless, ref Groups);
            }

            if (InMainThread.TaggerKey != null && InMainThread.TaggerKey.MarkerOptions != null)
            {
                PathInfo = InMainThread.TaggerKey.MarkerOptions;
                WriteModifiers(PathInfo, ref CamelCaseText, ref Stateless, ref Groups);
            }

            // With no marker options at any level, ValidState supplies pen, brush and size from
            // defaults.
            if (PathInfo == null)
            {
                ValidState(InMainThread, IsEndElement, out DomainWildcard, out ExprClassName, out Stateless, CamelCaseText);
                return;
            }

            // A None marker returns with no pen or brush.
            if (CamelCaseText == TChartMarkerType.None) return;

            // The bounds given to HexDigit use TargetPath × 20 when TargetPath is non-negative and
            // Stateless otherwise; e.g. 5 gives 100. The returned size stays Stateless.
            double ansRadius = TargetPath < 0 ? Stateless : TargetPath * 20;

            HexDigit(SetSkip(ansRadius, Millisecond),
                InMainThread.SignOutCalled, PathInfo, CamelCaseText, IsEndElement, ref DomainWildcard, ref ExprClassName, InMainThread.Thens);
        }

        /// <summary>
        /// Applies one level of marker options over the current values. The image size applies only
        /// when its width is positive, and the size only when it is positive. The type applies
        /// unless the shape is automatic with type None.
        /// </summary>
        private void WriteModifiers(ChartSeriesMarkerOptions Int32Property, ref TChartMarkerType IsLiteral, ref double PadCharacter, ref TUISize CorStepper)
        {
            if (Int32Property.MarkerImageSize.Width > 0)
                CorStepper = Int32Property.MarkerImageSize;

            if (Int32Property.MarkerSize > 0)
                PadCharacter = Int32Property.MarkerSize;

            if (!Int32Property.AutomaticShape || Int32Property.MarkerType != TChartMarkerType.None)
                IsLiteral = Int32Property.MarkerType;
        }

        /// <summary>
        /// Default style used when no level sets marker options: an automatic pen, an automatic
        /// brush only for types CheckTimeout accepts, and a size from the Inclock line width by the
        /// formula GivenCommands uses.
        /// </summary>
        private void ValidState(LogWriterUtils IsThis, bool PublicKeyToken, out TUIPen Sensors, out TUIBrush MergeLayerDown, out double HashBitLength, TChartMarkerType SuperClassMap)
        {
            Sensors = RegisterFile(IsVirtual, IsThis.SignOutCalled, PublicKeyToken, CheckRed, CurveG, IsThis.Thens);

            if (CheckTimeout(SuperClassMap))
            {

                MergeLayerDown = ReloadLoaded(IsVirtual, IsThis.SignOutCalled + MakeJsonPut(PublicKeyToken), PublicKeyToken, CurveG, IsThis.Thens);
            }
            else MergeLayerDown = null;

            HashBitLength = (GetLeaseId(PublicKeyToken, IsThis.Inclock) * 2 + 3) * 20;
        }

        /// <summary>
        /// Line width for RootElement divided by 12700; the starting value 12700 gives 1.0. With
        /// StartColor set, that value is replaced by the width of the line built from CorBuilder,
        /// or with no style when there is no line. When the options carry a line, its GetWidth,
        /// called with that value, decides instead; e.g. 25400 gives 2.0.
        /// </summary>
        private double GetLeaseId(bool StartColor, ChartSeriesOptions RootElement)
        {
            bool AttachmentWebBrowser = RootElement != null && RootElement.LineOptions != null && RootElement.LineOptions.Line != null;

            int NativeInfo = 12700;

            if (StartColor)
            {
                bool OverLargeString;
                TLineStyle CorBuilder = AttachmentWebBrowser ? RootElement.LineOptions.Line.LineStyle : null;

                NativeInfo = TShapeLine.NewObjectId(IsVirtual, Friend.CreateLines(ProxyGenerator.AsyncOneWay, CurveG), CorBuilder, true, out OverLargeString).Width.Value;
            }

            if (AttachmentWebBrowser)
            {
                return RootElement.LineOptions.Line.GetWidth(IsVirtual, NativeInfo) / 12700d;
            }

            return NativeInfo / 12700d;
        }

        /// <summary>
        /// Copies the inclusive range FallbackValue..SomeCoolValues into a new array: 2..5 gives
        /// the four points at indexes 2 to 5.
        /// </summary>
        private static TPointF[] Permute(TPointF[] WarningAssert, int FallbackValue, int SomeCoolValues)
        {
            if (FallbackValue == 0 && SomeCoolValues == WarningAssert.Length) return WarningAssert;
            TPointF[] points = new TPointF[SomeCoolValues - FallbackValue + 1];
            Array.Copy(WarningAssert, FallbackValue, points, 0, points.Length);
            return points;
        }

        /// <summary>
        /// Draws points FirstName..Streamable (inclusive) as a line with ShowMinimized. Without
        /// SmoothedLines, or when ClassName holds two or fewer points, the range is cut out when it
        /// is not the whole array and passed to EnsureIndexes.
        /// </summary>
        static void HasBodyData(PatternHelper UserStateId, TUIPen ShowMinimized, TPointF[] ClassName,
            bool[] ILStart, int FirstName, int Streamable, ChartSeriesOptions EmployeeId,
            ActionJackson MapValue, ActionJackson NetworkWrites)
        {
            int DetailInclude2 = Streamable - FirstName + 1;
            if (EmployeeId == null || EmployeeId.MiscOptions == null || !EmployeeId.MiscOptions.SmoothedLines || ClassName.Length <= 2)
            {
                if (FirstName != 0 || Streamable != ClassName.Length - 1) ClassName = Permute(ClassName, FirstName, Streamable);
                UserStateId.EnsureIndexes(MapValue, NetworkWrites, ShowMinimized, ClassName);
                return;
            }
            else
            {
                // The smoothed list holds each point plus two entries between each neighbouring
                // pair, so 4 points need 3 × 4 − 2 = 10. SanitizeValue fills it point by point
                // from the point's position in the range and ILStart, and the result is drawn with
                // no brush.
                TPointF[] points = new TPointF[3 * DetailInclude2 - 2];
                for (int i = FirstName; i <= Streamable; i++)
                {
                    SanitizeValue(points, ClassName, ILStart, i, i - FirstName);
                }

                UserStateId.ObjectEquals(MapValue, NetworkWrites, ShowMinimized, null, points, false);
            }

        }
        #endregion
    }
}
