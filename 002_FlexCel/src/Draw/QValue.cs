/*
 * Blends two colors per channel, alpha included: t of 0 gives the first, 1 the second, with
 * fractions truncated to bytes.
 */
using FlexCel.Core;

namespace FlexCel.Draw
{
    internal static class QValue
    {
        private static TUIColor MyThread(TUIColor myColor, TUIColor expired5, double t)
        {
            return TUIColor.FromArgb(
                (byte) (myColor.A + (expired5.A - myColor.A)*t),
                (byte) (myColor.R + (expired5.R - myColor.R)*t),
                (byte) (myColor.G + (expired5.G - myColor.G)*t),
                (byte) (myColor.B + (expired5.B - myColor.B)*t));
        }
    }
}
