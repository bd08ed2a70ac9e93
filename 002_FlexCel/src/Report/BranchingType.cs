/*
 * Three report branching values, numbered 0, 1 and 2 in order.
 */
namespace FlexCel.Report
{
    internal enum BranchingType
    {
        ReduceFunc,
        TextboxResult,
        MaxChars,
    }
}
