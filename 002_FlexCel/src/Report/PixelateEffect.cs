/*
 * Four-case enum numbered 0 to 3 in declaration order.
 */
namespace FlexCel.Report
{
#pragma warning disable 436
    internal enum PixelateEffect
    {
        Transformers,
        SWITCH,
        NFileIndexLow,
        Compilation,
    }
#pragma warning restore 436
}
