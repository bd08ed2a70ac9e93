using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// A rectangular range of cells. Rows and columns are 1-based unless a caller says otherwise (see <see cref="Dec"/>
/// and <see cref="Inc"/>). The bounds are fields, so they can be passed by reference.
/// </summary>
public class TXlsCellRange : ICloneable
{
	#region Fields
	/// <summary>
	/// First row of the range.
	/// </summary>
	public int Top;

	/// <summary>
	/// First column of the range.
	/// </summary>
	public int Left;

	/// <summary>
	/// Last row of the range.
	/// </summary>
	public int Bottom;

	/// <summary>
	/// Last column of the range.
	/// </summary>
	public int Right;
	#endregion

	#region Constructors
	/// <summary>
	/// Creates an empty range (all bounds 0).
	/// </summary>
	public TXlsCellRange()
	{
	}

	/// <summary>
	/// Creates a range with the given bounds. They are kept as given: a range with Top &gt; Bottom is allowed, see
	/// <see cref="Normalize"/>.
	/// </summary>
	public TXlsCellRange(int aTop, int aLeft, int aBottom, int aRight)
	{
		Top = aTop;
		Left = aLeft;
		Bottom = aBottom;
		Right = aRight;
	}

	/// <summary>
	/// Creates a range from its text, as in "A1:C5", "$A$1" or "B2:B2". A single cell gives a one-cell range; whole
	/// columns ("A:C") and whole rows ("1:3"), as the sqref lists of xlsx files may give them, span the sheet.
	/// </summary>
	public TXlsCellRange(string aRange)
	{
		if (aRange == null) throw new ArgumentNullException("aRange");
		string s = aRange.Trim();
		int sep = s.IndexOf(':');
		string a = sep < 0 ? s : s.Substring(0, sep);
		string b = sep < 0 ? s : s.Substring(sep + 1);
		if (sep > 0 && IsWhole(a, char.IsLetter) && IsWhole(b, char.IsLetter)) { a += "1"; b += FlxConsts.MaxRowCount.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		else if (sep > 0 && IsWhole(a, char.IsDigit) && IsWhole(b, char.IsDigit)) { a = "A" + a; b = TCellAddress.EncodeColumn(FlxConsts.MaxColCount) + b; }
		TCellAddress first = new TCellAddress(a);
		TCellAddress last = sep < 0 ? first : new TCellAddress(b);
		Top = first.Row;
		Left = first.Col;
		Bottom = last.Row;
		Right = last.Col;
	}

	/// <summary>
	/// True when part is made of characters that pass kind, with "$" signs allowed.
	/// </summary>
	private static bool IsWhole(string part, Func<char, bool> kind)
	{
		string t = part.Replace("$", "");
		if (t.Length == 0) return false;
		foreach (char c in t) if (!kind(c)) return false;
		return true;
	}
	#endregion

	#region Size
	/// <summary>
	/// Number of rows of the range.
	/// </summary>
	public int RowCount => Bottom - Top + 1;

	/// <summary>
	/// Number of columns of the range.
	/// </summary>
	public int ColCount => Right - Left + 1;

	/// <summary>
	/// True when the range is a single cell.
	/// </summary>
	public bool IsOneCell => Top == Bottom && Left == Right;

	/// <summary>
	/// True when the row is between Top and Bottom.
	/// </summary>
	public bool HasRow(int row)
	{
		return row >= Top && row <= Bottom;
	}

	/// <summary>
	/// True when the column is between Left and Right.
	/// </summary>
	public bool HasCol(int col)
	{
		return col >= Left && col <= Right;
	}

	/// <summary>
	/// True when (row, col) is inside the range.
	/// </summary>
	public bool Contains(int row, int col)
	{
		return HasRow(row) && HasCol(col);
	}

	/// <summary>
	/// True when this range and other share at least one cell.
	/// </summary>
	public bool IntersectsWith(TXlsCellRange other)
	{
		if (other == null) return false;
		return other.Top <= Bottom && other.Bottom >= Top && other.Left <= Right && other.Right >= Left;
	}
	#endregion

	#region Transformations
	/// <summary>
	/// Returns a copy with each bound one less (a 1-based range made 0-based).
	/// </summary>
	public TXlsCellRange Dec()
	{
		return new TXlsCellRange(Top - 1, Left - 1, Bottom - 1, Right - 1);
	}

	/// <summary>
	/// Returns a copy with each bound one more (a 0-based range made 1-based).
	/// </summary>
	public TXlsCellRange Inc()
	{
		return new TXlsCellRange(Top + 1, Left + 1, Bottom + 1, Right + 1);
	}

	/// <summary>
	/// Returns a copy moved so that its top left cell is at (row, col), with the same size.
	/// </summary>
	public TXlsCellRange Offset(int row, int col)
	{
		return new TXlsCellRange(row, col, row + Bottom - Top, col + Right - Left);
	}

	/// <summary>
	/// Returns a copy with rows and columns swapped: Top becomes Left, Bottom becomes Right and the other way.
	/// </summary>
	public TXlsCellRange Transpose()
	{
		return new TXlsCellRange(Left, Top, Right, Bottom);
	}

	/// <summary>
	/// Returns the place this range takes when it is inserted or copied at (aRow, aCol): a range of the same size
	/// whose top left cell is (aRow, aCol). The insert mode only tells which way the cells beside it move, so it
	/// does not change the place.
	/// </summary>
	public TXlsCellRange OffsetForIns(int aRow, int aCol, TFlxInsertMode aInsertMode)
	{
		return Offset(aRow, aCol);
	}

	/// <summary>
	/// Swaps the bounds where Top &gt; Bottom or Left &gt; Right, so that Top &lt;= Bottom and Left &lt;= Right.
	/// </summary>
	public void Normalize()
	{
		if (Top > Bottom) { int t = Top; Top = Bottom; Bottom = t; }
		if (Left > Right) { int t = Left; Left = Right; Right = t; }
	}

	/// <summary>
	/// A range that covers every cell of a sheet, 1-based.
	/// </summary>
	public static TXlsCellRange FullRange()
	{
		return new TXlsCellRange(1, 1, FlxConsts.Max_Rows + 1, FlxConsts.Max_Columns + 1);
	}

	/// <summary>
	/// Returns the top left cell of the rectangle that holds all the ranges. With relative false the address is
	/// absolute ($A$1), else relative (A1). An empty list gives the first cell.
	/// </summary>
	public static TCellAddress CalcTopCell(TXlsCellRange[] ranges, bool relative)
	{
		if (ranges == null || ranges.Length == 0) return new TCellAddress(1, 1, !relative, !relative);
		int row = int.MaxValue;
		int col = int.MaxValue;
		foreach (TXlsCellRange r in ranges)
		{
			if (r == null) continue;
			row = Math.Min(row, Math.Min(r.Top, r.Bottom));
			col = Math.Min(col, Math.Min(r.Left, r.Right));
		}
		if (row == int.MaxValue) return new TCellAddress(1, 1, !relative, !relative);
		return new TCellAddress(row, col, !relative, !relative);
	}
	#endregion

	#region Text
	/// <summary>
	/// Text of the range, as "A1:C5" (or "A1" for one cell). The bounds are read as 1-based.
	/// </summary>
	public string CellRef
	{
		get
		{
			string first = new TCellAddress(Top, Left).CellRef;
			if (IsOneCell) return first;
			return first + ":" + new TCellAddress(Bottom, Right).CellRef;
		}
	}

	/// <summary>
	/// Returns <see cref="CellRef"/>.
	/// </summary>
	public override string ToString()
	{
		return CellRef;
	}
	#endregion

	#region Compare and copy
	/// <summary>
	/// Returns a copy of the range.
	/// </summary>
	public object Clone()
	{
		return MemberwiseClone();
	}

	/// <summary>
	/// True when obj is a range with the same bounds.
	/// </summary>
	public override bool Equals(object obj)
	{
		TXlsCellRange r = obj as TXlsCellRange;
		if (r == null) return false;
		return Top == r.Top && Left == r.Left && Bottom == r.Bottom && Right == r.Right;
	}

	/// <summary>
	/// Hash of the bounds.
	/// </summary>
	public override int GetHashCode()
	{
		unchecked
		{
			return ((Top * 397 ^ Left) * 397 ^ Bottom) * 397 ^ Right;
		}
	}
	#endregion

	#region Other names
	/// <summary>
	/// Same as <see cref="OffsetForIns"/>.
	/// </summary>
	public TXlsCellRange InsertText(int aRow, int aCol, TFlxInsertMode aInsertMode)
	{
		return OffsetForIns(aRow, aCol, aInsertMode);
	}

	/// <summary>
	/// Same as <see cref="OffsetForIns"/>.
	/// </summary>
	public TXlsCellRange ReadFileRecord(int aRow, int aCol, TFlxInsertMode aInsertMode)
	{
		return OffsetForIns(aRow, aCol, aInsertMode);
	}

	/// <summary>
	/// Same as <see cref="OffsetForIns"/>.
	/// </summary>
	public TXlsCellRange ShowHelp(int aRow, int aCol, TFlxInsertMode aInsertMode)
	{
		return OffsetForIns(aRow, aCol, aInsertMode);
	}

	/// <summary>
	/// Same as <see cref="OffsetForIns"/>.
	/// </summary>
	public TXlsCellRange GetCallee(int aRow, int aCol, TFlxInsertMode aInsertMode)
	{
		return OffsetForIns(aRow, aCol, aInsertMode);
	}

	/// <summary>
	/// Same as <see cref="OffsetForIns"/>.
	/// </summary>
	public TXlsCellRange ConcatLines(int aRow, int aCol, TFlxInsertMode aInsertMode)
	{
		return OffsetForIns(aRow, aCol, aInsertMode);
	}

	/// <summary>
	/// Same as <see cref="OffsetForIns"/>.
	/// </summary>
	public TXlsCellRange Unassign(int aRow, int aCol, TFlxInsertMode aInsertMode)
	{
		return OffsetForIns(aRow, aCol, aInsertMode);
	}

	/// <summary>
	/// Same as <see cref="OffsetForIns"/>.
	/// </summary>
	public TXlsCellRange GetFiles(int aRow, int aCol, TFlxInsertMode aInsertMode)
	{
		return OffsetForIns(aRow, aCol, aInsertMode);
	}

	/// <summary>
	/// Same as <see cref="OffsetForIns"/>.
	/// </summary>
	public TXlsCellRange GenConstant(int aRow, int aCol, TFlxInsertMode aInsertMode)
	{
		return OffsetForIns(aRow, aCol, aInsertMode);
	}

	/// <summary>
	/// Same as <see cref="IntersectsWith"/>.
	/// </summary>
	public bool FindEvents(TXlsCellRange other)
	{
		return IntersectsWith(other);
	}
	#endregion
}
