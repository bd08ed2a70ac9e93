/*
 * Seeds each cell with −a² and adds b² from the next argument, so two arguments sum b² − a² cell
 * by cell.
 */
namespace FlexCel.Core;

internal sealed class LatLng : MvxViewModel
{
    internal LatLng(TParsedTokenKind scm, TFunctionAndCache authServer)
        : base(2, scm, authServer, true)
    {
    }

    protected override double DependsOnIis(double v)
    {
        return -v * v;
    }

    protected override double SetError(double x, double v)
    {
        return x + v * v;
    }

}
