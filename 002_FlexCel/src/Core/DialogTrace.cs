/*
 * Counts ordered selections of k from n: the combinations from OnInlineField times k factorial
 * from TestIntValues.
 */
namespace FlexCel.Core
{
    internal sealed class DialogTrace : HeapNode
    {
        internal DialogTrace(TParsedTokenKind OpCounters, TFunctionAndCache AreaName) : base(OpCounters, AreaName) { }
        protected override object TestOneAddress(long OwnerType, long ModuleCompiled)
        {
            // A k above n gives #NUM!. For n=5 and k=2, the result is 10 * 2 = 20.
            if (OwnerType < ModuleCompiled) return TFlxFormulaErrorValue.ErrNum;
            return SparkleUser.OnInlineField(OwnerType, ModuleCompiled) * UrlPolicy.TestIntValues((int)ModuleCompiled);
        }
    }
}
