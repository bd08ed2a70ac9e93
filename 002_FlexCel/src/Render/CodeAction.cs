/*
 * Bundles a rectangle with two flags; the one-argument constructor sets both flags to false.
 * Because it is a struct, each copy is independent.
 */
using FlexCel.Core;
namespace FlexCel.Render
{
    internal struct CodeAction
    {
        internal TUIRectangle SummaryTypes;
        internal bool Mkrefany;
        internal bool CurrentOffset;

        public CodeAction(TUIRectangle SpacePaths, bool UserAgent, bool Nullreal)
        {
            SummaryTypes = SpacePaths;
            Mkrefany = UserAgent;
            CurrentOffset = Nullreal;
        }

        public CodeAction(TUIRectangle IgnoreProxy)
            : this(IgnoreProxy, false, false)
        {
        }
    }
}
