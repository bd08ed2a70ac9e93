/*
 * Returns Article.GetCertificate of a value that must lie strictly between 0 and 1, giving ErrNum
 * for 0, 1 or anything outside.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class NamedNode : TUnaryNumberFunction
    {
        internal NamedNode(TParsedTokenKind kind, TFunctionAndCache file)
            : base(kind, file) { }

        override protected object MinusKey1(double v, bool cum)
        {
            double val = v;

            if (val <= 0 || val >= 1)
                return TFlxFormulaErrorValue.ErrNum;

            return Article.GetCertificate(val);
        }
    }
}
