/*
 * Computes the rectangles a chart is laid out in and walks axis tick positions for gridlines. Most
 * methods take a working rectangle and return a copy with one or more edges pulled inward, so that
 * room is left for axis titles, data labels, legends and pie shapes. Several helpers build a fresh
 * TableMapping around FireMethod and read the measured extent back through TestUnmap. The paired
 * helpers run once per axis set with the two StubAdapter arrays swapped, and each pass starts from
 * the previous result, so the cuts add up. OpenFiles and SaveAsXml share a sorted list of axis
 * values so that gridlines at the same value are drawn only once.
 */
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;
using System.Linq;



namespace FlexCel.Render
{
	#region Interface
	internal partial class Wireup : SecureModule
	{
		#region Private Members
		/// <summary>
		/// Returns OnceProp with each edge moved inward to the matching edge of the rectangle from
		/// SelectNumJobs, pushed outward by ScopeCompleted, but only when that moves the edge
		/// inward. MacKey and LastExtent are only tested for null, and when either is null OnceProp
		/// comes back unchanged. Example: OuterSize.X = 50, ScopeCompleted = 5 and
		/// RemainingBorder.X = 40 give 45 &gt; 40, so the left edge moves to 45 and the width
		/// shrinks by 5.
		/// </summary>
		private TUIRectangle BitwiseAnd(SubClass Ethnicity, TChartAxis[] RelSeqPos, StubAdapter[] MacKey, StubAdapter[] LastExtent, CountedTagger ZipCode, ref object[][] IsMain, DisposeHandler TomorrowLower, TUIRectangle LabelIndent, TUIRectangle OnceProp, TUIRectangle IsReturnValue, bool VaryByType, TUIRectangle PaddingBottom)
		{
			TUIRectangle RemainingBorder = OnceProp;
			if (MacKey != null && LastExtent != null)
			{
				TUIRectangle OuterSize = SelectNumJobs(Ethnicity, LabelIndent, OnceProp, RelSeqPos, ZipCode, ref IsMain, TomorrowLower, PaddingBottom);
				if ((OuterSize.X - TomorrowLower.ScopeCompleted) > RemainingBorder.X)
				{
					double endPixels = OuterSize.X - TomorrowLower.ScopeCompleted;
					// With VaryByType an extra inset is added, and which value is used depends on
					// whether IsReturnValue shares this edge with LabelIndent.
					if (VaryByType)
					{
						if (IsReturnValue.Left == LabelIndent.Left)
						{
							endPixels += TomorrowLower.CorType;
						}
						else
						{
							endPixels += TomorrowLower.IsDeleted;
						}
					}

					// Right is read before X changes so the right edge stays where it was; setting
					// X alone would slide the whole rectangle.
					double right = RemainingBorder.Right;
					RemainingBorder.X = endPixels;
					RemainingBorder.Width = right - endPixels;
				}

				if ((OuterSize.Y - TomorrowLower.ScopeCompleted) > RemainingBorder.Y)
				{
					double endPixels = OuterSize.Y - TomorrowLower.ScopeCompleted;
					if (VaryByType)
					{
						if (IsReturnValue.Top == LabelIndent.Top)
						{
							endPixels += TomorrowLower.AdjustSubject;
						}
						else
						{
							endPixels += TomorrowLower.SpaRoom6;
						}
					}

					double bottom = RemainingBorder.Bottom;
					RemainingBorder.Y = endPixels;
					RemainingBorder.Height = bottom - endPixels;
				}

				// The new width is measured from the current X, which may already have moved
				// above, so the left and top passes must run before the right and bottom passes.
				if ((OuterSize.Right + TomorrowLower.ScopeCompleted) < RemainingBorder.Right)
				{
					RemainingBorder.Width = OuterSize.Right + TomorrowLower.ScopeCompleted - RemainingBorder.X;
					if (VaryByType)
					{
						if (IsReturnValue.Right == LabelIndent.Right)
						{
							RemainingBorder.Width -= TomorrowLower.CorType;
						}
						else
						{
							RemainingBorder.Width -= TomorrowLower.IsDeleted;
						}
					}
				}

				if ((OuterSize.Bottom + TomorrowLower.ScopeCompleted) < RemainingBorder.Bottom)
				{
					RemainingBorder.Height = OuterSize.Bottom + TomorrowLower.ScopeCompleted - RemainingBorder.Y;
					if (VaryByType)
					{
						if (IsReturnValue.Bottom == LabelIndent.Bottom)
						{
							RemainingBorder.Height -= TomorrowLower.AdjustSubject;
						}
						else
						{
							RemainingBorder.Height -= TomorrowLower.SpaRoom6;
						}
					}
				}
			}

			return RemainingBorder;
		}

