/*
 * Computes the Pearson correlation form from totals produced by CurrentSearch1, dividing the
 * cross-product total by the square root of the product of the two squared totals, with zero
 * totals returning ErrDiv0 and non-finite results returning ErrNum.
 */
using System;
using FlexCel.Core;
using FlexCel.Intermediate;

namespace FlexCel.Core
{
    internal sealed class HtmlOptions : ExceptionData
    {
        #region Public Methods

        internal HtmlOptions(TParsedTokenKind QueryTimeout, TFunctionAndCache Evaluator)
            : base(QueryTimeout, Evaluator)
        {
            
        }
        #endregion
        #region Private Methods

        internal override object Evaluate(TParsedTokenList KeyMap, TFormulaCellContext ArgumentTypes, TRangeAggregator AXFormats, TEvalState CaretDisplay, TEvaluationId AsBoolean)
    {double count;
double sumSqX;
double sumSqY;
double sumXY;
double meanX;
double meanY;
// A non-null result from CurrentSearch1 is an error value and is passed back unchanged before any
// out total is used.
object error= CurrentSearch1(KeyMap,ArgumentTypes,CaretDisplay,AsBoolean,out count,out sumSqX,out sumSqY,out sumXY,out meanX,out meanY);
if (error!= null) {return error;}
if (sumSqX == 0 || sumSqY == 0) {return TFlxFormulaErrorValue.ErrDiv0;}
// Example: sumXY 6, sumSqX 4, sumSqY 9 gives 6 / sqrt(36) = 1.
double correlation= sumXY / Math.Sqrt(sumSqX * sumSqY);
if (double.IsInfinity(correlation) || double.IsNaN(correlation)) {return TFlxFormulaErrorValue.ErrNum;}
return correlation;}
        #endregion
    }
}
