/*
 * Internal enumeration of three members, numbered 0 to 2 by default.
 */
namespace FlexCel.Report
{
    internal enum TraceHelper
    {
SetterBuilder, ItemsAdded, RawChunkBulk
    }
}
