using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Implements the IfError formula function.
	/// </summary>
	internal sealed class WeirdEndPoint: TFunctionToken
	{
		#region Constructors
		/// <summary>
		/// Creates a new object.
		/// </summary>
		/// <param name="nullOptions">The data to evaluate.</param>
		/// <param name="shownItems">Context for recursive calls.</param>
		internal WeirdEndPoint(TParsedTokenKind nullOptions, TFunctionAndCache shownItems):
			base(2, nullOptions, shownItems)
		{
		}
		#endregion Constructors

		#region Methods
		/// <summary>
		/// Returns the value, or the alternate value where the value is an error.
		/// </summary>
		/// <param name="g">A class that contains the variable values and execution context.</param>
		/// <param name="anEndpoint">Indicates the current internal row where the test is performed.</param>
		/// <param name="st">The state of the stack and other items at this point in the execution.</param>
		/// <param name="fb">Object containing data block reference and other environment settings.</param>
		/// <param name="iteratorAllowWhitespace">The object containing the current block and test.</param>
		/// <returns>The value or array of values, with errors replaced by the alternate value.</returns>
		internal override object Evaluate(TParsedTokenList g, TFormulaCellContext anEndpoint, TRangeAggregator st, TEvalState fb, TEvaluationId iteratorAllowWhitespace)
		{
			// The first argument read is the alternate value, and the tested value comes second.
			object arg1 = g.EvaluateNext(anEndpoint, fb, iteratorAllowWhitespace);
			int copyAndOff = g.AssignTest();
			object arg2 = g.EvaluateNext(anEndpoint, fb, iteratorAllowWhitespace);
			// The evaluator state is restored after the second read. The result of SetOrder is
			// ignored here.
			g.FillProperties(copyAndOff);
			g.Retrieve();


			object[,] arg2Array = arg2 as object[,];
			object[,] arg1Array = arg1 as object[,];

			if (arg2Array != null)
			{
				for (int i = 0; i < arg2Array.GetLength(0); i++)
					for (int j = 0; j < arg2Array.GetLength(1); j++)
					{
						// Array errors are replaced item by item in place. With an array
						// alternate, the item at the same position is taken; otherwise the single
						// alternate is used.
						if (arg2Array[i,j] is TFlxFormulaErrorValue)
						{
							if (arg1Array != null)
								arg2Array[i,j] = TParsedToken.EnumDiff(arg1Array, i, j);
							else
								arg2Array[i,j] = arg1;
						}
					}
			}

			// A scalar error is replaced with the whole alternate value.
			if (arg2 is TFlxFormulaErrorValue) return arg1;
			return arg2;
		}
		#endregion Methods
	}
}
