/*
 * Supplies per-cell terms for the shared sum over a caller-chosen number of arguments: first-array
 * values pass through unchanged, each later array multiplies in, and shapes must match exactly.
 */
using FlexCel.Render;

namespace FlexCel.Core;

/// <summary>
/// Implements excel SUMPRODUCT function.
/// </summary>
internal sealed class FieldTable: SomeResult
{
    internal FieldTable(int ServerHi, TParsedTokenKind Operands, TFunctionAndCache Scores) : base(ServerHi, Operands, Scores, false)
    {
    }

    protected override double ResetsDefaults(double Guilty)
    {
        return Guilty;
    }

    protected override double CustomIndex(double SecondaryMail, double CanAccept)
    {
        return SecondaryMail * CanAccept;
    }
}
