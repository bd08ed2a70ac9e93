/*
 * Collects cell ranges row by row and then emits table structure tags on an IPdfTagger. Each row
 * becomes a "TR" tag whose children are the ids of its recorded cells. Each of InlinePhi tables
 * becomes a "Table" tag whose children are a slice of the row ids. Rows are split into tables of
 * VariableInfo rows: 8000 when the constructor flag is set, otherwise int.MaxValue, which means a
 * single table. ParseTopLevel registers the cells, and Test0x0 must run after it.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class BoundedCache
	{
		public readonly int JavaLegacy;
		public readonly int InlinePhi;
		public readonly int DivisionRole;
		private List<HashSet>[] ColumnPriority;

		/// <summary>
		/// How many rows a structTreeRow instance should have.
		/// </summary>
		public readonly int VariableInfo;

		public BoundedCache(int Recoverable, int ForumId, int EntityId, int TestRegister, bool HttpNotFound)
		{
			JavaLegacy = Recoverable;
			InlinePhi = ForumId;
			DivisionRole = EntityId;
			ColumnPriority = new List<HashSet>[TestRegister];
			VariableInfo = AddReader(HttpNotFound);
		}

		internal void Test0x0(int IsUnpausing, IPdfTagger ParameterTypes)
		{
			int lastRow = MakePrimitive();
			for (int r = 0; r < lastRow; r++)
			{
				// The parent table is picked by integer division. With 8000 rows per table, row
				// 8001 goes under table JavaLegacy + 1.
				ParameterTypes.AddStructTag(DivisionRole + r, JavaLegacy + r / VariableInfo, IsDefinition(r), "TR", null);
			}
			for (int r = 0; r < InlinePhi; r++)
			{
				ParameterTypes.AddStructTag(JavaLegacy + r, IsUnpausing, UpdateState(lastRow, r), "Table", null);
			}
		}

		private int MakePrimitive()
		{
			return ColumnPriority.Length;
		}

		private IEnumerable<int> IsDefinition(int Thumbnail)
		{
			List<HashSet> CellsInRow = ColumnPriority[Thumbnail];
			// A row with no recorded cells yields no children but still gets its TR tag.
			if (CellsInRow == null) yield break;

			foreach (HashSet rng in CellsInRow)
				for (int i = 0; i < rng.Fetcher; i++)
				{
					yield return rng.TypeForwarders + i;
				}
		}

		private IEnumerable<int> UpdateState(int DigitsValue, int ThreadStack)
		{
			// For example, with VariableInfo 8000, ThreadStack 1 and DigitsValue 10000, the end
			// 16000 is clipped to 10000, so row ids DivisionRole + 8000 to DivisionRole + 9999 are
			// returned.
			int xMaxRow = (ThreadStack + 1) * VariableInfo; //not included
			if (xMaxRow > DigitsValue) xMaxRow = DigitsValue;
			for (int i = ThreadStack * VariableInfo; i < xMaxRow; i++)
			{
					yield return DivisionRole + i;
			}
		}

		internal void ParseTopLevel(int Regular, int BlobString, int OutputValues)
		{
			// BlobString is a 1-based row number. The row's list is created lazily.
			if (ColumnPriority[BlobString - 1] == null) ColumnPriority[BlobString - 1] = new List<HashSet>();
			ColumnPriority[BlobString - 1].Add(new HashSet(Regular, OutputValues));
		}

        internal static int AddReader(bool CommitStampEnd)
		{
            if (CommitStampEnd) return 8000;
            return int.MaxValue;
		}
	}
}
