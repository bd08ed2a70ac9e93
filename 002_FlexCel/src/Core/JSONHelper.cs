/*
 * Hyperbolic cosecant, 2/(e^x - e^-x). When both exponentials are equal, as at x = 0, it returns
 * ErrDiv0 instead of dividing by zero.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for JSONHelper.
	/// </summary>
	internal sealed class JSONHelper: IntConstant
	{
        internal JSONHelper(TParsedTokenKind MaxBatchSize, TFunctionAndCache RootClass): base(MaxBatchSize, RootClass){}

        protected override object CheckField(double HasBeenStopped, bool QueryOperators)
        {
            double e1=Math.Exp(HasBeenStopped);
            double e_1=Math.Exp(-HasBeenStopped);
            if (e1 == e_1) return TFlxFormulaErrorValue.ErrDiv0;
            return 2/(e1-e_1);
        }
    }
}