		/// <summary>
		/// Insets an edge of AuthorityUrl by CurrentContext only when that edge lies within 1 unit
		/// of the same edge of CustomProperty; the other edges are kept. Example: lefts of 10 and
		/// 10.5 with CurrentContext 3 give a new left of 13.5, while a left of 20 against 10 stays
		/// 20.
		/// </summary>
		private TUIRectangle KeyTypeName(TUIRectangle CustomProperty, TUIRectangle AuthorityUrl, double CurrentContext)
		{
			var left = Math.Abs(AuthorityUrl.Left - CustomProperty.Left) < 1 ? CurrentContext : 0;
			var top = Math.Abs(AuthorityUrl.Top - CustomProperty.Top) < 1 ? CurrentContext : 0;
			var right = Math.Abs(AuthorityUrl.Right - CustomProperty.Right) < 1 ? CurrentContext : 0;
			var bottom = Math.Abs(AuthorityUrl.Bottom - CustomProperty.Bottom) < 1 ? CurrentContext : 0;

			return TUIRectangle.FromLTRB(AuthorityUrl.Left + left, AuthorityUrl.Top + top, AuthorityUrl.Right - right, AuthorityUrl.Bottom - bottom);
		}

		/// <summary>
		/// Returns FormatProvider unchanged for a null or empty axis array. Otherwise
		/// FormatProvider becomes the starting rectangle for GetTypesString and Bodychassis becomes
		/// the rectangle it measures against.
		/// </summary>
		private TUIRectangle SelectNumJobs(SubClass IsWriteable, TUIRectangle Bodychassis, TUIRectangle FormatProvider, TChartAxis[] Initializers, CountedTagger WindowCommands, ref object[][] AlphaOnly, DisposeHandler AllTypes, TUIRectangle IconSize)
		{
			TUIRectangle RemainingBorder = FormatProvider;
			if (Initializers != null && Initializers.Length != 0)
			{
				RemainingBorder = GetTypesString(IsWriteable, Initializers, WindowCommands, RemainingBorder, Bodychassis, ref AlphaOnly, IconSize);
			}

			return RemainingBorder;
		}

		/// <summary>
		/// When any options entry is a pie, the larger dimension is trimmed equally on both sides
		/// so the box becomes a centred square, and the method returns at the first pie. Example: L
		/// 0, R 100, T 0, B 60 gives d = 100 and d2 = 60, so left becomes 20 and right becomes 80,
		/// leaving a 60 by 60 square. Without a pie the box is returned as given.
		/// </summary>
		private TUIRectangle AddToUri(TChartOptions[] IsNotId, double VisualLength, double Inline, double QueryProtocol, double InStream)
		{
			for (int i = 0; i < IsNotId.Length; i++)
			{
				if (IsNotId[i].ChartType == TChartType.Pie)
				{
					double d = Math.Abs(QueryProtocol - VisualLength);
					double d2 = Math.Abs(InStream - Inline);
					if (d > d2)
					{
						VisualLength += (d - d2) / 2;
						QueryProtocol -= (d - d2) / 2;
					}
					else
					{
						Inline += (d2 - d) / 2;
						InStream -= (d2 - d) / 2;
					}
					return TUIRectangle.FromLTRB(VisualLength, Inline, QueryProtocol, InStream);
				}
			}

			return TUIRectangle.FromLTRB(VisualLength, Inline, QueryProtocol, InStream);
		}

		/// <summary>
		/// Only changes the rectangle for charts with a pie. It shrinks it through LoadCardJson
		/// when there is more than one options entry. With a single entry it also shrinks when
		/// label options exist and the chart has a doughnut or the label position is None, AutoPie
		/// or Outside.
		/// </summary>
		private static TUIRectangle CheckName(TChartOptions[] DefaultLabel, TDataLabel DBProvider, TUIRectangle NonSerialized)
		{
			bool hasPie, hasDoughnut;

			BasicAuth(DefaultLabel, out hasPie, out hasDoughnut);
			if (!hasPie) return NonSerialized;

			bool dataLabelsOverlap = DefaultLabel.Length > 1;

			if (!dataLabelsOverlap && DBProvider != null && DBProvider.LabelOptions != null)
			{
				TDataLabelPosition position = DBProvider.LabelOptions.Position;
				if (hasDoughnut || position == TDataLabelPosition.None || position == TDataLabelPosition.AutoPie || position == TDataLabelPosition.Outside)
				{
					dataLabelsOverlap = true;
				}
			}

			if (dataLabelsOverlap)
			{
				return LoadCardJson(NonSerialized);
			}

			return NonSerialized;
		}

		/// <summary>
		/// Builds a square of side 0.875 × |width| − 2.8, floored at 0, and shifts it by half the
		/// lost length. Example: width 100 gives a side of 84.7 and an offset of 7.65. The Y offset
		/// also comes from the width, so the square is centred vertically only when the input is
		/// already square.
		/// </summary>
		private static TUIRectangle LoadCardJson(TUIRectangle LengthLength)
		{
			double width = Math.Abs(LengthLength.Width);
			double newWidth = width * 0.875d - 2.8d;
			if (newWidth < 0)
			{
				newWidth = 0;
			}

			return new TUIRectangle(LengthLength.X + (width - newWidth) / 2, LengthLength.Y + (width - newWidth) / 2, newWidth, newWidth);
		}

