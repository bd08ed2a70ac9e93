/*
 * Returns (arr[2] - arr[1]) / arr[0] when arr[0] is positive and ErrNum otherwise; {2, 10, 16}
 * gives 3.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class QueryOperator : EffectsActions
    {
        internal QueryOperator(TParsedTokenKind kind, TFunctionAndCache file)
            : base(3, kind, file) { }

        override protected object SanityTest(double[] arr, bool isDB)
        {
            double theta = arr[0];

            if (theta <= 0)
                return TFlxFormulaErrorValue.ErrNum;

            double m_i = arr[1];
            double M_i = arr[2];

            return (M_i - m_i) / theta;
        }
    }
}
