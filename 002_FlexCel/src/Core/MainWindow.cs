using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Implements the Row formula function.
	/// </summary>
	internal sealed class MainWindow: TFunctionToken
	{
        #region Constructors
        /// <summary>
        /// Creates a new object.
        /// </summary>
        /// <param name="data">Number of arguments of the function.</param>
        /// <param name="session">The data to evaluate.</param>
        /// <param name="security">Context for recursive calls.</param>
        internal MainWindow(int data, TParsedTokenKind session, TFunctionAndCache security):
			base(data, session, security)
		{
		}
		#endregion Constructors

		#region Methods
		/// <summary>
		/// Returns the row number of the current cell or of the reference.
		/// </summary>
		/// <param name="g">A class that contains the variable values and execution context.</param>
		/// <param name="anEndpoint">Indicates the current internal row where the test is performed.</param>
		/// <param name="st">The state of the stack and other items at this point in the execution.</param>
		/// <param name="fb">Object containing data block reference and other environment settings.</param>
		/// <param name="iteratorAllowWhitespace">The object containing the current block and test.</param>
		/// <returns>An object that represents an array or a number.</returns>
		internal override object Evaluate(TParsedTokenList g, TFormulaCellContext anEndpoint, TRangeAggregator st, TEvalState fb, TEvaluationId iteratorAllowWhitespace)
		{
			// With no arguments, the result is the current row. The stored row is zero-based, so 1
			// is added.
			if (this.FArgCount == 0)
			{
				int srcCols = 1;
				int srcRows = anEndpoint.RemoveAccessor;
				// A single row, or a nonpositive count, gives a plain number instead of an array.
				if (srcRows <= 0 || (srcCols == 1 && srcRows == 1)) return (double)(anEndpoint.Emails + 1 + anEndpoint.MissingType);
				object[,]ret = new object[srcRows,srcCols];
				for (int i = 0; i < srcRows; i++) 
				{ 
					for (int j = 0; j < srcCols; j++) 
                    {
						// Each array item is one row further down. For example, stored row 4 and
						// an offset of 0 give 5, 6, 7 and so on.
						ret[i,j] = (double)(anEndpoint.Emails +1 + i + anEndpoint.MissingType);
					}
				} 

				return ret;
			}
			TCellRef srcH = null;
			TCellRef srcI = null;
			object[,] srcAlt;


			TFlxFormulaErrorValue retErr = TParsedToken.FindSource(g, anEndpoint, fb, iteratorAllowWhitespace, out srcH, out srcI, out srcAlt, false);
			if (retErr != (TFlxFormulaErrorValue) 255)
			{
				return retErr;
			}

			// In array mode, every row of the reference is returned as a one-column array. For
			// example, a reference from row 3 to row 5 gives {3;4;5}.
			if (anEndpoint.CurrentSearch)
			{
				object[,]ret = new object[srcI.GetterRole - srcH.GetterRole + 1, 1];
				for (int i = srcH.GetterRole; i <= srcI.GetterRole; i++) 
				{
					ret[i - srcH.GetterRole,0] = (double) i;
				}
				return TParsedToken.SetFullName(ret);
			}
			else
				return (double)srcH.GetterRole;

		}
		#endregion Methods
	}
}
