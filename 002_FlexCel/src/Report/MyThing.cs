/*
 * Declares MyThing, four sequential codes numbered 0 to 3.
 */
namespace FlexCel.Report
{
    internal enum MyThing
    {
        Basename = 0x0,
        ReadyHandler = 0x1,
        InnerList = 0x2,
        LogPath = 0x3
    }
}
