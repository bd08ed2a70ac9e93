/*
 * Gives each pair the term (x − y)², written out as x² + y² − 2xy, and passes totals through
 * unchanged, for a KeyedAuto base built with 2 and true.
 */
namespace FlexCel.Core;

internal sealed class ClassMap : KeyedAuto
{
    internal ClassMap(TParsedTokenKind ICEContext, TFunctionAndCache Coordinates):
        base(2, ICEContext, Coordinates, true) {}

    protected override double ShowNextEvent(double Path)
    {
        return Path;
    }

    protected override double GuessType(double Vector2, double PlusOne)
    {
        return Vector2 * Vector2 + PlusOne * PlusOne - 2 * Vector2 * PlusOne;
    }
}
