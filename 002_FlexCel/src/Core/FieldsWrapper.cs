/*
 * Computes the binomial coefficient of n items taken k at a time, with n passed first. The other
 * two-argument functions here reuse ProcessDefault.
 */
namespace FlexCel.Core
{
    internal sealed class FieldsWrapper: BsonObject
    {
        internal FieldsWrapper(TParsedTokenKind ReadBufferFull, TFunctionAndCache Numeric): base(ReadBufferFull, Numeric)
        {
        }

        protected override object RedirectToCall(long RankCode, long NumberScanned)
        {
            // An n smaller than k gives #NUM!.
            return (RankCode < NumberScanned) ? TFlxFormulaErrorValue.ErrNum : ProcessDefault(RankCode, NumberScanned);
        }

        internal static double ProcessDefault(long CanExecute, long SomeProp)
        {
            if (CanExecute == SomeProp || SomeProp == 0) return 1d;

            long max;
            long min;
            // The loop runs over the smaller of k and n-k to keep the steps few; n=5, k=2 gives
            // max 3 and min 2.
            if (SomeProp < (CanExecute - SomeProp))
            {
                max = (CanExecute - SomeProp);
                min = SomeProp;
            }
            else
            {
                max = SomeProp;
                min = (CanExecute - SomeProp);
            }

            var Result = max + 1d;

            for (long I = 2; I <= min; I++)
            {
                // Each step multiplies by (max+I) before dividing by I, so the running value stays
                // a whole coefficient: 4, then 4*5/2 = 10.
                Result = Result * (max + I) / I;

                // Stops at once when the value overflows to infinity or turns NaN.
                if (double.IsNaN(Result) || double.IsInfinity(Result)) return Result;
            }
            return Result;
        }
    }
}
