/*
 * Declares DocumentScript, three sequential codes numbered 0, 1 and 2.
 */
namespace FlexCel.Report
{
    internal enum DocumentScript
    {
        Waiting = 0x0,
        MultiFactor = 0x1,
        Immortal = 0x2
    }
}
