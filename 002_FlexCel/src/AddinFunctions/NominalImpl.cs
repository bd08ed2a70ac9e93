/*
 * Implements NOMINAL, turning an effective annual rate and a count of compounding periods into the
 * nominal rate ((1+rate)^(1/periods)-1)*periods.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    public class NominalImpl: TUserDefinedFunction
    {
	    public NominalImpl() : base("NOMINAL") {}
	
	    public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
	    {
            TFlxFormulaErrorValue v;
            if (!CheckParameters(parameters, 2, out v)) return v;
            double effectRate; double periods;
            if (!TryGetDouble(arguments.Xls, parameters[0], out effectRate, out v)) return v;
            if (!TryGetDouble(arguments.Xls, parameters[1], out periods, out v)) return v;
            // Flooring happens before the range check, so 4.9 periods counts as 4 and 0.5 becomes
            // 0 and yields #NUM!.
            periods = Math.Floor(periods);
            if (effectRate <= 0) return TFlxFormulaErrorValue.ErrNum;
            if (periods < 1) return TFlxFormulaErrorValue.ErrNum;

            // Example: rate 0.1 and 2 periods give sqrt(1.1)-1 ≈ 0.04881, times 2 ≈ 0.09762.
            return (Math.Pow(1 + effectRate, 1 / periods) - 1) * periods;
	    }
    }
}
