/*
 * Reads three arguments in turn: a whole-number size of at least 1, a positive spread, and a level
 * strictly between 0 and 1. It returns −Article.GetCertificate(alpha / 2) · stdDev / √size. Each
 * argument is checked as soon as it is read, so the first bad one returns its error and the rest
 * are not evaluated.
 */
using System;
using System.Drawing.Drawing2D;

namespace FlexCel.Core
{
    internal sealed class CorMethodAttr : Article
    {		
        internal CorMethodAttr(TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(3, funcDef, tokenClass)
        {
        }


        internal override object Evaluate(TParsedTokenList fmla, TFormulaCellContext fmlaCtx, TRangeAggregator token, TEvalState calcState, TEvaluationId calcStack)
        {
            int size;
            object sizeValue = fmla.EvaluateNext(fmlaCtx, calcState, calcStack);
            if (sizeValue is TFlxFormulaErrorValue) return sizeValue;

            TFlxFormulaErrorValue sizeError;				
            // SpecTestSub converts the value to an int and supplies the error to return when the
            // conversion fails.
            if (!TParsedToken.SpecTestSub(sizeValue , out size, out sizeError)) return sizeError;
            if (size < 1){return TFlxFormulaErrorValue.ErrNum;}

            double stdDev;
            object stdDevValue = fmla.EvaluateNext(fmlaCtx, calcState, calcStack);
            if (stdDevValue is TFlxFormulaErrorValue) return stdDevValue;	

            if (!TParsedToken.TryHandleChar(stdDevValue, out stdDev, fmlaCtx.Dates1904)) {return TFlxFormulaErrorValue.ErrValue;}
            if (stdDev <= 0D){return TFlxFormulaErrorValue.ErrNum;}

            double alpha;
            object alphaValue = fmla.EvaluateNext(fmlaCtx, calcState, calcStack);
            if (alphaValue is TFlxFormulaErrorValue) return alphaValue;	


            if (!TParsedToken.TryHandleChar(alphaValue, out alpha, fmlaCtx.Dates1904)) {return TFlxFormulaErrorValue.ErrValue;}
            if (alpha <= 0D || alpha >= 1D) {return TFlxFormulaErrorValue.ErrNum;}

            // For example, if GetCertificate returns −2 for alpha / 2, then stdDev 3 and size 9
            // give 2 · 3 / 3 = 2.
            return -Article.GetCertificate(alpha / 2D) * stdDev / System.Math.Sqrt(size);		
        }
    }
}
