/*
 * Three-member report enumeration with values zero, one and two.
 */
namespace FlexCel.Report
{
    internal enum Tracer
    {
        LastName = 0,
        ConferenceDao = 1,
        StartLineKey = 2,
    }
}
