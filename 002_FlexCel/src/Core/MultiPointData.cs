/*
 * Standardises a value as (values[2] − values[1]) / values[0], where values[0] must be positive;
 * {2, 10, 14} gives (14 − 10) / 2 = 2.
 */
namespace FlexCel.Core
{
    internal sealed class MultiPointData : PersonalInfo
    {
        internal MultiPointData(TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(3, funcDef, tokenClass)
        {
        }

        protected override object BinaryFold(double[] values, bool isArray)
        {
            double stdDev = values[0];
            if (stdDev <= 0D){return TFlxFormulaErrorValue.ErrNum;}
            double mean = values[1];
            return (values[2] - mean) / stdDev;
        }
    }
}
