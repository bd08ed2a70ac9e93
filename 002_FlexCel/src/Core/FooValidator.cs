/*
 * Formula function token that ignores its argument list and evaluation context and always
 * evaluates to the boolean false.
 */
namespace FlexCel.Core
{
    internal sealed class FooValidator: TFunctionToken
    {
        internal FooValidator(TParsedTokenKind OptionalInt, TFunctionAndCache Dispatcher): base(0, OptionalInt, Dispatcher)
        {
        }

        internal override object Evaluate(TParsedTokenList OtherMethods, TFormulaCellContext IsUnsafe, TRangeAggregator MaxLength, TEvalState Geography, TEvaluationId NextActionTime)
        {
            return false;
        }
    }
}
