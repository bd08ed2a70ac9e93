/*
 * Five report cases numbered 0 to 4; RunnerRaw is the default.
 */
namespace FlexCel.Report
{
    internal enum StartBuilder
    {
        RunnerRaw = 0,
        HttpListener = 1,
        Visibility = 2,
        JustADouble = 3,
        LengthRequired = 4
    }
}
