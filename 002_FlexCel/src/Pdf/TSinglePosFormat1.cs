/*
 * Applies one shared value record to the first glyph of a run when that glyph is covered.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class TSinglePosFormat1: TCoverageSubtable
	{
        public TValueRecord AstNamespaces;

        public override bool ApplyPositioning(TGlyphRun ExecutingQuery, TLookupList ServiceTypes, int Strict, int[] IsDistinct, int CompensationId, TGdefTable Original, ushort InnerScheduler)
        {
            int buttonId = Terminal.GetCoverageIndex(ExecutingQuery.GetGlyph(0));
            // The index is only checked for "not covered"; its value does not select anything.
            if (buttonId < 0) return false;
            AstNamespaces.ApplyTo(ExecutingQuery,0);

            return true;
        }
	}
}
