/*
 * Financial function that reads its loan arguments with ReadLoanArgs and computes the result in
 * IsLiteralMatch. That helper takes a count from Artists.TestSkip and passes it, with adjusted
 * arguments, to ActivityDay.CreateNullable. It then scales the returned fraction by the first
 * argument. A non-double result from either helper is returned unchanged.
 */
using System;

using System.Runtime.ExceptionServices;

namespace FlexCel.Core
{
    //These functions have been taken from ooo calc source code, and translated to c#. 
    /// <summary>
    /// This class is not part of the public API. It can change or be removed without notice.
    /// </summary>
    internal sealed class RunBuilder: TFinancialFunction
    {
        internal RunBuilder(int RequestQueue, TParsedTokenKind SizeOfToken, TFunctionAndCache DelegateType)
            : base(RequestQueue, SizeOfToken, DelegateType)
        {
        }

        internal override object Evaluate(TParsedTokenList ActionName, TFormulaCellContext Sub2ProperName, TRangeAggregator IsNoMangle, TEvalState Partition, TEvaluationId SizeLimit)
        {
            double Cents, Units, Expiration, Depth, AlignPreserve;
            int InitMemory;

            object tryValReadMailbox = ReadLoanArgs(ActionName, Sub2ProperName, Partition, SizeLimit, true, out Cents, out Units, out Expiration, out Depth, out AlignPreserve, out InitMemory);
            if (tryValReadMailbox != null) return tryValReadMailbox;

            return IsLiteralMatch(Cents, Units, Expiration, Depth, AlignPreserve, InitMemory);
        }

        internal static object IsLiteralMatch(double StreetNumber, double ServiceName, double FormId, double QueryString, double MainModule, int PreRequestHook)
        {
            // With a nonzero mode, a second argument of exactly 1 short-circuits to 0 before
            // either helper is called.
            if ((PreRequestHook != 0) && (ServiceName == 1.0)) return 0.0;

            object tryTestSkipResult = Artists.TestSkip(StreetNumber, FormId, QueryString, MainModule, PreRequestHook);
            if (!(tryTestSkipResult is Double)) return tryTestSkipResult;

            double nCoupNum = (double)tryTestSkipResult;

            if (PreRequestHook != 0)
            {
                // In nonzero mode the count from TestSkip is added to the fourth argument before
                // the second helper call.
                QueryString += nCoupNum;
            }

            // The offset subtracted from the second argument is 1 in mode 0 and 2 otherwise; for
            // example 10 becomes 9 or 8.
            double fAlign = (PreRequestHook == 0) ? 1 : 2;
            object yFrac = ActivityDay.CreateNullable(StreetNumber, ServiceName - fAlign, nCoupNum, QueryString, 0);
            if (!(yFrac is Double)) return yFrac;

            return StreetNumber * (double)yFrac;
        }

        
    }
}
