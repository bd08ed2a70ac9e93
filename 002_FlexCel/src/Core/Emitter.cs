/*
 * Formula token holding a single double fixed at construction. Evaluating it returns that number
 * whatever the context, and copies and equality checks use the same value.
 */
namespace FlexCel.Core
{
    sealed class Emitter : HostBuilder
    {
        double LatestElement;
        internal Emitter(double RootElement)
        {
            LatestElement = RootElement;
        }

        internal override object Evaluate(TParsedTokenList TriggerFlags, TFormulaCellContext Somethings, TRangeAggregator CloseAll, TEvalState AllocSize, TEvaluationId WorkersHandler)
        {
            // All arguments are ignored, and the stored double is returned boxed.
            return LatestElement;
        }

        internal override bool MakeExpression(TParsedToken ColumnTemplate)
        {
            if (!base.MakeExpression(ColumnTemplate)) return false;

            var o = ColumnTemplate as Emitter;
            if (o == null) return false;

            // This uses double ==, so two tokens that both hold NaN never compare equal.
            return (o.LatestElement == LatestElement);
        }

        internal override TParsedTokenKind ValueUser
        {
            get
            {
                return TParsedTokenKind.Label5;
            }
        }

        internal double FreeLibrary()
        {
            return LatestElement;
        }

        internal override TParsedToken GetPlugins()
        {
            // The copy is a new token holding the same value.
            return new Emitter(LatestElement);
        }
    }
}