		/// <summary>
		/// The first flag is set when any entry is a pie. The second is set only for a pie entry
		/// that is a TPieChartOptions with IsDoughnut, and non-pie entries never set it. The scan
		/// stops as soon as both flags are true.
		/// </summary>
		private static void BasicAuth(TChartOptions[] NumberOfFiles, out bool IgnoredIfNull, out bool KbQuestion)
		{
			IgnoredIfNull = false;
			KbQuestion = false;

			for (int i = 0; i < NumberOfFiles.Length; i++)
			{
				if (NumberOfFiles[i].ChartType == TChartType.Pie)
				{
					IgnoredIfNull = true;
					TPieChartOptions PieOptions = NumberOfFiles[i] as TPieChartOptions;

					if (PieOptions != null && PieOptions.IsDoughnut)
					{
						KbQuestion = true;
					}
				}

				if (IgnoredIfNull && KbQuestion)
				{
					break;
				}
			}
		}

		/// <summary>
		/// AllVariables keeps the size of Results but has its X and Y at Results' centre.
		/// ChangeLease and SetFieldValue use it to fill the label row arrays and the two
		/// StubAdapter arrays.
		/// </summary>
		private TUIRectangle GetTypesString(SubClass InMemory, TChartAxis[] County, CountedTagger CursorId, TUIRectangle TypeIsArray, TUIRectangle Results, ref object[][] SuggestedState, TUIRectangle TestDataPath)
		{
			StubAdapter[] legendTitle2;
			int[] legendTitleRows1;
			int[] legendTitleRows2;
			TUIRectangle AllVariables = new(Results.X + Results.Width / 2, Results.Y + Results.Height / 2, Results.Width, Results.Height);
			ChangeLease(AllVariables, InMemory, CursorId.EXTERN, CursorId.JobBlockTime, CursorId.Thumbnail, County, out legendTitleRows1, out legendTitle2, out legendTitleRows2, ref SuggestedState);
			SetFieldValue(AllVariables, InMemory, CursorId.EXTERN, CursorId.JobBlockTime, CursorId.Thumbnail, County, legendTitleRows1, legendTitle2, out StubAdapter[] legendTitle1);

			TUIRectangle RemainingBorder = TypeIsArray;
			// SuggestedBounds is anchored at Results' top-left and has twice its width and height.
			TUIRectangle SuggestedBounds = new(Results.Left, Results.Top, Results.Width * 2, Results.Height * 2);

			// The second call swaps the arrays so each set is paired with the other, and it starts
			// from the first call's result, so both cuts apply.
			RemainingBorder = TestCommit(InMemory, Results, SuggestedBounds, TestDataPath, legendTitle1, AllVariables, legendTitle2, RemainingBorder);
			RemainingBorder = TestCommit(InMemory, Results, SuggestedBounds, TestDataPath, legendTitle2, AllVariables, legendTitle1, RemainingBorder);

			return RemainingBorder;
		}

		/// <summary>
		/// For each entry with WithSuffix set, it measures through a fresh TableMapping and
		/// MemberIcon, then trims horizontally and then vertically against the measured extent. The
		/// partner index is clamped, so a shorter TestValue reuses its last entry. Example: i = 2
		/// with one partner uses index 0.
		/// </summary>
		private TUIRectangle TestCommit(SubClass ServiceCfg, TUIRectangle MaxLocal, TUIRectangle GroupHeight, TUIRectangle QueryHost, StubAdapter[] Matchers, TUIRectangle RemovalLength, StubAdapter[] TestValue, TUIRectangle IsProcessed)
		{
			TUIRectangle Remaining = IsProcessed;

			for (int i = 0; i < Matchers.Length; i++)
			{
				if (Matchers[i].WithSuffix)
				{
					TableMapping tableTraverser = new(FireMethod);
					MemberIcon ti = new(tableTraverser, GroupHeight, OrdinaryUser, QueryHost, Senders);
					TUIRectangle otherWidths = RemovalLength;

					AppendRecordTo(ServiceCfg, Matchers[i], TestValue[Math.Min(i, TestValue.Length - 1)], GroupHeight, ti, otherWidths);

					// The 0.1-wide guide rectangle sits at MaxLocal's horizontal centre, so a
					// trimmed left edge can never pass the middle, and the next line does the same
					// vertically.
					Remaining = LoadFromBinary(Remaining, MaxLocal, tableTraverser.TestUnmap(), otherWidths, new TUIRectangle((MaxLocal.Left + MaxLocal.Right) / 2, 0, .1, .1));
					Remaining = Interpolate(Remaining, MaxLocal, tableTraverser.TestUnmap(), otherWidths, new TUIRectangle(0, (MaxLocal.Top + MaxLocal.Bottom) / 2, .1, .1));
				}
			}
			return Remaining;
		}

