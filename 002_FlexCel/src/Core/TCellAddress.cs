using System;
using System.Globalization;
using System.Text;

namespace FlexCel.Core
{
	/// <summary>
	/// The address of one cell: an optional sheet name, a 1-based row and column, and whether the row
	/// and the column are absolute ("$A$1") or relative ("A1").
	/// </summary>
	public class TCellAddress
	{
		#region Privates
		/// <summary>Last column of a sheet (XFD), 1-based.</summary>
		private const int MaxColumn = 16384;
		/// <summary>Last row of a sheet, 1-based.</summary>
		private const int MaxRow = 1048576;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates an address for cell A1 with no sheet.
		/// </summary>
		public TCellAddress(): this(string.Empty, 1, 1, false, false)
		{
		}

		/// <summary>
		/// Creates a relative address with no sheet.
		/// </summary>
		/// <param name="aRow">Row, 1-based.</param>
		/// <param name="aCol">Column, 1-based.</param>
		public TCellAddress(int aRow, int aCol): this(string.Empty, aRow, aCol, false, false)
		{
		}

		/// <summary>
		/// Creates an address with no sheet.
		/// </summary>
		/// <param name="aRow">Row, 1-based.</param>
		/// <param name="aCol">Column, 1-based.</param>
		/// <param name="aRowAbsolute">True if the row is absolute.</param>
		/// <param name="aColAbsolute">True if the column is absolute.</param>
		public TCellAddress(int aRow, int aCol, bool aRowAbsolute, bool aColAbsolute): this(string.Empty, aRow, aCol, aRowAbsolute, aColAbsolute)
		{
		}

		/// <summary>
		/// Creates a relative address on a sheet.
		/// </summary>
		/// <param name="aSheet">Sheet name, empty for none.</param>
		/// <param name="aRow">Row, 1-based.</param>
		/// <param name="aCol">Column, 1-based.</param>
		public TCellAddress(string aSheet, int aRow, int aCol): this(aSheet, aRow, aCol, false, false)
		{
		}

		/// <summary>
		/// Creates an address from its text, as in "A1", "$B$2" or "'My Sheet'!C3".
		/// </summary>
		/// <param name="aCellRef">Text of the address.</param>
		public TCellAddress(string aCellRef): this()
		{
			if (!TrySetCellRef(aCellRef)) throw new ArgumentException("Invalid cell reference: " + aCellRef, "aCellRef");
		}

