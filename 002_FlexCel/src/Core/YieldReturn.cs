/*
 * Builds an array by resolving a DropTarget once per cell. It reads the DropTarget, then a column
 * count, then a row count; each count defaults to 1 when empty (ValueParser) and must be positive.
 * For each cell two unnamed GetCommand values, the one-based row and column, are handed over with
 * NullSafeTrim before ResolvePrefix. GetSessionID in finally pairs each of those calls even on
 * exceptions.
 */
namespace FlexCel.Core
{
	internal sealed class YieldReturn: TFunctionToken
	{
		#region Constructors
		internal YieldReturn(int PeopleList, TParsedTokenKind Personal, TFunctionAndCache Interfaces):base(PeopleList, Personal, Interfaces){}
		#endregion

		internal override object Evaluate(TParsedTokenList SessionMode, TFormulaCellContext DownVotes, TRangeAggregator SuperClassMap, TEvalState RemovedItems, TEvaluationId RoomType)
		{
			DropTarget wsA1 = SessionMode.EvaluateNext(DownVotes, RemovedItems, RoomType) as DropTarget;
			// Any value that is not a DropTarget, including an error value, gives ErrValue.
			if (wsA1 == null) return TFlxFormulaErrorValue.ErrValue;

			int ncols = 1;
			object omax = SessionMode.EvaluateNext(DownVotes, RemovedItems, RoomType);
			if (omax is TFlxFormulaErrorValue) return omax;
			if (!(omax is ValueParser)) 
			{
				TFlxFormulaErrorValue current;
				if (!TParsedToken.SpecTestSub(omax, out ncols, out current)) return current;
			}

			if (ncols <= 0) return TFlxFormulaErrorValue.ErrValue;

			int nrows = 1;
			object oMax = SessionMode.EvaluateNext(DownVotes, RemovedItems, RoomType);
			if (oMax is TFlxFormulaErrorValue) return oMax;
			if (!(oMax is ValueParser)) 
			{
				TFlxFormulaErrorValue ou;
				if (!TParsedToken.SpecTestSub(oMax, out nrows, out ou)) return ou;
			}

			if (nrows <= 0) return TFlxFormulaErrorValue.ErrValue;

			object[,] result = new object[nrows, ncols];
			for (int i = 0; i < nrows; i++)
				for (int j = 0; j < ncols; j++)
				{
					GetCommand[] body1 = new GetCommand[2];
					// In a 2x3 result, cell [1, 2] is resolved with the values 2 and 3.
					body1[0] = new GetCommand(null, i + 1);
					body1[1] = new GetCommand(null, j + 1);
					RemovedItems.VersionField.NullSafeTrim(body1);
					try
					{
						result[i, j] = wsA1.ResolvePrefix(DownVotes, SuperClassMap, RemovedItems, RoomType);
					}
					finally
					{
						RemovedItems.VersionField.GetSessionID();
					}
				}

			return result;
		}
	}
}
