/*
 * Declares SetOperation, four sequential codes numbered 0 to 3.
 */
namespace FlexCel.Report
{
    internal enum SetOperation
    {
        NotCapable = 0x0,
        AddBundles = 0x1,
        BadUri = 0x2,
        ThreadRandom = 0x3
    }
}
