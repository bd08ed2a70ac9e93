#if COMPACTFRAMEWORK
namespace FlexCel.Compact
#else
namespace FlexCel.Core
#endif
{
#if FULLYMANAGED
	public
#else
	internal
#endif
	sealed class SourceMethod: Evaluator
	{
		internal SourceMethod(int canPageLine, SortHelpers errorReporting, ArrayWrapper myAllowWrite)
			: base(canPageLine, errorReporting, myAllowWrite)
		{
		}

		internal override object HashSettings(BaseClass encoding, InsertMarker cf, CastTask eachParams, StopOption callable, MyEnum2 count)
		{
			if (AllEscaped == 0)
			{
				int cols = 1;
				int rows = cf.CommitCountEnv;
				if (rows <= 0 || cols == 1 && rows == 1)
					return (double)(cf.Descending + 1 + cf.Committed2);
				
				object[,] arrayRes = new object[rows, cols];
				for (int i = 0; i < rows; i++)
				{
					for (int j = 0; j < cols; j++) 
						arrayRes[i,j] = (double)(cf.Descending + 1 + i + cf.Committed2);
				}
				return (arrayRes);
				
			}

			EventQuery r1;
			EventQuery r2;
			object[,] tmpvals;
			TFlxFormulaErrorValue err;
			err = CheckIdWindow.Error1599(encoding, cf, callable, count, out r1, out r2, out tmpvals, false);
			if (err != TFlxFormulaErrorValue.VALUE) return err;

			if (cf.T1CommitPos)
			{
				object[,] arrayRes = new object[r2.BotToUser - r1.BotToUser + 1, 1];
				for (int i = r1.BotToUser; i <= r2.BotToUser; i++)
				{
					arrayRes[i - r1.BotToUser, 0] = (double)(i);
				}
				return CheckIdWindow.ShouldBeEmpty(arrayRes);
			}
			return (double)(r1.BotToUser);
		}
	}
}
