using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Rounds a number to a multiple of a step. ParseNew takes the step from the first argument and
    /// the number from the second, then calls CreateBehavior. Other classes call CreateBehavior
    /// directly with their own flag.
    /// </summary>
    internal sealed class TBaseClass: LambdaMethod
    {
        internal TBaseClass(TParsedTokenKind IsDebuggable, TFunctionAndCache GetIsSpecified): base(2, IsDebuggable, GetIsSpecified)
        {
        }

        protected override object ParseNew(double[] AfterMap, bool DataSubtypeId)
        {
            double SearchPattern = AfterMap[0];
            double StreetNumber = AfterMap[1];
            // A positive number with a negative step gives #NUM!. A zero step returns 0 before
            // CreateBehavior would divide by it.
            if (StreetNumber > 0 && SearchPattern < 0) return TFlxFormulaErrorValue.ErrNum;
            if (SearchPattern == 0) return 0;

            // A step of zero or below forces rounding away from zero. With step -0.5 and number
            // -2.3, floor(2.3 / -0.5) = -5 gives 2.5, which the sign turns into -2.5.
            return CreateBehavior(SearchPattern, StreetNumber, SearchPattern <= 0);
        }

        public static double CreateBehavior(double SearchPattern, double StreetNumber, bool ProfileFields)
        {
            // When f is true, the magnitude moves away from zero; otherwise it moves toward zero.
            // A positive number always sets f.
            bool f = ProfileFields || StreetNumber > 0;
            double d = Math.Abs(SearchPattern);

            // Values inside this range are computed in decimal, which holds quotients such as 0.3
            // / 0.1 exactly and stays within decimal's limits. Zero, near-zero and huge values use
            // double instead.
            if (StreetNumber > -1e20 && StreetNumber < 1e20)
            {
                if (StreetNumber < -1e-20 || StreetNumber > 1e-20)
                {
                    decimal dec = Convert.ToDecimal(StreetNumber);
                    decimal ddec = Convert.ToDecimal(d);
                    return Convert.ToDouble((f?
                        Math.Floor(Math.Abs(dec) / -ddec):
                        Math.Ceiling(Math.Abs(dec) / -ddec)) * -ddec * Math.Sign(dec));
                }
            }
            return (f?
                Math.Floor(Math.Abs(StreetNumber) / -d) :
                Math.Ceiling(Math.Abs(StreetNumber) / -d)) * -d * Math.Sign(StreetNumber);
        }
    }
}
