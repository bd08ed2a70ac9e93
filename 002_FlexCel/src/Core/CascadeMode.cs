#if FRAMEWORK40
using Expression=System.Linq.Expressions.Expression;
#endif

namespace FlexCel.Core
{
    /// <summary>
    /// STANDARDIZE.
    /// </summary>
    internal sealed class CascadeMode : Interactivity
    {
        #region Constructors
        internal CascadeMode(TParsedTokenKind funcType, TFunctionAndCache onFailure):base(3, funcType, onFailure)
		{
		}
		#endregion
	    
	    protected override object CheckAddPage(double[] paramValues, bool wrapOnEdges)
		{
			double n = paramValues[0];
			if (n <= 0) return TFlxFormulaErrorValue.ErrNum;
			double mean1 = paramValues[1];
			return (paramValues[2] - mean1)/n;
		}
   	}
}
