/*
 * Builds the structure tags for table rows. Rows are numbered from Chunk1 and grouped into tables
 * numbered from ProtectedField, with at most ExitLabel rows per table. NumberCast records cell id
 * ranges per row. ReloadLoaded then emits one "TR" tag per row, parented to its table, followed by
 * one "Table" tag per table, parented to parentId.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class UShortConstant
	{
		public readonly int ProtectedField;
		public readonly int TestDataPath;
		public readonly int Chunk1;
		private readonly List<TypeSchema>[] rowCells;
		public readonly int ExitLabel;

		public UShortConstant(int firstTableId, int tableCount, int firstRowId, int rowCount, bool isPdfA)
		{
			this.ProtectedField = firstTableId;
			this.TestDataPath = tableCount;
			this.Chunk1 = firstRowId;
			this.rowCells = new List<TypeSchema>[rowCount];
			this.ExitLabel = BreakLease(isPdfA);
		}

		internal void ReloadLoaded(int parentId, IPdfTagger pdf)
		{
			int n = GetRowCount();
			for (int i = 0; i < n; i++)
			{
				pdf.AddStructTag(this.Chunk1 + i, this.ProtectedField + i / this.ExitLabel, GetRowCells(i), "TR", null);
			}
			for (int i = 0; i < this.TestDataPath; i++)
			{
				pdf.AddStructTag(this.ProtectedField + i, parentId, GetTableRows(n, i), "Table", null);
			}
		}

		private int GetRowCount()
		{
			return this.rowCells.Length;
		}

		/// <summary>
		/// Produces ids only when enumerated. Each recorded range yields ExistingUrls consecutive
		/// ids starting at AutoApproval, and a row with no ranges yields nothing.
		/// </summary>
		private IEnumerable<int> GetRowCells(int row)
		{
			List<TypeSchema> tList = this.rowCells[row];
			if (tList == null) yield break;
			foreach (TypeSchema rng in tList)
			{
				for (int i = 0; i < rng.ExistingUrls; i ++)
				{
					yield return rng.AutoApproval + i;
				}
			}
		}

		private IEnumerable<int> GetTableRows(int numRows, int i)
		{
			// Table i covers rows from i*ExitLabel up to, but not including, min((i+1)*ExitLabel,
			// numRows). For example, with 8000 rows per table and 8500 rows, table 1 gets rows
			// 8000–8499.
			int xMaxRow = (i + 1) * this.ExitLabel;
			if (xMaxRow > numRows) xMaxRow = numRows;
			for (int j = i * this.ExitLabel; j < xMaxRow; j++)
			{
				yield return this.Chunk1 + j;
			}
		}

		/// <summary>
		/// row is 1-based. Each call appends one range, so a row's cells keep the order of the
		/// calls.
		/// </summary>
		internal void NumberCast(int firstId, int row, int count)
		{
			if (this.rowCells[row - 1] == null) this.rowCells[row - 1] = new List<TypeSchema>();
			this.rowCells[row - 1].Add(new TypeSchema(firstId, count));
		}
	

		#region Rows per table

		/// <summary>
		/// Under PDF/A, row 8500 goes to table ProtectedField + 8500/8000 = ProtectedField + 1.
		/// With int.MaxValue, every row index divides to 0, so all rows fall in the first table.
		/// </summary>
		internal static int BreakLease(bool isPdfA)
		{
			if (isPdfA) return 8000;
			return int.MaxValue;
		}
		#endregion
	}
}
