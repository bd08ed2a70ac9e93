/*
 * Picks one value, one row, one column or a whole block out of an array or cell range, using row
 * and column numbers that count from 1, with an optional area number to choose among several
 * ranges. TryCreateJoin reads the arguments, pairs up row and column arguments that may themselves
 * be arrays, and calls BlockAndBail once for each pair. BlockAndBail works either on a constant
 * array, by slicing it, or on a range, by narrowing its corners. Evaluate asks for values, while
 * ReadResolution asks for cell references.
 */
using System;

namespace FlexCel.Core
{
	using TFormulaValue = System.Object;

	internal class Sentiment140: TFunctionToken
	{
		internal Sentiment140(int paramCount, TParsedTokenKind token, TFunctionAndCache helper): base(paramCount, token, helper)
		{
		}
		/// <summary>
		/// Asks for values; a range result is read through query.OnFailed rather than returned as a
		/// reference.
		/// </summary>
		internal override TFormulaValue Evaluate(TParsedTokenList parameters, TFormulaCellContext state, TRangeAggregator query, TEvalState settings, TEvaluationId source)
		{
			return TryCreateJoin(parameters, state, query, settings, ref source, false);
		}
		/// <summary>
		/// Passes returnRef as true, so range results come back as TCellRef objects and any array
		/// source gives ErrRef.
		/// </summary>
		internal override TFormulaValue ReadResolution(TParsedTokenList parameters, TFormulaCellContext state, TEvalState settings, TEvaluationId source) 
		{
			return TryCreateJoin(parameters, state, ContinueType.NextPos, settings, ref source, true);
		}

		//returns TFormulaValue
		private TFormulaValue TryCreateJoin(TParsedTokenList parameters, TFormulaCellContext state, TRangeAggregator query, TEvalState settings, ref TEvaluationId source, bool returnRef)
		{
			// Arguments come off the list from the last one back: area number if there are more
			// than three, then column if more than two, then row, then the source range or array.
			// The area number defaults to 1.
			int areaNum = 1;
			if (FArgCount > 3)
			{
				TFormulaValue areaParam = parameters.EvaluateNext(state, settings, source);
				if (areaParam is TFlxFormulaErrorValue) return areaParam;
				TFlxFormulaErrorValue areaError;
				if (!TParsedToken.ApplyInputType(areaParam, out areaNum, out areaError)) return areaError;
			}

			// With no column argument the column is BarCommand.LastPayload, which TypeForward2
			// treats like an omitted value and turns into -1.
			var colParams = new TFormulaValue[1, 1] { { BarCommand.LastPayload } };
			if (FArgCount > 2)
			{
				TFormulaValue colParam = parameters.EvaluateNext(state, settings, source);
				if (colParam is TFlxFormulaErrorValue) return colParam;
				colParams = BuildUri(colParam);
			}

			TFormulaValue rowParam = parameters.EvaluateNext(state, settings, source);
			if (rowParam is TFlxFormulaErrorValue) return rowParam;
			var rowParams = BuildUri(rowParam);

			PartialFilter ranges;
			TFormulaValue[,] array;
			var rangeError = TParsedToken.GetErrorNumber(parameters, state, settings, source, out ranges, out array, TFlxFormulaErrorValue.ErrRef, true, true, true);
			if (rangeError != TFlxFormulaErrorValue.ErrNoError) return rangeError;

			// Row and column arguments broadcast against each other. For example, a 3x1 row array
			// and a 1x2 column array give a 3x2 result, where cell [2,1] uses rowParams[2,0] and
			// colParams[0,1].
			int rows = Math.Max(colParams.GetLength(0), rowParams.GetLength(0));
			int cols = Math.Max(colParams.GetLength(1), rowParams.GetLength(1));

			// A single pair is answered directly with expanding false, so a zero or omitted index
			// can still return a whole row, column or block.
			if (rows == 1 && cols == 1)
				return BlockAndBail(state, query, settings, source, returnRef, array, areaNum, rowParams[0, 0], colParams[0, 0], ranges, false);
			
			var result = new TFormulaValue[rows, cols];
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < cols; c++)
				{
					int rowR = rowParams.GetLength(0) == 1 ? 0 : r;
					int rowC = rowParams.GetLength(1) == 1 ? 0 : c;
					int colR = colParams.GetLength(0) == 1 ? 0 : r;
					int colC = colParams.GetLength(1) == 1 ? 0 : c;

					// An argument with more than one entry along an axis but fewer than the result
					// size cannot supply the missing positions, so those cells get ErrNA.
					if (rowR >= rowParams.GetLength(0) || rowC >= rowParams.GetLength(1) || colR >= colParams.GetLength(0) || colC >= colParams.GetLength(1))
						result[r, c] = TFlxFormulaErrorValue.ErrNA;
					else
						result[r, c] = BlockAndBail(state, query, settings, source, returnRef, array, areaNum, rowParams[rowR, rowC], colParams[colR, colC], ranges, true);
				}

