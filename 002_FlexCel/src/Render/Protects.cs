/*
 * Derives a font-size factor and a divisor for the vertical text offset from the subscript and
 * superscript flags; when both flags are set, Subscript wins.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct Protects
    {
        internal readonly double SUPERSCRIPT_FACTOR;
        private readonly double SUPERSCRIPT_ADD;

        internal Protects(TFlxFontStyles attrs)
        {
            if ((attrs & TFlxFontStyles.Subscript) != 0)
            {
                SUPERSCRIPT_FACTOR = 2.0 / 3.0;
                SUPERSCRIPT_ADD = 8;
            }
            else if ((attrs & TFlxFontStyles.Superscript) != 0)
            {
                SUPERSCRIPT_FACTOR = 2.0 / 3.0;
                SUPERSCRIPT_ADD = -1.5;
            }
            else
            {
                SUPERSCRIPT_FACTOR = 1.0;
                SUPERSCRIPT_ADD = 0;
            }
        }

        internal double CalcStringOffset(IFlxGraphics adc, TUIFont afont)
        {
            if (SUPERSCRIPT_ADD != 0)
                return adc.MeasureString(TTextAndUnicodeInfo.Mg, afont, null).Height / SUPERSCRIPT_ADD;

            return 0;
        }
    }
}
