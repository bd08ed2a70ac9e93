/*
 * Declares an internal enumeration of four members valued zero through three.
 */
namespace FlexCel.Report
{
    internal enum SpinFunction
    {
        DefaultBlendOp,
        RelockedData,
        TypeOf,
        YOffset,
    }
}