			return TParsedToken.SetFullName(result);
		}
		private object[,] BuildUri(object value)
		{
			var result = value as TFormulaValue[,];
			if (result == null)
			{
				result = new TFormulaValue[1, 1];
				result[0, 0] = value;
			}
			return result;
		}

		//returns TFormulaValue
		private TFormulaValue BlockAndBail(TFormulaCellContext state, TRangeAggregator query, TEvalState settings, TEvaluationId source, bool returnRef, TFormulaValue[,] array, int areaNum, TFormulaValue rowParam, TFormulaValue colParam, PartialFilter ranges, bool expanding)
		{
			// Errors in either index are returned before the source is examined; an omitted index
			// arrives here as -1.
			TFlxFormulaErrorValue rowError;
			int row;
			rowError = TypeForward2(rowParam, out row);
			if (rowError != TFlxFormulaErrorValue.ErrNoError) return rowError;

			TFlxFormulaErrorValue colError;
			int col;
			colError = TypeForward2(colParam, out col);
			if (colError != TFlxFormulaErrorValue.ErrNoError) return colError;

			if (expanding)
			{
				// Inside a broadcast result each cell must hold a single value, so an index of
				// zero or below is raised to 1 instead of selecting a whole row or column.
				if (row <= 0) row = 1;
				if (col <= 0) col = 1;
			}

			if (array != null)
			{
				// A constant array has only one area and cannot be returned as a reference.
				if (areaNum != 1 || returnRef) 
					return TFlxFormulaErrorValue.ErrRef;

				// With only a row number, a one-column array reads it as a row, a one-row array
				// reads it as a column (1x5 with 3 gives array[0,2]), and a wider block gives back
				// the whole row.
				if (FArgCount < 3 || expanding && col < 0)
				{
					if (array.GetLength(1) == 1)
						col = 1;
					else
					{
						if (array.GetLength(0) == 1)
						{
							col = row;
							row = 1;
						}
						else
						{
							if (expanding) col = 1;
							else
								col = 0;
						}
					}

				}

				// Indexes below zero, such as omitted ones, act as 0, which means the whole row or
				// column along that axis.
				if (row < 0) row = 0;
				if (col < 0) col = 0;

				if (row == 0)
				{
					if (col == 0) return array;
					return IsListType(array, col);
				}

				if (col == 0)
					return GetOptions(array, row);

				// Both numbers count from 1, so the last valid row is GetLength(0) and the element
				// read is array[row - 1, col - 1].
				if (row > array.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;
				if (col > array.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;

				return array[row - 1, col - 1];
			}

			// Areas are stored in reverse, so with three ranges area 1 maps to ranges[2] and area
			// 3 to ranges[0].
			if (areaNum < 1 || areaNum > ranges.Length) return TFlxFormulaErrorValue.ErrRef;

			areaNum = ranges.Length - areaNum;

			TCellRef TopStream = ranges[areaNum][0];
			TCellRef BottomStream = ranges[areaNum][1];
			// Both corners must belong to the same Defaulto and the same FireMethod, or the range
			// gives ErrRef.
			if (TopStream.Defaulto != BottomStream.Defaulto || !Equals(TopStream.FireMethod, BottomStream.FireMethod)) return TFlxFormulaErrorValue.ErrRef;

			if (FArgCount < 3)
			{
				// With only a row number, a single-column range uses column 1; otherwise the range
				// must be a single row, and the row number becomes the column. An omitted row
				// gives ErrRef.
				if (TopStream.Scrollable == BottomStream.Scrollable)
					col = 1;
				else
				{
					if (TopStream.GetterRole != BottomStream.GetterRole || row < 0) return TFlxFormulaErrorValue.ErrRef;
					col = row;
					row = 1;
				}
			}

			if (row < 0) row = 0;
			// Bounds come from the corners. For example, a range over GetterRole 5 to 9 allows
			// rows up to 5, and row 2 gives GetterRole 6.
			if (row > BottomStream.GetterRole - TopStream.GetterRole + 1) return TFlxFormulaErrorValue.ErrRef;
			if (col > BottomStream.Scrollable - TopStream.Scrollable + 1) return TFlxFormulaErrorValue.ErrRef;

			// With both numbers positive the result is one cell, as a new TCellRef or as the value
			// read through Defaulto.Adjust.
			if (row > 0 && col > 0)
			{
				int NewRow = TopStream.GetterRole + row - 1;
				int NewCol = TopStream.Scrollable + col - 1;
				if (returnRef) return new TCellRef(TopStream.Defaulto, TopStream.FireMethod, NewRow, NewCol);
				return TopStream.Defaulto.Adjust(TopStream.FireMethod, NewRow, NewCol, -1, settings, source);
			}

			// Otherwise the corners are narrowed to the chosen row and/or column, and an index of
			// 0 or below leaves that axis whole.
			if (row > 0)
			{
				int newRow = TopStream.GetterRole + row - 1;
				TopStream.GetterRole = newRow;
				BottomStream.GetterRole = newRow;
			}

			if (col > 0)
			{
				int newCol = TopStream.Scrollable + col - 1;
				TopStream.Scrollable = newCol;
				BottomStream.Scrollable = newCol;
			}

			// A reference request gets the two narrowed corners; a value request reads the
			// narrowed block through query.OnFailed.
			if (returnRef) return new[] { TopStream, BottomStream };

			return query.OnFailed(state, TopStream.CopyUnknownId, TopStream.FireMethod, BottomStream.FireMethod, TopStream.GetterRole, TopStream.Scrollable,
						BottomStream.GetterRole, BottomStream.Scrollable, settings, source);

		}
		/// <summary>
		/// Turns an index argument into an int. An omitted BarCommand gives -1 with no error, an
		/// error value is passed back unchanged, and anything else goes through ApplyInputType.
		/// </summary>
		private TFlxFormulaErrorValue TypeForward2(TFormulaValue value, out int index)
		{
			index = -1;
			if (value is BarCommand)
				return TFlxFormulaErrorValue.ErrNoError;
			if (value is TFlxFormulaErrorValue) 
				return (TFlxFormulaErrorValue)value;

			TFlxFormulaErrorValue error;
			if (!TParsedToken.ApplyInputType(value, out index, out error)) return error;

			return TFlxFormulaErrorValue.ErrNoError;
		}
		/// <summary>
		/// Copies the given 1-based row into a new 1xN array, or returns ErrRef when the row is
		/// past the end.
		/// </summary>
		private object GetOptions(TFormulaValue[,] array, int row)
		{
			if (row > array.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;

			var result = new TFormulaValue[1, array.GetLength(1)];
			for (int c = 0; c < result.GetLength(1); c++)
				result[0, c] = array[row - 1, c];

			return result;
		}
		/// <summary>
		/// Copies the given 1-based column into a new Nx1 array, or returns ErrRef when the column
		/// is past the end.
		/// </summary>
		private object IsListType(TFormulaValue[,] array, int col)
		{
			if (col > array.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;

			var result = new TFormulaValue[array.GetLength(0), 1];
			for (int r = 0; r < result.GetLength(0); r++)
				result[r, 0] = array[r, col - 1];

			return result;
		}
	}
}
