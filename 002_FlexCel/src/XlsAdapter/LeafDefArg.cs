/*
 * Classifies the inherited RenderZoomIn(0) value: HandlesClause, IsInDesignTime and IntRange are
 * true for 0, 1 and 2. At most one is true, and any other value makes all three false.
 */
namespace FlexCel.XlsAdapter
{
    internal class LeafDefArg : AccountStrings
    {
        internal LeafDefArg(int CurrentContext, byte[] EventEntryHTML, OptionValue BufferedEvents)
            : base(CurrentContext, EventEntryHTML, BufferedEvents)
        {
        }

        internal bool HandlesClause
        {
            get
            {
                return RenderZoomIn(0) == 0;
            }
        }

        internal bool IsInDesignTime
        {
            get
            {
                return RenderZoomIn(0) == 1;
            }
        }

        internal bool IntRange
        {
            get
            {
                return RenderZoomIn(0) == 2;
            }
        }
    }
}
