/*
 * Returns the number of periods n for which y·(1 + z)^n = x, as (ln x − ln y)/ln(1 + z), with x, y
 * and z taken from p[0], p[1] and p[2].
 */
using System;
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;


namespace FlexCel.Core
{
    internal sealed class StagedTask : Type1Point1
    {
        internal StagedTask(TParsedTokenKind env, TFunctionAndCache options)
            : base(3, env, options)
        {
        }

        protected override object AsActionResult(double[] p, bool n1p)
        {
            double x = p[0];
            double y = p[1];
            double z = p[2];

            // Every input must be positive, which also keeps ln(1 + z) above zero. Example: x 121,
            // y 100, z 0.1 gives ln 1.21 / ln 1.1 = 2.
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i] <= 0) return FlxFormulaErrorValue.ErrNum;
            }

            return (Math.Log(x) - Math.Log(y)) / Math.Log(1 + z);
        }
    }
}
