/*
 * Computes the rectangle left for a chart's plot area, and also holds small helpers for chart
 * categories and for background and frame drawing. The main path starts at ForOverArray. In
 * automatic layout it carves the title, the legend and the axis titles out of the chart rectangle,
 * each cut made by TestMapGuid on one side. In manual layout it places the rectangle from the
 * stored relative position. Both paths then shrink the rectangle by the space the axis labels
 * need, measured by Delete6 and LoadModuleFile through NoRetry and DynamicLoader objects on
 * GlobalAlias. Pie and radar charts are then squared, and in automatic layout pie charts get a
 * further inset.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Render
{
    internal partial class ClassOverrides : LoggedEndpoint
    {
    /// <summary>
    /// Returns the plot area rectangle. ArrayOperations is the chart rectangle, and FindOffsets is
    /// the other frame a manual position may be measured in. AddToList is passed by reference down
    /// to SaveAs. A null TextIndex counts as automatic layout.
    /// </summary>
    private TUIRectangle ForOverArray(BigDecimalOps ModuleSecurityLog, TChartPlotArea TextIndex, TChartAxis[] ItemXref, NLogger[] MessagesWithHints, NLogger[] MessageHintAppendixUri, ref TUIRectangle ArrayOperations, GotoDefault Legend, GradientType GlcssColor, TDataLabel MemUsed, ref object[][] AddToList, EventType MigratedInfo, TChartOptions[] JobsTagName, TDataLabel LogMobile, TFlxChartFont MessageIdValue, TFlxChartFont NPoints, TUIRectangle FindOffsets)
		{
			TUIRectangle Rect;
			TUIRectangle PlotRect;

			// Stays empty in manual layout. In automatic layout it records the rectangle after
			// title and legend, which AsCompleted and TestMaxLocal compare against to tell which
			// sides were not cut afterwards.
			TUIRectangle Offset = TUIRectangle.Empty;

			bool AutomaticPosition = TextIndex == null || TextIndex.Position.IsAutomatic;

			if (AutomaticPosition)
			{
				// Each step subtracts from the rectangle the previous step returned, so the title
				// comes off before the legend.
				Rect = AddHwndHook(ArrayOperations, MemUsed, MigratedInfo);
				Rect = EndOfWord6(Rect, MigratedInfo, Legend);

				Offset = Rect;
				// Axis titles are cut next, with FindOffsets passed down as the reference
				// rectangle for measuring them.
				Rect = ReplyUpdated(ArrayOperations, Rect, FindOffsets, GlcssColor, MessagesWithHints, MessageHintAppendixUri, MigratedInfo, NPoints);
				// In automatic layout the label pass bounds the axes by the rectangle left after
				// the titles.
				PlotRect = Rect;
			}
			else
			{
				// RectangleStartsAtZero selects the chart rectangle rather than FindOffsets as the
				// frame the relative rectangle is measured in.
				TUIRectangle Parent = TextIndex.Position.RectangleStartsAtZero? ArrayOperations : FindOffsets;

				TChartRelativeRectangle r = TextIndex.Position.Rectangle;

				// In Factor mode X2 is already the width fraction. Otherwise it is mapped by
				// 2*X2-1 and clamped at zero. So X2 = 0.6 gives 0.6 in Factor mode and 0.2
				// otherwise, and any X2 below 0.5 gives 0 outside Factor mode.
				double width = r.WidthMode == TChartLayoutMode.Factor? r.X2 : r.X2 * 2 - 1;
				if (width < 0) width = 0;
				double height = r.HeightMode == TChartLayoutMode.Factor? r.Y2 : r.Y2 * 2 - 1;
				if (height < 0) height = 0;

				// The starting point centres a box of that size in Parent: with width 0.2 the left
				// edge is Parent.Left + 0.4*Parent.Width.
				TPointF Position = new TPointF(Parent.Left + Parent.Width * (1 - width) / 2, Parent.Top + Parent.Height * (1 - height) / 2);
				Rect = r.CalcRect(Position, Parent);
				// Clipping keeps the manual rectangle inside the chart rectangle even when the
				// stored position runs past it.
				Rect = FindApp(Rect, ArrayOperations);

				// An Outer layout target includes the axis labels, so the label space is computed
				// inside it before the shared pass below.
				if (TextIndex.Position.LayoutTarget == TChartLayoutTarget.Outer)
					Rect = AsCompleted(ModuleSecurityLog, ItemXref, MessagesWithHints, MessageHintAppendixUri, GlcssColor, ref AddToList, MigratedInfo, /*plotRect*/Rect, /*axisBoundsRect*/Rect, TUIRectangle.Empty, false, Rect);

				// With a manual position the axis bounds come from the whole chart rectangle, and
				// Offset stays empty.
				PlotRect = ArrayOperations;
			}

			//add autoLabels and other things.
			Rect = AsCompleted(ModuleSecurityLog, ItemXref, MessagesWithHints, MessageHintAppendixUri, GlcssColor, ref AddToList, MigratedInfo, /*plotRect*/PlotRect, /*axisBoundsRect*/Rect, Offset, true, FindOffsets);

			// Only automatic layout pads the sides that nothing has moved since the title and
			// legend were cut.
			if (AutomaticPosition)
				Rect = TestMaxLocal(Offset, Rect, MigratedInfo.EndOffset);

			// Pie and radar charts need a square area, so the rectangle is squared here, before
			// the pie inset.
			Rect = AddToNamespace(JobsTagName, Rect.X, Rect.Y, Rect.Right, Rect.Bottom);

			// The inset runs after squaring because CheckObject takes the width as the side of its
			// square.
			if (AutomaticPosition)
				Rect = NamedArgs(JobsTagName, LogMobile, Rect);

			return Rect;
		}
        /// <summary>
        /// Returns FSyncTrue unchanged when it lies wholly inside Predecessor. Otherwise each edge
        /// is pulled in to Predecessor's edge, so Left -10 and Right 50 inside 0..40 give 0..40.
        /// </summary>
        private TUIRectangle FindApp(TUIRectangle FSyncTrue, TUIRectangle Predecessor)
        {
            if (FSyncTrue.Left >= Predecessor.Left && FSyncTrue.Right <= Predecessor.Right && FSyncTrue.Top >= Predecessor.Top && FSyncTrue.Bottom <= Predecessor.Bottom) return FSyncTrue;

            return TUIRectangle.FromLTRB(Math.Max(FSyncTrue.Left, Predecessor.Left), Math.Max(FSyncTrue.Top, Predecessor.Top), Math.Min(FSyncTrue.Right, Predecessor.Right), Math.Min(FSyncTrue.Bottom, Predecessor.Bottom));
        }
    /// <summary>
    /// Moves each edge of FindBlock inward to the matching edge of the label bounds from
    /// SpreadSregToAX, widened by TargetFolder, but only where that is inward. When IndexSearch is
    /// true an extra margin is added on each moved side. Without both NLogger arrays FindBlock is
    /// returned as is.
    /// </summary>
    private TUIRectangle AsCompleted(BigDecimalOps Layoutlevel, TChartAxis[] PluginMessages, NLogger[] DependenciesProjectContents, NLogger[] UpdateServers, GradientType MemberReads, ref object[][] AskingTimer, EventType MinBacktrace, TUIRectangle DecimalName, TUIRectangle FindBlock, TUIRectangle PrimaryOutputTMAX, bool IndexSearch, TUIRectangle CoordinatesName)
		{
			TUIRectangle Ret = FindBlock;
			if (DependenciesProjectContents != null && UpdateServers != null)
			{
				TUIRectangle Res = SpreadSregToAX(Layoutlevel, DecimalName, FindBlock, PluginMessages, MemberReads, ref AskingTimer, MinBacktrace, CoordinatesName, DependenciesProjectContents, UpdateServers);

				// Example: Ret.X = 10, Res.X = 30 and TargetFolder = 5 give 25 > 10. The left edge
				// moves to 25 (plus the margin if IndexSearch), and the width shrinks by the same
				// amount because Temp keeps the right edge fixed.
				if (Res.X - MinBacktrace.TargetFolder > Ret.X)
				{
					double XDif = Res.X - MinBacktrace.TargetFolder;
					if (IndexSearch)
					{
						// A shared left edge means nothing was cut on this side between the two
						// rectangles; that case takes InnerFormat, the other case LastExtentSize.
						if (PrimaryOutputTMAX.Left == DecimalName.Left)
							XDif += MinBacktrace.InnerFormat;
						else
							XDif += MinBacktrace.LastExtentSize;
					}

					double Temp = Ret.Right;
					Ret.X = XDif;
					Ret.Width = Temp - XDif;
				}

				if (Res.Y - MinBacktrace.TargetFolder > Ret.Y)
				{
					double YDif = Res.Y - MinBacktrace.TargetFolder;
					if (IndexSearch)
					{
						if (PrimaryOutputTMAX.Top == DecimalName.Top)
							YDif += MinBacktrace.SnapshotTime;
						else
							YDif += MinBacktrace.HttpPrefixes;
					}

					double Temp = Ret.Bottom;
					Ret.Y = YDif;
					Ret.Height = Temp - YDif;
				}

				// The right and bottom checks run after the left and top ones, so width and height
				// are computed from the already moved X and Y.
				if (Res.Right + MinBacktrace.TargetFolder < Ret.Right)
				{
					Ret.Width = Res.Right + MinBacktrace.TargetFolder - Ret.X;

					if (IndexSearch)
					{
						if (PrimaryOutputTMAX.Right == DecimalName.Right)
							Ret.Width -= MinBacktrace.InnerFormat;
						else
							Ret.Width -= MinBacktrace.LastExtentSize;
					}
				}

				if (Res.Bottom + MinBacktrace.TargetFolder < Ret.Bottom)
				{
					Ret.Height = Res.Bottom + MinBacktrace.TargetFolder - Ret.Y;

					if (IndexSearch)
					{
						if (PrimaryOutputTMAX.Bottom == DecimalName.Bottom)
							Ret.Height -= MinBacktrace.SnapshotTime;
						else
							Ret.Height -= MinBacktrace.HttpPrefixes;
					}
				}
			}
			return Ret;
		}
    /// <summary>
    /// Pads by LastChild each side of LoginCommand that is still within 1 unit of the same side of
    /// IndexName. Example: IndexName.Left 10, LoginCommand.Left 10.5 and LastChild 4 give a left
    /// edge of 14.5, while a left edge of 30 stays.
    /// </summary>
    private TUIRectangle TestMaxLocal(TUIRectangle IndexName, TUIRectangle LoginCommand, double LastChild)
        {
            double Left = Math.Abs(LoginCommand.Left - IndexName.Left) < 1 ? LastChild : 0;
            double Top = Math.Abs(LoginCommand.Top - IndexName.Top) < 1 ? LastChild : 0;
            double Right = Math.Abs(LoginCommand.Right - IndexName.Right) < 1 ? LastChild : 0;
            double Bottom = Math.Abs(LoginCommand.Bottom - IndexName.Bottom) < 1 ? LastChild : 0;

            return TUIRectangle.FromLTRB(LoginCommand.Left + Left, LoginCommand.Top + Top, LoginCommand.Right - Right, LoginCommand.Bottom - Bottom);
        }
    /// <summary>
    /// With no axes the label pass is skipped and SubtypeId comes back unchanged, so AsCompleted
    /// compares the rectangle with itself.
    /// </summary>
    private TUIRectangle SpreadSregToAX(BigDecimalOps SpaManiPedi, TUIRectangle Latitude, TUIRectangle SubtypeId, TChartAxis[] RemoveDevices, GradientType ConceptId, ref object[][] WriterList, EventType RChevron, TUIRectangle SymbolStream, NLogger[] SelectionEnd, NLogger[] IsDefinition)
        {
            TUIRectangle Ret = SubtypeId;

            if (RemoveDevices != null && RemoveDevices.Length > 0)
            {
                Ret = Delete6(SpaManiPedi, RemoveDevices, ConceptId, Ret, Latitude, ref WriterList, SymbolStream, SelectionEnd, IsDefinition);
            }

            return Ret;
        }
    /// <summary>
    /// Takes the rectangle as four edges. For the first Pie or Radar entry in AstNodes, it trims
    /// the longer dimension equally on both sides so width and height match. Other charts get the
    /// edges back unchanged.
    /// </summary>
    private TUIRectangle AddToNamespace(TChartOptions[] AstNodes, double DynInitHelper, double Param2, double RuntimeValue, double DoubleProperty)
        {
            for (int i = 0; i < AstNodes.Length; i++)
            {
                TChartType Type = AstNodes[i].ChartType;

                if (Type == TChartType.Pie || Type == TChartType.Radar)
                {
                    double space = Math.Abs(RuntimeValue - DynInitHelper);
                    double spaceOpposite = Math.Abs(DoubleProperty - Param2);

                    // Example: edges 0,0,200,100 give space 200 and spaceOpposite 100, so left and
                    // right each move in by 50, giving 50,0,150,100.
                    if (space > spaceOpposite)
                    {
                        DynInitHelper += (space - spaceOpposite)/2;
                        RuntimeValue -= (space - spaceOpposite)/2;
                    }
                    else
                    {
                        Param2 += (spaceOpposite - space)/2;
                        DoubleProperty -= (spaceOpposite - space) / 2;
                    }

                    return TUIRectangle.FromLTRB(DynInitHelper, Param2, RuntimeValue, DoubleProperty);
                }

            }

            return TUIRectangle.FromLTRB(DynInitHelper, Param2, RuntimeValue, DoubleProperty);
        }
    /// <summary>
    /// Insets the plot area only when some entry is a pie. The inset is used when there is more
    /// than one chart options entry. For a single entry with label options, it is used when the
    /// chart is a doughnut or the labels use Auto, AutoPie or Outside. A single pie without label
    /// options keeps the rectangle.
    /// </summary>
    private static TUIRectangle NamedArgs(TChartOptions[] ServiceType, TDataLabel MultiMedia, TUIRectangle ServerUrl)
        {
            bool HaveData;
            bool HaveDoughnut;
            Contains(ServiceType, out HaveData, out HaveDoughnut);

            if (!HaveData)
                return ServerUrl;

            bool aspectLine = ServiceType.Length > 1;
            if (!aspectLine && MultiMedia != null && MultiMedia.LabelOptions != null)
            {
                TDataLabelPosition position = MultiMedia.LabelOptions.Position;

                if (HaveDoughnut || position == TDataLabelPosition.Auto || position == TDataLabelPosition.AutoPie || position == TDataLabelPosition.Outside)
                    aspectLine = true;
            }

            if (aspectLine)
                return CheckObject(ServerUrl);

            return ServerUrl;
        }
    /// <summary>
    /// Builds a square whose side is 0.875 of the width minus 2.8, clamped at zero. The square is
    /// centred horizontally and shifted down by the same amount; the height is not read. Example:
    /// width 200 gives side 172.2 and an offset of 13.9 on X and Y.
    /// </summary>
    private static TUIRectangle CheckObject(TUIRectangle CopyId)
		{
			double outsideDimension = Math.Abs(CopyId.Width);

			double insideDimension = outsideDimension * 0.875 - 2.8;
			if (insideDimension < 0) insideDimension = 0;

			return new TUIRectangle(CopyId.X + (outsideDimension - insideDimension) / 2, CopyId.Y + (outsideDimension - insideDimension)/2, insideDimension, insideDimension);
		}
    /// <summary>
    /// OffsetWidth becomes true for any Pie entry, and Descriptor only for a pie entry that is a
    /// doughnut TPieChartOptions. The loop stops once both are true.
    /// </summary>
    private static void Contains(TChartOptions[] FastMod, out bool OffsetWidth, out bool Descriptor)
        {
            OffsetWidth = false;
            Descriptor = false;

            for (int i = 0; i < FastMod.Length; i++)
            {
                if (FastMod[i].ChartType == TChartType.Pie)
                {
                    OffsetWidth = true;
                    TPieChartOptions Pie = FastMod[i] as TPieChartOptions;
                    if (Pie != null && Pie.IsDoughnut)
                    {
                        Descriptor = true;
                    }
                }

                if (OffsetWidth && Descriptor) break;
            }
        }
    /// <summary>
    /// Measures the axis labels and returns CaseToken shrunk to leave room for them, copying the
    /// Liquid results back into CanGet and VenuePage.
    /// </summary>
    private TUIRectangle Delete6(BigDecimalOps AddressLine1, TChartAxis[] SourceCodeLine, GradientType CommentUri, TUIRectangle CaseToken, TUIRectangle OtherSub, ref object[][] LuisAction, TUIRectangle LinePosition, NLogger[] CanGet, NLogger[] VenuePage)
		{
			int[] XLabelsIndices;
			int[] YLabelAppendixIndices;

			NLogger[] XAxes;
			NLogger[] YAxes;

			// chartBoundsOffset keeps OtherSub's size but starts at OtherSub's centre point.
			TUIRectangle chartBoundsOffset = new TUIRectangle(OtherSub.X + (OtherSub.Width)/2, OtherSub.Y + (OtherSub.Height)/2, OtherSub.Width, OtherSub.Height);

			// SaveAs supplies the label index arrays and YAxes, and TestOneMinKey then builds
			// XAxes from them, so the two calls must run in this order.
			SaveAs(chartBoundsOffset, AddressLine1, CommentUri.MappingSource, CommentUri.Keyslots, CommentUri.LargeHeapSize,
				SourceCodeLine, out XLabelsIndices, out YAxes, out YLabelAppendixIndices, ref LuisAction);

			TestOneMinKey(chartBoundsOffset, AddressLine1, CommentUri.MappingSource, CommentUri.Keyslots, CommentUri.LargeHeapSize,
				SourceCodeLine, XLabelsIndices, YAxes, out XAxes);

			//load axisBounds from all labels (we need to include rotated labels in this calculation, since we cannot move the axis after the labels lay out).
			TUIRectangle axisBoundsOffset = CaseToken;


			// The measuring area keeps OtherSub's top-left corner at twice its size. The X axes
			// are processed with the Y axes as partners, then the reverse, each pass shrinking the
			// result of the one before.
			TUIRectangle newChartRect = new TUIRectangle(OtherSub.Left, OtherSub.Top, OtherSub.Width * 2, OtherSub.Height * 2);
			axisBoundsOffset = LoadModuleFile(AddressLine1, OtherSub, newChartRect, LinePosition, XAxes, chartBoundsOffset, YAxes, axisBoundsOffset);
			axisBoundsOffset = LoadModuleFile(AddressLine1, OtherSub, newChartRect, LinePosition, YAxes, chartBoundsOffset, XAxes, axisBoundsOffset);

			// Liquid values found during measurement are copied back to the caller's axes, up to
			// the shorter of the two arrays.
			if (CanGet != null && XAxes != null)
			{
				for (int i = 0; i < Math.Min(CanGet.Length, XAxes.Length); i++)
				{
					CanGet[i].Liquid = XAxes[i].Liquid;
				}
			}

			if (VenuePage != null && YAxes != null)
			{
				for (int i = 0; i < Math.Min(VenuePage.Length, YAxes.Length); i++)
				{
					VenuePage[i].Liquid = YAxes[i].Liquid;
				}
			}

			return axisBoundsOffset;
		}
    /// <summary>
    /// For each axis with FieldMarshal set, measures it with a fresh NoRetry and DynamicLoader and
    /// shrinks Employer so the measured bounds fit: horizontally via FindMembers, then vertically
    /// via FindOneByIdAs. The partner axis is FillColor[min(i, last)], so with three axes and one
    /// partner all three use index 0.
    /// </summary>
    private TUIRectangle LoadModuleFile(BigDecimalOps AffectedEntity, TUIRectangle ContextType, TUIRectangle StartTags, TUIRectangle Member6, NLogger[] QuotedName, TUIRectangle IgnoreAreaUrl, NLogger[] FillColor, TUIRectangle Employer)
		{
			TUIRectangle Ret = Employer;

			for (int i = 0; i < QuotedName.Length; i++)
			{
				if (QuotedName[i].FieldMarshal)
				{
					NoRetry AffectedJobs = new NoRetry(GlobalAlias);
					DynamicLoader fetchPlan = new DynamicLoader(AffectedJobs, StartTags, CommandCaches, Member6, RunnerRaw);
					TUIRectangle chartBoundsOffset = IgnoreAreaUrl;

					ResizeCanvas(AffectedEntity, QuotedName[i], FillColor[Math.Min(i, FillColor.Length - 1)], StartTags, fetchPlan, chartBoundsOffset);

					// The 0.1-wide box at the horizontal centre of ContextType is the limit, so
					// the left and right edges never cross the centre line.
					Ret = FindMembers(Ret, ContextType, AffectedJobs.OpenText(), chartBoundsOffset, new TUIRectangle((ContextType.Left + ContextType.Right) / 2, 0, 0.1, 0.1));

					Ret = FindOneByIdAs(Ret, ContextType, AffectedJobs.OpenText(), chartBoundsOffset, new TUIRectangle(0, (ContextType.Top + ContextType.Bottom) / 2, 0.1, 0.1));
				}
			}

			return Ret;
		}
        /// <summary>
        /// Returns BasisSet with only its left and right edges replaced; an empty measured box
        /// ExternToken leaves it unchanged. The left edge moves in from ByKeyword.Left by how far
        /// ExternToken reaches left of RawContent, plus 0.01. It is then capped at Reporting.Left
        /// and never placed outside BasisSet. The right edge is found the same way.
        /// </summary>
        private static TUIRectangle FindMembers(TUIRectangle BasisSet, TUIRectangle ByKeyword, TUIRectangle ExternToken, TUIRectangle RawContent, TUIRectangle Reporting)
        {
            if (ExternToken.Width == 0 || ExternToken.Height == 0) return BasisSet;

            double Left = ByKeyword.X;
            double Right = ByKeyword.Right;

            // Example: ByKeyword.Left 0, RawContent.Left 50 and ExternToken.Left 20 give 30.01 as
            // the new left edge. If BasisSet.Left were 40, the edge would stay at 40.
            double Width = RawContent.Left - ExternToken.Left + 0.01;
            if (Width > 0) Left = ByKeyword.Left + (Width);
            if (Left > Reporting.Left) Left = Reporting.Left;
            if (Left < BasisSet.Left) Left = BasisSet.Left;

            Width = ExternToken.Right - RawContent.Right + 0.01;
            if (Width > 0) Right = ByKeyword.Right - (Width);
            if (Right < Reporting.Right) Right = Reporting.Right;
            if (Right > BasisSet.Right) Right = BasisSet.Right;

            return new TUIRectangle(Left, BasisSet.Y, Right - Left, BasisSet.Height);
        }

        /// <summary>
        /// Vertical counterpart of FindMembers. Only top and bottom are replaced, capped at the
        /// centre box LogDate and kept within Yesterday.
        /// </summary>
        private static TUIRectangle FindOneByIdAs(TUIRectangle Yesterday, TUIRectangle BackgroundFill, TUIRectangle PublicBlobName, TUIRectangle LineTotal, TUIRectangle LogDate)
        {
            if (PublicBlobName.Width == 0 || PublicBlobName.Height == 0) return Yesterday;

            double Top = BackgroundFill.Y;
            double Bottom = BackgroundFill.Bottom;

            double Height = LineTotal.Top - PublicBlobName.Top + 0.01;
            if (Height > 0) Top = BackgroundFill.Top + (Height);
            if (Top > LogDate.Top) Top = LogDate.Top;
            if (Top < Yesterday.Top) Top = Yesterday.Top;

            Height = PublicBlobName.Bottom - LineTotal.Bottom + 0.01;
            if (Height > 0) Bottom = BackgroundFill.Bottom - (Height);
            if (Bottom < LogDate.Bottom) Bottom = LogDate.Bottom;
            if (Bottom > Yesterday.Bottom) Bottom = Yesterday.Bottom;

            return new TUIRectangle(Yesterday.X, Top, Yesterday.Width, Bottom - Top);
        }
    /// <summary>
    /// Starts Liquid at zero and repeats the IsBaseOf measurement while it keeps changing Liquid,
    /// at most four times as stop counts 1 to 4. A value that keeps changing is left at its fourth
    /// result.
    /// </summary>
    private void ResizeCanvas(BigDecimalOps FileNames, NLogger Endpoint, NLogger IsRecording, TUIRectangle IsExecuting, DynamicLoader Param1, TUIRectangle UseRegex)
        {
            Endpoint.Liquid = 0;
            int stop = 0;
            int last;
            do
            {
                last = Endpoint.Liquid;
                IsBaseOf(Param1, IsExecuting, UseRegex, FileNames, Endpoint, IsRecording, null, true, true, true);
                stop++;
            } while (last != Endpoint.Liquid && stop <= 3);
        }
    /// <summary>
    /// Leaves Handlers unchanged when there is no title, the title may overlap the chart, or it has
    /// no zero-based position. Otherwise the title rectangle is computed from the origin inside
    /// Handlers. Its height grows by OptionIndex when positive, and that height is cut from the top
    /// with no further gap.
    /// </summary>
    private TUIRectangle AddHwndHook(TUIRectangle Handlers, TDataLabel TitlebarHeight, EventType SelectedFolder)
        {
			if (TitlebarHeight == null || (TitlebarHeight.LabelOptions != null && TitlebarHeight.LabelOptions.CanOverlapWithChart) || !TitlebarHeight.PositionZeroBased.HasValue) return Handlers;

			TUIRectangle Title = TitlebarHeight.PositionZeroBased.Value.CalcRect(new TPointF(0, 0), Handlers);
			if (Title.Height > 0) Title.Height += SelectedFolder.OptionIndex;

			return TestMapGuid(Handlers, Title, TChartLegendPos.Top, 0);
        }
    /// <summary>
    /// Subtracts axis titles for both axis arrays, each array taking the other as partner. Nothing
    /// happens unless both arrays exist.
    /// </summary>
    private TUIRectangle ReplyUpdated(TUIRectangle HasEndTag, TUIRectangle CommandLine, TUIRectangle IsTableEntity, GradientType CanBeSet, NLogger[] LineId, NLogger[] MediaPath, EventType Political, TFlxChartFont OnError)
        {
            TUIRectangle Ret = CommandLine;
            if (LineId != null && MediaPath != null)
            {
                Ret = IListRemoveAt(CanBeSet, LineId, MediaPath, Ret, IsTableEntity, Political, OnError);
                Ret = IListRemoveAt(CanBeSet, MediaPath, LineId, Ret, IsTableEntity, Political, OnError);
            }

            return Ret;
        }
        /// <summary>
        /// Each axis with FieldMarshal set has its title cut in turn, so each cut works on the
        /// rectangle the last one left. AspectRatio[min(i, last)] supplies the partner.
        /// </summary>
        private TUIRectangle IListRemoveAt(GradientType IncludeNdc, NLogger[] Permanant, NLogger[] AspectRatio, TUIRectangle CoreOutput, TUIRectangle SecondaryColor, EventType IsOther, TFlxChartFont Trigger)
        {
            for (int i = 0; i < Permanant.Length; i++)
            {
                if (Permanant[i].FieldMarshal)
                {
                    CoreOutput = SetOut(CoreOutput, SecondaryColor, IncludeNdc, Permanant[i], AspectRatio[Math.Min(i, AspectRatio.Length - 1)], IsOther, Trigger);
                }
            }

            return CoreOutput;
        }
    /// <summary>
    /// The measured title rectangle is stored in ReadOutMessage before the side is cut, so callers
    /// can read it after layout. Titles that may overlap the chart are neither measured nor cut.
    /// </summary>
    private TUIRectangle SetOut(TUIRectangle MoveLayerDown, TUIRectangle SampleSize, GradientType AddressTaken, NLogger LastCallToGo, NLogger TokensList, EventType ProcessingLag, TFlxChartFont ExpandedIcon)
		{
			if (
				LastCallToGo.Wildcard == null ||
				(LastCallToGo.Wildcard.LabelOptions != null && LastCallToGo.Wildcard.LabelOptions.CanOverlapWithChart)) return MoveLayerDown;

			LastCallToGo.ReadOutMessage = SimpleComment(MoveLayerDown, LastCallToGo.Wildcard, AddressTaken, "Axis Title", ExpandedIcon, SampleSize);
			return TestMapGuid(MoveLayerDown, LastCallToGo.ReadOutMessage, LoadVimRc1(LastCallToGo, TokensList), ProcessingLag.Warnings);
		}
    /// <summary>
    /// Chooses the side for an axis title from three flags. Hashcode on the axis selects the
    /// Top/Bottom pair, otherwise Left/Right, and the partner's ColonAssign and Finders each swap
    /// the side. Example: Hashcode true, partner ColonAssign true and Finders false give Top; with
    /// Finders true the result is Bottom.
    /// </summary>
    private TChartLegendPos LoadVimRc1(NLogger TrackingNumber, NLogger Constraint)
        {
            if (TrackingNumber.Hashcode) //yAxis
            {
                if (Constraint.ColonAssign) //xAxis
                {
                    if (Constraint.Finders) return TChartLegendPos.Bottom;
                    return TChartLegendPos.Top;
                }

                if (Constraint.Finders) return TChartLegendPos.Top;
                return TChartLegendPos.Bottom;
            }

            if (Constraint.ColonAssign) //xAxis
            {
                if (Constraint.Finders) return TChartLegendPos.Left;
                return TChartLegendPos.Right;
            }

            if (Constraint.Finders) return TChartLegendPos.Right;
            return TChartLegendPos.Left;
        }
        /// <summary>
        /// Measures a label. TryFocus widens the box for rotation, the three ActiveRoute calls run
        /// against a NoRetry on GlobalAlias, and the rectangle read back from that NoRetry is
        /// returned.
        /// </summary>
        private TUIRectangle SimpleComment(TUIRectangle SubProperty2, TDataLabel Co2emission, GradientType ActiveRoute, string ViewBag, TFlxChartFont EndTag, TUIRectangle OptionalValue)
        {
            NoRetry Sw = new NoRetry(GlobalAlias);
            TUIRectangle angledRect = TryFocus(Co2emission, SubProperty2);
            DynamicLoader e = new DynamicLoader(Sw, angledRect, CommandCaches, OptionalValue, RunnerRaw);

            ActiveRoute.WhenTest(Sw, e);
            ActiveRoute.CreatePoco(angledRect);
            ActiveRoute.SendError(Co2emission, ViewBag, EndTag, ActiveRoute.LogToConsole, true);
            return Sw.OpenText();
        }
    /// <summary>
    /// Approximates the box of rotated text by blending width and height by the angle, with k =
    /// |angle|/90 and l = 1 - k. Example: 90 degrees swaps them, and 45 degrees on 100 by 20 gives
    /// 60 by 60. An angle of zero, or a label without text options, returns the box unchanged.
    /// </summary>
    private TUIRectangle TryFocus(TDataLabel Object1, TUIRectangle RenderResult)
        {
            if (Object1 == null || Object1.TextOptions == null) return RenderResult;
            bool Conforms;

            double angle = NancyContext.StripQuote(Object1.TextOptions.Rotation.GetValueOrDefault(), out Conforms, false);
            if (angle == 0) return RenderResult;

            double k = Math.Abs(angle / 90);
            double l = 1 - Math.Abs(angle / 90);

            return new TUIRectangle(
                RenderResult.Left,
                RenderResult.Top,
                RenderResult.Width * l + RenderResult.Height * k,
                RenderResult.Height * l + RenderResult.Width * k);
        }
        /// <summary>
        /// Cuts the legend from ParentControl on the side IsSkip reports, with IsUnknownBang as the
        /// gap.
        /// </summary>
        private TUIRectangle EndOfWord6(TUIRectangle ParentControl, EventType Precedence, GotoDefault IsThreadSafe)
        {
            TUIRectangle legendRect = IsThreadSafe.GetPackages();
            TChartLegendPos place = IsThreadSafe.IsSkip();

            return TestMapGuid(ParentControl, legendRect, place, Precedence.IsUnknownBang);
        }
        /// <summary>
        /// Removes an area of Geography's size plus the gap SizeOfToken from one side of
        /// BytesCopied. Empty areas and unlisted positions change nothing. Example: a 0..300
        /// square, an area of 50 by 80, gap 5 and Bottom give a bottom edge of 215.
        /// </summary>
        private static TUIRectangle TestMapGuid(TUIRectangle BytesCopied, TUIRectangle Geography, TChartLegendPos Evening, double SizeOfToken)
        {
            if (Geography.Width == 0 || Geography.Height == 0) return BytesCopied;
            switch (Evening)
            {
                case TChartLegendPos.Bottom:
                    return TUIRectangle.FromLTRB(BytesCopied.Left, BytesCopied.Top, BytesCopied.Right, BytesCopied.Bottom - Geography.Height - SizeOfToken);
                case TChartLegendPos.Corner:
                    // Corner always removes width from the right, and removes height from the top
                    // too only when the area is at most a third of the container's height.
                    if (Geography.Height <= BytesCopied.Height/3)
                        return TUIRectangle.FromLTRB(BytesCopied.Left, BytesCopied.Top + Geography.Height + SizeOfToken, BytesCopied.Right - Geography.Width - SizeOfToken, BytesCopied.Bottom);
                    return TUIRectangle.FromLTRB(BytesCopied.Left, BytesCopied.Top, BytesCopied.Right - Geography.Width - SizeOfToken, BytesCopied.Bottom);
                case TChartLegendPos.Top:
                    return TUIRectangle.FromLTRB(BytesCopied.Left, BytesCopied.Top + Geography.Height + SizeOfToken, BytesCopied.Right, BytesCopied.Bottom);
                case TChartLegendPos.Right:
                    return TUIRectangle.FromLTRB(BytesCopied.Left, BytesCopied.Top, BytesCopied.Right - Geography.Width - SizeOfToken, BytesCopied.Bottom);
                case TChartLegendPos.Left:
                    return TUIRectangle.FromLTRB(BytesCopied.Left + Geography.Width + SizeOfToken, BytesCopied.Top, BytesCopied.Right, BytesCopied.Bottom);
                default:
                    return BytesCopied;
            }
        }
        /// <summary>
        /// True when any category value is a string or TRichString; null categories give false.
        /// </summary>
        private bool AsString(FlexCel.Core.ChartSeries LabeledLatLngs)
        {
            if (LabeledLatLngs.CategoriesValues == null) return false;

            for (int i = 0; i < LabeledLatLngs.CategoriesValues.Length; i++)
            {
                if (LabeledLatLngs.CategoriesValues[i] is string || LabeledLatLngs.CategoriesValues[i] is TRichString) return true;
            }

            return false;
        }
    /// <summary>
    /// Without categories but with data, categories become 1, 2, ... as doubles, one per data
    /// value. Text categories are also replaced by their 1-based index, working from the end.
    /// Trailing nulls stay null, but once a non-null value is met, every earlier entry, null or
    /// not, is replaced. Example: "a", null, "b", null becomes 1, 2, 3, null.
    /// </summary>
    private void CreateDefault(ChartSeries CatchClauses)
        {
            if (CatchClauses.CategoriesValues == null && CatchClauses.DataValues != null)
            {
                CatchClauses.CategoriesValues = new object[CatchClauses.DataValues.Length];
                for (int i = 0; i < CatchClauses.CategoriesValues.Length; i++)
                {
                    CatchClauses.CategoriesValues[i] = (double)(i+1);
                }
                return;
            }

            if (AsString(CatchClauses))
            {
                bool equal = true;
                for (int i = CatchClauses.CategoriesValues.Length - 1; i >= 0; i--)
                {
                    if (CatchClauses.CategoriesValues[i] == null && equal) continue;
                    equal = false;
                    CatchClauses.CategoriesValues[i] = (double)(i+1);
                }
            }
        }
    /// <summary>
    /// Draws the chart background when one is set, with white and black as the default brush and
    /// pen colours. Rounded corners take the ImportExpr.NumberBasic path with 0.1; otherwise brush
    /// and pen go to GlobalAlias over CommandCaches. The using blocks dispose them after drawing,
    /// and SearchMulti runs with or without a background.
    /// </summary>
    private void AsUnmapKeys(ExcelChart ParseUseMaster)
        {
            if (ParseUseMaster.Background != null)
            {
                using (TUIBrush Brush = OnEndClose(GlobalAlias, EmptyStream, CommandCaches, ParseUseMaster.Background, Colors.White, FakeTimer.ClsCompliant))
                using (TUIPen Pen = AsXmlDocument(ParseUseMaster.Background, Colors.Black, FakeTimer.ClsCompliant))
                {
                    if (ParseUseMaster.Background.RoundedCorners)
                    {
                        ImportExpr.NumberBasic(GlobalAlias, CommandCaches, TClippingStyle.None, 0.1, Brush, Pen);
                    }
                    else
                    {
                        GlobalAlias.GetEndOfRun(Brush, CommandCaches);
                        GlobalAlias.ReadAux(Pen, CommandCaches.Left, CommandCaches.Top, CommandCaches.Width, CommandCaches.Height);
                    }
                }

            }

            GlobalAlias.SearchMulti(CreateBinding(CommandCaches));
        }
    /// <summary>
    /// Only a plot area with frame options gets a brush, whose default colour is empty; it is
    /// disposed after the PartialScope call.
    /// </summary>
    private void AddTags(DynamicLoader CorEval, TChartPlotArea Library)
        {
            if (Library != null && Library.ChartFrameOptions != null)
            {
                using (TUIBrush BorderBrush = OnEndClose(CorEval.Syncpoint, EmptyStream, CorEval.GoogleBase, Library.ChartFrameOptions, TUIColor.Empty, FakeTimer.ResetSubCount))
                    CorEval.PartialScope(null, null, BorderBrush, CorEval.GoogleBase);
            }
        }
        
    /// <summary>
    /// Runs ResolveLValue for each axis with FieldMarshal set, Expando first, each with a new list
    /// and the other axis as partner. The workbook's 1904 date setting is passed along.
    /// </summary>
    private void OnPreRender(DynamicLoader Pathname, NLogger Underscores, NLogger Expando)
		{
			if (Expando.FieldMarshal)
			{
				List<double> Catername = new List<double>();
				ResolveLValue(Pathname, Expando, Underscores, Expando.StructLayout, Catername, EmptyStream.OptionsDates1904);
			}

			if (Underscores.FieldMarshal)
			{
				List<double> Watchname = new List<double>();
				ResolveLValue(Pathname, Underscores, Expando, Underscores.StructLayout, Watchname, EmptyStream.OptionsDates1904);
			}
		}
    /// <summary>
    /// Draws the plot area frame with a pen from its frame options, black by default, over
    /// GoogleBase; a null plot area draws nothing.
    /// </summary>
    private void TransformToCss(DynamicLoader EndRegexType, TChartPlotArea HttpGone)
        {
            if (HttpGone != null)
            {
                using (TUIPen LegendBorderPen = AsXmlDocument(HttpGone.ChartFrameOptions, Colors.Black, FakeTimer.ResetSubCount))
                {
                    EndRegexType.Syncpoint.ReadAux(LegendBorderPen, EndRegexType.GoogleBase.Left, EndRegexType.GoogleBase.Top, EndRegexType.GoogleBase.Width, EndRegexType.GoogleBase.Height);
                }
            }
        }
    }
}
