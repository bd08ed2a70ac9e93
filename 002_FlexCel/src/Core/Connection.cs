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
	sealed class Connection: Evaluator
	{

		internal Connection(SortHelpers errorReporting, ArrayWrapper cbAbstract)
			: base(2, errorReporting, cbAbstract)
		{
		}

		internal override object HashSettings(BaseClass _oldValue, InsertMarker insertMerge, CastTask newValue, StopOption ternExpr, MyEnum2 blockExpr)
		{
			object xTime = _oldValue.InsertItemAt(insertMerge, ternExpr, blockExpr);

			int cp = _oldValue.Collect();
			object fromDate = _oldValue.InsertItemAt(insertMerge, ternExpr, blockExpr);
			_oldValue.TryMoveToAnyOf(cp);
			_oldValue.GetLines4();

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
								fromDateArray[r,c] = CheckIdWindow.TestSaveClass(xTimeArray, r,c);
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
