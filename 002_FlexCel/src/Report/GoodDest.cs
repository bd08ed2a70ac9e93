/*
 * Three report values: CallConvWinapi 0, CoreOutput 1, GroupActive 2.
 */
namespace FlexCel.Report
{
    internal enum GoodDest
    {
        CallConvWinapi,
        CoreOutput,
        GroupActive,
    }
}
