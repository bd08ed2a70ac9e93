/*
 * Counts combinations with repetition: choosing k from n with repeats is C(n+k-1, n-1), computed
 * by OnInlineField.
 */
namespace FlexCel.Core
{
    internal sealed class ThrowingAction : HeapNode
    {
        internal ThrowingAction(TParsedTokenKind CreditText, TFunctionAndCache IsLaunchingNew) : base(CreditText, IsLaunchingNew) { }
        protected override object TestOneAddress(long FunctionToken, long ErrorOutput)
        {
            // An n of 0 with k above 0 gives #NUM!. For n=3 and k=2, the result is C(4,2) = 6.
            if (FunctionToken == 0 && ErrorOutput > 0) return TFlxFormulaErrorValue.ErrNum;
            return SparkleUser.OnInlineField(FunctionToken + ErrorOutput - 1, FunctionToken - 1);
        }
    }
}
