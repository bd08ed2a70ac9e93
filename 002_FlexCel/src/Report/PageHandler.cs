/*
 * Internal enumeration of four members, Security through FieldNames, numbered 0 to 3.
 */
#pragma warning disable 1591

namespace FlexCel.Report
{
    internal enum PageHandler
    {
Security, Openid, LogicalTime, FieldNames
    }
}
