/*
 * Draws chart decorations on a ReplayStorage's Alignment4 surface: a frame rectangle, straight or
 * circular gridlines, and axis labels placed at evenly stepped positions. InSearch2 turns an axis
 * range and step into a start position, a signed slot size and an end bound. SetOwnerThread and
 * MakeRequestFor then walk that range, taking each next position from IsPathRooted, so gridlines
 * and labels share the same stepping. Gridline passes share a sorted List<double> of axis values
 * already used, which lets later passes skip duplicates. Label drawing first finds a crossing
 * position with RunTestMethod, then measures and places texts between Rebalance and AddedOverload
 * calls.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class TokenRole : AnyNode
	{
        /// <summary>
        /// Draws the border of HttpPort.SvgContentType with a pen built from the plot area's
        /// ChartFrameOptions, falling back to black. Nothing is drawn when the plot area is null,
        /// and the using block disposes the pen after the one call.
        /// </summary>
        private void TryFocusImpl(ReplayStorage HttpPort, TChartPlotArea DbAccessor)
        {
            if (DbAccessor != null)
            {
                using (TUIPen pen1 = UnscheduleJob(DbAccessor.ChartFrameOptions, Colors.Black, AcceptElement.ArgTypes))
                {
                    HttpPort.Alignment4.DrawRectangle(pen1, HttpPort.SvgContentType.Left, HttpPort.SvgContentType.Top, HttpPort.SvgContentType.Width, HttpPort.SvgContentType.Height);
                }
            }
        }

        /// <summary>
        /// Draws major and minor gridlines for one axis in three passes that share TablePrefix,
        /// which must stay sorted ascending for the binary search in SetOwnerThread. The first
        /// major pass only records major axis values. The minor pass then draws only at values not
        /// yet in the list, so a minor line is never drawn where a major one goes. The last pass
        /// clears the list and draws every major line.
        /// </summary>
        private void TestDropDups(ReplayStorage VisualLineMode, LinqAggregates TestDataPath, LinqAggregates IntProperty2, double CommandSuffix, List<double> TablePrefix, bool Encyclopedia)
        {
            // Nothing is drawn for an axis whose HttpPortJson flag is off, nor when CaretData and
            // NoBaseMembers are both set.
            if (!TestDataPath.HttpPortJson) return;
            if (TestDataPath.CaretData && TestDataPath.NoBaseMembers) return;
            if (TestDataPath.DueTime != null && TestDataPath.DueTime.MajorGridLines != null)
            {
                // Record-only pass: WMajority false means no line is drawn, and UpdateMD5 false
                // means every new major value is inserted into TablePrefix.
                using (TUIPen majorPen = ListIterations(TestDataPath.DueTime))
                {
                    if (majorPen != null)
                        SetOwnerThread(VisualLineMode, majorPen, VisualLineMode.SvgContentType, VisualLineMode.SvgContentType, TestDataPath, IntProperty2, TestDataPath.DeleteTask, CommandSuffix, TablePrefix, Encyclopedia, TestDataPath.AccessPolicy, false, false, MethodGetter.IconRect);
                }
            }

            if (TestDataPath.DueTime != null && TestDataPath.DueTime.MinorGridLines != null)
            {
                // Minor pass using the ContextMock step and TheInner units. With UpdateMD5 true, a
                // folded axis draws at every step without consulting the list; on any other axis,
                // a value already recorded by the major pass is skipped and new ones are added.
                using (TUIPen minorPen = StoreDurably(TestDataPath.DueTime))
                {
                    if (minorPen != null)
                    SetOwnerThread(VisualLineMode, minorPen, VisualLineMode.SvgContentType, VisualLineMode.SvgContentType, TestDataPath, IntProperty2, TestDataPath.ContextMock, CommandSuffix, TablePrefix, Encyclopedia, TestDataPath.TheInner, true, true, MethodGetter.IconRect);
                }
            }

			if (TestDataPath.DueTime != null && TestDataPath.DueTime.MajorGridLines != null)
			{
                using (TUIPen majorPen = ListIterations(TestDataPath.DueTime))
                {
                    if (majorPen != null)
                    {
                        // Clearing also drops the minor values, so every major position is found
                        // missing and drawn in this final pass, after the minor lines.
                        TablePrefix.Clear();
                        SetOwnerThread(VisualLineMode, majorPen, VisualLineMode.SvgContentType, VisualLineMode.SvgContentType, TestDataPath, IntProperty2, TestDataPath.DeleteTask, CommandSuffix, TablePrefix, Encyclopedia, TestDataPath.AccessPolicy, true, false, MethodGetter.IconRect);
                    }
                }
			}
        }

        /// <summary>
        /// Walks one axis from the start position given by InSearch2, stepping by AssetLinks axis
        /// units, and for each step decides whether to draw through RunAll. A step of zero or less
        /// ends the call before any drawing. So does a slot that is zero, NaN, infinite or points
        /// against the axis direction.
        /// </summary>
        private static void SetOwnerThread(ReplayStorage ReduceFunction, TUIPen PreviousLine, TUIRectangle Charset, TUIRectangle Placement, LinqAggregates DataSubtype,
                                           LinqAggregates ContentMD5, double AssetLinks, double OnceProp, List<double> AXFormats, bool MacKey, TDateUnits KeepRule,
                                           bool WMajority, bool UpdateMD5, MethodGetter FormId)
        {
            if (AssetLinks <= 0)
                return;

            double max, slot, offSet;

            int dir;
            InSearch2(Placement, DataSubtype, AssetLinks, UpdateMD5, OnceProp, out max, out dir, out slot, out offSet);

            // The sign test matters because the loop condition multiplies by dir; a slot pointing
            // the other way would move away from max and stop only at the Thrown cap.
            if (double.IsNaN(slot) || double.IsInfinity(slot) || slot == 0 || Math.Sign(slot) != Math.Sign(dir))
                return;

            double actualPosInSlot = offSet;
            int it = 0;
            // Positions are multiplied by dir so one test serves both directions. On a vertical
            // axis dir is -1 and max is -Top, so the test reads pos >= Top, with InNsSymbol added
            // to the bound.
            while (actualPosInSlot * dir <= max + InNsSymbol)
            {
                // The axis value for this step, used as the key in AXFormats; for example, step 2
                // and it = 3 give 6. When NoArgs is set, the key instead comes from
                // SqlQuery.GetCriteria with GetterMethod, KeepRule and (int)AssetLinks * it, so
                // the step is truncated to a whole number first.
                double xCheck = it * AssetLinks;
                if (DataSubtype.NoArgs)
                    xCheck = SqlQuery.GetCriteria(DataSubtype.GetterMethod, KeepRule, (int)AssetLinks * it, MacKey);

                // BinarySearch returns the index if found, or else the bitwise complement of the
                // insertion point, so inserting at ~newIndex keeps the list sorted. Example:
                // searching 6 in [0, 2, 4] returns -4, and ~(-4) = 3 appends 6 at the end.
                int newIndex = AXFormats.BinarySearch(xCheck);
                // With UpdateMD5 on a folded axis, every step is drawn and the list is neither
                // read nor updated.
                if (UpdateMD5 && DataSubtype.IsFolded)
                {
                    if (WMajority)
                        RunAll(ReduceFunction, PreviousLine, Charset, Placement, actualPosInSlot, DataSubtype, ContentMD5, FormId);
                }
                else if (newIndex < 0)
                {
                    AXFormats.Insert(~newIndex, xCheck);
                    if (WMajority) RunAll(ReduceFunction, PreviousLine, Charset, Placement, actualPosInSlot, DataSubtype, ContentMD5, FormId);
                }
                it++;

                // The Thrown cap bounds the number of steps. The next position comes from
                // IsPathRooted using the step count rather than by adding slot, so NoArgs and
                // folded axes can space steps unevenly.
                if (it > Thrown) break;
                actualPosInSlot = IsPathRooted(ref Placement, DataSubtype, AssetLinks, OnceProp, MacKey, dir, slot, offSet, it, KeepRule, UpdateMD5);
            }
        }

        /// <summary>
        /// Returns the position of step DummyDataTable along an axis, starting at UploadDate with
        /// signed slot DbBinaryType. There are three cases: a NoArgs axis with a non-empty range
        /// maps its value linearly, a folded axis with AcceptCharset set groups its steps, and any
        /// other axis uses start plus slot times step.
        /// </summary>
        private static double IsPathRooted(ref TUIRectangle RecentData, LinqAggregates ArgumentTypes, double ErrorImagePath, double NewEventStatus, bool PauseSession, int WarningsCount,
                                           double DbBinaryType, double UploadDate, int DummyDataTable, TDateUnits InsertedText, bool AcceptCharset)
        {
            if (ArgumentTypes.NoArgs && ArgumentTypes.SnippetWrite > ArgumentTypes.GetterMethod)
            {
                // Linear mapping of the step's value from GetterMethod..SnippetWrite onto the axis
                // length less both margins; the slot is not used here, only the direction
                // WarningsCount. Example: range 0..10, length 200 after margins, value 5 and
                // direction 1 give UploadDate + 100.
                double xCheck = SqlQuery.GetCriteria(ArgumentTypes.GetterMethod, InsertedText, (int)ErrorImagePath * (DummyDataTable), PauseSession);
                double posWidth = ArgumentTypes.CompiledType ? RecentData.Width : RecentData.Height;
                posWidth -= 2 * NewEventStatus;
                return UploadDate + WarningsCount * (posWidth * (xCheck - ArgumentTypes.GetterMethod) / (ArgumentTypes.SnippetWrite - ArgumentTypes.GetterMethod));
            }

            // Steps are split into groups of WindowsRuntime - 1: slidLoc is the 1-based place
            // inside a group and slicLocG2 is the group number. Example: WindowsRuntime 5 and step
            // 6 give slidLoc = 1 + 5 % 4 = 2 and slicLocG2 = trunc(5 / 4) = 1. The position is
            // then one slideTot per whole group plus the scaled in-group place, times the slot.
            if (ArgumentTypes.IsFolded & AcceptCharset)
            {
                double maxFac = ArgumentTypes.Repositories;
                double oneUnit = ArgumentTypes.Authorize(Math.Truncate(ArgumentTypes.TrueAndFalse(maxFac)));
                double maxFacMinus1 = (ArgumentTypes.WindowsRuntime - 1);
                double slidLoc = 1 + (DummyDataTable - 1) % maxFacMinus1;
                // The int is divided by a double here, so Math.Truncate is what yields the whole
                // group number.
                double slicLocG2 = Math.Truncate((DummyDataTable - 1) / maxFacMinus1);
                double slideTot = ArgumentTypes.TrueAndFalse((maxFacMinus1 + 1) * ArgumentTypes.Repositories / oneUnit);
                return UploadDate + DbBinaryType * (slicLocG2 * slideTot + ArgumentTypes.TrueAndFalse(slidLoc * ArgumentTypes.Repositories / oneUnit));
            }

            // Even spacing: start 10, slot 25 and step 3 give 85.
            return UploadDate + DbBinaryType * (DummyDataTable);
        }

        /// <summary>
        /// Sets up an axis walk over Normalize: PropertyList is the end bound, Stylesheet the
        /// direction, AppInfo the signed slot per step and AppGuid the start. A CompiledType axis
        /// runs from Left to Right with direction 1. Otherwise it runs from Bottom toward Top with
        /// direction -1, and the bound is negated to -Top so callers can compare pos * dir against
        /// it. An AppInfo of 0 tells callers to draw nothing.
        /// </summary>
        internal static void InSearch2(TUIRectangle Normalize, LinqAggregates Upsert, double UsingAliases, bool PrimaryMail, double Translator, out double PropertyList, out int Stylesheet, out double AppInfo, out double AppGuid)
        {
            double width = Upsert.CompiledType ? Normalize.Width : Normalize.Height;
            PropertyList = Upsert.CompiledType ? Normalize.Right : (-Normalize.Top);
            Stylesheet = Upsert.CompiledType ? 1 : -1;
            AppGuid = Upsert.CompiledType ? Normalize.Left : Normalize.Bottom;

            // An empty range, with HasValues equal to WrappedProxy, yields one mark in the middle.
            // For width 100 on a CompiledType axis, slot becomes 50 and start Left + 50; the slot
            // is then made 200 so the next step lies beyond Right.
            if (Upsert.HasValues == Upsert.WrappedProxy)
            {
                AppInfo = Stylesheet * width * 0.5;
                AppGuid = AppGuid + AppInfo;
                AppInfo = AppInfo * 4;
                return;
            }

            // A reversed range or a zero step gives slot 0, which both callers treat as nothing to
            // draw.
            if (Upsert.HasValues < Upsert.WrappedProxy || UsingAliases == 0)
            {
                AppInfo = 0;
                return;
            }

            double unitNoNormal = (Upsert.HasValues - Upsert.WrappedProxy);
            // With PrimaryMail on a folded axis, the slot is one unit of the range and the step is
            // ignored.
            if (PrimaryMail && Upsert.IsFolded)
            {
                AppInfo = Stylesheet * (width - 2 * Translator) / unitNoNormal;
                return;
            }

            // The slot is the step times the share of one unit in the usable length. Example:
            // width 400, Translator 0, range 0..100 and step 20 give 80.
            AppInfo = Stylesheet * UsingAliases * (width - 2 * Translator) / unitNoNormal;
            double minWidth = width * Stylesheet;
            // Both sides are multiplied by the direction, so this compares magnitudes. A slot
            // smaller than width / 10000 is raised to that, keeping its sign, which keeps one axis
            // to roughly 10000 steps.
            if (AppInfo * Stylesheet < minWidth / 10000 * Stylesheet) //Just in case the axis is too big.
                AppInfo = minWidth / 10000;

        }

        /// <summary>
        /// Draws one gridline at BlockStack inside HasSet, choosing the shape from the axis. On a
        /// CaretData axis it draws radial shapes around the centre of HasSet. Otherwise it draws a
        /// straight line across HasSet through OnTimerElapsed: vertical for a CompiledType axis,
        /// horizontal for any other. On CaretData axes, FormId values not tested below draw
        /// nothing.
        /// </summary>
        private static void RunAll(ReplayStorage NavigateUri, TUIPen OptionName, TUIRectangle CursorID, TUIRectangle HasSet, double BlockStack, LinqAggregates NullableDouble,
                                   LinqAggregates ProcessName, MethodGetter PreviousUrl)
        {
            if (NullableDouble.CompiledType)
            {
                if (NullableDouble.CaretData)
                {
                    if (PreviousUrl == MethodGetter.STRUCT)
                    {
                        // One spoke per whole value from GetterMethod to SnippetWrite inclusive;
                        // for example, 1..8 gives 8 spokes.
                        int numSteps = (int)NullableDouble.SnippetWrite - (int)NullableDouble.GetterMethod + 1; ;
                        TestGeoNear(NavigateUri, OptionName, HasSet, numSteps);
                        return;
                    }
                }
                else
                {
                    NavigateUri.OnTimerElapsed(NullableDouble, ProcessName, OptionName, BlockStack, HasSet.Top, BlockStack, HasSet.Bottom);
                    return;
                }
            }
            else
            {
                if (NullableDouble.CaretData)
                {
                    switch (PreviousUrl)
                    {
                        case MethodGetter.IconRect:
                            // The count of sides or segments comes from the other axis,
                            // ProcessName, not this one. Callers in this document pass IconRect,
                            // which draws a closed ring; default(MethodGetter) draws separate
                            // segments instead.
                            int numSteps2 = (int)ProcessName.SnippetWrite - (int)ProcessName.GetterMethod + 1;
                            FindAllValues(NavigateUri, numSteps2, NullableDouble.OrigSize, OptionName, HasSet, BlockStack);
                            return;
                        case default(MethodGetter):
                            int numSteps = (int)ProcessName.SnippetWrite - (int)ProcessName.GetterMethod + 1;
                            UnwrapPackage(NavigateUri, numSteps, NullableDouble.OrigSize, OptionName, CursorID, HasSet, BlockStack);
                            return;

                    }
                }
                else
                {
                    NavigateUri.OnTimerElapsed(NullableDouble, ProcessName, OptionName, HasSet.Left, BlockStack, HasSet.Right, BlockStack);
                }
            }
        }

        /// <summary>
        /// Draws Thumbsup spokes from the centre of LessSource. Each spoke ends at InPlaceMulAdd of
        /// the centre, the sine and cosine of its angle, and the point on Top straight above the
        /// centre. The angles step through a full circle in equal negative parts; for example, 4
        /// spokes use 0, -π/2, -π and -3π/2. A count of zero or less draws nothing.
        /// </summary>
        private static void TestGeoNear(ReplayStorage Entries, TUIPen NeedDuration, TUIRectangle LessSource, int Thumbsup)
        {
            TPointF center = new TPointF((LessSource.Left + LessSource.Right) / 2, (LessSource.Top + LessSource.Bottom) / 2);
            for (int i = 0; i < Thumbsup; i++)
            {
                double angle = -((double)i / (double)Thumbsup) * 2 * Math.PI;
                double cosAngle = Math.Cos(angle);
                double sinAngle = Math.Sin(angle);

                TPointF from = new TPointF(center.X, LessSource.Top);
                TPointF to = InPlaceMulAdd(center, sinAngle, cosAngle, from);
                Entries.OnTimerElapsed(null, null, NeedDuration, center.X, center.Y, to.X, to.Y);
            }
        }

        /// <summary>
        /// Draws a closed polygon of Postal corners around the centre of Targets. Each corner uses
        /// the same angle steps as TestGeoNear, applied to a point on the vertical through the
        /// centre.
        /// </summary>
        private static void FindAllValues(ReplayStorage EventEntryHTML, int Postal, bool EndKey, TUIPen IsUnrealized, TUIRectangle Targets, double TestRegister)
        {
            TPointF center = new TPointF((Targets.Left + Targets.Right) / 2, (Targets.Top + Targets.Bottom) / 2);
            // The reference point's height depends on how far TestRegister lies from the top edge
            // (EndKey) or the bottom edge, halved. Example: Top 0, Bottom 200, TestRegister 50 and
            // EndKey true give textY = 100 + (0 - 50) / 2 = 75.
            double textY = EndKey ? center.Y + (Targets.Top - TestRegister) / 2 : center.Y + (TestRegister - Targets.Bottom) / 2;
            TPointF topleft = new TPointF(center.X, textY);
            TPointF[] line = new TPointF[Postal + 1];
            for (int i = 0; i < Postal; i++)
            {
                double angle = -((double)i / (double)Postal) * 2 * Math.PI;
                double cosAngle = Math.Cos(angle);
                double sinAngle = Math.Sin(angle);
                line[i] = InPlaceMulAdd(center, sinAngle, cosAngle, topleft);
            }
            // The extra last point repeats the first, so DrawLines closes the shape.
            line[line.Length - 1] = line[0];
            EventEntryHTML.Alignment4.DrawLines(IsUnrealized, line);
        }

        /// <summary>
        /// Works like FindAllValues, but draws a separate segment for each angle step. Both ends of
        /// a horizontal segment, spanning TestProperty1's width at height textY, go through
        /// InPlaceMulAdd with the same angle. The result is OrderType separate segments around the
        /// centre of SourceFiles rather than one joined polygon.
        /// </summary>
        private static void UnwrapPackage(ReplayStorage DataSubtypeId, int OrderType, bool Substring, TUIPen IsFlaged, TUIRectangle SourceFiles, TUIRectangle TestProperty1, double ServicePoint)
        {
            TPointF center = new TPointF((SourceFiles.Left + SourceFiles.Right) / 2, (SourceFiles.Top + SourceFiles.Bottom) / 2);
            double textY = Substring ? center.Y + (SourceFiles.Top - ServicePoint) / 2 : center.Y + (ServicePoint - SourceFiles.Bottom) / 2;
            TPointF topleft = new TPointF(TestProperty1.Left, textY);
            TPointF topright = new TPointF(topleft.X + TestProperty1.Width, topleft.Y);
            for (int i = 0; i < OrderType; i++)
            {
                double angle = -((double)i / (double)OrderType) * 2 * Math.PI;
                double cosAngle = Math.Cos(angle);
                double sinAngle = Math.Sin(angle);
                TPointF from = InPlaceMulAdd(center, sinAngle, cosAngle, topleft);
                TPointF to = InPlaceMulAdd(center, sinAngle, cosAngle, topright);
                DataSubtypeId.Alignment4.DrawLine(IsFlaged, from.X, from.Y, to.X, to.Y);
            }
        }


        /// <summary>
        /// Picks the background brush for one axis's labels. It returns null when the axis has no
        /// StrictMode or its background is not opaque. It returns a fill from LabelFill through
        /// MINMAXINFO.BarDock when one is set, and otherwise a brush from the plot area's frame
        /// options with an empty colour. The caller holds the result in a using block, which
        /// accepts null.
        /// </summary>
        private TUIBrush ReadAll(TUIRectangle IsFinal, TChartPlotArea SpaRoom15, LinqAggregates CacheFilename)
        {
            if (CacheFilename.StrictMode == null || CacheFilename.StrictMode.BackgroundMode != TBackgroundMode.Opaque)
                return null;

            if (CacheFilename.StrictMode != null && CacheFilename.StrictMode.LabelFill != null)
            {
                return MINMAXINFO.BarDock(IsFinal, QueryProtocol, ThisCall, CacheFilename.StrictMode.LabelFill.GetFill(ThisCall), BeforeRequest, null);
            }

            return AnyNumber(QueryProtocol, ThisCall, IsFinal, SpaRoom15.ChartFrameOptions, TUIColor.Empty, AcceptElement.Arity);
        }

		/// <summary>
		/// Runs the label pass twice with the axis arrays swapped: first each TriggerKey axis with
		/// the VimData axis at the same index as its partner, then the reverse. Both arrays are
		/// indexed together in each call, so they need equal lengths.
		/// </summary>
		private void Cascade( ReplayStorage RunningVersion, TUIRectangle Counter8, TUIRectangle AFloat, UshortParser JsonConvert, LinqAggregates[] VimData, LinqAggregates[] TriggerKey,
            TChartPlotArea DelaySign, bool EnumProperty, bool BaseDeleteTask)
        {
            FromInt32(RunningVersion, Counter8, AFloat, JsonConvert, DelaySign, TriggerKey, VimData, EnumProperty, BaseDeleteTask);
            FromInt32( RunningVersion, Counter8, AFloat, JsonConvert, DelaySign, VimData, TriggerKey, EnumProperty, BaseDeleteTask);
        }

#region Private Methods

        /// <summary>
        /// Finds where the axis AskForDetail crosses the other axis, InMainThread, inside
        /// Recipients, and returns that coordinate: a y for a CompiledType axis, an x otherwise.
        /// CrossStreet receives the side flag before TestOkFalse runs, NamespaceUri the flag after
        /// any label position override, and TheGuid2 the label anchor from TestOkFalse.
        /// </summary>
        private static double RunTestMethod(TUIRectangle Recipients, LinqAggregates AskForDetail, LinqAggregates InMainThread, out bool NamespaceUri, out bool CrossStreet, out double TheGuid2)
        {
            NamespaceUri = true;

            // When the other axis has Reserved3 set and is not CaretData, the crossing is fixed at
            // Top or Right and the flag starts false.
            if (InMainThread.Reserved3 && !InMainThread.CaretData)
            {
                NamespaceUri = false;
                double val = AskForDetail.CompiledType ? Recipients.Top : Recipients.Right;
                CrossStreet = NamespaceUri;
                TheGuid2 = TestOkFalse(Recipients, AskForDetail, val, ref NamespaceUri);
                return val;
            }

            double o = InMainThread.WrappedProxy;
            // When VerMajor is set and Sentiment holds, the crossing moves back half a category.
            if (InMainThread.VerMajor != null && Sentiment(InMainThread))
            {
                o -= 0.5; //half a category
            }
            // Fraction of the way along the other axis's range; a zero-length range or a CaretData
            // axis gives 0. Example: range 0..100 crossing at RoleName 25 gives 0.25.
            double ratio = InMainThread.SnippetWrite == InMainThread.GetterMethod || InMainThread.CaretData ? 0 : (InMainThread.RoleName - o) / (InMainThread.HasValues - InMainThread.WrappedProxy);

            double pos = AskForDetail.CompiledType ? Recipients.Top : Recipients.Left;
            // Maps the fraction into the rectangle, measured up from Bottom for a CompiledType
            // axis and right from Left otherwise, with NewPos as the margin. Example: Top 0,
            // Bottom 300, NewPos 0 and ratio 0.25 give 300 - 75 = 225.
            double target = AskForDetail.CompiledType ? Recipients.Bottom - (Recipients.Height - InMainThread.NewPos * 2) * ratio + InMainThread.NewPos : Recipients.Left + (Recipients.Width - InMainThread.NewPos * 2) * ratio - InMainThread.NewPos;
            // A CaretData axis always crosses at the centre of the rectangle.
            if (AskForDetail.CaretData)
            {
                if (AskForDetail.CompiledType)
                    target = (Recipients.Top + Recipients.Bottom) / 2;
                else
                    target = (Recipients.Left + Recipients.Right) / 2;
            }

            // The crossing is kept at or after Top or Left; no upper bound is applied.
            if (target < pos)
                target = pos;

            CrossStreet = NamespaceUri;
            TheGuid2 = TestOkFalse(Recipients, AskForDetail, target, ref NamespaceUri);
            return target;
        }

        /// <summary>
        /// Returns the label anchor for the axis FileFound. LowEnd pins it to Bottom (CompiledType)
        /// or Left and sets Concierge true; HighEnd pins it to Top or Right and sets it false. Any
        /// other LabelPosition, a missing StrictMode or a CaretData axis returns InterfaceName and
        /// leaves Concierge unchanged.
        /// </summary>
        private static double TestOkFalse(TUIRectangle IncludeOutput, LinqAggregates FileFound, double InterfaceName, ref bool Concierge)
        {
            if (FileFound.StrictMode != null && !FileFound.CaretData)
            {
                switch (FileFound.StrictMode.LabelPosition)
                {
                    case TAxisLabelPosition.LowEnd:
                        Concierge = true;
                        if(!FileFound.CompiledType)
                            return IncludeOutput.Left;
                        return IncludeOutput.Bottom;
                    case TAxisLabelPosition.HighEnd:
                        Concierge = false;
                        if (!FileFound.CompiledType)
                            return IncludeOutput.Right;
                        return IncludeOutput.Top;
                }
            }

            return InterfaceName;
        }

        /// <summary>
        /// Draws the labels of each axis in SensorDataType, pairing it with the ListType axis at
        /// the same index. The brush from ReadAll is disposed after each axis, and the last
        /// AfterInstall argument is false on every call here.
        /// </summary>
        private void FromInt32(ReplayStorage InvalidDSig, TUIRectangle NotRequired, TUIRectangle ParentNode, UshortParser VimBuffer, TChartPlotArea PipelineHooks, LinqAggregates[] SensorDataType,
                               LinqAggregates[] ListType, bool Issuer, bool Schedules)
        {
            for (int i = 0; i < SensorDataType.Length; i++)
            {
                using (TUIBrush brush = ReadAll(ParentNode, PipelineHooks, SensorDataType[i]))
                {
                    AfterInstall(InvalidDSig, NotRequired, ParentNode, VimBuffer, SensorDataType[i], ListType[i], brush, Issuer, Schedules, false);
                }
            }
        }

        /// <summary>
        /// Draws one axis. It skips axes with HttpPortJson off or whose crossing position is NaN or
        /// infinite, and measures the font once. It may draw the axis parts through WrapComment and
        /// DiscoverAsync, then draws labels through MakeRequestFor only when IndexValue is set.
        /// </summary>
        private void AfterInstall(ReplayStorage AllFolders, TUIRectangle WorkersHandler, TUIRectangle ParentContext, UshortParser ContextInfo, LinqAggregates AsBsonDateTime,
                                  LinqAggregates FieldDirection, TUIBrush Poweroutput, bool IndexValue, bool FakeEvents, bool Geolocation)
        {
            if (!AsBsonDateTime.HttpPortJson) return;

            double target;
            bool positive;
            bool negative;

            // positive receives the side flag after TestOkFalse, negative the flag before it, and
            // target the label anchor.
            double pos = RunTestMethod(ParentContext, AsBsonDateTime, FieldDirection, out positive, out negative, out target);
            if (double.IsNaN(pos) || double.IsInfinity(pos))
                return;

            TUIFont labelFont = ContextInfo.TestTwoInts(AsBsonDateTime.CbProlog.Font, BeforeRequest);

            TUITextDecoration textDecoration = ExcelFont.ConvertTextDecoration(AsBsonDateTime.CbProlog.Font);
            // Measuring the TTextAndUnicodeInfo.M sample gives the line height used both by
            // DiscoverAsync and for the label layout.
            TUISize labelSize = AllFolders.IsCorEval(TTextAndUnicodeInfo.M, labelFont, null);

            if (!AsBsonDateTime.MaxToken && FakeEvents)
            {
                WrapComment(AllFolders, ParentContext, AsBsonDateTime, FieldDirection, pos);
                DiscoverAsync(AllFolders, ParentContext, AsBsonDateTime, FieldDirection, pos, labelSize.Height, negative, AsBsonDateTime.NewPos,
                    ThisCall.OptionsDates1904);
            }

            // The label step is DeleteTask, forced to 1 for a NoBaseMembers axis that is not
            // NoArgs; a step of 0 means no labels.
            double maxGap = AsBsonDateTime.DeleteTask;
            if (AsBsonDateTime.NoBaseMembers && !AsBsonDateTime.NoArgs)
                maxGap = 1;
            if (maxGap == 0)
                return;

            if (IndexValue)
            {
                // target is passed twice, as both MaxColor and IsSerializable.
                MakeRequestFor(AllFolders, WorkersHandler, ParentContext, ContextInfo, AsBsonDateTime, FieldDirection, Poweroutput, maxGap, target, target, positive, labelFont, textDecoration, labelSize, Geolocation);
            }
        }

        /// <summary>
        /// Lays out and draws the labels of one axis, walking positions with InSearch2 and
        /// IsPathRooted just as the gridlines do. Each step goes to OnSourceEvent, which keeps
        /// first, last and axColor across steps by ref. All drawing happens between Rebalance and
        /// AddedOverload, and the finally block runs AddedOverload after an early return or an
        /// exception.
        /// </summary>
        private void MakeRequestFor(ReplayStorage SpaRoom5, TUIRectangle EndCharacters, TUIRectangle LongPrimitive, UshortParser GivenName, LinqAggregates RequestHeaders,
                                    LinqAggregates Values2, TUIBrush IsExecuting, double TypeFormat, double MaxColor, double IsSerializable, bool Relation, TUIFont ValueOne,
                                    TUITextDecoration IsReference, TUISize MaxStackSize, bool LastEvent)
        {
            string first = "";
            string last = "";
            TUIColor axColor = TUIColor.Empty;
            // True when exactly one of Relation and Values2.Defaults is set.
            bool copyAndLabels = Relation ^ Values2.Defaults;

            double max;
            double posSlot;
            double unitSlot;
            int dir;
            InSearch2(LongPrimitive, RequestHeaders, TypeFormat, false, RequestHeaders.NewPos, out max, out dir, out unitSlot, out posSlot);

            // A CaretData axis that is not CompiledType starts at the vertical centre of the
            // rectangle and uses half slots.
            if(RequestHeaders.CaretData && !RequestHeaders.CompiledType)
            {
                posSlot = (LongPrimitive.Top + LongPrimitive.Bottom)*0.5;
                unitSlot*=0.5;
            }
            if (double.IsNaN(unitSlot) || double.IsInfinity(unitSlot) || unitSlot == 0 || Math.Sign(unitSlot) != Math.Sign(dir))
                return;


            // When the range is non-empty and the axis is NoArgs, or VerMajor is set and Sentiment
            // holds, labels are shifted by the NewPos margin in the axis direction.
            double labelOffset = 0;
            if (RequestHeaders.SnippetWrite > RequestHeaders.GetterMethod)
            {
                if (RequestHeaders.NoArgs)
                    labelOffset = RequestHeaders.NewPos * dir;
                else if (RequestHeaders.VerMajor != null && Sentiment(RequestHeaders))
                    labelOffset = RequestHeaders.NewPos * dir;
            }

            double defCyclic = CreateComment(RequestHeaders, TypeFormat, ValueOne, unitSlot);

            double actualPosInSlot = posSlot + labelOffset;

            RequestFixture[,] lab;
            bool labelHasCyclic = ModeEncoding(RequestHeaders, TypeFormat, posSlot, unitSlot, MaxStackSize, defCyclic, out lab);

            // Mirror of the first label position about posSlot, used as the previous position for
            // the first step. Example: posSlot 100 and offset 10 give a first position of 110 and
            // a previous one of 90.
            double prevposto2 = 2 * posSlot - actualPosInSlot;

            SpaRoom5.Rebalance();
            try
            {
                int it = 0;
                while (actualPosInSlot * dir <= max + InNsSymbol)
                {
                    // The next position is computed before drawing so the current label's width
                    // can be limited to the gap to it. Using index it + 1 from start posSlot +
                    // labelOffset keeps the walk aligned with the first label.
                    double nextposition = IsPathRooted(ref LongPrimitive, RequestHeaders, TypeFormat, RequestHeaders.NewPos, ThisCall.OptionsDates1904, dir,
                                                       unitSlot, posSlot + labelOffset, it + 1, RequestHeaders.AccessPolicy, false);

					// Snapshot of ThrowError. If OnSourceEvent changes it, the call returns at
					// once and AddKeyword is skipped, though AddedOverload still runs.
					double e0Scale = RequestHeaders.ThrowError;
                    // Labels are read from the last column of WorkWrite, or column 0 without it;
                    // the index is -1 when ModeEncoding reported no cyclic labels.
                    int labelIndex = (RequestHeaders.WorkWrite == null)? 0: RequestHeaders.WorkWrite.GetLength(1) - 1;
                    if (!labelHasCyclic) labelIndex = -1;

                    // A CaretData CompiledType axis gives each label a fixed width of Width / 2.5;
                    // otherwise the width is the gap to the next position.
                    double maxWidth = (RequestHeaders.CaretData && RequestHeaders.CompiledType)? LongPrimitive.Width/2.5 : nextposition - actualPosInSlot;

                    OnSourceEvent(SpaRoom5, GivenName, EndCharacters, LongPrimitive, RequestHeaders, Values2, IsExecuting, MaxColor, Relation, ValueOne, IsReference,
                        MaxStackSize, actualPosInSlot, it, labelIndex, TypeFormat, unitSlot, maxWidth, ref first, ref last, ref axColor, LastEvent, defCyclic);

                    if (RequestHeaders.ThrowError != e0Scale)
                        return;

                    if (labelHasCyclic)
                        FieldAttr(RequestHeaders, labelIndex, it, lab, prevposto2, actualPosInSlot);

                    it++;
                    prevposto2 = actualPosInSlot;
                    actualPosInSlot = nextposition;

                    // The Thrown cap bounds the number of labels.
                    if (it > Thrown) break;
                }
                // After the walk, AddKeyword processes the collected lab matrix.
                AddKeyword(LongPrimitive, IsSerializable, Relation, copyAndLabels, RequestHeaders,
                          Values2, SpaRoom5, lab, GivenName, EndCharacters, MaxStackSize, ValueOne, IsExecuting, IsReference);
            }
            finally
            {
                SpaRoom5.AddedOverload();
            }
        }

        /// <summary>
        /// Skips rows that have no text. Starting at Translations, it advances past each row whose
        /// BodyOnly columns all give empty text and returns how many rows it skipped. Translations
        /// is left on the first row with text, or on Mapped. Example: rows 3 and 4 empty and row 5
        /// with text give 2, with Translations at 5. With BodyOnly 0, every row counts as empty.
        /// </summary>
        private int ObjectEquals(LinqAggregates UpdateObject, double SafePaths, int BodyOnly, int Mapped, ref int Translations)
        {
            int cur = 0;
            while (Translations < Mapped)
            {
                for (int el = 0; el < BodyOnly; el++)
                {
                    if (!string.IsNullOrEmpty(SiteResource(UpdateObject, SafePaths, Translations, el)))
                        return cur;
                }
                Translations++;
                cur++;
            }
            return cur;
        }

        /// <summary>
        /// Returns 0 when the axis has no VerMajor or has a LabelFrequency above 0. Otherwise it
        /// walks each row with text, from GetterMethod to SnippetWrite or over the WorkWrite rows.
        /// For each row it finds how far the widest text exceeds the room given by the empty rows
        /// on both sides, keeping the largest excess and the tallest text.
        /// </summary>
        private double CreateComment(LinqAggregates ParseUseMaster, double SendFailureIn, TUIFont SupportsMeta, double SelectedNodes)
        {
            double maxHeight = 0;
            double depth = 0;

            if (ParseUseMaster.VerMajor == null || ParseUseMaster.VerMajor.LabelFrequency > 0)
                return 0;

            int labElem = 1;
            int iStart = (int)ParseUseMaster.GetterMethod;
            int iEnd = (int)ParseUseMaster.SnippetWrite;
            if (ParseUseMaster.WorkWrite != null)
            {
                labElem = ParseUseMaster.WorkWrite.GetLength(1);
                iStart = 0;
                iEnd = ParseUseMaster.WorkWrite.GetLength(0);
            }

            int j = iStart;
            // Leading empty rows are skipped first, and their count becomes the empty space before
            // the first row with text.
            int labRep = ObjectEquals(ParseUseMaster, SendFailureIn, labElem, iEnd, ref j);
            while (j < iEnd)
            {
                int preLabRep = labRep;
                double height;
                double maxWidth;
                // height receives the widest text width and maxWidth the tallest text height.
                OtherOperators(ParseUseMaster, SendFailureIn, SupportsMeta, labElem, j, out height, out maxWidth);
                j++;
                labRep = ObjectEquals(ParseUseMaster, SendFailureIn, labElem, iEnd, ref j);
                // Excess of this row's text over the slots of the empty rows before and after it.
                // Example: text width 120, one empty row on each side and slot 40 give 120 - 80 =
                // 40.
                double missingWidth = height - ((preLabRep + labRep) * SelectedNodes);

                if (missingWidth > maxHeight)
                    maxHeight = missingWidth;

                if (maxWidth > depth)
                    depth = maxWidth;
            }

            bool doneM;
            bool defM;
            double defMontage =  QualifiedType.EnterReadLock(GetReader(ParseUseMaster, out doneM), out defM, false);
            // Unless the EnterReadLock result is done, zero and without its flag, the excess is
            // capped by the tallest text.
            if (!doneM || defMontage != 0 || defM)
            {
                return Math.Min(depth, maxHeight);
            }

            return maxHeight;
        }

        /// <summary>
        /// Measures every column of row TokenValidator, returning the widest width in EventMinute
        /// and the tallest height in StopOnEof; both stay 0 when FirstSegment is 0.
        /// </summary>
        private void OtherOperators(LinqAggregates RotatorParent, double FooValueBar, TUIFont Packages, int FirstSegment, int TokenValidator,
                                    out double EventMinute, out double StopOnEof)
        {
            EventMinute = 0;
            StopOnEof = 0;

            for (int el = 0; el < FirstSegment; el++)
            {
                string cellText = SiteResource(RotatorParent, FooValueBar, TokenValidator, el);
                TUISize cellSize = TestNotEmpty(Packages, cellText);
                if (cellSize.Width > EventMinute)
                    EventMinute = cellSize.Width;
                if (cellSize.Height > StopOnEof)
                    StopOnEof = cellSize.Height;
            }
        }

        /// <summary>
        /// Text of one label cell from RunQasm, called with " " as its fourth argument; the colour
        /// it returns is dropped.
        /// </summary>
        private string SiteResource(LinqAggregates OtherMethods, double ToolItem, int TextConvert, int AllHidden)
        {
            TUIColor labFontColor;
            string text;
            RunQasm(OtherMethods, TextConvert, AllHidden, " ", ToolItem, out labFontColor, out text);
            return text;
        }

        /// <summary>
        /// Splits the text on whitespace and measures each word alone, returning the size of the
        /// widest word, which is the width needed if each word sat on its own line. A null or empty
        /// text gives a zero size.
        /// </summary>
        private TUISize TestNotEmpty(TUIFont AssistantLogo, string DateTimeValue)
        {
            TUISize r = new TUISize();
            if (string.IsNullOrEmpty(DateTimeValue))
                return r;

            string[] lines = DateTimeValue.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            foreach (string ln in lines)
            {
                TUISize ss = QueryProtocol.MeasureString(new TTextAndUnicodeInfo(ln.Trim(), TFlxReadingOrder.Context), AssistantLogo, null);
                // The whole size of the widest word is kept, so the height returned is that word's
                // height, not the tallest word's.
                if (ss.Width > r.Width)
                    r = ss;
            }
            return r;
        }

	        /// <summary>
	        /// Does nothing when ModeEncoding produced no lab matrix; otherwise it passes the same
	        /// matrix to five steps, run in the order below.
	        /// </summary>
	        private void AddKeyword(TUIRectangle Value4, double RoomType, bool OnSerializing, bool SASToken, LinqAggregates ResponseNonce,
	            LinqAggregates INCREASING, ReplayStorage DefaultCharset, RequestFixture[,] ResultPaths, UshortParser TypeRequested, TUIRectangle IsDeclared,
	            TUISize PressAnyKey, TUIFont Insertions, TUIBrush RunCommandFunc, TUITextDecoration CustomType)
	        {
            if (ResultPaths == null)
                return;

            Process32First(Value4, OnSerializing, SASToken, ResponseNonce, INCREASING, DefaultCharset, ResultPaths, TypeRequested, IsDeclared, PressAnyKey, Insertions);
            EndOfWord5(SASToken, ResponseNonce.CompiledType, ResultPaths, Insertions, PressAnyKey);
	        GetReply(ResponseNonce, IsDeclared, DefaultCharset, ResultPaths, RunCommandFunc);
            VisitGetItem(Insertions, CustomType, IsDeclared, TypeRequested, DefaultCharset, ResultPaths, ResponseNonce.CompiledType);
	        IntroCard(Value4, SASToken, ResponseNonce, INCREASING, DefaultCharset, ResultPaths, RoomType);
	     
	    }
#endregion
    }
}
