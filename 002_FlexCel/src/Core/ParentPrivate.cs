using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Natural logarithm; zero or negative input gives a number error.
    /// </summary>
    internal sealed class ParentPrivate : TUnaryNumberFunction
    {
        internal ParentPrivate(TParsedTokenKind SomeStrings, TFunctionAndCache ShowMinimized) : base(SomeStrings, ShowMinimized) { }
        protected override object MinusKey1(double OutputFile, bool Configurates)
        {
            if (OutputFile <= 0) return TFlxFormulaErrorValue.ErrNum;
            return Math.Log(OutputFile);
        }
    }
}
