/*
 * PollDelay is pinned to -1 and the members after it count up from there, so EventTypeIndex is 0
 * and LastLineStart is 7.
 */
namespace FlexCel.Core
{
    internal enum MockPipelines : int
    {
        PollDelay = -1,
        EventTypeIndex,
        INTERFACE,
        PixClose,
        UserName,
        MemStreams,
        SnPdata,
        UseFullRange,
        LastLineStart
    }
}
