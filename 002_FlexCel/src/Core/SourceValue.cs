/*
 * Takes no arguments and returns the constant pi, about 3.14159. The argument list and context are
 * not read.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class SourceValue : TFunctionToken
    {
        internal SourceValue(TParsedTokenKind Shortened, TFunctionAndCache BasisSet) : base(0, Shortened, BasisSet) { }
        internal override object Evaluate(TParsedTokenList ResolvedLinkTo, TFormulaCellContext IsFromFile, TRangeAggregator MyCookie, TEvalState FormValues, TEvaluationId ProcessName)
        {
            return Math.PI;
        }
    }
}
