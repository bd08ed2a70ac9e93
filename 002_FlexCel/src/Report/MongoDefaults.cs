/*
 * Four report cases numbered 0 to 3; GoodXri is the default.
 */
namespace FlexCel.Report
{
    internal enum MongoDefaults
    {
        GoodXri = 0,
        CountryLabel = 1,
        RecursionLimit = 2,
        TargetRole = 3
    }
}
