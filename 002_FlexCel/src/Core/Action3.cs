/*
 * Evaluates a call driven by two selector arguments. The first selector is an integer from 0 to 7
 * and sets three flags on a copy of the evaluation state. The second selector must be at most 19
 * and is handed to TestFSync together with that copy.
 */
namespace FlexCel.Core
{
	internal sealed class Action3 : NewsSkill
	{
		internal Action3(int ProfileName, TParsedTokenKind LinkMetaData, TFunctionAndCache MinimumItems):
			base(ProfileName, LinkMetaData, MinimumItems, 2, false, false)
		{}

		internal override object Evaluate(TParsedTokenList RawContent, TFormulaCellContext PathExample, TRangeAggregator Indent, TEvalState KeepConnection, TEvaluationId CloseOutput)
		{
			// cpos is passed to FillProperties once both selectors are read. Before they are
			// evaluated, Retrieve runs FArgCount − CurrentTotal times, and any failed call gives
			// #N/A.
			int cpos = RawContent.AssignTest();
			for (int i = CurrentTotal; i < FArgCount; i++)
			{
				if (!RawContent.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
			}

			object rr = RawContent.EvaluateNext(PathExample, KeepConnection, CloseOutput);
			if (rr is TFlxFormulaErrorValue) return rr;

			int copyDir;
			TFlxFormulaErrorValue err;
			if (!TParsedToken.ApplyInputType(rr,  out copyDir, out err)) return err;

			if (copyDir < 0 || copyDir > 7) return TFlxFormulaErrorValue.ErrValue;
			object r2 = RawContent.EvaluateNext(PathExample, KeepConnection, CloseOutput);
			if (r2 is TFlxFormulaErrorValue) return r2;

			int dir2;
			if (!TParsedToken.ApplyInputType(r2, out dir2, out err)) return err;
			RawContent.FillProperties(cpos);
	
			TEvalState listCultureInfo = KeepConnection.Redraw();
			// The flags follow copyDir's bits: TotalCount is set for 0–3, Markers for odd values,
			// and CurrentMembers when bit 1 is set. For example, 6 gives false, false, true.
			listCultureInfo.TotalCount = copyDir <= 3;
			listCultureInfo.Markers = (copyDir == 1 || copyDir == 3 || copyDir == 5 || copyDir == 7);
			listCultureInfo.CurrentMembers = (copyDir == 2 || copyDir == 3 || copyDir == 6 || copyDir == 7);


			if (dir2 > 19) return TFlxFormulaErrorValue.ErrValue;

			//This has to be done after checking the maximun, because it will use indirection.
			return TestFSync(RawContent, PathExample, KeepConnection, ref CloseOutput, dir2, listCultureInfo);
		}
	}
}
