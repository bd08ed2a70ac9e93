#if CLR2 || SILVERLIGHT
#else
#endif

namespace FlexCel.Core
{
#if FULLYMANAGED
	public
#else
	internal
#endif
	sealed class StringEndpoint: TFunctionToken
	{
		internal StringEndpoint(TParsedTokenKind errorReporting, TFunctionAndCache cbAbstract)
			: base(2, errorReporting, cbAbstract)
		{
		}

		internal override object Evaluate(TParsedTokenList iparent, TFormulaCellContext appService, TRangeAggregator expires, TEvalState jsMethod, TEvaluationId unitType)
		{
			object xTime = iparent.EvaluateNext(appService, jsMethod, unitType);

			int cp = iparent.AssignTest();
			object fromDate = iparent.EvaluateNext(appService, jsMethod, unitType);
			iparent.FillProperties(cp);
			iparent.Retrieve();

			object[,] fromDateArray = fromDate as object[,];
			object[,] xTimeArray = xTime as object[,];
			if (fromDateArray != null)
			{
				for (int r = 0; r < fromDateArray.GetLength(0); r++)
				{
					for (int c = 0; c < fromDateArray.GetLength(1); c++)
					{
						if (fromDateArray[r,c] is TFlxFormulaErrorValue)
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

			if (fromDate is TFlxFormulaErrorValue) return xTime;
			return fromDate;
		}
	}
}