		/// <summary>
		/// Creates an address with all its parts.
		/// </summary>
		/// <param name="aSheet">Sheet name, empty for none.</param>
		/// <param name="aRow">Row, 1-based.</param>
		/// <param name="aCol">Column, 1-based.</param>
		/// <param name="aRowAbsolute">True if the row is absolute.</param>
		/// <param name="aColAbsolute">True if the column is absolute.</param>
		public TCellAddress(string aSheet, int aRow, int aCol, bool aRowAbsolute, bool aColAbsolute)
		{
			Sheet = aSheet;
			Row = aRow;
			Col = aCol;
			RowAbsolute = aRowAbsolute;
			ColAbsolute = aColAbsolute;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Sheet name, empty or null when the address has no sheet.
		/// </summary>
		public string Sheet { get; set; }

		/// <summary>
		/// Row, 1-based.
		/// </summary>
		public int Row { get; set; }

		/// <summary>
		/// Column, 1-based.
		/// </summary>
		public int Col { get; set; }

		/// <summary>
		/// True if the row is absolute ("A$1").
		/// </summary>
		public bool RowAbsolute { get; set; }

		/// <summary>
		/// True if the column is absolute ("$A1").
		/// </summary>
		public bool ColAbsolute { get; set; }

		/// <summary>
		/// The address in A1 notation, with the sheet in front when there is one, e.g. "Sheet1!$A$1".
		/// </summary>
		public string CellRef
		{
			get
			{
				return SheetPrefix() + (ColAbsolute ? "$" : string.Empty) + EncodeColumn(Col)
					+ (RowAbsolute ? "$" : string.Empty) + Row.ToString(CultureInfo.InvariantCulture);
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// The address in R1C1 notation. Absolute parts are written as they are ("R3C2"); relative parts
		/// are written as offsets from the 0-based base row and column ("R[2]C[-1]"), so a base of -1
		/// gives the row and column themselves.
		/// </summary>
		/// <param name="baseRow">Row the relative offsets start from, 0-based.</param>
		/// <param name="baseCol">Column the relative offsets start from, 0-based.</param>
		public string CellRefR1C1(int baseRow, int baseCol)
		{
			return SheetPrefix() + "R" + R1C1Part(Row, baseRow + 1, RowAbsolute) + "C" + R1C1Part(Col, baseCol + 1, ColAbsolute);
		}

		/// <summary>
		/// Reads an address in A1 notation ("B2", "$B$2", "Sheet1!B2", "'My Sheet'!B2") into this object.
		/// When the text is not a valid address, or points past the last row or column of a sheet, the
		/// object is left unchanged and false is returned.
		/// </summary>
		public bool TrySetCellRef(string aCellRef)
		{
			string aSheet;
			string cell;
			if (!TryParseSheet(aCellRef, out aSheet, out cell)) return false;

			int pos = 0;
			bool colAbs = pos < cell.Length && cell[pos] == '$';
			if (colAbs) pos++;
			int colStart = pos;
			while (pos < cell.Length && IsLetter(cell[pos])) pos++;
			int aCol = DecodeColumn(cell.Substring(colStart, pos - colStart));
			if (aCol <= 0 || aCol > MaxColumn) return false;

			bool rowAbs = pos < cell.Length && cell[pos] == '$';
			if (rowAbs) pos++;
			int aRow;
			if (!int.TryParse(cell.Substring(pos), NumberStyles.None, CultureInfo.InvariantCulture, out aRow) || aRow <= 0 || aRow > MaxRow) return false;

			Sheet = aSheet;
			Row = aRow;
			Col = aCol;
			RowAbsolute = rowAbs;
			ColAbsolute = colAbs;
			return true;
		}

		/// <summary>
		/// Reads an address in the given notation into this object: A1 ("B2", "$B$2") or R1C1 ("R2C3",
		/// "R[1]C[-1]"), where relative parts count from cellRow and cellCol (1-based). The text may
		/// start with a sheet ("Sheet1!B2"). A whole row or column ("R2", "C3") is no cell: like text that
		/// is no valid address it returns false and leaves the object unchanged.
		/// </summary>
		public bool TrySetCellRef(string aCellRef, TReferenceStyle referenceStyle, int cellRow, int cellCol)
		{
			TCellAddress read = new TCellAddress();
			bool fullRow, fullCol, isA1;
			if (!read.GetLCID(aCellRef, referenceStyle, cellRow, cellCol, true, out fullRow, out fullCol, out isA1)) return false;
			if (fullRow || fullCol) return false;

			Sheet = read.Sheet;
			Row = read.Row;
			Col = read.Col;
			RowAbsolute = read.RowAbsolute;
			ColAbsolute = read.ColAbsolute;
			return true;
		}

		/// <summary>
		/// Returns the column letters for a 1-based column: 1 is "A", 26 is "Z", 27 is "AA".
		/// </summary>
		public static string EncodeColumn(int col)
		{
			StringBuilder sb = new StringBuilder();
			while (col > 0)
			{
				int digit = (col - 1) % 26;
				sb.Insert(0, (char)('A' + digit));
				col = (col - 1) / 26;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns the 1-based column of the given letters ("A" is 1, "AA" is 27, case does not matter),
		/// or -1 when the text is empty, holds anything but letters, or is too long to be a column.
		/// </summary>
		public static int DecodeColumn(string colLetters)
		{
			if (string.IsNullOrEmpty(colLetters)) return -1;
			long result = 0;
			for (int i = 0; i < colLetters.Length; i++)
			{
				char c = colLetters[i];
				if (!IsLetter(c)) return -1;
				result = result * 26 + (char.ToUpperInvariant(c) - 'A' + 1);
				if (result > int.MaxValue) return -1;
			}
			return (int)result;
		}

		/// <summary>
		/// Reads the column letters of a reference that start at pos ("C5" from 0 gives column 3) and
		/// returns the position after them, or -1 when there are no letters there. With checkMax, a
		/// column past the last column of a sheet also gives -1.
		/// </summary>
		internal static int ClearCache(string reference, int pos, bool checkMax, out int col)
		{
			col = 0;
			int end = pos;
			while (end < reference.Length && IsLetter(reference[end])) end++;
			if (end == pos) return -1;

			col = DecodeColumn(reference.Substring(pos, end - pos));
			if (col < 0) return -1;
			if (checkMax && col > FlxConsts.Max_Columns + 1) return -1;
			return end;
		}

		/// <summary>
		/// Returns the sheet name as it must be written in a reference: unchanged when it is a plain
		/// name, else between single quotes with any quote inside doubled ("'My Sheet'"). A range of sheets
		/// ("Sheet1:Sheet3", sheet names hold no ':') is quoted as a whole only when one of its names needs it.
		/// </summary>
		public static string QuoteSheet(string sheetName)
		{
			if (!NeedsQuotes(sheetName)) return sheetName;
			int colon = sheetName.IndexOf(':');
			if (colon > 0 && !NeedsQuotes(sheetName.Substring(0, colon)) && !NeedsQuotes(sheetName.Substring(colon + 1))) return sheetName;
			return "'" + sheetName.Replace("'", "''") + "'";
		}

		/// <summary>
		/// Splits a reference such as "Sheet1!Name" or "'My Sheet'!A1" into the sheet (unquoted, empty when
		/// there is none) and the rest. Returns false when the quotes are not closed or a part is empty.
		/// </summary>
		public static bool TryParseSheet(string fullName, out string sheet, out string name)
		{
			sheet = string.Empty;
			name = fullName;
			if (string.IsNullOrEmpty(fullName)) return false;

			int bang;
			if (fullName[0] == '\'')
			{
				StringBuilder sb = new StringBuilder();
				int pos = 1;
				while (true)
				{
					if (pos >= fullName.Length) return false;
					if (fullName[pos] == '\'')
					{
						if (pos + 1 < fullName.Length && fullName[pos + 1] == '\'')
						{
							sb.Append('\'');
							pos += 2;
							continue;
						}
						break;
					}
					sb.Append(fullName[pos]);
					pos++;
				}
				bang = pos + 1;
				if (bang >= fullName.Length || fullName[bang] != '!') return false;
				sheet = sb.ToString();
			}
			else
			{
				bang = fullName.LastIndexOf('!');
				if (bang < 0) return true;
				sheet = fullName.Substring(0, bang);
			}

			name = fullName.Substring(bang + 1);
			return sheet.Length > 0 && name.Length > 0;
		}

		/// <summary>
		/// Reads the digits of a row number that start at pos ("C5" from 1 gives row 5) and returns the
		/// position after them, or -1 when there are no digits there or the number is no valid row.
		/// </summary>
		internal static int SetIsUsed(string reference, int pos, out int row)
		{
			row = 0;
			int end = pos;
			while (end < reference.Length && reference[end] >= '0' && reference[end] <= '9') end++;
			if (end == pos) return -1;

			if (!int.TryParse(reference.Substring(pos, end - pos), NumberStyles.None, CultureInfo.InvariantCulture, out row) || row < 1) return -1;
			return end;
		}

		/// <summary>
		/// Splits the sheet part off a reference such as "Sheet1!A1", "'My Sheet'!A1" or
		/// "[Book.xlsx]Sheet1:Sheet3!A1": sheet gets the text before the '!' (unquoted, with doubled
		/// quotes made single) and pos the position of the '!'. Returns false when there is no '!',
		/// the quotes are not closed or the sheet part is empty.
		/// </summary>
		internal static bool CopySizeFrom(string reference, out string sheet, out int pos)
		{
			sheet = null;
			pos = -1;
			if (string.IsNullOrEmpty(reference)) return false;

			if (reference[0] == '\'')
			{
				StringBuilder sb = new StringBuilder();
				int i = 1;
				while (true)
				{
					if (i >= reference.Length) return false;
					if (reference[i] == '\'')
					{
						if (i + 1 < reference.Length && reference[i + 1] == '\'')
						{
							sb.Append('\'');
							i += 2;
							continue;
						}
						break;
					}
					sb.Append(reference[i]);
					i++;
				}
				i++;
				if (i >= reference.Length || reference[i] != '!') return false;
				sheet = sb.ToString();
				pos = i;
			}
			else
			{
				pos = reference.IndexOf('!');
				if (pos < 0) return false;
				sheet = reference.Substring(0, pos);
			}

			return sheet.Length > 0;
		}

		/// <summary>
		/// Reads one cell address into this object, in A1 ("B2", "$B$2") or R1C1 notation ("R2C3",
		/// "R[1]C[-1]", "RC"). Relative R1C1 parts count from baseRow and baseCol (1-based). In R1C1 a
		/// row alone ("R2") stands for the whole row, and fullRow is true; a column alone ("C3") stands
		/// for the whole column, and fullCol is true. With allowSheet the text may start with a sheet
		/// ("Sheet1!B2"). isA1 tells whether the text was read in A1 notation. Returns false, leaving
		/// the object unchanged, when the text is no valid address.
		/// </summary>
		internal bool GetLCID(string cellRef, TReferenceStyle refStyle, int baseRow, int baseCol, bool allowSheet, out bool fullRow, out bool fullCol, out bool isA1)
		{
			fullRow = false;
			fullCol = false;
			isA1 = refStyle != TReferenceStyle.R1C1;
			if (string.IsNullOrEmpty(cellRef)) return false;

			if (!allowSheet && cellRef.IndexOf('!') >= 0) return false;
			if (isA1)
			{
				string keepSheet = Sheet;
				if (!TrySetCellRef(cellRef)) return false;
				if (!allowSheet) Sheet = keepSheet;
				return true;
			}

			string aSheet = Sheet;
			string cell = cellRef;
			if (allowSheet && !TryParseSheet(cellRef, out aSheet, out cell)) return false;

			int pos = 0;
			int aRow = baseRow;
			int aCol = baseCol;
			bool rowAbs = false;
			bool colAbs = false;
			bool hasRow = pos < cell.Length && char.ToUpperInvariant(cell[pos]) == 'R';
			if (hasRow)
			{
				pos++;
				if (!ReadR1C1Part(cell, ref pos, baseRow, MaxRow, out aRow, out rowAbs)) return false;
			}

			bool hasCol = pos < cell.Length && char.ToUpperInvariant(cell[pos]) == 'C';
			if (hasCol)
			{
				pos++;
				if (!ReadR1C1Part(cell, ref pos, baseCol, MaxColumn, out aCol, out colAbs)) return false;
			}

			if (pos != cell.Length || (!hasRow && !hasCol)) return false;

			fullRow = !hasCol;
			fullCol = !hasRow;
			Sheet = aSheet;
			Row = hasRow ? aRow : 1;
			Col = hasCol ? aCol : 1;
			RowAbsolute = rowAbs;
			ColAbsolute = colAbs;
			return true;
		}

		/// <summary>
		/// Reads the number after an R or a C: "3" is absolute, "[-1]" is relative to baseValue, and
		/// nothing at all is baseValue itself. The result must lie between 1 and maxValue.
		/// </summary>
		private static bool ReadR1C1Part(string cell, ref int pos, int baseValue, int maxValue, out int value, out bool isAbsolute)
		{
			value = baseValue;
			isAbsolute = false;
			if (pos < cell.Length && cell[pos] == '[')
			{
				int close = cell.IndexOf(']', pos + 1);
				if (close < 0) return false;
				int delta;
				if (!int.TryParse(cell.Substring(pos + 1, close - pos - 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out delta)) return false;
				value = baseValue + delta;
				pos = close + 1;
			}
			else
			{
				int end = pos;
				while (end < cell.Length && cell[end] >= '0' && cell[end] <= '9') end++;
				if (end > pos)
				{
					if (!int.TryParse(cell.Substring(pos, end - pos), NumberStyles.None, CultureInfo.InvariantCulture, out value)) return false;
					isAbsolute = true;
					pos = end;
				}
			}

			return value >= 1 && value <= maxValue;
		}

		/// <summary>
		/// Returns a copy of this address.
		/// </summary>
		public TCellAddress Clone()
		{
			return new TCellAddress(Sheet, Row, Col, RowAbsolute, ColAbsolute);
		}

		/// <summary>
		/// Returns the address in A1 notation (see <see cref="CellRef"/>).
		/// </summary>
		public override string ToString()
		{
			return CellRef;
		}

		/// <summary>
		/// Two addresses are equal when sheet, row, column and both absolute flags are the same.
		/// </summary>
		public override bool Equals(object obj)
		{
			TCellAddress other = obj as TCellAddress;
			if (other == null) return false;
			return string.Equals(Sheet, other.Sheet, StringComparison.Ordinal) && Row == other.Row && Col == other.Col
				&& RowAbsolute == other.RowAbsolute && ColAbsolute == other.ColAbsolute;
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			int result = Sheet == null ? 0 : Sheet.GetHashCode();
			result = unchecked(result * 31 + Row);
			result = unchecked(result * 31 + Col);
			return unchecked(result * 4 + (RowAbsolute ? 2 : 0) + (ColAbsolute ? 1 : 0));
		}
		#endregion

		#region Utilities
		private string SheetPrefix()
		{
			if (string.IsNullOrEmpty(Sheet)) return string.Empty;
			return QuoteSheet(Sheet) + "!";
		}

		/// <summary>
		/// A cell in R1C1 notation, as <see cref="CellRefR1C1"/> writes it: row and col 1-based, the relative parts as
		/// offsets from the 0-based baseRow and baseCol.
		/// </summary>
		internal static string CheckedResolve(int row, int col, int baseRow, int baseCol, bool rowAbsolute, bool colAbsolute)
		{
			return "R" + R1C1Part(row, baseRow + 1, rowAbsolute) + "C" + R1C1Part(col, baseCol + 1, colAbsolute);
		}

		/// <summary>
		/// The number after an R or a C: value 1-based, written as it is when absolute, else as an offset from the
		/// 0-based baseValue ("[2]", or nothing for no offset).
		/// </summary>
		internal static string ParseKeyword(int value, int baseValue, bool isAbsolute)
		{
			return R1C1Part(value, baseValue + 1, isAbsolute);
		}

		private static string R1C1Part(int value, int baseValue, bool isAbsolute)
		{
			if (isAbsolute) return value.ToString(CultureInfo.InvariantCulture);
			int delta = value - baseValue;
			if (delta == 0) return string.Empty;
			return "[" + delta.ToString(CultureInfo.InvariantCulture) + "]";
		}

		/// <summary>
		/// Reads one R1C1 cell, row or column address ("R2C3", "R[1]C[-1]", "RC", "R2", "C3") of a formula text at pos,
		/// relative parts counting from baseRow and baseCol (0-based), no further than maxLen chars. row and col are 1-based
		/// (-1 for the part that wasn't there: a row alone is a whole row, a column alone a whole column). An absolute part
		/// sets its absolute flag; a relative part leaves it at relativeAbsolute. On success pos moves past the address;
		/// when the text there is no address (or goes on as a name), false is returned and pos stays.
		/// </summary>
		internal static bool AcceptsAny(string formula, ref int pos, bool relativeAbsolute, int baseRow, int baseCol, ref bool rowAbsolute,
			ref bool colAbsolute, out int row, out int col, ref bool wholeCol, ref bool wholeRow, int maxLen)
		{
			row = -1;
			col = -1;
			string text = formula.Length > maxLen ? formula.Substring(0, maxLen) : formula;
			int p = pos;
			int aRow = -1;
			int aCol = -1;
			bool rowAbs = false;
			bool colAbs = false;

			bool hasRow = p < text.Length && char.ToUpperInvariant(text[p]) == 'R';
			if (hasRow)
			{
				p++;
				if (!ReadR1C1Part(text, ref p, baseRow + 1, MaxRow, out aRow, out rowAbs)) return false;
			}

			bool hasCol = p < text.Length && char.ToUpperInvariant(text[p]) == 'C';
			if (hasCol)
			{
				p++;
				if (!ReadR1C1Part(text, ref p, baseCol + 1, MaxColumn, out aCol, out colAbs)) return false;
			}

			if (!hasRow && !hasCol) return false;
			if (p < text.Length && (char.IsLetterOrDigit(text[p]) || text[p] == '_' || text[p] == '.')) return false;

			pos = p;
			row = aRow;
			col = aCol;
			rowAbsolute = rowAbs || relativeAbsolute;
			colAbsolute = colAbs || relativeAbsolute;
			wholeRow = !hasCol;
			wholeCol = !hasRow;
			return true;
		}

		/// <summary>
		/// A name is reserved when it could be read as a cell address, in A1 ("B2") or in R1C1 notation ("R2C3",
		/// "R", "C"): such a name can't be given to a defined name or a table.
		/// </summary>
		internal static bool NameIsReserved(string name)
		{
			bool fullRow, fullCol, isA1;
			TCellAddress a = new TCellAddress();
			return a.GetLCID(name, TReferenceStyle.A1, 1, 1, false, out fullRow, out fullCol, out isA1)
				|| a.GetLCID(name, TReferenceStyle.R1C1, 1, 1, false, out fullRow, out fullCol, out isA1);
		}

		/// <summary>
		/// True when text reads as a cell address in the given style (Local and OpenDocument read A1 letters and
		/// digits), or, with alsoR1C1, in R1C1 notation too: a defined name can't be such a text.
		/// </summary>
		internal static bool OnParsed(string text, bool alsoR1C1, TReferenceStyle style)
		{
			bool fullRow, fullCol, isA1;
			TCellAddress a = new TCellAddress();
			if (a.GetLCID(text, style, 1, 1, false, out fullRow, out fullCol, out isA1)) return true;
			return alsoR1C1 && style != TReferenceStyle.R1C1 && a.GetLCID(text, TReferenceStyle.R1C1, 1, 1, false, out fullRow, out fullCol, out isA1);
		}

		internal static bool UpdateOpacity(string text, bool alsoR1C1, TReferenceStyle style) { return OnParsed(text, alsoR1C1, style); }
		internal static bool WithHeader(string text, bool alsoR1C1, TReferenceStyle style) { return OnParsed(text, alsoR1C1, style); }

		private static bool IsLetter(char c)
		{
			return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
		}

		/// <summary>
		/// A name needs quotes when it holds anything but letters, digits, '_' and '.', starts with a
		/// digit, or could be read as a cell reference (in A1 or in R1C1 notation: R1C1, RC, R, C2).
		/// </summary>
		private static bool NeedsQuotes(string name)
		{
			if (string.IsNullOrEmpty(name)) return false;
			if (name[0] >= '0' && name[0] <= '9') return true;
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if (!char.IsLetterOrDigit(c) && c != '_' && c != '.') return true;
			}
			return new TCellAddress().TrySetCellRef(name) || NameIsReserved(name);
		}
		#endregion
	}
}
