/*
 * Bundles a rectangle with two flags; the one-argument constructor chains to the full one with
 * both flags false.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct ScriptBundle
    {
        internal TUIRectangle ImageFileName;
        internal bool ParamId;
        internal bool Sending;

        public ScriptBundle(TUIRectangle Morning, bool IsGroupJoin, bool ViewportWidth)
        {
            ImageFileName = Morning;
            ParamId = IsGroupJoin;
            Sending = ViewportWidth;
        }

        public ScriptBundle(TUIRectangle CurrentTool):this(CurrentTool, false, false)
        {
        }


    }
}
