/*
 * Holds the structure tree root's state and writes the root together with its parent tree and role
 * map. The root's number is allocated on first request and shared with each element whose parent
 * number is zero or less. GetCodeBlocks collects those elements as the root's kids. ParseAstType
 * writes the K list from what has been collected at that moment, so it must run after all elements
 * are tagged.
 */
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class VariableInfo
	{
		#region Variables
		/// <summary>
		/// Stays -1 until UnclosedTest allocates the root's number through RemapMany.
		/// </summary>
		private int CaptionContent = -1;
		private readonly List<int> UnrefAlt = [];
		#endregion

		#region API
		public void ParseAstType(Widget1 PageType, DifferentItem2 FireEvents, TCoverageFormat1 GraphicsPage, IPdfTagActions ApplyMethods)
		{
			// Writes the root first, then the parent tree and role map objects whose numbers came
			// from RemapMany, all between OpenText and UnDeleteFolder.
			PageType.OpenText(FireEvents);
			UnclosedTest(FireEvents);
			IconCache.GoNext(FireEvents, PageType, CaptionContent);
			OAuthChannel.UpdatePosition(PageType);
			ConvertIndexer(PageType, UnrefAlt);
			int HitfileOption = FireEvents.RemapMany();
			SetDefaultState(PageType, FireEvents, HitfileOption, GraphicsPage.AllowMutiple + 1);
			int CodesTransformers = FireEvents.RemapMany();
			WriteRoleMapEntry(PageType, FireEvents, CodesTransformers);
			OAuthChannel.LoadSettings(PageType, TPdfToken.TypeName, TPdfToken.StructTreeRootName);
			OAuthChannel.ShiftByte(PageType);
			IconCache.TestFalse(PageType);

			ProcessList(PageType, FireEvents, HitfileOption, GraphicsPage);
			ProcessState(PageType, FireEvents, CodesTransformers, ApplyMethods);

			PageType.UnDeleteFolder(FireEvents);
		}
		#endregion

		/// <summary>
		/// Reads the sequence once and holds each number back one step, so it knows whether to open
		/// an array. No numbers, or null, writes nothing. [7] writes K and then 7. [7, 9] writes K
		/// and then 7 and 9 between array brackets.
		/// </summary>
		internal static void ConvertIndexer(Widget1 MessageQueue, System.Collections.Generic.IEnumerable<int> SelectedOptions)
		{
			if (SelectedOptions == null) return;

			int SmartLast = 0;
			int PreviousCnt = 0;
			foreach (int Key in SelectedOptions)
			{
				if (SmartLast == 0)
				{
					LeafEnumerate.TestUsername(MessageQueue, TPdfTokens.GetString(TPdfToken.KName));
				}

				if (SmartLast > 0)
				{
					if (SmartLast == 1)
						LeafEnumerate.TestUsername(MessageQueue, TPdfTokens.GetString(TPdfToken.OpenArray));
					LeafEnumerate.VisitChoice(MessageQueue, IconCache.MapWithRemap2(PreviousCnt));
				}

				PreviousCnt = Key;
				SmartLast++;
			}

			if (SmartLast == 1)
				LeafEnumerate.TestUsername(MessageQueue, " ");
			if (SmartLast > 0)
				LeafEnumerate.TestUsername(MessageQueue, IconCache.MapWithRemap2(PreviousCnt));
			if (SmartLast > 1)
				LeafEnumerate.TestUsername(MessageQueue, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		private void SetDefaultState(Widget1 ConfigNode, DifferentItem2 LogNode, int IsOpen, int Archive)
		{
			OAuthChannel.EditSeat(ConfigNode, TPdfToken.ParentTreeName, IconCache.MapWithRemap2(IsOpen));
			OAuthChannel.ExistingEvent(ConfigNode, TPdfToken.ParentTreeNextKeyName, Archive);
		}

		private void ProcessList(Widget1 OffEvent, DifferentItem2 MakeId, int BeforeOld, TCoverageFormat1 TypingId)
		{
			IconCache.GoNext(MakeId, OffEvent, BeforeOld);
			OAuthChannel.UpdatePosition(OffEvent);
			LeafEnumerate.TestUsername(OffEvent, TPdfTokens.GetString(TPdfToken.NumsName));
			LeafEnumerate.TestUsername(OffEvent, TPdfTokens.GetString(TPdfToken.OpenArray));

			// Nums pairs each entry's LoggerCache key with its DockablePane; entries where either
			// value is negative are left out.
			for (int i = 0; i < TypingId.ReaderStrategy; i++)
			{
				AXmlText RulesCount = TypingId[i];
				if (RulesCount.LoggerCache >= 0 && RulesCount.DockablePane >= 0)
				{
					LeafEnumerate.TestUsername(OffEvent, RulesCount.LoggerCache.ToString(CultureInfo.InvariantCulture) + " ");
					LeafEnumerate.VisitChoice(OffEvent, IconCache.MapWithRemap2(RulesCount.DockablePane));
				}
			}

			LeafEnumerate.TestUsername(OffEvent, TPdfTokens.GetString(TPdfToken.CloseArray));
			OAuthChannel.ShiftByte(OffEvent);
			IconCache.TestFalse(OffEvent);
		}

		private void WriteRoleMapEntry(Widget1 RoleNode, DifferentItem2 RoleXRef, int RoleMapObj)
		{
			OAuthChannel.EditSeat(RoleNode, TPdfToken.RoleMapName, IconCache.MapWithRemap2(RoleMapObj));
		}

		private void ProcessState(Widget1 EntryTag, DifferentItem2 TrackRus, int DerivedLine, IPdfTagActions EntryCaller)
		{
			IconCache.GoNext(TrackRus, EntryTag, DerivedLine);
			OAuthChannel.UpdatePosition(EntryTag);
			// The role map body comes from DefineRoles, which writes its pairs through
			// UnamespaceSym.
			EntryCaller.DefineRoles(new UnamespaceSym(EntryTag));
			OAuthChannel.ShiftByte(EntryTag);
			IconCache.TestFalse(EntryTag);
		}

		internal int UnclosedTest(DifferentItem2 NextPage)
		{
			// The number is allocated once and later calls return the same value, so the root and
			// its kids agree on it.
			if (CaptionContent < 0)
			{
				CaptionContent = NextPage.RemapMany();
			}
			return CaptionContent;
		}

		internal void GetCodeBlocks(int TaskQueue)
		{
			UnrefAlt.Add(TaskQueue);
		}
	}
}
