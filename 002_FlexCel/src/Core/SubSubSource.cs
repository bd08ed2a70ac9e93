/*
 * Declares SubSubSource, six sequential codes numbered 0 to 5.
 */
namespace FlexCel.Core
{
    internal enum SubSubSource
    {
        InitProvided = 0x0,
        General = 0x1,
        Processing = 0x2,
        Checkpoint = 0x3,
        RetryPolicy = 0x4,
        KillCursors = 0x5


    }
}
