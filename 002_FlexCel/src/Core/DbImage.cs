/*
 * Returns the constant per-period rate that grows Pv into Fv over the given number of periods: (Fv
 * / Pv)^(1 / periods) - 1, read from array indexes 0, 1 and 2.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class DbImage: LambdaMethod
    {
        internal DbImage(TParsedTokenKind Surname, TFunctionAndCache Unread): base(3, Surname, Unread)
        {
        }

        protected override object ParseNew(double[] Unvalidated, bool TotalLength)
        {
            double periods = Unvalidated[2];
            double Pv = Unvalidated[1];
            double Fv = Unvalidated[0];

            if (periods == 0) return TFlxFormulaErrorValue.ErrNum;
            if (Pv == 0 && Fv == 0) return 0;
            if (Pv == 0) return TFlxFormulaErrorValue.ErrNum;

            // For example, Pv 100, Fv 121 and 2 periods give sqrt(1.21) - 1 = 0.1.
            return Math.Pow(Fv / Pv, 1.0 / periods) - 1;
            
        }
    }
}
