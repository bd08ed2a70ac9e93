/*
 * Applies to the first glyph of a run the value record that its coverage index selects.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class TSinglePosFormat2: TCoverageSubtable
	{
        public TValueRecord[] MarkerElement;

        public override bool ApplyPositioning(TGlyphRun EncodedName, TLookupList ValueString, int JumpOrigins, int[] Headliner, int ChildSpaces, TGdefTable ToolItem, ushort Between)
        {
            int buttonId = Terminal.GetCoverageIndex(EncodedName.GetGlyph(0));
            // Uncovered glyphs and indexes past the end of the array return false with nothing
            // applied.
            if (buttonId < 0 || buttonId >= MarkerElement.Length) return false;

            MarkerElement[buttonId].ApplyTo(EncodedName, 0);

            return true;
        }
	}
}
