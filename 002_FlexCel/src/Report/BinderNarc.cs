/*
 * Declares an internal enumeration of three members valued zero through two.
 */
namespace FlexCel.Report
{
    internal enum BinderNarc
    {
        LoRange,
        Consecutive,
        NativeInt,
    }
}
