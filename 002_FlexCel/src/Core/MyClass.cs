/*
 * Returns position numbers from a cell context or from a reference.
 */
namespace FlexCel.Core
{
	internal sealed class MyClass : TFunctionToken
	{
		internal MyClass(int Int64Value, TParsedTokenKind Accept, TFunctionAndCache ReqTimedOut): base(Int64Value, Accept, ReqTimedOut)
		{
		}

		internal override object Evaluate(TParsedTokenList IsMandatory, TFormulaCellContext SenderFactory, TRangeAggregator HasClrType, TEvalState ArrayItemCount, TEvaluationId EventDate)
		{
			// With no arguments, the numbers come from the context: TestRead + 1 + PendingSend.
			// When TypeArgsSym is above 1, a one-row array of consecutive values is returned
			// instead, e.g. TestRead 2, PendingSend 0 and 3 columns give {3,4,5}.
			if (FArgCount == 0)
			{
				//In this case create an array.
				int rows = 1;
				int cols = SenderFactory.TypeArgsSym;
				if (cols <= 0 || (cols == 1 && rows == 1))
				{
					return (double)(SenderFactory.TestRead + 1 + SenderFactory.PendingSend);
				}

				object[,] result = new object[rows, cols];
				for (int i = 0; i < rows; i++)
					for (int j = 0; j < cols; j++)
						result[i, j] = (double)(SenderFactory.TestRead + 1 + j + SenderFactory.PendingSend);
				return result;
			}

			TCellRef a1;
			TCellRef a2;
			object[,] ra;

			// Listen resolves the argument into corner cells a1/a2 or an array ra. The value 0xFF
			// signals success, and anything else is returned as the error.
			var res = TParsedToken.Listen(IsMandatory, SenderFactory, ArrayItemCount, EventDate, out a1, out a2, out ra, false);
			if (res != (TFlxFormulaErrorValue)0xFF) return res;

			if (SenderFactory.CurrentSearch)
			{
				// For a range reference, returns a row of every column number, so columns 3 to 5
				// give {3,4,5}.
				object[,] result = new object[1, a2.Scrollable - a1.Scrollable + 1];
				for (int row = a1.Scrollable; row <= a2.Scrollable; row++)
					result[0, row - a1.Scrollable] = (double)row;
				return TParsedToken.SetFullName(result);
			}

			// Outside CurrentSearch, only the first corner's Scrollable value is returned.
			return (double)a1.Scrollable;
		}
	}
}
