using System;
#if FRAMEWORK40
using System.Linq;
using Expression=System.Linq.Expressions.Expression;
#endif

namespace FlexCel.Core
{
	internal abstract class IconLoader: TFunctionToken
	{
		protected IconLoader(int Region1, TParsedTokenKind NamedbitKind, TFunctionAndCache ProjectResult): base(Region1, NamedbitKind, ProjectResult)
		{
		}

        protected object CombineFilters(TParsedTokenList BindTo, TFormulaCellContext AttributeByToFind, TEvalState othSeq,
            TEvaluationId previous, bool CanConvertFrom, out double locateExpr, out double BrowserHandler, out double Types, out double FlashCapable)
        {
            locateExpr = 0;
            BrowserHandler = 0;
            Types = 0;
            FlashCapable = 0;

            if (base.FArgCount >= 4)
            {
                object r = BindTo.EvaluateNext(AttributeByToFind, othSeq, previous);
                if (r is TFlxFormulaErrorValue) return r;
                if (!TParsedToken.Whitespace(r, out locateExpr, AttributeByToFind.Dates1904))
                    return TFlxFormulaErrorValue.ErrValue;
                if (CanConvertFrom && locateExpr <= 0)
                    return TFlxFormulaErrorValue.ErrNum;
            }

            object r1 = BindTo.EvaluateNext(AttributeByToFind, othSeq, previous);
            if (r1 is TFlxFormulaErrorValue) return r1;
            if (!TParsedToken.Whitespace(r1, out BrowserHandler, AttributeByToFind.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            if (CanConvertFrom && BrowserHandler < 0)
                return TFlxFormulaErrorValue.ErrNum;

            object r2 = BindTo.EvaluateNext(AttributeByToFind, othSeq, previous);
            if (r2 is TFlxFormulaErrorValue) return r2;
            if (!TParsedToken.Whitespace(r2, out Types, AttributeByToFind.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            if (CanConvertFrom && Types < 0)
                return TFlxFormulaErrorValue.ErrNum;

            object r3 = BindTo.EvaluateNext(AttributeByToFind, othSeq, previous);
            if (r3 is TFlxFormulaErrorValue) return r3;
            if (!TParsedToken.Whitespace(r3, out FlashCapable, AttributeByToFind.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            return null;
        }
    }

    internal sealed class ThreeSettings : IconLoader
    {
        #region Constructor
        internal ThreeSettings(int operators, TParsedTokenKind funcType, TFunctionAndCache onFailure)
            : base(operators, funcType, onFailure)
        {
        }
        #endregion

        internal override object Evaluate(TParsedTokenList MouseOut, TFormulaCellContext ExtraValue, TRangeAggregator Pools, TEvalState RightSideInteractions, TEvaluationId MappedType)
        {
            double mode = 2d;
            if (base.FArgCount > 4)
            {
                object r1 = MouseOut.EvaluateNext(ExtraValue, RightSideInteractions, MappedType);
                if (r1 is TFlxFormulaErrorValue) return r1;
                if (!TParsedToken.Whitespace(r1, out mode, ExtraValue.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                if (mode <= 0.0) return TFlxFormulaErrorValue.ErrNum;
            }

            double ratio, actualCount,matchAll,DF;
            object cached_bit = CombineFilters(MouseOut, ExtraValue, RightSideInteractions, MappedType, true, out ratio, out actualCount, out matchAll, out DF);
            if (cached_bit != null) return cached_bit;
            if (DF < 0) return TFlxFormulaErrorValue.ErrNum;
            if (ratio > actualCount) return TFlxFormulaErrorValue.ErrNum;
            if (DF == 0) return 0;

            return TestOneE(DF, matchAll, actualCount, ratio, mode);
        }

        private static object TestOneE(double DF, double actualRangeValue, double actual_Ceils, double cols, double DF_Supplied)
        {
            if (actual_Ceils < 2)
                return (DF - actualRangeValue);
            else
                if (actual_Ceils == 2 && cols > 1) return 0;
                else
                    if (actual_Ceils == 2)
                        return (DF - actualRangeValue);
                    else
                        if (cols <= 1) return Math.Min(DF * DF_Supplied / actual_Ceils, DF - actualRangeValue);

            double q = (actual_Ceils - DF_Supplied) / actual_Ceils;
            double term1 = DF_Supplied * DF / actual_Ceils * Math.Pow(q, cols - 1);
            double diff = -DF * Math.Pow(q, cols) + actualRangeValue;
            if (diff > 0)
                term1 -= diff;
            return (term1 >= 0) ? (object)term1 : 0;
        }
    }
}
