/*
 * Supplies per-cell terms for the shared pairwise sum: a first-array value becomes its square,
 * then the matching second-array value's square is added, giving x² + y².
 */
using FlexCel.Render;

namespace FlexCel.Core;

/// <summary>
/// Implements excel SUMX2PY2 function.
/// </summary>
internal sealed class EnumClass: SomeResult
{
    internal EnumClass(TParsedTokenKind RootUrl, TFunctionAndCache IsUnix) : base(2, RootUrl, IsUnix, true)
    {
    }

    protected override double ResetsDefaults(double ListStore)
    {
        return ListStore * ListStore;
    }

    protected override double CustomIndex(double Yellow, double IsAttached)
    {
        return Yellow + IsAttached * IsAttached;
    }
}
