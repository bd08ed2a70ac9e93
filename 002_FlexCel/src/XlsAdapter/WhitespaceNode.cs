/*
 * Plain data holder whose Clone copies all fields shallowly and then sets TabFocus to what
 * UniquePolicy.GetCurFile returns for the original.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class WhitespaceNode
    {
        internal bool Csharp3;
        internal UniquePolicy TabFocus;
        internal int PairSplitter;
        internal string EventStore;
        internal string FinishTask;

        public WhitespaceNode Clone()
        {
            WhitespaceNode Result = (WhitespaceNode)MemberwiseClone();
            Result.TabFocus = UniquePolicy.GetCurFile(TabFocus);
            return Result;
        }
    }
}
