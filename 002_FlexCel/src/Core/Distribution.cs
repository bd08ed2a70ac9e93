/*
 * Formula tokens that either build arrays or pick values out of ranges. DateAuto hands
 * CtorDelegate.Unsubscribe four callbacks, and each callback returns its count plus one.
 * MockLayout fills a rows-by-columns array with random numbers between two bounds. MyColumnMapper
 * fills one with an arithmetic sequence. Projector picks a cell, a row, a column or a whole block
 * from an array or from one of several areas. MockLayout, MyColumnMapper and Projector read their
 * arguments through the evaluator starting with the highest position, and each stops at the first
 * error value it meets.
 */
#nullable enable

using System;


namespace FlexCel.Core
{
	/// <summary>
	/// Passes its argument count and the evaluation state to CtorDelegate.Unsubscribe, with
	/// callbacks that all return count + 1 as a double.
	/// </summary>
	internal class DateAuto : TFunctionToken
	{
		#region Constructors

		internal DateAuto(int argCount, TParsedTokenKind token, TFunctionAndCache funcData)
			: base(argCount, token, funcData)
		{
		}

		#endregion

		#region Public Methods

		
		/// <summary>
		/// Ignores every argument but count, so count 4 gives 5.0; checked makes count int.MaxValue
		/// throw OverflowException instead of wrapping to a negative value.
		/// </summary>
		private static object TestGet(ExcelFile workbook,int sheet, int row, int col, int extra, TEvalState calcState, TEvaluationId calcStack, int count )
		{
			
			int result = checked(count + 1);
			return (double)result;
		}

		
		internal override object Evaluate(TParsedTokenList evaluator, TFormulaCellContext context, TRangeAggregator mode, TEvalState calcState, TEvaluationId calcStack )
		{
			// By signature, MakeBlack and TestGet fill the slots that take a workbook position,
			// and TryGet and CreateLayout fill the slots that take an array.
			return CtorDelegate.Unsubscribe(FArgCount, evaluator, context, calcState, calcStack,true, MakeBlack, TestGet , TryGet , CreateLayout );
		}

		/// <summary>
		/// Same count + 1 result as TestGet, for an array callback.
		/// </summary>
		private static object CreateLayout(object[,] values,int count)
		{
			return (double)checked(count + 1);
		}

		
		private static object MakeBlack(ExcelFile workbook,int sheet, int row, int col, int extra, TEvalState calcState, TEvaluationId calcStack, int count )
		{
			int result = checked(count + 1);
			return (double)result;
		}
		
		private static object TryGet(object[,] values, int count)
		{
			int result = checked(count + 1);
			return (double)result;
		}
		#endregion
	}

	
	/// <summary>
	/// Returns a rows-by-columns array of random numbers; the arguments are rows, columns, min, max
	/// and a whole-number flag, and any bound or the flag may be an array that supplies a value per
	/// cell.
	/// </summary>
	internal class MockLayout : TFunctionToken
	{
		#region private

		/// <summary>
		/// One generator per token instance, created without a seed, so repeated evaluations of the
		/// same token continue its sequence.
		/// </summary>
		private readonly Random MacroRecorder = new Random();
		#endregion
		#region Constructors

		internal MockLayout(int argCount, TParsedTokenKind token, TFunctionAndCache funcData)
			: base(argCount, token, funcData)
		{
		}

		#endregion

