/*
 * Works out where a chart's plot area goes inside the chart box and fills in chart series data. It
 * also draws the chart background and the plot frame. OneInOneOut drives the layout by passing one
 * rectangle through a chain of helpers, each of which returns a smaller copy. Title, axis and
 * label strips are cut off with TestTables, the measured label extents are applied by AddAzureAd,
 * and the pie and 3D steps come last. Label measurements are written back into the callers'
 * CompilerAssign arrays (StartTimeUtc, VarType), so later passes and callers see the sizes found
 * here.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;
using FlexCel.Pdf;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace FlexCel.Render
{
	internal partial class SsaVariable : ImageState
	{
		#region OneInOneOut

		/// <summary>
		/// Places the plot area inside the chart box. Automatic layout removes title and axis space
		/// first and then marker label space; manual layout takes the stored rectangle and only
		/// adjusts it for labels when it targets the outer area.
		/// </summary>
		private  FlexCel.Core.TUIRectangle OneInOneOut(FlexCel.Core.ArraySeq  ColorReference, FlexCel.Core.TChartPlotArea  Throttle, FlexCel.Core.TChartAxis[]  HttpPrefixes, CompilerAssign[]  ThisVariable, CompilerAssign[]  TotalBytesSent, ref FlexCel.Core.TUIRectangle  FullJobName, VBLanguage  InStandbyMode, BsonToken  LabeledLatLngs, FlexCel.Core.TDataLabel  ServicePath, ref object[][]  MaxTimeToLive, ULongConstant  InternalTcpIp, FlexCel.Core.TChartOptions[]  Resize, FlexCel.Core.TDataLabel  ObjectType, FlexCel.Core.TFlxChartFont  AppContainer, FlexCel.Core.TFlxChartFont  Orientation, FlexCel.Core.TUIRectangle  ExpectedTag)
		{
			// Working rectangle; each step below replaces it with a smaller or adjusted copy.
			FlexCel.Core.TUIRectangle IdSelection;
			// Stays Empty in manual layout; in automatic layout it keeps the area after title and
			// axis removal, which ParsePath and AddAzureAd compare edges against.
			var FormulaTypes = FlexCel.Core.TUIRectangle.Empty;
			// Automatic layout applies when there is no plot area object at all or its position is
			// marked automatic.
			bool PostId = Throttle == null || Throttle.Position.IsAutomatic;
			 // Outer bound handed to the final AddAzureAd pass: the label-reduced area in
			 // automatic mode, the whole chart box in manual mode.
			 FlexCel.Core.TUIRectangle   Deferred_Cell;
			if (PostId)
			{
				// Create new boxes for markers without position, title or axis.
				// To create the new boxex, we get the smallest size box that fits in the plot area,
				// without taking point markers into account.
				IdSelection = MyTestCleanup(FullJobName, ServicePath, InternalTcpIp); //Original area.
				// Removes the axis strip, using the rectangle and side reported by InStandbyMode
				// and the IsProcessed gap.
				IdSelection = StreamId(IdSelection, InternalTcpIp, InStandbyMode); //Remove Axis
				// Snapshot taken before label strips are removed, so later steps can tell which
				// edges still sit on this boundary.
				FormulaTypes = IdSelection;
				IdSelection = TransSt(FullJobName, IdSelection, ExpectedTag, LabeledLatLngs, ThisVariable, TotalBytesSent, InternalTcpIp, Orientation);	//Here the new area for marker and legend.
				Deferred_Cell = IdSelection;
			}
			else
			{
				 // The stored layout is relative either to the whole chart box or to ExpectedTag,
				 // depending on RectangleStartsAtZero.
				 FlexCel.Core.TUIRectangle IdVisit = Throttle.Position.RectangleStartsAtZero ? FullJobName : ExpectedTag;
				var ItemTypes = Throttle.Position.Rectangle;
				// In Factor mode X2 is used as is; otherwise it is mapped with X2*2-1 and clamped
				// at 0. For example, X2 = 0.75 in a non-factor mode gives 0.5.
				var IdModel = ItemTypes.WidthMode == FlexCel.Core.TChartLayoutMode.Factor ? ItemTypes.X2 : ItemTypes.X2 * 2 - 1; if (IdModel < 0) IdModel = 0;
				var SecondStr = ItemTypes.HeightMode == FlexCel.Core.TChartLayoutMode.Factor ? ItemTypes.Y2 : ItemTypes.Y2 * 2 - 1; if (SecondStr < 0) SecondStr = 0;
				// Origin offset by half the unused fraction. With a width of 400 and IdModel 0.5,
				// the X origin is Left + 400*(1-0.5)/2 = Left + 100.
				var IdConverted= new FlexCel.Core.TPointF(IdVisit.Left + IdVisit.Width * (1 - IdModel) / 2, IdVisit.Top + IdVisit.Height * (1 - SecondStr) / 2);

				var IndEventLog = ItemTypes.CalcRect(IdConverted, IdVisit);
				// Clamps the computed rectangle to the chart box so a stored layout can't extend
				// past it.
				IndEventLog = GetTypeName(IndEventLog, FullJobName);
				IdSelection = IndEventLog;
				// When the layout targets the outer area, the rectangle still includes the labels,
				// so it is first shrunk to fit the marker labels before the final pass below.
				if (Throttle.Position.LayoutTarget != FlexCel.Core.TChartLayoutTarget.PlotArea)
				{
					// Pre-pass with every bound set to the stored rectangle and ResultType false,
					// so no extra label spacing is added; it only pulls the edges in to fit the
					// measured labels.
					IdSelection = AddAzureAd(ColorReference, HttpPrefixes, ThisVariable, TotalBytesSent, LabeledLatLngs, ref MaxTimeToLive, InternalTcpIp, IndEventLog, IndEventLog, FlexCel.Core.TUIRectangle.Empty, false, IndEventLog); //Recalcs marker points if layout outside of plotarea.
				}
				// In manual mode the final pass is bounded by the whole chart box, not by the
				// stored rectangle.
				Deferred_Cell = FullJobName;
			}
			
			// Final pass with ResultType true, which also adds spacing that depends on whether
			// each edge still lies on the outer bound.
			IdSelection = AddAzureAd(ColorReference, HttpPrefixes, ThisVariable, TotalBytesSent, LabeledLatLngs, ref MaxTimeToLive, InternalTcpIp, Deferred_Cell, IdSelection, FormulaTypes, true, ExpectedTag); //Final marker points
			
			if (PostId)
			{
				// Edges that still touch the post-axis area are inset by DeletedCount.
				IdSelection = ParsePath(FormulaTypes, IdSelection, InternalTcpIp.DeletedCount);
			}
			// Runs in both modes; it squares the area when a pie or ring chart is present.
			IdSelection = ProcessScript(Resize, IdSelection.X, IdSelection.Y, IdSelection.Right, IdSelection.Bottom);
			if (PostId)
			{
				// Only automatic layout is shrunk further for pie charts; a manual rectangle keeps
				// its stored size here.
				IdSelection = GetRepl(Resize, ObjectType, IdSelection);   //resize area to avoid clipping the 3D effect.
			}
			return IdSelection;
		}

		/// <summary>
		/// Returns DoToken unchanged when it lies fully inside OnlyInC; otherwise clamps each edge
		/// separately. For example, L=-10, R=50 against L=0, R=100 gives L=0, R=50.
		/// </summary>
		private static  FlexCel.Core.TUIRectangle GetTypeName(FlexCel.Core.TUIRectangle  DoToken, FlexCel.Core.TUIRectangle OnlyInC)
		{
			if (DoToken.Left >= OnlyInC.Left && DoToken.Right <= OnlyInC.Right &&
				DoToken.Top >= OnlyInC.Top && DoToken.Bottom <= OnlyInC.Bottom)
			{
				return DoToken;
			}
			return FlexCel.Core.TUIRectangle.FromLTRB(Math.Max(DoToken.Left, OnlyInC.Left), Math.Max(DoToken.Top, OnlyInC.Top),
				Math.Min(DoToken.Right, OnlyInC.Right), Math.Min(DoToken.Bottom, OnlyInC.Bottom));
		}

		/// <summary>
		/// Starts from XmlEncode and moves each edge in when the measured labels (grown by the
		/// Succeed padding) leave room. It does nothing when either CompilerAssign array is null.
		/// </summary>
		private  FlexCel.Core.TUIRectangle AddAzureAd(FlexCel.Core.ArraySeq  HasThis, FlexCel.Core.TChartAxis[]  OldState, CompilerAssign[]  OtherId, CompilerAssign[]  TheString2, BsonToken  ExpiresUtc, ref object[][] Overview, ULongConstant  ReadEncoding, FlexCel.Core.TUIRectangle  Weather, FlexCel.Core.TUIRectangle  XmlEncode, FlexCel.Core.TUIRectangle  IsAbsolute, bool ResultType, FlexCel.Core.TUIRectangle  PrivateWrite)
		{
			var CommentType = XmlEncode;
			if (OtherId != null && TheString2 != null)
			{
				var LogCallback = RemoveMapFor(HasThis, Weather, XmlEncode, OldState, ExpiresUtc, ref Overview, ReadEncoding, PrivateWrite, OtherId, TheString2);
				// Left and top are handled before right and bottom, because the right and bottom
				// steps derive width and height from the X and Y just set.
				if (LogCallback.X - ReadEncoding.Succeed > CommentType.X)
				{
					var LimitReached = LogCallback.X - ReadEncoding.Succeed;
					if (ResultType)
					{
						// The extra spacing depends on whether this edge still coincides with the
						// outer bound Weather: LastEvent if it does, IndentLevel if not.
						if (IsAbsolute.Left == Weather.Left) LimitReached += ReadEncoding.LastEvent;
						else LimitReached += ReadEncoding.IndentLevel;
					}
					var IndCallback = CommentType.Right;
					// Moves the left edge while keeping the right edge fixed. With X=10,
					// Right=110, measured X=30 and Succeed=5, the new X is 25 and the width is 85.
					CommentType.X = LimitReached;
					CommentType.Width = IndCallback - LimitReached;
				}
				if (LogCallback.Y - ReadEncoding.Succeed > CommentType.Y)
				{
					var FactorPrefix = LogCallback.Y - ReadEncoding.Succeed;
					if (ResultType)
					{
						// Vertical counterpart of the left edge: DocumentSize when the top still
						// matches Weather, IsSpecialCss otherwise.
						if (IsAbsolute.Top == Weather.Top) FactorPrefix += ReadEncoding.DocumentSize;
						else FactorPrefix += ReadEncoding.IsSpecialCss;
					}
					var CommentText = CommentType.Bottom;
					CommentType.Y = FactorPrefix;
					CommentType.Height = CommentText - FactorPrefix;
				}
				if (LogCallback.Right + ReadEncoding.Succeed < CommentType.Right)
				{
					// The right edge is pulled in to the measured right plus padding; X is left as
					// already adjusted.
					CommentType.Width = LogCallback.Right + ReadEncoding.Succeed - CommentType.X;
					if (ResultType)
					{
						if (IsAbsolute.Right == Weather.Right) CommentType.Width -= ReadEncoding.LastEvent;
						else CommentType.Width -= ReadEncoding.IndentLevel;
					}
				}
				if (LogCallback.Bottom + ReadEncoding.Succeed < CommentType.Bottom)
				{
					// The bottom edge is pulled in the same way, using the Y already set by the
					// top step.
					CommentType.Height = LogCallback.Bottom + ReadEncoding.Succeed - CommentType.Y;
					if (ResultType)
					{
						if (IsAbsolute.Bottom == Weather.Bottom) CommentType.Height -= ReadEncoding.DocumentSize;
						else CommentType.Height -= ReadEncoding.IsSpecialCss;
					}
				}

			}
			return CommentType;
		}

		/// <summary>
		/// Insets each edge of Mechanism by AllStreams when it is within one unit of the matching
		/// edge of FriendlyName. For example, Left 10.5 against 10 moves to 10.5 + AllStreams.
		/// </summary>
		private static FlexCel.Core.TUIRectangle ParsePath(FlexCel.Core.TUIRectangle FriendlyName, FlexCel.Core.TUIRectangle Mechanism, double AllStreams)
		{
			var MarkerIsPlotted1 = Math.Abs(Mechanism.Left - FriendlyName.Left) < 1 ? AllStreams : 0;
			var MarkerIsPlotted2 = Math.Abs(Mechanism.Top - FriendlyName.Top) < 1 ? AllStreams : 0;
			var MarkerIsPlotted3 = Math.Abs(Mechanism.Right - FriendlyName.Right) < 1 ? AllStreams : 0;
			var MarkerIsPlotted4 = Math.Abs(Mechanism.Bottom - FriendlyName.Bottom) < 1 ? AllStreams : 0;
			return FlexCel.Core.TUIRectangle.FromLTRB(Mechanism.Left + MarkerIsPlotted1, Mechanism.Top + MarkerIsPlotted2, Mechanism.Right - MarkerIsPlotted3, Mechanism.Bottom - MarkerIsPlotted4);
		}

		private  FlexCel.Core.TUIRectangle RemoveMapFor(FlexCel.Core.ArraySeq  Acknowledged, FlexCel.Core.TUIRectangle  MinVersion, FlexCel.Core.TUIRectangle  ShowMinButton, FlexCel.Core.TChartAxis[]  RequestMessage, BsonToken  HasCreatorMaps, ref object[][] CurrentPC, ULongConstant  HotelTypes, FlexCel.Core.TUIRectangle  Workspaces, CompilerAssign[]  Website, CompilerAssign[]  InDocument)
		{
			var HasFound = ShowMinButton;
			// With no axes there is nothing to measure, and ShowMinButton is returned as is.
			if (RequestMessage != null && RequestMessage.Length > 0)
			{
				HasFound = StartListener(Acknowledged, RequestMessage, HasCreatorMaps, HasFound, MinVersion, ref CurrentPC, Workspaces, Website, InDocument);
			}
			return HasFound;
		}

		/// <summary>
		/// Uses only the first Pie or Ring entry; it squares the box by trimming the longer side
		/// equally at both ends. With L=0, R=300, T=0, B=200, it returns L=50, R=250.
		/// </summary>
		private static FlexCel.Core.TUIRectangle ProcessScript(FlexCel.Core.TChartOptions[] HasPath, double BasisSet, double QualifiedName, double SubtypeId, double MultipleEntry)
		{
			for (int RawType = 0; RawType < HasPath.Length; RawType++)
			{
				var ResultMode = HasPath[RawType].ChartType;
				if (ResultMode == FlexCel.Core.TChartType.Pie || ResultMode == FlexCel.Core.TChartType.Ring)
				{
					var OccurrenceArg = Math.Abs(SubtypeId - BasisSet);
					var AccuracyMax = Math.Abs(MultipleEntry - QualifiedName);
					if (OccurrenceArg > AccuracyMax)
					{
						BasisSet += (OccurrenceArg - AccuracyMax) / 2; SubtypeId -= (OccurrenceArg - AccuracyMax) / 2;
					}
					else
					{
						QualifiedName += (AccuracyMax - OccurrenceArg) / 2; MultipleEntry -= (AccuracyMax - OccurrenceArg) / 2;
					}
					return FlexCel.Core.TUIRectangle.FromLTRB(BasisSet, QualifiedName, SubtypeId, MultipleEntry);
				}
			}
			// Without a pie or ring entry, the coordinates are rebuilt into a rectangle unchanged.
			return FlexCel.Core.TUIRectangle.FromLTRB(BasisSet, QualifiedName, SubtypeId, MultipleEntry); ;
		}

		private static FlexCel.Core.TUIRectangle GetRepl(FlexCel.Core.TChartOptions[] IsDecrement, FlexCel.Core.TDataLabel ColumnTemplate, FlexCel.Core.TUIRectangle OriginalObject)
		{
			bool RunType, PaddingRight;
			// Nothing changes unless some option is a Pie; RunType reports that and PaddingRight
			// reports a doughnut.
			GetGenerator(IsDecrement, out RunType, out PaddingRight);
			if (!RunType) return OriginalObject;

			// Several chart options always trigger the shrink. A single one triggers it only if
			// label options exist and the chart is a doughnut or labels are Center, AutoPie or
			// Outside.
			var CallerName = IsDecrement.Length > 1;
			if (!CallerName && ColumnTemplate != null && ColumnTemplate.LabelOptions != null)
			{
				var CopyConfts = ColumnTemplate.LabelOptions.Position;
				if (PaddingRight || CopyConfts == FlexCel.Core.TDataLabelPosition.Center || CopyConfts == FlexCel.Core.TDataLabelPosition.AutoPie || CopyConfts == FlexCel.Core.TDataLabelPosition.Outside) CallerName = true;
			}


			if (CallerName)
			{
				return BuildNew(OriginalObject);
			}

			return OriginalObject;
		}

		/// <summary>
		/// Builds a centered square of side |width|*0.875-2.8, clamped at 0. Width is used for both
		/// offsets because the pie area was already squared by ProcessScript. A width of 200 gives
		/// side 172.2, inset by 13.9 on X and Y.
		/// </summary>
		private static FlexCel.Core.TUIRectangle BuildNew(FlexCel.Core.TUIRectangle SysInfo)
		{
			var InitializeLog = Math.Abs(SysInfo.Width);
			var Index = InitializeLog * 0.875 - 2.8;
			if (Index < 0) Index = 0;
			return new FlexCel.Core.TUIRectangle(SysInfo.X + (InitializeLog - Index) / 2, SysInfo.Y + (InitializeLog - Index) / 2, Index, Index);
		}

		/// <summary>
		/// Scans the options until a doughnut pie is found. OrderType means some Pie exists and
		/// PaddingRight means some Pie is a TPieChartOptions with IsDoughnut. Ring entries do not
		/// count here.
		/// </summary>
		private static void GetGenerator(FlexCel.Core.TChartOptions[] DebuggerCore, out bool OrderType, out bool PaddingRight)
		{
			OrderType = false;
			PaddingRight = false;
			for (int ReadFd = 0; ReadFd < DebuggerCore.Length; ReadFd++)
			{
				if (DebuggerCore[ReadFd].ChartType == FlexCel.Core.TChartType.Pie)
				{
					OrderType = true;
					var HasContentLength = DebuggerCore[ReadFd] as FlexCel.Core.TPieChartOptions;
					if (HasContentLength != null)
					{
						if (HasContentLength.IsDoughnut)
						{
							PaddingRight = true;
						}
					}
				}

				if (OrderType & PaddingRight) break;
			}
		}

		private  FlexCel.Core.TUIRectangle StartListener(FlexCel.Core.ArraySeq  InputBuilders, FlexCel.Core.TChartAxis[]  CanThrow, BsonToken  Sharded, FlexCel.Core.TUIRectangle  UserStateId, FlexCel.Core.TUIRectangle  LastName, ref object[][] BooleanValue, FlexCel.Core.TUIRectangle  NullString, CompilerAssign[]  DatePlaced, CompilerAssign[]  SectionType)
		{
			CompilerAssign[] TableType;
			CompilerAssign[] CellIt;
			int[] PrevCount, LastCount;

			// Rectangle whose X and Y are the center of LastName but which keeps its full size;
			// UseSetting and InitEntities receive it instead of LastName.
			var CommandValue = new FlexCel.Core.TUIRectangle(LastName.X + LastName.Width / 2, LastName.Y + LastName.Height / 2, LastName.Width, LastName.Height); //Only used here so markers will be centered in a better way.
			UseSetting(CommandValue, InputBuilders, Sharded.AllocStatus, Sharded.EntryPoint, Sharded.WinExe, CanThrow, out PrevCount, out CellIt, out LastCount, ref BooleanValue);
			// Fills TableType from the counts and arrays that UseSetting produced just above, so
			// the two calls must stay in this order.
			InitEntities(CommandValue, InputBuilders, Sharded.AllocStatus, Sharded.EntryPoint, Sharded.WinExe, CanThrow, PrevCount, CellIt, out TableType);

			var OwnTypes = UserStateId;
			// Double-size rectangle anchored at LastName's top-left, passed to SetupWatchers as
			// the measuring area.
			var NewCodec = new FlexCel.Core.TUIRectangle(LastName.Left, LastName.Top, LastName.Width * 2, LastName.Height * 2);
			OwnTypes = SetupWatchers(InputBuilders, LastName, NewCodec, NullString, TableType, CommandValue, CellIt, OwnTypes);
			// Second pass with the two arrays swapped, so each side is measured with the other as
			// its partner, and the result of the first pass is narrowed further.
			OwnTypes = SetupWatchers(InputBuilders, LastName, NewCodec, NullString, CellIt, CommandValue, TableType, OwnTypes);

			if (DatePlaced != null && TableType != null)
			{
				// Copies the measured StartTimeUtc back to the caller's arrays, only as far as the
				// shorter array reaches.
				for (int Version = 0; Version < Math.Min(DatePlaced.Length, TableType.Length); Version++)
					DatePlaced[Version].StartTimeUtc = TableType[Version].StartTimeUtc;
			}
			if (SectionType != null && CellIt != null)
			{
				for (int AspectRatio = 0; AspectRatio < Math.Min(SectionType.Length, CellIt.Length); AspectRatio++)
					SectionType[AspectRatio].StartTimeUtc = CellIt[AspectRatio].StartTimeUtc;
			}

			return OwnTypes;
		}

		/// <summary>
		/// For each entry with GetEventsInit, measures its labels on a fresh PluginFinder and
		/// narrows MasterTable: first horizontally, then vertically.
		/// </summary>
		private  FlexCel.Core.TUIRectangle SetupWatchers(FlexCel.Core.ArraySeq  TimeFormatHour, FlexCel.Core.TUIRectangle  Downloadurl, FlexCel.Core.TUIRectangle  LockStatistics, FlexCel.Core.TUIRectangle  SearchFor, CompilerAssign[]  InferenceScore, FlexCel.Core.TUIRectangle  CausedBy, CompilerAssign[]  SemicolonToken, FlexCel.Core.TUIRectangle  MasterTable)
		{
			var TestSetup = MasterTable;
			for (int OldOffset = 0; OldOffset < InferenceScore.Length; OldOffset++)
			{
				if (InferenceScore[OldOffset].GetEventsInit)
				{
					var ResultChart = new PluginFinder(StateClient);
					var Result_Column = new TransformToSsa(ResultChart, LockStatistics, InferredTypes, SearchFor, JsType);

					var ResultXlsx = CausedBy;
					// The partner index is capped at the partner array's last element, so a
					// shorter partner array reuses its final entry.
					JsonOnly(TimeFormatHour, InferenceScore[OldOffset], SemicolonToken[Math.Min(OldOffset, SemicolonToken.Length - 1)], LockStatistics, Result_Column, ResultXlsx);

					// The tiny rectangle at Downloadurl's horizontal center stops the left and
					// right edges from crossing the middle.
					TestSetup = SetCallCache(TestSetup, Downloadurl, ResultChart.AddOperator(), ResultXlsx, new FlexCel.Core.TUIRectangle((Downloadurl.Left + Downloadurl.Right) / 2, 0, .1, .1));
					TestSetup = Encode(TestSetup, Downloadurl, ResultChart.AddOperator(), ResultXlsx, new FlexCel.Core.TUIRectangle(0, (Downloadurl.Top + Downloadurl.Bottom) / 2, .1, .1));
				}
			}
			return TestSetup;
		}

		/// <summary>
		/// Pushes the left and right edges of Notnull in by however far the measured box
		/// AdjustContent overhangs IsOverridable, plus 0.01. The result is clamped between the
		/// current UseExplict edges and the center guard ImagePathName. Y and height come from
		/// UseExplict.
		/// </summary>
		private static FlexCel.Core.TUIRectangle SetCallCache(FlexCel.Core.TUIRectangle UseExplict, FlexCel.Core.TUIRectangle Notnull, FlexCel.Core.TUIRectangle AdjustContent, FlexCel.Core.TUIRectangle IsOverridable, FlexCel.Core.TUIRectangle ImagePathName)
		{
			// An empty measurement leaves the rectangle unchanged.
			if (AdjustContent.Width == 0 || AdjustContent.Height == 0) return UseExplict;

			var IsIdentity = Notnull.X;
			var LineCredits = Notnull.Right;
			var OpenTicket = IsOverridable.Left - AdjustContent.Left + 0.01;
			// Example: Notnull.Left=0, IsOverridable.Left=0 and AdjustContent.Left=-12 give an
			// overhang of 12.01, so the left edge becomes 12.01 before clamping.
			if (OpenTicket > 0) IsIdentity = Notnull.Left + OpenTicket;

			if (IsIdentity > ImagePathName.Left) IsIdentity = ImagePathName.Left;
			if (IsIdentity < UseExplict.Left) IsIdentity = UseExplict.Left;

			OpenTicket = AdjustContent.Right - IsOverridable.Right + 0.01;
			if (OpenTicket > 0) LineCredits = Notnull.Right - OpenTicket;

			if (LineCredits < ImagePathName.Right) LineCredits = ImagePathName.Right;
			if (LineCredits > UseExplict.Right) LineCredits = UseExplict.Right;

			return new FlexCel.Core.TUIRectangle(IsIdentity, UseExplict.Y, LineCredits - IsIdentity, UseExplict.Height);
		}

		/// <summary>
		/// Vertical twin of SetCallCache: top and bottom move in by the overhang of TheBool1 past
		/// OnCommitted plus 0.01. They are clamped between Maximumspeed and the center guard
		/// FontHeight, and X and width are kept.
		/// </summary>
		private static FlexCel.Core.TUIRectangle Encode(FlexCel.Core.TUIRectangle Maximumspeed, FlexCel.Core.TUIRectangle StateUrl, FlexCel.Core.TUIRectangle TheBool1, FlexCel.Core.TUIRectangle OnCommitted, FlexCel.Core.TUIRectangle FontHeight)
		{
			if (TheBool1.Width == 0 || TheBool1.Height == 0) return Maximumspeed;

			var BufferType = StateUrl.Y;
			var BufferCount = StateUrl.Bottom;
			var PaceAssoc = OnCommitted.Top - TheBool1.Top + 0.01;
			if (PaceAssoc > 0) BufferType = StateUrl.Top + PaceAssoc;

			if (BufferType > FontHeight.Top) BufferType = FontHeight.Top;
			if (BufferType < Maximumspeed.Top) BufferType = Maximumspeed.Top;

			PaceAssoc = TheBool1.Bottom - OnCommitted.Bottom + 0.01;
			if (PaceAssoc > 0) BufferCount = StateUrl.Bottom - PaceAssoc;

			if (BufferCount < FontHeight.Bottom) BufferCount = FontHeight.Bottom;
			if (BufferCount > Maximumspeed.Bottom) BufferCount = Maximumspeed.Bottom;

			return new FlexCel.Core.TUIRectangle(Maximumspeed.X, BufferType, Maximumspeed.Width, BufferCount - BufferType);
		}

		private  void JsonOnly(FlexCel.Core.ArraySeq  ContainerPort, CompilerAssign  Descendants, CompilerAssign  IsAmbiguous, FlexCel.Core.TUIRectangle  TestProperty1, TransformToSsa  RenderThreads, FlexCel.Core.TUIRectangle  SelectKeyword)
		{
			// Iterates ReadImageFrom from a zero guess until StartTimeUtc stops changing, with at
			// most four passes because the counter is checked after each one.
			Descendants.StartTimeUtc = 0; //Initial guess.
			int RotationMargin = 0;
			int PrevWidth;
			do
			{
				PrevWidth = Descendants.StartTimeUtc;
				ReadImageFrom(RenderThreads, TestProperty1, SelectKeyword, ContainerPort, Descendants, IsAmbiguous, null, true, true, true);
				RotationMargin++;
			}
			while (PrevWidth != Descendants.StartTimeUtc && RotationMargin <= 3);
		}

		#endregion

		#region OneAndManyOut
		private static  FlexCel.Core.TUIRectangle MyTestCleanup(FlexCel.Core.TUIRectangle  TestRegister, FlexCel.Core.TDataLabel  MobilePhone, ULongConstant  RotationY)
		{
			// Returns the area unchanged when there is no label, the label may overlap the chart,
			// or it has no stored position; && binds before ||.
			if (MobilePhone == null || MobilePhone.LabelOptions != null && MobilePhone.LabelOptions.CanOverlapWithChart || !MobilePhone.PositionZeroBased.HasValue) return TestRegister;

			// Positions the label from a zero origin inside the area; a non-empty label then gets
			// HttpCache added to its height before the strip is cut from the top with no extra
			// gap.
			var HasDocked = MobilePhone.PositionZeroBased.Value.CalcRect(new FlexCel.Core.TPointF(0, 0), TestRegister);
			if (HasDocked.Height > 0)
			{
				HasDocked.Height += RotationY.HttpCache;
			}

			return TestTables(TestRegister, HasDocked, FlexCel.Core.TChartLegendPos.Top, 0);
		}


		/// <summary>
		/// Cuts label strips for both arrays, each pass using the other array as partner; nothing
		/// changes if either array is null.
		/// </summary>
		private  FlexCel.Core.TUIRectangle TransSt(FlexCel.Core.TUIRectangle  HasChildNodes, FlexCel.Core.TUIRectangle  LoginName, FlexCel.Core.TUIRectangle  RequestQueue, BsonToken  SubProperName, CompilerAssign[]  IgnoreFailures, CompilerAssign[]  HasEndTag, ULongConstant  MidName, FlexCel.Core.TFlxChartFont  ClassName)
		{
			var OutExist = LoginName;
			if (IgnoreFailures != null && HasEndTag != null)
			{
				OutExist = CreateWithName(SubProperName, IgnoreFailures, HasEndTag, OutExist, RequestQueue, MidName, ClassName);
				OutExist = CreateWithName(SubProperName, HasEndTag, IgnoreFailures, OutExist, RequestQueue, MidName, ClassName);
			}
			return OutExist;
		}


		private  FlexCel.Core.TUIRectangle CreateWithName(BsonToken  CurrentIndent, CompilerAssign[]  DialogType, CompilerAssign[]  SendCalls, FlexCel.Core.TUIRectangle  OriginalItems, FlexCel.Core.TUIRectangle  RangeStop, ULongConstant  ShouldIgnore, FlexCel.Core.TFlxChartFont  RawValues)
		{
			for (int Index = 0; Index < DialogType.Length; Index++)
			{
				// Only entries with GetEventsInit reserve space; the partner index is capped at
				// the partner array's last element.
				if (DialogType[Index].GetEventsInit)
					OriginalItems = PrintDecimal(OriginalItems, RangeStop, CurrentIndent, DialogType[Index], SendCalls[Math.Min(Index, SendCalls.Length - 1)], ShouldIgnore, RawValues);
			}
			return OriginalItems;
		}


		private  FlexCel.Core.TUIRectangle PrintDecimal(FlexCel.Core.TUIRectangle  ModelResult, FlexCel.Core.TUIRectangle  AffectedEntity, BsonToken  InstanceCache, CompilerAssign  SomeString, CompilerAssign  SwitchToken, ULongConstant  IsConnected, FlexCel.Core.TFlxChartFont  IsShadowing)
		{
			// Labels that are missing or allowed to overlap the chart take no space.
			if (SomeString.NumLdloc == null || SomeString.NumLdloc.LabelOptions != null && SomeString.NumLdloc.LabelOptions.CanOverlapWithChart)
			{
				return ModelResult;
			}

			// The measured rectangle is kept in VarType, and the same size is then cut from the
			// side chosen by FormatLocation using the IsFire gap.
			SomeString.VarType = TestMapByte(ModelResult, SomeString.NumLdloc, InstanceCache, "Axis Title", IsShadowing, AffectedEntity);
			return TestTables(ModelResult, SomeString.VarType, FormatLocation(SomeString, SwitchToken), IsConnected.IsFire);
		}

		private static  FlexCel.Core.TChartLegendPos FormatLocation(CompilerAssign  WriteCallCount, CompilerAssign  Abstract)
		{
			// Deserialize picks a horizontal strip (Top or Bottom) rather than a vertical one
			// (Left or Right). Top, or Right for vertical strips, results when exactly one of
			// SpacesPath and NestedTypes is set.
			if (WriteCallCount.Deserialize)
			{
				if (Abstract.SpacesPath)
				{
					//Misplaced
					if (Abstract.NestedTypes) //X Y marker label
						return FlexCel.Core.TChartLegendPos.Bottom;
					return FlexCel.Core.TChartLegendPos.Top;
				}
				//Normal
				if (Abstract.NestedTypes)
				{
					return FlexCel.Core.TChartLegendPos.Top;
				}
				return FlexCel.Core.TChartLegendPos.Bottom;
			}

			//Vertical
			if (Abstract.SpacesPath)
			{
				//Misplaced
				if (Abstract.NestedTypes) //X Y marker axis
					return FlexCel.Core.TChartLegendPos.Left;
				return FlexCel.Core.TChartLegendPos.Right;
			}
			//Normal
			if (Abstract.NestedTypes)
			{
				return FlexCel.Core.TChartLegendPos.Right;
			}
			return FlexCel.Core.TChartLegendPos.Left;
		}

		private  FlexCel.Core.TUIRectangle TestMapByte(FlexCel.Core.TUIRectangle  SelectedText, FlexCel.Core.TDataLabel  CommandScript, BsonToken  IsRetryable, string Checkout, FlexCel.Core.TFlxChartFont  BirthdayDT, FlexCel.Core.TUIRectangle  PreviousLine)
		{
			// Sends the text through IsRetryable on a fresh PluginFinder and returns the finder's
			// AddOperator rectangle; the bounds may be rotated first by HasAssignment.
			var HasLog = new PluginFinder(StateClient);
			var CurrentLog = HasAssignment(CommandScript, SelectedText);

			var SetStack = new TransformToSsa(HasLog, CurrentLog, InferredTypes, PreviousLine, JsType);
			IsRetryable.ThrowIfFrozen(HasLog, SetStack);

			IsRetryable.PushNewItem(CurrentLog);
			IsRetryable.ProblemsFor(CommandScript, Checkout, BirthdayDT, IsRetryable.IsEnumerated, true);
			return HasLog.AddOperator();
		}

		private static  FlexCel.Core.TUIRectangle HasAssignment(FlexCel.Core.TDataLabel  DefaultStatus, FlexCel.Core.TUIRectangle  HasErrors)
		{
			// Without text options, or when AddFileHandler returns 0, the rectangle is returned as
			// is.
			if (DefaultStatus == null || DefaultStatus.TextOptions == null) return HasErrors;

			bool NeedValue;
			var TotalItems = TypeInfoSpecs.AddFileHandler(DefaultStatus.TextOptions.Rotation ?? 0, out NeedValue, false);
			if (TotalItems == 0) return HasErrors;

			// The value is divided by 90 to weight width against height. At 90 or -90 the weights
			// are 0 and 1, so width and height swap.
			var HasAddEntryHandler = 1 - Math.Abs(TotalItems / 90);
			var HasSubEntryHandler = Math.Abs(TotalItems / 90);

			return new FlexCel.Core.TUIRectangle(HasErrors.Left, HasErrors.Top, HasErrors.Width * HasAddEntryHandler + HasErrors.Height * HasSubEntryHandler, HasErrors.Height * HasAddEntryHandler + HasErrors.Width * HasSubEntryHandler);

		}
		#endregion

		private static  FlexCel.Core.TUIRectangle StreamId(FlexCel.Core.TUIRectangle  AggregateType, ULongConstant  IsNestedFamily, VBLanguage  FullName)
		{
			// Cuts the rectangle from Unmap2 on the side given by LogUnformatted, with the
			// IsProcessed gap.
			var Category = FullName.Unmap2();
			var AutoText = FullName.LogUnformatted();
			return TestTables(AggregateType, Category, AutoText, IsNestedFamily.IsProcessed);
		}

		/// <summary>
		/// Cuts margins.
		/// </summary>
		private static  FlexCel.Core.TUIRectangle TestTables(FlexCel.Core.TUIRectangle  SlidingTimeout, FlexCel.Core.TUIRectangle  Permanant, FlexCel.Core.TChartLegendPos  ConversationId, double ChunksCount)
		{
			// An empty strip leaves the area unchanged. Otherwise the strip's size plus the
			// ChunksCount gap is removed from the named side, and unknown positions remain
			// unchanged.
			if (Permanant.Width == 0 || Permanant.Height == 0) return SlidingTimeout;

			switch (ConversationId)
			{
				case FlexCel.Core.TChartLegendPos.Bottom:
					return FlexCel.Core.TUIRectangle.FromLTRB(SlidingTimeout.Left, SlidingTimeout.Top, SlidingTimeout.Right, SlidingTimeout.Bottom - Permanant.Height - ChunksCount);
				case FlexCel.Core.TChartLegendPos.Corner:
					// Corner always removes the strip width from the right. It also removes from
					// the top when the strip is no taller than a third of the area: with a height
					// of 300, a 50-high strip moves the top down by 50 plus the gap.
					if (Permanant.Height <= SlidingTimeout.Height / 3)
						return FlexCel.Core.TUIRectangle.FromLTRB(SlidingTimeout.Left, SlidingTimeout.Top + Permanant.Height + ChunksCount, //If legend is really short forget vertical expanding.
							SlidingTimeout.Right - Permanant.Width - ChunksCount, SlidingTimeout.Bottom);
					else
						return FlexCel.Core.TUIRectangle.FromLTRB(SlidingTimeout.Left, SlidingTimeout.Top,
							SlidingTimeout.Right - Permanant.Width - ChunksCount, SlidingTimeout.Bottom);
				case FlexCel.Core.TChartLegendPos.Top:
					return FlexCel.Core.TUIRectangle.FromLTRB(SlidingTimeout.Left, SlidingTimeout.Top + Permanant.Height + ChunksCount, SlidingTimeout.Right, SlidingTimeout.Bottom);
				case FlexCel.Core.TChartLegendPos.Right:
					return FlexCel.Core.TUIRectangle.FromLTRB(SlidingTimeout.Left, SlidingTimeout.Top, SlidingTimeout.Right - Permanant.Width - ChunksCount, SlidingTimeout.Bottom);
				case FlexCel.Core.TChartLegendPos.Left:
					return FlexCel.Core.TUIRectangle.FromLTRB(SlidingTimeout.Left + Permanant.Width + ChunksCount, SlidingTimeout.Top, SlidingTimeout.Right, SlidingTimeout.Bottom);
				default:
					return SlidingTimeout;
			}
		}

		/// <summary>
		/// True as soon as any category is a string or TRichString; false when there are no
		/// categories.
		/// </summary>
		private static bool Test3x3(FlexCel.Core.ChartSeries  Bundles)
		{
			if (Bundles.CategoriesValues == null) return false;
			for (int Ver = 0; Ver < Bundles.CategoriesValues.Length; Ver++)
			{
				if (Bundles.CategoriesValues[Ver] is string || Bundles.CategoriesValues[Ver] is FlexCel.Core.TRichString) return true;
			}
			return false;
		}

		private static  void NotJson1(FlexCel.Core.ChartSeries  AspectRatio)
		{
			// Without categories but with data, categories become 1.0 to n, one per data value.
			if (AspectRatio.CategoriesValues == null && AspectRatio.DataValues != null)
			{
				AspectRatio.CategoriesValues = new object[AspectRatio.DataValues.Length];
				for (int Plug = 0; Plug < AspectRatio.CategoriesValues.Length; Plug++)
				{
					AspectRatio.CategoriesValues[Plug] = (double)(Plug + 1);
				}
				return;
			}

			// Text categories are replaced by their 1-based position. Trailing nulls stay null,
			// but nulls before the last value are numbered: ["a","b",null] becomes [1,2,null].
			if (Test3x3(AspectRatio))
			{
				var StartingApp = true;
				for (int RequestToken = AspectRatio.CategoriesValues.Length - 1; RequestToken >= 0; RequestToken--)
				{
					if (AspectRatio.CategoriesValues[RequestToken] == null & StartingApp)  continue;
					
					StartingApp = false;
					AspectRatio.CategoriesValues[RequestToken] = (double)RequestToken + 1;
				}
			}
		}
		private  void BuildDialog( FlexCel.Core.ExcelChart ProxyType)
		{
			#region Background
			if (ProxyType.Background != null)
			{
				// Both brush and pen are disposed at the end of the using block.
				using (var BackBrush = GetTagByName(StateClient, CharSetUnicode, InferredTypes, ProxyType.Background, FlexCel.Core.Colors.White, Ordering.FieldOffset))
					using (var BackPen = ReturnPort(ProxyType.Background, FlexCel.Core.Colors.Black, Ordering.FieldOffset))
					{
						if (ProxyType.Background.RoundedCorners)
						{
							// Rounded corners are drawn by StubActivator with no clipping and a
							// 0.1 value; otherwise the area is filled and then outlined.
							StubActivator.TestOfTypeB(StateClient, InferredTypes, FlexCel.Core.TClippingStyle.None, 0.1, BackBrush, BackPen);
						}
						else
						{
							StateClient.FillRectangle(BackBrush, InferredTypes);
							StateClient.DrawRectangle(BackPen, InferredTypes.Left, InferredTypes.Top, InferredTypes.Width, InferredTypes.Height);
						}
					}
			}
			#endregion

			// The clip is set whether or not a background was drawn.
			StateClient.SetClipReplace(TryStart(InferredTypes));
		}
		private  void NotJson2(TransformToSsa SpecialVersion, FlexCel.Core.TChartPlotArea AfterRequest)
		{
			#region Frame
			// A frame fill is drawn only when a plot area with frame options exists; the brush is
			// disposed right after use.
			if (AfterRequest != null && AfterRequest.ChartFrameOptions != null)
				using (var FrameFill = GetTagByName(SpecialVersion.AdditionRole, CharSetUnicode, SpecialVersion.FixedString, AfterRequest.ChartFrameOptions, FlexCel.Core.TUIColor.Empty, Ordering.TemplateFiles))
					SpecialVersion.PerformChange(null, null, FrameFill, SpecialVersion.FixedString);
			#endregion
		}
		private  void GetIteration(TransformToSsa  Reputation, CompilerAssign  Version2, CompilerAssign  ColumnType)
		{
			// ColumnType is processed before Version2; each gets a fresh list and the other series
			// as partner, and entries without GetEventsInit are skipped.
			if (ColumnType.GetEventsInit)
			{
				var XReading = new List<double>();
				BalanceRight(Reputation, ColumnType, Version2, ColumnType.AcceptValue, XReading, CharSetUnicode.OptionsDates1904);
			}			
			if (Version2.GetEventsInit)
			{
				var JReading = new List<double>();
				BalanceRight(Reputation, Version2, ColumnType, Version2.AcceptValue, JReading, CharSetUnicode.OptionsDates1904);
			}
		}

		private  void EmitBranchable(TransformToSsa  ConstructorMap, FlexCel.Core.TChartPlotArea  FullText)
		{
			// Outlines the plot rectangle with the frame options' pen, defaulting to black, when a
			// plot area is given.
			if (FullText != null)
			{
				using (var FrameLine = ReturnPort(FullText.ChartFrameOptions, FlexCel.Core.Colors.Black, Ordering.TemplateFiles))
					ConstructorMap.AdditionRole.DrawRectangle(FrameLine, ConstructorMap.FixedString.Left, ConstructorMap.FixedString.Top, ConstructorMap.FixedString.Width, ConstructorMap.FixedString.Height);
			}
		}
	}
}
