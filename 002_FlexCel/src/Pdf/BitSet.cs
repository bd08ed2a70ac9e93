/*
 * Names three int-backed values: ReplyTo is 0, FontSelector is 1 and AdditionalArgs is 2.
 */
namespace FlexCel.Pdf
{
    internal enum BitSet : int
    {
        ReplyTo,
        FontSelector,
        AdditionalArgs
    }
}
