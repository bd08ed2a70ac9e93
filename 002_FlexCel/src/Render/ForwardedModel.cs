/*
 * Declares one static method taking a byte array and an IFlxGraphics canvas, with an empty body.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal static class ForwardedModel
    {
        public static void AwaitWithStack(byte[] data, IFlxGraphics canvas)
        {
        }
    }
}