		/// <summary>
		/// Returns AccessorSecond unchanged when the measured extent is empty. Otherwise the left
		/// edge of IndentCaseBody moves right by how far the measured content ShowIcon sticks out
		/// left of Value3, plus 0.01. It is then clamped to stay left of the guide and never left
		/// of the current remaining edge, so the result never grows. Example: IndentCaseBody
		/// 0..200, Value3.Left 10 and ShowIcon.Left −5 give d = 15.01, so left becomes 15.01,
		/// unless the remaining left is already 20.
		/// </summary>
		private static TUIRectangle LoadFromBinary(TUIRectangle AccessorSecond, TUIRectangle IndentCaseBody, TUIRectangle ShowIcon, TUIRectangle Value3, TUIRectangle Headliner)
		{
			if (ShowIcon.Width == 0 || ShowIcon.Height == 0) //If layout is empty.
			{
				return AccessorSecond;
			}

			double left = IndentCaseBody.X;
			double right = IndentCaseBody.Right;

			double d = Value3.Left - ShowIcon.Left + 0.01d;
			if (d > 0)
			{
				left = IndentCaseBody.Left + d;
			}

			if (left > Headliner.Left)
			{
				left = Headliner.Left;
			}

			if (left < AccessorSecond.Left)
			{
				left = AccessorSecond.Left;
			}

			d = ShowIcon.Right - Value3.Right + 0.01d;
			if (d > 0)
			{
				right = IndentCaseBody.Right - d;
			}

			if (right < Headliner.Right)
			{
				right = Headliner.Right;
			}

			if (right > AccessorSecond.Right)
			{
				right = AccessorSecond.Right;
			}

			// Only X and Width change; Y and Height are copied from the incoming rectangle.
			return new TUIRectangle(left, AccessorSecond.Y, right - left, AccessorSecond.Height);
		}

		/// <summary>
		/// The vertical twin of LoadFromBinary uses the same 0.01 margin and clamping rules on top
		/// and bottom and keeps X and Width.
		/// </summary>
		private static TUIRectangle Interpolate(TUIRectangle StorageSize, TUIRectangle IsBase, TUIRectangle ExpirationDate, TUIRectangle TargetType, TUIRectangle MainBundlePath)
		{
			if (ExpirationDate.Width == 0 || ExpirationDate.Height == 0) //If layout is empty.
			{
				return StorageSize;
			}

			double top = IsBase.Y;
			double bottom = IsBase.Bottom;

			double d = TargetType.Top - ExpirationDate.Top + 0.01d;
			if (d > 0)
			{
				top = IsBase.Top + d;
			}

			if (top > MainBundlePath.Top)
			{
				top = MainBundlePath.Top;
			}

			if (top < StorageSize.Top)
			{
				top = StorageSize.Top;
			}

			d = ExpirationDate.Bottom - TargetType.Bottom + 0.01d;
			if (d > 0)
			{
				bottom = IsBase.Bottom - d;
			}

			if (bottom < MainBundlePath.Bottom)
			{
				bottom = MainBundlePath.Bottom;
			}

			if (bottom > StorageSize.Bottom)
			{
				bottom = StorageSize.Bottom;
			}

			return new TUIRectangle(StorageSize.X, top, StorageSize.Width, bottom - top);
		}

		/// <summary>
		/// SetWriteRole does the measuring with null and two true flags fixed here. TestCommit then
		/// reads the outcome from the TableMapping it built the MemberIcon around.
		/// </summary>
		private void AppendRecordTo(SubClass DECREASING, StubAdapter ReadOutEvents, StubAdapter AddAccessor, TUIRectangle CustomerÆøå, MemberIcon MessageList, TUIRectangle UnderlyingList)
		{
			// Fix the axis Calc rect based on the size needed by the tick marks and axis title. This rect must be then used to calculate the message rect and
			// draw the text and the pies.
			SetWriteRole(MessageList, CustomerÆøå, UnderlyingList, DECREASING, ReadOutEvents, AddAccessor, null, true, true);
		}

		/// <summary>
		/// Leaves the rectangle as it is when there is no label, the label may overlap the chart,
		/// or it has no position. Otherwise the label's rectangle, placed from the origin, is cut
		/// off the top with no extra gap. Example: a label height of 20 with Visibility 5 moves the
		/// top down by 25.
		/// </summary>
		private TUIRectangle ForwardRequest(TUIRectangle FixedInstances, TDataLabel ReplaceBanner, DisposeHandler Metadata)
		{
			if (ReplaceBanner == null || (ReplaceBanner.LabelOptions != null && ReplaceBanner.LabelOptions.CanOverlapWithChart) || !ReplaceBanner.PositionZeroBased.HasValue)
			{
				return FixedInstances;
			}

			TUIRectangle chartLabelsSize = ReplaceBanner.PositionZeroBased.Value.CalcRect(new TPointF(0, 0), FixedInstances);
			// The gap is added only for a label that actually has height, so an empty label costs
			// no space.
			if (chartLabelsSize.Height > 0)
			{
				chartLabelsSize.Height += Metadata.Visibility;
			}

			return CreateMap(FixedInstances, chartLabelsSize, TChartLegendPos.Top, 0);
		}

