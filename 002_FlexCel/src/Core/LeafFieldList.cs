/*
 * Declares three values from 0 to 2, and DateOfBirthRow, at 0, is the default value.
 */
namespace FlexCel.Core
{
    internal enum LeafFieldList
    {
        DateOfBirthRow = 0,
        StepRanges = 1,
        Overridable = 2
    }
}
