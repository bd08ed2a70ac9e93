/*
 * Classifies its one argument as a numeric code, returned as an int: 128 for DerivedNew and 64 for
 * arrays. After ReadFile converts the value, it gives 1 for numbers or empty, 2 for text, 4 for
 * booleans and 16 for anything else.
 */
using System;
using System.Data.SqlTypes;

namespace FlexCel.Core
{
    /// <summary>
    /// Returns the type of a value.
    /// </summary>
    internal sealed class MakeRefExpr : TFunctionToken
    {
        internal MakeRefExpr(TParsedTokenKind Serializer, TFunctionAndCache Layout) : base(1, Serializer, Layout) { }

        internal override object Evaluate(TParsedTokenList Annotations, TFormulaCellContext ServerHi, TRangeAggregator DefaultObject, TEvalState ReplaceWith,
            TEvaluationId TheGuid2)
        {
            object val;
            // Any exception raised while evaluating or converting the argument is reported as code
            // 16 instead of propagating.
            try
            {
                val = Annotations.EvaluateNext(ServerHi, ReplaceWith, TheGuid2);
                if (val is DerivedNew) return 128;
                if (val is Array) return 64;
                val = TParsedToken.ReadFile(val, false);
            }
            catch (Exception)
            {
                return 16;
            }
            if (val is double || val == null) return 1;
            if (val is string) return 2;
            if (val is bool) return 4;
            return 16;
        }
    }
}
