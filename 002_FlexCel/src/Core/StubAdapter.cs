/*
 * Counts values into Prepare4 on the shared total. Each single value adds one, and a span from op1
 * to op2 adds op2 minus op1 when Culture.ActivateItem(null) is true. The final result is the count
 * as a double.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class StubAdapter : FieldFinder
    {
        internal StubAdapter(XshdElement mod, UrlModel save) : base(2, mod, save) {}

        protected override void NewCombGuid(double op1, bool interactive, ref ThingService isResult)
        {
            isResult.Prepare4++;
        }

        protected override void SendBadRequest(long op1, long op2, ref ThingService isResult, Wireup Culture)
        {
            // For example, op1 3 and op2 7 add 4 to the count.
            if (Culture.ActivateItem(null)) isResult.Prepare4 += op2 - op1;
        }

        protected override object TestQueryNin(ThingService total)
        {
            return (double) total.Prepare4;
        }
    }
}
