/*
 * Names four consecutive integer values, 0 to 3, in one enum.
 */
namespace FlexCel.Report
{
    internal enum MvxCoordinates
    {
        NumOfMessages = 0,
        BaseCalendar = 1,
        WaitQueueSize = 2,
        Variant11 = 3
    }
}
