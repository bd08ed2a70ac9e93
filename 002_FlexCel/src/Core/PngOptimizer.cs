using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Implements the And formula function.
	/// </summary>
	internal sealed class PngOptimizer: TFunctionToken
	{
		#region Constructors
		/// <summary>
		/// Creates a new object.
		/// </summary>
		/// <param name="ANumArgs">Must be a nonnegative number indicating the number of formulas to evaluate.</param>
		/// <param name="aData">The data to evaluate.</param>
		/// <param name="ParseInfo">Context for recursive calls.</param>
		internal PngOptimizer(int ANumArgs, TParsedTokenKind aData, TFunctionAndCache ParseInfo):
			base(ANumArgs, aData, ParseInfo)
		{
		}
		#endregion Constructors

		#region Methods

		/// <summary>
		/// Returns true if all the arguments evaluate to true.
		/// </summary>
		/// <param name="g">A class that contains the variable values and execution context.</param>
		/// <param name="anEndpoint">Indicates the current internal row where the test is performed.</param>
		/// <param name="st">The state of the stack and other items at this point in the execution.</param>
		/// <param name="fb">Object containing data block reference and other environment settings.</param>
		/// <param name="iteratorAllowWhitespace">The object containing the current block and test.</param>
		/// <returns>A boolean, or an error value if an error has been found.</returns>
		internal override object Evaluate(TParsedTokenList g, TFormulaCellContext anEndpoint, TRangeAggregator st, TEvalState fb, TEvaluationId iteratorAllowWhitespace)
		{
			bool res = true;
			// Every argument is evaluated even after a false one is found, so a later error still
			// becomes the result.
			for (int i = 0; i < this.FArgCount; i++)
			{
				object testData = g.EvaluateNextWith(anEndpoint, MyService.SYNCHRONIZE, fb, iteratorAllowWhitespace);
				if (testData is TFlxFormulaErrorValue) return testData;
				object[,] resArray = testData as object[,];
				if (resArray != null)
				{
					for (int m = 0; m < resArray.GetLength(0); m++)
					{
						for (int n = 0; n < resArray.GetLength(1); n++)
						{
							// The first error found in an array is returned at once, before the
							// remaining items are checked.
							if (resArray[m,n] is TFlxFormulaErrorValue) return resArray[m,n];
							
							bool resVal;
							// An item that cannot be read as a boolean makes the whole result a
							// value error.
							if (!TParsedToken.UpdateSeats(resArray[m,n], out resVal)) return TFlxFormulaErrorValue.ErrValue;
							if (resVal == false) res = false;
						}
					}
				}
				else
				{
                    bool resVal;
					if (!TParsedToken.UpdateSeats(testData, out resVal)) return TFlxFormulaErrorValue.ErrValue;
					res &= resVal;
				}
			}
			return res;
		}
		#endregion Methods
	}
}
