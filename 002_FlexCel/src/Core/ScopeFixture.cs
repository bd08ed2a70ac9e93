/*
 * A ShadeFunction whose operation is the bitwise XOR of its two long operands, e.g. 12 ^ 10 = 6;
 * the constructor passes the base fixed bounds for both operands.
 */
namespace FlexCel.Core
{
    internal class ScopeFixture : ShadeFunction
    {

        internal ScopeFixture(TParsedTokenKind Reverse, TFunctionAndCache SomeProperty)
            : base(Reverse, SomeProperty, 0, 281474976710655L, 0, 281474976710655L, false, false)
        {

        }

        protected override object GetToolbar(long LogOnMode, long ModuleCompiled)
        {
            return LogOnMode ^ ModuleCompiled;
        }
    }
}
