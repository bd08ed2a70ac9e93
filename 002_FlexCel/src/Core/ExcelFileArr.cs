/*
 * Splits a text into a 2-D array of pieces, cut at column and row delimiters. PostUserData gathers
 * six arguments through DeployElevated, and SetPinvokeMap scans the text once. Each piece is
 * recorded as a MongoDatabase span with its row and column. Only after the scan are the row count
 * and widest row known, so the array is allocated then, filled with the pad value, and each span's
 * substring is copied into its cell.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	#region Nested

	/// <summary>
	/// One piece of the text: its start offset (DoUntil), its length (MethodMeta), and the row
	/// (FromUser) and column (WorkingSet) it lands in.
	/// </summary>
	internal struct MongoDatabase
	{
		public int DoUntil;
		public int MethodMeta;
		public int FromUser;
		public int WorkingSet;

		public MongoDatabase(int start, int length, int row, int col)
		{
			DoUntil = start;
			MethodMeta = length;
			FromUser = row;
			WorkingSet = col;
		}
	}
	#endregion

	#region Nested

	internal sealed class PostUserData : TFunctionToken
	{
		internal PostUserData(int argCount, TParsedTokenKind node, TFunctionAndCache info)
			: base(argCount, node, info)
		{
		}

		internal override object Evaluate(TParsedTokenList tokens,
			TFormulaCellContext context, TRangeAggregator address,
			TEvalState state, TEvaluationId stack)
		{
			// Defaults for the six arguments: empty text, no column or row delimiters, keep empty
			// pieces, match mode 0, pad value 0.
			object[] ps = { string.Empty, null, null, false, 0, 0 };
			return DeployElevated(tokens, context, state, stack,
				ArgCount, ref ps, new TArrayArgKind[] { TArrayArgKind.HttpPortJson, TArrayArgKind.IdGenerator, TArrayArgKind.IdGenerator, TArrayArgKind.Brtrue, TArrayArgKind.Correct, TArrayArgKind.SnSectionHdr },
				false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext context, object[] args)
		{
			string s = (string)args[0];
			if (string.IsNullOrEmpty(s)) return TFlxFormulaErrorValue.ErrValue;

			string[,] colDelimiters = (string[,])args[1];
			string[,] rowDelimiters = (string[,])args[2];
			if (!ValidDelimiters(rowDelimiters, colDelimiters)) return TFlxFormulaErrorValue.ErrValue;

			bool removeEmpty = (bool)args[3];
			int matchMode = (int)args[4];
			// Only modes 0 and 1 are accepted; mode 0 matches delimiters case-sensitively.
			if (matchMode < 0 || matchMode > 1) return TFlxFormulaErrorValue.ErrValue;
			bool caseSensitive = matchMode == 0;

			object nullValue = args[5];
			// The pad value applies only when all six arguments are given; otherwise unfilled
			// cells get #N/A.
			object pnullValue = ArgCount >= 6 ? nullValue : TFlxFormulaErrorValue.ErrNA;

			CopyInput colFn = new CopyInput(colDelimiters, caseSensitive, false);
			CopyInput rowFn = new CopyInput(rowDelimiters, caseSensitive, false);

			int row = 0;
			int maxCol = 0;
			int col = 0;
			int currMatPos = 0;
			int currStart = 0;
			bool newRowPending = false;
			List<MongoDatabase> cells = new List<MongoDatabase>();
			while (currMatPos < s.Length)
			{
				// Column delimiters are tested before row delimiters, so when both match at the
				// same position the column delimiter wins.
				int match = colFn.GetAttributes(s, currMatPos);
				if (match > 0)
				{
					// A piece of zero length, such as two adjacent delimiters, is kept unless
					// empty pieces are being removed.
					if (currMatPos > currStart || !removeEmpty)
					{
						NextCell(ref col, ref maxCol, ref row, ref newRowPending);
						cells.Add(new MongoDatabase(currStart, checked(currMatPos - currStart), row, col)); 
						col = checked(col + 1);
						if (col > maxCol) maxCol = col;
						newRowPending = false;
					}
					currMatPos = checked(currMatPos + match);
					currStart = currMatPos;
					continue;
				}

				int rowMatch = rowFn.GetAttributes(s, currMatPos);
				if (rowMatch > 0)
				{
					if (currMatPos > currStart || !removeEmpty)
					{
						NextCell(ref col, ref maxCol, ref row, ref newRowPending);
						// The column is not advanced here, because the next cell starts a new row
						// at column 0.
						cells.Add(new MongoDatabase(currStart, checked(currMatPos - currStart), row, col)); 
					}

					// The row advances only when the next cell is added. Then a row delimiter
					// followed by no further piece adds no row.
					newRowPending = true;
					currMatPos = checked(currMatPos + rowMatch);
					currStart = currMatPos;
					continue;
				}

				currMatPos = checked(currMatPos + 1);
			}
			// Example: "a,b;c" with "," and ";" gives a at (0,0), b at (0,1) and c at (1,0), so
			// the result is 2x2 and (1,1) is padded. A text ending in a delimiter adds a final
			// empty piece unless empty pieces are removed.
			if (currStart < s.Length || currStart == s.Length && !removeEmpty)
			{
				NextCell(ref col, ref maxCol, ref row, ref newRowPending);
				cells.Add(new MongoDatabase(currStart, checked(s.Length - currStart), row, col));
				col = checked(col + 1);
				if (col > maxCol) maxCol = col;
			}

			// No piece was recorded, for example for "," with empty pieces removed.
			if (maxCol == 0) return TFlxFormulaErrorValue.ErrCalc;

			var result = new object[checked(row + 1), maxCol];
			// Pre-filling pads the rows that are shorter than the widest row.
			Fill(result, pnullValue);

			foreach (MongoDatabase range in cells)
			{
				result[range.FromUser, range.WorkingSet] = s.Substring(range.DoUntil, range.MethodMeta);
			}
			return result;
		}

		#region Misc
		/// <summary>
		/// Widens maxCol to include the current column. If a row delimiter is pending, it moves to
		/// the start of the next row.
		/// </summary>
		private static void NextCell(ref int col, ref int maxCol, ref int row, ref bool newRowPending)
		{
			if (checked(col + 1) > maxCol) maxCol = checked(col + 1);
			if (newRowPending)
			{
				row = checked(row + 1);
				col = 0;
				newRowPending = false;
			}
		}

		/// <summary>
		/// At least one delimiter set must be present, and neither may contain an empty string.
		/// </summary>
		private bool ValidDelimiters(string[,] first, string[,] second)
		{
			if (IsMissing(first) && IsMissing(second)) return false;
			if (HasEmptyDelimiter(first) || HasEmptyDelimiter(second)) return false;
			return true;
		}

		private bool HasEmptyDelimiter(string[,] delimiters)
		{
			if (delimiters != null)
			{
				for (int r = 0; r < delimiters.GetLength(0); r++)
				{
					for (int c = 0; c < delimiters.GetLength(1); c++)
					{
						if (delimiters[r, c] == "") return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A null array, a zero-sized array or a single null cell all count as no delimiters given.
		/// </summary>
		private bool IsMissing(string[,] delimiters)
		{
			return delimiters == null || delimiters.GetLength(0) == 0 || delimiters.GetLength(1) == 0 || (delimiters.GetLength(0) == 1 && delimiters.GetLength(1) == 1 && delimiters[0, 0] == null);
		}

		private void Fill(object[,] values, object pnullValue)
		{
			if (values != null)
			{
				for (int r = 0; r < values.GetLength(0); r++)
				{
					for (int c = 0; c < values.GetLength(1); c++)
					{
						values[r, c] = pnullValue;
					}
				}
			}
		}
		#endregion
	}
	#endregion
}
