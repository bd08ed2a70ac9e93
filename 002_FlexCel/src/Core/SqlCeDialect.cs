/*
 * Declares eight consecutive values from 0 to 7, and WriteEvents, at 0, is the default value.
 */
namespace FlexCel.Core
{
    internal enum SqlCeDialect
    {
        WriteEvents = 0,
        NamesBuilder = 1,
        Content = 2,
        Saturation = 3,
        CookieName = 4,
        CompilePathVar = 5,
        MappingOrder = 6,
        EndLocation = 7
    }
}
