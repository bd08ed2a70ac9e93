/*
 * Pairs an action for unlicensed fonts with an optional font name. ArrangeCore falls back to
 * "Arial" when the name is null or empty.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct LeafVFTPath
    {
        public TUnlicensedFontAction LoopUntil;
        public string NoInterface;

        internal string ArrangeCore()
        {
            if (!String.IsNullOrEmpty(NoInterface)) return NoInterface;
            return "Arial";
        }

        internal static LeafVFTPath Enqueue()
        {
            LeafVFTPath Jtype = new LeafVFTPath();
            // Enqueue is what sets Error; a bare default struct keeps the enum's zero value
            // instead.
            Jtype.LoopUntil = TUnlicensedFontAction.Error;
            Jtype.NoInterface = null;
            return Jtype;
        }
    }
}
