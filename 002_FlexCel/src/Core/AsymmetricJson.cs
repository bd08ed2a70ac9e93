using System;
#if FRAMEWORK40
using Expression=System.Linq.Expressions.Expression;
#endif

namespace FlexCel.Core
{
    /// <summary>
    /// Lognorm.Inv.
    /// </summary>
    internal sealed class AsymmetricJson : AnnualCalendar
    {
        #region Constructors
        internal AsymmetricJson(TParsedTokenKind funcType, TFunctionAndCache onFailure):base(3, funcType, onFailure)
		{
		}
		#endregion
        
        internal override object Evaluate(TParsedTokenList ImageId, TFormulaCellContext CurrentMask, TRangeAggregator PreviousData, TEvalState FreeQueueHint, TEvaluationId SortParameter)
        {
			double x;
			object r = ImageId.EvaluateNext(CurrentMask, FreeQueueHint, SortParameter);
			if (r is TFlxFormulaErrorValue) return r;
			if (!TParsedToken.Whitespace(r, out x, CurrentMask.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (x <= 0) return TFlxFormulaErrorValue.ErrNum;

            double mean;
            object r1 = ImageId.EvaluateNext(CurrentMask, FreeQueueHint, SortParameter);
            if (r1 is TFlxFormulaErrorValue) return r1;
            if (!TParsedToken.Whitespace(r1, out mean, CurrentMask.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            
            double p;
            object r2 = ImageId.EvaluateNext(CurrentMask, FreeQueueHint, SortParameter);
            if (r2 is TFlxFormulaErrorValue) return r2;
            if (!TParsedToken.Whitespace(r2, out p, CurrentMask.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if ((p <= 0)||(p >= 1)) return TFlxFormulaErrorValue.ErrNum;

            double function = AnnualCalendar.Contact(p);
            return Math.Exp(mean + x * function);
        }
	}
}
