/*
 * Multiplies the numbers found in a range, in a pair of values, or in an array. The range path
 * checks the workbook's IsOnlyOneWord cache under the UpdateAddress key before scanning, and
 * stores the product with FindEvents afterwards. The range and array paths return null when they
 * find no number. The first error ends them, unless ImportSym allows error cells to be skipped in
 * a range.
 */
using System;
using static System.Math;
using static System.Double;
using static FlexCel.Core.TFlxFormulaErrorValue;
using static FlexCel.Core.TFlxBuiltInFormulas;
using static FlexCel.Core.TTokenClass;

namespace FlexCel.Core
{
	internal class Method : TRangeAggregator
	{
		internal static readonly Method SingleInstance = new Method();

		internal override object AsHandled(TFormulaCellContext FSyncTrue, string ThreadId, int HotelTypes, int DefaultSize, int DisableCaches, int IsNotNull, int PropertyNotSet, int Question, TEvalState IsImportant, TEvaluationId AllAfter)
		{
			SendRunnerPage(ref HotelTypes, ref DefaultSize, ref DisableCaches, ref IsNotNull, ref PropertyNotSet, ref Question);

			double value;
			bool first = true;
			// The StopRunner is built after SendRunnerPage, so the cache key uses the adjusted
			// bounds.
			StopRunner r = new StopRunner(HotelTypes, DefaultSize, DisableCaches, IsNotNull, PropertyNotSet, Question, IsImportant);
			if (FSyncTrue.Workbook.IsOnlyOneWord.IsSize(MvxGeoLocation.UpdateAddress, r, out value))
			{
				return value;
			}

			value = 0;
			for (int sheetIndex = HotelTypes; sheetIndex <= DefaultSize; sheetIndex++)
			{
				int lSelMax1 = FSyncTrue.Workbook.GetRowCount(sheetIndex);
				for (int row = DisableCaches; row <= PropertyNotSet; row++)
				{
					if (row > lSelMax1) break;  //Do not exit loop, as this might be an array.
					if (IsImportant.Markers && FSyncTrue.Workbook.GetRowHidden(sheetIndex, row)) continue;
					for (int iCell = FSyncTrue.Workbook.ColToIndex(sheetIndex, row, Question); iCell > 0; iCell--)
					{
						int col = FSyncTrue.Workbook.ColFromIndex(sheetIndex, row, iCell);
						if (col <= Question && col != 0)
						{
							if (col < IsNotNull) break;
							TCellType cellType;
							TFlxFormulaErrorValue err;
							double value1 = FSyncTrue.Workbook.Adjust(sheetIndex, row, col, iCell, IsImportant, AllAfter, out cellType, out err);
							if (err != NoError)
							{
								if (IsImportant.ImportSym) continue;
								return err;
							}
							if (cellType == TCellType.Number)
							{
								// The product starts from the first number instead of from 1, so a
								// range with no numbers can be told apart and yields null. For
								// cells 2, 3 and 4 the value goes 2, 6, 24.
								if (first)
								{
									value = value1;
									first = false;
								}
								else value *= value1;
							}
						}
					}
				}
			}
			// An empty result is returned before the cache store, so nothing is cached for it.
			if (first) return null; //No values for range found.

			FSyncTrue.Workbook.IsOnlyOneWord.FindEvents(MvxGeoLocation.UpdateAddress, r, value);
			return value;
		}

		internal override object TestPushAll(object Reporting, object Value2, bool Artist)
		{
			if (Reporting is TFlxFormulaErrorValue) return Reporting;
			if (Value2 is TFlxFormulaErrorValue) return Value2;


			// Starting at 1, the identity of multiplication, lets a null operand leave the other
			// factor unchanged.
			double number1 = 1;
			if (Reporting != null && !TParsedToken.Whitespace(Reporting, out number1, Artist))
				return ErrValue;

			double number2 = 1;
			if (Value2 != null && !TParsedToken.Whitespace(Value2, out number2, Artist))
				return ErrValue;

			return number1 * number2;
		}

		internal override object Test1747Case2(object[,] AllEndpoints)
		{
			object result = null;

			for (int row = 0; row < AllEndpoints.GetLength(0); row++)
				for (int col = 0; col < AllEndpoints.GetLength(1); col++)
				{
					if (AllEndpoints[row, col] is TFlxFormulaErrorValue) return AllEndpoints[row, col];
					if (AllEndpoints[row, col] is double)
					{
						// The result stays null until the first double, so an array with no
						// numbers returns null rather than 1.
						if (result != null) result = (double)result * (double)AllEndpoints[row, col];
						else result = (double)AllEndpoints[row, col];
					}
				}

			return result;
		}
	}
}
