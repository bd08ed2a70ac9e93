/*
 * Computes chart layout and draws chart backgrounds and gridlines. Layout methods take a candidate
 * plot rectangle and shrink it to leave room for data labels, axis titles, the chart title and the
 * legend. They also square the area used by pie charts. The main data-label path runs
 * HasElementType → ParseAliases → RaiseError → CreateHtml, which measures each label set
 * (DocumentQuery) and trims the horizontal (GetNextFolding) and vertical (ResolveValue) bounds.
 * Axis titles go through AppendHeaders → StopTimer → TestReadString, and PartialCycle removes each
 * measured block from one side. Gridlines are drawn by AddChange → WriteStream → GetFile →
 * HasLineInfo, which share one sorted list of positions that have already been drawn.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Pdf;

#pragma warning disable 1591
namespace FlexCel.Render
{
	internal partial class NLogEvents: PortableServer
	{
		#region AddTitle
		/// <summary>
		/// Returns ShowBaseTypes, tightened on each side to the area that ParseAliases needs for
		/// labels, grown by MeetingLink.SafeMode. A side only moves inward, never outward. If
		/// either label array is null, the rectangle comes back unchanged. When CopyMerged is set,
		/// each moved side gets an extra inset; which inset is used depends on whether IsFixedSize
		/// and SetIsSpecified share that edge.
		/// </summary>
		private TUIRectangle HasElementType(FlexCel.Core.JsonException DocumentLength, TChartAxis[] IsNonUserCode, UserCast[] IsTrue, UserCast[] ReadEmailIndex, ConfigB MyCookie, ref object[][] CountryType, BitSet MeetingLink, TUIRectangle SetIsSpecified,
			TUIRectangle ShowBaseTypes, TUIRectangle IsFixedSize, bool CopyMerged, TUIRectangle IsExpando)
		{
			// The result starts as the full available rectangle, and each of the four checks below
			// can pull in one edge.
			TUIRectangle internalPos = ShowBaseTypes;


			if (IsTrue != null && ReadEmailIndex != null)
			{
				TUIRectangle Need = ParseAliases(DocumentLength, SetIsSpecified, ShowBaseTypes, IsNonUserCode, MyCookie, ref CountryType, MeetingLink, IsExpando, IsTrue, ReadEmailIndex);

				// The left edge moves only when the needed area minus the safety margin starts to
				// the right of the current left. Example: Need.X=30, SafeMode=5, internalPos.X=10
				// gives a new X of 25.
				if (Need.X - MeetingLink.SafeMode > internalPos.X)
				{
					double newx = Need.X - MeetingLink.SafeMode;
					if (CopyMerged)
					{
						if (IsFixedSize.Left == SetIsSpecified.Left) //If it is shared, do not intersect. Radar chart is an example, as axis are on the limits.
							newx += MeetingLink.LabelToken;
						else
							newx += MeetingLink.NotSerialized;
					}

					// The old right edge is saved before X changes so that Width can be rebuilt.
					// Setting X alone would shift the whole rectangle instead of moving just its
					// left side.
					double Right = internalPos.Right;
					internalPos.X = newx;
					internalPos.Width = Right - newx;
				}

				if (Need.Y - MeetingLink.SafeMode > internalPos.Y)
				{
					double newy = Need.Y - MeetingLink.SafeMode;
					if (CopyMerged)
					{
						if (IsFixedSize.Top == SetIsSpecified.Top) //If it is shared, do not intersect. Radar chart is an example, as axis are on the limits.
							newy += MeetingLink.ThreadPoolType;
						else
							newy += MeetingLink.TypeId;
					}

					// The old bottom is saved for the same reason, so that moving the top does not
					// also move the bottom.
					double Bottom = internalPos.Bottom;
					internalPos.Y = newy;
					internalPos.Height = Bottom - newy;
				}
				// The right and bottom edges come from Need.Right/Bottom plus SafeMode. They
				// shrink Width and Height directly, because X and Y have already been settled by
				// the checks above.
				if (Need.Right + MeetingLink.SafeMode < internalPos.Right)
				{
					internalPos.Width = Need.Right + MeetingLink.SafeMode - internalPos.X;
					if (CopyMerged)
					{
						if (IsFixedSize.Right == SetIsSpecified.Right) //If it is shared, do not intersect. Radar chart is an example, as axis are on the limits.
							internalPos.Width -= MeetingLink.LabelToken;
						else
							internalPos.Width -= MeetingLink.NotSerialized;
					}
				}
				if (Need.Bottom + MeetingLink.SafeMode < internalPos.Bottom)
				{
					internalPos.Height = Need.Bottom + MeetingLink.SafeMode - internalPos.Y;
					if (CopyMerged)
					{
						if (IsFixedSize.Bottom == SetIsSpecified.Bottom) //If it is shared, do not intersect. Radar chart is an example, as axis are on the limits.
							internalPos.Height -= MeetingLink.ThreadPoolType;
						else
							internalPos.Height -= MeetingLink.TypeId;
					}
				}
			}
			return internalPos;
		}


		/// <summary>
		/// Insets ShortValue by Actual on every side where it lies within 1 unit of MaxTimeToLive's
		/// matching edge. Example: both lefts at 10, Actual=4 gives a new left of 14; sides further
		/// apart keep their position.
		/// </summary>
		private TUIRectangle MixinsArgs(TUIRectangle MaxTimeToLive, TUIRectangle ShortValue, double Actual)
		{
			double dleft = Math.Abs(ShortValue.Left - MaxTimeToLive.Left) < 1 ? Actual : 0;
			double dtop = Math.Abs(ShortValue.Top - MaxTimeToLive.Top) < 1 ? Actual : 0;
			double dright = Math.Abs(ShortValue.Right - MaxTimeToLive.Right) < 1 ? Actual : 0;
			double dbottom = Math.Abs(ShortValue.Bottom - MaxTimeToLive.Bottom) < 1 ? Actual : 0;

			return TUIRectangle.FromLTRB(ShortValue.Left + dleft, ShortValue.Top + dtop, ShortValue.Right - dright, ShortValue.Bottom - dbottom);
		}

		#endregion

		#region ResizeForDl
		/// <summary>
		/// Returns MessageCounter unchanged when there are no axes; otherwise RaiseError computes
		/// the space left after the axis data labels.
		/// </summary>
		private TUIRectangle ParseAliases(FlexCel.Core.JsonException Address, TUIRectangle MapFunction, TUIRectangle MessageCounter, TChartAxis[] Paused, ConfigB NavigateBack, ref object[][] IsPrimary, BitSet MaxDocuments,
			TUIRectangle Statements, UserCast[] CodeSize, UserCast[] ParentNode)
		{
			TUIRectangle result = MessageCounter;

			if (Paused != null && Paused.Length > 0)
			{
				result = RaiseError(Address, Paused, NavigateBack, result, MapFunction, ref IsPrimary, Statements, CodeSize, ParentNode);
			}

			return result;
		}
		/// <summary>
		/// When any series is a pie, makes the LTRB box square by trimming the longer dimension
		/// equally on both sides. Example: (0,0,100,60) gives dx=100 and dy=60, so 20 is taken off
		/// each side: (20,0,80,60). Otherwise the box is returned as given.
		/// </summary>
		private TUIRectangle TestOutInline(TChartOptions[] MediaBlocks, double TcpSecEndPoint, double PrivateWrite, double HasLayout, double County)
		{
			for (int i = 0; i < MediaBlocks.Length; i++)
				if (MediaBlocks[i].ChartType == TChartType.Pie)
				{
					double dx = Math.Abs(HasLayout - TcpSecEndPoint);
					double dy = Math.Abs(County - PrivateWrite);
					if (dx > dy)
					{
						TcpSecEndPoint += (dx - dy) / 2;
						HasLayout -= (dx - dy) / 2;
					}
					else
					{
						PrivateWrite += (dy - dx) / 2;
						County -= (dy - dx) / 2;
					}
					return TUIRectangle.FromLTRB(TcpSecEndPoint, PrivateWrite, HasLayout, County);
				}

			return TUIRectangle.FromLTRB(TcpSecEndPoint, PrivateWrite, HasLayout, County);
		}

		/// <summary>
		/// Shrinks People into a centered square for pie charts that need room around the pie:
		/// several series, a doughnut, or a single series whose data labels are Auto, AutoPie or
		/// Outside. Non-pie charts and other single pies are returned as they are.
		/// </summary>
		private static TUIRectangle AtomHat4(TChartOptions[] UpVotes, TDataLabel RegisterUrl, TUIRectangle People)
		{
			bool IsPie;
			bool IsDoughnut;
			GetMonthNumber(UpVotes, out IsPie, out IsDoughnut);
			if (!IsPie)
				return People;

			// MultipleSeries is reused as a general flag for whether the pie must be shrunk, not
			// only for the series count.
			bool MultipleSeries = UpVotes.Length > 1;

			//If we automatically calculated the position of the data labels, we need to begin the chart smaller so they have proper space when drawing (as we calculate their size)
			if (!MultipleSeries && RegisterUrl != null && RegisterUrl.LabelOptions != null)
			{
				TDataLabelPosition pos = RegisterUrl.LabelOptions.Position;
				if (IsDoughnut || pos == TDataLabelPosition.Auto || pos == TDataLabelPosition.AutoPie || pos == TDataLabelPosition.Outside)
					MultipleSeries = true;
			}

			if (MultipleSeries)
				return SetIsRequired(People);

			return People;
		}

		/// <summary>
		/// Builds a square of side Width*0.875-2.8 (clamped at 0), centered inside a square of side
		/// |Width| placed at MemberName's corner. Height is ignored. Example: width 100 gives
		/// pieSize 84.7, offset by 7.65 on each axis.
		/// </summary>
		private static TUIRectangle SetIsRequired(TUIRectangle MemberName)
		{
			double dim = Math.Abs(MemberName.Width);

			double pieSize = dim * 0.875 - 2.8; //2.8 = dl margins

			if (pieSize < 0)
				pieSize = 0;

			// The same (dim-pieSize)/2 offset is used for X and Y, so the result is centered
			// vertically only when MemberName is itself square.
			return new TUIRectangle(MemberName.X + (dim - pieSize) / 2, MemberName.Y + (dim - pieSize) / 2, pieSize, pieSize);
		}
		#endregion

		#region Misc
		/// <summary>
		/// Reports whether any series is a pie (DateTime2) and whether any of those pies is a
		/// doughnut (PageCount). The scan stops early once both are known; with an empty array,
		/// both stay false.
		/// </summary>
		private static void GetMonthNumber(TChartOptions[] NullPointer, out bool DateTime2, out bool PageCount)
		{

			DateTime2 = false;
			PageCount = false;

			for (int i = 0; i < NullPointer.Length; i++)
			{
				if (NullPointer[i].ChartType == TChartType.Pie)
				{
					DateTime2 = true;
					TPieChartOptions pie = NullPointer[i] as TPieChartOptions;
					if (pie != null && pie.IsDoughnut)
						PageCount = true;
				}
				if (DateTime2 && PageCount)
					return;
			}

			return;
		}
		#endregion

		/// <summary>
		/// Measures the horizontal and vertical axis label sets and returns RuntimeVersion trimmed
		/// to fit them. It then copies the computed label offsets back into SpaRoom4 and AreaName.
		/// </summary>
		private TUIRectangle RaiseError(FlexCel.Core.JsonException ServerHi, TChartAxis[] SwitchSections, ConfigB AllModes, TUIRectangle RuntimeVersion,
			TUIRectangle RetrieveRowKey, ref object[][] IsThreadSafe, TUIRectangle MaximumItems, UserCast[] SpaRoom4, UserCast[] AreaName)
		{
			TUIRectangle innerRect = RuntimeVersion;

			// This rectangle has the same size as RetrieveRowKey but is shifted by half its width
			// and height. It is the reference frame that labels are laid out against.
			TUIRectangle DataLabelsRect = new TUIRectangle(RetrieveRowKey.X + RetrieveRowKey.Width / 2, RetrieveRowKey.Y + RetrieveRowKey.Height / 2, RetrieveRowKey.Width, RetrieveRowKey.Height);

			UserCast[] HDataLabels, VDataLabels;
			int[] HIndexes, VIndexes;
			// EndPutBlock fills the horizontal label set, with its indexes and the vertical
			// indexes. TestPlugins then uses those horizontal results to build the vertical label
			// set, so this order is required.
			EndPutBlock(DataLabelsRect, ServerHi, AllModes.CurrentAwaiter, AllModes.AssemblyList, AllModes.MethodImpl, SwitchSections,
					out HIndexes, out HDataLabels, out VIndexes, ref IsThreadSafe);

			TestPlugins(DataLabelsRect, ServerHi, AllModes.CurrentAwaiter, AllModes.AssemblyList, AllModes.MethodImpl, SwitchSections, HIndexes, HDataLabels, out VDataLabels);

			// A frame twice the plot size, with the same top-left corner. Labels are drawn into it
			// for measurement only, so they are not clipped by the real plot size.
			TUIRectangle chartFakeRect = new TUIRectangle(RetrieveRowKey.Left, RetrieveRowKey.Top, RetrieveRowKey.Width * 2, RetrieveRowKey.Height * 2);

			// Vertical labels are trimmed first and horizontal labels second. Each pass starts
			// from the rectangle the previous one returned, so the second trim can only cut
			// further.
			innerRect = CreateHtml(ServerHi, RetrieveRowKey, chartFakeRect, MaximumItems, VDataLabels, DataLabelsRect, HDataLabels, innerRect);

			innerRect = CreateHtml(ServerHi, RetrieveRowKey, chartFakeRect, MaximumItems, HDataLabels, DataLabelsRect, VDataLabels, innerRect);

			// Offsets are copied back element by element up to the shorter array, so any extra
			// elements keep their earlier offset.
			if (SpaRoom4 != null && VDataLabels != null)
				for (int i = 0; i < Math.Min(SpaRoom4.Length, VDataLabels.Length); i++)
				{
					SpaRoom4[i].Offset = VDataLabels[i].Offset;
				}

			if (AreaName != null && HDataLabels != null)
				for (int i = 0; i < Math.Min(AreaName.Length, HDataLabels.Length); i++)
				{
					AreaName[i].Offset = HDataLabels[i].Offset;
				}

			return innerRect;
		}

		/// <summary>
		/// For each enabled label set in Expando, renders it into a throwaway path to find its
		/// bounds, then narrows IsDebugEnabled horizontally and vertically. PortType entries are
		/// paired by index; when PortType is shorter, its last entry is reused.
		/// </summary>
		private TUIRectangle CreateHtml(FlexCel.Core.JsonException TotalAmount, TUIRectangle Selected, TUIRectangle DbBinaryType, TUIRectangle AccessorSecond, UserCast[] Expando, TUIRectangle ShowSelection,
			UserCast[] PortType, TUIRectangle IsDebugEnabled)
		{
			TUIRectangle adjustedBorders = IsDebugEnabled;

			for (int i = 0; i < Expando.Length; i++)
			{
				if (Expando[i].PlaceHolder1)
				{
					// A fresh path per set means each measurement covers only that set's labels.
					WriteProcessor graphicsPath = new WriteProcessor(MockLog);
					TraceModule result = new TraceModule(graphicsPath, DbBinaryType, WebSocketFunc, AccessorSecond, EscapeChar);

					TUIRectangle mFakeFormatSize = ShowSelection;
					DocumentQuery(TotalAmount, Expando[i], PortType[Math.Min(i, PortType.Length - 1)], DbBinaryType, result, mFakeFormatSize);

					// The thin 0.1 rectangles mark the center line of Selected. GetNextFolding and
					// ResolveValue will not move an edge past that center, so the plot keeps at
					// least its middle.
					adjustedBorders = GetNextFolding(adjustedBorders, Selected, graphicsPath.SubscribeCore(), mFakeFormatSize, new TUIRectangle((Selected.Left + Selected.Right) / 2, 0, 0.1, 0.1));
					adjustedBorders = ResolveValue(adjustedBorders, Selected, graphicsPath.SubscribeCore(), mFakeFormatSize, new TUIRectangle(0, (Selected.Top + Selected.Bottom) / 2, 0.1, 0.1));
				}
			}
			return adjustedBorders;
		}

		/// <summary>
		/// Narrows SwitchToken horizontally by how far the measured bounds (MyCollection) spill
		/// past SendEmails on the left and on the right, measured from Regular's edges. Y and
		/// Height are kept. An empty measurement leaves the rectangle unchanged.
		/// </summary>
		private static TUIRectangle GetNextFolding(TUIRectangle SwitchToken, TUIRectangle Regular, TUIRectangle MyCollection, TUIRectangle SendEmails, TUIRectangle LogUserName)
		{
			if (MyCollection.Width == 0 || MyCollection.Height == 0)
				return SwitchToken;

			double Left = Regular.X;
			double Right = Regular.Right;

			// The 0.01 makes even an exact edge match count as spill. Example: SendEmails.Left=10
			// and measured Left=4 give dx=6.01, so Left becomes Regular.Left+6.01.
			double dx = SendEmails.Left - MyCollection.Left + 0.01;
			if (dx > 0) //error tolerance
				Left = Regular.Left + dx;
			if (Left > LogUserName.Left)
				Left = LogUserName.Left;
			// These clamps apply after the spill adjustment, so Left ends no further right than
			// the center marker and no further left than SwitchToken.Left.
			if (Left < SwitchToken.Left) //Do not go outside the available space.
				Left = SwitchToken.Left;

			dx = MyCollection.Right - SendEmails.Right + 0.01;
			if (dx > 0) //error tolerance
				Right = Regular.Right - dx;
			if (Right < LogUserName.Right)
				Right = LogUserName.Right;
			if (Right > SwitchToken.Right) //Do not go outside the available space.
				Right = SwitchToken.Right;

			return new TUIRectangle(
				Left,
				SwitchToken.Y,
				Right - Left,
				SwitchToken.Height);
		}

		/// <summary>
		/// Vertical counterpart of GetNextFolding. It moves Top and Bottom by how far the measured
		/// bounds pass KindName, caps them at the center marker UserMapper, and keeps them within
		/// FieldType. X and Width are kept.
		/// </summary>
		private static TUIRectangle ResolveValue(TUIRectangle FieldType, TUIRectangle OnceProperties, TUIRectangle InMainThread, TUIRectangle KindName, TUIRectangle UserMapper)
		{
			if (InMainThread.Width == 0 || InMainThread.Height == 0)
				return FieldType;

			double Top = OnceProperties.Y;
			double Bottom = OnceProperties.Bottom;

			double dy = KindName.Top - InMainThread.Top + 0.01;
			if (dy > 0) //error tolerance
				Top = OnceProperties.Top + dy;
			if (Top > UserMapper.Top) //Do not make it too big
				Top = UserMapper.Top;
			if (Top < FieldType.Top)
				Top = FieldType.Top;

			dy = InMainThread.Bottom - KindName.Bottom + 0.01;
			if (dy > 0) //error tolerance
				Bottom = OnceProperties.Bottom - dy;
			if (Bottom < UserMapper.Bottom) //Do not make it too big
				Bottom = UserMapper.Bottom;
			if (Bottom > FieldType.Bottom)
				Bottom = FieldType.Bottom;

			return new TUIRectangle(FieldType.X, Top, FieldType.Width, Bottom - Top);
		}

		/// <summary>
		/// Lays out one label set against its paired set, starting from Offset 0. The layout is
		/// repeated while GetAccessor keeps changing Offset, for at most four passes, because label
		/// borders can change label size and therefore the room they need.
		/// </summary>
		private void DocumentQuery(FlexCel.Core.JsonException IsReadyForSend, UserCast CanceledText, UserCast TokenEndpoint, TUIRectangle IsRuntime, TraceModule DisposeCalled, TUIRectangle Uppercase)
		{
			CanceledText.Offset = 0;

			//borders can affect the size of the labels, and therefore, the need for more room...
			int it = 0;
			int oldOffset;
			do
			{
				oldOffset = CanceledText.Offset;
				GetAccessor(DisposeCalled, IsRuntime, Uppercase, IsReadyForSend, CanceledText, TokenEndpoint, null, true, true, true);
				it++;
			} while (oldOffset != CanceledText.Offset && it <= 3); //T3SL4.5 formula C5 example requires 3 cycles.
		}
		#region Title
		/// <summary>
		/// Removes the chart title's height, plus the TypeOfToken.CorArrayValue margin, from the
		/// top of SerializerType. Nothing is removed when there is no title, when it may overlap
		/// the chart, or when it has no position.
		/// </summary>
		private TUIRectangle IsDbReference(TUIRectangle SerializerType, TDataLabel Descendents, BitSet TypeOfToken)
		{
			if (Descendents == null || Descendents.LabelOptions != null && Descendents.LabelOptions.CanOverlapWithChart || !Descendents.PositionZeroBased.HasValue)
				return SerializerType;

			// The title rectangle is computed from the origin, so only its size matters for the
			// top trim below.
			TUIRectangle LabelPos = Descendents.PositionZeroBased.Value.CalcRect(new TPointF(0, 0), SerializerType);

			if (LabelPos.Height > 0)
				LabelPos.Height += TypeOfToken.CorArrayValue; //Extra margin.

			return PartialCycle(SerializerType, LabelPos, TChartLegendPos.Top, 0);
		}
		#endregion

		#region Legend

		/// <summary>
		/// Trims ItemId for axis titles in both arrays. Each AppendHeaders pass treats one array as
		/// the titles being placed and the other as their paired axes. The second pass starts from
		/// the rectangle returned by the first.
		/// </summary>
		private TUIRectangle LoadIcon(TUIRectangle ProxyType, TUIRectangle ItemId, TUIRectangle ScanAndOrder, ConfigB LoginLabel,
			UserCast[] Magenta, UserCast[] HasOutModifier, BitSet IsNative, TFlxChartFont ErrorSubcode)
		{
			TUIRectangle legendPos = ItemId;

			if (Magenta != null && HasOutModifier != null)
			{
				legendPos = AppendHeaders(LoginLabel, Magenta, HasOutModifier, legendPos, ScanAndOrder, IsNative, ErrorSubcode);
				legendPos = AppendHeaders(LoginLabel, HasOutModifier, Magenta, legendPos, ScanAndOrder, IsNative, ErrorSubcode);
			}

			return legendPos;
		}

		/// <summary>
		/// Applies StopTimer for each enabled element of LogWriter, carrying the shrinking
		/// rectangle from one element to the next. TokenIssuer's index is clamped to its last
		/// element.
		/// </summary>
		private TUIRectangle AppendHeaders(ConfigB Maximize, UserCast[] LogWriter, UserCast[] TokenIssuer, TUIRectangle IsToken, TUIRectangle Initializer, BitSet CursorId, TFlxChartFont Responses)
		{
			for (int i = 0; i < LogWriter.Length; i++)
			{
				if (LogWriter[i].PlaceHolder1)
				{
					IsToken = StopTimer(IsToken, Initializer, Maximize, LogWriter[i], TokenIssuer[Math.Min(i, TokenIssuer.Length - 1)], CursorId, Responses);
				}
			}

			return IsToken;
		}

		private TUIRectangle StopTimer(TUIRectangle PapePolicies, TUIRectangle Models, ConfigB Filepath, UserCast IncludeMdc, UserCast SelectedNodes, BitSet AreChanged, TFlxChartFont Quotes)
		{
			// Titles that are missing or allowed to overlap the chart take no space.
			if (IncludeMdc.RootFrame == null || IncludeMdc.RootFrame.LabelOptions != null && IncludeMdc.RootFrame.LabelOptions.CanOverlapWithChart)
				return PapePolicies;

			// The measured title box is stored on the element in SpeedOrders, so it stays
			// available after layout.
			IncludeMdc.SpeedOrders = TestReadString(PapePolicies, IncludeMdc.RootFrame, Filepath, "Axis Title", Quotes, Models);

			// The side the title occupies comes from BindWhere, with AreChanged.ImportFromFile as
			// the gap.
			return PartialCycle(PapePolicies, IncludeMdc.SpeedOrders, BindWhere(IncludeMdc, SelectedNodes), AreChanged.ImportFromFile);
		}

		/// <summary>
		/// Picks the side for an axis title. When Recovering.NativeColor is set, the answer is Top
		/// if exactly one of TimeoutDefault's Startsym and SdkVersion is set, otherwise Bottom.
		/// When NativeColor is not set, the same rule gives Right or Left. Setting both flags
		/// cancels out, giving the same side as setting neither.
		/// </summary>
		private TChartLegendPos BindWhere(UserCast Recovering, UserCast TimeoutDefault)
		{
			if (Recovering.NativeColor)
			{
				//vertical
				if (TimeoutDefault.Startsym)
				{
					if (TimeoutDefault.SdkVersion)
						return TChartLegendPos.Bottom;

					return TChartLegendPos.Top;
				}

				if (TimeoutDefault.SdkVersion)
					return TChartLegendPos.Top;

				return TChartLegendPos.Bottom;
			}

			if (TimeoutDefault.Startsym)
			{
				if (TimeoutDefault.SdkVersion)
					return TChartLegendPos.Left;

				return TChartLegendPos.Right;
			}

			if (TimeoutDefault.SdkVersion)
				return TChartLegendPos.Right;

			return TChartLegendPos.Left;
		}

		/// <summary>
		/// Measures the text of RotationX by rendering it through BasisSet into a throwaway path
		/// and returning that path's bounds. The layout size is first enlarged for rotation by
		/// MultiPoint.
		/// </summary>
		private TUIRectangle TestReadString(TUIRectangle OpenDocuments, TDataLabel RotationX, ConfigB BasisSet, string ImagePathName, TFlxChartFont ShouldBeMapped, TUIRectangle LastException)
		{
			WriteProcessor result = new WriteProcessor(MockLog);
			TUIRectangle TextSize = MultiPoint(RotationX, OpenDocuments);
			TraceModule TestGabb = new TraceModule(result, TextSize, WebSocketFunc, LastException, EscapeChar);

			// BasisSet receives the output target, then the size, then the text to render; the
			// bounds are read only after rendering.
			BasisSet.TestOneInt32(result, TestGabb);
			BasisSet.ReadSemantics(TextSize);
			BasisSet.RenderSection(RotationX, ImagePathName, ShouldBeMapped, BasisSet.Committed1, true);

			return result.SubscribeCore();
		}


		/// <summary>
		/// Estimates the box taken by rotated text by blending width and height linearly with the
		/// angle, not with true sine and cosine. Example: 45° on 100×20 gives 60×60, and 90° simply
		/// swaps the two. Without a label, options or rotation, Twitter is returned unchanged.
		/// </summary>
		private TUIRectangle MultiPoint(TDataLabel TestProperty1, TUIRectangle Twitter)
		{
			if (TestProperty1 == null || TestProperty1.TextOptions == null)
				return Twitter;

			bool swapXY;
			double angle = GetMoreMessage.GetReason(TestProperty1.TextOptions.Rotation.GetValueOrDefault(), out swapXY, false);
			if (angle == 0)
				return Twitter;

			double iCos = 1 - Math.Abs(angle / 90);
			double iSin = Math.Abs(angle / 90);

			return new TUIRectangle(Twitter.Left, Twitter.Top,
				Twitter.Width * iCos + Twitter.Height * iSin,
				Twitter.Height * iCos + Twitter.Width * iSin);
		}
		/// <summary>
		/// Trims ShowSpinner by the legend block that NonSerialized reports on its reported side,
		/// with LibraryVersion.Master as the gap.
		/// </summary>
		private TUIRectangle UpdateSubject(TUIRectangle ShowSpinner, BitSet LibraryVersion, JContainer NonSerialized)
		{
			TUIRectangle AvailableSpace = NonSerialized.GetOutput();
			TChartLegendPos Pos3D = NonSerialized.GetLineRange();

			return PartialCycle(ShowSpinner, AvailableSpace, Pos3D, LibraryVersion.Master);
		}


		/// <summary>
		/// Removes the block AppAppConfig's size plus the gap CreditCard from the side of FooValue
		/// named by FailCounter. An empty block, NotDocked or any other value leaves FooValue
		/// unchanged. Example: Foo (0,0,200,150) with a 40×30 block on Right and gap 5 gives
		/// (0,0,155,150).
		/// </summary>
		private static TUIRectangle PartialCycle(TUIRectangle FooValue, TUIRectangle AppConfig, TChartLegendPos FailCounter, double CreditCard)
		{
			if (AppConfig.Width == 0 || AppConfig.Height == 0)
				return FooValue;

			switch (FailCounter)
			{
				case TChartLegendPos.Bottom: return TUIRectangle.FromLTRB(FooValue.Left, FooValue.Top, FooValue.Right, FooValue.Bottom - AppConfig.Height - CreditCard);
				case TChartLegendPos.Corner:
					// For a corner block, the top is also trimmed only when the block is at most a
					// third of the available height. Taller blocks take space from the right side
					// only.
					if (AppConfig.Height <= FooValue.Height / 3)
						return TUIRectangle.FromLTRB(FooValue.Left, FooValue.Top + AppConfig.Height + CreditCard, FooValue.Right - AppConfig.Width - CreditCard, FooValue.Bottom);

					return TUIRectangle.FromLTRB(FooValue.Left, FooValue.Top, FooValue.Right - AppConfig.Width - CreditCard, FooValue.Bottom);

				case TChartLegendPos.Top: return TUIRectangle.FromLTRB(FooValue.Left, FooValue.Top + AppConfig.Height + CreditCard, FooValue.Right, FooValue.Bottom);

				case TChartLegendPos.Right: return TUIRectangle.FromLTRB(FooValue.Left, FooValue.Top, FooValue.Right - AppConfig.Width - CreditCard, FooValue.Bottom);

				case TChartLegendPos.Left: return TUIRectangle.FromLTRB(FooValue.Left + AppConfig.Width + CreditCard, FooValue.Top, FooValue.Right, FooValue.Bottom);

				case TChartLegendPos.NotDocked:
				default: return FooValue;
			}
		}


		#endregion

		#region Data Tables.

		/// <summary>
		/// Returns true if the categories contain any string value.
		/// </summary>
		private bool MaxAggregate(FlexCel.Core.ChartSeries IndexBounds)
		{

			if (IndexBounds.CategoriesValues == null)
				return false;

			// Null entries are neither strings nor rich strings, so they never make this return
			// true.
			for (int i = 0; i < IndexBounds.CategoriesValues.Length; i++)
			{
				if (IndexBounds.CategoriesValues[i] is string || IndexBounds.CategoriesValues[i] is TRichString)
					return true;
			}

			return false;
		}

		/// <summary>
		/// If the categories were empty, make them the 1..n sequence (used for a few charts types).
		/// </summary>
		private void ThrowIfFrozen(FlexCel.Core.ChartSeries ItemType)
		{

			// With no categories but with data, categories become 1.0, 2.0, … one per data value,
			// and nothing else is checked.
			if (ItemType.CategoriesValues == null && ItemType.DataValues != null)
			{
				ItemType.CategoriesValues = new object[ItemType.DataValues.Length];
				for (int i = 0; i < ItemType.CategoriesValues.Length; i++)
					ItemType.CategoriesValues[i] = (i + 1.0);
				return;
			}

			// When any category is text, all categories from the first up to the last non-null one
			// are replaced by their 1-based position. Trailing nulls are kept. Example: ["a",
			// null, "b", null] becomes [1.0, 2.0, 3.0, null].
			if (MaxAggregate(ItemType))
			{
				//if categories were empty, set to 1,2,3,4,5.
				bool AllEmpty = true;
				for (int i = ItemType.CategoriesValues.Length - 1; i >= 0; i--)
				{
					if (ItemType.CategoriesValues[i] == null && AllEmpty) continue;
					AllEmpty = false;
					ItemType.CategoriesValues[i] = ((double)(i + 1)); //(1,2,3,4,5...)
				}
			}
		}
		#endregion

		#region Fast Drawing
		/// <summary>
		/// Paints the chart background into WebSocketFunc: a white-default brush and a
		/// black-default pen, drawn either as rounded corners or as a fill followed by an outline.
		/// The fill comes first so that the outline stays visible. Both brush and pen are disposed
		/// afterwards, and the final MockLog call runs even without a background.
		/// </summary>
		private void GetCertificate(FlexCel.Core.ExcelChart IsResuming)
		{
			//Background & foreground
			if (IsResuming.Background != null)
			{
				using (FlexCel.Core.TUIBrush b = CanBuildFrom(MockLog, Conflict, WebSocketFunc, IsResuming.Background, FlexCel.Core.Colors.White, InsideBehavior.Formatters))
				using (FlexCel.Core.TUIPen p = TryAction(IsResuming.Background, FlexCel.Core.Colors.Black, InsideBehavior.Formatters))
				{
					if (IsResuming.Background.RoundedCorners)
					{
						InsertCommand.MatchFor(MockLog, WebSocketFunc, FlexCel.Core.TClippingStyle.None, 0.1, b, p);
					}
					else
					{
						MockLog.LengthIs2(b, WebSocketFunc);
						MockLog.GetArrayRank(p, WebSocketFunc.Left, WebSocketFunc.Top, WebSocketFunc.Width, WebSocketFunc.Height);
					}
				}
			}

			MockLog.Percent1(FindRelated(WebSocketFunc));
		}
		/// <summary>
		/// Fills the plot area's frame into the module's box with a brush whose default color is
		/// empty; nothing is drawn when there are no frame options.
		/// </summary>
		private void MakeText(TraceModule InnerValidator, FlexCel.Core.TChartPlotArea RefNum)
		{
			if (RefNum != null && RefNum.ChartFrameOptions != null)
			{
				using (FlexCel.Core.TUIBrush b = CanBuildFrom(InnerValidator.GoodXri, Conflict, InnerValidator.FlowBox, RefNum.ChartFrameOptions, FlexCel.Core.TUIColor.Empty, InsideBehavior.Assignment))
				{
					InnerValidator.AddCompilation(null, null, b, InnerValidator.FlowBox);
				}
			}
		}

		/// <summary>
		/// Draws the gridlines of both axes. Each axis gets its own empty list of used positions,
		/// so repeated positions are removed within one axis but not across the two axes.
		/// </summary>
		private void AddChange(TraceModule VerifyText, UserCast AdjustTime, UserCast RawOptions)
		{

			if (RawOptions.PlaceHolder1)
			{
				List<double> markerUsed = new List<double>();
				WriteStream(VerifyText, RawOptions, AdjustTime, RawOptions.WorkingSet, markerUsed, Conflict.OptionsDates1904);
			}

			if (AdjustTime.PlaceHolder1)
			{
				List<double> markerUsed = new List<double>();
				WriteStream(VerifyText, AdjustTime, RawOptions, AdjustTime.WorkingSet, markerUsed, Conflict.OptionsDates1904);
			}
		}

		/// <summary>
		/// Outlines the plot area's box with a pen whose default color is black.
		/// </summary>
		private void WriteConstant(TraceModule ByNameLookup, FlexCel.Core.TChartPlotArea Navigate)
		{

			if (Navigate != null)
			{
				using (FlexCel.Core.TUIPen p = TryAction(Navigate.ChartFrameOptions, FlexCel.Core.Colors.Black, InsideBehavior.Assignment))
				{
					ByNameLookup.GoodXri.GetArrayRank(p, ByNameLookup.FlowBox.Left, ByNameLookup.FlowBox.Top, ByNameLookup.FlowBox.Width, ByNameLookup.FlowBox.Height);
				}
			}
		}

		/// <summary>
		/// Draws one axis's gridlines in three passes that share the IsClosed list. The first major
		/// pass only records positions and draws nothing. The minor pass then skips positions
		/// already recorded. Finally the list is cleared and the major lines are drawn, so minor
		/// lines never duplicate major ones.
		/// </summary>
		private void WriteStream(TraceModule CacheHits, UserCast ServiceTypes, UserCast ToplevelTypes, double IsGranted, List<double> IsClosed, bool IsNotNull)
		{


			if (!ServiceTypes.PlaceHolder1)
				return;

			if (ServiceTypes.CodeWrite != null && ServiceTypes.CodeWrite.MajorGridLines != null)
			{
				using (FlexCel.Core.TUIPen pen = AsFailed(ServiceTypes.CodeWrite))
				{
					if (pen != null)
					{
						GetFile(CacheHits, pen, CacheHits.FlowBox, ServiceTypes, ToplevelTypes, ServiceTypes.BorderFrame, IsGranted, IsClosed, IsNotNull, ServiceTypes.ReqTimedOut, false, false);
					}
				}
			}

			// Minor pass: the list is non-empty from the first pass, and the last argument allows
			// the special minor spacing in HasLineInfo.
			if (ServiceTypes.CodeWrite != null && ServiceTypes.CodeWrite.MinorGridLines != null)
			{
				using (FlexCel.Core.TUIPen pen = GetGamma(ServiceTypes.CodeWrite))
				{
					if (pen != null)
					{
						GetFile(CacheHits, pen, CacheHits.FlowBox, ServiceTypes, ToplevelTypes, ServiceTypes.JobName, IsGranted, IsClosed, IsNotNull, ServiceTypes.LaunchCount, true, true);
					}
				}
			}

			if (ServiceTypes.CodeWrite != null && ServiceTypes.CodeWrite.MajorGridLines != null)
			{
				using (FlexCel.Core.TUIPen pen = AsFailed(ServiceTypes.CodeWrite))
				{
					if (pen != null)
					{
						// The list is cleared so that major lines are not suppressed by their own
						// earlier positions or by minor positions.
						IsClosed.Clear();
						GetFile(CacheHits, pen, CacheHits.FlowBox, ServiceTypes, ToplevelTypes, ServiceTypes.BorderFrame, IsGranted, IsClosed, IsNotNull, ServiceTypes.ReqTimedOut, true, false);
					}
				}
			}
		}

		/// <summary>
		/// Walks the lines of one gridline set, one step of InputItems at a time. Each line's value
		/// is deduplicated through the sorted IsEndTag list, and a line is drawn only when
		/// RichStatus is set. A step of zero or less draws nothing.
		/// </summary>
		private static void GetFile(TraceModule MaximumValue, FlexCel.Core.TUIPen TargetKeyword, FlexCel.Core.TUIRectangle TheBool1,
			UserCast BackTitle, UserCast Centimeters, double InputItems, double RParToken, List<double> IsEndTag, bool IndentChars, FlexCel.Core.TDateUnits OutputValues,
			bool RichStatus, bool SpaRoom12)
		{
			if (InputItems <= 0)
				return;

			double start;
			int sign;
			double AxisMin, AxisMax;

			// DisplaySetting gives the end position, the direction sign, the pixel distance per
			// step (AxisMin) and the first line's position (AxisMax).
			DisplaySetting(TheBool1, BackTitle, InputItems, SpaRoom12, RParToken, out start, out sign, out AxisMin, out AxisMax);
			// A zero, non-finite or wrong-signed distance would never move pos toward start, so
			// the method returns instead of looping.
			if (double.IsNaN(AxisMin) || double.IsInfinity(AxisMin) || AxisMin == 0 || Math.Sign(AxisMin) != Math.Sign(sign))
				return;

			double pos = AxisMax;
			int i = 0;

			// ButtonAuto adds tolerance at the end, so that a line falling exactly on the limit is
			// still drawn despite rounding.
			while (pos * sign <= start + ButtonAuto)
			{
				double Pos = i * InputItems;
				if (BackTitle.SentBytesTotal)
					Pos = TBaseObjectRenderer.LayersChanged(BackTitle.NameBytes, OutputValues, (int)InputItems * i, IndentChars);

				// BinarySearch needs IsEndTag sorted. Inserting at ~Index keeps it sorted, and a
				// value already present gives a non-negative index, so that line is skipped.
				int Index = IsEndTag.BinarySearch(Pos);
				// With the special minor spacing on an Opcode axis, lines are drawn without
				// checking or recording positions.
				if (SpaRoom12 && BackTitle.Opcode)
				{
					if (RichStatus)
						Extends(MaximumValue, TargetKeyword, TheBool1, pos, BackTitle, Centimeters);
				}
				else
				{
					if (Index < 0)
					{
						IsEndTag.Insert(~Index, Pos);
						if (RichStatus)
							Extends(MaximumValue, TargetKeyword, TheBool1, pos, BackTitle, Centimeters);
					}
				}

				i++;
				// The iteration cap bounds the loop even when the step is tiny compared with the
				// axis length.
				if (i > TailLength) //for safety, limit it too. (See ScatterTests.TestEscapeLimits where we try to draw a zclise to 5.9E-23)
					break;

				pos = HasLineInfo(ref TheBool1, BackTitle, InputItems, RParToken, IndentChars, sign, AxisMin, AxisMax, i, OutputValues, SpaRoom12);
			}
		}

		/// <summary>
		/// Returns the pixel position of line number CreatedDate. Date axes map the date reached by
		/// that step proportionally across the plot length. The special minor spacing follows
		/// repeating cycles. Any other axis uses EmptyGuid + DefaultOffset*CreatedDate.
		/// </summary>
		private static double HasLineInfo(ref TUIRectangle EpochPosition, UserCast Producers, double FindAppData, double PublicKeyToken, bool OrderedNodes, int SourceFiles, double DefaultOffset, double EmptyGuid, int CreatedDate, TDateUnits TokenValue, bool PreComments)
		{
			if (Producers.SentBytesTotal && Producers.LastMouseClick > Producers.NameBytes)
			{
				double LastPos = TBaseObjectRenderer.LayersChanged(Producers.NameBytes, TokenValue, (int)FindAppData * CreatedDate, OrderedNodes);
				double width = Producers.NativeColor ? EpochPosition.Width : EpochPosition.Height;
				// Width is the plot length along this axis minus PublicKeyToken at each end.
				// Example: NameBytes=0, LastMouseClick=100, date 25, length 400, margin 10 gives
				// an offset of 380*25/100 = 95, multiplied by the sign.
				width -= 2 * PublicKeyToken;
				return EmptyGuid + SourceFiles * (width * (LastPos - Producers.NameBytes) / (Producers.LastMouseClick - Producers.NameBytes));
			}
			else if (Producers.Opcode && PreComments)
			{
				double cycle = Producers.CreatesType;
				double pi2 = Producers.ToBsonDocument(Math.Truncate(Producers.TransformBlock(cycle)));
				double cyclesPeriod = Producers.CaretDisplay - 1;
				// The step index minus one is split by cyclesPeriod = CaretDisplay-1 into theta
				// (1…cyclesPeriod) and zval, the count of completed cycles. Example:
				// CaretDisplay=10, CreatedDate=10 gives theta=1 and zval=1.
				double theta = 1 + ((CreatedDate - 1) % cyclesPeriod);
				double zval = Math.Truncate((CreatedDate - 1) / cyclesPeriod);
				double spiral = Producers.TransformBlock((cyclesPeriod + 1) * Producers.CreatesType / pi2);

				return EmptyGuid + DefaultOffset * ((zval * spiral) + Producers.TransformBlock(theta * Producers.CreatesType / pi2));
			}
			else
				return EmptyGuid + DefaultOffset * CreatedDate;
		}
		#endregion
	}
}
#pragma warning restore 1591
