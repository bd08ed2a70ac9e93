/*
 * Three named values, zero to two; the default value is Filters.
 */
namespace FlexCel.Report
{
    internal enum Planerator
    {
        Filters = 0,
        EndpointOrder = 1,
        Cnested = 2,
    }
}
