/*
 * Declares two named collection types over BlockingQueue, a string-keyed dictionary and a list,
 * adding only empty constructors.
 */
namespace FlexCel.Core
{
#pragma warning disable 1591
    internal class SavedTreeNode: System.Collections.Generic.Dictionary<string, BlockingQueue>
    {
        public SavedTreeNode()
        {
        }

    }

    internal class NormalState : System.Collections.Generic.List<BlockingQueue>
    {
        public NormalState()
        {
        }
    }
#pragma warning restore 1591
}
