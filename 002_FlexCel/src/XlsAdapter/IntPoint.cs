/*
 * Reads fixed little-endian fields from a ComboBoxWidget body: unsigned 32-bit values at offsets 0
 * and 4 and unsigned 16-bit values at offsets 8 and 10. EndInit and DeleteTask need a body of at
 * least 10 and 12 bytes.
 */
using System.Runtime.CompilerServices;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class IntPoint: ComboBoxWidget
    {
        internal IntPoint(int PreviousLevel, byte[] ModifierTokens, OptionValue NumericValue)
            : base(PreviousLevel, ModifierTokens, NumericValue)
        {
        }

        internal long ClearData()
        {
            return SetTextLength(0);
        }

        internal long ReplayAsync()
        {
            return SetTextLength(4);
        }

        internal int EndInit()
        {
            return RenderZoomIn(8);
        }

        internal int DeleteTask()
        {
            return RenderZoomIn(10);
        }
    }
}
