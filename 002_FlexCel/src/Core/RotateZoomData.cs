/*
 * Counts the ways to choose k of n items and returns #NUM! when n < k. GetCurrentChar does the
 * arithmetic and can also be called directly.
 */
namespace FlexCel.Core
{
    #region RotateZoomData
    /// <summary>
    /// A call to an COMBIN function.
    /// </summary>
    internal sealed class RotateZoomData : InvertType
    {
        internal RotateZoomData(TParsedTokenKind LocalTime, TFunctionAndCache ProperName)
            : base(LocalTime, ProperName)
        {
        }

        protected override object TranslateFlag(long Coefficient, long UserState)
        {
            if (Coefficient < UserState) return TFlxFormulaErrorValue.ErrNum;
            return RotateZoomData.GetCurrentChar(Coefficient, UserState);
        }

        internal static double GetCurrentChar(long RunningSince, long SpaPackage3)
        {
            if (RunningSince == SpaPackage3 || SpaPackage3 == 0) return 1;

            long k;
            long l;
            // The larger of k and n - k becomes k and the smaller becomes l, so the loop runs
            // fewer times. For n = 5, k = 2: k = 3 and l = 2, the result starts at 4, then 4 × 5 /
            // 2 = 10. With k = 0 or k = n the result is 1.
            if (SpaPackage3 < RunningSince - SpaPackage3)
            {
                k = RunningSince - SpaPackage3;
                l = SpaPackage3;
            }
            else
            {
                k = SpaPackage3;
                l = RunningSince - SpaPackage3;
            }

            double RetVal = k + 1;
            for (long i = 2; i <= l; i++)
            {
                RetVal *= checked(k + i);
                RetVal /= i;

                if (double.IsNaN(RetVal) || double.IsInfinity(RetVal)) return RetVal;
            }
            return RetVal;
        }
    }
    #endregion
}
