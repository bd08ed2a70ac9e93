/*
 * Implements the union operator as a token of two arguments. Evaluate computes both operands and
 * merges them through the range aggregator, while ReadResolution reads both operands as references
 * and returns the first after combining it with the second.
 */
namespace FlexCel.Core
{
	internal class PosterizeData: DisposeMethod
	{

        private PosterizeData() : base(2) {}

        internal static readonly PosterizeData AppVirtualPath = new PosterizeData();

        internal override TParsedTokenKind TokenKind => TParsedTokenKind.Union;

        internal override object Evaluate(TParsedTokenList Bindings, TFormulaCellContext Sender, TRangeAggregator Context, TEvalState ToString, TEvaluationId Correct)
        {
            // Operands are evaluated in order and the first error found is returned, so the second
            // operand is not evaluated once the first has failed.
            object First = Bindings.EvaluateNextWith(Sender, Context, ToString, Correct);
            if (First is TFlxFormulaErrorValue errorValue) return errorValue;
            object Second = Bindings.EvaluateNextWith(Sender, Context, ToString, Correct);
            if (Second is TFlxFormulaErrorValue errorValue1) return errorValue1;

            return Context.CopyDatabase(First, Second, Sender.Dates1904);
		}

		internal override object ReadResolution(TParsedTokenList Bindings, TFormulaCellContext Sender, TEvalState ToString, TEvaluationId Correct)
		{
			ParserService first = null;
			object[,] _ = null;

			var err = TParsedToken.DecompileNodes(Bindings, Sender, ToString, Correct, out first, out _, false);
			if (err != (TFlxFormulaErrorValue)byte.MaxValue) return err;

			ParserService second = null;
			err = TParsedToken.DecompileNodes(Bindings, Sender, ToString, Correct, out second, out _, false);
			if (err != (TFlxFormulaErrorValue)byte.MaxValue) return err;
			
			first.CheckModifiers(second); //The only purpose here is to give us a "resultant" type.
			return first;
		}
	}
}
