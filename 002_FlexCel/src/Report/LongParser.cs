/*
 * Four named integer constants numbered consecutively from zero to three.
 */
namespace FlexCel.Report
{
    internal enum LongParser
    {
        Authors = 0,
        Subsystems = 1,
        PrintDupVar = 2,
        EventA = 3,
    }
}
