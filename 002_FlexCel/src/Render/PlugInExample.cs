using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Pairs a cell range with the screen rectangle it occupies.
    /// </summary>
    internal class PlugInExample
    {
        internal TUIRectangle LoadedJobs;
        internal TXlsCellRange Intersection;

        public PlugInExample(TXlsCellRange range, TUIRectangle rect)
        {
            LoadedJobs = rect;
            Intersection = range;
        }
    }
}
