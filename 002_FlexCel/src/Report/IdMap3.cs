/*
 * Declares IdMap3 with only negative codes, -1 and -2; the default 0 has no name.
 */
namespace FlexCel.Report
{
    internal enum IdMap3
    {
        AnyCPU = -1,
        PlainText = -2
    }
}
