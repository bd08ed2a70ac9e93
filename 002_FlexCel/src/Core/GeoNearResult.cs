/*
 * Evaluates a call driven by one selector argument, and the copied state always has TotalCount
 * set. The selector's value picks what TestFSync runs.
 */
namespace FlexCel.Core
{
	internal sealed class GeoNearResult : NewsSkill
	{
		internal GeoNearResult(int ResponseType, TParsedTokenKind TypeOfToken, TFunctionAndCache Positions):
			base(ResponseType, TypeOfToken, Positions, 1, false, false)
		{
		}

		internal override object Evaluate(TParsedTokenList Account, TFormulaCellContext DialogState, TRangeAggregator Supplier, TEvalState Before, TEvaluationId SourceColumn)
		{
			int cpos = Account.AssignTest();
			for (int i = CurrentTotal; i < FArgCount; i++)
			{
				if (!Account.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
			}

			object rr = Account.EvaluateNext(DialogState, Before, SourceColumn);
			if (rr is TFlxFormulaErrorValue) return rr;

			int ldir;
			TFlxFormulaErrorValue err;
			if (!TParsedToken.ApplyInputType(rr, out ldir,  out err)) return err;
			Account.FillProperties(cpos);

			TEvalState listCultureInfo = Before.Redraw();
			listCultureInfo.TotalCount = true;
			listCultureInfo.Markers = false;
		
			// A selector above 100 also sets Markers and is reduced by 100, so 109 becomes 9 with
			// Markers true. Anything still above 11 gives #VALUE!.
			if (ldir > 100)
			{
				ldir -= 100;
				listCultureInfo.Markers = true;
			}

			if (ldir > 11) return TFlxFormulaErrorValue.ErrValue;

			//This has to be done after checking the maximun, because it will use indirection.
			return TestFSync(Account, DialogState, Before, ref SourceColumn, ldir, listCultureInfo);
		}

	}
}