		/// <summary>
		/// Both arrays must be non-null. Each array is processed once against the other, and the
		/// second pass builds on the first pass's result.
		/// </summary>
		private TUIRectangle ForMessage(TUIRectangle IntoIdentifier, TUIRectangle CorrelationId, TUIRectangle Conversion, CountedTagger AddedItems, StubAdapter[] UpdateDelay, StubAdapter[] Underscores, DisposeHandler Country, TFlxChartFont Denominator)
		{
			TUIRectangle Remaining = CorrelationId;
			if (UpdateDelay != null && Underscores != null)
			{
				Remaining = TestGreyscale(AddedItems, UpdateDelay, Underscores, Remaining, Conversion, Country, Denominator);
				Remaining = TestGreyscale(AddedItems, Underscores, UpdateDelay, Remaining, Conversion, Country, Denominator);
			}

			return Remaining;

		}

		private TUIRectangle TestGreyscale(CountedTagger IsUndecided, StubAdapter[] DecimalValue, StubAdapter[] LockTime, TUIRectangle AllVariables, TUIRectangle CardText, DisposeHandler OnCommitted, TFlxChartFont IsSane)
		{
			for (int i = 0; i < DecimalValue.Length; i++)
			{
				if (DecimalValue[i].WithSuffix)
				{
					// The partner index is clamped the same way as in TestCommit, so extra entries
					// share the last partner.
					AllVariables = DrawTriangles(AllVariables, CardText, IsUndecided, DecimalValue[i], LockTime[Math.Min(i, LockTime.Length - 1)], OnCommitted, IsSane);
				}
			}

			return AllVariables;
		}

		/// <summary>
		/// Skips entries with no label or whose label may overlap the chart. The measured title
		/// rectangle is stored in DeviceId.EndtimeField before it is removed from the side chosen
		/// by EndOfWord8, with IsProcessing as the gap.
		/// </summary>
		private TUIRectangle DrawTriangles(TUIRectangle DisposingField, TUIRectangle RootNamespace, CountedTagger BaseDeleteTask, StubAdapter DeviceId, StubAdapter XrdsAutoAnswer, DisposeHandler IDontWork, TFlxChartFont SentimentScore)
		{
			if (DeviceId.ResponseCodec == null || (DeviceId.ResponseCodec.LabelOptions != null && DeviceId.ResponseCodec.LabelOptions.CanOverlapWithChart))
			{
				return DisposingField;
			}

			DeviceId.EndtimeField = AddBorder(DisposingField, DeviceId.ResponseCodec, BaseDeleteTask, "Axis Title", SentimentScore, RootNamespace);
			return CreateMap(DisposingField, DeviceId.EndtimeField, EndOfWord8(DeviceId, XrdsAutoAnswer), IDontWork.IsProcessing);
		}

		/// <summary>
		/// NoToken picks Top or Bottom, and otherwise Left or Right. Within each pair, NewInfoCard
		/// and FromDate act as an exclusive or. When they are equal the result is Bottom or Left.
		/// When they differ the result is Top or Right.
		/// </summary>
		private TChartLegendPos EndOfWord8(StubAdapter TokenStoreData, StubAdapter Hotels)
		{
			if (TokenStoreData.NoToken)
			{
				if (Hotels.NewInfoCard)
				{
					if (Hotels.FromDate)
						return TChartLegendPos.Bottom;

					return TChartLegendPos.Top;
				}

				else
				{
					if (Hotels.FromDate)
						return TChartLegendPos.Top;

					return TChartLegendPos.Bottom;
				}
			}
			else //Horizontal
			{
				if (Hotels.NewInfoCard)
				{
					if (Hotels.FromDate)
						return TChartLegendPos.Left;

					return TChartLegendPos.Right;
				}
				else
				{
					if (Hotels.FromDate)
						return TChartLegendPos.Right;

					return TChartLegendPos.Left;
				}
			}
		}

		/// <summary>
		/// The returned rectangle is whatever the TableMapping reports after GetMember, TestHsl and
		/// Recalculate run in that order. It is not the rotated labelRect itself.
		/// </summary>
		private TUIRectangle AddBorder(TUIRectangle Append, TDataLabel LocalFileName, CountedTagger FileExtension, string JoinType, TFlxChartFont OAuthConsumers, TUIRectangle HadErrors)
		{
			TableMapping tableTraverser = new(FireMethod);
			TUIRectangle labelRect = SkipAndTake(LocalFileName, Append);
			MemberIcon ti = new(tableTraverser, labelRect, OrdinaryUser, HadErrors, Senders);

			// Fix the axis Calc rect based on the size needed by the tick marks and axis title. This rect must be then used to calculate the message rect and
			// draw the text and the pies.
			FileExtension.GetMember(tableTraverser, ti);
			FileExtension.TestHsl(labelRect);
			FileExtension.Recalculate(LocalFileName, JoinType, OAuthConsumers, FileExtension.VerFEBuild, true);

			return tableTraverser.TestUnmap();
		}

