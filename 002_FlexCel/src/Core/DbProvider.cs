using System;
namespace FlexCel.Core
{
	/// <summary>
	/// This is a instance for the Atan2 function
	/// </summary>
    internal sealed class DbProvider : AdoAdapter
    {
        internal DbProvider(TParsedTokenKind args, TFunctionAndCache function): base(2, args, function)
        {	
        }

        protected override object  IntSize(double[] vals, bool fast)
        {
            // Both coordinates zero has no defined angle, so it gives #DIV/0! instead of the 0
            // that Math.Atan2 returns.
            if (vals[0] == 0 && vals[1] == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return Math.Atan2(vals[0], vals[1]);
        }
    }
}
