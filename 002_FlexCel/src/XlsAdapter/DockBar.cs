/*
 * Sizes, or writes through a PlainStylizer, the records for each sheet's IconBarManager entries
 * held in a NullProcessor. GetIntValue passes every BsonSymbol to AddNewLayer. With a null writer
 * AddNewLayer returns a byte count; with a writer it emits a header and entry records per window
 * and returns 0. Up to three entries per window are recorded in a SystemMessage, and a later pass
 * in TestAsInt64 sizes or writes one more record per entry of those layers. AddPutRoute runs the
 * size-only pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal static class DockBar
	{
        internal static int GetIntValue(NullProcessor SectionType, PlainStylizer PropertyList, ProdTypeB SortDirection, TXlsCellRange FriendId)
		{
			int Result = 0;

            List<SystemMessage> TestMessages = new List<SystemMessage>();

            // Ids start at 1 and advance by one per window in both modes, so a sizing pass and a
            // writing pass number the messages alike.
            int CurrentIdCount = 1;
			for (int SheetIndex = 0; SheetIndex < SectionType.PairwiseUnique; SheetIndex++)
			{
                Result += AddNewLayer(SectionType[SheetIndex], ref CurrentIdCount, PropertyList, SortDirection, FriendId, TestMessages);
			}

            // Runs after all sheets, so every message already carries its id and owning layer.
            for (int i = 0; i < TestMessages.Count; i++)
            {
                Result += TestAsInt64(TestMessages[i], PropertyList, SortDirection);
            }           

            return Result;
		}

        private static int AddNewLayer(BsonSymbol LibraryVersion, ref int IsRemoveOn, PlainStylizer BreakToken, ProdTypeB BinaryNull, TXlsCellRange SUCCEEDED, List<SystemMessage> ResetPeriod)
        {
            if (LibraryVersion.TryEnd == null || LibraryVersion.TryEnd.Length == 0) return 0;
            
            // Without a range the count comes from MisfireTime, with one from AddMemberMaps. A
            // count of 0 means the layer emits nothing.
            int SelectedIndex = SUCCEEDED == (TXlsCellRange)null? LibraryVersion.WrappedMap.MisfireTime : LibraryVersion.WrappedMap.AddMemberMaps(SUCCEEDED);
            if (SelectedIndex == 0) return 0;

            int WindowCount = LibraryVersion.WrappedMap.GlobalSelector(SelectedIndex);
            // A layer is secondary when VerifyProtocol skips every entry. It then uses the first
            // record id and 12 more header bytes.
            bool IsSecondary = AbsInfo(BinaryNull.PtMaxPosition.ThreeSection, LibraryVersion.TryEnd, LibraryVersion.WrappedMap);
            ushort RecordId = IsSecondary? (ushort)2169:(ushort)432;

            int NewLineType = 4 + TIndexedRange.IsDisplayClass;
            if (IsSecondary) NewLineType += 12;
            
            // In size-only mode the entry sizes are computed once and multiplied by the window
            // count, instead of walking each window.
            if (BreakToken == null)
            {
                int Result = 4;
                if (IsSecondary) Result += 4 + TIndexedRange.IsDisplayClass;
                Result += 4 + TIndexedRange.IsDisplayClass;

       	        SystemMessage TestMessage = null;
                if (IsSecondary) 
                    Result += AllowedRoles(LibraryVersion.TryEnd, LibraryVersion.WrappedMap, BreakToken, BinaryNull);
                else
					Result += GetFreeMem(LibraryVersion.TryEnd, LibraryVersion.WrappedMap, BreakToken, BinaryNull, out TestMessage);

                // The first window keeps the original message. Later windows get MemberwiseClone
                // copies, so each copy can carry its own id.
                ReplyTryAgain(LibraryVersion, IsRemoveOn, ResetPeriod, TestMessage);

                for (int i = 1; i < WindowCount; i++)
                {
                    if (TestMessage != null) ReplyTryAgain(LibraryVersion, IsRemoveOn + i, ResetPeriod, TestMessage.SetFontWeight());
                }
                IsRemoveOn += WindowCount;
                Result += 2;

                // Take a non-secondary layer with k = TIndexedRange.IsDisplayClass, entries
                // totalling 20 bytes and 3 windows. The result is (4 + 4 + k + 20 + 2) * 3 + k *
                // SelectedIndex.
                Result *= WindowCount;

                Result += TIndexedRange.IsDisplayClass * SelectedIndex;

                return Result;
            }

            // Non-secondary layers use the same cap of three as BindBlob, so the count in the
            // header matches the records written.
            int TokenCount = ShareLink(BinaryNull.PtMaxPosition.ThreeSection, LibraryVersion.TryEnd, LibraryVersion.WrappedMap, IsSecondary);

            for (int SheetIndex = 0; SheetIndex < WindowCount; SheetIndex++)
            {
                // The checked cast throws OverflowException instead of wrapping when the value
                // exceeds 65535.
                ushort Reserved3 = checked((ushort)(LibraryVersion.WrappedMap.ParseAsset(SheetIndex, SelectedIndex, NewLineType)));
                OutlineField(LibraryVersion, IsRemoveOn, BreakToken, IsSecondary, RecordId, TokenCount, Reserved3);

                if (SUCCEEDED == (TXlsCellRange)null)
                    LibraryVersion.WrappedMap.Rebalance(BreakToken, BinaryNull, SheetIndex);
                else 
                    LibraryVersion.WrappedMap.VariadicArgs3d(BreakToken, BinaryNull, SheetIndex, SelectedIndex, SUCCEEDED);

                SystemMessage TestMessage = null;
                if (IsSecondary) 
                    AllowedRoles(LibraryVersion.TryEnd, LibraryVersion.WrappedMap, BreakToken, BinaryNull);
                else
                    GetFreeMem(LibraryVersion.TryEnd, LibraryVersion.WrappedMap, BreakToken, BinaryNull, out TestMessage);

                ReplyTryAgain(LibraryVersion, IsRemoveOn, ResetPeriod, TestMessage);

                IsRemoveOn++;
            }
            // In write mode no size is summed; callers that need the size use the null-writer
            // pass.
            return 0;

        }

        /// <summary>
        /// Stamps the message with its id and owning layer, so TestAsInt64 can revisit that layer's
        /// entries. A null message is ignored.
        /// </summary>
        private static void ReplyTryAgain(BsonSymbol SecretLength, int HasEndTag, List<SystemMessage> PreviousNodes, SystemMessage AskForDetail)
        {
            if (AskForDetail != null)
            {
                AskForDetail.NodeType = HasEndTag;
                AskForDetail.HttpUserAgent = SecretLength;
                PreviousNodes.Add(AskForDetail);
            }
        }

        /// <summary>
        /// AddNewLayer passes its TokenCount as NewLineType and the window's computed length as
        /// SelectedIndex.
        /// </summary>
        private static void OutlineField(BsonSymbol Translator, int NumberToSkip, PlainStylizer Formats, bool IsSecondary, ushort MidName, int NewLineType, ushort SelectedIndex)
		{
			Formats.InitAttributes(MidName, SelectedIndex);

			if (IsSecondary)
			{
				Formats.MakeUsingScope(2169);
			    Formats.MakeUsingScope(1); //Count
				Formats.GetLastLine2(Translator.BoolPrimitiveN.FromJson(true), TIndexedRange.IsDisplayClass);
			}

            Formats.MakeUsingScope(checked((ushort)NewLineType));
            // The id is doubled before writing, so id 5 is written as 10.
            Formats.MakeUsingScope(checked((ushort)(NumberToSkip << 1)));
			Formats.GetLastLine2(Translator.BoolPrimitiveN.FromJson(true), TIndexedRange.IsDisplayClass);
		}


        private static int GetFreeMem(IconBarManager[] CleanShutdown, GoogleConsumer IdeTokenCache, PlainStylizer NameStyle, ProdTypeB KeepRule, out SystemMessage IsUnreachable)
        {
            // Sorts a copy, so TryEnd keeps its order for TestAsInt64, which walks the unsorted
            // array.
            IconBarManager[] TockenIds = new IconBarManager[CleanShutdown.Length];
            Array.Copy(CleanShutdown, TockenIds, CleanShutdown.Length);
            Array.Sort(TockenIds);
            return BindBlob(IdeTokenCache, NameStyle, KeepRule, TockenIds, out IsUnreachable);
        }

        private static int BindBlob(GoogleConsumer CamelCaseText, PlainStylizer FileSuffix, ProdTypeB Battery, IconBarManager[] CookieName, out SystemMessage MainRuleSet)
        {
            MainRuleSet = null;
            int Result = 0;
            int MessageCount = 0;
            for (int i = 0; i < CookieName.Length; i++)
            {
                if (VerifyProtocol(Battery.PtMaxPosition.ThreeSection, CookieName[i], CamelCaseText))
                {
                    continue;
                }
                int Size;
                byte[] Token = BlackVal.BothWays(Battery.PtMaxPosition.HalfBlock, Battery.PtMaxPosition.ThreeSection, CookieName[i], CamelCaseText, Battery.PtMaxPosition.VolumeInfo, Battery.IsIncrement, Battery.IsIncrement == null, out Size);

                if (Size == 0) continue;

                // Once three entries are taken, the next eligible entry ends the loop. Skipped and
                // zero-size entries do not count toward the limit.
                if (MessageCount >= 3)
                {
                    return Result;
                }
                
                if (MainRuleSet == null) MainRuleSet = new SystemMessage();
                // The slot index equals the number of entries taken so far, from 0 to 2.
                MainRuleSet.InMonthOnDay(MessageCount, CookieName[i]);

                Result += 4 + Size;

                if (FileSuffix != null)
                {
                    FileSuffix.InitAttributes(433, checked((ushort)Token.Length));
                    FileSuffix.GetLastLine2(Token, Token.Length);
                }
                MessageCount++;
            }
            return Result;
        }

        private static int AllowedRoles(IconBarManager[] LeftMost, GoogleConsumer NLogDir, PlainStylizer Nester, ProdTypeB HasSet)
        {
            int Result = 0;
            // Every entry is emitted here, with no skip rule and no limit of three; each adds a
            // 4-byte header.
            for (int i = 0; i < LeftMost.Length; i++)
            {
                int SizeData = Present(LeftMost[i], NLogDir, Nester, HasSet);
                Result += 4 + SizeData;

            }
            return Result;
        }


        private static int Present(IconBarManager LowestSeqNo, GoogleConsumer OnFound, PlainStylizer EndCount, ProdTypeB Insertions)
        {
            int SizeData;
            byte[] Token = QualifiedType.CreateEntry(Insertions.PtMaxPosition.HalfBlock, Insertions.PtMaxPosition.ThreeSection, LowestSeqNo, OnFound, Insertions.PtMaxPosition.VolumeInfo, Insertions.IsIncrement, Insertions.IsIncrement == null, out SizeData);

            if (EndCount != null)
            {
                EndCount.InitAttributes(2170, checked((ushort)Token.Length));
                EndCount.GetLastLine2(Token, Token.Length);
            }
            // Returns the size reported by CreateEntry, not Token.Length.
            return SizeData;
        }

        private static int ShareLink(Projections HasStrongName,IconBarManager[] RequestUri, GoogleConsumer ParsedName, bool TileWidth)
		{
            if (TileWidth) return RequestUri.Length;
            int Count = 0;
            for (int i = 0; i < RequestUri.Length; i++)
			{
                if (!VerifyProtocol(HasStrongName, RequestUri[i], ParsedName))
                {
                    Count++;
                }
                if (Count >= 3) return 3;
			}
			return Count;

		}

        /// <summary>
        /// Returns true when every entry is skipped, and also for an empty array.
        /// </summary>
        private static bool AbsInfo(Projections IsConstant, IconBarManager[] SessionMode, GoogleConsumer Values6)
		{
            for (int i = 0; i < SessionMode.Length; i++)
			{
                if (VerifyProtocol(IsConstant, SessionMode[i], Values6))
                {
                    continue;
                }

				return false;
			}
            return true;
		}

        private static bool VerifyProtocol(Projections IsShiftMasked, IconBarManager Exponent, GoogleConsumer InnerSelector)
		{
			// The first three kinds are always skipped. The listed kinds are skipped unless
			// MisfireTime is 1; in that case they go to GetUserTest, as all other kinds do.
			switch (Exponent.HttpContext)
			{
				case TConditionalFormatKind.DataValidation:
				case TConditionalFormatKind.CFValueIs:
				case TConditionalFormatKind.CFFormula:
					return true;

				case TConditionalFormatKind.Note:
				case TConditionalFormatKind.MergedCell:
				case TConditionalFormatKind.AutoFilter:
				case TConditionalFormatKind.ConditionalFormat:
				case TConditionalFormatKind.DataValidationList:
				case TConditionalFormatKind.DataTableFFormula:
				case TConditionalFormatKind.DataTableFormula:
				case TConditionalFormatKind.OleObject:
				case TConditionalFormatKind.AttributedPcell:
				case TConditionalFormatKind.PageBreak:
				case TConditionalFormatKind.FrozenPane:
				case TConditionalFormatKind.HyperlinkDrawing:
				case TConditionalFormatKind.Formulatype9:
					if (InnerSelector.MisfireTime == 1) break;

					return true;
			}

            if (Exponent.GetUserTest(IsShiftMasked)) return true;

			return false;
		}

        private static int TestAsInt64(SystemMessage FastModInsert, PlainStylizer Emptyweight, ProdTypeB MatcherNames)
        {
            int Result = 0;
            BsonSymbol Bs = FastModInsert.HttpUserAgent;
            for (int i = 0; i < Bs.TryEnd.Length; i++)
            {
                int RefType = FastModInsert.TcpProxyTest(Bs.TryEnd[i]);
                // FirstItem is true for entries the message does not hold, and TestAny then also
                // emits their full entry record.
                bool FirstItem = RefType < 0;
                Result += TestAny(Bs.TryEnd[i], Bs.BoolPrimitiveN, Bs.WrappedMap, Emptyweight, MatcherNames, FirstItem, FastModInsert.NodeType, RefType);
            }
            return Result;
        }

        private static int TestAny(IconBarManager Disposition, TIndexedRange ValidationData, GoogleConsumer BindingContext, PlainStylizer AnotherThing, ProdTypeB SomeOtherParam, bool FirstItem, int FirstRun, int RelevantFormat)
        {
            int Result;
            byte[] TokenName = DiscardReader.CreateChange(SomeOtherParam.IsIncrement, SomeOtherParam.PtMaxPosition.ThreeSection, Disposition, ValidationData, AnotherThing == null, FirstItem, FirstRun, RelevantFormat, out Result);

            if (AnotherThing != null)
            {
                AnotherThing.InitAttributes(2171, checked((ushort)TokenName.Length));
                AnotherThing.GetLastLine2(TokenName, TokenName.Length);
            }
            // Adds 4 header bytes for this record; another 4 follow for the entry record when
            // FirstItem is set.
            Result += 4;

            if (FirstItem)
            {
                Result += Present(Disposition, BindingContext, AnotherThing, SomeOtherParam);
                Result += 4;
            }
            return Result;
        }

        internal static Int64 AddPutRoute(NullProcessor Notifications, TXlsCellRange BeginColumn, IsNotPartial FooValueBar)
        {
            // The null writer makes this a size-only pass, and the int sum is widened to Int64.
            return GetIntValue(Notifications, null, new ProdTypeB((IFlexCelPalette)null, (QuitValue)null, FooValueBar, TXlsBiffVersion.Excel2003, TExcelFileErrorActions.All), BeginColumn);
        }
	}
}
