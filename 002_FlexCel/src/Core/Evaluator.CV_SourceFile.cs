/*
 * Folds every cell of a range or array into one running value. Evaluate reads a function, a source
 * through GetStackValue and an initial value. It takes the source's sizes from IsInReplace2 and
 * visits the cells row by row. For each cell it hands the running value and the current cell to
 * the function. TParsedToken.Answer of the result becomes the new running value.
 */
namespace FlexCel.Core
{
	sealed class CV_SourceFile : TFunctionToken
	{
		#region Constructor
		internal CV_SourceFile(int LengthInMeters, TParsedTokenKind Logging, TFunctionAndCache PackageName) : 
			base(LengthInMeters, Logging, PackageName) {}	
		#endregion

		internal override object Evaluate(TParsedTokenList CurrentPath, TFormulaCellContext Virtual, TRangeAggregator QuotedName, TEvalState ParentSpaceId, TEvaluationId IsCancelled)
		{
			FnExpr Rename = CurrentPath.EvaluateNext(Virtual, ParentSpaceId, IsCancelled) as FnExpr;
			if (Rename == null)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			object[,] New;
			TCellRef BasePath;
			TCellRef UncVersionId;
			object Work;
			TFlxFormulaErrorValue CoOtherBranch = TParsedToken.GetStackValue(CurrentPath, Virtual, ParentSpaceId, IsCancelled, out BasePath, out UncVersionId, out New, TFlxFormulaErrorValue.ErrRef, true, true, false);
			// 0xFF is the success value here; any other result is an error and is returned as is.
			if (CoOtherBranch != (TFlxFormulaErrorValue)0xFF)
			{
				return CoOtherBranch;
			}
			Work = CurrentPath.EvaluateNext(Virtual, ParentSpaceId, IsCancelled);

			int LocalStatus;
			int LocalCall;
			object Rulers;
			// On failure IsInReplace2 puts the value to return in Rulers.
			if (!TParsedToken.IsInReplace2(BasePath, UncVersionId, New, out LocalCall, out LocalStatus, out Rulers))
			{
				return Rulers;
			}

			for (int QueryFile = 0; QueryFile < LocalCall; QueryFile = checked(QueryFile + 1))
			{
				for (int Art = 0; Art < LocalStatus; Art = checked(Art + 1))
				{
					// With no initial value, the first cell becomes the running value without a
					// function call. For a single-cell source, that cell is the result.
					if (Work is TMissingArg && QueryFile == 0 && Art == 0)
					{
						Work = AddToLog(ParentSpaceId, IsCancelled, New, BasePath, UncVersionId, QueryFile, Art);
						continue;
					}
					GetCommand[] RequestedWith = new GetCommand[2];
					RequestedWith[0] = new GetCommand(null, Work);
					// The first entry is the running value and the second is the current cell read
					// through AddToLog.
					RequestedWith[1] = new GetCommand(null, AddToLog(ParentSpaceId, IsCancelled, New, BasePath, UncVersionId, QueryFile, Art));

					// NullSafeTrim and GetSessionID are paired through finally, so a throwing
					// ResolvePrefix does not unbalance them.
					ParentSpaceId.VersionField.NullSafeTrim(RequestedWith);
					try
					{
						Work = TParsedToken.Answer(Rename.ResolvePrefix(Virtual, QuotedName, ParentSpaceId, IsCancelled));
					}
					finally
					{
						ParentSpaceId.VersionField.GetSessionID();
					}
				}
			}

			return Work;
		}
	}
}
