/*
 * Reads an option value that packs three flags into a copied evaluation state, then a version
 * value, and hands both to the NewsSkill base's TestFSync.
 */
namespace FlexCel.Core
{
	internal sealed class GlowEffect: NewsSkill
	{
		internal GlowEffect(int GeneratedCss, TParsedTokenKind EventType, TFunctionAndCache EndOffset):
			base(GeneratedCss, EventType, EndOffset, 2, false, false)
		{
		}

		internal override object Evaluate(TParsedTokenList RequestHeaders, TFormulaCellContext ReadEmailIndex, TRangeAggregator Count, TEvalState IsAcquired, TEvaluationId TestContext)
		{
			// AssignTest's result goes back to FillProperties once both values are read. Retrieve
			// is called for each index from CurrentTotal to FArgCount-1, and any failure gives
			// #N/A.
			int HQ = RequestHeaders.AssignTest();
			for (int i = this.CurrentTotal; i < FArgCount; i++)
			{
				if (!RequestHeaders.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
			}
		
			object IJ = RequestHeaders.EvaluateNext(ReadEmailIndex, IsAcquired, TestContext);
			if (IJ is TFlxFormulaErrorValue) return IJ;

			int Action;
			TFlxFormulaErrorValue VU;
			if (!TParsedToken.ApplyInputType(IJ, out Action, out VU)) return VU;

			if (Action < 0 || Action > 7) return TFlxFormulaErrorValue.ErrValue;

			object FU = RequestHeaders.EvaluateNext(ReadEmailIndex, IsAcquired, TestContext);
			if (FU is TFlxFormulaErrorValue) return FU;

			int Version;
			if (!TParsedToken.ApplyInputType(FU, out Version, out VU)) return VU;

			RequestHeaders.FillProperties(HQ);
			TEvalState R = IsAcquired.Redraw();

			// Options 0 to 7 decode bitwise: TotalCount for 0–3, Markers when bit 0 is set and
			// ImportSym when bit 1 is set. For example, 6 gives false, false, true.
			R.TotalCount = Action <= 3;
			R.Markers = Action == 1 || Action == 3 || Action == 5 || Action == 7;
			R.ImportSym = Action == 2 || Action == 3 || Action == 6 || Action == 7;

			if (Version > 19) return TFlxFormulaErrorValue.ErrValue;

			return TestFSync(RequestHeaders, ReadEmailIndex, IsAcquired, ref TestContext, Version, R);
		}
	}
}
