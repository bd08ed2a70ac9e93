/*
 * Internal four-member enumeration with explicit values zero through three.
 */
namespace FlexCel.Pdf
{
    internal enum ObjChain1
    {
        Creating = 0,
        StringCache = 1,
        FnDo17 = 2,
        Percentile = 3,
    }
}
