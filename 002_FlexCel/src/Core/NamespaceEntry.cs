/*
 * Base for one-argument functions that apply a test to each value. Evaluate reads the argument,
 * and when RegisterSkills splits it into a result array and a value array, Intern runs on each
 * value; otherwise Intern runs once on the scalar result.
 */
namespace FlexCel.Core
{
	internal abstract class NamespaceEntry: TFunctionToken
	{

        protected NamespaceEntry(TParsedTokenKind identity, TFunctionAndCache context)
            : base(1, identity, context) { }

		internal override object Evaluate(TParsedTokenList format, TFormulaCellContext line, TRangeAggregator cfv, TEvalState dependent, TEvaluationId ct)
		{
            object result = format.EvaluateNext(line, dependent, ct);

            object[,] distinct;
            object[,] values;
            if (TParsedToken.RegisterSkills(result, out distinct, out values))
            {
                for (int i = 0; i < distinct.GetLength(0); i++)
                    for (int j = 0; j < distinct.GetLength(1); j++)
                        distinct[i, j] = Intern(values[i, j]);

                return TParsedToken.SetFullName(distinct);
            }

            return Intern(result);
		}

        protected abstract object Intern(object o);
	}
}
