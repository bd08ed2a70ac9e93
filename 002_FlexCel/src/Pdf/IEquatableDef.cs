/*
 * Declares the abstract AssetFinder, which adds one ConfigOption to GraphVizNode, and two
 * subclasses of it: one adds an integer, the other a short array that OpenBlock sizes and DoInit
 * fills.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class AssetFinder : GraphVizNode
    {
        internal ConfigOption FilterType;

        protected AssetFinder()
        {
        }
    }

    internal class MvxRequestedBy : AssetFinder
    {
        public int NoBuffering;
    }


    internal class Breakpoint : AssetFinder
    {
        private int[] BoundRemotely;
        internal void OpenBlock(int CursorIds)
        {
            BoundRemotely = new int[CursorIds];
        }
        internal void DoInit(int CompiledRegex, short LParToken)
        {
            BoundRemotely[CompiledRegex] = LParToken;
        }
    }
}
