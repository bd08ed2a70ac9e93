/*
 * Sizes or writes the records for a list of entries, each holding rules whose Adress is a
 * TConditionalFormatKind. GetClrType makes two passes. WithProfile handles each entry and collects
 * FileCheckpoint objects for rules that need extra data, then BeginCreate emits what was
 * collected. A null MessageOpcode means sizes are only summed, which is how ColumnText calls it; a
 * non-null one receives bytes through CharTest1, CleanUp and OnValueChanged. OrderVersion is
 * passed by ref across entries and numbers records in the order they are produced.
 */
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal static class PatternMatcher
    {
        /// <summary>
        /// When a writer is given, WithProfile contributes 0, so the result then holds only the
        /// BeginCreate sizes. Numbering starts at 1.
        /// </summary>
        internal static int GetClrType(ArrayNode SecondItem, MessageOpcode SubProp, AMapEntry LogOnProvider, FlexCel.Core.TXlsCellRange ClientName)
        {
            int size = 0;
            List<FileCheckpoint> SensorDataType = new List<FileCheckpoint>();
            int OrderVersion = 1;
            for (int i = 0; i < SecondItem.ActualSize; i++)
            {
                size += WithProfile(SecondItem[i], ref OrderVersion, SubProp, LogOnProvider, ClientName, SensorDataType);
            }
            for (int i = 0; i < SensorDataType.Count; i++)
            {
                size += BeginCreate(SensorDataType[i], SubProp, LogOnProvider);
            }
            return size;
        }

        /// <summary>
        /// Entries with no rules or a zero count add nothing and leave OrderVersion unchanged.
        /// size, from WriteInt32, is how many record copies the loops below emit.
        /// </summary>
        private static int WithProfile(MvxWpfView CallbackPath, ref int OrderVersion, MessageOpcode XrdsUrl, AMapEntry CurLength, FlexCel.Core.TXlsCellRange SpecialVersion, List<FileCheckpoint> SensorDataType)
        {
            if (CallbackPath.RegistrantName == null || CallbackPath.RegistrantName.Length == 0) return 0;
            // With no range the full count from IsInt32 is used; a range narrows it through
            // ParsePart.
            int uniqueColValues = SpecialVersion == null ? CallbackPath.CapturedScopes.IsInt32 : CallbackPath.CapturedScopes.ParsePart(SpecialVersion);
            if (uniqueColValues == 0) return 0;

            int size = CallbackPath.CapturedScopes.WriteInt32(uniqueColValues);
			// The inline form is used only when every rule passes SomeSubValue, as EveryRulePasses
			// returns true only then.
			bool UseInlineArray = EveryRulePasses(CurLength.Expressions.UnderlyingList, CallbackPath.RegistrantName, CallbackPath.CapturedScopes);

			ushort RecType = UseInlineArray ? (ushort)2169 : (ushort)432;
			int RecLength = 4 + ServerUpgraded.PeopleList;
			if (UseInlineArray) RecLength += 12;

            // In the sizing branch, one record's bytes are counted once and multiplied by size.
            // For example, with non-inline rules, size 2, uniqueColValues 3, Analyze returning 10
            // and PeopleList P, the result is (4 + 4+P + 10 + 2) * 2 + 3P = 40 + 5P.
            if (XrdsUrl == null)
            {
                int SolutionType = 4; //Rec length
                if (UseInlineArray) SolutionType += 4 + ServerUpgraded.PeopleList;

                SolutionType += 4 + ServerUpgraded.PeopleList;
                FileCheckpoint ParentSpaceId = null;
                if (UseInlineArray)
                {
                    SolutionType += OpenFileMethod(CallbackPath.RegistrantName, CallbackPath.CapturedScopes, XrdsUrl, CurLength);
                }
                else
                {
                    SolutionType += Analyze(CallbackPath.RegistrantName, CallbackPath.CapturedScopes, XrdsUrl, CurLength, out ParentSpaceId);
                }
                // Analyze yields one checkpoint, and the later records get copies from
                // GetFreeMemory, each stamped with OrderVersion + i. Inline rules give no
                // checkpoint, so nothing is queued.
                Deploy(CallbackPath, OrderVersion, SensorDataType, ParentSpaceId);

                for (int i = 1; i < size; i++)
                {
                    if (ParentSpaceId != null)
                    {
                        Deploy(CallbackPath, OrderVersion + i, SensorDataType, ParentSpaceId.GetFreeMemory());
                    }
                }
                // Skips the counter past all size records so the next entry continues the
                // numbering.
                OrderVersion += size;

                SolutionType += 2; //array options
                SolutionType *= size;
                SolutionType += ServerUpgraded.PeopleList * uniqueColValues;
                return SolutionType;
            }

            int nonEmpty = OnFinish(CurLength.Expressions.UnderlyingList, CallbackPath.RegistrantName, CallbackPath.CapturedScopes, UseInlineArray);
			for (int i = 0; i < size; i++)
			{
				// The checked cast throws OverflowException if XmlOnly returns more than 65535,
				// instead of writing a wrapped offset.
				ushort offset = checked((ushort)CallbackPath.CapturedScopes.XmlOnly(i, uniqueColValues, RecLength));

				LoadViewModel(CallbackPath, OrderVersion, XrdsUrl, UseInlineArray, RecType, nonEmpty, offset);

				// Runs between the header from LoadViewModel and the rule data below. Moving it
				// changes the order of the calls on XrdsUrl.
				if (SpecialVersion == null) CallbackPath.CapturedScopes.Expire(XrdsUrl, CurLength, i);
				else CallbackPath.CapturedScopes.GetUsedMethods(XrdsUrl, CurLength, i, uniqueColValues, SpecialVersion);

				FileCheckpoint ParentSpaceId = null;
				if (UseInlineArray)
				{
					OpenFileMethod(CallbackPath.RegistrantName, CallbackPath.CapturedScopes, XrdsUrl, CurLength);
				}
				else
				{
					Analyze(CallbackPath.RegistrantName, CallbackPath.CapturedScopes, XrdsUrl, CurLength, out ParentSpaceId);
				}

				Deploy(CallbackPath, OrderVersion, SensorDataType, ParentSpaceId);

				OrderVersion++;
			}

            // The writing pass returns 0; byte counts come only from the null-writer branch.
            return 0;
        }

		/// <summary>
		/// Null checkpoints are ignored, which is the case for the inline form or when Analyze
		/// filled no slot. The stored number and entry let BeginCreate find the rules later.
		/// </summary>
		private static void Deploy(MvxWpfView IsSparse, int KnownKeys, List<FileCheckpoint> ThreadPoolSize, FileCheckpoint CurrentValue)
		{
			if (CurrentValue != null)
			{
				CurrentValue.ChunksLocker = KnownKeys;
				CurrentValue.NoArgs = IsSparse;
				ThreadPoolSize.Add(CurrentValue);
			}
		}

		/// <summary>
		/// After the CharTest1 header, the inline form adds 2169, 1 and PeopleList bytes from
		/// WaitForPause(true). Then come the nonEmpty count, the record number doubled (5 becomes
		/// 10) and the same block again. The checked casts throw once the number reaches 32768 or
		/// the count exceeds 65535.
		/// </summary>
		private static void LoadViewModel(MvxWpfView Insertions, int HasArglist, MessageOpcode CanSet, bool TranslationKey, ushort Cronexpression, int XamlSource, ushort IsForwardRef)
		{
			CanSet.CharTest1(Cronexpression, IsForwardRef);
			if (TranslationKey)
			{
				CanSet.OnValueChanged(2169);
				CanSet.OnValueChanged(1);
				CanSet.CleanUp(Insertions.InvokeAccessor.WaitForPause(true), ServerUpgraded.PeopleList);
			}
			CanSet.OnValueChanged(checked((ushort)XamlSource));
			CanSet.OnValueChanged(checked((ushort)(HasArglist << 1)));
			CanSet.CleanUp(Insertions.InvokeAccessor.WaitForPause(true), ServerUpgraded.PeopleList);
		}

		private static int Analyze(RestHelper[] NuSpec, TextResponse ToolName, MessageOpcode CaretBlinkTime, AMapEntry BeginCount, out FileCheckpoint ProcessName)
		{
			// Sorts a copy so the entry's own rule order is untouched. Array.Sort throws
			// InvalidOperationException if RestHelper elements are not comparable.
			RestHelper[] olcCopy = new RestHelper[NuSpec.Length];
			System.Array.Copy(NuSpec, olcCopy, NuSpec.Length);
			System.Array.Sort(olcCopy);
			return RepeatMagic(ToolName, CaretBlinkTime, BeginCount, olcCopy, out ProcessName);
		}

		/// <summary>
		/// Rules that fail SomeSubValue and produce a non-empty formula take slots 0 to 2 in the
		/// checkpoint. A fourth such rule ends the loop with the size so far. Each counted rule
		/// adds 4 plus its formula length, and with a writer it also emits a 433 record.
		/// </summary>
		private static int RepeatMagic(TextResponse WMajority, MessageOpcode AsBsonMinKey, AMapEntry FauxPrefixPath, RestHelper[] ContentVisible, out FileCheckpoint ParentSpaceId)
		{
			ParentSpaceId = null;
			int size = 0;
			int ccOnlyColumn = 0;
			for (int i = 0; i < ContentVisible.Length; i++)
			{
				if (!SomeSubValue(FauxPrefixPath.Expressions.UnderlyingList, ContentVisible[i], WMajority))
				{
					int OctetCount;
					byte[] wideFormula = DropModel.AcceptTypedRef(FauxPrefixPath.Expressions.EnabledDefault, FauxPrefixPath.Expressions.UnderlyingList, ContentVisible[i], WMajority, FauxPrefixPath.Expressions.Bounds, FauxPrefixPath.Resouces, FauxPrefixPath.Resouces == null, out OctetCount);

					if (OctetCount != 0)
					{
						if (ccOnlyColumn >= 3) return size;

						// Created on the first rule that needs a slot, so a null result means no
						// slot was filled.
						if (ParentSpaceId == null) ParentSpaceId = new FileCheckpoint();
						ParentSpaceId.AsSubstitute(ccOnlyColumn, ContentVisible[i]);
						size += 4 + OctetCount;
						if (AsBsonMinKey != null)
						{
							AsBsonMinKey.CharTest1(433, checked((ushort)wideFormula.Length));
							AsBsonMinKey.CleanUp(wideFormula, wideFormula.Length);
						}
						ccOnlyColumn++;
					}
				}
			}
			return size;
		}

		/// <summary>
		/// Unlike RepeatMagic, this handles every rule, unsorted and uncapped.
		/// </summary>
		private static int OpenFileMethod(RestHelper[] IsEndElement, TextResponse HasYield, MessageOpcode InQueryString, AMapEntry IsAnsiClass)
		{
			int size = 0;
			for (int i = 0; i < IsEndElement.Length; i++)
			{
				int ccOnlyColumn = TestMapDouble(IsEndElement[i], HasYield, InQueryString, IsAnsiClass);
				size += 4 + ccOnlyColumn;
			}
			return size;
		}

		private static int TestMapDouble(RestHelper IsSetter, TextResponse AddingSnapshot, MessageOpcode CheckedToken, AMapEntry TestCollection)
		{
			int OctetCount;
			// The returned size is the OctetCount from Test2x2x0, not the length of the array
			// written below.
			byte[] fmlaOneCol = LeafPad.Test2x2x0(TestCollection.Expressions.EnabledDefault, TestCollection.Expressions.UnderlyingList, IsSetter, AddingSnapshot, TestCollection.Expressions.Bounds, TestCollection.Resouces, TestCollection.Resouces == null, out OctetCount);
			if (CheckedToken != null)
			{
				CheckedToken.CharTest1(2170, checked((ushort)fmlaOneCol.Length));
				CheckedToken.CleanUp(fmlaOneCol, fmlaOneCol.Length);
			}
			return OctetCount;
		}

		/// <summary>
		/// In the inline form every rule counts. Otherwise only rules failing SomeSubValue count,
		/// capped at 3, so five failing rules give 3. This count does not check formula length the
		/// way RepeatMagic does.
		/// </summary>
		private static int OnFinish(MenuButton AuthorityUrl, RestHelper[] LuisServices, TextResponse CommandRunner, bool VenuePage)
		{
			if (VenuePage) return LuisServices.Length;

			int result = 0;
			for (int i = 0; i < LuisServices.Length; i++)
			{
				if (!SomeSubValue(AuthorityUrl, LuisServices[i], CommandRunner)) result++;
				if (result >= 3) break;
			}
			return result;
		}

		private static bool EveryRulePasses(MenuButton CompareToValue, RestHelper[] BaseClassMap, TextResponse ThreeSection)
		{
			// An empty array yields true.
			for (int i = 0; i < BaseClassMap.Length; i++)
			{
				if (!SomeSubValue(CompareToValue, BaseClassMap[i], ThreeSection)) return false;
			}
			return true;
		}

		private static bool SomeSubValue(MenuButton CanGet, RestHelper UriFormatText, TextResponse SubtypeId)
		{
			// True, False and Error always pass. The kinds listed below pass whenever
			// SubtypeId.IsInt32 is not 1. With 1 they fall through, as other kinds do, to
			// AddCookie.
			switch (UriFormatText.Adress)
			{
				case FlexCel.Core.TConditionalFormatKind.True:
				case FlexCel.Core.TConditionalFormatKind.False:
				case FlexCel.Core.TConditionalFormatKind.Error: return true;

				case FlexCel.Core.TConditionalFormatKind.NoError:
				case FlexCel.Core.TConditionalFormatKind.Blanks:
				case FlexCel.Core.TConditionalFormatKind.NoBlanks:
				case FlexCel.Core.TConditionalFormatKind.Date:
				case FlexCel.Core.TConditionalFormatKind.NoDate:
				case FlexCel.Core.TConditionalFormatKind.Pos:
				case FlexCel.Core.TConditionalFormatKind.Neg:
				case FlexCel.Core.TConditionalFormatKind.Zero:
				case FlexCel.Core.TConditionalFormatKind.NoPos:
				case FlexCel.Core.TConditionalFormatKind.NoNeg:
				case FlexCel.Core.TConditionalFormatKind.NoZero:
				case FlexCel.Core.TConditionalFormatKind.Text:
				case FlexCel.Core.TConditionalFormatKind.NoText:
                    if (SubtypeId.IsInt32 != 1) return true;
                    break;
			}
			if (UriFormatText.AddCookie(CanGet)) return true;

			return false;
		}

        /// <summary>
        /// Walks the rules of the entry saved by Deploy. A negative index from AbsoluteUrls means
        /// the rule has no slot, and it is passed on as IsValue.
        /// </summary>
        private static int BeginCreate(FileCheckpoint UserHeaders, MessageOpcode NumberOne, AMapEntry FullText)
		{
            int size = 0;
			MvxWpfView mem = UserHeaders.NoArgs;
			for (int i = 0; i < mem.RegistrantName.Length; i++)
			{
				int ColumnIndex = UserHeaders.AbsoluteUrls(mem.RegistrantName[i]);
				bool IsValue = ColumnIndex < 0;
				size += SetTextLines(mem.RegistrantName[i], mem.InvokeAccessor, mem.CapturedScopes, NumberOne, FullText, IsValue, UserHeaders.ChunksLocker, ColumnIndex);
			}
            return size;
		}

		private static int SetTextLines(RestHelper IsPinned, ServerUpgraded HttpNotFound, TextResponse Maximumspeed, MessageOpcode ConsumedData, AMapEntry FormId, bool GuidId, int TextLength, int AppContainer)
		{
			int extLen;
			byte[] tokenRef = ProviderHelper.IncludeTypes(FormId.Resouces, FormId.Expressions.UnderlyingList, IsPinned, HttpNotFound, ConsumedData == null, GuidId, TextLength, AppContainer, out extLen);
			if (ConsumedData != null)
			{
				ConsumedData.CharTest1(2171, checked((ushort)tokenRef.Length));
				ConsumedData.CleanUp(tokenRef, tokenRef.Length);
			}
			// For example, 6 bytes from IncludeTypes plus 4, then for a GuidId rule a
			// TestMapDouble result of 8 plus another 4, gives 22.
			extLen += 4;

			if (GuidId)
			{
				extLen += TestMapDouble(IsPinned, Maximumspeed, ConsumedData, FormId);
				extLen += 4;
			}
			return extLen;
		}

		/// <summary>
		/// This is the sizing entry: there is no writer, and an AMapEntry is built for Excel2003
		/// with all error actions. The int total widens to long.
		/// </summary>
		internal static long ColumnText(ArrayNode KeyContainer, FlexCel.Core.TXlsCellRange ThisParam, Model4 CurrentObject)
		{
			return GetClrType(KeyContainer, null,
				new AMapEntry(null, null, CurrentObject, FlexCel.Core.TXlsBiffVersion.Excel2003,
				FlexCel.Core.TExcelFileErrorActions.All), ThisParam);
		}

	}
}
