/*
 * Declares BufferPage, five sequential codes numbered 0 to 4.
 */
namespace FlexCel.Report
{
    internal enum BufferPage
    {
        Defined = 0x0,
        INTERR = 0x1,
        OrigSeq = 0x2,
        FAccurate = 0x3,
        TempDir = 0x4
    }
}