		/// <summary>
		/// A rotation of 0, or missing text options, keeps the size. Otherwise width and height are
		/// blended linearly by |angle|/90. Example: 100 × 20 at 45° becomes 60 × 60, and 90° swaps
		/// them to 20 × 100.
		/// </summary>
		private TUIRectangle SkipAndTake(TDataLabel Subtype, TUIRectangle IsReuseSlot)
		{
			if (Subtype == null || Subtype.TextOptions == null)
			{
				return IsReuseSlot;
			}

			bool hasAutoWidth;
			double textRotation = SubSubSubDest.GetTaskWebLink(Subtype.TextOptions.Rotation, out hasAutoWidth, false);
			if (textRotation == 0)
			{
				return IsReuseSlot;
			}

			double a = 1 - Math.Abs(textRotation / 90.0);
			double b = Math.Abs(textRotation / 90.0);

			return new TUIRectangle(IsReuseSlot.Left, IsReuseSlot.Top, IsReuseSlot.Width * a + IsReuseSlot.Height * b, IsReuseSlot.Height * a + IsReuseSlot.Width * b);
		}

		/// <summary>
		/// Takes both the size and the side to cut from Claims, and uses IsLinkMetaData as the gap.
		/// </summary>
		private TUIRectangle AsQueryable(TUIRectangle PurgingStorage, DisposeHandler FlowDirection, SparkleProcess Claims)
		{
			TUIRectangle LabelSize = Claims.Askpass();
			TChartLegendPos TypeNames = Claims.GetOrDefault();
			return CreateMap(PurgingStorage, LabelSize, TypeNames, FlowDirection.IsLinkMetaData);

		}

		/// <summary>
		/// Removes the title or legend size plus the Phones gap from the named side. A zero width
		/// or height leaves the rectangle unchanged, and so does any unlisted position.
		/// </summary>
		private static TUIRectangle CreateMap(TUIRectangle UriToNameData, TUIRectangle MinimumLength, TChartLegendPos TypeNames, double Phones)
		{
			if (MinimumLength.Width == 0 || MinimumLength.Height == 0) //No title present.
			{
				return UriToNameData;
			}

			switch (TypeNames)
			{
				case TChartLegendPos.Bottom: return TUIRectangle.FromLTRB(UriToNameData.Left, UriToNameData.Top, UriToNameData.Right, UriToNameData.Bottom - MinimumLength.Height - Phones);
				// Corner always takes width plus gap from the right. It also takes height plus gap
				// from the top when that height fits in a third of the space. Example: in 300 of
				// height an 80-high item qualifies, since 80 ≤ 100.
				case TChartLegendPos.Corner:
					if (MinimumLength.Height <= UriToNameData.Height / 3) //1/3 is just a number I decided.
					{
						return TUIRectangle.FromLTRB(UriToNameData.Left, UriToNameData.Top + MinimumLength.Height + Phones, UriToNameData.Right - MinimumLength.Width - Phones, UriToNameData.Bottom);
					}
					else
					{
						return TUIRectangle.FromLTRB(UriToNameData.Left, UriToNameData.Top, UriToNameData.Right - MinimumLength.Width - Phones, UriToNameData.Bottom);
					}
				case TChartLegendPos.Top: return TUIRectangle.FromLTRB(UriToNameData.Left, UriToNameData.Top + MinimumLength.Height + Phones, UriToNameData.Right, UriToNameData.Bottom);
				case TChartLegendPos.Right: return TUIRectangle.FromLTRB(UriToNameData.Left, UriToNameData.Top, UriToNameData.Right - MinimumLength.Width - Phones, UriToNameData.Bottom);
				case TChartLegendPos.Left: return TUIRectangle.FromLTRB(UriToNameData.Left + MinimumLength.Width + Phones, UriToNameData.Top, UriToNameData.Right, UriToNameData.Bottom);
				default: return UriToNameData;
			}
		}

		/// <summary>
		/// A null array or one holding only numbers or nulls gives false; a single string or
		/// TRichString entry gives true.
		/// </summary>
		private bool HasChild(ChartSeries ExplainEndKey)
		{
			if (ExplainEndKey.CategoriesValues == null) return false;
			for (int i = 0; i < ExplainEndKey.CategoriesValues.Length; i++)
			{
				if (ExplainEndKey.CategoriesValues[i] is string || ExplainEndKey.CategoriesValues[i] is TRichString) return true;
			}

			return false;
		}

		/// <summary>
		/// When there are no categories but there is data, it fills 1, 2, 3 and so on as doubles,
		/// one per data value.
		/// </summary>
		private void ZipCompare(ChartSeries InvalidXri)
		{
			if (InvalidXri.CategoriesValues == null && InvalidXri.DataValues != null)
			{
				InvalidXri.CategoriesValues = new object[InvalidXri.DataValues.Length];
				for (int i = 0; i < InvalidXri.CategoriesValues.Length; i++)
				{
					InvalidXri.CategoriesValues[i] = i + 1d; // Excel for categories axis uses 1, 2, 3, 4 unless the axis is a date axis.
				}
			}
			else if (HasChild(InvalidXri))
			{
				bool hasName = true;
				// Trailing nulls are left null, and from the last non-null entry backward every
				// entry becomes its 1-based index. Example: ["a", null, "b", null] becomes [1, 2,
				// 3, null].
				for (int i = InvalidXri.CategoriesValues.Length - 1; i >= 0; i--)
				{
					if (!(InvalidXri.CategoriesValues[i] == null && hasName)) //Only the last categories are auto
					{
						hasName = false;
						InvalidXri.CategoriesValues[i] = i + 1d; // Excel for categories axis uses 1, 2, 3, 4 unless the axis is a date axis
					}
				}
			}
		}

