/*
 * Declares three values from 0 to 2, and CreatorMaps, at 0, is the default value.
 */
namespace FlexCel.Core
{
    internal enum QueueStats
    {
        CreatorMaps = 0,
        VisualChild = 1,
        PromptNow = 2
    }
}
