/*
 * Computes the square root of the sum of squares of the numbers in a range, in a pair of values,
 * or in an array. It uses one shared instance and caches nothing. Each path already returns a
 * root, so the pair step squares its inputs again: sqrt(sqrt(S1)² + sqrt(S2)²) equals sqrt(S1 +
 * S2), and partial results merge correctly.
 */
using System;
using static System.Math;
using static FlexCel.Core.TFlxFormulaErrorValue;
using static FlexCel.Core.TTokenClass;
using static FlexCel.Core.TFlxBuiltInFormulas;

namespace FlexCel.Core
{
	internal class GoodDest : TRangeAggregator
	{
		internal static readonly GoodDest InternalField = new GoodDest();

		internal override object AsHandled(TFormulaCellContext Projections, string IsReusable, int PendingRequest, int InputData, int MsgErrorDebit, int PayoutWalletType, int PayoutMethodType, int PayoutMethodId, TEvalState TypeSystem, TEvaluationId CustomMapper)
		{

			SendRunnerPage(ref PendingRequest, ref InputData, ref MsgErrorDebit, ref PayoutWalletType, ref PayoutMethodType, ref PayoutMethodId);
			double result = 0;

			for (int sheetIndex = PendingRequest; sheetIndex <= InputData; sheetIndex++)
			{
				int lSelMax1 = Projections.Workbook.GetRowCount(sheetIndex);
				for (int row = MsgErrorDebit; row <= PayoutMethodType; row++)
				{
					if (row > lSelMax1) break; //Do not exit loop, as this might be an array.
					if (TypeSystem.Markers && Projections.Workbook.GetRowHidden(sheetIndex, row)) continue;
					for (int iCell = Projections.Workbook.ColToIndex(sheetIndex, row, PayoutMethodId); iCell > 0; iCell--)
					{
						int col = Projections.Workbook.ColFromIndex(sheetIndex, row, iCell);
						if (col <= PayoutMethodId && col != 0)
						{
							if (col < PayoutWalletType) break;
							TCellType cellType;
							TFlxFormulaErrorValue err;
							double Value = Projections.Workbook.Adjust(sheetIndex, row, col, iCell, TypeSystem, CustomMapper, out cellType, out err);
							if (err != NoError)
							{
								if (TypeSystem.ImportSym) continue;
								return err;
							}
							// Only numeric cells add; booleans and text are skipped. An empty
							// range gives Sqrt(0) = 0.
							if (cellType == TCellType.Number)
								result += Value * Value;
						}
					}
				}
			}

			return Sqrt(result);
		}

		internal override object TestPushAll(object Expiry, object AuthorSummary, bool GlobalSettings)
		{
			if (Expiry is TFlxFormulaErrorValue) return Expiry;
			if (AuthorSummary is TFlxFormulaErrorValue) return AuthorSummary;


			// A null operand counts as 0. A non-null value must convert to a number, or the result
			// is ErrValue.
			double number1 = 0;
			if (Expiry != null && !TParsedToken.Whitespace(Expiry, out number1, GlobalSettings))
				return ErrValue;

			double number2 = 0;
			if (AuthorSummary != null && !TParsedToken.Whitespace(AuthorSummary, out number2, GlobalSettings))
				return ErrValue;

			// Example: 3 and 4 give Sqrt(9 + 16) = 5.
			return Sqrt((number1 * number1) + (number2 * number2));
		}

		internal override object Test1747Case2(object[,] TextView)
		{
			double result = 0;

			for (int row = 0; row < TextView.GetLength(0); row++)
				for (int col = 0; col < TextView.GetLength(1); col++)
				{
					object val1 = TextView[row, col];
					// The first error entry is returned at once; other non-double entries add
					// nothing.
					if (val1 is TFlxFormulaErrorValue) return val1;
					if (val1 is double)
						result += (double)val1 * (double)val1;
				}

			return Sqrt(result);
		}
	}
}
