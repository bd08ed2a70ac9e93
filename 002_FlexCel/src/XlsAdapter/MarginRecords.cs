/*
 * Left and right margin savers pass the margin to BotController.GetMatches, differing only in the
 * JobStoreTX value given first.
 */
namespace FlexCel.XlsAdapter
{
    internal class LeftMarginRecord : BotController
    {
        internal static void SaveValue(FileActions writer, double margin)
        {
            BotController.GetMatches(JobStoreTX.RootScope, writer, margin);
        }
    }

    internal class RightMarginRecord : BotController
    {
        internal static void SaveValue(FileActions writer, double margin)
        {
            BotController.GetMatches(JobStoreTX.NoTasksMessage, writer, margin);
        }
    }
}
