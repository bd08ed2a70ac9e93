/*
 * Computes the logarithm of a number to a base given as an optional second argument. The base
 * defaults to 10.
 */
using System;

namespace FlexCel.Core
{
    internal class OAuthType : TFunctionToken
    {
        internal OAuthType(int ConcreteType, TParsedTokenKind CaretBrush, TFunctionAndCache SourceIds) : base(ConcreteType, CaretBrush, SourceIds) { }
        internal override object Evaluate(TParsedTokenList IsCompleted, TFormulaCellContext VersionString, TRangeAggregator JoinExpression, TEvalState SortDirection, TEvaluationId MasterKey)
        {
            double Base = 10; //LOG10

            // Arguments come off the list last-first, so with two arguments the base is read
            // before the number.
            if (FArgCount > 1)
            {
                object orObj = IsCompleted.EvaluateNext(VersionString, SortDirection, MasterKey);
                if (orObj is TFlxFormulaErrorValue) return orObj;
                // A base that can't be read as a number gives #VALUE!. An error value from either
                // argument passes through unchanged.
                if (!TParsedToken.Whitespace(orObj, out Base, VersionString.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            }

            object anObj = IsCompleted.EvaluateNext(VersionString, SortDirection, MasterKey);
            if (anObj is TFlxFormulaErrorValue) return anObj;
            double aNumber; if (!TParsedToken.Whitespace(anObj, out aNumber, VersionString.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // A number or base of zero or below gives a number error; base 1, whose log is 0, a division error.
            if (aNumber <= 0 || Base <= 0) return TFlxFormulaErrorValue.ErrNum;
            if (Base == 1) return TFlxFormulaErrorValue.ErrDiv0;

            // This uses change of base: log(8)/log(2) gives 3, up to floating-point rounding.
            return Math.Log(aNumber) / Math.Log(Base);
        }
    }
}
