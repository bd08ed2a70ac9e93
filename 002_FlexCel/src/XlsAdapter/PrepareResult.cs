/*
 * Read-only AccountStrings view: Combiner returns the inherited RenderZoomIn(0), and the
 * constructor forwards its three arguments to the base.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class PrepareResult : AccountStrings
    {
        internal PrepareResult(int TimeType, byte[] OrderbyToken, OptionValue HandlerFactory)
            : base(TimeType, OrderbyToken, HandlerFactory)
        {
        }

        internal int Combiner
        {
            get
            {
                return RenderZoomIn(0);
            }
        }
    }
}
