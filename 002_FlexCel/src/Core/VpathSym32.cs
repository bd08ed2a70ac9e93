/*
 * Seeds each cell with a, then x² + v² − 2xv turns it into (x − v)², so two arguments sum squared
 * differences cell by cell.
 */
namespace FlexCel.Core;

internal sealed class VpathSym32 : MvxViewModel
{
    internal VpathSym32(TParsedTokenKind scm, TFunctionAndCache authServer)
        : base(2, scm, authServer, true)
    {
    }

    protected override double DependsOnIis(double v)
    {
        return v;
    }

    protected override double SetError(double x, double v)
    {
        return x * x + v * v - 2 * x * v;
    }
}
