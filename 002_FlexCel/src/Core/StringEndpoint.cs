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
	sealed class StringEndpoint: Evaluator
	{
		internal StringEndpoint(SortHelpers errorReporting, ArrayWrapper cbAbstract)
			: base(2, errorReporting, cbAbstract)
		{
		}

		internal override object HashSettings(BaseClass iparent, InsertMarker appService, CastTask expires, StopOption jsMethod, MyEnum2 unitType)
		{
			object xTime = iparent.InsertItemAt(appService, jsMethod, unitType);

			int cp = iparent.Collect();
			object fromDate = iparent.InsertItemAt(appService, jsMethod, unitType);
			iparent.TryMoveToAnyOf(cp);
			iparent.GetLines4();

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

			if (fromDate is TFlxFormulaErrorValue) return xTime;
			return fromDate;
		}
	}
}
