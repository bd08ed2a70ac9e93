/*
 * Turns a sheet range, or two values already evaluated, into one formula result. The calculations
 * are: picking one cell of a range, copying a range to an array that can drop hidden rows and
 * columns, a bare range reference, an AND over booleans, counts of numbers per sorted bin, and
 * text joined by delimiters. Each class overrides GetSecretKey to read cells through info.Xls and
 * GenNonProto to combine two values; all but the first also override TestConversion for an array
 * already in memory. The walking ones apply NotOperator to the bounds and reach only existing
 * cells through ColToIndex and ColFromIndex, scanning right to left or left to right.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Core
{
	#region TIntersectionCalc
	/// <summary>
	/// Gives the value of one cell: a single cell as is, a one-row range the cell in the
	/// calculating cell's column, a one-column range the cell in its row; other ranges, including
	/// 3D ones, give #VALUE!.
	/// </summary>
	internal abstract class TIntersectionCalc : TRangeAggregator
	{
		protected TIntersectionCalc() {}

		#region Public Methods
		internal override object GetSecretKey(TCalcInfo info, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState options, TEvaluationId context)
		{
			// Both corners must pass TParsedToken.FindBundle, or the result is #VALUE! before any
			// cell is read.
			if (!TParsedToken.FindBundle(sheet1, row1, col1)) return TFlxFormulaErrorValue.ErrValue;
			if (!TParsedToken.FindBundle(sheet2, row2, col2)) return TFlxFormulaErrorValue.ErrValue;

			if (sheet1 == sheet2)
			{
				if (row1 == row2)
				{
					if (col1 == col2) return info.Xls.Adjust(sheet1, row1, col1, -1, options, context);

					// Example: for row 5, columns 2 to 6, info.Col 3 and ColOffset 0 give column
					// 4, so that cell is read; info.Col 7 gives 9, outside, and the code ends in
					// #VALUE!.
					int col = info.Col + 1 + info.ColOffset;
					if (col >= col1 && col <= col2) return info.Xls.Adjust(sheet1, row1, col, -1, options, context);
				}

				if (col1 == col2)
				{
					int row = info.Row + 1 + info.RowOffset;
					if (row >= row1 && row <= row2) return info.Xls.Adjust(sheet1, row, col1, -1, options, context);
				}
			}
			return TFlxFormulaErrorValue.ErrValue;
		}

		/// <summary>
		/// Combining two values always gives #VALUE!.
		/// </summary>
		internal override object GenNonProto(object a, object b, bool isTable)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
		#endregion
	}
	#endregion TIntersectionCalc

	#region TRangeToArrayCalc
	/// <summary>
	/// Copies a range into an object[,] of converted values; IncludingHidden keeps hidden rows and
	/// columns, VisibleOnly drops them.
	/// </summary>
	internal class TRangeToArrayCalc : TRangeAggregator
	{
		internal bool IncludeHidden;

		internal TRangeToArrayCalc(bool includeHidden)
		{
			IncludeHidden = includeHidden;
		}

		internal override bool EventId
		{
			get
			{
				return true;
			}
		}

		#region Public Methods
		protected static object ConvertValue(object value, bool dates1904)
		{
			return TExcelTypes.ConvertToAllowedObject(value, dates1904);
		}

		internal override object GetSecretKey(TCalcInfo info, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState options, TEvaluationId context)
		{
			// A range over more than one sheet can't become an array and gives #VALUE!.
			if (sheet1 != sheet2) return TFlxFormulaErrorValue.ErrValue;

			// A single cell comes back as a converted scalar, not a 1x1 array.
			if (row1 == row2 && col1 == col2)
			{
				return ConvertValue(info.Xls.Adjust(sheet1, row1, col1, -1, options, context), info.Dates1904);
			}

			TRangeAggregator.NotOperator(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);
			int hiddenCols = 0;
			int hiddenRows = 0;
			Dictionary<int, int> colOffsets = null;
			// colOffsets maps each hidden column's position in the range to minus the number of
			// hidden columns left of it; hiddenCols ends as minus their total, narrowing the
			// array.
			if (!IncludeHidden)
			{
				colOffsets = new Dictionary<int, int>();
				for (int c = col1; c <= col2; c++)
				{
					if (info.Xls.GetColWidth(sheet1, c, true) == 0)
					{
						colOffsets[c - col1] = hiddenCols;
						hiddenCols--;
					}
				}
			}

			// Rows are sized for the whole range; cells without a value or past the last row stay
			// null.
			object[,] result = new object[row2 - row1 + 1, col2 - col1 + 1 + hiddenCols];
			int rowCount = info.Xls.GetRowCount(sheet1);
			for (int r = row1; r <= row2; r++)
			{
				if (r > rowCount) break;
				// Each hidden row skipped moves the later rows up one through hiddenRows.
				if (!IncludeHidden && info.Xls.GetRowHeight(sheet1, r, true) == 0)
				{
					hiddenRows--;
					continue;
				}

				// Cells are visited right to left, so the shift starts at the full hidden count
				// and shrinks as hidden columns are passed. Example: A to E with B and D hidden
				// gives colOffsets {1:0, 3:-1} and width 3; E lands at 4-2=2, C at 2-1=1, A at 0.
				int colOffset = hiddenCols;
				int lastCol = col2 + 1;
				for (int index = info.Xls.ColToIndex(sheet1, r, col2); index > 0; index--)
				{
					int col = info.Xls.ColFromIndex(sheet1, r, index);
					if (col > col2 || col == 0) continue;
					if (col < col1) break;

					int offset;
					if (!IncludeHidden)
					{
						// The first hidden column from this cell up to the previously visited one
						// sets the shift; if there is none, the previous shift stays.
						for (int hiddenCol = col; hiddenCol < lastCol; hiddenCol++)
							if (colOffsets.TryGetValue(hiddenCol - col1, out offset)) { colOffset = offset; break; }
						lastCol = col;
						if (colOffsets.ContainsKey(col - col1)) continue;
					}
					result[r - row1 + hiddenRows, col - col1 + colOffset] = ConvertValue(info.Xls.Adjust(sheet1, r, col, index, options, context), info.Dates1904);
				}
			}

			// Rows were packed from the top, so only the last -hiddenRows rows are empty and are
			// cut off.
			if (hiddenRows != 0) return TrimRows(result, hiddenRows);
			return result;
		}

		/// <summary>
		/// Copies the top rows of source into an array rowDelta rows shorter, rowDelta being
		/// negative.
		/// </summary>
		private object TrimRows(object[,] source, int rowDelta)
		{
			object[,] result = new object[source.GetLength(0) + rowDelta, source.GetLength(1)];
			for (int i = 0; i < result.GetLength(0); i++)
			{
				for (int j = 0; j < result.GetLength(1); j++)
				{
					result[i, j] = source[i, j];
				}
			}
			return result;
		}

		/// <summary>
		/// Adds one item to a one-column or one-row array: topIndex 0 puts it after the values,
		/// topIndex 1 shifts them by one and puts it first. A 1x1 array counts as a column; one
		/// with several rows and columns gives #VALUE!.
		/// </summary>
		private static object AddToVector(object[,] vector, object item, int topIndex)
		{
			if (vector.GetLength(1) == 1)
			{
				object[,] conv = new object[vector.GetLength(0) + 1, 1];

				for(int i = 0; i < conv.GetLength(0) - 1; i++)
				{
					conv[i + topIndex, 0] = vector[i, 0];
				}

				if (topIndex == 0)
					conv[conv.GetLength(0) - 1, 0] = item;
				else
					conv[0, 0] = item;

				return conv;
			}
			if (vector.GetLength(0) == 1)
			{
				object[,] conv = new object[1, vector.GetLength(1) + 1];

				for(int i = 0; i < conv.GetLength(1) - 1; i++)
				{
					conv[0, i + topIndex] = vector[0, i];
				}

				if (topIndex == 0)
					conv[0, conv.GetLength(1) - 1] = item;
				else
					conv[0, 0] = item;

				return conv;
			}
			return TFlxFormulaErrorValue.ErrValue;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// b's cells come first along the joined dimension and a's are offset by b's extent; B
		/// picks whether b is walked by rows (0) or columns (1), A how a is indexed. Example with A
		/// = B = 0 and two 2x1 arrays: a 2x2 result with b in column 0, a in column 1.
		/// </summary>
		private static void CombineArrays(ref object[,] result, object[,] a, object[,] b, int A, int B)
		{
			int lA = 1 - A;
			int lB = 1 - B;
		
			for(int j = b.GetLength(B) - 1; j >= 0; j--)
			{
				int bLength = b.GetLength(lB);
				for(int i = bLength - 1; i >= 0; i--)
				{
					int posJ = B == 0 ? j : i;
					int posI = B == 0 ? i : j;

					object cell = B == 0 ? b[j, i] : b[i, j];
					result[posJ, posI] = cell;
				}

				for(int i = a.GetLength(lA) - 1; i >= 0; i--)
				{
					int posJ = B == 0 ? j : i + bLength;
					int posI = B == 0 ? i + bLength : j;

					object cell = A == 0 ? a[j, i] : a[i, j];
					result[posJ, posI] = cell;
				}
			}
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// In every case second's values come before first's: two scalars give the column {second;
		/// first}.
		/// </summary>
		internal override object GenNonProto(object first, object second, bool isTable)
		{
			object[,] aCol = first as object[,];
			object[,] bCol = second as object[,];

			if (aCol==null)
			{
				if (bCol == null) return new object[,]{{second}, {first}};
				return AddToVector(bCol, first, 0);
			}
			if (bCol == null)
			{
				return AddToVector(aCol, second, 1);
			}
			// Equal row counts join side by side, equal column counts stack; the last two cases
			// match a's columns with b's rows and the reverse, and any other shape gives #VALUE!.
			if (bCol.GetLength(0) == aCol.GetLength(0))
			{
				object[,] conv = new object[aCol.GetLength(0), aCol.GetLength(1) + bCol.GetLength(1)];

				CombineArrays(ref conv, aCol, bCol, 0, 0);
				return conv;
			}
			if (bCol.GetLength(1) == aCol.GetLength(1))
			{
				object[,] conv = new object[aCol.GetLength(0) + bCol.GetLength(0), aCol.GetLength(1)];

				CombineArrays(ref conv, aCol, bCol, 1, 1);
				return conv;
			}
			if (bCol.GetLength(1) == aCol.GetLength(0))
			{
				object[,] conv = new object[aCol.GetLength(1) + bCol.GetLength(0), bCol.GetLength(1)];

				CombineArrays(ref conv, aCol, bCol, 0, 1);
				return conv;
			}
			if (bCol.GetLength(0) == aCol.GetLength(1))
			{
				object[,] conv = new object[bCol.GetLength(0), aCol.GetLength(0) + bCol.GetLength(1)];

				CombineArrays(ref conv, aCol, bCol, 1, 0);
				return conv;
			}
			return TFlxFormulaErrorValue.ErrValue;
		}

		internal override object TestConversion(object[,] columnIn)
		{
			return columnIn;
		}
		#endregion

		internal static readonly TRangeToArrayCalc IncludingHidden = new TRangeToArrayCalc(true);
		internal static readonly TRangeToArrayCalc VisibleOnly = new TRangeToArrayCalc(false);
	}
	#endregion TRangeToArrayCalc

	#region TRangeRefCalc
	internal class TRangeRefCalc : TRangeAggregator
	{
		#region Public Methods
		/// <summary>
		/// Returns the bounds as a TXls3DRange without reading any cell; combining gives #N/A and
		/// arrays pass through unchanged.
		/// </summary>
		internal override object GetSecretKey(TCalcInfo info, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState options, TEvaluationId context)
		{
			return new TXls3DRange(sheet1, sheet2, row1, col1, row2, col2);
		}

		internal override object GenNonProto(object a, object b, bool isTable)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}

		internal override object TestConversion(object[,] columnIn)
		{
			return columnIn;
		}

		#endregion

		internal static readonly TRangeRefCalc Instance = new TRangeRefCalc();
	}
	#endregion TRangeRefCalc

	#region TAndCalc
	/// <summary>
	/// Only the shared Instance exists, as the constructor is private.
	/// </summary>
	internal class TAndCalc : TRangeAggregator
	{

		private TAndCalc() {}

		#region Public Methods

		internal override object GetSecretKey(TCalcInfo info, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState options, TEvaluationId context)
		{
			bool anyBool = false;
			
			// A single cell's value is returned as DeleteBlob gives it, with no boolean check.
			TRangeAggregator.NotOperator(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);
			if (sheet1 == sheet2 && row1 == row2 && col1 == col2)
			{
				return TRangeAggregator.DeleteBlob(info.Xls.Adjust(sheet1, row1, col1, -1, options, context), info.Dates1904);
			}

			for(int i = sheet1; i <= sheet2; i++)
			{
				int rowCount = info.Xls.GetRowCount(i);
				for(int j = row1; j <= row2; j++)
				{
					if (j > rowCount) break;
					// With options.SafeSettlement set, hidden rows are left out.
					if (options.SafeSettlement && info.Xls.GetRowHidden(i, j)) continue;
					
					for(int k = info.Xls.ColToIndex(i, j, col2); k > 0; k--)
					{
						int cellCol = info.Xls.ColFromIndex(i, j, k);
						if (cellCol > col2 || cellCol == 0) continue;
						if (cellCol < col1) break;
						
						object v = TRangeAggregator.DeleteBlob(info.Xls.Adjust(i, j, cellCol, k, options, context), info.Dates1904);
						// A cell error is returned at once unless options.TheLogs is set, in which
						// case it is passed over.
						if (v is TFlxFormulaErrorValue)
						{
							if (!options.TheLogs) return v;
						}
						else
						{
							// With options.AllNodes set, the first value that isn't an error gives
							// #N/A.
							if (options.AllNodes) return TFlxFormulaErrorValue.ErrNA;
							bool b;
							// Values UpdateSeats can't convert are ignored; the first one
							// converting to false ends the walk with false.
							if (TParsedToken.UpdateSeats(v, out b)) 
							{
								if (!b) return false;
								anyBool = true;
							}
						}
					}
				}
			}
			// true needs at least one convertible value and no false; a range with none gives
			// #VALUE!.
			if (anyBool) return true;
			return TFlxFormulaErrorValue.ErrValue;
		}

		/// <summary>
		/// Errors win, first's before second's; a null side returns the other side unchanged, and a
		/// side UpdateSeats can't convert gives #VALUE!.
		/// </summary>
		internal override object GenNonProto(object first, object second, bool isTable)
		{
			if (first is TFlxFormulaErrorValue) return first;
			if (second is TFlxFormulaErrorValue) return second;

			bool a = false;
			if (first == null) return second;
			if (!TParsedToken.UpdateSeats(first, out a)) return TFlxFormulaErrorValue.ErrValue;

			bool b = false;
			if (second == null) return first;
			if (!TParsedToken.UpdateSeats(second, out b)) return TFlxFormulaErrorValue.ErrValue;

			return a & b;
		}

		/// <summary>
		/// Only real bool elements count, so errors, numbers and text are ignored: {TRUE, 1, FALSE}
		/// gives false, {1, "x"} gives #VALUE!.
		/// </summary>
		internal override object TestConversion(object[,] values)
		{
			bool anyBool = false;
			for (int i = 0; i < values.GetLength(0); i++)
			{
				for (int j = 0; j < values.GetLength(1); j++)
				{
					if (values[i, j] is bool)
					{
						if (!(bool)values[i, j]) return false;
						anyBool = true;
					}
				}
			}
			if (anyBool) return true;
			return TFlxFormulaErrorValue.ErrValue;
		}

		#endregion

		internal static readonly TAndCalc Instance = new TAndCalc();
	}
	#endregion TAndCalc

	#region TFrequencyCalc
	/// <summary>
	/// counts has one slot per bin plus a last one for values placed after every bin.
	/// </summary>
	internal class TFrequencyCalc : TRangeAggregator
	{
		private readonly List<MvxApplicable> Bins;

		private TFrequencyCalc(List<MvxApplicable> bins)
		{
			Bins = bins;
		}

		#region Public Methods
		/// <summary>
		/// Returns null when any bin value is an error.
		/// </summary>
		public static TFrequencyCalc Create(object[,] binValues)
		{
			List<MvxApplicable> bins = BuildBins(binValues);
			if (bins == null) return null;
			return new TFrequencyCalc(bins);
		}

		/// <summary>
		/// Only doubles become bins, each created with result.Count, its order of discovery, as
		/// first argument; with no numbers a single 0 bin is added, so counts has at least two
		/// slots.
		/// </summary>
		private static List<MvxApplicable> BuildBins(object[,] binValues)
		{
			int rows = binValues.GetLength(0);
			int cols = binValues.GetLength(1);
			List<MvxApplicable> result = new List<MvxApplicable>(rows * cols);
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < cols; j++)
				{
					if (binValues[i, j] is TFlxFormulaErrorValue) return null;
					if (binValues[i, j] is double)
					{
						result.Add(new MvxApplicable(result.Count, (double)binValues[i, j]));
					}
				}
			}
			if (result.Count == 0) result.Add(new MvxApplicable(0, 0d));
			result.Sort();
			return result;
		}

		internal override object GetSecretKey(TCalcInfo info, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState options, TEvaluationId context)
		{
			double[] counts = new double[Bins.Count + 1];
			TRangeAggregator.NotOperator(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);
			for (int i = sheet1; i <= sheet2; i++)
			{
				int rowCount = info.Xls.GetRowCount(i);
				for (int j = row1; j <= row2; j++)
				{
					if (j > rowCount) break;
					if (options.SafeSettlement && info.Xls.GetRowHidden(i, j)) continue;

					for (int k = info.Xls.ColToIndex(i, j, col2); k > 0; k--)
					{
						int cellCol = info.Xls.ColFromIndex(i, j, k);
						if (cellCol > col2 || cellCol == 0) continue;
						if (cellCol < col1) break;

						TCellType cellType;
						TFlxFormulaErrorValue error;
						// ReadField gives the number with the cell's type and error; errors end
						// the walk unless options.TheLogs is set, and only Number cells are
						// counted.
						double value = info.Xls.ReadField(i, j, cellCol, k, options, context, out cellType, out error);
						if (error != TFlxFormulaErrorValue.None)
						{
							if (!options.TheLogs) return error;
						}
						else if (cellType == TCellType.Number)
						{
							CountValue(counts, value);
						}
					}
				}
			}
			return ToColumn(counts);
		}

		private void CountValue(double[] counts, double value)
		{
			// A value not found gives the complement of its insertion point under MvxApplicable's
			// ordering, and ~pos recovers it; past every bin it counts in the last slot, otherwise
			// in the slot named by that bin's Palette.
			int pos = Bins.BinarySearch(new MvxApplicable(0, value));
			if (pos < 0) pos = ~pos;
			if (pos == Bins.Count)
			{
				counts[pos]++;
				return;
			}
			counts[Bins[pos].Palette]++;
		}

		/// <summary>
		/// One row per slot, in a single column.
		/// </summary>
		private static object[,] ToColumn(double[] counts)
		{
			object[,] result = new object[counts.Length, 1];
			for (int i = 0; i < counts.Length; i++)
			{
				result[i, 0] = counts[i];
			}
			return result;
		}

		internal override object GenNonProto(object a, object b, bool isTable)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}

		/// <summary>
		/// The first error element is returned and non-double elements are skipped.
		/// </summary>
		internal override object TestConversion(object[,] values)
		{
			double[] counts = new double[Bins.Count + 1];
			for (int i = 0; i < values.GetLength(0); i++)
			{
				for (int j = 0; j < values.GetLength(1); j++)
				{
					if (values[i, j] is TFlxFormulaErrorValue) return values[i, j];
					if (values[i, j] is double) CountValue(counts, (double)values[i, j]);
				}
			}
			return ToColumn(counts);
		}
		#endregion
	}
	#endregion TFrequencyCalc

	#region TTextJoinCalc
	internal class TTextJoinCalc : TRangeAggregator
	{
		/// <summary>
		/// DelimiterIndex starts at -1 so the first NextDelimiter call returns Delimiters[0]; it is
		/// never reset, so the instance keeps cycling across calls.
		/// </summary>
		private int DelimiterIndex;
		private readonly string[] Delimiters;
		private readonly bool IgnoreEmpty;
		private readonly bool SkipMissing;
		public const int MaxLength = 32767;

		internal TTextJoinCalc(string[] delimiters, bool ignoreEmpty)
		{
			DelimiterIndex = -1;
			Delimiters = delimiters;
			IgnoreEmpty = ignoreEmpty;
			// SkipMissing holds when empty values are ignored or every delimiter is null or empty;
			// then missing cells add nothing and only existing cells are visited.
			SkipMissing = ignoreEmpty || AllEmpty(delimiters);
		}

		#region Private Methods
		private bool AllEmpty(string[] values)
		{
			foreach (string s in values)
			{
				if (!string.IsNullOrEmpty(s)) return false;
			}
			return true;
		}
		#endregion

		#region Public Methods
		internal override object GetSecretKey(TCalcInfo info, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState options, TEvaluationId context)
		{
			StringBuilder sb = new StringBuilder();
			TRangeAggregator.NotOperator(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);
			for (int sheet = sheet1; sheet <= sheet2; sheet++)
			{
				int rowCount = info.Xls.GetRowCount(sheet);
				for (int row = row1; row <= row2; row++)
				{
					// Without SkipMissing, rows past GetRowCount still add their delimiters, so
					// the walk goes on to row2.
					if (row > rowCount && SkipMissing) break;
					if (options.SafeSettlement && info.Xls.GetRowHidden(sheet, row)) continue;

					int lastCol = col1;
					int cellCount = info.Xls.ColToIndex(sheet, row, col2);
					for (int index = 1; index <= cellCount; index++)
					{
						int col = info.Xls.ColFromIndex(sheet, row, index);
						if (SkipMissing)
						{
							if (col > col2) break;
							if (col < col1 || col == 0) continue;
						}
						else
						{
							if (col < col1) continue;
							if (col > col2 || col == 0) break;
							// Each missing column before this cell adds a delimiter. Example: col1
							// 1 with cells in columns 1 and 3 and "," gives "a,,c".
							for (int k = lastCol; k < col; k++) AppendDelimiter(sb);
						}

						lastCol = col;
						object value = TRangeAggregator.DeleteBlob(info.Xls.Adjust(sheet, row, col, index, options, context), info.Dates1904);
						if (value is TFlxFormulaErrorValue)
						{
							if (!options.TheLogs) return value;
						}
						else
						{
							// The sb.Length check means no delimiter comes before the first text.
							// With IgnoreEmpty set, an empty text (="") is skipped as in an array.
							string text = ReactiveList.ValueToText(value);
							if (IgnoreEmpty && text.Length == 0) continue;
							if (SkipMissing && sb.Length > 0) AppendDelimiter(sb);
							sb.Append(text);
							// Past MaxLength characters the result is #VALUE!.
							if (sb.Length > MaxLength) return TFlxFormulaErrorValue.ErrValue;
						}
					}

					if (!SkipMissing)
					{
						// Closes the row with one delimiter per column after the last cell, one of
						// them separating it from the next row. Example: columns 1 to 4 ending at
						// column 3 add two on an inner row and one on row2.
						int lastDelimiterCol = row < row2 ? col2 : col2 - 1;
						for (int k = lastCol; k <= lastDelimiterCol; k++) AppendDelimiter(sb);
					}
				}

				// Sheets are separated by one more delimiter.
				if (!SkipMissing && sheet < sheet2) AppendDelimiter(sb);
			}
			return sb.ToString();
		}

		internal void AppendDelimiter(StringBuilder sb)
		{
			sb.Append(NextDelimiter());
		}

		/// <summary>
		/// Delimiters rotate: {"-", "/"} gives "-", "/", "-" on successive calls; an empty list
		/// gives an empty string.
		/// </summary>
		public string NextDelimiter()
		{
			if (Delimiters.Length == 0) return "";
			DelimiterIndex = (DelimiterIndex + 1) % Delimiters.Length;
			return Delimiters[DelimiterIndex];
		}

		/// <summary>
		/// Errors propagate, first's before second's; with IgnoreEmpty an empty side returns the
		/// other without a delimiter.
		/// </summary>
		internal override object GenNonProto(object first, object second, bool isTable)
		{
			if (first is TFlxFormulaErrorValue) return first;
			if (second is TFlxFormulaErrorValue) return second;

			string a = ReactiveList.ValueToText(first);
			string b = ReactiveList.ValueToText(second);
			if (IgnoreEmpty && string.IsNullOrEmpty(a)) return b;
			if (IgnoreEmpty && string.IsNullOrEmpty(b)) return a;

			string result = a + NextDelimiter() + b;
			if (result.Length > MaxLength) return TFlxFormulaErrorValue.ErrValue;
			return result;
		}

		/// <summary>
		/// A delimiter goes before every element but the one at [0,0]; with IgnoreEmpty, empty
		/// texts add none.
		/// </summary>
		internal override object TestConversion(object[,] values)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.GetLength(0); i++)
			{
				for (int j = 0; j < values.GetLength(1); j++)
				{
					if (values[i, j] is TFlxFormulaErrorValue) return values[i, j];

					string s = ReactiveList.ValueToText(values[i, j]);
					if (!IgnoreEmpty || !string.IsNullOrEmpty(s))
					{
						if (i > 0 || j > 0) AppendDelimiter(sb);
					}
					sb.Append(s);
					if (sb.Length > MaxLength) return TFlxFormulaErrorValue.ErrValue;
				}
			}
			return sb.ToString();
		}
		#endregion
	}
	#endregion TTextJoinCalc

}
