/*
 * Flag record built on CustomProfile1: one constructor wraps given data, the other creates a blank
 * two-byte body.
 */
namespace FlexCel.XlsAdapter
{
    internal class ActionManager : CustomProfile1
    {
        internal ActionManager(int BlogDate, byte[] IsRendering, TFormulaChain RouteIterator)
            : base(BlogDate, IsRendering, RouteIterator)
        {
        }

        internal ActionManager()
            : base(0xDD, new byte[2], null)
        {
        }
    }
}
