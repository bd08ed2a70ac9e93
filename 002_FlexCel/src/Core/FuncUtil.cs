using System;
#if FRAMEWORK40
using Expression=System.Linq.Expressions.Expression;
#endif

namespace FlexCel.Core
{
    /// <summary>
    /// RRI.
    /// </summary>
    internal sealed class FuncUtil : Interactivity
    {
        #region Constructors
        internal FuncUtil(TParsedTokenKind funcType, TFunctionAndCache onFailure):base(3, funcType, onFailure)
		{
		}
		#endregion
	    
	    protected override object CheckAddPage(double[] argValues, bool blanksAs0)
		{
			double n = argValues[2];
			double sx = argValues[1];
			double sy = argValues[0];

			if (n == 0) return TFlxFormulaErrorValue.ErrNum;
			if (sx == 0 && sy == 0) return 0;
			if (sx == 0) return TFlxFormulaErrorValue.ErrNum;
			double result = Math.Pow(sy/sx, 1/n) - 1;
			if (double.IsNaN(result)) return TFlxFormulaErrorValue.ErrNum;
			return result;
		}
   	}
}
