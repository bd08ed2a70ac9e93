/*
 * Names five ushort-backed values fixed at 0 through 4, from MaxAuthAge to WindCnt2.
 */
namespace FlexCel.Pdf
{
    internal enum PropertyGetter : ushort
    {
        MaxAuthAge = 0,
        ByAddress = 1,
        IpBoth = 2,
        CacheFolder = 3,
        WindCnt2 = 4
    }
}
