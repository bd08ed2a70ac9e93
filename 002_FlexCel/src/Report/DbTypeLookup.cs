/*
 * Four report cases numbered 0 to 3; GuidString is the default.
 */
namespace FlexCel.Report
{
    internal enum DbTypeLookup
    {
        GuidString = 0,
        DeclaredOnly = 1,
        ThePolicy = 2,
        Params = 3
    }
}
