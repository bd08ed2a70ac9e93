using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A single cell of a sheet mapped to an XML element (one singleXmlCell of an xlsx tableSingleCells
	/// part): its element name, attributes and child elements as read, the cell it maps (1 based) and its
	/// id. The cell moves with the rows and columns inserted or deleted around it.
	/// </summary>
	internal class TSingleXmlCell
	{
		#region Variables
		/// <summary>The name of the element, as read.</summary>
		internal string NoticeError;

		/// <summary>The attributes of the element, as read; r and id are written from the current cell and id.</summary>
		internal TXlsxAttribute[] Results;

		/// <summary>The cell the element maps (1 based).</summary>
		internal TCellAddress LocalCanWrite;

		/// <summary>The id of the mapped cell.</summary>
		internal int FirstKey;

		/// <summary>The child elements, each kept as the XML it was read as.</summary>
		private readonly List<string> Children = new List<string>();
		#endregion

		#region Names the xlsx writer and the sheet use
		/// <summary>The name of the element (<see cref="NoticeError"/>).</summary>
		internal string c60a3dd0e3fea4529ad7964dc87cea23d => NoticeError;

		/// <summary>The attributes of the element (<see cref="Results"/>), never null.</summary>
		internal TXlsxAttribute[] l25deef726f794cfc8242be7469682dc1 => Results ?? new TXlsxAttribute[0];

		/// <summary>The cell the element maps (<see cref="LocalCanWrite"/>).</summary>
		internal TCellAddress ee0cba58a6055402bbea91d0d0867a254 => LocalCanWrite ?? new TCellAddress(0, 0);

		/// <summary>The id of the mapped cell (<see cref="FirstKey"/>).</summary>
		internal int p0006428aa4ef4432929c09e89ae7fa13 => FirstKey;

		/// <summary>The child elements as XML.</summary>
		internal List<string> v3d90fad530c34ba48debad32d20b6101 => Children;
		#endregion

		#region Read
		/// <summary>
		/// Keeps a child element, as the XML it was read as.
		/// </summary>
		internal void GetAllGroups(string xml)
		{
			Children.Add(xml);
		}
		#endregion

		#region Copy
		/// <summary>
		/// A copy of the mapped cell for the sheet a copy context makes: the same element, attributes,
		/// children, cell and id.
		/// </summary>
		internal TSingleXmlCell d545250b0aa674bae9f1f7a9aa8ac2fc5(TCopyContext workflow)
		{
			TSingleXmlCell result = new TSingleXmlCell();
			result.NoticeError = NoticeError;
			result.Results = Results == null ? null : (TXlsxAttribute[])Results.Clone();
			result.LocalCanWrite = LocalCanWrite == null ? null : new TCellAddress(LocalCanWrite.Row, LocalCanWrite.Col);
			result.FirstKey = FirstKey;
			result.Children.AddRange(Children);
			return result;
		}
		#endregion

		#region Range operations
		/// <summary>
		/// rowCount rows (negative: deleted) and colCount columns were inserted at range (0 based) of the
		/// sheet the workflow edits: the cell moves down when it is at or below the top of range inside its
		/// columns, and right when it is at or right of its left inside its rows, by whole copies of range.
		/// A cell of another sheet does not move.
		/// </summary>
		internal void l55c8bce4ca7c4cc79927e9d43181cfc9(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			Shift(range, rowCount, colCount, workflow);
		}

		/// <summary>
		/// The cells were inserted (and copied) at range: the cell moves as <see cref="l55c8bce4ca7c4cc79927e9d43181cfc9"/> moves it.
		/// </summary>
		internal void a2e19c345925b474f84f26bce74e71942(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			Shift(range, rowCount, colCount, workflow);
		}

		private void Shift(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			if (LocalCanWrite == null) return;
			if (workflow.GotoRemoval < 0 || workflow.LoginButton != workflow.GotoRemoval) return;

			int row = LocalCanWrite.Row - 1;
			int col = LocalCanWrite.Col - 1;

			if (rowCount != 0 && row >= range.Top && col >= range.Left && col <= range.Right)
			{
				TContinuedRecordData.AdvancePosition(ref row, rowCount * range.RowCount, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
			}

			if (colCount != 0 && col >= range.Left && row >= range.Top && row <= range.Bottom)
			{
				TContinuedRecordData.AdvancePosition(ref col, colCount * range.ColCount, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			}

			LocalCanWrite = new TCellAddress(row + 1, col + 1);
		}
		#endregion
	}
}