		private void GetSetter(ExcelChart SysInfo)
		{
			if (SysInfo.Background != null)
			{
				// Brush and pen default to white and black and are disposed at the end of the
				// using blocks.
				using (var brush = TestMySql51(FireMethod, GetPointer, OrdinaryUser, SysInfo.Background, Colors.White, EditTextBox.CreateHandler))
				using (TUIPen pen = ToLines(SysInfo.Background, Colors.Black, EditTextBox.CreateHandler))
				{
					if (SysInfo.Background.RoundedCorners)
					{
						// Rounded corners are drawn in one call with a 0.10 radius argument;
						// otherwise the area is filled and then outlined.
						TemplateFile.WithTotalCount(FireMethod, OrdinaryUser, TClippingStyle.None, 0.10, brush, pen);
					}
					else
					{
						FireMethod.FetchChildren(brush, OrdinaryUser);
						FireMethod.TestOrWithAll(pen, OrdinaryUser.Left, OrdinaryUser.Top, OrdinaryUser.Width, OrdinaryUser.Height);
					}
				}
			}

			// Runs whether or not a background exists.
			FireMethod.TimerTick(GuessType(OrdinaryUser));
		}

		private void TransformLock(MemberIcon ZoomCollection, TChartPlotArea Substring)
		{
			if (Substring != null && Substring.ChartFrameOptions != null)
			{
				// Fills the plot area only when frame options exist, with TUIColor.Empty as the
				// fallback colour.
				using (var brush = TestMySql51(ZoomCollection.SourceMember, GetPointer, ZoomCollection.UserUpdated, Substring.ChartFrameOptions, TUIColor.Empty, EditTextBox.Defaulto))
				{
					ZoomCollection.ConvertMode(null, null, brush, ZoomCollection.UserUpdated);
				}
			}
		}

		/// <summary>
		/// Each axis gets its own value list, so duplicate checks are never shared between the two
		/// axes; the other axis is passed as the partner.
		/// </summary>
		private void FromAssembly(MemberIcon Maximize, StubAdapter SecondId, StubAdapter CompareTo)
		{
			if (CompareTo.WithSuffix)
			{
				List<double> firstValues = new();
				OpenFiles(Maximize, CompareTo, SecondId, CompareTo.UseTypeName, firstValues, GetPointer.OptionsDates1904);
			}

			if (SecondId.WithSuffix)
			{
				List<double> secondValues = new();
				OpenFiles(Maximize, SecondId, CompareTo, SecondId.UseTypeName, secondValues, GetPointer.OptionsDates1904);
			}
		}

		private void IsDims(MemberIcon FullNames, TChartPlotArea OutStream)
		{
			if (OutStream != null)
			{
				using (TUIPen pen = ToLines(OutStream.ChartFrameOptions, Colors.Black, EditTextBox.Defaulto))
				{
					FullNames.SourceMember.TestOrWithAll(pen, FullNames.UserUpdated.Left, FullNames.UserUpdated.Top, FullNames.UserUpdated.Width, FullNames.UserUpdated.Height);
				}
			}
		}

		/// <summary>
		/// Three passes run in order. Major values are first recorded without drawing. Minor lines
		/// are then drawn and skip those values unless UriRegex is set. Finally the list is cleared
		/// and the major lines are drawn. Minor lines therefore do not overdraw major positions.
		/// </summary>
		private void OpenFiles(MemberIcon XamlSource, StubAdapter WriteCallCount, StubAdapter LayoutProperty, double Access, List<double> IsDirty, bool SiteBase)
		{
			if (!WriteCallCount.WithSuffix) //Not showing labels
			{
				return;
			}

			if (WriteCallCount.Endfilter != null && WriteCallCount.Endfilter.MajorGridLines != null)
			{
				using (TUIPen pen = FindKey(WriteCallCount.Endfilter))
				{
					if (pen != null) //Has visible borders
					{
						SaveAsXml(XamlSource, pen, XamlSource.UserUpdated, WriteCallCount, LayoutProperty, WriteCallCount.ObjectTypes, Access, IsDirty, SiteBase, WriteCallCount.SubSource, false, false);
					}
				}
			}

			if (WriteCallCount.Endfilter != null && WriteCallCount.Endfilter.MinorGridLines != null)
			{
				using (TUIPen pen = OnPostVisiting(WriteCallCount.Endfilter))
				{
					if (pen != null) //Has visible borders
					{
						SaveAsXml(XamlSource, pen, XamlSource.UserUpdated, WriteCallCount, LayoutProperty, WriteCallCount.FPrivate, Access, IsDirty, SiteBase, WriteCallCount.Milliseconds, true, true);
					}
				}
			}

			if (WriteCallCount.Endfilter != null && WriteCallCount.Endfilter.MajorGridLines != null)
			{
				using (TUIPen pen = FindKey(WriteCallCount.Endfilter))
				{
					if (pen != null) //Has visible borders
					{
						IsDirty.Clear();
						SaveAsXml(XamlSource, pen, XamlSource.UserUpdated, WriteCallCount, LayoutProperty, WriteCallCount.ObjectTypes, Access, IsDirty, SiteBase, WriteCallCount.SubSource, true, false);
					}
				}
			}
		}

