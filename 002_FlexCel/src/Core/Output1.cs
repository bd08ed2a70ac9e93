/*
 * Reads one version value, builds a copied evaluation state with TotalCount on and Markers off,
 * and hands both to the NewsSkill base's TestFSync.
 */
namespace FlexCel.Core
{
	internal sealed class Output1: NewsSkill
	{
		internal Output1(int ProjectItems, TParsedTokenKind LineId, TFunctionAndCache FixedToken):
			base(ProjectItems, LineId, FixedToken, 1, false, false)
		{
		}

		internal override object Evaluate(TParsedTokenList Jobgroup, TFormulaCellContext CorEval2, TRangeAggregator SasToken, TEvalState ExtraMembers, TEvaluationId LastEventId)
		{
			int FA = Jobgroup.AssignTest();
			for (int i = this.CurrentTotal; i < FArgCount; i++)
			{
				if (!Jobgroup.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
			}

			object A = Jobgroup.EvaluateNext(CorEval2, ExtraMembers, LastEventId);
			if (A is TFlxFormulaErrorValue) return A;

			int Ver;
			TFlxFormulaErrorValue Cr;
			if (!TParsedToken.ApplyInputType(A, out Ver, out Cr)) return Cr;
		
			Jobgroup.FillProperties(FA);
			TEvalState F = ExtraMembers.Redraw();
			F.TotalCount = true;
			F.Markers = false;

			// Values above 100 switch Markers on and drop the 100. So 109 runs as 9 with Markers
			// set, while 112 becomes 12 and gives #VALUE!.
			if (Ver > 100)
			{
				Ver -= 100;
				F.Markers = true;
			}

			if (Ver > 11) return TFlxFormulaErrorValue.ErrValue;

			return TestFSync(Jobgroup, CorEval2, ExtraMembers, ref LastEventId, Ver, F);
		}
	}
}
