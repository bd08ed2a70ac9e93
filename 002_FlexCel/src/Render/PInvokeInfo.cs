/*
 * Pairs a text with a PropertyCase built from two integers; IntentProperty keeps its default until
 * assigned.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    class PInvokeInfo
    {
        internal PInvokeInfo(string text, int firstValue, int secondValue)
        {
            OrElse = text;
            WindowInput = new PropertyCase(firstValue, secondValue);
        }

        internal string OrElse;
        internal PropertyCase WindowInput;
        internal TUISize IntentProperty;
    }
}
