/*
 * Five named values, numbered 0 through 4 by default.
 */
namespace FlexCel.Report
{
    internal enum Operators
    {
        Parms,
        Pushref,
        EventId,
        WidthPattern,
        InstanceId,
    };
}
