/*
 * Sums elementwise products: the first argument's values seed the grid, each later argument
 * multiplies in, and shapes must match exactly.
 */
namespace FlexCel.Core;

internal sealed class FakePolicy4 : MvxViewModel
{
    internal FakePolicy4(int readOnly, TParsedTokenKind scm, TFunctionAndCache authServer)
        : base(readOnly, scm, authServer, false)
    {
    }

    protected override double DependsOnIis(double v)
    {
        return v;
    }

    protected override double SetError(double x, double v)
    {
        return x * v;
    }

}
