/*
 * Fills a rows-by-columns array with a running series: a start value that grows by a step for each
 * cell, row after row. Arguments are read last to first (step, start, columns, rows), and each
 * defaults to 1 when absent or a ValueParser. Start and step may also be arrays that are read per
 * cell.
 */
namespace FlexCel.Core
{
	internal class IsExpression : TFunctionToken
	{
		internal IsExpression(int ListTypeIds, TParsedTokenKind UpdatedTime, TFunctionAndCache FaqBlank):
			base(ListTypeIds, UpdatedTime, FaqBlank)
		{
		}

		internal override object Evaluate(TParsedTokenList RemoveDevices, TFormulaCellContext PrecedingQuery, TRangeAggregator PublicKeyToken, TEvalState MovementType, TEvaluationId NIndexesWas)
		{
			double RedZoneMb = 1;
			object[,] RedZoneMbExp = null;
			if (FArgCount > 3)
			{
				object Fu = RemoveDevices.EvaluateNext(PrecedingQuery, MovementType, NIndexesWas);
				if (Fu is TFlxFormulaErrorValue) return Fu;

				// An array result is kept for per-cell reading; anything else must convert to a
				// number or the function gives #VALUE!.
				if (!(Fu is ValueParser))
					if (!TParsedToken.FillProperties(Fu, out RedZoneMbExp))
						if (!TParsedToken.Whitespace(Fu, out RedZoneMb, PrecedingQuery.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			double Hp = 1;
			object[,] HpExp = null;
			if (FArgCount > 2)
			{
				object Wi = RemoveDevices.EvaluateNext(PrecedingQuery, MovementType, NIndexesWas);
				if (Wi is TFlxFormulaErrorValue) return Wi;

				if (!(Wi is ValueParser))
					if (!TParsedToken.FillProperties(Wi, out HpExp))
						if (!TParsedToken.Whitespace(Wi, out Hp, PrecedingQuery.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			int Gf = 1;
			if (FArgCount > 1)
			{
				object Sq = RemoveDevices.EvaluateNext(PrecedingQuery, MovementType, NIndexesWas);
				if (Sq is TFlxFormulaErrorValue) return Sq;
				if (!(Sq is ValueParser))
				{
					TFlxFormulaErrorValue Vu;
					// Counts must convert to integers of at least 1.
					if (!TParsedToken.SpecTestSub(Sq, out Gf, out Vu))  return Vu;
					if (Gf < 1) return TFlxFormulaErrorValue.ErrValue;
				}
			}
			int WF = 1;
			if (FArgCount > 0)
			{
				object Sr = RemoveDevices.EvaluateNext(PrecedingQuery, MovementType, NIndexesWas);
				if (Sr is TFlxFormulaErrorValue) return Sr;
				if (!(Sr is ValueParser))
				{
					TFlxFormulaErrorValue Vu;
					if (!TParsedToken.SpecTestSub(Sr, out WF, out Vu))  return Vu;
					if (WF < 1) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			object[,] WH = new object[WF, Gf];

			// Uj is not reset between rows, so 2 rows, 3 columns, start 1 and step 1 give 1,2,3
			// then 4,5,6.
			double Uj = Hp;
			for (int i = 0; i < WF; i ++)
			{
				for (int j = 0; j < Gf; j++)
				{
					// With a start array, each cell takes its start from the same position instead
					// of the running total. A cell that fails to convert becomes #N/A and adds no
					// step.
					if (HpExp != null && !TParsedToken.Whitespace(TParsedToken.EnumDiff(HpExp, i, j), out Uj, PrecedingQuery.Dates1904))
					{
						WH[i,j] = TFlxFormulaErrorValue.ErrNA;
						continue;
					}
					WH[i,j] = Uj;

					// With a step array, the step is re-read from the same cell before it is
					// added.
					if (RedZoneMbExp != null && TParsedToken.Whitespace(TParsedToken.EnumDiff(RedZoneMbExp, i, j), out RedZoneMb, PrecedingQuery.Dates1904))
						Uj += RedZoneMb;
					else
						Uj += RedZoneMb;
				}
			}

			return WH;
		}
	}
}
