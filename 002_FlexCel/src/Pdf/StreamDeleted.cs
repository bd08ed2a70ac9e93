/*
 * Gathers table cells and extra content items, then turns them into content tags on a page tagger.
 * ToHexString counts the cells per row, and CoreQueue[k] holds the count for row Resizing + k.
 * DownloadText queues other tagged items. Cascade emits TD tags for the counted cells when the
 * token's Trigger is set, then a tag for each queued item, and reports the item id range through
 * WriteBySize.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class StreamDeleted
	{
		private int NameTerminator;

		List<SlotSym32> Eclass = new List<SlotSym32>();

		List<int> CoreQueue = new List<int>();

		private int Resizing = -1;
		private int NextQueueNum = -1;

		internal void DownloadText(int FullUrl, string TopBlock, LoadedAssembly JsonEncode)
		{
			Eclass.Add(new SlotSym32(FullUrl, TopBlock, JsonEncode));
		}

		internal void ToHexString(int IsWindows, int ScrollMode, int SqlServer)
		{
			if (NameTerminator == 0)
			{
				NextQueueNum = SqlServer;
				Resizing = IsWindows;
			}
			else
			{
				// Successive calls must pass consecutive ids starting from the first call's
				// SqlServer. For example, if the first call passed 50, the third call must pass
				// 52. Anything else throws an internal error.
				if (NextQueueNum + NameTerminator != SqlServer) FlxMessages.ThrowException(FlxErr.ErrInternal);
				// No row may come before the first row reported.
				if (IsWindows < Resizing) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			NameTerminator++;

			// Pads with zeros so that skipped rows count as empty. With Resizing 3 and IsWindows
			// 6, the list grows to four entries and index 3 is incremented.
			for (int i = CoreQueue.Count; i <= IsWindows - Resizing; i++)
			{
				CoreQueue.Add(0);
			}
			CoreQueue[IsWindows - Resizing]++;
		}

        internal void Cascade(WindowActions UnsafeToken, IPdfPageTagger ExpectedType)
		{
			if (UnsafeToken.Trigger)
			{
				int stIds = ExpectedType.GetObjectIds(NameTerminator);	//One object per row
				int lastObjId = 0;
				for (int i = 0; i < CoreQueue.Count; i++)
				{
					UnsafeToken.GetDoubleValue(stIds + lastObjId, Resizing + i, CoreQueue[i]);
					for (int j = 0; j < CoreQueue[i]; j++)
					{
						// lastObjId runs on across all rows, so the cells get consecutive object
						// ids and matching content ids starting at NextQueueNum.
						ExpectedType.AddContentTag(stIds + lastObjId, UnsafeToken.NumberTest() + Resizing - 1 + i, NextQueueNum + lastObjId, "TD", null); //use same element as for object id
						lastObjId++;
					}
				}
			}

			int objIds = ExpectedType.GetObjectIds(Eclass.Count);
			for (int i = 0; i < Eclass.Count; i++)
			{
				ExpectedType.AddContentTag(objIds + i, UnsafeToken.AssemblyInfo, Eclass[i].UserAction, Eclass[i].EndCharacters, Eclass[i].VALUETYPE);
			}

			// Reports the block of object ids just used as a range: its first id and the item
			// count.
			UnsafeToken.WriteBySize(new HashSet(objIds, Eclass.Count));
		}
	}
}