		#region Public Methods

		
		internal override object Evaluate(TParsedTokenList evaluator, TFormulaCellContext context, TRangeAggregator mode, TEvalState calcState, TEvaluationId calcStack )
		{
			bool wholeNumber = false;
			object[,]? wholeNumberArray = null;
			double maxValue;
			object[,]? maxArray;
			double minValue;
			object[,]? minArray;
			int columns, rows;
			object[,] result;

			// The fifth argument is read first and the rest follow by falling position; a missing
			// flag stays false, an array is kept for per-cell use, and anything UpdateSeats can't
			// turn into a bool gives ErrValue.
			if (FArgCount > 4)
			{
				object wholeNumberArg = evaluator.EvaluateNext(context, calcState, calcStack);
				if (wholeNumberArg is TFlxFormulaErrorValue) return wholeNumberArg;
				
				if (!(wholeNumberArg is TMissingArg) && 
					!TParsedToken.IsBaseProperty(wholeNumberArg, out wholeNumberArray) &&
					!TParsedToken.UpdateSeats(wholeNumberArg, out wholeNumber)) return TFlxFormulaErrorValue.ErrValue;
			}
		
			// Defaults are 0 and 1; if a bound is an array, its scalar stays at the default until
			// a cell overwrites it.
			maxValue = 1;
			maxArray = null;
			if (FArgCount > 3)
			{
				object maxArg = evaluator.EvaluateNext(context, calcState, calcStack);
				if (maxArg is TFlxFormulaErrorValue) return maxArg;
				if (!(maxArg is TMissingArg)
					&& !TParsedToken.IsBaseProperty(maxArg, out maxArray)
					&& !TParsedToken.Whitespace(maxArg, out maxValue, context.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

		
			minValue = 0;
			minArray = null;
			if (FArgCount > 2)
			{        
				object minArg = evaluator.EvaluateNext(context, calcState, calcStack);
				if (minArg is TFlxFormulaErrorValue) return minArg;
				if (!(minArg is TMissingArg) 
					&& !TParsedToken.IsBaseProperty(minArg, out minArray) 
					&& !TParsedToken.Whitespace(minArg, out minValue, context.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			// The bounds are checked before rows and columns are read. An inverted or non-integral
			// range fails early, even if the size arguments would have been invalid. Array bounds
			// are checked per cell below.
			if (minArray == null && maxArray == null && minValue > maxValue) return TFlxFormulaErrorValue.ErrValue;

			// With a scalar flag, bounds such as 0.5 and 3 fail here before the size arguments are
			// read.
			if (wholeNumber)
			{
				if (Math.Round(minValue) != minValue) return TFlxFormulaErrorValue.ErrValue;
				if (Math.Round(maxValue)  != maxValue) return TFlxFormulaErrorValue.ErrValue;
			}

			// Sizes default to 1; a missing argument keeps the default, zero or a negative count
			// gives ErrValue, and a failed conversion returns the error SpecTestSub reports.
			columns = 1;
			if (FArgCount > 1)
			{
				object columnsArg = evaluator.EvaluateNext(context, calcState, calcStack);
				if (columnsArg is TFlxFormulaErrorValue) return columnsArg;
				if (!(columnsArg is TMissingArg) &&
					!TParsedToken.SpecTestSub(columnsArg, out columns, out TFlxFormulaErrorValue columnsError)) return columnsError;
				if (columns < 1) return TFlxFormulaErrorValue.ErrValue;
			}

			rows = 1;
			if (FArgCount > 0)
			{
				object rowsArg = evaluator.EvaluateNext(context, calcState, calcStack);
				if (rowsArg is TFlxFormulaErrorValue) return rowsArg;
				if (!(rowsArg is TMissingArg) &&
					!TParsedToken.SpecTestSub(rowsArg, out rows, out TFlxFormulaErrorValue rowsError)) return rowsError;
				if (rows < 1) return TFlxFormulaErrorValue.ErrValue;
			}

			// Cells fill row by row, and per-cell array values overwrite the shared wholeNumber,
			// minValue and maxValue locals. A failed conversion puts ErrNA in that cell only, and
			// an inverted pair puts ErrValue there, so the loop never stops early.
			result = new object[rows, columns];
			for (int row = 0; row < rows; row = checked(row + 1))
			{
				for (int col = 0; col < columns; col = checked(col + 1))
				{
					if (wholeNumberArray != null && !TParsedToken.UpdateSeats(TParsedToken.EnumDiff(wholeNumberArray, row, col), out wholeNumber))
					{
						result[row, col] = TFlxFormulaErrorValue.ErrNA;
					}
					else if (minArray != null && !TParsedToken.Whitespace(TParsedToken.EnumDiff(minArray, row, col), out minValue, context.Dates1904))
					{
						result[row, col] = TFlxFormulaErrorValue.ErrNA;
					}
					else if (maxArray != null && !TParsedToken.Whitespace(TParsedToken.EnumDiff(maxArray, row, col), out maxValue, context.Dates1904))
					{
						result[row, col] = TFlxFormulaErrorValue.ErrNA;
					}
					else if (minValue > maxValue)
					{
						result[row, col] = TFlxFormulaErrorValue.ErrValue;
					}
					else 
					{
						// Array bounds are only known per cell, so the integral check repeats
						// here, and continue skips the draw for that cell.
						if (wholeNumber)
						{
							if (Math.Round(minValue) != minValue || Math.Round(maxValue) != maxValue)
							{
								result[row, col] = TFlxFormulaErrorValue.ErrValue;
								continue;
							}
						}

						double randomValue;
						if (wholeNumber)
						{
							// With whole numbers the span is widened by one so that max can be
							// reached after rounding down. For example, min 2 and max 5 give 2 + r*4,
							// and rounding down gives 2 through 5.
							randomValue = Math.Floor(minValue + MacroRecorder.NextDouble() * (maxValue - minValue + 1));
						}
						else
						{
							// NextDouble lies in [0,1), so min 1 and max 3 give values from 1 up
							// to just under 3.
							randomValue = minValue + MacroRecorder.NextDouble() * (maxValue - minValue);
						}

						result[row, col] = randomValue;


						// These clamps keep the stored value within min and max if floating-point
						// rounding pushes the sum past a bound.
						if (randomValue < minValue) result[row, col] = minValue;
						if (randomValue > maxValue) result[row, col] = maxValue;

					}
				}
			}		
			
			return result;					
		}
		#endregion
	}

	/// <summary>
	/// Returns a rows-by-columns array holding an arithmetic sequence; the arguments are rows,
	/// columns, start and step, and start and step default to 1.
	/// </summary>
	internal class MyColumnMapper : TFunctionToken
	{
		#region Constructors

		internal MyColumnMapper(int argCount, TParsedTokenKind token, TFunctionAndCache funcData)
			: base(argCount, token, funcData)
		{
		}

		#endregion

		#region Public Methods

	
		internal override object Evaluate(TParsedTokenList evaluator, TFormulaCellContext context, TRangeAggregator mode, TEvalState calcState, TEvaluationId calcStack )
		{
			double step = 1;
			object[,] stepArray = null;
			double start;
			object[,] startArray; 
			int columns;
			int rows;
			object[,] result;
			double current;


			// A scalar step replaces the default 1; an array is kept and consulted per cell.
			if (FArgCount > 3)
			{
				object stepArg = evaluator.EvaluateNext(context, calcState, calcStack);
				if (stepArg is TFlxFormulaErrorValue) return stepArg;
				if (!(stepArg is TMissingArg) 
					&& !TParsedToken.IsBaseProperty(stepArg, out stepArray)
					&& !TParsedToken.Whitespace(stepArg, out step, context.Dates1904)) return TFlxFormulaErrorValue.ErrValue; 
			}

			start = 1;
			startArray = null;
			if (FArgCount > 2)
			{
				object startArg = evaluator.EvaluateNext(context, calcState, calcStack);
				if (startArg is TFlxFormulaErrorValue) return startArg;
				if (!(startArg is TMissingArg)
					&& !TParsedToken.IsBaseProperty(startArg, out startArray)
					&& !TParsedToken.Whitespace(startArg, out start, context.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			// Size rules match MockLayout: missing keeps 1, and values below 1 give ErrValue.
			columns = 1;
			if (FArgCount > 1)
			{
				object columnsArg = evaluator.EvaluateNext(context, calcState, calcStack);
				if (columnsArg is TFlxFormulaErrorValue) return columnsArg;
				if (!(columnsArg is TMissingArg) &&
					!TParsedToken.SpecTestSub(columnsArg, out columns, out TFlxFormulaErrorValue columnsError )) return columnsError;
				if (columns < 1) return TFlxFormulaErrorValue.ErrValue;
			}

			rows = 1;
			if (FArgCount > 0)
			{
				object rowsArg = evaluator.EvaluateNext(context, calcState, calcStack);
				if (rowsArg is TFlxFormulaErrorValue) return rowsArg;
				if (!(rowsArg is TMissingArg) &&
					!TParsedToken.SpecTestSub(rowsArg, out rows, out TFlxFormulaErrorValue rowsError)) return rowsError;
				if (rows < 1) return TFlxFormulaErrorValue.ErrValue;
			}
			
			result = new object[rows, columns];
			// current runs through the whole fill in row-major order, so the sequence continues
			// from one row to the next; for example, 2 rows, 3 columns, start 1 and step 2 give 1,
			// 3, 5 and then 7, 9, 11.
			current = start;
			for (int row = 0; row < rows; row = checked(row + 1))
			{
				for (int col = 0; col < columns; col = checked(col + 1))
				{
					// With a start array, each cell restarts current from its own element; a cell
					// whose element doesn't convert gets ErrNA and skips the step below.
					if (startArray != null && !TParsedToken.TryHandleChar(TParsedToken.EnumDiff(startArray, row, col), out current, context.Dates1904))
					{
						result[row, col] = TFlxFormulaErrorValue.ErrNA;
					}
					else
					{
						result[row, col] = current;

						// A step array replaces step with this cell's element before it is added,
						// and that step carries into later cells.
						if (stepArray != null && TParsedToken.TryHandleChar(TParsedToken.EnumDiff(stepArray, row, col), out step, context.Dates1904))
						{
							current += step;
						}
						else
						{
							current += step;
						}
					}
				}
			}

			return result;
		}

		#endregion
	}

	
	/// <summary>
	/// Picks values from an array or from one of several areas by 1-based row and column; it can
	/// return one value, a row or column slice, a whole block, or, through ReadResolution, cell
	/// references.
	/// </summary>
	internal class Projector : TFunctionToken
	{
		#region Constructors

		internal Projector(int argCount, TParsedTokenKind token, TFunctionAndCache funcData)
			: base(argCount, token, funcData)
		{
		}

		#endregion

		#region Public Methods

		internal override object Evaluate(TParsedTokenList evaluator, TFormulaCellContext context, TRangeAggregator mode, TEvalState calcState, TEvaluationId calcStack )
		{
			// ReadResolution differs only in passing asReference true and ContinueType.NextPos as
			// mode, so area results come back as TCellRef objects.
			return GetValues(evaluator, context, mode, calcState, ref calcStack, false);
		}

		internal override object ReadResolution(TParsedTokenList evaluator, TFormulaCellContext context, TEvalState calcState, TEvaluationId calcStack )
		{
			return GetValues(evaluator, context, ContinueType.NextPos, calcState, ref calcStack, true);
		}

		
		
		[return: Alias("TFormulaValue")]
		private object GetValues(TParsedTokenList evaluator, TFormulaCellContext context, TRangeAggregator mode, TEvalState calcState, ref TEvaluationId calcStack, bool asReference)
		{
			int areaNumber = 1;
			if (FArgCount > 3)
			{
				object areaArg = evaluator.EvaluateNext(context, calcState, calcStack);
				if (areaArg is TFlxFormulaErrorValue) return areaArg;
				if (!TParsedToken.ApplyInputType(areaArg, out areaNumber, out TFlxFormulaErrorValue areaError )) return areaError;
			}

			// Without a column argument the column index is a 1x1 array holding TMissingArg, which
			// DoClose turns into -1.
			object[,] colValues = new object[1, 1] { { TMissingArg.Instance } };
			if (FArgCount > 2)
			{
				object colArg = evaluator.EvaluateNext(context, calcState, calcStack);
			  if (colArg is TFlxFormulaErrorValue) return colArg;	
				colValues = TestEq2(colArg);
			}

			object rowArg = evaluator.EvaluateNext(context, calcState, calcStack);
			if (rowArg is TFlxFormulaErrorValue) return rowArg;
			object[,] rowValues = TestEq2(rowArg);
			
			ParserService areas = null;
			object[,]? arrayValues = null;
			// WarnFormat fills either areas or arrayValues from the first argument; any result
			// other than the 255 success marker is returned as the error.
			TFlxFormulaErrorValue error = TParsedToken.WarnFormat(evaluator, context, calcState, calcStack, out areas, out arrayValues, TFlxFormulaErrorValue.ErrRef, true, true, true);
			if (error != (TFlxFormulaErrorValue)255) return error;

			// Indexes broadcast, and a dimension of length 1 is reused at every position. Rows
			// {1;2;3} with columns {1,2} give a 3x2 result, where cell (2,1) uses rowValues[2,0]
			// and colValues[0,1]. When lengths differ and neither is 1, positions past the shorter
			// array get ErrNA.
			int rowCount = Math.Max(colValues.GetLength(0), rowValues.GetLength(0));
			int colCount = Math.Max(colValues.GetLength(1), rowValues.GetLength(1));

			// A single pair uses isArray false, so its result may be a slice or a block rather
			// than one value.
			if (rowCount == 1 && colCount == 1)
			{
				return BlockAndBail(context, mode, calcState, calcStack, asReference, arrayValues, areaNumber, rowValues[0,0], colValues[0,0], areas, false);
			}

			object[,] result = new object[rowCount, colCount];
			for (int row = 0; row < rowCount; row = checked(row + 1))
			{
				for (int col = 0; col < colCount; col = checked(col + 1))
				{
					int rowValuesRow = rowValues.GetLength(0) == 1 ? 0 : row;
					int rowValuesCol = rowValues.GetLength(1) == 1 ? 0 : col;
					int colValuesRow = colValues.GetLength(0) == 1 ? 0 : row;
					int colValuesCol = colValues.GetLength(1) == 1 ? 0 : col;
					if (rowValuesRow >= rowValues.GetLength(0) || rowValuesCol >= rowValues.GetLength(1) || colValuesRow >= colValues.GetLength(0) || colValuesCol >= colValues.GetLength(1))
					{
						result[row, col] = TFlxFormulaErrorValue.ErrNA;
					}
					else
					{
						result[row, col] = BlockAndBail(context, mode, calcState, calcStack, asReference, arrayValues, areaNumber, rowValues[rowValuesRow, rowValuesCol], colValues[colValuesRow, colValuesCol], areas, true);
					}
				}
			}
			return TParsedToken.SetFullName(result);
		}

		/// <summary>
		/// Wraps a scalar in a 1x1 array so that scalar and array indexes share the broadcasting
		/// loop; arrays are returned as they are.
		/// </summary>
		private object[,] TestEq2(object value)
		{
			object[,] result = value as object[,];
			if (result == null)
			{
				result = new object[1, 1];
				result[0,0] = value;
			}
			return result;
		}


		/// <summary>
		/// Resolves one row and column pair against arrayValues or the selected area; index -1
		/// means missing, and 0 means the whole row or column.
		/// </summary>
		[return: Alias("TFormulaValue")]
		private object BlockAndBail(TFormulaCellContext context, TRangeAggregator mode, TEvalState calcState, TEvaluationId calcStack, bool asReference,  object[,] arrayValues, int areaNumber, object rowValue, object colValue, ParserService areas, bool isArray )
		{
			int row;
			int col;

			TFlxFormulaErrorValue rowError = DoClose(rowValue, out row);
			if (rowError != (TFlxFormulaErrorValue)255) return rowError;

			TFlxFormulaErrorValue colError = DoClose(colValue, out col);
			if (colError != (TFlxFormulaErrorValue)255) return colError;
			
			bool noColumn = FArgCount < 3;

			// Within an index array, zero or missing indexes become 1, so each result cell holds
			// one value.
			if (isArray)
			{
				if (row <= 0) row = 1;
				if (col <= 0) col = 1;
			}
			
			if (arrayValues != null)
			{
				// An array source has a single area and can't yield a reference, so either case
				// gives ErrRef.
				if (areaNumber != 1 || asReference) return TFlxFormulaErrorValue.ErrRef;
				// With only a row index, a one-row array treats it as the column, so {10,20,30}
				// with 2 gives 20. A one-column array uses column 1, and a larger array uses
				// column 0 (whole row), or 1 inside an index array.
				if (noColumn || (isArray && col < 0))
				{
					if (arrayValues.GetLength(1) != 1)
					{
						if (arrayValues.GetLength(0) == 1)
						{
							col = row;
							row = 1;
						}
						else col = isArray ? 1 : 0;
					}
					else col = 1;
				}
				
				if (row < 0) row = 0;
				if (col < 0) col = 0;

				// Zero in both keeps the whole array, and one zero picks a slice through GetMode
				// or OnReceive; otherwise both 1-based indexes must fit or the result is ErrRef.
				if (row == 0)
				{
					if (col == 0) return arrayValues;
					else return GetMode(arrayValues, col);
				}
				else
				{
					if (col == 0) return OnReceive(arrayValues, row);
					if (row > arrayValues.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;
					if (col > arrayValues.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;

					return arrayValues[row - 1, col - 1];
				}				
			}
			
			// Areas are kept in reverse order: with OldNode 3, area 1 maps to entry 2 and area 3
			// to entry 0.
			if (areaNumber < 1 || areaNumber > areas.OldNode) return TFlxFormulaErrorValue.ErrRef;

			areaNumber = checked(areas.OldNode - areaNumber);
			TCellRef first = areas[areaNumber][0];
			TCellRef last = areas[areaNumber][1];

			// Both corners must share the same Defaulto object and FireMethod value. In the
			// arithmetic below, GetterRole serves as the row and Scrollable as the column.
			if (!ReferenceEquals(first.Defaulto, last.Defaulto) ||
				first.FireMethod != last.FireMethod)  return TFlxFormulaErrorValue.ErrRef;

			
			// With only a row index, a single-row area takes that index as the column, and a
			// single-column area uses column 1; a multi-row, multi-column area or a missing index
			// gives ErrRef.
			if (noColumn)
			{
				if (first.Scrollable != last.Scrollable)
				{
					if (first.GetterRole != last.GetterRole || row < 0) return TFlxFormulaErrorValue.ErrRef;
					col = row;
					row = 1;
				}
				else 
				{
					col = 1;
				}
			}

			// A missing row becomes 0 and keeps every row; a column below 1 likewise keeps every
			// column, since later steps only act on col > 0.
			if (row < 0) row = 0;
		
			if (row > checked(last.GetterRole - first.GetterRole + 1)) return TFlxFormulaErrorValue.ErrRef;
			if (col > checked(last.Scrollable - first.Scrollable + 1)) return TFlxFormulaErrorValue.ErrRef;

			// For an area whose first corner is row 2, column 2, row 3 and column 2 give cellRow 4
			// and cellCol 3.
			if (row > 0 && col > 0)
			{
				int cellRow = checked(first.GetterRole + row - 1);
				int cellCol = checked(first.Scrollable + col - 1);
				if (asReference) return new TCellRef(first.Defaulto, first.FireMethod, cellRow, cellCol);

				return first.Defaulto.Adjust(first.FireMethod, cellRow, cellCol, -1, calcState,  calcStack);
			}
			
			// With one index at 0, both corners move onto the chosen row or column, and the other
			// dimension stays whole.
			if (row > 0)
			{
				int newRow = checked(first.GetterRole + row - 1);
				first.GetterRole = newRow;
				last.GetterRole = newRow;
			}

			if (col > 0)
			{
				int newCol = checked(first.Scrollable + col - 1);
				first.Scrollable = newCol;
				last.Scrollable = newCol;
			}
			
			if (asReference) return new TCellRef[] { first, last };
			return mode.OnFailed(context, first.ProgramStart, first.FireMethod, last.FireMethod, first.GetterRole, first.Scrollable, last.GetterRole, last.Scrollable, calcState, calcStack);
		}


		/// <summary>
		/// Returns 255 cast to TFlxFormulaErrorValue on success, the marker its callers test for; a
		/// missing value leaves index at -1, and an error value passes through.
		/// </summary>
		private TFlxFormulaErrorValue DoClose(object value, out int index)
		{
			index = -1;
			if (value is TMissingArg) return (TFlxFormulaErrorValue)255;
			
			if (value is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)value;

			
			if (!TParsedToken.ApplyInputType(value, out index, out TFlxFormulaErrorValue error)) return error;

			return (TFlxFormulaErrorValue)255;
		}

		/// <summary>
		/// Copies 1-based row into a 1xN array; callers only pass a row above 0, and a row past the
		/// end gives ErrRef.
		/// </summary>
		private object OnReceive(object[,] values, int row)
		{
			if (row > values.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;
			object[,] result = new object[1, values.GetLength(1)];
			for (int col = 0; col < result.GetLength(1); col = checked(col + 1))
			{
				result[0, col] = values[row - 1, col];
			}

			return result;
		}

		/// <summary>
		/// Copies 1-based column into an Nx1 array; a column past the end gives ErrRef.
		/// </summary>
		private object GetMode(object[,] values, int col)
		{
			if (col > values.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;
			object[,] result = new object[values.GetLength(0), 1];
			for (int row = 0; row < result.GetLength(0); row = checked(row + 1))
			{
				result[row, 0] = values[row, col - 1];
			}

			return result;
		}
		#endregion
	}
}
