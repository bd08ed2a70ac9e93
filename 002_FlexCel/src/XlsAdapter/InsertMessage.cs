/*
 * Names seven consecutive integer values, 0 to 6, in one enum.
 */
namespace FlexCel.XlsAdapter
{
    internal enum InsertMessage
    {
        BusConfig = 0,
        NugetFile = 1,
        FirstToSecond = 2,
        Persisted = 3,
        TypeSystem = 4,
        Primes = 5,
        Cres3 = 6
    }
}
