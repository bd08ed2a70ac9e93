/*
 * Records cell ranges row by row. TestPoint3D passes each multi-cell range to SwitchMode6, which
 * hands it to the LRUCache of each row it covers. Split2 returns that cache's answer for a cell,
 * or a one-cell range when no cache exists.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class ToolBoxWidget
	{
		internal Dictionary<int, LRUCache> IsRolledBack;
		
		internal ToolBoxWidget() : base()
		{
            IsRolledBack = new Dictionary<int, LRUCache>();
		}

		internal void TestPoint3D(int top, int left, int bottom, int right)
		{
			// Inverted ranges and single cells are ignored.
			if (bottom < top || right < left) return;
			if (top == bottom && left == right) return;
			XmlPIMapping cur = new XmlPIMapping(top, left, bottom, right);
			SwitchMode6(cur);

		}

		private bool AreNotEqual(int row, out LRUCache cache)
		{
			return IsRolledBack.TryGetValue(row, out cache);
		}


		private void SwitchMode6(XmlPIMapping curRange)
		{


			#region Step 2: Enlarge the area to contain the whole merge.

            XmlPIMapping chk = default(XmlPIMapping);
			
			bool first = true;
			// FromComponents may change curRange through ref, so the pass repeats until a full
			// pass leaves it unchanged; rows covered only after the range grows then also get
			// their cache.
			while (first || chk != curRange)
			{
				first = false;
				chk = curRange;
				for (int row = curRange.MethodCache; row <= curRange.FdPinvokeImpl; row++)
				{
					LRUCache cache;
					if (!AreNotEqual(row, out cache))
					{
						cache = new LRUCache();
						IsRolledBack.Add(row, cache);
					}
					cache.FromComponents(ref curRange);
				}
			}
			#endregion
		}

		internal TXlsCellRange Split2(int row, int col)
		{
			LRUCache cache;
			if (!AreNotEqual(col, out cache))
				return new TXlsCellRange(row, col, row, col);

			return cache.IsWrappedBy(row, col);
		}
	}
}