		/// <summary>
		/// Stops for a step of zero or less, and again when the pixel delta is NaN, infinite or
		/// zero, or its sign does not match steps.
		/// </summary>
		private static void SaveAsXml(MemberIcon Picture, TUIPen RemainingSeats, TUIRectangle IsAllDay, StubAdapter TraceOutput, StubAdapter ExportedTypes, double ViewModelPath, double Lowercase, List<double> NSDiag, bool LastWarning, TDateUnits HasNext, bool InStandbyMode, bool AdditionalKeys)
		{
			if (ViewModelPath <= 0)
			{
				return;
			}
			ComputeHeader(IsAllDay, TraceOutput, ViewModelPath, AdditionalKeys, Lowercase, out double endPixels, out int steps, out double deltaPixels, out double startPixels);
			if (double.IsNaN(deltaPixels) || double.IsInfinity(deltaPixels) || deltaPixels == 0 || Math.Sign(deltaPixels) != Math.Sign(steps))
			{
				return;
			}

			double pixelValue = startPixels;
			int pixelPos = 0;
			while ((pixelValue * steps) <= endPixels + PublicKeyRead)
			{
				// Axis values are step multiples unless DelegateRemove makes LookAhead supply
				// them.
				double axValue = pixelPos * ViewModelPath;
				if (TraceOutput.DelegateRemove)
				{
					axValue = BindingMixins.LookAhead(TraceOutput.ThrowOnStop, HasNext, (int)ViewModelPath * pixelPos, LastWarning);
				}
				// NSDiag must stay sorted ascending for BinarySearch, and inserting at ~pos keeps
				// that order.
				int pos = NSDiag.BinarySearch(axValue);
				if (AdditionalKeys && TraceOutput.UriRegex)
				{
					if (InStandbyMode)
					{
						AddPart(Picture, RemainingSeats, IsAllDay, pixelValue, TraceOutput, ExportedTypes);
					}
				}
				else
				{
					if (pos < 0) //not already there.
					{
						NSDiag.Insert(~pos, axValue);

						if (InStandbyMode)
						{
							AddPart(Picture, RemainingSeats, IsAllDay, pixelValue, TraceOutput, ExportedTypes);
						}
					}
				}

				pixelPos++;
				// First caps the number of iterations.
				if (pixelPos > First) //just to make sure we do not hang up because of incorrect value.
				{
					break;
				}

				pixelValue = ManyToOne(ref IsAllDay, TraceOutput, ViewModelPath, Lowercase, LastWarning, steps, deltaPixels, startPixels, pixelPos, HasNext, AdditionalKeys);
			}
		}

		/// <summary>
		/// Works out the pixel position of tick number EscapeChar in one of three ways. The last is
		/// linear. Example: start 10, delta 25 and tick 3 give 85.
		/// </summary>
		private static double ManyToOne(ref TUIRectangle DataForSpan, StubAdapter IsStaticCall, double ReaderType, double DebugMode, bool MockDatabase, int BlobContext, double IsUnsafe, double AString, int EscapeChar, TDateUnits Language, bool IsStartTag)
		{
			if (IsStaticCall.DelegateRemove && IsStaticCall.ReloadCounter > IsStaticCall.ThrowOnStop)
			{
				double newBaseUnit = BindingMixins.LookAhead(IsStaticCall.ThrowOnStop, Language, (int)ReaderType * EscapeChar, MockDatabase);
				// For the scaled case the axis length is the width when NoToken is set, otherwise
				// the height, less DebugMode margins at both ends. Example: length 200, range 0 to
				// 10 and a value of 5 add steps × 100.
				double lengthPx = IsStaticCall.NoToken ? DataForSpan.Width : DataForSpan.Height;
				lengthPx -= 2 * DebugMode;
				return AString + BlobContext * (lengthPx * (newBaseUnit - IsStaticCall.ThrowOnStop) / (IsStaticCall.ReloadCounter - IsStaticCall.ThrowOnStop));
			}
			else if (IsStaticCall.UriRegex && IsStartTag)
			{
				double step = IsStaticCall.FireTimestamp;
				double startPixels = IsStaticCall.GetRefValue(Math.Truncate(IsStaticCall.EndBeginClear(step)));
				double deltaPixels = Math.Round((IsStaticCall.GetRefValue(Math.Truncate(IsStaticCall.EndBeginClear(step)) + 1) - startPixels) / IsStaticCall.FireTimestamp) + 1;

				// This case splits the tick number into whole groups of deltaPixels and a
				// remainder within the group.
				double divisions = 1 + (EscapeChar % deltaPixels);
				double times = Math.Truncate((EscapeChar - 1) / deltaPixels);

				return AString + IsUnsafe * (times + IsStaticCall.EndBeginClear(divisions * IsStaticCall.FireTimestamp / startPixels));
			}
			else
			{
				return AString + IsUnsafe * EscapeChar;
			}
		}
		#endregion
	}
	#endregion
}
