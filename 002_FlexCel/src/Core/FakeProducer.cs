/*
 * Raises e to its one number, so 0 gives 1 and 1 gives about 2.718. Large inputs give infinity.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class FakeProducer : TUnaryNumberFunction
    {
        internal FakeProducer(TParsedTokenKind IsIndexer, TFunctionAndCache KILOMETERS) : base(IsIndexer, KILOMETERS) { }
        protected override object MinusKey1(double Resize, bool SelectColumns)
        {
            return Math.Exp(Resize);
        }
    }
}
