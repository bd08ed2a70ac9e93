/*
 * Maps each cell of a range, except its top-left cell, to one shared ModuleReader, so a lookup by
 * row and column finds the owner or null.
 */
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal class SourceFlags
	{
		private readonly Dictionary<MyService, ModuleReader> Compressed;
		public SourceFlags()
		{
			Compressed = new Dictionary<MyService, ModuleReader>();
		}
		public void CalculateSizes(TXlsCellRange SortFly, ModuleReader JoinKeyword)
		{
			for (int nRow = SortFly.Top; nRow <= SortFly.Bottom; nRow++)
			{
				for (int nCol = SortFly.Left; nCol <= SortFly.Right; nCol++)
				{
					// The top-left cell is skipped; rows 1-2 by columns 1-2 add three entries.
					if (!(nRow == SortFly.Top && nCol == SortFly.Left))
					{
						// Dictionary.Add throws when a key equal to an existing one is added.
						Compressed.Add(new MyService(nRow, nCol), JoinKeyword);
					}
				}
			}
		}
		public ModuleReader TestInt64(int Website, int ResizePalette)
		{
			ModuleReader Extend = null;
			if (Compressed.TryGetValue(new MyService(Website, ResizePalette), out Extend))
			{
				return Extend;
			}
			return null;
		}
		internal void TestDelete()
		{
			Compressed.Clear();
		}
	}
}
