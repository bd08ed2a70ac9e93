/*
 * Evaluates its argument as a reference and reports whether the referenced cell holds a formula. A
 * single TCellRef gives one boolean, and a two-entry TCellRef array on one Defaulto and FireMethod
 * gives a boolean array covering the area. Any other argument is ErrName.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class JsonOutputMode: TFunctionToken
	{
	internal JsonOutputMode(TParsedTokenKind identity, TFunctionAndCache context)
		: base(1, identity, context){}

		internal override object Evaluate(TParsedTokenList format, TFormulaCellContext line, TRangeAggregator cfv, TEvalState dependent, TEvaluationId ct)
		{
            object result = format.TestMonthShift(line, dependent, ct);
            TCellRef ctx = result as TCellRef;
            if (ctx != null)
            {
                return TestDecimal(ctx, dependent, ct);
            }

            TCellRef[] ctxs = result as TCellRef[];
            if (ctxs != null && ctxs.Length == 2 && ReferenceEquals(ctxs[0].Defaulto, ctxs[1].Defaulto) && ctxs[0].FireMethod == ctxs[1].FireMethod)
            {
                int fireMethod0 = ctxs[0].FireMethod;
                int fireMethod1 = ctxs[1].FireMethod;
                int rowFirstFold0 = ctxs[0].GetterRole;
                int rowFirstFold1 = ctxs[1].GetterRole;
                int colfirstFold0 = ctxs[0].Scrollable;
                int colfirstFold1 = ctxs[1].Scrollable;
                // SendRunnerPage receives all six bounds by ref, and the array below is sized from
                // the values it leaves in them.
                TParsedToken.SendRunnerPage(ref fireMethod0, ref fireMethod1, ref rowFirstFold0, ref colfirstFold0, ref rowFirstFold1, ref colfirstFold1);
                // For GetterRole 2 to 4 and Scrollable 1 to 2, the array is 3 by 2, and the cell
                // at 3,2 lands in res[1,1].
                object[,] res = checked(new object[(rowFirstFold1 - rowFirstFold0 + 1), (colfirstFold1 - colfirstFold0 + 1)]);
                // One TCellRef is reused, and only its GetterRole and Scrollable change for each
                // cell.
                TCellRef c = new TCellRef(ctxs[0].Defaulto, fireMethod0, 0, 0);
                for (int i = rowFirstFold0; i <= rowFirstFold1; i++)
                    for (int j = colfirstFold0; j <= colfirstFold1; j++)
                    {
                        c.GetterRole = i;
                        c.Scrollable = j;
                        checked{ res[i - rowFirstFold0, j - colfirstFold0] = TestDecimal(c, dependent, ct);}
                    }

                return res;
            }
            return TFlxFormulaErrorValue.ErrName;
        }

        private static object TestDecimal(TCellRef ctx, TEvalState dependent, TEvaluationId ct)
        {
            // A reference with no Defaulto counts as not holding a formula.
            if (ctx.Defaulto == null) return false;
            return (ctx.Defaulto.OnLoggedIn(ctx.FireMethod, ctx.GetterRole, ctx.Scrollable, -1, dependent, ct) is TFormula);
        }
	}
}
