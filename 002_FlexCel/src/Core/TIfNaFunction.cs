#if CLR2 || SILVERLIGHT
#else
#endif
using Sys=System;

namespace FlexCel.Core
{
#if FULLYMANAGED
	public
#else
	internal
#endif
	sealed class TIfNaFunction: TFunctionToken
	{

		internal TIfNaFunction(TParsedTokenKind errorReporting, TFunctionAndCache cbAbstract)
			: base(2, errorReporting, cbAbstract)
		{
		}

		internal override object Evaluate(TParsedTokenList _oldValue, TFormulaCellContext insertMerge, TRangeAggregator newValue, TEvalState ternExpr, TEvaluationId blockExpr)
		{
			object xTime = _oldValue.EvaluateNext(insertMerge, ternExpr, blockExpr);

			int cp = _oldValue.AssignTest();
			object fromDate = _oldValue.EvaluateNext(insertMerge, ternExpr, blockExpr);
			_oldValue.FillProperties(cp);
			_oldValue.Retrieve();

			object[,] fromDateArray = fromDate as object[,];
			object[,] xTimeArray = xTime as object[,];
			if (fromDateArray != null)
			{
				for (int r = 0; r < fromDateArray.GetLength(0); r++)
				{
					for (int c = 0; c < fromDateArray.GetLength(1); c++)
					{
						if (fromDateArray[r,c] is TFlxFormulaErrorValue && (TFlxFormulaErrorValue) fromDateArray[r,c]== TFlxFormulaErrorValue.ErrNA)
						{
							if (xTimeArray != null)
							{
								fromDateArray[r,c] = TParsedToken.EnumDiff(xTimeArray, r,c);
							}
							else
							{
								fromDateArray[r,c] = xTime;
							}
						}
					}
				}
			}

			if (fromDate is TFlxFormulaErrorValue && (TFlxFormulaErrorValue) fromDate == TFlxFormulaErrorValue.ErrNA)  return xTime;
			
			return fromDate;
		}

	}
}
