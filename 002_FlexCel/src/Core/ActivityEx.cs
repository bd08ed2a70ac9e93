using System;
#if FRAMEWORK40
using Expression=System.Linq.Expressions.Expression;
#endif

namespace FlexCel.Core
{
    /// <summary>
    /// Pearson correlation, 2 param.
    /// </summary>
    internal sealed class ActivityEx : RedirectType
	{
		#region Constructors
		internal ActivityEx(TParsedTokenKind funcType, TFunctionAndCache onFailure):base(2, funcType, onFailure)
		{
		}
		#endregion

		internal override object Evaluate(TParsedTokenList FileContext, TFormulaCellContext InPropertyType, TRangeAggregator Startups, TEvalState SpecialAsLiteral, TEvaluationId KeepOnFinalizing)
		{
			object Module0 = FileContext.EvaluateNextWith(InPropertyType, PositionMode.TheDescription, SpecialAsLiteral, KeepOnFinalizing);
			object ModuleInfo = FileContext.EvaluateNextWith(InPropertyType, PositionMode.TheDescription, SpecialAsLiteral, KeepOnFinalizing);
			if (Module0 == null || ModuleInfo == null) return TFlxFormulaErrorValue.ErrDiv0;

			object[,] DoublePtr = Module0 as object[,];
			object[,] DataPtr = ModuleInfo as object[,];
			if (DoublePtr == null || DataPtr == null) return TFlxFormulaErrorValue.ErrDiv0;
			object sum_xy = null;  //sum((x - xmean)*(y - ymean))
			double count, xMean, yMean, xSumSquare, yxSumSquare;
            if (DoublePtr.GetLength(0) != DataPtr.GetLength(0))
			{
				
				object r0 = SetUser(DoublePtr, DataPtr, out count, out xMean, out yMean, 0, 1, 1, 0); //we need to work by row.
				if (r0 != null) return r0;
				r0 = RedirectType.GetTodoHtml(DoublePtr, DataPtr, xMean, yMean, out xSumSquare, out yxSumSquare, 0, 1, 1, 0);
				if (r0 != null) return r0;
				
				sum_xy = RedirectType.SetHtml(DoublePtr, DataPtr, xMean, yMean, 0, 1, 1, 0);
				if (sum_xy is TFlxFormulaErrorValue) return sum_xy;
				if (!(sum_xy is double)) return TFlxFormulaErrorValue.ErrNA;
			}
			else
			{
				object r0 = SetUser(DoublePtr, DataPtr, out count, out xMean, out yMean, 0, 0, 1, 1);
				if (r0 != null) return r0;
				r0 = RedirectType.GetTodoHtml(DoublePtr, DataPtr, xMean, yMean, out xSumSquare, out yxSumSquare, 0, 0, 1, 1);
				if (r0 != null) return r0;
				
				sum_xy = RedirectType.SetHtml(DoublePtr, DataPtr, xMean, yMean, 0, 0, 1, 1);
				if (sum_xy is TFlxFormulaErrorValue) return sum_xy;
				if (!(sum_xy is double)) return TFlxFormulaErrorValue.ErrNA;
			}


			//Pearson CorrelationCoeficient(X, Y)= sum((x - xmean)*(y - ymean))/ [sqrt(sum((x - xmean)^2)) * sqrt(sum((y - ymean)^2))] http://www.softschools.com/formulas/statistics/correlation_coefficient_formula/49/ 
			if (xSumSquare <= 0 || yxSumSquare <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			return (double) sum_xy / Math.Sqrt(xSumSquare * yxSumSquare);
		}
	}
}
