/*
 * Maps every cell of a range except its top-left to one shared TextEngine. A cell lookup returns
 * that value, or null, until the map is cleared.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ParseMode
	{
		private readonly Dictionary<LeafBArray, TextEngine> DirtyBaseText; 

		public ParseMode()
		{
			DirtyBaseText = new Dictionary<LeafBArray, TextEngine>();
		}

		public void FieldTests(TXlsCellRange WaitingForLock, TextEngine MovementType)
		{
			for (int r = WaitingForLock.Top; r <= WaitingForLock.Bottom; r++)
			{
				for (int c = WaitingForLock.Left; c <= WaitingForLock.Right; c++)
				{
					if (r == WaitingForLock.Top && c == WaitingForLock.Left)
					{
						// The top-left cell is skipped. Dictionary.Add throws if any other cell is
						// already mapped, as happens with overlapping ranges.
						continue;
					}
					DirtyBaseText.Add(new LeafBArray(r, c), MovementType);
				}
			}
		}

		public TextEngine OnSelectAll(int ForwardMessage, int IsUnsafe)
		{
            TextEngine NextIndex;
            return DirtyBaseText.TryGetValue(new LeafBArray(ForwardMessage, IsUnsafe), out NextIndex)? NextIndex : null;
        }

		internal void DoesFileExist()
		{
			DirtyBaseText.Clear();
		}
	}
}
